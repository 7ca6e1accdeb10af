/*
 * Runs the form's serial exchange with the device one reply at a time. DoResponse picks a branch
 * from xdd.lastCmd, reads the reply, updates the form and usually builds and writes the next
 * request, so each reply triggers the next step. A read session goes through device ID, device
 * type, version and route check, record count, and then record pages into the Results table and
 * the record lists; on the crash log tab the ID reply leads to crash count and crash pages
 * instead. Uploads chain the same way: spots, then check items, then the route title, with FG5
 * also sending option items and units, while users and fingerprints each run through their own
 * list. OpIndex is the shared cursor for every such list, tLoop and isReading are switched on and
 * off as sequences start and end, and RetryCount limits FG5 resends. When all crash pages are in,
 * SaveCrashLog asks GetFinalSavedCrashLog where the stored history ends and inserts only the later
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;


using System.Data.SqlClient;


namespace CardReader
{
    public partial class Communication6500F : Form
    {
        /// <summary>
        /// 处理设备的应答
        /// </summary>
        /// <param name="package">设备回送的数据</param>
        private void DoResponse(byte[] package)
        {
            // The switch below reads each reply as the answer to xdd.lastCmd. A branch that builds
            // a new request writes it with xdd.lastCmd as its tag, so the next call of this method
            // lands in the matching case. Any exception thrown inside a branch goes to the catch
            // at the end, which stops the cycle.
            try
            {
                // A reply has arrived, so the link is free and the retry counter starts again from
                // zero for the next request. A resent frame carries the earlier count forward.
                isBusy = false;
                // lastRetry holds the resend count of the frame being answered. Only the FG5
                // failure branches read it, and after resending they write lastRetry + 1 back into
                // RetryCount.
                int lastRetry = RetryCount;
                RetryCount = 0;
                // A lastCmd value that has no case here, such as cmdNone, matches nothing, so the
                // reply is dropped and only isBusy and RetryCount change.
                switch (xdd.lastCmd)
                {
                    case XDevice.XCMD.cmdGetDeviceID:
                        #region Get device ID
                        // Every later request in the session and the finger user lookup are keyed
                        // by this device ID.
                        _DeviceID = GenDeviceID(package);
                        label5.Text = _DeviceID.ToString();
                        // On the crash log tab the patrol data path is skipped and the crash log
                        // count is requested. Otherwise the session goes on to the device type,
                        // and Results is cleared so a new read starts empty.
                        if (tabControl1.SelectedTab.Equals(tabCrashLog))
                        {
                            package = xdd.GetCrashLogCount(_DeviceID);
                            WritePort(package, xdd.lastCmd);
                        }
                        else
                        {
                            package = xdd.GetDeviceType(_DeviceID);
                            Results.Clear();
                            LoadDeviceFingerUser(_DeviceID);

                            // Throughout this method tLoop is switched on before a request is
                            // written and switched off where a sequence ends.
                            tLoop.IsEnabled = true;
                            WritePort(package, xdd.lastCmd);
                        }
                        break;
                        #endregion
                    case XDevice.XCMD.cmdGetDeviceType:
                        #region Get device type

                        _DeviceType = GenDeviceType(package);
                        // The type decides which photo and fingerprint controls are shown.
                        // Z6800CAMERA leaves the current visibility as it is, and any type not
                        // listed shows the fingerprint tab and hides both photo check boxes.
                        switch (_DeviceType)
                        {
                            case (uint)G.DEVICE_TYPE.Z6500PLUS:
                                cbkClearPhoto.Visible = false;
                                ckbSavePhotos.Visible = false;
                                tabFingerprint.Visible = false;
                                picPanel.Visible = false;
                                spliter2.Visible = false;
                                break;
                            case (uint)G.DEVICE_TYPE.Z6200D:
                                cbkClearPhoto.Visible = true;
                                tabFingerprint.Visible = false;
                                break;
                            case (uint)G.DEVICE_TYPE.Z6800CAMERA:
                                break;
                            default:
                                ckbSavePhotos.Visible = false;
                                cbkClearPhoto.Visible = false;
                                tabFingerprint.Visible = true;
                                break;
                        }
                        // The upload branches (cmdSetSpot, cmdSetCheckItem) switch on
                        // UserInfo.DeviceType, while record reading switches on _DeviceType. Both
                        // are set here from the same reply so the two stay in step.
                        UserInfo.DeviceType = (G.DEVICE_TYPE)_DeviceType;
                        InitDataTable((G.DEVICE_TYPE)_DeviceType);
                        ShowUIByDeviceType((G.DEVICE_TYPE)_DeviceType);
                        package = xdd.GetVersion(_DeviceID);

                        tLoop.IsEnabled = true;
                        WritePort(package, xdd.lastCmd);
                        break;
                        #endregion
                    case XDevice.XCMD.cmdGetVersion:
                        #region Get device version
                        {
                            _Version = GenVersion(package);

                            // label3 shows the version next to the raw type as eight uppercase hex
                            // digits, padded with zeros; a type of 255, for example, shows as
                            // 000000FF.
                            this.label3.Text = _Version.ToString() + "    " + _DeviceType.ToString("X8");



                            // The result of GetDeviceRoute picks one of three paths. Zero asks the
                            // user to choose a route, a negative value rejects the device and ends
                            // the session, and a positive value goes straight on with _RouteID as
                            // it stands.
                            long did = GetDeviceRoute(_DeviceID);
                            if (did == 0)
                            {
                                //设备可能未绑定到某条线路，或由于数据中心故障未获取到设备信息；用户确认此设备要绑定到的路线
                                ChooseRoute cr = new ChooseRoute();
                                cr.Owner = this;
                                cr.DeviceID = _DeviceID;
                                // On OK the device is bound to the chosen route, and _RouteID and
                                // label7 take the choice; label7.Text is later sent to the device
                                // as the route title. tLoop is switched off here, but the record
                                // count request at the end of this case switches it back on.
                                if (cr.ShowDialog() == DialogResult.OK)
                                {
                                    tLoop.IsEnabled = false;
                                    isReading = false;
                                    BindDeviceToRoute(_DeviceID, cr.pRouteID, cr.mSerialNo);
                                    _RouteID = cr.pRouteID;
                                    label7.Text = cr.pRouteName;
                                }
                                else
                                {
                                    // Cancelling ends the session. Because lastCmd becomes
                                    // cmdNone, any further reply matches no case, and the method
                                    // returns before any record request is written.
                                    isReading = false;
                                    xdd.lastCmd = XDevice.XCMD.cmdNone;
                                    tLoop.IsEnabled = false;
                                    isReading = false;
                                    panelProg.Visible = false;
                                    return;
                                }
                                cr.Dispose();
                            }
                            else if (did < 0)
                            {
                                //不合法设备
                                isReading = false;
                                tLoop.IsEnabled = false;
                                isReading = false;
                                // As on cancel, lastCmd is cleared, so later frames fall through
                                // the switch, and the method returns without requesting records.
                                xdd.lastCmd = XDevice.XCMD.cmdNone;
                                MessageBox.Show(cStr.GetStr(mName, "InvalidDevice", "Invalid Device."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                panelProg.Visible = false;
                                return;

                            }
                            // Route exceptions are fetched on every version reply. The finger
                            // users, route settings and exception list are reloaded only when the
                            // device ID differs from the last one, and mLastRow goes back to -1
                            // together with that reload.
                            GetRouteExceptions(_RouteID);
                            if (mLastDeviceID != _DeviceID)
                            {
                                LoadFingerUsers(_DeviceID);
                                LoadRouteSetting(_RouteID);
                                LoadRouteExceptions(_RouteID);
                                mLastDeviceID = _DeviceID;
                                mLastRow = -1;
                            }

                            package = xdd.GetRecordCount(_DeviceID);
                            tLoop.IsEnabled = true;
                            WritePort(package, xdd.lastCmd);

                        }
                        break;
                        #endregion

                    case XDevice.XCMD.cmdSetDeviceTimer:
                        // Both branches end the session, enable upload and leave IsAutoTiming
                        // true. The confirmation box appears only when IsAutoTiming was false when
                        // this reply arrived.
                        if (!IsAutoTiming)
                        {
                            isReading = false;
                            btnUpload.Enabled = true;
                            tLoop.IsEnabled = false;
                            isReading = false;
                            panelProg.Visible = false;
                            xdd.lastCmd = XDevice.XCMD.cmdNone;
                            IsAutoTiming = true;
                            package = xdd.SetTimer(_DeviceID, DateTime.Now);
                            MessageBox.Show(cStr.GetStr(mName, "SetTimeOK", "The timer of the device updated ok."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            isReading = false;
                            btnUpload.Enabled = true;
                            tLoop.IsEnabled = false;
                            isReading = false;
                            panelProg.Visible = false;
                            xdd.lastCmd = XDevice.XCMD.cmdNone;
                            IsAutoTiming = true;
                        }
                        break;
                    case XDevice.XCMD.cmdGetRecordCount:
                        #region Get record count command
                        _RecordCount = GenRecordCount(package);
                        label8.Text = _RecordCount.ToString();

                        // A nonzero count starts paging at record 0. Both record lists and Results
                        // are cleared first, so a second read does not add to the first. The
                        // progress bar maximum is the device's count cast to int.
                        if (_RecordCount > 0)
                        {
                            OpIndex = 0;
                            Records10105.Clear();
                            Records10501.Clear();
                            package = xdd.GetRecord(_DeviceID, OpIndex);
                            progressBar1.Visible = true;
                            progressBar1.Value = 0;
                            progressBar1.Maximum = (int)_RecordCount;
                            tk1 = DateTime.Now;
                            Results.Clear();
                            tLoop.IsEnabled = true;
                            // Photo names are fetched once per read, and only for the two types
                            // whose records carry photos; the record branches below match against
                            // this list.
                            if (_DeviceType == (uint)G.DEVICE_TYPE.Z6200D || _DeviceType == (uint)G.DEVICE_TYPE.Z6800CAMERA)
                                AllPics = xdd.GetAllRelatedFileNames(vdevice);//获取已经存储的所有图片
                            WritePort(package, xdd.lastCmd);
                        }
                        else
                        {
                            // With no records to read, the session ends and the device clock is
                            // set to the PC's current time. IsAutoTiming is set true before that
                            // request, so a later cmdSetDeviceTimer reply takes the silent branch.
                            isReading = false;
                            btnUpload.Enabled = true;
                            tLoop.IsEnabled = false;
                            isReading = false;
                            panelProg.Visible = false;
                            xdd.lastCmd = XDevice.XCMD.cmdNone;
                            IsAutoTiming = true;
                            package = xdd.SetTimer(_DeviceID, DateTime.Now);
                            WritePort(package, xdd.lastCmd);
                        }
                        break;
                        #endregion
                    case XDevice.XCMD.cmdGetRecord:
                        #region Get record

                        // For the first five types one reply can hold several 10105 records, while
                        // Z6800CAMERA returns one record per reply. This is why OpIndex moves by
                        // the batch size in the first branch and by one in the camera branch.
                        switch (_DeviceType)
                        {
                            case (uint)G.DEVICE_TYPE.Z6500PLUS:
                            case (uint)G.DEVICE_TYPE.Z6500:
                            case (uint)G.DEVICE_TYPE.Z6500F:
                            case (uint)G.DEVICE_TYPE.Z6500MASS:
                            case (uint)G.DEVICE_TYPE.Z6200D:
                                recordtmp10105 = GenRecord10105(package);
                                string exps;

                                for (int i = 0; i < recordtmp10105.Count; i++)
                                {
                                    // The exception names are joined with spaces, trimmed, and
                                    // then every space becomes a line break. For example, "Leak"
                                    // and "Fire" give " Leak Fire", then "Leak Fire", then two
                                    // lines. A name that contains a space is split across lines as
                                    // well. Column 6 is set to wrap later, so the lines show.
                                    exps = "";
                                    for (int j = 0; j < recordtmp10105[i].Exceps.Count; j++)
                                    {
                                        exps += " " + recordtmp10105[i].Exceps[j].ExceptionName;
                                    }
                                    if (exps.Length > 0)
                                    {
                                        exps = exps.Trim();
                                        exps = exps.Replace(" ", Environment.NewLine);
                                    }
                                    Records10105.Add(recordtmp10105[i]);
                                    if (_DeviceType == (uint)G.DEVICE_TYPE.Z6200D)
                                    {
                                        #region 一个点
                                        List<string> abbrs = new List<string>();
                                        List<string> photos = new List<string>();
                                        //还要先找到某个指定的巡查数据下的所有照片
                                        string findindex = (OpIndex + i).ToString("X8");
                                        //从指定的记录当中，再筛选出对应的照片
                                        string rindex = "";
                                        string cid = recordtmp10105[i].CardID;
                                        for (int j = 0; j < AllPics.Count; j++)
                                        {
                                            //看看位置8开始的连续8个字符 是否与findindex相同
                                            rindex = AllPics[j].Substring(8, 8);
                                            // A photo belongs to the record only when both the
                                            // index part and the card ID prefix match. A name
                                            // shorter than 16 characters makes Substring throw,
                                            // and the outer catch then stops the read.
                                            if (rindex.Equals(findindex) && AllPics[j].StartsWith(cid))
                                            {
                                                //添加到图片集合中去
                                                photos.Add(AllPics[j]);
                                                picCards.Add(AllPics[j]);
                                            }
                                        }
                                        // PicFileCount adds up the matched photos over the whole
                                        // read, and picCards collects the same names.
                                        PicFileCount += photos.Count;
                                        //将图片文件名集合赋予 记录（10105）
                                        recordtmp10105[i].Photos = photos;
                                        //第8个字段；照片数； 第9个字段；是照片集合；第10个字段；是看能否照片在本地存储的集合；
                                        Results.Rows.Add(new object[]{Results.Rows.Count + 1, recordtmp10105[i].CardID, FindCardName(recordtmp10105[i].CardID),
                                                            recordtmp10105[i].CheckTime, recordtmp10105[i].UserCard, FindCardName(recordtmp10105[i].UserCard),
                                                            exps, !recordtmp10105[i].IsAuthorized, photos.Count, photos, abbrs});
                                        #endregion

                                    }
                                    else
                                    {
                                        // Records from types without photos fill only the first
                                        // eight columns. Column 0 is the 1-based row number, taken
                                        // from the row count before the add, and the Authorization
                                        // column holds the negation of IsAuthorized.
                                        Results.Rows.Add(new object[]{Results.Rows.Count + 1, recordtmp10105[i].CardID, FindCardName(recordtmp10105[i].CardID),
                                                        recordtmp10105[i].CheckTime, recordtmp10105[i].UserCard, FindCardName(recordtmp10105[i].UserCard),
                                                        exps, !recordtmp10105[i].IsAuthorized});
                                    }
                                }
                                // Setting Value past Maximum throws ArgumentOutOfRangeException.
                                // The exception is swallowed here, so a device that sends more
                                // records than it counted still finishes the read.
                                try { progressBar1.Value += recordtmp10105.Count; }
                                catch { }

                                // Paging stops when the table holds _RecordCount rows or a page
                                // yields no records. OpIndex moves by the size of the batch just
                                // parsed, not by one.
                                if (Results.Rows.Count < _RecordCount && recordtmp10105.Count > 0)
                                {
                                    // With a count of 25 and pages of 10, 10 and 5, the requests
                                    // go out for indexes 0, 10 and 20. After the third page the
                                    // table holds 25 rows and paging stops.
                                    OpIndex += recordtmp10105.Count;
                                    package = xdd.GetRecord(_DeviceID, OpIndex);
                                    tLoop.IsEnabled = true;

                                    WritePort(package, xdd.lastCmd);
                                }
                                else
                                {
                                    progressBar1.Value = 0;
                                    // The read is complete. isSaving is set, tSaveing is enabled
                                    // and progressBar3 is sized to the number of 10105 records,
                                    // and then the grid headers are set from the localized list.
                                    isSaving = true;
                                    tSaveing.Enabled = true;
                                    panelProg.Visible = true;
                                    progressBar3.Value = 0;
                                    progressBar3.Maximum = Records10105.Count;
                                    string[] head;
                                    //设置dataGridview的各个标题
                                    if (_DeviceType == 66818)
                                    {
                                        // For type 66818 the header list has nine names, ending
                                        // with the photo count. A localized string that splits
                                        // into fewer than eight parts is replaced by the English
                                        // defaults.
                                        head = cStr.GetStr(mName, "DataHead1", "Index\nSpot Card\nAddress\nPatrol Time\nInspector Card\nInspector\nExceptions\nAuthorization\nPhoto Count").Split('\n');
                                        if (head.Length < 8)
                                        {
                                            string s22 = "Index\nSpot Card\nAddress\nPatrol Time\nInspector Card\nInspector\nExceptions\nAuthorization\nPhoto Count";
                                            head = s22.Split('\n');
                                        }
                                        // For this type only, photo files that are not tied to any
                                        // record are also counted into PicFileCount.
                                        PicFileCount += xdd.GetUnrelatedFileCount(vdevice);
                                    }
                                    else
                                    {
                                        head = cStr.GetStr(mName, "DataHead1", "Index\nSpot Card\nAddress\nPatrol Time\nInspector Card\nInspector\nExceptions\nAuthorization").Split('\n');
                                        // Other types use eight names, and the English defaults
                                        // are used when the localized string splits into fewer
                                        // than seven parts.
                                        if (head.Length < 7)
                                        {
                                            string s22 = "Index\nSpot Card\nAddress\nPatrol Time\nInspector Card\nInspector\nExceptions\nAuthorization";
                                            head = s22.Split('\n');
                                        }
                                    }
                                    // Headers are applied only as far as both the name list and
                                    // the grid's columns reach, so extra names or extra columns
                                    // are left unchanged. Sorting is turned off on each column
                                    // that gets a header.
                                    for (int i = 0; i < head.Length && i < dataGridViewX1.Columns.Count; i++)
                                    {
                                        dataGridViewX1.Columns[i].HeaderText = head[i];
                                        dataGridViewX1.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                                    }
                                    try
                                    {
                                        // These lines touch fixed column indexes up to 8. An index
                                        // past the grid's column count throws, and the empty catch
                                        // then skips the rest of the sizing.
                                        dataGridViewX1.Columns[3].Width = 100;
                                        dataGridViewX1.Columns[6].DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                                        if (_DeviceType == 66818)
                                            dataGridViewX1.Columns[8].Visible = true;
                                        else
                                        {
                                            if (dataGridViewX1.Columns.Count >= 9)
                                                dataGridViewX1.Columns[8].Visible = false;
                                            dataGridViewX1.Columns[0].Width = 40;
                                        }
                                    }
                                    catch (Exception) { }
                                    isReading = false;
                                    dataGridViewX1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
                                    btnSaveCards.Enabled = true;
                                    btnClearDevice.Enabled = true;
                                    btnSetTimer.Enabled = true;
                                    btnExportData.Enabled = true;
                                    tLoop.IsEnabled = false;
                                    isReading = false;
                                    // lastCmd goes back to cmdNone, so any further frame matches
                                    // no case. The save, clear, timer, export and upload buttons
                                    // open only once the data is loaded.
                                    xdd.lastCmd = XDevice.XCMD.cmdNone;
                                    btnUpload.Enabled = true;

                                }
                                break;
                            case (uint)G.DEVICE_TYPE.Z6800CAMERA:
                                CRecord10501 rt = GenRecord10501(package);
                                #region 都设置为一个点，一个记录
                                string findindex1 = "", cmp1 = "";
                                // The camera match index is OpIndex itself, taken before it is
                                // advanced at the end of this case.
                                findindex1 = (OpIndex).ToString("X8");
                                //从指定的记录当中，再筛选出对应的照片
                                List<string> photos1 = new List<string>();
                                for (int j = 0; j < AllPics.Count; j++)
                                {
                                    //看看位置8开始的连续8个字符 是否与findindex相同
                                    cmp1 = AllPics[j].Substring(8, 8);
                                    if (cmp1.Equals(findindex1) && AllPics[j].StartsWith(rt.CardID))
                                    {
                                        //添加到图片集合中去
                                        photos1.Add(AllPics[j]);
                                        picCards.Add(AllPics[j]);
                                    }
                                }
                                PicFileCount += photos1.Count;
                                rt.Photos = photos1;
                                Records10501.Add(rt);


                                // For camera records the exceptions column stays empty, and the
                                // last column holds the photo list itself rather than a local-copy
                                // list.
                                Results.Rows.Add(new object[]{Results.Rows.Count + 1, rt.CardID, FindCardName(rt.CardID),
                                                        rt.CheckTime, rt.UserCard, FindCardName(rt.UserCard),
                                                        "",!rt .IsAuthorized, photos1.Count, photos1});



                                #endregion

                                // Pre-increment: after record 0 arrives OpIndex becomes 1, and
                                // paging ends once it reaches _RecordCount. For example, 3 records
                                // mean requests for 0, 1 and 2. tLoop is not touched between these
                                // requests.
                                if ((++OpIndex) < _RecordCount)
                                {
                                    //这个地方我们要一直去跑记录，去知道得到真正的照片所在的地方
                                    package = xdd.GetRecord(_DeviceID, OpIndex);
                                    WritePort(package, xdd.lastCmd);
                                }
                                else
                                {
                                    tLoop.IsEnabled = false;
                                    isReading = false;
                                    // The camera read ends by showing the grid through ShowData
                                    // and starting tSaveing. The buttons below are enabled after
                                    // every camera reply, not only after the last one.
                                    ShowData();

                                    this.tSaveing.Enabled = true;

                                }
                                btnSaveCards.Enabled = true;
                                btnClearDevice.Enabled = true;
                                btnSetTimer.Enabled = true;
                                btnExportData.Enabled = true;

                                break;


                            default:
                                // An unrecognised type ends the read after the message, and
                                // lastCmd stays on cmdGetRecord.
                                MessageBox.Show(cStr.GetStr(mName, "UnknowType", "Unkown device type"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                tLoop.IsEnabled = false;
                                isReading = false;
                                break;
                        }
                        #endregion
                        break;

                    case XDevice.XCMD.cmdSetSpot:
                        switch (UserInfo.DeviceType)
                        {
                            case G.DEVICE_TYPE.Z6500F:
                            case G.DEVICE_TYPE.Z6500PLUS:
                            case G.DEVICE_TYPE.Z6500:
                            case G.DEVICE_TYPE.Z6500MASS:
                            case G.DEVICE_TYPE.Z6200D:
                            case G.DEVICE_TYPE.Z6800CAMERA:
                                #region Set spot for 650x
                                // Each reply confirms the spot at OpIndex, which moves on by one
                                // here; the next spot from upSpots is then sent.
                                OpIndex++;
                                if (OpIndex < upSpots.Count)
                                {
                                    package = xdd.SetSpot(_DeviceID, (ushort)OpIndex, upSpots[OpIndex]);
                                    tLoop.IsEnabled = true;
                                    progressBar1.Value += 1;
                                    WritePort(package, xdd.lastCmd);
                                }
                                else
                                {
                                    DataTable dtt0 = dgExceptions.DataSource as DataTable;
                                    if (dtt0 != null && dtt0.Rows.Count > 0)
                                    {
                                        OpIndex = 0;
                                        // If the first exception row does not have ID "0", an item
                                        // with ID 0 and a blank name goes first and OpIndex is set
                                        // to -1. The next cmdSetCheckItem reply then moves to 0
                                        // and sends row 0. For rows with IDs 3 and 5, the order is
                                        // 0, 3, 5, then the title.
                                        if (!dtt0.Rows[0]["RouteExceptionID"].ToString().Equals("0"))
                                        {
                                            OpIndex = -1;
                                            package = xdd.SetCheckItem(_DeviceID, 0, " ");
                                        }
                                        else
                                            package = xdd.SetCheckItem(_DeviceID, ushort.Parse(dtt0.Rows[OpIndex]["RouteExceptionID"].ToString()), dtt0.Rows[OpIndex]["ExceptionName"].ToString());
                                        tLoop.IsEnabled = true;
                                        progressBar1.Value += 1;
                                        WritePort(package, xdd.lastCmd);
                                    }
                                    else
                                    {
                                        // With no exception rows the check item stage is skipped,
                                        // and the route title from label7 is the next and last
                                        // request.
                                        tLoop.IsEnabled = false;
                                        isReading = false;

                                        package = xdd.SetTitle(_DeviceID, label7.Text);

                                        progressBar1.Value += 1;

                                        tLoop.IsEnabled = true;
                                        WritePort(package, xdd.lastCmd);

                                    }
                                }
                                #endregion
                                break;
                            case G.DEVICE_TYPE.FG5:
                                #region For FG5
                                // For FG5, byte 5 of the reply is read as a status. Zero confirms
                                // the item and moves on; any other value resends the stored frame.
                                if (package[5] == 0)
                                {
                                    OpIndex++;
                                    if (OpIndex < _SpotsF5.Count)
                                    {
                                        package = xdd.SetSpot(_DeviceID, (ushort)OpIndex, _SpotsF5[OpIndex]);
                                        WritePort(package, XDevice.XCMD.cmdSetSpot);
                                        progressBar3.Value += 1;
                                    }
                                    else
                                    {
                                        tLoop.IsEnabled = false;
                                        isReading = false;
                                        OpIndex = -1;
                                        // After the last spot, the FG5 chain tries check items,
                                        // then option items, then units, each started from -1. A
                                        // negative return from one moves on to the next. When all
                                        // three return negative, the route title is sent, tagged
                                        // explicitly as cmdSetRouteName.
                                        if (SetCheckItem(OpIndex) < 0)
                                        {
                                            OpIndex = -1;
                                            if (SetOptionItem(OpIndex) < 0)
                                            {
                                                OpIndex = -1;
                                                if (SetUnit(OpIndex) < 0)
                                                {

                                                    panelProg.Visible = false;

                                                    tLoop.IsEnabled = false;
                                                    isReading = false;
                                                    package = xdd.SetTitle(_DeviceID, label7.Text);
                                                    WritePort(package, XDevice.XCMD.cmdSetRouteName);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    tLoop.IsEnabled = false;
                                    isReading = false;
                                    // A resend happens only while lastRetry is below
                                    // MaxRetryCount, and the count grows by one with each failed
                                    // reply. After MaxRetryCount failures in a row the frame is
                                    // not sent again, and the upload stops here with tLoop off.
                                    if (lastRetry < MaxRetryCount)
                                    {
                                        WritePort(xdd.lastCmdData, xdd.lastCmd);
                                        RetryCount = lastRetry + 1;
                                    }
                                }
                                #endregion
                                break;
                            default: break;
                        }

                        break;
                    case XDevice.XCMD.cmdSetRouteName:
                        // The title reply is the last step of the upload chains that end with
                        // SetTitle. It only ends the session and confirms.
                        tLoop.IsEnabled = false;
                        isReading = false;
                        MessageBox.Show(cStr.GetStr(mName, "SetSpotOK1", "Route settings updaed"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case XDevice.XCMD.cmdSetCheckItem:
                        switch (UserInfo.DeviceType)
                        {
                            case G.DEVICE_TYPE.Z6500F:
                            case G.DEVICE_TYPE.Z6500PLUS:
                            case G.DEVICE_TYPE.Z6500:
                            case G.DEVICE_TYPE.Z6500MASS:
                                #region For 650x

                                DataTable dt = dgExceptions.DataSource as DataTable;
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    // Each reply moves OpIndex to the next row of the exceptions
                                    // grid. When the placeholder item went first, OpIndex starts
                                    // at -1, so row 0 is sent on the first pass.
                                    OpIndex++;
                                    if (OpIndex < dt.Rows.Count)
                                    {
                                        package = xdd.SetCheckItem(_DeviceID, ushort.Parse(dt.Rows[OpIndex]["RouteExceptionID"].ToString()), dt.Rows[OpIndex]["ExceptionName"].ToString());
                                        tLoop.IsEnabled = true;
                                        // The bar shows the number of rows sent so far, so after
                                        // row 1 goes out it reads 2.
                                        progressBar1.Value = OpIndex + 1;
                                        WritePort(package, xdd.lastCmd);
                                        // This break leaves only the inner switch, so the title
                                        // request below is skipped while rows remain.
                                        break;
                                    }
                                }
                                // Once every row is sent, or there is no table, the bar is hidden
                                // and the route title from label7 goes out.
                                progressBar1.Value = 0;
                                progressBar1.Visible = false;
                                tLoop.IsEnabled = false;
                                isReading = false;
                                package = xdd.SetTitle(_DeviceID, label7.Text);
                                tLoop.IsEnabled = true;
                                WritePort(package, xdd.lastCmd);
                                break;
                                #endregion
                            case G.DEVICE_TYPE.FG5:
                                #region For F5
                                if (package[5] == 0)
                                {
                                    // The pre-increment asks for the next FG5 check item. A
                                    // negative result ends check items, and the chain goes on to
                                    // option items and then units; a message appears once units
                                    // also return negative.
                                    if (SetCheckItem(++OpIndex) < 0)
                                    {
                                        OpIndex = -1;
                                        if (SetOptionItem(OpIndex) < 0)
                                        {
                                            OpIndex = -1;
                                            if (SetUnit(OpIndex) < 0)
                                            {
                                                panelProg.Visible = false;
                                                tLoop.IsEnabled = false;
                                                isReading = false;
                                                MessageBox.Show(cStr.GetStr(mName, "RouteAndFDUploaded", "Route settings and foundation data have uploaded to target device."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // This is the same limited resend as in the FG5 spot branch;
                                    // after MaxRetryCount failures the upload stops silently.
                                    if (lastRetry < MaxRetryCount)
                                    {
                                        WritePort(xdd.lastCmdData, xdd.lastCmd);
                                        RetryCount = lastRetry + 1;
                                    }
                                }
                                #endregion
                                break;

                            case G.DEVICE_TYPE.Z6200D:
                            case G.DEVICE_TYPE.Z6800CAMERA:
                                #region 重新打开所有异常集合
                                // Z6200D and Z6800CAMERA step through the exception rows as the
                                // 650x types do. A device type not listed in this switch gets no
                                // further request.
                                DataTable dt2 = dgExceptions.DataSource as DataTable;
                                if (dt2 != null && dt2.Rows.Count > 0)
                                {
                                    OpIndex++;
                                    if (OpIndex < dt2.Rows.Count)
                                    {
                                        package = xdd.SetCheckItem(_DeviceID, ushort.Parse(dt2.Rows[OpIndex]["RouteExceptionID"].ToString()), dt2.Rows[OpIndex]["ExceptionName"].ToString());
                                        tLoop.IsEnabled = true;
                                        progressBar1.Value = OpIndex + 1;
                                        WritePort(package, xdd.lastCmd);
                                        break;
                                    }
                                }
                                progressBar1.Value = 0;
                                progressBar1.Visible = false;
                                tLoop.IsEnabled = false;
                                isReading = false;
                                package = xdd.SetTitle(_DeviceID, label7.Text);
                                tLoop.IsEnabled = true;
                                WritePort(package, xdd.lastCmd);
                                break;
                                #endregion
                        }
                        break;
                    case XDevice.XCMD.cmdSetUnit:
                        #region Set unit
                        OpIndex++;
                        // Each unit reply advances OpIndex. A negative return from SetUnit ends
                        // the FG5 upload with the completion message.
                        if (SetUnit(OpIndex) < 0)
                        {
                            panelProg.Visible = false;
                            tLoop.IsEnabled = false;
                            isReading = false;
                            MessageBox.Show(cStr.GetStr(mName, "RouteAndFDUploaded", "Route settings and foundation data have uploaded to target device."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        break;
                        #endregion
                    case XDevice.XCMD.cmdSetOPtionItem:
                        #region Set option

                        OpIndex++;
                        // Once SetOptionItem returns negative, units start from -1, just as the
                        // check item branch hands over to option items.
                        if (SetOptionItem(OpIndex) < 0)
                        {
                            OpIndex = -1;
                            if (SetUnit(OpIndex) < 0)
                            {
                                panelProg.Visible = false;
                                tLoop.IsEnabled = false;
                                isReading = false;
                                MessageBox.Show(cStr.GetStr(mName, "RouteAndFDUploaded", "Route settings and foundation data have uploaded to target device."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                        break;
                        #endregion
                    case XDevice.XCMD.cmdSetUser:
                        #region Set user

                        OpIndex++;
                        // Users go up one per reply, and the bar moves one step each time. After
                        // the last user, SetCurrentUser with 0 is sent, and the cmdSetCurrentUser
                        // case below closes the session.
                        if (OpIndex < upUsers.Count)
                        {
                            package = xdd.SetUser(_DeviceID, (ushort)OpIndex, upUsers[OpIndex]);
                            tLoop.IsEnabled = true;
                            progressBar1.Value += 1;
                            WritePort(package, xdd.lastCmd);
                        }
                        else
                        {

                            package = xdd.SetCurrentUser(_DeviceID, 0);
                            tLoop.IsEnabled = true;
                            progressBar1.Value += 1;
                            WritePort(package, xdd.lastCmd);
                        }
                        break;
                        #endregion
                    case XDevice.XCMD.cmdSetCurrentUser:
                        #region Set current user

                        xdd.lastCmd = XDevice.XCMD.cmdNone;
                        progressBar1.Value = 0;
                        progressBar1.Visible = false;
                        tLoop.IsEnabled = false;
                        isReading = false;
                        MessageBox.Show(cStr.GetStr(mName, "UserUpgraded", "The special users updated ok."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                        #endregion
                    case XDevice.XCMD.cmdGetCrashRecordCount:
                        #region Get crash count
                        this.CrashCount = ToCrashCount(package);
                        // A negative count from ToCrashCount is shown as an error code and stops
                        // the cycle. Otherwise paging starts at 0, with both the list view and
                        // CrashLog cleared.
                        if (CrashCount < 0)
                        {
                            tLoop.IsEnabled = false;
                            MessageBox.Show(string.Format(cStr.GetStr(mName, "ErrorCrash01", "Data error on {0}\nError Code: {1}"), xdd.lastCmd.ToString(), CrashCount), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                        OpIndex = 0;
                        lstCrashLogs.Items.Clear();
                        CrashLog.Clear();
                        package = xdd.GetCrashLog(_DeviceID, (uint)OpIndex);
                        // This first page is tagged cmdGetCrashRecord explicitly; later pages
                        // reuse xdd.lastCmd.
                        WritePort(package, XDevice.XCMD.cmdGetCrashRecord);
                        break;
                        #endregion
                    case XDevice.XCMD.cmdGetCrashRecord:
                        #region Get crash record
                        {
                            List<CrashInfo> crash;
                            int i = ToCrashRecord(package, out crash);
                            // A negative result from ToCrashRecord adds no entries and switches
                            // tLoop off, but the check below still runs.
                            if (i < 0)
                            {
                                tLoop.IsEnabled = false;
                            }
                            else
                            {
                                for (int n = 0; n < crash.Count; n++)
                                {
                                    CrashLog.Add(crash[n]);
                                    ListViewItem li = new ListViewItem();
                                    // List rows are numbered from OpIndex + 1; for example, a page
                                    // of 3 that starts at OpIndex 5 shows 6, 7 and 8.
                                    li.Text = (OpIndex + n + 1).ToString();
                                    li.SubItems.Add(crash[n].CrashTime.ToString());
                                    lstCrashLogs.Items.Add(li);
                                }
                            }
                            // The next page starts at CrashLog.Count, so a page that added nothing
                            // asks for the same index again. When the list reaches CrashCount it
                            // is saved and the cycle stops.
                            if (CrashLog.Count < CrashCount)
                            {
                                OpIndex = CrashLog.Count;
                                package = xdd.GetCrashLog(_DeviceID, (uint)OpIndex);
                                WritePort(package, xdd.lastCmd);
                            }
                            else
                            {
                                SaveCrashLog();
                                tLoop.IsEnabled = false;
                            }
                        }
                        break;
                        #endregion
                    case XDevice.XCMD.cmdGetFingerprintList:
                        #region Get finger list
                        FingerList = GenFingerList(package);
                        lstFingersFromDevice.Items.Clear();
                        // Each listed fingerprint ID is fetched in turn, starting from index 0,
                        // and progressBar2 counts them. An empty list ends the session with a
                        // message and re-enables the finger panel.
                        if (FingerList.Count > 0)
                        {
                            OpIndex = 0;
                            package = xdd.GetFingerprintData(_DeviceID, (ushort)FingerList[OpIndex]);
                            tLoop.IsEnabled = true;
                            WritePort(package, xdd.lastCmd);
                            progressBar2.Value = 0;
                            progressBar2.Maximum = FingerList.Count;
                            progressBar2.Visible = true;
                        }
                        else
                        {
                            panelFingerOperate.Enabled = true;
                            xdd.lastCmd = XDevice.XCMD.cmdNone;
                            tLoop.IsEnabled = false;
                            isReading = false;
                            MessageBox.Show(cStr.GetStr(mName, "NoFingerdata", "There is no fingerprint data in target device"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        break;
                        #endregion
                    case XDevice.XCMD.cmdGetFingerprintData:
                        #region Get finger data
                        {
                            byte[] data;

                            bool bln = GenFingerData(package, out data);
                            // A reply that fails to parse is skipped: nothing is saved and no list
                            // row is added, but OpIndex still moves on so the remaining IDs are
                            // fetched.
                            if (bln)
                            {
                                progressBar2.Value = OpIndex + 1;
                                SaveFingerData(data, FingerList[OpIndex], _DeviceID);

                                panelFingerOperate.Enabled = true;
                                lstFingersFromDevice.Items.Add(new ListViewItem() { Text = FingerList[OpIndex].ToString() });
                            }
                            OpIndex++;
                            if (OpIndex < FingerList.Count)
                            {
                                package = xdd.GetFingerprintData(_DeviceID, (ushort)FingerList[OpIndex]);
                                tLoop.IsEnabled = true;
                                WritePort(package, xdd.lastCmd);
                            }
                            else
                            {
                                progressBar2.Value = 0;
                                progressBar2.Visible = false;
                                xdd.lastCmd = XDevice.XCMD.cmdNone;
                                tLoop.IsEnabled = false;
                                isReading = false;
                                // After the last ID, lastCmd is cleared and the device-side finger
                                // view is refreshed.
                                RefreshFingerDevice();
                            }
                        }
                        break;
                        #endregion
                    case XDevice.XCMD.cmdClear:
                        #region Clear device
                        tLoop.IsEnabled = false;
                        isReading = false;
                        MessageBox.Show(cStr.GetStr(mName, "DataCleared", "All the data in the device have been cleared."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                        #endregion
                    case XDevice.XCMD.cmdClearFingerprint:
                        #region Clear fingers
                        tLoop.IsEnabled = false;
                        isReading = false;
                        xdd.lastCmd = XDevice.XCMD.cmdNone;
                        Cursor = Cursors.Default;
                        MessageBox.Show(cStr.GetStr(mName, "ClearFingerOK", "Fingerprint data in target has been eliminated"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                        #endregion
                    case XDevice.XCMD.cmdSetFingerprintData:
                        #region Update finger data
                        OpIndex++;
                        // Fingerprints go up in upFingers order, one per reply. The bar shows
                        // OpIndex + 1 and is hidden once the list ends. tLoop is not switched on
                        // between these requests.
                        if (OpIndex < upFingers.Count)
                        {
                            progressBar2.Value = OpIndex + 1;
                            package = xdd.SetFingerprintdData(_DeviceID, (ushort)upFingers[OpIndex].FingerID, upFingers[OpIndex].Data);
                            WritePort(package, xdd.lastCmd);
                        }
                        else
                        {
                            progressBar2.Value = 0;
                            progressBar2.Visible = false;
                            tLoop.IsEnabled = false;
                            isReading = false;
                            xdd.lastCmd = XDevice.XCMD.cmdNone;
                            MessageBox.Show(cStr.GetStr(mName, "UpFingerOK", "The special fingerprints updated ok."), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        break;
                        #endregion
                }
            }
            catch (Exception ex)
            {
                // The catch stops the cycle but leaves xdd.lastCmd as it was, so a later frame
                // still lands in the same case.
                tLoop.IsEnabled = false;
                isReading = false;
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// 保存崩溃记录到数据库中
        /// </summary>
        private void SaveCrashLog()
        {
            // Only entries from index m onward are inserted, one command per row and with no
            // transaction. For example, m = 2 in a list of 4 inserts entries 2 and 3. A failed
            // insert throws out of this method after the earlier rows are already stored.
            int m = (int)GetFinalSavedCrashLog();

            using (SqlCommand cmd = new SqlCommand())
            {
                // cnn is used as it is; it is not opened or closed here.
                cmd.Connection = cnn;
                for (int i = m; i < CrashLog.Count; i++)
                {
                    cmd.CommandText = "INSERT INTO CrashLog (DeviceID, CrashTime) VALUES (@DeviceID, @CrashTime)";
                    // The parameters are cleared on each pass, because AddWithValue would
                    // otherwise add a second @DeviceID and SQL Server would reject the batch. Both
                    // values are passed as Int64 and so go in as bigint.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@DeviceID", Convert.ToInt64(CrashLog[i].DeviceID));
                    cmd.Parameters.AddWithValue("@CrashTime", Convert.ToInt64(CrashLog[i].CrashTimeInt));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// This looks up the newest stored CrashTime for the device. It returns 0 when the device
        /// has no stored rows. When the stored time is found in CrashLog, it returns the index just
        /// after the match, so only later entries are saved; when it is not found, it returns 0.
        /// </summary>
        private long GetFinalSavedCrashLog()
        {
            long m = 0;
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
                // Only the largest CrashTime stored for this device is read. A device with no rows
                // leaves m at 0, which makes the save start from the first entry.
                cmd.CommandText = "SELECT TOP 1 CrashTime FROM CrashLog WHERE DeviceID = @DeviceID ORDER BY CrashTime DESC";
                cmd.Parameters.AddWithValue("@DeviceID", Convert.ToInt64(_DeviceID));
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        m = long.Parse(dr[0].ToString());
                    }
                }
            }
            // With a stored value of 500 and CrashLog times 300, 500, 700 and 900, the result is
            // 2, so 700 and 900 are saved. If 500 is not in the list, the result is 0 and every
            // entry is inserted again.
            if (m != 0)
            {
                long saved = m;
                m = 0;

                // The first entry with an equal time wins, and only the entries after it count as
                // unsaved.
                for (int n = 0; n < CrashLog.Count; n++)
                {
                    if (CrashLog[n].CrashTimeInt == saved)
                    {
                        m = n + 1;
                        break;
                    }
                }
            }
            return m;
        }


    }
}
