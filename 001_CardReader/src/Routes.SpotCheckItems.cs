/*
 * The code manages the check items of one spot on one route. It lists the spot's items, adds the
 * items ticked in dgUsableCheckItems, removes the selected items together with their option rows,
 * and copies a remembered spot's items onto other spots. The route id comes from the Name of
 * advTree1's selected node and the spot id from the Name of advTree3's selected node. Each add,
 * remove or copy adjusts the item count in the spot node's Cells[3] and then reloads the list
 * through LoadSpotCheckItems. buttonX28_Click has to run before buttonX33_Click, because it stores
 * the CopyRouteIndex and CopyIndex that the copy reads.
 */
using System;
using System.Data;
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
            // Both times are put on the same date so that only the time of day counts. For
            // example, 22:00 to 06:00 gives minus 16 hours, which is rejected unless cx is ticked.
            DateTime t1 = new DateTime(2000, 1, 1, dt1.Value.Hour, dt1.Value.Minute, dt1.Value.Second);
            DateTime t2 = new DateTime(2000, 1, 1, dt2.Value.Hour, dt2.Value.Minute, dt2.Value.Second);
            // With cx ticked the window ends on the next day, so 22:00 to 06:00 becomes plus 8
            // hours and is stored.
            if (cx.Checked)
            {
                t2 = t2.AddDays(1);
            }
            // Equal times, or an end before the start, leave the cells as they were.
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
            // The list is emptied before the query, so a failed query leaves it empty rather than
            // stale.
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
            // Removal follows the same condition as adding: a spot must be picked and the user
            // must hold the EditCheckItem right.
            btnRemoveCheckItem.Enabled = btnAddCheckItem.Enabled;
            LoadSpotCheckItems();
        }

        /// <summary>
        /// Fills lstSpotCheckItems with the items of the selected spot; the item's Tag is
        /// RouteCheckItemID. No item is picked then, so listViewEx2 is emptied.
        /// </summary>
        private void LoadSpotCheckItems()
        {
            lstSpotCheckItems.Items.Clear();
            // Calling the handler while the list is empty also hides textBoxX4 and comboBoxEx6 and
            // resets OldItemIndex. This stops an open editor from writing into a row of a spot
            // that is no longer shown.
            lstSpotCheckItems_SelectedIndexChanged(lstSpotCheckItems, EventArgs.Empty);
            // RouteCheckItem rows are keyed by both route and spot, so both selections are needed.
            if (advTree1.SelectedNode == null || advTree3.SelectedNode == null)
            {
                return;
            }
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            try
            {
                // RouteCheckItem.ItemID holds a route-level CheckTable id, not an ItemTable id, so
                // the join matches on CheckTableID and RouteID together. The LEFT join on ItemType
                // keeps items that have no type row; these show an empty type name.
                cmd.CommandText = "SELECT RouteCheckItem.RouteCheckItemID, ItemTable.ItemName, ItemType.ItemTypeName FROM RouteCheckItem INNER JOIN CheckTable ON CheckTable.CheckTableID = RouteCheckItem.ItemID AND CheckTable.RouteID = RouteCheckItem.RouteID INNER JOIN ItemTable ON ItemTable.ItemID = CheckTable.ItemID LEFT OUTER JOIN ItemType ON ItemType.ItemTypeID = RouteCheckItem.ItemType WHERE (RouteCheckItem.RouteID = ?) AND (RouteCheckItem.LocusID = ?) ORDER BY RouteCheckItem.RouteCheckItemID";
                // OleDb parameters are positional, so they must be added in the order of the ?
                // markers: RouteID first, then LocusID.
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
                // Convert.ToBoolean turns a cell value that was never set (null) into false, so
                // reversing ticks those rows.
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
            // The trimmed text is copied only when it is not blank; an empty box leaves
            // comboBoxEx1's text as it was.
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
            // EndEdit commits a check box that is still being edited, so the last tick clicked is
            // read with its new value.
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
                // GetNewRouteCheckTableID maps the base ItemID to a CheckTable id on this route. A
                // negative result skips the row, and the row is not counted.
                int itemID = GetNewRouteCheckTableID(Convert.ToInt32(row.Cells["ItemID"].Value), routeID);
                if (itemID < 0)
                {
                    continue;
                }
                // The four zeros are unit, default, max and min, in the order buttonX33_Click
                // passes them.
                WriteRouteCheckItemTable(GetNewCheckItemTableID(), routeID, spotID, itemID, Convert.ToInt32(row.Cells["ItemType"].Value), 0, 0, 0, 0);
                added++;
            }
            // The count shown grows by the rows written; for example, "4" with three rows written
            // becomes "7".
            advTree3.SelectedNode.Cells[3].Text = (Convert.ToInt32(advTree3.SelectedNode.Cells[3].Text) + added).ToString();
            textBoxDropDown2.CloseDropDown();
            LoadSpotCheckItems();
        }

        private void btnCancelAddCheckItem_Click(object sender, EventArgs e)
        {
            textBoxDropDown2.CloseDropDown();
        }

        private void btnSelAllSpots_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dataGridViewX2.Rows)
            {
                row.Cells[0].Value = true;
            }
        }

        private void btnSelReverseSpots_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dataGridViewX2.Rows)
            {
                row.Cells[0].Value = !Convert.ToBoolean(row.Cells[0].Value);
            }
        }

        private void btnSelNoneSpot_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dataGridViewX2.Rows)
            {
                row.Cells[0].Value = false;
            }
        }

        /// <summary>
        /// Removes the selected items of lstSpotCheckItems from the selected spot, the options of
        /// each item first.
        /// </summary>
        private void btnRemoveCheckItem_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.EditCheckItem || advTree1.SelectedNode == null || advTree3.SelectedNode == null || lstSpotCheckItems.SelectedItems.Count <= 0)
            {
                return;
            }
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            int removed = 0;
            try
            {
                foreach (ListViewItem item in lstSpotCheckItems.SelectedItems)
                {
                    // Both DELETE statements share these three parameters, so they are cleared and
                    // added again for each item. The same values fill the ? markers of both
                    // statements, in order.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@RouteID", Convert.ToInt32(advTree1.SelectedNode.Name));
                    cmd.Parameters.AddWithValue("@SpotID", Convert.ToInt32(advTree3.SelectedNode.Name));
                    cmd.Parameters.AddWithValue("@RouteCheckItemID", Convert.ToInt32(item.Tag));
                    // Option rows go first because the subquery finds their ItemID through the
                    // RouteCheckItem row that the next statement deletes. In the other order the
                    // subquery would match nothing and the option rows would stay.
                    cmd.CommandText = "DELETE FROM SpotOptionItemGroup WHERE RouteID=? AND SpotID=? AND ItemID IN (SELECT ItemID FROM RouteCheckItem WHERE RouteCheckItemID=?)";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "DELETE FROM RouteCheckItem WHERE RouteID=? AND LocusID=? AND RouteCheckItemID=?";
                    // Only rows actually deleted are counted, so a row that was already gone does
                    // not lower the spot's count.
                    removed += cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
            // This also runs after an error, subtracting only the items removed before it.
            advTree3.SelectedNode.Cells[3].Text = (Convert.ToInt32(advTree3.SelectedNode.Cells[3].Text) - removed).ToString();
            LoadSpotCheckItems();
        }

        private void buttonX28_Click(object sender, EventArgs e)
        {
            // A route whose Name is "0" cannot be the source of a copy.
            if (advTree1.SelectedNode == null || advTree1.SelectedNode.Name.Equals("0") || advTree3.SelectedNode == null)
            {
                return;
            }
            // Only the source is remembered here; nothing is written until buttonX33_Click.
            CopyRouteIndex = Convert.ToInt32(advTree1.SelectedNode.Name);
            CopyIndex = Convert.ToInt32(advTree3.SelectedNode.Name);
        }

        /// <summary>
        /// Writes the items of the copied spot and their options, both read once now, on each
        /// selected spot of the route, each with its own CheckTable, option and unit ids on that
        /// route, as buttonX16_Click makes them.
        /// </summary>
        private void buttonX33_Click(object sender, EventArgs e)
        {
            // A negative CopyIndex means no source has been remembered, and the copy does nothing.
            if (!UserInfo.UserRight.EditCheckItem || CopyIndex < 0 || advTree1.SelectedNode == null || advTree1.SelectedNode.Name.Equals("0") || advTree3.SelectedNode == null)
            {
                return;
            }
            int routeID = Convert.ToInt32(advTree1.SelectedNode.Name);
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            OleDbDataAdapter adp = new OleDbDataAdapter();
            adp.SelectCommand = cmd;
            DataTable items = new DataTable(), options = new DataTable();
            try
            {
                // BaseItemID is the ItemTable id behind the source route's CheckTable id, so the
                // target route can get its own CheckTable id. UnitID is the base unit reached
                // through RouteUnit; it is null when the item's RouteUnitID is 0.
                cmd.CommandText = "SELECT RouteCheckItem.ItemID, CheckTable.ItemID AS BaseItemID, RouteCheckItem.ItemType, DefaultValue, MaxValue, MinValue, RouteUnit.UnitID FROM RouteCheckItem INNER JOIN CheckTable ON CheckTable.CheckTableID = RouteCheckItem.ItemID AND CheckTable.RouteID = RouteCheckItem.RouteID LEFT OUTER JOIN RouteUnit ON RouteUnit.RouteUnitID = RouteCheckItem.RouteUnitID AND RouteUnit.RouteID = RouteCheckItem.RouteID AND RouteCheckItem.RouteUnitID <> 0 WHERE RouteCheckItem.RouteID=? AND RouteCheckItem.LocusID=? ORDER BY RouteCheckItem.RouteCheckItemID";
                cmd.Parameters.AddWithValue("@RouteID", CopyRouteIndex);
                cmd.Parameters.AddWithValue("@LocusID", CopyIndex);
                adp.Fill(items);
                // The two parameters added above are kept, and they fill this query's two markers
                // with the source route and spot.
                cmd.CommandText = "SELECT SpotOptionItemGroup.ItemID, SpotOptionItemGroup.LogicOptionID, RouteLogicItems.LogicID FROM SpotOptionItemGroup INNER JOIN RouteLogicItems ON RouteLogicItems.RouteLogicItemID = SpotOptionItemGroup.LogicOptionID AND RouteLogicItems.RouteID = SpotOptionItemGroup.RouteID WHERE SpotOptionItemGroup.RouteID=? AND SpotOptionItemGroup.SpotID=? ORDER BY SpotOptionItemGroup.Orders";
                adp.Fill(options);
                // Every selected spot receives the copy.
                for (int n = 0; n < advTree3.SelectedNodes.Count; n++)
                {
                    DevComponents.AdvTree.Node spot = advTree3.SelectedNodes[n];
                    int spotID = Convert.ToInt32(spot.Name), added = 0;
                    // Only the source spot on its own route is skipped; the same spot on a
                    // different route is still written.
                    if (routeID == CopyRouteIndex && spotID == CopyIndex)
                    {
                        continue;
                    }
                    foreach (DataRow row in items.Rows)
                    {
                        int itemID = GetNewRouteCheckTableID(Convert.ToInt32(row["BaseItemID"]), routeID);
                        if (itemID < 0)
                        {
                            continue;
                        }
                        int itemType = Convert.ToInt32(row["ItemType"]);
                        double copiedDef = Convert.ToDouble(row["DefaultValue"]), def = copiedDef;
                        // An item with no unit stores 0; otherwise it gets a unit id on the target
                        // route built from the base unit.
                        int unitID = row["UnitID"] == DBNull.Value ? 0 : GetNewUnitTableID("", Convert.ToInt32(row["UnitID"]), routeID);
                        // Items of type 1 carry options, which are found by the source's
                        // CheckTable ItemID.
                        if (itemType == 1)
                        {
                            DataRow[] itemOptions = options.Select("ItemID=" + Convert.ToInt32(row["ItemID"]));
                            for (int i = 0; i < itemOptions.Length; i++)
                            {
                                int logicID = GetNewOptionTableID(Convert.ToInt32(itemOptions[i]["LogicID"]), routeID);
                                // Orders start at 1 and follow the source's order, since the
                                // options were read sorted by Orders.
                                WriteSpotOptionItemGroup(GetNewSpotOptionItemID(routeID), routeID, spotID, itemID, logicID, i + 1);
                                // An option item's default is the source's LogicOptionID, so it is
                                // moved to the matching new slot. For example, a default of 12
                                // whose option gets new id 5 is stored as 5. If no option matches,
                                // the copied value is kept.
                                if (Convert.ToDouble(itemOptions[i]["LogicOptionID"]) == copiedDef)
                                {
                                    def = logicID;
                                }
                            }
                        }
                        WriteRouteCheckItemTable(GetNewCheckItemTableID(), routeID, spotID, itemID, itemType, unitID, def, Convert.ToDouble(row["MaxValue"]), Convert.ToDouble(row["MinValue"]));
                        added++;
                    }
                    // Each target spot's count grows by the items written to it.
                    spot.Cells[3].Text = (Convert.ToInt32(spot.Cells[3].Text) + added).ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            adp.Dispose();
            cmd.Dispose();
            // The list is reloaded for the spot selected in advTree3.
            LoadSpotCheckItems();
        }
    }
}
