/*
 * Manages the exception log entries tied to a route and to its spots, keeping the list views and
 * the SQL Server tables in step over the shared connection cnn. lstRouteExceptions holds the
 * route's entries, with each item's Name as the RouteExceptionID and a use count in sub-item 2;
 * lstExceptions holds the entries attached to the selected spot, with the ID in each item's Tag.
 * Each handler first checks the SetRoute right on the selected route node, then runs parameterized
 * commands and mirrors the result in the lists. Moves swap items in memory and then call
 * ReorderRouteExceptions to store each item's list index as its Orders value. Deletions from
 * RouteExceptions are gated by GetUseCountByRouteExceptionID, so only entries no spot references
 * are removed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.AdvTree;

namespace CardReader
{
    partial class Route010105
    {
        #region 清空站点关联异常日志信息
        /// <summary>
        /// Detaches every entry listed for the selected spot (not only checked ones) after a Yes/No
        /// prompt whose default is No, and lowers each entry's use count in the route list to
        /// match.
        /// </summary>
        private void btnClearExceptions_Click(object sender, EventArgs e)
        {
            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, CardReader.UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (lstExceptions.Items.Count > 0)
            {
                // The route and spot are read from the tree selections once, before the loop, so
                // every delete in this pass targets the same route and spot.
                string RouteID = tvwRoute.SelectedNode.Name;
                string SpotID = tvwSpots.SelectedNode.Name;
                if (MessageBox.Show(cStr.GetStr(mName, "AskForRemoveException", "Are you sure to remove the exceptions from current spot?"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
                {
                    SqlCommand command = new SqlCommand();
                    command.Connection = cnn;
                    using (command)
                    {
                        // Walks backwards because item i is removed at the end of each pass, which
                        // would shift the indexes still to be visited if the loop ran forward.
                        for (int i = lstExceptions.Items.Count - 1; i >= 0; i--)
                        {
                            string RouteExceptionID = lstExceptions.Items[i].Tag.ToString();
                            //首先判断已被选择的异常日志是否已被使用过
                            command.CommandText = "SELECT COUNT(RouteExceptionID) AS UsedCount FROM SpotExceptions WHERE (RouteID = @RouteID) AND (RouteExceptionID = @RouteExceptionID)";
                            // Parameters are cleared only here, so @RouteID and @RouteExceptionID
                            // added for the count query stay on the command and are reused by the
                            // DELETE below, which only needs @SpotID added.
                            command.Parameters.Clear();
                            command.Parameters.AddWithValue("@RouteID", RouteID);
                            command.Parameters.AddWithValue("@RouteExceptionID", RouteExceptionID);
                            SqlDataReader drUsedCount = command.ExecuteReader();
                            using (drUsedCount)
                            {
                                if (drUsedCount.Read())
                                {
                                    Convert.ToInt32(drUsedCount[0].ToString());
                                }
                            }


                            command.CommandText = "DELETE FROM SpotExceptions WHERE RouteID=@RouteID AND SpotID=@SpotID AND RouteExceptionID=@RouteExceptionID";
                            command.Parameters.AddWithValue("@SpotID", SpotID);
                            command.ExecuteNonQuery();

                            // Finds the route-list item whose Name matches the detached entry and
                            // lowers its displayed use count by one, e.g. "3" becomes "2"; an
                            // empty cell is first set to "0" so it parses.
                            for (int j = 0; j < lstRouteExceptions.Items.Count; j++)
                            {
                                if (lstRouteExceptions.Items[j].Name.Equals(RouteExceptionID))
                                {
                                    if (lstRouteExceptions.Items[j].SubItems[2].Text.Length == 0)
                                    {
                                        lstRouteExceptions.Items[j].SubItems[2].Text = "0";
                                    }
                                    int k = 0;
                                    Int32.TryParse(lstRouteExceptions.Items[j].SubItems[2].Text, out k);
                                    lstRouteExceptions.Items[j].SubItems[2].Text = (k - 1).ToString();
                                    break;
                                }
                            }
                            lstExceptions.Items[i].Remove();
                        }
                        // With every spot entry removed, the spot's count column in the tree is
                        // set to zero.
                        tvwSpots.SelectedNode.Cells[3].Text = "0";
                    }
                }
            }
        }
        #endregion



        #region 加载关联日志信息表格数据绑定完毕后触发所有行字段
        /// <summary>
        /// Numbers the row headers from 1 after each bind, so three rows show 1, 2 and 3.
        /// </summary>
        private void dgAvairableExceptions_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            for (int i = 0; i < dgAvairableExceptions.Rows.Count; i++)
            {
                dgAvairableExceptions.Rows[i].HeaderCell.Value = (i + 1).ToString();
            }
        }
        #endregion

        #region 移除全部异常日志相关设定，不管有没有使用
        /// <summary>
        /// Deletes the checked route entries that no spot uses, then renumbers the ones that
        /// remain.
        /// </summary>
        private void btnRemoveItemG_Click(object sender, EventArgs e)
        {
            // A route node named "0" is skipped along with no selection.
            if (tvwRoute.SelectedNode == null || tvwRoute.SelectedNode.Name.Equals("0"))
            {
                return;
            }
            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, CardReader.UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            MessageBox.Show(cStr.GetStr(mName, "RemoveNote", "Only the items that the use count is 0 can be removed"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            int UseCount = 0;
            string RouteID = tvwRoute.SelectedNode.Name;
            SqlCommand Command = new SqlCommand();
            Command.Connection = cnn;
            using (Command)
            {
                // Runs from the end because RemoveAt(i) shifts later items; the use count is
                // looked up for every item, checked or not, but only checked items with a count of
                // zero are deleted.
                for (int i = lstRouteExceptions.Items.Count - 1; i >= 0; i--)
                {
                    UseCount = GetUseCountByRouteExceptionID(lstRouteExceptions.Items[i].Name, RouteID);

                    if (lstRouteExceptions.Items[i].Checked && UseCount == 0)
                    {
                        Command.CommandText = "DELETE FROM RouteExceptions WHERE RouteExceptionID=@RouteExceptionID";
                        Command.Parameters.Clear();
                        Command.Parameters.AddWithValue("@RouteExceptionID", lstRouteExceptions.Items[i].Name);
                        Command.ExecuteNonQuery();
                        lstRouteExceptions.Items.RemoveAt(i);
                    }
                }
                // Writes the surviving items' list positions back as Orders 0, 1, 2…, closing the
                // gaps left by deleted rows; the index is an int, so it goes into the SQL text
                // directly.
                for (int i = 0; i < lstRouteExceptions.Items.Count; i++)
                {
                    Command.CommandText = "UPDATE RouteExceptions SET Orders=" + i + " WHERE RouteExceptionID=@RouteExceptionID";
                    Command.Parameters.Clear();
                    Command.Parameters.AddWithValue("@RouteExceptionID", lstRouteExceptions.Items[i].Name);
                    Command.ExecuteNonQuery();
                }
            }

        }
        #endregion

        #region 清空全部异常日志相关设定，不管有没有使用
        /// <summary>
        /// Deletes every route entry with a use count of zero, whether checked or not, after an
        /// information note and a Yes/No prompt that defaults to No.
        /// </summary>
        private void btnClearExceptionsG_Click(object sender, EventArgs e)
        {
            if (tvwRoute.SelectedNode == null)
            {
                return;
            }
            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, CardReader.UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            MessageBox.Show(cStr.GetStr(mName, "RemoveNote", "Only the items that the use count is 0 can be removed"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            if (MessageBox.Show(cStr.GetStr(mName, "AskForRemoveException", "Are you sure to remove the exceptions from current spot?"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
            {
                return;
            }
            SqlCommand Command = new SqlCommand();
            Command.Connection = cnn;
            using (Command)
            {
                int UseCount = 0;
                string RouteID = tvwRoute.SelectedNode.Name;

                // Backward loop for the same reason as the removal above; entries still in use
                // stay in the list and the table, and Orders is not renumbered here.
                for (int i = lstRouteExceptions.Items.Count - 1; i >= 0; i--)
                {
                    //先检查是否曾经被引用过
                    UseCount = GetUseCountByRouteExceptionID(lstRouteExceptions.Items[i].Name, RouteID);
                    if (UseCount == 0)
                    {
                        Command.CommandText = "DELETE FROM RouteExceptions WHERE RouteID=@RouteID AND RouteExceptionID=@RouteExceptionID";
                        Command.Parameters.Clear();
                        Command.Parameters.AddWithValue("@RouteID", RouteID);
                        Command.Parameters.AddWithValue("@RouteExceptionID", lstRouteExceptions.Items[i].Name);
                        Command.ExecuteNonQuery();
                        lstRouteExceptions.Items.RemoveAt(i);
                    }

                }
            }
        }
        #endregion
        /// <summary>
        /// Counts the SpotExceptions rows that reference the entry on the given route. The GROUP
        /// BY/HAVING query returns no row when there are none, so Read fails and 0 is returned; a
        /// value TryParse cannot read also leaves 0.
        /// </summary>
        private int GetUseCountByRouteExceptionID(string RouteExceptionID, string RouteID)
        {
            int UseCount = 0;
            SqlCommand Command = new SqlCommand();
            Command.Connection = cnn;
            using (Command)
            {
                Command.CommandText = "SELECT COUNT(RouteExceptionID) AS UseCount FROM SpotExceptions GROUP BY RouteExceptionID, RouteID HAVING (RouteID = @RouteID) AND (RouteExceptionID = @RouteExceptionID)";
                Command.Parameters.AddWithValue("@RouteID", RouteID);
                Command.Parameters.AddWithValue("@RouteExceptionID", RouteExceptionID);
                SqlDataReader dr = Command.ExecuteReader();
                using (dr)
                {
                    if (dr.Read())
                    {
                        Int32.TryParse(dr["UseCount"].ToString(), out UseCount);
                    }
                }
            }
            return UseCount;
        }
        #region 将选择的关联日志基本经进行上移
        /// <summary>
        /// Moves every checked route entry up one place. Nothing moves if the first item is
        /// checked, since that block cannot rise further.
        /// </summary>
        private void btnMoveItemUpG_Click(object sender, EventArgs e)
        {
            if (lstRouteExceptions.Items.Count <= 0)
            {
                return;
            }
            if (lstRouteExceptions.Items[0].Checked)
            {
                return;
            }
            int itemChecked = -1;
            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, CardReader.UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Scans top to bottom, swapping each checked item with the one above. Because checked
            // state travels with the swap, a block checked at indexes 2 and 3 ends up at 1 and 2:
            // the swap at 2 moves the check to 1, then the swap at 3 moves it to 2.
            for (int i = 1; i < lstRouteExceptions.Items.Count; i++)
            {
                if (lstRouteExceptions.Items[i].Checked)
                {
                    if (itemChecked == -1)
                    {
                        itemChecked = i;
                    }
                    ExchangePosition(lstRouteExceptions.Items[i], lstRouteExceptions.Items[i - 1]);
                }
            }
            // Scrolls to the first checked index found in the scan, then stores the new order.
            if (itemChecked != -1)
            {
                lstRouteExceptions.Items[itemChecked].EnsureVisible();
            }
            ReorderRouteExceptions();
        }


        #endregion

        #region 记录关联日志排序编号
        /// <summary>
        /// Stores each item's list index as its Orders value, keyed by the item's Name, using one
        /// command per item.
        /// </summary>
        public void ReorderRouteExceptions()
        {
            for (int i = 0; i < lstRouteExceptions.Items.Count; i++)
            {
                SqlCommand command = new SqlCommand();
                command.Connection = cnn;
                using (command)
                {
                    command.CommandText = "UPDATE RouteExceptions SET Orders=" + i + " WHERE RouteExceptionID=@RouteExceptionID";
                    command.Parameters.AddWithValue("@RouteExceptionID", lstRouteExceptions.Items[i].Name);
                    command.ExecuteNonQuery();
                }
            }
        }
        #endregion


        #region 交换选中的item与上移或下移的item内容
        /// <summary>
        /// Swaps what the two items show and carry: sub-items 1 and 2, Name, Checked and Selected.
        /// The item text and Tag stay in place, and the Tag value read here is not applied.
        /// </summary>
        private void ExchangePosition(ListViewItem itm1, ListViewItem itm2)
        {
            string itm1Text1 = itm1.SubItems[1].Text;
            string itm1Text2 = itm1.SubItems[2].Text;
            string itm1Name = itm1.Name;
            string itm1Tag = itm1.Tag.ToString();


            string itm2Name = itm2.Name;
            bool itm1Checked = itm1.Checked;
            bool itm1Selected = itm1.Selected;


            itm1.SubItems[1].Text = itm2.SubItems[1].Text;
            itm1.SubItems[2].Text = itm2.SubItems[2].Text;
            // itm2 holds a placeholder name while the two names are exchanged, and is given itm1's
            // saved name below.
            itm2.Name = "tempname";
            itm1.Name = itm2Name;
            itm1.Checked = itm2.Checked;
            itm1.Selected = itm2.Selected;

            itm2.SubItems[1].Text = itm1Text1;
            itm2.SubItems[2].Text = itm1Text2;
            itm2.Name = itm1Name;
            itm2.Checked = itm1Checked;
            itm2.Selected = itm1Selected;
        }
        #endregion
        #region 将选中的关联日志基本项目进行 下移
        /// <summary>
        /// Mirror of the move up: nothing moves if the last item is checked, and the scan runs from
        /// the second-to-last item toward the top, so a checked block shifts down one place.
        /// </summary>
        private void btnMoveItemDownG_Click(object sender, EventArgs e)
        {
            if (lstRouteExceptions.Items.Count <= 0)
            {
                return;
            }
            if (lstRouteExceptions.Items[lstRouteExceptions.Items.Count - 1].Checked)
            {
                return;
            }
            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, CardReader.UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            int itemChecked = -1;
            // Going bottom up, each checked item moves down before the one above it is handled, so
            // adjacent checked items keep their order.
            for (int i = lstRouteExceptions.Items.Count - 2; i >= 0; i--)
            {
                if (lstRouteExceptions.Items[i].Checked)
                {
                    if (itemChecked == -1)
                    {
                        itemChecked = i;
                    }
                    ExchangePosition(lstRouteExceptions.Items[i], lstRouteExceptions.Items[i + 1]);
                }
            }
            if (itemChecked != -1)
            {
                lstRouteExceptions.Items[itemChecked].EnsureVisible();
            }
            // The first checked index seen from the bottom is scrolled into view, and the new
            // order is then written to the database.
            ReorderRouteExceptions();
        }
        #endregion

        /// <summary>
        /// Disposes the designer's component container when called from Dispose, then lets the base
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


     }
}
