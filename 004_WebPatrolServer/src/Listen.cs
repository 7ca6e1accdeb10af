/*
 * Runs a TCP server for patrol devices: ListenClient accepts connections in a blocking loop,
 * records each one in the clients list and posts an asynchronous receive, and args_Completed
 * passes every finished receive to OnReceiveData. That handler unframes the bytes with GetPackage,
 * picks a path by the mode flags and the function byte, answers the device on the same socket, and
 * records the data in list rows, in SQL Server tables through the Save and Get helpers, and in
 * append-only files in the application folder. Each database helper opens its own connection from
 * CDatabase.CnnStr, except GetNewIDEx, which runs on the caller's open connection. Updates to the
 * list and the info box go through Control.Invoke, so receive threads wait on the UI thread. The
 * byte helpers near the end convert values and build flagged frames, and ReceiveEnd is a separate
 * Begin/EndReceive reply path on one shared buffer.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

using System.IO;

using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;

namespace WebPatrolServer
{
    /// <summary>
    /// Holds the listening socket, the client registry and the UI controls that the accept loop and
    /// every receive completion share. All of these are public fields read at the moment
    /// ListenClient and the receive handlers run, so they are assigned before the loop is started.
    /// </summary>
    public class Listen
    {
        /// <summary>
        /// Parameterless delegate that wraps UI work for Control.Invoke, which runs it on the
        /// control's own thread and blocks the caller until it has finished.
        /// </summary>
        public delegate void dgHandler();

        /// <summary>
        /// Receive buffer used only by ReceiveEnd; that path reads every socket into this one
        /// array.
        /// </summary>
        private byte[] data = new byte[1000];
        public Listen()
        {

        }

        /// <summary>
        /// ListenClient calls Accept on this socket, so it must already be bound and listening when
        /// the loop starts; otherwise each pass throws and the error is only written to the event
        /// log.
        /// </summary>
        public Socket server;
        /// <summary>
        /// Registry of accepted clients with their endpoint, login time and last-activity time. The
        /// accept loop adds and prunes entries, and OnReceiveData updates LastUpdate, so both the
        /// accept thread and the receive completions touch this list.
        /// </summary>
        public List<ClientInfo> clients;

        /// <summary>
        /// Checked once per pass of the accept loop. Because Accept blocks, a stop request takes
        /// effect only after the next connection arrives or Accept fails.
        /// </summary>
        private bool _ShouldStop;
        public void RequestStop()
        {
            _ShouldStop = true;
        }

        /// <summary>
        /// Rows for records, alarms and errors are added to list, and checkBox1 decides whether new
        /// rows are scrolled into view.
        /// </summary>
        public ListView list;
        public CheckBox checkBox1;
        public NotifyIcon pp;
        public RichTextBox rct;
        public bool NoCheck = false;
        /// <summary>
        /// Runs the accept loop on the calling thread until RequestStop: each connection is
        /// registered, entries whose sockets report not connected are pruned, and a first
        /// asynchronous receive is posted for the new socket. An exception in one pass is written
        /// to the Windows event log and the loop carries on with the next Accept.
        /// </summary>
        public void ListenClient()
        {
            while (!_ShouldStop)
            {
                try
                {
                    // Blocks until a client connects; the login and last-update times both start
                    // at the moment of acceptance.
                    Socket clientSocket = server.Accept();
                    ClientInfo clientinfo = new ClientInfo();
                    clientinfo.ClientSocket = clientSocket;
                    clientinfo.fromIP = clientSocket.RemoteEndPoint;
                    clientinfo.LoginTime = DateTime.Now;
                    clientinfo.LastUpdate = DateTime.Now;
                    clients.Add(clientinfo);

                    // Walks backwards so that removing an entry does not shift the entries not yet
                    // visited. A socket that reports not connected is disconnected and dropped; if
                    // Disconnect throws, the entry stays in the list for a later pass.
                    for (int i = clients.Count - 1; i >= 0; i--)
                    {
                        if (!clients[i].ClientSocket.Connected)
                        {
                            try
                            {
                                clients[i].ClientSocket.Disconnect(true);
                                clients.Remove(clients[i]);
                            }
                            catch (Exception) { }
                        }
                    }

                    // Each client gets its own event args with a 1000-byte buffer, and that same
                    // object is handed back to ReceiveAsync after every receive. The socket
                    // travels in UserToken so the completion handler knows which client it serves.
                    SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                    args.UserToken = clientSocket;
                    args.RemoteEndPoint = clientSocket.RemoteEndPoint;
                    args.SetBuffer(new byte[1000], 0, 1000);
                    args.Completed += new EventHandler<SocketAsyncEventArgs>(args_Completed);
                    // A receive that completes at once raises no Completed, so it is handled here.
                    if (!clientSocket.ReceiveAsync(args))
                        args_Completed(clientSocket, args);
                }
                catch (Exception ex) 
                {
                    try
                    {
                        // The error text goes to the WebPatrolServer event log under the source
                        // Web patrol server; if writing the entry fails as well, the error is
                        // dropped and the loop continues.
                        EventLog log = new EventLog("WebPatrolServer");
                        log.Source = "Web patrol server";
                        lock (log)
                        {
                            log.WriteEntry(ex.Message, EventLogEntryType.Error);
                        }
                    }
                    catch (Exception) { }
                }
            }
        }


        /// <summary>
        /// Completion handler for a client's event args, called either by the socket when an
        /// operation finishes later or directly when ReceiveAsync finished at once. Only Disconnect
        /// and Receive are acted on; any other operation is ignored. Exceptions from the handling
        /// are written to the same event log as the accept loop.
        /// </summary>
        void args_Completed(object sender, SocketAsyncEventArgs e)
        {

            if (e != null)
            {
                try
                {
                    Socket cl = e.UserToken as Socket;
                    switch (e.LastOperation)
                    {
                        case SocketAsyncOperation.Disconnect:
                            {
                                // Lingering is turned off so Close returns without waiting for
                                // unsent data, then the socket is disconnected with reuse allowed
                                // and closed.
                                cl.LingerState = new LingerOption(false, 0);
                                cl.Disconnect(true);
                                cl.Close();
                                break;
                            }
                        case SocketAsyncOperation.Receive:
                            // The whole 1000-byte buffer is passed on; OnReceiveData reads the
                            // byte count from e itself and uses only that many bytes.
                            OnReceiveData(cl, e.Buffer, e);
                            break;
                    }

                }
                catch (Exception ex)
                {
                    EventLog log = new EventLog("WebPatrolServer");
                    log.Source = "Web patrol server";
                    lock (log)
                    {
                        log.WriteEntry(ex.Message, EventLogEntryType.Error);
                    }
                }

            }
        }
        /// <summary>
        /// 获取数据包
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="Result">是否产生错误，有错误为1，正确数据为0</param>
        /// <returns>完整的数据包</returns>
        private byte[] GetPackage(byte[] data, out int Result)
        {
            // Scans one buffer for a single frame: bytes before the first 0x7f are skipped, the
            // opening 0x7f is kept as the first entry, escape pairs inside are undone, and the
            // next 0x7f ends the frame. The returned array is the unescaped frame with its flags,
            // and Result reports how far the checks got; it is built even when the checks fail.
            List<byte> rt = new List<byte>();
            int Step = 0;

            int i = 0;
            // The loop stops one byte short of the end so the escape test can read data[i + 1]
            // without leaving the array; the last byte of the buffer is examined only by the test
            // after the loop.
            for (i = 0; i < data.Length - 1; i++)
            {
                //prepare
                if ((Step == 0) && data[i] == 0x7f)
                {
                    // Step 0 means no frame has started yet; the first 0x7f found switches to Step
                    // 1 and is stored.
                    rt.Add(data[i]);
                    Step = 1;
                    continue;
                }

                // Inside a frame 0x7e starts a two-byte escape: 0x7e 0x5e stands for a literal
                // 0x7f and 0x7e 0x5d for a literal 0x7e, and i skips the second byte. For example
                // 01 7e 5e 02 comes out as 01 7f 02. A 0x7e followed by any other byte is kept as
                // it is.
                if (Step == 1 && data[i] != 0x7f)
                {
                    if (data[i] == 0x7e && data[i + 1] == 0x5e)
                    {
                        rt.Add(0x7f);
                        i += 1;

                        continue;
                    }
                    if (data[i] == 0x7e && data[i + 1] == 0x5d)
                    {
                        rt.Add(0x7e);
                        i += 1;
                        continue;
                    }
                    rt.Add(data[i]);
                    continue;
                }
                // A second 0x7f closes the frame: it is stored and the scan stops with i on that
                // flag and Step still at 1.
                if (Step == 1 && data[i] == 0x7f)
                {
                    rt.Add(data[i]);
                    break;
                }
            }
            // The sum covers entries from index 1 up to but not including the last three, so it
            // leaves out the opening flag and the final three entries of the list as it stands
            // now. It is masked to 16 bits below, so a sum of 70000 is compared as 4464.
            int fcs = 0;
            if (rt.Count > 3)
            {
                for (int ii = 1; ii < rt.Count - 3; ii++)
                {
                    fcs += rt[ii];
                }
            }


            // If i rests on a 0x7f while Step is 1, that byte is appended and Step becomes 2. Both
            // ways of meeting a closing flag leave Step at 1, so this runs after the break inside
            // the loop as well as when the closing flag is the very last byte of the buffer.
            if (i < data.Length && Step == 1 && data[i] == 0x7f)
            {
                Step = 2;
                rt.Add(data[i]);

            }

            // Result 0 means Step reached 2 and the checksum matched, 1 means Step never reached
            // 2, and 2 means the checksum differs, which overrides 1. Result 3 means fewer than
            // four entries were collected, and then nothing is compared.
            if (rt.Count > 3) // Test for the check result is right
            {
                // The 16-bit check value is read big-endian from the third-last and second-last
                // entries of the list as it stands after the step above.
                int cks = ((int)rt[rt.Count - 3] << 8) | rt[rt.Count - 2];
                fcs &= 0xffff;
                Result = 0;
                if (Step != 2)
                {
                    Result = 1;
                }
                if (cks != fcs)
                {
                    Result = 2;
                }
            }
            else
            {
                Result = 3;
            }
            return rt.ToArray();



        }
        private int SendData(Socket cl, byte[] data)
        {
            int rt = 0;
            return rt;
        }
        /// <summary>
        /// Adds a row to list on the UI thread; type becomes the row's image index, and the call
        /// returns only after the row has been added.
        /// </summary>
        private void ShowMessage(string msg, int type = 0)
        {

            dgHandler f = delegate()
            {
                ListViewItem item = new ListViewItem();
                item.Text = msg;
                item.ImageIndex = type;
                list.Items.Add(item);
            };
            list.Invoke(f);

        }

        public ListBox infoBox;

        /// <summary>
        /// Puts msg at the top of infoBox on the UI thread, so the newest line is always first; the
        /// caller waits until that is done.
        /// </summary>
        void ShowInfo(string msg)
        {
            dgHandler d = delegate()
            {
                infoBox.Items.Insert(0, msg);
                // Removes from the bottom while the index is above 300, so at most 301 lines
                // remain: with 305 lines, indices 304 down to 301 are removed.
                for (int i = infoBox.Items.Count - 1; i > 300; i--)
                {
                    infoBox.Items.RemoveAt(i);
                }
            };
            infoBox.Invoke(d);
        }

        /// <summary>
        /// Handles one completed receive: marks the client active, copies the bytes, unframes them
        /// with GetPackage and dispatches on the mode flags and the function byte, where 0x23
        /// carries a patrol record, 0x45 an alarm and 0x22 a clock request. Replies go back on the
        /// same socket, and the next receive is posted at the end. Each receive is handled on its
        /// own, so a frame split across two receives is never joined.
        /// </summary>
        private void OnReceiveData(Socket client, byte[] dt, SocketAsyncEventArgs e) // 强烈注意，务必判断所有数据完整性
        {
            // Finds the sender in the shared clients list by socket identity; a socket that is no
            // longer in the list is not found and nothing is updated.
            for (int i = 0; i < clients.Count; i++)
            {
                if (clients[i].ClientSocket == client)
                {
                    clients[i].LastUpdate = DateTime.Now;
                   
                    break;
                }
            }
            try
            {
                string routename = "";
                // Each ShowInfo call goes through Invoke and waits for the UI thread, so every
                // step of this handler is paced by the interface.
                ShowInfo("Data arriving... at " + DateTime.Now.ToString());
                int bytesRead = e.BytesTransferred;
                #region 接收数据
                // A receive of zero bytes skips everything below, including the new receive posted
                // at the end, so that socket is not read again.
                if (bytesRead > 0)
                {
                    #region 变量定义
                    // Only the bytes of this receive are copied out, since the same 1000-byte
                    // buffer is handed back to ReceiveAsync at the end and will be overwritten.
                    byte[] mydata = new byte[bytesRead];

                    byte[] dl = new byte[bytesRead];
                    #endregion
                    ShowInfo("Received Length: " + bytesRead);

                    #region 将收到的数据拷贝一份
                    try
                    {
                        Array.Copy(dt, mydata, bytesRead);
                    }
                    catch (Exception ex)
                    {
                        pp.ShowBalloonTip(300, "", ex.Message, ToolTipIcon.Error);
                    }
                    #endregion

                    int len = 0;
                    #region 数据检查
                    ShowInfo("Checking data...");
                    // The result code is only shown in the info box and nothing below tests it;
                    // len is cleared right after, so a frame that fails the checks is still
                    // dispatched on its length.
                    dl = GetPackage(mydata, out len);
                    ShowInfo("Checked: Result=" + len);
                    #endregion
                    string receivestr = "";

                    if (mydata.Length > 0)
                    {
                        // Hex dump of the raw, still escaped bytes with spaces instead of dashes,
                        // for example 7F 01 2C, used in list rows.
                        receivestr = System.BitConverter.ToString(mydata).Replace("-", " ");
                    }

                    #region 调试数据

                    int fid = 0;
                    #endregion
                    len = 0;
                    long RouteID = 0;
                    // In this mode any frame with at least one byte is only shown as raw hex and
                    // answered with an 8-byte reply whose last six bytes are zero; the function
                    // byte is never read.
                    if (For3G && dl.Length > 0)
                    {
                        ShowInfo("Working in 3G mode...");
                        dgHandler dgf = delegate()
                        {
                            ListViewItem itm = new ListViewItem();
                            itm.Text = receivestr;
                            list.Items.Add(itm);
                            // Drops the oldest row once the count passes 2000.
                            if (list.Items.Count > 2000)
                            {
                                list.Items.RemoveAt(0);
                            }
                            if (checkBox1.Checked)
                            {
                                itm.EnsureVisible();
                            }

                        };
                        list.Invoke(dgf);

                        byte[] bd = new byte[8];
                        bd[0] = 0x49;
                        bd[1] = 0x6e;
                        client.Send(bd);
                        ShowInfo("Send ok");
                    }
                    else if (dl.Length > 6)
                    {
                        #region 数据分析
                        // Test mode acknowledges by function ID without any database access.
                        // Every function then falls through to the block below, which does
                        // nothing while NoCheck is set.
                        if (NoCheck)
                        {
                            ShowInfo("Working in test mode...");
                            dgHandler dgf = delegate()
                            {
                                ListViewItem itm = new ListViewItem();
                                itm.Text = "OK";
                                list.Items.Add(itm);
                                if (list.Items.Count > 2000)
                                {
                                    list.Items.RemoveAt(0);
                                }
                                if (checkBox1.Checked)
                                {
                                    itm.EnsureVisible();
                                }

                            };
                            list.Invoke(dgf);

                            // The function byte sits at index 3 of the unescaped frame, after the
                            // opening flag and the two device-ID bytes.
                            fid = dl[3];

                            switch (fid)
                            {
                                case 0x23:
                                    {
                                        ShowInfo("Test: Data receiving...");
                                        // The reply is two fixed bytes followed by frame bytes 24
                                        // to 29. A frame shorter than 30 bytes throws here, and
                                        // the outer catch then shows the error and posts no new
                                        // receive for this socket.
                                        byte[] a = new byte[8];
                                        a[0] = 0x49;
                                        a[1] = 0x6e;
                                        a[2] = dl[24];
                                        a[3] = dl[25];
                                        a[4] = dl[26];
                                        a[5] = dl[27];
                                        a[6] = dl[28];
                                        a[7] = dl[29];

                                        ShowInfo("Send response ok " + DateTime.Now.ToString());
                                        client.Send(a);
                                        break;
                                    }
                                case 0x45:
                                    {
                                        ShowInfo("Test: Alarm receiving...");
                                        byte[] a = new byte[8];
                                        a[0] = 0x49;
                                        a[1] = 0x6e;
                                        a[2] = dl[24];
                                        a[3] = dl[25];
                                        a[4] = dl[26];
                                        a[5] = dl[27];
                                        a[6] = dl[28];
                                        a[7] = dl[29];

                                        client.Send(a);
                                        ShowInfo("Send ok");
                                        break;
                                    }
                                case 0x22:
                                    {
                                        // Clock reply of 11 bytes: two fixed bytes, four bytes for
                                        // the year's digits, then month, day, hour, minute and
                                        // second of the server clock.
                                        byte[] dtdata = new byte[11];
                                        dtdata[0] = 0x49;
                                        dtdata[1] = 0x6e;

                                        int year = DateTime.Now.Year;
                                        // Adding 2000 to a year below 2000 keeps its text at four
                                        // digits for the four Substring calls below.
                                        if (year < 2000)
                                        {
                                            year += 2000;
                                        }
                                        string syear = year.ToString();
                                        // Each year digit is sent as its numeric value from 0 to
                                        // 9, not as a character code; with the plain month, day
                                        // and time values that follow, every byte after the first
                                        // two is below 60.
                                        dtdata[2] = byte.Parse(syear.Substring(0, 1));
                                        dtdata[3] = byte.Parse(syear.Substring(1, 1));
                                        dtdata[4] = byte.Parse(syear.Substring(2, 1));
                                        dtdata[5] = byte.Parse(syear.Substring(3, 1));

                                        dtdata[6] = (byte)DateTime.Now.Month;
                                        dtdata[7] = (byte)DateTime.Now.Day;
                                        dtdata[8] = (byte)DateTime.Now.Hour;
                                        dtdata[9] = (byte)DateTime.Now.Minute;
                                        dtdata[10] = (byte)DateTime.Now.Second;
                                        string sts = "";
                                        // The console line lists the nine value bytes in decimal,
                                        // separated by spaces.
                                        for (int i = 2; i <= 10; i++)
                                        {
                                            sts = sts + " " + dtdata[i].ToString();
                                        }
                                        Console.WriteLine(sts);
                                        client.Send(dtdata);
                                        break;
                                    }
                            }
                        }

                        // Only frames longer than 6 bytes reach this point, so this test just
                        // excludes 7-byte frames; in test mode the whole block is skipped.
                        if (dl.Length >= 8)
                        {
                            if (!NoCheck)
                            {
                                #region 读取设备ID
                                // The device ID is big-endian in frame bytes 1 and 2, so 0x01 0x2C
                                // gives 300.
                                int DeviceID = (dl[1] << 8) | dl[2];
                                ShowInfo("Device ID: " + DeviceID);

                                // RouteID is the route bound to this device, 0 when the device has
                                // no binding and -1 when the lookup failed; routename is empty in
                                // both of those cases.
                                RouteID = GetRouteID(DeviceID, out routename);
                                ShowInfo("Route: " + RouteID);


                                #endregion

                                #region 功能ID分析
                                fid = dl[3];
                                ShowInfo("Function ID:" + fid);
                                switch (fid)
                                {
                                    case 0x23:
                                        {

                                            // A patrol frame needs at least 183 unescaped bytes; a
                                            // shorter one gets a red x row in the else branch
                                            // below.
                                            if (dl.Length >= 183)
                                            {
                                                ShowInfo("Saving to cach...");
                                                // The raw bytes as received, still escaped and
                                                // including anything before the opening flag, are
                                                // stored in rcData first. If that insert fails, the
                                                // break skips decoding, the list row, the files and
                                                // any reply.
                                                int saveresult = SaveDataTorcData(DeviceID, "", "", "", 0, mydata);
                                                if (saveresult < 0)
                                                {
                                                    ShowInfo("Save data error:" + saveresult);
                                                    break;
                                                }
                                                ShowInfo("Saved");
                                                CPatrolData cp = new CPatrolData();


                                                // The payload length is the smaller of the length
                                                // byte at frame index 5 and the bytes actually
                                                // present after index 6: a length byte of 200 in a
                                                // 190-byte frame gives 184. Because the frame has at
                                                // least 183 bytes, the 174-byte test below passes
                                                // exactly when the length byte is 174 or more.
                                                byte[] tmp = new byte[Math.Min((int)dl[5], dl.Length - 6)];
                                                ShowInfo("Cach size:" + tmp.Length);
                                                Array.Copy(dl, 6, tmp, 0, tmp.Length);

                                                if (tmp.Length >= 174)
                                                {

                                                    ShowInfo("Decoding...");

                                                    // GenPatrolData fills cp from the payload. A
                                                    // negative m_Result here means the time bytes could
                                                    // not form a date; such a record is still shown and
                                                    // written to file but gets the two-byte reply below.
                                                    GenPatrolData(tmp, out cp);
                                                    ShowInfo("Decoded");
                                                    int ItemCount = 0;

                                                    #region 执行操作
                                                    // The expected item count for this spot on the
                                                    // device's route decides how many decoded items
                                                    // SaveF1DataToFile writes.
                                                    ItemCount = GetItemCount(DeviceID, cp.m_SpotCard);
                                                    if (cp.m_Result < 0)
                                                    {
                                                        ShowInfo("Error:" + cp.m_Description);
                                                    }

                                                    string ret = "";






                                                    int rtn = 0;
                                                    try
                                                    {
                                                        if (rtn < 0)
                                                        {
                                                            SaveToLogFile(mydata);
                                                        }
                                                    }
                                                    catch (Exception)
                                                    { }
                                                    #endregion
                                                    dgHandler action2 = delegate()
                                                    {
                                                        pp.ShowBalloonTip(300, "Data Receive", "Patrol Record Received", ToolTipIcon.Info);
                                                    };
                                                    action2();

                                                    if (rtn >= 0)
                                                    {
                                                        dgHandler dgf = delegate()
                                                        {
                                                            ListViewItem itm = new ListViewItem();
                                                            // The row text is R followed by the route name, or
                                                            // R0 for an unbound device; a failed lookup with
                                                            // RouteID -1 gives just R. The decoded record rides
                                                            // along in Tag.
                                                            itm.Text = "R" + (RouteID == 0 ? "0" : routename);
                                                            itm.Tag = cp;
                                                            itm.SubItems.Add(DateTime.Now.ToString());
                                                            itm.SubItems.Add(client.RemoteEndPoint.ToString());
                                                            itm.SubItems.Add(cp.m_SpotCard);
                                                            // Spot and user names are looked up from inside the
                                                            // delegate, so those two database queries run on the
                                                            // UI thread.
                                                            itm.SubItems.Add(GetSpotName(cp.m_SpotCard));
                                                            itm.SubItems.Add(cp.m_PersonCard);
                                                            itm.SubItems.Add(GetUserName(cp.m_PersonCard));
                                                            itm.SubItems.Add(cp.m_PatrolTime.ToString());
                                                            itm.SubItems.Add(receivestr);
                                                            // Blue marks an unbound device; any other RouteID,
                                                            // including -1, shows dark green.
                                                            itm.ForeColor = RouteID == 0 ? Color.Blue : Color.DarkGreen;
                                                            itm.SubItems.Add(e.BytesTransferred.ToString());
                                                            list.Items.Add(itm);
                                                            if (list.Items.Count > 2000)
                                                            {
                                                                list.Items.RemoveAt(0);
                                                            }
                                                            if (rtn < 0)
                                                            {
                                                                list.Items.Add(ret);
                                                            }
                                                            if (checkBox1.Checked)
                                                            {
                                                                itm.EnsureVisible();
                                                            }

                                                        };
                                                        list.Invoke(dgf);

                                                    }
                                                    Thread.Sleep(100);
                                                    try
                                                    {
                                                        // Appends the record and its raw payload to files in
                                                        // the startup folder. If the call throws, an empty
                                                        // receive.dat is created only when it is missing,
                                                        // and the record is written once more without the
                                                        // raw payload; when the file already exists nothing
                                                        // is retried.
                                                        SaveF1DataToFile(cp, tmp, ItemCount);
                                                    }
                                                    catch
                                                    {
                                                        if (!File.Exists(Application.StartupPath + "\\receive.dat"))
                                                        {
                                                            File.WriteAllText(Application.StartupPath + "\\receive.dat", "", Encoding.Unicode);
                                                            try
                                                            {
                                                                SaveF1DataToFile(cp, null, ItemCount);
                                                            }
                                                            catch { }
                                                        }
                                                    }

                                                    #region 应答
                                                    // Only a positive route and a decode without error
                                                    // get the 8-byte acknowledgement. Everything else,
                                                    // including a failed route lookup, gets the two-byte
                                                    // reply 0xf1 0xf2 after the reasons are shown.
                                                    if (RouteID > 0 && cp.m_Result >= 0)
                                                    {


                                                        ShowInfo("Sending Respones information...");
                                                        byte[] rsp = new byte[8];
                                                        rsp[0] = 0x49;
                                                        rsp[1] = 0x6e;
                                                        // Frame bytes 24 to 29 are payload bytes 18 to 23,
                                                        // the year-to-second bytes that GenPatrolData turns
                                                        // into the patrol time, so the device gets its own
                                                        // record time back.
                                                        rsp[2] = dl[24];
                                                        rsp[3] = dl[25];
                                                        rsp[4] = dl[26];
                                                        rsp[5] = dl[27];
                                                        rsp[6] = dl[28];
                                                        rsp[7] = dl[29];
                                                        client.Send(rsp);
                                                        ShowInfo("Sent.");
                                                    }
                                                    else
                                                    {
                                                        if (RouteID == 0)
                                                        {
                                                            ShowInfo("R0: Data received, but device " + DeviceID + " is not binded");
                                                        }

                                                        if (cp.m_Result < 0)
                                                        {
                                                            ShowInfo("Err:" + cp.m_Description);
                                                        }

                                                        client.Send(new byte[] { 0xf1, 0xf2 });
                                                    }
                                                    #endregion
                                                }
                                                else
                                                {
                                                    ShowInfo("Data error: effective length too short, length=" + tmp.Length);
                                                }
                                            }
                                            else
                                            {
                                                // NoCheck is already false inside this branch, so a
                                                // patrol frame shorter than 183 bytes always gets a
                                                // red x row with its hex dump and byte count.
                                                if (!NoCheck)
                                                {
                                                    dgHandler dgf1 = delegate()
                                                    {
                                                        ListViewItem itm = new ListViewItem();
                                                        itm.Text = "x";
                                                        itm.SubItems.Add(DateTime.Now.ToString());
                                                        itm.SubItems.Add(client.RemoteEndPoint.ToString());
                                                        itm.SubItems.Add(receivestr);
                                                        itm.ForeColor = Color.Red;
                                                        itm.SubItems.Add(e.BytesTransferred.ToString());
                                                        list.Items.Add(itm);
                                                    };
                                                    list.Invoke(dgf1);
                                                }


                                            }
                                            break;
                                        }
                                    case 0x45:
                                        {
                                            ShowInfo("Alarm...");
                                            // An alarm frame carries the person card at bytes 10
                                            // to 13, the spot card at 18 to 21 and six time bytes
                                            // at 22 to 27, so a frame of 27 bytes or fewer gets a
                                            // red x row instead.
                                            if (dl.Length > 27)
                                            {
                                                // The alarm fields are read from the unescaped
                                                // frame dl, which the length test above checks.
                                                // The shift yields an int, so a top byte of 0x80 or
                                                // higher makes the value negative. It is then
                                                // sign-extended to long and formats as 16 hex
                                                // digits.
                                                long pidper = (dl[10] << 24) | (dl[11] << 16) | (dl[12] << 8) | dl[13];
                                                string sper = pidper.ToString("x").ToUpper();
                                                // Keeping only the last eight digits undoes the sign
                                                // extension described above, so the text matches the
                                                // unsigned value: 0x80000001 first formats as
                                                // FFFFFFFF80000001 and ends as 80000001.
                                                if (sper.Length > 8)
                                                {
                                                    sper = sper.Substring(sper.Length - 8, 8);
                                                }
                                                // Shorter values are padded on the left, so 0x1A2B
                                                // becomes 00001A2B, the same eight-digit upper-case
                                                // form GenPatrolData gives card numbers.
                                                if (sper.Length < 8)
                                                {
                                                    sper = new string('0', (8 - sper.Length)) + sper;
                                                }

                                                // The spot card gets the same eight-digit formatting
                                                // from frame bytes 18 to 21.
                                                long pidspotc = (dl[18] << 24) | (dl[19] << 16) | (dl[20] << 8) | dl[21];
                                                string sspotc = pidspotc.ToString("x").ToUpper();

                                                if (sspotc.Length > 8)
                                                {
                                                    sspotc = sspotc.Substring(sspotc.Length - 8, 8);
                                                }
                                                if (sspotc.Length < 8)
                                                {
                                                    sspotc = new string('0', (8 - sspotc.Length)) + sspotc;
                                                }
                                                // The time bytes are taken as plain decimal values,
                                                // with the year as the part after 20.
                                                int year = (int)dl[22];
                                                int month = (int)dl[23];
                                                int day = (int)dl[24];
                                                int hour = (int)dl[25];
                                                int minute = (int)dl[26];
                                                int second = (int)dl[27];

                                                DateTime alarmTime;
                                                // The year byte is written in decimal after the
                                                // literal 20, so 37 reads as 2037, while a
                                                // single-digit value such as 7 gives a year like
                                                // 207. When parsing fails or the year is not after
                                                // 2000, the server's current time is used instead.
                                                bool istime = DateTime.TryParse(string.Format("20{0}-{1}-{2} {3}:{4}:{5}", year, month, day, hour, minute, second), out alarmTime);
                                                if (!istime||alarmTime.Year<=2000)
                                                {
                                                    alarmTime=DateTime.Now;
                                                }

                                                // Alarm rows use the same column order as patrol
                                                // rows, with an empty patrol-time column; the names
                                                // are again looked up on the UI thread.
                                                dgHandler f = delegate()
                                                {
                                                    ListViewItem item = new ListViewItem();
                                                    item.Text = "Warning";
                                                    item.Tag = "";
                                                    item.SubItems.Add(DateTime.Now.ToString());
                                                    item.SubItems.Add(client.RemoteEndPoint.ToString());

                                                    item.SubItems.Add(sspotc);
                                                    item.SubItems.Add(GetSpotName(sspotc));
                                                    item.SubItems.Add(sper);
                                                    item.SubItems.Add(GetUserName(sper));
                                                    item.SubItems.Add("");
                                                    item.SubItems.Add(receivestr);
                                                    item.ForeColor = Color.Red;
                                                    item.SubItems.Add(e.BytesTransferred.ToString());
                                                    list.Items.Add(item);
                                                };
                                                list.Invoke(f);
                                                string str;
                                                // The alarm is stored as an alert record holding
                                                // only the two cards and the time, whatever the
                                                // route lookup returned, 0 and -1 included. Its
                                                // return value and message are not examined, and the
                                                // 4-byte reply below is sent either way.
                                                SaveF1PatrolRecord(DeviceID, RouteID, new CPatrolData()
                                                 {
                                                     m_PersonCard = sper,
                                                     m_SpotCard = sspotc,
                                                     m_PatrolTime = alarmTime
                                                 }, out str, true);

                                                Thread.Sleep(200);
                                                byte[] ddd = new byte[4];
                                                ddd[0] = 0x49;
                                                ddd[1] = 0x6e;
                                                ddd[2] = 0x4f;
                                                ddd[3] = 0x4b;
                                                client.Send(ddd);
                                            }
                                            else
                                            {
                                                if (!NoCheck)
                                                {
                                                    dgHandler f = delegate()
                                                    {
                                                        ListViewItem item = new ListViewItem();
                                                        item.Text = "x";
                                                        item.SubItems.Add(DateTime.Now.ToString());
                                                        item.SubItems.Add(client.RemoteEndPoint.ToString());
                                                        item.SubItems.Add(receivestr);
                                                        item.ForeColor = Color.Red;
                                                        item.SubItems.Add(e.BytesTransferred.ToString());
                                                        list.Items.Add(item);
                                                    };
                                                    list.Invoke(f);
                                                }
                                            }
                                            break;
                                        }
                                    case 0x22:
                                        {
                                            // Clock request outside test mode; the reply layout is
                                            // the same 11 bytes as the test-mode branch.
                                            byte[] dtdata = new byte[11];
                                            dtdata[0] = 0x49;
                                            dtdata[1] = 0x6e;

                                            int year = DateTime.Now.Year;
                                            if (year < 2000)
                                            {
                                                year += 2000;
                                            }
                                            string syear = year.ToString();
                                            dtdata[2] = byte.Parse(syear.Substring(0, 1));
                                            dtdata[3] = byte.Parse(syear.Substring(1, 1));
                                            dtdata[4] = byte.Parse(syear.Substring(2, 1));
                                            dtdata[5] = byte.Parse(syear.Substring(3, 1));

                                            dtdata[6] = (byte)DateTime.Now.Month;
                                            dtdata[7] = (byte)DateTime.Now.Day;
                                            dtdata[8] = (byte)DateTime.Now.Hour;
                                            dtdata[9] = (byte)DateTime.Now.Minute;
                                            dtdata[10] = (byte)DateTime.Now.Second;
                                            string sts = "";
                                            for (int i = 2; i <= 10; i++)
                                            {
                                                sts = sts + " " + dtdata[i].ToString();
                                            }
                                            Console.WriteLine(sts);
                                            client.Send(dtdata);
                                            break;
                                        }
                                    // Other function bytes get no reply and no row, but the next
                                    // receive is still posted.
                                    default:
                                        {
                                            break;
                                        }
                                }
                                #endregion
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        // Frames of six bytes or fewer, including an empty result when no 0x7f was
                        // found, get a red x row unless test mode is on.
                        if (!NoCheck)
                        {
                            dgHandler dgf1 = delegate()
                            {
                                ListViewItem itm = new ListViewItem();
                                itm.Text = "x";
                                itm.SubItems.Add(DateTime.Now.ToString());
                                itm.SubItems.Add(client.RemoteEndPoint.ToString());
                                itm.SubItems.Add(receivestr);
                                itm.ForeColor = Color.Red;
                                itm.SubItems.Add(e.BytesTransferred.ToString());
                                list.Items.Add(itm);
                            };
                            list.Invoke(dgf1);
                        }
                    }
                    // The same event args go back to ReceiveAsync. When it finishes at once, the
                    // handler is called directly, which enters this method again on the same
                    // thread.
                    if (!client.ReceiveAsync(e))
                        args_Completed(client, e);
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Any exception above lands here: it is shown as a list row, and no new receive is
                // posted, so this socket is no longer read.
                ShowMessage("Error:" + ex.Message, 0);
            }
        }

        void DoTest(byte[] tmpt)
        {
        }

        #region 4数据库

        /// <summary>
        /// 保存原始数据
        /// </summary>
        /// <param name="DeviceID">设备串号</param>
        /// <param name="CardID">巡检点卡号</param>
        /// <param name="InspCard">巡检卡制定</param>
        /// <param name="Time">时间</param>
        /// <param name="isAgent">是否委托</param>
        /// <param name="data">原始数据</param>
        /// <returns>0则成功，否则为失败</returns>
        private int SaveDataTorcData(long DeviceID, string CardID, string InspCard, string Time, int isAgent, byte[] data)
        {


            // Returns 0 unless the insert itself throws, which gives -1; the error text goes to
            // the info box either way.
            int rtn = 0;
            string str = "";
            try
            {
                using (SqlConnection sqlCnn = new SqlConnection())
                {
                    sqlCnn.ConnectionString = CDatabase.CnnStr;
                    sqlCnn.Open();
                    using (SqlCommand sqlCmd = new SqlCommand())
                    {
                        sqlCmd.Connection = sqlCnn;

                        #region 新方法

                        #region 初始化
                        SqlDataAdapter sqlAdap = new SqlDataAdapter();
                        DataTable sqlTbl = new DataTable();
                        #endregion
                        try
                        {
                            // The device ID and agent flag are numbers formatted straight into the
                            // text, while the card, inspection, time and raw bytes go in as
                            // parameters, so the byte array is stored as it is.
                            str = string.Format("Insert Into rcData (DeviceID, CardID, InspCard, cTime, isAgent, rcData) Values ({0}, @card, @insp, @time, {1}, @p)", DeviceID, isAgent);

                            sqlCmd.CommandText = str;
                            sqlCmd.Parameters.AddWithValue("@card", CardID ?? "");
                            sqlCmd.Parameters.AddWithValue("@insp", InspCard ?? "");
                            sqlCmd.Parameters.AddWithValue("@time", Time ?? "");
                            sqlCmd.Parameters.AddWithValue("@p", data);
                            sqlCmd.ExecuteNonQuery();

                        }
                        catch (Exception ex)
                        {
                            rtn = -1;
                            ShowInfo("Err:" + ex.Message);
                        }
                        finally
                        {
                            sqlTbl.Clear();
                            sqlTbl.Dispose();
                            sqlAdap.Dispose();
                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                ShowInfo("Err:" + ex.Message);
            }
            return rtn;
        }

        /// <summary>
        /// 巡检点编号获取名称
        /// </summary>
        /// <param name="CardID">巡检点编号</param>
        /// <returns>成功，失败或未找到则为""</returns>
        private string GetSpotName(string CardID)
        {
            // Returns the Name of the first non-removed card with this CardID, or an empty string
            // when there is no match or anything fails, opening the connection included.
            string rt = "";

            #region 新环境
            SqlCommand sqlCmd = new SqlCommand();
            SqlDataAdapter sqlAdap = new SqlDataAdapter();
            DataTable sqlTbl = new DataTable();
            #endregion
            try
            {
                #region 新环境
                using (SqlConnection sqlCnn = new SqlConnection())
                {
                    sqlCnn.ConnectionString = CDatabase.CnnStr;
                    sqlCnn.Open();
                    sqlCmd.Connection = sqlCnn;
                    sqlCmd.CommandText = "Select Name From Cards Where CardID=@card And Removed=0";
                    sqlCmd.Parameters.AddWithValue("@card", CardID ?? "");
                    sqlAdap.SelectCommand = sqlCmd;

                    sqlAdap.Fill(sqlTbl);

                    if (sqlTbl.Rows.Count > 0)
                    {
                        rt = sqlTbl.Rows[0][0].ToString();
                    }
                    else
                    {
                        rt = "";
                    }
                }
                #endregion




            }
            catch (Exception) { }
            finally
            {
                sqlTbl.Clear();
                sqlTbl.Dispose();
                sqlAdap.Dispose();
                sqlCmd.Dispose();
            }
            return rt;
        }

        /// <summary>
        /// 用户卡号获取名字
        /// </summary>
        /// <param name="CardID">用户卡号</param>
        /// <returns>成功，失败或未找到则返回""</returns>
        private string GetUserName(string CardID)
        {
            // Returns the UserName of the first non-removed user with this card number, or an
            // empty string when there is no match or anything fails.
            string rt = "";
            #region 新环境
            SqlCommand sqlCmd = new SqlCommand();
            SqlDataAdapter sqlAdap = new SqlDataAdapter();
            DataTable sqlTbl = new DataTable();
            #endregion
            try
            {
                #region 新环境
                using (SqlConnection sqlCnn = new SqlConnection())
                {
                    sqlCnn.ConnectionString = CDatabase.CnnStr;
                    sqlCnn.Open();
                    sqlCmd.Connection = sqlCnn;
                    sqlCmd.CommandText = "Select UserName From Users Where CardID=@card And Removed=0";
                    sqlCmd.Parameters.AddWithValue("@card", CardID ?? "");
                    sqlAdap.SelectCommand = sqlCmd;

                    sqlAdap.Fill(sqlTbl);

                    if (sqlTbl.Rows.Count > 0)
                    {
                        rt = sqlTbl.Rows[0][0].ToString();
                    }
                    else
                    {
                        rt = "";
                    }
                }
                #endregion
            }
            catch (Exception) { }
            finally
            {
                sqlTbl.Clear();
                sqlTbl.Dispose();
                sqlAdap.Dispose();
                sqlCmd.Dispose();
            }
            return rt;
        }

        private void WriteReceiveLog(long DeviceID, string msg)
        {
            // Appends msg as UTF-16 text without a line break to log_ followed by the device ID
            // and .dat in the startup folder. Append mode creates the file if it is missing, and
            // ReadWrite sharing lets other handles keep it open.
            using (System.IO.FileStream fsx = new System.IO.FileStream(Application.StartupPath + "\\log_" + DeviceID + ".dat",
                                                                       System.IO.FileMode.Append,
                                                                       System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
            {
                byte[] bddt = System.Text.Encoding.Unicode.GetBytes(msg);
                fsx.Write(bddt, 0, bddt.Length);
                fsx.Flush();
                fsx.Close();
                fsx.Dispose();
            }
        }


        public void SaveToLogFile(byte[] data)
        {
            using (System.IO.FileStream fsx = new System.IO.FileStream(Application.StartupPath + "\\rd.dat",
                                                                       System.IO.FileMode.Append,
                                                                       System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
            {
                // The dump starts at byte 16, so the first 16 bytes of data are left out; bytes
                // are written as dash-separated hex, one line per call, to rd.dat.
                string s = System.BitConverter.ToString(data, 16) + "\r\n";
                byte[] b = System.Text.Encoding.ASCII.GetBytes(s);
                fsx.Write(b, 0, b.Length);
                fsx.Flush();
                fsx.Close();
                fsx.Dispose();

            }
        }


        /// <summary>
        /// 将巡检数据保存到文件
        /// </summary>
        /// <param name="d">巡检记录</param>
        /// <param name="data">原始数据</param>
        /// <param name="ItemCount">数据数</param>
        public int SaveF1DataToFile(CPatrolData d, byte[] data, int ItemCount = 0)
        {
            #region 检测数据
            int rt = -1;

            #endregion
            // Each record becomes one UTF-16 block in receive.dat: a tab-separated header of
            // patrol time, spot card, person card and the current tick count passed twice through
            // Encrypto, then one line per item with its index and value.
            RijndaelCrypto rjc = new RijndaelCrypto();
            try
            {
                using (System.IO.FileStream fsx = new System.IO.FileStream(Application.StartupPath + "\\receive.dat",
                                                                           System.IO.FileMode.Append,
                                                                           System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
                {
                    string s = d.m_PatrolTime.ToString() + "\t" + d.m_SpotCard + "\t" + d.m_PersonCard + "\t" + rjc.Encrypto(rjc.Encrypto(DateTime.Now.Ticks.ToString())) + "\r\n";
                    // Items are read by position up to ItemCount. GenPatrolData creates 15, so a
                    // larger count throws while the text is built, before anything is written; the
                    // exception is swallowed, which also skips data.bin.
                    for (int i = 0; i < ItemCount; i++)
                    {
                        s += d.m_ItemData[i].ItemNameIndex + "\t" + d.m_ItemData[i].Value.ToString() + "\r\n";
                    }
                    byte[] bddt = System.Text.Encoding.Unicode.GetBytes(s);
                    fsx.Write(bddt, 0, bddt.Length);
                    fsx.Flush();
                    fsx.Close();
                    fsx.Dispose();

                }
                #region 原始数据写入文件
                {
                    // The raw payload is appended to data.bin with no separator or length, so
                    // consecutive records run together; passing null leaves this file alone.
                    if (data != null)
                    {
                        using (System.IO.FileStream fsx = new System.IO.FileStream(Application.StartupPath + "\\data.bin",
                                                                                   System.IO.FileMode.Append,
                                                                                   System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
                        {
                            fsx.Write(data, 0, data.Length);
                            fsx.Flush();
                            fsx.Close();
                            fsx.Dispose();

                        }
                    }
                }
                #endregion
            }
            catch (Exception)
            { }
            return rt;

        }


       


        /// <summary>
        /// Save F1 data to database 
        /// </summary>
        /// <param name="DeviceID">Device ID </param>
        /// <param name="RouteID">Route ID</param>
        /// <param name="rcs">Record data information include CPatrolData</param>
        /// <param name="ret">Return information if function was fail return exception's message </param>
        /// <param name="isAlert">Is Alert record?</param>
        /// <returns>Return 0 if success, else return -1</returns>
        public int SaveF1PatrolRecordNoRepeatCheck(int DeviceID, long RouteID, CPatrolData rcs, out string ret, bool isAlert = false)
        {
            #region 初始化
            // Writes one row to rcOrigin without checking for an earlier copy of the same record.
            // The time must parse and fall after the year 2000, and a positive next ID must be
            // obtainable, although that ID is not written into the row.
            int rt = -1;
            SqlCommand sqlCmd = new SqlCommand();
            long rDataID = 0;
            DateTime ddt;
            bool isTime = false;
            bool isTimeResult = false;
            int retrytime = 0;
            SqlDataAdapter sqlAdap = new SqlDataAdapter();
            DataTable sqlTbl = new DataTable();
            #endregion
            ret = "";
            // Up to 50 attempts. loop becomes 1 on success and -1 on failure, and because the
            // condition is loop <= 0, a failed attempt, an invalid time included, is repeated
            // until the limit.
            for (int i = 0, loop = 0; i < 50 && loop <= 0; i++)
            {
                retrytime = 0;
                rt = 0;
                isTimeResult = false;
                try
                {
                    using (SqlConnection sqlCnn = new SqlConnection())
                    {
                        sqlCnn.ConnectionString = CDatabase.CnnStr;
                        sqlCnn.Open();
                        sqlCmd.Connection = sqlCnn;



                        #region 时间判断
                        // The time goes through a string round trip and must land after the year
                        // 2000; a year byte of 0 in GenPatrolData yields exactly 2000, which fails
                        // here.
                        isTime = DateTime.TryParse(rcs.m_PatrolTime.ToString(), out ddt);

                        if (isTime && ddt.Year > 2000)
                        {
                            // GetNewIDEx returns 0 when its query fails, which leads to the Origin
                            // ID Error result.
                            rDataID = (long)GetNewIDEx(sqlCnn, "rcOrigin", "OriginID");
                            if (rDataID > 0)
                            {

                                // Device, route and agent flag are concatenated as numbers and the
                                // description as a quoted literal escaped by FilterStr; the cards
                                // and the time are parameters.
                                sqlCmd.CommandText = "INSERT INTO [rcOrigin] ([CardID], [PatrolMan], [Time], [MeterID], [RouteID], isAgent, Comments) VALUES (@spot, @person, @time,"
                                    + DeviceID + "," + RouteID + "," + rcs.m_Agent + ",'" + FilterStr(rcs.m_Description??"") + "')";
                                sqlCmd.Parameters.Clear();
                                sqlCmd.Parameters.AddWithValue("@spot", rcs.m_SpotCard ?? "");
                                sqlCmd.Parameters.AddWithValue("@person", rcs.m_PersonCard ?? "");
                                sqlCmd.Parameters.AddWithValue("@time", rcs.m_PatrolTime.ToString());
                                sqlCmd.ExecuteNonQuery();


                                #region 将数据插入数据表
                                rt = 0;
                                loop = 1;
                                isTimeResult = false;

                                #endregion
                            }
                            else
                            {
                                rt = -2;
                                ret = "Origin ID Error";
                                loop = -1;
                                retrytime = -2;
                            }
                        }
                        else
                        {
                            retrytime = -2;
                            isTimeResult = true;
                            loop = -1;
                        }
                        #endregion


                    }
                }
                catch (Exception ex)
                {
                    // The exception text is kept in ret and the attempt counts as failed, so the
                    // loop tries again.
                    rt = -2;
                    ret = ex.Message;
                    loop = -1;
                }
                finally
                {
                    sqlCmd.Dispose();
                }
            }
            // Return values: 0 after a successful insert, -2 for an ID or database failure with
            // ret set to the cause, and -1 when the last attempt rejected the time, since
            // retrytime -2 plus 1 gives -1.
            if (isTimeResult)
            {
                rt = retrytime + 1;
            }
            return rt;
        }


        /// <summary>
        /// 将巡检记录保存到数据库
        /// </summary>
        /// <param name="DeviceID">巡检设备ID</param>
        /// <param name="RouteID">线路ID</param>
        /// <param name="rcs">巡检数据</param>
        /// <param name="ret">成功则为""，否则为处理的错误或异常</param>
        /// <param name="isAlert">是否为报警数据</param>
        /// <returns>成功则返回0，其它为失败或错误</returns>
        public int SaveF1PatrolRecord(int DeviceID, long RouteID, CPatrolData rcs, out string ret, bool isAlert = false)
        {
            #region 初始化
            // Stores one patrol or alarm record unless Origin already holds one with the same spot
            // card, time and device. It inserts the Origin row under a freshly computed ID, then
            // for non-alarm records one OriginData row per expected item, and finally one
            // ReceiveEvent row; the return codes match SaveF1PatrolRecordNoRepeatCheck, with a
            // duplicate also counting as 0.
            int rt = -1;
            SqlCommand sqlCmd = new SqlCommand();
            CItemData[] ids;
            long rDataID = 0;
            DateTime ddt;
            bool isTime = false;
            bool isTimeResult = false;
            int retrytime = 0;

            #region 安全环境
            SqlDataAdapter sqlAdap = new SqlDataAdapter();
            DataTable sqlTbl = new DataTable();
            #endregion
            #endregion

            ret = "";
            // Same retry rule as the method above: up to 50 attempts, and any failure, an invalid
            // time included, sets loop to -1 and is attempted again.
            for (int i = 0, loop = 0; i < 50 && loop <= 0; i++)
            {
                retrytime = 0;
                rt = 0;
                isTimeResult = false;
                try
                {
                    #region 安全环境
                    using (SqlConnection sqlCnn = new SqlConnection())
                    {
                        sqlCnn.ConnectionString = CDatabase.CnnStr;
                        sqlCnn.Open();
                        sqlCmd.Connection = sqlCnn;
                        #endregion

                        int ItemCount = 0;


                        #region 时间判断
                        // The time must parse back from its text and fall after the year 2000;
                        // otherwise nothing is queried and the final result becomes -1.
                        isTime = DateTime.TryParse(rcs.m_PatrolTime.ToString(), out ddt);

                        if (isTime && ddt.Year > 2000)
                        {
                            #region Origin是否不存在
                            sqlCmd.Parameters.Clear();
                            sqlCmd.Parameters.AddWithValue("@spot", rcs.m_SpotCard ?? "");
                            sqlCmd.Parameters.AddWithValue("@person", rcs.m_PersonCard ?? "");
                            sqlCmd.Parameters.AddWithValue("@ptime", ddt.ToString());
                            sqlCmd.Parameters.AddWithValue("@time", rcs.m_PatrolTime.ToString());
                            // All four parameters are bound here because the Origin insert below
                            // reuses this command and its parameters; the duplicate query itself
                            // uses only @spot and @ptime, with the device ID concatenated as a
                            // number.
                            sqlCmd.CommandText = "Select OriginID From Origin Where CardID=@spot And [Time]=@ptime And MeterID=" + DeviceID;
                            sqlAdap.SelectCommand = sqlCmd;
                            sqlAdap.Fill(sqlTbl);
                            #endregion
                            if (sqlTbl.Rows.Count == 0)
                            {

                                // The next Origin ID is the current highest plus one, read on this
                                // same connection; 0 means the read failed.
                                rDataID = GetNewIDEx(sqlCnn, "Origin", "OriginID");
                                if (rDataID > 0)
                                {

                                    sqlCmd.CommandText = "INSERT INTO [Origin] ([OriginID], [CardID], [PatrolMan], [Time], [MeterID], [RouteID], isAgent, Comments) VALUES ("
                                        + rDataID + ",@spot,@person,@time," + DeviceID + "," + RouteID + "," + rcs.m_Agent + ",'" + FilterStr(rcs.m_Description??"") + "')";
                                    sqlCmd.ExecuteNonQuery();
                                    // The event ID is taken after the Origin insert, also as the
                                    // current highest plus one.
                                    long rEventID = GetNewIDEx(sqlCnn, "ReceiveEvent", "ReceiveID");
                                    if (!isAlert)
                                    {
                                        #region 计算条数
                                        // GetItemCount opens its own connection. Its count, not
                                        // the length of m_ItemData, decides how many item rows are
                                        // written, so a count above the decoded items throws and
                                        // the attempt counts as failed.
                                        ItemCount = GetItemCount(DeviceID, rcs.m_SpotCard);
                                        #endregion

                                        #region 保存数据到OriginData
                                        ids = rcs.m_ItemData.ToArray();
                                        for (int j = 0; j < ItemCount; j++)
                                        {
                                            // Item index and value are concatenated into the text,
                                            // so the value appears in its default string form.
                                            sqlCmd.CommandText = "INSERT INTO [OriginData] ([OriginID],[ItemID],[PatrolData]) VALUES ("
                                                                + rDataID + "," + ids[j].ItemNameIndex + "," + ids[j].Value + ")";
                                            sqlCmd.ExecuteNonQuery();
                                        }
                                        #endregion

                                        #region 添加到事件表
                                        // Regular records get an event row without EventType,
                                        // while alarm records set EventType 1; the receive time is
                                        // the server clock formatted as text.
                                        sqlCmd.CommandText = string.Format("Insert Into ReceiveEvent (ReceiveID, ReceiveTime, OriginID, DeviceID) Values ({0}, '{1}', {2}, {3})", rEventID, DateTime.Now.ToString(), rDataID, DeviceID);
                                        #endregion
                                    }
                                    else
                                    {

                                        #region 添加到事件表
                                        sqlCmd.CommandText = string.Format("Insert Into ReceiveEvent (ReceiveID, ReceiveTime, OriginID, DeviceID, EventType) Values ({0}, '{1}', {2}, {3}, {4})", rEventID, DateTime.Now.ToString(), rDataID, DeviceID, 1);
                                        #endregion
                                    }
                                    // One execution runs whichever event insert was chosen above,
                                    // so the Origin row, the item rows and the event row are
                                    // written in that order.
                                    sqlCmd.ExecuteNonQuery();

                                    #region 将数据插入数据表
                                    rt = 0;
                                    loop = 1;
                                    isTimeResult = false;

                                    #endregion
                                }
                                else
                                {
                                    rt = -2;
                                    ret = "Origin ID Error";
                                    loop = -1;
                                    retrytime = -2;
                                }
                            }
                            else
                            {
                                // A matching Origin row means the record is already stored; that
                                // is reported as success with nothing inserted.
                                rt = 0;
                                loop = 1;
                            }
                        }
                        else
                        {
                            retrytime = -2;
                            isTimeResult = true;
                            loop = -1;
                        }
                        #endregion


                    }
                }
                catch (Exception ex)
                {
                    rt = -2;
                    ret = ex.Message;
                    loop = -1;
                }
                finally
                {
                    sqlCmd.Dispose();
                }
            }
            // A time rejected on the last attempt gives -1; every other path keeps rt as set
            // inside the loop.
            if (isTimeResult)
            {
                rt = retrytime + 1;
            }
            return rt;

        }
        /// <summary>
        /// 过滤字符串中的非法字符
        /// </summary>
        /// <param name="str">原字符串</param>
        /// <returns>过滤后字符串</returns>
        private string FilterStr(string str)
        {
            // Doubles every single quote so the text can sit inside a quoted SQL literal; for
            // example it's becomes it''s.
            return str.Replace("'", "''");
        }

        /// <summary>
        /// 根据设备串号获取线路序号
        /// </summary>
        /// <param name="DeviceID">设备串号</param>
        /// <returns>成功，则线路序号，否则为-1</returns>
        private long GetRouteID(long DeviceID, out string RouteName)
        {
            // Reads the route bound to a device through the Meters and Route tables.
            SqlCommand sqlCmd = new SqlCommand();
            SqlDataAdapter sqlAdap = new SqlDataAdapter();
            DataTable sqlTbl = new DataTable();
            long rt = 0;
            try
            {
                #region 安全环境
                using (SqlConnection sqlCnn = new SqlConnection())
                {
                    sqlCnn.ConnectionString = CDatabase.CnnStr;
                    sqlCnn.Open();
                    sqlCmd.Connection = sqlCnn;
                    // The device ID is concatenated into the query as a number; only the first
                    // matching row is used.
                    sqlCmd.CommandText = "select Meters.MeterID,Meters.RouteID,Route.Name  from Meters inner join Route on Meters.RouteID=Route.RouteID Where Meters.MeterID=" + DeviceID;
                    sqlAdap.SelectCommand = sqlCmd;

                    sqlAdap.Fill(sqlTbl);
                    #endregion
                    if (sqlTbl.Rows.Count > 0)
                    {
                        // Found: the route's ID and name. No row gives 0 and an empty name.
                        rt = long.Parse(sqlTbl.Rows[0]["RouteID"].ToString());
                        RouteName = sqlTbl.Rows[0]["Name"].ToString();
                    }
                    else
                    {
                        rt = 0;
                        RouteName = "";
                    }


                }
            }
            catch (Exception)
            {
                // Any failure, including a connection that cannot open, gives -1 and an empty
                // name.
                rt = -1;
                RouteName = "";
            }
            finally
            {
                sqlTbl.Clear();
                sqlTbl.Dispose();
                sqlAdap.Dispose();
                sqlCmd.Dispose();

            }


            return rt;

        }

        /// <summary>
        /// 获取下一个序列ID
        /// </summary>
        /// <param name="cnn">数据库连接</param>
        /// <param name="TableName">表名</param>
        /// <param name="FieldName">字段名</param>
        /// <returns>成功则返回ID值，否则为-1</returns>
        private long GetNewIDEx(SqlConnection cnn, string TableName, string FieldName)
        {
            // Reads the column sorted descending and adds one to the first value: a highest value
            // of 41 gives 42, an empty table gives 1, and a failed query gives -1 plus 1, which is
            // 0. That is why callers test for a positive ID. It runs on the caller's connection
            // and leaves it open.
            SqlCommand sqlCmd = new SqlCommand();
            SqlDataAdapter sqlAdap = new SqlDataAdapter();

            DataTable sqlTbl = new DataTable();
            long rtn = 0;
            try
            {
                sqlCmd.Connection = cnn;
                // Table and field names are formatted into the text inside brackets rather than
                // passed as parameters.
                sqlCmd.CommandText = string.Format("Select [{0}] From [{1}] Order by [{2}] DESC", FieldName, TableName, FieldName);
                sqlAdap.SelectCommand = sqlCmd;
                sqlAdap.Fill(sqlTbl);
                if (sqlTbl.Rows.Count > 0)
                {
                    rtn = long.Parse(sqlTbl.Rows[0][FieldName].ToString());
                }
                else
                {
                    rtn = 0;
                }
            }
            catch (Exception)
            {
                rtn = -1;
            }
            finally
            {
                sqlTbl.Clear();
                sqlTbl.Dispose();
                sqlAdap.Dispose();

                sqlCmd.Dispose();
            }

            return rtn += (long)1;
        }


        /// <summary>
        /// 将原始数据转换为CPatrolData对象
        /// </summary>
        /// <param name="Data">原始数据</param>
        /// <param name="pd">CPatrolData的对象</param>
        public void GenPatrolData(byte[] Data, out CPatrolData pd)
        {
            // Decodes a payload of at least 174 bytes: bytes 0 and 1 hold a verification word, 2
            // and 3 a fallback person number, 6 to 9 the person card, 14 to 17 the spot card, 18
            // to 23 the patrol time, and fifteen 10-byte item records start at offset 24.
            int i = 0;
            uint ui = 0;
            pd = new CPatrolData();
            // With a null or short payload only m_Result -1 and m_Description are set, and the
            // cards, time and items stay unassigned.
            if (Data == null || Data.Length < 174)
            {
                pd.m_Result = -1;
                pd.m_Description = "Data contains error";
                return;
            }
            #region 验证位
            // Any non-zero verification word sets the fingerprint flag, and m_Agent takes bit 1 of
            // it, so 0x0003 gives 2 and 0x0001 gives 0. A zero word leaves m_Agent unassigned.
            i = (Data[0] << 8) + Data[1];
            if (i != 0)
            {
                pd.m_isFingerCheck = true;
                pd.m_Agent = (i & 0x02);
            }
            else
            {
                pd.m_isFingerCheck = false;
            }

            #endregion
            #region "巡检卡卡号"的转换

            string strs = "";


            // Bytes 14 to 17 are read big-endian and formatted as eight upper-case hex digits, so
            // 00 12 AB 34 gives 0012AB34.
            ui = (uint)(Data[14] << 24 | Data[15] << 16 | Data[16] << 8 | Data[17]);
            strs = Convert.ToString(ui, 16);
            if (strs.Length < 8)
            {
                strs = new string('0', 8 - strs.Length) + strs;
            }
            pd.m_SpotCard = strs.ToUpper();
            #endregion

            #region 人员卡的格式化
            strs = "";
            // With bytes 6 to 9 all zero, the 16-bit value in bytes 2 and 3 is used instead, so 12
            // 34 gives 00001234.
            ui = (uint)(Data[6] << 24 | Data[7] << 16 | Data[8] << 8 | Data[9]);
            if (ui == 0)//人员卡类型为0时，返回线路地址至人员卡号低16位
            {
                ui = (uint)(Data[2] << 8 | Data[3]);
            }
            strs = Convert.ToString(ui, 16);
            if (strs.Length < 8)
            {
                strs = new string('0', 8 - strs.Length) + strs;
            }
            pd.m_PersonCard = strs.ToUpper();
            #endregion

            #region 巡检时间
            int iYear = 0;
            int iMonth = 0;
            int iDay = 0;
            int iHour = 0;
            int iMin = 0;
            int iSec = 0;
            int oriyear = 0;
            int orimonth = 0;
            int oriDay = 0;
            int orihours = 0;
            int orimin = 0;
            int orisec = 0;

            // The year is stored as an offset from 2000, so a byte of 37 means 2037.
            iYear = Data[18];
            #region 时间计算
            iYear += 2000;
            oriyear = iYear;
            iMonth = Data[19];
            orimonth = iMonth;
            // Fields outside their range are replaced rather than rejected, for example hour 30
            // becomes 0. Month 0, day 0 and a day past the end of its month are not replaced, so
            // those make the DateTime constructor below throw.
            if (iMonth < 0 || iMonth > 12)
            {
                iMonth = 1;
            }
            iDay = Data[20];
            oriDay = iDay;
            if (iDay < 0 || iDay > 31)
                iDay = 1;
            iHour = Data[21];
            orihours = iHour;
            if (iHour < 0 || iHour > 23)
                iHour = 0;
            iMin = Data[22];
            orimin = iMin;
            if (iMin < 0 || iMin > 59)
                iMin = 0;
            iSec = Data[23];
            orisec = iSec;
            if (iSec < 0 || iSec > 59)
                iSec = 0;
            #endregion
            DateTime tmm ;
            try
            {
                tmm = new DateTime(iYear, iMonth, iDay, iHour, iMin, iSec) ;
                pd.m_PatrolTime = tmm;
            }
            catch (Exception)
            {
                // When no date can be formed, the current time is used, the original fields are
                // kept in m_Description, m_Result is -2, and the method returns before any items
                // are decoded.
                pd.m_PatrolTime = DateTime.Now;
                pd.m_Description = "Patrol time is error, the origin date is:" + oriyear.ToString() + "-" + orimonth.ToString() + "-" + oriDay.ToString()
                    + " " + orihours.ToString() + ":" + orimin.ToString() + ":" + orisec.ToString();
                pd.m_Result = -2;
                return;
            }

            #endregion



int a = 0;
		double c = 0;
		int decL = 0;
		bool f = false;
		int idx = 0;
		// Create list
		pd.m_ItemData=new System.Collections.Generic.List<CItemData>();
		 // Fifteen records at offsets 24, 34 and so on up to 164; every record gets an entry, even
		 // one that is all zero.
		 for (int ib = 24;ib<174;ib+=10)
		{
			pd.m_ItemData.Add(new CItemData());
			// A non-zero first word marks a logical item, whose value is byte 4 alone; bytes 2 and
			// 3 give the item index in both cases.
			a = (Data[ib] << 8) + Data[ib + 1];
			if (a > 0) f = true; else f = false;
			pd.m_ItemData[idx].isLogicItem=f;

			a = (Data[ib + 2] << 8) + Data[ib + 3];
			pd.m_ItemData[idx].ItemNameIndex=a;




			if (f)
			{
                pd.m_ItemData[idx].Value = Data[ib + 4];
			}
			else
			{
				// Numeric items: bytes 4 to 7 are a signed big-endian integer part, since a top
				// byte of 0x80 or more makes the shifted int negative, and bytes 8 and 9 are the
				// fraction.
				a = (Data[ib + 4] << 24) + (Data[ib + 5] << 16) + (Data[ib + 6] << 8) + Data[ib + 7];
				c = (Data[ib + 8] << 8) + Data[ib + 9];
				// Every case sets decL to 10000, so however many digits the fraction has, it is
				// read as ten-thousandths.
				switch (c.ToString().Length)
				{
					case 0:
						decL = 10000;
						break;
					case 1:
						decL = 10000;
						break;
					case 2:
						decL = 10000;
						break;
					case 3:
						decL = 10000;
						break;
					case 4:
						decL = 10000;
						break;
					default:
						decL = 10000;
						break;
				}
                c = c / decL;
				// The fraction is added for a non-negative integer part and subtracted for a
				// negative one: 12 with 2500 gives 12.25, and -3 with 5000 gives -3.5.
				if (a >= 0) c = c + a; else c = a - c;
                pd.m_ItemData[idx].Value = c;
			}
			idx++;

		}
		return;
        }


        /// <summary>
        /// 获取巡检点应巡数据项数
        /// </summary>
        /// <param name="DeviceID">设备串号（巡检手持器编号）</param>
        /// <param name="SpotCard">巡检点卡号</param>
        /// <returns>成功则返回数据项条数，即应巡数据项数，否则为0</returns>
        private int GetItemCount(int DeviceID, string SpotCard)
        {
            // Counts the check items on the route bound to DeviceID at the location whose
            // non-removed card is SpotCard; no matching group, a blank count or any error gives 0.
            int rtn = 0;
            
            
            #region 新环境
            SqlCommand sqlCmd = new SqlCommand();
            SqlDataAdapter sqlAdap = new SqlDataAdapter();
            DataTable sqlTbl = new DataTable();
            #endregion
            try
            {
                #region 新环境
                using (SqlConnection sqlCnn = new SqlConnection())
                {
                    sqlCnn.ConnectionString = CDatabase.CnnStr;
                    sqlCnn.Open();
                    sqlCmd.Connection = sqlCnn;

                    DataRow rdr;
                    // Rows are grouped by location, route, card and meter, and the device and card
                    // filters sit in HAVING; only the count of the first group returned is used.
                    sqlCmd.CommandText = String.Format("SELECT COUNT(RouteCheckItem.ItemID) AS ItemCount FROM RouteCheckItem INNER JOIN Meters ON RouteCheckItem.RouteID = Meters.RouteID LEFT OUTER JOIN (SELECT ID, CardID FROM Cards WHERE (Removed = 0)) AS a ON RouteCheckItem.LocusID = a.ID GROUP BY RouteCheckItem.LocusID, RouteCheckItem.RouteID, a.CardID, Meters.MeterID HAVING (Meters.MeterID = {0}) and a.cardid=@spot", DeviceID);
                    sqlCmd.Parameters.AddWithValue("@spot", SpotCard ?? "");
                    sqlAdap.SelectCommand = sqlCmd;

                    sqlAdap.Fill( sqlTbl);

                    if (sqlTbl.Rows.Count > 0)
                    {
                        rdr = sqlTbl.Rows[0];
                        if (rdr[0].ToString().Length == 0)
                        {
                            rtn = 0;
                        }
                        else
                        {
                            rtn = int.Parse(rdr[0].ToString());
                        }

                    }
                    else
                    {
                        rtn = 0;
                    }
                }
                #endregion

            }
            catch (Exception ex)
            {
                // MessageBox.Show blocks the calling thread until the box is closed, so in the
                // receive path this client's handling waits for the user.
                MessageBox.Show(ex.Message);
                rtn = 0;
            }
            finally
            {
                sqlTbl.Clear();
                sqlTbl.Dispose();
                sqlAdap.Dispose();
                sqlCmd.Dispose();
            }
            return rtn;
        }
        #endregion


        /// <summary>
        /// When set, OnReceiveData only shows each frame as hex and acknowledges it, without
        /// reading the function byte or touching the database.
        /// </summary>
        public bool For3G = false;
        void UnPackage(byte[] data)
        {

        }
        byte[] Package(int Target, byte FID, byte[] data)
        {
            byte[] rt = new byte[10];
            List<byte> inner = new List<byte>();
            inner.Add(0x7f);
            byte[] tgt = ToByteArray((Int16)Target);
            inner.Add(tgt[0]);
            inner.Add(tgt[1]);
            inner.Add(FID);

            return rt;
        }
        /// <summary>
        /// Places the arrays back to back between two 0x7f flags in a buffer of len + 2 bytes, so
        /// len must be at least their total length; arrays of 3 and 2 bytes with len 5 give 7
        /// bytes. No escaping is applied, so the inner bytes are copied as they are.
        /// </summary>
        byte[] CombineBytes(int len, params byte[][] bytes)
        {
            byte[] result = new byte[len + 2];
            int offset = 1;
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i].CopyTo(result, offset);
                offset += bytes[i].Length;
            }
            result[0] = 0x7f;
            result[len + 1] = 0x7f;
            return result;
        }
        byte[] ToByteArray(string str)
        {
            // Gives the same bytes as GetStringBytes.
            return GetStringBytes(str);
        }
        /// <summary>
        /// Fits the text's bytes into exactly FixLen bytes: longer input is cut to its first FixLen
        /// bytes, and shorter input is padded with FillWithChar after it or before it. With AB,
        /// FixLen 4 and fill 0, padding after gives 41 42 30 30 and padding before gives 30 30 41
        /// 42.
        /// </summary>
        byte[] ToByteArray(string str, int FixLen, char FillWithChar, bool AppendToTail)
        {
            byte[] dt = GetStringBytes(str);
            byte[] rt = new byte[FixLen];

            if (dt.Length >= FixLen)
            {
                Array.Copy(dt, 0, rt, 0, FixLen);
            }
            else
            {
                if (AppendToTail)
                {
                    dt.CopyTo(rt, 0);
                    for (int i = dt.Length; i < FixLen; i++)
                    {
                        // The fill character is cast to a byte, so only its low 8 bits are used.
                        rt[i] = (byte)FillWithChar;
                    }
                }
                else
                {
                    Array.Copy(dt, 0, rt, FixLen - dt.Length, dt.Length);
                    for (int i = 0; i < FixLen - dt.Length; i++)
                    {
                        rt[i] = (byte)FillWithChar;
                    }
                }
            }
            return rt;
        }

        /// <summary>
        /// Encodes the text as UTF-16 little-endian and drops every zero byte, so ASCII text comes
        /// out as one byte per character: A gives 41 00 and then 41. A character whose code
        /// contains a zero byte loses that byte.
        /// </summary>
        byte[] GetStringBytes(string s)
        {
            List<byte> lst = new List<byte>();
            byte[] data;
            data = System.Text.Encoding.Unicode.GetBytes(s);
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] != 0)
                {
                    lst.Add(data[i]);
                }
            }
            return lst.ToArray();
        }
        /// <summary>
        /// Reverses the order BitConverter gives, so on a little-endian machine 0x0102 becomes 01
        /// 02, most significant byte first.
        /// </summary>
        byte[] ToByteArray(Int16 value)
        {
            byte[] mid = BitConverter.GetBytes(value);
            byte[] rt = new byte[2];
            for (int i = 0; i < 2; i++)
            {
                rt[1 - i] = mid[i];
            }
            return rt;
        }
        byte[] ToByteArray(Int32 value)
        {
            // Same reversal for 32 bits: 0x01020304 becomes 01 02 03 04 on a little-endian
            // machine.
            byte[] mid = BitConverter.GetBytes(value);
            return new byte[] { mid[3], mid[2], mid[1], mid[0] };
        }
        byte[] ToByteArray(byte value)
        {
            return new byte[] { value };
        }

        /// <summary>
        /// Begin/EndReceive callback that reads into the shared data field instead of a per-socket
        /// buffer; ListenClient posts its receives through SocketAsyncEventArgs and does not start
        /// this path.
        /// </summary>
        protected void ReceiveEnd(IAsyncResult ar)
        {
            Socket client = (Socket)ar.AsyncState;
            int count = client.EndReceive(ar);
            // The dump covers the whole buffer, not just the count bytes read, so bytes past count
            // are whatever an earlier receive left there, zero at first.
            string receivestr = DateTime.Now.ToString() + "    " + System.BitConverter.ToString(data);
            dgHandler a = delegate()
            {
                list.Items.Add(receivestr);
            };
            list.Invoke(a);

            // A receive that starts 7f 7f is answered with those two bytes; anything else is
            // answered with five fixed bytes followed by the buffer.
            if (data[0] == 0x7f && data[1] == 0x7f)
            {
                client.Send(new byte[] { 0x7f, 0x7f });
            }
            else
            {
                List<byte> result = new List<byte>();
                result.Add(0x52);
                result.Add(0x45);
                result.Add(0x50);
                result.Add(0x4C);
                result.Add(0x59);
                // The entire 1000-byte buffer is appended, so every such reply is 1005 bytes long
                // whatever was received.
                foreach (byte b in data)
                {
                    result.Add(b);
                }
                client.Send(result.ToArray());
            }
            // The next receive reuses the same field and callback and passes the socket as the
            // state object.
            client.BeginReceive(data, 0, data.Length, SocketFlags.None, new AsyncCallback(ReceiveEnd), client);
        }
    }
}
