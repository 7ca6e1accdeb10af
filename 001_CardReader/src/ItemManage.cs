/*
 * Maintains check items, options and units, showing each table in its own list view. A three-node
 * tree chooses which list is visible. The connection is opened in Load, used by Query for every
 * list, and closed in FormClosing. pIndex, set when a node is clicked, decides which list the Add
 * and Edit buttons act on and which editor they open. The Edit path passes the row's ID, parsed
 * from the item's Name, along with the values shown in that row.
 */
namespace CardReader
{
    using DevComponents.AdvTree;
    using DevComponents.DotNetBar;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Windows.Forms;

    /// <summary>
    /// Base data: check items (tree node 0), options (node 1) and units (node 2), each in its own
    /// list. An item's Name holds the row ID. The editors call LoadItems, LoadOptions and LoadUnits
    /// back through pParent.
    /// </summary>
    public partial class ItemManage : Office2007Form
    {
        private const string mName = "ItemManage";
        /// <summary>
        /// Starts at 0, which matches listViewEx1 being the only list the designer leaves visible.
        /// </summary>
        private int pIndex;
        private OleDbConnection cnn = new OleDbConnection();
        private string[] ItemTypes;

        public ItemManage()
        {
            this.InitializeComponent();
        }

        private void ItemManage_Load(object sender, EventArgs e)
        {
            // The interface is built before the connection opens, so titles and tree nodes appear
            // even if opening fails.
            this.LoadInterface();
            CConnection connection = new CConnection(Application.StartupPath);
            try
            {
                this.cnn.ConnectionString = connection.getConnection();
                this.cnn.Open();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // After a failed open the three lists are not loaded and stay empty.
                return;
            }
            this.LoadItems();
            this.LoadOptions();
            this.LoadUnits();
        }

