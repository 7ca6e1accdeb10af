/*
 * Runs the 6500F reader window. The button handlers start request-and-reply exchanges by writing
 * frames from xdd to the device, and the later steps of a chain (further spots, items, users,
 * fingerprints) are sent from the reply handling. The shared fields OpIndex, isBusy, iRetryCount
 * and the upload lists keep that state between replies. The helpers cover the reply timeout with
 * resending, database lookups for spots, users, fingerprints, device registration and IDs, and
 * parsers that read fields at fixed byte offsets of a reply. IsPackage and Decode extract one
 * 0x7F-delimited frame from DataBuff and remove its byte stuffing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace CardReader
{
    public partial class Communication6500F : Form
    {
        #region Buttons

        /// <summary>
        /// Opens the reader chosen in the combo box and starts the read chain, as Form1 does.
        /// </summary>
        private void btnInitialize_Click(object sender, EventArgs e)
        {
            int index = comboBoxEx1.SelectedIndex;
            // On success, logging is set to level 1 and reading starts at once. On failure, the
            // device's error number is shown instead.
            if (vdevice.DeviceSelect(index))
            {
                vdevice.SetLogLevel(1);
                btnReadData_Click(sender, e);
            }
            else
            {
                uint err = vdevice.GetErrorNum();
                MessageBox.Show("Error " + err);
            }
        }

        /// <summary>
        /// The device ID request starts the DoResponse chain: ID, type, version, route check, then the
        /// records (or the crash log on the crash-log tab).
        /// </summary>
        private void btnReadData_Click(object sender, EventArgs e)
        {
            // The Download right is required, and user 1 is exempt. isBusy stops a second chain
            // from starting while one is running.
            if (!UserInfo.UserRight.Download && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (isBusy)
            {
                MessageBox.Show(cStr.GetStr("Global", "Busy", "Data processing....Please wait"));
                return;
            }
            // The command code xdd.lastCmd is passed along with the frame.
            byte[] data = xdd.GetDeviceID();
            WritePort(data, xdd.lastCmd);
        }

        /// <summary>
        /// Saving starts by itself after the last record is read; this runs it again on the records read.
        /// </summary>
        private void btnSaveData_Click(object sender, EventArgs e)
        {
            // A click while saving, or with no records of either kind, does nothing.
            if (isSaving || Records10105.Count + Records10501.Count == 0)
                return;
            // isSaving is set before tSaveing is enabled, so a second click returns at the first
            // check.
            isSaving = true;
            panelProg.Visible = true;
            progressBar3.Value = 0;
            // The progress maximum is the total of both record kinds.
            progressBar3.Maximum = Records10105.Count + Records10501.Count;
            tSaveing.Enabled = true;
        }

        private void btnSetTimer_Click(object sender, EventArgs e)
        {
            // IsAutoTiming is cleared, and the reader clock is set to the PC's current local time.
            IsAutoTiming = false;
            byte[] buffer = xdd.SetTimer(_DeviceID, DateTime.Now);
            WritePort(buffer, xdd.lastCmd);
        }

        private void btnExportData_Click(object sender, EventArgs e)
        {
            cStr.ExportGrid(dataGridViewX1);
        }

        /// <summary>
        /// Sends the first item of what the selected tab shows; DoResponse sends the rest: spots, check
        /// items and title (route tab), check items and title (exception tab), users and the current user
        /// (inspector tab), or the FG5 spots and foundation data.
        /// </summary>
        private void btnUpload_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.Upload && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (isBusy)
            {
                MessageBox.Show(cStr.GetStr("Global", "Busy", "Data processing....Please wait"));
                return;
            }
            byte[] data;
            // OpIndex counts the items sent so far and starts every upload at 0. Only the
            // exception tab changes it.
            OpIndex = 0;
            progressBar1.Value = 0;
            if (tabControl1.SelectedTab.Equals(tabRouteInfo))
            {
                LoadRouteSettingDetails(_RouteID.ToString());
                if (upSpots.Count == 0)
                    return;
                // The total is the spots, plus the route's exception rows, plus one more step for
                // the title named in the summary.
                progressBar1.Maximum = upSpots.Count + RouteExceptions.Rows.Count + 1;
                data = xdd.SetSpot(_DeviceID, (ushort)OpIndex, upSpots[OpIndex]);
            }
            else if (tabControl1.SelectedTab.Equals(tabExceptionInfo))
            {
                DataTable dt = dgExceptions.DataSource as DataTable;
                if (dt == null || dt.Rows.Count == 0)
                    return;
                progressBar1.Maximum = dt.Rows.Count + 1;
                // Slot 0 must hold an item: a blank one goes first when row 0 is not item 0.
                if (!dt.Rows[0]["RouteExceptionID"].ToString().Equals("0"))
                {
                    // OpIndex starts one step behind row 0, because the blank item takes the first
                    // send.
                    OpIndex = -1;
                    data = xdd.SetCheckItem(_DeviceID, 0, " ");
                }
                else
                    data = xdd.SetCheckItem(_DeviceID, ushort.Parse(dt.Rows[0]["RouteExceptionID"].ToString()), dt.Rows[0]["ExceptionName"].ToString());
            }
            else if (tabControl1.SelectedTab.Equals(tabInspectorInfo))
            {
                // With no team selected, "0" is used.
                string team = cboTeam.SelectedNode == null ? "0" : cboTeam.SelectedNode.Name;
                string ids = "";
                // Each checked row adds a comma and its UserID. For example, users 4 and 9 give
                // ",4,9", and Substring(1) drops the leading comma.
                foreach (DataGridViewRow row in dgUsers.Rows)
                    if (Convert.ToBoolean(row.Cells[0].Value))
                        ids += "," + row.Cells["UserID"].Value;
                if (ids.Length == 0)
                {
                    MessageBox.Show(cStr.GetStr(mName, "NoUserChecked", "Please check the inspectors to upload"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                upUsers = LoadPatrolManDetails(team, ids.Substring(1));
                if (upUsers.Count == 0)
                    return;
                progressBar1.Maximum = upUsers.Count + 1;
                data = xdd.SetUser(_DeviceID, (ushort)OpIndex, upUsers[OpIndex]);
            }
            else if (tabControl1.SelectedTab.Equals(tabRouteInfoFG) || tabControl1.SelectedTab.Equals(tabFoundationData))
            {
                // An empty _SpotsF5 after GenRouteSpotInfo ends the upload before anything is
                // sent. These two tabs report progress on progressBar3 in the saving panel.
                GenRouteSpotInfo(_RouteID, _RouteID);
                if (_SpotsF5.Count == 0)
                    return;
                panelProg.Visible = true;
                progressBar3.Value = 0;
                progressBar3.Maximum = _SpotsF5.Count;
                data = xdd.SetSpot(_DeviceID, (ushort)OpIndex, _SpotsF5[OpIndex]);
            }
            else
                return;
            progressBar1.Visible = true;
            WritePort(data, xdd.lastCmd);
        }

        private void btnSaveCards_Click(object sender, EventArgs e)
        {
            CommunicationSaveCards.ShowUnknownCards(Results);
        }

        private void cboTeam_SelectedIndexChanged(object sender, EventArgs e)
        {
            DevComponents.AdvTree.Node nd = cboTeam.SelectedNode;
            if (nd != null)
            {
                LoadPatrolMan(nd.Name);
            }
        }

        /// <summary>
        /// Shows the check items of the selected spot; mLastRow stops a reload within the same row.
        /// </summary>
        private void dgSpots_SelectionChanged(object sender, EventArgs e)
        {
            // CurrentCell is checked before CurrentRow is used. A new selection in the same row
            // does not reload the list.
            if (dgSpots.CurrentCell != null && dgSpots.CurrentRow.Index != mLastRow)
            {
                // Cell 1 holds the spot ID. An empty ID returns before mLastRow is updated, so the
                // row can be tried again.
                string id = dgSpots.CurrentRow.Cells[1].Value.ToString();
                if (id.Length == 0)
                    return;
                mLastRow = dgSpots.CurrentRow.Index;
                lstSpotExceptions.Items.Clear();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = cnn;
                    // The route ID is joined into the text as a number, and the spot is bound as a
                    // parameter. Names come in SpotExceptions.Orders order.
                    cmd.CommandText = "SELECT ExceptionTable.ExceptionName FROM SpotExceptions INNER JOIN RouteExceptions ON SpotExceptions.RouteID = RouteExceptions.RouteID AND SpotExceptions.RouteExceptionID = RouteExceptions.RouteExceptionID INNER JOIN ExceptionTable ON RouteExceptions.ExceptionID = ExceptionTable.InnerID WHERE RouteExceptions.RouteID=" + _RouteID + " AND SpotExceptions.SpotID=@spot ORDER BY SpotExceptions.Orders";
                    cmd.Parameters.AddWithValue("@spot", id);
                    using (SqlDataReader rd = cmd.ExecuteReader())
                    {
                        while (rd.Read())
                            lstSpotExceptions.Items.Add(rd[0].ToString());
                    }
                }
            }
        }

        private void btnUpdateFingerToDevice_Click(object sender, EventArgs e)
        {
            // A device must be chosen; label16 flashes red to point at the missing choice.
            if (cboFingerDevice.SelectedItem == null || cboFingerDevice.SelectedIndex == -1)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoFingerDevice", "Please choose a different device to upload"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CFlash.FlashControl(label16, Color.Red);
                return;
            }

            if (UserInfo.UserID != 1 && !UserInfo.UserRight.UpdateFinger)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The loop breaks at the first checked item, so count ends as 0 or 1 and only tells
            // whether any item is checked.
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

            // Answering No cancels before anything is loaded or sent.
            if (MessageBox.Show(cStr.GetStr(mName, "AskForUpdateFingerprint", "Warning:\n  This operation will overwrite the original fingerprints in current device, and the original fingerprints data will lost. \n\nAre you still want to update?"),
                                                      "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // The first template goes out here; the cmdSetFingerprintData replies send the rest.
            upFingers = LoadFingerData(cboFingerDevice.SelectedItem.ToString());
            // The same message is shown when the checked IDs match no stored template for the
            // device.
            if (upFingers.Count == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoUpdateFingers", "Please check at least one fingerprint from database fingerprint list"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CFlash.FlashControl(lstFingerFromDB, Color.Red);
                return;
            }

            progressBar2.Value = 0;
            progressBar2.Maximum = upFingers.Count;
            progressBar2.Visible = true;
            OpIndex = 0;

            // The first template goes out with its FingerID cast to ushort. tLoop is enabled just
            // before the write.
            byte[] buffer = xdd.SetFingerprintdData(_DeviceID, (ushort)upFingers[OpIndex].FingerID, upFingers[OpIndex].Data);
            tLoop.IsEnabled = true;
            vdevice.Write(buffer);
        }

        /// <summary>
        /// The checked fingerprints of one device, or all of them when every item is checked.
        /// </summary>
        private List<CFingerprint> LoadFingerData(string DeviceID)
        {
            List<CFingerprint> FPs = new List<CFingerprint>();
            string s = "";
            int count = 0;
            // Checked texts are gathered from the last item to the first, each after a space. For
            // example, with items 3 and 7 checked, s becomes " 7 3".
            for (int i = lstFingerFromDB.Items.Count - 1; i >= 0; i--)
            {
                if (lstFingerFromDB.Items[i].Checked)
                {
                    count++;
                    s += " " + lstFingerFromDB.Items[i].Text;
                }
            }
            // When every item is checked, the ID filter is dropped, so all templates stored for
            // the device are fetched, including ones not listed.
            if (count == lstFingerFromDB.Items.Count)
                s = "";

            // Trimming and replacing spaces turns " 7 3" into "7,3". An empty s selects the
            // unfiltered query.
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
                        FPs.Add(new CFingerprint()
                        {
                            FingerID = Convert.ToInt32(read[0].ToString()), Data = read.GetSqlBinary(1).Value
                        });
                    }
                }
            }

            return FPs;
        }

        private static string AddIdParameters(SqlCommand cmd, string ids)
        {
            // For example, "7,3" adds @id0 = "7" and @id1 = "3" as trimmed text and returns
            // "@id0,@id1". Empty parts are kept.
            string[] parts = ids.Split(',');
            string[] names = new string[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                names[i] = "@id" + i;
                cmd.Parameters.AddWithValue(names[i], parts[i].Trim());
            }
            return string.Join(",", names);
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = lstFingerFromDB.Items.Count - 1; i >= 0; i--)
            {
                // The select-all box sets every fingerprint item to its own state.
                lstFingerFromDB.Items[i].Checked = checkBox1.Checked;
            }
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < dgUsers.Rows.Count; i++)
            {
                dgUsers.Rows[i].Cells[0].Value = checkBox2.Checked;
            }
            // EndEdit commits the values written into the checkbox cells.
            dgUsers.EndEdit();
        }

        private void btnClearDeviceFinger_Click(object sender, EventArgs e)
        {
            // The ClearMeter right is required, and user 1 is exempt.
            if (UserInfo.UserID != 1 && !UserInfo.UserRight.ClearMeter)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // The second button, No, is the default, so pressing Enter does not clear the device.
            if (MessageBox.Show(cStr.GetStr(mName, "WarningClear", "This operate will clear all the fingerprints data in current target device, and the data can not be restore!!!\nAre you sure to CLEAR the fingerprint data?"),
                this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;

            // The wait cursor is set before the clear command is written.
            this.Cursor = Cursors.WaitCursor;
            byte[] buffer = xdd.ClearFingerprint(_DeviceID);
            tLoop.IsEnabled = true;
            vdevice.Write(buffer);
        }

        private void btnUnbindFinger_Click(object sender, EventArgs e)
        {
            string team = cboTeam1.SelectedNode.Name;
            // All three conditions must hold: the UpdateFinger right, the SetTeam right and
            // permission for the selected team. User 1 gets no exemption here.
            if (!UserInfo.UserRight.UpdateFinger || !UserInfo.UserRight.SetTeam || !UserInfo.TeamPermission(team))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Columns 1 to 3 hold the finger IDs, column 4 the device and column 5 the user.
            if (dataGridView1.CurrentCell == null || dataGridView1.CurrentCell.ColumnIndex == 0 || dataGridView1.CurrentCell.ColumnIndex == 4)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoChooseFinger", "Please choose a fingerprint to clear"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CFlash.FlashControl(dataGridView1);
                CFlash.ArrowTo(dataGridView1, new Point(0, 0), new Point(100, 30));
                return;
            }

            // An empty cell has no fingerprint to unbind.
            if (dataGridView1.CurrentCell.Value.ToString().Trim().Length == 0)
                return;

            SqlCommand cmds = new SqlCommand();
            cmds.Connection = cnn;
            try
            {
                string uid = dataGridView1.Rows[dataGridView1.CurrentCell.RowIndex].Cells[5].Value.ToString().Trim();
                string meterid = dataGridView1.Rows[dataGridView1.CurrentCell.RowIndex].Cells[4].Value.ToString().Trim();
                string fid = dataGridView1.CurrentCell.Value.ToString().Trim();
                // The grid cell and the matching list entry are cleared before the database is
                // updated.
                dataGridView1.CurrentCell.Value = "";

                for (int i = 0; i < lstFingerFromDB.Items.Count; i++)
                {
                    // An entry matches only when both its finger ID and its device column agree.
                    if (lstFingerFromDB.Items[i].Text.Trim() == fid &&
                        lstFingerFromDB.Items[i].SubItems[1].Text.Trim() == meterid)
                    {
                        lstFingerFromDB.Items[i].SubItems[2].Text = "";
                        break;
                    }
                }

                // The row is kept, and its UserID is set to 0, leaving the template stored for the
                // device with no user.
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

        #endregion

        #region Helpers

        /// <summary>
        /// Arms the reply timeout of the request just written.
        /// </summary>
        private void STimeOut(int ms)
        {
            // Disabling and enabling again restarts the countdown with the new interval.
            tOut.Enabled = false;
            tOut.Interval = ms;
            tOut.Enabled = true;
        }

        /// <summary>
        /// No reply in time: the last frame is sent again, up to MaxRetryCount times, then the chain stops.
        /// </summary>
        private void tOut_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so it does not tick again while the retry is being
            // handled.
            tOut.Enabled = false;
            if (iRetryCount < MaxRetryCount)
            {
                iRetryCount++;
                // The exact bytes last sent are written again. For example, with MaxRetryCount 3,
                // a request is sent up to four times before the chain gives up.
                vdevice.Write(xdd.lastCmdData);
                tOut.Enabled = true;
                return;
            }
            // The retry count and the state flags are reset, and lastCmd becomes cmdNone, so
            // nothing is recorded as pending any more.
            iRetryCount = 0;
            tLoop.IsEnabled = false;
            isReading = false;
            isBusy = false;
            panelProg.Visible = false;
            xdd.lastCmd = XDevice.XCMD.cmdNone;
            MessageBox.Show(cStr.GetStr(mName, "NoResponse", "The device does not respond."), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void p_MouseWheel(object sender, MouseEventArgs e)
        {
            // Zooms the photo by a tenth per wheel step.
            if (pictureBox1.Image == null)
                return;
            // Each step scales both sides by the same factor.
            float f = e.Delta > 0 ? 1.1f : 0.9f;
            // Docking is turned off so that the new Size takes effect.
            pictureBox1.Dock = DockStyle.None;
            pictureBox1.Size = new Size((int)(pictureBox1.Width * f), (int)(pictureBox1.Height * f));
        }

        private void Communication6500F_Resize(object sender, EventArgs e)
        {
            // Keeps the saving notice in the middle of the window.
            panelProg.Left = Math.Max(0, (ClientSize.Width - panelProg.Width) / 2);
            panelProg.Top = Math.Max(0, (ClientSize.Height - panelProg.Height) / 2);
        }

        public string GetOSPlatForm()
        {
            Version v = System.Environment.OSVersion.Version;

            // Versions with major 5 or lower and minor 0, such as 5.0, are reported as 32-bit
            // without the native call. Later versions ask GetNativeSystemInfo, which reports the
            // machine's architecture even to a 32-bit process.
            if (v.Major <= 5 && v.Minor < 1)
            {
                return "32";
            }
            else
            {
                SYSTEM_INFO sysInfo = new SYSTEM_INFO();
                GetNativeSystemInfo(ref sysInfo);
                if (sysInfo.wProcessorArchitecture == 9 || sysInfo.wProcessorArchitecture == 6) // 9 is PROCESSOR_ARCHITECTURE_AMD64, 6 is PROCESSOR_ARCHITECTURE_IA64
                    return "64";
                else    // 0 is PROCESSOR_ARCHITECTURE_INTEL
                    return "32";
            }
        }

        private void LoadSpots()
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
                // Spot cards are those of Type 1 or with no type, and not removed. They are
                // appended to Spots, which FindCardName searches.
                cmd.CommandText = "SELECT ID, CardID, Name FROM Cards WHERE ([Type]=1 OR [Type] IS NULL) AND Removed=0";
                using (SqlDataReader rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                    {
                        Spots.Add(new CCard { CardID = rd["CardID"].ToString(), CardName = rd["Name"].ToString() });
                    }
                }
            }
        }

        private void LoadFingerUsers(uint DeviceID)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
                // Active users plus the users tied to this device's fingerprints by FingerHexID.
                cmd.CommandText = "SELECT CardID, UserName FROM (SELECT CardID, UserName FROM Users AS A WHERE (Removed = 0) UNION SELECT FingerData.FingerHexID, B.UserName FROM FingerData INNER JOIN Users AS B ON B.CardID = FingerData.FingerHexID WHERE (FingerData.MeterID = " + DeviceID + ")) AS c ORDER BY CardID";
                using (SqlDataReader rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                    {
                        Users.Add(new CCard { CardID = rd["CardID"].ToString(), CardName = rd["UserName"].ToString() });
                    }
                }
            }
        }

        /// <summary>
        /// The members of a team ("0": every team) with up to three of their fingerprints.
        /// </summary>
        private List<MemberWithFingerInfo> GetUsersWithFinger(string TeamID)
        {
            List<MemberWithFingerInfo> users = new List<MemberWithFingerInfo>();
            MemberWithFingerInfo m = null;
            using (SqlCommand cmd = new SqlCommand() { Connection = cnn })
            {
                // User 1 and removed users are left out. The left join gives one row per
                // fingerprint, or one row with NULL finger fields for a user with none.
                cmd.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, FingerData.FingerListID, FingerData.FingerHexID, FingerData.MeterID FROM Users LEFT OUTER JOIN FingerData ON FingerData.UserID = Users.UserID WHERE (Users.UserID > 1) AND (Users.Removed = 0)";
                // An empty ID or "0" leaves the team filter off.
                if (TeamID.Length > 0 && TeamID != "0")
                {
                    cmd.CommandText += " AND Users.UserID IN (SELECT MemberID FROM PatrolTeamMember WHERE PatrolTeamID = @TeamID)";
                    cmd.Parameters.AddWithValue("@TeamID", TeamID);
                }
                cmd.CommandText += " ORDER BY Users.UserID, FingerData.FingerListID";
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        long id = long.Parse(dr["UserID"].ToString());
                        // Rows are ordered by UserID, so a new member starts whenever the ID
                        // changes.
                        if (m == null || m.MemberID != id)
                        {
                            m = new MemberWithFingerInfo() { MemberID = id, MemberName = dr["UserName"].ToString(), CardID = dr["CardID"].ToString() };
                            users.Add(m);
                        }
                        // A NULL FingerListID reads as "" and means the user has no fingerprint.
                        if (dr["FingerListID"].ToString().Length == 0)
                            continue;
                        int finger = int.Parse(dr["FingerListID"].ToString());
                        // The leading "0" lets a NULL MeterID parse as 0. For example, "" becomes
                        // "0", and "12" becomes "012", which is 12.
                        int device = int.Parse("0" + dr["MeterID"].ToString());
                        string hex = dr["FingerHexID"].ToString();
                        // Fingerprints fill the first slot still at -1, in FingerListID order. A
                        // fourth or later fingerprint is ignored.
                        if (m.FingerID1 == -1) { m.FingerID1 = finger; m.FingerListID1 = finger; m.DeviceID1 = device; m.FingerHexID1 = hex; }
                        else if (m.FingerID2 == -1) { m.FingerID2 = finger; m.FingerListID2 = finger; m.DeviceID2 = device; m.FingerHexID2 = hex; }
                        else if (m.FingerID3 == -1) { m.FingerID3 = finger; m.FingerListID3 = finger; m.DeviceID3 = device; m.FingerHexID3 = hex; }
                    }
                }
            }
            return users;
        }

        private long GetDeviceRoute(uint DeviceID) // -1: serial number mismatch; 0: device not registered or database error; >0: route ID.
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                try
                {
                    cmd.Connection = cnn;
                    // The inner join with route makes a meter whose route row is missing read as
                    // unregistered.
                    cmd.CommandText = "select Meters.RouteID, SN, MeterType, TimeZone, Name from meters inner join route on route.routeid=meters.routeid WHERE MeterID=" + DeviceID;
                    using (SqlDataReader rd = cmd.ExecuteReader())
                    {
                        if (rd.Read())
                        {
                            SerialCodeGenerator scg = new SerialCodeGenerator();
                            // Both serials are compared with dashes removed and in lower case.
                            string tmp = scg.GetSerialCode(DeviceID).Replace("-", "").ToLower();
                            string tmp2 = rd["SN"].ToString().ToLower().Replace("-", "");
                            if (tmp.Equals(tmp2))
                            {

                                label7.Text = rd["Name"].ToString();
                                // On a match, _RouteID and label7 are also set. On a mismatch they
                                // are reset to 0 and "Unknown".
                                _RouteID = UInt64.Parse(rd["RouteID"].ToString());
                                return (long)_RouteID;
                            }
                            else
                            {
                                _RouteID = 0;
                                label7.Text = cStr.GetStr(mName, "Unknown", "Unknown");
                                return -1;
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return 0;
                }
            }
            // This is reached when no Meters row matches, which gives 0.
            return 0;
        }

        /// <summary>
        /// Stores the serial in Meters.SN, where GetDeviceRoute checks it (as Communication6800 does).
        /// </summary>
        private void BindDeviceToRoute(UInt32 DeviceID, UInt64 RouteID, string SerialNo)
        {
            SqlCommand cmd = new SqlCommand();

            int NewID = 0;

            try
            {
                // GenNewID returns -1 on error, which the check below catches.
                NewID = GenNewID();

                if (NewID <= 0)
                {
                    MessageBox.Show(cStr.GetStr(mName, "BindRouteFault", "Bind device failed "), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                cmd.Connection = cnn;
                // The numbers are joined into the text, and the serial is bound as a parameter,
                // with null stored as "".
                cmd.CommandText = "Insert Into Meters (ID, MeterID, RouteID, SN) values (" + NewID + "," + DeviceID + "," + RouteID + ",@SN)";
                cmd.Parameters.AddWithValue("@SN", SerialNo ?? "");
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            cmd.Dispose();
        }

        private int GenNewID()
        {
            int NewID = 0;
            using (SqlCommand cmd = new SqlCommand())
            {
                try
                {
                    cmd.Connection = cnn;
                    cmd.CommandText = "Select top 1 ID from Meters Order by ID DESC";
                    SqlDataReader rd = cmd.ExecuteReader();
                    // The new ID is one above the highest Meters.ID. For example, a top ID of 41
                    // gives 42, an empty table gives 1, and an error gives -1.
                    if (rd.Read())
                        NewID = int.Parse(rd[0].ToString()) + 1;
                    else
                        NewID = 1;
                    rd.Close();
                    rd.Dispose();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    NewID = -1;
                }
                cmd.Dispose();
            }
            return NewID;
        }

        private void GetRouteExceptions(ulong RouteID)
        {
            int index = 0;
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
                cmd.CommandText = "SELECT RouteExceptions.RouteExceptionID, ExceptionTable.ExceptionName FROM RouteExceptions INNER JOIN ExceptionTable ON RouteExceptions.ExceptionID = ExceptionTable.InnerID WHERE RouteID=" + RouteID;
                using (SqlDataReader rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                    {
                        // When the ID does not parse, TryParse sets index to 0.
                        int.TryParse(rd["RouteExceptionID"].ToString(), out index);
                        // Only indexes 0..499 are kept, the range GenRecord10105 looks up.
                        if (index < 500 && index >= 0)
                            Exceptions[index] = rd["ExceptionName"].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the largest existing value of Field plus 1, or 1 when the table is empty.
        /// </summary>
        private ulong GetNewID(string Table, string Field)
        {
            string sID = "0";

            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
                // The table and field names are joined in brackets, since identifiers cannot be
                // bound as parameters.
                string sSQL = string.Format("SELECT TOP 1 [{0}] FROM [{1}] ORDER BY [{0}] DESC", Field, Table);

                cmd.CommandText = sSQL;
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        sID = reader[Field].ToString();
                    }
                }
            }

            // With no rows, sID stays "0" and the result is 1. A value that is not a whole number
            // makes Convert throw.
            ulong Ret = Convert.ToUInt64(sID);
            Ret++;
            return Ret;
        }

        #endregion

        #region Replies

        private uint GenDeviceID(byte[] data)
        {
            // Device ID is bytes 1-4 of the frame, big-endian.
            return (uint)data[1] << 24 | (uint)data[2] << 16 | (uint)data[3] << 8 | data[4];
        }

        private uint GenDeviceType(byte[] data)
        {
            // Bytes 8 to 11 are read big-endian. For example, 00 00 01 02 gives 258.
            return (uint)data[8] << 24 | (uint)data[9] << 16 | (uint)data[10] << 8 | data[11];
        }

        private Version GenVersion(byte[] data)
        {
            // Byte 8 is the major part and byte 9 the minor part.
            Version v = new Version(data[8], data[9]);
            return v;
        }

        private uint GenRecordCount(byte[] data)
        {
            // This uses the same offsets as GenDeviceType, read from a different reply.
            return (uint)data[8] << 24 | (uint)data[9] << 16 | (uint)data[10] << 8 | data[11];
        }

        /// <summary>
        /// Spots are searched before guards, each list from the end; an unknown card gives "".
        /// </summary>
        private string FindCardName(string CardID)
        {
            string ret = "";

            for (int i = Spots.Count - 1; i >= 0; i--)
                if (Spots[i].CardID.Equals(CardID, StringComparison.CurrentCultureIgnoreCase))
                {
                    return Spots[i].CardName;
                }
            for (int i = Users.Count - 1; i >= 0; i--)
                if (Users[i].CardID.Equals(CardID, StringComparison.CurrentCultureIgnoreCase))
                {
                    return Users[i].CardName;
                }

            return ret;
        }

        /// <summary>
        /// Bytes 6-7: payload length; bytes 8-9: record count; then 24-byte records: user card LE,
        /// spot card LE, seconds since 2000 LE and five exception IDs LE.
        /// </summary>
        private List<CRecord10105> GenRecord10105(byte[] data)
        {
            List<CRecord10105> rs = new List<CRecord10105>();

            // A frame too short for the 10-byte header gives an empty list.
            if (data.Length < 10)
                return rs;

            // The length in bytes 6 and 7 is big-endian, and the frame must hold that many bytes
            // after the first eight.
            int len = data[6] << 8 | data[7];
            if (data.Length < (len + 8))
                return rs;

            // The count in bytes 8 and 9 is big-endian, unlike the little-endian fields in the
            // records.
            int reccount = data[8] << 8 | data[9];

            int headlen = 10;
            uint tmp;
            short shTmp;

            CRecord10105 ps;
            DateTime dt = new DateTime(2000, 1, 1, 0, 0, 0);  // Start time : 2000-01-01 00:00:00
            for (int i = 0; i < reccount; i++)
            {
                // Parsing stops at the last complete record. For example, a 60-byte frame with
                // count 3 yields two records, because the third would need 82 bytes.
                if (data.Length < headlen + (i + 1) * 24)
                    break;

                ps = new CRecord10105();

                tmp = (uint)(data[i * 24 + headlen + 0] << 8 | data[i * 24 + headlen + 1]);
                tmp = (uint)(data[i * 24 + headlen + 2] | data[i * 24 + headlen + 3] << 8 | data[i * 24 + headlen + 4] << 16 | data[i * 24 + headlen + 5] << 24);
                // The card is stored as eight hex digits. For example, bytes 78 56 34 12 give
                // "12345678".
                ps.UserCard = tmp.ToString("X8");

                tmp = (uint)(data[i * 24 + headlen + 6] | data[i * 24 + headlen + 7] << 8 | data[i * 24 + headlen + 8] << 16 | data[i * 24 + headlen + 9] << 24);
                ps.CardID = tmp.ToString("X8");

                tmp = (uint)(data[i * 24 + headlen + 10] | data[i * 24 + headlen + 11] << 8 | data[i * 24 + headlen + 12] << 16 | data[i * 24 + headlen + 13] << 24);
                // For example, a value of 86400 gives 2 January 2000 00:00:00.
                ps.CheckTime = dt.AddSeconds((double)tmp);

                // Exception codes 1..499 are kept; 0 is an empty slot.
                shTmp = (short)(data[i * 24 + headlen + 14] | data[i * 24 + headlen + 15] << 8);
                if (shTmp > 0 && shTmp < 500)
                    ps.Exceps.Add(new CException { ExceptionID = shTmp, ExceptionName = Exceptions[shTmp] });

                shTmp = (short)(data[i * 24 + headlen + 16] | data[i * 24 + headlen + 17] << 8);
                if (shTmp > 0 && shTmp < 500)
                    ps.Exceps.Add(new CException { ExceptionID = shTmp, ExceptionName = Exceptions[shTmp] });

                shTmp = (short)(data[i * 24 + headlen + 18] | data[i * 24 + headlen + 19] << 8);
                if (shTmp > 0 && shTmp < 500)
                    ps.Exceps.Add(new CException { ExceptionID = shTmp, ExceptionName = Exceptions[shTmp] });

                shTmp = (short)(data[i * 24 + headlen + 20] | data[i * 24 + headlen + 21] << 8);
                if (shTmp > 0 && shTmp < 500)
                    ps.Exceps.Add(new CException { ExceptionID = shTmp, ExceptionName = Exceptions[shTmp] });

                shTmp = (short)(data[i * 24 + headlen + 22] | data[i * 24 + headlen + 23] << 8);
                if (shTmp > 0 && shTmp < 500)
                    ps.Exceps.Add(new CException { ExceptionID = shTmp, ExceptionName = Exceptions[shTmp] });

                rs.Add(ps);
            }

            return rs;
        }

        private CRecord10501 GenRecord10501(byte[] data)
        {
            CRecord10501 ps = new CRecord10501();
            // Only the first record parsed by xdd is used. A reply with no records yields a new,
            // empty record.
            List<CRecord10501> rs = xdd.GenRecord(data);
            return rs.Count > 0 ? rs[0] : ps;
        }

        private List<int> GenFingerList(byte[] data)
        {
            // Bytes 8-9 give the bitmap length; bit j of bitmap byte i marks slot i*8+j.
            List<int> FingerList = new List<int>();
            int len = (data[8] << 8) | data[9];

            byte row;
            int ID = 0;

            for (int i = 0; i < len; i++)
            {
                // Bitmap bytes beyond the end of the frame are not read. For example, bitmap byte
                // 1 with value 0x05 marks slots 8 and 10.
                if ((10 + i) < data.Length)
                {
                    row = data[10 + i];

                    for (int j = 0; j < 8; j++)
                    {
                        if (((row >> j) & 1) == 1)
                        {
                            ID = i * 8 + j;
                            FingerList.Add(ID);
                        }
                    }
                }
                else
                    break;
            }
            return FingerList;
        }

        /// <summary>
        /// The bytes from the first 0x7F through the second form the package, unescaped.
        /// </summary>
        bool IsPackage(out byte[] package)
        {
            int len = 0;
            List<byte> backup = new List<byte>();

            // Bytes before the first 0x7F are ignored. Collection starts at that byte and ends
            // with the second 0x7F, which is included. DataBuff itself is not changed.
            for (int i = 0; i < DataBuff.Length; i++)
            {
                if (DataBuff[i] == 0x7F)
                {
                    len++;
                    if (len > 1)
                    {
                        backup.Add(DataBuff[i]);
                        break;
                    }
                }
                if (len > 0)
                {
                    backup.Add(DataBuff[i]);
                }
            }
            // With fewer than two markers, the result is false, and package holds the raw bytes
            // from the first marker onward, without decoding.
            if (len > 1)
            {
                package = backup.ToArray();
                package = Decode(package);
            }
            else
                package = backup.ToArray();
            return (len > 1);
        }

        /// <summary>
        /// Removes byte stuffing: 7E 5D becomes 7E and 7E 5E becomes 7F.
        /// </summary>
        byte[] Decode(byte[] data)
        {
            List<byte> newb = new List<byte>();

            // The loop stops one byte early so that data[i + 1] stays in range. Each matched pair
            // consumes both of its bytes.
            for (int i = 0; i < data.Length - 1; i++)
            {
                if (data[i] == 0x7E && data[i + 1] == 0x5D)
                {
                    newb.Add(0x7E);
                    i++;
                }
                else if (data[i] == 0x7E && data[i + 1] == 0x5E)
                {
                    newb.Add(0x7F);
                    i++;
                }
                else
                    newb.Add(data[i]);
            }

            // The last byte, which is the closing 0x7F of a frame from IsPackage, is copied after
            // the loop. For example, 7F 01 7E 5E 7F decodes to 7F 01 7F 7F.
            if (data.Length > 0)
                newb.Add(data[data.Length - 1]);
            return newb.ToArray();
        }

        #endregion
    }
}
