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
            bool su = UserInfo.UserID == 1;
            bool reader = su || r.Download || r.Upload;
            AddItem(mnuCommunication, "Reader6500F", "Reader Communication", reader, delegate { ShowChild<Communication6500F>(); });
            AddItem(mnuCommunication, "Reader6800", "6800 Reader Communication", reader, delegate { ShowChild<Communication6800>(); });
            AddItem(mnuCommunication, "Reader10105", "10105 Reader Communication", reader, delegate { ShowChild<Form1>(); });
            AddItem(mnuCommunication, "ReaderF1", "F1 Reader Communication", reader, delegate { ShowChild<Communication2>(); });
            AddItem(mnuRoutes, "Routes", "Patrol Routes", su || r.SetRoute, delegate { ShowChild<Routes>(); });
            AddItem(mnuRoutes, "Route010105", "Exception Routes", su || r.SetRoute, delegate { ShowChild<Route010105>(); });
            AddItem(mnuPersonnel, "Employees", "Inspectors and Teams", su || r.SetTeam, delegate { ShowChild<EmployeeManage>(); });
            AddItem(mnuBaseData, "CheckItems", "Check Items", su || r.EditCheckItem || r.BaseData, delegate { ShowChild<ItemManage>(); });
            AddItem(mnuBaseData, "SpotCards", "Spot Cards", su || r.BaseData, delegate { ShowChild<CardManage>(); });
            AddItem(mnuBaseData, "Exceptions", "Exceptions", su || r.BaseData, delegate { ShowChild<ExceptionManage>(); });
            AddItem(mnuPlans, "CommonPlan", "Patrol Plans", su || r.Plan, delegate { ShowChild<CommonPlan>(); });
            AddItem(mnuReports, "DataQuery", "Data Query", true, delegate { ShowChild<DataQuery>(); });
            AddItem(mnuReports, "OriginData", "Origin Data", true, delegate { ShowChild<OriginDataSGR>(); });
            AddItem(mnuReports, "PlanDetails", "Plan Details", true, delegate { ShowChild<CommomPlanDetails>(); });
            AddItem(mnuSystem, "Operators", "Operators and Groups", su || r.AddUser, delegate { ShowChild<ManageGroup>(); });
            AddItem(mnuSystem, "ClearAll", "Initialize Database", su || r.Init, delegate { new ClearAll().ShowDialog(this); });
            AddItem(mnuSystem, "Database", "Database Connection", su || r.SysSetting, delegate { new CreateConnection().ShowDialog(this); });
            AddItem(mnuSystem, "Home", "Home Page", true, delegate { ShowChild<StartPage>(); });
            AddItem(mnuSystem, "Exit", "E&xit", true, delegate { this.Close(); });

            ShowChild<StartPage>();
        }

        private void AddItem(ToolStripMenuItem menu, string key, string text, bool allowed, EventHandler click)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(cStr.GetStr(mName, key, text), null, click);
            item.Name = "mnu" + key;
            item.Enabled = allowed;
            menu.DropDownItems.Add(item);
        }

        /// <summary>
        /// A window that is already open is brought to the front instead of opened twice.
        /// </summary>
        private void ShowChild<T>() where T : Form, new()
        {
            foreach (Form child in this.MdiChildren)
            {
                if (child is T)
                {
                    child.Activate();
                    return;
                }
            }
            T frm = new T();
            frm.MdiParent = this;
            frm.WindowState = FormWindowState.Maximized;
            frm.Show();
        }
    }
}
