/*
 * Manages employees and patrol teams stored in an OLE DB database through one Windows form. The
 * constructor opens the connection field cnn, which the query methods reuse until FormClosing
 * closes and disposes it. On load the PatrolTeam table becomes a tree under a root node named "0".
 * Clicking a team fills listView1 with its members and listView2 with active users outside it. The
 * group buttons insert or delete PatrolTeamMember rows and renumber Orders. Button state comes
 * from two shared flags, and ListViewIndex records which list last had focus, which picks the
 * target of the edit, remove and group actions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;
using DevComponents.DotNetBar;
namespace CardReader
{
    public class EmployeeManage : Office2007Form
    {
        private DevComponents.AdvTree.NodeConnector nodeConnector1;
        private DevComponents.DotNetBar.ElementStyle elementStyle1;
        private DevComponents.AdvTree.Node node1;
        /// <summary>
        /// Single connection shared by every query in the form. The commands in this class attach
        /// it without opening it, so it must already be open, as the constructor leaves it on
        /// success.
        /// </summary>
        private System.Data.OleDb.OleDbConnection cnn = new System.Data.OleDb.OleDbConnection();
        /// <summary>
        /// Section key passed to cStr.GetStr so that each localized string of this form is looked
        /// up under one name, with the English default used as fallback.
        /// </summary>
        private const string mName = "EmployeeManage";
        /// <summary>
        /// Start index for the next prefix search in listView1; -1 means the last search found
        /// nothing, and SearchListItem turns it back into 0 so the following search restarts from
        /// the top.
        /// </summary>
        int FindIndex = 0;
        /// <summary>
        /// 0 when listView2 (users outside the team) last got focus, 1 when listView1 (team
        /// members) did; buttonX2, buttonX3 and buttonItem8 branch on it. Starts at 0.
        /// </summary>
        private int ListViewIndex;
        /// <summary>
        /// True when the list that last reported a change has at least one selected item; the group
        /// buttons are enabled only when this and bNodeEnabled are both true.
        /// </summary>
        private bool bCanEnabled = false;
        /// <summary>
        /// True only while a team node other than the root "0" is selected, set in
        /// advTree1_NodeClick.
        /// </summary>
        private bool bNodeEnabled = false;
        private bool bSelectList1, bSelectList2;

        /// <summary>
        /// Container disposed by Dispose only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevComponents.DotNetBar.Ribbon.RibbonClientPanel ribbonClientPanel1;
        private DevComponents.DotNetBar.ButtonX buttonX4;
        private DevComponents.DotNetBar.ButtonX buttonX3;
        private DevComponents.DotNetBar.ButtonX buttonX2;
        private DevComponents.DotNetBar.ButtonX buttonX1;
        private DevComponents.DotNetBar.ButtonX buttonX5;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox textBox1;
        private DevComponents.DotNetBar.ButtonX buttonX6;
        private System.Windows.Forms.Label label1;
        private DevComponents.DotNetBar.RibbonBar ribbonBar1;
        private DevComponents.DotNetBar.ButtonItem buttonItem1;
        private DevComponents.DotNetBar.ButtonItem buttonItem2;
        private DevComponents.DotNetBar.ButtonItem buttonItem3;
        private DevComponents.DotNetBar.LabelItem labelItem1;
        private DevComponents.DotNetBar.ButtonItem buttonItem4;
        private DevComponents.DotNetBar.ButtonItem EditTeam;
        private DevComponents.DotNetBar.ButtonItem buttonItem6;
        private DevComponents.DotNetBar.ButtonItem buttonItem7;
        private DevComponents.DotNetBar.TextBoxItem textBoxItem1;
        private DevComponents.DotNetBar.ButtonItem buttonItem5;
        private System.Windows.Forms.Panel panel3;
        private DevComponents.AdvTree.AdvTree advTree1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel1;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter2;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel2;
        private DevComponents.DotNetBar.ButtonItem buttonItem8;
        private DevComponents.DotNetBar.ContextMenuBar contextMenuBar1;
        private DevComponents.DotNetBar.ButtonItem mnuTeam;
        private DevComponents.DotNetBar.ButtonItem buttonItem10;
        private DevComponents.DotNetBar.ButtonItem buttonItem11;
        private DevComponents.DotNetBar.ButtonItem buttonItem12;
        private DevComponents.DotNetBar.ButtonItem buttonItem15;
        private DevComponents.DotNetBar.ButtonItem buttonItem13;
        private DevComponents.DotNetBar.ButtonItem buttonItem9;
        private DevComponents.DotNetBar.ButtonItem buttonItem14;
        private DevComponents.DotNetBar.ButtonItem buttonItem25;
        private DevComponents.DotNetBar.ButtonItem buttonItem16;
        private DevComponents.DotNetBar.ButtonItem buttonItem17;
        private DevComponents.DotNetBar.ButtonItem buttonItem18;
        private DevComponents.DotNetBar.ButtonItem buttonItem19;
        private DevComponents.DotNetBar.ButtonItem buttonItem20;
        private DevComponents.DotNetBar.ButtonItem buttonItem21;
        private DevComponents.DotNetBar.ButtonItem buttonItem22;
        private DevComponents.DotNetBar.ButtonItem buttonItem24;
        private DevComponents.DotNetBar.ButtonItem buttonItem26;
        private DevComponents.DotNetBar.ButtonItem buttonItem23;
        private DevComponents.DotNetBar.PanelEx panelEx6;
        private DevComponents.DotNetBar.PanelEx panelEx1;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private System.Windows.Forms.ColumnHeader columnHeader12;
        private System.Windows.Forms.ColumnHeader columnHeader13;
        private System.Windows.Forms.ColumnHeader columnHeader14;
        private System.Windows.Forms.ColumnHeader columnHeader15;
        private System.Windows.Forms.ListView listView2;
        private System.Windows.Forms.ColumnHeader columnHeader16;
        private System.Windows.Forms.ColumnHeader columnHeader17;
        private System.Windows.Forms.ColumnHeader columnHeader18;
        private System.Windows.Forms.ColumnHeader columnHeader19;

        /// <summary>
        /// InitializeComponent runs first so that the controls exist before the Load handler fills
        /// them. If opening the connection fails, the error is shown and the form still opens;
        /// later queries then fail against the closed connection.
        /// </summary>
        public EmployeeManage()
        {
            this.InitializeComponent();
            CConnection cc = new CConnection(Application.StartupPath);
            try
            {
                cnn.ConnectionString = cc.getConnection();
                cnn.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Closes the connection only if it is open, then disposes it in every case, so the form
        /// owns the connection for its whole lifetime.
        /// </summary>
        private void UserManage_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            cnn.Dispose();
        }

        /// <summary>
        /// The tree is built first, then listView2 is filled for team id 0, then the localized
        /// texts overwrite the designer texts. Finally, the team buttons are disabled for any user
        /// who is neither user ID 1 nor holds the SetTeam right.
        /// </summary>
        private void UserManage_Load(object sender, EventArgs e)
        {
            LoadPatrolTeam();
            LoadUsers(0);
            LoadInterface();
            if (UserInfo.UserID != 1 && !UserInfo.UserRight.SetTeam)
            {
                buttonItem4.Enabled = false;
                buttonItem6.Enabled = false;
                EditTeam.Enabled = false;
            }

        }

        /// <summary>
        /// Reads the whole PatrolTeam table at once and builds the tree in memory from it, so
        /// BindTreeData can filter rows without further queries. The command, the DataSet and the
        /// adapter are disposed whether or not the fill failed.
        /// </summary>
        private void LoadPatrolTeam()
        {
            string CommandStr = "Select * from PatrolTeam";
            OleDbCommand cmm = new OleDbCommand();
            OleDbDataAdapter dAdapter = new OleDbDataAdapter();
            DataSet ds = new DataSet();
            try
            {
                cmm.CommandText = CommandStr;
                cmm.Connection = cnn;
                dAdapter.SelectCommand = cmm;
                dAdapter.Fill(ds);

                advTree1.Nodes.Clear();
                DevComponents.AdvTree.Node nod = new DevComponents.AdvTree.Node();
                // The root is a synthetic node named "0". It matches ParentID 0 of top-level
                // teams, and other handlers test for this name to refuse renaming, deleting or
                // assigning members to it.
                nod.Name = "0";
                nod.Text = cStr.GetStr("Global", "TeamRoot", "All Teams");
                advTree1.Nodes.Add(nod);
                BindTreeData(0, nod, ds.Tables[0]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmm.Dispose();
            ds.Dispose();
            dAdapter.Dispose();
        }

        /// <summary>
        /// Depth-first build: selects the rows whose ParentID equals the given id, adds one node
        /// per row under ParentNod, and recurses only into nodes that have children. Example: rows
        /// (1,A,0), (2,B,1) and (3,C,0) give root → A → B and root → C.
        /// </summary>
        private void BindTreeData(int ParentID, DevComponents.AdvTree.Node ParentNod, DataTable dt)
        {
            DataRow[] drs = dt.Select("ParentID=" + ParentID);
            DevComponents.AdvTree.Node nod;
            // One red style is shared by all nodes in this call. advTree1_NodeClick treats a red
            // TextColor as "no access" and clears the lists instead of loading them.
            DevComponents.DotNetBar.ElementStyle eStyle = new ElementStyle();
            eStyle.TextColor = Color.Red;
            foreach (DataRow dr in drs)
            {
                nod = new DevComponents.AdvTree.Node();
                nod.Name = dr["TeamID"].ToString();
                nod.Text = dr["TeamName"].ToString();
                // A team is marked when its TeamID is not in UserInfo.TeamPermit, unless the
                // current user is user ID 1, for whom no node is marked.
                if (UserInfo.TeamPermit.IndexOf(dr["TeamID"].ToString()) < 0 && UserInfo.UserID != 1)
                {
                    nod.Style = eStyle;
                }
                ParentNod.Nodes.Add(nod);
                ParentNod.Expand();
                // The node Name holds the TeamID, so the same Select filter finds this team's
                // children; the recursion happens only when there is at least one child.
                if (dt.Select("ParentID=" + nod.Name).Length > 0)
                {
                    BindTreeData(Int32.Parse(nod.Name), nod, dt);
                }
            }
        }

        /// <summary>
        /// Replaces the designer texts with strings from the mName section, each with an English
        /// default used when no localized value exists.
        /// </summary>
        private void LoadInterface()
        {
            this.Text = cStr.GetStr(mName, "Title", "Employee Manage");
            buttonX1.Text = cStr.GetStr(mName, "NewUser", "New Employee");
            buttonX1.Tooltip = cStr.GetStr(mName, "NewUserTip", "Add a new employee");
            buttonX2.Text = cStr.GetStr(mName, "EditUser", "Edit Employee");
            buttonX2.Tooltip = cStr.GetStr(mName, "EditUserTip", "Change the information of an employee.");
            buttonX3.Text = cStr.GetStr(mName, "RemoveUser", "Remove Employee");
            buttonX3.Tooltip = cStr.GetStr(mName, "RemoveUserTip", "Remove an employee, the card that occupied by the employee will free to use agin");
            buttonX4.Text = cStr.GetStr(mName, "ChangeUser", "Change Employee");
            buttonX4.Tooltip = cStr.GetStr(mName, "ChangeUserTip", "This function for someone has been fire, dimission or level job. And his card for the new employee.");


            // The column headers come from one newline-separated string. If fewer than five parts
            // come back, the full English list is used instead, which guarantees at least the four
            // entries that listView2 needs below.
            string[] strHeard = cStr.GetStr(mName, "ListHeard", "Index\nName\nCard ID\nFinger Count\nPatrol Team\nComments").Split('\n');
            if (strHeard.Length < 5)
            {
                string tmpStr = "Index\nName\nCard ID\nFinger Count\nPatrol Team\nComments";
                strHeard = tmpStr.Split('\n');
            }
            int j = 0;
            // The loop stops at the shorter of the header list and the column count, so
            // listView1's five columns take the first five names and the sixth name is not used.
            for (j = 0; j < strHeard.Length && j < listView1.Columns.Count; j++)
            {
                listView1.Columns[j].Text = strHeard[j];
            }
            // listView2 has four columns and always takes the first four header names.
            for (j = 0; j < 4; j++)
            {
                listView2.Columns[j].Text = strHeard[j];
            }

            label1.Text = cStr.GetStr(mName, "FindCond", "Search key words");
            buttonX6.Text = cStr.GetStr(mName, "Search", "&Search");

            expandablePanel1.TitleText = cStr.GetStr(mName, "NoneGroup", "Non-group Employees");
            expandablePanel2.TitleText = cStr.GetStr(mName, "GroupMemberTitle", "Group Member");
            label2.Text = cStr.GetStr(mName, "FingerList", "Fingermark List:");

            buttonItem4.Text = cStr.GetStr(mName, "NewTeam", "New Team");
            EditTeam.Text = cStr.GetStr(mName, "Rename", "Rename");
            buttonItem6.Text = cStr.GetStr(mName, "Remove", "Remove Team");

            buttonItem1.Text = cStr.GetStr(mName, "NewInspector", "New Inspector");
            buttonItem2.Text = cStr.GetStr(mName, "EditInspector", "Edit Inspector");
            buttonItem3.Text = cStr.GetStr(mName, "RemoveInspector", "Remove Inspector");

            buttonItem8.Text = cStr.GetStr(mName, "SetToTeam", "Set To Team");
            
        }

        /// <summary>
        /// The string overload fills listView2 when TeamID is "0" and listView1 otherwise, but it
        /// always clears listView1 first. The query joins memberships to users and teams and
        /// left-joins FingerData so that users without fingerprints still appear with a count of 0.
        /// It keeps non-removed users with UserID above 1 and orders them by Users.Orders.
        /// </summary>
        private void LoadUsers(string TeamID)
        {
            OleDbCommand cmm = new OleDbCommand();
            OleDbDataAdapter dAdapter = new OleDbDataAdapter();
            DataSet ds = new DataSet();
            ListViewItem itm = null;
            int i = 1;
            listView1.Items.Clear();
            ListView lvx;
            if (TeamID == "0")
            {
                lvx = listView2;
            }
            else
            {
                lvx = listView1;
            }
            lvx.Items.Clear();
            try
            {
                // The team id is placed directly in the HAVING clause, so TeamID must hold a
                // numeric id. Inner joins mean a row appears only when a membership, its user and
                // its PatrolTeam row all exist.
                cmm.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, Users.Remark, Users.Orders, COUNT(FingerData.FingerListID) AS FingerCount, PatrolTeam.TeamName, PatrolTeamMember.PatrolTeamID TeamID FROM PatrolTeamMember INNER JOIN Users ON PatrolTeamMember.MemberID = Users.UserID INNER JOIN PatrolTeam ON PatrolTeamMember.PatrolTeamID = PatrolTeam.TeamID LEFT OUTER JOIN FingerData ON Users.UserID = FingerData.UserID WHERE (Users.Removed = 0) GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.TeamID, Users.Remark, Users.Removed, Users.Orders, PatrolTeamMember.PatrolTeamID, PatrolTeam.TeamName HAVING (Users.UserID > 1) AND (Users.Removed = 0) AND (PatrolTeamMember.PatrolTeamID = " + TeamID + ") ORDER BY Orders";
                cmm.Connection = cnn;
                dAdapter.SelectCommand = cmm;
                dAdapter.Fill(ds);

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    itm = new ListViewItem();
                    // Name carries the UserID that the edit, remove and group handlers read back.
                    // Text is a running display index from 1, and Tag holds the team id read by
                    // buttonX4_Click.
                    itm.Name = dr["UserID"].ToString();
                    itm.Text = i.ToString();
                    itm.Tag = dr["TeamID"].ToString();
                    itm.SubItems.Add(dr["UserName"].ToString());
                    itm.SubItems.Add(dr["CardID"].ToString());
                    itm.SubItems.Add(dr["FingerCount"].ToString());
                    itm.SubItems.Add(dr["TeamName"].ToString());
                    itm.SubItems.Add(dr["Remark"].ToString());
                    itm.Selected = false;
                    lvx.Items.Add(itm);
                    i++;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            dAdapter.Dispose();
            cmm.Dispose();
        }

        /// <summary>
        /// The integer overload uses the same target choice and columns as the string overload, but
        /// it orders by the member's position in PatrolTeamMember.Orders, and it clears only the
        /// target list. Team 0 fills listView2; any other id fills listView1.
        /// </summary>
        internal void LoadUsers(int TeamID)
        {
            OleDbCommand cmm = new OleDbCommand();
            OleDbDataAdapter dAdapter = new OleDbDataAdapter();
            DataSet ds = new DataSet();
            ListViewItem itm = null;
            int i = 1;
            ListView lvx;
            if (TeamID == 0)
            {
                lvx = listView2;
            }
            else
            {
                lvx = listView1;
            }
            lvx.Items.Clear();
            try
            {
                cmm.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, Users.Remark, PatrolTeamMember.Orders, COUNT(FingerData.FingerListID) AS FingerCount, PatrolTeam.TeamName, PatrolTeamMember.PatrolTeamID TeamID FROM PatrolTeamMember INNER JOIN Users ON PatrolTeamMember.MemberID = Users.UserID INNER JOIN PatrolTeam ON PatrolTeamMember.PatrolTeamID = PatrolTeam.TeamID LEFT OUTER JOIN FingerData ON Users.UserID = FingerData.UserID WHERE (Users.Removed = 0) GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.TeamID, Users.Remark, Users.Removed, PatrolTeamMember.Orders, PatrolTeamMember.PatrolTeamID, PatrolTeam.TeamName HAVING (Users.UserID > 1) AND (Users.Removed = 0) AND (PatrolTeamMember.PatrolTeamID = " + TeamID + ") ORDER BY PatrolTeamMember.Orders";
                cmm.Connection = cnn;
                dAdapter.SelectCommand = cmm;
                dAdapter.Fill(ds);

                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    itm = new ListViewItem();
                    itm.Name = dr["UserID"].ToString();
                    itm.Text = i.ToString();
                    itm.Tag = dr["TeamID"].ToString();
                    itm.SubItems.Add(dr["UserName"].ToString());
                    itm.SubItems.Add(dr["CardID"].ToString());
                    itm.SubItems.Add(dr["FingerCount"].ToString());
                    itm.SubItems.Add(dr["TeamName"].ToString());
                    itm.SubItems.Add(dr["Remark"].ToString());
                    itm.Selected = false;
                    lvx.Items.Add(itm);
                    i++;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            lvx.Refresh();
            dAdapter.Dispose();
            cmm.Dispose();
        }

        private void listViewEx1_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e)
        {

        }

        private void listViewEx1_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {

        }



        /// <summary>
        /// Reloads only listView2, for team id 0, through the integer overload.
        /// </summary>
        private void buttonX5_Click(object sender, EventArgs e)
        {
            LoadUsers(0);

        }

        /// <summary>
        /// With no selection, it disables edit, remove and change. Otherwise it queries the
        /// FingerListID values of the first selected user and shows them in label2 as a comma list:
        /// ids 2 and 5 build " 2 5", which is trimmed and becomes "2,5".
        /// </summary>
        private void listViewEx1_SelectedIndexChanged(object sender, EventArgs e)
        {
            DevComponents.DotNetBar.Controls.ListViewEx lvx;
            lvx = (DevComponents.DotNetBar.Controls.ListViewEx)sender;
            if (lvx.SelectedIndices.Count == 0)
            {
                buttonX2.Enabled = false;
                buttonX3.Enabled = false;
                buttonX4.Enabled = false;
                bCanEnabled = false;
            }
            else
            {
                OleDbCommand cmm = new OleDbCommand();
                cmm.Connection = cnn;
                try
                {
                    cmm.CommandText = "Select FingerListID From FingerData Where UserID=" + lvx.SelectedItems[0].Name;
                    OleDbDataReader dr = cmm.ExecuteReader();
                    string st = "";
                    while (dr.Read())
                    {
                        st += " " + dr[0];
                    }
                    label2.Text = cStr.GetStr(mName, "FingerList", "Fingermark:") + st.Trim().Replace(' ', ',');
                    dr.Close(); dr.Dispose();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                cmm.Dispose();

                bCanEnabled = true;
            }
            // The group button and panelEx6 are enabled only when a list has a selection and a
            // real team node is selected.
            buttonItem8.Enabled = bCanEnabled && bNodeEnabled;
            panelEx6.Enabled = bCanEnabled && bNodeEnabled;
            buttonItem8.Refresh();
        }

        /// <summary>
        /// Highlights a selected row green and a deselected row white. It then recomputes
        /// bCanEnabled from listView1 alone and sets the employee buttons by selection size: one
        /// item enables edit, remove and change; several items enable only remove.
        /// </summary>
        private void listViewEx1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (e.IsSelected == true)
            {
                e.Item.BackColor = Color.Green;
            }
            else
            {
                e.Item.BackColor = Color.White;
            }

            bCanEnabled = listView1.SelectedItems.Count > 0;
            buttonItem8.Enabled = bCanEnabled && bNodeEnabled;
            panelEx1.Enabled = bCanEnabled && bNodeEnabled;

            int myIndex = Convert.ToInt32(e.Item.Name);
            // UserID 1 or lower is protected: when such a row becomes selected, all three employee
            // buttons are disabled.
            if (myIndex <= 1 && e.IsSelected == true)
            {
                buttonX2.Enabled = false;
                buttonX3.Enabled = false;
                buttonX4.Enabled = false;
            }
            else
            {
                if (listView1.SelectedItems.Count > 0)
                {
                    if (listView1.SelectedItems.Count == 1)
                    {
                        buttonX2.Enabled = true;
                        buttonX3.Enabled = true;
                        buttonX4.Enabled = true;
                    }
                    else
                    {
                        buttonX2.Enabled = false;
                        buttonX4.Enabled = false;
                        buttonX3.Enabled = true;
                    }
                }
                else
                {
                    buttonX2.Enabled = false;
                    buttonX3.Enabled = false;
                    buttonX4.Enabled = false;
                }
            }
        }

        private void listViewEx1_VirtualItemsSelectionRangeChanged(object sender, ListViewVirtualItemsSelectionRangeChangedEventArgs e)
        {

        }

        private void listViewEx1_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
        {

        }


        /// <summary>
        /// Removal is soft: the user row gets Removed=1 and their fingerprint rows are detached by
        /// setting UserID to 0, so the list queries, which filter on Removed = 0, no longer show
        /// them. It requires the SetTeam right, and ListViewIndex picks which list is acted on.
        /// </summary>
        private void buttonX3_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.SetTeam)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (ListViewIndex == 1)
            {
                if (listView1.SelectedItems.Count == 0)
                {
                    return;
                }
                // The question defaults to No (Button2), and its text offers buttonItem8's current
                // caption as the alternative for only leaving the group.
                if (MessageBox.Show(string.Format(cStr.GetStr(mName, "AskSetNoneGroup", "Remove member will delete all the memeber's information from system, if you just want to set to non-group , please click {0} button.\n Are you sure to remove the members you've chose?"), buttonItem8.Text), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }

                OleDbCommand cmm = new OleDbCommand();
                int myIndex = 0;
                // The loop walks the selection from last to first because Remove shrinks
                // SelectedItems; with 3 selected items it visits indexes 2, 1 and 0, and each
                // index still points at an unvisited item. The first failure shows an error and
                // stops the loop.
                for (int i = listView1.SelectedItems.Count; i > 0; i--)
                {
                    try
                    {
                        myIndex = Convert.ToInt32(listView1.SelectedItems[i - 1].Name);
                        // Users with ID 1 or lower are skipped silently and stay in the list.
                        if (myIndex > 1)
                        {
                            cmm.CommandText = "Update Users Set Removed=1 Where UserID=" + listView1.SelectedItems[i - 1].Name;
                            cmm.Connection = cnn;
                            cmm.ExecuteNonQuery();
                            cmm.CommandText = "Update FingerData Set UserID=0 Where UserID=" + listView1.SelectedItems[i - 1].Name;
                            cmm.ExecuteNonQuery();
                            listView1.SelectedItems[i - 1].Remove();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, buttonX3.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        cmm.Dispose();
                        break;
                    }
                }
                listView1.SelectedItems.Clear();
                cmm.Dispose();
            }
            else
            {
                if (listView2.SelectedItems.Count <= 0)
                {
                    return;
                }
                // In the listView2 path, one selected user with ID "1" cancels the whole removal
                // before the confirmation is shown.
                for (int j = 0; j < listView2.SelectedItems.Count; j++)
                {
                    if (listView2.SelectedItems[j].Name.Equals("1"))
                    {
                        MessageBox.Show(cStr.ParamStr(cStr.GetStr("ManageGroup", "RemoveSystemOperator", "#1 is a system user, cannot be removed"), new string[] { listView2.SelectedItems[j].SubItems[1].Text }), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }
                }
                if (MessageBox.Show(cStr.ParamStr(cStr.GetStr(mName, "AskRemove", "#1 Employee(s) has been selected. Are you sure to remove them?"), new string[] { listView2.SelectedItems.Count.ToString() }), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return;
                }

                OleDbCommand cmm = new OleDbCommand();
                cmm.Connection = cnn;
                try
                {
                    foreach (ListViewItem itm in listView2.SelectedItems)
                    {
                        cmm.CommandText = "Update Users Set Removed=1 Where UserID=" + itm.Name;
                        cmm.ExecuteNonQuery();
                        cmm.CommandText = "Update FingerData Set UserID=0 Where UserID=" + itm.Name;
                        cmm.ExecuteNonQuery();
                        itm.Remove();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                cmm.Dispose();
            }
        }

        /// <summary>
        /// Also handles buttonItem1. Access is refused only when the user lacks SetTeam, is not
        /// user ID 1, and the selected team is not in TeamPermit. EmployeeEditor opens with
        /// employee id 0 and the selected team; after OK only listView2 is reloaded.
        /// </summary>
        private void buttonX1_Click(object sender, EventArgs e)
        {
            if (advTree1.SelectedNodes.Count <= 0)
            {
                return;
            }
            if (!UserInfo.UserRight.SetTeam && (UserInfo.UserID != 1 && !UserInfo.TeamPermit.Contains(advTree1.SelectedNode.Name)))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            EmployeeEditor myForm = new EmployeeEditor();
            myForm.iEmployeeID = 0;
            myForm.pParent = this;
            myForm.iTeam = advTree1.SelectedNode.Name;
            
            DialogResult dr = myForm.ShowDialog();

            if (dr == DialogResult.OK)
            {
                LoadUsers(0);
            }
        }


        /// <summary>
        /// Also handles buttonItem2. It edits the first selected user of the list chosen by
        /// ListViewIndex. The SetTeam right is required, user "1" is never edited, and a non-root
        /// team must be in TeamPermit unless the user is ID 1.
        /// </summary>
        private void buttonX2_Click(object sender, EventArgs e)
        {
            ListView lv;
            if (ListViewIndex == 0)
            {
                lv = listView2;
            }
            else
            {
                lv = listView1;
            }
            if (lv.SelectedItems.Count == 0)
            {
                return;
            }
            if (!UserInfo.UserRight.SetTeam)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (lv.SelectedItems.Count <= 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoSelect", "Please choose a employee's information to edit."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (lv.SelectedItems[0].Name == "1")
            {
                return;
            }
            if (advTree1.SelectedNodes.Count > 0)
            {
                string st = advTree1.SelectedNode.Name;
                if (!st.Equals("0") && UserInfo.UserID != 1 && !UserInfo.TeamPermit.Contains(advTree1.SelectedNode.Name))
                {
                    MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            EmployeeEditor myForm = new EmployeeEditor();
            myForm.iEmployeeID = Int32.Parse(lv.SelectedItems[0].Name);
            myForm.sEmployeeName = lv.SelectedItems[0].SubItems[1].Text;
            myForm.sOldCardID = lv.SelectedItems[0].SubItems[2].Text;
            myForm.iListIndex = ListViewIndex;
            myForm.pParent = this;
            // The unassigned list passes team "-1"; the member list passes the selected node name.
            // After OK, the same list is reloaded: team 0 for listView2, or the selected team for
            // listView1.
            if (ListViewIndex == 0)
            {
                myForm.iTeam = "-1";
            }
            else
            {
                myForm.iTeam = advTree1.SelectedNode.Name;
            }
            DialogResult dr = myForm.ShowDialog();

            if (dr == DialogResult.OK)
            {
                if (ListViewIndex == 0)
                {
                    LoadUsers(0);
                }
                else
                {
                    LoadUsers(Convert.ToInt32(advTree1.SelectedNode.Name));
                }
            }
        }

        private void textBox1_Enter(object sender, EventArgs e)
        {
            textBox1.SelectAll();
        }

        /// <summary>
        /// FindItemWithText with includeSubItems and a prefix search starts at FindIndex and
        /// matches the item text or any subitem. A hit is selected and its index kept; a miss
        /// stores -1 so the next search starts at 0.
        /// </summary>
        private void SearchListItem(string str)
        {
            if (FindIndex == -1)
            {
                FindIndex = 0;
            }
            ListViewItem itm = listView1.FindItemWithText(str, true, FindIndex, true);
            listView1.SelectedItems.Clear();
            if (itm == null)
            {
                FindIndex = -1;
            }
            else
            {
                itm.Selected = true;
                FindIndex = itm.Index;
            }
        }

        /// <summary>
        /// Each keystroke searches again from the current FindIndex, so a longer prefix keeps the
        /// current match while it still fits. Clearing the box clears the selection and restarts at
        /// 0.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            if (textBox1.Text.Length == 0)
            {
                listView1.SelectedItems.Clear();
                FindIndex = 0;
            }
            else
            {
                SearchListItem(textBox1.Text);
            }
        }

        /// <summary>
        /// Steps past the current match before searching. With 5 items and FindIndex 4, the index
        /// becomes 5, exceeds 4, is set to -1, and SearchListItem restarts from 0, which wraps the
        /// search.
        /// </summary>
        private void buttonX6_Click(object sender, EventArgs e)
        {
            FindIndex++;
            if (FindIndex > listView1.Items.Count - 1)
            {
                FindIndex = -1;
            }
            SearchListItem(textBox1.Text);
        }

        /// <summary>
        /// Works only on exactly one selected member in listView1 other than user "1". The team id
        /// is parsed from "0" + Tag, so an empty tag gives 0 and "12" gives "012" = 12. The team
        /// name and remark are read from subitems 4 and 5.
        /// </summary>
        private void buttonX4_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count <= 0)
            {
                return;
            }
            if (listView1.SelectedItems.Count > 1)
            {
                return;
            }
            if (listView1.SelectedItems[0].Name == "1")
            {
                return;
            }
            EmployeeChange frmec = new EmployeeChange();
            ListViewItem itm = listView1.SelectedItems[0];
            frmec.iTeamID = Convert.ToInt32("0" + itm.Tag.ToString());
            frmec.iEmployeeID = Int32.Parse(itm.Name);
            frmec.sName = itm.SubItems[1].Text;
            frmec.sCardID = itm.SubItems[2].Text;
            frmec.sTeam = itm.SubItems[4].Text;
            frmec.sRemark = itm.SubItems[5].Text;
            frmec.ShowDialog();
        }

        private void advTree1_NodeClick(object sender, DevComponents.AdvTree.TreeNodeMouseEventArgs e)
        {
            // Red nodes were marked by BindTreeData as teams outside TeamPermit.
            if (e.Node.Style != null && e.Node.Style.TextColor == Color.Red)
            {
                //权限没有
                listView1.Items.Clear();
                listView2.Items.Clear();
                buttonItem1.Enabled = false;
                buttonItem2.Enabled = false;
                buttonItem3.Enabled = false;
                buttonItem5.Enabled = false;
                buttonItem7.Enabled = false;
                buttonItem8.Enabled = false;
                return;
            }
            // For an accessible node, the toolbar buttons are enabled again; the root then clears
            // bNodeEnabled so the group button stays off until a real team is chosen.
            buttonItem1.Enabled = true;
            buttonItem2.Enabled = true;
            buttonItem3.Enabled = true;
            buttonItem5.Enabled = true;
            buttonItem7.Enabled = true;
            buttonItem8.Enabled = true;
            if (advTree1.SelectedNode.Name == "0")
            {
                listView1.Items.Clear();
                // This one statement sets both bNodeEnabled and buttonItem8.Enabled to false.
                buttonItem8.Enabled = bNodeEnabled = false;
            }
            else
            {
                bNodeEnabled = true;
            }
            buttonItem8.Enabled = bNodeEnabled && bCanEnabled;

            // A real team fills listView1 with its members and listView2 with everyone else, and
            // its name goes into the panel title. The root fills listView1 with the members of
            // team id 0 and restores the default title.
            if (advTree1.SelectedNode.Name != "0")
            {
                LoadTeamMembers(advTree1.SelectedNode.Name);
                LoadUserNotInCurrentTeam(advTree1.SelectedNode.Name);
                expandablePanel2.TitleText = string.Format(cStr.GetStr(mName, "GroupMember", "{0} Member List"), advTree1.SelectedNode.Text);
            }
            else
            {
                listView1.Items.Clear();
                LoadTeamMembers("0");
                expandablePanel2.TitleText = cStr.GetStr(mName, "GroupMemberTitle", "Group Member");
            }
        }



        /// <summary>
        /// Lists every non-removed user with UserID above 0 who has no PatrolTeamMember row for
        /// this team, with their fingerprint count. The users are numbered from 1 in the order the
        /// reader returns them. There is no catch here, so a query error reaches the caller.
        /// </summary>
        private void LoadUserNotInCurrentTeam(string TeamID)
        {
            ListViewItem itm;
            int i = 0;
            listView2.Items.Clear();
            using (OleDbCommand dCmm = new OleDbCommand())
            {
                dCmm.Connection = cnn;
                dCmm.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, Users.TeamID, Users.Remark, Users.Orders, COUNT(FingerData.FingerListID) AS FingerCount " +
                    "FROM Users LEFT JOIN FingerData ON Users.UserID = FingerData.UserID " +
                    "WHERE (Users.Removed = 0) " +
                    "GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.TeamID, Users.Remark, Users.Orders " +
                    "HAVING (Users.UserID > 0) AND (NOT (Users.UserID IN (SELECT MemberID FROM PatrolTeamMember WHERE (PatrolTeamID = " + TeamID + "))))";
                using (OleDbDataReader dReader = dCmm.ExecuteReader())
                {
                    while (dReader.Read())
                    {
                        itm = new ListViewItem();
                        itm.Name = dReader["UserID"].ToString();
                        itm.Text = (i + 1).ToString();
                        itm.SubItems.Add(dReader["UserName"].ToString());
                        itm.SubItems.Add(dReader["CardID"].ToString());
                        itm.SubItems.Add(dReader["FingerCount"].ToString());
                        // An empty team column keeps Remark at SubItems[5], the same position as
                        // in listView1 rows.
                        itm.SubItems.Add("");
                        itm.SubItems.Add(dReader["Remark"].ToString());

                        itm.Selected = false;
                        listView2.Items.Add(itm);
                        i++;
                    }
                }
            }
            
        }

        /// <summary>
        /// Also handles buttonItem11. The SetTeam right is required outright, and the team must be
        /// in TeamPermit unless the user is ID 1. The root cannot be renamed. BeginEdit starts an
        /// in-place edit, and advTree1_AfterCellEditComplete saves the new name.
        /// </summary>
        private void EditTeam_Click(object sender, EventArgs e)
        {
            if (advTree1.SelectedNodes.Count <= 0)
            {
                return;
            }
            if (!UserInfo.UserRight.SetTeam || (!UserInfo.TeamPermit.Contains(advTree1.SelectedNode.Name) && UserInfo.UserID != 1))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (advTree1.SelectedNode.Name == "0")
            {
                return;
            }
            advTree1.SelectedNode.BeginEdit();
        }

        /// <summary>
        /// Also handles buttonItem10. It adds a child team under the selected node, or under the
        /// root when nothing is selected, subject to the SetTeam right and TeamPermit checks.
        /// </summary>
        private void buttonItem4_Click(object sender, EventArgs e)
        {
            if (advTree1.SelectedNode == null)
            {
                advTree1.SelectedNode = advTree1.Nodes[0];
            }
            if (!UserInfo.UserRight.SetTeam || (!UserInfo.TeamPermit.Contains(advTree1.SelectedNode.Name) && UserInfo.UserID != 1))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // A NUL separator makes FullPath split into exactly one entry per level even when a
            // team name contains the designer's ';' separator. The root counts as one entry, so a
            // parent path of up to 10 entries is allowed.
            advTree1.PathSeparator = "\0";
            Console.Write(advTree1.SelectedNode.FullPath);
            string[] sarr = advTree1.SelectedNode.FullPath.Split('\0');
            if (sarr.Length > 10)
            {
                MessageBox.Show(cStr.GetStr(mName, "ManageLevelOut", "Too many team level!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            OleDbCommand cmm = new OleDbCommand();
            cmm.Connection = cnn;
            int newid = 0;
            try
            {
                // The new id is the highest TeamID plus 1, or 1 when the table is empty: with a
                // highest id of 7, the new team gets 8.
                cmm.CommandText = "Select Top 1 TeamID From PatrolTeam Order By TeamID DESC";
                OleDbDataReader dReader = cmm.ExecuteReader();
                if (dReader.Read())
                {
                    newid = Convert.ToInt32(dReader[0].ToString()) + 1;
                }
                else
                {
                    newid = 1;
                }
                dReader.Close();
                dReader.Dispose();
                DevComponents.AdvTree.Node child = new DevComponents.AdvTree.Node();
                child.Name = newid.ToString();
                child.Text = cStr.GetStr("Global", "NewTeam", "New Team");
                // The name goes through the positional "?" placeholder. OLE DB binds by order, not
                // by the "@TeamName" label. The parameters are cleared before the command is
                // reused for the next insert.
                cmm.CommandText = "Insert Into PatrolTeam (TeamID,TeamName,ParentID) Values (" + newid + ",?," + advTree1.SelectedNode.Name + ")";
                cmm.Parameters.AddWithValue("@TeamName", child.Text);
                cmm.ExecuteNonQuery();
                cmm.Parameters.Clear();
                // A user other than ID 1 gets a Manage row for their group on the new team, and
                // the id is added to TeamPermit. This lets the permission checks in this session
                // accept the team at once.
                if (UserInfo.UserID != 1)
                {
                    cmm.CommandText = string.Format("INSERT INTO Manage (ManageGroupID, RouteID, AllowAccess, RouteType) VALUES ({0}, {1}, 1, 1)", UserInfo.GroupID, newid);
                    cmm.ExecuteNonQuery();
                    UserInfo.TeamPermit.Add(newid.ToString());
                }
                advTree1.SelectedNode.Nodes.Add(child);
                advTree1.SelectedNode = child;
                // Selecting the child and raising the click handler loads its (empty) member list
                // and resets the flags before the rename edit begins.
                advTree1_NodeClick(advTree1, new DevComponents.AdvTree.TreeNodeMouseEventArgs(child, System.Windows.Forms.MouseButtons.Left, 1, 0, 0, 0));
                child.BeginEdit();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmm.Dispose();
        }

        /// <summary>
        /// Saves an in-place rename for the team whose id is the edited cell's node Name. Names are
        /// cut to 20 characters, so a 25-character entry keeps its first 20. A failed update shows
        /// the error and reopens the editor on the selected node.
        /// </summary>
        private void advTree1_AfterCellEditComplete(object sender, DevComponents.AdvTree.CellEditEventArgs e)
        {
            OleDbCommand cmm = new OleDbCommand();
            cmm.Connection = cnn;
            string newText = e.NewText;
            if (newText.Length > 20)
            {
                newText = newText.Substring(0, 20);
            }
            try
            {
                cmm.CommandText = "Update PatrolTeam Set TeamName=? Where TeamID=" + e.Cell.Parent.Name;
                cmm.Parameters.AddWithValue("@TeamName", newText);
                cmm.ExecuteNonQuery();
                advTree1.SelectedNode.Text = newText;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                advTree1.SelectedNode.BeginEdit();
            }
            cmm.Dispose();
        }

        private void advTree1_NodeMouseUp(object sender, DevComponents.AdvTree.TreeNodeMouseEventArgs e)
        {
            
        }
        //删除班组
        private void buttonItem6_Click(object sender, EventArgs e)
        {
            // Also handles buttonItem12. After the permission checks and a confirmation, it
            // deletes every descendant team and then the selected team itself. For each team it
            // removes the PatrolTeam row, resets Users.TeamID to 0 and deletes the membership
            // rows, then drops the tree node and reloads listView2. The root cannot be deleted.
            if (advTree1.SelectedNode == null)
            {
                return;
            }
            if (!UserInfo.UserRight.SetTeam || (!UserInfo.TeamPermit.Contains(advTree1.SelectedNode.Name) && UserInfo.UserID != 1))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (advTree1.SelectedNode.Name == "0")
            {
                return;
            }
            if (MessageBox.Show(string.Format(cStr.GetStr(mName, "AskRemoveTeam", "Are you sure to remove the patrol team {0}? \nAll sub-teams will be clear and the state of the members will be set to non-group."), advTree1.SelectedNode.Text), cStr.GetStr(mName, "RemoveTeam", "Remove Team"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }
            // Descendants must go first, because DeleteTeamRecursion finds them through the tree
            // node's children, which disappear once the node is removed.
            DeleteTeamRecursion(advTree1.SelectedNode.Name);
            OleDbCommand cmm = new OleDbCommand();
            cmm.Connection =cnn;
            cmm.CommandText = "Delete From PatrolTeam Where TeamID=" + advTree1.SelectedNode.Name;
            cmm.ExecuteNonQuery();
            cmm.CommandText = "Update Users Set TeamID=0 Where TeamID=" + advTree1.SelectedNode.Name;
            cmm.ExecuteNonQuery();
            // Membership links of the selected team are deleted here; sub-team links go in
            // DeleteTeamRecursion.
            cmm.CommandText = "DELETE FROM PatrolTeamMember WHERE PatrolTeamID=" + advTree1.SelectedNode.Name;
            cmm.ExecuteNonQuery();
            advTree1.SelectedNode.Remove();
            LoadUsers(0);
        }

        /// <summary>
        /// Walks the children from last to first, because Remove shrinks the collection, and
        /// recurses into any child that has children of its own, so the deepest teams are deleted
        /// first. Example: A with children B (holding C) and D removes D, then C, then B. An error
        /// on one child is shown and the loop continues, and that child's node stays in the tree.
        /// </summary>
        private void DeleteTeamRecursion(string TeamID)
        {
            DevComponents.AdvTree.Node myNode = advTree1.FindNodeByName(TeamID);
            for (int i = myNode.Nodes.Count; i > 0; i--)
            {
                if (myNode.Nodes[i - 1].Nodes.Count > 0)
                {
                    DeleteTeamRecursion(myNode.Nodes[i - 1].Name);
                }
                OleDbCommand cmm = new OleDbCommand();
                try
                {
                    cmm.CommandText = "Delete From PatrolTeam Where TeamID = " + myNode.Nodes[i - 1].Name;
                    cmm.Connection = cnn;
                    cmm.ExecuteNonQuery();
                    cmm.CommandText = "Update Users Set TeamID=0 Where TeamID=" + myNode.Nodes[i - 1].Name;
                    cmm.ExecuteNonQuery();
                    cmm.CommandText = "DELETE FROM PatrolTeamMember WHERE PatrolTeamID=" + myNode.Nodes[i - 1].Name;
                    cmm.ExecuteNonQuery();
                    myNode.Nodes[i - 1].Remove();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                cmm.Dispose();
            }

        }

        /// <summary>
        /// Marks the unassigned list as active and relabels the group button "Set To Group". The
        /// button counts as usable only with a selection in listView2 and a non-root team selected.
        /// </summary>
        private void listViewEx2_Enter(object sender, EventArgs e)
        {
            ListViewIndex = 0;
            buttonItem8.Text = cStr.GetStr(mName, "ChangeGroupState1", "Set To Group");
            if (listView2.SelectedItems.Count > 0 && advTree1.SelectedNodes.Count > 0 && advTree1.SelectedNode.Name != "0")
            {
                bCanEnabled = true;
            }
            else
            {
                bCanEnabled = false;
            }
            
            buttonItem8.Enabled = bCanEnabled && bNodeEnabled;
            panelEx1.Enabled = bCanEnabled && bNodeEnabled;
            buttonItem8.Refresh();
        }

        /// <summary>
        /// Clears listView1 and fills it with the team's members in their stored
        /// PatrolTeamMember.Orders sequence, including user ID 1, which LoadUsers leaves out. It
        /// returns the number of rows added.
        /// </summary>
        private int LoadTeamMembers(string TeamID)
        {
            int i = 0;
            ListViewItem itm;
            using (OleDbCommand cmm = new OleDbCommand())
            {
                cmm.Connection = cnn;
                listView1.Items.Clear();
                cmm.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, Users.Remark, PatrolTeamMember.Orders, COUNT(FingerData.FingerListID) AS FingerCount, PatrolTeam.TeamName, PatrolTeamMember.PatrolTeamID TeamID FROM PatrolTeamMember INNER JOIN Users ON PatrolTeamMember.MemberID = Users.UserID INNER JOIN PatrolTeam ON PatrolTeamMember.PatrolTeamID = PatrolTeam.TeamID LEFT OUTER JOIN FingerData ON Users.UserID = FingerData.UserID WHERE (Users.Removed = 0) GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.TeamID, Users.Remark, Users.Removed, PatrolTeamMember.Orders, PatrolTeamMember.PatrolTeamID, PatrolTeam.TeamName HAVING (Users.UserID >= 1) AND (Users.Removed = 0) AND (PatrolTeamMember.PatrolTeamID = " + TeamID + ") ORDER BY PatrolTeamMember.Orders";
                using (OleDbDataReader dReader = cmm.ExecuteReader())
                {
                    while (dReader.Read())
                    {
                        itm = new ListViewItem();
                        itm.Name = dReader["UserID"].ToString();
                        itm.Text = (i + 1).ToString();
                        itm.SubItems.Add(dReader["UserName"].ToString());
                        itm.SubItems.Add(dReader["CardID"].ToString());
                        itm.SubItems.Add(dReader["FingerCount"].ToString());
                        itm.Tag = dReader["TeamID"].ToString();
                        itm.SubItems.Add(dReader["TeamName"].ToString());
                        itm.SubItems.Add(dReader["Remark"].ToString());
                        itm.Selected = false;
                        listView1.Items.Add(itm);
                        i++;
                    }
                }
            }
            
            return i;
        }

        /// <summary>
        /// Marks the member list as active, derives bCanEnabled from its selection and relabels the
        /// group button "Set To non-Group".
        /// </summary>
        private void listViewEx1_Enter(object sender, EventArgs e)
        {
            ListViewIndex = 1;
            if (listView1.SelectedItems.Count > 0)
            {
                bCanEnabled = true;
            }
            else
            {
                bCanEnabled = false;
            }
            buttonItem8.Text = cStr.GetStr(mName, "ChangeGroupState2", "Set To non-Group");
            buttonItem8.Enabled = bCanEnabled && bNodeEnabled;
            buttonItem8.Refresh();
        }
        //设置成员状态按钮
        private void buttonItem8_Click(object sender, EventArgs e)
        {
            // Also raised from the ribbon. Access is refused only when the user lacks SetTeam, is
            // not user ID 1, and the team is not in TeamPermit. The action depends on which list
            // last had focus: users from listView2 are added to the team and listView1 is
            // reloaded, or members in listView1 are removed and listView2 is reloaded.
            if (advTree1.SelectedNodes.Count == 0)
            {
                return;
            }
            if (!UserInfo.UserRight.SetTeam && UserInfo.UserID != 1 && !UserInfo.TeamPermit.Contains(advTree1.SelectedNode.Name))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            switch (ListViewIndex)
            {
                case 0:
                    if (advTree1.SelectedNodes.Count <= 0)
                    {
                        return;
                    }
                    if (advTree1.SelectedNode.Name == "0")
                    {
                        return;
                    }
                    
                    SetToGroup(advTree1.SelectedNode.Name);
                    LoadUsers(advTree1.SelectedNode.Name);
                    break;
                case 1:
                    if (advTree1.SelectedNodes.Count <= 0)
                    {
                        return;
                    }
                    if (advTree1.SelectedNode.Name == "0")
                    {
                        return;
                    }
                    SetNoneGroup(advTree1.SelectedNode.Name);
                    LoadUserNotInCurrentTeam(advTree1.SelectedNode.Name);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Deletes the membership of each selected member, walking backward so the removals do not
        /// shift the indexes still to visit. The remaining rows then get Orders 1..n in list order.
        /// Example: members at 1, 2 and 3 lose the middle one, and the others become 1 and 2.
        /// </summary>
        private void SetNoneGroup(string GroupID)
        {
            try
            {
                for (int i = listView1.Items.Count - 1; i >= 0; i--)
                {
                    ListViewItem itm = listView1.Items[i];
                    if (itm.Selected)
                    {
                        // The delete uses the selected node's name while the renumbering uses
                        // GroupID; the callers pass that same name, so both target one team.
                        SetNoneGroup(advTree1.SelectedNode.Name, itm.Name);
                        itm.Remove();
                    }
                }
                using (OleDbCommand cmm = new OleDbCommand())
                {
                    cmm.Connection = cnn;
                    for (int j = 0; j < listView1.Items.Count; j++)
                    {
                        cmm.CommandText = "UPDATE PatrolTeamMember SET Orders=" + (j + 1) + " WHERE PatrolTeamID=" + GroupID + " AND MemberID=" + listView1.Items[j].Name;
                        cmm.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Deletes one membership row. An error is shown but not passed on, so the caller still
        /// removes the list item.
        /// </summary>
        private void SetNoneGroup(string GroupID, string UserID)
        {
            OleDbCommand dCmm = new OleDbCommand();
            dCmm.Connection = cnn;
            try
            {
                dCmm.CommandText = "DELETE FROM PatrolTeamMember WHERE PatrolTeamID=" + GroupID + " AND MemberID=" + UserID;
                dCmm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            dCmm.Dispose();
        }

        /// <summary>
        /// Inserts a membership for each selected row of listView2. After each insert an empty row
        /// is added to listView1, so the next insert's Orders, listView1.Items.Count + 1, grows by
        /// one: with 3 members shown, two added users get 4 and 5. The callers reload listView1
        /// afterwards, which drops these empty rows.
        /// </summary>
        private void SetToGroup(string GroupID)
        {
            try
            {
                foreach (ListViewItem itm in listView2.Items)
                {
                    if (itm.Selected)
                    {
                        SetToGroup(GroupID, itm.Name);
                        listView1.Items.Add("");
                        itm.Remove();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The new member's Orders is one past the rows currently in listView1, so listView1 must
        /// hold the team's members at the time of the call.
        /// </summary>
        private void SetToGroup(string GroupID, string UserID)
        {
            OleDbCommand dCmm = new OleDbCommand();
            dCmm.Connection = cnn;
            try
            {
                dCmm.CommandText = string.Format("INSERT INTO PatrolTeamMember (PatrolTeamID, MemberID, Orders) VALUES ({0}, {1}, {2})",
                    GroupID, UserID, (listView1.Items.Count + 1) );
                dCmm.ExecuteNonQuery();                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            dCmm.Dispose();
        }

        /// <summary>
        /// Recomputes the group button and panelEx1 from the selection count of listView2.
        /// </summary>
        private void listViewEx2_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            bCanEnabled = listView2.SelectedItems.Count > 0;
            buttonItem8.Enabled = bCanEnabled && bNodeEnabled;
            panelEx1.Enabled = bCanEnabled && bNodeEnabled;
        }

        /// <summary>
        /// Removes the selected members from the selected non-root team through SetNoneGroup. The
        /// SetTeam right is required, and listView2 is not reloaded here.
        /// </summary>
        private void panelEx6_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.SetTeam)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (advTree1.SelectedNodes.Count <= 0)
            {
                return;
            }
            if (advTree1.SelectedNode.Name == "0")
            {
                return;
            }
            SetNoneGroup(advTree1.SelectedNode.Name);
        }

        /// <summary>
        /// Adds the selected unassigned users to the selected non-root team, then reloads both
        /// lists. LoadTeamMembers clears listView1 first, so the empty rows added here and in
        /// SetToGroup do not remain.
        /// </summary>
        private void panelEx1_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.SetTeam)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (advTree1.SelectedNodes.Count <= 0)
            {
                return;
            }
            if (advTree1.SelectedNode.Name == "0")
            {
                return;
            }
            SetToGroup(advTree1.SelectedNode.Name);
            listView1.Items.Add("");
            LoadTeamMembers(advTree1.SelectedNode.Name);
            LoadUserNotInCurrentTeam(advTree1.SelectedNode.Name);
        }

        /// <summary>
        /// Although raised by a check change, it reads the selection count, not the check state.
        /// </summary>
        private void listViewEx2_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            bCanEnabled = listView2.SelectedItems.Count > 0;
            buttonItem8.Enabled = bCanEnabled && bNodeEnabled;
            panelEx1.Enabled = bNodeEnabled && bCanEnabled;
        }

        /// <summary>
        /// Same as the handler above, for listView1 and panelEx6.
        /// </summary>
        private void listViewEx1_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            bCanEnabled = listView1.SelectedItems.Count > 0;
            buttonItem8.Enabled = bCanEnabled && bNodeEnabled;
            panelEx6.Enabled = bCanEnabled && bNodeEnabled;
        }

        private void listViewEx1_ColumnClick(object sender, ColumnClickEventArgs e)
        {
        }

        private void listViewEx2_ColumnClick(object sender, ColumnClickEventArgs e)
        {

        }



        /// <summary>
        /// Wired to both lists. Clearing the selection disables the employee buttons. Otherwise
        /// label2 shows the FingerListID values of the first selected user, joined with commas (ids
        /// 2 and 5 show "2,5"). The group button and panelEx6 then follow both flags.
        /// </summary>
        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListView lvx;
            lvx = (ListView)sender;
            if (lvx.SelectedIndices.Count == 0)
            {
                buttonX2.Enabled = false;
                buttonX3.Enabled = false;
                buttonX4.Enabled = false;
                bCanEnabled = false;
            }
            else
            {
                OleDbCommand cmm = new OleDbCommand();
                cmm.Connection = cnn;
                try
                {
                    cmm.CommandText = "Select FingerListID From FingerData Where UserID=" + lvx.SelectedItems[0].Name;
                    OleDbDataReader dr = cmm.ExecuteReader();
                    string st = "";
                    while (dr.Read())
                    {
                        st += " " + dr[0];
                    }
                    label2.Text = cStr.GetStr(mName, "FingerList", "Fingermark:") + st.Trim().Replace(' ', ',');
                    dr.Close(); dr.Dispose();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                cmm.Dispose();

                bCanEnabled = true;
            }
            buttonItem8.Enabled = bCanEnabled && bNodeEnabled;
            panelEx6.Enabled = bCanEnabled && bNodeEnabled;
            buttonItem8.Refresh();
        }

        /// <summary>
        /// Focus on the member list sets ListViewIndex to 1, so edit, remove and the group button
        /// act on listView1. It also relabels the group button "Set To non-Group".
        /// </summary>
        private void listView1_Enter(object sender, EventArgs e)
        {
            ListViewIndex = 1;
            if (listView1.SelectedItems.Count > 0)
            {
                bCanEnabled = true;
            }
            else
            {
                bCanEnabled = false;
            }
            buttonItem8.Text = cStr.GetStr(mName, "ChangeGroupState2", "Set To non-Group");
            buttonItem8.Enabled = bCanEnabled && bNodeEnabled;
            buttonItem8.Refresh();
        }

        /// <summary>
        /// Focus on the unassigned list sets ListViewIndex to 0 and relabels the group button. It
        /// sets bCanEnabled but does not change buttonItem8.Enabled, which keeps its last value
        /// until another handler updates it.
        /// </summary>
        private void listView2_Enter(object sender, EventArgs e)
        {
            ListViewIndex = 0;
            buttonItem8.Text = cStr.GetStr(mName, "ChangeGroupState1", "Set To Group");
            if (listView2.SelectedItems.Count > 0 && advTree1.SelectedNodes.Count > 0 && advTree1.SelectedNode.Name != "0")
            {
                bCanEnabled = true;
            }
            else
            {
                bCanEnabled = false;
            }

            buttonItem8.Refresh();
        }

        /// <summary>
        /// Disposes the designer container when it exists, then lets the base form release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and wires their events. The ribbon items buttonItem1 to
        /// 3 reuse the buttonX1 to 3 handlers, and the context menu items 10 to 12 reuse the team
        /// handlers. listView2 shares listView1's SelectedIndexChanged handler. ribbonClientPanel1
        /// and panel1 are hidden, so buttonX1 to 6 and the search box do not show. The tree starts
        /// with ";" as PathSeparator.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmployeeManage));
            this.ribbonClientPanel1 = new DevComponents.DotNetBar.Ribbon.RibbonClientPanel();
            this.buttonX5 = new DevComponents.DotNetBar.ButtonX();
            this.buttonX4 = new DevComponents.DotNetBar.ButtonX();
            this.buttonX3 = new DevComponents.DotNetBar.ButtonX();
            this.buttonX2 = new DevComponents.DotNetBar.ButtonX();
            this.buttonX1 = new DevComponents.DotNetBar.ButtonX();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonX6 = new DevComponents.DotNetBar.ButtonX();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.ribbonBar1 = new DevComponents.DotNetBar.RibbonBar();
            this.buttonItem4 = new DevComponents.DotNetBar.ButtonItem();
            this.EditTeam = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem6 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem1 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem2 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem3 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem8 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem7 = new DevComponents.DotNetBar.ButtonItem();
            this.labelItem1 = new DevComponents.DotNetBar.LabelItem();
            this.textBoxItem1 = new DevComponents.DotNetBar.TextBoxItem();
            this.buttonItem5 = new DevComponents.DotNetBar.ButtonItem();
            this.panel3 = new System.Windows.Forms.Panel();
            this.advTree1 = new DevComponents.AdvTree.AdvTree();
            this.nodeConnector1 = new DevComponents.AdvTree.NodeConnector();
            this.elementStyle1 = new DevComponents.DotNetBar.ElementStyle();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.expandableSplitter1 = new DevComponents.DotNetBar.ExpandableSplitter();
            this.expandablePanel1 = new DevComponents.DotNetBar.ExpandablePanel();
            this.expandableSplitter2 = new DevComponents.DotNetBar.ExpandableSplitter();
            this.expandablePanel2 = new DevComponents.DotNetBar.ExpandablePanel();
            this.panelEx1 = new DevComponents.DotNetBar.PanelEx();
            this.panelEx6 = new DevComponents.DotNetBar.PanelEx();
            this.contextMenuBar1 = new DevComponents.DotNetBar.ContextMenuBar();
            this.mnuTeam = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem10 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem11 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem12 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem15 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem13 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem9 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem14 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem25 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem16 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem17 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem18 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem19 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem20 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem21 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem22 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem24 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem26 = new DevComponents.DotNetBar.ButtonItem();
            this.buttonItem23 = new DevComponents.DotNetBar.ButtonItem();
            this.node1 = new DevComponents.AdvTree.Node();
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader15 = new System.Windows.Forms.ColumnHeader();
            this.listView2 = new System.Windows.Forms.ListView();
            this.columnHeader16 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader17 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader18 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader19 = new System.Windows.Forms.ColumnHeader();
            this.ribbonClientPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.advTree1)).BeginInit();
            this.panel2.SuspendLayout();
            this.expandablePanel1.SuspendLayout();
            this.expandablePanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.contextMenuBar1)).BeginInit();
            this.SuspendLayout();
            // 
            // ribbonClientPanel1
            // 
            this.ribbonClientPanel1.CanvasColor = System.Drawing.SystemColors.Control;
            this.ribbonClientPanel1.Controls.Add(this.buttonX5);
            this.ribbonClientPanel1.Controls.Add(this.buttonX4);
            this.ribbonClientPanel1.Controls.Add(this.buttonX3);
            this.ribbonClientPanel1.Controls.Add(this.buttonX2);
            this.ribbonClientPanel1.Controls.Add(this.buttonX1);
            this.ribbonClientPanel1.Location = new System.Drawing.Point(0, 64);
            this.ribbonClientPanel1.Name = "ribbonClientPanel1";
            this.ribbonClientPanel1.Size = new System.Drawing.Size(96, 512);
            this.ribbonClientPanel1.Style.Class = "RibbonClientPanel";
            this.ribbonClientPanel1.TabIndex = 2;
            this.ribbonClientPanel1.Text = "ribbonClientPanel1";
            this.ribbonClientPanel1.Visible = false;
            // 
            // buttonX5
            // 
            this.buttonX5.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonX5.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.buttonX5.Image = ((System.Drawing.Image)(resources.GetObject("buttonX5.Image")));
            this.buttonX5.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonX5.Location = new System.Drawing.Point(3, 349);
            this.buttonX5.Name = "buttonX5";
            this.buttonX5.Size = new System.Drawing.Size(87, 78);
            this.buttonX5.TabIndex = 6;
            this.buttonX5.Text = "Refresh";
            this.buttonX5.Click += new System.EventHandler(this.buttonX5_Click);
            // 
            // buttonX4
            // 
            this.buttonX4.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonX4.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.buttonX4.Enabled = false;
            this.buttonX4.Image = ((System.Drawing.Image)(resources.GetObject("buttonX4.Image")));
            this.buttonX4.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonX4.Location = new System.Drawing.Point(3, 265);
            this.buttonX4.Name = "buttonX4";
            this.buttonX4.Size = new System.Drawing.Size(87, 78);
            this.buttonX4.TabIndex = 5;
            this.buttonX4.Text = "Change Employee";
            this.buttonX4.Click += new System.EventHandler(this.buttonX4_Click);
            // 
            // buttonX3
            // 
            this.buttonX3.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonX3.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.buttonX3.Enabled = false;
            this.buttonX3.Image = ((System.Drawing.Image)(resources.GetObject("buttonX3.Image")));
            this.buttonX3.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonX3.Location = new System.Drawing.Point(3, 181);
            this.buttonX3.Name = "buttonX3";
            this.buttonX3.Size = new System.Drawing.Size(87, 78);
            this.buttonX3.TabIndex = 4;
            this.buttonX3.Text = "Remove Employee";
            this.buttonX3.Click += new System.EventHandler(this.buttonX3_Click);
            // 
            // buttonX2
            // 
            this.buttonX2.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonX2.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.buttonX2.Enabled = false;
            this.buttonX2.Image = ((System.Drawing.Image)(resources.GetObject("buttonX2.Image")));
            this.buttonX2.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonX2.Location = new System.Drawing.Point(3, 97);
            this.buttonX2.Name = "buttonX2";
            this.buttonX2.Size = new System.Drawing.Size(87, 78);
            this.buttonX2.TabIndex = 3;
            this.buttonX2.Text = "Edit Employee";
            this.buttonX2.Click += new System.EventHandler(this.buttonX2_Click);
            // 
            // buttonX1
            // 
            this.buttonX1.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonX1.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.buttonX1.Image = ((System.Drawing.Image)(resources.GetObject("buttonX1.Image")));
            this.buttonX1.ImagePosition = DevComponents.DotNetBar.eImagePosition.Top;
            this.buttonX1.Location = new System.Drawing.Point(3, 12);
            this.buttonX1.Name = "buttonX1";
            this.buttonX1.Size = new System.Drawing.Size(87, 79);
            this.buttonX1.TabIndex = 2;
            this.buttonX1.Text = "New Employee";
            this.buttonX1.Click += new System.EventHandler(this.buttonX1_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.buttonX6);
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Location = new System.Drawing.Point(156, 49);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(596, 26);
            this.panel1.TabIndex = 3;
            this.panel1.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Search key word";
            // 
            // buttonX6
            // 
            this.buttonX6.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonX6.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.buttonX6.Location = new System.Drawing.Point(305, 0);
            this.buttonX6.Name = "buttonX6";
            this.buttonX6.Size = new System.Drawing.Size(75, 25);
            this.buttonX6.TabIndex = 2;
            this.buttonX6.Text = "&Search";
            this.buttonX6.Click += new System.EventHandler(this.buttonX6_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(115, 0);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(184, 20);
            this.textBox1.TabIndex = 1;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBox1.Enter += new System.EventHandler(this.textBox1_Enter);
            // 
            // ribbonBar1
            // 
            this.ribbonBar1.AutoOverflowEnabled = true;
            this.ribbonBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ribbonBar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem4,
            this.EditTeam,
            this.buttonItem6,
            this.buttonItem1,
            this.buttonItem2,
            this.buttonItem3,
            this.buttonItem8,
            this.buttonItem7,
            this.labelItem1,
            this.textBoxItem1,
            this.buttonItem5});
            this.ribbonBar1.Location = new System.Drawing.Point(0, 0);
            this.ribbonBar1.MinimumSize = new System.Drawing.Size(0, 30);
            this.ribbonBar1.Name = "ribbonBar1";
            this.ribbonBar1.Size = new System.Drawing.Size(807, 30);
            this.ribbonBar1.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.ribbonBar1.TabIndex = 9;
            this.ribbonBar1.TitleVisible = false;
            // 
            // buttonItem4
            // 
            this.buttonItem4.ImagePaddingHorizontal = 8;
            this.buttonItem4.Name = "buttonItem4";
            this.buttonItem4.SubItemsExpandWidth = 14;
            this.buttonItem4.Text = "添加班组";
            this.buttonItem4.Click += new System.EventHandler(this.buttonItem4_Click);
            // 
            // EditTeam
            // 
            this.EditTeam.ImagePaddingHorizontal = 8;
            this.EditTeam.Name = "EditTeam";
            this.EditTeam.SubItemsExpandWidth = 14;
            this.EditTeam.Text = "班组更名";
            this.EditTeam.Click += new System.EventHandler(this.EditTeam_Click);
            // 
            // buttonItem6
            // 
            this.buttonItem6.ImagePaddingHorizontal = 8;
            this.buttonItem6.Name = "buttonItem6";
            this.buttonItem6.SubItemsExpandWidth = 14;
            this.buttonItem6.Text = "删除班组";
            this.buttonItem6.Click += new System.EventHandler(this.buttonItem6_Click);
            // 
            // buttonItem1
            // 
            this.buttonItem1.BeginGroup = true;
            this.buttonItem1.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
            this.buttonItem1.ImageIndex = 0;
            this.buttonItem1.ImagePaddingHorizontal = 8;
            this.buttonItem1.Name = "buttonItem1";
            this.buttonItem1.SubItemsExpandWidth = 14;
            this.buttonItem1.Text = "添加人员";
            this.buttonItem1.Click += new System.EventHandler(this.buttonX1_Click);
            // 
            // buttonItem2
            // 
            this.buttonItem2.ImageIndex = 1;
            this.buttonItem2.ImagePaddingHorizontal = 8;
            this.buttonItem2.Name = "buttonItem2";
            this.buttonItem2.SubItemsExpandWidth = 14;
            this.buttonItem2.Text = "编辑人员";
            this.buttonItem2.Click += new System.EventHandler(this.buttonX2_Click);
            // 
            // buttonItem3
            // 
            this.buttonItem3.ImageIndex = 2;
            this.buttonItem3.ImagePaddingHorizontal = 8;
            this.buttonItem3.Name = "buttonItem3";
            this.buttonItem3.SubItemsExpandWidth = 14;
            this.buttonItem3.Text = "删除人员";
            this.buttonItem3.Click += new System.EventHandler(this.buttonX3_Click);
            // 
            // buttonItem8
            // 
            this.buttonItem8.ImagePaddingHorizontal = 8;
            this.buttonItem8.Name = "buttonItem8";
            this.buttonItem8.SubItemsExpandWidth = 14;
            this.buttonItem8.Text = "<b>分配到班组</b>";
            this.buttonItem8.Click += new System.EventHandler(this.buttonItem8_Click);
            // 
            // buttonItem7
            // 
            this.buttonItem7.BeginGroup = true;
            this.buttonItem7.ImagePaddingHorizontal = 8;
            this.buttonItem7.Name = "buttonItem7";
            this.buttonItem7.SubItemsExpandWidth = 14;
            this.buttonItem7.Text = "打印";
            this.buttonItem7.Visible = false;
            // 
            // labelItem1
            // 
            this.labelItem1.BeginGroup = true;
            this.labelItem1.Name = "labelItem1";
            this.labelItem1.Text = "查找";
            this.labelItem1.Visible = false;
            // 
            // textBoxItem1
            // 
            this.textBoxItem1.Name = "textBoxItem1";
            this.textBoxItem1.Visible = false;
            this.textBoxItem1.WatermarkColor = System.Drawing.SystemColors.GrayText;
            // 
            // buttonItem5
            // 
            this.buttonItem5.ImagePaddingHorizontal = 8;
            this.buttonItem5.Name = "buttonItem5";
            this.buttonItem5.SubItemsExpandWidth = 14;
            this.buttonItem5.Text = "查找";
            this.buttonItem5.Visible = false;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.advTree1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(0, 30);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(216, 564);
            this.panel3.TabIndex = 12;
            // 
            // advTree1
            // 
            this.advTree1.AccessibleRole = System.Windows.Forms.AccessibleRole.Outline;
            this.advTree1.AllowDrop = true;
            this.advTree1.BackColor = System.Drawing.SystemColors.Window;
            this.advTree1.BackgroundStyle.Class = "TreeBorderKey";
            this.advTree1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advTree1.DragDropEnabled = false;
            this.advTree1.Location = new System.Drawing.Point(0, 0);
            this.advTree1.Name = "advTree1";
            this.advTree1.NodesConnector = this.nodeConnector1;
            this.advTree1.NodeStyle = this.elementStyle1;
            this.advTree1.PathSeparator = ";";
            this.advTree1.Size = new System.Drawing.Size(216, 564);
            this.advTree1.Styles.Add(this.elementStyle1);
            this.advTree1.TabIndex = 0;
            this.advTree1.Text = "advTree1";
            this.advTree1.AfterCellEditComplete += new DevComponents.AdvTree.CellEditEventHandler(this.advTree1_AfterCellEditComplete);
            this.advTree1.NodeMouseUp += new DevComponents.AdvTree.TreeNodeMouseEventHandler(this.advTree1_NodeMouseUp);
            this.advTree1.NodeClick += new DevComponents.AdvTree.TreeNodeMouseEventHandler(this.advTree1_NodeClick);
            // 
            // nodeConnector1
            // 
            this.nodeConnector1.LineColor = System.Drawing.SystemColors.ControlText;
            // 
            // elementStyle1
            // 
            this.elementStyle1.Name = "elementStyle1";
            this.elementStyle1.TextColor = System.Drawing.SystemColors.ControlText;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label2);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(216, 558);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(591, 36);
            this.panel2.TabIndex = 13;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 13);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Fingermark:";
            // 
            // expandableSplitter1
            // 
            this.expandableSplitter1.BackColor2 = System.Drawing.Color.FromArgb(0, 45, 150);
            this.expandableSplitter1.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter1.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.expandableSplitter1.ExpandFillColor = System.Drawing.Color.FromArgb(0, 45, 150);
            this.expandableSplitter1.ExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter1.ExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitter1.ExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter1.GripDarkColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitter1.GripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter1.GripLightColor = System.Drawing.Color.FromArgb(223, 237, 254);
            this.expandableSplitter1.GripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitter1.HotBackColor = System.Drawing.Color.FromArgb(254, 142, 75);
            this.expandableSplitter1.HotBackColor2 = System.Drawing.Color.FromArgb(255, 207, 139);
            this.expandableSplitter1.HotBackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.expandableSplitter1.HotBackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.expandableSplitter1.HotExpandFillColor = System.Drawing.Color.FromArgb(0, 45, 150);
            this.expandableSplitter1.HotExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter1.HotExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitter1.HotExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter1.HotGripDarkColor = System.Drawing.Color.FromArgb(0, 45, 150);
            this.expandableSplitter1.HotGripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter1.HotGripLightColor = System.Drawing.Color.FromArgb(223, 237, 254);
            this.expandableSplitter1.HotGripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitter1.Location = new System.Drawing.Point(216, 30);
            this.expandableSplitter1.Name = "expandableSplitter1";
            this.expandableSplitter1.Size = new System.Drawing.Size(3, 528);
            this.expandableSplitter1.TabIndex = 14;
            this.expandableSplitter1.TabStop = false;
            // 
            // expandablePanel1
            // 
            this.expandablePanel1.CanvasColor = System.Drawing.SystemColors.Control;
            this.expandablePanel1.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.expandablePanel1.Controls.Add(this.listView2);
            this.expandablePanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.expandablePanel1.ExpandButtonVisible = false;
            this.expandablePanel1.Location = new System.Drawing.Point(219, 30);
            this.expandablePanel1.Name = "expandablePanel1";
            this.expandablePanel1.Size = new System.Drawing.Size(588, 252);
            this.expandablePanel1.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.expandablePanel1.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.expandablePanel1.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.expandablePanel1.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.expandablePanel1.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.expandablePanel1.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandablePanel1.Style.GradientAngle = 90;
            this.expandablePanel1.TabIndex = 16;
            this.expandablePanel1.TitleHeight = 28;
            this.expandablePanel1.TitleStyle.Alignment = System.Drawing.StringAlignment.Center;
            this.expandablePanel1.TitleStyle.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.expandablePanel1.TitleStyle.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.expandablePanel1.TitleStyle.Border = DevComponents.DotNetBar.eBorderType.RaisedInner;
            this.expandablePanel1.TitleStyle.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandablePanel1.TitleStyle.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.expandablePanel1.TitleStyle.GradientAngle = 90;
            this.expandablePanel1.TitleText = "未分组人员";
            // 
            // expandableSplitter2
            // 
            this.expandableSplitter2.BackColor2 = System.Drawing.Color.FromArgb(0, 45, 150);
            this.expandableSplitter2.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter2.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.expandableSplitter2.Dock = System.Windows.Forms.DockStyle.Top;
            this.expandableSplitter2.ExpandFillColor = System.Drawing.Color.FromArgb(0, 45, 150);
            this.expandableSplitter2.ExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter2.ExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitter2.ExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter2.GripDarkColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitter2.GripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter2.GripLightColor = System.Drawing.Color.FromArgb(223, 237, 254);
            this.expandableSplitter2.GripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitter2.HotBackColor = System.Drawing.Color.FromArgb(254, 142, 75);
            this.expandableSplitter2.HotBackColor2 = System.Drawing.Color.FromArgb(255, 207, 139);
            this.expandableSplitter2.HotBackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.expandableSplitter2.HotBackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.expandableSplitter2.HotExpandFillColor = System.Drawing.Color.FromArgb(0, 45, 150);
            this.expandableSplitter2.HotExpandFillColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter2.HotExpandLineColor = System.Drawing.SystemColors.ControlText;
            this.expandableSplitter2.HotExpandLineColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandableSplitter2.HotGripDarkColor = System.Drawing.Color.FromArgb(0, 45, 150);
            this.expandableSplitter2.HotGripDarkColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandableSplitter2.HotGripLightColor = System.Drawing.Color.FromArgb(223, 237, 254);
            this.expandableSplitter2.HotGripLightColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.expandableSplitter2.Location = new System.Drawing.Point(219, 282);
            this.expandableSplitter2.Name = "expandableSplitter2";
            this.expandableSplitter2.Size = new System.Drawing.Size(588, 3);
            this.expandableSplitter2.TabIndex = 17;
            this.expandableSplitter2.TabStop = false;
            // 
            // expandablePanel2
            // 
            this.expandablePanel2.CanvasColor = System.Drawing.SystemColors.Control;
            this.expandablePanel2.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
            this.expandablePanel2.Controls.Add(this.listView1);
            this.expandablePanel2.Controls.Add(this.panelEx1);
            this.expandablePanel2.Controls.Add(this.panelEx6);
            this.expandablePanel2.Controls.Add(this.contextMenuBar1);
            this.expandablePanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.expandablePanel2.ExpandButtonVisible = false;
            this.expandablePanel2.Location = new System.Drawing.Point(219, 285);
            this.expandablePanel2.Name = "expandablePanel2";
            this.expandablePanel2.Size = new System.Drawing.Size(588, 273);
            this.expandablePanel2.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.expandablePanel2.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.expandablePanel2.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.expandablePanel2.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.expandablePanel2.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.expandablePanel2.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.expandablePanel2.Style.GradientAngle = 90;
            this.expandablePanel2.TabIndex = 18;
            this.expandablePanel2.TitleHeight = 28;
            this.expandablePanel2.TitleStyle.Alignment = System.Drawing.StringAlignment.Center;
            this.expandablePanel2.TitleStyle.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.expandablePanel2.TitleStyle.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.expandablePanel2.TitleStyle.Border = DevComponents.DotNetBar.eBorderType.RaisedInner;
            this.expandablePanel2.TitleStyle.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.expandablePanel2.TitleStyle.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.expandablePanel2.TitleStyle.GradientAngle = 90;
            this.expandablePanel2.TitleText = "组员";
            // 
            // panelEx1
            // 
            this.panelEx1.Location = new System.Drawing.Point(42, 3);
            this.panelEx1.Name = "panelEx1";
            this.panelEx1.Size = new System.Drawing.Size(30, 22);
            this.panelEx1.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx1.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.panelEx1.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground2;
            this.panelEx1.Style.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelEx1.Style.BackgroundImage")));
            this.panelEx1.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelEx1.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.panelEx1.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.panelEx1.Style.GradientAngle = 90;
            this.panelEx1.StyleMouseDown.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx1.StyleMouseDown.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.panelEx1.StyleMouseDown.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.panelEx1.StyleMouseDown.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBorder;
            this.panelEx1.StyleMouseDown.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedText;
            this.panelEx1.StyleMouseOver.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx1.StyleMouseOver.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBackground;
            this.panelEx1.StyleMouseOver.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBackground2;
            this.panelEx1.StyleMouseOver.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBorder;
            this.panelEx1.StyleMouseOver.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotText;
            this.panelEx1.TabIndex = 21;
            this.panelEx1.Click += new System.EventHandler(this.panelEx1_Click);
            // 
            // panelEx6
            // 
            this.panelEx6.Location = new System.Drawing.Point(6, 3);
            this.panelEx6.Name = "panelEx6";
            this.panelEx6.Size = new System.Drawing.Size(30, 22);
            this.panelEx6.Style.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx6.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
            this.panelEx6.Style.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground2;
            this.panelEx6.Style.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelEx6.Style.BackgroundImage")));
            this.panelEx6.Style.Border = DevComponents.DotNetBar.eBorderType.SingleLine;
            this.panelEx6.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
            this.panelEx6.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
            this.panelEx6.Style.GradientAngle = 90;
            this.panelEx6.StyleMouseDown.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx6.StyleMouseDown.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground;
            this.panelEx6.StyleMouseDown.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBackground2;
            this.panelEx6.StyleMouseDown.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedBorder;
            this.panelEx6.StyleMouseDown.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemPressedText;
            this.panelEx6.StyleMouseOver.Alignment = System.Drawing.StringAlignment.Center;
            this.panelEx6.StyleMouseOver.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBackground;
            this.panelEx6.StyleMouseOver.BackColor2.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBackground2;
            this.panelEx6.StyleMouseOver.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotBorder;
            this.panelEx6.StyleMouseOver.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemHotText;
            this.panelEx6.TabIndex = 21;
            this.panelEx6.Click += new System.EventHandler(this.panelEx6_Click);
            // 
            // contextMenuBar1
            // 
            this.contextMenuBar1.DockSide = DevComponents.DotNetBar.eDockSide.Document;
            this.contextMenuBar1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.mnuTeam,
            this.buttonItem9,
            this.buttonItem18,
            this.buttonItem22});
            this.contextMenuBar1.Location = new System.Drawing.Point(359, 6);
            this.contextMenuBar1.Name = "contextMenuBar1";
            this.contextMenuBar1.Size = new System.Drawing.Size(158, 91);
            this.contextMenuBar1.Stretch = true;
            this.contextMenuBar1.Style = DevComponents.DotNetBar.eDotNetBarStyle.VS2005;
            this.contextMenuBar1.TabIndex = 19;
            this.contextMenuBar1.TabStop = false;
            this.contextMenuBar1.Text = "contextMenuBar1";
            // 
            // mnuTeam
            // 
            this.mnuTeam.AutoExpandOnClick = true;
            this.mnuTeam.ImagePaddingHorizontal = 8;
            this.mnuTeam.Name = "mnuTeam";
            this.mnuTeam.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem10,
            this.buttonItem11,
            this.buttonItem12,
            this.buttonItem15,
            this.buttonItem13});
            this.mnuTeam.Text = "mnuTeam";
            // 
            // buttonItem10
            // 
            this.buttonItem10.ImagePaddingHorizontal = 8;
            this.buttonItem10.Name = "buttonItem10";
            this.buttonItem10.Text = "添加班组(&N)";
            this.buttonItem10.Click += new System.EventHandler(this.buttonItem4_Click);
            // 
            // buttonItem11
            // 
            this.buttonItem11.ImagePaddingHorizontal = 8;
            this.buttonItem11.Name = "buttonItem11";
            this.buttonItem11.Text = "改名(&N)";
            this.buttonItem11.Click += new System.EventHandler(this.EditTeam_Click);
            // 
            // buttonItem12
            // 
            this.buttonItem12.ImagePaddingHorizontal = 8;
            this.buttonItem12.Name = "buttonItem12";
            this.buttonItem12.Text = "删除班组";
            this.buttonItem12.Click += new System.EventHandler(this.buttonItem6_Click);
            // 
            // buttonItem15
            // 
            this.buttonItem15.BeginGroup = true;
            this.buttonItem15.ImagePaddingHorizontal = 8;
            this.buttonItem15.Name = "buttonItem15";
            this.buttonItem15.Text = "刷新(&R)";
            // 
            // buttonItem13
            // 
            this.buttonItem13.ImagePaddingHorizontal = 8;
            this.buttonItem13.Name = "buttonItem13";
            this.buttonItem13.Text = "清除全部成员";
            // 
            // buttonItem9
            // 
            this.buttonItem9.AutoExpandOnClick = true;
            this.buttonItem9.ImagePaddingHorizontal = 8;
            this.buttonItem9.Name = "buttonItem9";
            this.buttonItem9.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem14,
            this.buttonItem25,
            this.buttonItem16,
            this.buttonItem17});
            this.buttonItem9.Text = "buttonItem9";
            // 
            // buttonItem14
            // 
            this.buttonItem14.ImagePaddingHorizontal = 8;
            this.buttonItem14.Name = "buttonItem14";
            this.buttonItem14.Text = "添加人员";
            // 
            // buttonItem25
            // 
            this.buttonItem25.ImagePaddingHorizontal = 8;
            this.buttonItem25.Name = "buttonItem25";
            this.buttonItem25.Text = "重命名";
            // 
            // buttonItem16
            // 
            this.buttonItem16.ImagePaddingHorizontal = 8;
            this.buttonItem16.Name = "buttonItem16";
            this.buttonItem16.Text = "删除{0}";
            // 
            // buttonItem17
            // 
            this.buttonItem17.ImagePaddingHorizontal = 8;
            this.buttonItem17.Name = "buttonItem17";
            this.buttonItem17.Text = "分配到{0}";
            // 
            // buttonItem18
            // 
            this.buttonItem18.AutoExpandOnClick = true;
            this.buttonItem18.ImagePaddingHorizontal = 8;
            this.buttonItem18.Name = "buttonItem18";
            this.buttonItem18.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem19,
            this.buttonItem20,
            this.buttonItem21});
            this.buttonItem18.Text = "buttonItem18";
            // 
            // buttonItem19
            // 
            this.buttonItem19.ImagePaddingHorizontal = 8;
            this.buttonItem19.Name = "buttonItem19";
            this.buttonItem19.Text = "添加人员";
            // 
            // buttonItem20
            // 
            this.buttonItem20.ImagePaddingHorizontal = 8;
            this.buttonItem20.Name = "buttonItem20";
            this.buttonItem20.Text = "全选";
            // 
            // buttonItem21
            // 
            this.buttonItem21.ImagePaddingHorizontal = 8;
            this.buttonItem21.Name = "buttonItem21";
            this.buttonItem21.Text = "刷新";
            // 
            // buttonItem22
            // 
            this.buttonItem22.AutoExpandOnClick = true;
            this.buttonItem22.ImagePaddingHorizontal = 8;
            this.buttonItem22.Name = "buttonItem22";
            this.buttonItem22.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.buttonItem24,
            this.buttonItem26,
            this.buttonItem23});
            this.buttonItem22.Text = "buttonItem22";
            // 
            // buttonItem24
            // 
            this.buttonItem24.ImagePaddingHorizontal = 8;
            this.buttonItem24.Name = "buttonItem24";
            this.buttonItem24.Text = "添加人员";
            // 
            // buttonItem26
            // 
            this.buttonItem26.ImagePaddingHorizontal = 8;
            this.buttonItem26.Name = "buttonItem26";
            this.buttonItem26.Text = "重命名";
            // 
            // buttonItem23
            // 
            this.buttonItem23.ImagePaddingHorizontal = 8;
            this.buttonItem23.Name = "buttonItem23";
            this.buttonItem23.Text = "从 {0} 中撤销";
            // 
            // node1
            // 
            this.node1.Expanded = true;
            this.node1.Name = "node1";
            this.node1.Text = "node1";
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader11,
            this.columnHeader12,
            this.columnHeader13,
            this.columnHeader14,
            this.columnHeader15});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(0, 28);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(588, 245);
            this.listView1.TabIndex = 16;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            this.listView1.Enter += new System.EventHandler(this.listView1_Enter);
            // 
            // columnHeader11
            // 
            this.columnHeader11.Text = "Index";
            this.columnHeader11.Width = 43;
            // 
            // columnHeader12
            // 
            this.columnHeader12.Text = "Name";
            this.columnHeader12.Width = 109;
            // 
            // columnHeader13
            // 
            this.columnHeader13.Text = "Card ID";
            this.columnHeader13.Width = 106;
            // 
            // columnHeader14
            // 
            this.columnHeader14.Text = "Fingerprint count";
            this.columnHeader14.Width = 106;
            // 
            // columnHeader15
            // 
            this.columnHeader15.Text = "Comments";
            this.columnHeader15.Width = 100;
            // 
            // listView2
            // 
            this.listView2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader16,
            this.columnHeader17,
            this.columnHeader18,
            this.columnHeader19});
            this.listView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView2.FullRowSelect = true;
            this.listView2.HideSelection = false;
            this.listView2.Location = new System.Drawing.Point(0, 28);
            this.listView2.Name = "listView2";
            this.listView2.Size = new System.Drawing.Size(588, 224);
            this.listView2.TabIndex = 17;
            this.listView2.UseCompatibleStateImageBehavior = false;
            this.listView2.View = System.Windows.Forms.View.Details;
            this.listView2.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            this.listView2.Enter += new System.EventHandler(this.listView2_Enter);
            // 
            // columnHeader16
            // 
            this.columnHeader16.Text = "Index";
            this.columnHeader16.Width = 43;
            // 
            // columnHeader17
            // 
            this.columnHeader17.Text = "Name";
            this.columnHeader17.Width = 109;
            // 
            // columnHeader18
            // 
            this.columnHeader18.Text = "Card ID";
            this.columnHeader18.Width = 106;
            // 
            // columnHeader19
            // 
            this.columnHeader19.Text = "Fingerprint count";
            this.columnHeader19.Width = 106;
            // 
            // EmployeeManage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(807, 594);
            this.Controls.Add(this.expandablePanel2);
            this.Controls.Add(this.expandableSplitter2);
            this.Controls.Add(this.expandablePanel1);
            this.Controls.Add(this.expandableSplitter1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.ribbonBar1);
            this.Controls.Add(this.panel1);
            this.DoubleBuffered = true;
            this.Name = "EmployeeManage";
            this.Text = "EmployeeManage";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserManage_FormClosing);
            this.Load += new System.EventHandler(this.UserManage_Load);
            this.ribbonClientPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.advTree1)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.expandablePanel1.ResumeLayout(false);
            this.expandablePanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.contextMenuBar1)).EndInit();
            this.ResumeLayout(false);

        }

    }
}
