/*
 * A Windows Forms window for a card-reading patrol device. On load it opens a SQL Server
 * connection, localizes its captions and builds a patrol team tree from the PatrolTeam table. It
 * then loads a device library whose file name depends on the platform word size and lists the
 * devices that library enumerates. Every query shares the single connection in cnn, so it must be
 * opened in Form1_Load before any loader runs. The patrol-man queries and LoadRouteSetting fill
 * the grids for users with per-device fingerprint counts and for the ordered spots of a route.
 */
namespace CardReader
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Media;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Windows.Threading;
    using System.Threading;
    using SYSTEM_INFO = CardReader.Communication6500F.SYSTEM_INFO;

    public partial class Form1 : Form
    {
        /// <summary>
        /// Processor architecture codes as reported in the Windows SYSTEM_INFO structure, for
        /// comparison with what GetNativeSystemInfo returns.
        /// </summary>
        internal const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
        internal const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
        internal const ushort PROCESSOR_ARCHITECTURE_IA64 = 6;
        internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xffff;
        private XDevice xdd = new XDevice();
        /// <summary>
        /// Platform word size, used as a suffix of the device library name; the initial "64" holds
        /// only until Form1_Load overwrites it with the result of GetOSPlatForm.
        /// </summary>
        private string OSWL = "64";
        /// <summary>
        /// Single connection shared by every query in this form; the loaders assume it is already
        /// open.
        /// </summary>
        private SqlConnection cnn = new SqlConnection();
        private Version _Version = new Version(0, 0);
        private const string mName = "Communication";
        private VDevice vdevice;
        /// <summary>
        /// Idle-priority timer, so its ticks are dispatched only after higher-priority dispatcher
        /// work is done; Form1_Load attaches tLoop_Tick but does not start it.
        /// </summary>
        private DispatcherTimer tLoop = new DispatcherTimer(System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        /// <summary>
        /// Device ID spliced into the fingerprint subqueries as MeterID; while it keeps its default
        /// of 0, the counts cover only FingerData rows whose MeterID is 0.
        /// </summary>
        private uint _DeviceID;
        private uint _RecordCount;
        private uint _DeviceType;
        private ulong _RouteID;
        /// <summary>
        /// Starts as the English word and is replaced by the localized text in LoadInterface.
        /// </summary>
        private string rep = "Unauthorized";
        /// <summary>
        /// Fixed 500 slots, all null until filled.
        /// </summary>
        private string[] Exceptions = new string[500];
        private List<CRecord10105> Records10105 = new List<CRecord10105>();
        private List<CRecord10105> recordtmp10105 = new List<CRecord10105>();
        private List<CCard> Spots = new List<CCard>();
        private List<CCard> Users = new List<CCard>();
        private List<CSpot10105> upSpots = new List<CSpot10105>();
        private List<CFingerUsers> upUsers = new List<CFingerUsers>();
        private List<int> FingerList = new List<int>();
        private List<byte[]> FingerData = new List<byte[]>();
        private int RetryCount;
        private int OpIndex;
        private DateTime tk1;
        /// <summary>
        /// Result grid source; its seven columns are added in Form1_Load and it is then bound to
        /// dataGridViewX1.
        /// </summary>
        private System.Data.DataTable Results = new System.Data.DataTable();
        /// <summary>
        /// Bulk copier created over cnn only after cnn opens successfully; it stays null if the
        /// open fails.
        /// </summary>
        private SqlBulkCopy sbc;
        private SqlCommand cnnd = new SqlCommand();
        /// <summary>
        /// Starts at -1, which is below any valid row index.
        /// </summary>
        private int mLastRow = -1;
        private int mLastSaveIndex;
        private uint mLastDeviceID;
        private int buffIndex;
        /// <summary>
        /// Working buffer of 4096 bytes (0x1000).
        /// </summary>
        private byte[] DataBuff = new byte[0x1000];
        private bool isReading;

        private IContainer components;
        private DevComponents.DotNetBar.TabItem tabItem11;
        private DevComponents.DotNetBar.TabItem tabItem12;
        private ProgressBar progressBar1;
        private Button button1;
        private Label label8;
        private Label label9;
        private Label label7;
        private Label label6;
        private Label label5;
        private Label label4;
        private Label label3;
        private Label label2;
        private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxEx1;
        private Label label1;
        private Panel panel1;
        private Button button2;
        private Panel panel9;
        private Panel panelFingerOperate;
        private DevComponents.DotNetBar.ButtonX btnUnbindFinger;
        private Label label21;
        private DevComponents.DotNetBar.ButtonX btnClearDBFinger;
        private DevComponents.DotNetBar.ButtonX btnClearDeviceFinger;
        private DevComponents.DotNetBar.ButtonX btnUpdateFingerToDevice;
        private DevComponents.DotNetBar.ButtonX btnSaveFingerToDB;
        private DevComponents.DotNetBar.ButtonX btnGetFingerFromDevice;
        private Panel panelNormalOperate;
        private DevComponents.DotNetBar.ButtonX btnUpload;
        private DevComponents.DotNetBar.ButtonX btnExportData;
        private DevComponents.DotNetBar.ButtonX btnClearDevice;
        private DevComponents.DotNetBar.ButtonX btnSaveCards;
        private DevComponents.DotNetBar.ButtonItem buttonItem1;
        private DevComponents.DotNetBar.ButtonItem buttonItem2;
        private DevComponents.DotNetBar.ButtonItem buttonItem3;
        private DevComponents.DotNetBar.ButtonX btnSaveData;
        private DevComponents.DotNetBar.ButtonX btnReadData;
        private DevComponents.DotNetBar.ButtonX btnSetTimer;
        private DevComponents.DotNetBar.ButtonX btnAddDevice;
        private DevComponents.DotNetBar.ButtonX btnInitialize;
        private DevComponents.DotNetBar.TabControl tabControl1;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel1;
        private DataGridView dataGridViewX1;
        private DevComponents.DotNetBar.TabItem tabItem1;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel2;
        private DevComponents.DotNetBar.TabControl tabControl2;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel4;
        private Panel panel4;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgSpots;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;
        private Panel panel5;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel2;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private DevComponents.DotNetBar.TabItem tabItem4;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel5;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX6;
        private DevComponents.DotNetBar.TabItem tabItem5;
        private DevComponents.DotNetBar.TabItem tabItem2;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel13;
        private Panel panel14;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel6;
        private CheckBox checkBox1;
        private DevComponents.DotNetBar.Controls.ListViewEx lstFingerFromDB;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader7;
        private ColumnHeader columnHeader8;
        private Panel panel10;
        private ComboBox comboBox1;
        private Label label10;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel1;
        private DevComponents.DotNetBar.Controls.ListViewEx lstFingersFromDevice;
        private DevComponents.DotNetBar.ButtonX buttonX20;
        private Panel panel13;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridView1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewTextBoxColumn Column4;
        private DataGridViewTextBoxColumn Column5;
        private DataGridViewTextBoxColumn Column6;
        private Panel panel12;
        private DevComponents.DotNetBar.Controls.ComboTree comboTree1;
        private Label label15;
        private DevComponents.DotNetBar.LabelX labelX2;
        private DevComponents.DotNetBar.TabItem tabItem13;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel9;
        private DevComponents.DotNetBar.TabControl tabControl4;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel10;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgExceptions;
        private DevComponents.DotNetBar.TabItem tabItem10;
        private DevComponents.DotNetBar.TabItem tabItem9;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel3;
        private DevComponents.DotNetBar.TabControl tabControl3;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel6;
        private Panel panel8;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel4;
        private CheckBox checkBox2;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgUsers;
        private DataGridViewCheckBoxColumn Column2;
        private DataGridViewTextBoxColumn Column1;
        private Panel panel2;
        private DevComponents.DotNetBar.Controls.ComboTree comboTree3;
        private Label label11;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter3;
        private Panel panel7;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel5;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx3;
        private ColumnHeader columnHeader4;
        private DevComponents.DotNetBar.TabItem tabItem6;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel7;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX4;
        private DevComponents.DotNetBar.TabItem tabItem7;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel8;
        private DevComponents.DotNetBar.LabelX labelX1;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx4;
        private ColumnHeader columnHeader5;
        private DevComponents.DotNetBar.TabItem tabItem8;
        private DevComponents.DotNetBar.TabItem tabItem3;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel14;
        private TextBox textBox5;
        private TextBox textBox1;
        private Label label12;
        private TextBox textBox3;
        private Label label20;
        private Label label14;
        private DevComponents.DotNetBar.ButtonX btnConfigeGPS;
        private TextBox textBox4;
        private TextBox textBox2;
        private Label label13;
        private Label label19;
        private DevComponents.DotNetBar.TabItem tabGPRS;


        /// <summary>
        /// The constructor only builds the controls; database and device setup wait for the Load
        /// event.
        /// </summary>
        public Form1()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Fills the device combo with one entry per device reported by vdevice, so vdevice must
        /// already exist; Form1_Load creates it just before calling this.
        /// </summary>
        private void RefreshDevice()
        {
            // The count also sets the labels: with 3 devices the combo shows "VD 1", "VD 2" and
            // "VD 3", one-based, while the item indexes are 0 to 2.
            int num = this.vdevice.EnumDevice();
            this.comboBoxEx1.Items.Clear();
            for (int i = 0; i < num; i++)
            {
                this.comboBoxEx1.Items.Add("VD " + (i + 1));
            }
            // With zero devices the combo is left empty and no selection is made, so SelectedIndex
            // stays -1.
            if (num > 0)
            {
                this.comboBoxEx1.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Runs the startup sequence in dependency order: platform word size, connection, bulk
        /// copier, captions, team tree, device library, device list, timer hook, spots and the
        /// result table.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // Must come before the VDevice is created, because the word size picks the library
            // file, e.g. "64" gives "ZVDevice64.dll".
            this.OSWL = GetOSPlatForm();
            try
            {
                // The connection settings are looked up relative to the application's start-up
                // folder.
                CConnection connection = new CConnection(Application.StartupPath);
                this.cnn.ConnectionString = connection.GetSqlConnection();
                try
                {
                    // An open failure is caught separately so the user can enter new settings; the
                    // early return then leaves sbc and vdevice null, the timer unhooked and
                    // Results without columns.
                    this.cnn.Open();
                }
                catch (Exception)
                {
                    new CreateConnection().ShowDialog();
                    return;
                }
                // The bulk copier is bound to the now-open connection, so it shares its session
                // with every other query here.
                this.sbc = new SqlBulkCopy(this.cnn);
                this.LoadInterface();
                this.LoadPatrolTeam();
                // Must precede RefreshDevice, which calls EnumDevice on this object.
                this.vdevice = new VDevice("ZVDevice" + this.OSWL + ".dll");
                this.RefreshDevice();
                // The tick handler is attached once here; attaching it again would run it twice
                // per tick.
                this.tLoop.Tick += new EventHandler(this.tLoop_Tick);
                this.LoadSpots();
                // The column order fixes how rows added to Results line up, and the grid binding
                // below shows the columns in this same order.
                this.Results.Columns.Add("Index", typeof(int));
                this.Results.Columns.Add("SpotCard", typeof(string));
                this.Results.Columns.Add("SpotName", typeof(string));
                this.Results.Columns.Add("CheckTime", typeof(DateTime));
                this.Results.Columns.Add("UserCard", typeof(string));
                this.Results.Columns.Add("UserName", typeof(string));
                this.Results.Columns.Add("Exceptions", typeof(string));
                this.dataGridViewX1.DataSource = this.Results;
            }
            catch (Exception exception)
            {
                // Any failure after the open lands here; the form stays open with whatever steps
                // already finished.
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Sets every caption from the "Communication" section of cStr, passing English text as the
        /// third argument each time. Multi-part captions are fetched as one newline-separated
        /// string and split.
        /// </summary>
        private void LoadInterface()
        {
            this.Text = cStr.GetStr("Communication", "Title", "Communication");
            this.label1.Text = cStr.GetStr("Communication", "ComPort", "COM Port:");
            this.label2.Text = cStr.GetStr("Communication", "Version", "Version:");
            // One chained assignment gives all four value labels the same "Unknown" text.
            this.label3.Text = this.label5.Text = this.label7.Text = this.label8.Text = cStr.GetStr("Communication", "Unknown", "Unknown");
            this.label4.Text = cStr.GetStr("Communication", "DeviceID", "Device ID:");
            this.label6.Text = cStr.GetStr("Communication", "ToRoute", "Route:");
            this.label9.Text = cStr.GetStr("Communication", "RecCount", "Record Count:");
            this.btnInitialize.Text = cStr.GetStr("Communication", "Initialize", "&Initialize");
            this.btnAddDevice.Text = cStr.GetStr("Communication", "AddDevice", "&Add Device");
            this.btnSetTimer.Text = cStr.GetStr("Communication", "SetTimer", "Set &Timer");
            this.btnReadData.Text = cStr.GetStr("Communication", "ReadData", "&Read Data");
            this.btnSaveData.Text = cStr.GetStr("Communication", "SaveData", "&Save Data");
            this.btnSaveCards.Text = cStr.GetStr("Communication", "SaveCard", "Save &Card");
            this.btnClearDevice.Text = cStr.GetStr("Communication", "ClearData", "Clear &Data");
            this.btnExportData.Text = cStr.GetStr("Communication", "ExportData", "&Export Data");
            this.btnUpload.Text = cStr.GetStr("Communication", "Upgrade", "&Upload");
            // The split must give at least four parts for the four tab items; for example, a
            // result of "Records\nRoutes" has only two parts, so the English set is used for all
            // four rather than mixing languages. Parts beyond the fourth are ignored.
            string[] strArray = cStr.GetStr("Communication", "Tab1", "Data Records\nRoute Information\nPatrolman Information\nFoundation data").Split(new char[] { '\n' });
            if (strArray.Length < 4)
            {
                string str = "Data Records\nRoute Information\nPatrolman Information\nFoundation data";
                strArray = str.Split(new char[] { '\n' });
            }
            this.tabItem1.Text = strArray[0];
            this.tabItem2.Text = strArray[1];
            this.tabItem3.Text = strArray[2];
            this.tabItem9.Text = strArray[3];
            // Same pattern for the two route sub-tabs: fewer than two parts replaces the whole set
            // with the built-in text.
            strArray = cStr.GetStr("Communication", "RouteInfo", "Current route information\nRetrieve from current device").Split(new char[] { '\n' });
            if (strArray.Length < 2)
            {
                string str2 = "Current route information\nRetrive from current device";
                strArray = str2.Split(new char[] { '\n' });
            }
            this.tabItem4.Text = strArray[0];
            this.tabItem5.Text = strArray[1];
            // Three parts are needed for the three patrolman sub-tabs; a shorter split falls back
            // to the built-in set.
            strArray = cStr.GetStr("Communication", "PatrolmanInfo", "Patrolman in database\nRetrieve from device\nDevice Fingermark information").Split(new char[] { '\n' });
            if (strArray.Length < 3)
            {
                string str3 = "Patrolman in database\nRetrieve from device\nDevice Fingermark information";
                strArray = str3.Split(new char[] { '\n' });
            }
            this.tabItem6.Text = strArray[0];
            this.tabItem7.Text = strArray[1];
            this.tabItem8.Text = strArray[2];
            // Three parts are needed for the three foundation-data sub-tabs, with the same
            // fallback rule.
            strArray = cStr.GetStr("Communication", "BasedataInfo", "Check Items\nOptions\nUnits").Split(new char[] { '\n' });
            if (strArray.Length < 3)
            {
                string str4 = "Check Items\nOptions\nUnits";
                strArray = str4.Split(new char[] { '\n' });
            }
            this.tabItem10.Text = strArray[0];
            this.tabItem11.Text = strArray[1];
            this.tabItem12.Text = strArray[2];
            // The link markup inside this text is passed to the label unchanged.
            this.labelX1.Text = cStr.GetStr("Communication", "ViewFingerData", "To view the fingermark data of current device, please keep the device <b>power on</b> and click <i><a> here</a></i>");
            string comPort = CardReader.Properties.Settings.Default.ComPort;
            // rep keeps the localized text for later use instead of the English initial value.
            this.rep = cStr.GetStr("Communication", "Unauthorized", "Unauthorized");
            this.expandablePanel2.TitleText = cStr.GetStr("Communication", "CheckItem", "Check Items");
            this.listViewEx1.Columns[0].Text = cStr.GetStr("Communication", "ItemName", "Item Name");
            this.listViewEx1.Columns[1].Text = cStr.GetStr("Communication", "DataType", "Data Type");
            this.expandablePanel4.TitleText = cStr.GetStr("Communication", "InspectorList", "Inspector List");
            this.tabItem13.Text = cStr.GetStr("Communication", "Fingerprints", "Fingerprints");
            this.expandablePanel5.TitleText = cStr.GetStr("Communication", "FingerList", "Fingerprint List");
            this.expandablePanel6.TitleText = cStr.GetStr("Communication", "FingerInDB", "Database Fingerprints List");
            this.expandablePanel1.TitleText = cStr.GetStr("Communication", "FingerInDevice", "Device Fingerprints List");
            this.label10.Text = cStr.GetStr("Communication", "ChooseDevice", "Choose device to view Fingerprints");
            this.dataGridView1.Columns[0].HeaderText = cStr.GetStr("Communication", "Inspector", "Inspector");
            this.dataGridView1.Columns[1].HeaderText = cStr.GetStr("Communication", "Finger1", "Finger 1");
            this.dataGridView1.Columns[2].HeaderText = cStr.GetStr("Communication", "Finger2", "Finger 2");
            this.dataGridView1.Columns[3].HeaderText = cStr.GetStr("Communication", "Finger3", "Finger 3");
            this.dataGridView1.Columns[4].HeaderText = cStr.GetStr("Communication", "Device", "Device ID");
            // The leading spaces are added to the localized text itself, so every language gets
            // the same indent.
            this.lstFingerFromDB.Columns[0].Text = "   " + cStr.GetStr("Communication", "FingerID", "Finger ID");
            this.lstFingerFromDB.Columns[1].Text = cStr.GetStr("Communication", "Device", "Device ID");
            this.lstFingerFromDB.Columns[2].Text = cStr.GetStr("Communication", "Inspector", "Inspector");
            // Uses the same "Upgrade" key as btnUpload, so both buttons always show identical
            // text.
            this.btnConfigeGPS.Text = cStr.GetStr("Communication", "Upgrade", "&Upload");
            this.label12.Text = cStr.GetStr("Communication", "GPRSServer", "Server:");
            this.label13.Text = cStr.GetStr("Communication", "GPRSPort", "Port:");
            this.label14.Text = cStr.GetStr("Communication", "GPRSISP", "APN:");
            this.tabGPRS.Text = cStr.GetStr("Communication", "SetGPRS", "GPRS Information");
        }

        /// <summary>
        /// Reloads the whole PatrolTeam table and rebuilds the team tree under a synthetic root,
        /// clearing the old nodes first.
        /// </summary>
        private void LoadPatrolTeam()
        {
            using (SqlCommand command = new SqlCommand())
            {
                command.Connection = this.cnn;
                command.CommandText = "SELECT * FROM PatrolTeam";
                using (DataTable dataTable = new DataTable())
                using (SqlDataAdapter adapter = new SqlDataAdapter())
                {
                    adapter.SelectCommand = command;
                    adapter.Fill(dataTable);
                    this.comboTree3.Nodes.Clear();
                    DevComponents.AdvTree.Node node = new DevComponents.AdvTree.Node();
                    node.Text = cStr.GetStr("Global", "TeamRoot", "All Teams");
                    // The root's Name of "0" is what AddChildNode filters on, so teams with
                    // ParentID 0 become the top level; LoadPatrolMan treats a team ID of "0" as
                    // all teams for the same reason.
                    node.Name = "0";
                    node.Expanded = true;
                    this.comboTree3.Nodes.Add(node);
                    this.AddChildNode(node, dataTable);
                }
            }
        }

        /// <summary>
        /// Adds the children of node depth-first, matching each row's ParentID to the parent's
        /// Name, which holds a TeamID. For example, root "0" selects rows with ParentID=0; a child
        /// with TeamID 5 then selects ParentID=5. Recursion stops at teams that have no children.
        /// </summary>
        private void AddChildNode(DevComponents.AdvTree.Node node, DataTable dt)
        {
            // node.Name is spliced into a DataTable filter expression, so it must be a numeric
            // TeamID string for the comparison to parse.
            DataRow[] rowArray = dt.Select("ParentID=" + node.Name);
            for (int i = 0; i < rowArray.Length; i++)
            {
                DevComponents.AdvTree.Node node2 = new DevComponents.AdvTree.Node();
                node2.Name = rowArray[i]["TeamID"].ToString();
                node2.Text = rowArray[i]["TeamName"].ToString();
                node2.Expanded = true;
                node.Nodes.Add(node2);
                this.AddChildNode(node2, dt);
            }
        }

        /// <summary>
        /// Binds dgUsers to the active users, excluding UserID 0 and 1 and removed users. For each
        /// user it counts the fingerprints stored for the current _DeviceID. Errors are shown in a
        /// message box and leave the grid as it was.
        /// </summary>
        private void LoadPatrolMan(string TeamID)
        {
            SqlCommand command = new SqlCommand();
            SqlDataAdapter adapter = new SqlDataAdapter();
            DataTable dataTable = new DataTable();
            try
            {
                // An empty ID or the root name "0" means all teams; users then join to a team
                // through their own TeamID. A specific team instead joins through
                // PatrolTeamMember, so a user appears under every team listing them as a member.
                if ((TeamID.Length == 0) || TeamID.Equals("0"))
                {
                    // The LEFT JOIN with COUNT on a column gives 0 rather than dropping users who
                    // have no fingerprints on this device, because COUNT skips the NULLs.
                    command.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, PatrolTeam.TeamName, COUNT(a.FingerListID) AS FingerCount FROM Users LEFT OUTER JOIN PatrolTeam ON Users.TeamID = PatrolTeam.TeamID LEFT OUTER JOIN (SELECT FingerDataID, FingerData, MeterID, FingerListID, UserID, FingerHexID, CanUse FROM FingerData WHERE (MeterID=" + this._DeviceID + ")) AS a ON a.UserID = Users.UserID GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.Removed, PatrolTeam.TeamName having users.userid>1 And Removed=0";
                }
                else
                {
                    command.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, PatrolTeam.TeamName, COUNT(a.FingerListID) AS FingerCount FROM Users INNER JOIN PatrolTeamMember ON Users.UserID = PatrolTeamMember.MemberID INNER JOIN PatrolTeam ON PatrolTeamMember.PatrolTeamID = PatrolTeam.TeamID LEFT OUTER JOIN (SELECT FingerDataID, FingerData, MeterID, FingerListID, UserID, FingerHexID, CanUse FROM FingerData WHERE (MeterID = " + this._DeviceID + ")) AS a ON a.UserID = Users.UserID GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.Removed, PatrolTeamMember.PatrolTeamID, PatrolTeam.TeamName HAVING (Users.UserID > 1) AND (Users.Removed = 0) AND (PatrolTeamMember.PatrolTeamID = @TeamID)";
                    // The team ID travels as a parameter, while _DeviceID is spliced into the text
                    // as a number.
                    command.Parameters.AddWithValue("@TeamID", TeamID);
                }
                command.Connection = this.cnn;
                adapter.SelectCommand = command;
                adapter.Fill(dataTable);
                this.dgUsers.DataSource = dataTable;
                // Column 2 is the one headed "UserID" in the built-in header list, which is kept
                // as data but not shown.
                this.dgUsers.Columns[2].Visible = false;
                // An empty lookup result splits into a single part, fewer than the seven required,
                // so the built-in header list is used; its first entry is empty, giving column 0 a
                // blank header.
                string[] strArray = cStr.GetStr("Communication", "InspectorListHead", "").Split(new char[] { '\n' });
                if (strArray.Length < 7)
                {
                    string str = "\nIndex\nUserID\nInspector\nInspector Card\nPatrol Team\nFingerprint Count";
                    strArray = str.Split(new char[] { '\n' });
                }
                for (int i = 0; i < this.dgUsers.Columns.Count; i++)
                {
                    this.dgUsers.Columns[i].ReadOnly = true;
                    this.dgUsers.Columns[i].HeaderText = strArray[i];
                }
                // The loop above made every column read-only, so this turns editing back on only
                // for column 0.
                this.dgUsers.Columns[0].ReadOnly = false;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // The command is disposed after the catch, so it is released on both the success and
            // the error path.
            command.Dispose();
        }

        /// <summary>
        /// Builds one CFingerUsers per user returned by the same user query as LoadPatrolMan. A
        /// second query lists user, finger and meter pairs, and a filtered view attaches each
        /// user's fingerprint IDs and device. When the first query returns no rows, the list comes
        /// back empty and the second query is skipped.
        /// </summary>
        private List<CFingerUsers> LoadPatrolManDetails(string TeamID)
        {
            List<CFingerUsers> list = new List<CFingerUsers>();
            using (DataTable dataTable = new DataTable())
            using (SqlCommand command = new SqlCommand())
            {
                command.Connection = this.cnn;
                using (SqlDataAdapter adapter = new SqlDataAdapter())
                {
                    if ((TeamID.Length == 0) || TeamID.Equals("0"))
                    {
                        command.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, PatrolTeam.TeamName, COUNT(a.FingerListID) AS FingerCount FROM Users LEFT OUTER JOIN PatrolTeam ON Users.TeamID = PatrolTeam.TeamID LEFT OUTER JOIN (SELECT FingerDataID, FingerData, MeterID, FingerListID, UserID, FingerHexID, CanUse FROM FingerData WHERE (MeterID=" + this._DeviceID + ")) AS a ON a.UserID = Users.UserID GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.Removed, PatrolTeam.TeamName having users.userid>1 And Removed=0";
                    }
                    else
                    {
                        command.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, PatrolTeam.TeamName, COUNT(a.FingerListID) AS FingerCount FROM Users INNER JOIN PatrolTeamMember ON Users.UserID = PatrolTeamMember.MemberID INNER JOIN PatrolTeam ON PatrolTeamMember.PatrolTeamID = PatrolTeam.TeamID LEFT OUTER JOIN (SELECT FingerDataID, FingerData, MeterID, FingerListID, UserID, FingerHexID, CanUse FROM FingerData WHERE (MeterID = " + this._DeviceID + ")) AS a ON a.UserID = Users.UserID GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.Removed, PatrolTeamMember.PatrolTeamID, PatrolTeam.TeamName HAVING (Users.UserID > 1) AND (Users.Removed = 0) AND (PatrolTeamMember.PatrolTeamID = @TeamID)";
                        command.Parameters.AddWithValue("@TeamID", TeamID);
                    }
                    command.Connection = this.cnn;
                    adapter.SelectCommand = command;
                    adapter.Fill(dataTable);
                    // Only when at least one user was found is the fingerprint query run on the
                    // same command object.
                    if (dataTable.Rows.Count > 0)
                    {
                        if ((TeamID.Length == 0) || TeamID.Equals("0"))
                        {
                            // This all-teams query admits UserID 1 and above, but only users from
                            // the first table are looked up below, so rows for other users are
                            // never read.
                            command.CommandText = "SELECT Users.UserID, FingerData.FingerListID, FingerData.MeterID FROM Users LEFT OUTER JOIN FingerData ON FingerData.UserID = Users.UserID WHERE (Users.UserID > 0) AND (Users.Removed = 0)";
                        }
                        else
                        {
                            // The @TeamID parameter added for the first query is still on the
                            // command, so this text can reuse it without adding it again.
                            command.CommandText = "SELECT A.UserID, FingerListID, MeterID FROM (SELECT Users1.UserID, Users1.TeamID, PatrolTeamMember.Orders FROM PatrolTeamMember INNER JOIN (SELECT UserID, TeamID FROM Users WHERE (UserID > 0) AND (Removed = 0)) AS Users1 ON PatrolTeamMember.MemberID = Users1.UserID AND PatrolTeamMember.PatrolTeamID = Users1.TeamID WHERE (Users1.TeamID = @TeamID)) AS A LEFT OUTER JOIN FingerData ON A.UserID = FingerData.UserID ";
                        }
                        using (DataTable table2 = new DataTable())
                        {
                            adapter.SelectCommand = command;
                            adapter.Fill(table2);
                            using (DataView defaultView = table2.DefaultView)
                            {
                                // Each user in the first table is matched against the pair rows by
                                // re-filtering one view, so the view only ever holds that user's
                                // rows.
                                for (int i = 0; i < dataTable.Rows.Count; i++)
                                {
                                    CFingerUsers item = new CFingerUsers();
                                    item.CardID = dataTable.Rows[i]["CardID"].ToString();
                                    item.Name = dataTable.Rows[i]["UserName"].ToString();
                                    // long.Parse relies on UserID being a non-null integer column,
                                    // which the first query guarantees by grouping on it.
                                    item.UserID = long.Parse(dataTable.Rows[i]["UserID"].ToString());
                                    // For user 7 the filter becomes "UserID=7".
                                    defaultView.RowFilter = "UserID=" + item.UserID;
                                    // The LEFT JOIN yields a NULL MeterID for users without
                                    // fingerprints; its string form is empty, so the length check
                                    // leaves DeviceID unset. Otherwise the first row's meter wins,
                                    // e.g. rows (7,3,12) and (7,4,12) give DeviceID 12.
                                    if ((defaultView.Count > 0) && (defaultView[0]["MeterID"].ToString().Length > 0))
                                    {
                                        item.DeviceID = Convert.ToUInt64(defaultView[0]["MeterID"].ToString());
                                    }
                                    // Collects finger IDs from every row of the user regardless of
                                    // meter, skipping NULLs; the example rows give FingerID 3 and
                                    // 4, while a user with one NULL row gets none.
                                    for (int j = 0; j < defaultView.Count; j++)
                                    {
                                        if (defaultView[j]["FingerListID"].ToString().Length > 0)
                                        {
                                            item.FingerID.Add(Convert.ToInt32(defaultView[j]["FingerListID"].ToString()));
                                        }
                                    }
                                    list.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Binds dgSpots to the spots of one route in their Orders sequence. Each row carries the
        /// spot's card, name, finger-check flag and a count of the exceptions set for that spot on
        /// that route.
        /// </summary>
        private void LoadRouteSetting(ulong RouteID)
        {
            using (SqlCommand command = new SqlCommand())
            {
                command.Connection = this.cnn;
                // Grouping on Orders lets ORDER BY use it; the LEFT JOIN with COUNT gives spots
                // without exceptions an ExceptionCount of 0 instead of dropping them.
                command.CommandText = "SELECT RouteSetting.RouteID, RouteSetting.LocusID, Cards.CardID, Cards.Name, COUNT(SpotExceptions.RouteExceptionID) AS ExceptionCount, RouteSetting.isFingerCheck FROM RouteSetting INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID LEFT OUTER JOIN SpotExceptions ON RouteSetting.LocusID = SpotExceptions.SpotID AND RouteSetting.RouteID = SpotExceptions.RouteID GROUP BY Cards.Name, Cards.CardID, RouteSetting.Orders, RouteSetting.RouteID, RouteSetting.LocusID, RouteSetting.isFingerCheck HAVING (RouteSetting.RouteID = " + RouteID + ") ORDER BY RouteSetting.Orders";
                using (DataTable dataTable = new DataTable())
                {
                    using (SqlDataAdapter adapter = new SqlDataAdapter())
                    {
                        adapter.SelectCommand = command;
                        adapter.Fill(dataTable);
                        this.dgSpots.DataSource = dataTable;
                    }
                    // Columns 0 and 1 hold RouteID and LocusID, which are kept as data but not
                    // shown.
                    this.dgSpots.Columns[0].Visible = false;
                    this.dgSpots.Columns[1].Visible = false;
                    string[] strArray = cStr.GetStr("Communication", "SpotListHead", "").Split(new char[] { '\n' });
                    // Fewer than six parts, including the single part of an empty result, switches
                    // to the built-in header list.
                    if (strArray.Length < 6)
                    {
                        string str = "RouteID\nSpotID\nSpot Card\nAddress\nCheck Items\nNeed Confirm";
                        strArray = str.Split(new char[] { '\n' });
                    }
                    // The loop stops at the shorter of the column count and the header list, so
                    // extra columns keep their default headers.
                    for (int i = 0; (i < this.dgSpots.Columns.Count) && (i < strArray.Length); i++)
                    {
                        this.dgSpots.Columns[i].HeaderText = strArray[i];
                    }
                }
            }
        }

        /// <summary>
        /// GetNativeSystemInfo reports the machine's real processor architecture even to a 32-bit
        /// process running under WOW64, which is what the architecture constants above are compared
        /// against.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetNativeSystemInfo")]
        internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);
    }
}
