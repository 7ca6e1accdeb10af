using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;
using static CardReader.Tests.Reflect;

namespace CardReader.Tests
{
    /// <summary>
    /// The reader window against the VDevice stand-in. The serial check always refuses, so the jobs
    /// start where the read chain stands once it has passed: reader selected, ID, type and route known.
    /// </summary>
    public class Communication6500FTests : IDisposable
    {
        /// <summary>
        /// Reader ID written into each state file and into _DeviceID; Origin.MeterID is checked
        /// against 258.
        /// </summary>
        const uint ID = 258;
        /// <summary>
        /// New names per instance, so no test sees another's reader state or export.
        /// </summary>
        readonly string state = Path.Combine(Path.GetTempPath(), "vdevice-" + Guid.NewGuid().ToString("N") + ".xml");
        readonly string exported = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".txt");
        readonly List<string> boxes = new List<string>();
        /// <summary>
        /// Exceptions raised on the UI thread, shown in Pump's failure message.
        /// </summary>
        readonly List<Exception> errors = new List<Exception>();
        /// <summary>
        /// Not started until Open has shown the window.
        /// </summary>
        readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };
        readonly string cnn = TestDb.Fresh();
        /// <summary>
        /// Result given to message boxes: OK unless a test needs Yes to confirm or No to decline
        /// opening the export.
        /// </summary>
        DialogResult answer = DialogResult.OK;
        Communication6500F w;

        public Communication6500FTests()
        {
            // The clear succeeds for user 1; the refusal test switches to user 2.
            UserInfo.UserID = 1;
            UserInfo.UserRight = new Rights();
            Environment.SetEnvironmentVariable("VDEVICE_STATE", state);
            // Exceptions thrown by handlers on the message loop are collected in errors.
            Application.ThreadException += OnError;
            // Message boxes are answered and their texts kept; a ChooseRoute dialog gets route 1 and a serial; a file
            // dialog gets the name in exported.
            closer.Tick += (s, e) =>
            {
                // Every open form is checked, not only modal ones; the list is copied because
                // answering a box closes it.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null) { boxes.Add((string)text.GetValue(f)); f.DialogResult = answer; }
                    SaveAs(f, exported);
                    // Checked for Visible and None, so a chooser already answered is not clicked
                    // again on a later tick.
                    if (f is ChooseRoute && f.Visible && f.DialogResult == DialogResult.None)
                    {
                        DevComponents.AdvTree.AdvTree tree = Reflect.Get<DevComponents.AdvTree.AdvTree>(f, "advTree1");
                        tree.SelectedNode = tree.Nodes[0].Nodes[0];
                        Reflect.Get<TextBox>(f, "textBox1").Text = "SN-0001";
                        Call(f, "button1_Click", null, EventArgs.Empty);
                    }
                }
            };
        }

        void OnError(object sender, ThreadExceptionEventArgs e) { errors.Add(e.Exception); }

        public void Dispose()
        {
            // ThreadException is static, so the handler is removed; otherwise this instance would
            // stay reachable and collect errors from later tests.
            Application.ThreadException -= OnError;
            closer.Dispose();
            if (w != null) w.Dispose();
            File.Delete(state);
            File.Delete(exported);
        }

        /// <summary>
        /// Reads a private member of the window by name.
        /// </summary>
        T Get<T>(string name) { return Reflect.Get<T>(w, name); }

        void Sql(string sql, params object[] values) { TestDb.Exec(cnn, sql, values); }

        int Count(string sql) { return TestDb.Count(cnn, sql); }

        /// <summary>
        /// Spins the loop every 5 ms until done holds or 20 seconds pass; on failure the message
        /// lists the UI exceptions and the message texts seen so far.
        /// </summary>
        void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(5); }
            Assert.True(done(), "the exchange did not finish " + string.Join("; ", errors.Select(x => x.Message).Concat(boxes)));
        }

        XElement Reader() { return XDocument.Load(state).Root.Element("Reader"); }

        /// <summary>
        /// Exceptions holds route exception IDs separated by spaces, such as "7 8".
        /// </summary>
        static string Record(string user, string spot, string time, string exceptions = "")
        {
            return "<Record User='" + user + "' Spot='" + spot + "' Time='" + time + "' Exceptions='" + exceptions + "'/>";
        }

        void Open(G.DEVICE_TYPE type, string content = "", int pageSize = 1)
        {
            // The type goes in as its number; the pages test passes PageSize 2 for its three
            // records.
            File.WriteAllText(state, "<VDevice><Reader ID='" + ID + "' Type='" + (uint)type + "' Version='1.5' PageSize='" + pageSize + "'>" + content + "</Reader></VDevice>");
            w = new Communication6500F();
            w.Show();
            // closer starts only once the window is up.
            closer.Start();
            Application.DoEvents();
        }

        // What the read chain holds after the serial check: the reader opened, its ID and type, the route.
        void PastSerialCheck(G.DEVICE_TYPE type)
        {
            Assert.True(Get<VDevice>("vdevice").DeviceSelect(0));
            w.GetType().GetField("_DeviceID", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(w, ID);
            w.GetType().GetField("_DeviceType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(w, (uint)type);
            // Route 1 is the one SeedRoute creates.
            w.GetType().GetField("_RouteID", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(w, 1UL);
            UserInfo.DeviceType = type;
            Call(w, "InitDataTable", type);
            // label7 shows the route name; "Route A" is also the name the upload and photo tests
            // expect.
            Get<Label>("label7").Text = "Route A";
        }

        void ReadRecords()
        {
            Call(w, "GetRouteExceptions", 1UL);
            Call(w, "LoadFingerUsers", ID);
            XDevice xdd = Get<XDevice>("xdd");
            Call(w, "WritePort", xdd.GetRecordCount(ID), xdd.lastCmd);
        }

        /// <summary>
        /// btnUpload_Click acts on the selected tab, so the tab is chosen before the click.
        /// </summary>
        void Select(string tab)
        {
            DevComponents.DotNetBar.TabControl tc = Get<DevComponents.DotNetBar.TabControl>("tabControl1");
            tc.SelectedTabIndex = tc.Tabs.IndexOf(Get<DevComponents.DotNetBar.TabItem>(tab));
        }

        void SeedRoute()
        {
            // Route 1 with two spot cards and two inspectors; route exceptions 7 and 8 point at
            // exceptions 1 "Broken" and 2 "Dirty".
            Sql("INSERT INTO Route (RouteID, Name, ParentID) VALUES (@p0, @p1, @p2)", 1, "Route A", 0);
            Sql("INSERT INTO Cards (ID, CardID, Name, Type, Removed) VALUES (@p0, @p1, @p2, 1, 0)", 2, "00A1B2C3", "Gate");
            Sql("INSERT INTO Cards (ID, CardID, Name, Type, Removed) VALUES (@p0, @p1, @p2, 1, 0)", 3, "00A1B2C4", "Store");
            Sql("INSERT INTO Users (UserID, UserName, CardID, Removed) VALUES (@p0, @p1, @p2, 0)", 2, "Bob", "12345678");
            Sql("INSERT INTO Users (UserID, UserName, CardID, Removed) VALUES (@p0, @p1, @p2, 0)", 3, "Ann", "0000ABCD");
            Sql("INSERT INTO ExceptionTable (InnerID, ExceptionID, ExceptionName) VALUES (@p0, @p0, @p1)", 1, "Broken");
            Sql("INSERT INTO ExceptionTable (InnerID, ExceptionID, ExceptionName) VALUES (@p0, @p0, @p1)", 2, "Dirty");
            Sql("INSERT INTO RouteExceptions (RouteExceptionID, RouteID, ExceptionID, Orders) VALUES (@p0, 1, @p1, @p0)", 7, 1);
            Sql("INSERT INTO RouteExceptions (RouteExceptionID, RouteID, ExceptionID, Orders) VALUES (@p0, 1, @p1, @p0)", 8, 2);
        }

        [Fact]
        public void RecordPagesBecomeGridRowsAndAreSavedIntoOrigin()
        {
            SeedRoute();
            Open(G.DEVICE_TYPE.Z6500, Record("12345678", "00A1B2C3", "2024-03-05 08:09:10", "7 8")
                + Record("12345678", "00A1B2C4", "2024-03-05 08:19:10") + Record("99999999", "00000001", "2024-03-05 08:29:10"), 2);
            PastSerialCheck(G.DEVICE_TYPE.Z6500);
            ReadRecords();
            // Done once all three rows are in and saving has finished.
            Pump(() => Get<DataGridView>("dataGridViewX1").Rows.Count == 3 && !Get<bool>("isSaving"));

            DataGridViewRow r = Get<DataGridView>("dataGridViewX1").Rows[0];
            // The record's exceptions 7 and 8 appear by name, joined with a line break.
            Assert.Equal(new object[] { 1, "00A1B2C3", "Gate", new DateTime(2024, 3, 5, 8, 9, 10), "12345678", "Bob", "Broken" + Environment.NewLine + "Dirty" },
                r.Cells.Cast<DataGridViewCell>().Take(7).Select(c => c.Value).ToArray());
            // An unknown spot card leaves the name cell empty.
            Assert.Equal("", Get<DataGridView>("dataGridViewX1").Rows[2].Cells[2].Value);
            Assert.Equal(3, Count("SELECT COUNT(*) FROM Origin WHERE MeterID = 258 AND RouteID = 1"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM Origin WHERE CardID = '00A1B2C4' AND PatrolMan = '12345678' AND [Time] = '2024-03-05 08:19:10'"));
            // OriginData rows with ItemID 0 carry the record's route exception IDs.
            Assert.Equal(2, Count("SELECT COUNT(*) FROM OriginData INNER JOIN Origin ON Origin.OriginID = OriginData.OriginID WHERE Origin.CardID = '00A1B2C3' AND OriginData.ItemID = 0 AND OriginData.PatrolData IN (7, 8)"));
        }

        [Fact]
        public void CameraReaderGivesOneRowPerRecordRequestAndTheRecordsAreSaved()
        {
            SeedRoute();
            Open(G.DEVICE_TYPE.Z6800CAMERA, Record("12345678", "00A1B2C3", "2024-03-05 08:09:10") + Record("12345678", "00A1B2C4", "2024-03-05 08:19:10")
                + "<Photo Dir='00A1B2C4' Name='00A1B2C400000001'>" + Bmp() + "</Photo>");
            PastSerialCheck(G.DEVICE_TYPE.Z6800CAMERA);
            ReadRecords();
            Pump(() => boxes.Contains("Data saved!"));

            // Two records give two record requests, so OpIndex ends at 2 and Results holds indexes
            // 1 and 2.
            Assert.Equal(2, Get<int>("OpIndex"));
            Assert.Equal(new object[] { 1, 2 }, Get<System.Data.DataTable>("Results").Rows.Cast<System.Data.DataRow>().Select(x => x["Index"]).ToArray());
            Assert.Equal(new object[] { "00A1B2C4", "Store", new DateTime(2024, 3, 5, 8, 19, 10), "12345678", "Bob", "", true, "1" },
                Get<System.Data.DataTable>("Results").Rows[1].ItemArray.Skip(1).Take(8).ToArray());
            // Columns joined by "|", with times written as HH:mm.
            Assert.Equal(new[] { "00A1B2C3|12345678|08:09", "00A1B2C4|12345678|08:19" }, TestDb.Rows(cnn, "SELECT CardID, PatrolMan, [Time] FROM Origin WHERE MeterID = 258 AND RouteID = 1 ORDER BY [Time]", "|", "HH:mm"));
        }

        [Fact]
        public void CameraRecordsCarryTheValuesOfTheirSpotsCheckItemsIntoOriginData()
        {
            SeedRoute();
            // Spot ID 2 (card 00A1B2C3) has check items 5 and 6 on route 1.
            Sql("INSERT INTO RouteCheckItem (RouteCheckItemID, RouteID, LocusID, ItemID, Orders) VALUES (1, 1, 2, 5, 1), (2, 1, 2, 6, 2)");
            // Values pairs an item ID with its value as "id:value".
            Open(G.DEVICE_TYPE.Z6800CAMERA, Record("12345678", "00A1B2C3", "2024-03-05 08:09:10").Replace("/>", " Values='5:1 6:-12.5'/>")
                + Record("12345678", "00A1B2C4", "2024-03-05 08:19:10"));
            PastSerialCheck(G.DEVICE_TYPE.Z6800CAMERA);
            ReadRecords();
            Pump(() => boxes.Contains("Data saved!"));

            Assert.Equal(2, Count("SELECT COUNT(*) FROM Origin WHERE MeterID = 258 AND RouteID = 1"));
            // Values come back with four decimals.
            Assert.Equal(new[] { "5|1.0000", "6|-12.5000" }, TestDb.Rows(cnn, "SELECT ItemID, PatrolData FROM OriginData INNER JOIN Origin ON Origin.OriginID = OriginData.OriginID WHERE Origin.CardID = '00A1B2C3' ORDER BY ItemID"));
        }

        [Fact]
        public void Z6500FRecordsAreReadAndSaved()
        {
            SeedRoute();
            // Exception 7 alone maps to "Broken".
            Open(G.DEVICE_TYPE.Z6500F, Record("12345678", "00A1B2C3", "2024-03-05 08:09:10", "7"));
            PastSerialCheck(G.DEVICE_TYPE.Z6500F);
            ReadRecords();
            Pump(() => Get<DataGridView>("dataGridViewX1").Rows.Count == 1 && !Get<bool>("isSaving"));

            Assert.Equal("Broken", Get<DataGridView>("dataGridViewX1").Rows[0].Cells[6].Value);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM Origin WHERE MeterID = 258 AND RouteID = 1 AND CardID = '00A1B2C3'"));
        }

        [Fact]
        public void RouteUploadStoresSpotsCheckItemsAndTitleInTheReader()
        {
            SeedRoute();
            // Spot 2 needs no finger check, spot 3 does.
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders, isFingerCheck) VALUES (1, 1, 2, 1, 0), (2, 1, 3, 2, 1)");
            // Spot 2 lists route exceptions 7 and 8, spot 3 only 8.
            Sql("INSERT INTO SpotExceptions (RouteID, SpotID, RouteExceptionID, Orders) VALUES (1, 2, 7, 1), (1, 2, 8, 2), (1, 3, 8, 1)");
            Open(G.DEVICE_TYPE.Z6500);
            PastSerialCheck(G.DEVICE_TYPE.Z6500);
            Call(w, "LoadRouteSetting", 1UL);
            Call(w, "LoadRouteExceptions", 1UL);
            Select("tabRouteInfo");
            Call(w, "btnUpload_Click", null, EventArgs.Empty);
            Pump(() => boxes.Contains("Route settings updaed"));

            XElement r = Reader();
            // Slots count from 0 in route order; Confirm carries isFingerCheck and Items the route
            // exception IDs.
            Assert.Equal(new[] { "0|00A1B2C3|Gate|0|7 8", "1|00A1B2C4|Store|1|8" }, r.Elements("Spot").Select(s =>
                string.Join("|", (string)s.Attribute("Slot"), (string)s.Attribute("Card"), (string)s.Attribute("Name"), (string)s.Attribute("Confirm"), (string)s.Attribute("Items"))));
            // Slot 0 is an empty check item ahead of 7 and 8.
            Assert.Equal(new[] { "0: ", "7:Broken", "8:Dirty" }, r.Elements("CheckItem").Select(s => s.Attribute("Slot").Value + ":" + s.Attribute("Name").Value));
            Assert.Equal("Route A", (string)r.Attribute("Title"));
        }

        [Fact]
        public void UserUploadStoresTheCheckedInspectorsInTheReader()
        {
            SeedRoute();
            Open(G.DEVICE_TYPE.Z6500);
            PastSerialCheck(G.DEVICE_TYPE.Z6500);
            Select("tabInspectorInfo");
            // The inspector list is loaded before every row is ticked in column 0.
            Call(w, "LoadPatrolMan", "0");
            foreach (DataGridViewRow row in Get<DataGridView>("dgUsers").Rows) row.Cells[0].Value = true;
            Call(w, "btnUpload_Click", null, EventArgs.Empty);
            Pump(() => boxes.Contains("The special users updated ok."));

            XElement r = Reader();
            Assert.Equal(new[] { "Bob|12345678", "Ann|0000ABCD" }, r.Elements("User").Select(u => u.Attribute("Name").Value + "|" + u.Attribute("Card").Value));
            // CurrentUser reads 0 after the upload.
            Assert.Equal("0", (string)r.Attribute("CurrentUser"));
        }

        [Fact]
        public void SetTimerSetsTheReaderClock()
        {
            Open(G.DEVICE_TYPE.Z6500);
            PastSerialCheck(G.DEVICE_TYPE.Z6500);
            Call(w, "btnSetTimer_Click", null, EventArgs.Empty);
            Pump(() => boxes.Contains("The timer of the device updated ok."));

            TimeSpan off = DateTime.Parse((string)Reader().Attribute("Clock")) - DateTime.Now;
            // Only checks that the clock is within a minute of now, leaving room for the time the
            // exchange takes.
            Assert.True(Math.Abs(off.TotalSeconds) < 60);
        }

        /// <summary>
        /// The newest crash stored for the reader is not among those it holds now (it was cleared
        /// since), so all of them are new and are saved.
        /// </summary>
        [Fact]
        public void CrashLogOfAReaderClearedSinceTheLastReadIsSavedWhole()
        {
            // Seconds counted from the base date in the subtraction; the stored crash is earlier
            // than both crashes the reader holds.
            long earlier = (long)(new DateTime(2024, 2, 1) - new DateTime(2000, 1, 1)).TotalSeconds;
            Sql("INSERT INTO CrashLog (DeviceID, CrashTime) VALUES (258, @p0)", earlier);
            Open(G.DEVICE_TYPE.Z6500, "<Crash Time='2024-03-01 10:00:00'/><Crash Time='2024-03-02 11:00:00'/>");
            PastSerialCheck(G.DEVICE_TYPE.Z6500);
            XDevice xdd = Get<XDevice>("xdd");
            Call(w, "WritePort", xdd.GetCrashLogCount(ID), xdd.lastCmd);
            // Done once both crashes are listed and tLoop, the window's DispatcherTimer, has
            // stopped.
            Pump(() => Get<ListView>("lstCrashLogs").Items.Count == 2 && !Get<System.Windows.Threading.DispatcherTimer>("tLoop").IsEnabled);

            // The earlier row plus both crashes from the reader.
            Assert.Equal(3, Count("SELECT COUNT(*) FROM CrashLog WHERE DeviceID = 258"));
        }

        [Fact]
        public void ClearEmptiesTheReader()
        {
            Open(G.DEVICE_TYPE.Z6500, Record("12345678", "00A1B2C3", "2024-03-05 08:09:10"));
            PastSerialCheck(G.DEVICE_TYPE.Z6500);
            // Yes confirms the clear.
            answer = DialogResult.Yes;
            Call(w, "btnClearDevice_Click", null, EventArgs.Empty);
            Pump(() => boxes.Contains("All the data in the device have been cleared."));

            Assert.Empty(Reader().Elements("Record"));
        }

        [Fact]
        public void ClearIsRefusedWithoutTheClearMeterRight()
        {
            Open(G.DEVICE_TYPE.Z6500, Record("12345678", "00A1B2C3", "2024-03-05 08:09:10"));
            PastSerialCheck(G.DEVICE_TYPE.Z6500);
            // As user 2 the only box is the refusal, and the record stays in the reader.
            UserInfo.UserID = 2;
            answer = DialogResult.Yes;
            Call(w, "btnClearDevice_Click", null, EventArgs.Empty);
            Pump(() => boxes.Count > 0);

            Assert.Equal(new[] { "Sorry, You have insufficient jurisdiction!" }, boxes);
            Assert.Single(Reader().Elements("Record"));
        }

        [Fact]
        public void ReaderWhoseSerialDoesNotMatchIsRefused()
        {
            SeedRoute();
            // Meter 258 is bound to serial ABCD-1234.
            Sql("INSERT INTO Meters (ID, MeterID, RouteID, SN) VALUES (1, @p0, 1, @p1)", (long)ID, "ABCD-1234");
            Open(G.DEVICE_TYPE.Z6500, Record("12345678", "00A1B2C3", "2024-03-05 08:09:10"));
            // Runs the read chain from its start instead of PastSerialCheck.
            Call(w, "btnInitialize_Click", null, EventArgs.Empty);
            Pump(() => boxes.Contains("Invalid Device."));

            // The ID is shown, but the route and type labels stay Unknown, no route is set and
            // nothing is read.
            Assert.Equal(ID.ToString(), Get<Label>("label5").Text);
            Assert.Equal("Unknown", Get<Label>("label7").Text);
            Assert.Equal("Unknown", Get<Label>("label8").Text);
            Assert.Equal(0UL, Get<ulong>("_RouteID"));
            Assert.Empty(Get<System.Data.DataTable>("Results").Rows.Cast<object>());
        }

        [Fact]
        public void UnknownReaderIsBoundWithItsSerialInMetersSNAndReadUnderTheChosenRoute()
        {
            SeedRoute();
            Open(G.DEVICE_TYPE.Z6500, Record("12345678", "00A1B2C3", "2024-03-05 08:09:10", "7"));
            // With no Meters row, closer answers the ChooseRoute dialog with route 1 and SN-0001,
            // and that serial ends up in Meters.SN.
            Call(w, "btnInitialize_Click", null, EventArgs.Empty);
            Pump(() => Get<DataGridView>("dataGridViewX1").Rows.Count == 1 && !Get<bool>("isSaving"));

            Assert.Equal(1, Count("SELECT COUNT(*) FROM Meters WHERE MeterID = 258 AND RouteID = 1 AND SN = 'SN-0001'"));
            Assert.Equal("Route A", Get<Label>("label7").Text);
            Assert.Equal("Broken", Get<DataGridView>("dataGridViewX1").Rows[0].Cells[6].Value);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM Origin WHERE MeterID = 258 AND RouteID = 1"));
        }

        /// <summary>
        /// A 2-by-3 bitmap saved as BMP and encoded as base64, the form the Photo element carries.
        /// </summary>
        static string Bmp()
        {
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(2, 3))
            using (MemoryStream ms = new MemoryStream())
            {
                b.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        [Fact]
        public void PhotoReaderRowsCarryTheirPhotosAndSavingStoresThem()
        {
            SeedRoute();
            Open(G.DEVICE_TYPE.Z6200D, Record("12345678", "00A1B2C3", "2024-03-05 08:09:10")
                + "<Photo Dir='00A1B2C3' Name='00A1B2C300000000'>" + Bmp() + "</Photo>");
            PastSerialCheck(G.DEVICE_TYPE.Z6200D);
            ReadRecords();
            Pump(() => Get<DataGridView>("dataGridViewX1").Rows.Count == 1 && !Get<bool>("isSaving"));

            // PicFiles holds the names of the row's photos.
            Assert.Equal(new[] { "00A1B2C300000000" }, (List<string>)Get<System.Data.DataTable>("Results").Rows[0]["PicFiles"]);
            // The file goes under Photos beside the application, named from "Route A", the reader
            // ID 258 as eight hex digits and the photo name.
            string file = Path.Combine(Application.StartupPath, "Photos", "Route A0000010200A1B2C300000000.bmp");
            Assert.Equal(new[] { "00A1B2C3|12345678|" + file }, TestDb.Rows(cnn, "SELECT SpotCard, UserCard, FileName FROM Photos WHERE SourceName = '00A1B2C300000000' AND RouteID = 1"));
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(file))
                Assert.Equal(3, b.Width);
            // Deleted here because it lies outside the temp files Dispose removes.
            File.Delete(file);
        }

        [Fact]
        public void ExportDataWritesTheGridRowsToTheChosenFile()
        {
            SeedRoute();
            Open(G.DEVICE_TYPE.Z6500, Record("12345678", "00A1B2C3", "2024-03-05 08:09:10", "7 8") + Record("0000ABCD", "00A1B2C4", "2024-03-05 08:19:10"));
            PastSerialCheck(G.DEVICE_TYPE.Z6500);
            ReadRecords();
            Pump(() => Get<Button>("btnExportData").Enabled && !Get<bool>("isSaving"));
            // No declines opening the exported file.
            answer = DialogResult.No;
            // OnClick is invoked through reflection so Click is raised as a press would raise it.
            Call(Get<Button>("btnExportData"), "OnClick", EventArgs.Empty);

            Assert.Contains("File exported, do you want to open it now?", boxes);
            // Columns are separated by tabs; exceptions are joined by a space here but by a line
            // break in the grid.
            Assert.Equal(new[] { "1\t00A1B2C3\tGate\t2024-03-05 08:09:10\t12345678\tBob\tBroken Dirty\tTrue",
                "2\t00A1B2C4\tStore\t2024-03-05 08:19:10\t0000ABCD\tAnn\t\tTrue" }, File.ReadAllLines(exported));
        }
    }
}
