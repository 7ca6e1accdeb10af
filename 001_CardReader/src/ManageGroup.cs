/*
 * Manages user groups and operator accounts stored in an OLE DB database, shown in one list that
 * switches between a group view and a user view. On load the form builds the two-node tree, loads
 * the column and toolbar captions, opens the shared connection and shows the groups. A tree click
 * swaps the columns, relabels the same three toolbar buttons, reloads the list and records the
 * view in pIndex. The Add, Edit and Delete handlers branch on pIndex and check UserInfo rights
 * before opening an editor dialog or running delete commands. The list items' Tag and Name values
 * carry the IDs those checks compare.
 */
namespace CardReader
{
    using DevComponents.AdvTree;
    using DevComponents.DotNetBar;
    using DevComponents.DotNetBar.Controls;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.OleDb;
    using System.Drawing;
    using System.Windows.Forms;

    public class ManageGroup : Office2007Form
    {
        private const string mName = "ManageGroup";
        /// <summary>
        /// Current view: 0 for groups, 1 for users. advTree1_NodeClick sets it, and the toolbar and
        /// selection handlers read it. Its default of 0 matches the group list that
        /// ManageGroup_Load shows first.
        /// </summary>
        private int pIndex;
        private IContainer components;
        private RibbonBar ribbonBar1;
        private ButtonItem buttonItem1;
        private ButtonItem buttonItem2;
        private ButtonItem buttonItem3;
        private AdvTree advTree1;
        private Node node1;
        private DevComponents.AdvTree.NodeConnector nodeConnector1;
        private DevComponents.DotNetBar.ElementStyle elementStyle1;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        /// <summary>
        /// Column captions per view, index 0 for groups and 1 for users. LoadInterface fills them
        /// and SwitchListHeader applies them.
        /// </summary>
        private string[][] ListHeader = new string[2][];
        /// <summary>
        /// Column widths parallel to ListHeader. A value below 1.0 is a fraction of the list width;
        /// any other value is a pixel count.
        /// </summary>
        private double[][] HeadWidth = new double[2][];
        /// <summary>
        /// Three button captions per view, read by SwitchToolbar in button order.
        /// </summary>
        private string[][] ToolbarText = new string[2][];
        /// <summary>
        /// One connection shared by every query and delete in the form. InitCnn opens it and
        /// ManageGroup_FormClosing closes and disposes it.
        /// </summary>
        private OleDbConnection cnn = new OleDbConnection();

        public ManageGroup()
        {
            this.InitializeComponent();
        }

        private void advTree1_Click(object sender, EventArgs e)
        {
        }

        private void advTree1_NodeClick(object sender, TreeNodeMouseEventArgs e)
        {
            Node node = e.Node;
            // The node index selects the view; LoadInterface adds index 0 as groups and index 1 as
            // users. The steps keep this order: columns first so rows have somewhere to go, then
            // captions, then data, then pIndex. Any other index changes nothing.
            switch (node.Index)
            {
                case 0:
                    this.SwitchListHeader(this.ListHeader[0], this.HeadWidth[0]);
                    this.SwitchToolbar(0);
                    this.LoadManageGroup();
                    this.pIndex = 0;
                    break;

                case 1:
                    this.SwitchListHeader(this.ListHeader[1], this.HeadWidth[1]);
                    this.SwitchToolbar(1);
                    this.LoadUsers();
                    this.pIndex = 1;
                    break;
            }
            // Selecting the first row raises SelectedIndexChanged, so the Edit and Delete buttons
            // match the new view at once. An empty list leaves the buttons as the previous view
            // set them.
            if (this.listViewEx1.Items.Count > 0)
            {
                this.listViewEx1.Items[0].Selected = true;
                this.listViewEx1.Focus();
            }
        }

        private void AddNewGroup()
        {
            // An iGroupID of 0 marks a new group. The list is reloaded only on OK, so a cancelled
            // dialog leaves it untouched.
            DialogResult result = new ManageGroupEditor { iGroupID = 0 }.ShowDialog();
            if (result == DialogResult.OK)
            {
                this.LoadManageGroup();
            }
        }

