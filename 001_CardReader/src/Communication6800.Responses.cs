/*
 * Runs a request-and-reply exchange with a patrol recording device over `vdevice` and moves the
 * results between the device and a SQL Server database. The `tLoop` timer polls the device and
 * gathers bytes in `DataBuff` until `IsPackage` reports a complete frame. It then passes that
 * frame to `DoResponse`, which branches on `xdd.lastCmd`, decodes the reply and usually sends the
 * next command, so each multi-step job moves forward one reply at a time. `OpIndex`, `Results`,
 * `Records10105` and `FingerList` carry the cursor and the gathered data between ticks. Downloaded
 * patrol records are saved later by `tSaveing_Tick`, which `DoResponse` starts once the last
 * record page arrives. The remaining helpers query the shared connection `cnn` to fill lists and
 * grids, compute new keys and decode fixed byte positions in replies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Data.SqlClient;

using DevComponents.DotNetBar.Controls;
using DevComponents.DotNetBar;


namespace CardReader
{
    public partial class Communication6800 : Form
    {
        /// <summary>
        /// Builds one CFingerUsers for each active user (UserID above 1, not removed) whose ID
        /// appears in `limited`, together with that user's fingerprint slots stored for the current
        /// `_DeviceID`. An empty or "0" TeamID searches all users; any other value keeps only
        /// members of that team. The first query gives one row per user, and the second gives one
        /// row per stored finger; a DataView filter on UserID then collects each user's fingers.
        /// The result is an empty list when the first query finds nobody. `limited` is placed into
        /// the IN clause as it is, so it must be a non-empty, comma-separated list of numeric IDs.
        /// </summary>
        List<CFingerUsers> LoadPatrolManDetails(string TeamID, string limited)
        {
            List<CFingerUsers> users = new List<CFingerUsers>();
            CFingerUsers fu;

            DataTable dt = new DataTable();
            try
            {
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = cnn;
                    using (SqlDataAdapter da = new SqlDataAdapter())
                    {
                        // This branch uses outer joins, so users with no team or no fingerprints
                        // on this device still appear, with a FingerCount of 0.
                        if (TeamID.Length == 0 || TeamID.Equals("0"))
                        {
                            cmd.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, PatrolTeam.TeamName, "
                                    + "COUNT(a.FingerListID) AS FingerCount FROM Users LEFT OUTER JOIN "
                                    + "PatrolTeam ON Users.TeamID = PatrolTeam.TeamID LEFT OUTER JOIN "
                                    + "(SELECT FingerDataID, FingerData, MeterID, FingerListID, UserID, "
                                    + "FingerHexID, CanUse FROM FingerData WHERE (MeterID=" + _DeviceID + ")) AS a ON a.UserID = Users.UserID GROUP BY "
                                    + "Users.UserID, Users.UserName, Users.CardID, Users.Removed, PatrolTeam.TeamName "
                                    + "having Users.userid>1 And Removed=0 AND Users.UserID IN (" + limited +")";
                        }
                        else
                        {
                            // This branch uses inner joins through PatrolTeamMember, so only users
                            // listed as members of TeamID come back; TeamID goes in as a
                            // parameter.
                            cmd.CommandText = "SELECT Users.UserID, Users.UserName, Users.CardID, "
                              + "PatrolTeam.TeamName, COUNT(a.FingerListID) AS FingerCount FROM "
                              + "Users INNER JOIN PatrolTeamMember ON Users.UserID = PatrolTeamMember.MemberID "
                              + "INNER JOIN PatrolTeam ON PatrolTeamMember.PatrolTeamID = PatrolTeam.TeamID "
                              + "LEFT OUTER JOIN (SELECT FingerDataID, FingerData, MeterID, FingerListID, "
                              + "UserID, FingerHexID, CanUse FROM FingerData WHERE (MeterID = " + _DeviceID + ")) "
                              + "AS a ON a.UserID = Users.UserID GROUP BY Users.UserID, Users.UserName, "
                              + "Users.CardID, Users.Removed, PatrolTeamMember.PatrolTeamID, PatrolTeam.TeamName "
                              + "HAVING (Users.UserID > 1) AND (Users.Removed = 0) AND "
                              + "(PatrolTeamMember.PatrolTeamID = @TeamID) AND Users.UserID IN (" + limited + ")";
                            cmd.Parameters.AddWithValue("@TeamID", TeamID);
                        }

                       
                        cmd.Connection = cnn;

                        da.SelectCommand = cmd;
                        da.Fill(dt);

                        // The per-finger query runs only when there is at least one user to attach
                        // fingers to.
                        if (dt.Rows.Count > 0)
                        {
                            if (TeamID.Length == 0 || TeamID.Equals("0"))
                            {
                                // A user with no rows in this second result still gets an entry
                                // from the first query, with an empty FingerID list and the
                                // default DeviceID.
                                cmd.CommandText = "SELECT Users.UserID, FingerData.FingerListID, FingerData.MeterID "
                                          + "FROM Users LEFT OUTER JOIN FingerData ON FingerData.UserID = Users.UserID "
                                          + "WHERE (Users.UserID > 0) AND (Users.Removed = 0) AND MeterID=" + _DeviceID;
                            }
                            else
                            {
                                cmd.CommandText = "SELECT  A.UserID, A.CardID, A.UserName, FingerData.FingerListID, FingerData.MeterID "
                                          + "FROM (SELECT UserID, CardID, UserName FROM Users WHERE (UserID > 0)"
                                          + " AND (Removed = 0)) AS A INNER JOIN "
                                          + "PatrolTeamMember ON A.UserID = PatrolTeamMember.MemberID INNER JOIN "
                                          + "FingerData ON A.UserID = FingerData.UserID WHERE "
                                          + "(PatrolTeamMember.PatrolTeamID = @TeamID) AND MeterID=" + _DeviceID;
                            }
                            using (DataTable dt2 = new DataTable())
                            {
                                da.SelectCommand = cmd;
                                da.Fill(dt2);

                                using (DataView dv = dt2.DefaultView)
                                {
                                    for (int i = 0; i < dt.Rows.Count; i++)
                                    {
                                        fu = new CFingerUsers();
                                        fu.CardID = dt.Rows[i]["CardID"].ToString();
                                        fu.Name = dt.Rows[i]["UserName"].ToString();
                                        fu.UserID = long.Parse(dt.Rows[i]["UserID"].ToString());
                                        // UserID is numeric, so the filter needs no quoting; each
                                        // user reuses the same view with a new filter.
                                        dv.RowFilter = "UserID=" + fu.UserID;
                                        if (dv.Count > 0)
                                        {
                                            // Prefixing "0" turns a DBNull, which ToString gives
                                            // as "", into "0" so it parses as 0 instead of
                                            // throwing; for example "12" becomes "012", which
                                            // parses as 12. The first matching row supplies the
                                            // device ID.
                                            fu.DeviceID = Convert.ToUInt64("0"+dv[0]["MeterID"].ToString());
                                        }
                                        for (int j = 0; j < dv.Count; j++)
                                        {
                                            // Rows whose FingerListID is null give an empty string
                                            // and are skipped, so they add no slot 0.
                                            if (dv[j]["FingerListID"].ToString().Length > 0)
                                            {
                                                fu.FingerID.Add(Convert.ToInt32("0"+dv[j]["FingerListID"].ToString()));    
                                            }
                                        }

                                        users.Add(fu);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // The table is disposed even when a query throws; the exception still reaches the
                // caller.
                dt.Dispose();
            }

            return users;
        }

        /// <summary>
        /// A negative Value hides progressBar1 and resets it. Otherwise Maximum is set before
        /// Value, because a ProgressBar throws if Value goes above the current Maximum; for example
        /// ShowProg(50, 100) while Maximum is still 10 would fail in the other order.
        /// </summary>
        private void ShowProg(int Value, int Max)
        {
            if (Value < 0)
            {
                progressBar1.Visible = false;
                progressBar1.Value = 0;
                return;
            }

            progressBar1.Maximum = Max;
            progressBar1.Value = Value;
            progressBar1.Visible = true;

        }

        /// <summary>
        /// Fills dataGridViewX2 with the spots of RouteID, in RouteSetting.Orders order. Each row
        /// carries the spot card, its name, the number of check items (0 when it has none, because
        /// of the outer join) and the isFingerCheck flag. Any failure is shown in a message box,
        /// and the objects are disposed after the catch, so disposal runs on both paths.
        /// </summary>
        private void LoadBindRouteData(ulong RouteID)
        {
            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            try
            {
                cmd.CommandText = "SELECT Route.RouteID, RouteSetting.LocusID, Cards.CardID, Cards.Name, "
                        + "COUNT(RouteCheckItem.ItemID) AS ItemCount, RouteSetting.isFingerCheck FROM "
                        + "RouteSetting INNER JOIN "
                        + "Route ON RouteSetting.RouteID = Route.RouteID INNER JOIN "
                        + "Cards ON RouteSetting.LocusID = Cards.ID LEFT OUTER JOIN "
                        + "RouteCheckItem ON RouteSetting.RouteID = RouteCheckItem.RouteID AND "
                        + "RouteSetting.LocusID = RouteCheckItem.LocusID GROUP BY Route.RouteID, "
                        + "RouteSetting.LocusID, Cards.CardID, Cards.Name, RouteSetting.isFingerCheck, RouteSetting.Orders "
                        + "HAVING Route.RouteID = " + RouteID + " ORDER BY RouteSetting.Orders";
                cmd.Connection = cnn;

                da.SelectCommand = cmd;
                da.Fill(ds);

                dataGridViewX2.DataSource = ds.Tables[0];

                // The first two columns hold the route ID and spot ID, which are kept for lookups
                // but hidden.
                dataGridViewX2.Columns[0].Visible = false;
                dataGridViewX2.Columns[1].Visible = false;


                // The localized header text is one newline-separated string. If it has fewer than
                // six entries it is replaced by the English defaults, because the loop below reads
                // one entry per grid column.
                string[] sTemp = (cStr.GetStr(mName, "SpotListHead", "")).Split('\n');
                if (sTemp.Length < 6)
                {
                    string fh = "RouteID\nSpotID\nSpot Card\nAddress\nCheck Items\nNeed Confirm";
                    sTemp = fh.Split('\n');
                }

                for (int j = 0; j < dataGridViewX2.Columns.Count; j++)
                {
                    dataGridViewX2.Columns[j].HeaderText = sTemp[j];
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            ds.Dispose();
            da.Dispose();
            cmd.Dispose();
        }

        /// <summary>
        /// Handles one complete reply frame, choosing what to do by `xdd.lastCmd`, the command the
        /// reply answers. A case that continues a chain writes the next command and keeps `tLoop`
        /// enabled so the next reply is polled. A case that ends a chain disables `tLoop` and, in
        /// most cases, sets `lastCmd` to cmdNone. Commands with nothing to process (timer read,
        /// check items, get spot) are ignored.
        /// </summary>
        private void DoResponse(byte[] package)
        {
            byte[] send;
            bool flg = false;
            long tt=0;            
            ChooseRoute dlg = null;
            string StrExp;

            switch (xdd.lastCmd)
            {
                // Starts the identification chain: device ID, then device type, then version and
                // route check, then record count. `Results` is cleared here so a new connection
                // starts with an empty record grid.
                case XDevice.XCMD.cmdGetDeviceID:
                    _DeviceID = GenDeviceID(package);
                    label5.Text = _DeviceID.ToString();

                    send = xdd.GetDeviceType(_DeviceID);

                    Results.Clear();
                    tLoop.IsEnabled = true;
                    vdevice.Write(send);
                    break;
                case XDevice.XCMD.cmdGetDeviceType:
                    _DeviceType = GenDeviceType(package);
                    send = xdd.GetVersion(_DeviceID);

                    tLoop.IsEnabled = true;
                    vdevice.Write(send);
                    break;
                case XDevice.XCMD.cmdGetVersion:
                    _Version = GenVersion(package);
                    label3.Text = _Version.ToString() + "    " + _DeviceType.ToString("X8");


                    // `GetDeviceRoute` returning 0 means no route is bound yet, so the user picks
                    // one and the device is bound to it; a negative value rejects the device. Any
                    // other value continues straight to loading the route.
                    tt = GetDeviceRoute(_DeviceID);
                    if (tt==0)
                    {
                        dlg = new ChooseRoute();
                        dlg.Owner = this;
                        dlg.DeviceID = _DeviceID;
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            tLoop.IsEnabled = false;
                            BindDeviceToRoute(_DeviceID, dlg.pRouteID, dlg.mSerialNo);
                            _RouteID = dlg.pRouteID;
                            label7.Text = dlg.pRouteName;
                        }
                        else
                        {
                            // Cancelling the route choice ends the chain with the route tabs still
                            // hidden.
                            xdd.lastCmd = XDevice.XCMD.cmdNone;
                            tLoop.IsEnabled = false;
                            return;
                        }
                        dlg.Dispose();
                    }
                    else if (tt < 0)
                    {
                        tLoop.IsEnabled = false;
                        xdd.lastCmd = XDevice.XCMD.cmdNone;
                        MessageBox.Show(cStr.GetStr(mName, "InvalidDevice", "Invalid Device."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    // Tabs 1 to 4 become visible only once the device has been identified and has
                    // a route.
                    tabControl1.Tabs[1].Visible = true;
                    tabControl1.Tabs[2].Visible = true;
                    tabControl1.Tabs[3].Visible = true;
                    tabControl1.Tabs[4].Visible = true;

                    Form1.GetRouteExceptions(cnn, Exceptions, _RouteID);
                    LoadBindRouteData(_RouteID);
                    // Finger users and route settings are reloaded only when a different device is
                    // connected; `mLastRow` is reset to -1 at the same time.
                    if (mLastDeviceID != _DeviceID)
                    {
                        LoadFingerUsers(_DeviceID);
                        LoadRouteSetting(_RouteID);
                        mLastDeviceID = _DeviceID;
                        mLastRow = -1;
                    }

                    send = xdd.GetRecordCount(_DeviceID);
                    tLoop.IsEnabled = true;
                    vdevice.Write(send);
                    break;
                case XDevice.XCMD.cmdGetRecordCount:
                    _RecordCount = GenRecordCount(package);

                    label8.Text = _RecordCount.ToString();
                    // When there are records, paged reading starts at offset 0, with progressBar1
                    // sized to the record count and `tk1` noting the start time.
                    if (_RecordCount > 0)
                    {
                        OpIndex = 0;
                        Records10105.Clear();
                        dataGridViewX1.DataSource = null;
                        send = xdd.GetRecord(_DeviceID, OpIndex);
                        progressBar1.Visible = true;
                        progressBar1.Value = 0;
                        progressBar1.Maximum = (int)_RecordCount;

                        tk1 = DateTime.Now;
                        Results.Clear();
                        tLoop.IsEnabled = true;
                        vdevice.Write(send);                        
                    }
                    else
                    {
                        // With no records, the device clock is set to the current time.
                        // `IsAutoTiming` marks this as an automatic set, so if its reply reaches
                        // the cmdSetDeviceTimer case no confirmation box is shown.
                        btnUpload.Enabled = true;
                        xdd.lastCmd = XDevice.XCMD.cmdNone;
                        send = xdd.SetTimer(_DeviceID, DateTime.Now);

                        IsAutoTiming = true;
                        vdevice.Write(send);
                    }
                    break;
                case XDevice.XCMD.cmdGetRecord:
                    // Only these two device type values are decoded, each with its own parser into
                    // the same record type; replies from any other type do nothing here.
                    switch(_DeviceType)
                    {
                        case 65797:
                        case 66817:
                            recordtmp10105 = _DeviceType == 66817 ? GenRecord10501(package) : GenRecord10105(package);
                            for (int u = 0; u < recordtmp10105.Count; u++)
                            {
                                // Exception names are joined with spaces, and the spaces then
                                // become line breaks, so column 6 shows one name per line; for
                                // example "Leak" and "Fire" give " Leak Fire", which becomes
                                // "Leak\r\nFire".
                                StrExp = "";
                                for (int v=0; v<recordtmp10105[u].Exceps.Count;v++)
                                {
                                    StrExp += " " + recordtmp10105[u].Exceps[v].ExceptionName;
                                }
                                if (StrExp.Length > 0)
                                {
                                    StrExp = StrExp.Trim().Replace(" ", Environment.NewLine);
                                }
                                // The index column is Results.Rows.Count + 1, so numbering carries
                                // on across pages. Spot and inspector card IDs are resolved to
                                // names through FindCardName.
                                Results.Rows.Add(new object[] { (Results.Rows.Count + 1), recordtmp10105[u].CardID, FindCardName(recordtmp10105[u].CardID), recordtmp10105[u].CheckTime, recordtmp10105[u].UserCard, FindCardName(recordtmp10105[u].UserCard),StrExp  });
                                Records10105.Add(recordtmp10105[u]);
                            }
                            // A page that yields no records ends the read.
                            if (Results.Rows.Count < _RecordCount && recordtmp10105.Count > 0)
                            {
                                // The next request starts just after the last record received. For
                                // example, with 120 records and 50-record pages, requests go out
                                // at 0, 50 and 100, and the third page brings Results to 120,
                                // which ends the loop.
                                OpIndex += recordtmp10105.Count;
                                send = xdd.GetRecord(_DeviceID, OpIndex);
                                vdevice.Write(send);
                                break;
                            }

                            // Reading is finished. Saving is handed to the one-shot `tSaveing`
                            // timer so this handler can return first, and `isSaving` marks the
                            // save as running.
                            progressBar1.Value = 0;
                            isSaving = true;
                            tSaveing.Enabled = true;
                            progressBar2.Value = 0;
                            progressBar2.Maximum = Records10105.Count;
                            progressBar2.Visible = true;
                            dataGridViewX1.DataSource = Results;
                            string[] sTemp = (cStr.GetStr(mName, "DataHead1", "Index\nSpot Card\nAddress\nPatrol Time\nInspector Card\nInspector\nExceptions")).Split('\n');
                            if (sTemp.Length <7)
                            {
                                string sp = "Index\nSpot Card\nAddress\nPatrol Time\nInspector Card\nInspector\nExceptions";
                                sTemp = sp.Split('\n');
                            }
                            for (int no = 0; no < sTemp.Length && no < dataGridViewX1.Columns.Count; no++)
                            {
                                dataGridViewX1.Columns[no].HeaderText = sTemp[no];
                                dataGridViewX1.Columns[no].SortMode = DataGridViewColumnSortMode.NotSortable;
                            }

                            // The date format is applied only when column 3 has no cell style of
                            // its own yet, so a style set elsewhere is kept.
                            if (!(dataGridViewX1.Columns[3].HasDefaultCellStyle))
                            {
                                dataGridViewX1.Columns[3].DefaultCellStyle.Format = "yyyy-MM-dd HH:mm:ss";
                            }

                            // Wrapping plus row auto-sizing lets the multi-line exception text
                            // show in full.
                            dataGridViewX1.Columns[6].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                            dataGridViewX1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
                            dataGridViewX1.Columns[0].Width = 40;
                            
                            btnSaveCards.Enabled = true;
                            btnClearDevice.Enabled = true;
                            btnSetTimer.Enabled = true;
                            btnExportData.Enabled = true;

                            tLoop.IsEnabled = false;
                            xdd.lastCmd = XDevice.XCMD.cmdNone;
                            btnUpload.Enabled = true;                            
                            break;
                    }
                    
                    break;
                case XDevice.XCMD.cmdSetDeviceTimer:
                    // An automatic timer set ends here with no message.
                    if (IsAutoTiming)
                    {
                        break;
                    }
                    // A timer set the user asked for ends here: upload is enabled again, polling
                    // stops and a confirmation is shown.
                    btnUpload.Enabled = true;
                    tLoop.IsEnabled = false;
                    xdd.lastCmd = XDevice.XCMD.cmdNone;
                    IsAutoTiming = true;
                    send = xdd.SetTimer(_DeviceID, DateTime.Now);

                    MessageBox.Show(cStr.GetStr(mName, "SetTimeOK", "The timer of the device updated ok."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    tLoop.IsEnabled = false;
                    break;
                case XDevice.XCMD.cmdGetDeviceTimer:
                    break;
                case XDevice.XCMD.cmdSetUser:
                    {
                        // Each acknowledgment moves to the next entry in `upUsers`, using its
                        // index as the device slot. After the last one, SetCurrentUser(0) is sent,
                        // and its reply (cmdSetCurrentUser) closes the chain. progressBar1 rises
                        // by one per reply, including that final step.
                        OpIndex++;
                        if (OpIndex < upUsers.Count)
                        {
                            vdevice.SetLogLevel(1);
                            send = xdd.SetUser(_DeviceID, (UInt16)OpIndex, upUsers[OpIndex]);
                            tLoop.IsEnabled = true;
                            progressBar1.Value += 1;
                            vdevice.Write(send);
                        }
                        else
                        {
                            send = xdd.SetCurrentUser(_DeviceID, 0);
                            tLoop.IsEnabled = true;
                            progressBar1.Value += 1;
                            vdevice.Write(send);
                        }
                    }
                    break;
                case XDevice.XCMD.cmdSetSpot:
                    // Works like the user upload. After the last spot, the route name shown in
                    // label7 is sent as the device title, and the cmdSetRouteName reply reports
                    // completion.
                    OpIndex++;
                    if (OpIndex < upSpots.Count)
                    {
                        send = xdd.SetSpot(_DeviceID, (UInt16)OpIndex, upSpots[OpIndex]);
                        tLoop.IsEnabled = true;
                        progressBar1.Value += 1;
                        vdevice.Write(send);
                    }
                    else
                    {
                        send = xdd.SetTitle(_DeviceID, label7.Text);
                        tLoop.IsEnabled = true;
                        progressBar1.Value += 1;
                        vdevice.Write(send);
                    }
                    break;
                case XDevice.XCMD.cmdSetRouteName:
                    tLoop.IsEnabled = false;
                    MessageBox.Show(cStr.GetStr(mName, "SetSpotOK1", "Route settings updaed"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                case XDevice.XCMD.cmdSetCheckItem:
                    break;
                case XDevice.XCMD.cmdSetCurrentUser:
                    xdd.lastCmd = XDevice.XCMD.cmdNone;
                    progressBar1.Value = 0;
                    progressBar1.Visible = false;
                    tLoop.IsEnabled = false;
                    MessageBox.Show(cStr.GetStr(mName, "UserUpgraded", "The special users updated ok."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                case XDevice.XCMD.cmdGetFingerprintList:
                    // The reply is a bitmap of occupied fingerprint slots. Templates are then
                    // fetched one slot at a time in ascending slot order, and an empty list ends
                    // the chain with a message.
                    FingerList = GenFingerList(package);

                    lstFingersFromDevice.Items.Clear();
                    if (FingerList.Count > 0)
                    {
                        OpIndex = 0;
                        send = xdd.GetFingerprintData(_DeviceID, (UInt16)FingerList[OpIndex]);
                        tLoop.IsEnabled = true;
                        vdevice.Write(send);
                        progressBar2.Value = 0;
                        progressBar2.Maximum = FingerList.Count;
                        progressBar2.Visible = true; 
                    }
                    else
                    {

                        xdd.lastCmd = XDevice.XCMD.cmdNone;
                        tLoop.IsEnabled = false;
                        MessageBox.Show(cStr.GetStr(mName, "NoFingerdata", "There is no fingerprint data in target device"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);

                    }
                    break;
                case XDevice.XCMD.cmdGetFingerprintData:
                    // A reply too short to hold a template returns false. That slot is skipped
                    // without saving, but the chain still moves on to the next slot.
                    flg = GenFingerData(package, out send);
                    if (flg)
                    {
                        progressBar2.Value = OpIndex + 1;
                        SaveFingerData(send, FingerList[OpIndex], _DeviceID);
                        lstFingersFromDevice.Items.Add(new ListViewItem() { Text = FingerList[OpIndex].ToString() });
                    }

                    OpIndex++;
                    if (OpIndex < FingerList.Count)
                    {
                        send = xdd.GetFingerprintData(_DeviceID, (UInt16)FingerList[OpIndex]);
                        tLoop.IsEnabled = true;
                        vdevice.Write(send);
                    }
                    else
                    {
                        progressBar2.Value = 0;
                        progressBar2.Visible = false;
                        xdd.lastCmd = XDevice.XCMD.cmdNone;
                        tLoop.IsEnabled = false;
                        // After the last slot, the device fingerprint view is refreshed.
                        RefreshFingerDevice();
                    }
                    break;

                case XDevice.XCMD.cmdClear:
                    tLoop.IsEnabled = false;
                    MessageBox.Show(cStr.GetStr(mName, "ClearOK", "Data clear"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                case XDevice.XCMD.cmdClearFingerprint:
                    tLoop.IsEnabled = false;
                    xdd.lastCmd = XDevice.XCMD.cmdNone;
                    this.Cursor = Cursors.Default;
                    MessageBox.Show(cStr.GetStr(mName, "ClearFingerOK", "Fingerprint data in target has been eliminated"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                case XDevice.XCMD.cmdSetFingerprintData:
                    // Works like the user upload: each acknowledgment sends the next template in
                    // `upFingers` to its own FingerID slot, and the reply after the last one ends
                    // the chain.
                    OpIndex++;
                    if (OpIndex < upFingers.Count)
                    {
                        progressBar2.Value = OpIndex + 1;
                        send = xdd.SetFingerprintdData(_DeviceID, (UInt16)upFingers[OpIndex].FingerID, upFingers[OpIndex].Data);
                        vdevice.Write(send);
                    }
                    else
                    {
                        progressBar2.Value = 0;
                        progressBar2.Visible = false;
                        tLoop.IsEnabled = false;
                        xdd.lastCmd = XDevice.XCMD.cmdNone;
                        MessageBox.Show(cStr.GetStr(mName, "UpFingerOK", "The special fingerprints updated ok."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    break;
                case XDevice.XCMD.cmdGetSpot:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Saves the downloaded records once per start: the timer disables itself first so the long
        /// loop does not run again. It opens its own connection from the CConnection settings. For
        /// each record, it skips the record when an Origin row with the same device, spot card,
        /// inspector card, route and time already exists, so reading the same device twice adds no
        /// duplicates. Otherwise it inserts an Origin row and one OriginData row per exception.
        /// Application.DoEvents lets the window repaint progressBar2 between records.
        /// </summary>
        private void tSaveing_Tick(object sender, EventArgs e)
        {
            tSaveing.Enabled = false;

            CConnection cc = new CConnection(Application.StartupPath);
            SqlDataReader reader = null;
            using (SqlConnection cnnlocal = new SqlConnection(cc.GetSqlConnection())) 
            {
                cnnlocal.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = cnnlocal;
                    for (int i = 0; i < Records10105.Count; i++)
                    {
                        progressBar2.Value = i + 1;

                        // The parameters are cleared once per record and then serve both the
                        // duplicate check and the insert that follows.
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@CardID", Records10105[i].CardID ?? "");
                        cmd.Parameters.AddWithValue("@PatrolMan", Records10105[i].UserCard ?? "");
                        // The time is sent as text in the database format, so the check and the
                        // insert compare and store the same string.
                        cmd.Parameters.AddWithValue("@Time", Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat));

                        cmd.CommandText = "SELECT * FROM Origin WHERE MeterID=" + _DeviceID + " AND CardID=@CardID AND PatrolMan=@PatrolMan AND RouteID=" + _RouteID + " AND Time = @Time";
                        reader = cmd.ExecuteReader();
                        if (reader.Read())
                        {
                            reader.Close();
                            continue;
                        }
                        else
                        {
                            reader.Close();
                        }

                        string OriginID = "0";
                        if (!(UserInfo.IsAutoMode))
                        {
                            // In manual-key mode the new OriginID is the current maximum plus one,
                            // read through `GetNewID` on the shared `cnn` rather than on this
                            // connection.
                            UInt64 uidd = GetNewID("Origin", "OriginID");
                            OriginID = uidd.ToString();
                            // Format arguments 2 to 4 are not referenced by the template; the card
                            // IDs and time reach the database through the @CardID, @PatrolMan and
                            // @Time parameters already on the command.
                            cmd.CommandText = string.Format("INSERT INTO Origin (OriginID, UserID, CardID, PatrolMan, Time, MeterID, RouteID, isAgent) VALUES ({0}, {1}, @CardID, @PatrolMan, @Time, {5}, {6}, {7})", OriginID, UserInfo.UserID, Records10105[i].CardID, Records10105[i].UserCard, Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat), _DeviceID, _RouteID, (Records10105[i].IsAuthorized ? 1 : 0));
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            // In auto mode the database generates the key, and the batch returns
                            // it with SELECT @@IDENTITY so the OriginData rows can refer to it.
                            cmd.CommandText = string.Format("INSERT INTO Origin (UserID, CardID, PatrolMan, Time, MeterID, RouteID, isAgent) VALUES ({0}, @CardID, @PatrolMan, @Time, {4}, {5}, {6}) SELECT @@IDENTITY", UserInfo.UserID, Records10105[i].CardID, Records10105[i].UserCard, Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat), _DeviceID, _RouteID, (Records10105[i].IsAuthorized ? 1 : 0));
                            reader = cmd.ExecuteReader();
                            if (reader.Read())
                            {
                                OriginID = reader[0].ToString();
                            }
                            reader.Close();
                        }

                        for (int j = 0; j < Records10105[i].Exceps.Count; j++)
                        {
                            // Each exception is stored with ItemID 0, and the exception's ID goes
                            // in as PatrolData.
                            cmd.CommandText = string.Format("INSERT INTO OriginData (OriginID, RouteID, ItemID, PatrolData) VALUES ({0},{1},{2}, {3})", OriginID, _RouteID, 0, Records10105[i].Exceps[j].ExceptionID);
                            cmd.ExecuteNonQuery();
                        }

                        Application.DoEvents();
                    }
                    
                }
            }
            if (reader != null && !reader.IsClosed)
            {
                reader.Close();
                reader.Dispose();
            }
            isSaving = false;
            progressBar2.Value = 0;
            progressBar2.Visible = false;
        }

        /// <summary>
        /// Each tick reads up to 2152 bytes and appends them to `DataBuff`, stopping at index 4095,
        /// so bytes beyond that are dropped. When `IsPackage` yields a complete frame, the buffer
        /// is reset before `DoResponse` runs, so the reply to the command it sends starts at offset
        /// 0.
        /// </summary>
        private void tLoop_Tick(object sender, EventArgs e)
        {
            byte[] read = new byte[2152];
            int rl = vdevice.Read(read);
            if (rl > 0)
            {
                for (int i = 0; i < rl && buffIndex < 4095; i++)
                {
                    DataBuff[buffIndex++] = read[i];
                }

                byte[] s;
                if (IsPackage(out s))
                {
                    buffIndex = 0;
                    DataBuff = new byte[4096];
                    DoResponse(s);
                }
            }
        }

        /// <summary>
        /// The reply must be at least 2056 bytes, which is 8 header bytes plus a 2048-byte
        /// template; for a 2056-byte reply, bytes 8 to 2055 are copied. Shorter replies return
        /// false with an empty array.
        /// </summary>
        private bool GenFingerData(byte[] data, out byte[] FingerData)
        {
            if (data.Length > (2048 + 7))
            {
                FingerData = new byte[2048];
                Array.Copy(data, 8, FingerData, 0, 2048);
                return true;
            }
            else
            {
                FingerData = new byte[0];
                return false;
            }
        }

        /// <summary>
        /// Stores a template keyed by device and slot on the shared `cnn`, which must already be
        /// open: an existing row has its FingerData replaced, and otherwise a new row is inserted.
        /// The reader is closed before ExecuteNonQuery because SqlClient does not allow another
        /// command on a connection while a reader is open on it (unless MARS is enabled).
        /// </summary>
        private void SaveFingerData(byte[] data, int FingerID, UInt32 DeviceID)
        {
            SqlCommand cmd1 = new SqlCommand();

            cmd1.Connection = cnn;

            cmd1.CommandText = "SELECT 1 FROM FingerData WHERE FingerListID=" + FingerID + " AND MeterID=" + DeviceID;

            using (SqlDataReader reader = cmd1.ExecuteReader())
            {
                if (reader.Read())
                {
                    reader.Close();
                    cmd1.CommandText = "UPDATE FingerData Set FingerData=@p WHERE MeterID=" + DeviceID + " AND FingerListID=" + FingerID;
                    cmd1.Parameters.Clear();
                    cmd1.Parameters.Add(new SqlParameter()
                    {
                        DbType = System.Data.DbType.Binary,
                        Size = data.Length,
                        ParameterName = "@p",
                        Value = data
                    });
                    cmd1.CommandType = System.Data.CommandType.Text;
                }
                else
                {
                    reader.Close();

                    UInt64 id = GetNewID("FingerData", "FingerDataID");

                    cmd1.CommandText = string.Format("INSERT INTO FingerData(MeterID, FingerListID, FingerData) VALUES ({0}, {1},  @p)", DeviceID, FingerID);
                    cmd1.Parameters.Clear();
                    cmd1.Parameters.Add(new SqlParameter() { DbType = System.Data.DbType.Binary, Size = data.Length, ParameterName = "@p", Value = data });
                    cmd1.CommandType = System.Data.CommandType.Text;
                }
                cmd1.ExecuteNonQuery();
            }

            cmd1.Dispose();    
            
        }

        /// <summary>
        /// Returns the largest value in Table.Field plus one, or 1 when the table is empty; for
        /// example, a maximum of 41 gives 42. The names are bracketed in the SQL and the query runs
        /// on `cnn`.
        /// </summary>
        private ulong GetNewID(string Table, string Field)
        {
            string MaxID = "0";            

            SqlCommand cmd1 = new SqlCommand();

            cmd1.Connection = cnn;
            cmd1.CommandText = string.Format("SELECT TOP 1 [{0}] FROM [{1}] ORDER BY [{0}] DESC", Field, Table);

            using (SqlDataReader reader = cmd1.ExecuteReader())
            {
                if (reader.Read())
                {
                    MaxID = reader[Field].ToString();                    
                }
            }

            cmd1.Dispose();
            UInt64 tIDd = (Convert.ToUInt64(MaxID));
            tIDd++;

            return (tIDd);
        }

        /// <summary>
        /// Bytes 8 and 9 give the bitmap length, high byte first, and the bitmap starts at byte 10;
        /// bit j of bitmap byte i set means slot i*8+j is occupied. For example, 0x05 followed by
        /// 0x80 gives slots 0, 2 and 15. The loop stops at the end of the array if the stated
        /// length runs past it.
        /// </summary>
        private List<int> GenFingerList(byte[] data)
        {
            List<int> FingerList = new List<int>();


            byte FPCount = data[6];
            byte PageSize = data[7];

            int FPLength = (data[8] << 8 | data[9]);


            byte b;
            int Index = 0;
            for (int i = 0; i < FPLength; i++)
            {
                if (i >= (data.Length - 10))
                {
                    break;
                }

                b = data[i + 10];
                for (int j = 0; j < 8; j++)
                {
                    if (((b >> j) & 0x01) == 1)
                    {
                        Index = i * 8 + j;
                        FingerList.Add(Index);
                    }
                }
            }

            return FingerList;
        }

        /// <summary>
        /// Adds a Meters row linking the device to RouteID, with its serial number passed as a
        /// parameter. If GenNewID reports an error, a message is shown and nothing is inserted;
        /// database errors are also shown as messages.
        /// </summary>
        private void BindDeviceToRoute(UInt32 DeviceID, UInt64 RouteID, string SerialNo)
        {
            SqlCommand cmd = new SqlCommand();

            int NewID = 0;

            try
            {
                NewID = GenNewID();

                if (NewID <= 0)
                {
                    MessageBox.Show(cStr.GetStr(mName, "BindRouteFault", "Bind device failed "), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                cmd.Connection = cnn;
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

        /// <summary>
        /// Returns the largest Meters.ID plus one, or 1 when the table is empty. After showing any
        /// error in a message box, it returns -1.
        /// </summary>
        private int GenNewID()
        {
            int rt = 0;
            using (SqlCommand cmd = new SqlCommand())
            {
                try
                {
                    cmd.Connection = cnn;
                    cmd.CommandText = "Select top 1 ID from Meters Order by ID DESC";
                    SqlDataReader reader = cmd.ExecuteReader();
                    if (reader.Read())
                    {
                        rt = (int.Parse(reader[0].ToString()) + 1);
                    }
                    else
                    {
                        rt = 1;
                    }
                    reader.Close();
                    reader.Dispose();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    rt = -1;
                }

                cmd.Dispose();
            }
            return rt;
        }

        /// <summary>
        /// Bytes 1 to 4, high byte first; for example 00 01 02 03 gives 66051.
        /// </summary>
        private UInt32 GenDeviceID(byte[] data)
        {
            return (UInt32)(data[1] << 24 | data[2] << 16 | data[3] << 8 | data[4]);
        }

        /// <summary>
        /// Bytes 8 to 11, high byte first; this is the same layout GenRecordCount reads, and the
        /// current command decides which meaning applies.
        /// </summary>
        private UInt32 GenDeviceType(byte[] data)
        {
            return (UInt32)(data[8] << 24 | data[9] << 16 | data[10] << 8 | data[11]);
        }

        /// <summary>
        /// Byte 8 is the major number and byte 9 the minor; for example, 2 and 5 give version 2.5.
        /// </summary>
        private Version GenVersion(byte[] data)
        {
            Version v = new Version(data[8], data[9]);
            return v;
        }

        private UInt32 GenRecordCount(byte[] data)
        {
            return (UInt32)(data[8] << 24 | data[9] << 16 | data[10] << 8 | data[11]);
        }

        /// <summary>
        /// Looks for the card among the spots first and then among the users, each searched from
        /// last to first and ignoring case. A spot therefore wins when both share a card ID, and an
        /// empty string comes back when neither has it.
        /// </summary>
        private string FindCardName(string CardID)
        {
            string rt = "";
            for (int i = Spots.Count - 1; i >= 0; i--)
            {
                if (Spots[i].CardID.Equals(CardID, StringComparison.CurrentCultureIgnoreCase))
                {
                    return Spots[i].CardName;
                }
            }

            for (int i=Users.Count-1; i>=0; i--)
            {
                if (Users[i].CardID.Equals(CardID, StringComparison.CurrentCultureIgnoreCase))
                {
                    return Users[i].CardName;
                }
            }
            return rt;
        }
    }
}
