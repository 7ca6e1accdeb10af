/*
 * Builds a DevComponents Office 2007 style form. On construction it creates its controls, gets a
 * SQL Server connection string from CConnection using the application's startup folder, and opens
 * one SqlConnection that stays in the cnn field for the life of the instance. If reading the
 * settings or opening the connection fails, the exception is caught and shown in an error message
 * box titled with mName, and construction completes with cnn unopened. Dispose releases the
 * designer component container and then hands off to the base form.
 */
namespace CardReader
{
   public partial class Communication2 : DevComponents.DotNetBar.Office2007Form {
       /// <summary>
       /// Used as the caption of the error box the constructor shows, so changing it changes that
       /// title.
       /// </summary>
       private const string mName="Communication";
       private int mRecCnt=0;
       private int m_ReadLoop;
       /// <summary>
       /// Created empty by the field initializer, before the constructor body runs, so cnn is never
       /// null. Its ConnectionString is set, and Open is called, only inside the constructor's try
       /// block. If that block fails, the connection stays closed, and running a command on it
       /// would throw InvalidOperationException.
       /// </summary>
       private System.Data.SqlClient.SqlConnection cnn=new System.Data.SqlClient.SqlConnection();
		public Communication2()
		{
			// Runs outside the try block, so an exception here reaches the caller instead of
			// appearing in a message box; only the connection setup is guarded.
			InitializeComponent();
            try
            {
                // Application.StartupPath is the folder of the executable that started the
                // application; CConnection receives it, and GetSqlConnection supplies the string
                // assigned on the next line.
                CardReader.CConnection con = new CardReader.CConnection(System.Windows.Forms.Application.StartupPath);
                cnn.ConnectionString = con.GetSqlConnection();
                // Opens synchronously on the constructing thread, so a slow or unreachable server
                // holds up construction until the connection attempt ends or times out.
                cnn.Open();
            }
            catch (System.Exception ex) { System.Windows.Forms.MessageBox.Show(ex.Message, mName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); }
		}