        private void AddNewUser()
        {
            // An iUserID of 0 marks a new user. The list is reloaded only on OK.
            DialogResult result = new UserEditor { iUserID = 0 }.ShowDialog();
            if (result == DialogResult.OK)
            {
                this.LoadUsers();
            }
        }

        /// <summary>
        /// User 1, or an operator with the AddUser right on the user list, gets past the first check.
        /// </summary>
        private void buttonItem1_Click(object sender, EventArgs e)
        {
            if ((UserInfo.UserID != 1) && !((this.pIndex == 1) && UserInfo.UserRight.AddUser))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                // The switch checks the rules again per view. Example: operator 5 with AddUser on
                // the group view is refused by the first check, while on the user view it reaches
                // AddNewUser.
                switch (this.pIndex)
                {
                    case 0:
                        if (UserInfo.UserID == 1)
                        {
                            this.AddNewGroup();
                        }
                        return;

                    case 1:
                        if (!UserInfo.UserRight.AddUser)
                        {
                            MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        else
                        {
                            this.AddNewUser();
                        }
                        break;
                }
            }
        }

        private void buttonItem2_Click(object sender, EventArgs e)
        {
            // Only user 1 may edit a group. The user view goes straight to EditUser, which does
            // its own rights check.
            switch (this.pIndex)
            {
                case 0:
                    if (UserInfo.UserID == 1)
                    {
                        this.EditGroup();
                    }
                    else
                    {
                        MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    break;

                case 1:
                    this.EditUser();
                    break;
            }
        }

        private void buttonItem3_Click(object sender, EventArgs e)
        {
            // This gate admits AddUser holders and user 1. RemoveGroup then narrows group deletion
            // to user 1, and RemoveOperator repeats this same test.
            if (UserInfo.UserRight.AddUser || (UserInfo.UserID == 1))
            {
                switch (this.pIndex)
                {
                    case 0:
                        this.RemoveGroup();
                        return;

                    case 1:
                        this.RemoveOperator();
                        return;
                }
            }
            else
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Returns 0 when the connection opens. On failure it shows the error and returns -1;
        /// ManageGroup_Load does not read the result.
        /// </summary>
        private int InitCnn()
        {
            CConnection connection = new CConnection(Application.StartupPath);
            try
            {
                this.cnn.ConnectionString = connection.getConnection();
                this.cnn.Open();
                return 0;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return -1;
            }
        }

        private void listViewEx1_DoubleClick(object sender, EventArgs e)
        {
            // Tag holds a group ID in both views. A double click therefore opens the Edit handler
            // for any row whose group is not 1.
            if ((this.listViewEx1.SelectedItems[0] != null) && (int.Parse(this.listViewEx1.SelectedItems[0].Tag.ToString()) != 1))
            {
                this.buttonItem2_Click(null, null);
            }
        }

        private void listViewEx1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
        }

        private void listViewEx1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection, both Edit and Delete are disabled.
            if (this.listViewEx1.SelectedItems.Count <= 0)
            {
                this.buttonItem2.Enabled = false;
                this.buttonItem3.Enabled = false;
            }
            else if (this.listViewEx1.SelectedItems[0].Tag.ToString().Equals("1"))
            {
                // Edit stays off in the group view. In the user view it is on only for the current
                // user's own row or for user 1. Example: user 7 on row Name "7" gets Edit; on row
                // "3" it does not.
                if (((UserInfo.UserID.ToString() != this.listViewEx1.SelectedItems[0].Name.ToString()) && (UserInfo.UserID != 1)) || (this.pIndex == 0))
                {
                    this.buttonItem2.Enabled = false;
                }
                else
                {
                    this.buttonItem2.Enabled = true;
                }
                // Name "1" is group 1 or operator 1, and Delete is disabled for it.
                if (this.listViewEx1.SelectedItems[0].Name == "1")
                {
                    this.buttonItem3.Enabled = false;
                }
                else
                {
                    this.buttonItem3.Enabled = true;
                }
            }
            else if (UserInfo.UserID == 1)
            {
                this.buttonItem3.Enabled = true;
                this.buttonItem2.Enabled = true;
            }
            else
            {
                this.buttonItem3.Enabled = false;
                // Other users cannot delete here. Edit is enabled only when the row's Name equals
                // their own ID.
                this.buttonItem2.Enabled = UserInfo.UserID.ToString().Equals(this.listViewEx1.SelectedItems[0].Name);
            }
        }

