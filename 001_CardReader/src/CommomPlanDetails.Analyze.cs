/*
 * Builds a patrol result report for a time range: each schedule in Plans is expanded into planned
 * visits, every visit is matched against the readings in OriginSource, and one row per visit and
 * spot item is written to the PlanTemp table. First each plan gets an end date from the next plan
 * on its route. Then each plan is clipped to the range, its inspector rotation is positioned from
 * day counts or ListedDays, and its days, spans or periods are walked. Rows collect in a DataTable
 * shaped like PlanTemp, go to the server in one bulk copy and come back with route, spot, item,
 * unit, logic and user names joined in. The state check boxes and the checked list entries then
 * filter that result, and GenRDLCReport receives it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace CardReader
{
    public partial class CommomPlanDetails : Form
    {

        /// <summary>
        /// Runs the whole analysis for FromTime to ToTime and ends by handing the report its data.
        /// Every visit gets a state: 0 when no reading matched, 1 when the last matching reading
        /// lies inside the MinDelay margin, and 2 when it lies only inside the MaxDelay margin.
        /// These are the StateIndex values the check box filter selects on at the end. The
        /// connection cnn must be open, and the form fields Plans, Spots, OriginSource and
        /// DispatchData must be set before the call.
        /// </summary>
        private void Analyze(DateTime FromTime, DateTime ToTime)
        {
            // labelX1 is shown and the three buttons are disabled while the analysis runs. The
            // no-plan exit further down hides labelX1 again and re-enables buttonX1 before it
            // returns.
            labelX1.Visible = true;
            buttonX1.Enabled = false;
            buttonX2.Enabled = false;
            buttonX3.Enabled = false;

            int iRecords = 0;
            // cnn must already be open. Nothing in this method opens it, and ExecuteNonQuery
            // throws on a closed connection. SqlBulkCopy given an open connection uses it as it
            // is.
            SqlBulkCopy objBC = new SqlBulkCopy(cnn);
            // dtDataTable first receives PlanTemp's empty schema and then collects every visit
            // row. After the bulk copy it is replaced by a new table that holds the joined result
            // for the report.
            DataTable dtDataTable = new DataTable();
            // objCMD is reused for the table setup, the delete and the final select. Only the
            // final select adds parameters, so the earlier statements run with none.
            SqlCommand objCMD = new SqlCommand();
            // objDS fills twice: once to read PlanTemp's columns, and once to read the joined
            // result for the report.
            SqlDataAdapter objDS = new SqlDataAdapter();
            // dtFromTime and dtToTime hold the window of the visit being built. dtLower and
            // dtUpper clip one plan to the requested range, and dtCurrent walks from dtLower
            // toward dtUpper one day or one period at a time.
            DateTime dtFromTime, dtToTime, dtUpper, dtLower, dtCurrent;

            // Each plan ends one second before the next plan on the same route starts, so two
            // plans never cover the same moment. Only neighbours are compared, so Plans must be
            // sorted by RouteID and then by ExecutionDate. Example: plans on one route starting 1
            // March and 10 March give the first an EndDate of 9 March 23:59:59.
            for (int i = 0; i < Plans.Count - 1; i++)
            {
                // A change of route ends the run of the current route, so the last plan of each
                // route runs to ToTime. Example: plans on routes 5, 5 and 7 in that order. The
                // first ends one second before the second starts, and the second, followed by
                // route 7, ends at ToTime. With no plans or a single plan this loop does not run
                // at all.
                if (Plans[i + 1].RouteID == Plans[i].RouteID)
                    Plans[i].EndDate = Plans[i + 1].ExecutionDate.AddSeconds(-1);
                else
                    Plans[i].EndDate = ToTime;
            }
            // The command and objBC share cnn, so the table setup, the delete, the bulk copy and
            // the select all run on the same connection.
            objCMD.Connection = cnn;
            // OBJECT_ID on a plain name finds a regular table in the connected database. Each run
            // therefore removes the PlanTemp that an earlier run left and builds it anew.
            string sTempTblName = "PlanTemp";
            string sTableName = "PlanTemp";
            // PlanTemp is dropped and recreated on every run, so its columns always match the
            // order the rows below are written in. Both name variables must hold the same name,
            // because the table is created under one and read, cleared and filled under the other.
            objCMD.CommandText = "IF OBJECT_ID('" + sTempTblName + "') IS NOT NULL DROP TABLE " + sTempTblName + " CREATE TABLE " + sTempTblName + " (RouteID numeric(18,0), SpotID numeric(18,0), FromTime datetime, ToTime datetime, ItemID numeric(18,0), PatrolData numeric(18,4), StateIndex int,UnitID numeric(18,0),CheckTime datetime,Inspector nvarchar(200), DeviceID int,isAgent int, Orders int,PlanInspID numeric(18,0),CheckInspID numeric(18,0))";
            // The DROP and the CREATE run as one batch in one call. The schema select that follows
            // therefore always finds the table in the column layout written above.
            objCMD.ExecuteNonQuery();
            // "1<>1" matches no rows, so Fill brings only the column schema. dtDataTable then
            // holds PlanTemp's columns in table order. Rows.Add fills by position, and SqlBulkCopy
            // without column mappings copies by position. So every Rows.Add below must list its 15
            // values in the CREATE TABLE order.
            objCMD.CommandText = "Select * From " + sTableName + " Where 1<>1";
            // The same command object now carries the schema query. The adapter runs it only when
            // Fill is called on the next line.
            objDS.SelectCommand = objCMD;
            // After Fill, dtDataTable has 15 typed columns and no rows. Rows.Add converts each
            // value to its column's type. That is how the date strings, the bool isAgent and the
            // text "0" end up in the datetime and int columns.
            objDS.Fill(dtDataTable);

            // OriginCol collects the readings matched to one visit, in the order of OriginSource.
            // It is cleared before each spot of each span or period.
            List<COriginData> OriginCol = new List<COriginData>();
            // iPatrol holds the state of the visit being built: 0 missed, 1 on time, 2 late. It
            // becomes the StateIndex column.
            int iPatrol = 0;
            // Inspector is the index into the current plan's Inspectors of the person on duty for
            // the span or period being built. It is -1 when the plan has no inspectors, and every
            // later use tests for that before indexing. Each plan sets it anew.
            int Inspector = 0;
            // DaysPlan counts how far the plan has run by dtLower. For daily and periodic plans it
            // is whole calendar days. For weekly and monthly plans it is the number of listed
            // days.
            long DaysPlan = 0;
            // One oMaxCD object is reused for every visit of every plan. Rows.Add copies its
            // values at the time of the call. A field that is not assigned for a visit keeps the
            // value left by an earlier one.
            COriginData oMaxCD = new COriginData();

            // With no plans the method shows a message and returns before any delete or bulk copy.
            // PlanTemp then keeps the empty state it was just created in.
            if (Plans.Count > 0)
            {
                // The loop above stops one short of the end, so the last plan gets its EndDate
                // here.
                Plans[Plans.Count - 1].EndDate = ToTime;
                // Plans are processed in list order, and the rows of all plans collect in the same
                // dtDataTable before the single write to the server.
                foreach (CCommonSchedual oSch in Plans)
                {                                                   
                    // Clips the plan to the requested range. Visits run from the later of the plan
                    // start and FromTime up to the earlier of the plan end and ToTime.
                    if (oSch.ExecutionDate > FromTime) dtLower = oSch.ExecutionDate;
                    else dtLower = FromTime;
                    // If a plan ends before FromTime or starts after ToTime, dtLower is at or past
                    // dtUpper. Its day loop then never runs and the plan adds no rows, although
                    // its rotation is still computed.
                    if (oSch.EndDate < ToTime) dtUpper = oSch.EndDate;
                    else dtUpper = ToTime;
                    
                    // dtCurrent starts at dtLower, time of day included. The spans below use only
                    // its date. Example: FromTime 1 May 00:00 and ToTime 3 May 00:00 process 1 May
                    // and 2 May. The loop stops when dtCurrent reaches 3 May 00:00.
                    dtCurrent = dtLower;
                    iRecords++;
                    // The rotation is positioned only when the plan names inspectors. An empty
                    // list takes the else branch, which sets -1.
                    if (oSch.Inspectors.Count > 0)
                    {
                        // TimeSpan.Days counts whole days and drops the rest. A dtLower 3 days and
                        // 20 hours after ExecutionDate gives 3.
                        DaysPlan = (dtLower - oSch.ExecutionDate).Days;
                        // Weekly and monthly plans move the rotation only on their listed days,
                        // so only those days since the plan started count.
                        if ((int)oSch.PlanType == 1 || (int)oSch.PlanType == 2)
                            DaysPlan = ListedDays(oSch, dtLower);
                        // Inspectors.Count is at least 1 inside this block, so neither modulo here
                        // divides by zero. Daily plans also take the first branch, with DaysPlan
                        // as whole calendar days since ExecutionDate.
                        if ((int)oSch.PlanType != 3)
                        {
                            // Finds where the rotation stands at dtLower, counting one inspector
                            // per time span since the plan started. Multiplication and modulo bind
                            // left to right, so this is (DaysPlan * Times.Count) %
                            // Inspectors.Count. Example: 4 days in, 2 spans and 3 inspectors give
                            // 8 % 3 = 2.
                            Inspector = (int)DaysPlan * oSch.Times.Count % oSch.Inspectors.Count;
                        }
                        else
                        {
                            // One inspector serves each cycle of Days[0] days. Example: Days[0] of
                            // 7, 10 days in and 3 inspectors give 10 / 7 = 1, then 1 % 3 = 1.
                            // Days[0] must not be 0, or this throws DivideByZeroException.
                            Inspector = (int)DaysPlan / oSch.Days[0] % oSch.Inspectors.Count;
                        }
                    }
                    else
                        Inspector = -1;


                    // With DispatchData set, a reading must also carry the plan's RouteID to
                    // count.
                    if (DispatchData)
                    {
                        // dtCurrent keeps the time of day of dtLower. Any day whose dtCurrent is
                        // before dtUpper gets all of its spans, even spans that start after
                        // dtUpper.
                        while (dtCurrent < dtUpper)
                        {
                            // PlanType 0 repeats every day. Type 1 repeats on the weekdays listed
                            // in Days, type 2 on the days of the month listed in Days, and type 3
                            // once per period of Days[0] days. PlanType must be 0 to 3, because
                            // any other value never advances dtCurrent and this loop does not end.
                            switch ((int)oSch.PlanType)
                            {
                                // Daily plans: every day from dtCurrent gets every span in Times,
                                // and each span gets one visit per spot.
                                case 0:
                                    // Spans run in the order of Times. That is also the order in
                                    // which the rotation steps through the inspectors within one
                                    // day.
                                    foreach (CWorkSpan oSpan in oSch.Times)
                                    {
                                        // The span's clock times are placed on the current day.
                                        // Only the time part of the span's FromTime and ToTime is
                                        // used.
                                        dtFromTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, oSpan.FromTime.Hour, oSpan.FromTime.Minute, oSpan.FromTime.Second);
                                        dtToTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, oSpan.ToTime.Hour, oSpan.ToTime.Minute, oSpan.ToTime.Second);
                                        // A span that crosses midnight ends on the next day.
                                        // Example: 22:00 to 06:00 on 5 May becomes 5 May 22:00 to
                                        // 6 May 06:00.
                                        if (dtToTime < dtFromTime)
                                            dtToTime = dtToTime.AddDays(1);
                                        // Each spot in Spots is checked for each span, so one day
                                        // gives Times.Count times Spots.Count visits. Example: 2
                                        // spans and 3 spots give 6 visits, each with at least one
                                        // row.
                                        foreach (CCommonSpotInfo oSpot in Spots)
                                        {
                                            // OriginCol and iPatrol start fresh for every spot
                                            // within every span.
                                            OriginCol.Clear();
                                            iPatrol = 0;
                                            // Every reading in OriginSource is scanned for every
                                            // visit. The work therefore grows with days times
                                            // spans times spots times readings.
                                            foreach (COriginData oCD in OriginSource)
                                            {
                                                // A reading belongs to this visit when it has the
                                                // plan's route and the spot's card, and its time
                                                // falls between MaxDelay minutes before the span and
                                                // MaxDelay minutes after it.
                                                if (oCD.RouteID == oSch.RouteID && oCD.CardID.Equals(oSpot.SpotCard) &&
                                                    oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MaxDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MaxDelay))
                                                {
                                                    // A reading inside the MinDelay margin marks the
                                                    // visit on time (1). A reading inside only the
                                                    // MaxDelay margin marks it late (2). iPatrol ends
                                                    // with the state of the last matching reading in
                                                    // OriginSource order. Example: span 08:00 to 09:00,
                                                    // MinDelay 5 and MaxDelay 30: a reading at 09:04
                                                    // gives 1, one at 09:20 gives 2, and one at 09:40 is
                                                    // ignored. With no match the state stays 0, which
                                                    // means missed.
                                                    if (oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MinDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MinDelay))
                                                    { OriginCol.Add(oCD); iPatrol = 1; }
                                                    else
                                                    { OriginCol.Add(oCD); iPatrol = 2; }
                                                }
                                            }
                                            // iPatrol is set only where a reading is added to
                                            // OriginCol. A nonzero state therefore guarantees that
                                            // the first and last entries read below exist.
                                            if (iPatrol != 0)
                                            {
                                                // The check time and device come from the first
                                                // matching reading. The inspector, item values and
                                                // InspID come from the last one.
                                                oMaxCD.Inspector = OriginCol[OriginCol.Count - 1].Inspector;
                                                // Example: readings at 08:10 and 08:40 for the same
                                                // visit, in that list order. The visit takes the
                                                // check time 08:10 and that reading's device, but
                                                // the inspector, values and InspID of the 08:40
                                                // reading.
                                                oMaxCD.CheckTime = OriginCol[0].CheckTime;
                                                oMaxCD.DeviceID = OriginCol[0].DeviceID;
                                                // With a scheduled inspector, isAgent is true when
                                                // the last reading's Inspector differs from that
                                                // person's card and from every one of their
                                                // fingerprint IDs. Example: the rota entry has card
                                                // C1 and fingerprint IDs F1 and F2. A reading stored
                                                // as F2 gives false, and one stored as C9 gives
                                                // true. Without a scheduled inspector, the reading's
                                                // own isAgent flag is kept.
                                                if (Inspector >= 0)
                                                {
                                                    if (oSch.Inspectors[Inspector].InspectorCard.Equals(OriginCol[OriginCol.Count - 1].Inspector) ||
                                                        oSch.Inspectors[Inspector].FingerUsers.Contains(OriginCol[OriginCol.Count - 1].Inspector))
                                                    {
                                                        oMaxCD.isAgent = false;
                                                    }
                                                    else
                                                        oMaxCD.isAgent = true;
                                                }
                                                else
                                                    oMaxCD.isAgent = OriginCol[OriginCol.Count - 1].isAgent;
                                                // List is a reference type, so oMaxCD.Items now
                                                // refers to the reading's own list rather than a
                                                // copy. The values written below are that reading's
                                                // values.
                                                oMaxCD.Items = OriginCol[OriginCol.Count - 1].Items;
                                                // InspID is the user found for the reading and goes
                                                // into the CheckInspID column. The scheduled
                                                // inspector's ID goes into PlanInspID.
                                                oMaxCD.InspID = OriginCol[OriginCol.Count - 1].InspID;
                                            }
                                            else
                                            {
                                                // A missed visit gets 2000-01-01 as its check time
                                                // and device 0. It gets the scheduled inspector's
                                                // card and ID when there is one, or an empty card
                                                // and 0 otherwise.
                                                oMaxCD.CheckTime = new DateTime(2000, 1, 1);
                                                oMaxCD.DeviceID = 0;
                                                oMaxCD.isAgent = false;
                                                // On a miss the row carries the scheduled inspector,
                                                // not a reading's inspector.
                                                oMaxCD.Inspector = Inspector >= 0 ? oSch.Inspectors[Inspector].InspectorCard : "";
                                                oMaxCD.InspID = Inspector >= 0 ? oSch.Inspectors[Inspector].InspectorID : 0;
                                            }

                                            // A spot with items gets one row per spot item. All
                                            // rows of one visit share the window, state, check
                                            // time, device and inspector values.
                                            if (oSpot.Items.Count > 0)
                                            {
                                                // In these rows the eighth value, written to UnitID,
                                                // repeats the spot item's ItemID. The fourteenth
                                                // value is the scheduled inspector's ID or 0, and
                                                // the fifteenth is oMaxCD.InspID.
                                                if (iPatrol != 0)
                                                {
                                                    // The loop runs over the spot's items, so any values
                                                    // a reading carries past the spot's item count are
                                                    // not written.
                                                    for (int j = 0; j < oSpot.Items.Count; j++)
                                                    {
                                                        // Spot items and reading values are paired by
                                                        // position. Spot items beyond the number of values
                                                        // the reading carries get a PatrolData of 0.
                                                        if (j < oMaxCD.Items.Count)
                                                            dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[j].ItemID, oMaxCD.Items[j].CheckData, iPatrol, oSpot.Items[j].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                        else
                                                            dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[j].ItemID, 0, iPatrol, oSpot.Items[j].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                    }
                                                }
                                                else
                                                {
                                                    // Missed visits still get one row per spot item,
                                                    // with PatrolData 0, the literal check time
                                                    // "2000-1-1 0:0:0" and isAgent 0.
                                                    for (int j = 0; j < oSpot.Items.Count; j++)
                                                        dtDataTable.Rows.Add(
                                                            oSch.RouteID, 
                                                            oSpot.SpotID,
                                                            dtFromTime.ToString(),
                                                            dtToTime.ToString(),
                                                            oSpot.Items[j].ItemID, 
                                                            0, 
                                                            iPatrol,
                                                            oSpot.Items[j].ItemID,
                                                            "2000-1-1 0:0:0",
                                                            oMaxCD.Inspector, 
                                                            oMaxCD.DeviceID,
                                                            "0", 
                                                            oSpot.Orders,
                                                            Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0,
                                                            oMaxCD.InspID);
                                                }
                                            }
                                            else
                                            {
                                                // A spot without items gets one row per visit, with
                                                // ItemID -1 and UnitID 0.
                                                dtDataTable.Rows.Add(
                                                    oSch.RouteID, 
                                                    oSpot.SpotID, 
                                                    dtFromTime.ToString(), 
                                                    dtToTime.ToString(),
                                                    -1, 0, iPatrol, 0, 
                                                    oMaxCD.CheckTime.ToString(), 
                                                    oMaxCD.Inspector.ToString(), 
                                                    oMaxCD.DeviceID,
                                                    iPatrol != 0 ? oMaxCD.isAgent ? 1 : 0 : 0, 
                                                    oSpot.Orders, 
                                                    Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0,
                                                    oMaxCD.InspID);
                                            }
                                        }
                                        // The rotation moves on once per span. With 3 inspectors
                                        // and 2 spans, the first day goes 0, 1 and the next day
                                        // goes 2, 0. The guard matters because a modulo by an
                                        // empty inspector list would throw.
                                        if(Inspector>-1)
                                            Inspector = (Inspector+1) % oSch.Inspectors.Count;
                                    }
                                    // Daily plans step one calendar day per pass. A span of that
                                    // day may still reach into the next day through the midnight
                                    // rule above.
                                    dtCurrent = dtCurrent.AddDays(1);
                                    break;
                                // Weekly plans visit only on the weekdays listed in Days. The
                                // rotation starts where ListedDays left it, because only listed
                                // days were counted.
                                case 1:
                                    // DayOfWeek formatted with "d" is its number, from Sunday 0 to
                                    // Saturday 6. Days must hold weekday numbers in that range.
                                    if (oSch.Days.Contains(int.Parse(dtCurrent.DayOfWeek.ToString("d"))))
                                    {
                                        // From here each listed day is handled as in daily plans:
                                        // clock times taken from each span, the midnight rule, and
                                        // one visit per spot.
                                        foreach (CWorkSpan oSpan in oSch.Times)
                                        {
                                            dtFromTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, oSpan.FromTime.Hour, oSpan.FromTime.Minute, oSpan.FromTime.Second);
                                            dtToTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, oSpan.ToTime.Hour, oSpan.ToTime.Minute, oSpan.ToTime.Second);
                                            if (dtToTime < dtFromTime)
                                                dtToTime = dtToTime.AddDays(1);
                                            foreach (CCommonSpotInfo oSpot in Spots)
                                            {
                                                OriginCol.Clear();
                                                iPatrol = 0;
                                                foreach (COriginData oCD in OriginSource)
                                                {
                                                    // Same route, card and margin test as for daily
                                                    // plans.
                                                    if (oCD.RouteID == oSch.RouteID && oCD.CardID == oSpot.SpotCard &&
                                                        oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MaxDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MaxDelay))
                                                    {
                                                        // Only readings already inside the MaxDelay margin
                                                        // reach this test. If MinDelay is larger than
                                                        // MaxDelay, every matching reading therefore counts
                                                        // as on time and no visit is marked late.
                                                        if (oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MinDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MinDelay))
                                                        { OriginCol.Add(oCD); iPatrol = 1; }
                                                        else
                                                        { OriginCol.Add(oCD); iPatrol = 2; }
                                                    }
                                                }
                                                if (iPatrol != 0)
                                                {
                                                    oMaxCD.Inspector = OriginCol[OriginCol.Count - 1].Inspector;
                                                    // OriginCol keeps the order of OriginSource. "First"
                                                    // and "last" follow that order and match check-time
                                                    // order only when OriginSource is sorted by time.
                                                    oMaxCD.CheckTime = OriginCol[0].CheckTime;
                                                    oMaxCD.DeviceID = OriginCol[0].DeviceID;
                                                    if (Inspector > -1)
                                                    {
                                                        if (oSch.Inspectors[Inspector].InspectorCard.Equals(OriginCol[OriginCol.Count - 1].Inspector) ||
                                                            oSch.Inspectors[Inspector].FingerUsers.Contains(OriginCol[OriginCol.Count - 1].Inspector))
                                                        {
                                                            oMaxCD.isAgent = false;
                                                        }
                                                        else
                                                            oMaxCD.isAgent = true;
                                                    }
                                                    else
                                                        oMaxCD.isAgent = OriginCol[OriginCol.Count - 1].isAgent;
                                                    oMaxCD.Items = OriginCol[OriginCol.Count - 1].Items;
                                                    oMaxCD.InspID = OriginCol[OriginCol.Count - 1].InspID;
                                                }
                                                else
                                                {
                                                    oMaxCD.Inspector = Inspector >= 0 ? oSch.Inspectors[Inspector].InspectorCard : "";

                                                    // The check time of a missed visit reaches the table
                                                    // in two forms. Rows for spot items use the literal
                                                    // "2000-1-1 0:0:0", and the item-less row of weekly,
                                                    // monthly and periodic plans uses "2000-1-1". Both
                                                    // name 1 January 2000.
                                                    oMaxCD.CheckTime = new DateTime(2000, 1, 1);
                                                    oMaxCD.DeviceID = 0;
                                                    oMaxCD.isAgent = false;
                                                    oMaxCD.InspID = Inspector >= 0 ? oSch.Inspectors[Inspector].InspectorID : 0;
                                                }

                                                // The rows for a weekly visit follow the same layout
                                                // and item pairing as those for a daily visit.
                                                if (oSpot.Items.Count > 0)
                                                {
                                                    if (iPatrol != 0)
                                                    {
                                                        for (int i = 0; i < oSpot.Items.Count; i++)
                                                        {
                                                            if (i < oMaxCD.Items.Count)
                                                                dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, oMaxCD.Items[i].CheckData, iPatrol, oSpot.Items[i].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                            else
                                                                dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, 0, iPatrol, oSpot.Items[i].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        for (int i = 0; i < oSpot.Items.Count; i++)
                                                            dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, 0, iPatrol, oSpot.Items[i].ItemID, "2000-1-1 0:0:0", oMaxCD.Inspector, oMaxCD.DeviceID, "0", oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                    }
                                                }
                                                else
                                                {
                                                    // A spot without items here gets ItemID 0 instead of
                                                    // -1. When an inspector is scheduled, the row shows
                                                    // that inspector's card even if someone else
                                                    // checked. A missed visit gets the check time
                                                    // "2000-1-1".
                                                    dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), 0, 0, iPatrol, 0, iPatrol != 0 ? oMaxCD.CheckTime.ToString() : "2000-1-1", Inspector > -1 ? oSch.Inspectors[Inspector].InspectorCard.ToString() : oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, iPatrol != 0 ? oMaxCD.isAgent ? 1 : 0 : 0, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                }
                                            }
                                            // The rotation moves only on days listed in Days, once
                                            // per span.
                                            if (Inspector > -1)
                                                Inspector = (Inspector+1) % oSch.Inspectors.Count;
                                        }
                                    }
                                    // dtCurrent advances one day whether or not the day was
                                    // scheduled.
                                    dtCurrent = dtCurrent.AddDays(1);
                                    break;
                                // Monthly plans compare dtCurrent.Day with Days. Listing 1 and 15,
                                // for example, gives visits on the 1st and the 15th of every month
                                // in the range.
                                case 2:
                                    // Days holds days of the month. A day number the month lacks,
                                    // such as 31 in April, gives no visit that month.
                                    if (oSch.Days.Contains(dtCurrent.Day))
                                    {
                                        // Each listed day of the month gets every span, in the
                                        // order of Times, with one visit per spot.
                                        foreach (CWorkSpan oSpan in oSch.Times)
                                        {
                                            dtFromTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, oSpan.FromTime.Hour, oSpan.FromTime.Minute, oSpan.FromTime.Second);
                                            dtToTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, oSpan.ToTime.Hour, oSpan.ToTime.Minute, oSpan.ToTime.Second);
                                            if (dtToTime < dtFromTime)
                                                dtToTime = dtToTime.AddDays(1);
                                            foreach (CCommonSpotInfo oSpot in Spots)
                                            {
                                                OriginCol.Clear();
                                                iPatrol = 0;
                                                foreach (COriginData oCD in OriginSource)
                                                {
                                                    // Same route, card and margin test as for daily
                                                    // plans.
                                                    if (oCD.RouteID == oSch.RouteID && oCD.CardID == oSpot.SpotCard &&
                                                        oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MaxDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MaxDelay))
                                                    {
                                                        if (oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MinDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MinDelay))
                                                        { OriginCol.Add(oCD); iPatrol = 1; }
                                                        else
                                                        { OriginCol.Add(oCD); iPatrol = 2; }
                                                    }
                                                }
                                                if (iPatrol != 0)
                                                {
                                                    oMaxCD.Inspector = OriginCol[OriginCol.Count - 1].Inspector;
                                                    oMaxCD.CheckTime = OriginCol[0].CheckTime;
                                                    oMaxCD.DeviceID = OriginCol[0].DeviceID;
                                                    // The scheduled inspector is the one at the rotation
                                                    // position for this span. Whether a reading counts
                                                    // as an agent's therefore depends on which span it
                                                    // falls in, not only on who read the card.
                                                    if (Inspector >= 0)
                                                    {
                                                        if (oSch.Inspectors[Inspector].InspectorCard.Equals(OriginCol[OriginCol.Count - 1].Inspector) ||
                                                            oSch.Inspectors[Inspector].FingerUsers.Contains(OriginCol[OriginCol.Count - 1].Inspector))
                                                        {
                                                            oMaxCD.isAgent = false;
                                                        }
                                                        else
                                                            oMaxCD.isAgent = true;
                                                    }
                                                    else
                                                        oMaxCD.isAgent = OriginCol[OriginCol.Count - 1].isAgent;
                                                    oMaxCD.Items = OriginCol[OriginCol.Count - 1].Items;
                                                    oMaxCD.InspID = OriginCol[OriginCol.Count - 1].InspID;
                                                }
                                                else
                                                {
                                                    // A missed visit carries the scheduled inspector's
                                                    // card in Inspector and their ID in InspID. The
                                                    // later join on Users.CardID can then name that
                                                    // person even without a reading.
                                                    oMaxCD.Inspector = Inspector >= 0 ? oSch.Inspectors[Inspector].InspectorCard : "";
                                                    oMaxCD.CheckTime = new DateTime(2000, 1, 1);
                                                    oMaxCD.DeviceID = 0;
                                                    oMaxCD.isAgent = false;
                                                    oMaxCD.InspID = Inspector >= 0 ? oSch.Inspectors[Inspector].InspectorID : 0;
                                                }

                                                if (oSpot.Items.Count > 0)
                                                {
                                                    if (iPatrol != 0)
                                                    {
                                                        for (int i = 0; i < oSpot.Items.Count; i++)
                                                        {
                                                            if (i < oMaxCD.Items.Count)
                                                                dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, oMaxCD.Items[i].CheckData, iPatrol, oSpot.Items[i].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                            else
                                                                dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, 0, iPatrol, oSpot.Items[i].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        for (int i = 0; i < oSpot.Items.Count; i++)
                                                            dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, 0, iPatrol, oSpot.Items[i].ItemID, "2000-1-1 0:0:0", oMaxCD.Inspector, oMaxCD.DeviceID, "0", oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                    }
                                                }
                                                else
                                                {
                                                    // A spot without items writes isAgent 1 only for a
                                                    // visit that matched a reading whose inspector was
                                                    // not the rota's. A missed visit writes 0.
                                                    dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), 0, 0, iPatrol, 0, iPatrol != 0 ? oMaxCD.CheckTime.ToString() : "2000-1-1", Inspector > -1 ? oSch.Inspectors[Inspector].InspectorCard.ToString() : oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, iPatrol != 0 ? oMaxCD.isAgent ? 1 : 0 : 0, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                }
                                            }
                                            if (Inspector > -1)
                                                Inspector = (Inspector + 1) % oSch.Inspectors.Count;
                                        }
                                    }
                                    // Days not in the list still move dtCurrent by one day, so the
                                    // loop walks the whole range day by day and tests each date.
                                    dtCurrent = dtCurrent.AddDays(1);
                                    break;
                                // Periodic plans: the window is a whole block of Days[0] days, the
                                // spans in Times are not used, and each spot gets one visit per
                                // block.
                                case 3:
                                    // A period starts at midnight of dtCurrent and lasts Days[0]
                                    // days, ending one second short. Example: Days[0] of 7
                                    // starting on a Monday gives Monday 00:00:00 to Sunday
                                    // 23:59:59.
                                    dtFromTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, 0, 0, 0);
                                    // Example: dtCurrent at 1 May 08:00 with Days[0] of 3 gives 1
                                    // May 00:00:00 to 3 May 23:59:59. The next pass starts at 4
                                    // May 08:00 and is again reduced to midnight. Blocks are
                                    // counted from dtLower, not from ExecutionDate.
                                    dtToTime = dtFromTime.AddDays(oSch.Days[0]).AddSeconds(-1);
                                    // Each spot gets one visit for the whole period, with the Min
                                    // and Max margins applied around the period's two ends.
                                    foreach (CCommonSpotInfo oSpot in Spots)
                                    {
                                        iPatrol = 0;
                                        OriginCol.Clear();
                                        foreach (COriginData oCD in OriginSource)
                                        {
                                            // The margins stretch the block at both ends. With
                                            // MaxDelay 60 and MinDelay 30, a reading at 00:30 on
                                            // the day after the block still matches, and it is
                                            // marked late because it lies past the 30-minute
                                            // margin.
                                            if (oCD.RouteID == oSch.RouteID && oCD.CardID == oSpot.SpotCard &&
                                                oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MaxDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MaxDelay))
                                            {
                                                if (oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MinDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MinDelay))
                                                { OriginCol.Add(oCD); iPatrol = 1; }
                                                else
                                                { OriginCol.Add(oCD); iPatrol = 2; }
                                            }
                                        }
                                        if (iPatrol != 0)
                                        {
                                            // Over a block of several days many readings may match
                                            // one spot. The earliest in list order gives the check
                                            // time and device, and the latest gives the inspector,
                                            // values and InspID.
                                            oMaxCD.Inspector = OriginCol[OriginCol.Count - 1].Inspector;
                                            oMaxCD.CheckTime = OriginCol[0].CheckTime;
                                            oMaxCD.DeviceID = OriginCol[0].DeviceID;
                                            if (Inspector > -1)
                                            {
                                                if (oSch.Inspectors[Inspector].InspectorCard.Equals(OriginCol[OriginCol.Count - 1].Inspector) ||
                                                    oSch.Inspectors[Inspector].FingerUsers.Contains(OriginCol[OriginCol.Count - 1].Inspector))
                                                {
                                                    oMaxCD.isAgent = false;
                                                }
                                                else
                                                    oMaxCD.isAgent = true;
                                            }
                                            else
                                                oMaxCD.isAgent = OriginCol[OriginCol.Count - 1].isAgent;
                                            oMaxCD.Items = OriginCol[OriginCol.Count - 1].Items;
                                            oMaxCD.InspID = OriginCol[OriginCol.Count - 1].InspID;
                                        }
                                        else
                                        {
                                            oMaxCD.Inspector = Inspector >= 0 ? oSch.Inspectors[Inspector].InspectorCard : "";
                                            oMaxCD.CheckTime = new DateTime(2000, 1, 1);
                                            oMaxCD.DeviceID = 0;
                                            oMaxCD.isAgent = false;
                                            oMaxCD.InspID = Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0;
                                        }
                                        // Spots with items get one row per spot item for the
                                        // block, paired with the reading's values by position, as
                                        // for span visits.
                                        if (oSpot.Items.Count > 0)
                                        {
                                            if (iPatrol != 0)
                                            {
                                                for (int i = 0; i < oSpot.Items.Count; i++)
                                                {
                                                    if (i < oMaxCD.Items.Count)
                                                        dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, oMaxCD.Items[i].CheckData, iPatrol, oSpot.Items[i].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                    else
                                                        dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, 0, iPatrol, oSpot.Items[i].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                }
                                            }
                                            else
                                            {
                                                for (int i = 0; i < oSpot.Items.Count; i++)
                                                    dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, 0, iPatrol, oSpot.Items[i].ItemID, "2000-1-1 0:0:0", oMaxCD.Inspector, oMaxCD.DeviceID, "0", oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                            }
                                        }
                                        else
                                        {
                                            // isAgent is set false on a miss, so this writes 0 for
                                            // missed visits without testing iPatrol.
                                            dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), 0, 0, iPatrol, 0, iPatrol != 0 ? oMaxCD.CheckTime.ToString() : "2000-1-1", Inspector > -1 ? oSch.Inspectors[Inspector].InspectorCard.ToString() : oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent ? 1 : 0, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                        }
                                    }
                                    // The rotation moves on once per period, not once per span.
                                    if (Inspector > -1)
                                        Inspector = (Inspector+1) % oSch.Inspectors.Count;
                                    // Days[0] must be at least 1, or dtCurrent never moves. The
                                    // last period is written in full even when it runs past
                                    // dtUpper.
                                    dtCurrent = dtCurrent.AddDays(oSch.Days[0]);
                                    break;
                            }
                        }
                    }
                    else //no dispatch
                    {
                        // This walks the schedule the same way as the DispatchData branch. Only
                        // the reading test differs.
                        while (dtCurrent < dtUpper)
                        {
                            // PlanType selects the same four schedules as in the DispatchData
                            // branch, and any other value again leaves dtCurrent unchanged.
                            switch ((int)oSch.PlanType)
                            {
                                case 0:
                                    // Daily spans are placed on the current day and wrapped past
                                    // midnight in the same way as in the DispatchData branch.
                                    foreach (CWorkSpan oSpan in oSch.Times)
                                    {
                                        dtFromTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, oSpan.FromTime.Hour, oSpan.FromTime.Minute, oSpan.FromTime.Second);
                                        dtToTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, oSpan.ToTime.Hour, oSpan.ToTime.Minute, oSpan.ToTime.Second);
                                        if (dtToTime < dtFromTime)
                                            dtToTime = dtToTime.AddDays(1);
                                        foreach (CCommonSpotInfo oSpot in Spots)
                                        {
                                            OriginCol.Clear();
                                            iPatrol = 0;
                                            foreach (COriginData oCD in OriginSource)
                                            {
                                                // Only the card and the time are tested here. A
                                                // reading taken under any route counts for this
                                                // plan.
                                                if (oCD.CardID == oSpot.SpotCard &&
                                                    oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MaxDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MaxDelay))
                                                {
                                                    if (oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MinDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MinDelay))
                                                    { OriginCol.Add(oCD); iPatrol = 1; }
                                                    else
                                                    { OriginCol.Add(oCD); iPatrol = 2; }
                                                }
                                            }
                                            if (iPatrol != 0)
                                            {
                                                oMaxCD.Inspector = OriginCol[OriginCol.Count - 1].Inspector;
                                                oMaxCD.CheckTime = OriginCol[0].CheckTime;
                                                oMaxCD.DeviceID = OriginCol[0].DeviceID;
                                                if (Inspector > -1)
                                                {
                                                    if (oSch.Inspectors[Inspector].InspectorCard.Equals(OriginCol[OriginCol.Count - 1].Inspector) ||
                                                        oSch.Inspectors[Inspector].FingerUsers.Contains(OriginCol[OriginCol.Count - 1].Inspector))
                                                    {
                                                        oMaxCD.isAgent = false;
                                                    }
                                                    else
                                                        oMaxCD.isAgent = true;
                                                }
                                                else
                                                    oMaxCD.isAgent = OriginCol[OriginCol.Count - 1].isAgent;
                                                // In daily plans of this branch, the number of
                                                // values the last reading carries decides how many
                                                // rows the visit gets below.
                                                oMaxCD.Items = OriginCol[OriginCol.Count - 1].Items;
                                                oMaxCD.InspID = OriginCol[OriginCol.Count - 1].InspID;
                                            }
                                            else
                                            {
                                                oMaxCD.CheckTime = new DateTime(2000, 1, 1);
                                                oMaxCD.DeviceID = 0;
                                                oMaxCD.isAgent = false;
                                                oMaxCD.Inspector = Inspector > -1 ? oSch.Inspectors[Inspector].InspectorCard : "";
                                                oMaxCD.InspID = Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0;
                                                // A miss has no reading, so no item values: the
                                                // visit gets the single ItemID -1 row of its spot,
                                                // not the items of an earlier spot's reading.
                                                oMaxCD.Items = new List<COriginItem>();
                                            }

                                            // In this branch of daily plans, rows follow the
                                            // reading's items rather than the spot's. Each row
                                            // takes its UnitID from the reading item.
                                            if (oMaxCD.Items.Count > 0)
                                            {
                                                if (iPatrol != 0)
                                                {
                                                    // Example: a reading carrying three values gives
                                                    // three rows, each with that reading's ItemID, value
                                                    // and UnitID, whatever items the spot lists.
                                                    for (int j = 0; j < oMaxCD.Items.Count; j++)
                                                    {
                                                        if (j < oMaxCD.Items.Count)
                                                            dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oMaxCD.Items[j].ItemID, oMaxCD.Items[j].CheckData, iPatrol, oMaxCD.Items[j].UnitID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                        else
                                                            dtDataTable.Rows.Add(oSch.RouteID, oMaxCD.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oMaxCD.Items[j].ItemID, 0, iPatrol, oMaxCD.Items[j].UnitID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                    }
                                                }
                                                else
                                                {
                                                    for (int j = 0; j < oMaxCD.Items.Count; j++)
                                                        dtDataTable.Rows.Add(oSch.RouteID, oMaxCD.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oMaxCD.Items[j].ItemID, 0, iPatrol, oMaxCD.Items[j].UnitID, "2000-1-1 0:0:0", oMaxCD.Inspector, oMaxCD.DeviceID, "0", oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                }
                                            }
                                            else
                                            {
                                                // A visit with no item values gets a single row with
                                                // ItemID -1.
                                                dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), -1, 0, iPatrol, 0, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, iPatrol != 0 ? oMaxCD.isAgent ? 1 : 0 : 0, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                            }
                                        }
                                        // The rotation steps once per span, as in the DispatchData
                                        // branch, after all spots of the span have their rows.
                                        if (Inspector > -1)
                                            Inspector = (Inspector+1) % oSch.Inspectors.Count;
                                    }
                                    dtCurrent = dtCurrent.AddDays(1);
                                    break;
                                case 1:
                                    // Same weekday test as in the DispatchData branch.
                                    if (oSch.Days.Contains(int.Parse(dtCurrent.DayOfWeek.ToString("d"))))
                                    {
                                        // Listed weekdays are expanded into spans and spots as in
                                        // the DispatchData branch. Only the reading test below
                                        // leaves out the route.
                                        foreach (CWorkSpan oSpan in oSch.Times)
                                        {
                                            dtFromTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, oSpan.FromTime.Hour, oSpan.FromTime.Minute, oSpan.FromTime.Second);
                                            dtToTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, oSpan.ToTime.Hour, oSpan.ToTime.Minute, oSpan.ToTime.Second);
                                            if (dtToTime < dtFromTime)
                                                dtToTime = dtToTime.AddDays(1);
                                            foreach (CCommonSpotInfo oSpot in Spots)
                                            {
                                                OriginCol.Clear();
                                                iPatrol = 0;
                                                foreach (COriginData oCD in OriginSource)
                                                {
                                                    // Card and time only, without the route.
                                                    if (oCD.CardID == oSpot.SpotCard &&
                                                        oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MaxDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MaxDelay))
                                                    {
                                                        if (oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MinDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MinDelay))
                                                        { OriginCol.Add(oCD); iPatrol = 1; }
                                                        else
                                                        { OriginCol.Add(oCD); iPatrol = 2; }
                                                    }
                                                }
                                                if (iPatrol != 0)
                                                {
                                                    oMaxCD.Inspector = OriginCol[OriginCol.Count - 1].Inspector;
                                                    oMaxCD.CheckTime = OriginCol[0].CheckTime;
                                                    oMaxCD.DeviceID = OriginCol[0].DeviceID;
                                                    if (Inspector > -1)
                                                    {
                                                        if (oSch.Inspectors[Inspector].InspectorCard.Equals(OriginCol[OriginCol.Count - 1].Inspector) ||
                                                            oSch.Inspectors[Inspector].FingerUsers.Contains(OriginCol[OriginCol.Count - 1].Inspector))
                                                        {
                                                            oMaxCD.isAgent = false;
                                                        }
                                                        else
                                                            oMaxCD.isAgent = true;
                                                    }
                                                    else                                                
                                                        oMaxCD.isAgent = OriginCol[OriginCol.Count - 1].isAgent;
                                                    oMaxCD.Items = OriginCol[OriginCol.Count - 1].Items;
                                                    oMaxCD.InspID = OriginCol[OriginCol.Count - 1].InspID;
                                               }
                                                else
                                                {
                                                    oMaxCD.Inspector = Inspector > -1 ? oSch.Inspectors[Inspector].InspectorCard : "";
                                                    oMaxCD.CheckTime = new DateTime(2000, 1, 1);
                                                    oMaxCD.DeviceID = 0;
                                                    oMaxCD.isAgent = false;
                                                    oMaxCD.InspID = Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0;
                                                }

                                                // Weekly plans in this branch go back to the spot's
                                                // items and pair the reading's values with them by
                                                // position.
                                                if (oSpot.Items.Count > 0)
                                                {
                                                    if (iPatrol != 0)
                                                    {
                                                        for (int i = 0; i < oSpot.Items.Count; i++)
                                                        {
                                                            if (i < oMaxCD.Items.Count)
                                                                dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, oMaxCD.Items[i].CheckData, iPatrol, oSpot.Items[i].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                            else
                                                                dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, 0, iPatrol, oSpot.Items[i].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        for (int i = 0; i < oSpot.Items.Count; i++)
                                                            dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, 0, iPatrol, oSpot.Items[i].ItemID, "2000-1-1 0:0:0", oMaxCD.Inspector, oMaxCD.DeviceID, "0", oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                    }
                                                }
                                                else
                                                {
                                                    // Spots without items get ItemID 0 and the scheduled
                                                    // inspector's card when one is set.
                                                    dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), 0, 0, iPatrol, 0, iPatrol != 0 ? oMaxCD.CheckTime.ToString() : "2000-1-1", Inspector > -1 ? oSch.Inspectors[Inspector].InspectorCard.ToString() : oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, iPatrol != 0 ? oMaxCD.isAgent ? 1 : 0 : 0, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                }
                                            }
                                            if (Inspector > -1)
                                                Inspector = (Inspector + 1) % oSch.Inspectors.Count;
                                        }
                                    }
                                    // Weekdays that are not listed still move dtCurrent by one
                                    // day.
                                    dtCurrent = dtCurrent.AddDays(1);
                                    break;
                                case 2:
                                    // Days holds days of the month, as in the DispatchData branch.
                                    if (oSch.Days.Contains(dtCurrent.Day))
                                    {
                                        // Each listed day of the month gets every span and every
                                        // spot, with readings matched by card and time alone.
                                        foreach (CWorkSpan oSpan in oSch.Times)
                                        {
                                            dtFromTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, oSpan.FromTime.Hour, oSpan.FromTime.Minute, oSpan.FromTime.Second);
                                            dtToTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, oSpan.ToTime.Hour, oSpan.ToTime.Minute, oSpan.ToTime.Second);
                                            if (dtToTime < dtFromTime)
                                                dtToTime = dtToTime.AddDays(1);
                                            foreach (CCommonSpotInfo oSpot in Spots)
                                            {
                                                OriginCol.Clear();
                                                iPatrol = 0;
                                                foreach (COriginData oCD in OriginSource)
                                                {
                                                    // Card and time only, without the route.
                                                    if (oCD.CardID == oSpot.SpotCard &&
                                                        oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MaxDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MaxDelay))
                                                    {
                                                        if (oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MinDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MinDelay))
                                                        { OriginCol.Add(oCD); iPatrol = 1; }
                                                        else
                                                        { OriginCol.Add(oCD); iPatrol = 2; }
                                                    }
                                                }
                                                if (iPatrol != 0)
                                                {
                                                    oMaxCD.Inspector = OriginCol[OriginCol.Count - 1].Inspector;
                                                    oMaxCD.CheckTime = OriginCol[0].CheckTime;
                                                    oMaxCD.DeviceID = OriginCol[0].DeviceID;
                                                    if (Inspector > -1)
                                                    {
                                                        if (oSch.Inspectors[Inspector].InspectorCard.Equals(OriginCol[OriginCol.Count - 1].Inspector) ||
                                                            oSch.Inspectors[Inspector].FingerUsers.Contains(OriginCol[OriginCol.Count - 1].Inspector))
                                                        {
                                                            oMaxCD.isAgent = false;
                                                        }
                                                        else
                                                            oMaxCD.isAgent = true;
                                                    }
                                                    else
                                                        oMaxCD.isAgent = OriginCol[OriginCol.Count - 1].isAgent;
                                                    oMaxCD.Items = OriginCol[OriginCol.Count - 1].Items;
                                                    oMaxCD.InspID = OriginCol[OriginCol.Count - 1].InspID;
                                                }
                                                else
                                                {
                                                    oMaxCD.Inspector = Inspector > -1 ? oSch.Inspectors[Inspector].InspectorCard : "";
                                                    oMaxCD.CheckTime = new DateTime(2000, 1, 1);
                                                    oMaxCD.DeviceID = 0;
                                                    oMaxCD.isAgent = false;
                                                    oMaxCD.InspID = Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0;
                                                }

                                                if (oSpot.Items.Count > 0)
                                                {
                                                    if (iPatrol != 0)
                                                    {
                                                        for (int i = 0; i < oSpot.Items.Count; i++)
                                                        {
                                                            if (i < oMaxCD.Items.Count)
                                                                dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, oMaxCD.Items[i].CheckData, iPatrol, oSpot.Items[i].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                            else
                                                                dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, 0, iPatrol, oSpot.Items[i].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        for (int i = 0; i < oSpot.Items.Count; i++)
                                                            dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, 0, iPatrol, oSpot.Items[i].ItemID, "2000-1-1 0:0:0", oMaxCD.Inspector, oMaxCD.DeviceID, "0", oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                    }
                                                }
                                                else
                                                {
                                                    dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), 0, 0, iPatrol, 0, iPatrol != 0 ? oMaxCD.CheckTime.ToString() : "2000-1-1", Inspector > -1 ? oSch.Inspectors[Inspector].InspectorCard.ToString() : oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, iPatrol != 0 ? oMaxCD.isAgent ? 1 : 0 : 0, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                }
                                            }
                                            if (Inspector > -1)
                                                Inspector = (Inspector + 1) % oSch.Inspectors.Count;
                                        }
                                    }
                                    dtCurrent = dtCurrent.AddDays(1);
                                    break;
                                case 3:
                                    // Same period window as in the DispatchData branch: Days[0]
                                    // days from midnight, minus one second.
                                    dtFromTime = new DateTime(dtCurrent.Year, dtCurrent.Month, dtCurrent.Day, 0, 0, 0);
                                    dtToTime = dtFromTime.AddDays(oSch.Days[0]).AddSeconds(-1);
                                    // Each spot gets one visit per block, matched by card and time
                                    // only, so a card read during the block on any route fills it.
                                    foreach (CCommonSpotInfo oSpot in Spots)
                                    {
                                        iPatrol = 0;
                                        OriginCol.Clear();
                                        foreach (COriginData oCD in OriginSource)
                                        {
                                            // Card and time only, without the route.
                                            if (oCD.CardID == oSpot.SpotCard && 
                                                oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MaxDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MaxDelay))
                                            {
                                                if (oCD.CheckTime >= dtFromTime.AddMinutes(-oSch.MinDelay) && oCD.CheckTime <= dtToTime.AddMinutes(oSch.MinDelay))
                                                { OriginCol.Add(oCD); iPatrol = 1; }
                                                else
                                                { OriginCol.Add(oCD); iPatrol = 2; }
                                            }
                                        }
                                        if (iPatrol != 0)
                                        {
                                            oMaxCD.Inspector = OriginCol[OriginCol.Count - 1].Inspector;
                                            oMaxCD.CheckTime = OriginCol[0].CheckTime;
                                            oMaxCD.DeviceID = OriginCol[0].DeviceID;
                                            if (Inspector > -1)
                                            {
                                                if (oSch.Inspectors[Inspector].InspectorCard.Equals(OriginCol[OriginCol.Count - 1].Inspector) ||
                                                    oSch.Inspectors[Inspector].FingerUsers.Contains(OriginCol[OriginCol.Count - 1].Inspector))
                                                {
                                                    oMaxCD.isAgent = false;
                                                }
                                                else
                                                    oMaxCD.isAgent = true;
                                            }
                                            else
                                                oMaxCD.isAgent = OriginCol[OriginCol.Count - 1].isAgent;
                                            oMaxCD.Items = OriginCol[OriginCol.Count - 1].Items;
                                            oMaxCD.InspID = OriginCol[OriginCol.Count - 1].InspID;
                                        }
                                        else
                                        {
                                            oMaxCD.Inspector = Inspector > -1 ? oSch.Inspectors[Inspector].InspectorCard : "";
                                            oMaxCD.CheckTime = new DateTime(2000, 1, 1);
                                            oMaxCD.DeviceID = 0;
                                            oMaxCD.isAgent = false;
                                            oMaxCD.InspID = Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0;
                                        }

                                        if (oSpot.Items.Count > 0)
                                        {
                                            if (iPatrol != 0)
                                            {
                                                for (int i = 0; i < oSpot.Items.Count; i++)
                                                {
                                                    if (i < oMaxCD.Items.Count)
                                                        dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, oMaxCD.Items[i].CheckData, iPatrol, oSpot.Items[i].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                    else
                                                        dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, 0, iPatrol, oSpot.Items[i].ItemID, oMaxCD.CheckTime.ToString(), oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                                }
                                            }
                                            else
                                            {
                                                for (int i = 0; i < oSpot.Items.Count; i++)
                                                    dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), oSpot.Items[i].ItemID, 0, iPatrol, oSpot.Items[i].ItemID, "2000-1-1 0:0:0", oMaxCD.Inspector, oMaxCD.DeviceID, "0", oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                            }
                                        }
                                        else
                                        {
                                            dtDataTable.Rows.Add(oSch.RouteID, oSpot.SpotID, dtFromTime.ToString(), dtToTime.ToString(), 0, 0, iPatrol, 0, iPatrol != 0 ? oMaxCD.CheckTime.ToString() : "2000-1-1", Inspector > -1 ? oSch.Inspectors[Inspector].InspectorCard.ToString() : oMaxCD.Inspector.ToString(), oMaxCD.DeviceID, oMaxCD.isAgent ? 1 : 0, oSpot.Orders, Inspector > -1 ? oSch.Inspectors[Inspector].InspectorID : 0, oMaxCD.InspID);
                                        }
                                    }
                                    // One inspector serves the whole block before the rotation
                                    // moves on, as in the DispatchData branch.
                                    if (Inspector > -1)
                                        Inspector = (Inspector + 1) % oSch.Inspectors.Count;
                                    // Steps a whole period, so Days[0] must be at least 1 here
                                    // too.
                                    dtCurrent = dtCurrent.AddDays(oSch.Days[0]);
                                    break;
                            }
                        }
                    }
                }
            }
            else 
            {
                // The message text is looked up through cStr.GetStr under mName and the key
                // NoSchedual, with the English sentence passed along with the key.
                MessageBox.Show(cStr.GetStr(mName, "NoSchedual", "There is not any schedual in given time period"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // buttonX1 is re-enabled and labelX1 hidden here, so the form can be used again
                // after the message.
                buttonX1.Enabled = true;
                labelX1.Visible = false;
                return;
            }

            // Clears PlanTemp and then loads every generated visit row in a single bulk copy.
            objCMD.CommandText = "Delete From " + sTableName;
            objCMD.ExecuteNonQuery();
            objBC.DestinationTableName = sTableName;
            // Every visit row, hit or miss, reaches PlanTemp. The select below therefore sees all
            // states, and the filters afterwards decide which rows the report shows.
            objBC.WriteToServer(dtDataTable);
            
            //查询数据
            dtDataTable = new DataTable();
            // Re-reads the visit rows with names joined in. These are the route name, the spot
            // card and name, the item name, type and unit, and the logic name whose
            // RouteLogicItemID equals PatrolData. It also adds the user whose card equals
            // Inspector among users with Removed = 0, and the fingerprint user whose FingerHexID
            // equals Inspector on the same device. The outer joins from PlanTemp keep a visit row
            // even when no name is found.
            objCMD.CommandText = string.Format("SELECT {0}.RouteID, {0}.SpotID, {0}.FromTime, {0}.ToTime, {0}.ItemID, {0}.PatrolData, {0}.StateIndex, {0}.CheckTime, {0}.Inspector, {0}.isAgent, Route.Name, ItemTable.ItemName, ItemTable.ItemType, UnitTable.UnitName, Cards.CardID, Cards.Name AS SpotName, Users.UserName AS FingerUserName, LogicTable.LogicName, {0}.Orders, {0}.PlanInspID, {0}.CheckInspID, Users_1.UserName FROM {0} LEFT OUTER JOIN (SELECT UserID, UserName, CardID, TeamID, Remark, Orders, Removed FROM Users AS Users_2 WHERE (Removed = 0)) AS Users_1 ON {0}.Inspector = Users_1.CardID LEFT OUTER JOIN RouteLogicItems INNER JOIN LogicTable ON RouteLogicItems.LogicID = LogicTable.LogicID ON {0}.RouteID = RouteLogicItems.RouteID AND {0}.PatrolData = RouteLogicItems.RouteLogicItemID LEFT OUTER JOIN FingerData INNER JOIN Users ON FingerData.UserID = Users.UserID ON {0}.Inspector = FingerData.FingerHexID AND {0}.DeviceID = FingerData.MeterID LEFT OUTER JOIN Cards ON {0}.SpotID = Cards.ID LEFT OUTER JOIN UnitTable RIGHT OUTER JOIN RouteUnit ON UnitTable.UnitID = RouteUnit.UnitID RIGHT OUTER JOIN CheckTable LEFT OUTER JOIN ItemTable ON CheckTable.ItemID = ItemTable.ItemID RIGHT OUTER JOIN RouteCheckItem AS RouteCheckItem_1 ON CheckTable.CheckTableID = RouteCheckItem_1.ItemID AND CheckTable.RouteID = RouteCheckItem_1.RouteID ON RouteUnit.RouteUnitID = RouteCheckItem_1.RouteUnitID AND RouteUnit.RouteID = RouteCheckItem_1.RouteID ON {0}.RouteID = RouteCheckItem_1.RouteID AND {0}.SpotID = RouteCheckItem_1.LocusID AND {0}.ItemID = RouteCheckItem_1.RouteCheckItemID LEFT OUTER JOIN Route ON {0}.RouteID = Route.RouteID WHERE ({0}.FromTime BETWEEN @FromTime AND @ToTime)", sTableName);
            // The bounds are passed as text in UserInfo.DBDateTimeFormat. Only visits whose
            // FromTime lies in the range are returned, so a span that starts before ToTime is
            // included even when it ends after it.
            objCMD.Parameters.AddWithValue("@FromTime", FromTime.ToString(UserInfo.DBDateTimeFormat));
            // These are the only parameters on objCMD, because the earlier statements added none.
            // They fill @FromTime and @ToTime in the select text.
            objCMD.Parameters.AddWithValue("@ToTime", ToTime.ToString(UserInfo.DBDateTimeFormat));
            // The adapter gets the same command again, which now carries the select text and its
            // two parameters.
            objDS.SelectCommand = objCMD;
            // A LEFT OUTER JOIN repeats a PlanTemp row once for each match. If two users with
            // Removed = 0 share one card, for example, a visit read with that card appears twice
            // in the result.
            objDS.Fill(dtDataTable);

            //过滤数据
            int Filter = 0;
            // sb gathers the RowFilter expression for the result's view. An empty expression
            // leaves every row visible.
            StringBuilder sb = new StringBuilder();
            // Filter is a bit mask: checkBoxX1 adds 1 for state 1, checkBoxX2 adds 2 for state 2,
            // and checkBoxX3 adds 4 for state 0.
            if (checkBoxX1.Checked) Filter = 1;
            if (checkBoxX2.Checked) Filter += 2;
            if (checkBoxX3.Checked) Filter += 4;
            // Filter 0 and Filter 7 match no case, so with no box or all three boxes checked sb
            // stays empty and no state restriction applies. Example: boxes 1 and 3 give 5, which
            // keeps on-time and missed rows.
            switch (Filter)
            {
                case 1: sb.Append("StateIndex=1"); break;
                case 2: sb.Append("StateIndex=2"); break;
                case 3: sb.Append("StateIndex=1 OR StateIndex=2"); break;
                case 4: sb.Append("StateIndex=0"); break;
                case 5: sb.Append("StateIndex=1 OR StateIndex=0"); break;
                case 6: sb.Append("StateIndex=2 OR StateIndex=0"); break;
            }
            // Selected counts the checked entries of listViewEx1, and lstTmp holds the text of
            // each one's second column wrapped in single quotes.
            int Selected = 0;
            List<string> lstTmp = new List<string>();
            string Mobiles = "";
            foreach (ListViewItem lvi in listViewEx1.Items)
            {
                if (lvi.Checked == true)
                {
                    Selected++;
                    lstTmp.Add("'" + lvi.SubItems[1].Text + "'");
                }
            }
            // Cards restrict the view only when some but not all entries are checked. With none or
            // all checked, rows of every spot stay in.
            if (Selected != 0 && Selected != listViewEx1.Items.Count)
            {
                foreach (string s in lstTmp)
                { Mobiles = Mobiles + " " + s; }
                // The quoted cards are joined by spaces and each space becomes an OR. Example:
                // 'A1' and 'B2' give 'A1' OR CardID='B2'. With state 1 also chosen, the filter
                // reads (StateIndex=1) And (CardID='A1' OR CardID='B2'). CardID here is the
                // Cards.CardID column of the joined result.
                Mobiles = Mobiles.Trim().Replace(" ", " OR CardID=");
                // The states are bracketed so the spots restrict all of them, not only the last.
                if (sb.Length > 0)
                    sb.Insert(0, "(").Append(") And (CardID=" + Mobiles + ")");
                else
                    sb.Append("CardID=" + Mobiles + "");
            }

            // The report call reads sHeaders[0] to sHeaders[5]. A translated header with fewer
            // than six comma-separated names falls back to the default list.
            string sHeader = cStr.GetStr(mName, "ReportListHeader", "Spot Name,From Time,To Time,Check Time,Users,State");
            // Split yields one header per comma, in order. Empty names between commas still count
            // toward the six.
            string[] sHeaders = sHeader.Split(',');

            //下面是生成报表
            if (sHeaders.Length < 6)
            {
                // The default list has exactly six names, so sHeaders[0] to sHeaders[5] exist
                // after this.
                sHeader = "Spot Name,From Time,To Time,Check Time,Users,State";
                sHeaders = sHeader.Split(',');
            }

            // The report's captions are read from the CommonReport group, while the headers and
            // the state names come from this form's own group mName.
            string Group = "CommonReport";
            string gTitle = cStr.GetStr(Group, "Title", "Patrol Result Details Form");
            string gPrintDate = cStr.GetStr(Group, "PrinDate", "Print Time:");
            string gSchedualTime = cStr.GetStr(Group, "SchedualTime", "Schedual Time:");
            string gFrom = cStr.GetStr(Group, "From", "From:");
            string gTo = cStr.GetStr(Group, "To", "To:");
            string gSpot = cStr.GetStr(Group, "Spot", "Spot:");
            string gCheckTime = cStr.GetStr(Group, "CheckTime", "Check Time:");
            string gInspector = cStr.GetStr(Group, "Inspector", "Inspector:");
            string gResult = cStr.GetStr(Group, "Result", "Result:");
            string gUnauthorized = cStr.GetStr(Group, "Unauthorized", "Unauthorized");
            string gItem = cStr.GetStr(Group, "Item", "Check Items");
            string gCheckValue = cStr.GetStr(Group, "CheckValue", "Check Value");
            string gUnit = cStr.GetStr(Group, "Unit", "Unit");
            // sResults is one comma-separated text of state names and goes to the report unsplit.
            string sResults = cStr.GetStr(mName, "StateName", "Miss,Normal,Late,Miss");
            string iItem = cStr.GetStr(Group, "Item", "Check Item");
            string iCheckValue = cStr.GetStr(Group, "CheckValue", "Check Value");
            string iUnit = cStr.GetStr(Group, "Unit", "Unit");

            // The report shows the table's DefaultView, so the filter built above applies there.
            dtDataTable.DefaultView.RowFilter = sb.ToString();
            // The report receives the filtered table, the title, an empty second text, the six
            // column headers, the state names, and the item, value and unit captions.
            this.GenRDLCReport(dtDataTable, gTitle, "", sHeaders[0], sHeaders[1], sHeaders[2], sHeaders[3], sHeaders[4], sHeaders[5], sResults, iItem, iCheckValue, iUnit);
        }

        /// <summary>
        /// The days from the plan's start to the day before UpTo that a weekly or monthly plan lists
        /// in Days: weekdays from Sunday 0 for PlanType 1, days of the month for PlanType 2.
        /// </summary>
        private static long ListedDays(CCommonSchedual Plan, DateTime UpTo)
        {
            // count starts at 0, so a plan whose ExecutionDate falls on or after UpTo's date gives
            // 0 and its rotation starts at the first inspector.
            long count = 0;
            // Only dates are compared. The start day counts if it is listed, and UpTo's own day
            // does not. Example: PlanType 1 with Days 1 and 3, a start on a Monday the 1st, and
            // UpTo the following Monday the 8th. Monday the 1st and Wednesday the 3rd count,
            // giving 2. Any PlanType other than 1 is counted by day of the month.
            for (DateTime day = Plan.ExecutionDate.Date; day < UpTo.Date; day = day.AddDays(1))
                if (Plan.Days.Contains(Plan.PlanType == 1 ? (int)day.DayOfWeek : day.Day))
                    count++;
            // Analyze multiplies the result by the spans per day and takes it modulo the inspector
            // count. Example: 2 listed days, 2 spans and 3 inspectors give 4 % 3 = 1.
            return count;
        }
    }
}
