/*
 * Binds stored fingerprint records (FingerData rows keyed by FingerListID and MeterID) to users,
 * sends fingerprint, clear and clock frames to a device, and shows route check items, all through
 * the shared SqlConnection cnn. A fingerprint dragged from lstFingerFromDB is dropped into one of
 * three finger slots of a user row in dataGridView1. The drop is saved with SaveFingerWithUser,
 * which builds its IN list with AddIdParameters. Device commands are built by xdd for _DeviceID,
 * written to vdevice, and tLoop is enabled at each send. upFingers and OpIndex keep the upload
 * list and its position between calls, and dgUsers rows are coloured and given tooltips by
 * comparing their DeviceID to _DeviceID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Windows.Threading;
using Comm6091;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using DevComponents.Editors;
using DevComponents.Editors.DateTimeAdv;
using DevComponents.AdvTree;

namespace CardReader
{
    public partial class Communication6800: Form
    {
        /// <summary>
        /// Finishes a fingerprint drop on the next cell the mouse enters. The grid columns it
        /// relies on are: 0 the value copied into the list's binding column, 1 to 3 finger slots, 4
        /// the device ID, and 5 the user ID. dragItem.Text is the finger ID and
        /// dragItem.SubItems[1] is its device.
        /// </summary>
        private void dataGridView1_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            bool BreakEvent = false;
            if (bCellDroped && dragItem != null && e.RowIndex >= 0)
            {
                // The flag is reset first, so one drop is handled once, however many cells the
                // mouse enters afterward.
                bCellDroped = false;
                // A row already bound to a different, non-empty device needs confirmation. If the
                // user declines, the row keeps its old device, so the add and save steps below are
                // both skipped.
                if ((dataGridView1.Rows[e.RowIndex].Cells[4].Value.ToString().Trim() != dragItem.SubItems[1].Text.Trim()) &&
                    (dataGridView1.Rows[e.RowIndex].Cells[4].Value.ToString().Trim().Length != 0))
                {
                    if (MessageBox.Show(string.Format(cStr.GetStr(mName, "AskForChangeDevice", "This user was bind to device {0}\nDo you want to change to device {1}"), dataGridView1.Rows[e.RowIndex].Cells[4].Value, dragItem.SubItems[1].Text),
					"", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Changing device drops all three old slots, because those finger IDs
                        // belong to the old device.
                        dataGridView1.Rows[e.RowIndex].Cells[1].Value = "";
                        dataGridView1.Rows[e.RowIndex].Cells[2].Value = "";
                        dataGridView1.Rows[e.RowIndex].Cells[3].Value = "";

                        // Unbinds in the database every finger this user had on the old device
                        // before cell 4 is switched to the new one.
                        SqlCommand sqlcmd = new SqlCommand()
                        {
                            Connection = cnn,
                            CommandText = "Update FingerData Set UserID=0 Where UserID=@UserID And MeterID=@MeterID"
                        };
                        sqlcmd.Parameters.AddWithValue("@UserID", dataGridView1.Rows[e.RowIndex].Cells[5].Value.ToString().Trim());
                        sqlcmd.Parameters.AddWithValue("@MeterID", dataGridView1.Rows[e.RowIndex].Cells[4].Value.ToString().Trim());
                        sqlcmd.ExecuteNonQuery();

                        dataGridView1.Rows[e.RowIndex].Cells[4].Value = dragItem.SubItems[1].Text.Trim();
                    }
                }
                else if (dataGridView1.Rows[e.RowIndex].Cells[4].Value.ToString().Trim().Length == 0)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[4].Value = dragItem.SubItems[1].Text.Trim();
                }

                //检查是否有重复员工编号的指纹，如有则清除；
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    // A finger ID is unique only within one device, so only rows on the dragged
                    // finger's device are searched. The target row itself can match here.
                    if (dataGridView1.Rows[i].Cells[4].Value.ToString().Trim() == dragItem.SubItems[1].Text.Trim())
                    {
                        // After the matching slot is cleared, later slots shift left. For example,
                        // slots 5,7,9 with finger 5 removed become 7,9,"". Only the first match in
                        // the grid is removed, because BreakEvent ends both loops.
                        for (int j = 1; j <= 3; j++)
                        {
                            if (dataGridView1.Rows[i].Cells[j].Value.ToString().Trim() == dragItem.Text.Trim())
                            {
                                dataGridView1.Rows[i].Cells[j].Value = "";
                                if (j != 3) //说明前面的指纹不是最后一个；
                                {
                                    for (int k = j; k < 3; k++)
                                    {
                                        dataGridView1.Rows[i].Cells[k].Value = dataGridView1.Rows[i].Cells[k+1].Value;
                                        dataGridView1.Rows[i].Cells[k + 1].Value = "";
                                    }
                                }
                                BreakEvent = true;
                                break;
                            }
                        }
                    }
                    if (BreakEvent)
                    {
                        BreakEvent = false;
                        break;
                    }
                }

                //添加指纹到员工中；
                if (dataGridView1.Rows[e.RowIndex].Cells[4].Value.ToString().Trim() == "" ||
                    dataGridView1.Rows[e.RowIndex].Cells[4].Value.ToString().Trim() == dragItem.SubItems[1].Text.Trim())
                {
                    // Fills the first empty slot. If all three slots are already filled, the
                    // finger is not added, but the row still takes the device.
                    if (dataGridView1.Rows[e.RowIndex].Cells[1].Value.ToString() == "")
                        dataGridView1.Rows[e.RowIndex].Cells[1].Value = dragItem.Text;
                    else if (dataGridView1.Rows[e.RowIndex].Cells[2].Value.ToString() == "")
                        dataGridView1.Rows[e.RowIndex].Cells[2].Value = dragItem.Text;
                    else if (dataGridView1.Rows[e.RowIndex].Cells[3].Value.ToString() == "")
                        dataGridView1.Rows[e.RowIndex].Cells[3].Value = dragItem.Text;

                    dataGridView1.Rows[e.RowIndex].Cells[4].Value = dragItem.SubItems[1].Text.Trim();
                }

                //保存指纹资料到数据库；
                string s = "";
                // Joins the non-empty slots in slot order. Slots 7,9,5 give " 7 9 5", which
                // becomes "7,9,5" for SaveFingerWithUser.
                for (int i = 1; i <= 3; i++)
                {
                    if (dataGridView1.Rows[e.RowIndex].Cells[i].Value.ToString().Trim().Length == 0)
                        continue;

                    s += " " + dataGridView1.Rows[e.RowIndex].Cells[i].Value.ToString().Trim();
                }
                if (s.Length > 0 && dataGridView1.Rows[e.RowIndex].Cells[4].Value.ToString().Trim() == dragItem.SubItems[1].Text.Trim())
                {
                    s = s.Trim().Replace(' ', ',');
                    // Writes the row's column-0 value into column 2 of the first selected list
                    // item. The save runs only when the row ends up on the dragged finger's
                    // device.
                    lstFingerFromDB.SelectedItems[0].SubItems[2].Text = dataGridView1.Rows[e.RowIndex].Cells[0].Value.ToString().Trim();
                    SaveFingerWithUser(dataGridView1.Rows[e.RowIndex].Cells[5].Value.ToString().Trim(), s, dragItem.SubItems[1].Text.Trim());
                }
            }
        }

        private void SaveFingerWithUser(string UserID, string FingerIDs, string DeviceID)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                try
                {
                    cmd.Connection = cnn;
                    cmd.Parameters.AddWithValue("@UserID", UserID);
                    cmd.Parameters.AddWithValue("@MeterID", DeviceID);
                    cmd.CommandText = "Update FingerData Set UserID=0 Where UserID=@UserID And MeterID=@MeterID";
                    cmd.ExecuteNonQuery();

                    // This call adds @id0..@idN to cmd, so it must run only once per command, or
                    // the parameter names would repeat.
                    cmd.CommandText = "Update FingerData Set UserID=@UserID Where FingerListID In (" + AddIdParameters(cmd, FingerIDs) + ") and MeterID=@MeterID";
                    cmd.ExecuteNonQuery();
                }
                catch (Exception Exp)
                {
                    MessageBox.Show(Exp.Message);
                }
            }
        }

        private static string AddIdParameters(SqlCommand cmd, string ids)
        {
            string[] parts = ids.Split(',');
            string[] names = new string[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                names[i] = "@id" + i;
                cmd.Parameters.AddWithValue(names[i], parts[i].Trim());
            }
            return string.Join(",", names);
        }

        /// <summary>
        /// Starts uploading the checked database fingerprints of the chosen device. It checks the
        /// selection, the permission (user 1 bypasses the right check), at least one checked item
        /// and a confirmation. Then it sends the first fingerprint frame. The frame is addressed to
        /// _DeviceID, while the fingerprints are loaded for the device chosen in cboFingerDevice.
        /// </summary>
        private void btnUpdateFingerToDevice_Click(object sender, EventArgs e)
        {
            if (cboFingerDevice.SelectedItem == null || cboFingerDevice.SelectedIndex == -1)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoFingerDevice", "Please choose a different device to upload"),"", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CFlash.FlashControl(label16, Color.Red);
                return;
            }

            if (UserInfo.UserID != 1 && !UserInfo.UserRight.UpdateFinger)
            {
                MessageBox.Show(cStr.GetStr(mName, "", ""), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Only checks whether any item is checked, so the loop stops at the first one found
            // and count is at most 1.
            int count = 0;
            for (int i = 0; i < lstFingerFromDB.Items.Count; i++)
            {
                if (lstFingerFromDB.Items[i].Checked)
                {
                    count++;
                    break;
                }
            }
            if (count == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoUpdateFingers", "Please check at least one fingerprint from database fingerprint list"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CFlash.FlashControl(lstFingerFromDB, Color.Red);
                return;
            }

            if (MessageBox.Show(cStr.GetStr(mName, "AskForUpdateFingerprint", "Warning:\n  This operation will overwrite the original fingerprints in current device, and the original fingerprints data will lost. \n\nAre you still want to update?"),
                                                      "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            upFingers = LoadFingerData(cboFingerDevice.SelectedItem.ToString());
            // Re-checked because the checked IDs may have no rows for this device in FingerData.
            if (upFingers.Count == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoUpdateFingers", "Please check at least one fingerprint from database fingerprint list"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CFlash.FlashControl(lstFingerFromDB, Color.Red);
                return;
            }

            // The progress bar spans the whole list, and OpIndex restarts at 0. Both are fields,
            // so they keep the upload position after this handler returns.
            progressBar2.Value = 0;
            progressBar2.Maximum = upFingers.Count;
            progressBar2.Visible = true;
            OpIndex = 0;

            // upFingers[0] is the first finger sent; the list is known to be non-empty here. FingerID is
            // narrowed to ushort for the device frame.
            byte[] buffer = xdd.SetFingerprintdData(_DeviceID, (ushort)upFingers[OpIndex].FingerID, upFingers[OpIndex].Data);
            // The polling timer is enabled before the write, as in the other device commands here.
            tLoop.IsEnabled = true;
            vdevice.Write(buffer);
        }

        /// <summary>
        /// Loads FingerListID and raw FingerData bytes for one device, sorted by FingerListID. When
        /// every list item is checked, or the list is empty, no IN filter is used and all of the
        /// device's fingerprints are returned. For example, with three items where the first and
        /// third are checked, s becomes "3rd,1st" (reverse order). The ORDER BY still sorts the
        /// results.
        /// </summary>
        private List<CFingerprint> LoadFingerData(string DeviceID)
        {
            List<CFingerprint> FPs = new List<CFingerprint>();

            string s = "";

            int count = 0;
            for (int i = lstFingerFromDB.Items.Count-1; i >= 0; i--)
            {
                if (lstFingerFromDB.Items[i].Checked)
                {
                    count++;
                    s += " " + lstFingerFromDB.Items[i].Text;
                }
            }
            // Selecting everything is expressed as no filter, which avoids one parameter per item.
            if (count == lstFingerFromDB.Items.Count)
                s = "";

            s = s.Trim().Replace(" ", ",");

            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
                cmd.Parameters.AddWithValue("@MeterID", DeviceID);
                if (s.Length > 0)
                    cmd.CommandText = "SELECT FingerListID, FingerData FROM FingerData WHERE MeterID=@MeterID AND FingerListID IN (" + AddIdParameters(cmd, s) + ") ORDER BY FingerListID";
                else
                    cmd.CommandText = "SELECT FingerListID, FingerData FROM FingerData WHERE MeterID=@MeterID ORDER BY FingerListID";
                using (SqlDataReader read = cmd.ExecuteReader())
                {
                    while (read.Read())
                    {
                        // Column 0 is parsed through its string form to an int, and column 1 must
                        // be non-null binary for GetSqlBinary(1).Value to succeed.
                        FPs.Add(new CFingerprint()
                        {
                            FingerID = Convert.ToInt32(read[0].ToString()), Data = read.GetSqlBinary(1).Value
                        });
                    }
                }
            }

            return FPs;
        }

        /// <summary>
        /// Checks or unchecks every database fingerprint item to match checkBox1.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = lstFingerFromDB.Items.Count-1; i >= 0; i--)
            {
                lstFingerFromDB.Items[i].Checked = checkBox1.Checked;
            }
        }

        /// <summary>
        /// Sends a clear-all-fingerprints frame to _DeviceID after the ClearMeter right check (user
        /// 1 bypasses it). A confirmation defaults to No through Button2. The wait cursor is set
        /// here and is not restored in this method.
        /// </summary>
        private void btnClearDeviceFinger_Click(object sender, EventArgs e)
        {
            if (UserInfo.UserID != 1 && !UserInfo.UserRight.ClearMeter)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (MessageBox.Show(cStr.GetStr(mName, "WarningClear", "This operate will clear all the fingerprints data in current target device, and the data can not be restore!!!\nAre you sure to CLEAR the fingerprint data?"),
                this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;

            this.Cursor = Cursors.WaitCursor;
            byte[] buffer = xdd.ClearFingerprint(_DeviceID);
            tLoop.IsEnabled = true;
            vdevice.Write(buffer);
        }

        /// <summary>
        /// Sets the column-0 value of every dgUsers row to checkBox2's state. EndEdit then commits
        /// the cell being edited, so that cell does not keep its own pending value.
        /// </summary>
        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < dgUsers.Rows.Count; i++)
            {
                dgUsers.Rows[i].Cells[0].Value = checkBox2.Checked;
            }
            dgUsers.EndEdit();
        }

        /// <summary>
        /// Unbinds one finger slot from its user. The slot is the current cell of dataGridView1,
        /// and it is cleared in the grid, in lstFingerFromDB and in FingerData. Unlike the other
        /// handlers, there is no user-1 bypass here. The user needs the UpdateFinger and SetTeam
        /// rights and permission for the team chosen in cboTeam1.
        /// </summary>
        private void btnUnbindFinger_Click(object sender, EventArgs e)
        {
            string team = cboTeam1.SelectedNode.Name;
            if (!UserInfo.UserRight.UpdateFinger || !UserInfo.UserRight.SetTeam || !UserInfo.TeamPermission(team))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Columns 0 and 4 hold the name and the device, not a finger ID, so they cannot be
            // unbound.
            if (dataGridView1.CurrentCell == null || dataGridView1.CurrentCell.ColumnIndex == 0 || dataGridView1.CurrentCell.ColumnIndex == 4)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoChooseFinger", "Please choose a fingerprint to clear"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CFlash.FlashControl(dataGridView1);
                CFlash.ArrowTo(dataGridView1, new Point(0, 0), new Point(100, 30));
                return;
            }

            // An empty slot has nothing to unbind.
            if (dataGridView1.CurrentCell.Value.ToString().Trim().Length == 0)
                return;

            SqlCommand cmds = new SqlCommand();
            cmds.Connection = cnn;
            try
            {
                string uid = dataGridView1.Rows[dataGridView1.CurrentCell.RowIndex].Cells[5].Value.ToString().Trim();
                string meterid = dataGridView1.Rows[dataGridView1.CurrentCell.RowIndex].Cells[4].Value.ToString().Trim();
                string fid = dataGridView1.CurrentCell.Value.ToString().Trim();
                // The grid cell is cleared without shifting later slots left, so a gap can remain
                // between filled slots.
                dataGridView1.CurrentCell.Value = "";

                //Unbind from listview
                for (int i = 0; i < lstFingerFromDB.Items.Count; i++)
                {
                    // Matches on both finger ID and device, because the same finger ID can exist
                    // on several devices.
                    if (lstFingerFromDB.Items[i].Text.Trim() == fid &&
                        lstFingerFromDB.Items[i].SubItems[1].Text.Trim() == meterid)
                    {
                        lstFingerFromDB.Items[i].SubItems[2].Text = "";
                        break;
                    }
                }

                //Unbind from database
                cmds.CommandText = "Update FingerData Set UserID=0 Where UserID=@UserID And MeterID=@MeterID And FingerListID=@FingerListID";
                cmds.Parameters.AddWithValue("@UserID", uid);
                cmds.Parameters.AddWithValue("@MeterID", meterid);
                cmds.Parameters.AddWithValue("@FingerListID", fid);
                cmds.ExecuteNonQuery();
            }
            catch (Exception Exp)
            {
                MessageBox.Show(Exp.Message);
            }
            finally
            {
                cmds.Dispose();
            }
        }

        /// <summary>
        /// Blocks closing the form while isSaving is set.
        /// </summary>
        private void VDeviceForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isSaving)
                e.Cancel = true;
        }

        private void btnSaveData_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Colours a user row red when its DeviceID is non-zero and differs from _DeviceID; a value
        /// of 0 counts as the current device. Each row's DeviceID must parse as UInt64, or Convert
        /// throws.
        /// </summary>
        private void dgUsers_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            ulong deviceid = 0;
            foreach (DataGridViewRow row in dgUsers.Rows)
            {
                deviceid = Convert.ToUInt64(row.Cells["DeviceID"].Value.ToString());
                if (deviceid != _DeviceID && deviceid != 0)
                    row.DefaultCellStyle.ForeColor = Color.Red;
                else
                    row.DefaultCellStyle.ForeColor = Color.Black;
            }
        }

        private void dgUsers_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void dgUsers_MouseHover(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns the index of the displayed row under a Y position in the grid's client
        /// coordinates, or -1 over the column header or below the last row. It walks forward from
        /// the first displayed row. Only visible rows count toward DisplayedRowCount(true), which
        /// includes a partly shown last row; hidden rows are skipped without using up a count. For
        /// example, with a 23-pixel header, Y=10 returns -1.
        /// </summary>
        public int GetRowIndexAt(DataGridView grid, int mouseLocation_Y)
        {
            if (grid.FirstDisplayedScrollingRowIndex < 0)
                return -1;

            if (grid.ColumnHeadersVisible)
                if (mouseLocation_Y <= grid.ColumnHeadersHeight)
                    return -1;

            int loopTo = grid.FirstDisplayedScrollingRowIndex;
            int loopTo1 = grid.DisplayedRowCount(true);
            int i = 1;
            while (i <= loopTo1)
            {
                if (grid.Rows[loopTo].Visible)
                {
                    // Gets the bounding rectangle for the row.  
                    Rectangle rect = grid.GetRowDisplayRectangle(loopTo, true);
                    if (rect.Top <= mouseLocation_Y && mouseLocation_Y < rect.Bottom)
                        return loopTo;
                    i++;
                }
                loopTo += 1;
            }
            return -1;
        }

        /// <summary>
        /// Gives every cell of a row bound to another device a tooltip. Tooltips are switched on or
        /// off for the whole grid based on the row just entered.
        /// </summary>
        private void dgUsers_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (dgUsers.Rows.Count <= 0 || e.RowIndex < 0)
                return;

            ulong deviceid = Convert.ToUInt64(dgUsers.Rows[e.RowIndex].Cells["DeviceID"].Value.ToString());
            if (deviceid != _DeviceID && deviceid != 0)
            {
                for (int i = 0; i < dgUsers.Columns.Count; i++)
                {
                    dgUsers.Rows[e.RowIndex].Cells[i].ToolTipText = cStr.GetStr(mName, "DiffFingerDevice", "Fingerprints not belongs to current devices,  it will not be uploaded with this user");
                }
                dgUsers.ShowCellToolTips = true;
            }
            else
                dgUsers.ShowCellToolTips = false;
        }

        /// <summary>
        /// Lists the finger IDs of the selected user on that user's device in listViewEx3. Column 6
        /// must be positive and is checked before use. Column 2 holds the user ID, and column 7
        /// holds the device ID.
        /// </summary>
        private void dgUsers_SelectionChanged(object sender, EventArgs e)
        {
            if (dgUsers.SelectedRows.Count <= 0)
                return;

            // The column count is checked first, so Cells[6] is read only when it exists. A count
            // of 0 or less clears the list.
            if (dgUsers.Columns.Count < 7 || int.Parse(dgUsers.SelectedRows[0].Cells[6].Value.ToString()) <= 0)
            {
                listViewEx3.Items.Clear();
                return;
            }

            using (SqlCommand cmd = new SqlCommand())
            {              
                cmd.Connection = cnn;

                try
                {
                    long deviceid;
                    bool isLong = long.TryParse(dgUsers.SelectedRows[0].Cells[7].Value.ToString(), out deviceid);
                    int Uid = int.Parse(dgUsers.SelectedRows[0].Cells[2].Value.ToString());
                    // When column 7 is not a number, nothing is queried and listViewEx3 keeps its
                    // previous items.
                    if (isLong)
                    {
                        cmd.CommandText = "SELECT FingerListID, UserID FROM FingerData Where UserID=" + Uid + " And MeterID =" + deviceid;
                        SqlDataReader rd = cmd.ExecuteReader();
                        listViewEx3.Items.Clear();
                        while (rd.Read())
                        {
                            ListViewItem item = new ListViewItem();
                            item.Text = rd[0].ToString();
                            item.Tag = rd[1].ToString();
                            listViewEx3.Items.Add(item);
                        }
                        rd.Close();
                        rd.Dispose();
                    }                  
                }
                catch (Exception Exp)
                {
                    MessageBox.Show(Exp.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Sends the PC's current local time to the device as a manual setting, and turns
        /// IsAutoTiming off first.
        /// </summary>
        private void btnSetTimer_Click(object sender, EventArgs e)
        {
            IsAutoTiming = false;
            byte[] buffer = xdd.SetTimer(_DeviceID, DateTime.Now);
            tLoop.IsEnabled = true;
            vdevice.Write(buffer);
        }

        private void btnExportData_Click(object sender, EventArgs e)
        {
            cStr.ExportGrid(dataGridViewX1);
        }

        #region 封闭回路====================================
        /// <summary>
        /// Fills listViewEx1 with the check items of the clicked route item by using the
        /// GetRouteCheckItem stored procedure. Both lists are cleared first, so details from the
        /// previous selection never remain. Each item stores RouteCheckItemID in Name, ItemType in
        /// Tag and DefaultValue in its sub-item's Tag. listViewEx1_SelectedIndexChanged reads these
        /// three values.
        /// </summary>
        private void dataGridViewX2_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            listViewEx1.Items.Clear();
            listViewEx2.Items.Clear();

            if (dataGridViewX2.SelectedRows.Count <= 0)
                return;

            // Column 0 is the route ID and column 1 the item ID, and both must parse as int.
            int rId = int.Parse(dataGridViewX2.SelectedRows[0].Cells[0].Value.ToString());
            int pId = int.Parse(dataGridViewX2.SelectedRows[0].Cells[1].Value.ToString());
            SqlCommand cmd = new SqlCommand();
            SqlDataReader RD = null;
            try
            {
                cmd.CommandText = "GetRouteCheckItem";
                cmd.Connection = cnn;
                cmd.Parameters.AddWithValue("@RouteID", rId);
                cmd.Parameters.AddWithValue("@ItemID", pId);
                cmd.CommandType = CommandType.StoredProcedure;
                RD = cmd.ExecuteReader();
                while (RD.Read())
                {
                    ListViewItem item = new ListViewItem();
                    item.Text = RD["ItemName"].ToString();
                    item.Name = RD["RouteCheckItemID"].ToString();
                    item.Tag = RD["ItemType"].ToString();
                    ListViewItem.ListViewSubItem li = item.SubItems.Add(RD["ItemTypeName"].ToString());
                    li.Tag = RD["DefaultValue"];
                    listViewEx1.Items.Add(item);
                }
            }
            catch (Exception Exp)
            {
                MessageBox.Show(Exp.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                if (RD != null)
                {
                    RD.Close();
                    RD.Dispose();
                }
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Shows details for the selected check item in listViewEx2. An ItemType of "1" is an
        /// option item, whose choices are listed with the default shown in bold. Any other type is
        /// numeric and shows Max, Min, Default and Unit rows from the first matching record.
        /// </summary>
        private void listViewEx1_SelectedIndexChanged(object sender, EventArgs e)
        {
            //当点列表中的选项改变时，要前更新上拉列表的属性值
            if (listViewEx1.SelectedItems.Count <= 0)
                return;

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cnn;
            // Putting "0" in front lets an empty cell parse as 0: "" becomes "0", and "12" becomes
            // "012", which is 12.
            int pId = int.Parse("0" + dataGridViewX2.SelectedRows[0].Cells[1].Value.ToString());
            listViewEx2.Items.Clear();
            try
            {
                if (listViewEx1.SelectedItems[0].Tag.ToString() == "1")
                {
                    listViewEx2.Columns.Clear();
                    listViewEx2.Columns.Add(cStr.GetStr(mName, "OptionListHeard", "Options"));
                    listViewEx2.Columns[0].Width = 200;

                    cmd.CommandText = "SELECT SpotOptionItemGroup.ItemID, SpotOptionItemGroup.SpotOptionItemGroupID, LogicTable.LogicName, SpotOptionItemGroup.LogicOptionID FROM RouteCheckItem LEFT OUTER JOIN SpotOptionItemGroup ON dbo.RouteCheckItem.RouteID = SpotOptionItemGroup.RouteID AND RouteCheckItem.ItemID = SpotOptionItemGroup.ItemID LEFT OUTER JOIN RouteLogicItems INNER JOIN LogicTable ON dbo.RouteLogicItems.LogicID = LogicTable.LogicID ON SpotOptionItemGroup.RouteID = RouteLogicItems.RouteID AND SpotOptionItemGroup.LogicOptionID = RouteLogicItems.RouteLogicItemID Where SpotOptionItemGroup.SpotID = " + pId + " And SpotOptionItemGroup.RouteID = " + _RouteID + " And RouteCheckItem.RouteCheckItemID = @RouteCheckItemID";
                    cmd.Parameters.AddWithValue("@RouteCheckItemID", listViewEx1.SelectedItems[0].Name);
                    // The stored default is parsed as a double and truncated to an int, so "2.0"
                    // becomes "2". This text can then be compared with LogicOptionID's text.
                    string selIndex = ((int)double.Parse(listViewEx1.SelectedItems[0].SubItems[1].Tag.ToString())).ToString();
                    SqlDataReader read = cmd.ExecuteReader();
                    while (read.Read())
                    {
                        ListViewItem item = new ListViewItem();
                        item.Name = read["SpotOptionItemGroupID"].ToString();

                        item.Text = read["LogicName"].ToString();
                        // Only the option whose LogicOptionID equals the default is set in bold.
                        if (read["LogicOptionID"].ToString() == selIndex)
                            item.Font = new Font(item.Font.FontFamily, item.Font.Size, System.Drawing.FontStyle.Bold);
                        listViewEx2.Items.Add(item);
                    }
                    read.Close();
                    read.Dispose();
                }
                else
                {
                    cmd.CommandText = "SELECT RouteCheckItem.DefaultValue, RouteCheckItem.MaxValue, RouteCheckItem.MinValue, RouteCheckItem.ItemID, RouteCheckItem.RouteCheckItemID, UnitTable.UnitName, RouteCheckItem.ItemType, RouteCheckItem.RouteUnitID FROM UnitTable INNER JOIN RouteUnit ON UnitTable.UnitID = RouteUnit.UnitID RIGHT OUTER JOIN RouteCheckItem ON RouteUnit.RouteUnitID = RouteCheckItem.RouteUnitID AND RouteUnit.RouteID = RouteCheckItem.RouteID Where RouteCheckItem.RouteID=" + _RouteID + " And LocusID=" + pId + " And RouteCheckItem.RouteCheckItemID=@RouteCheckItemID";
                    cmd.Parameters.AddWithValue("@RouteCheckItemID", listViewEx1.SelectedItems[0].Name);
                    listViewEx2.Columns.Clear();
                    // The localized header is one string with columns separated by newlines. If it
                    // has fewer than two parts, the English pair is used.
                    string[] headers = cStr.GetStr(mName, "NumericListHeard", "Name\nValue").Split('\n');
                    if (headers.Length < 2)
                    { string colon = "Name\nValue"; headers = colon.Split('\n');}
                    listViewEx2.Columns.Add(headers[0]);
                    listViewEx2.Columns.Add(headers[1]);
                    listViewEx2.Columns[0].Width = 120;
                    listViewEx2.Columns[1].Width = 200;
                    try
                    {
                        SqlDataReader read = cmd.ExecuteReader();
                        // Only the first row is read. If no row matches, only the two column
                        // headers are shown.
                        if (read.Read())
                        {
                            ListViewItem item = new ListViewItem();
                            item.Text = cStr.GetStr(mName, "MaxValueTitle", "Max Value");
                            item.SubItems.Add(read["MaxValue"].ToString());
                            listViewEx2.Items.Add(item);

                            item = new ListViewItem();
                            item.Text = cStr.GetStr(mName, "MinValueTitle", "Min Value");
                            item.SubItems.Add(read["MinValue"].ToString());
                            listViewEx2.Items.Add(item);

                            item = new ListViewItem();
                            item.Text = cStr.GetStr(mName, "DefaultValueTitle", "Default Value");
                            item.SubItems.Add(read["DefaultValue"].ToString());
                            listViewEx2.Items.Add(item);

                            item = new ListViewItem();
                            item.Text = cStr.GetStr(mName, "UnitTitle", "Unit");
                            item.SubItems.Add(read["UnitName"].ToString());
                            listViewEx2.Items.Add(item);
                        }
                        read.Close();
                        read.Dispose();
                    }
                    catch (Exception Exp)
                    {
                        MessageBox.Show(Exp.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    cmd.Dispose();
                }
            }
            catch (Exception Exp)
            {
                MessageBox.Show(Exp.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Binds the route's CheckTable rows (ID, item name, item type, type name) to
        /// dataGridViewX9. It then takes column headers from a newline-separated localized string.
        /// </summary>
        private void LoadCheckItemsInRoute(ulong RouteID)
        {
            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable dt = new DataTable();
            try
            {
                cmd.CommandText = "SELECT CheckTable.CheckTableID, ItemTable.ItemName, ItemTable.ItemType, ItemType.ItemTypeName FROM ItemType INNER JOIN ItemTable ON ItemType.ItemTypeID = ItemTable.ItemType RIGHT OUTER JOIN CheckTable ON ItemTable.ItemID = CheckTable.ItemID WHERE CheckTable.RouteID = " + RouteID + " ORDER BY CheckTable.CheckTableID";
                cmd.Connection = cnn;
                da.SelectCommand = cmd;
                da.Fill(dt);
                dataGridViewX9.DataSource = dt;
                string[] headers = cStr.GetStr(mName, "CheckTableListHead", "").Split('\n');
                // The fallback has four entries, one per selected column. The empty third entry
                // belongs to ItemType, which is hidden just below.
                if (headers.Length < 3)
                {
                    string colon = "Index\nItem Name\n\nItem Type";
                    headers = colon.Split('\n');                    
                }
                for (int i = 0; i < dataGridViewX9.Columns.Count; i++)
                {
                    dataGridViewX9.Columns[i].HeaderText = headers[i];
                }
                // ItemType stays in the table but is hidden, because ItemTypeName in column 3
                // shows the same thing readably.
                dataGridViewX9.Columns[2].Visible = false;
            }
            catch (Exception Exp)
            {
                MessageBox.Show(Exp.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            cmd.Dispose();
            dt.Dispose();
            da.Dispose();
        }
        #endregion
    }
}
