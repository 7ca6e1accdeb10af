/*
 * Lets an operator create or change a permission group and tick the routes and teams it may use.
 * On load, the form fills two check-box trees from the Route and PatrolTeam tables. For an
 * existing group it also ticks each node that has an allowed Manage row. On OK it writes the
 * ManageGroup row, deletes every Manage row of the group and inserts one per checked node, walking
 * both trees. The single connection opened in Load serves every query and is closed when the form
 * closes; iGroupID, sName and sDesc carry values in and, after a successful save, back out to the
 * caller.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using DevComponents.AdvTree;

namespace CardReader
{
    /// <summary>
    /// Adds or edits an operator group (ManageGroup) and the routes and teams it may use (Manage:
    /// RouteType 0 = route, 1 = team). iGroupID 0 means a new group; after OK it holds the group's ID.
    /// </summary>
    public partial class ManageGroupEditor : DevComponents.DotNetBar.Office2007Form
    {
        private const string mName = "ManageGroupEditor";
        /// <summary>
        /// Read in Load to pick the title and to decide whether saved permits are ticked;
        /// buttonX1_Click sets it to the saved group's ID before returning OK.
        /// </summary>
        public int iGroupID = 0;
        /// <summary>
        /// Shown in the name box on load and set to the trimmed name after a save; sDesc is handled
        /// the same way but is not trimmed.
        /// </summary>
        public string sName = "";
        public string sDesc = "";
        private OleDbConnection cnn = new OleDbConnection();

        public ManageGroupEditor()
        {
            InitializeComponent();
        }

        private void ManageGroupEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Load may fail before Open, so the state is checked first; Dispose runs either way.
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            cnn.Dispose();
        }

        private void ManageGroupEditor_Load(object sender, EventArgs e)
        {
            if (iGroupID == 0)
                this.Text = cStr.GetStr(mName, "Title1", "Add New Group");
            else
                this.Text = cStr.GetStr(mName, "Title2", "Edit Group");
            labelX1.Text = cStr.GetStr(mName, "GroupName", "Group Name:");
            labelX2.Text = cStr.GetStr(mName, "Description", "Description:");
            labelX3.Text = cStr.GetStr(mName, "RoutePermit", "Routes this group may use:");
            labelX4.Text = cStr.GetStr(mName, "TeamPermit", "Teams this group may use:");
            buttonX1.Text = cStr.GetStr(mName, "OK", "&OK");
            buttonX2.Text = cStr.GetStr(mName, "Cancel", "&Cancel");

            textBoxX1.Text = sName;
            textBoxX2.Text = sDesc;
            try
            {
                // Opened here, not in the constructor: UserEditor makes an editor it only shows
                // for "Add New Group...".
                cnn.ConnectionString = new CConnection(Application.StartupPath).getConnection();
                cnn.Open();
                // Both queries alias their columns to ID, Name and ParentID, the names
                // BindTreeData reads, so one loader serves routes and teams.
                LoadTree(advTree1, "Select RouteID AS ID, Name, ParentID from Route");
                LoadTree(advTree2, "Select TeamID AS ID, TeamName AS Name, ParentID from PatrolTeam");
                // Permits are ticked only after both trees exist, because LoadPermits looks the
                // nodes up in them.
                if (iGroupID != 0)
                {
                    LoadPermits();
                }
            }
            catch (Exception Err)
            {
                // On a load failure the form stays open with whatever was filled, so the trees may
                // be empty or partly built.
                MessageBox.Show(Err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void LoadTree(AdvTree tree, string sql)
        {
            OleDbCommand cmd = new OleDbCommand(sql, cnn);
            OleDbDataAdapter ada = new OleDbDataAdapter();
            DataTable dt = new DataTable();
            ada.SelectCommand = cmd;
            ada.Fill(dt);
            tree.Nodes.Clear();
            // "0" selects the top-level rows; the DataTable is disposed only after the whole tree
            // is built from it.
            BindTreeData("0", tree.Nodes, dt);
            dt.Dispose();
            ada.Dispose();
            cmd.Dispose();
        }

        /// <summary>
        /// Rows whose ParentID is the given ID become check-box nodes named by their ID.
        /// </summary>
        private void BindTreeData(string ParentID, NodeCollection nodes, DataTable dt)
        {
            // The filter runs on the in-memory table, not on the database; a row whose ParentID
            // matches no loaded ID is never reached and so is not shown.
            foreach (DataRow dr in dt.Select("ParentID=" + ParentID))
            {
                Node nod = new Node();
                // The node's Name is the row ID as text; LoadPermits finds nodes by it and
                // SavePermits parses it back with long.Parse.
                nod.Name = dr["ID"].ToString();
                nod.Text = dr["Name"].ToString();
                nod.CheckBoxVisible = true;
                nodes.Add(nod);
                // Recursing before Expand builds the full subtree, e.g. a route with ParentID 0
                // becomes a root node and a route whose ParentID is that route's ID becomes its
                // child.
                BindTreeData(nod.Name, nod.Nodes, dt);
                nod.Expand();
            }
        }

        private void LoadPermits()
        {
            OleDbCommand cmd = new OleDbCommand("Select RouteID, RouteType from Manage Where ManageGroupID=? And AllowAccess=1", cnn);
            cmd.Parameters.AddWithValue("@GroupID", iGroupID);
            OleDbDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                // RouteType 1 marks a team and any other value a route, matching the 0 and 1 that
                // buttonX1_Click writes.
                AdvTree tree = dr["RouteType"].ToString() == "1" ? advTree2 : advTree1;
                Node nod = tree.FindNodeByName(dr["RouteID"].ToString());
                // A permit whose route or team is no longer in the tree is passed over.
                if (nod != null)
                {
                    nod.Checked = true;
                }
            }
            dr.Close();
            dr.Dispose();
            cmd.Dispose();
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
            string name = textBoxX1.Text.Trim();
            if (name.Length == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoName", "The group name can not be blank"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            int id = iGroupID;
            try
            {
                // A new group takes the highest ManageGroupID plus one, e.g. 7 gives 8, or 1 when
                // the table is empty; id stays local so iGroupID changes only after every write
                // succeeds.
                if (id == 0)
                {
                    cmd.CommandText = "Select top 1 ManageGroupID from ManageGroup Order by ManageGroupID DESC";
                    OleDbDataReader dr = cmd.ExecuteReader();
                    id = dr.Read() ? int.Parse(dr[0].ToString()) + 1 : 1;
                    dr.Close();
                    dr.Dispose();
                    cmd.CommandText = "Insert into ManageGroup (ManageGroupID,ManageGroupName,Description) values (?,?,?)";
                    // OleDb binds ? placeholders by position, so parameters are added in column
                    // order and their names are not matched.
                    cmd.Parameters.AddWithValue("@ID", id);
                    cmd.Parameters.AddWithValue("@Name", name);
                    cmd.Parameters.AddWithValue("@Desc", textBoxX2.Text);
                }
                else
                {
                    cmd.CommandText = "Update ManageGroup Set ManageGroupName=?, Description=? Where ManageGroupID=?";
                    cmd.Parameters.AddWithValue("@Name", name);
                    cmd.Parameters.AddWithValue("@Desc", textBoxX2.Text);
                    cmd.Parameters.AddWithValue("@ID", id);
                }
                cmd.ExecuteNonQuery();

                // The permits are written anew: one Manage row for each checked route and team.
                cmd.Parameters.Clear();
                // Every Manage row of the group is deleted, whatever its AllowAccess, even though
                // LoadPermits reads only the allowed ones.
                cmd.CommandText = "Delete From Manage Where ManageGroupID=?";
                cmd.Parameters.AddWithValue("@ID", id);
                cmd.ExecuteNonQuery();
                // Set once here; SavePermits only swaps in new parameters for each checked node.
                cmd.CommandText = "Insert into Manage (ManageGroupID,RouteID,AllowAccess,RouteType) values (?,?,1,?)";
                // Routes are written with RouteType 0 and teams with 1.
                SavePermits(cmd, id, advTree1.Nodes, 0);
                SavePermits(cmd, id, advTree2.Nodes, 1);
            }
            catch (Exception Err)
            {
                // The dialog stays open, and the public fields keep their old values.
                MessageBox.Show(Err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                cmd.Dispose();
                return;
            }
            cmd.Dispose();
            iGroupID = id;
            sName = name;
            sDesc = textBoxX2.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void SavePermits(OleDbCommand cmd, int GroupID, NodeCollection nodes, int RouteType)
        {
            foreach (Node nod in nodes)
            {
                // Only checked nodes get a row, each with freshly added parameters.
                if (nod.Checked)
                {
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@GroupID", GroupID);
                    cmd.Parameters.AddWithValue("@RouteID", long.Parse(nod.Name));
                    cmd.Parameters.AddWithValue("@RouteType", RouteType);
                    cmd.ExecuteNonQuery();
                }
                // Children are visited whether or not the parent is checked, so a ticked child
                // under an unticked parent is still saved.
                SavePermits(cmd, GroupID, nod.Nodes, RouteType);
            }
        }
    }
}
