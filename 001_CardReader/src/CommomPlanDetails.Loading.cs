/*
 * Sets up the patrol-results window and loads its data. On load it sets the captions, presets the
 * date range to the current month and builds the route tree from the Route table, recursing over
 * ParentID. Choosing a route lists its active spot cards in visiting order. The Load and Read
 * helpers fill the shared Plans, Spots and OriginSource lists for a comma-separated set of route
 * IDs; the 65F variants differ only in how check items or exception codes are taken. GenRDLCReport
 * binds a finished table to the local report. Every query runs on the shared connection cnn, which
 * the closing handler closes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevComponents.AdvTree;
using DevComponents.DotNetBar;
using Microsoft.Reporting.WinForms;

namespace CardReader
{
    public partial class CommomPlanDetails : Form
    {
        private void CommomPlanDetails_Load(object sender, EventArgs e)
        {
            // Each caption comes from cStr.GetStr under the section mName. The three state
            // checkboxes fall back to the sPunctual, sUnpunctual and sMiss fields rather than to
            // literal text.
            this.Text = cStr.GetStr(mName, "Title", "Patrol Result Details");
            expandablePanel1.TitleText = cStr.GetStr(mName, "Requirement", "Requirement Panel");
            label1.Text = cStr.GetStr(mName, "FromTime", "From:");
            label2.Text = cStr.GetStr(mName, "ToTime", "To:");
            label3.Text = cStr.GetStr(mName, "PatrolRoute", "Patrol Route:");
            label4.Text = cStr.GetStr(mName, "PatrolSpot", "Patrol Spot:");
            label5.Text = cStr.GetStr(mName, "Filter", "Filter");
            listViewEx1.Columns[0].Text = cStr.GetStr(mName, "Spot", "Spot Name");
            listViewEx1.Columns[1].Text = cStr.GetStr(mName, "CardID", "Card ID");
            checkBoxX1.Text = cStr.GetStr(mName, "Punctual", sPunctual);
            checkBoxX2.Text = cStr.GetStr(mName, "Unpunctual", sUnpunctual);
            checkBoxX3.Text = cStr.GetStr(mName, "Miss", sMiss);
            buttonX1.Text = cStr.GetStr(mName, "Search", "Search");
            buttonX2.Text = cStr.GetStr(mName, "Print", "Print");
            buttonX3.Text = cStr.GetStr(mName, "Export", "Export");
            // The loading notice is read from the "DataQuery" section, not from mName, so this
            // window shows the same text as the data query window.
            labelX1.Text = cStr.GetStr("DataQuery", "Msg1", "Loading Data...\n\nPlease Wait.");
            dateTimeInput1.CustomFormat = cStr.DateTimeFormat;
            dateTimeInput2.CustomFormat = cStr.DateTimeFormat;

            // The whole current month, as in the other report windows.
            dateTimeInput1.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            // Adding a month and stepping back one second gives the last second of the current
            // month. For example, in March the range runs from 1 March 00:00:00 to 31 March
            // 23:59:59.
            dateTimeInput2.Value = dateTimeInput1.Value.AddMonths(1).AddSeconds(-1);

            // The whole Route table is read once, and BindTreeData walks it in memory instead of
            // querying again for each level.
            SqlDataAdapter da = new SqlDataAdapter("Select * from Route", cnn);
            DataTable dt = new DataTable();
            try
            {
                da.Fill(dt);
                // The root node is named "0" so that top-level routes, whose ParentID is 0, attach
                // under it. comboTree1_SelectedIndexChanged and FindParentRouteID both treat the
                // name "0" as the root.
                Node nod = new Node();
                nod.Name = "0";
                nod.Text = cStr.GetStr("Global", "RouteRoot", "Route");
                comboTree1.Nodes.Add(nod);
                BindTreeData(0, nod, dt);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The adapter is disposed after the try block, so it is released whether the fill
            // succeeded or the error was shown.
            da.Dispose();
        }

        /// <summary>
        /// Routes the user may not open are shown in red, as in the other route trees.
        /// </summary>
        private void BindTreeData(decimal ParentID, Node ParentNod, DataTable dt)
        {
            // A red text style is created on each call and shared by the restricted nodes of that
            // level.
            ElementStyle style = new ElementStyle();
            style.TextColor = Color.Red;
            // dt.Select keeps only the rows whose ParentID equals the given ID, and the call
            // recurses once per child. The ParentID chain must therefore end at 0, because a row
            // that led back to itself would recurse without end.
            foreach (DataRow dr in dt.Select("ParentID=" + ParentID))
            {
                Node nod = new Node();
                nod.Name = dr["RouteID"].ToString();
                nod.Text = dr["Name"].ToString();
                // User 1 and members of group 1 see every route normally. Other users see a route
                // in red unless its ID text is found anywhere in RoutePermit by IndexOf.
                if (UserInfo.UserID != 1 && UserInfo.GroupID != 1 && UserInfo.RoutePermit.IndexOf(nod.Name) < 0)
                    nod.Style = style;
                ParentNod.Nodes.Add(nod);
                // Each parent is expanded as children are added, so the whole tree opens fully
                // expanded.
                ParentNod.Expand();
                // The node name holds the RouteID as text and is parsed back to decimal to filter
                // the next level.
                BindTreeData(decimal.Parse(nod.Name), nod, dt);
            }
        }

        private void comboTree1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The list is cleared before the checks, so choosing the root or nothing leaves it
            // empty.
            listViewEx1.Items.Clear();
            if (comboTree1.SelectedNode == null || comboTree1.SelectedNode.Name == "0")
                return;
            // Removed cards are left out. Rows come in RouteSetting.Orders sequence, which is the
            // spot order of the route.
            SqlCommand cmd = new SqlCommand("SELECT Cards.Name, Cards.CardID FROM RouteSetting INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID WHERE RouteSetting.RouteID=@RouteID AND Cards.Removed=0 ORDER BY RouteSetting.Orders", cnn);
            // The node name is the RouteID, parsed to decimal because the root "0" has already
            // been excluded.
            cmd.Parameters.AddWithValue("@RouteID", decimal.Parse(comboTree1.SelectedNode.Name));
            try
            {
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        ListViewItem item = new ListViewItem(dr["Name"].ToString());
                        item.SubItems.Add(dr["CardID"].ToString());
                        listViewEx1.Items.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The command is disposed outside the try block, so it is released even when the
            // reader failed.
            cmd.Dispose();
        }

        private void buttonX2_Click(object sender, EventArgs e)
        {
            // Printing requires the same ExportReport right as exporting, and user 1 is exempt
            // from the check.
            if (!UserInfo.UserRight.ExportReport && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // This prints whatever report GenRDLCReport last loaded into rp.
            rp.PrintDialog();
        }

        private void buttonX3_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.ExportReport && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "PDF files (*.pdf)|*.pdf|Excel files (*.xls)|*.xls";
            dlg.RestoreDirectory = true;
            try
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // FilterIndex is 1-based, so 2 is the Excel entry of the filter. Any other
                    // choice renders PDF.
                    byte[] bytes = rp.LocalReport.Render(dlg.FilterIndex == 2 ? "EXCEL" : "PDF");
                    File.WriteAllBytes(dlg.FileName, bytes);
                    if (MessageBox.Show(cStr.GetStr(mName, "Exported", "File exported, do you want to open it now?"), "",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // The exported file is opened with the program the shell associates with
                        // its extension.
                        Process.Start(dlg.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures of the dialog, the rendering, the file write or the launch all end up
                // in this one message box.
                MessageBox.Show(ex.Message);
            }
            dlg.Dispose();
        }

        private void CommomPlanDetails_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the shared connection here ends every query method of this form, since none
            // of them opens cnn itself.
            cnn.Close();
        }

        /// <summary>
        /// IDs of every route below the node, each after a space, e.g. " 12 15".
        /// </summary>
        private string FindChildRouteID(Node nod)
        {
            string s = "";
            // Descendants come depth first and the node itself is left out. For example, children
            // 12 (with child 15) and 20 give " 12 15 20".
            foreach (Node n in nod.Nodes)
                s = s + " " + n.Name + FindChildRouteID(n);
            return s;
        }

        /// <summary>
        /// IDs of the node and of the routes above it, up to the root "0", e.g. " 7 3".
        /// </summary>
        private string FindParentRouteID(Node nod)
        {
            string s = "";
            // The walk starts at the node itself and climbs until it reaches the root named "0" or
            // a node with no parent.
            for (Node n = nod; n != null && n.Name != "0"; n = n.Parent)
                s = s + " " + n.Name;
            return s;
        }

        /// <summary>
        /// Adds one parameter per ID of a comma-separated list and returns their names for an
        /// IN (...) clause.
        /// </summary>
        private static string InList(SqlCommand cmd, string Prefix, string Values, bool Numeric)
        {
            // Empty entries are dropped, so "3,,5" yields two parameters, and an empty string
            // yields an empty list. For example, prefix "r" and "3,5" add @r0=3 and @r1=5 and
            // return "@r0,@r1". With Numeric set, a value that is not a number makes decimal.Parse
            // throw. The prefix keeps two lists in one command apart, as ReadOrigin does with "r"
            // and "c".
            string[] v = Values.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < v.Length; i++)
            {
                cmd.Parameters.AddWithValue("@" + Prefix + i, Numeric ? (object)decimal.Parse(v[i]) : v[i]);
                v[i] = "@" + Prefix + i;
            }
            return string.Join(",", v);
        }

        /// <summary>
        /// The schedules of the routes, sorted by route and start as the analysis needs them,
        /// each with its days, spans and ordered rotation.
        /// </summary>
        private void LoadSchedual(string RouteIDs)
        {
            // One command and one adapter serve all four queries. The adapter's SelectCommand is
            // cmd, so changing CommandText changes what the next Fill runs.
            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            DataTable dt = new DataTable();
            cmd.Connection = cnn;
            try
            {
                // Schedules are sorted by route and then by start date. The route parameters added
                // here are needed only for this first fill.
                cmd.CommandText = "SELECT PlanID, RouteID, ExecuteDate, PlanType, MinDelay, MaxDelay FROM PlanCollections WHERE RouteID IN (" + InList(cmd, "r", RouteIDs, true) + ") ORDER BY RouteID, ExecuteDate";
                da.Fill(dt);
                foreach (DataRow dr in dt.Rows)
                {
                    CCommonSchedual sch = new CCommonSchedual();
                    sch.RouteID = (decimal)dr["RouteID"];
                    sch.ExecutionDate = (DateTime)dr["ExecuteDate"];
                    sch.PlanType = (int)dr["PlanType"];
                    // A NULL delay becomes 0.
                    sch.MinDelay = dr["MinDelay"] as int? ?? 0;
                    sch.MaxDelay = dr["MaxDelay"] as int? ?? 0;
                    // Clearing the parameters drops the @r list, which is safe because dt is
                    // already filled, and leaves only @PlanID for the per-plan queries.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@PlanID", dr["PlanID"]);

                    DataTable t = new DataTable();
                    cmd.CommandText = "SELECT [Day] FROM PlanDayCollections WHERE PlanID=@PlanID ORDER BY [Day]";
                    da.Fill(t);
                    foreach (DataRow r in t.Rows)
                        sch.Days.Add((int)r["Day"]);

                    t = new DataTable();
                    cmd.CommandText = "SELECT FromTime, ToTime FROM PlanTimeCollections WHERE PlanID=@PlanID ORDER BY FromTime";
                    da.Fill(t);
                    foreach (DataRow r in t.Rows)
                        sch.Times.Add(new CWorkSpan { FromTime = (DateTime)r["FromTime"], ToTime = (DateTime)r["ToTime"] });

                    // One row per rotation place and fingerprint of its user.
                    t = new DataTable();
                    cmd.CommandText = "SELECT P.PlanInspID, P.InspectID, Users.CardID, FingerData.FingerHexID FROM PlanInspectorCollections AS P INNER JOIN Users ON P.InspectID = Users.UserID LEFT OUTER JOIN FingerData ON FingerData.UserID = Users.UserID WHERE P.PlanID=@PlanID ORDER BY P.Orders, P.PlanInspID";
                    da.Fill(t);
                    // place holds the PlanInspID of the last row, so a new inspector starts only
                    // when it changes.
                    string place = null;
                    foreach (DataRow r in t.Rows)
                    {
                        // The fingerprint join repeats a rotation place once per fingerprint, and
                        // the ordering keeps those rows together. For example, rows (5, A), (5,
                        // B), (6, NULL) give two inspectors, and the first one holds fingerprints
                        // A and B.
                        if (r["PlanInspID"].ToString() != place)
                        {
                            place = r["PlanInspID"].ToString();
                            sch.Inspectors.Add(new CInspector { InspectorID = (decimal)r["InspectID"], InspectorCard = r["CardID"].ToString() });
                        }
                        // The left join keeps places whose user has no fingerprint, with a NULL
                        // FingerHexID that is skipped here.
                        if (r["FingerHexID"] != DBNull.Value)
                            sch.Inspectors[sch.Inspectors.Count - 1].FingerUsers.Add(r["FingerHexID"].ToString());
                    }
                    // Plans is only appended to here, never cleared. An error partway through
                    // keeps the plans that were added before it.
                    Plans.Add(sch);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            da.Dispose();
            cmd.Dispose();
        }

        private void LoadSpots(string RouteIDs)
        {
            ReadSpots(RouteIDs, true);
        }

        /// <summary>
        /// The 65F readers report exceptions, not check items, so their spots carry no items.
        /// </summary>
        private void LoadSpots65F(string RouteIDs)
        {
            ReadSpots(RouteIDs, false);
        }

        private void ReadSpots(string RouteIDs, bool WithItems)
        {
            SqlCommand cmd = new SqlCommand();
            DataTable dt = new DataTable();
            cmd.Connection = cnn;
            try
            {
                // The left join repeats a spot row once per check item. The ordering keeps the
                // rows of one RouteSetting entry together, with the items in their own order.
                cmd.CommandText = "SELECT RouteSetting.SetID, RouteSetting.Orders, Cards.ID, Cards.CardID, RouteCheckItem.RouteCheckItemID FROM RouteSetting INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID LEFT OUTER JOIN RouteCheckItem ON RouteCheckItem.RouteID = RouteSetting.RouteID AND RouteCheckItem.LocusID = RouteSetting.LocusID WHERE Cards.Removed = 0 AND RouteSetting.RouteID IN (" + InList(cmd, "r", RouteIDs, true) + ") ORDER BY RouteSetting.RouteID, RouteSetting.Orders, RouteSetting.SetID, RouteCheckItem.Orders, RouteCheckItem.RouteCheckItemID";
                new SqlDataAdapter(cmd).Fill(dt);
                string set = null;
                foreach (DataRow dr in dt.Rows)
                {
                    // A new spot starts whenever SetID changes, so a card placed twice on a route
                    // gives two entries.
                    if (dr["SetID"].ToString() != set)
                    {
                        set = dr["SetID"].ToString();
                        // A NULL Orders value becomes 0.
                        Spots.Add(new CCommonSpotInfo { SpotID = (decimal)dr["ID"], SpotCard = dr["CardID"].ToString(), Orders = dr["Orders"] as int? ?? 0 });
                    }
                    // With WithItems false, spots are still added but carry no items. A spot with
                    // no check item arrives with a NULL RouteCheckItemID and also gets none.
                    if (WithItems && dr["RouteCheckItemID"] != DBNull.Value)
                        Spots[Spots.Count - 1].Items.Add(new COriginItem { ItemID = (int)dr["RouteCheckItemID"] });
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
        }

        private void LoadOriginData(string RouteIDs, string CardIDs, DateTime FromTime, DateTime ToTime)
        {
            ReadOrigin(RouteIDs, CardIDs, FromTime, ToTime, false);
        }

        /// <summary>
        /// The 65F readers store each exception of a scan as an OriginData row whose PatrolData
        /// is the exception number.
        /// </summary>
        private void LoadOriginData65F(string RouteIDs, string CardIDs, DateTime FromTime, DateTime ToTime)
        {
            ReadOrigin(RouteIDs, CardIDs, FromTime, ToTime, true);
        }

        /// <summary>
        /// Scans of the routes (and of the given spot cards, when any) one day either side of the
        /// range, so spans crossing its ends and their MaxDelay margins find their scans. The
        /// inspector is the user with that card, or the user of that fingerprint on that reader.
        /// </summary>
        private void ReadOrigin(string RouteIDs, string CardIDs, DateTime FromTime, DateTime ToTime, bool Exceptions)
        {
            SqlCommand cmd = new SqlCommand();
            DataTable dt = new DataTable();
            cmd.Connection = cnn;
            try
            {
                // The left joins keep scans whose spot card, user card or fingerprint is unknown,
                // and scans without data. Each OriginData row repeats the scan row.
                cmd.CommandText = "SELECT Origin.OriginID, Origin.RouteID, Origin.CardID, Origin.PatrolMan, Origin.[Time], Origin.MeterID, Origin.isAgent, C.ID AS SpotID, U.UserID, FingerData.UserID AS FingerUserID, OriginData.PatrolData, RouteCheckItem.RouteCheckItemID, RouteCheckItem.RouteUnitID FROM Origin LEFT OUTER JOIN (SELECT ID, CardID FROM Cards WHERE Removed = 0) AS C ON Origin.CardID = C.CardID LEFT OUTER JOIN (SELECT UserID, CardID FROM Users WHERE Removed = 0) AS U ON Origin.PatrolMan = U.CardID LEFT OUTER JOIN FingerData ON Origin.PatrolMan = FingerData.FingerHexID AND Origin.MeterID = FingerData.MeterID LEFT OUTER JOIN OriginData ON Origin.OriginID = OriginData.OriginID LEFT OUTER JOIN RouteCheckItem ON RouteCheckItem.RouteID = Origin.RouteID AND RouteCheckItem.LocusID = C.ID AND RouteCheckItem.ItemID = OriginData.ItemID WHERE Origin.RouteID IN (" + InList(cmd, "r", RouteIDs, true) + ") AND Origin.[Time] BETWEEN @FromTime AND @ToTime";
                // An empty CardIDs string means no card filter. Card IDs are bound as text, unlike
                // the numeric route IDs.
                if (CardIDs.Length > 0)
                    cmd.CommandText += " AND Origin.CardID IN (" + InList(cmd, "c", CardIDs, false) + ")";
                cmd.CommandText += " ORDER BY Origin.[Time], Origin.OriginID, OriginData.OriginDataID";
                // The window is widened by a day on each side. For example, March's range queries
                // from 28 February 00:00:00 to 1 April 23:59:59 in a non-leap year. Both ends are
                // sent as text in UserInfo.DBDateTimeFormat.
                cmd.Parameters.AddWithValue("@FromTime", FromTime.AddDays(-1).ToString(UserInfo.DBDateTimeFormat));
                cmd.Parameters.AddWithValue("@ToTime", ToTime.AddDays(1).ToString(UserInfo.DBDateTimeFormat));
                new SqlDataAdapter(cmd).Fill(dt);
                COriginData cd = null;
                foreach (DataRow dr in dt.Rows)
                {
                    // Rows are ordered by time and then OriginID, so all rows of one scan are
                    // adjacent, and a new COriginData starts when OriginID changes.
                    if (cd == null || cd.OriginID != (decimal)dr["OriginID"])
                    {
                        cd = new COriginData();
                        cd.OriginID = (decimal)dr["OriginID"];
                        cd.RouteID = dr["RouteID"] as decimal? ?? 0;
                        cd.SpotID = dr["SpotID"] as decimal? ?? 0;
                        cd.CardID = dr["CardID"].ToString();
                        cd.CheckTime = (DateTime)dr["Time"];
                        cd.Inspector = dr["PatrolMan"].ToString();
                        // The card user is taken first, then the fingerprint user on this reader,
                        // and 0 when neither is found.
                        cd.InspID = dr["UserID"] as decimal? ?? dr["FingerUserID"] as decimal? ?? 0;
                        // A MeterID outside the uint range makes the decimal conversion throw,
                        // which ends the read through the catch.
                        cd.DeviceID = (int)(uint)(dr["MeterID"] as decimal? ?? 0);
                        cd.isAgent = (dr["isAgent"] as int? ?? 0) != 0;
                        OriginSource.Add(cd);
                    }
                    // A scan without data stays in OriginSource with no items.
                    if (dr["PatrolData"] == DBNull.Value)
                        continue;
                    COriginItem item = new COriginItem();
                    item.CheckData = Convert.ToDouble(dr["PatrolData"]);
                    // For 65F readers, PatrolData itself is the exception number and becomes
                    // ItemID. For other readers, ItemID and UnitID come from the matching route
                    // check item, or are 0 when there is none.
                    if (Exceptions)
                        item.ItemID = (decimal)dr["PatrolData"];
                    else
                    {
                        item.ItemID = dr["RouteCheckItemID"] as int? ?? 0;
                        item.UnitID = dr["RouteUnitID"] as int? ?? 0;
                    }
                    cd.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Hands the rated visits, the titles and the column headers to the local report and
        /// gives the buttons back.
        /// </summary>
        private void GenRDLCReport(DataTable dt, string Title, string SubTitle, string SpotName, string FromTime, string ToTime, string CheckTime, string Users, string State, string StateName, string Item, string CheckValue, string Unit)
        {
            try
            {
                // The report definition is loaded from the folder of the executable.
                rp.LocalReport.ReportPath = Application.StartupPath + "\\CommonPlanDetails.rdlc";
                // Earlier data sources are cleared so that only this table feeds the report.
                rp.LocalReport.DataSources.Clear();
                ReportParameter[] rptPara = new ReportParameter[] {
                    new ReportParameter("Title", Title),
                    new ReportParameter("SubTitle", SubTitle),
                    new ReportParameter("PrintDate", cStr.GetStr("CommonReport", "PrinDate", "Print Time:") + DateTime.Now.ToString(cStr.DateTimeFormat)),
                    new ReportParameter("SpotName", SpotName),
                    new ReportParameter("FromTime", FromTime),
                    new ReportParameter("ToTime", ToTime),
                    new ReportParameter("CheckTime", CheckTime),
                    new ReportParameter("Users", Users),
                    new ReportParameter("State", State),
                    new ReportParameter("StateName", StateName),
                    new ReportParameter("Item", Item),
                    new ReportParameter("CheckValue", CheckValue),
                    new ReportParameter("Unit", Unit) };
                rp.LocalReport.SetParameters(rptPara);
                // The name "DataSet1" must match the dataset name inside the RDLC file. Passing
                // DefaultView carries any sort or filter set on the table's view.
                rp.LocalReport.DataSources.Add(new ReportDataSource("DataSet1", dt.DefaultView));
                rp.LocalReport.Refresh();
                rp.RefreshReport();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // These run after both success and failure, so the window is always unlocked once a
            // report attempt ends.
            labelX1.Visible = false;
            buttonX1.Enabled = true;
            buttonX2.Enabled = true;
            buttonX3.Enabled = true;
        }
    }
}
