/*
 * A Windows Forms screen that lists the schedules stored for a route and lets inspectors and time
 * spans be picked for a new one, all over one SQL Server connection opened in the constructor. On
 * load it localizes every caption through cStr.GetStr and builds the route tree from the Route
 * table. Selecting a route runs one query for its rows in PlanCollections and then three reader
 * queries per row (inspectors, days, time spans), flattening them into a text-only table bound to
 * the grid. The Add button fills a second tree with patrol teams and their members. BindIndex, the
 * localized name arrays and the shared connection carry state between these steps, so
 * LoadInterface must run before any route is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using DevComponents.Editors.DateTimeAdv;
using DevComponents.DotNetBar.Controls;
using DevComponents.AdvTree;

namespace CardReader
{
    public partial class CommonPlan : Office2007Form
    {
        /// <summary>
        /// Section name passed to every cStr.GetStr lookup on this form, so all its captions come
        /// from one group of keys.
        /// </summary>
        private const string mName = "CommonPlan";
        /// <summary>
        /// Chooses which columns BindTreeData reads: 0 takes RouteID/Name for the route tree, 1
        /// takes TeamID/TeamName. LoadRoutes and LoadPatrolTeam each set it before binding.
        /// </summary>
        private int BindIndex = 0;
        private int WorkMode = 0;
        /// <summary>
        /// The one connection shared by every query on the form. It is opened once in the
        /// constructor and reused by the adapters and readers below.
        /// </summary>
        private SqlConnection cnn = new System.Data.SqlClient.SqlConnection();
        /// <summary>
        /// Indexed by the Day value stored for weekly schedules, with 0 giving the first name
        /// (Sunday). LoadInterface replaces it with localized text of exactly seven entries.
        /// </summary>
        private string[] WeekName = new string[] { "Sun.", "Mon.", "Tur.", "Wed.", "Thu.", "Fri.", "Sat." };
        /// <summary>
        /// Composite format string for multi-day schedules; {0} receives the stored day count, so
        /// "Per {0} Days" with 3 becomes "Per 3 Days".
        /// </summary>
        private string MultiDay = "Per {0} Days";
        /// <summary>
        /// Indexed directly by PlanType, so it must keep exactly four entries in the order every
        /// day, weekly, monthly, multi-day.
        /// </summary>
        private string[] SchedualTypeName = new string[] { "Every Day", "Weekly", "Monthly", "Per multi-day" };
        private bool bEdit = false;
        private string SelPlanID = "";
        private string SelRouteID = "";
        private List<CheckBoxX> weekctrls = new List<CheckBoxX>();
        private List<CheckBoxX> monthctrls = new List<CheckBoxX>();
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;
        private DevComponents.AdvTree.AdvTree advTree1;
        private DevComponents.AdvTree.Node node1;
        private DevComponents.AdvTree.NodeConnector nodeConnector1;
        private DevComponents.DotNetBar.ElementStyle elementStyle1;
        private DevComponents.DotNetBar.TabControl tabControl1;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel1;
        private DevComponents.DotNetBar.TabItem tabItem1;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel2;
        private DevComponents.DotNetBar.TabItem tabItem2;
        private System.Windows.Forms.Panel panel2;
        private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel4;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel1;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel4;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx2;
        private System.Windows.Forms.Panel panel11;
        private DevComponents.DotNetBar.ButtonX buttonX7;
        private DevComponents.DotNetBar.ButtonX buttonX8;
        private DevComponents.DotNetBar.ButtonX buttonX9;
        private System.Windows.Forms.NumericUpDown numericUpDown5;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.NumericUpDown numericUpDown4;
        private System.Windows.Forms.Label label6;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX43;
        private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput3;
        private System.Windows.Forms.Label label5;
        private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput2;
        private System.Windows.Forms.Label label4;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel3;
        private System.Windows.Forms.NumericUpDown numericUpDown3;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX42;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX10;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX2;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX1;
        private System.Windows.Forms.Panel panel9;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX9;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX8;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX7;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX6;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX5;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX4;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX3;
        private System.Windows.Forms.Panel panel10;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX41;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX31;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX32;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX33;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX34;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX35;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX36;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX37;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX38;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX39;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX40;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX21;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX22;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX23;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX24;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX25;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX26;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX27;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX28;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX29;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX30;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX20;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX19;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX18;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX16;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX15;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX14;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX13;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX12;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX11;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX17;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel2;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel2;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx1;
        private System.Windows.Forms.Panel panel6;
        private DevComponents.DotNetBar.ButtonX buttonX6;
        private DevComponents.DotNetBar.ButtonX buttonX4;
        private DevComponents.DotNetBar.ButtonX buttonX5;
        private DevComponents.DotNetBar.ButtonX buttonX3;
        private DevComponents.DotNetBar.ButtonX buttonX2;
        private DevComponents.DotNetBar.Controls.GroupPanel groupPanel1;
        private System.Windows.Forms.NumericUpDown numericUpDown2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panel3;
        private DataGridViewX dataGridViewX1;
        private DevComponents.DotNetBar.ButtonX buttonX10;
        private DevComponents.DotNetBar.Controls.TextBoxDropDown textBoxDropDown1;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.TextBox textBox1;
        private DevComponents.DotNetBar.ButtonX buttonX13;
        private DevComponents.DotNetBar.ButtonX buttonX12;
        private DevComponents.AdvTree.AdvTree advTree2;
        private DevComponents.AdvTree.Node node2;
        private DevComponents.AdvTree.NodeConnector nodeConnector2;
        private DevComponents.DotNetBar.ButtonX buttonX11;
        private ElementStyle elementStyle2;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private GroupPanel groupPanel5;
        private DataGridViewX dataGridViewX2;
        private ButtonX btnCancelEdit;
        private ButtonX btnSavePlan;
        /// <summary>
        /// The connection string comes from CConnection using the application folder. If opening
        /// fails, the exception is caught with no message, the connection stays closed, and the
        /// later queries report their own errors in message boxes.
        /// </summary>
        public CommonPlan()
        {
            InitializeComponent();

            try
            {
                CConnection cConnection = new CConnection(Application.StartupPath);
                cnn.ConnectionString = cConnection.GetSqlConnection();
                cnn.Open();
            }
            catch (Exception )
            {

            }
        }

        /// <summary>
        /// Ticking the box that carries the first week name also selects the weekly mode box, so
        /// picking a day implies weekly scheduling.
        /// </summary>
        private void checkBoxX3_CheckedChanged(object sender, EventArgs e)
        {
            checkBoxX2.Checked = true;
        }

        /// <summary>
        /// Ticking checkBoxX17 also selects the monthly mode box (checkBoxX10).
        /// </summary>
        private void checkBoxX17_CheckedChanged(object sender, EventArgs e)
        {
            checkBoxX10.Checked = true;
        }

        /// <summary>
        /// Changing the day count selects the multi-day mode box (checkBoxX42), whose caption
        /// frames this number.
        /// </summary>
        private void numericUpDown3_ValueChanged(object sender, EventArgs e)
        {
            checkBoxX42.Checked = true;
        }

        /// <summary>
        /// The execution date starts at the first of the current month (any day in March gives
        /// March 1). The two time inputs run from 00:00:00 to 23:59:59 on a fixed date. Row
        /// wrapping and auto-sized rows let the multi-line time span cells in the grid show every
        /// line.
        /// </summary>
        private void CommonPlan_Load(object sender, EventArgs e)
        {
            dateTimeInput1.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            dateTimeInput2.Value = new DateTime(2000, 1, 1);
            dateTimeInput3.Value = new DateTime(2000, 1, 1, 23, 59, 59);
            dataGridViewX1.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            dataGridViewX1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;

            // Captions and the name arrays must be loaded before the tree can be clicked, because
            // the grid text is built from WeekName, SchedualTypeName and MultiDay.
            LoadInterface();
            LoadRoutes();
        }

        /// <summary>
        /// Puts the new-schedule inputs back to the same defaults that CommonPlan_Load sets, then
        /// empties both lists and chooses the every-day mode.
        /// </summary>
        private void InitializeNewPlan()
        {
            dateTimeInput1.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            dateTimeInput2.Value = new DateTime(2000, 1, 1);
            dateTimeInput3.Value = new DateTime(2000, 1, 1, 23, 59, 59);
            // The two clearing loops work only on whatever weekctrls and monthctrls hold once
            // MakeCheckBoxArray has run.
            MakeCheckBoxArray();
            int i;
            for (i = 0; i < weekctrls.Count; i++)
            {
                weekctrls[i].Checked = false;
            }
            for (i = 0; i < monthctrls.Count; i++)
            {
                monthctrls[i].Checked = false;
            }

            numericUpDown1.Value = 0;
            numericUpDown2.Value = 0;
            // The multi-day count defaults to 7, while the work and rest counts go to 0.
            numericUpDown3.Value = 7;
            listViewEx1.Items.Clear();
            listViewEx2.Items.Clear();
            checkBoxX1.Checked = true;
        }

        /// <summary>
        /// Every caption and the three name tables are read through cStr.GetStr with this form's
        /// section.
        /// </summary>
        private void LoadInterface()
        {
            string sText = cStr.GetStr(mName, "Weeks", "Sun.,Mon.,Tur.,Wed.,Thu.,Fri.,Sat.");
            // The localized week text is split on commas and accepted only with exactly seven
            // parts. Otherwise the built-in names are used, so WeekName[0..6] is always valid for
            // the checkbox captions and for weekly Day values.
            WeekName = sText.Split(',');
            if (WeekName.Length != 7)
            {
                WeekName = new string[] { "Sun.", "Mon.", "Tur.", "Wed.", "Thu.", "Fri.", "Sat." };
            }
            checkBoxX3.Text = WeekName[0];
            checkBoxX4.Text = WeekName[1];
            checkBoxX5.Text = WeekName[2];
            checkBoxX6.Text = WeekName[3];
            checkBoxX7.Text = WeekName[4];
            checkBoxX8.Text = WeekName[5];
            checkBoxX9.Text = WeekName[6];
            MultiDay = cStr.GetStr(mName, "MultiDays", "Per {0} Days");
            sText = cStr.GetStr(mName, "SchedualTypeName", "Every Day,Weekly,Monthly,Multi-day");
            // Exactly four schedule type names are required because PlanType values 0 to 3 index
            // this array. A different count falls back to the built-in names.
            SchedualTypeName = sText.Split(',');
            if (SchedualTypeName.Length != 4)
            {
                SchedualTypeName = new string[] { "Every Day", "Weekly", "Monthly", "Multi-day" };
            }

            this.Text = cStr.GetStr(mName, "Title", "Common Schedual");
            tabControl1.Tabs[0].Text = cStr.GetStr(mName, "ExistSchedual", "Schedule List");
            tabControl1.Tabs[1].Text = cStr.GetStr(mName, "NewSchedual", "New Schedule");
            buttonX10.Text = cStr.GetStr(mName, "Delete", "Delete Schedual");
            label1.Text = cStr.GetStr(mName, "ExecutionDate", "Schedual Execution Date:");
            groupPanel1.Text = cStr.GetStr(mName, "TimeError", "Timing Error");
            label2.Text = cStr.GetStr(mName, "MinError", "Minimum Error:");
            label3.Text = cStr.GetStr(mName, "MaxError", "Maximum Error:");
            expandablePanel2.TitleText = cStr.GetStr(mName, "CommonSettings", "Common Settings");
            groupPanel2.Text = cStr.GetStr(mName, "Inspectors", "Inspectors");
            buttonX2.Text = cStr.GetStr(mName, "Add", "Add");
            buttonX3.Text = cStr.GetStr(mName, "Remove", "Remove");
            buttonX5.Text = cStr.GetStr(mName, "Up", "Up");
            buttonX4.Text = cStr.GetStr(mName, "Down", "Down");
            buttonX6.Text = cStr.GetStr(mName, "Clear", "Clear");
            groupPanel3.Text = cStr.GetStr(mName, "SchedualMode", "Schedual Mode");
            checkBoxX1.Text = cStr.GetStr(mName, "EveryDay", "Every Day");
            checkBoxX2.Text = cStr.GetStr(mName, "Weekly", "Weekly");
            checkBoxX10.Text = cStr.GetStr(mName, "Monthly", "Monthly");
            checkBoxX42.Text = cStr.GetStr(mName, "Multi-Day", "Every                 Days");
            groupPanel4.Text = cStr.GetStr(mName, "WorkingTime", "Working Time");
            label4.Text = cStr.GetStr(mName, "From", "From:");
            label5.Text = cStr.GetStr(mName, "To", "To:");
            checkBoxX43.Text = cStr.GetStr(mName, "AutoCount", "Auto Count");
            label6.Text = cStr.GetStr(mName, "Working", "Work:");
            label7.Text = cStr.GetStr(mName, "Rest", "Rest:");
            buttonX9.Text = cStr.GetStr(mName, "Add", "Add");
            buttonX8.Text = cStr.GetStr(mName, "Remove", "Remove");
            buttonX7.Text = cStr.GetStr(mName, "Clear", "Clear");
            btnSavePlan.Text = cStr.GetStr(mName, "Save", "Save Schedual");
            listViewEx1.Columns[0].Text = cStr.GetStr(mName, "Inspector", "Inspector");
            buttonX11.Text = cStr.GetStr(mName, "Search", "Search");
            buttonX12.Text = cStr.GetStr(mName, "OK", "OK");
            buttonX13.Text = cStr.GetStr(mName, "Cancel", "Cancel");
            listViewEx2.Columns[0].Text = cStr.GetStr(mName, "From1", "From");
            listViewEx2.Columns[1].Text = cStr.GetStr(mName, "To1", "To");
            btnCancelEdit.Text = cStr.GetStr(mName, "CancelEdit", "Cancel Edit");
        }

        /// <summary>
        /// Loads the whole Route table and builds the route tree under a root node named "0", so
        /// routes whose ParentID is 0 become its direct children.
        /// </summary>
        private void LoadRoutes()
        {
            string sSql = "Select * from Route";
            SqlCommand sqlCommand = new SqlCommand();
            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();
            DataSet ds = new DataSet();
            try
            {
                sqlCommand.CommandText = sSql;
                sqlCommand.Connection = cnn;
                sqlDataAdapter.SelectCommand = sqlCommand;
                sqlDataAdapter.Fill(ds);
                advTree1.Nodes.Clear();
                Node nod = new Node();
                nod.Name = "0";
                nod.Text = cStr.GetStr("Global", "RouteRoot", "Route");
                advTree1.Nodes.Add(nod);
                // BindIndex 0 makes BindTreeData read RouteID and Name.
                BindIndex = 0;
                BindTreeData(0, nod, ds.Tables[0]);
            }
            catch (Exception ex)
            {
                // On failure the error is shown and the tree keeps whatever nodes were added
                // before the exception.
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // These disposals run after the try/catch whether or not the query succeeded, because
            // the catch does not rethrow.
            sqlCommand.Dispose();
            ds.Dispose();
            sqlDataAdapter.Dispose();
        }

        /// <summary>
        /// Recursively adds, under ParentNod, every row whose ParentID equals ParentID, then
        /// descends into each new node using its Name as the next ParentID. Example: under root
        /// "0", a route with RouteID 5 and ParentID 0 becomes a child, and rows with ParentID 5 go
        /// under that node. Node names must parse as integers for the recursion.
        /// </summary>
        private void BindTreeData(int ParentID, Node ParentNod, DataTable dt)
        {
            DataRow[] drs = dt.Select("ParentID=" + ParentID);
            Node nod;
            // One red style is shared by every node in this call that fails the permission check.
            ElementStyle style = new ElementStyle();
            style.TextColor = Color.Red;

            foreach (DataRow dr in drs)
            {
                nod = new Node();
                if (BindIndex == 1)
                {
                    nod.Name = dr["TeamID"].ToString();
                    nod.Text = dr["TeamName"].ToString();
                }
                else
                {
                    nod.Name = dr["RouteID"].ToString();
                    nod.Text = dr["Name"].ToString();
                }
                // Users with UserID 1 or GroupID 1 skip the check. Anyone else sees a route in red
                // when its RouteID is not found in UserInfo.RoutePermit; the node is still added
                // and selectable.
                if (UserInfo.UserID != 1 && UserInfo.GroupID != 1)
                {
                    if (UserInfo.RoutePermit.IndexOf(dr["RouteID"].ToString()) < 0)
                    {
                        nod.Style = style;
                    }
                }

                ParentNod.Nodes.Add(nod);
                ParentNod.Expand();
                // Recursion happens only when some row names this node as its parent, so leaf rows
                // end the descent.
                if (dt.Select("ParentID=" + nod.Name).Length > 0)
                {
                    BindTreeData(int.Parse(nod.Name), nod, dt);
                }
            }
        }

        private void checkBoxX43_CheckedChanged(object sender, EventArgs e)
        {
            label6.Visible = checkBoxX43.Checked;
            label7.Visible = checkBoxX43.Checked;
            numericUpDown4.Visible = checkBoxX43.Checked;
            numericUpDown5.Visible = checkBoxX43.Checked;
        }

        /// <summary>
        /// Selecting a route fills the schedule grid; selecting nothing or the root (index 0)
        /// clears the grid and hides the second tab.
        /// </summary>
        private void advTree1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (advTree1.SelectedNodes.Count > 0 && advTree1.SelectedIndex > 0)
            {
                SqlCommand sqlCmd = new SqlCommand();
                DataTable dt = new DataTable();
                SqlDataAdapter da = new SqlDataAdapter();
                DataTable dt1 = new DataTable();
                SqlDataReader sdr = null;
                int i = 0, iType = 0;
                string sRouteID = "", sPlanID = "", sDay = "", sUser = "", sCard = "", sType = "";
                try
                {
                    // The second tab is shown only while a real route is selected.
                    tabControl1.Tabs[1].Visible = true;
                    sRouteID = advTree1.SelectedNodes[0].Name;
                    sqlCmd.Connection = cnn;
                    sqlCmd.CommandText = "SELECT PlanCollections.PlanID, PlanCollections.RouteID, PlanCollections.ExecuteDate, PlanCollections.PlanType, PlanCollections.MinDelay, PlanCollections.MaxDelay, Route.Name FROM PlanCollections INNER JOIN Route ON PlanCollections.RouteID = Route.RouteID Where PlanCollections.RouteID=@RouteID";
                    sqlCmd.Parameters.AddWithValue("@RouteID", sRouteID);
                    da.SelectCommand = sqlCmd;
                    da.Fill(dt);
                    // The grid table is all text and its column order is fixed, because the widths
                    // and localized headers below are set by position: column 2 is ExecuteDate and
                    // column 8 is TimeSpan.
                    dt1.Columns.Add("PlanID");
                    dt1.Columns.Add("RouteID");
                    dt1.Columns.Add("ExecuteDate");
                    dt1.Columns.Add("PlanType");
                    dt1.Columns.Add("PlanTypeName");
                    dt1.Columns.Add("Days");
                    dt1.Columns.Add("UserName");
                    dt1.Columns.Add("CardID");
                    dt1.Columns.Add("TimeSpan");
                    dt1.Columns.Add("MinDelay");
                    dt1.Columns.Add("MaxDelay");//10
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each schedule first gets a row holding its plain fields; the inspector,
                        // type, day and time columns start empty and are filled below through
                        // Rows[i], which works because i counts rows in step with this loop.
                        dt1.Rows.Add(dr["PlanID"].ToString(), dr["RouteID"].ToString(), dr["ExecuteDate"].ToString(), dr["PlanType"].ToString(), "", "", "", "", "", dr["MinDelay"].ToString(), dr["MaxDelay"].ToString());
                        // The same command is reused for three lookups, so its parameters are
                        // replaced with @PlanID, which the inspector, day and time queries all
                        // share.
                        sqlCmd.Parameters.Clear();
                        sqlCmd.Parameters.AddWithValue("@PlanID", dr["PlanID"].ToString());
                        sqlCmd.CommandText = "SELECT  Users.UserName, Users.CardID, PlanInspectorCollections.InspectID FROM PlanInspectorCollections INNER JOIN Users ON PlanInspectorCollections.InspectID = Users.UserID Where PlanID=@PlanID";
                        // Each reader is closed before the next command runs on the shared
                        // connection, so only one reader is open at a time.
                        sdr = sqlCmd.ExecuteReader();
                        sUser = "";
                        sCard = "";
                        while (sdr.Read())
                        {
                            // Inspector names and card IDs are joined with a leading space per
                            // entry, for example " name1 name2".
                            sUser += " " + sdr["UserName"].ToString();
                            sCard += " " + sdr["CardID"].ToString();
                        }
                        dt1.Rows[i]["UserName"] = sUser;
                        dt1.Rows[i]["CardID"] = sCard;
                        sdr.Close();
                        sType = dr["PlanType"].ToString();
                        // PlanType is parsed and used directly as an index. A value outside 0 to 3
                        // throws, the catch shows the message, and the grid is not rebound for
                        // this selection.
                        iType = int.Parse(sType);
                        dt1.Rows[i]["PlanTypeName"] = SchedualTypeName[iType];
                        sUser = "";
                        // Type 0 (every day) has no day rows, so its Days cell stays empty.
                        if (sType != "0")
                        {
                            sqlCmd.CommandText = "Select * From PlanDayCollections Where PlanID=@PlanID";
                            sdr = sqlCmd.ExecuteReader();
                            if (sType == "1")
                            {
                                // Weekly: each stored Day is an index into WeekName, so Days 1 and
                                // 3 give " Mon. Wed." with the default names.
                                while (sdr.Read())
                                {
                                    iType = int.Parse(sdr["Day"].ToString());
                                    sUser = sUser + " " + WeekName[iType];
                                }
                            }
                            else if (sType == "2")
                            {
                                // Monthly: the stored day numbers are listed as they are, for
                                // example " 1 15".
                                while (sdr.Read())
                                {
                                    sUser = sUser + " " + sdr["Day"].ToString();
                                }
                            }
                            else
                            {
                                // Multi-day: only the first row is read, and its Day fills
                                // MultiDay's {0}, so 3 gives "Per 3 Days".
                                if (sdr.Read())
                                {
                                    sUser = string.Format(MultiDay, sdr["Day"].ToString());
                                }
                            }
                        }
                        dt1.Rows[i]["Days"] = sUser;
                        sdr.Close();

                        // Time spans are sorted by FromTime and each one is written as "HH:mm:ss -
                        // HH:mm:ss" on its own line, for example "08:00:00 - 12:00:00", which the
                        // wrapping grid shows as separate lines.
                        sqlCmd.CommandText = "Select * From PlanTimeCollections Where PlanID=@PlanID Order By FromTime";
                        sdr = sqlCmd.ExecuteReader();
                        sUser = "";
                        while (sdr.Read())
                        {
                            sUser += DateTime.Parse(sdr["FromTime"].ToString()).ToString("HH:mm:ss") + " - " + DateTime.Parse(sdr["ToTime"].ToString()).ToString("HH:mm:ss") + "\r\n";
                        }
                        dt1.Rows[i]["TimeSpan"] = sUser;
                        sdr.Close();
                        i++;
                    }
                    dataGridViewX1.DataSource = dt1;
                    // The ID, type code and card columns stay in the table but are hidden; the
                    // localized header list still contains empty entries in their positions so the
                    // indexes line up.
                    dataGridViewX1.Columns["PlanID"].Visible = false;
                    dataGridViewX1.Columns["RouteID"].Visible = false;
                    dataGridViewX1.Columns[2].Width = 120;
                    dataGridViewX1.Columns["PlanType"].Visible = false;
                    dataGridViewX1.Columns["CardID"].Visible = false;
                    dataGridViewX1.Columns[8].Width = 140;
                    sType = cStr.GetStr(mName, "ListHeader", ",,Execution Date,,Schedual Mode,Days,Users,,Time Span,Min Error,Max Error");
                    string[] sHeaderText = sType.Split(',');
                    // Headers are assigned by position for as many entries as both the split text
                    // and the grid columns allow, so a short localized list leaves later headers
                    // unchanged.
                    for (iType = 0; iType < sHeaderText.Length && iType < dataGridViewX1.Columns.Count; iType++)
                    {
                        dataGridViewX1.Columns[iType].HeaderText = sHeaderText[iType];
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // The finally block closes a reader left open by an exception partway through
                    // the loop, then releases the adapter, table and command.
                    if (sdr != null && !sdr.IsClosed)
                    {
                        sdr.Close();
                        sdr.Dispose();
                    }
                    da.Dispose();
                    dt.Clear();
                    dt.Dispose();
                    sqlCmd.Dispose();
                }
            }
            else
            {
                dataGridViewX1.DataSource = null;
                tabControl1.SelectedTabIndex = 0;
                tabControl1.Tabs[1].Visible = false;
            }
        }

        /// <summary>
        /// Runs the spot query for one route; a null RouteID is sent as DBNull so the parameter is
        /// still defined.
        /// </summary>
        private void LoadSpot(string RouteID)
        {
            SqlCommand cmd = new SqlCommand();
            SqlDataReader dr = null;
            DataTable dt = new DataTable();
            // The two column headers come from one localized string split on a newline. Fewer than
            // two parts falls back to the built-in pair, so both indexes below are valid.
            string sText = cStr.GetStr(mName, "SpotSpacingHead", "Spot\nTime Interval");
            string[] sSplitText = sText.Split('\n');
            if(sSplitText.Length < 2)
            {
                sSplitText = new string[] { "Spot", "Time Interval" };
            }
            dt.Columns.Add(sSplitText[0]);
            dt.Columns.Add(sSplitText[1]);
            try
            {
                cmd.Connection = cnn;
                cmd.CommandText = "SELECT Cards.Name, Cards.ID, RouteSetting.Orders " +
                    "FROM RouteSetting INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID WHERE RouteID=@RouteID";
                cmd.Parameters.AddWithValue("@RouteID", (object)RouteID ?? DBNull.Value);
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    dt.Rows.Add(dr["Name"].ToString(), 0);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                    dr.Dispose();
                }
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Team data is reloaded every time before the drop-down opens, so the tree reflects the
        /// current tables.
        /// </summary>
        private void buttonX2_Click(object sender, EventArgs e)
        {
            LoadPatrolTeam();
            textBoxDropDown1.ShowDropDown();
        }

        /// <summary>
        /// Fills advTree2 with teams and their members under a root named "0", and refills the text
        /// box's autocomplete list with team names.
        /// </summary>
        private void LoadPatrolTeam()
        {
            string sSql = "Select * from PatrolTeam";
            SqlCommand sqlCommand = new SqlCommand();
            SqlDataAdapter sqlDataAdapter = new SqlDataAdapter();
            DataSet ds = new DataSet();
            // Cleared first because BindPatrolTeamTreeData appends each team name it binds.
            textBox1.AutoCompleteCustomSource.Clear();
            try
            {
                sqlCommand.CommandText = sSql;
                sqlCommand.Connection = cnn;
                sqlDataAdapter.SelectCommand = sqlCommand;
                sqlDataAdapter.Fill(ds);
                advTree2.Nodes.Clear();
                Node nod = new Node();
                nod.Name = "0";
                nod.Text = cStr.GetStr("Global", "TeamRoot", "Team");
                nod.ImageIndex = 0;
                nod.Style = new ElementStyle();
                nod.Style.TextColor = System.Drawing.Color.Black;
                advTree2.Nodes.Add(nod);

                // The second query goes into a new table at ds.Tables[1]. The left join keeps
                // users who have no team, with a null TeamID, and repeats a user once per team
                // they belong to. Rows marked Removed and UserID 0 are left out.
                sSql = "SELECT Users.UserID, Users.UserName, Users.CardID, PatrolTeamMember.PatrolTeamID TeamID, Users.Removed FROM Users LEFT OUTER JOIN PatrolTeamMember ON Users.UserID = PatrolTeamMember.MemberID WHERE Removed=0 AND UserID>0 Order By UserName";
                sqlCommand.CommandText = sSql;
                sqlDataAdapter.SelectCommand = sqlCommand;
                sqlDataAdapter.Fill(ds.Tables.Add());
                // BindIndex 1 makes BindTreeData, if called later, read TeamID and TeamName.
                BindIndex = 1;
                BindPatrolTeamTreeData(0, nod, ds.Tables[0], ds.Tables[1]);
                ds.Tables[1].Select("Removed=0 And UserID>1");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            sqlCommand.Dispose();
            ds.Dispose();
            sqlDataAdapter.Dispose();
        }

        /// <summary>
        /// Adds each team whose ParentID matches under ParentNod, styling it by permission and
        /// attaching members only where the user has rights. Child teams are passed to
        /// BindTreeDataEx with the same two tables.
        /// </summary>
        private void BindPatrolTeamTreeData(int ParentID, Node ParentNod, DataTable dt, DataTable UserData)
        {
            DataRow[] drs = dt.Select("ParentID=" + ParentID);
            bool bRight = false;
            ElementStyle style = new ElementStyle();
            style.TextColor = System.Drawing.Color.Red;
            foreach (DataRow dr in drs)
            {
                Node nod = new Node();
                nod.Name = dr["TeamID"].ToString();
                nod.Text = dr["TeamName"].ToString();
                // Team nodes are tagged "0" and start blue with image 0.
                nod.Tag = "0";
                textBox1.AutoCompleteCustomSource.Add(dr["TeamName"].ToString());
                nod.Style = new ElementStyle();
                nod.Style.TextColor = System.Drawing.Color.Blue;
                nod.ImageIndex = 0;
                // A team missing from UserInfo.TeamPermit turns red and gets no checkbox or
                // members, unless the user has UserID 1 or GroupID 1, in which case every team is
                // checkable.
                if (UserInfo.TeamPermit.IndexOf(dr["TeamID"].ToString()) < 0 && UserInfo.UserID != 1 && UserInfo.GroupID != 1)
                {
                    nod.Style = style;
                    bRight = false;
                }
                else
                {
                    nod.CheckBoxAlignment = DevComponents.AdvTree.eCellPartAlignment.NearCenter;
                    nod.CheckBoxVisible = true;
                    bRight = true;
                }
                if(bRight)
                {
                    AddMemberToTeamNode(nod, UserData);
                }
                ParentNod.Nodes.Add(nod);
                ParentNod.Expand();
                // Descends only when some team lists this node's TeamID as its parent; the name
                // must parse as an integer.
                if (dt.Select("ParentID=" + nod.Name).Length > 0)
                {
                    BindTreeDataEx(int.Parse(nod.Name), nod, dt, UserData);
                }
            }
        }
    }
}
