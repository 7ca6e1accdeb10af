/*
 * A Windows Forms window that links reader devices, reached through a VDevice object loaded from a
 * ZVDevice driver DLL, to SQL Server through one shared SqlConnection. Load drives setup in a
 * fixed order: it sets the architecture suffix for the DLL name, opens the connection, creates a
 * bulk copy on it, loads the driver, lists devices, wires the timers and prepares the photo
 * folder. InitDataTable rebuilds the Results table for each device type, and Load binds that table
 * to dataGridViewX1. The timer handlers work through shared fields: tFlash_Tick blinks a label
 * using FlashCount, and tBusy_Tick clears isBusy once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Comm6091;
using G = CardReader.G;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;
using DevComponents.DotNetBar.Controls;
using DevComponents.DotNetBar;
using System.Net;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Windows.Forms;
using System.Windows.Threading;
using Forms = System.Windows.Forms;
using Drawing = System.Drawing;
using StanyCalendarSelector;
using System.Data.SqlClient;
using Encoder = System.Drawing.Imaging.Encoder;

namespace CardReader
{
    public partial class Communication6500F : Form
    {
        /// <summary>
        /// These match the Win32 wProcessorArchitecture values in SYSTEM_INFO: 0 for x86, 6 for
        /// Itanium, 9 for x64, and 0xFFFF when the architecture is unknown.
        /// </summary>
        internal const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
        internal const ushort PROCESSOR_ARCHITECTURE_IA64 = 6;
        internal const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
        internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 65535;

        /// <summary>
        /// GetNativeSystemInfo fills the SYSTEM_INFO struct passed by reference. Unlike
        /// GetSystemInfo, it reports the machine's native architecture even for a 32-bit process
        /// under WOW64, so its architecture field can be compared with the constants above.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetNativeSystemInfo")]
        internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        #region VF
        /// <summary>
        /// The label that tFlash_Tick blinks. While it is null, the next tick stops tFlash without
        /// changing any color.
        /// </summary>
        private Forms.Label flashComboBox = null;
        /// <summary>
        /// Back color saved by tFlash_Tick on the tick where FlashCount is 0, and put back when the
        /// flash ends.
        /// </summary>
        private Drawing.Color originalFlashColor;
        /// <summary>
        /// Ticks done in the current flash. tFlash_Tick stops at 11 and never lowers it, so it must
        /// be reset to 0 before a new flash starts.
        /// </summary>
        private int FlashCount;
        private bool IsAutoTiming;
        private bool IsReady;
        /// <summary>
        /// Set true in Load only after the photo folder exists or has been created. It stays false
        /// when the setting is a network path or creating the folder throws.
        /// </summary>
        private bool FotoDir = false;
        private bool isReading;
        private int iRetryCount;
        /// <summary>
        /// Driver wrapper that Load creates from ZVDevice plus OSWL. RefreshDevice refuses to
        /// enumerate while this is null.
        /// </summary>
        private VDevice vdevice;
        private uint _DeviceID;
        private uint _RecordCount;
        private uint _DeviceType;
        private const string mName = "Communication";
        /// <summary>
        /// Cleared by tBusy_Tick, at the earliest one 60000 ms interval after tBusy is started.
        /// </summary>
        private bool isBusy;
        private bool DispatchToChild;
        #endregion

        private const int MaxRetryCount = 5;
        private ulong _RouteID;
        private int RetryCount;
        /// <summary>
        /// Object inspected by tBorder_Tick. That handler calls GetType on it, so it has to be set
        /// before tBorder ticks.
        /// </summary>
        private object FlashObject;
        private bool isSaving;
        private int OpIndex;
        private DateTime tk1;
        /// <summary>
        /// Created in Load only after cnn opens, so bulk copies go through that same connection.
        /// </summary>
        private System.Data.SqlClient.SqlBulkCopy sbc;
        private int mLastSaveIndex;
        private uint mLastDeviceID;
        private int buffIndex;
        private bool bCellDroped;
        private Forms.ListViewItem dragItem;
        private int PicFileCount;
        private long CrashCount;
        private Drawing.Point mouseOff;
        private bool leftFlag;
        private Drawing.Point lastPos;

        /// <summary>
        /// All four DispatcherTimers raise Tick at ApplicationIdle priority, so their ticks wait
        /// behind input and rendering work on the same dispatcher. Load wires every handler but
        /// starts none of the timers.
        /// </summary>
        private DispatcherTimer tLoop = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        private DispatcherTimer tFlash = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        private DispatcherTimer tBorder = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        private DispatcherTimer tBusy = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        /// <summary>
        /// WinForms timer whose Tick runs on the UI thread. Load sets its interval to 1 ms, so it
        /// fires as often as the system timer resolution allows.
        /// </summary>
        private Forms.Timer tSaveing = new Forms.Timer();
        /// <summary>
        /// The single connection used by Load and by the bulk copy. Its connection string comes
        /// from CConnection built on the startup path.
        /// </summary>
        private System.Data.SqlClient.SqlConnection cnn = new System.Data.SqlClient.SqlConnection();
        private Version _Version = new Version(0, 0);
        private XDevice xdd = new XDevice();
        private string rep = "Unauthorized";
        private string[] Exceptions = new string[500];
        private List<CRecord10105> Records10105 = new List<CRecord10105>();
        private List<CRecord10105> recordtmp10105 = new List<CRecord10105>();
        private List<CRecord10501> Records10501 = new List<CRecord10501>();
        private List<CCard> Spots = new List<CCard>();
        private List<CSpot10501> _SpotsF5 = new List<CSpot10501>();
        private List<CCard> Users = new List<CCard>();
        private List<CCard> FingerUser = new List<CCard>();
        private List<CSpot10105> upSpots = new List<CSpot10105>();
        private List<CFingerUsers> upUsers = new List<CFingerUsers>();
        private List<int> FingerList = new List<int>();
        private List<byte[]> FingerData = new List<byte[]>();
        private List<CFingerprint> upFingers = new List<CFingerprint>();
        private List<string> picCards = new List<string>();
        /// <summary>
        /// Schema rebuilt by InitDataTable for each device type. The table is bound to
        /// dataGridViewX1 at the end of Load.
        /// </summary>
        private System.Data.DataTable RouteExceptions = new System.Data.DataTable();
        private System.Data.DataTable Results = new System.Data.DataTable();
        /// <summary>
        /// Starts at -1, which is below any valid row index.
        /// </summary>
        private int mLastRow = -1;
        /// <summary>
        /// Suffix for the driver DLL name. Load replaces this default with the result of
        /// GetOSPlatForm; with "64" the file loaded is ZVDevice64.dll.
        /// </summary>
        private string OSWL = @"64";
        private byte[] DataBuff = new byte[4096];
        private string RecordIndexTitle = "";
        private string SpotTitle = "";
        private string UserTitle = "";
        private string TimeTitle = "";
        private string FileTitle = "";
        private List<string> AllPics = new List<string>();
        private string[] ItemTypeName = new string[] { "Numeric", "Option" };
        private List<CrashInfo> CrashLog = new List<CrashInfo>();

        #region Database config
        System.Data.SqlClient.SqlCommand cnnd = new System.Data.SqlClient.SqlCommand();
        #endregion

        #region Controls
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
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
        private System.Windows.Forms.ProgressBar progressBar1;
        private DevComponents.DotNetBar.TabControl tabControl1;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel1;
        private DevComponents.DotNetBar.TabItem tabItem1;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel13;
        private System.Windows.Forms.Panel panel14;
        private DevComponents.DotNetBar.TabItem tabFingerprint;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel9;
        private DevComponents.DotNetBar.TabControl tabControl4;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel10;
        private DevComponents.DotNetBar.TabItem tabItem10;
        private DevComponents.DotNetBar.TabItem tabItem12;
        private DevComponents.DotNetBar.TabItem tabItem11;
        private DevComponents.DotNetBar.TabItem tabExceptionInfo;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel3;
        private DevComponents.DotNetBar.TabControl tabControl3;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel6;
        private System.Windows.Forms.Panel panel8;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel4;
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
        private DevComponents.DotNetBar.TabItem tabInspectorInfo;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel2;
        private DevComponents.DotNetBar.TabControl tabControl2;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel4;
        private System.Windows.Forms.Panel panel4;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgSpots;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;
        private DevComponents.DotNetBar.TabItem tabItem4;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel5;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX6;
        private DevComponents.DotNetBar.TabItem tabItem5;
        private DevComponents.DotNetBar.TabItem tabRouteInfo;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel14;
        private System.Windows.Forms.TextBox textBox5;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox textBox4;
        private System.Windows.Forms.Label label19;
        private DevComponents.DotNetBar.ButtonX btnConfigeGPS;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label12;
        private DevComponents.DotNetBar.TabItem tabGPRS;
        private System.Windows.Forms.Panel panel5;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel2;
        private DevComponents.DotNetBar.Controls.ListViewEx lstSpotExceptions;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.CheckBox checkBox2;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgUsers;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.Panel panel2;
        private DevComponents.DotNetBar.Controls.ComboTree cboTeam;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button btnRefreshPort;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgExceptions;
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
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel1;
        private DevComponents.DotNetBar.Controls.ListViewEx lstFingersFromDevice;
        private DevComponents.DotNetBar.ButtonX buttonX20;
        private System.Windows.Forms.Panel panel13;
        private System.Windows.Forms.Panel panel12;
        private DevComponents.DotNetBar.Controls.ComboTree cboTeam1;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.DataGridView dataGridViewX1;
        private DevComponents.DotNetBar.LabelX labelX2;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.ProgressBar progressBar2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column8;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column9;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column10;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column11;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column12;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column13;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column14;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column15;
        private System.Windows.Forms.DataGridViewLinkColumn Column7;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Panel picPanel;
        private System.Windows.Forms.SplitContainer splitContainer4;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Button btnGetUnrelatedFoto;
        private DevComponents.DotNetBar.ExpandableSplitter spliter2;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.CheckBox cbkClearPhoto;
        private System.Windows.Forms.CheckBox cbkClearData;
        private System.Windows.Forms.CheckBox ckbSavePhotos;
        private System.Windows.Forms.Timer tOut;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel11;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel16;
        private System.Windows.Forms.DataGridView dataGridView2;
        private DevComponents.DotNetBar.ExpandableSplitter spliter3;
        private System.Windows.Forms.Panel picPanel2;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Panel panel16;
        private System.Windows.Forms.Button btnGetUnrelatedPhoto;
        private DevComponents.DotNetBar.TabItem tabRecordsFG;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel15;
        private DevComponents.DotNetBar.TabItem tabFoundationData;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel12;
        private DevComponents.DotNetBar.TabControl tabControl5;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel17;
        private DevComponents.DotNetBar.TabItem tabItem2;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel18;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX3;
        private DevComponents.DotNetBar.TabItem tabItem3;
        private DevComponents.DotNetBar.TabItem tabRouteInfoFG;
        private System.Windows.Forms.Panel panel17;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel3;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx2;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter4;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel7;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx1;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter5;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgRouteSpots;
        private DevComponents.DotNetBar.TabControl tabFoundation;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel20;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgUnits;
        private DevComponents.DotNetBar.TabItem tabUnits;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel21;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgOptionItems;
        private DevComponents.DotNetBar.TabItem tabOptions;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel19;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgCheckItems;
        private DevComponents.DotNetBar.TabItem tabCheckItems;
        private System.Windows.Forms.Panel panelProg;
        private System.Windows.Forms.ProgressBar progressBar3;
        private System.Windows.Forms.Label label18;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel22;
        private DevComponents.DotNetBar.TabItem tabCrashLog;
        private System.Windows.Forms.ListView lstCrashLogs;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private System.Windows.Forms.ColumnHeader columnHeader12;
        #endregion

        public Communication6500F()
        {
            // Must run before the MouseWheel wiring. pictureBox1 has no field initializer, so the
            // handler can only be attached once InitializeComponent has run.
            InitializeComponent();
            //Handle mouse wheel event in picturebox
            pictureBox1.MouseWheel += new MouseEventHandler(p_MouseWheel);

        }

        /// <summary>
        /// Fills comboBoxEx1 with one entry per device the driver enumerates, numbered from 1. A
        /// count of 3 gives VD 1, VD 2 and VD 3, with the first one selected. A count of 0 leaves
        /// the list empty with nothing selected.
        /// </summary>
        private void RefreshDevice()
        {
            //To do nothing if no ZVDevice.dll exists.
            if (this.vdevice == null)
            {
                // Load assigns vdevice just before its own call here, so this branch is reached
                // only by a call made while vdevice is still null. One example is after Load
                // returned early on a failed connection. The message names the file from OSWL,
                // such as ZVDevice64.dll.
                MessageBox.Show("ZVDevice" + OSWL + ".dll " + cStr.GetStr(mName, "NoDriver", "file cannot be loaded, please make sure this file exist in Windows\\System32 folder"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            int count = this.vdevice.EnumDevice();

            // Cleared first so that a repeated refresh replaces the entries instead of appending
            // to them.
            this.comboBoxEx1.Items.Clear();
            for (int i = 0; i < count; i++)
            {
                this.comboBoxEx1.Items.Add("VD " + (i + 1));
            }

            if (count > 0)
            {
                this.comboBoxEx1.SelectedIndex = 0;
            }
        }


        /// <summary>
        /// Failing to open the connection, or a photo folder given as a network path, returns
        /// early. Either return skips the grid binding and maximizing at the end. Any other
        /// exception goes to the empty outer catch, and Load still binds the grid and maximizes the
        /// window.
        /// </summary>
        private void Communication6500F_Load(object sender, EventArgs e)
        {
            // Must come before the VDevice is created, because the driver file name is built from
            // OSWL.
            OSWL = GetOSPlatForm();

            try
            {

                CConnection con = new CConnection(Forms.Application.StartupPath);
                cnn.ConnectionString = con.GetSqlConnection();

                // On failure the connection dialog is shown modally and Load ends. This leaves sbc
                // and vdevice unset and the timer handlers unwired.
                try { cnn.Open(); }
                catch (Exception) { new CreateConnection().ShowDialog(); return; };
                // Bound to the connection just opened. If it were created before Open succeeded, a
                // failed connection would still leave a bulk copy behind.
                sbc = new System.Data.SqlClient.SqlBulkCopy(cnn);
                LoadInterface();
                LoadPatrolTeam();
                this.vdevice = new VDevice(string.Format("ZVDevice{0}.dll", OSWL));
                RefreshDevice();
                // At 500 ms per tick, one blink of red followed by the original color takes one
                // second.
                tFlash.Interval = TimeSpan.FromMilliseconds(500);
                tFlash.Tick += new EventHandler(tFlash_Tick);
                // One-minute interval. Its handler disables the timer on the first tick, so it
                // acts as a single timeout.
                tBusy.Interval = TimeSpan.FromMilliseconds(60000);
                tBusy.Tick += new EventHandler(tBusy_Tick);
                // No interval is set for tLoop here. It keeps the DispatcherTimer default of zero
                // unless one is set before it starts.
                tLoop.Tick += tLoop_Tick;
                tBorder.Interval = TimeSpan.FromMilliseconds(500);
                tBorder.Tick += new EventHandler(tBorder_Tick);


                LoadSpots();
                RefreshFingerDevice();

                tSaveing.Interval = 1;
                tSaveing.Tick += tSaveing_Tick;
                try
                {
                    // An empty or missing PhotoFolder setting falls back to a Photos folder under
                    // the startup path.
                    string str = cStr.GetSet(Forms.Application.StartupPath + "\\Settings.xml", "Settings", "PhotoFolder", "").Trim();
                    if (str.Length == 0) { str = Forms.Application.StartupPath + "\\Photos"; }
                    // A path that starts with a backslash, such as a UNC share, is rejected. The
                    // return leaves the whole of Load, so FotoDir stays false and the result grid
                    // is never bound.
                    if (str.StartsWith("\\"))
                    {
                        MessageBox.Show("Net folder is not supported");
                        return;
                    }
                    Directory.Exists(str);
                    // CreateDirectory creates every missing folder along the path and does nothing
                    // when the folder already exists. As a result, FotoDir becomes true only once
                    // the folder is there.
                    Directory.CreateDirectory(str);
                    FotoDir = true;
                }

                catch (Exception er)
                {
                    // A malformed path or denied access lands here. Unlike the network path case,
                    // Load then goes on to bind the grid and maximize the window.
                    FotoDir = false;
                    MessageBox.Show(er.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            catch (Exception) { }

            // Reached when the try block completes, or after its exception is discarded by the
            // empty catch. It is not reached after either early return.
            dataGridViewX1.DataSource = Results;

            this.WindowState = FormWindowState.Maximized;
        }

        /// <summary>
        /// Rebuilds the Results schema for one reader type. Every type shares the same first nine
        /// columns in the same order (Index through Hyperlink), so code reading those columns by
        /// position works for all types. FG5 adds PicFiles. Z6200D and Z6800CAMERA add PicFiles and then
        /// ExceptFileIndex. Every other type adds only ExceptFileIndex.
        /// </summary>
        private void InitDataTable(G.DEVICE_TYPE device)
        {
            // Every column is removed before the new schema is added, so switching device type
            // leaves no columns from the previous type behind.
            Results.Columns.Clear();
            switch (device)
            {
                // FG1 and F2 get only the nine shared columns, with neither PicFiles nor
                // ExceptFileIndex.
                case G.DEVICE_TYPE.FG1:
                case G.DEVICE_TYPE.F2:
                    Results.Columns.Add("Index", typeof(int));
                    Results.Columns.Add("SpotCard", typeof(string));
                    Results.Columns.Add("SpotName", typeof(string));
                    Results.Columns.Add("CheckTime", typeof(DateTime));
                    Results.Columns.Add("UserCard", typeof(string));
                    Results.Columns.Add("UserName", typeof(string));
                    Results.Columns.Add("Exceptions", typeof(string));
                    Results.Columns.Add("Authorization", typeof(bool));
                    Results.Columns.Add("Hyperlink", typeof(string));
                    break;
                case G.DEVICE_TYPE.FG5:
                    Results.Columns.Add("Index", typeof(int));
                    Results.Columns.Add("SpotCard", typeof(string));
                    Results.Columns.Add("SpotName", typeof(string));
                    Results.Columns.Add("CheckTime", typeof(DateTime));
                    Results.Columns.Add("UserCard", typeof(string));
                    Results.Columns.Add("UserName", typeof(string));
                    Results.Columns.Add("Exceptions", typeof(string));
                    Results.Columns.Add("Authorization", typeof(bool));
                    Results.Columns.Add("Hyperlink", typeof(string));
                    // Column index 9 is PicFiles here and for Z6200D and Z6800CAMERA, but
                    // ExceptFileIndex in the default case. Any code reading beyond the first nine
                    // columns by position therefore has to know the device type.
                    Results.Columns.Add("PicFiles", typeof(List<string>));
                    break;

                // Only these two types get both list columns: PicFiles at index 9 and
                // ExceptFileIndex at index 10.
                case G.DEVICE_TYPE.Z6200D:
                case G.DEVICE_TYPE.Z6800CAMERA:
                    Results.Columns.Add("Index", typeof(int));
                    Results.Columns.Add("SpotCard", typeof(string));
                    Results.Columns.Add("SpotName", typeof(string));
                    Results.Columns.Add("CheckTime", typeof(DateTime));
                    Results.Columns.Add("UserCard", typeof(string));
                    Results.Columns.Add("UserName", typeof(string));
                    Results.Columns.Add("Exceptions", typeof(string));
                    Results.Columns.Add("Authorization", typeof(bool));
                    Results.Columns.Add("Hyperlink", typeof(string));
                    Results.Columns.Add("PicFiles", typeof(List<string>));
                    Results.Columns.Add("ExceptFileIndex", typeof(List<string>));
                    break;
                default:
                    Results.Columns.Add("Index", typeof(int));
                    Results.Columns.Add("SpotCard", typeof(string));
                    Results.Columns.Add("SpotName", typeof(string));
                    Results.Columns.Add("CheckTime", typeof(DateTime));
                    Results.Columns.Add("UserCard", typeof(string));
                    Results.Columns.Add("UserName", typeof(string));
                    Results.Columns.Add("Exceptions", typeof(string));
                    Results.Columns.Add("Authorization", typeof(bool));
                    Results.Columns.Add("Hyperlink", typeof(string));
                    Results.Columns.Add("ExceptFileIndex", typeof(List<string>));
                    break;

            }
            // Mono's grid does not see columns added to the table it is bound to: bind it again.
            dataGridViewX1.DataSource = null;
            dataGridViewX1.DataSource = Results;
        }


        /// <summary>
        /// Disabling the timer on its first tick makes it a one-shot. isBusy is cleared once, and
        /// the timer does not keep firing every minute.
        /// </summary>
        private void tBusy_Tick(object sender, EventArgs e)
        {
            tBusy.IsEnabled = false;
            isBusy = false;
        }

        private void tBorder_Tick(object sender, EventArgs e)
        {            
            // GetType returns the exact runtime type, so an object of a class derived from
            // ListView does not equal typeof(ListView).
            Type tp = FlashObject.GetType();
            if (tp == typeof(ListView))
            {
                ListView lst = FlashObject as ListView;
            }
        }

        /// <summary>
        /// Ticks that find FlashCount at 0 through 10 raise it to 1 through 11: odd counts turn the
        /// label red and even counts restore it, so it turns red six times. The twelfth tick finds
        /// 11, restores the saved color and stops the timer, about six seconds in all at 500 ms.
        /// </summary>
        void tFlash_Tick(object sender, EventArgs e)
        {
            if (flashComboBox == null) { tFlash.IsEnabled = false; return; }

            // The color is captured only on the first tick of a flash. Both the even ticks and the
            // final restore use this saved value.
            if (FlashCount == 0)
            {
                originalFlashColor = flashComboBox.BackColor;
            }

            // If tFlash is restarted with FlashCount still at 11, its first tick only restores the
            // saved color and stops. So a new flash needs FlashCount reset to 0.
            if (FlashCount >= 11)
            {
                flashComboBox.BackColor = originalFlashColor;
                tFlash.IsEnabled = false;
                return;
            }

            FlashCount += 1;
            // After the increment, an odd count means red. The first tick of a flash therefore
            // always shows red.
            if ((FlashCount % 2) == 1)
            {
                flashComboBox.BackColor = Drawing.Color.Red;
            }
            else
            {
                flashComboBox.BackColor = originalFlashColor;
            }
        }


    }
}
