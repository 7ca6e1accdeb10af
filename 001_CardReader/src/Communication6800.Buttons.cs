/*
 * Drives a card reader from one form: each button checks the user's right, builds a request with
 * xdd, enables tLoop and writes the bytes through vdevice. Upload sends only the first spot or
 * inspector and resets OpIndex and progressBar1, which the reply handling then advances. The
 * helpers read SQL Server through the shared cnn connection into the Spots and Users lists, the
 * fingerprint lists and grids, and match a reader's serial to its route. The reply helpers cut one
 * package out of DataBuff between two 0x7F markers, undo its byte stuffing and turn record replies
 * into CRecord10105 lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using SYSTEM_INFO = CardReader.Communication6500F.SYSTEM_INFO;

namespace CardReader
{
    public partial class Communication6800 : Form
    {
        #region Buttons

        /// <summary>
        /// Opens the reader chosen in the combo box; the device ID request starts the DoResponse chain.
        /// </summary>
        private void btnInitialize_Click(object sender, EventArgs e)
        {
            // The combo-box position is the device index; when DeviceSelect fails, the reader's
            // error number is shown instead and nothing is written.
            int index = comboBoxEx1.SelectedIndex;
            bool ret = false;

            ret = vdevice.DeviceSelect(index);
            byte[] data;
            if (ret)
            {
                vdevice.SetLogLevel(1);

                data = xdd.GetDeviceID();
                // Every request in this file enables tLoop before Write, and this one follows the
                // same order.
                if (!tLoop.IsEnabled)
                    tLoop.IsEnabled = true;
                vdevice.Write(data);
            }
            else
            {
                uint err = vdevice.GetErrorNum();
                MessageBox.Show("Error " + err);
            }
        }

        /// <summary>
        /// Reads the records again: the device ID request starts the same chain as Initialize.
        /// </summary>
        private void btnReadData_Click(object sender, EventArgs e)
        {
            // Every rights check here lets UserID 1 through, whatever its UserRight flags say.
            if (!UserInfo.UserRight.Download && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // No DeviceSelect is made here, so the request goes to whichever reader vdevice last
            // selected.
            byte[] data = xdd.GetDeviceID();
            tLoop.IsEnabled = true;
            vdevice.Write(data);
        }

        /// <summary>
        /// Sends the first spot (route tab) or the first checked inspector (inspector tab); the replies send the rest.
        /// </summary>
        private void btnUpload_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.Upload && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            byte[] data;
            // OpIndex is the position in upSpots or upUsers of the item being sent, and the
            // progress bar counts the items sent against the list's length.
            OpIndex = 0;
            progressBar1.Value = 0;
            // Tab 1 uploads the route's spots and tab 2 the checked inspectors; any other tab
            // returns before anything is shown or written.
            if (tabControl1.SelectedTabIndex == 1)
            {
                Communication6500F.LoadRouteSettingDetails(cnn, dataGridViewX2.DataSource as DataTable, upSpots, _RouteID.ToString());
                // An empty list returns before the progress bar is shown or anything is written.
                if (upSpots.Count == 0)
                    return;
                progressBar1.Maximum = upSpots.Count;
                // Only the item at OpIndex, which is 0 here, is sent; its index goes to the reader
                // as a ushort.
                data = xdd.SetSpot(_DeviceID, (ushort)OpIndex, upSpots[OpIndex]);
            }
            else if (tabControl1.SelectedTabIndex == 2)
            {
                // When no team node is selected, team "0" is used.
                string team = cboTeam.SelectedNode == null ? "0" : cboTeam.SelectedNode.Name;
                string ids = "";
                // Cell 0 is the check box. The IDs are joined with a leading comma, so checked
                // users 5 and 7 give ",5,7", which Substring(1) turns into "5,7".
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
                progressBar1.Maximum = upUsers.Count;
                data = xdd.SetUser(_DeviceID, (ushort)OpIndex, upUsers[OpIndex]);
            }
            else
                return;
            progressBar1.Visible = true;
            tLoop.IsEnabled = true;
            vdevice.Write(data);
        }

        private void btnClearDevice_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.ClearMeter && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // No is the default button, so pressing Enter does not clear the reader.
            if (MessageBox.Show(cStr.GetStr(mName, "AskForClear", "Are you sure to remove all the records in the current device?"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;
            byte[] data = xdd.ClearData(_DeviceID);
            tLoop.IsEnabled = true;
            vdevice.Write(data);
        }

        private void btnSaveCards_Click(object sender, EventArgs e)
        {
            CommunicationSaveCards.ShowUnknownCards(Results);
        }

        private void btnGetFingerFromDevice_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.UpdateFinger && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Both the list and the view are emptied before the request, so the fingerprints that
            // come back start from an empty list.
            FingerList.Clear();
            lstFingersFromDevice.Items.Clear();
            byte[] data = xdd.GetFingerprintList(_DeviceID);
            tLoop.IsEnabled = true;
            vdevice.Write(data);
        }

        private void btnRefreshPort_Click(object sender, EventArgs e)
        {
            RefreshDevice();
        }

        private void cboTeam_SelectedIndexChanged(object sender, EventArgs e)
        {
            DevComponents.AdvTree.Node nd = cboTeam.SelectedNode;
            if (nd != null)
            {
                LoadPatrolMan(nd.Name);
            }
        }

        private void cboTeam1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboTeam1.SelectedNode != null)
                LoadTeamFingers(cboTeam1.SelectedNode.Name);
        }

        /// <summary>
        /// A fingerprint dragged from the database list is bound by dataGridView1_CellMouseEnter once dropped.
        /// </summary>
        private void lstFingerFromDB_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // dragItem keeps the dragged item after the drop, because the binding happens later in
            // the grid's cell mouse-enter handler.
            dragItem = (ListViewItem)e.Item;
            lstFingerFromDB.DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private void dataGridView1_DragOver(object sender, DragEventArgs e)
        {
            // Every drag over the grid is accepted as a move, so a drop on any part of the grid
            // raises DragDrop.
            e.Effect = DragDropEffects.Move;
        }

        private void dataGridView1_DragDrop(object sender, DragEventArgs e)
        {
            // The drop event has no target cell here; the flag only tells the next cell
            // mouse-enter that a drop has just ended.
            bCellDroped = true;
        }

        private void cboFingerDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item is one of the MeterID strings that RefreshFingerDevice added.
            LoadFingerIDsByDeviceID((cboFingerDevice.SelectedItem).ToString());
        }

        #endregion

        #region Helpers

        public string GetOSPlatForm()
        {
            Version v = System.Environment.OSVersion.Version;

            // Versions with Major at most 5 and Minor 0 return "32" without a native call; 5.1 and
            // later ask GetNativeSystemInfo, which reports the machine's architecture even to a
            // 32-bit process.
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
                // Spot cards are those of Type 1 or with no Type that are not removed; they are
                // added to Spots, which is not cleared here.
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

        private void RefreshFingerDevice()
        {
            using (SqlCommand cmd = new SqlCommand() { Connection = cnn })
            {
                cmd.CommandText = "SELECT DISTINCT MeterID FROM FingerData ORDER BY MeterID";
                // The list is emptied first, so it holds only the distinct MeterIDs, ascending,
                // from this query.
                cboFingerDevice.Items.Clear();
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        cboFingerDevice.Items.Add(dr[0].ToString());
                    }
                }
            }
        }

        private void LoadFingerIDsByDeviceID(string DeviceID)
        {
            using (SqlCommand cmd = new SqlCommand() { Connection = cnn })
            {
                ListViewItem lvt;
                lstFingerFromDB.Items.Clear();
                // The LEFT JOIN keeps fingerprints whose user is removed or has UserID 1 or lower;
                // those rows get an empty name, and a NULL UserID gives an empty Tag.
                cmd.CommandText = "SELECT FingerData.FingerListID, FingerData.UserID, us1.UserName FROM FingerData LEFT OUTER JOIN (SELECT UserID, UserName, CardID, TeamID, Remark, Orders, Removed FROM Users WHERE (Removed = 0) AND (UserID > 1)) AS us1 ON FingerData.UserID = us1.UserID WHERE MeterID=@MeterID ORDER BY FingerData.FingerListID";
                cmd.Parameters.AddWithValue("@MeterID", DeviceID);
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        lvt = new ListViewItem() { Text = dr["FingerListID"].ToString() };
                        lvt.SubItems.Add(DeviceID);
                        lvt.SubItems.Add(dr["UserName"].ToString());
                        // The Tag holds the UserID as a string, the fingerprint ID is the item
                        // text and the reader is the first subitem.
                        lvt.Tag = dr["UserID"].ToString();
                        lstFingerFromDB.Items.Add(lvt);
                    }
                }
            }
        }

        /// <summary>
        /// One row per inspector of the team ("0": every team): name, up to three fingerprints bound on this
        /// reader, the reader when one is bound, the user ID.
        /// </summary>
        private void LoadTeamFingers(string TeamID)
        {
            dataGridView1.Rows.Clear();
            using (SqlCommand cmd = new SqlCommand() { Connection = cnn })
            {
                // The LEFT JOIN keeps inspectors that have no fingerprint on this reader; their
                // FingerListID is NULL, which reads as an empty string.
                cmd.CommandText = "SELECT Users.UserID, Users.UserName, FingerData.FingerListID FROM Users LEFT OUTER JOIN FingerData ON FingerData.UserID = Users.UserID AND FingerData.MeterID = @MeterID WHERE (Users.UserID > 1) AND (Users.Removed = 0)";
                cmd.Parameters.AddWithValue("@MeterID", (long)_DeviceID);
                // An empty team ID or "0" leaves the team filter off.
                if (TeamID.Length > 0 && TeamID != "0")
                {
                    cmd.CommandText += " AND Users.UserID IN (SELECT MemberID FROM PatrolTeamMember WHERE PatrolTeamID = @TeamID)";
                    cmd.Parameters.AddWithValue("@TeamID", TeamID);
                }
                // Ordering by UserID puts each user's fingerprints in consecutive rows, which the
                // grouping below depends on.
                cmd.CommandText += " ORDER BY Users.UserID, FingerData.FingerListID";
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    DataGridViewRow row = null;
                    while (dr.Read())
                    {
                        // Cell 5 holds the UserID string, so a new grid row starts only when the
                        // user changes. User 7 with fingerprints 2 and 5 gives one row with 2 in
                        // cell 1 and 5 in cell 2.
                        if (row == null || !row.Cells[5].Value.Equals(dr["UserID"].ToString()))
                            row = dataGridView1.Rows[dataGridView1.Rows.Add(dr["UserName"].ToString(), "", "", "", "", dr["UserID"].ToString())];
                        // A NULL fingerprint skips the loop and leaves the cells empty, and a
                        // fourth fingerprint finds no empty cell and is dropped; cell 4 is set
                        // only when a fingerprint is placed.
                        for (int i = 1; i <= 3 && dr["FingerListID"].ToString().Length > 0; i++)
                        {
                            if (row.Cells[i].Value.ToString().Length == 0)
                            {
                                row.Cells[i].Value = dr["FingerListID"].ToString();
                                row.Cells[4].Value = _DeviceID.ToString();
                                break;
                            }
                        }
                    }
                }
            }
        }

        private long GetDeviceRoute(uint DeviceID) // -1: serial number mismatch; 0: device not registered or database error; >0: route ID.
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                try
                {
                    cmd.Connection = cnn;
                    // The inner join yields no row when the meter has no matching route, and the
                    // method then returns 0, the same as for an unregistered meter.
                    cmd.CommandText = "select Meters.RouteID, SN, MeterType, TimeZone, Name from meters inner join route on route.routeid=meters.routeid WHERE MeterID=" + DeviceID;
                    using (SqlDataReader rd = cmd.ExecuteReader())
                    {
                        if (rd.Read())
                        {
                            SerialCodeGenerator scg = new SerialCodeGenerator();
                            // The serials are compared without dashes and case, so "AB-12" matches
                            // "ab12".
                            string tmp = scg.GetSerialCode(DeviceID).Replace("-", "").ToLower();
                            string tmp2 = rd["SN"].ToString().ToLower().Replace("-", "");
                            if (tmp.Equals(tmp2))
                            {

                                label7.Text = rd["Name"].ToString();
                                // _RouteID is set on a match and reset to 0 on a mismatch; when no
                                // row is found it keeps its earlier value.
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
            return 0;
        }

        #endregion

        #region Replies

        /// <summary>
        /// Bytes 6-7: payload length; bytes 8-9: record count; then 24-byte records: user card LE,
        /// spot card LE, seconds since 2000 LE and five exception IDs LE.
        /// </summary>
        private List<CRecord10105> GenRecord10105(byte[] data)
        {
            List<CRecord10105> rs = new List<CRecord10105>();

            // A reply shorter than its header, or shorter than the length it declares plus 8,
            // gives an empty list.
            if (data.Length < 10)
                return rs;

            int len = data[6] << 8 | data[7];
            if (data.Length < (len + 8))
                return rs;

            int reccount = data[8] << 8 | data[9];

            int headlen = 10;
            uint tmp;
            short shTmp;

            CRecord10105 ps;
            DateTime dt = new DateTime(2000, 1, 1, 0, 0, 0);  // Start time : 2000-01-01 00:00:00
            // Only whole 24-byte records are read, so a count larger than the buffer allows stops
            // early. A 58-byte reply holds 10 + 2 × 24 bytes, which is two records.
            for (int i = 0; i < reccount; i++)
            {
                if (data.Length < headlen + (i + 1) * 24)
                    break;

                ps = new CRecord10105();

                tmp = (uint)(data[i * 24 + headlen + 0] << 8 | data[i * 24 + headlen + 1]);
                tmp = (uint)(data[i * 24 + headlen + 2] | data[i * 24 + headlen + 3] << 8 | data[i * 24 + headlen + 4] << 16 | data[i * 24 + headlen + 5] << 24);
                ps.UserCard = tmp.ToString("X8");

                tmp = (uint)(data[i * 24 + headlen + 6] | data[i * 24 + headlen + 7] << 8 | data[i * 24 + headlen + 8] << 16 | data[i * 24 + headlen + 9] << 24);
                ps.CardID = tmp.ToString("X8");

                tmp = (uint)(data[i * 24 + headlen + 10] | data[i * 24 + headlen + 11] << 8 | data[i * 24 + headlen + 12] << 16 | data[i * 24 + headlen + 13] << 24);
                // 86400 seconds gives 2000-01-02 00:00:00.
                ps.CheckTime = dt.AddSeconds((double)tmp);

                // Exception codes 1..499 are kept; 0 is an empty slot.
                shTmp = (short)(data[i * 24 + headlen + 14] | data[i * 24 + headlen + 15] << 8);
                // A code read as a short with its top bit set is negative and fails the check; a
                // kept code is looked up by its ID in Exceptions.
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

        /// <summary>
        /// A camera reader's records, taken into the rows and the save as spot card, time and inspector card.
        /// </summary>
        private List<CRecord10105> GenRecord10501(byte[] data)
        {
            // Only the spot card, the time and the inspector card are copied; no exception codes
            // are carried over.
            return xdd.GenRecord(data).ConvertAll(r => new CRecord10105 { CardID = r.CardID, CheckTime = r.CheckTime, UserCard = r.UserCard });
        }

        /// <summary>
        /// The bytes from the first 0x7F through the second form the package, unescaped.
        /// </summary>
        bool IsPackage(out byte[] package)
        {
            int len = 0;
            List<byte> backup = new List<byte>();

            // DataBuff 00 7F 01 02 7F 03 gives 7F 01 02 7F and true. With a single 0x7F, the bytes
            // from that marker to the end come back undecoded with false. DataBuff itself is not
            // changed.
            for (int i = 0; i < DataBuff.Length; i++)
            {
                if (DataBuff[i] == 0x7F)
                {
                    len++;
                    if (len > 1)
                    {
                        // The second marker is added here and the loop breaks, so the add below
                        // does not take it a second time.
                        backup.Add(DataBuff[i]);
                        break;
                    }
                }
                if (len > 0)
                {
                    backup.Add(DataBuff[i]);
                }
            }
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

            // Each escape pair moves i past both of its bytes. 7F 7E 5E 01 7F becomes 7F 7F 01 7F,
            // with the final byte added after the loop.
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

            // The loop stops one byte early so it can look at data[i + 1]; empty input skips both
            // steps and returns an empty array.
            if (data.Length > 0)
                newb.Add(data[data.Length - 1]);
            return newb.ToArray();
        }

        #endregion
    }
}
