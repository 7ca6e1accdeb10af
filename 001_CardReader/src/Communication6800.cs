/*
 * Sets up a Windows Forms window for a card-reader device, backed by a SQL Server database. On
 * load it opens one shared SqlConnection, localizes the interface text, builds the patrol-team
 * trees, loads the device DLL wrapper that matches the OS platform and lists the devices it finds.
 * Route spots and patrolmen are queried on demand into data grids. Every query runs on the shared
 * connection `cnn`, so the loaders here only work after `Communication6800_Load` has opened it.
 * Most captions come from `cStr.GetStr` with an English fallback. Multi-part captions are
 * newline-separated lists that are split and checked for a minimum length before they are used.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Data.SqlClient;
using DevComponents.DotNetBar;
using System.Threading;
using SYSTEM_INFO = CardReader.Communication6500F.SYSTEM_INFO;

namespace CardReader
{
    public partial class Communication6800 : Form
    {
        /// <summary>
        /// P/Invoke into kernel32; it fills the SYSTEM_INFO struct, which is aliased from
        /// Communication6500F so both forms share one layout.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);
        /// <summary>
        /// Windows processor-architecture codes, as reported in the wProcessorArchitecture member
        /// of SYSTEM_INFO.
        /// </summary>
        internal const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
        internal const ushort PROCESSOR_ARCHITECTURE_IA64 = 6;
        internal const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
        internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xFFFF;

        XDevice xdd = new XDevice();

        /// <summary>
        /// Section name passed to cStr.GetStr for nearly every caption on this form; it is also the
        /// fallback window title.
        /// </summary>
        private const string mName = "Communication";
        /// <summary>
        /// Created in Load from a DLL name that depends on OSWL; RefreshDevice calls EnumDevice on
        /// it, so it must not run before Load has assigned this field.
        /// </summary>
        private VDevice vdevice;
        private uint _DeviceID;
        private uint _RecordCount;
        private uint _DeviceType;

        private ulong _RouteID;
        /// <summary>
        /// Load overwrites this with GetOSPlatForm; the value is spliced into the device DLL name,
        /// so "64" gives "ZVDevice64.dll".
        /// </summary>
        private string OSWL = "64";
        /// <summary>
        /// The single connection that every query in this form attaches to; it is opened once in
        /// Load and never reopened here.
        /// </summary>
        SqlConnection cnn = new SqlConnection();

        private Version _Version = new Version(0, 0);
        private System.Windows.Forms.Timer tSaveing = new System.Windows.Forms.Timer();

        private int RetryCount;
        /// <summary>
        /// Load replaces this default with the localized "Unauthorized" text from LoadInterface.
        /// </summary>
        private string rep = "Unauthorized";
        private string[] Exceptions = new String[500];
        private List<CRecord10105> Records10105 = new List<CRecord10105>();
        private List<CRecord10105> recordtmp10105 = new List<CRecord10105>();
        private List<CCard> Spots = new List<CCard>();
        private ArrayList RouteSpots = new ArrayList();
        private List<CCard> Users = new List<CCard>();
        private List<CSpot10105> upSpots = new List<CSpot10105>();
        private List<CFingerUsers> upUsers = new List<CFingerUsers>();
        private List<int> FingerList = new List<int>();
        private List<byte[]> FingerData = new List<byte[]>();
        private List<CFingerprint> upFingers = new List<CFingerprint>();
        /// <summary>
        /// RouteExceptions and Results are empty tables; Load gives Results its seven columns, and
        /// nothing here fills it.
        /// </summary>
        private System.Data.DataTable RouteExceptions = new DataTable();
        /// <summary>
        /// Idle-priority WPF dispatcher timer; Load attaches tLoop_Tick but does not start it.
        /// </summary>
        private DispatcherTimer tLoop = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        private System.Data.DataTable Results = new DataTable();
        private SqlCommand cnnd = new SqlCommand();
        private object FlashObject;
        private bool isSaving;
        /// <summary>
        /// -1 stands for "no row yet", since 0 would be a valid first row index.
        /// </summary>
        private int mLastRow = -1;
        private int OpIndex;
        private DateTime tk1;
        /// <summary>
        /// Bulk-copy helper bound to cnn; Load creates it only after the connection has opened.
        /// </summary>
        private SqlBulkCopy sbc;
        private int mLastSaveIndex;
        private uint mLastDeviceID;

        private byte[] DataBuff = new byte[4096];
        private int buffIndex;
        private bool bCellDroped;
        private ListViewItem dragItem;
        private Label flashComboBox;
        private Color originalFlashColor;
        private int FlashCount;
        private bool IsAutoTiming;

        private System.ComponentModel.IContainer components;
        private DevComponents.DotNetBar.TabItem tabItem11;
        private DevComponents.DotNetBar.TabItem tabItem12;
        private System.Windows.Forms.Button btnRefreshPort;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxEx1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel9;
        private System.Windows.Forms.Panel panelNormalOperate;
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
        private System.Windows.Forms.Panel panelFingerOperate;
        private DevComponents.DotNetBar.ButtonX btnUnbindFinger;
        private System.Windows.Forms.Label label21;
        private DevComponents.DotNetBar.ButtonX btnClearDBFinger;
        private DevComponents.DotNetBar.ButtonX btnClearDeviceFinger;
        private DevComponents.DotNetBar.ButtonX btnUpdateFingerToDevice;
        private DevComponents.DotNetBar.ButtonX btnSaveFingerToDB;
        private DevComponents.DotNetBar.ButtonX btnGetFingerFromDevice;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.ProgressBar progressBar2;
        private DevComponents.DotNetBar.TabControl tabControl1;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel2;
        private DevComponents.DotNetBar.TabControl tabControl2;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel4;
        private System.Windows.Forms.Panel panel4;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX2;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;
        private System.Windows.Forms.Panel panel5;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel3;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx2;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter2;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel2;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private DevComponents.DotNetBar.TabItem tabItem4;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel5;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX6;
        private DevComponents.DotNetBar.TabItem tabItem5;
        private DevComponents.DotNetBar.TabItem tabItem2;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel1;
        private System.Windows.Forms.DataGridView dataGridViewX1;
        private DevComponents.DotNetBar.TabItem tabItem1;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel3;
        private DevComponents.DotNetBar.TabControl tabControl3;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel6;
        private System.Windows.Forms.Panel panel8;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel4;
        private System.Windows.Forms.CheckBox checkBox2;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgUsers;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.Panel panel2;
        private DevComponents.DotNetBar.Controls.ComboTree cboTeam;
        private System.Windows.Forms.Label label11;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter3;
        private System.Windows.Forms.Panel panel7;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel5;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private DevComponents.DotNetBar.TabItem tabItem6;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel7;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX4;
        private DevComponents.DotNetBar.TabItem tabItem7;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel8;
        private DevComponents.DotNetBar.LabelX labelX1;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private DevComponents.DotNetBar.TabItem tabItem8;
        private DevComponents.DotNetBar.TabItem tabItem3;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel9;
        private DevComponents.DotNetBar.TabItem tabItem9;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel13;
        private System.Windows.Forms.Panel panel14;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel6;
        private System.Windows.Forms.CheckBox checkBox1;
        private DevComponents.DotNetBar.Controls.ListViewEx lstFingerFromDB;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.Panel panel10;
        private System.Windows.Forms.ComboBox cboFingerDevice;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel1;
        private DevComponents.DotNetBar.Controls.ListViewEx lstFingersFromDevice;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private DevComponents.DotNetBar.ButtonX buttonX20;
        private System.Windows.Forms.Panel panel13;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
        private System.Windows.Forms.Panel panel12;
        private DevComponents.DotNetBar.Controls.ComboTree cboTeam1;
        private System.Windows.Forms.Label label15;
        private DevComponents.DotNetBar.LabelX labelX2;
        private DevComponents.DotNetBar.TabItem tabItem13;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel14;
        private System.Windows.Forms.TextBox textBox5;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label14;
        private DevComponents.DotNetBar.ButtonX btnConfigeGPS;
        private System.Windows.Forms.TextBox textBox4;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label19;
        private DevComponents.DotNetBar.TabItem tabGPRS;
        private DevComponents.DotNetBar.TabControl tabControl4;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel10;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX9;
        private DevComponents.DotNetBar.TabItem tabItem10;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel12;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX11;
        private DevComponents.DotNetBar.TabItem tabItem14;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel11;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX10;
        private DevComponents.DotNetBar.TabItem tabItem15;

        /// <summary>
        /// The constructor only builds the designer controls; the database, device and localization
        /// setup all wait for the Load event.
        /// </summary>
        public Communication6800()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Asks the device wrapper how many devices it enumerates and fills the selector with
        /// one-based labels, so a count of 3 gives "VD 1", "VD 2" and "VD 3" with "VD 1" selected.
        /// A count of zero leaves the box empty with nothing selected.
        /// </summary>
        private void RefreshDevice()
        {
            int cnt = vdevice.EnumDevice();
            comboBoxEx1.Items.Clear();
            for (int i = 0; i < cnt; i++)
            {
                comboBoxEx1.Items.Add("VD " + (i + 1).ToString());
            }
            // Setting SelectedIndex on an empty list would throw, hence the guard.
            if (cnt > 0)
            {
                comboBoxEx1.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Setup order matters here. The OS platform is read first because it picks the DLL name.
        /// Then the connection is opened. If the open fails, the connection dialog is shown modally
        /// and the method returns early, leaving vdevice, sbc, the timers and the Results columns
        /// unset.
        /// </summary>
        private void Communication6800_Load(object sender, EventArgs e)
        {
            OSWL = GetOSPlatForm();
            try
            {
                // The connection string comes from configuration located by the application's
                // startup folder.
                CConnection vc = new CConnection(Application.StartupPath);
                cnn.ConnectionString = vc.GetSqlConnection();
                try
                {
                    cnn.Open();

                }
                catch (Exception ex)
                {
                    // ShowDialog blocks until the user closes the dialog; setup is not retried
                    // afterwards in this method.
                    CreateConnection cc = new CreateConnection();
                    cc.ShowDialog();
                    return;
                }

                // Built on the already-open cnn, so it shares that connection with the queries.
                sbc = new SqlBulkCopy(cnn);

                // Captions are set before the team trees are built; LoadPatrolTeam also uses cStr
                // for its root-node text.
                LoadInterface();
                LoadPatrolTeam();
                // vdevice has to exist before RefreshDevice, which calls EnumDevice on it.
                vdevice = new VDevice("ZVDevice" + OSWL + ".dll");
                RefreshDevice();
                tLoop.Tick += new EventHandler(tLoop_Tick);
                LoadSpots();
                // These columns define the shape of Results. They are added once per Load, so a
                // second Load on the same instance would try to add duplicate column names.
                Results.Columns.Add("Index", typeof(int));
                Results.Columns.Add("SpotCard", typeof(string));
                Results.Columns.Add("SpotName", typeof(string));
                Results.Columns.Add("CheckTime", typeof(DateTime));
                Results.Columns.Add("UserCard", typeof(string));
                Results.Columns.Add("UserName", typeof(string));
                Results.Columns.Add("Exceptions", typeof(string));
                RefreshFingerDevice();

                // A 1 ms interval makes the timer tick as often as the UI message loop allows once
                // it is enabled; here only the handler is attached, and the timer stays stopped.
                tSaveing.Interval = 1;
                tSaveing.Tick += new EventHandler(tSaveing_Tick);

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Compares the exact runtime type with typeof(ListView), so an instance of a class derived
        /// from ListView does not match. FlashObject must be assigned before this handler runs,
        /// because GetType is called on it directly.
        /// </summary>
        private void tBorder_Tick(object sender, EventArgs e)
        {
            Type t = FlashObject.GetType();
            if (t == typeof(ListView))
            {
                ListView lv = FlashObject as ListView;
            }
        }

        /// <summary>
        /// Reads every visible caption from the localization store, falling back to the English
        /// text given as the third argument. Grouped captions such as tab titles are stored as one
        /// newline-separated string. Each group is split and replaced wholesale by its built-in
        /// default when it yields fewer parts than the controls it labels.
        /// </summary>
        private void LoadInterface()
        {
            this.Text = cStr.GetStr(mName, "Title", mName);
            this.label1.Text = cStr.GetStr(mName, "ComPort", "COM Port:");
            this.label2.Text = cStr.GetStr(mName, "Version", "Version:");
            this.label3.Text = cStr.GetStr(mName, "Unknown", "Unknown");
            // The three value labels start with the same "Unknown" text as label3, until device
            // values are shown.
            this.label5.Text = this.label3.Text;
            this.label7.Text = this.label3.Text;
            this.label8.Text = this.label3.Text;
            this.label4.Text = cStr.GetStr(mName, "DeviceID", "Device ID:");
            this.label6.Text = cStr.GetStr(mName, "ToRoute", "Route:");
            this.label9.Text = cStr.GetStr(mName, "RecCount", "Record Count:");
            this.label11.Text = cStr.GetStr("Statistics", "PatroTeam", "Patrol Team:");
            this.btnInitialize.Text = cStr.GetStr(mName, "Initialize", "&Initialize");
            this.btnAddDevice.Text = cStr.GetStr(mName, "AddDevice", "&Add Device");
            this.btnSetTimer.Text = cStr.GetStr(mName, "SetTimer", "Set &Timer");
            this.btnReadData.Text = cStr.GetStr(mName, "ReadData", "&Read Data");
            this.btnSaveData.Text = cStr.GetStr(mName, "SaveData", "&Save Data");
            this.btnSaveCards.Text = cStr.GetStr(mName, "SaveCard", "Save &Card");
            this.btnClearDevice.Text = cStr.GetStr(mName, "ClearData", "Clear &Data");
            this.btnExportData.Text = cStr.GetStr(mName, "ExportData", "&Export Data");
            this.btnUpload.Text = cStr.GetStr(mName, "Upgrade", "&Upload");
            this.btnRefreshPort.Text = cStr.GetStr(mName, "Refresh", "Refresh");
            string[] ss;
            // The list starts with an empty element, so index 1 is "Index" and lines up with grid
            // column 1. With the default "\nIndex\nUserID\n…", Split yields "" at index 0.
            ss = cStr.GetStr(mName, "InspectorListHead", "").Split('\n');
            // The default holds seven parts, matching this threshold; only ss[1] is used below,
            // and that column is then hidden.
            if (ss.Length < 7)
            {
                string tt = "\nIndex\nUserID\nInspector\nInspector Card\nPatrol Team\nFingerprint Count";
                ss = tt.Split('\n');
            }
            this.dgUsers.Columns[1].HeaderText = ss[1];
            this.dgUsers.Columns[1].Visible = false;
            // The fallback is passed to GetStr and checked again afterwards, so a stored value
            // with fewer than four lines is also replaced. Part 3 goes to tabItem9, not tabItem4.
            ss = cStr.GetStr(mName, "Tab1", "Data Records\nRoute Information\nPatrolman Information\nFoundation data").Split('\n');
            if (ss.Length < 4)
            {
                string tt = "Data Records\nRoute Information\nPatrolman Information\nFoundation data";
                ss = tt.Split('\n');
            }
            this.tabItem1.Text = ss[0];
            this.tabItem2.Text = ss[1];
            this.tabItem3.Text = ss[2];
            this.tabItem9.Text = ss[3];

            // Same pattern for the two route tabs. The second caption fills the tab for data
            // retrieved from the device.
            ss = cStr.GetStr(mName, "RouteInfo", "Current route information\nRetrieve from current device").Split('\n');
            if (ss.Length < 2)
            {
                string tt = "Current route information\nRetrive from current device";
                ss = tt.Split('\n');
            }
            this.tabItem4.Text = ss[0];
            this.tabItem5.Text = ss[1];

            // Three patrolman tabs in order: database list, device list, then device fingerprint
            // information.
            ss = cStr.GetStr(mName, "PatrolmanInfo", "Patrolman in database\nRetrieve from device\nDevice Fingermark information").Split('\n');
            if (ss.Length < 3)
            {
                string tt = "Patrolman in database\nRetrieve from device\nDevice Fingermark information";
                ss = tt.Split('\n');
            }
            this.tabItem6.Text = ss[0];
            this.tabItem7.Text = ss[1];
            this.tabItem8.Text = ss[2];

            // The base-data captions map to tabItem10, 11 and 12, in that order.
            ss = cStr.GetStr(mName, "BasedataInfo", "Check Items\nOptions\nUnits").Split('\n');
            if (ss.Length < 3)
            {
                string tt = "Check Items\nOptions\nUnits";
                ss = tt.Split('\n');
            }
            this.tabItem10.Text = ss[0];
            this.tabItem11.Text = ss[1];
            this.tabItem12.Text = ss[2];

            // This caption contains inline markup (<b>, <i>, <a>), which the DotNetBar LabelX
            // renders as formatting.
            this.labelX1.Text = cStr.GetStr(mName, "ViewFingerData", "To view the fingermark data of current device, please keep the device <b>power on</b> and click <i><a> here</a></i>");


            string comport = CardReader.Properties.Settings.Default.ComPort;
            this.rep = cStr.GetStr(mName, "Unauthorized", "Unauthorized");
            this.expandablePanel2.TitleText = cStr.GetStr(mName, "CheckItem", "Check Items");
            this.expandablePanel4.TitleText = cStr.GetStr(mName, "InspectorList", "Inspector List");
            tabItem13.Text = cStr.GetStr(mName, "Fingerprints", "Fingerprints");
            expandablePanel5.TitleText = cStr.GetStr(mName, "FingerList", "Fingerprint List");
            expandablePanel6.TitleText = cStr.GetStr(mName, "FingerInDB", "Database Fingerprints List");
            expandablePanel1.TitleText = cStr.GetStr(mName, "FingerInDevice", "Device Fingerprints List");
            this.label10.Text = cStr.GetStr(mName, "ChooseDevice", "Choose device to view Fingerprints");
            // Headers go to the first five fingerprint-grid columns by position; dataGridView1's
            // designer columns define what each index holds.
            dataGridView1.Columns[0].HeaderText = cStr.GetStr(mName, "Inspector", "Inspector");
            dataGridView1.Columns[1].HeaderText = cStr.GetStr(mName, "Finger1", "Finger 1");
            dataGridView1.Columns[2].HeaderText = cStr.GetStr(mName, "Finger2", "Finger 2");
            dataGridView1.Columns[3].HeaderText = cStr.GetStr(mName, "Finger3", "Finger 3");
            dataGridView1.Columns[4].HeaderText = cStr.GetStr(mName, "Device", "Device ID");
            // The leading spaces indent the first column title in the database fingerprint list.
            lstFingerFromDB.Columns[0].Text = "   " + cStr.GetStr(mName, "FingerID", "Finger ID");
            lstFingerFromDB.Columns[1].Text = cStr.GetStr(mName, "Device", "Device ID");
            lstFingerFromDB.Columns[2].Text = cStr.GetStr(mName, "Inspector", "Inspector");
            this.btnGetFingerFromDevice.Text = cStr.GetStr(mName, "GetFingers", "Get Fingerprints From Device");
            btnUpdateFingerToDevice.Text = cStr.GetStr(mName, "UpdateFingers", "Update Fingerprints To Device");
            btnClearDeviceFinger.Text = cStr.GetStr(mName, "ClearFingers", "Clear Fingerprints From Device");
            btnUnbindFinger.Text = cStr.GetStr(mName, "Unbind", "Unbind Fingerprint");
            this.btnConfigeGPS.Text = cStr.GetStr(mName, "Upgrade", "&Upload");
            // Instruction text for the drag-and-drop binding of database fingerprints onto the
            // user list.
            label21.Text = cStr.GetStr(mName, "DragTips", "To bind fingerprints to user: Please drag the fringerprint from Database Fingerprints List to User List");
            label12.Text = cStr.GetStr(mName, "GPRSServer", "Server:");
            label13.Text = cStr.GetStr(mName, "GPRSPort", "Port:");
            label14.Text = cStr.GetStr(mName, "GPRSISP", "APN:");
            label15.Text = cStr.GetStr("Statistics", "PatroTeam", "Patro Team:");
            tabGPRS.Text = cStr.GetStr(mName, "SetGPRS", "GPRS Information");
        }

        /// <summary>
        /// Loads one row per spot on the given route. Each row holds the spot's card and name, the
        /// number of check items (0 when none, because of the LEFT OUTER JOIN) and the
        /// fingerprint-check flag, ordered by the route's sequence. The result is bound to
        /// dataGridViewX2, and its two ID columns are hidden. Errors are reported in a message box,
        /// and the local objects are disposed either way.
        /// </summary>
        private void LoadRouteSetting(ulong RouteID)
        {
            // This local cnnd hides the field of the same name; the field is not touched here.
            SqlCommand cnnd = new SqlCommand();
            SqlDataAdapter dad = new SqlDataAdapter();
            DataSet ds = new DataSet();
            try
            {
                // RouteSetting.Orders appears in GROUP BY so that ORDER BY may use it. The HAVING
                // clause keeps only the requested route. The six selected columns match the six
                // default header names below.
                cnnd.CommandText = "SELECT Route.RouteID, RouteSetting.LocusID, Cards.CardID, Cards.Name, COUNT(RouteCheckItem.ItemID) AS ItemCount, RouteSetting.isFingerCheck FROM RouteSetting INNER JOIN Route ON RouteSetting.RouteID = Route.RouteID INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID LEFT OUTER JOIN RouteCheckItem ON RouteSetting.RouteID = RouteCheckItem.RouteID AND RouteSetting.LocusID = RouteCheckItem.LocusID GROUP BY Route.RouteID, RouteSetting.LocusID, Cards.CardID, Cards.Name, RouteSetting.isFingerCheck, RouteSetting.Orders HAVING Route.RouteID = " + RouteID + " ORDER BY RouteSetting.Orders";
                cnnd.Connection = cnn;
                dad.SelectCommand = cnnd;
                dad.Fill(ds);
                dataGridViewX2.DataSource = ds.Tables[0];
                // Columns 0 and 1 are RouteID and LocusID, kept in the table but hidden from view.
                dataGridViewX2.Columns[0].Visible = false;
                dataGridViewX2.Columns[1].Visible = false;

                string[] ss = cStr.GetStr(mName, "SpotListHead", "").Split('\n');
                // Six parts are needed because the header loop below indexes ss once per grid
                // column.
                if (ss.Length < 6)
                {
                    string s = "RouteID\nSpotID\nSpot Card\nAddress\nCheck Items\nNeed Confirm";
                    ss = s.Split('\n');
                }
                // Headers are assigned by position, so the query's column order and the localized
                // list's order must agree.
                for (int i = 0; i < dataGridViewX2.Columns.Count; i++)
                {
                    dataGridViewX2.Columns[i].HeaderText = ss[i];
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // These run after the try/catch in both the success and the error path, because the
            // catch does not rethrow.
            ds.Dispose();
            dad.Dispose();
            cnnd.Dispose();
        }

        /// <summary>
        /// Fills both team selectors from a single read of PatrolTeam. Each selector gets its own
        /// root, named "0" and built from separate node objects, so top-level teams are those with
        /// ParentID 0. There is no catch, so a query failure propagates to the caller; the finally
        /// block still disposes the command.
        /// </summary>
        private void LoadPatrolTeam()
        {
            SqlCommand cnnd = new SqlCommand();
            SqlDataAdapter dad;

            try
            {
                cnnd.Connection = cnn;
                cnnd.CommandText = "SELECT * FROM PatrolTeam";
                // Data table
                using (DataTable dt = new DataTable())
                {
                    using (dad = new SqlDataAdapter() { SelectCommand = cnnd })
                    {
                        dad.Fill(dt);
                        // trees
                        cboTeam.Nodes.Clear();
                        cboTeam1.Nodes.Clear();
                        // node
                        DevComponents.AdvTree.Node NewTreeNode = new DevComponents.AdvTree.Node();
                        NewTreeNode.Text = cStr.GetStr("Global", "TeamRoot", "All Teams");
                        NewTreeNode.Name = "0";
                        NewTreeNode.Expanded = true;

                        cboTeam.Nodes.Add(NewTreeNode);
                        AddChildNode(NewTreeNode, dt);

                        // A second, distinct node tree is built for cboTeam1 rather than reusing
                        // the first root.
                        NewTreeNode = new DevComponents.AdvTree.Node();
                        NewTreeNode.Text = cStr.GetStr("Global", "TeamRoot", "All Teams");
                        NewTreeNode.Name = "0";
                        NewTreeNode.Expanded = true;
                        cboTeam1.Nodes.Add(NewTreeNode);
                        AddChildNode(NewTreeNode, dt);
                    }
                }
            }
            finally
            {
                cnnd.Dispose();
            }
        }

        /// <summary>
        /// Recursive depth-first build. It selects the rows whose ParentID equals the node's Name
        /// (a TeamID as text), adds each as a child named by its TeamID, then descends into it.
        /// With rows {1, parent 0} and {2, parent 1}, the result is root → 1 → 2. ParentID links
        /// must form a tree with no cycle, or the recursion never ends.
        /// </summary>
        private void AddChildNode(DevComponents.AdvTree.Node node, System.Data.DataTable dt)
        {
            DataRow[] drs; // array
            // The filter is built from Name as a number literal, so node names must stay numeric
            // TeamIDs for this comparison to work.
            drs = dt.Select("ParentID=" + node.Name);
            for (int i = 0; i < drs.Length; i++)
            {
                DevComponents.AdvTree.Node nNode = new DevComponents.AdvTree.Node();
                nNode.Name = drs[i]["TeamID"].ToString();
                nNode.Text = drs[i]["TeamName"].ToString();
                nNode.Expanded = true;
                node.Nodes.Add(nNode);
                AddChildNode(nNode, dt);
            }
        }

        private void LoadPatrolMan(string TeamID)
        {
            SqlCommand cnnd = new SqlCommand();
            SqlDataAdapter dad = new SqlDataAdapter();
            DataTable dt = new DataTable();

            try
            {
                if (TeamID.Length == 0 || TeamID.Equals("0"))
                {
                    // Joining on the user's own TeamID with LEFT OUTER JOINs keeps users with no
                    // team and users with no fingerprints. COUNT(FingerListID) ignores NULLs, so
                    // those users get 0.
                    cnnd.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, PatrolTeam.TeamName, COUNT(a.FingerListID) AS FingerCount, 0 AS DeviceID FROM Users LEFT OUTER JOIN PatrolTeam ON Users.TeamID = PatrolTeam.TeamID LEFT OUTER JOIN (SELECT FingerDataID, FingerData, MeterID, FingerListID, UserID, FingerHexID, CanUse FROM FingerData) AS a ON a.UserID = Users.UserID GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.Removed, PatrolTeam.TeamName having users.userid>0 And Removed=0";
                }
                else
                {
                    // This branch joins through PatrolTeamMember instead, so a user listed in
                    // several teams appears once for the requested team.
                    cnnd.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, PatrolTeam.TeamName, COUNT(a.FingerListID) AS FingerCount, 0 AS DeviceID FROM Users INNER JOIN PatrolTeamMember ON Users.UserID = PatrolTeamMember.MemberID INNER JOIN PatrolTeam ON PatrolTeamMember.PatrolTeamID = PatrolTeam.TeamID LEFT OUTER JOIN (SELECT FingerDataID, FingerData, MeterID, FingerListID, UserID, FingerHexID, CanUse FROM FingerData ) AS a ON a.UserID = Users.UserID GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.Removed, PatrolTeamMember.PatrolTeamID, PatrolTeam.TeamName HAVING (Users.UserID >= 1) AND (Users.Removed = 0) AND (PatrolTeamMember.PatrolTeamID = @TeamID)";
                    cnnd.Parameters.AddWithValue("@TeamID", TeamID);
                }
                cnnd.Connection = cnn;
                dad.SelectCommand = cnnd;
                dad.Fill(dt);
                // The grid's designer columns come first and the query columns follow them. In the
                // default header list, index 2 is UserID, which is the column hidden next.
                dgUsers.DataSource = dt;
                dgUsers.Columns[2].Visible = false;

                string[] ss = cStr.GetStr(mName, "InspectorListHead1", "").Split('\n');
                // The default list has eight parts (an empty checkbox header through "Device ID").
                // The loop below stops at the shorter of the two counts, so a short stored list
                // leaves the remaining headers unchanged.
                if (ss.Length < 7)
                {
                    string s = "\nIndex\nUserID\nInspector\nInspector Card\nPatrol Team\nFingerprint Count\nDevice ID";
                    ss = s.Split('\n');
                }
                for (int i = 0; i < dgUsers.Columns.Count && i < ss.Length; i++)
                {
                    // Every column is made read-only here; column 0 is opened again at the end.
                    dgUsers.Columns[i].ReadOnly = true;
                    dgUsers.Columns[i].HeaderText = ss[i];
                }
                // Reuses the same command and adapter for a second query: one row per user and
                // fingerprint, or a single row with a NULL MeterID for a user with no
                // fingerprints.
                cnnd.CommandText = "SELECT Users.UserID, FingerData.FingerListID, FingerData.MeterID FROM Users LEFT OUTER JOIN FingerData ON FingerData.UserID = Users.UserID WHERE (Users.UserID > 0) AND (Users.Removed = 0)";
                DataTable dtFingers = new DataTable();
                try
                {
                    dad.SelectCommand = cnnd;
                    dad.Fill(dtFingers);
                    DataView dv = dtFingers.DefaultView;

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Filters the fingerprint rows down to the current user.
                        dv.RowFilter = "UserID=" + dt.Rows[i]["UserID"].ToString();
                        if (dv.Count > 0)
                        {
                            for (int j = 0; j < dv.Count; j++)
                            {
                                // Prefixing "0" turns a NULL MeterID ("" as text) into 0, and a
                                // value like "123" into "0123", which converts to 123. The break
                                // keeps only the first matching row's device. Writing into dt
                                // updates the bound grid directly.
                                dt.Rows[i]["DeviceID"] = Convert.ToUInt64("0" + dv[j]["MeterID"].ToString());
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    dtFingers.Dispose();
                }

                // The checkbox is shown only when the grid has at least one row.
                checkBox2.Visible = dgUsers.Rows.Count > 0;

                // Column 1 is hidden, and column 0 becomes editable again, so it is the only
                // column the user can change.
                dgUsers.Columns[1].Visible = false;
                dgUsers.Columns[0].ReadOnly = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Runs in both the success and the error path; the DataTable stays alive as the grid's
            // data source.
            cnnd.Dispose();
        }
    }
}
