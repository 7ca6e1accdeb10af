/*
 * Sends the route's unit, option-item and check-item rows from the grids to the device as command
 * frames, and saves downloaded patrol records into the Origin, OriginData and SGROriginData
 * tables. tSaveing_Tick starts the save: it picks SaveFGsData or SaveZ62Data by device type, and
 * afterwards ClearDataAndPicture can wipe the device. Duplicates are found by looking for a
 * matching Origin row (card, time, meter and usually route) before each insert. The
 * GetFirstUnrepeatedRecord variants instead binary-search the downloaded list for the first
 * unsaved record. Most database helpers share the form's cnn connection, which must already be
 * open, along with _DeviceID, _RouteID, OpIndex, the record lists and progressBar3.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Drawing.Imaging;

namespace CardReader
{
    public partial class Communication6500F : Form
    {
        /// <summary>
        /// Index -1 sends the leading row with ID 0. If the first grid row already has RouteUnitID
        /// "0", that row's name is sent and OpIndex becomes 0; otherwise a single-space name is
        /// sent and OpIndex becomes -1. Returns 0 once a frame is written, and -1 when the grid has
        /// no DataTable, has no rows, or Index is not below the row count.
        /// </summary>
        int SetUnit(int Index)
        {
            System.Data.DataTable dt = this.dgUnits.DataSource as System.Data.DataTable;
            // With 3 rows, Index 3 fails this guard and returns -1, while Index -1 passes it
            // because 3 > -1.
            if (dt != null && dt.Rows.Count > 0 && dt.Rows.Count > Index)
            {
                //需要下发空行
                byte[] bType;
                if (Index == -1)
                {
                    if (dt.Rows[0]["RouteUnitID"].ToString().Equals("0"))
                    {
                        OpIndex = 0;
                        bType = xdd.SetUnit(_DeviceID, 0, dt.Rows[OpIndex]["UnitName"].ToString());
                    }
                    else
                    {
                        OpIndex = -1;
                        bType = xdd.SetUnit(_DeviceID, 0, " ");
                    }
                }
                else
                {
                    // ushort.Parse throws on a non-numeric ID or one above 65535, and the
                    // exception reaches the caller before anything is written.
                    ushort ID = ushort.Parse(dt.Rows[Index]["RouteUnitID"].ToString());
                    bType = xdd.SetUnit(_DeviceID, ID, dt.Rows[Index]["UnitName"].ToString());
                }
                // The frame built by xdd.SetUnit goes to WritePort together with cmdSetUnit, so
                // the write is tagged with the command it carries.
                WritePort(bType, XDevice.XCMD.cmdSetUnit);
                return 0;
            }
            return -1;
        }//SetUnit

        /// <summary>
        /// Works the same way as SetUnit, using the option-item grid, its RouteLogicItemID and
        /// LogicName columns, and cmdSetOPtionItem. It returns 0 after writing and -1 when the
        /// table is missing, empty or too short for Index.
        /// </summary>
        int SetOptionItem(int Index)
        {
            System.Data.DataTable dt = this.dgOptionItems.DataSource as System.Data.DataTable;
            if (dt != null && dt.Rows.Count > 0 && dt.Rows.Count > Index)
            {
                //需要下发空行
                byte[] bType;
                if (Index == -1)
                {
                    // OpIndex is set to 0 before the check and only stays 0 when the first row's
                    // ID is "0". The else branch changes it to -1.
                    OpIndex = 0;
                    if (dt.Rows[0]["RouteLogicItemID"].ToString().Equals("0"))
                    {
                        bType = xdd.SetOptionItem(_DeviceID, 0, dt.Rows[0]["LogicName"].ToString());
                    }
                    else
                    {
                        OpIndex = -1;
                        bType = xdd.SetOptionItem(_DeviceID, 0, " ");
                    }
                }
                else
                {
                    // A non-numeric or out-of-range RouteLogicItemID makes ushort.Parse throw
                    // here, and no frame is sent.
                    ushort ID = ushort.Parse(dt.Rows[Index]["RouteLogicItemID"].ToString());
                    bType = xdd.SetOptionItem(_DeviceID, ID, dt.Rows[Index]["LogicName"].ToString());
                }
                WritePort(bType, XDevice.XCMD.cmdSetOPtionItem);
                return 0;
            }
            return -1;
        }//SetOptionItem

        /// <summary>
        /// Works the same way as SetUnit, using the check-item grid, its CheckTableID and ItemName
        /// columns, and cmdSetCheckItem. For Index -1, OpIndex ends as 0 if row 0 has ID "0" and as
        /// -1 otherwise.
        /// </summary>
        int SetCheckItem(int Index)
        {
            System.Data.DataTable dt = this.dgCheckItems.DataSource as System.Data.DataTable;
            if (dt != null && dt.Rows.Count > 0 && dt.Rows.Count > Index)
            {
                byte[] bType;
                if (Index == -1)
                {
                    OpIndex = 0;
                    if (dt.Rows[0]["CheckTableID"].ToString().Equals("0"))
                    {
                        bType = xdd.SetCheckItem(_DeviceID, 0, dt.Rows[0]["ItemName"].ToString());
                    }
                    else
                    {
                        OpIndex = -1;
                        bType = xdd.SetCheckItem(_DeviceID, 0, " ");
                    }
                }
                else
                {
                    // CheckTableID must parse as a ushort (0 to 65535), or the exception reaches
                    // the caller.
                    ushort ID = ushort.Parse(dt.Rows[Index]["CheckTableID"].ToString());
                    bType = xdd.SetCheckItem(_DeviceID, ID, dt.Rows[Index]["ItemName"].ToString());
                }
                WritePort(bType, XDevice.XCMD.cmdSetCheckItem);
                return 0;
            }
            return -1;
        }//SetCheckItem

        void SaveToTemp()
        {
        }

        /// <summary>
        /// Turns a null field into "" so that AddWithValue always receives a string. Any other
        /// value is sent as its ToString text.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? "" : value.ToString();
        }//SqlText

        /// <summary>
        /// Binds Results to dataGridView2 and sets the column headers from localized text, which
        /// comes as one string split on newlines. Any exception in here is swallowed, so a layout
        /// problem leaves the grid bound but only partly titled.
        /// </summary>
        private void ShowData()
        {
            try
            {
                this.dataGridView2.DataSource = Results;
                string[] titles = cStr.GetStr(mName, "DataHead2", "Index\nSpot Card\nAddress\nPatrol Time\nInspector Card\nInspector\nCheck Value\nAuthorization\nPhoto Count").Split('\n');
                // If the localized text gives fewer than nine parts (for example seven), all of it
                // is replaced by the nine built-in English titles rather than mixing the two.
                if (titles.Length < 9)
                {
                    string sss = "Index\nSpot Card\nAddress\nPatrol Time\nInspector Card\nInspector\nCheck Value\nAuthorization\nPhoto Count";
                    titles = sss.Split('\n');
                }
                // The Photo Count column (index 8) is hidden for every device type except FG5.
                if (UserInfo.DeviceType != G.DEVICE_TYPE.FG5)
                {
                    if (dataGridViewX1.Columns.Count >= 9)
                    {
                        this.dataGridView2.Columns[8].Visible = false;
                    }
                }
                // Headers are applied only up to the shorter of the title list and the column
                // count, so extra titles or columns are left alone.
                for (int i = 0; i < titles.Length && i < dataGridViewX1.Columns.Count; i++)
                {
                    this.dataGridView2.Columns[i].HeaderText = titles[i];
                }
                // Column 6, titled Check Value, is hidden for all device types.
                this.dataGridView2.Columns[6].Visible = false;
            }
            catch (Exception) { }

        }

        private string GetPhotoFolder()
        {
            string SettingXmlFile = Application.StartupPath + "\\Settings.xml";
            string picPath = cStr.GetSet(SettingXmlFile, "Settings", "PhotoFolder", "").Trim();
            if (picPath.Length == 0)
            {
                picPath = Application.StartupPath + "\\Photos";
            }
            if (picPath.StartsWith(@"\") || picPath.StartsWith("http", StringComparison.OrdinalIgnoreCase) || picPath.StartsWith("ftp", StringComparison.OrdinalIgnoreCase))
            {
                picPath = Application.StartupPath + "\\Photos";
            }
            return picPath;
        }//GetPhotoFolder


        /// <summary>
        /// Saves one batch of up to 1000 Records10105 entries, starting at the boxed int offset in
        /// index, over its own connection. Records already in Origin get their existing OriginID.
        /// New ones get an Origin row and one OriginData row per exception.
        /// </summary>
        private void Save(Object index)
        {
            CConnection mC = new CConnection(Application.StartupPath);
            int st = (int)index;
            using (SqlConnection Cnn = new SqlConnection() { ConnectionString = mC.GetSqlConnection() })
            {
                Cnn.Open();
                using (SqlCommand cmd = new SqlCommand() { Connection = Cnn })
                {
                    UInt64 OriginID = 0;
                    // Adding st to the base ID gives each batch its own starting point. The batch
                    // at offset 1000 numbers its rows from 1000 above whatever GetNewIDx returns.
                    OriginID = GetNewIDx(Cnn, "Origin", "OriginID") + (UInt64)st;
                    DateTime dd = DateTime.Now;
                    // With st 2000 and 2500 records, this visits indexes 2000 to 2499; with 3500
                    // records it stops at 2999.
                    for (int i = st; i < st + 1000 && i < Records10105.Count; i++)
                    {
                        // The progress bar is updated through Invoke so the change runs on the
                        // form's thread.
                        this.Invoke(new SaveDelegate(delegate()
                        {
                            this.progressBar3.Value += 1;
                        }));

                        //查询记录是否已经下载过
                        cmd.CommandText = "SELECT OriginID FROM Origin WHERE MeterID=" + _DeviceID + " AND CardID=@CardID"
                            + " AND PatrolMan=@PatrolMan AND RouteID=" + _RouteID + " AND Time = @Time";
                        // Clearing the parameters first is needed because the command object is
                        // reused, and adding @CardID again would otherwise fail as a duplicate
                        // name.
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@CardID", SqlText(Records10105[i].CardID));
                        cmd.Parameters.AddWithValue("@PatrolMan", SqlText(Records10105[i].UserCard));
                        cmd.Parameters.AddWithValue("@Time", Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat));
                        SqlDataReader dr = cmd.ExecuteReader();
                        // A match means the record was already stored. Its OriginID is copied
                        // back, the reader is closed so the command can run again, and no rows are
                        // inserted.
                        if (dr.Read())
                        {
                            Records10105[i].OriginID = dr[0].ToString();
                            dr.Close();
                            continue;
                        }
                        else
                        {
                            dr.Close();
                        }

                        //保存到数据库
                        if (!UserInfo.IsAutoMode)
                        {
                            // In manual mode the OriginID is supplied here, counting up from the
                            // batch base. isAgent is 0 for an authorized record and 1 otherwise.
                            cmd.CommandText = string.Format("INSERT INTO Origin (OriginID, UserID, CardID, PatrolMan, Time, MeterID, RouteID, isAgent) VALUES ({0}, {1}, @CardID, @PatrolMan, @Time, {2}, {3}, {4})",
                                OriginID, UserInfo.UserID, _DeviceID, _RouteID, Records10105[i].IsAuthorized ? 0 : 1);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {

                            // In auto mode the database assigns the ID, and the trailing SELECT
                            // @@IDENTITY reads it back so the OriginData rows can point to it.
                            cmd.CommandText = string.Format("INSERT INTO Origin (UserID, CardID, PatrolMan, Time, MeterID, RouteID, isAgent) VALUES ({0}, @CardID, @PatrolMan, @Time, {1}, {2}, {3}) SELECT @@IDENTITY",
                                UserInfo.UserID, _DeviceID, _RouteID, Records10105[i].IsAuthorized ? 0 : 1);
                            dr = cmd.ExecuteReader();
                            if (dr.Read())
                            {
                                OriginID = UInt64.Parse(dr[0].ToString());
                            }
                            dr.Close();
                        }
                        // Each exception becomes its own OriginData row with ItemID 0 and the
                        // ExceptionID stored as PatrolData. A record with no exceptions gets only
                        // its Origin row.
                        for (int p = 0; p < Records10105[i].Exceps.Count; p++)
                        {
                            cmd.CommandText = string.Format("INSERT INTO OriginData (OriginID, RouteID, ItemID, PatrolData) VALUES ({0},{1},{2}, {3})",
                                OriginID, _RouteID, 0, Records10105[i].Exceps[p].ExceptionID);
                            cmd.ExecuteNonQuery();
                        }

                        Records10105[i].OriginID = OriginID.ToString();
                        if (!UserInfo.IsAutoMode)
                        {
                            // Only manual mode moves the counter on. In auto mode the next ID
                            // comes back from the database on the next insert.
                            OriginID++;
                        }

                        Application.DoEvents();
                    }
                    // Shows how long the batch took, in milliseconds, measured from just before
                    // the loop.
                    MessageBox.Show((DateTime.Now - dd).TotalMilliseconds.ToString());
                    string picPath = GetPhotoFolder();
                }
            }

        }//Save

        /// <summary>
        /// Recursively binary-searches Records10105[iFrom..iTo] for the first record that has no
        /// Origin row with the same Time, CardID and MeterID. This only works if saved records form
        /// a prefix of the list. It returns iFrom when the first record is unsaved and -1 when the
        /// last is saved. Example with 10 records, 0 to 3 saved: the midpoint 4 is unsaved, so it
        /// recurses on (0,4). The midpoint 2 is saved, so it recurses on (3,4), then (4,4), and
        /// returns 4.
        /// </summary>
        private int GetFirstUnrepeatedRecord(int iFrom, int iTo)
        {
            int idx = 0;
            bool bGo = false;
            SqlCommand cmd = new SqlCommand() { Connection = cnn };

            cmd.CommandText = "SELECT * FROM Origin WHERE Time=@Time AND CardID=@CardID AND MeterID=" + _DeviceID;
            cmd.Parameters.AddWithValue("@Time", Records10105[iFrom].CheckTime.ToString(UserInfo.DBDateTimeFormat));
            cmd.Parameters.AddWithValue("@CardID", SqlText(Records10105[iFrom].CardID));
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                // Only the existence of a row matters here, so the reader is read once and then
                // disposed before the command runs again.
                bGo = dr.Read();
            }

            if (bGo)
            {
                // The parameters are cleared before each probe so the same names can be added
                // again with the new record's values.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@Time", Records10105[iTo].CheckTime.ToString(UserInfo.DBDateTimeFormat));
                cmd.Parameters.AddWithValue("@CardID", SqlText(Records10105[iTo].CardID));
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    bGo = dr.Read();
                }
                if (!bGo)
                {
                    // The midpoint rounds down. For iFrom 3 and iTo 4 it is 3, so a saved record
                    // at 3 moves the search to (4,4) and the recursion ends.
                    int part = iFrom + (iTo - iFrom) / 2;

                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@Time", Records10105[part].CheckTime.ToString(UserInfo.DBDateTimeFormat));
                    cmd.Parameters.AddWithValue("@CardID", SqlText(Records10105[part].CardID));
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        bGo = dr.Read();
                    }
                    if (bGo)
                    {
                        idx = GetFirstUnrepeatedRecord(part + 1, iTo);
                    }
                    else
                    {
                        idx = GetFirstUnrepeatedRecord(iFrom, part);
                    }

                }
                else
                {
                    idx = -1;   //全部为已经下载数据
                }
            }
            else
            {
                idx = iFrom;
            }

            return idx;
        }//GetFirstUnrepeatedRecord

        /// <summary>
        /// Iterative form of the same search, over Records10501. It returns 0 if record 0 is
        /// unsaved, -1 if the last record is already stored, and otherwise the index of the first
        /// unsaved record. Index 0 is read without a check, so an empty list throws.
        /// </summary>
        int GetFirstUnrepeatedRecord10501()
        {
            int ret = -2;
            int iStart = 0;
            int iEnd = Records10501.Count - 1;
            SqlCommand cmd = new SqlCommand() { Connection = cnn };
            //查找第一条记录
            cmd.CommandText = "SELECT * FROM Origin WHERE Time=@Time AND CardID=@CardID AND MeterID="
                + _DeviceID;
            cmd.Parameters.AddWithValue("@Time", Records10501[0].CheckTime.ToString(UserInfo.DBDateTimeFormat));
            cmd.Parameters.AddWithValue("@CardID", SqlText(Records10501[0].CardID));
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                if (dr.Read())
                {
                    // Record 0 exists, so ret stays -2 and the search goes on to check the last
                    // record.
                    dr.Close();
                    ret = -2;
                }
                else
                {
                    return 0;
                }
            }

            //在0501记录的中间查找一条
            if (ret == -2)
            {
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@Time", Records10501[iEnd].CheckTime.ToString(UserInfo.DBDateTimeFormat));
                cmd.Parameters.AddWithValue("@CardID", SqlText(Records10501[iEnd].CardID));
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        //全部的记录都是下载过的，直接返回-1
                        return -1;
                    }
                }
            }

            int i;
            while (ret == -2)
            {
                // The probe rounds down toward iStart. With iStart 5 and iEnd 7 it probes 6.
                i = Math.Abs((iEnd - iStart) / 2) + iStart;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@Time", Records10501[i].CheckTime.ToString(UserInfo.DBDateTimeFormat));
                cmd.Parameters.AddWithValue("@CardID", SqlText(Records10501[i].CardID));
                // The reader is closed before the next ExecuteReader because a connection without
                // MARS allows only one open reader.
                SqlDataReader dr = cmd.ExecuteReader();
                if (dr.Read())  //已经下载
                {
                    // A saved record means the first unsaved one lies after it, so the lower bound
                    // moves past i. An unsaved record keeps i as a candidate by making it the
                    // upper bound.
                    iStart = i + 1;
                }
                else
                {
                    iEnd = i;
                }
                dr.Close();

                // Example with 10 records, 0 to 5 saved: the probes go 4 (saved), 7, 6, then 5
                // (saved). iStart becomes 6, which reaches iEnd 6, so 6 is returned.
                if (iEnd <= iStart)
                {
                    ret = iStart;
                    break;
                }
            }

            return ret;
        }//GetFirstUnrepeatedRecord10501


        /// <summary>
        /// Same search as GetFirstUnrepeatedRecord10501, over Records10105. It returns 0, -1, or
        /// the first unsaved index, and Records10105 must not be empty.
        /// </summary>
        private int GetFirstUnrepeatedRecord10105()
        {
            int ret = -2;
            int iStart = 0;
            int iEnd = Records10105.Count - 1;
            SqlCommand cmd = new SqlCommand() { Connection = cnn };
            //查找第一条记录
            cmd.CommandText = "SELECT * FROM Origin WHERE Time=@Time AND CardID=@CardID AND MeterID="
                + _DeviceID;
            cmd.Parameters.AddWithValue("@Time", Records10105[0].CheckTime.ToString(UserInfo.DBDateTimeFormat));
            cmd.Parameters.AddWithValue("@CardID", SqlText(Records10105[0].CardID));
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                if (dr.Read())
                {
                    dr.Close();
                    ret = -2;
                }
                else
                {
                    return 0;
                }
            }

            //在0105记录的中间查找一条
            if (ret == -2)
            {
                cmd.Parameters.Clear();
                // Reached only when record 0 is already saved. If the last record is saved too,
                // every record is treated as stored and -1 is returned.
                cmd.Parameters.AddWithValue("@Time", Records10105[iEnd].CheckTime.ToString(UserInfo.DBDateTimeFormat));
                cmd.Parameters.AddWithValue("@CardID", SqlText(Records10105[iEnd].CardID));
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        //全部的记录都是下载过的，直接返回-1
                        return -1;
                    }
                }
            }

            int i;
            while (ret == -2)
            {
                // Example with 4 records, 0 saved: the probe goes to 1. If 1 is unsaved, iEnd
                // becomes 1, meets iStart 0... no: iStart stays 0 and iEnd 1, so the next probe is
                // 0. That record is saved, so iStart becomes 1 and 1 is returned.
                i = Math.Abs((iEnd - iStart) / 2) + iStart;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@Time", Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat));
                cmd.Parameters.AddWithValue("@CardID", SqlText(Records10105[i].CardID));
                SqlDataReader dr = cmd.ExecuteReader();
                if (dr.Read())  //已经下载
                {
                    iStart = i + 1;
                }
                else
                {
                    iEnd = i;
                }
                dr.Close();

                // The loop ends when the bounds meet, and iStart is then the first index not found
                // in Origin.
                if (iEnd <= iStart)
                {
                    ret = iStart;
                    break;
                }
            }

            return ret;
        }//GetFirstUnrepeatedRecord10105

        /// <summary>
        /// Disables itself first so it runs only once per enable. It then shows the saving message
        /// and runs the save that matches UserInfo.DeviceType.
        /// </summary>
        private void tSaveing_Tick(object sender, EventArgs e)
        {
            this.tSaveing.Enabled = false;

            label18.Text = cStr.GetStr(mName, "Saving", "Data saving...\nYou can do the other works, but please do not close this window");

            // F and FG models and the camera (all read into Records10501) save through SaveFGsData,
            // and the other Z models through SaveZ62Data. Any other type saves nothing, but the
            // progress panel is still reset.
            switch (UserInfo.DeviceType)
            {
                // All three F/FG groups make the same SaveFGsData(0) call and differ only in which
                // device types they list.
                case G.DEVICE_TYPE.F1:
                case G.DEVICE_TYPE.FG1:
                    {
                        SaveFGsData(0);

                        break;
                    }

                case G.DEVICE_TYPE.F2:
                case G.DEVICE_TYPE.FG2:
                    {
                        SaveFGsData(0);
                        break;
                    }

                case G.DEVICE_TYPE.FG5:
                case G.DEVICE_TYPE.Z6800CAMERA:
                    {
                        SaveFGsData(0);
                        break;
                    }

                case G.DEVICE_TYPE.Z6500:
                case G.DEVICE_TYPE.Z6500F:
                case G.DEVICE_TYPE.Z6500MASS:
                case G.DEVICE_TYPE.Z6200D:
                case G.DEVICE_TYPE.Z6200C:
                case G.DEVICE_TYPE.Z6200:
                case G.DEVICE_TYPE.Z6600:
                case G.DEVICE_TYPE.Z6500PLUS:
                    {
                        SaveZ62Data();
                        break;
                    }
            }

            // Runs once the save call returns, so the progress panel is hidden and isSaving
            // cleared even after SaveFGsData has reported an error.
            panelProg.Visible = false;
            isSaving = false;
            progressBar3.Value = 0;
        }

        /// <summary>
        /// Returns the next manual OriginID: the largest existing OriginID plus 1, or 1 for an
        /// empty table. With a top value of 41 it returns 42. Any failure, including a value too
        /// large for int.Parse, shows a message and returns -1.
        /// </summary>
        int GetOriginID()
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cnn;
            int ret = -1;
            try
            {
                cmd.CommandText = "Select Top 1 OriginID From Origin Order By OriginID DESC";
                SqlDataReader dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    ret = int.Parse(dr[0].ToString()) + 1;
                }
                else
                {
                    ret = 1;
                }
                dr.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ret = -1;
            }

            cmd.Dispose();

            return ret;
        }//GetOriginID

        /// <summary>
        /// Returns the Route of the first entry in sps whose CardID matches exactly
        /// (case-sensitive), or RouteID as text when none matches. With sps holding (A1, "7") and
        /// RouteID 3, card A1 gives "7" and card B2 gives "3".
        /// </summary>
        string FindSpotRoute(string CardID, List<RouteSpotInfo> sps, ulong RouteID)
        {
            string ret = RouteID.ToString();
            foreach (RouteSpotInfo rs in sps)
            {
                if (rs.CardID.Equals(CardID))
                {
                    ret = rs.Route;
                    break;
                }
            }

            return ret;
        }//FindSpotRoute

        /// <summary>
        /// Saves Records10501 into Origin and its related tables, then saves photos and optionally
        /// clears the device. Setting DispatchDataToChildRoute decides the route: when it is "0"
        /// (the default), every record goes under _RouteID. Otherwise each spot card is matched to
        /// the child route that holds it. Any exception stops the remaining records and shows a
        /// message. No transaction is used, so rows already inserted stay in place.
        /// </summary>
        private void SaveFGsData(int a)
        {
            CRecord10501 r;
            List<CCheckItem> r2;
            int iOrigin = 0;
            int ichkCount = 0;
            string spotCard = "";
            string comments = "";
            string therTime = "";
            try
            {
                this.progressBar3.Value = 0;
                // The bar's maximum is the record count, and each pass sets it to i + 1, so it
                // fills whether or not a record is skipped.
                this.progressBar3.Maximum = Records10501.Count;
                this.progressBar3.Visible = true;

                string SettingXmlFile = Application.StartupPath + "\\Settings.xml";
                string DispatchData = cStr.GetSet(SettingXmlFile, "Settings", "DispatchDataToChildRoute", "0");
                if (DispatchData.Equals("0"))
                {
                    #region Old code
                    using (SqlCommand cmd = new SqlCommand() { Connection = cnn })
                    {
                        for (int i = 0; i < Records10501.Count; i++)
                        {
                            this.progressBar3.Value = i + 1;
                            r = Records10501[i];
                            if (comments.Length > 200) comments = comments.Substring(0, 200);
                            if (r != null)
                            {
                                spotCard = r.CardID;
                                // Records whose CheckTime year is before 2000 are skipped
                                // completely, with no duplicate check and no insert.
                                if (r.CheckTime.Year >= 2000)
                                {
                                    therTime = r.CheckTime.ToString(UserInfo.DBDateTimeFormat);
                                    cmd.CommandText = "Select OriginID From Origin Where CardID=@CardID And [Time]=@Time And MeterID=" + _DeviceID + " AND RouteID=" + _RouteID;
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.AddWithValue("@CardID", SqlText(spotCard));
                                    cmd.Parameters.AddWithValue("@Time", therTime);
                                    using (SqlDataReader oReader = cmd.ExecuteReader())
                                    {
                                        // No matching Origin row was found, so the reader is
                                        // closed before reuse. @PatrolMan and @Comments are added
                                        // next to the @CardID and @Time already set, and the
                                        // insert uses all four.
                                        if (!oReader.Read())
                                        {
                                            oReader.Close();
                                            oReader.Dispose();
                                            cmd.Parameters.AddWithValue("@PatrolMan", SqlText(r.UserCard));
                                            cmd.Parameters.AddWithValue("@Comments", comments);
                                            if (!UserInfo.IsAutoMode)
                                            {
                                                iOrigin = this.GetOriginID();
                                                // If GetOriginID fails, the method returns here and
                                                // skips the photo, clearing and success steps for
                                                // all records.
                                                if (iOrigin <= 0) return;
                                                cmd.CommandText = "INSERT INTO [Origin] ([OriginID], [CardID], [PatrolMan], [Time], [MeterID], [RouteID], isAgent, Comments) VALUES ("
                                                    + iOrigin + ",@CardID,@PatrolMan,@Time,"
                                                    + _DeviceID + ","
                                                    + _RouteID + ","
                                                    + (r.IsAuthorized ? 0 : 1) + ",@Comments)";
                                                cmd.ExecuteNonQuery();
                                            }
                                            else
                                            {
                                                cmd.CommandText = "INSERT INTO [Origin] ([CardID], [PatrolMan], [Time], [MeterID], [RouteID], isAgent, Comments) VALUES (@CardID,@PatrolMan,@Time,"
                                                    + _DeviceID + ","
                                                    + _RouteID + ","
                                                    + (r.IsAuthorized ? 0 : 1) + ",@Comments) SELECT @@identity";
                                                using (SqlDataReader dr = cmd.ExecuteReader())
                                                {
                                                    if (dr.Read())
                                                    {
                                                        // In auto mode the new identity comes back from the
                                                        // same batch, so the OriginData rows below point to
                                                        // it.
                                                        iOrigin = int.Parse(dr[0].ToString());
                                                    }
                                                }

                                            }
                                            r2 = r.ItemValue;
                                            // The number of OriginData rows comes from the check
                                            // items set up for this route and spot, not from the
                                            // length of r2. A count of 3 writes r2[0] to r2[2]. A
                                            // result of -1 from a failed lookup writes none.
                                            ichkCount = this.GetCheckItemCount(_RouteID.ToString(), r.CardID);
                                            if (r2 != null)
                                            {
                                                for (int j = 0; j < ichkCount; j++)
                                                {
                                                    cmd.CommandText = "INSERT INTO [OriginData] ([OriginID],[ItemID],[PatrolData]) VALUES ("
                                                        + iOrigin + ","
                                                        + r2[j].ItemID + ","
                                                        + r2[j].CheckValue + ")";
                                                    cmd.ExecuteNonQuery();
                                                }
                                            }

                                            //如果是计划轨迹，导入烧仓的模式，则写入SGROriginData表
                                            if (UserInfo.ScheduleMode == 2 && (UserInfo.DeviceType == G.DEVICE_TYPE.F2 || UserInfo.DeviceType == G.DEVICE_TYPE.F1))
                                            {
                                                // Picks out item IDs 0, 1, 14 and 15 as BreadID,
                                                // AreaID, CheckValue and RecordValue. checkCount
                                                // counts hits, not distinct IDs, so a row is written
                                                // once four matching items are seen. Items 0, 1, 14
                                                // and 15 give 4 and an SGROriginData row; items 0, 1
                                                // and 14 give 3 and no row.
                                                int breadID = 0;
                                                int areaID = 0;
                                                double checkVal = 0, recordVal = 0;
                                                int checkCount = 0;
                                                for (int j = 0; j < ichkCount; j++)
                                                {
                                                    switch (r2[j].ItemID)
                                                    {
                                                        case 0:
                                                            breadID = (int)(r2[j].CheckValue);
                                                            checkCount++;
                                                            break;

                                                        case 1:
                                                            areaID = (int)(r2[j].CheckValue);
                                                            checkCount++;
                                                            break;

                                                        case 14:
                                                            checkVal = r2[j].CheckValue;
                                                            checkCount++;
                                                            break;

                                                        case 15:
                                                            recordVal = r2[j].CheckValue;
                                                            checkCount++;
                                                            break;
                                                    }
                                                }
                                                if (checkCount >= 4)
                                                {
                                                    //完整记录
                                                    cmd.CommandText = string.Format("INSERT INTO SGROriginData (OriginID, BreadID, AreaID, CheckValue, RecordValue) VALUES ({0}, {1}, {2}, {3}, {4})", iOrigin, breadID, areaID, checkVal, recordVal);
                                                    cmd.ExecuteNonQuery();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            oReader.Close();
                                            oReader.Dispose();
                                        }
                                    }//USING
                                }
                            }
                        }
                    }//USING
                    #endregion
                }
                else
                {
                    #region New Code
                    //先把root的子ROUTE点名追到主ROUTE中
                    string routeids = GetAllChildRoutes(_RouteID.ToString());
                    // Loads each spot card with its route across the route and its children,
                    // skipping removed cards. The GetAllChildRoutes result goes inside the IN
                    // (...) list as it is, so it must already be in valid list form.
                    List<RouteSpotInfo> sps = new List<RouteSpotInfo>();
                    using (SqlCommand cmd = new SqlCommand() { Connection = cnn })
                    {
                        cmd.CommandText = "SELECT distinct a.CardID, RouteSetting.RouteID FROM RouteSetting INNER JOIN "
                            + "(SELECT ID, CardID, Name, Type, Orders, TeamID, Removed, Comments FROM Cards WHERE (Removed = 0)) AS a "
                            + "ON a.ID = RouteSetting.LocusID WHERE (RouteSetting.RouteID IN (" + routeids + ")) ORDER BY a.CardID";
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                sps.Add(new RouteSpotInfo() { Route = dr["RouteID"].ToString(), CardID = dr["CardID"].ToString() });
                            }
                        }//USING
                    }

                    using (SqlCommand cmd = new SqlCommand() { Connection = cnn })
                    {
                        for (int i = 0; i < Records10501.Count; i++)
                        {
                            this.progressBar3.Value = i + 1;
                            r = Records10501[i];
                            if (comments.Length > 200) comments = comments.Substring(0, 200);
                            if (r != null)
                            {
                                spotCard = r.CardID;
                                if (r.CheckTime.Year >= 2000)
                                {
                                    therTime = r.CheckTime.ToString(UserInfo.DBDateTimeFormat);
                                    // routeids now holds just this record's route. It drives both
                                    // the duplicate check and the insert, so the same reading can
                                    // be stored once for each route.
                                    routeids = FindSpotRoute(spotCard, sps, _RouteID);
                                    cmd.CommandText = "Select OriginID From Origin Where CardID=@CardID And [Time]=@Time And MeterID=" + _DeviceID + " AND RouteID=@RouteID";
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.AddWithValue("@CardID", SqlText(spotCard));
                                    cmd.Parameters.AddWithValue("@Time", therTime);
                                    // The route goes in as a text parameter; it comes from
                                    // FindSpotRoute, or from _RouteID when the card was not found
                                    // in sps.
                                    cmd.Parameters.AddWithValue("@RouteID", SqlText(routeids));
                                    using (SqlDataReader oReader = cmd.ExecuteReader())
                                    {
                                        if (!oReader.Read())
                                        {
                                            oReader.Close();
                                            oReader.Dispose();
                                            cmd.Parameters.AddWithValue("@PatrolMan", SqlText(r.UserCard));
                                            cmd.Parameters.AddWithValue("@Comments", comments);
                                            if (!UserInfo.IsAutoMode)
                                            {
                                                iOrigin = this.GetOriginID();
                                                if (iOrigin <= 0) return;
                                                cmd.CommandText = "INSERT INTO [Origin] ([OriginID], [CardID], [PatrolMan], [Time], [MeterID], [RouteID], isAgent, Comments) VALUES ("
                                                    + iOrigin + ",@CardID,@PatrolMan,@Time,"
                                                    + _DeviceID + ",@RouteID,"
                                                    + (r.IsAuthorized ? 0 : 1) + ",@Comments)";
                                                cmd.ExecuteNonQuery();
                                            }
                                            else
                                            {
                                                cmd.CommandText = "INSERT INTO [Origin] ([CardID], [PatrolMan], [Time], [MeterID], [RouteID], isAgent, Comments) VALUES (@CardID,@PatrolMan,@Time,"
                                                    + _DeviceID + ",@RouteID,"
                                                    + (r.IsAuthorized ? 0 : 1) + ",@Comments) SELECT @@identity";
                                                using (SqlDataReader dr = cmd.ExecuteReader())
                                                {
                                                    if (dr.Read())
                                                    {
                                                        iOrigin = int.Parse(dr[0].ToString());
                                                    }
                                                }

                                            }
                                            r2 = r.ItemValue;
                                            // The check-item count is looked up for the record's
                                            // own route. This controls how many entries of r2
                                            // become OriginData rows.
                                            ichkCount = this.GetCheckItemCount(routeids, r.CardID);
                                            if (r2 != null)
                                            {
                                                for (int j = 0; j < ichkCount; j++)
                                                {
                                                    cmd.CommandText = "INSERT INTO [OriginData] ([OriginID],[ItemID],[PatrolData]) VALUES ("
                                                        + iOrigin + ","
                                                        + r2[j].ItemID + ","
                                                        + r2[j].CheckValue + ")";
                                                    cmd.ExecuteNonQuery();
                                                }
                                            }

                                            //如果是计划轨迹，导入烧仓的模式，则写入SGROriginData表
                                            if (UserInfo.ScheduleMode == 2 && (UserInfo.DeviceType == G.DEVICE_TYPE.F1 || UserInfo.DeviceType == G.DEVICE_TYPE.F2))
                                            {
                                                // Same SGROriginData rule as the first branch: four
                                                // or more hits among IDs 0, 1, 14 and 15 write one
                                                // row for this iOrigin.
                                                int breadID = 0;
                                                int areaID = 0;
                                                double checkVal = 0, recordVal = 0;
                                                int checkCount = 0;
                                                for (int j = 0; j < ichkCount; j++)
                                                {
                                                    switch (r2[j].ItemID)
                                                    {
                                                        case 0:
                                                            breadID = (int)(r2[j].CheckValue);
                                                            checkCount++;
                                                            break;

                                                        case 1:
                                                            areaID = (int)(r2[j].CheckValue);
                                                            checkCount++;
                                                            break;

                                                        case 14:
                                                            checkVal = r2[j].CheckValue;
                                                            checkCount++;
                                                            break;

                                                        case 15:
                                                            recordVal = r2[j].CheckValue;
                                                            checkCount++;
                                                            break;
                                                    }
                                                }
                                                if (checkCount >= 4)
                                                {
                                                    //完整记录
                                                    cmd.CommandText = string.Format("INSERT INTO SGROriginData (OriginID, BreadID, AreaID, CheckValue, RecordValue) VALUES ({0}, {1}, {2}, {3}, {4})", iOrigin, breadID, areaID, checkVal, recordVal);
                                                    cmd.ExecuteNonQuery();
                                                }
                                            }
                                        }
                                        else
                                        {
                                            oReader.Close();
                                            oReader.Dispose();
                                        }
                                    }//USING
                                }
                            }
                        }

                    }//USING
                    #endregion
                }


                // Photos are saved only after all records are in, and only when PicFileCount is
                // positive.
                if (PicFileCount > 0)
                {
                    this.SavePicture10501();
                }

                this.progressBar3.Visible = false;
                this.progressBar3.Value = 0;
                // The device is cleared only after the database writes and photo saving have
                // finished without throwing, so a failed save never reaches this step.
                this.ClearDataAndPicture();
                MessageBox.Show(cStr.GetStr(mName, "SaveDataOK", "Data saved!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }//SaveFGsData

        /// <summary>
        /// Runs the clearing steps the user ticked. Photos are deleted only for the two _DeviceType
        /// values the comment marks as camera and only when cbkClearPhoto is checked. Records are
        /// deleted whenever cbkClearData is checked. Each step shows its own error message and does
        /// not rethrow, so a photo error still lets the record clearing run.
        /// </summary>
        private void ClearDataAndPicture()
        {
            if (_DeviceType == 66818u || _DeviceType == 66817u) //如果是相机
            {
                if (this.cbkClearPhoto.Checked)
                {
                    label18.Text = cStr.GetStr(mName, "DelPicture", "Deleting photos, please wait...");
                    // DoEvents lets the label repaint before the blocking device call starts.
                    Application.DoEvents();
                    try
                    {
                        this.Cursor = Cursors.WaitCursor;

                        xdd.ClearPictures(vdevice);
                        this.Cursor = Cursors.Default;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            if (this.cbkClearData.Checked)
            {
                label18.Text = cStr.GetStr(mName, "DelData", "Deleting records, please wait...");
                Application.DoEvents();
                try
                {
                    byte[] buff = xdd.ClearData(_DeviceID);
                    // The frame is sent with xdd.lastCmd as its command tag, which xdd.ClearData
                    // is expected to have just set.
                    WritePort(buff, xdd.lastCmd);

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }


        }//ClearDataAndPicture

        /// <summary>
        /// Counts the RouteCheckItem rows for one route and one active (non-removed) spot card, and
        /// returns the first group's count. For a card with 5 items on that route it returns 5. It
        /// returns -1 when no group matches or the query fails, and a failure also shows a message.
        /// </summary>
        private int GetCheckItemCount(string RouteIDs, string SpotCard)
        {
            SqlCommand cmd = new SqlCommand();
            SqlDataReader dr = null;
            cmd.Connection = cnn;
            int ret = -1;
            try
            {
                cmd.CommandText = "SELECT COUNT(dbo.RouteCheckItem.ItemID) FROM RouteCheckItem LEFT OUTER JOIN "
                                    + "(SELECT ID, CardID FROM Cards WHERE (Removed = 0)) AS a ON RouteCheckItem.LocusID = a.ID "
                                    + "GROUP BY RouteCheckItem.LocusID, RouteCheckItem.RouteID, a.CardID "
                                    + "HAVING (RouteCheckItem.RouteID = @RouteID) AND (a.CardID = @CardID)";
                // Both values go in as text parameters, so RouteIDs must hold a single route ID
                // for the comparison to match; a list of routes would not.
                cmd.Parameters.AddWithValue("@RouteID", SqlText(RouteIDs));
                cmd.Parameters.AddWithValue("@CardID", SqlText(SpotCard));
                dr = cmd.ExecuteReader();
                if (dr.Read())
                {
                    ret = int.Parse(dr[0].ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The reader is closed only if it was opened and is still open, so the finally
                // block also works when ExecuteReader itself threw.
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                    dr.Dispose();
                }
            }

            cmd.Dispose();
            return ret;
        }//GetCheckItemCount
    }//class
}
