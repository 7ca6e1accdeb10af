/*
 * Turns patrol plans and raw card scans into a per-spot inspection report for the range FromTime
 * to ToTime. Analyze65F gives each plan in Plans an end date and clips it to the range. It then
 * walks the plan day by day, or cycle by cycle, and for every time window and spot searches
 * OriginSource for scans of the spot's card, grading the window as on time, early or late, or
 * missed and noting which inspector the rotation had due. Rows collect in a DataTable whose schema
 * is read from the PlanTemp65F table rebuilt at the start; they are bulk-copied into that table,
 * joined in SQL with routes, cards, users, fingerprint records and exception names, filtered by
 * the state checkboxes and checked spots, and handed to GenRDLCReport. cnn must be open, and the
 * form's Plans, Spots, OriginSource and DispatchData must be loaded before the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;

using DevComponents.DotNetBar.Controls;
using DevComponents.DotNetBar;
using DevComponents.Editors;

namespace CardReader
{
    public partial class CommomPlanDetails : Form
    {
        /// <summary>
        /// Takes the requested range and returns nothing; its results are the rows left in
        /// PlanTemp65F and the report built by GenRDLCReport at the end. Every plan's EndDate is
        /// rewritten here from its own ExecutionDate and its neighbour, so a second call recomputes
        /// the same ends instead of reusing values from an earlier run.
        /// </summary>
        private void Analyze65F(DateTime FromTime, DateTime ToTime)
        {
            // Controls stay locked while the analysis runs.
            labelX1.Visible = true;
            // buttonX1 to buttonX3 are disabled together. On the return for an empty Plans only
            // buttonX1 is enabled again; on the normal path none of the three is enabled again
            // inside this method.
            buttonX1.Enabled = false;
            buttonX2.Enabled = false;
            buttonX3.Enabled = false;
            // plancount goes up once for each plan the foreach visits, whether or not that plan
            // has inspectors or produces any rows.
            int plancount = 0;
            // The bulk copier is bound to cnn now but used only after every row is built, to write
            // dt into orgTable. Built from an existing SqlConnection, it works over that
            // connection as it is, so cnn has to be open by then.
            SqlBulkCopy sbc = new SqlBulkCopy(cnn);

            //创建临时表
            DataTable dt = new DataTable();

            // One command object serves every SQL step in turn: dropping and creating the work
            // table, reading its empty schema, deleting its rows and running the report query.
            // Each step overwrites CommandText, so the table must be created before the schema
            // read, and the delete must run before the bulk copy.
            SqlCommand sqlnew = new SqlCommand();

            // The same adapter first fills dt with the work table's columns and, after the bulk
            // copy, fills dtname with the joined report rows; SelectCommand is pointed at sqlnew
            // before each Fill.
            SqlDataAdapter sda = new SqlDataAdapter();

            // m walks neighbouring plans, itemid walks the items of the last matching scan in
            // weekly and monthly plans, and i does the same for every-few-days plans.
            int i, m, itemid;

            // strline holds the report's column-title text, read near the end and split on commas
            // into six titles.
            string strline = "";

            // ColdTime is the end of the window under test: a span's end for daily, weekly and
            // monthly plans, or the last second of the cycle for every-few-days plans. ctime, or
            // fromT for cycles, is the matching start.
            DateTime ColdTime;

            // ctime is the cursor that each case moves forward; after a case it points into the
            // next day or the next cycle. perTime is only the loop variable of the route variant
            // and is rebuilt from ctime at midnight on every pass.
            DateTime perTime, ctime;

            // strsql receives the report query text once all rows are stored in the work table.
            string strsql;

            // fromT and toT are the current plan's range after clipping. fromT also seeds ctime,
            // and every-few-days plans later reuse it as the start of the current cycle.
            DateTime fromT, toT;
            // itemscount is the item count of the last matching scan and bounds the per-item row
            // loops.
            int itemscount = 0;

            // Each plan runs until one second before the next plan of the same route starts.
            // Otherwise it runs to ToTime. Only neighbours are compared, so plans of one route
            // must be adjacent and ordered by ExecutionDate. Example: a next plan starting at
            // midnight ends this one at 23:59:59 the day before.
            for (m = 0; m < Plans.Count - 1; m++)
            {
                // Example: plans ordered as route 5 from day 1, route 5 from day 10, then route 7
                // from day 1. The first ends one second before day 10 begins; the second ends at
                // ToTime, because its neighbour belongs to route 7.
                if (Plans[m + 1].RouteID == Plans[m].RouteID)
                    Plans[m].EndDate = Plans[m + 1].ExecutionDate.AddSeconds(-1);
                else
                {
                    Plans[m].EndDate = ToTime;
                }
            }

            // orgTable names the table that is emptied, bulk-loaded and queried for the report
            // near the end of the method.
            string orgTable = "PlanTemp65F";

            #region 创建临时表结构
            // Both names refer to one table: the table rebuilt here is the one bulk-copied and
            // queried below.
            string tmpTable = "PlanTemp65F";

            // cnn must already be open, because ExecuteNonQuery does not open a connection itself.
            sqlnew.Connection = cnn;
            // The work table is dropped and rebuilt on each run. Its column list here fixes the
            // positional order that every dt.Rows.Add call relies on.
            sqlnew.CommandText = "IF OBJECT_ID('" + tmpTable + "') IS NOT NULL DROP TABLE " + tmpTable +
                " CREATE TABLE " + tmpTable + " (RouteID numeric(18,0), SpotID numeric(18,0), FromTime datetime, ToTime datetime, ItemID numeric(18,0), PatrolData numeric(18,4), StateIndex int,UnitID numeric(18,0),CheckTime datetime,Inspector nvarchar(200), DeviceID int,isAgent int, Orders int,PlanInspID numeric(18,0),CheckInspID numeric(18,0), OriginID numeric(18,0))";
            // Drop and create run as one batch; if it throws, the method ends before dt gets any
            // schema and before any row is built.
            sqlnew.ExecuteNonQuery();
            #endregion

            // 1<>1 matches no rows, so Fill only copies the table's columns and types into dt.
            sqlnew.CommandText = "Select * From " + tmpTable + " Where 1<>1";
            sda.SelectCommand = sqlnew;
            // dt receives the work table's sixteen columns in their declared order and no rows.
            // Rows.Add later fills columns by position and converts each value to its column type,
            // so date strings, the string "0" and the bool isAgent, which becomes 1 or 0, are
            // stored as datetime and int values.
            sda.Fill(dt);
            // ColdTime needs a value before the switch for definite assignment; every case assigns
            // it from the current span or cycle before reading it.
            ColdTime = new DateTime();

            // tmpods holds the scans matched for one spot and one window, in OriginSource order.
            // It is cleared before each spot's search, so tmpods[0] is the first match and
            // tmpods[Count - 1] the last one.
            List<COriginData> tmpods = new List<COriginData>();
            // signcount becomes the row's StateIndex: 0 when nothing matched, 1 on time, 2 within
            // MaxDelay but outside MinDelay. The report filter near the end tests these same three
            // values.
            int signcount = 0;
            // signIndex is the position in rt.Inspectors of the inspector due for the current
            // window, or -1 when the plan lists none. It is seeded once per plan and then advanced
            // as windows pass, always modulo the inspector count, so it stays a valid index.
            int signIndex = 0;
            // days serves only to seed signIndex; it is held as a long and cast to int in the
            // formulas below.
            long days = 0;
            // One COriginData is reused for every row. A field not assigned on the current path
            // keeps its value from an earlier spot or plan.
            COriginData fingerSign = new COriginData();

            // Every step that adds rows sits inside this test; an empty Plans goes to the message
            // and the early return instead.
            if (Plans.Count > 0)
            {
                // The loop above stops one short of the end, so the last plan, or a single plan,
                // gets its end here.
                Plans[Plans.Count - 1].EndDate = ToTime;

                // Each plan is clipped to the requested range: it is analysed from the later of
                // ExecutionDate and FromTime to the earlier of EndDate and ToTime.
                foreach (CCommonSchedual rt in Plans)
                {
                    //巡更起始时间
                    if (rt.ExecutionDate > FromTime)
                        fromT = rt.ExecutionDate;
                    else
                        fromT = FromTime;
                    //巡更终止时间
                    if (rt.EndDate < ToTime)
                        toT = rt.EndDate;
                    else
                        toT = ToTime;

                    // The day loop truncates ctime to midnight, so spans on the first day that
                    // begin before fromT's time of day are still evaluated.
                    ctime = fromT;

                    plancount++;

                    // A plan with no inspectors gets signIndex -1. Its matched rows then keep the
                    // scan's own isAgent value, every row records PlanInspID 0, and missed rows
                    // carry an empty inspector card.
                    if (rt.Inspectors.Count > 0)
                    {
                        // TimeSpan.Days counts whole days. It is 0 when the plan starts inside the
                        // range, because fromT then equals ExecutionDate.
                        days = (fromT - rt.ExecutionDate).Days;
                        // Weekly and monthly plans move the rotation only on their listed days,
                        // so only those days since the plan started count.
                        if (rt.PlanType == 1 || rt.PlanType == 2)
                            days = ListedDays(rt, fromT);
                        // PlanType 0 to 2 advance the rotation once per span and PlanType 3 once
                        // per cycle, so each seed is counted in the same unit the loops below use
                        // when they advance it.
                        if (rt.PlanType != 3)
                        {
                            // This is the rotation offset for the first analysed day. One
                            // inspector serves each span, so the offset is days since the plan
                            // began times spans per day. Example: 3 inspectors, 2 spans a day, 4
                            // days in: 4 * 2 % 3 = 2.
                            signIndex = ((int)days * rt.Times.Count % rt.Inspectors.Count);
                        }
                        else
                        {
                            // For every-few-days plans Days[0] is the cycle length. It must not be
                            // 0, or this division throws. Example: 7 days in, cycle 3, 2 inspectors:
                            // 7 / 3 % 2 = 0.
                            signIndex = (int)days / rt.Days[0] % rt.Inspectors.Count;
                        }
                    }
                    else
                        signIndex = -1;
                    // DispatchData selects the device-schedule variant. It matches scans by spot
                    // card alone, without the RouteID test.
                    if (!DispatchData)
                    {

                        // Each pass resets perTime to midnight of ctime. Every case must move
                        // ctime to a later day, or the loop cannot reach toT.
                        for (perTime = new DateTime(ctime.Year, ctime.Month, ctime.Day, 0, 0, 0); perTime < toT; perTime = new DateTime(ctime.Year, ctime.Month, ctime.Day, 0, 0, 0))
                        {
                            // PlanType 0, 1, 2 and 3 select daily, weekly, monthly and
                            // every-few-days handling; any other value falls to default and adds
                            // no rows for the plan.
                            switch (rt.PlanType)
                            {
                                #region 每日

                                // Daily plans test every span of rt.Times on every day from
                                // fromT's date up to toT, for every spot in Spots.
                                case 0:
                                    // Spans are taken in the order rt.Times holds them, and the
                                    // rotation hands out inspectors in that same order.
                                    foreach (CWorkSpan workT in rt.Times)
                                    {
                                        // ctime is rebuilt from the span on the same date, so
                                        // successive spans of one day keep that day's date.
                                        ctime = new DateTime(ctime.Year, ctime.Month, ctime.Day, workT.FromTime.Hour, workT.FromTime.Minute, workT.FromTime.Second);

                                        // The span's end is first placed on the start's date; the
                                        // test below moves it to the next day when it falls
                                        // earlier.
                                        ColdTime = new DateTime(ctime.Year, ctime.Month, ctime.Day, workT.ToTime.Hour, workT.ToTime.Minute, workT.ToTime.Second);
                                        // A span that crosses midnight ends on the next day.
                                        // Example: 22:00 to 06:00 runs from 22:00 today to 06:00
                                        // tomorrow.
                                        if (ColdTime < ctime)
                                            ColdTime = ColdTime.AddDays(1);


                                        // Spots is the form's list and is not narrowed by
                                        // rt.RouteID here, so each plan writes rows for every spot
                                        // in it; the RouteID test on scans is what ties matches to
                                        // the plan's route.
                                        foreach (CCommonSpotInfo cs in Spots)
                                        {
                                            // Clearing here keeps one spot's matches, and the
                                            // state they produced, from carrying into the next
                                            // spot's row.
                                            tmpods.Clear();
                                            signcount = 0;
                                            // The whole of OriginSource is searched again for each
                                            // spot and window, so the work grows with days times
                                            // spans times spots times scans.
                                            foreach (COriginData cd in OriginSource)
                                            {
                                                // A scan counts for this spot only if it is on the
                                                // same route, carries the spot's card and falls
                                                // inside the span widened by MaxDelay minutes at
                                                // both ends. Example: span 08:00-09:00 with MaxDelay
                                                // 30 accepts scans from 07:30 to 09:30.
                                                if (cd.RouteID == rt.RouteID && cd.CardID == cs.SpotCard && cd.CheckTime >= ctime.AddMinutes(-rt.MaxDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MaxDelay))
                                                {
                                                    // Inside the narrower MinDelay margin a scan is on
                                                    // time (1), otherwise it is early or late (2).
                                                    // Example with MinDelay 5: 09:03 gives 1, 09:20
                                                    // gives 2, 09:40 is ignored. signcount keeps the
                                                    // state of the last matching scan in OriginSource
                                                    // order, not the best one.
                                                    if (cd.CheckTime >= ctime.AddMinutes(-rt.MinDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MinDelay))
                                                    {
                                                        tmpods.Add(cd);
                                                        signcount = 1;
                                                    }
                                                    else
                                                    {
                                                        tmpods.Add(cd);
                                                        signcount = 2;
                                                    }
                                                }
                                            }

                                            // The first matched scan supplies check time and
                                            // device, and the last one supplies inspector, items,
                                            // InspID and OriginID. Both therefore depend on the
                                            // order of OriginSource. Example: card X at 08:10,
                                            // then card Y at 08:50, records 08:10 with inspector
                                            // Y.
                                            if (signcount != 0)
                                            {
                                                // Inspector holds whatever identifier the scan
                                                // recorded; the report query later resolves it both
                                                // as a user card and as a fingerprint ID on the
                                                // scan's device.
                                                fingerSign.Inspector = tmpods[tmpods.Count - 1].Inspector;
                                                fingerSign.CheckTime = tmpods[0].CheckTime;
                                                fingerSign.DeviceID = tmpods[0].DeviceID;
                                                // With a rotation the agent flag is decided by
                                                // comparing the scan with the inspector due; without
                                                // one the scan's own flag is copied.
                                                if (signIndex >= 0)
                                                {
                                                    // The scan is the scheduled inspector's own when its
                                                    // Inspector equals that inspector's card or appears
                                                    // in its FingerUsers. Example: the due inspector has
                                                    // card C1 and fingerprint user F3; a last scan by F3
                                                    // gives isAgent false, a last scan by card C2 gives
                                                    // true.
                                                    if (rt.Inspectors[signIndex].InspectorCard.Equals(tmpods[tmpods.Count - 1].Inspector) || rt.Inspectors[signIndex].FingerUsers.Contains(tmpods[tmpods.Count - 1].Inspector))
                                                        fingerSign.isAgent = false;
                                                    else
                                                        fingerSign.isAgent = true;
                                                }
                                                else
                                                    fingerSign.isAgent = tmpods[tmpods.Count - 1].isAgent;
                                                // Items is stored on fingerSign, but daily rows
                                                // write 0 in the item columns and do not read it.
                                                fingerSign.Items = tmpods[tmpods.Count - 1].Items;
                                                // The scan's InspID goes to CheckInspID while
                                                // PlanInspID comes from the rotation, so each row
                                                // carries both who was due and who actually checked.
                                                fingerSign.InspID = tmpods[tmpods.Count - 1].InspID;

                                                // Values go in by position, in table column order:
                                                // RouteID, SpotID, FromTime, ToTime, ItemID,
                                                // PatrolData, StateIndex, UnitID, CheckTime,
                                                // Inspector, DeviceID, isAgent, Orders, PlanInspID,
                                                // CheckInspID, OriginID. Daily plans write one row
                                                // per spot, with ItemID, PatrolData and UnitID at 0,
                                                // whatever items the scan carried.
                                                dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), 0, 0, signcount, 0, fingerSign.CheckTime.ToString(), fingerSign.Inspector.ToString(), fingerSign.DeviceID, fingerSign.isAgent, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID, tmpods[tmpods.Count - 1].OriginID);
                                            }
                                            else
                                            {
                                                // fingerSign still holds the previous spot's values
                                                // at this point, so each field the missed row reads
                                                // is reset first.
                                                fingerSign.CheckTime = new DateTime(2000, 1, 1);
                                                fingerSign.DeviceID = 0;
                                                fingerSign.isAgent = false;
                                                // With no rotation the missed row's inspector is the
                                                // empty string; otherwise it is the card of the
                                                // inspector due.
                                                fingerSign.Inspector = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorCard : "";
                                                // A missed visit still records the scheduled
                                                // inspector's ID, so the report shows who was due.
                                                fingerSign.InspID = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorID : 0;
                                                // Missed visit: StateIndex 0, placeholder check time
                                                // 2000-1-1, item columns -1, and the scheduled
                                                // inspector's card. Only fifteen values are given,
                                                // so OriginID is left unset.
                                                dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), -1, -1, signcount, -1, "2000-1-1 0:0:0", fingerSign.Inspector, fingerSign.DeviceID, "0", cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);// Sign Item -1
                                            }
                                        }
                                        // The rotation moves on once per span, after all spots, so
                                        // every spot in one span is assigned the same inspector.
                                        if (signIndex > -1)
                                            signIndex = (signIndex = signIndex + 1) % rt.Inspectors.Count;
                                    }
                                    // Step to the next day. The loop header drops the time of day
                                    // again.
                                    ctime = ctime.AddDays(1);
                                    break;

                                #endregion

                                #region 每周
                                // Weekly plans use the same spans, matching and grading as daily
                                // plans, but only on listed weekdays, and they write one row per
                                // item of the last matching scan.
                                case 1:
                                    // DayOfWeek formatted with "d" is its number, Sunday 0 through
                                    // Saturday 6, so rt.Days must hold those numbers. Days not
                                    // listed add no rows and leave the rotation where it is.
                                    if (rt.Days.Contains(int.Parse(ctime.DayOfWeek.ToString("d"))))
                                    {
                                        // On a listed day every span is evaluated in rt.Times
                                        // order, each one against all spots.
                                        foreach (CWorkSpan workT in rt.Times)
                                        {
                                            // The weekday test above used ctime's date at
                                            // midnight; each span rebuilds ctime on that same date
                                            // with its own start time.
                                            ctime = new DateTime(ctime.Year, ctime.Month, ctime.Day, workT.FromTime.Hour, workT.FromTime.Minute, workT.FromTime.Second);

                                            ColdTime = new DateTime(ctime.Year, ctime.Month, ctime.Day, workT.ToTime.Hour, workT.ToTime.Minute, workT.ToTime.Second);
                                            // An overnight span ends on the next day, as for daily
                                            // plans; only its start date was checked against the
                                            // listed weekdays.
                                            if (ColdTime < ctime)
                                                ColdTime = ColdTime.AddDays(1);


                                            foreach (CCommonSpotInfo cs in Spots)
                                            {
                                                tmpods.Clear();
                                                signcount = 0;
                                                // The matching, grading and inspector checks below
                                                // follow the daily case exactly; only the rows
                                                // written afterwards differ.
                                                foreach (COriginData cd in OriginSource)
                                                {
                                                    if (cd.RouteID == rt.RouteID && cd.CardID == cs.SpotCard && cd.CheckTime >= ctime.AddMinutes(-rt.MaxDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MaxDelay))
                                                    {
                                                        if (cd.CheckTime >= ctime.AddMinutes(-rt.MinDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MinDelay))
                                                        {
                                                            tmpods.Add(cd);
                                                            signcount = 1;
                                                        }
                                                        else
                                                        {
                                                            tmpods.Add(cd);
                                                            signcount = 2;
                                                        }
                                                    }
                                                }

                                                // The matched branch splits on the last scan's item
                                                // count: items give one row each, and no items give
                                                // a single row with item columns -1.
                                                if (signcount != 0)
                                                {
                                                    fingerSign.Inspector = tmpods[tmpods.Count - 1].Inspector;
                                                    fingerSign.CheckTime = tmpods[0].CheckTime;
                                                    fingerSign.DeviceID = tmpods[0].DeviceID;
                                                    if (signIndex >= 0)
                                                    {
                                                        if (rt.Inspectors[signIndex].InspectorCard.Equals(tmpods[tmpods.Count - 1].Inspector) || rt.Inspectors[signIndex].FingerUsers.Contains(tmpods[tmpods.Count - 1].Inspector))
                                                            fingerSign.isAgent = false;
                                                        else
                                                            fingerSign.isAgent = true;
                                                    }
                                                    else
                                                        fingerSign.isAgent = tmpods[tmpods.Count - 1].isAgent;
                                                    fingerSign.Items = tmpods[tmpods.Count - 1].Items;
                                                    fingerSign.InspID = tmpods[tmpods.Count - 1].InspID;

                                                    // Weekly and monthly plans write one row per checked
                                                    // item, with the item's ID in ItemID, PatrolData and
                                                    // UnitID. The report query joins PatrolData to
                                                    // RouteExceptions.RouteExceptionID to fetch the
                                                    // exception name.
                                                    if (tmpods[tmpods.Count - 1].Items.Count > 0)
                                                    {
                                                        itemscount = tmpods[tmpods.Count - 1].Items.Count;
                                                        // Example: a last scan carrying items 11, 12 and 15
                                                        // adds three rows for this spot and span, all
                                                        // sharing StateIndex, inspector and check time and
                                                        // differing only in the three item columns.
                                                        for (itemid = 0; itemid < itemscount; itemid++)
                                                        {
                                                            // Fifteen values are given, so the sixteenth column,
                                                            // OriginID, stays unset on these rows.
                                                            dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), tmpods[tmpods.Count - 1].Items[itemid].ItemID, tmpods[tmpods.Count - 1].Items[itemid].ItemID, signcount, tmpods[tmpods.Count - 1].Items[itemid].ItemID, fingerSign.CheckTime.ToString(), fingerSign.Inspector.ToString(), fingerSign.DeviceID, fingerSign.isAgent, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A matched scan with no items gets one row with
                                                        // item columns -1, placeholder check time 2000-1-1
                                                        // and isAgent 0.
                                                        dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), -1, -1, signcount, -1, "2000-1-1 0:0:0", fingerSign.Inspector, fingerSign.DeviceID, "0", cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);// Sign Item -1
                                                    }
                                                }
                                                else
                                                {
                                                    // The due inspector's card is set here and also
                                                    // picked directly inside the row below; with no
                                                    // rotation both give the empty string.
                                                    fingerSign.Inspector = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorCard : "";
                                                    fingerSign.CheckTime = new DateTime(2000, 1, 1);
                                                    fingerSign.DeviceID = 0;
                                                    fingerSign.isAgent = false;
                                                    fingerSign.InspID = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorID : 0;
                                                    // signcount is always 0 in this branch, so the
                                                    // conditionals always yield "2000-1-1" and isAgent
                                                    // 0. Missed visits here carry 0 in the item columns,
                                                    // not -1.
                                                    dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), 0, 0, signcount, 0, signcount != 0 ? fingerSign.CheckTime.ToString() : "2000-1-1", signIndex > -1 ? rt.Inspectors[signIndex].InspectorCard.ToString() : fingerSign.Inspector.ToString(), fingerSign.DeviceID, signcount != 0 ? fingerSign.isAgent ? 1 : 0 : 0, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);
                                                }
                                            }
                                            if (signIndex > -1)
                                                signIndex = (signIndex = signIndex + 1) % rt.Inspectors.Count;
                                        }
                                    }
                                    // ctime moves one day forward whether or not the day was
                                    // listed, so every date between the plan's bounds is tested
                                    // once.
                                    ctime = ctime.AddDays(1);
                                    break;
                                #endregion

                                #region 每月
                                // Monthly plans repeat the weekly logic, with rt.Days holding
                                // day-of-month numbers instead of weekday numbers.
                                case 2:
                                    // Monthly plans match the day of the month. A day number the
                                    // month lacks, such as 31 in a 30-day month, produces no rows
                                    // for that month.
                                    if (rt.Days.Contains(ctime.Day))
                                    {
                                        foreach (CWorkSpan workT in rt.Times)
                                        {
                                            // On a listed day ctime takes each span's start time
                                            // on that date.
                                            ctime = new DateTime(ctime.Year, ctime.Month, ctime.Day, workT.FromTime.Hour, workT.FromTime.Minute, workT.FromTime.Second);

                                            ColdTime = new DateTime(ctime.Year, ctime.Month, ctime.Day, workT.ToTime.Hour, workT.ToTime.Minute, workT.ToTime.Second);
                                            // A span that ends past midnight on a month's last day
                                            // ends on the first day of the next month, which
                                            // AddDays handles.
                                            if (ColdTime < ctime)
                                                ColdTime = ColdTime.AddDays(1);


                                            foreach (CCommonSpotInfo cs in Spots)
                                            {
                                                tmpods.Clear();
                                                signcount = 0;
                                                foreach (COriginData cd in OriginSource)
                                                {
                                                    if (cd.RouteID == rt.RouteID && cd.CardID == cs.SpotCard && cd.CheckTime >= ctime.AddMinutes(-rt.MaxDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MaxDelay))
                                                    {
                                                        if (cd.CheckTime >= ctime.AddMinutes(-rt.MinDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MinDelay))
                                                        {
                                                            tmpods.Add(cd);
                                                            signcount = 1;
                                                        }
                                                        else
                                                        {
                                                            tmpods.Add(cd);
                                                            signcount = 2;
                                                        }
                                                    }
                                                }

                                                if (signcount != 0)
                                                {
                                                    fingerSign.Inspector = tmpods[tmpods.Count - 1].Inspector;
                                                    fingerSign.CheckTime = tmpods[0].CheckTime;
                                                    fingerSign.DeviceID = tmpods[0].DeviceID;
                                                    if (signIndex >= 0)
                                                    {
                                                        if (rt.Inspectors[signIndex].InspectorCard.Equals(tmpods[tmpods.Count - 1].Inspector) || rt.Inspectors[signIndex].FingerUsers.Contains(tmpods[tmpods.Count - 1].Inspector))
                                                            fingerSign.isAgent = false;
                                                        else
                                                            fingerSign.isAgent = true;
                                                    }
                                                    else
                                                        fingerSign.isAgent = tmpods[tmpods.Count - 1].isAgent;
                                                    fingerSign.Items = tmpods[tmpods.Count - 1].Items;
                                                    fingerSign.InspID = tmpods[tmpods.Count - 1].InspID;

                                                    if (tmpods[tmpods.Count - 1].Items.Count > 0)
                                                    {
                                                        itemscount = tmpods[tmpods.Count - 1].Items.Count;
                                                        for (itemid = 0; itemid < itemscount; itemid++)
                                                        {
                                                            // Item rows here, as in weekly plans, give fifteen
                                                            // values and leave OriginID unset.
                                                            dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), tmpods[tmpods.Count - 1].Items[itemid].ItemID, tmpods[tmpods.Count - 1].Items[itemid].ItemID, signcount, tmpods[tmpods.Count - 1].Items[itemid].ItemID, fingerSign.CheckTime.ToString(), fingerSign.Inspector.ToString(), fingerSign.DeviceID, fingerSign.isAgent, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // With no items the row keeps the scan's state and
                                                        // inspector, but writes item columns -1, the
                                                        // placeholder check time and isAgent 0.
                                                        dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), -1, -1, signcount, -1, "2000-1-1 0:0:0", fingerSign.Inspector, fingerSign.DeviceID, "0", cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);// Sign Item -1
                                                    }
                                                }
                                                else
                                                {
                                                    fingerSign.Inspector = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorCard : "";
                                                    fingerSign.CheckTime = new DateTime(2000, 1, 1);
                                                    fingerSign.DeviceID = 0;
                                                    fingerSign.isAgent = false;
                                                    fingerSign.InspID = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorID : 0;
                                                    // Missed monthly windows, as in weekly plans, write
                                                    // 0 in the item columns and the due inspector's
                                                    // card.
                                                    dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), 0, 0, signcount, 0, signcount != 0 ? fingerSign.CheckTime.ToString() : "2000-1-1", signIndex > -1 ? rt.Inspectors[signIndex].InspectorCard.ToString() : fingerSign.Inspector.ToString(), fingerSign.DeviceID, signcount != 0 ? fingerSign.isAgent ? 1 : 0 : 0, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);
                                                }
                                            }
                                            if (signIndex > -1)
                                                signIndex = (signIndex = signIndex + 1) % rt.Inspectors.Count;
                                        }
                                    }
                                    // One day forward; each listed day of a month is met once as
                                    // ctime passes it.
                                    ctime = ctime.AddDays(1);
                                    break;
                                #endregion

                                #region 隔日
                                // Every-few-days plans ignore rt.Times and grade scans against the
                                // whole cycle window instead of single spans.
                                case 3:

                                    // Every-few-days plans have one window per cycle of Days[0]
                                    // days, from midnight to the cycle's last second, and rt.Times
                                    // is not used. Example: Days[0] = 3 gives a window ending at
                                    // 23:59:59 two days later. fromT is reused as the cycle start,
                                    // and the plan's clipped start is not read again for this
                                    // plan.
                                    fromT = new DateTime(ctime.Year, ctime.Month, ctime.Day, 0, 0, 0);
                                    // Example: cycle start at midnight with Days[0] = 2 gives a
                                    // window to 23:59:59 the next day; with MaxDelay 30, scans
                                    // from 23:30 the evening before up to 00:29:59 on the day
                                    // after still match.
                                    ColdTime = fromT.AddDays(rt.Days[0]).AddSeconds(-1);
                                    // Each spot gets one row per cycle, or one per item when the
                                    // last matching scan carries items.
                                    foreach (CCommonSpotInfo cs in Spots)
                                    {
                                        signcount = 0;
                                        tmpods.Clear();
                                        foreach (COriginData cd in OriginSource)
                                        {
                                            // The window test uses fromT, the cycle start, in
                                            // place of ctime.
                                            if (cd.RouteID == rt.RouteID && cd.CardID == cs.SpotCard && cd.CheckTime >= fromT.AddMinutes(-rt.MaxDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MaxDelay))
                                            {
                                                // OriginID is overwritten by every matching scan, so
                                                // it ends as the ID of the last match, the same scan
                                                // whose inspector and items are used below.
                                                fingerSign.OriginID = cd.OriginID;
                                                if (cd.CheckTime >= fromT.AddMinutes(-rt.MinDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MinDelay))
                                                {
                                                    tmpods.Add(cd);
                                                    signcount = 1;
                                                }
                                                else
                                                {
                                                    tmpods.Add(cd);
                                                    signcount = 2;
                                                }
                                            }
                                        }
                                        if (signcount != 0)
                                        {
                                            fingerSign.Inspector = tmpods[tmpods.Count - 1].Inspector;
                                            fingerSign.CheckTime = tmpods[0].CheckTime;
                                            fingerSign.DeviceID = tmpods[0].DeviceID;
                                            if (signIndex >= 0)
                                            {
                                                if (rt.Inspectors[signIndex].InspectorCard.Equals(tmpods[tmpods.Count - 1].Inspector) || rt.Inspectors[signIndex].FingerUsers.Contains(tmpods[tmpods.Count - 1].Inspector))
                                                    fingerSign.isAgent = false;
                                                else
                                                    fingerSign.isAgent = true;
                                            }
                                            else
                                                fingerSign.isAgent = tmpods[tmpods.Count - 1].isAgent;
                                            fingerSign.Items = tmpods[tmpods.Count - 1].Items;
                                            fingerSign.InspID = tmpods[tmpods.Count - 1].InspID;

                                            // The last matching scan's items decide between
                                            // per-item rows and a single row with item columns -1.
                                            if (tmpods[tmpods.Count - 1].Items.Count > 0)
                                            {
                                                itemscount = tmpods[tmpods.Count - 1].Items.Count;
                                                // i counts items here; itemid serves the same
                                                // purpose in the weekly and monthly loops.
                                                for (i = 0; i < itemscount; i++)
                                                {
                                                    // Cycle rows pass fromT as the window start and
                                                    // fingerSign.OriginID as the sixteenth value.
                                                    dt.Rows.Add(rt.RouteID, cs.SpotID, fromT.ToString(), ColdTime.ToString(), tmpods[tmpods.Count - 1].Items[i].ItemID, tmpods[tmpods.Count - 1].Items[i].ItemID, signcount, tmpods[tmpods.Count - 1].Items[i].ItemID, fingerSign.CheckTime.ToString(), fingerSign.Inspector.ToString(), fingerSign.DeviceID, fingerSign.isAgent, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID, fingerSign.OriginID);
                                                }
                                            }
                                            else
                                            {
                                                // A matched scan with no items still records the
                                                // match's OriginID here.
                                                dt.Rows.Add(rt.RouteID, cs.SpotID, fromT.ToString(), ColdTime.ToString(), -1, -1, signcount, -1, "2000-1-1 0:0:0", fingerSign.Inspector, fingerSign.DeviceID, "0", cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID, fingerSign.OriginID);// Sign Item - 1
                                            }
                                        }
                                        else
                                        {
                                            fingerSign.CheckTime = new DateTime(2000, 1, 1);
                                            fingerSign.DeviceID = 0;
                                            fingerSign.isAgent = false;
                                            fingerSign.Inspector = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorCard : "";
                                            fingerSign.InspID = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorID : 0;
                                            // A missed cycle writes OriginID as 0.
                                            dt.Rows.Add(rt.RouteID, cs.SpotID, fromT.ToString(), ColdTime.ToString(), 0, 0, signcount, 0, signcount != 0 ? fingerSign.CheckTime.ToString() : "2000-1-1", signIndex > -1 ? rt.Inspectors[signIndex].InspectorCard.ToString() : fingerSign.Inspector.ToString(), fingerSign.DeviceID, signcount != 0 ? fingerSign.isAgent ? 1 : 0 : 0, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID, 0);
                                        }
                                    }
                                    // One inspector covers a whole cycle, so the rotation advances
                                    // once per cycle.
                                    if (signIndex > -1)
                                        signIndex = (signIndex = signIndex + 1) % rt.Inspectors.Count;
                                    // Jump to the next cycle start. With Days[0] of 0, ctime would
                                    // stay on the same day.
                                    ctime = fromT.AddDays(rt.Days[0]);
                                    // The new ctime is already at midnight, so the next pass of
                                    // the day loop starts exactly at the next cycle.
                                    break;

                                #endregion

                                default:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        #region 按设备排程
                        // This is the same day loop as above, stepping ctime directly.
                        for (ctime = new DateTime(ctime.Year, ctime.Month, ctime.Day, 0, 0, 0); ctime < toT; ctime = new DateTime(ctime.Year, ctime.Month, ctime.Day, 0, 0, 0))
                        {
                            // The four PlanType cases mirror the route variant and write the same
                            // columns; their scan tests differ only by leaving out the RouteID
                            // comparison.
                            switch (rt.PlanType)
                            {
                                #region 每日
                                // Daily handling as above: every span of every day, one row per
                                // spot, with item columns 0 when matched and -1 when missed.
                                case 0:
                                    foreach (CWorkSpan workT in rt.Times)
                                    {
                                        // ctime takes the span's start on the current date, so
                                        // successive spans of one day stay on that day.
                                        ctime = new DateTime(ctime.Year, ctime.Month, ctime.Day, workT.FromTime.Hour, workT.FromTime.Minute, workT.FromTime.Second);

                                        ColdTime = new DateTime(ctime.Year, ctime.Month, ctime.Day, workT.ToTime.Hour, workT.ToTime.Minute, workT.ToTime.Second);
                                        // An overnight span ends on the next day, as in the route
                                        // variant.
                                        if (ColdTime < ctime)
                                            ColdTime = ColdTime.AddDays(1);

                                        foreach (CCommonSpotInfo cs in Spots)
                                        {
                                            // Cleared per spot so one spot's matches do not leak
                                            // into the next row.
                                            tmpods.Clear();
                                            signcount = 0;
                                            foreach (COriginData cd in OriginSource)
                                            {
                                                // There is no RouteID test here, so a scan of the
                                                // spot card made on any route counts for this plan.
                                                if (cd.CardID == cs.SpotCard && cd.CheckTime >= ctime.AddMinutes(-rt.MaxDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MaxDelay))
                                                {
                                                    if (cd.CheckTime >= ctime.AddMinutes(-rt.MinDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MinDelay))
                                                    {
                                                        tmpods.Add(cd);
                                                        signcount = 1;
                                                    }
                                                    else
                                                    {
                                                        tmpods.Add(cd);
                                                        signcount = 2;
                                                    }
                                                }
                                            }

                                            // First match supplies check time and device; last
                                            // match supplies inspector, agent test, items and
                                            // InspID.
                                            if (signcount != 0)
                                            {
                                                fingerSign.Inspector = tmpods[tmpods.Count - 1].Inspector;
                                                fingerSign.CheckTime = tmpods[0].CheckTime;
                                                fingerSign.DeviceID = tmpods[0].DeviceID;
                                                if (signIndex >= 0)
                                                {
                                                    if (rt.Inspectors[signIndex].InspectorCard.Equals(tmpods[tmpods.Count - 1].Inspector) || rt.Inspectors[signIndex].FingerUsers.Contains(tmpods[tmpods.Count - 1].Inspector))
                                                        fingerSign.isAgent = false;
                                                    else
                                                        fingerSign.isAgent = true;
                                                }
                                                else
                                                    fingerSign.isAgent = tmpods[tmpods.Count - 1].isAgent;
                                                fingerSign.Items = tmpods[tmpods.Count - 1].Items;
                                                fingerSign.InspID = tmpods[tmpods.Count - 1].InspID;

                                                // The last matched scan's OriginID is the sixteenth
                                                // value, as in the route variant.
                                                dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), 0, 0, signcount, 0, fingerSign.CheckTime.ToString(), fingerSign.Inspector.ToString(), fingerSign.DeviceID, fingerSign.isAgent, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID, tmpods[tmpods.Count - 1].OriginID);
                                            }
                                            else
                                            {
                                                fingerSign.CheckTime = new DateTime(2000, 1, 1);
                                                fingerSign.DeviceID = 0;
                                                fingerSign.isAgent = false;
                                                fingerSign.Inspector = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorCard : "";
                                                fingerSign.InspID = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorID : 0;
                                                // Missed daily windows here also write -1 in the
                                                // item columns, the string "0" for isAgent and no
                                                // OriginID.
                                                dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), -1, -1, signcount, -1, "2000-1-1 0:0:0", fingerSign.Inspector, fingerSign.DeviceID, "0", cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);// Sign Item -1
                                            }
                                        }
                                        // One advance per span, after all spots, so every spot in
                                        // the span shares one inspector.
                                        if (signIndex > -1)
                                            signIndex = (signIndex = signIndex + 1) % rt.Inspectors.Count;
                                    }
                                    ctime = ctime.AddDays(1);
                                    break;

                                #endregion

                                #region 每周
                                // Same weekday rule as the route variant, without the RouteID
                                // test.
                                case 1:
                                    if (rt.Days.Contains(int.Parse(ctime.DayOfWeek.ToString("d"))))
                                    {
                                        foreach (CWorkSpan workT in rt.Times)
                                        {
                                            // On a listed weekday each span rebuilds ctime on that
                                            // date with its start time.
                                            ctime = new DateTime(ctime.Year, ctime.Month, ctime.Day, workT.FromTime.Hour, workT.FromTime.Minute, workT.FromTime.Second);

                                            ColdTime = new DateTime(ctime.Year, ctime.Month, ctime.Day, workT.ToTime.Hour, workT.ToTime.Minute, workT.ToTime.Second);
                                            if (ColdTime < ctime)
                                                ColdTime = ColdTime.AddDays(1);


                                            foreach (CCommonSpotInfo cs in Spots)
                                            {
                                                tmpods.Clear();
                                                signcount = 0;
                                                foreach (COriginData cd in OriginSource)
                                                {
                                                    if (cd.CardID == cs.SpotCard && cd.CheckTime >= ctime.AddMinutes(-rt.MaxDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MaxDelay))
                                                    {
                                                        if (cd.CheckTime >= ctime.AddMinutes(-rt.MinDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MinDelay))
                                                        {
                                                            tmpods.Add(cd);
                                                            signcount = 1;
                                                        }
                                                        else
                                                        {
                                                            tmpods.Add(cd);
                                                            signcount = 2;
                                                        }
                                                    }
                                                }

                                                // A matched window writes one row per item of the
                                                // last scan, or a single row with item columns -1
                                                // when it carried none.
                                                if (signcount != 0)
                                                {
                                                    fingerSign.Inspector = tmpods[tmpods.Count - 1].Inspector;
                                                    fingerSign.CheckTime = tmpods[0].CheckTime;
                                                    fingerSign.DeviceID = tmpods[0].DeviceID;
                                                    if (signIndex >= 0)
                                                    {
                                                        if (rt.Inspectors[signIndex].InspectorCard.Equals(tmpods[tmpods.Count - 1].Inspector) || rt.Inspectors[signIndex].FingerUsers.Contains(tmpods[tmpods.Count - 1].Inspector))
                                                            fingerSign.isAgent = false;
                                                        else
                                                            fingerSign.isAgent = true;
                                                    }
                                                    else
                                                        fingerSign.isAgent = tmpods[tmpods.Count - 1].isAgent;
                                                    fingerSign.Items = tmpods[tmpods.Count - 1].Items;
                                                    fingerSign.InspID = tmpods[tmpods.Count - 1].InspID;

                                                    if (tmpods[tmpods.Count - 1].Items.Count > 0)
                                                    {
                                                        itemscount = tmpods[tmpods.Count - 1].Items.Count;
                                                        for (itemid = 0; itemid < itemscount; itemid++)
                                                        {
                                                            // Fifteen values again, so OriginID stays unset on
                                                            // weekly item rows.
                                                            dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), tmpods[tmpods.Count - 1].Items[itemid].ItemID, tmpods[tmpods.Count - 1].Items[itemid].ItemID, signcount, tmpods[tmpods.Count - 1].Items[itemid].ItemID, fingerSign.CheckTime.ToString(), fingerSign.Inspector.ToString(), fingerSign.DeviceID, fingerSign.isAgent, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), -1, -1, signcount, -1, "2000-1-1 0:0:0", fingerSign.Inspector, fingerSign.DeviceID, "0", cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);// Sign Item -1
                                                    }
                                                }
                                                else
                                                {
                                                    fingerSign.Inspector = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorCard : "";
                                                    fingerSign.CheckTime = new DateTime(2000, 1, 1);
                                                    fingerSign.DeviceID = 0;
                                                    fingerSign.isAgent = false;
                                                    fingerSign.InspID = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorID : 0;
                                                    // A missed weekly window writes 0 in the item
                                                    // columns, the due inspector's card and isAgent 0.
                                                    dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), 0, 0, signcount, 0, signcount != 0 ? fingerSign.CheckTime.ToString() : "2000-1-1", signIndex > -1 ? rt.Inspectors[signIndex].InspectorCard.ToString() : fingerSign.Inspector.ToString(), fingerSign.DeviceID, signcount != 0 ? fingerSign.isAgent ? 1 : 0 : 0, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);
                                                }
                                            }
                                            if (signIndex > -1)
                                                signIndex = (signIndex = signIndex + 1) % rt.Inspectors.Count;
                                        }
                                    }
                                    // One day forward, listed or not.
                                    ctime = ctime.AddDays(1);
                                    break;
                                #endregion

                                #region 每月
                                // Same day-of-month rule as the route variant, without the RouteID
                                // test.
                                case 2:
                                    if (rt.Days.Contains(ctime.Day))
                                    {
                                        foreach (CWorkSpan workT in rt.Times)
                                        {
                                            // On a listed day of the month each span rebuilds
                                            // ctime on that date.
                                            ctime = new DateTime(ctime.Year, ctime.Month, ctime.Day, workT.FromTime.Hour, workT.FromTime.Minute, workT.FromTime.Second);

                                            ColdTime = new DateTime(ctime.Year, ctime.Month, ctime.Day, workT.ToTime.Hour, workT.ToTime.Minute, workT.ToTime.Second);
                                            if (ColdTime < ctime)
                                                ColdTime = ColdTime.AddDays(1);


                                            foreach (CCommonSpotInfo cs in Spots)
                                            {
                                                tmpods.Clear();
                                                signcount = 0;
                                                foreach (COriginData cd in OriginSource)
                                                {
                                                    if (cd.CardID == cs.SpotCard && cd.CheckTime >= ctime.AddMinutes(-rt.MaxDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MaxDelay))
                                                    {
                                                        if (cd.CheckTime >= ctime.AddMinutes(-rt.MinDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MinDelay))
                                                        {
                                                            tmpods.Add(cd);
                                                            signcount = 1;
                                                        }
                                                        else
                                                        {
                                                            tmpods.Add(cd);
                                                            signcount = 2;
                                                        }
                                                    }
                                                }

                                                // Matched monthly windows follow the weekly row
                                                // rules: per-item rows, or one -1 row with no items.
                                                if (signcount != 0)
                                                {
                                                    fingerSign.Inspector = tmpods[tmpods.Count - 1].Inspector;
                                                    fingerSign.CheckTime = tmpods[0].CheckTime;
                                                    fingerSign.DeviceID = tmpods[0].DeviceID;
                                                    if (signIndex >= 0)
                                                    {
                                                        if (rt.Inspectors[signIndex].InspectorCard.Equals(tmpods[tmpods.Count - 1].Inspector) || rt.Inspectors[signIndex].FingerUsers.Contains(tmpods[tmpods.Count - 1].Inspector))
                                                            fingerSign.isAgent = false;
                                                        else
                                                            fingerSign.isAgent = true;
                                                    }
                                                    else
                                                        fingerSign.isAgent = tmpods[tmpods.Count - 1].isAgent;
                                                    fingerSign.Items = tmpods[tmpods.Count - 1].Items;
                                                    fingerSign.InspID = tmpods[tmpods.Count - 1].InspID;

                                                    if (tmpods[tmpods.Count - 1].Items.Count > 0)
                                                    {
                                                        itemscount = tmpods[tmpods.Count - 1].Items.Count;
                                                        for (itemid = 0; itemid < itemscount; itemid++)
                                                        {
                                                            dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), tmpods[tmpods.Count - 1].Items[itemid].ItemID, tmpods[tmpods.Count - 1].Items[itemid].ItemID, signcount, tmpods[tmpods.Count - 1].Items[itemid].ItemID, fingerSign.CheckTime.ToString(), fingerSign.Inspector.ToString(), fingerSign.DeviceID, fingerSign.isAgent, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), -1, -1, signcount, -1, "2000-1-1 0:0:0", fingerSign.Inspector, fingerSign.DeviceID, "0", cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);// Sign Item -1
                                                    }
                                                }
                                                else
                                                {
                                                    fingerSign.Inspector = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorCard : "";
                                                    fingerSign.CheckTime = new DateTime(2000, 1, 1);
                                                    fingerSign.DeviceID = 0;
                                                    fingerSign.isAgent = false;
                                                    fingerSign.InspID = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorID : 0;
                                                    // A missed monthly window writes 0 in the item
                                                    // columns and the due inspector's card and ID.
                                                    dt.Rows.Add(rt.RouteID, cs.SpotID, ctime.ToString(), ColdTime.ToString(), 0, 0, signcount, 0, signcount != 0 ? fingerSign.CheckTime.ToString() : "2000-1-1", signIndex > -1 ? rt.Inspectors[signIndex].InspectorCard.ToString() : fingerSign.Inspector.ToString(), fingerSign.DeviceID, signcount != 0 ? fingerSign.isAgent ? 1 : 0 : 0, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID);
                                                }
                                            }
                                            if (signIndex > -1)
                                                signIndex = (signIndex = signIndex + 1) % rt.Inspectors.Count;
                                        }
                                    }
                                    // One day forward, listed or not.
                                    ctime = ctime.AddDays(1);
                                    break;
                                #endregion

                                #region 隔日
                                // Same cycle window as the route variant, without the RouteID
                                // test. Days[0] must be at least 1 here too.
                                case 3:

                                    // fromT becomes the cycle start here as well, replacing the
                                    // plan's clipped start for the rest of this plan.
                                    fromT = new DateTime(ctime.Year, ctime.Month, ctime.Day, 0, 0, 0);
                                    // Example: Days[0] = 7 gives a window from midnight to
                                    // 23:59:59 six days later.
                                    ColdTime = fromT.AddDays(rt.Days[0]).AddSeconds(-1);
                                    foreach (CCommonSpotInfo cs in Spots)
                                    {
                                        signcount = 0;
                                        tmpods.Clear();
                                        foreach (COriginData cd in OriginSource)
                                        {
                                            if (cd.CardID == cs.SpotCard && cd.CheckTime >= fromT.AddMinutes(-rt.MaxDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MaxDelay))
                                            {
                                                // Overwritten by each match, so the last match's
                                                // OriginID is the one kept for the rows below.
                                                fingerSign.OriginID = cd.OriginID;
                                                if (cd.CheckTime >= fromT.AddMinutes(-rt.MinDelay) && cd.CheckTime <= ColdTime.AddMinutes(rt.MinDelay))
                                                {
                                                    tmpods.Add(cd);
                                                    signcount = 1;
                                                }
                                                else
                                                {
                                                    tmpods.Add(cd);
                                                    signcount = 2;
                                                }
                                            }
                                        }

                                        if (signcount != 0)
                                        {
                                            fingerSign.Inspector = tmpods[tmpods.Count - 1].Inspector;
                                            fingerSign.CheckTime = tmpods[0].CheckTime;
                                            fingerSign.DeviceID = tmpods[0].DeviceID;
                                            if (signIndex >= 0)
                                            {
                                                if (rt.Inspectors[signIndex].InspectorCard.Equals(tmpods[tmpods.Count - 1].Inspector) || rt.Inspectors[signIndex].FingerUsers.Contains(tmpods[tmpods.Count - 1].Inspector))
                                                    fingerSign.isAgent = false;
                                                else
                                                    fingerSign.isAgent = true;
                                            }
                                            else
                                                fingerSign.isAgent = tmpods[tmpods.Count - 1].isAgent;
                                            fingerSign.Items = tmpods[tmpods.Count - 1].Items;
                                            fingerSign.InspID = tmpods[tmpods.Count - 1].InspID;

                                            // Items of the last match decide between per-item rows
                                            // and a single -1 row.
                                            if (tmpods[tmpods.Count - 1].Items.Count > 0)
                                            {
                                                itemscount = tmpods[tmpods.Count - 1].Items.Count;
                                                for (i = 0; i < itemscount; i++)
                                                {
                                                    // Per-item cycle rows carry the kept OriginID as the
                                                    // sixteenth value.
                                                    dt.Rows.Add(rt.RouteID, cs.SpotID, fromT.ToString(), ColdTime.ToString(), tmpods[tmpods.Count - 1].Items[i].ItemID, tmpods[tmpods.Count - 1].Items[i].ItemID, signcount, tmpods[tmpods.Count - 1].Items[i].ItemID, fingerSign.CheckTime.ToString(), fingerSign.Inspector.ToString(), fingerSign.DeviceID, fingerSign.isAgent, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID, fingerSign.OriginID);
                                                }
                                            }
                                            else
                                            {
                                                dt.Rows.Add(rt.RouteID, cs.SpotID, fromT.ToString(), ColdTime.ToString(), -1, -1, signcount, -1, "2000-1-1 0:0:0", fingerSign.Inspector, fingerSign.DeviceID, "0", cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID, fingerSign.OriginID);// Sign Item - 1
                                            }
                                        }
                                        else
                                        {
                                            fingerSign.CheckTime = new DateTime(2000, 1, 1);
                                            fingerSign.DeviceID = 0;
                                            fingerSign.isAgent = false;
                                            fingerSign.Inspector = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorCard : "";
                                            fingerSign.InspID = signIndex >= 0 ? rt.Inspectors[signIndex].InspectorID : 0;
                                            // A missed cycle writes OriginID 0 together with the
                                            // due inspector's card and ID.
                                            dt.Rows.Add(rt.RouteID, cs.SpotID, fromT.ToString(), ColdTime.ToString(), 0, 0, signcount, 0, signcount != 0 ? fingerSign.CheckTime.ToString() : "2000-1-1", signIndex > -1 ? rt.Inspectors[signIndex].InspectorCard.ToString() : fingerSign.Inspector.ToString(), fingerSign.DeviceID, signcount != 0 ? fingerSign.isAgent ? 1 : 0 : 0, cs.Orders, signIndex > -1 ? rt.Inspectors[signIndex].InspectorID : 0, fingerSign.InspID, 0);
                                        }
                                    }
                                    // The rotation moves once per cycle, after all spots.
                                    if (signIndex > -1)
                                        signIndex = (signIndex = signIndex + 1) % rt.Inspectors.Count;
                                    // ctime jumps to the next cycle start, so the day loop visits
                                    // one day per cycle.
                                    ctime = fromT.AddDays(rt.Days[0]);
                                    break;

                                #endregion

                                default:
                                    break;
                            }
                        }
                        #endregion
                    }
                }
            }
            else
            {
                // No plan falls in the range, so tell the user and return before the table is
                // filled or the report built.
                MessageBox.Show(cStr.GetStr(mName, "NoSchedual", "There is not any schedual in given time period"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Only buttonX1 is enabled again and the busy label hidden; buttonX2 and buttonX3
                // stay disabled.
                buttonX1.Enabled = true;
                labelX1.Visible = false;
                // Returning here skips the delete, the bulk copy and the report, so PlanTemp65F
                // stays as it was rebuilt, with no rows.
                return;
            }
            // SqlBulkCopy appends, so the table is emptied first. With no column mappings it
            // matches dt to the table by position, and the order agrees because dt's schema was
            // read from this table.
            sqlnew.CommandText = "Delete From " + orgTable;
            // The table was rebuilt at the start, so after this delete it holds exactly the rows
            // about to be copied from dt.
            sqlnew.ExecuteNonQuery();
            sbc.DestinationTableName = orgTable;
            // Every row of dt goes to the server in one WriteToServer call with the copier's
            // default settings.
            sbc.WriteToServer(dt);

            #region 保存信息到数据库/读取数据
            // dtname receives the joined report rows; its columns come from the SELECT list,
            // including CardID, StateIndex and ExceptionName used by the filter and the report.
            DataTable dtname = new DataTable();

            // Only windows whose FromTime lies in the requested range are reported, so an
            // overnight window that starts before ToTime is kept in full. Inspector is resolved
            // two ways: as the card of a user with Removed = 0, and as a fingerprint ID on the
            // same device (FingerHexID with MeterID). Exception names come through PatrolData
            // matched to RouteExceptionID on the same route.
            strsql = string.Format("SELECT A.RouteID, A.SpotID, A.FromTime, A.ToTime, A.StateIndex, A.CheckTime, A.Inspector, A.isAgent, A.Name, A.CardID, A.SpotName, A.UserName, A.FingerUserName, A.Orders, A.PlanInspID, A.CheckInspID, A.OriginID, A.PatrolData, ExceptionTable.ExceptionName, RouteExceptions.ExceptionID FROM ExceptionTable INNER JOIN RouteExceptions ON ExceptionTable.ExceptionID = RouteExceptions.ExceptionID RIGHT OUTER JOIN (SELECT {0}.RouteID, {0}.SpotID, {0}.FromTime, {0}.ToTime, {0}.StateIndex, {0}.CheckTime, {0}.Inspector, {0}.isAgent, Route.Name, Cards.CardID, Cards.Name AS SpotName, Users.UserName AS FingerUserName, {0}.Orders, {0}.PlanInspID, {0}.CheckInspID, {0}.OriginID, OriginData.PatrolData, Users_1.UserName FROM {0} LEFT OUTER JOIN (SELECT UserID, UserName, CardID, TeamID, Remark, Orders, Removed FROM Users AS Users_2 WHERE (Removed = 0)) AS Users_1 ON {0}.Inspector = Users_1.CardID LEFT OUTER JOIN OriginData ON {0}.OriginID = OriginData.OriginID LEFT OUTER JOIN FingerData INNER JOIN Users ON FingerData.UserID = Users.UserID ON {0}.Inspector = FingerData.FingerHexID AND {0}.DeviceID = FingerData.MeterID LEFT OUTER JOIN Cards ON {0}.SpotID = Cards.ID LEFT OUTER JOIN Route ON {0}.RouteID = Route.RouteID) AS A ON RouteExceptions.RouteID = A.RouteID AND RouteExceptions.RouteExceptionID = A.PatrolData WHERE (A.FromTime BETWEEN '{1}' AND '{2}')",
                                                orgTable, FromTime.ToString(UserInfo.DBDateTimeFormat), ToTime.ToString(UserInfo.DBDateTimeFormat));
            // Inside A, Inspector is matched to Users_1 by card, giving UserName, and to
            // FingerData with Users by fingerprint ID and device, giving FingerUserName.
            // A.PatrolData comes from OriginData through the row's OriginID, not from the work
            // table's own PatrolData column, and that is the value compared with RouteExceptionID;
            // rows stored without an OriginID therefore get no exception name. The right outer
            // join keeps every work-table row even when no exception matches.
            sqlnew.CommandText = strsql;

            sda.SelectCommand = sqlnew;
            // The BETWEEN bounds are formatted with UserInfo.DBDateTimeFormat and compared with
            // each row's stored window start.
            sda.Fill(dtname);
            #endregion
            #region 读取报表信息

            // Each checkbox adds one bit: 1 on time, 2 late, 4 missed. Example: on time plus
            // missed gives 5, which becomes "StateIndex=1 OR StateIndex=0". Values 0 and 7 leave
            // the filter empty, so all states show.
            int showcheckinfo = 0;
            // checkBoxX1 selects StateIndex 1, checkBoxX2 StateIndex 2 and checkBoxX3 StateIndex
            // 0, as the cases below show.
            if (checkBoxX1.Checked)
                showcheckinfo = 1;
            if (checkBoxX2.Checked)
                showcheckinfo = showcheckinfo + 2;
            if (checkBoxX3.Checked)
                showcheckinfo = showcheckinfo + 4;

            // filter is a DataView RowFilter expression over dtname's columns, evaluated in
            // memory, not SQL sent to the server.
            string filter = "";
            switch (showcheckinfo)
            {
                case 1: filter = "StateIndex=1"; break;
                case 2: filter = "StateIndex=2"; break;
                case 3: filter = "StateIndex=1 OR StateIndex=2"; break;
                case 4: filter = "StateIndex=0"; break;
                case 5: filter = "StateIndex=1 OR StateIndex=0"; break;
                case 6: filter = "StateIndex=2 OR StateIndex=0"; break;
            }

            // selected counts the checked spots in listViewEx1, and codes collects their card
            // codes, each wrapped in single quotes.
            int selected = 0;
            List<string> codes = new List<string>();
            string wheres = "";
            foreach (ListViewItem lvi in this.listViewEx1.Items)
            {
                if (lvi.Checked)
                {
                    selected++;
                    // SubItems[1] is the list's second column; its text is compared with dtname's
                    // CardID column, so it must hold the spot's card code as stored in Cards.
                    codes.Add("'" + lvi.SubItems[1].Text + "'");
                }
            }
            // The card filter applies only when some but not all spots are checked, so none
            // checked shows every spot, the same as all checked. Example: codes A1 and B2 become
            // CardID IN ('A1','B2').
            if (selected != 0 && selected != listViewEx1.Items.Count)
            {
                foreach (string str in codes)
                {
                    wheres = wheres + " " + str;
                }
                // The codes are first joined with spaces, then the spaces become commas. Example:
                // a space, 'A1', a space, 'B2' trims to two codes with one space between, which
                // the replace turns into 'A1','B2'.
                wheres = wheres.Trim().Replace(" ", ",");
                // A state filter is wrapped in parentheses so its OR stays inside the AND with the
                // card test. Example: CardID IN ('A1') AND (StateIndex=1 OR StateIndex=0).
                if (filter.Length != 0)
                    filter = "CardID IN (" + wheres + ") AND (" + filter + ")";
                else
                    filter = "CardID IN (" + wheres + ")";
            }
            #endregion

            #region 生成报表

            // The header text is looked up under this form's mName category with key
            // ReportListHeader, the English list given as the third argument.
            strline = cStr.GetStr(mName, "ReportListHeader", "Spot Name,From Time,To Time,Check Time,Users,State");

            string[] astr = strline.Split(',');
            // A translated header with fewer than six fields falls back to the English one, so
            // astr[0] to astr[5] always exist.
            if (astr.Length < 6)
            {
                string astr0 = "Spot Name,From Time,To Time,Check Time,Users,State";
                astr = astr0.Split(',');
            }

            // cat0 is the category used for the labels shared by the report, as opposed to mName
            // for this form's own texts.
            string cat0 = "CommonReport";
            string Title = cStr.GetStr(cat0, "Title", "Patrol Result Details Form");
            string PrinDate = cStr.GetStr(cat0, "PrinDate", "Print Time:");
            string SchedualTime = cStr.GetStr(cat0, "SchedualTime", "Schedual Time:");
            string From = cStr.GetStr(cat0, "From", "From:");
            string To = cStr.GetStr(cat0, "To", "To:");
            string Spot = cStr.GetStr(cat0, "Spot", "Spot:");
            string CheckTime = cStr.GetStr(cat0, "CheckTime", "Check Time:");
            string Inspector = cStr.GetStr(cat0, "Inspector", "Inspector:");
            string Result = cStr.GetStr(cat0, "Result", "Result:");

            string Unauthorized = cStr.GetStr(cat0, "Unauthorized", "Unauthorized");
            string ExceptionItem = cStr.GetStr(cat0, "ExceptionItem", "Exception Items");
            string CheckValue = cStr.GetStr(cat0, "CheckValue", "Check Value");
            string Unit = cStr.GetStr(cat0, "Unit", "Unit");
            string TmpStateName;
            // The state names are read by StateIndex: 0 Miss, 1 Normal, 2 Late.
            TmpStateName = cStr.GetStr(mName, "StateName", "Miss,Normal,Late,Miss");
            string addAModeLabel = cStr.GetStr(cat0, "Item", "Check Item");
            string CheckValueM = cStr.GetStr(cat0, "CheckValue", "Check Value");
            string UnitM = cStr.GetStr(cat0, "Unit", "Unit");
            // The report shows the table's DefaultView, so the filter built above applies there.
            dtname.DefaultView.RowFilter = filter;
            // dtname goes to the report with its DefaultView filter, the six column titles, the
            // state names and the item, check value and unit labels. An empty filter string leaves
            // the view unfiltered, so every row is shown.
            GenRDLCReport(dtname, Title, "", astr[0], astr[1], astr[2], astr[3], astr[4],astr[5], TmpStateName, addAModeLabel, CheckValueM, UnitM);
            #endregion
        }
    }
}
