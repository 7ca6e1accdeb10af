using System;
using System.Data.OleDb;
using System.Windows.Forms;

namespace CardReader
{
    public partial class Routes : Form
    {
        /// <summary>
        /// Writes the advTree2 overlay editors back into PreNode, as advTree2_AfterNodeSelect does
        /// when a row is left: the times only when the window is longer than zero, and Tag "2"
        /// marks the spot as edited either way. PreNode is released, since the editors are hidden
        /// next.
        /// </summary>
        private void SaveEditor()
        {
            DateTime t1 = new DateTime(2000, 1, 1, dt1.Value.Hour, dt1.Value.Minute, dt1.Value.Second);
            DateTime t2 = new DateTime(2000, 1, 1, dt2.Value.Hour, dt2.Value.Minute, dt2.Value.Second);
            if (cx.Checked)
            {
                t2 = t2.AddDays(1);
            }
            if (t2.Subtract(t1).TotalSeconds > 0)
            {
                PreNode.Cells[2].Text = dt1.Value.ToLongTimeString();
                PreNode.Cells[3].Text = dt2.Value.ToLongTimeString();
                PreNode.Cells[4].Checked = cx.Checked;
                PreNode.Cells[5].Text = cb.Text;
            }
            PreNode.Tag = "2";
            Edit = false;
            PreNode = null;
        }

        /// <summary>
        /// Fills the unit editor of listViewEx2 with every unit; the item's ID is UnitTable.UnitID.
        /// </summary>
        private void LoadUnit()
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            comboBoxEx6.Items.Clear();
            try
            {
                cmd.CommandText = "Select UnitID, UnitName From UnitTable Order By UnitID";
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    comboBoxEx6.Items.Add(new CUnitItem(dr["UnitName"].ToString(), dr["UnitID"].ToString()));
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
        }

        /// <summary>
        /// A spot picked in advTree3 lists its check items and, with the EditCheckItem right,
        /// allows adding to it.
        /// </summary>
        private void advTree3_AfterNodeSelect(object sender, DevComponents.AdvTree.AdvTreeNodeEventArgs e)
        {
            btnAddCheckItem.Enabled = advTree3.SelectedNode != null && UserInfo.UserRight.EditCheckItem;
            LoadSpotCheckItems();
        }

        /// <summary>
        /// Fills lstSpotCheckItems with the items of the selected spot; the item's Tag is
        /// RouteCheckItemID.
        /// </summary>
        private void LoadSpotCheckItems()
        {
            lstSpotCheckItems.Items.Clear();
            if (advTree1.SelectedNode == null || advTree3.SelectedNode == null)
            {
                return;
            }
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            try
            {
                cmd.CommandText = "SELECT RouteCheckItem.RouteCheckItemID, ItemTable.ItemName, ItemType.ItemTypeName FROM RouteCheckItem INNER JOIN CheckTable ON CheckTable.CheckTableID = RouteCheckItem.ItemID AND CheckTable.RouteID = RouteCheckItem.RouteID INNER JOIN ItemTable ON ItemTable.ItemID = CheckTable.ItemID LEFT OUTER JOIN ItemType ON ItemType.ItemTypeID = RouteCheckItem.ItemType WHERE (RouteCheckItem.RouteID = ?) AND (RouteCheckItem.LocusID = ?) ORDER BY RouteCheckItem.RouteCheckItemID";
                cmd.Parameters.AddWithValue("@RouteID", Convert.ToInt32(advTree1.SelectedNode.Name));
                cmd.Parameters.AddWithValue("@LocusID", Convert.ToInt32(advTree3.SelectedNode.Name));
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    ListViewItem item = new ListViewItem(dr["ItemName"].ToString());
                    item.SubItems.Add(dr["ItemTypeName"].ToString());
                    item.Tag = dr["RouteCheckItemID"].ToString();
                    lstSpotCheckItems.Items.Add(item);
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
        }

        private void btnAddCheckItem_Click(object sender, EventArgs e)
        {
            if (advTree1.SelectedNode == null || advTree3.SelectedNode == null)
            {
                return;
            }
            LoadCheckItems();
            textBoxDropDown2.ShowDropDown();
        }

        private void btnSelAllCheckItem_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dgUsableCheckItems.Rows)
            {
                row.Cells[0].Value = true;
            }
        }

        private void btnSelReverseCheckItems_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dgUsableCheckItems.Rows)
            {
                row.Cells[0].Value = !Convert.ToBoolean(row.Cells[0].Value);
            }
        }

        private void btnSelNoneCheckItem_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dgUsableCheckItems.Rows)
            {
                row.Cells[0].Value = false;
            }
        }

        private void buttonX40_Click(object sender, EventArgs e)
        {
            panel4.Visible = true;
            if (textBoxX2.Text.Trim().Length > 0)
            {
                comboBoxEx1.Text = textBoxX2.Text.Trim();
            }
            comboBoxEx1.Focus();
        }

        /// <summary>
        /// Each ticked item of dgUsableCheckItems gets its own CheckTable id for the route and a
        /// RouteCheckItem row on the selected spot, with no unit and zero values, as buttonX16_Click
        /// writes them.
        /// </summary>
        private void btnAddSelectedItemToSpot_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.EditCheckItem || advTree1.SelectedNode == null || advTree3.SelectedNode == null)
            {
                return;
            }
            dgUsableCheckItems.EndEdit();
            int routeID = Convert.ToInt32(advTree1.SelectedNode.Name);
            int spotID = Convert.ToInt32(advTree3.SelectedNode.Name);
            int added = 0;
            foreach (DataGridViewRow row in dgUsableCheckItems.Rows)
            {
                if (!Convert.ToBoolean(row.Cells[0].Value))
                {
                    continue;
                }
                int itemID = GetNewRouteCheckTableID(Convert.ToInt32(row.Cells["ItemID"].Value), routeID);
                if (itemID < 0)
                {
                    continue;
                }
                WriteRouteCheckItemTable(GetNewCheckItemTableID(), routeID, spotID, itemID, Convert.ToInt32(row.Cells["ItemType"].Value), 0, 0, 0, 0);
                added++;
            }
            advTree3.SelectedNode.Cells[3].Text = (Convert.ToInt32(advTree3.SelectedNode.Cells[3].Text) + added).ToString();
            textBoxDropDown2.CloseDropDown();
            LoadSpotCheckItems();
        }

        private void btnCancelAddCheckItem_Click(object sender, EventArgs e)
        {
            textBoxDropDown2.CloseDropDown();
        }
    }
}
