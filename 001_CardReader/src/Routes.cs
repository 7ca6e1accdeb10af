/*
 * Defines a Windows Forms window that works with routes through an OLE DB database connection,
 * using DevComponents DotNetBar and AdvTree controls. The constructor builds the controls and then
 * opens the shared connection cnn, using a connection string from CConnection for the application
 * folder. If either step fails, a message box shows the error and the form still comes up with the
 * connection unopened. When the form loads, Routes_Load sets up the interface, reads from
 * Settings.xml whether data is dispatched to child routes, loads the routes and sets control
 * defaults and formats. It then restricts editing according to the current user's group and
 * rights. The many private fields hold editing, selection and mode state shared by the form's
 * handlers, and a mouse-wheel handler on advTree2 closes any open in-place editor, saving it first
 * when an edit is in progress.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data.OleDb;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using DevComponents.Editors.DateTimeAdv;
using DevComponents.AdvTree;
			
namespace CardReader
{
	public partial class Routes : System.Windows.Forms.Form
	{
		
		/// <summary>
		/// Single connection shared by the whole form. Its connection string is set and it is
		/// opened in the constructor; after construction it is open unless that step threw, in
		/// which case it is left unopened.
		/// </summary>
		private System.Data.OleDb.OleDbConnection cnn = new OleDbConnection();
		private string defStr="";
		/// <summary>
		/// Starts at -1, below any zero-based row index.
		/// </summary>
		private int CurrentRowIndex = -1;
		private string TempFileName="";
		
		const string mName = "Routes";

		private int selectionIdx;
		private int SpotCount;
		private int OldSpotCount;

		/// <summary>
		/// Untyped ArrayList, so each element comes back as object and must be cast when read.
		/// </summary>
		private ArrayList Plans=new ArrayList();

		private int PatrolDateMode;
		private int InspectorMode;
		/// <summary>
		/// Together with Edit, this decides in advTree2_MouseWheel whether SaveEditor is called
		/// before the editor is hidden; both must hold (Edit true, PreNode non-null) for the save
		/// to happen.
		/// </summary>
		private Node PreNode;
		private bool Edit = false;
		private bool bDating = false;
		
		private string tips="";
		private bool NeedLoadPlan=true;

		/// <summary>
		/// Like CurrentRowIndex, this and the two copy indexes below start at -1, outside any valid
		/// zero-based index.
		/// </summary>
		private int oldIndex=-1;
		
		private int CopyIndex=-1;
		private int CopyRouteIndex = -1;
		private int FirstLoad=0;
		private int iii=0;
		private int Inhere=0;
		private int OldRouteID=0;
		private bool bCanEdit;
		private bool bFirstLoad=true;
		private bool bFirstLoadUnit=true;
		private bool bFirstLoadOption=true;
		private int AskForOverWrite = 0;

		private int OldItemIndex=-1;
		private int EditNumeric=0;
		int edOledIndex=-1;
		int edOldCol=-1;
		private int PlanOrRoute=0;

		private bool isClosing = false;

		DateTime edDate1;
		DateTime edDate2;
		bool edOK;
		bool ld;
		DateTime kTime;
		int kTimeIndex = -1;
		DateTime EditDT1,EditDT2;

		private bool bChangeInspector=false;

		private int BindIndex;
		private bool bInReLoadSpots;
		private bool bAddNewSpotToMap;
		private bool bInTemplate;
		private bool bBeginEdit;
		private int DataQueryMode;
		private int SchedualMode;
		/// <summary>
		/// The d suffix makes the literal a double, so the rate starts as a scale of exactly 1.0.
		/// </summary>
		private double ZoomRate = 1d;
		private bool bInLoadMode = true;
		/// <summary>
		/// Index 0 gives "Numeric" and index 1 gives "Option"; any other index is out of range for
		/// this two-element array.
		/// </summary>
		private string[] ItemTypeName = new string[] { "Numeric", "Option" };

		private System.ComponentModel.IContainer components;
		private DevComponents.DotNetBar.ExpandablePanel expandablePanel1;
		private DevComponents.AdvTree.AdvTree advTree1;
		private DevComponents.AdvTree.Node node1;
		private DevComponents.AdvTree.NodeConnector nodeConnector1;
		private DevComponents.DotNetBar.ElementStyle elementStyle1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private DevComponents.DotNetBar.ButtonX buttonX7;
		private DevComponents.DotNetBar.GalleryContainer galleryContainer1;
		private DevComponents.DotNetBar.ButtonX buttonX8;
		private DevComponents.DotNetBar.ButtonX buttonX9;
		private DevComponents.DotNetBar.Controls.TextBoxDropDown textBoxDropDown1;
		private System.Windows.Forms.Panel panel2;
		private DevComponents.DotNetBar.ButtonX buttonX12;
		private System.Windows.Forms.Panel panel4;
		private DevComponents.DotNetBar.ButtonX buttonX15;
		private DevComponents.DotNetBar.ButtonX buttonX16;
		private System.Windows.Forms.Label label2;
		private DevComponents.DotNetBar.TabControl tabControl1;
		private DevComponents.DotNetBar.TabControlPanel tabControlPanel1;
		private DevComponents.DotNetBar.TabItem tabItem1;
		private DevComponents.DotNetBar.TabControlPanel tabControlPanel2;
		private DevComponents.DotNetBar.TabItem tabItem2;
		private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxEx1;
		private System.Windows.Forms.Label label3;
		private DevComponents.AdvTree.Node node2;
		private System.Windows.Forms.Panel panel1;
		private DevComponents.DotNetBar.ButtonX btnCancelAddSpot;
		private DevComponents.DotNetBar.ButtonX btnAddSelectedSpotToRoute;
		private System.Windows.Forms.Label label1;
		private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX2;
		private System.Windows.Forms.DataGridViewCheckBoxColumn Column1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter2;
		private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;
		private System.Windows.Forms.Panel panel8;
		private System.Windows.Forms.Label label12;
		private DevComponents.DotNetBar.Controls.DataGridViewX dgUsableCheckItems;
		private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private DevComponents.DotNetBar.ButtonX btnSelNoneCheckItem;
		private DevComponents.DotNetBar.ButtonX btnSelReverseCheckItems;
		private DevComponents.DotNetBar.ButtonX btnSelAllCheckItem;
		private DevComponents.DotNetBar.ButtonX btnCancelAddCheckItem;
		private DevComponents.DotNetBar.ButtonX btnAddSelectedItemToSpot;
		private System.Windows.Forms.Label label4;
		private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxEx2;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private DevComponents.DotNetBar.TabControlPanel tabControlPanel3;
		private DevComponents.DotNetBar.Controls.ListViewEx listViewEx3;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxEx5;
		private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxEx4;
		private DevComponents.DotNetBar.ButtonX buttonX21;
		private DevComponents.DotNetBar.ButtonX buttonX18;
		private DevComponents.DotNetBar.ButtonX buttonX19;
		private DevComponents.DotNetBar.ButtonX buttonX20;
		private DevComponents.DotNetBar.ButtonX buttonX17;
		private DevComponents.DotNetBar.LabelX label15;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label13;
		private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX2;
		private DevComponents.Editors.IntegerInput integerInput2;
		private DevComponents.Editors.IntegerInput integerInput1;
		private DevComponents.Editors.DoubleInput doubleInput3;
		private DevComponents.Editors.DoubleInput doubleInput2;
		private DevComponents.Editors.DoubleInput doubleInput1;
		private DevComponents.DotNetBar.TabControl tabControl2;
		private DevComponents.DotNetBar.TabControlPanel tabControlPanel4;
		private DevComponents.DotNetBar.TabItem tabItem3;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.Panel panel22;
		private System.Windows.Forms.Panel panel5;
		private DevComponents.DotNetBar.Controls.ListViewEx listViewEx2;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private DevComponents.DotNetBar.Controls.ListViewEx lstSpotCheckItems;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Panel panel3;
		private DevComponents.DotNetBar.ButtonX btnRemoveCheckItem;
		private DevComponents.DotNetBar.ButtonX btnAddCheckItem;
		private DevComponents.DotNetBar.Controls.TextBoxDropDown textBoxDropDown2;
		private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter4;
		private DevComponents.AdvTree.AdvTree advTree2;
		private DevComponents.AdvTree.NodeConnector nodeConnector2;
		private DevComponents.DotNetBar.ElementStyle elementStyle2;
		private DevComponents.DotNetBar.TabControlPanel tabControlPanel5;
		private DevComponents.DotNetBar.TabItem tabPlan;
		private DevComponents.DotNetBar.ExpandablePanel expandablePanel2;
		private DevComponents.DotNetBar.DockContainerItem dockContainerItem2;
		private DevComponents.DotNetBar.DockContainerItem dockContainerItem1;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label21;
		private DevComponents.DotNetBar.Controls.TextBoxX textBoxX2;
		private DevComponents.DotNetBar.ButtonX buttonX40;
		private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxEx3;
		private System.Windows.Forms.Label label22;
		private DevComponents.DotNetBar.ButtonX buttonX41;
		private DevComponents.DotNetBar.Controls.TextBoxX textBoxX3;
		private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX5;
		private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX4;
		private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX3;
		private System.Windows.Forms.GroupBox groupBox2;
		private DevComponents.DotNetBar.ButtonX buttonX25;
		private DevComponents.DotNetBar.ButtonX buttonX24;
		private DevComponents.DotNetBar.ButtonX buttonX23;
		private DevComponents.DotNetBar.ButtonX buttonX22;
		private DevComponents.DotNetBar.Controls.ListViewEx listViewEx4;
		private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX6;
		private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX7;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.GroupBox groupBox1;
		private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput2;
		private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX1;
		private System.Windows.Forms.Label label9;
		private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput1;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
		private DevComponents.DotNetBar.ButtonX buttonX29;
		private DevComponents.DotNetBar.ButtonX buttonX30;
		private DevComponents.DotNetBar.ButtonX buttonX26;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
		private DevComponents.DotNetBar.Controls.ListViewEx listViewEx5;
		private DevComponents.DotNetBar.ButtonX buttonX31;
		private DevComponents.DotNetBar.ButtonX buttonX32;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ImageList imageList1;
		private DevComponents.AdvTree.Cell cell1;
		private DevComponents.AdvTree.Cell cell2;
		private DevComponents.AdvTree.Cell cell3;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private DevComponents.DotNetBar.ButtonX buttonX27;
		private DevComponents.AdvTree.AdvTree advTree3;
		private DevComponents.AdvTree.NodeConnector nodeConnector3;
		private DevComponents.DotNetBar.ElementStyle elementStyle3;
		private DevComponents.DotNetBar.ButtonX btnSelAllSpots;
		private DevComponents.DotNetBar.ButtonX btnSelNoneSpot;
		private DevComponents.DotNetBar.ButtonX btnSelReverseSpots;
		private DevComponents.DotNetBar.ButtonX buttonX33;
		private DevComponents.DotNetBar.ButtonX buttonX28;
		private DevComponents.DotNetBar.ButtonX buttonX34;
		private DevComponents.DotNetBar.RibbonBar ribbonBar1;
		private DevComponents.DotNetBar.ButtonItem buttonX1;
		private DevComponents.DotNetBar.ButtonItem buttonX2;
		private DevComponents.DotNetBar.ButtonItem buttonX3;
		private System.Windows.Forms.Panel panel7;
		private DevComponents.DotNetBar.Controls.TextBoxX textBoxX1;
		private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput3;
		private DevComponents.DotNetBar.Controls.ComboBoxEx cb;
		private DevComponents.DotNetBar.Controls.CheckBoxX cx;
		private DevComponents.Editors.DateTimeAdv.DateTimeInput dt1;
		private DevComponents.Editors.DateTimeAdv.DateTimeInput dt2;
		private DevComponents.DotNetBar.ButtonX btnSaveOptionItems;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
		private DevComponents.DotNetBar.ButtonX btnSetDefaultOptionItem;
		private DevComponents.DotNetBar.Controls.TextBoxX textBoxX4;
		private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxEx6;
		private System.Windows.Forms.ImageList imageList2;
		private DevComponents.DotNetBar.ButtonX btnRemoveOptionItem;
		private DevComponents.DotNetBar.ButtonX btnAddOptionItem;
		private DevComponents.DotNetBar.Controls.ComboBoxEx comboBoxEx7;
		private DevComponents.DotNetBar.Controls.TextBoxDropDown textBoxDropDown3;
		private System.Windows.Forms.Panel panel9;
		private DevComponents.AdvTree.AdvTree advTree4;
		private DevComponents.AdvTree.NodeConnector nodeConnector4;
		private DevComponents.DotNetBar.ElementStyle elementStyle4;
		private DevComponents.DotNetBar.ButtonX buttonX47;
		private DevComponents.DotNetBar.ButtonX buttonX46;
		private System.Windows.Forms.ImageList imageList3;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.Panel panel10;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label24;
		private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput4;
		private System.Windows.Forms.Label label25;
		private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput5;
		private DevComponents.DotNetBar.TabControlPanel tabControlPanel6;
		private DevComponents.DotNetBar.TabItem tabItem4;
		private System.Windows.Forms.Panel panel11;
		private System.Windows.Forms.Panel panel12;
		private DevComponents.Editors.DateTimeAdv.MonthCalendarAdv monthCalendarAdv1;
		private System.Windows.Forms.Label label26;
		private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput6;
		private DevComponents.DotNetBar.Controls.DataGridViewX dataGridViewX3;
		private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput8;
		private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput7;
		private DevComponents.DotNetBar.ButtonX buttonX48;
		private DevComponents.DotNetBar.Controls.ComboTree comboTree1;
		private DevComponents.DotNetBar.ButtonItem buttonItem1;
		private DevComponents.DotNetBar.ButtonItem buttonItem2;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private DevComponents.DotNetBar.SuperTooltip superTooltip1;
		private DevComponents.DotNetBar.ButtonItem buttonItem3;
		private DevComponents.DotNetBar.ButtonItem buttonItem4;
		private DevComponents.DotNetBar.ButtonX buttonX50;
		private DevComponents.DotNetBar.ButtonX buttonX49;
		private System.Windows.Forms.DateTimePicker dateTimePicker1;
		private System.Windows.Forms.DateTimePicker dateTimePicker2;
		/// <summary>
		/// Assigned in Routes_Load from the DispatchDataToChildRoute setting before LoadRoutes is
		/// called; it has no explicit initializer, so it is false until then.
		/// </summary>
		private bool DispatchDataToChild;
		private StanyCalendarSelector.TaskList taskList1;
		private StanyCalendarSelector.StanyDateSelector stanyDateSelector1;

		private System.Drawing.Image mNormal;
		private System.Drawing.Image mHot;

		private int ox=0;
		private int oy=0;

		private bool bHaveMap=false;
		object pan;

		/// <summary>
		/// Runs before Routes_Load, so the connection is already opened (or has failed to open) by
		/// the time the load handler loads any routes.
		/// </summary>
		public Routes()
		{
			// InitializeComponent runs first so that every designer control exists before the rest
			// of the form touches it.
			InitializeComponent();
			try
			{
				// The connection string comes from CConnection, given the application's startup
				// folder. Building it and opening the connection both sit inside the try, so a
				// failure in either is reported the same way.
				CConnection conn = new CConnection(Application.StartupPath);
				cnn.ConnectionString = conn.getConnection();
				cnn.Open();
			}
			catch (Exception ex)
			{
				// The error is only shown, not rethrown, so construction completes and cnn is left
				// unopened.
				MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void groupPanel1_Resize(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Scrolling the tree ends any in-place edit. SaveEditor runs first, but only when Edit is
		/// set and PreNode is not null; HideEditor then runs in every case, so a scroll without an
		/// active edit still hides the editor.
		/// </summary>
		private void advTree2_MouseWheel(object sender, MouseEventArgs e)
		{
			if (Edit && PreNode != null)
			{
				SaveEditor();
			}
			HideEditor();
		}

		private void Routes_FormClosed(object sender, FormClosedEventArgs e)
		{
		}

		/// <summary>
		/// Styles a ComboTree's drop-down tree. The expand buttons of comboTree1 become rectangles,
		/// and the passed tree gets a new straight-line node connector and a 16-pixel indent per
		/// level. Routes_Load passes comboTree1 itself, so all three settings land on the same
		/// control.
		/// </summary>
		private void InitComboTree(DevComponents.DotNetBar.Controls.ComboTree cb)
		{
			comboTree1.AdvTree.ExpandButtonType = DevComponents.AdvTree.eExpandButtonType.Rectangle;

			// A fresh connector object is created on each call rather than one being shared
			// between trees.
			DevComponents.AdvTree.NodeConnector nc = new DevComponents.AdvTree.NodeConnector();
			nc.ConnectorType = DevComponents.AdvTree.eNodeConnectorType.Line;
			cb.AdvTree.NodesConnector = nc;

			cb.AdvTree.Indent = 16;
		}
		
		/// <summary>
		/// The order of steps matters: LoadInterface, then the settings read, then LoadRoutes, then
		/// control defaults, and finally the permission checks, which can only disable what earlier
		/// steps left enabled.
		/// </summary>
		private void Routes_Load(object sender, System.EventArgs e)
		{
			LoadInterface();
			// Reads the DispatchDataToChildRoute value from the Settings section of Settings.xml
			// in the startup folder, passing "0" as the default value.
			string set = cStr.GetSet(Application.StartupPath + "\\Settings.xml", "Settings", "DispatchDataToChildRoute", "0");
            // Only the exact string "0" turns dispatching off. Any other value, such as "1",
            // "false" or " 0" with a space, turns it on, because Equals here is an ordinal,
            // case-sensitive comparison.
            if (set.Equals("0"))
            {
                DispatchDataToChild = false;
            }
            else
            {
                DispatchDataToChild = true;
            } 
            // Called after DispatchDataToChild is assigned, so the flag already holds the
            // configured value while routes load.
            LoadRoutes();
			// The values 60 and 0 are assigned after LoadRoutes, so they replace whatever the two
			// integer inputs held at that point.
			integerInput1.Value = 60;
			integerInput2.Value = 0;
			
			// With OwnerDraw off, the list view draws itself; with HideSelection off, selected
			// items stay highlighted while the list view lacks focus. listViewEx5 gets the same
			// two settings below.
			listViewEx3.OwnerDraw = false;
			listViewEx3.HideSelection = false ;

			listViewEx5.OwnerDraw = false;
			listViewEx5.HideSelection = false;

			// Applies the rectangle expand buttons, line connector and 16-pixel indent to
			// comboTree1's drop-down tree.
			InitComboTree(comboTree1);

			// Format must be Custom for the CustomFormat string to be used; both date inputs then
			// display using cStr.DateTimeFormat.
			this.dateTimeInput7.Format = DevComponents.Editors.eDateTimePickerFormat.Custom;
			this.dateTimeInput8.Format = DevComponents.Editors.eDateTimePickerFormat.Custom;
			this.dateTimeInput7.CustomFormat = cStr.DateTimeFormat;
			this.dateTimeInput8.CustomFormat = cStr.DateTimeFormat;


			// ld is set to true only after the loading and setup steps above have completed, and
			// before the permission checks.
			ld = true;

			// Only users in group 1 keep the ribbon buttons buttonX1, buttonX2 and buttonX3
			// enabled. Every other group ID, including 0 and negative values, disables all three.
			if (UserInfo.GroupID != 1)
			{
				this.buttonX1.Enabled = false;
				this.buttonX2.Enabled = false;
				this.buttonX3.Enabled = false;
			}

			// Without the SetRoute right, drag and drop on advTree3 is turned off. With the right,
			// the tree keeps whatever DragDropEnabled value it already had.
			if (!UserInfo.UserRight.SetRoute)
			{
				advTree3.DragDropEnabled = false;
			}

			
		}
	}
}