        private void ItemManage_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.cnn.State == ConnectionState.Open)
            {
                this.cnn.Close();
            }
            this.cnn.Dispose();
        }

        private void LoadInterface()
        {
            this.Text = cStr.GetStr(mName, "Title", "Check Items, Options and Units");
            this.advTree1.Nodes.Clear();
            foreach (string s in new string[] { cStr.GetStr(mName, "Items", "Check Items"), cStr.GetStr(mName, "Options", "Options"), cStr.GetStr(mName, "Units", "Units") })
            {
                Node node = new Node();
                node.Text = s;
                this.advTree1.Nodes.Add(node);
            }
            this.buttonItem1.Text = cStr.GetStr(mName, "Add", "Add");
            this.buttonItem2.Text = cStr.GetStr(mName, "Edit", "Edit");
            this.columnHeader1.Text = cStr.GetStr(mName, "ItemName", "Item Name");
            this.columnHeader2.Text = cStr.GetStr(mName, "ValueType", "Value Type");
            this.columnHeader3.Text = cStr.GetStr(mName, "Comments", "Comments");
            this.columnHeader4.Text = cStr.GetStr(mName, "OptionName", "Option Name");
            this.columnHeader5.Text = cStr.GetStr(mName, "UnitName", "Unit Name");
            // The type names come from the same string ItemEditor fills its combo with.
            this.ItemTypes = cStr.GetStr("Global", "ItemType", "Numeric\nOption").Split(new char[] { '\n' });
            // LoadItems indexes entry 1, so a localised string with fewer than two lines falls
            // back to the built-in pair.
            if (this.ItemTypes.Length < 2)
            {
                this.ItemTypes = "Numeric\nOption".Split(new char[] { '\n' });
            }
            // pIndex is not changed here; it already holds 0 from its default.
            this.advTree1.SelectedNode = this.advTree1.Nodes[0];
        }

        private DataTable Query(string sql)
        {
            DataTable table = new DataTable();
            try
            {
                OleDbCommand command = new OleDbCommand(sql, this.cnn);
                OleDbDataAdapter adapter = new OleDbDataAdapter();
                adapter.SelectCommand = command;
                adapter.Fill(table);
                adapter.Dispose();
                command.Dispose();
            }
            catch (Exception exception)
            {
                // After an error the returned table is empty, so the calling loader shows an empty
                // list.
                MessageBox.Show(exception.Message);
            }
            return table;
        }

        public void LoadItems()
        {
            this.listViewEx1.Items.Clear();
            foreach (DataRow row in this.Query("Select ItemID, ItemName, ItemType, Comments From ItemTable Order By ItemID").Rows)
            {
                ListViewItem item = this.listViewEx1.Items.Add(row["ItemName"].ToString());
                // Name holds the row ID that buttonItem2_Click parses back with int.Parse.
                item.Name = row["ItemID"].ToString();
                // Tag keeps the type as the combo index ItemEditor stores.
                item.Tag = Convert.ToInt32("0" + row["ItemType"].ToString());
                // Type 1 shows the second type name, and any other value shows the first.
                item.SubItems.Add(this.ItemTypes[((int)item.Tag == 1) ? 1 : 0]);
                item.SubItems.Add(row["Comments"].ToString());
            }
        }

        public void LoadOptions()
        {
            this.listViewEx2.Items.Clear();
            foreach (DataRow row in this.Query("Select LogicID, LogicName From LogicTable Order By LogicID").Rows)
            {
                // The item's Name is set to the ID here, the same way as for items, so the edit
                // path can read it.
                this.listViewEx2.Items.Add(row["LogicName"].ToString()).Name = row["LogicID"].ToString();
            }
        }

        public void LoadUnits()
        {
            this.listViewEx3.Items.Clear();
            foreach (DataRow row in this.Query("Select UnitID, UnitName From UnitTable Order By UnitID").Rows)
            {
                this.listViewEx3.Items.Add(row["UnitName"].ToString()).Name = row["UnitID"].ToString();
            }
        }

        /// <summary>
        /// Node 0 shows the items, 1 the options and 2 the units; pIndex tells the buttons which.
        /// </summary>
        private void advTree1_NodeClick(object sender, TreeNodeMouseEventArgs e)
        {
            // The index is the node's position, so the order of the three names in LoadInterface
            // sets the meaning of 0, 1 and 2.
            this.pIndex = e.Node.Index;
            this.listViewEx1.Visible = this.pIndex == 0;
            this.listViewEx2.Visible = this.pIndex == 1;
            this.listViewEx3.Visible = this.pIndex == 2;
        }

        private void buttonItem1_Click(object sender, EventArgs e)
        {
            // Each editor reloads the list itself while it stays open for more; closing with OK
            // after the first add does not, so the list is reloaded here.
            switch (this.pIndex)
            {
                case 0:
                    // ID 0 opens the editor in add mode.
                    if (new ItemEditor { gItemID = 0, pParent = this }.ShowDialog() == DialogResult.OK)
                    {
                        this.LoadItems();
                    }
                    break;

                case 1:
                    if (new ItemOptionEditor { pOptionID = 0, pParent = this }.ShowDialog() == DialogResult.OK)
                    {
                        this.LoadOptions();
                    }
                    break;

                case 2:
                    if (new ItemUnitEditor { pUnitID = 0, pParent = this }.ShowDialog() == DialogResult.OK)
                    {
                        this.LoadUnits();
                    }
                    break;
            }
        }

        /// <summary>
        /// The editors reload the list themselves after a rename.
        /// </summary>
        private void buttonItem2_Click(object sender, EventArgs e)
        {
            // The list is picked with the same pIndex mapping as the tree click.
            ListView list = (this.pIndex == 0) ? this.listViewEx1 : ((this.pIndex == 1) ? this.listViewEx2 : this.listViewEx3);
            // With nothing selected, for example on a double click over empty space, nothing
            // opens.
            if (list.SelectedItems.Count <= 0)
            {
                return;
            }
            ListViewItem item = list.SelectedItems[0];
            int id = int.Parse(item.Name);
            switch (this.pIndex)
            {
                case 0:
                    // Type, name and comments are taken from the list row, not read again from the
                    // table.
                    new ItemEditor { gItemID = id, pItemName = item.Text, pItemType = (int)item.Tag, pComments = item.SubItems[2].Text, pParent = this }.ShowDialog();
                    break;

                case 1:
                    new ItemOptionEditor { pOptionID = id, pOptionName = item.Text, pParent = this }.ShowDialog();
                    break;

                case 2:
                    new ItemUnitEditor { pUnitID = id, pUnitName = item.Text, pParent = this }.ShowDialog();
                    break;
            }
        }

        private void listViewEx_DoubleClick(object sender, EventArgs e)
        {
            // A double click on any of the three lists runs the same edit path as the Edit button.
            this.buttonItem2_Click(sender, e);
        }
    }
}
