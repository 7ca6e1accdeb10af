/*
 * Builds the route screen of the Routes form: it localizes every caption, loads the route
 * hierarchy into advTree1, and, when a route is clicked, fills its spots and plans. LoadInterface
 * reads each caption through cStr.GetStr with an English default and reads SchedualMode and
 * DataQueryMode from Settings.xml. Those two modes later decide whether the plan tabs appear.
 * LoadRoutes pulls the Route table into a DataSet and hands it to the recursive BindTreeData.
 * BindTreeData marks routes the user may not open in red, and advTree1_NodeClick reads that colour
 * back to block them. The shared connection cnn is opened on demand by the click handler and
 * closed when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using System.Data.SqlClient;
using CrystalDecisions.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using DevComponents.AdvTree;

namespace CardReader
{
    public partial class Routes : Form
    {
        private void LoadInterface()
        {
            // Each caption is looked up by mName, a key and an English default. The same pattern
            // repeats for every control below.
            Text = cStr.GetStr(mName, "Title", "Route");

            expandablePanel1.TitleText = cStr.GetStr(mName, mName, mName);
            dateTimeInput4.Format = eDateTimePickerFormat.Custom;
            dateTimeInput5.Format = eDateTimePickerFormat.Custom;
            dateTimeInput4.CustomFormat = cStr.DateFormat;
            dateTimeInput5.CustomFormat = cStr.DateFormat;

            // With HideSelection off, the selected row stays highlighted after focus moves to
            // another control.
            listViewEx4.OwnerDraw = false;
            listViewEx4.HideSelection = false;       

            lstSpotCheckItems.OwnerDraw = false;
            lstSpotCheckItems.HideSelection = false;
            lstSpotCheckItems.FullRowSelect = true;

            listViewEx2.OwnerDraw = false;
            listViewEx2.HideSelection = false;
            listViewEx2.FullRowSelect = true;
            
            //Left: Route
            buttonX1.Text = cStr.GetStr(mName, "AddNewRoute", "New Route");
            buttonX2.Text = cStr.GetStr(mName, "EditRoute", "Edit Route");
            buttonX3.Text = cStr.GetStr(mName, "RemoveRoute", "Remove Route");

            //Right: route spot
            buttonX7.Text = cStr.GetStr(mName, "NewMember", "Add Spot");
            buttonX8.Text = cStr.GetStr(mName, "RemoveSpot", "Remove Spot");
            buttonX9.Text = cStr.GetStr(mName, "Up", "Up");
            buttonX12.Text = cStr.GetStr(mName, "Down", "Down");

            buttonX28.Text = cStr.GetStr(mName, "CopyItem", "&Copy Items");
            buttonX33.Text = cStr.GetStr(mName, "PasteItem", "&Paste Item");
            btnAddCheckItem.Text = cStr.GetStr(mName, "AddItem", "Add &Item");
            btnRemoveCheckItem.Text = cStr.GetStr(mName, "RemoveItem", "R&emove Item");

            buttonX34.Text = cStr.GetStr(mName, "Rename", "Re&name");      //spot's name

            //Right: patrol plan
            expandablePanel2.TitleText = cStr.GetStr(mName, "SetPatrolPlan", "Set Patrol Plan");
            Char[] delimiterChars = { '\n' };
            string[] data;

            // The two check-item column titles come as one string split on newlines.
            string Tupper = cStr.GetStr(mName, "ItemHead", "Item Name\nValue Type");
            data = Tupper.Split(delimiterChars);
            // If the localized text yields fewer than two parts, the English default is split
            // instead. This keeps data[1] below in range.
            if (data.Length < 2)
            {
                Tupper = "Item Name\nValue Type";
                data = Tupper.Split(delimiterChars);
            }
            lstSpotCheckItems.Columns[0].Text = data[0];	//"Item Name"; 
            lstSpotCheckItems.Columns[1].Text = data[1];	//"Value Type"; 

            Tupper = cStr.GetStr(mName, "ListHead", "Index\nCard ID\nLocus Name\nCheck Item Count\nNeed Confirm");
            data = Tupper.Split(delimiterChars);
            // Five parts are needed for the five spot columns. A shorter translation falls back to
            // the English header set.
            if (data.Length < 5)
            {
                Tupper = "Index\nCard ID\nLocus Name\nCheck Item Count\nNeed Confirm";
                data = Tupper.Split(delimiterChars);
            }

            // These five columns line up with the node text and the four cells that ShowSpots adds
            // per spot: index, card ID, name, item count and the confirm check box. Widths are
            // absolute pixels: 80, 60, 120, 70 and 80.
            DevComponents.AdvTree.ColumnHeader colH = new DevComponents.AdvTree.ColumnHeader(data[0]);
            colH.Width.Absolute = 80;
            advTree3.Columns.Add(colH);
            colH = new DevComponents.AdvTree.ColumnHeader(data[1]);
            colH.Width.Absolute = 60;
            advTree3.Columns.Add(colH);
            colH = new DevComponents.AdvTree.ColumnHeader(data[2]);
            colH.Width.Absolute = 120;
            advTree3.Columns.Add(colH);
            colH = new DevComponents.AdvTree.ColumnHeader(data[3]);
            colH.Width.Absolute = 70;
            advTree3.Columns.Add(colH);
            colH = new DevComponents.AdvTree.ColumnHeader(data[4]);
            colH.Width.Absolute = 80;
            advTree3.Columns.Add(colH);

            tabItem3.Text = cStr.GetStr(mName, "Spot", "Spot Information");
            tabPlan.Text = cStr.GetStr(mName, "Plan", "Patrol Plan");

            //Add checkpoint panel
            btnSelAllSpots.Text = cStr.GetStr(mName, "All", "&All");
            btnSelReverseSpots.Text = cStr.GetStr(mName, "Reverse", "&Reverse");
            btnSelNoneSpot.Text = cStr.GetStr(mName, "None", "None");
            btnAddSelectedSpotToRoute.Text = cStr.GetStr(mName, "AddSpot", "&Add");
            btnCancelAddSpot.Text = cStr.GetStr(mName, "Cancel", "&Cancel");

            //Add check item            
            label3.Text = cStr.GetStr(mName, "ItemName", "Item Name");
            tabItem1.Text = cStr.GetStr(mName, "ItemType1", "Numeric");
            tabItem2.Text = cStr.GetStr(mName, "ItemType2", "Option");
            label4.Text = cStr.GetStr(mName, "Unit", "Unit:");
            label5.Text = cStr.GetStr(mName, "Max", "Max:");
            label6.Text = cStr.GetStr(mName, "Min", "Min:");
            label7.Text = cStr.GetStr(mName, "Def", "Default:");
            buttonX16.Text = cStr.GetStr(mName, "Add", "&Add");
            buttonX15.Text = cStr.GetStr(mName, "Cancel", "&Cancel");

            label14.Text = cStr.GetStr(mName, "Option", "Option:");
            buttonX17.Text = cStr.GetStr(mName, "AddOption", "Add");
            listViewEx3.Columns[0].Text = cStr.GetStr(mName, "ListHead", "Option List");
            buttonX21.Text = cStr.GetStr(mName, "SetDefault", "<b>Default</b>");
            buttonX18.Text = cStr.GetStr(mName, "DelOption", "Remove");
            buttonX19.Text = cStr.GetStr(mName, "Up", "Up");
            buttonX20.Text = cStr.GetStr(mName, "Down", "Down");
            //Date Plan
            expandablePanel2.Text = cStr.GetStr(mName, "SetPlan", "Set Plan");
            groupBox3.Text = cStr.GetStr(mName, "PatrolDay", "Patrol Date");//"Patrol Date";
            groupBox2.Text = cStr.GetStr(mName, "Inspector", "Inspector");  //"Inspector";
            checkBoxX3.Text = cStr.GetStr(mName, "EveryDay", "Every Day");
            checkBoxX4.Text = cStr.GetStr(mName, "WorkDay", "Work Day");
            checkBoxX5.Text = cStr.GetStr(mName, "SpecialDay", "Special Day");
            checkBoxX6.Text = cStr.GetStr(mName, "ByTurns", "By Turns");
            checkBoxX7.Text = cStr.GetStr(mName, "FromDevice", "From Device");

            groupBox1.Text = cStr.GetStr(mName, "TimeSpan", "Patrol period");       //"Patrol period";
            label8.Text = cStr.GetStr(mName, "FromTime", "From Time");        //"From Time";
            label9.Text = cStr.GetStr(mName, "ToTime", "To Time");              //"To Time";
            checkBoxX1.Text = cStr.GetStr(mName, "NextDay", "NextDay");     //"NextDay";
            checkBoxX2.Text = cStr.GetStr(mName, "BatchPlan", "Batch Plan");   //"Batch Plan";

            //Period && Rest
            label19.Text = cStr.GetStr(mName, "WorkTime", "Work Time");     //"* Work Time"
            label20.Text = cStr.GetStr(mName, "RestTime", "Rest Time");     // "Rest Time"
            label26.Text = cStr.GetStr(mName, "View", "View");              // "View:"
            
            
            //View Header
            Tupper = cStr.GetStr(mName, "PlanListHead", "");
            data = Tupper.Split(delimiterChars);
            if (data.Length < 4)
            {
                Tupper = "Index\nFrom Time\nTo Time\nNext Day";
                data = Tupper.Split(delimiterChars);
            }
            // One header text is taken from data for each existing column of listViewEx5, by
            // position.
            for (int i = 0; i < listViewEx5.Columns.Count; i++)
            {
                listViewEx5.Columns[i].Text = data[i];
            }


            buttonX32.Text = cStr.GetStr(mName, "AddPlan", "Add");      //"Add";
            buttonX31.Text = cStr.GetStr(mName, "RemovePlan", "Remove");      //"Remove"
            buttonX27.Text = cStr.GetStr(mName, "ApplyPlan", "Apply Plan");      //"Apply Plan"
            buttonX26.Text = cStr.GetStr(mName, "GenPlan", "Generate Plan");      //"Generate Plan"            
            buttonX22.Text = cStr.GetStr(mName, "AddPlan", "Add");      //"Add"
            buttonX23.Text = cStr.GetStr(mName, "RemovePlan", "Remove");      //"Remove"
            buttonX24.Text = cStr.GetStr(mName, "Up", "Up");      //"Up"
            buttonX25.Text = cStr.GetStr(mName, "Down", "Down");      //"Down"            
           


            btnSaveOptionItems.Text = cStr.GetStr(mName, "Save", "Save");   //"Save"
            btnAddOptionItem.Text = cStr.GetStr(mName, "Add", "Add");   //"Add"
            btnRemoveOptionItem.Text = cStr.GetStr(mName, "Remove", "Remove");   //"Remove"
            btnSetDefaultOptionItem.Text = cStr.GetStr(mName, "Default", "<b>Default</b>");


            // Only the current year and month are used; the day is replaced by 1 to get the first
            // of the month.
            DateTime input = DateTime.Now;
            DateTime dtstart = new DateTime(input.Year, DateTime.Now.Month, 1);
            // The From/To inputs span this whole month, from its first second to its last,
            // and the date selector below is set to the same year and month.
            dateTimeInput4.Value = dtstart;
            // Moving one month ahead and one day back gives the last day of the current month. In
            // a 30-day month, the first of the next month minus a day is day 30, and the time is
            // then set to 23:59:59.
            DateTime dtend = dtstart.AddMonths(1).AddDays(-1);
            dateTimeInput5.Value = new DateTime(dtend.Year, dtend.Month, dtend.Day, 23, 59, 59);
            stanyDateSelector1.Year = input.Year;
            stanyDateSelector1.Month = input.Month;
            dateTimeInput6.Value = DateTime.Now;

            //view plan
            tabItem4.Text = cStr.GetStr(mName, "ViewPlan", "View Plan");
            buttonX41.Text = cStr.GetStr(mName, "Search", "Search");

            //Pop Up Add Item
            label21.Text = cStr.GetStr(mName, "NewItem", "New Item");
            buttonX40.Text = cStr.GetStr(mName, "AddNewItem", "Create");
            btnSelAllCheckItem.Text = cStr.GetStr(mName, "All", "All");
            btnSelReverseCheckItems.Text = cStr.GetStr(mName, "Reverse", "Reverse");
            btnSelNoneCheckItem.Text = cStr.GetStr(mName, "None", "None");
            btnAddSelectedItemToSpot.Text = cStr.GetStr(mName, "AddSpot", "Add");
            btnCancelAddCheckItem.Text = cStr.GetStr(mName, "Cancel", "Cancel");

            //Edit Plan
            label23.Text = cStr.GetStr(mName, "PlanPeriod", "Plan Period:");
            label24.Text = cStr.GetStr(mName, "From", "From");
            label25.Text = cStr.GetStr(mName, "To", "To");

            buttonX46.Text = cStr.GetStr(mName, "Add", "Add");
            buttonX47.Text = cStr.GetStr(mName, "Cancel", "Cancel");
            buttonX48.Text = cStr.GetStr(mName, "Clear", "Clear");

            buttonX49.Text = cStr.GetStr(mName, "ViewPlan", "Plan View");
            buttonX50.Text = cStr.GetStr(mName, "ViewTemplate", "Plan Template View");


            // Month names come as one comma-separated string for the date selector.
            string[] monthnames = cStr.GetStr(mName, "MonthName", "Jan.,Feb..,Mar.,Apr.,May.,Jun.,Jul.,Aug.,Sep.,Oct.,Nov.,Dec.").Split(new char[] { ',' });
            // Fewer than twelve names would leave months without a label, so the English list is
            // used instead.
            if (monthnames.Length < 12)
            {
                monthnames = "Jan.,Feb..,Mar.,Apr.,May.,Jun.,Jul.,Aug.,Sep.,Oct.,Nov.,Dec.".Split(new char[] { ',' });
            }
            stanyDateSelector1.MonthNames = monthnames;

            buttonItem1.Tooltip = cStr.GetStr(mName, "ZoomOut", "Zoom Out");
            buttonItem2.Tooltip = cStr.GetStr(mName, "ZoomIn", "Zoom In");
            buttonItem3.Tooltip = cStr.GetStr(mName, "Reorder", "Reorder the spots");



            // Both modes are read from Settings.xml in the application's startup folder, with "0"
            // as the default.
            string nSchedualMode = cStr.GetSet(Application.StartupPath + "\\Settings.xml", "Settings", "SchedualMode", "0");
            // int.TryParse writes 0 to SchedualMode when the text is not a number. Unreadable
            // values therefore act like the default mode.
            int.TryParse(nSchedualMode, out SchedualMode);

            string nDataQueryMode = cStr.GetSet(Application.StartupPath + "\\Settings.xml", "Settings", "DataQueryMode", "0");
            int.TryParse(nDataQueryMode, out DataQueryMode);


            // ItemTypeName keeps its current entries unless the translation supplies at least two
            // newline-separated names.
            string[] itemTypeNames = cStr.GetStr(mName, "ItemType", "Numeric\nOption").Split(new char[] { '\n' });
            if (itemTypeNames.Length >= 2)
            {
                ItemTypeName[0] = itemTypeNames[0];
                ItemTypeName[1] = itemTypeNames[1];
            }

        }

        private void LoadRoutes()
        {
            // Every route row is read at once. The hierarchy is then rebuilt in memory from the
            // ParentID column instead of being queried level by level.
            string strSQL = "Select * from Route";
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataAdapter da = new OleDbDataAdapter();
            DataSet ds = new DataSet();
            try
            {
                cmd.CommandText = strSQL;
                cmd.Connection = cnn;
                da.SelectCommand = cmd;
                // Fill uses the shared cnn and works whether or not it is already open, because
                // the adapter opens a closed connection for the call and closes it again.
                da.Fill(ds);
                advTree1.Nodes.Clear();
                // The synthetic root is named "0". Top-level routes are those with ParentID 0, and
                // the other handlers treat a selected node named "0" as no route at all.
                DevComponents.AdvTree.Node nod = new DevComponents.AdvTree.Node();
                nod.Name = "0";
                nod.Text = cStr.GetStr("Global", "RouteRoot", "Root");
                advTree1.Nodes.Add(nod);

                // BindIndex 0 makes BindTreeData read the RouteID and Name columns rather than the
                // team columns.
                BindIndex = 0;

                BindTreeData(0, nod, ds.Tables[0]);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The command, adapter and data set are disposed after the catch, so they are released
            // on both the success and the error path.
            cmd.Dispose();
            ds.Dispose();
            da.Dispose();
        }
        /// <summary>
        /// Adds one tree node per row whose ParentID equals ParentID, then recurses into each new
        /// node. For rows A(1, parent 0) and B(2, parent 1), the call with 0 adds A under the root,
        /// and the recursive call with 1 adds B under A.
        /// </summary>
        private void BindTreeData(int ParentID, DevComponents.AdvTree.Node ParentNod, DataTable dt)
        {
            DataRow[] dr = dt.Select("ParentID=" + ParentID);
            DevComponents.AdvTree.Node nod;
            // One shared red style is built per call and given to every node the current user may
            // not open.
            ElementStyle Style = new ElementStyle();
            Style.TextColor = Color.Red;
            foreach (DataRow row in dr)
            {
                nod = new DevComponents.AdvTree.Node();
                // BindIndex 1 makes the same routine build nodes from TeamID and TeamName columns.
                if (BindIndex == 1)
                {
                    nod.Name = row["TeamID"].ToString();
                    nod.Text = row["TeamName"].ToString();
                }
                else
                {
                    nod.Name = row["RouteID"].ToString();
                    nod.Text = row["Name"].ToString();
                }

                // Users with UserID 1 or GroupID 1 skip the permission check entirely, so all
                // their routes keep the default style.
                if (UserInfo.UserID != 1 && UserInfo.GroupID != 1) 
                {                
                    // A route whose ID is not found in UserInfo.RoutePermit is painted red.
                    // advTree1_NodeClick later refuses to show its details because of that colour.
                    if (UserInfo.RoutePermit.IndexOf(row["RouteID"].ToString() ) < 0 ) 
                    {
                        nod.Style = Style;
                    }
                }
                ParentNod.Nodes.Add(nod);
                ParentNod.Expand();

                // The recursion only runs when the table has children for this node. The node name
                // is parsed back to the integer route ID for the next level.
                if (dt.Select("ParentID=" + nod.Name).Length > 0)
                {
                    BindTreeData(int.Parse(nod.Name), nod, dt);
                }
            }
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
            // Creating a route requires the SetRoute right. Without it, a message is shown and no
            // editor opens.
            if (!UserInfo.UserRight.SetRoute)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            RouteEditor oEditor = new RouteEditor();
            // The new route becomes a child of the selected node. With nothing selected it goes
            // under the root (0); selecting the root also gives 0, since the root's name is "0".
            if (advTree1.SelectedNodes.Count > 0)
            {
                oEditor.parentRouteID = int.Parse(advTree1.SelectedNode.Name);
            }
            else
            {
                oEditor.parentRouteID = 0;
            }

            DialogResult Res = oEditor.ShowDialog();
            if (Res == DialogResult.OK)
            {
                // The whole tree is rebuilt only when the editor returns OK, so a cancelled dialog
                // leaves the current tree and selection untouched.
                LoadRoutes();
            }
        }

        private void Routes_FormClosing(object sender, FormClosingEventArgs e)
        {
            // isClosing is raised before the shared connection is closed and disposed.
            isClosing = true;
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            cnn.Dispose();
            ld = false;
        }

        private void advTree1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The route editing and spot buttons are enabled only for a real route. Having no
            // selection or having the root "0" selected disables all six.
            if (advTree1.SelectedNodes.Count > 0 &&
                int.Parse(advTree1.SelectedNode.Name) != 0)
            {
                buttonX2.Enabled = true;
                buttonX3.Enabled = true;
                buttonX7.Enabled = true;
                buttonX8.Enabled = true;
                buttonX9.Enabled = true;
                buttonX12.Enabled = true;
            }
            else
            {
                buttonX2.Enabled = false;
                buttonX3.Enabled = false;
                buttonX7.Enabled = false;
                buttonX8.Enabled = false;
                buttonX9.Enabled = false;
                buttonX12.Enabled = false;
            }
        }

        private void advTree1_NodeClick(object sender, TreeNodeMouseEventArgs e)
        {
            // With no selection or the root selected, the spot list, item lists and plan tabs are
            // cleared or hidden, and nothing is queried.
            if (advTree1.SelectedNodes.Count <= 0 || Convert.ToInt32(advTree1.SelectedNode.Name) == 0)
            {
                advTree3.Nodes.Clear();
                advTree3.SelectedNodes.Clear();
                lstSpotCheckItems.Items.Clear();
                listViewEx2.Items.Clear();

                btnAddCheckItem.Enabled = false;
                btnRemoveCheckItem.Enabled = false;
                tabItem4.Visible = false;
                // The left operand is the constant false, so this expression always hides tabPlan
                // whatever the Plan right is.
                tabPlan.Visible = false && UserInfo.UserRight.Plan;
                return;
            }
            // A red node text is the mark BindTreeData puts on routes outside the user's
            // permission. Such a route gets empty lists and disabled panels.
            if (e.Node.Style != null)
            {
                if (e.Node.Style.TextColor == Color.Red)
                {
                    tabItem4.Visible = false;
                    tabPlan.Visible = false;
                    advTree3.Nodes.Clear();
                    panel2.Enabled = false;
                    panel22.Enabled = false;
                    lstSpotCheckItems.Items.Clear();
                    listViewEx2.Items.Clear();
                    return;
                }
            }
            panel2.Enabled = true;
            panel22.Enabled = true;
            // The view-plan and plan tabs are shown only when both SchedualMode and DataQueryMode
            // read from Settings.xml are 0.
            tabItem4.Visible = SchedualMode == 0 && DataQueryMode == 0;
            tabPlan.Visible = SchedualMode == 0 && DataQueryMode == 0;

            OleDbCommand cmd = new OleDbCommand();
            DataSet ds = new DataSet();
            OleDbDataAdapter da = new OleDbDataAdapter();
            listViewEx2.Items.Clear();
            lstSpotCheckItems.Items.Clear();
            bInTemplate = false;
            int nSelectedId = int.Parse(advTree1.SelectedNode.Name.ToString());
            try
            {
                // Switching to a different route than the one shown last clears the cached Plans
                // and sets NeedLoadPlan. Clicking the same route again keeps both.
                if (OldRouteID != Convert.ToInt32(advTree1.SelectedNode.Name))
                {
                    Plans.Clear();
                    NeedLoadPlan = true;
                }

                // The LEFT OUTER JOIN keeps a route with no spots in the result, so it yields a
                // LocusCount of 0 instead of no row.
                cmd.CommandText = "SELECT Route.RouteID, COUNT(RouteSetting.LocusID) AS LocusCount, Route.Comments "
                                    + " FROM Route LEFT OUTER JOIN RouteSetting ON Route.RouteID = RouteSetting.RouteID "
                                    + " WHERE Route.RouteID = " + nSelectedId
                                    + " GROUP BY Route.RouteID, Route.Comments";
                // ExecuteReader needs an open connection, unlike the adapter fill in LoadRoutes,
                // so cnn is opened here if it is closed.
                if (cnn.State == ConnectionState.Closed)
                {
                    cnn.Open();
                }
                cmd.Connection = cnn;
                advTree3.Nodes.Clear();
                advTree3.SelectedNodes.Clear();
                OleDbDataReader dr = cmd.ExecuteReader();
                // If no row comes back, SpotCount and OldSpotCount keep their values from the
                // previous route.
                if (dr.Read())
                {
                    SpotCount = int.Parse(dr["LocusCount"].ToString());
                    OldSpotCount = SpotCount;
                }
                dr.Close();
                dr.Dispose();
                // bInLoadMode is true only while ShowSpots runs. ShowSpots handles its own
                // exceptions, so the flag is always reset afterwards.
                bInLoadMode = true;
                ShowSpots(nSelectedId);
                bInLoadMode = false;
                // OldRouteID is updated only after a successful load, which is what the comparison
                // above checks on the next click.
                OldRouteID = Convert.ToInt32(advTree1.SelectedNode.Name);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
            ds.Dispose();
            da.Dispose();

            //Load day Plan
            Plans.Clear();
            listViewEx5.Items.Clear();
            advTree2.Nodes.Clear();
            HideEditor();

            iii = 0;

            // In PlanOrRoute mode 2, the plans for the year and month in dateTimeInput6 are loaded
            // first. The route's own plan load below runs in every mode.
            if (PlanOrRoute == 2)
            {
                LoadPlan(Convert.ToInt32(advTree1.SelectedNode.Name), dateTimeInput6.Value.Year, dateTimeInput6.Value.Month);
            }
            LoadPlan(Convert.ToInt32(advTree1.SelectedNode.Name));
        }
        /// <summary>
        /// Rebuilds advTree3 with one node per spot of the route. The spots are ordered by
        /// RouteSetting.Orders, so the displayed index follows the stored order.
        /// </summary>
        private void ShowSpots(int RouteID)
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataAdapter da = new OleDbDataAdapter();
            DataTable ds = new DataTable();
            advTree3.Nodes.Clear();
            try
            {
                // Check items are joined on both RouteID and LocusID and counted per spot. A spot
                // with no items gets an ItemCount of 0 through the outer join.
                cmd.CommandText = "SELECT Route.RouteID, RouteSetting.LocusID, Cards.CardID, Cards.Name, RouteSetting.ArriaveTime, "
                                + " COUNT(RouteCheckItem.ItemID) AS ItemCount, RouteSetting.isFingerCheck, RouteSetting.Orders  "
                                + " FROM RouteSetting LEFT OUTER JOIN Cards ON RouteSetting.LocusID = Cards.ID "
                                + " LEFT OUTER JOIN  Route ON RouteSetting.RouteID = Route.RouteID "
                                + " LEFT OUTER JOIN RouteCheckItem ON RouteSetting.RouteID = RouteCheckItem.RouteID AND RouteSetting.LocusID = RouteCheckItem.LocusID "
                                + " GROUP BY Route.RouteID, RouteSetting.LocusID, Cards.CardID, Cards.Name, RouteSetting.Orders,RouteSetting.isFingerCheck, RouteSetting.ArriaveTime"
                                + " HAVING (Route.RouteID = " + RouteID + " ) ORDER BY RouteSetting.Orders";
                cmd.Connection = cnn;
                cmd.CommandType = CommandType.Text;
                da.SelectCommand = cmd;
                da.Fill(ds);
                DevComponents.AdvTree.Node nod;
                DevComponents.AdvTree.Cell aCell;
                int i = 0;
                listViewEx5.Items.Clear();
                foreach (DataRow dr in ds.Rows)
                {

                    // The shown index is 1-based and counts rows in query order. It is not the
                    // stored Orders value.
                    i++;

                    nod = new DevComponents.AdvTree.Node();
                    nod.Text = i.ToString();
                    // The node name holds the LocusID, which identifies the spot, while the card
                    // ID is only shown in a cell.
                    nod.Name = dr["LocusID"].ToString();

                    aCell = new Cell(dr["CardID"].ToString());
                    nod.Cells.Add(aCell);

                    aCell = new Cell(dr["Name"].ToString());
                    nod.Cells.Add(aCell);

                    aCell = new Cell(dr["ItemCount"].ToString());
                    nod.Cells.Add(aCell);

                    aCell = new Cell();
                    aCell.CheckBoxVisible = true;
                    // The last cell is a check box mirroring the isFingerCheck column for the
                    // spot.
                    aCell.Checked = Convert.ToBoolean(dr["isFingerCheck"]);
                    nod.Cells.Add(aCell);
                    nod.CheckBoxVisible = true;
                    advTree3.Nodes.Add(nod);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
            ds.Dispose();
            da.Dispose();
        }

		private void buttonX4_Click(object sender, EventArgs e)
		{
			// The member editor opens only for a real route, never for the root or with nothing
			// selected.
			if (advTree1.SelectedNodes.Count <= 0 || advTree1.SelectedNode.Name == "0")
				return;

			// The dialog receives the route ID through pRouteID before it is shown modally.
			Form frm = new RouteMemberEditor();
			((RouteMemberEditor)frm).pRouteID = int.Parse(advTree1.SelectedNode.Name);
			frm.ShowDialog();
			// The dialog writes the spots itself; the route is shown again as a click on it does.
			advTree1_NodeClick(advTree1, new TreeNodeMouseEventArgs(advTree1.SelectedNode, MouseButtons.Left, 1, 0, 0, 0));
		}

		private void dataGridViewX1_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Clicks on the column header report a RowIndex of -1. Those are ignored, so
			// selectionIdx keeps the last data row pressed.
			if (e.RowIndex >= 0)
			{
				selectionIdx = e.RowIndex;
			}
		}

		private void dataGridViewX1_DragEnter(object sender, DragEventArgs e)
		{
			// Any drag that enters the grid is offered as a move, regardless of the dragged data's
			// format.
			e.Effect = DragDropEffects.Move;
		}

		private void dataGridViewX1_RowEnter(object sender, DataGridViewCellEventArgs e)
		{
			// CurrentRowIndex follows the row the grid's current cell enters.
			CurrentRowIndex = e.RowIndex;
		}
    }
}