        private void LoadInterface()
        {
            this.Text = cStr.GetStr("ManageGroup", "Title", "User Group Manage");
            // Nodes are added in a fixed order so that their indices match the cases in
            // advTree1_NodeClick.
            this.advTree1.Nodes.Clear();
            Node node = new Node();
            node.Text = cStr.GetStr("ManageGroup", "Group", "User Group");
            this.advTree1.Nodes.Add(node);
            node = new Node();
            node.Text = cStr.GetStr("ManageGroup", "Users", "User");
            this.advTree1.Nodes.Add(node);
            string[] ary = cStr.GetStr("ManageGroup", "GroupList", "User Group,Description").Split(new char[] { ',' });
            // A caption list that splits into too few parts is replaced by the built-in one. This
            // keeps every later index within range.
            if (ary.Length <= 1)
            {
                ary = "User Group,Description".Split(new char[] { ',' });
            }
            this.ListHeader[0] = ary;
            ary = cStr.GetStr("ManageGroup", "UserList", "User,Group,Description").Split(new char[] { ',' });
            if (ary.Length <= 2)
            {
                ary = "User,Group,Description".Split(new char[] { ',' });
            }
            this.ListHeader[1] = ary;
            ary = cStr.GetStr("ManageGroup", "GroupWidth", "0.2,0.8").Split(new char[] { ',' });
            if (ary.Length <= 1)
            {
                ary = "0.2,0.8".Split(new char[] { ',' });
            }
            // Each width is parsed with a fallback value. Example: "0.2,0.8" gives fractions 0.2
            // and 0.8, so later widths are 20% and 80% of the list width.
            double[] numArray = new double[] { cStr.ToDouble(ary[0], 0.2), cStr.ToDouble(ary[1], 0.8) };
            this.HeadWidth[0] = numArray;
            ary = cStr.GetStr("ManageGroup", "UserWidth", "0.2,0.2,0.6").Split(new char[] { ',' });
            if (ary.Length <= 2)
            {
                ary = "0.2,0.2,0.6".Split(new char[] { ',' });
            }
            numArray = new double[] { cStr.ToDouble(ary[0], 0.2), cStr.ToDouble(ary[1], 0.2), cStr.ToDouble(ary[2], 0.2) };
            this.HeadWidth[1] = numArray;
            // The group columns and captions are applied now because the form opens in the group
            // view.
            this.SwitchListHeader(this.ListHeader[0], this.HeadWidth[0]);
            ary = cStr.GetStr("ManageGroup", "Toolbar1", "New Group,Edit Group,Delete Group").Split(new char[] { ',' });
            // SwitchToolbar reads indices 0 to 2, so at least three captions are required; any
            // extra parts go unused.
            if (ary.Length < 3)
            {
                ary = "Add Group,Edit Group,Delete Group".Split(new char[] { ',' });
            }
            this.ToolbarText[0] = ary;
            ary = cStr.GetStr("ManageGroup", "Toolbar2", "New User,Edit User,Delete User").Split(new char[] { ',' });
            if (ary.Length < 3)
            {
                ary = "New User,Edit User,Delete User".Split(new char[] { ',' });
            }
            this.ToolbarText[1] = ary;
            this.SwitchToolbar(0);
        }