		/// <summary>
		/// The empty body means loading the form adds nothing beyond what the constructor has
		/// already set up, including the connection attempt.
		/// </summary>
		private void Communication2_Load(object sender, System.EventArgs e)
		{
		}
		private int mDeviceID = 65535;
		private System.Collections.ArrayList ary = new System.Collections.ArrayList();
		/// <summary>
		/// Starts at -1, which lies outside the zero-based range of any row or item index;
		/// RetriveIndex below uses the same starting value.
		/// </summary>
		private int ChildRow = -1;
		/// <summary>
		/// Created as an empty DataTable with no columns or rows; any schema must be added before
		/// rows can be stored in it.
		/// </summary>
		private System.Data.DataTable PatrolData = new System.Data.DataTable();
		private int RetriveIndex=-1;
        /// <summary>
        /// isBinded, isRouteLoaded and iBindRouteID start at false, false and 0, and as instance
        /// fields they return to these values whenever a new form is constructed.
        /// </summary>
        private bool isBinded = false;
        private bool isRouteLoaded = false;
        private int iBindRouteID = 0;
		/// <summary>
		/// Patrolmans and Spots are untyped ArrayLists, like ary above: elements come back as
		/// object and must be cast when read, and nothing prevents mixing element types.
		/// </summary>
		private System.Collections.ArrayList Patrolmans = new System.Collections.ArrayList();
		private System.Collections.ArrayList Spots = new System.Collections.ArrayList();
		private int UpIndex;
        private int BasicDataIndex;
        /// <summary>
        /// Has no initializer, so it holds DateTime.MinValue until assigned.
        /// </summary>
        private System.DateTime tk;
        private int iSaveCardType = 0;
		private string mSerialNo = "";
        private bool AutoAdjust = false;
		private int UpInspector;
		/// <summary>
		/// uFingerIDs and uFingerDatas are independent lists; nothing in their types pairs an ID
		/// with its data, so matching positions and equal counts depend entirely on the code that
		/// adds to them.
		/// </summary>
		private System.Collections.Generic.List<string> uFingerIDs=new System.Collections.Generic.List<string> ();
		private System.Collections.Generic.List<byte[]> uFingerDatas=new System.Collections.Generic.List<byte[]> ();
		/// <summary>
		/// FingerList and FingerDatas start null, unlike the lists above, so reading Length or
		/// indexing either before assignment throws NullReferenceException.
		/// </summary>
		private int[] FingerList=null;
        /// <summary>
        /// A jagged array: each inner byte[] is a separate array and may differ in length from the
        /// others.
        /// </summary>
        private byte[][] FingerDatas = null;
		/// <summary>
		/// DownIndex has no initializer, so it starts at 0, the same value given explicitly to
		/// DownMax.
		/// </summary>
		private int DownIndex;
        private int DownMax = 0;
		/// <summary>
		/// UpFingerDatas and UpFingerList also start null and need the same assignment before use
		/// as FingerList and FingerDatas.
		/// </summary>
		private byte[][] UpFingerDatas=null;
		private  int[] UpFingerList=null;
		/// <summary>
		/// isCnned is a plain flag that starts false; it is stored apart from cnn, so its value is
		/// independent of cnn.State.
		/// </summary>
		private bool isCnned=false;
		private int DeviceType=0;
		/// <summary>
		/// Declared as a mutable field rather than const like mName, so its text can be replaced at
		/// run time.
		/// </summary>
		private string rep="Unauthorized";
        /// <summary>
        /// curCell and dragItem start null, and bCellDroped starts false; reading a member of
        /// either reference before it is assigned throws NullReferenceException.
        /// </summary>
        private System.Windows.Forms.DataGridViewCell curCell;
        private bool bCellDroped;
        private System.Windows.Forms.ListViewItem dragItem;
        /// <summary>
        /// Component container that Dispose releases; it can still be null at that point, which is
        /// why Dispose tests it first.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The control fields from here through zyF1Comm1 have no initializers in their
        /// declarations and hold null until they are assigned.
        /// </summary>
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel11;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX10;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel7;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX4;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel2;
        private DevComponents.DotNetBar.TabControl tabControl2;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel4;
        private System.Windows.Forms.Panel panel4;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX2;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;
        private System.Windows.Forms.Panel panel5;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel3;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter2;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel2;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private DevComponents.DotNetBar.TabItem tabItem4;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel5;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX6;
        private DevComponents.DotNetBar.TabItem tabItem5;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel9;
        private DevComponents.DotNetBar.TabControl tabControl4;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel10;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX9;
        private DevComponents.DotNetBar.TabItem tabItem10;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel12;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX11;
        private DevComponents.DotNetBar.TabItem tabItem12;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel1;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX1;
        private DevComponents.DotNetBar.TabItem tabItem11;
        private DevComponents.DotNetBar.TabItem tabItem9;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter3;
        private System.Windows.Forms.Panel panel7;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel5;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private DevComponents.DotNetBar.TabItem tabItem6;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel6;
        private System.Windows.Forms.Panel panel8;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel4;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX3;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel8;
        private DevComponents.DotNetBar.LabelX labelX1;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ImageList imageList1;
        private DevComponents.DotNetBar.TabItem tabItem8;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel3;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX5;
        private DevComponents.DotNetBar.TabItem tabItem7;
        private DevComponents.DotNetBar.TabItem tabItem3;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel13;
        private DevComponents.DotNetBar.TabControl tabControl3;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter5;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx5;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter4;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel6;
        private System.Windows.Forms.CheckBox checkBox1;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx6;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.Panel panel10;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Label label10;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
        private DevComponents.DotNetBar.TabItem tabItem13;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel14;
        private System.Windows.Forms.Panel panel6;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel1;
        private System.Windows.Forms.Panel panel9;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX7;
        private DevComponents.DotNetBar.ButtonX buttonX12;
        private DevComponents.DotNetBar.ButtonX buttonX10;
        private DevComponents.DotNetBar.Controls.TextBoxDropDown textBoxDropDown1;
        private DevComponents.DotNetBar.Controls.ProgressBarX progressBarX1;
        private DevComponents.DotNetBar.ButtonX buttonX11;
        private System.Windows.Forms.Panel panel11;
        private DevComponents.DotNetBar.ButtonX buttonX18;
        private System.Windows.Forms.Label label11;
        private DevComponents.DotNetBar.ButtonX buttonX17;
        private DevComponents.DotNetBar.ButtonX buttonX16;
        private DevComponents.DotNetBar.ButtonX buttonX15;
        private DevComponents.DotNetBar.ButtonX buttonX14;
        private DevComponents.DotNetBar.ButtonX buttonX13;
        private DevComponents.DotNetBar.ButtonX buttonX9;
        private DevComponents.DotNetBar.ButtonX buttonX8;
        private DevComponents.DotNetBar.ButtonX buttonX7;
        private DevComponents.DotNetBar.ButtonX buttonX6;
        private DevComponents.DotNetBar.ButtonItem buttonItem1;
        private DevComponents.DotNetBar.ButtonItem buttonItem2;
        private DevComponents.DotNetBar.ButtonItem buttonItem3;
        private DevComponents.DotNetBar.ButtonX buttonX5;
        private DevComponents.DotNetBar.ButtonX buttonX4;
        private System.Windows.Forms.Timer timer1;
        private DevComponents.DotNetBar.ButtonX buttonX3;
        private DevComponents.DotNetBar.ButtonX buttonX2;
        private System.Windows.Forms.Panel panel3;
        private DevComponents.DotNetBar.ButtonX buttonX1;
        private DevComponents.Editors.ComboItem comboItem10;
        private DevComponents.Editors.ComboItem comboItem12;
        private DevComponents.Editors.ComboItem comboItem13;
        private DevComponents.Editors.ComboItem comboItem14;
        private DevComponents.Editors.ComboItem comboItem15;
        private DevComponents.Editors.ComboItem comboItem16;
        private DevComponents.Editors.ComboItem comboItem17;
        private DevComponents.Editors.ComboItem comboItem18;
        private DevComponents.Editors.ComboItem comboItem19;
        private DevComponents.Editors.ComboItem comboItem20;
        private DevComponents.Editors.ComboItem comboItem21;
        private DevComponents.Editors.ComboItem comboItem22;
        private DevComponents.Editors.ComboItem comboItem23;
        private DevComponents.Editors.ComboItem comboItem24;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel2;
        private DevComponents.DotNetBar.TabControl tabControl1;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel15;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX8;
        private DevComponents.DotNetBar.TabItem tabItem1;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel16;
        private DevComponents.DotNetBar.TabControl tabControl5;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel17;
        private System.Windows.Forms.Panel panel1;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX12;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter6;
        private System.Windows.Forms.Panel panel12;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel7;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx7;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter7;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel8;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx8;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private DevComponents.DotNetBar.TabItem tabItem2;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel18;
        private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX13;
        private DevComponents.DotNetBar.TabItem tabItem14;
        private DevComponents.DotNetBar.TabItem tabItem15;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel19;
        private DevComponents.DotNetBar.ButtonX buttonX19;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label12;
        private DevComponents.DotNetBar.TabItem tabItem16;
        private DevComponents.Editors.ComboItem comboItem11;
        private DevComponents.Editors.ComboItem comboItem9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel panel13;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxEx1;
        private DevComponents.Editors.ComboItem comboItem1;
        private DevComponents.Editors.ComboItem comboItem2;
        private DevComponents.Editors.ComboItem comboItem3;
        private DevComponents.Editors.ComboItem comboItem4;
        private DevComponents.Editors.ComboItem comboItem5;
        private DevComponents.Editors.ComboItem comboItem6;
        private DevComponents.Editors.ComboItem comboItem7;
        private DevComponents.Editors.ComboItem comboItem8;
        private System.Windows.Forms.ImageList imageList2;
        private Comm6091.ZYF1Comm zyF1Comm1;
		/// <summary>
		/// This click handler has an empty body, so the event completes without running any code
		/// from this method.
		/// </summary>
		private void buttonX13_Click(object sender, System.EventArgs e)
		{
		}
       	/// <summary>
       	/// Receives true from a call to Dispose(); in that case it releases the components
       	/// container and every component added to it. Receives false during finalization; then
       	/// managed objects are skipped because they may already have been finalized.
       	/// </summary>
       	protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			// Runs in both the true and false cases and must stay last: skipping it would leave
			// the base form's window handle and child controls unreleased.
			base.Dispose(disposing);
		}
	}
}
