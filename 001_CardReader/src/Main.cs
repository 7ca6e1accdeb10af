/*
 * Builds the main window's menu once, at load, from the rights that Login stored in UserInfo, and
 * then opens the start page. Each entry is created by AddItem; AddWindow wraps a form factory in a
 * click handler that calls ShowChild. ShowChild either activates an open child of the requested
 * type or creates, parents and shows a new one. Rights are read only here, so a change to UserInfo
 * made later does not change the enabled state of any entry.
 */
using System;
using System.Windows.Forms;

namespace CardReader
{
    /// <summary>
    /// The main window. Its menu opens every workspace window as a maximized child, and the
    /// dialogs that no other window opens. An entry is disabled for an operator without its
    /// right; operator 1 holds them all. StartPage is the home page.
    /// </summary>
    public partial class Main : DevComponents.DotNetBar.Office2007Form
    {
        /// <summary>
        /// Section name used for every caption lookup, including the per-item keys passed to
        /// AddItem.
        /// </summary>
        private const string mName = "Main";

        public Main()
        {
            InitializeComponent();
        }

        private void Main_Load(object sender, EventArgs e)
        {
            this.Text = cStr.GetStr(mName, "Title", "Guard Patrol Management") + " - " + UserInfo.UserName;
            mnuCommunication.Text = cStr.GetStr(mName, "Communication", "&Communication");
            mnuRoutes.Text = cStr.GetStr(mName, "Routes", "&Routes");
            mnuPersonnel.Text = cStr.GetStr(mName, "Personnel", "&Personnel");
            mnuBaseData.Text = cStr.GetStr(mName, "BaseData", "&Base Data");
            mnuPlans.Text = cStr.GetStr(mName, "Plans", "P&lans");
            mnuReports.Text = cStr.GetStr(mName, "Reports", "R&eports");
            mnuSystem.Text = cStr.GetStr(mName, "System", "&System");
            mnuWindow.Text = cStr.GetStr(mName, "Window", "&Window");

            Rights r = UserInfo.UserRight;
            // Operator ID 1 gets every entry enabled whatever its Rights flags say.
            bool su = UserInfo.UserID == 1;
            // All four reader entries share one flag: either the Download or the Upload right
            // enables them all.
            bool reader = su || r.Download || r.Upload;
            AddWindow(mnuCommunication, "Reader6500F", "Reader Communication", reader, () => new Communication6500F());
            AddWindow(mnuCommunication, "Reader6800", "6800 Reader Communication", reader, () => new Communication6800());
            AddWindow(mnuCommunication, "Reader10105", "10105 Reader Communication", reader, () => new Form1());
            AddWindow(mnuCommunication, "ReaderF1", "F1 Reader Communication", reader, () => new Communication2());
            AddWindow(mnuRoutes, "Routes", "Patrol Routes", su || r.SetRoute, () => new Routes());
            AddWindow(mnuRoutes, "Route010105", "Exception Routes", su || r.SetRoute, () => new Route010105());
            AddWindow(mnuPersonnel, "Employees", "Inspectors and Teams", su || r.SetTeam, () => new EmployeeManage());
            AddWindow(mnuBaseData, "CheckItems", "Check Items", su || r.BaseData, () => new ItemManage());
            AddWindow(mnuBaseData, "SpotCards", "Spot Cards and Exceptions", su || r.BaseData, () => new CardManage());
            AddWindow(mnuPlans, "CommonPlan", "Patrol Plans", su || r.Plan, () => new CommonPlan());
            // The report entries, Home and Exit are passed true, so they are enabled for every
            // operator.
            AddWindow(mnuReports, "DataQuery", "Data Query", true, () => new DataQuery());
            AddWindow(mnuReports, "OriginData", "Origin Data", true, () => new OriginDataSGR());
            AddWindow(mnuReports, "PlanDetails", "Plan Details", true, () => new CommomPlanDetails());
            AddWindow(mnuSystem, "Operators", "Operators and Groups", su || r.AddUser, () => new ManageGroup());
            // These run as modal dialogs owned by Main rather than as MDI children, and using
            // disposes each one after it closes.
            AddItem(mnuSystem, "ClearAll", "Initialize Database", su || r.Init, delegate { using (ClearAll frm = new ClearAll()) frm.ShowDialog(this); });
            AddItem(mnuSystem, "Database", "Database Connection", su || r.SysSetting, delegate { using (CreateConnection frm = new CreateConnection()) frm.ShowDialog(this); });
            AddWindow(mnuSystem, "Home", "Home Page", true, () => new StartPage());
            AddItem(mnuSystem, "Exit", "E&xit", true, delegate { this.Close(); });

            // The start page goes through ShowChild as well, so the Home entry later activates
            // this instance instead of opening a second one.
            ShowChild(() => new StartPage());
        }

        private void AddItem(ToolStripMenuItem menu, string key, string text, bool allowed, EventHandler click)
        {
            // The item name is "mnu" plus the key; for example, "Home" gives "mnuHome".
            ToolStripMenuItem item = new ToolStripMenuItem(cStr.GetStr(mName, key, text), null, click);
            item.Name = "mnu" + key;
            // A disabled item stays visible but cannot be clicked.
            item.Enabled = allowed;
            menu.DropDownItems.Add(item);
        }

        private void AddWindow<T>(ToolStripMenuItem menu, string key, string text, bool allowed, Func<T> create) where T : Form
        {
            // The factory is only captured here. It runs on a click, and only when no child of
            // type T is open.
            AddItem(menu, key, text, allowed, delegate { ShowChild(create); });
        }

        /// <summary>
        /// A window that is already open is brought to the front instead of opened twice.
        /// </summary>
        private void ShowChild<T>(Func<T> create) where T : Form
        {
            foreach (Form child in this.MdiChildren)
            {
                // The match is by type, so windows of different types such as Routes and
                // Route010105 can be open together, while a second click on one entry reuses its
                // window.
                if (child is T)
                {
                    child.Activate();
                    return;
                }
            }
            T frm = create();
            // MdiParent must be set before Show so that the form opens inside Main rather than as
            // a separate window.
            frm.MdiParent = this;
            frm.WindowState = FormWindowState.Maximized;
            frm.Show();
        }
    }
}