        /// <summary>
        /// Reads every row of ManageGroup. The list is cleared only after Fill succeeds, so a
        /// failed query shows the error and keeps the old rows.
        /// </summary>
        private void LoadManageGroup()
        {
            try
            {
                OleDbCommand command = new OleDbCommand("Select * from ManageGroup", this.cnn);
                DataSet dataSet = new DataSet();
                OleDbDataAdapter adapter = new OleDbDataAdapter();
                adapter.SelectCommand = command;
                adapter.Fill(dataSet);
                this.listViewEx1.Items.Clear();
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    ListViewItem item = this.listViewEx1.Items.Add(row["ManageGroupName"].ToString());
                    // Tag keeps the raw ID value and Name keeps its text. Permission checks
                    // compare Name against the user's ID, and the other methods parse Tag as the
                    // group ID.
                    item.Tag = row["ManageGroupID"];
                    item.Name = row["ManageGroupID"].ToString();
                    item.SubItems.Add(row["Description"].ToString());
                }
                dataSet.Dispose();
                adapter.Dispose();
                command.Dispose();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        private void LoadUsers()
        {
            try
            {
                // The left join keeps operators that have no matching group; their group column
                // shows an empty string.
                OleDbCommand command = new OleDbCommand("select * from operator left join managegroup on managegroup.managegroupid=operator.managegroupid", this.cnn);
                DataSet dataSet = new DataSet();
                OleDbDataAdapter adapter = new OleDbDataAdapter();
                adapter.SelectCommand = command;
                adapter.Fill(dataSet);
                this.listViewEx1.Items.Clear();
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    ListViewItem item = this.listViewEx1.Items.Add(row["Name"].ToString());
                    // In this view, Tag is the operator's group ID and Name is the operator ID.
                    // EditUser and RemoveOperator parse both as integers.
                    item.Tag = row["ManageGroupID"].ToString();
                    item.Name = row["ID"].ToString();
                    item.SubItems.Add(row["ManageGroupName"].ToString());
                    item.SubItems.Add(row["Mark"].ToString());
                }
                dataSet.Dispose();
                adapter.Dispose();
                command.Dispose();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        private void ManageGroup_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes the connection only if it is open, then disposes it. cnn cannot be used again
            // after the form closes.
            if (this.cnn.State == ConnectionState.Open)
            {
                this.cnn.Close();
            }
            this.cnn.Dispose();
        }

        private void ManageGroup_Load(object sender, EventArgs e)
        {
            // The order matters: captions and columns must exist before rows are added, and the
            // connection must be set before the first query.
            this.LoadInterface();
            this.InitCnn();
            this.LoadManageGroup();
        }

        private void RemoveGroup()
        {
            // Only user 1 may remove groups. Without a selection the method does nothing.
            if (UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else if (this.listViewEx1.SelectedItems.Count > 0)
            {
                // Group 1 is refused before any confirmation is shown.
                if (int.Parse(this.listViewEx1.SelectedItems[0].Tag.ToString()) == 1)
                {
                    MessageBox.Show(cStr.ParamStr(cStr.GetStr("ManageGroup", "RemoveSystemGroup", "Group #1 is the system group, can not be removed!"), new string[] { this.listViewEx1.SelectedItems[0].Text }), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else if (MessageBox.Show(cStr.ParamStr(cStr.GetStr("ManageGroup", "RemoveGroup", "Are you sure to remove the group #1 ?\\n Removed the group, all the operators in this group will be removed, and can not be restored."), new string[] { this.listViewEx1.SelectedItems[0].Text }), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    try
                    {
                        // Deletes run in order: Manage rows, then the group's operators, then the
                        // group row. Each statement runs on its own, so if one throws, the earlier
                        // deletes stay applied and the list row is kept.
                        int num = int.Parse(this.listViewEx1.SelectedItems[0].Tag.ToString());
                        OleDbCommand command = new OleDbCommand();
                        command.CommandText = "Delete From Manage Where ManageGroupID=" + num;
                        command.Connection = this.cnn;
                        command.ExecuteNonQuery();
                        command.CommandText = "Delete From Operator Where ManageGroupID=" + num;
                        command.ExecuteNonQuery();
                        command.CommandText = "Delete From ManageGroup Where ManageGroupID=" + num;
                        command.ExecuteNonQuery();
                        command.Dispose();
                        // The row is removed locally instead of reloading the list.
                        this.listViewEx1.Items.Remove(this.listViewEx1.SelectedItems[0]);
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(exception.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
        }

        private void RemoveOperator()
        {
            if (!UserInfo.UserRight.AddUser && (UserInfo.UserID != 1))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                if (this.listViewEx1.SelectedItems.Count > 0)
                {
                    // Operator 1 cannot be removed, whoever asks.
                    if (int.Parse(this.listViewEx1.SelectedItems[0].Name) == 1)
                    {
                        MessageBox.Show(cStr.ParamStr(cStr.GetStr("ManageGroup", "RemoveSystemOperator", "#1 is the system user, can not be removed."), new string[] { this.listViewEx1.SelectedItems[0].Text }), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else if (this.listViewEx1.SelectedItems[0].Name == UserInfo.UserID.ToString())
                    {
                        MessageBox.Show(cStr.GetStr("ManageGroup", "DeleteSelf", "Sorry, you cann't remove youself!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else if (MessageBox.Show(cStr.ParamStr(cStr.GetStr("ManageGroup", "RemoveUser", "Are you sure to remove the user #1 ?"), new string[] { this.listViewEx1.SelectedItems[0].Text }), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
                    {
                        OleDbCommand command = new OleDbCommand();
                        command.Connection = this.cnn;
                        try
                        {
                            // The ID is parsed to an int before it is put into the statement, so a
                            // non-numeric Name throws into the catch.
                            command.CommandText = "Delete From Operator Where ID=" + int.Parse(this.listViewEx1.SelectedItems[0].Name);
                            command.ExecuteNonQuery();
                            // The row is removed only after the delete succeeds. The command is
                            // disposed on both paths.
                            this.listViewEx1.Items.Remove(this.listViewEx1.SelectedItems[0]);
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        command.Dispose();
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer components only when called from Dispose(), not from the
            // finalizer.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void EditGroup()
        {
            if (this.listViewEx1.SelectedItems.Count > 0)
            {
                ManageGroupEditor editor = new ManageGroupEditor();
                string s = this.listViewEx1.SelectedItems[0].Tag.ToString();
                // The row index is saved so the same position can be selected again after the
                // reload.
                int index = this.listViewEx1.SelectedItems[0].Index;
                editor.iGroupID = int.Parse(s);
                editor.sName = this.listViewEx1.SelectedItems[0].Text;
                // SubItems[1] is the description column of the group view.
                editor.sDesc = this.listViewEx1.SelectedItems[0].SubItems[1].Text;
                DialogResult result = editor.ShowDialog();
                if (result == DialogResult.OK)
                {
                    this.LoadManageGroup();
                }
                // Reselecting raises SelectedIndexChanged, so the buttons are refreshed for the
                // restored row.
                if (this.listViewEx1.Items[index] != null)
                {
                    this.listViewEx1.Items[index].Selected = true;
                }
            }
        }

        private void EditUser()
        {
            if (this.listViewEx1.SelectedItems.Count > 0)
            {
                // A user other than 1 who lacks AddUser may edit only their own row.
                if (((UserInfo.UserID != 1) && !UserInfo.UserRight.AddUser) && (UserInfo.UserID.ToString() != this.listViewEx1.SelectedItems[0].Name.ToString()))
                {
                    MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                if (this.listViewEx1.SelectedItems != null)
                {
                    // Name supplies the operator ID and Tag supplies the group ID for the editor.
                    int num = int.Parse(this.listViewEx1.SelectedItems[0].Name.ToString());
                    int num2 = int.Parse(this.listViewEx1.SelectedItems[0].Tag.ToString());
                    DialogResult result = new UserEditor { iUserID = num, iGroupID = num2, sName = this.listViewEx1.SelectedItems[0].Text }.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        this.LoadUsers();
                    }
                }
            }
        }

        /// <summary>
        /// Designer layout. The button and column captions set here are replaced at load by
        /// SwitchToolbar and SwitchListHeader, and LoadInterface clears node1 from the tree.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageGroup));
            this.ribbonBar1 = new DevComponents.DotNetBar.RibbonBar();
            this.buttonItem1 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem2 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem3 = new DevComponents.DotNetBar.ButtonItem();
            this.advTree1 = new DevComponents.AdvTree.AdvTree();
            this.node1 = new DevComponents.AdvTree.Node();
            this.nodeConnector1 = new DevComponents.AdvTree.NodeConnector();
            this.elementStyle1 = new DevComponents.DotNetBar.ElementStyle();
            this.expandableSplitter1 = new DevComponents.DotNetBar.ExpandableSplitter();
            this.listViewEx1 = new DevComponents.DotNetBar.Controls.ListViewEx();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.advTree1)).BeginInit();
            this.SuspendLayout();
            // ribbonBar1
            this.ribbonBar1.AutoOverflowEnabled = true;
            this.ribbonBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ribbonBar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem1,
            this.buttonItem2,
            this.buttonItem3});
            this.ribbonBar1.Location = new System.Drawing.Point(0, 0);
            this.ribbonBar1.MinimumSize = new System.Drawing.Size(0, 30);
            this.ribbonBar1.Name = "ribbonBar1";
            this.ribbonBar1.Size = new System.Drawing.Size(710, 30);
            this.ribbonBar1.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.ribbonBar1.TabIndex = 0;
            this.ribbonBar1.TitleVisible = false;
            // buttonItem1
            this.buttonItem1.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonItem1.ImageIndex = 0;
            this.buttonItem1.ImagePaddingHorizontal = 8;
            this.buttonItem1.Name = "buttonItem1";
            this.buttonItem1.SubItemsExpandWidth = 14;
            this.buttonItem1.Text = "添加组";
            this.buttonItem1.Click += new System.EventHandler(this.buttonItem1_Click);
            // buttonItem2
            this.buttonItem2.ImageIndex = 1;
            this.buttonItem2.ImagePaddingHorizontal = 8;
            this.buttonItem2.Name = "buttonItem2";
            this.buttonItem2.SubItemsExpandWidth = 14;
            this.buttonItem2.Text = "编辑组";
            this.buttonItem2.Click += new System.EventHandler(this.buttonItem2_Click);
            // buttonItem3
            this.buttonItem3.ImageIndex = 2;
            this.buttonItem3.ImagePaddingHorizontal = 8;
            this.buttonItem3.Name = "buttonItem3";
            this.buttonItem3.SubItemsExpandWidth = 14;
            this.buttonItem3.Text = "删除组";
            this.buttonItem3.Click += new System.EventHandler(this.buttonItem3_Click);
            // advTree1
            this.advTree1.AccessibleRole = System.Windows.Forms.AccessibleRole.Outline;
            this.advTree1.AllowDrop = true;
            this.advTree1.BackColor = System.Drawing.SystemColors.Window;
            this.advTree1.BackgroundStyle.Class = "TreeBorderKey";
            this.advTree1.Dock = System.Windows.Forms.DockStyle.Left;
            this.advTree1.Location = new System.Drawing.Point(0, 30);
            this.advTree1.Name = "advTree1";
            this.advTree1.Nodes.AddRange(new DevComponents.AdvTree.Node[] {
            this.node1});
            this.advTree1.NodesConnector = this.nodeConnector1;
            this.advTree1.NodeStyle = this.elementStyle1;
            this.advTree1.PathSeparator = ";";
            this.advTree1.Size = new System.Drawing.Size(202, 534);
            this.advTree1.Styles.Add(this.elementStyle1);
            this.advTree1.TabIndex = 1;
            this.advTree1.Text = "advTree1";
            this.advTree1.NodeClick += new DevComponents.AdvTree.TreeNodeMouseEventHandler(this.advTree1_NodeClick);
            this.advTree1.Click += new System.EventHandler(this.advTree1_Click);
            // node1
            this.node1.Expanded = true;
            this.node1.Name = "node1";
            this.node1.Text = "node1";
            // nodeConnector1
            this.nodeConnector1.LineColor = System.Drawing.SystemColors.ControlText;
            // elementStyle1
            this.elementStyle1.Name = "elementStyle1";
            this.elementStyle1.TextColor = System.Drawing.SystemColors.ControlText;
            // expandableSplitter1
            this.expandableSplitter1.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
            this.expandableSplitter1.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter1.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.expandableSplitter1.ExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
            this.expandableSplitter1.ExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter1.ExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitter1.ExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter1.GripDarkColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitter1.GripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter1.GripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(237)))), ((int)(((byte)(254)))));
            this.expandableSplitter1.GripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitter1.HotBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(254)))), ((int)(((byte)(142)))), ((int)(((byte)(75)))));
            this.expandableSplitter1.HotBackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(207)))), ((int)(((byte)(139)))));
            this.expandableSplitter1.HotBackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.expandableSplitter1.HotBackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.expandableSplitter1.HotExpandFillColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
            this.expandableSplitter1.HotExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter1.HotExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitter1.HotExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter1.HotGripDarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(45)))), ((int)(((byte)(150)))));
            this.expandableSplitter1.HotGripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter1.HotGripLightColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(237)))), ((int)(((byte)(254)))));
            this.expandableSplitter1.HotGripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitter1.Location = new System.Drawing.Point(202, 30);
            this.expandableSplitter1.Name = "expandableSplitter1";
            this.expandableSplitter1.Size = new System.Drawing.Size(3, 534);
            this.expandableSplitter1.TabIndex = 2;
            this.expandableSplitter1.TabStop = false;
            // listViewEx1
            this.listViewEx1.Border.Class = "ListViewBorder";
            this.listViewEx1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listViewEx1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewEx1.FullRowSelect = true;
            this.listViewEx1.Location = new System.Drawing.Point(205, 30);
            this.listViewEx1.Name = "listViewEx1";
            this.listViewEx1.Size = new System.Drawing.Size(505, 534);
            this.listViewEx1.TabIndex = 3;
            this.listViewEx1.UseCompatibleStateImageBehavior = false;
            this.listViewEx1.View = System.Windows.Forms.View.Details;
            this.listViewEx1.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewEx1_ItemSelectionChanged);
            this.listViewEx1.SelectedIndexChanged += new System.EventHandler(this.listViewEx1_SelectedIndexChanged);
            this.listViewEx1.DoubleClick += new System.EventHandler(this.listViewEx1_DoubleClick);
            // columnHeader1
            this.columnHeader1.Text = "用户组";
            this.columnHeader1.Width = 173;
            // columnHeader2
            this.columnHeader2.Text = "描述";
            this.columnHeader2.Width = 418;
            // imageList1
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "ManageGroup.ico");
            this.imageList1.Images.SetKeyName(1, "EditGroup.ico");
            this.imageList1.Images.SetKeyName(2, "Delete.ico");
            // ManageGroup
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(710, 564);
            this.Controls.Add(this.listViewEx1);
            this.Controls.Add(this.expandableSplitter1);
            this.Controls.Add(this.advTree1);
            this.Controls.Add(this.ribbonBar1);
            this.DoubleBuffered = true;
            this.Name = "ManageGroup";
            this.Text = "ManageGroup";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ManageGroup_FormClosing);
            this.Load += new System.EventHandler(this.ManageGroup_Load);
            ((System.ComponentModel.ISupportInitialize)(this.advTree1)).EndInit();
            this.ResumeLayout(false);
        }

        private void SwitchListHeader(string[] ary, double[] wd)
        {
            // wd must have at least as many entries as ary. Widths are computed from the list
            // width at the time of the call, so later resizing does not rescale them.
            this.listViewEx1.Columns.Clear();
            for (int i = 0; i < ary.Length; i++)
            {
                this.listViewEx1.Columns.Add(ary[i]);
                if (wd[i] < 1.0)
                {
                    // Example: a list 505 pixels wide with a width of 0.2 gives a column of 101
                    // pixels, while a value of 150 gives exactly 150 pixels.
                    this.listViewEx1.Columns[i].Width = (int)(this.listViewEx1.Width * wd[i]);
                }
                else
                {
                    this.listViewEx1.Columns[i].Width = (int)wd[i];
                }
            }
        }

        private void SwitchToolbar(int Index)
        {
            // Items 0 to 2 are buttonItem1 to buttonItem3, in the order InitializeComponent adds
            // them. Index must be 0 or 1.
            for (int i = 0; i < 3; i++)
            {
                this.ribbonBar1.Items[i].Text = this.ToolbarText[Index][i];
            }
            // Relayout lets the bar size itself to the new caption widths.
            this.ribbonBar1.RecalcLayout();
        }
    }
}
