/*
 * Talks to a card-reading device and copies what it reads into a SQL Server database and the
 * form's grids. A button selects the device and sends the first request. The tLoop timer then
 * polls the device and gathers bytes in DataBuff until IsPackage finds a frame that opens and
 * closes with 0x7F. The decoded frame goes to DoResponse, which switches on xdd.lastCmd, parses
 * the reply, and updates the screen or database. Most branches then write the next request with
 * the timer on, or set lastCmd to cmdNone and stop the timer. OpIndex, Results, _DeviceID and
 * _RouteID carry state from one step to the next, so each step depends on the ones before it.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Drawing;
using CardReader;
using SYSTEM_INFO = CardReader.Communication6500F.SYSTEM_INFO;

namespace CardReader
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Binds dgExceptions to the route's exception rows. The cmdSetSpot and cmdSetCheckItem
        /// branches of DoResponse later read this bound table back as the list of check items to
        /// upload.
        /// </summary>
        private void LoadRouteExceptions(ulong Route)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
                // The ORDER BY matters because the upload walks the rows by position and tests row
                // 0 for the ID "0".
                cmd.CommandText = "SELECT RouteExceptions.RouteExceptionID, RouteExceptions.RouteID, RouteExceptions.ExceptionID, ExceptionTable.ExceptionName FROM RouteExceptions INNER JOIN ExceptionTable ON RouteExceptions.ExceptionID = ExceptionTable.InnerID WHERE RouteID=" + Route + " ORDER BY RouteExceptionID";
                using (SqlDataAdapter ada = new SqlDataAdapter())
                {
                    ada.SelectCommand = cmd;
                    using (DataTable dt = new DataTable())
                    {
                        ada.Fill(dt);
                        dgExceptions.DataSource = dt;
                    }
                }
            }
        }

        /// <summary>
        /// Handles one complete, unescaped frame from the device. The connect chain sends device
        /// ID, then type, then version, then record count, then record pages. Other chains upload
        /// spots, users and check items, or download fingerprints. Each branch decides from the
        /// reply whether to send the next request or end the chain.
        /// </summary>
        private void DoResponse(byte[] package)
        {
            byte[] req;
            long xr;
            ChooseRoute cr;
            int i;
            // Every branch that writes a new request first sets tLoop.IsEnabled to true, so the
            // next reply will be polled.
            switch (xdd.lastCmd)
            {
                case XDevice.XCMD.cmdGetDeviceID:
                    {
                        // Every later request in the chain is addressed with this ID.
                        _DeviceID = GenDeviceID(package);
                        label5.Text = _DeviceID.ToString();
                        req = xdd.GetDeviceType(_DeviceID);
                        Results.Clear();
                        tLoop.IsEnabled = true;
                        vdevice.Write(req);
                    }
                    break;
                case XDevice.XCMD.cmdGetDeviceType:
                    {
                        _DeviceType = GenDeviceType(package);
                        req = xdd.GetVersion(_DeviceID);
                        tLoop.IsEnabled = true;
                        vdevice.Write(req);
                    }
                    break;
                case XDevice.XCMD.cmdGetVersion:
                    {
                        _Version = GenVersion(package);
                        label3.Text = _Version.ToString() + "    " + _DeviceType.ToString("X8");
                        // GetDeviceRoute also sets _RouteID and label7 itself when the serial
                        // matches. This branch only sets them after the user picks a route for an
                        // unregistered device.
                        xr = GetDeviceRoute(_DeviceID);
                        if (xr == 0)
                        {// device not registered in DB
                            // A device with no Meters row is bound to the route chosen in this
                            // dialog. Cancelling resets lastCmd to cmdNone, which no case handles,
                            // so the chain stops.
                            cr=new ChooseRoute();
                            cr.DeviceID=_DeviceID;
                            if (cr.ShowDialog() == DialogResult.OK)
                            {
                                // The timer stays off while the binding writes to the database. It
                                // is turned on again below, just before the record-count request
                                // goes out.
                                tLoop.IsEnabled = false;
                                BindDeviceToRoute(_DeviceID, cr.pRouteID, cr.mSerialNo);
                                _RouteID = cr.pRouteID;
                                label7.Text = cr.pRouteName;
                            }
                            else
                            {
                                xdd.lastCmd = XDevice.XCMD.cmdNone;
                                tLoop.IsEnabled = false;
                                return;
                            }
                        }
                        else if (xr < 0)
                        {  //  SN not equal.
                            tLoop.IsEnabled = false;
                            xdd.lastCmd = XDevice.XCMD.cmdNone;
                            MessageBox.Show(cStr.GetStr(mName, "InvalidDevice", "Invalid Device."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return;
                        }
                        // Tabs 1 to 5 are shown only once a route is known, whether it came from
                        // the database or from the dialog.
                        tabControl1.Tabs[1].Visible = true;
                        tabControl1.Tabs[2].Visible = true;
                        tabControl1.Tabs[3].Visible = true;
                        tabControl1.Tabs[4].Visible = true;
                        tabControl1.Tabs[5].Visible = true;
                        // Fills the Exceptions array on every connect, so GenRecord10105 can name
                        // exception codes. The user, setting and exception grids reload only when
                        // the device differs from the one handled last.
                        GetRouteExceptions(cnn, Exceptions, _RouteID);
                        if (mLastDeviceID != _DeviceID)
                        {
                            LoadFingerUsers(_DeviceID);
                            LoadRouteSetting(_RouteID);
                            LoadRouteExceptions(_RouteID);
                            mLastDeviceID = _DeviceID;
                            // Resetting mLastRow makes dgSpots_SelectionChanged reload the check
                            // items for the current row, even if its index matches the last
                            // device's.
                            mLastRow = -1;
                        }

                        req = xdd.GetRecordCount(_DeviceID);
                        tLoop.IsEnabled = true;
                        vdevice.Write(req);
                    }
                    break;
                case XDevice.XCMD.cmdGetRecordCount:

                    // The count is read from frame bytes 8 to 11, big-endian, in the same way as
                    // GenDeviceType.
                    _RecordCount = GenRecordCount(package);
                    label8.Text = _RecordCount.ToString();

             
                    // A count of zero ends the chain. Otherwise page 0 is requested and the
                    // progress bar is sized to the record count.
                    if (_RecordCount > 0)
                    {
                        OpIndex = 0;
                        req = xdd.GetRecord(_DeviceID, OpIndex);
                        progressBar1.Visible = true;
                        progressBar1.Value = 0;
                        progressBar1.Maximum = (int)(_RecordCount);
                        // tk1 records when the record download started.
                        tk1 = DateTime.Now;
                        Results.Clear();
                        tLoop.IsEnabled = true;
                        vdevice.Write(req);
                    }
                    else
                    {
                        tLoop.IsEnabled = false;
                        xdd.lastCmd = XDevice.XCMD.cmdNone;
                    }
                    break;
                case XDevice.XCMD.cmdGetRecord:
                    // Only device type 0x10105 has a record parser here. For any other type the
                    // reply is dropped, and lastCmd and tLoop are left unchanged.
                    switch (_DeviceType)
                    {
                        case 0x10105:
                                recordtmp10105 = GenRecord10105(package);

                                for (i = 0; i < recordtmp10105.Count; i++)
                                {
                                    // Columns are: running number, spot card, spot name, check
                                    // time, user card, user name, and an empty last cell.
                                    // btnSaveCards reads columns 1, 2, 4 and 5 by position.
                                    Results.Rows.Add(new object[] { Results.Rows.Count+1,
                                                recordtmp10105[i].CardID,
                                                FindCardName(recordtmp10105[i].CardID),
                                                recordtmp10105[i].CheckTime,
                                                recordtmp10105[i].UserCard,
                                                FindCardName(recordtmp10105[i].UserCard), ""});
                                }

                                // Example: if the device reports 25 records and pages return 10,
                                // 10 and 5, the bar reaches 25 and Results holds 25 rows, so no
                                // fourth page is requested.
                                progressBar1.Value += recordtmp10105.Count;

                                // Paging continues until the rows collected reach the count the
                                // device reported. A page that yields no records ends the read.
                                if (Results.Rows.Count < _RecordCount && recordtmp10105.Count > 0)
                                {
                                    req = xdd.GetRecord(_DeviceID, ++OpIndex);
                                    tLoop.IsEnabled = true;
                                    vdevice.Write(req);
                                }
                                else
                                {
                                    progressBar1.Value = 0;
                                    if (!dataGridViewX1.Columns[3].HasDefaultCellStyle)
                                        dataGridViewX1.Columns[3].DefaultCellStyle = new DataGridViewCellStyle();
                                    // Save and clear are enabled only once the download has
                                    // stopped, whether it finished or hit an empty page.
                                    btnSaveCards.Enabled = true;
                                    btnClearDevice.Enabled = true;
                                    tLoop.IsEnabled = false;
                                    xdd.lastCmd = XDevice.XCMD.cmdNone;
                                }
                                break;

                    }    // switch (_DeviceType)

                    break;
                case XDevice.XCMD.cmdSetSpot:
                    // Each acknowledgement moves OpIndex to the next entry of upSpots. After the
                    // last spot, the upload moves on to the check items bound in dgExceptions.
                    OpIndex = OpIndex + 1;
                  
                    if (OpIndex < upSpots.Count)
                    {
                        // The cast to ushort keeps only the low 16 bits of OpIndex, so a list of
                        // more than 65536 spots would repeat indices.
                        req = xdd.SetSpot(_DeviceID, (ushort)OpIndex, upSpots[OpIndex]);
                        tLoop.IsEnabled = true;
                        vdevice.Write(req);
                    }
                    else
                    {
                        DataTable dt = dgExceptions.DataSource as DataTable;
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            OpIndex = 0;
                            // If row 0's ID is not "0", a placeholder item with ID 0 and the
                            // localized "Undefined" name is sent first. OpIndex is set to -1 so
                            // that the ++OpIndex in cmdSetCheckItem lands on row 0. Example: with
                            // rows whose IDs are 3 and 7, the device receives 0, then 3, then 7.
                            if (!dt.Rows[0]["RouteExceptionID"].ToString().Equals("0"))
                            {
                                OpIndex = -1;
                                req = xdd.SetCheckItem(_DeviceID, 0, cStr.GetStr(mName, "UndefinedItem", "Undefined"));
                            }
                            else
                                req = xdd.SetCheckItem(_DeviceID, UInt16.Parse(dt.Rows[OpIndex]["RouteExceptionID"].ToString()), dt.Rows[OpIndex]["ExceptionName"].ToString());

                            tLoop.IsEnabled = true;
                            vdevice.Write(req);
                        }
                        else
                        {
                            // When no exception table is bound, or it is empty, the upload ends
                            // after the spots and isReading is cleared.
                            tLoop.IsEnabled = false;
                            isReading = false;
                            xdd.lastCmd = XDevice.XCMD.cmdNone;
                        }
                    }
                    break;
        case XDevice.XCMD.cmdSetUser:
                    // Uploads upUsers one per acknowledgement. After the last user, SetCurrentUser
                    // with 0 is sent, and the cmdSetCurrentUser case ends the chain when it
                    // answers.
                    OpIndex = OpIndex + 1;
                    if (OpIndex < upUsers.Count)
                    {
                        req = xdd.SetUser(_DeviceID, (ushort)OpIndex, upUsers[OpIndex]);
                        tLoop.IsEnabled = true;
                        vdevice.Write(req);
                    }
                    else
                    {
                        req = xdd.SetCurrentUser(_DeviceID, 0);
                        tLoop.IsEnabled = true;
                        vdevice.Write(req);
                    }
                    break;
                case XDevice.XCMD.cmdSetCheckItem:
                    {
                        DataTable dt = dgExceptions.DataSource as DataTable;
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            // The pre-increment moves past the row just acknowledged. The chain
                            // ends once OpIndex equals the row count.
                            if (++OpIndex < dt.Rows.Count)
                            {
                                // A row with an empty name is sent under the localized "Undefined"
                                // label instead.
                                if (dt.Rows[OpIndex]["ExceptionName"].ToString().Length == 0)
                                {
                                    // The RouteExceptionID must parse as a UInt16, from 0 to
                                    // 65535, or Parse throws.
                                    req = xdd.SetCheckItem(_DeviceID, UInt16.Parse(dt.Rows[OpIndex]["RouteExceptionID"].ToString()), cStr.GetStr(mName, "UndefinedItem", "Undefined"));
                                }
                                else
                                {
                                req = xdd.SetCheckItem(_DeviceID, UInt16.Parse(dt.Rows[OpIndex]["RouteExceptionID"].ToString()), dt.Rows[OpIndex]["ExceptionName"].ToString());
                                }
                                tLoop.IsEnabled = true;
                                vdevice.Write(req);
                            }
                            else
                            {
                                tLoop.IsEnabled = false;
                                isReading = false;
                                xdd.lastCmd = XDevice.XCMD.cmdNone;
                            }
                        }
                        else
                        {
                            tLoop.IsEnabled = false;
                            isReading = false;
                            xdd.lastCmd = XDevice.XCMD.cmdNone;
                        }
                    }
                    break;
                case XDevice.XCMD.cmdSetCurrentUser:
                    // Ends the user upload chain.
                    xdd.lastCmd = XDevice.XCMD.cmdNone;
                    tLoop.IsEnabled = false;
                    break;
                // GenFingerList turns the reply's bitmap into slot IDs, which are then fetched one
                // at a time with OpIndex. An empty list ends the chain right away.
                case XDevice.XCMD.cmdGetFingerprintList:
                    FingerList = GenFingerList(package);
                    lstFingersFromDevice.Items.Clear();
                    if (FingerList.Count > 0)
                    {
                        OpIndex = 0;
                        req = xdd.GetFingerprintData(_DeviceID, (ushort)FingerList[OpIndex]);
                        tLoop.IsEnabled = true;
                        vdevice.Write(req);
                    }
                    else
                    {
                        xdd.lastCmd = XDevice.XCMD.cmdNone;
                        tLoop.IsEnabled = false;
                    }
                    break;
                case XDevice.XCMD.cmdGetFingerprintData:
                    // GenFingerData reports success only for frames longer than 2055 bytes. On
                    // success, req carries the 2048-byte payload rather than a request.
                    bool done = GenFingerData(package, out req);
                    if (done)
                    {
                        // Only complete payloads are stored and listed. A short reply is skipped,
                        // but OpIndex still advances to the next ID below.
                        SaveFingerData(req, FingerList[OpIndex], _DeviceID);
                        lstFingersFromDevice.Items.Add(new ListViewItem { Text = FingerList[OpIndex].ToString() });
                    }
                    if (++OpIndex < FingerList.Count)
                    {
                        req = xdd.GetFingerprintData(_DeviceID, (ushort)FingerList[OpIndex]);
                        tLoop.IsEnabled = true;
                        vdevice.Write(req);
                    }
                    else
                    {
                        xdd.lastCmd = XDevice.XCMD.cmdNone;
                        tLoop.IsEnabled = false;
                    }
                    break;
            }
            return;
        }

        /// <summary>
        /// Reads whatever the device has ready and appends it to DataBuff at buffIndex. When a
        /// complete frame is found, DataBuff is replaced with a fresh 4096-byte array and buffIndex
        /// goes back to zero, so any bytes received after the closing 0x7F are dropped.
        /// </summary>
        private void tLoop_Tick(object sender, EventArgs e)
        {
            
            // One read can return up to 2152 bytes.
            byte[] mb = new byte[1024+1024+104];
            byte[] rd;

            int sz= vdevice.Read(mb);
            if (sz > 0)
            {
                // The buffer grows to exactly the size needed. Example: with buffIndex at 4000 and
                // 200 new bytes, DataBuff becomes 4200 bytes long with the first 4000 copied over.
                if (buffIndex + sz > DataBuff.Length)
                {
                    byte[] grown = new byte[buffIndex + sz];
                    Array.Copy(DataBuff, grown, buffIndex);
                    DataBuff = grown;
                }
                Array.Copy(mb, 0, DataBuff, buffIndex, sz);
                buffIndex += sz;

                // IsPackage scans the whole of DataBuff. The zero bytes past buffIndex never equal
                // 0x7F, so only received bytes can complete a frame.
                if (IsPackage(out rd))
                {
                    buffIndex = 0;
                    DataBuff = new byte[4096];
                    DoResponse(rd);
                }
            }
         
        }

        /// <summary>
        /// The payload is the 2048 bytes that start at frame offset 8, so the frame needs at least
        /// 2056 bytes. Example: a 2060-byte frame yields bytes 8 to 2055. Anything shorter gives an
        /// empty array and false.
        /// </summary>
        private bool GenFingerData(byte[] data, out byte[] FingerData)
        {
            if (data.Length > 2055)
            {
                FingerData = new byte[2048];
                Array.Copy(data, 8, FingerData, 0, 2048);
                return true;
            }

            FingerData = new byte[0];
            return false;
        }

        private void SaveFingerData(byte[] data, int FingerID, uint DeviceID)
        {

            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
                cmd.CommandText = "SELECT 1 FROM FingerData WHERE FingerListID=" + FingerID + " AND MeterID=" + DeviceID;

                using (SqlDataReader rd = cmd.ExecuteReader())
                {
                    if (rd.Read())
                    {
                        // The reader must be closed before the same command and connection run
                        // ExecuteNonQuery.
                        rd.Close();
                        cmd.CommandText = "UPDATE FingerData Set FingerData=@p WHERE MeterID=" + DeviceID + " AND FingerListID=" + FingerID;
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(new SqlParameter { DbType = DbType.Binary, Size = data.Length, ParameterName = "@p", Value = data });
                        cmd.CommandType = CommandType.Text;
                    }
                    else
                    {
                        rd.Close();
                        GetNewID("FingerData", "FingerDataID");
                        cmd.CommandText = "INSERT INTO FingerData(MeterID, FingerListID, FingerData) VALUES ({0}, {1},  @p)";
                        cmd.CommandText = string.Format(cmd.CommandText, DeviceID, FingerID);
                        cmd.Parameters.Clear();
                        cmd.Parameters.Add(new SqlParameter { DbType = DbType.Binary, Size = data.Length, ParameterName = "@p", Value = data });
                        cmd.CommandType = CommandType.Text;
                    }
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the largest value of Field in Table plus one, or 1 when the table has no rows.
        /// Example: if the top value is 41, it returns 42. A value that is not a non-negative
        /// integer makes Convert.ToUInt64 throw.
        /// </summary>
        private ulong GetNewID(string Table, string Field)
        {
            string sID = "0";

            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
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

            ulong Ret = Convert.ToUInt64(sID);
            Ret++;
            return Ret;
        }

        /// <summary>
        /// Bytes 8 and 9 give the bitmap length, big-endian. Each set bit j, counting from the
        /// least significant, of bitmap byte i adds ID i*8+j. Example: a length of 2 with bytes
        /// 0x05 and 0x80 gives IDs 0, 2 and 15. The loop stops at the frame's end if the length
        /// claims more bytes than are present.
        /// </summary>
        private List<int> GenFingerList(byte[] data)
        {
            List<int> FingerList = new List<int>();
            int len = (data[8] << 8) | data[9];

            byte row;
            int ID=0;

            for (int i = 0; i < len; i++)
            {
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
        /// Adds a Meters row linking the device to a route, using the next ID from GenNewID. A
        /// failed ID lookup or a failed insert shows a message box and returns without throwing, so
        /// the caller goes on as if the bind had worked.
        /// </summary>
        private void BindDeviceToRoute(uint DeviceID, ulong RouteID, string SerialNo)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                int ID = 0;
                try
                {
                    ID = GenNewID();
                    if (ID <= 0)
                    {
                        MessageBox.Show(cStr.GetStr(mName, "BindRouteFault", "Bind device failed "), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }

                    cmd.Connection = cnn;
                    // The serial number is stored in SN, where GetDeviceRoute checks it, and a null
                    // serial is stored as an empty string.
                    cmd.CommandText = "Insert Into Meters (ID, MeterID, RouteID, SN) values (" + ID + "," + DeviceID + "," + RouteID + ",@sn)";
                    cmd.Parameters.AddWithValue("@sn", SerialNo ?? "");

                    cmd.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }

                cmd.Dispose();
            }
        }

        /// <summary>
        /// Returns the highest Meters.ID plus one, for example 8 when the top ID is 7, or 1 for an
        /// empty table. Any error shows a message box and returns -1, which BindDeviceToRoute
        /// treats as failure.
        /// </summary>
        private int GenNewID()
        {
            int NewID=0;
            using (SqlCommand cmd = new SqlCommand())
            {
                try
                {
                    cmd.Connection = cnn;
                    cmd.CommandText = "Select top 1 ID from Meters Order by ID DESC";
                    SqlDataReader rd = cmd.ExecuteReader();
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

        /// <summary>
        /// Offsets are counted from the opening 0x7F at index 0, so the ID is bytes 1 to 4,
        /// big-endian. Example: 00 01 02 03 gives 0x00010203.
        /// </summary>
        private uint GenDeviceID(byte[] data)
        {
            return (uint)data[1] << 24 | (uint)data[2] << 16 | (uint)data[3] << 8 | data[4];
        }

        /// <summary>
        /// Reads frame bytes 8 to 11 as a big-endian value. DoResponse compares it against 0x10105
        /// to choose a record parser.
        /// </summary>
        private uint GenDeviceType(byte[] data)
        {
            return (uint)data[8] << 24 | (uint)data[9] << 16 | (uint)data[10] << 8 | data[11];
        }


        /// <summary>
        /// Major comes from byte 8 and minor from byte 9. Example: bytes 2 and 5 give version 2.5.
        /// </summary>
        private Version GenVersion(byte[] data)
        {
            Version v = new Version(data[8], data[9]);
            return v;
        }

        private uint GenRecordCount(byte[] data)
        {
            return (uint)data[8] << 24 | (uint)data[9] << 16 | (uint)data[10] << 8 | data[11];
        }

        /// <summary>
        /// Searches Spots first and then Users, each from the end, ignoring case under the current
        /// culture. The last match in a list wins, and any spot match beats a user match. It
        /// returns an empty string when nothing matches, and btnSaveCards treats that as an unknown
        /// card.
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
        /// Parses a 0x10105 record page. Bytes 6 and 7 give a big-endian length, and the frame must
        /// hold at least that length plus 8 bytes. Bytes 8 and 9 give the record count, and the
        /// records follow from offset 10, 24 bytes each. Within a record, the fields from offset 2
        /// onward are little-endian: the user card at 2 to 5, the spot card at 6 to 9, the seconds
        /// at 10 to 13, then five 16-bit exception codes.
        /// </summary>
        private List<CRecord10105> GenRecord10105(byte[] data)
        {
            List<CRecord10105> rs = new List<CRecord10105>();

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
            for (int i = 0; i < reccount; i++)
            {
                // Record i is parsed only if the frame holds 10+(i+1)*24 bytes. Example: the third
                // record (i=2) needs 82 bytes, and a shorter frame returns only the first two.
                if (data.Length < headlen + (i + 1) * 24)
                    break;

                ps = new CRecord10105();

                tmp = (uint)(data[i * 24 + headlen + 0] << 8 | data[i * 24 + headlen + 1]);
                tmp = (uint)(data[i * 24 + headlen + 2] | data[i * 24 + headlen + 3] << 8 | data[i * 24 + headlen + 4] << 16 | data[i * 24 + headlen + 5] << 24);
                // Cards become eight uppercase hex digits. Example: bytes 78 56 34 12 give
                // "12345678", matching the CardID strings that FindCardName compares against.
                ps.UserCard = tmp.ToString("X8");

                tmp = (uint)(data[i * 24 + headlen + 6] | data[i * 24 + headlen + 7] << 8 | data[i * 24 + headlen + 8] << 16 | data[i * 24 + headlen + 9] << 24);
                ps.CardID = tmp.ToString("X8");

                tmp = (uint)(data[i * 24 + headlen + 10] | data[i * 24 + headlen + 11] << 8 | data[i * 24 + headlen + 12] << 16 | data[i * 24 + headlen + 13] << 24);
                // The value is a count of seconds after the base time set above. Example: 3C 00 00
                // 00 gives one minute past it.
                ps.CheckTime = dt.AddSeconds((double)tmp);

                shTmp = (short)(data[i * 24 + headlen + 14]|data[i * 24 + headlen + 15] << 8);
                // Only codes from 1 to 499 are kept, which stays within the indices that
                // GetRouteExceptions fills. A code the route never named gets whatever the
                // Exceptions slot holds.
                if (shTmp>0 && shTmp < 500)
                    ps.Exceps.Add(new CException { ExceptionID = shTmp, ExceptionName = Exceptions[shTmp] });

                shTmp = (short)(data[i * 24 + headlen + 16]|data[i * 24 + headlen + 17] << 8);
                if (shTmp>0 && shTmp < 500)
                    ps.Exceps.Add(new CException { ExceptionID = shTmp, ExceptionName = Exceptions[shTmp] });

                shTmp = (short)(data[i * 24 + headlen + 18]|data[i * 24 + headlen + 19] << 8);
                if (shTmp>0 && shTmp < 500)
                    ps.Exceps.Add(new CException { ExceptionID = shTmp, ExceptionName = Exceptions[shTmp] });

                shTmp = (short)(data[i * 24 + headlen + 20]|data[i * 24 + headlen + 21] << 8);
                if (shTmp>0 && shTmp < 500)
                    ps.Exceps.Add(new CException { ExceptionID = shTmp, ExceptionName = Exceptions[shTmp] });

                shTmp = (short)(data[i * 24 + headlen + 22]|data[i * 24 + headlen + 23] << 8);
                if (shTmp>0 && shTmp < 500)
                    ps.Exceps.Add(new CException { ExceptionID = shTmp, ExceptionName = Exceptions[shTmp] });

                rs.Add(ps);
            }

            return rs;
        }

        private CRecord10501 GenRecord10501(byte[] data)
        {
            CRecord10501 ps = new CRecord10501();
            
            return ps;
        }

        /// <summary>
        /// Starts copying at the first 0x7F and copies up to and including the second 0x7F, then
        /// unescapes the result. Bytes before the first delimiter are skipped. Example: 00 7F 01 02
        /// 7F yields 7F 01 02 7F and returns true. With only one delimiter, it returns false along
        /// with the partial bytes.
        /// </summary>
        bool IsPackage(out byte[] package)
        {
            int len = 0;
             List<byte> backup = new List<byte>();

             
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
            if (len > 1)
            {
                package = backup.ToArray();
                package = Decode(package);
            }
            else
                package = backup.ToArray();
            return (len>1);
        }

  
        /// <summary>
        /// Undoes the escaping of delimiter bytes: 7E 5D becomes 7E, and 7E 5E becomes 7F. The loop
        /// stops one byte short so it can look at pairs, and the last byte is copied as it stands.
        /// Example: 7F 01 7E 5E 02 7F becomes 7F 01 7F 02 7F. The parser offsets refer to this
        /// decoded form.
        /// </summary>
        byte[] Decode(byte[] data)
        {
            List<byte> newb = new List<byte>();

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

            if (data.Length > 0)
                newb.Add(data[data.Length - 1]);
            return newb.ToArray();
        }

        /// <summary>
        /// Finds the device's Meters row joined to its route. It compares the code
        /// SerialCodeGenerator gives for the ID with the stored SN, ignoring dashes and case, so
        /// "AB-CD" matches "abcd". A match sets _RouteID and label7 as a side effect. A mismatch
        /// resets them to 0 and the localized "Unknown" label.
        /// </summary>
        private long GetDeviceRoute(uint DeviceID) // -1: serial number mismatch; 0: device not registered or database error; >0: route ID.
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                try
                {
                    cmd.Connection = cnn;
                    cmd.CommandText = "select Meters.RouteID, SN, MeterType, TimeZone, Name from meters inner join route on route.routeid=meters.routeid WHERE MeterID=" + DeviceID;
                    using (SqlDataReader rd = cmd.ExecuteReader())
                    {
                        if (rd.Read())
                        {
                            SerialCodeGenerator scg = new SerialCodeGenerator();
                            string tmp = scg.GetSerialCode(DeviceID).Replace("-", "").ToLower();
                            string tmp2 = rd["SN"].ToString().ToLower().Replace("-", "");
                            if (tmp.Equals(tmp2))
                            {

                                label7.Text = rd["Name"].ToString();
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

        /// <summary>
        /// Writes each exception name into Exceptions at the index given by its RouteExceptionID.
        /// IDs outside 0 to 499 are ignored. An ID that fails to parse leaves index 0, so its name
        /// goes into slot 0. Slots the route doesn't name keep their earlier contents, because the
        /// array is not cleared.
        /// </summary>
        internal static void GetRouteExceptions(SqlConnection cnn, string[] Exceptions, ulong RouteID)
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
                        int.TryParse(rd["RouteExceptionID"].ToString(), out index);
                        if (index < 500 && index >= 0)
                            Exceptions[index] = rd["ExceptionName"].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Appends to Spots, without clearing it, every card that is not removed and whose Type is
        /// 1 or NULL.
        /// </summary>
        private void LoadSpots()
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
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

        /// <summary>
        /// Appends to Users the active users plus any users linked by FingerHexID to this device's
        /// fingerprint rows. UNION drops duplicate card and name pairs. Users is not cleared, so a
        /// later device's rows pile up after earlier ones, and FindCardName's search from the end
        /// prefers them.
        /// </summary>
        private void LoadFingerUsers(uint DeviceID)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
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
        /// Reports "32" outright only when Major is at most 5 and Minor is 0, for example 5.0. Any
        /// other version, such as 5.1, asks GetNativeSystemInfo for the processor architecture.
        /// </summary>
        public string GetOSPlatForm()
        {
            Version v = System.Environment.OSVersion.Version;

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

        /// <summary>
        /// Selects the device chosen in comboBoxEx1 and sends GetDeviceID, which starts the connect
        /// chain in DoResponse. If selection fails, only the device's error number is shown.
        /// </summary>
        private void btnInitialize_Click(object sender, EventArgs e)
        {
            int index = comboBoxEx1.SelectedIndex;
            bool ret = false;

            ret = vdevice.DeviceSelect(index);
            byte[] data;
            if (ret)
            {
                vdevice.SetLogLevel(1);

                data = xdd.GetDeviceID();
                if(!tLoop.IsEnabled)
                    tLoop.IsEnabled = true;
                vdevice.Write(data);
            }
            else
            {
                uint err = vdevice.GetErrorNum();
                MessageBox.Show("Error "+err);
            }
        }

        /// <summary>
        /// Gathers the card IDs in Results that have no known name. Spot cards from column 1 are
        /// tagged with RowError "0", and user cards from column 4 with "1". The cds list keeps each
        /// ID once, so an ID already listed as a spot is not listed again as a user. The dialog
        /// opens only when at least one unknown ID was found.
        /// </summary>
        private void btnSaveCards_Click(object sender, EventArgs e)
        {
            DataTable dt = new DataTable();
            DataRow dr;
            List<string> cds = new List<string>();
            dt.Columns.Add("SpotID");

            for (int i = 0; i < Results.Rows.Count; i++)
            {
                if (Results.Rows[i][2].ToString().Equals("") && !cds.Contains(Results.Rows[i][1].ToString()))
                {
                    dr = dt.Rows.Add(new object[] { Results.Rows[i][1].ToString() });
                    dr.RowError = "0";
                    cds.Add(Results.Rows[i][1].ToString());
                }
            }

            for (int i = 0; i < Results.Rows.Count; i++)
            {
                if (Results.Rows[i][5].ToString().Equals("") && !cds.Contains(Results.Rows[i][4].ToString()))
                {
                    dr = dt.Rows.Add(new object[] { Results.Rows[i][4].ToString() });
                    dr.RowError = "1";
                    cds.Add(Results.Rows[i][4].ToString());
                }
            }
            if (cds.Count > 0)
            {
                CommunicationSaveCards csc = new CommunicationSaveCards();
                csc.dt = dt;
                csc.ShowDialog();
            }
        }

        /// <summary>
        /// Loads the patrol staff for the selected tree node, identified by the node's Name.
        /// </summary>
        private void comboTree3_SelectedIndexChanged(object sender, EventArgs e)
        {
            DevComponents.AdvTree.Node nd = comboTree3.SelectedNode;
            if (nd != null)
            {
                LoadPatrolMan(nd.Name);
            }
        }

        private void dgSpots_SelectionChanged(object sender, EventArgs e)
        {
            if (dgSpots.CurrentCell != null && dgSpots.CurrentRow.Index != mLastRow)
            {
                string id = dgSpots.CurrentRow.Cells[1].Value.ToString();
                if (id.Length == 0)
                    return;
                mLastRow = dgSpots.CurrentRow.Index;
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = cnn;
                    cmd.CommandText = "SELECT ExceptionTable.ExceptionName, RouteExceptions.RouteExceptionID FROM SpotExceptions INNER JOIN RouteExceptions ON SpotExceptions.RouteID = RouteExceptions.RouteID AND SpotExceptions.RouteExceptionID = RouteExceptions.RouteExceptionID INNER JOIN ExceptionTable ON RouteExceptions.ExceptionID = ExceptionTable.InnerID WHERE RouteExceptions.RouteID=" + _RouteID + " AND SpotExceptions.SpotID=@spot";
                    cmd.Parameters.AddWithValue("@spot", id);
                    using (DataTable dt = new DataTable())
                    {
                        using (SqlDataAdapter ada = new SqlDataAdapter { SelectCommand = cmd })
                        {
                            ada.Fill(dt);
                            // The checkpoint's items go to the Check Items list beside the spots.
                            // dgExceptions keeps the route-wide list that check-item uploads read.
                            listViewEx1.Items.Clear();
                            foreach (DataRow row in dt.Rows)
                                listViewEx1.Items.Add(row["ExceptionName"].ToString());
                        }
                    }
                    // Repaints the spots grid after the check-item list beside it has been
                    // refilled.
                    dgSpots.Refresh();
                }
            }
        }
    }
}
