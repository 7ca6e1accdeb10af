/*
 * Adds check items to the route selected in advTree1 at the spot selected in advTree3, and drives
 * the item-editing controls around that. buttonX16_Click is the main path: it checks the input,
 * then writes an ItemTable row and a CheckTable row, an optional unit, one set of rows per option,
 * and finally the RouteCheckItem row, and then reloads the grid of items still available. New keys
 * come from one of two schemes: the table-wide highest ID plus one, or the lowest IDT tid not yet
 * used for the route. All database work goes through the form's cnn connection, and errors appear
 * in a message box; ID getters then return -1. The bold entry in listViewEx3 marks the default
 * option, and defStr holds its text.
 */
namespace CardReader
{
    using DevComponents.AdvTree;
    using DevComponents.DotNetBar;
    using DevComponents.DotNetBar.Controls;
    using DevComponents.Editors;
    using StanyCalendarSelector;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class Routes : Form
    {
        /// <summary>
        /// Fills dgUsableCheckItems with ItemTable rows, joined to their type name, whose ItemID is
        /// not yet linked to a RouteCheckItem row for the selected route and spot. That link runs
        /// through CheckTable, because RouteCheckItem.ItemID holds a CheckTableID rather than an
        /// ItemID. Both tree nodes must be selected and their Name must parse as an int; otherwise
        /// the exception is caught and shown in a message box.
        /// </summary>
        private void LoadCheckItems()
        {
            OleDbCommand command = new OleDbCommand();
            OleDbDataAdapter adapter = new OleDbDataAdapter();
            DataTable table = new DataTable();
            try
            {
                command.Connection = cnn;
                command.CommandText = "SELECT ItemTable.ItemName, ItemTable.ItemType, ItemType.ItemTypeName, ItemTable.ItemID FROM ItemTable INNER JOIN ItemType ON ItemTable.ItemType = ItemType.ItemTypeID WHERE (ItemTable.ItemID NOT IN (SELECT CheckTable_1.ItemID FROM CheckTable AS CheckTable_1 INNER JOIN RouteCheckItem ON CheckTable_1.RouteID = RouteCheckItem.RouteID AND CheckTable_1.CheckTableID = RouteCheckItem.ItemID WHERE (RouteCheckItem.RouteID = ?) AND (RouteCheckItem.LocusID = ?)))";
                // OleDb binds the ? markers by position, so RouteID must be added before LocusID
                // whatever names are used.
                command.Parameters.AddWithValue("@RouteID", System.Convert.ToInt32(this.advTree1.SelectedNode.Name));
                command.Parameters.AddWithValue("@LocusID", System.Convert.ToInt32(this.advTree3.SelectedNode.Name));
                adapter.SelectCommand = command;
                adapter.Fill(table);
                this.dgUsableCheckItems.DataSource = table;
                this.dgUsableCheckItems.Columns[3].Visible = false;
                this.dgUsableCheckItems.Columns[5].Visible = false;
                // The loop starts at 1, so column 0 stays editable and every later column is
                // read-only.
                for (int i = 1; i < this.dgUsableCheckItems.Columns.Count; i++)
                {
                    this.dgUsableCheckItems.Columns[i].ReadOnly = true;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // These disposals come after the catch, so they run whether or not the query failed;
            // the DataTable is not disposed because the grid still uses it as its data source.
            command.Dispose();
            adapter.Dispose();
        }

        /// <summary>
        /// Makes the selected option the default by swapping fonts with the currently bold item, so
        /// there is still only one bold entry. If the selected item is already bold, it swaps with
        /// itself and nothing changes. defStr takes the selected text even when no bold item was
        /// found.
        /// </summary>
        private void buttonX21_Click(object sender, EventArgs e)
        {
            if (this.listViewEx3.SelectedItems.Count > 0)
            {
                foreach (ListViewItem item in this.listViewEx3.Items)
                {
                    if (item.Font.Bold)
                    {
                        Font font = item.Font;
                        item.Font = this.listViewEx3.SelectedItems[0].Font;
                        this.listViewEx3.SelectedItems[0].Font = font;
                        break;
                    }
                }
                this.defStr = this.listViewEx3.SelectedItems[0].Text;
            }
        }

        /// <summary>
        /// Removes the selected options. When the removed one is bold, the default passes to the
        /// next item, or to the previous one if the removed item was last. With A(bold), B and C,
        /// removing A makes B bold; with A, B and C(bold), removing C makes B bold. Removing a lone
        /// bold item leaves nothing bold.
        /// </summary>
        private void buttonX18_Click(object sender, EventArgs e)
        {
            if (this.listViewEx3.SelectedItems.Count > 0)
            {
                // The bold font copies the family and size of the first item, so the new default
                // looks like its neighbours.
                Font font = new Font(this.listViewEx3.Items[0].Font.FontFamily, this.listViewEx3.Items[0].Font.Size, FontStyle.Bold);
                foreach (ListViewItem item in this.listViewEx3.Items)
                {
                    if (item.Selected)
                    {
                        if (item.Font.Bold)
                        {
                            if (item.Index < (this.listViewEx3.Items.Count - 1))
                            {
                                this.listViewEx3.Items[item.Index + 1].Font = font;
                            }
                            else if (item.Index > 0)
                            {
                                this.listViewEx3.Items[item.Index - 1].Font = font;
                            }
                        }
                        this.listViewEx3.Items.Remove(item);
                    }
                }
            }
        }

        /// <summary>
        /// Moves each selected option up one place by swapping clones with the item above it.
        /// Because the font travels with the clone, the bold default stays with its text. Index 0
        /// is skipped because it cannot move up. With A, B, C and C selected, the list becomes A,
        /// C, B, and C is selected again at index 1. Scanning upward means an item just moved to
        /// i-1 is not visited again.
        /// </summary>
        private void buttonX19_Click(object sender, EventArgs e)
        {
            for (int i = 1; i < this.listViewEx3.Items.Count; i++)
            {
                if (this.listViewEx3.Items[i].Selected)
                {
                    ListViewItem item = (ListViewItem)this.listViewEx3.Items[i - 1].Clone();
                    this.listViewEx3.Items[i - 1] = (ListViewItem)this.listViewEx3.Items[i].Clone();
                    this.listViewEx3.Items[i] = item;
                    this.listViewEx3.Items[i - 1].Selected = true;
                }
            }
        }

        /// <summary>
        /// Mirror of buttonX19_Click for moving options down. It starts at Count-2 because the last
        /// item cannot move down, and it scans downward so an item just moved to i+1 is not moved
        /// again.
        /// </summary>
        private void buttonX20_Click(object sender, EventArgs e)
        {
            for (int i = this.listViewEx3.Items.Count - 2; i >= 0; i--)
            {
                if (this.listViewEx3.Items[i].Selected)
                {
                    ListViewItem item = (ListViewItem)this.listViewEx3.Items[i + 1].Clone();
                    this.listViewEx3.Items[i + 1] = (ListViewItem)this.listViewEx3.Items[i].Clone();
                    this.listViewEx3.Items[i] = item;
                    this.listViewEx3.Items[i + 1].Selected = true;
                }
            }
        }

        private void buttonX17_Click(object sender, EventArgs e)
        {
            // The option goes into listViewEx3 only; buttonX16 writes the list. The first option
            // added is bold, the default.
            if (this.comboBoxEx5.Text.Trim().Length == 0)
            {
                return;
            }
            // Duplicate option texts are not checked, so the same text can be added twice.
            ListViewItem item = this.listViewEx3.Items.Add(this.comboBoxEx5.Text.Trim());
            // Only the first option becomes bold; later ones keep the normal font until buttonX21
            // moves the default.
            if (this.listViewEx3.Items.Count == 1)
            {
                item.Font = new Font(item.Font.FontFamily, item.Font.Size, FontStyle.Bold);
                this.defStr = item.Text;
            }
            this.comboBoxEx5.Text = "";
            this.comboBoxEx5.Focus();
        }

        /// <summary>
        /// Enter (13) adds the typed option as if buttonX17 were clicked; Tab (9) moves on to
        /// buttonX17, the next stop in the option-page tab chain.
        /// </summary>
        private void comboBoxEx5_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 13)
            {
                this.buttonX17_Click(sender, e);
            }
            else if (e.KeyValue == 9)
            {
                this.buttonX17.Focus();
            }
        }

        /// <summary>
        /// Clicking a numeric input gives it keyboard focus directly.
        /// </summary>
        private void doubleInput1_Click(object sender, EventArgs e)
        {
            this.doubleInput1.Focus();
        }

        private void doubleInput2_Click(object sender, EventArgs e)
        {
            this.doubleInput2.Focus();
        }

        private void doubleInput3_Click(object sender, EventArgs e)
        {
            this.doubleInput3.Focus();
        }

        /// <summary>
        /// Start of a hand-built Tab order. On page 0 it runs comboBoxEx1, comboBoxEx2,
        /// doubleInput1, doubleInput2, doubleInput3, buttonX16, buttonX15, then back to
        /// comboBoxEx1. On the option page it runs comboBoxEx1, comboBoxEx5, buttonX17,
        /// listViewEx3, buttonX21, buttonX18, buttonX19, buttonX20, buttonX16, buttonX15.
        /// </summary>
        private void comboBoxEx1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                if (this.tabControl1.SelectedTabIndex == 0)
                {
                    this.comboBoxEx2.Focus();
                }
                else
                {
                    this.comboBoxEx5.Focus();
                }
            }
        }

        private void comboBoxEx2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                this.doubleInput1.Focus();
            }
        }

        private void doubleInput2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                this.doubleInput3.Focus();
            }
        }

        private void doubleInput3_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                this.buttonX16.Focus();
            }
        }

        private void buttonX16_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                this.buttonX15.Focus();
            }
        }

        private void buttonX15_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                this.comboBoxEx1.Focus();
            }
        }

        private void buttonX17_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                this.listViewEx3.Focus();
            }
        }

        private void listViewEx3_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                this.buttonX21.Focus();
            }
        }

        private void buttonX21_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                this.buttonX18.Focus();
            }
        }

        private void buttonX18_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                this.buttonX19.Focus();
            }
        }

        private void buttonX19_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                this.buttonX20.Focus();
            }
        }

        private void buttonX20_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                this.buttonX16.Focus();
            }
        }

        private void doubleInput1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\t')
            {
                this.doubleInput2.Focus();
            }
        }

        private void comboBoxEx2_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// 0 writes to label10, which buttonX16 uses for success; any other value writes to
        /// label11, used for input errors.
        /// </summary>
        private void ShowMessage(int i, string msg)
        {
            if (i == 0)
            {
                this.label10.Text = msg;
            }
            else
            {
                this.label11.Text = msg;
            }
        }

        private void buttonX16_Click(object sender, EventArgs e)
        {
            // Page 0 makes a numeric item with its unit and values, page 1 an option item with
            // the options of listViewEx3 in their order; the default option is the bold one.
            if (!UserInfo.UserRight.EditCheckItem || this.advTree1.SelectedNode == null || this.advTree3.SelectedNode == null || this.comboBoxEx1.Text.Trim().Length == 0)
            {
                // Returns without a message if the user lacks the edit right, the route or spot is
                // not selected, or the trimmed item name is empty.
                return;
            }
            // Any tab other than 0 is treated as the option page, so itemType is always 0
            // (numeric) or 1 (option).
            int itemType = this.tabControl1.SelectedTabIndex == 0 ? 0 : 1;
            double max = this.doubleInput1.Value, min = this.doubleInput2.Value, def = this.doubleInput3.Value;
            // Numeric values must satisfy min <= default <= max. max 10, min 2, default 12 is
            // rejected because default > max; max = min = default = 5 passes.
            if (itemType == 0 && (max < min || def > max || def < min))
            {
                this.ShowMessage(1, cStr.GetStr(mName, "ValueError", "Max >= Default >= Min"));
                return;
            }
            if (itemType == 1 && this.listViewEx3.Items.Count == 0)
            {
                this.ShowMessage(1, cStr.GetStr(mName, "NoOption", "Add an option first"));
                return;
            }
            int routeID = System.Convert.ToInt32(this.advTree1.SelectedNode.Name);
            int spotID = System.Convert.ToInt32(this.advTree3.SelectedNode.Name);
            // GenNewItemTableID inserts the ItemTable row with the next global ItemID.
            // GetNewRouteCheckTableID then links it to the route in CheckTable, and the
            // CheckTableID it returns is the item ID used below.
            int itemID = this.GetNewRouteCheckTableID(this.GenNewItemTableID(this.comboBoxEx1.Text.Trim(), itemType), routeID);
            // Returning here stops before any unit, option or RouteCheckItem row is written.
            if (itemID < 0)
            {
                return;
            }
            // unitID stays 0 for option items and for numeric items with no unit text.
            int unitID = 0;
            if (itemType == 0 && this.comboBoxEx2.Text.Trim().Length > 0)
            {
                // Each call writes a new UnitTable row and then a RouteUnit row for this route;
                // the RouteUnitID returned is what RouteCheckItem stores.
                unitID = this.GetNewUnitTableID(this.comboBoxEx2.Text.Trim(), this.GenNewUnitTableID(this.comboBoxEx2.Text.Trim()), routeID);
            }
            if (itemType == 1)
            {
                // Option items store 0 for max and min, and def becomes the RouteLogicItemID of
                // the bold option, or stays 0 if none is bold. With Yes(bold) and No, the group
                // rows get orders 1 and 2, and def is Yes's RouteLogicItemID.
                max = min = def = 0;
                for (int i = 0; i < this.listViewEx3.Items.Count; i++)
                {
                    int logicID = this.GetNewOptionTableID(this.GenNewLogicTableID(this.listViewEx3.Items[i].Text), routeID);
                    // The group ID is read fresh for each option after the previous insert, so IDs
                    // rise by one per option within the route.
                    this.WriteSpotOptionItemGroup(this.GetNewSpotOptionItemID(routeID), routeID, spotID, itemID, logicID, i + 1);
                    if (this.listViewEx3.Items[i].Font.Bold)
                    {
                        def = logicID;
                    }
                }
            }
            // The RouteCheckItem row is written last, so it refers to CheckTable, unit and option
            // rows that already exist.
            this.WriteRouteCheckItemTable(this.GetNewCheckItemTableID(), routeID, spotID, itemID, itemType, unitID, def, max, min);
            // Adds one to the item count shown in column 3 of the spot node; that cell must hold
            // integer text.
            this.advTree3.SelectedNode.Cells[3].Text = (System.Convert.ToInt32(this.advTree3.SelectedNode.Cells[3].Text) + 1).ToString();
            this.ShowMessage(0, cStr.GetStr(mName, "ItemAdded", "Item added"));
            this.comboBoxEx1.Text = "";
            this.listViewEx3.Items.Clear();
            this.defStr = "";
            // Reloading removes the new item from the grid, since it is now linked to this route
            // and spot.
            this.LoadCheckItems();
        }

        /// <summary>
        /// Writes one RouteCheckItem row from the values given. SpotID goes to LocusID and UnitID
        /// to RouteUnitID. Errors are shown but not reported back, so buttonX16 carries on either
        /// way.
        /// </summary>
        private void WriteRouteCheckItemTable(int RouteCheckItemID, int RouteID, int SpotID, int ItemID, int ItemType, int UnitID, double def, double max, double min)
        {
            OleDbCommand command = new OleDbCommand();
            command.Connection = this.cnn;
            try
            {
                command.CommandText = string.Concat(new object[] { "INSERT INTO [RouteCheckItem] ([RouteCheckItemID],[RouteID],[LocusID],[ItemID],[ItemType],[DefaultValue],[MaxValue],[MinValue],[RouteUnitID]) VALUES (", RouteCheckItemID, ",", RouteID, ",", SpotID, ",", ItemID, ",", ItemType, ",", def, ",", max, ",", min, ",", UnitID, ")" });
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            command.Dispose();
        }

        /// <summary>
        /// Returns the highest RouteCheckItemID in the whole table plus one (41 gives 42), or 1
        /// when the table is empty, or -1 after an error. It only reads; the row is inserted later
        /// by WriteRouteCheckItemTable.
        /// </summary>
        private int GetNewCheckItemTableID()
        {
            OleDbCommand command = new OleDbCommand();
            int num = -1;
            try
            {
                command.CommandText = "Select top 1 RouteCheckItemID From RouteCheckItem Order By RouteCheckItemID DESC";
                command.Connection = this.cnn;
                OleDbDataReader reader = command.ExecuteReader();
                if (!reader.Read())
                {
                    num = 1;
                }
                else
                {
                    num = int.Parse(reader[0].ToString()) + 1;
                }
                reader.Close();
                reader.Dispose();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                num = -1;
            }
            command.Dispose();
            return num;
        }

        /// <summary>
        /// Takes the smallest IDT tid not yet used as a CheckTableID for this route, so IDs are
        /// numbered per route and gaps left by deletions are reused. If the route uses 1, 2 and 4,
        /// it gets 3. When no tid is free it falls back to BaseIndex. It then inserts the
        /// CheckTable row linking the ID to tItemID and returns the ID, or -1 on error.
        /// </summary>
        private int GetNewRouteCheckTableID(int tItemID, int RouteID, int BaseIndex = 1)
        {
            OleDbCommand command = new OleDbCommand();
            command.Connection = this.cnn;
            int num = -1;
            try
            {
                command.CommandText = "Select tid from IDT Where tid Not IN(Select CheckTableID From CheckTable Where RouteID=" + RouteID + ") Order By tid";
                command.Connection = this.cnn;
                OleDbDataReader reader = command.ExecuteReader();
                if (!reader.Read())
                {
                    num = BaseIndex;
                }
                else
                {
                    num = int.Parse(reader[0].ToString());
                }
                reader.Close();
                reader.Dispose();
                command.CommandText = "Insert Into CheckTable(CheckTableID, RouteID, ItemID) Values (" + num + "," + RouteID + "," + tItemID + ")";
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                num = -1;
            }
            command.Dispose();
            return num;
        }

        /// <summary>
        /// Takes the highest ItemID in the table plus one, or BaseIndex when the table is empty,
        /// and inserts the item. The name is bound as a ? parameter, with null stored as an empty
        /// string. Each call makes a new row, even for a name that already exists. Returns the
        /// ItemID, or -1 on error.
        /// </summary>
        private int GenNewItemTableID(string ItemName, int ItemType, int BaseIndex = 1)
        {
            OleDbCommand command = new OleDbCommand();
            command.Connection = this.cnn;
            int num = -1;
            try
            {
                command.CommandText = "Select Top 1 ItemID From ItemTable Order By ItemID DESC";
                command.Connection = this.cnn;
                OleDbDataReader reader = command.ExecuteReader();
                if (!reader.Read())
                {
                    num = BaseIndex;
                }
                else
                {
                    num = int.Parse(reader[0].ToString()) + 1;
                }
                reader.Close();
                reader.Dispose();
                command.CommandText = "Insert Into ItemTable (ItemID, ItemName, ItemType) Values (" + num + ",?," + ItemType + ")";
                command.Parameters.AddWithValue("@ItemName", ItemName ?? string.Empty);
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                num = -1;
            }
            command.Dispose();
            return num;
        }

        /// <summary>
        /// Writes one option row for an item at a spot: LogicID is the RouteLogicItemID from
        /// GetNewOptionTableID, ItemID is the CheckTableID, and Order is the 1-based position from
        /// listViewEx3. Errors are shown and not returned.
        /// </summary>
        private void WriteSpotOptionItemGroup(int GroupID, int RouteID, int SpotID, int ItemID, int LogicID, int Order)
        {
            OleDbCommand command = new OleDbCommand();
            command.Connection = this.cnn;
            try
            {
                command.CommandText = string.Concat(new object[] { "INSERT INTO [SpotOptionItemGroup] ([SpotOptionItemGroupID],[ItemID],[SpotID],[RouteID],[LogicOptionID], [Orders]) VALUES (", GroupID, ",", ItemID, ",", SpotID, ",", RouteID, ",", LogicID, ",", Order, ")" });
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            command.Dispose();
        }

        /// <summary>
        /// Returns the highest group ID within this route plus one, or 1 when the route has none,
        /// so the same ID can occur on different routes. Returns -1 on error. It does not insert.
        /// </summary>
        private int GetNewSpotOptionItemID(int RouteID)
        {
            OleDbCommand command = new OleDbCommand();
            command.Connection = this.cnn;
            int num = -1;
            try
            {
                command.CommandText = "Select Top 1 SpotOptionItemGroupID From SpotOptionItemGroup Where RouteID=" + RouteID + " Order By SpotOptionItemGroupID DESC";
                OleDbDataReader reader = command.ExecuteReader();
                if (!reader.Read())
                {
                    num = 1;
                }
                else
                {
                    num = int.Parse(reader[0].ToString()) + 1;
                }
                reader.Close();
                reader.Dispose();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                num = -1;
            }
            command.Dispose();
            return num;
        }

        /// <summary>
        /// Uses the same lowest-free-tid scheme as GetNewRouteCheckTableID, but over
        /// RouteLogicItems, and falls back to 0 instead of a base index. It then inserts the row
        /// linking the ID to the LogicTable ID tOptionID for this route.
        /// </summary>
        private int GetNewOptionTableID(int tOptionID, int RouteID)
        {
            OleDbCommand command = new OleDbCommand();
            command.Connection = this.cnn;
            int num = -1;
            try
            {
                command.CommandText = "Select tid from IDT Where tid not in (Select RouteLogicItemID From RouteLogicItems Where RouteID=" + RouteID + ") Order by tid";
                command.Connection = this.cnn;
                OleDbDataReader reader = command.ExecuteReader();
                if (!reader.Read())
                {
                    num = 0;
                }
                else
                {
                    num = int.Parse(reader[0].ToString());
                }
                reader.Close();
                reader.Dispose();
                command.CommandText = "Insert Into RouteLogicItems (RouteLogicItemID, RouteID, LogicID) Values (" + num + "," + RouteID + "," + tOptionID + ")";
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                num = -1;
            }
            command.Dispose();
            return num;
        }

        /// <summary>
        /// Takes the highest LogicID plus one, or BaseIndex when the table is empty, and inserts
        /// the option name as a parameter. Each added option gets its own row, even when its text
        /// matches an existing one. Returns -1 on error.
        /// </summary>
        private int GenNewLogicTableID(string LogicName, int BaseIndex = 1)
        {
            OleDbCommand command = new OleDbCommand();
            command.Connection = this.cnn;
            int num = -1;
            try
            {
                command.CommandText = "Select Top 1 LogicID from LogicTable Order By LogicID DESC";
                command.Connection = this.cnn;
                OleDbDataReader reader = command.ExecuteReader();
                if (!reader.Read())
                {
                    num = BaseIndex;
                }
                else
                {
                    num = int.Parse(reader[0].ToString()) + 1;
                }
                reader.Close();
                reader.Dispose();
                command.CommandText = "Insert Into LogicTable (LogicID, LogicName) Values (" + num + ",?)";
                command.Parameters.AddWithValue("@LogicName", LogicName ?? string.Empty);
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                num = -1;
            }
            command.Dispose();
            return num;
        }

        /// <summary>
        /// Takes the lowest IDT tid not yet used as a RouteUnitID for this route, or 0 when none is
        /// free. It then inserts the RouteUnit row linking it to the UnitTable ID tUnitID and
        /// returns it, or -1 on error.
        /// </summary>
        private int GetNewUnitTableID(string UnitName, int tUnitID, int RouteID)
        {
            OleDbCommand command = new OleDbCommand();
            command.Connection = this.cnn;
            int num = -1;
            try
            {
                command.CommandText = "Select tid from IDT where tid not in(Select RouteUnitID from RouteUnit Where RouteID=" + RouteID + ") order by tid";
                command.Connection = this.cnn;
                OleDbDataReader reader = command.ExecuteReader();
                if (!reader.Read())
                {
                    num = 0;
                }
                else
                {
                    num = int.Parse(reader[0].ToString());
                }
                reader.Close();
                reader.Dispose();
                command.CommandText = "Insert Into RouteUnit (RouteUnitID, UnitID, RouteID) Values (" + num + "," + tUnitID + "," + RouteID + ")";
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                num = -1;
            }
            command.Dispose();
            return num;
        }

        /// <summary>
        /// Takes the highest UnitID plus one, or BaseIndex when the table is empty, and inserts the
        /// unit name as a parameter, giving a new UnitTable row on every call.
        /// </summary>
        private int GenNewUnitTableID(string UnitName, int BaseIndex = 1)
        {
            OleDbCommand command = new OleDbCommand();
            command.Connection = this.cnn;
            int num = -1;
            try
            {
                command.CommandText = "Select Top 1 UnitID From UnitTable Order By UnitID DESC";
                command.Connection = this.cnn;
                OleDbDataReader reader = command.ExecuteReader();
                if (!reader.Read())
                {
                    num = BaseIndex;
                }
                else
                {
                    num = int.Parse(reader[0].ToString()) + 1;
                }
                reader.Close();
                reader.Dispose();
                command.CommandText = "Insert Into UnitTable (UnitID, UnitName) Values (" + num + ",?)";
                command.Parameters.AddWithValue("@UnitName", UnitName ?? string.Empty);
                command.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                num = -1;
            }
            command.Dispose();
            return num;
        }

        private void comboBoxEx1_TextChanged(object sender, EventArgs e)
        {
            // This tests the untrimmed text, so spaces alone enable the button; buttonX16_Click
            // then returns because the trimmed name is empty.
            this.buttonX16.Enabled = this.comboBoxEx1.Text.Length > 0;
        }

        private void dataGridViewX2_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            // Writes the 1-based row number into column 1 whenever a row is painted, so row 0
            // shows 1 and numbers follow the display order.
            this.dataGridViewX2.Rows[e.RowIndex].Cells[1].Value = e.RowIndex + 1;
        }

        private void dataGridViewX2_Leave(object sender, EventArgs e)
        {
            // Commits any cell edit still in progress when focus leaves the grid, so the edited
            // value reaches the grid's data.
            this.dataGridViewX2.EndEdit();
        }

        private void checkBoxX2_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void checkBoxX5_CheckedChanged(object sender, EventArgs e)
        {
            // The date selector is visible only while the box is checked. Checking sets
            // PatrolDateMode to 2; unchecking leaves the mode as it was.
            this.stanyDateSelector1.Visible = this.checkBoxX5.Checked;
            if (this.checkBoxX5.Checked)
            {
                this.PatrolDateMode = 2;
            }
        }

        /// <summary>
        /// Sets PlanOrRoute to 1. If no route is selected, or the node named "0" is, it clears the
        /// plan list and tree and hides the editor. Otherwise it reloads the route's plan only
        /// while NeedLoadPlan is set, and clears the flag so later clicks keep what is shown.
        /// </summary>
        private void tabPlan_Click(object sender, EventArgs e)
        {
            this.PlanOrRoute = 1;
            if (this.advTree1.SelectedNode == null || this.advTree1.SelectedNode.Name == "0")
            {
                this.listViewEx5.Items.Clear();
                this.advTree2.Nodes.Clear();
                HideEditor();
            }
            else
            {
                if (!this.NeedLoadPlan)
                {
                    return;
                }
                this.listViewEx5.Items.Clear();
                this.advTree2.Nodes.Clear();
                LoadPlan(System.Convert.ToInt32(this.advTree1.SelectedNode.Name));
                this.NeedLoadPlan = false;
            }
        }
    }
}
