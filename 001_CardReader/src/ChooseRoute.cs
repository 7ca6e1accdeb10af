/*
 * Opens a SQL Server connection on load, reads every Route row once and builds the tree from the
 * ParentID links, colouring the routes the user may not use. OK checks the chosen route and the
 * serial code, copies them into the public fields and closes with DialogResult.OK; the Cancel
 * button closes with Cancel. The connection is disposed when the form closes.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using DevComponents.DotNetBar;

namespace CardReader
{
    /// <summary>
    /// Binds a reader that is not yet in Meters: the user picks its route and enters its serial code.
    /// The caller stores them (BindDeviceToRoute) on OK.
    /// </summary>
    public partial class ChooseRoute : Office2007Form
    {
        private const string mName = "ChooseRoute";
        private SqlConnection cnn = new SqlConnection();
        /// <summary>
        /// Set this before the form loads, because LoadInterface writes it into label1.
        /// </summary>
        public uint DeviceID;
        /// <summary>
        /// pRouteID, pRouteName and mSerialNo are set only when OK passes all checks.
        /// </summary>
        public ulong pRouteID;
        public string pRouteName = "";
        public string mSerialNo = "";

        public ChooseRoute()
        {
            InitializeComponent();
        }

        private void LoadInterface()
        {
            Text = cStr.GetStr(mName, "Title", "Choose Route");
            label1.Text = string.Format(cStr.GetStr(mName, "NewDevice", "Device {0} is not bound to a route. Choose its route:"), DeviceID);
            label2.Text = cStr.GetStr(mName, "SerialNo", "Serial No.:");
            button1.Text = cStr.GetStr(mName, "OK", "&OK");
            button2.Text = cStr.GetStr(mName, "Cancel", "&Cancel");
        }

        private void ChooseRoute_Load(object sender, EventArgs e)
        {
            LoadInterface();
            CConnection myConn = new CConnection(Application.StartupPath);
            try
            {
                // Opening and loading share one try, so any failure is shown in a message box and
                // the dialog stays open.
                cnn.ConnectionString = myConn.GetSqlConnection();
                cnn.Open();
                LoadRoutes();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void LoadRoutes()
        {
            using (SqlCommand cmd = new SqlCommand("SELECT RouteID, Name, ParentID FROM Route", cnn))
            {
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    using (DataTable dt = new DataTable())
                    {
                        da.Fill(dt);
                        advTree1.Nodes.Clear();
                        DevComponents.AdvTree.Node root = new DevComponents.AdvTree.Node();
                        // The root's Name is "0", so the first Select in BindTreeData finds the
                        // routes with ParentID 0; OK refuses the root itself.
                        root.Name = "0";
                        root.Text = cStr.GetStr("Global", "RouteRoot", "Root");
                        advTree1.Nodes.Add(root);
                        BindTreeData(root, dt);
                    }
                }
            }
        }

        /// <summary>
        /// Routes the user has no right to are shown in red and cannot be chosen.
        /// </summary>
        private void BindTreeData(DevComponents.AdvTree.Node parent, DataTable dt)
        {
            // One red style per call, shared by every refused node at this level.
            ElementStyle noRight = new ElementStyle();
            noRight.TextColor = Color.Red;
            // The filter is built from the parent's Name, which holds its RouteID; for rows (1, A,
            // 0) and (2, B, 1), root "0" gets A, then the recursive call for A selects ParentID=1
            // and puts B under A.
            foreach (DataRow row in dt.Select("ParentID=" + parent.Name))
            {
                DevComponents.AdvTree.Node node = new DevComponents.AdvTree.Node();
                node.Name = row["RouteID"].ToString();
                node.Text = row["Name"].ToString();
                // A route without rights is still added, only in red; button1_Click blocks
                // choosing it.
                if (!UserInfo.ComfirmRouteRight(true, node.Name))
                    node.Style = noRight;
                parent.Nodes.Add(node);
                parent.Expand();
                BindTreeData(node, dt);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            DevComponents.AdvTree.Node node = advTree1.SelectedNode;
            // No selection or the root node means no route was chosen.
            if (node == null || node.Name == "0")
            {
                MessageBox.Show(cStr.GetStr(mName, "NoRoute", "Please choose a route"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!UserInfo.ComfirmRouteRight(true, node.Name))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRouteRight", "Sorry, You have insufficient jurisdiction to access this patrol route."), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (textBox1.Text.Trim().Length == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoSerialNo", "Please input the serial number of the device"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                textBox1.Focus();
                return;
            }
            // The node's Name holds the RouteID text read from the table, so it is parsed back
            // into the ID.
            pRouteID = ulong.Parse(node.Name);
            pRouteName = node.Text;
            // The trimmed text is stored, the same value the empty check above tested.
            mSerialNo = textBox1.Text.Trim();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ChooseRoute_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disposed on close whether or not Open succeeded in Load.
            cnn.Dispose();
        }
    }
}
