/*
 * Opens the Communication6800, Form1 and Communication2 windows against a database from
 * TestDb.Fresh and a reader whose state lives in a temporary XML file named by VDEVICE_STATE. Open
 * writes that XML and shows the window. The test then calls private handlers by name, or sets
 * private fields to skip steps, and checks the reader's XML, the grids and the database rows
 * afterwards. Exchanges with the reader finish later, so Pump keeps the message loop turning until
 * a box text or a control state shows the end. A 50 ms timer answers message boxes and fills the
 * ChooseRoute, save-cards and file dialogs as they appear. Dispose deletes both temporary files.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
    /// The older reader windows (Communication6800, Form1, Communication2) against the VDevice stand-in:
    /// what each adds to the paths that Communication6500FTests covers.
    /// </summary>
    public class ReaderWindowsTests : IDisposable
    {
        /// <summary>
        /// This value is written as the reader's ID in the XML. Seeded fingerprints and saved
        /// records use it as MeterID.
        /// </summary>
        const uint ID = 258;
        /// <summary>
        /// A GUID in each file name keeps tests from sharing a reader state or an export file.
        /// </summary>
        readonly string state = Path.Combine(Path.GetTempPath(), "vdevice-" + Guid.NewGuid().ToString("N") + ".xml");
        readonly string exported = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".txt");
        readonly List<string> boxes = new List<string>();
        readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };
        readonly string cnn = TestDb.Fresh();
        /// <summary>
        /// Keyed by the card ID in column 0 of the save-cards grid. Every card the dialog lists
        /// needs an entry.
        /// </summary>
        readonly Dictionary<string, string> cardNames = new Dictionary<string, string>();
        /// <summary>
        /// Yes by default, which accepts prompts. Tests set No to decline a reader change or
        /// opening the exported file.
        /// </summary>
        DialogResult answer = DialogResult.Yes;
        Form w;

        public ReaderWindowsTests()
        {
            UserInfo.UserID = 1;
            UserInfo.UserRight = new Rights();
            // Set before any window opens, so the reader reads this test's file.
            Environment.SetEnvironmentVariable("VDEVICE_STATE", state);
            // Message boxes are answered (Yes unless told) and kept; ChooseRoute gets route 1 and a serial; the save-cards
            // dialog gets the names in cardNames; a file dialog gets the name in exported.
            closer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null) { boxes.Add((string)text.GetValue(f)); f.DialogResult = answer; }
                    SaveAs(f, exported);
                    // Hidden forms and forms that already have a result are skipped. Each dialog
                    // is filled once, not again on the next tick while it closes.
                    if (!f.Visible || f.DialogResult != DialogResult.None)
                        continue;
                    if (f is ChooseRoute)
                    {
                        DevComponents.AdvTree.AdvTree tree = Reflect.Get<DevComponents.AdvTree.AdvTree>(f, "advTree1");
                        // The first child of the first root is taken, which is route 1 in the
                        // seeded database.
                        tree.SelectedNode = tree.Nodes[0].Nodes[0];
                        // This serial is the SN that Form1_SaveCards later expects in Meters for
                        // reader 258.
                        Reflect.Get<TextBox>(f, "textBox1").Text = "SN-0001";
                        Call(f, "button1_Click", null, EventArgs.Empty);
                    }
                    if (f is CommunicationSaveCards)
                    {
                        foreach (DataGridViewRow row in Reflect.Get<DataGridView>(f, "dgCards").Rows)
                            row.Cells[2].Value = cardNames[(string)row.Cells[0].Value];
                        Call(f, "buttonX1_Click", null, EventArgs.Empty);
                    }
                }
            };
        }

        public void Dispose()
        {
            closer.Dispose();
            if (w != null) w.Dispose();
            File.Delete(state);
            File.Delete(exported);
        }

        T Get<T>(string name) { return Reflect.Get<T>(w, name); }

        void Sql(string sql, params object[] values) { TestDb.Exec(cnn, sql, values); }

        int Count(string sql) { return TestDb.Count(cnn, sql); }

        void Pump(Func<bool> done)
        {
            // Twenty seconds is the deadline. Each pass handles pending messages, including the
            // answering timer, then sleeps 5 ms.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(5); }
            // done is checked once more so a finish on the last pass still counts. The boxes seen
            // go into the failure message.
            Assert.True(done(), "the exchange did not finish " + string.Join("; ", boxes));
        }

        XElement Reader() { return XDocument.Load(state).Root.Element("Reader"); }

        void Open(Form window, string content = "", string type = "65797", int pageSize = 1)
        {
            // PageSize sets how many records the reader answers per page. Read6800 passes 2, so
            // its three records take two pages.
            File.WriteAllText(state, "<VDevice><Reader ID='" + ID + "' Type='" + type + "' Version='1.5' PageSize='" + pageSize + "'>" + content + "</Reader></VDevice>");
            w = window;
            w.Show();
            // The timer starts only after Show returns. Form1_SaysWhatFailedWhileItOpens starts it
            // earlier so a box shown during opening is answered.
            closer.Start();
            Application.DoEvents();
        }

        // Where the read chain stands once the serial check has passed: reader opened, its ID and route known.
        void PastSerialCheck()
        {
            // DeviceSelect(0) has to succeed. The two fields then get the reader ID and route that
            // the serial check would have set.
            Assert.True(Get<VDevice>("vdevice").DeviceSelect(0));
            Set(w, "_DeviceID", ID);
            // 1UL matches the ulong that Form1_SaveCards reads back from _RouteID.
            Set(w, "_RouteID", 1UL);
        }

        void SeedRoute()
        {
            Sql("INSERT INTO Route (RouteID, Name, ParentID) VALUES (1, 'Route A', 0)");
            // Card 00A1B2C3 is the spot Gate and card 12345678 is the inspector Bob. The reader
            // records below use these two cards.
            Sql("INSERT INTO Cards (ID, CardID, Name, Type, Removed) VALUES (2, '00A1B2C3', 'Gate', 1, 0)");
            Sql("INSERT INTO Users (UserID, UserName, CardID, Removed) VALUES (2, 'Bob', '12345678', 0)");
            Sql("INSERT INTO ExceptionTable (InnerID, ExceptionID, ExceptionName) VALUES (1, 1, 'Broken'), (2, 2, 'Dirty')");
            // Route exceptions 7 and 8 stand for Broken and Dirty. The numbers 7 and 8 are what
            // records, spots and uploads use.
            Sql("INSERT INTO RouteExceptions (RouteExceptionID, RouteID, ExceptionID, Orders) VALUES (7, 1, 1, 7), (8, 1, 2, 8)");
        }

        [Fact]
        public void Comm6800_SpotCheckItemsComeFromGetRouteCheckItem()
        {
            SeedRoute();
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders, isFingerCheck) VALUES (1, 1, 2, 1, 0)");
            Sql("INSERT INTO ItemTable (ItemID, ItemName, ItemType) VALUES (1, 'Temperature', 0), (2, 'Door', 1)");
            Sql("INSERT INTO CheckTable (CheckTableID, RouteID, ItemID) VALUES (1, 1, 1), (2, 1, 2)");
            // Item 1 is numeric with default 20, max 30 and min 10. Item 2 is an option item, and
            // its numbers are not checked.
            Sql("INSERT INTO RouteCheckItem (RouteCheckItemID, RouteID, LocusID, ItemID, ItemType, DefaultValue, MaxValue, MinValue, Orders)"
                + " VALUES (1, 1, 2, 1, 0, 20, 30, 10, 1), (2, 1, 2, 2, 1, 1, 0, 0, 2)");
            Open(new Communication6800());
            PastSerialCheck();
            Call(w, "LoadBindRouteData", 1UL);
            Get<DevComponents.DotNetBar.TabControl>("tabControl1").SelectedTabIndex = 1;
            DataGridView spots = Get<DataGridView>("dataGridViewX2");
            spots.Rows[0].Selected = true;
            // Row 0 (Gate) is selected first, then the handler gets a left click on column 2 of
            // row 0.
            Call(w, "dataGridViewX2_CellMouseClick", null, new DataGridViewCellMouseEventArgs(2, 0, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));

            ListView items = Get<ListView>("listViewEx1");
            Assert.Equal(new[] { "Temperature|Numeric", "Door|Option" }, items.Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text));
            items.Items[0].Selected = true;
            Application.DoEvents();
            // Only the first three rows are compared. Their values go through decimal.Parse and
            // "0", so a stored 30.00 reads as 30.
            Assert.Equal(new[] { "Max Value|30", "Min Value|10", "Default Value|20" }, Get<ListView>("listViewEx2").Items.Cast<ListViewItem>()
                .Take(3).Select(i => i.Text + "|" + decimal.Parse(i.SubItems[1].Text).ToString("0")));
        }

        [Fact]
        public void Comm6800_UpdateFingerprintsWritesTheCheckedTemplatesIntoTheReader()
        {
            // Every template is 2048 copies of one byte, so its hex text in the reader's XML can
            // be computed with BitConverter.
            byte[] a = Enumerable.Repeat((byte)0xA1, 2048).ToArray(), b = Enumerable.Repeat((byte)0x7F, 2048).ToArray();
            // Templates 5 and 6 share b. The list shows reader 258's three rows in FingerListID
            // order.
            Sql("INSERT INTO FingerData (MeterID, FingerListID, FingerData) VALUES (258, 3, @p0), (258, 5, @p1), (258, 6, @p1)", a, b);
            // Slot 9 already holds data, and the assertion expects it kept ahead of the two
            // written templates.
            Open(new Communication6800(), "<Finger Slot='9'>00</Finger>");
            PastSerialCheck();
            Get<ComboBox>("cboFingerDevice").SelectedIndex = 0;
            ListView list = Get<ListView>("lstFingerFromDB");
            Assert.Equal(new[] { "3", "5", "6" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            // Only 3 and 5 are checked, so template 6 must not reach the reader.
            list.Items[0].Checked = list.Items[1].Checked = true;
            Call(w, "btnUpdateFingerToDevice_Click", null, EventArgs.Empty);
            Pump(() => boxes.Contains("The special fingerprints updated ok."));

            // Slots take the FingerListID, and the data is written as uppercase hex without
            // dashes.
            Assert.Equal(new[] { "9:00", "3:" + BitConverter.ToString(a).Replace("-", ""), "5:" + BitConverter.ToString(b).Replace("-", "") },
                Reader().Elements("Finger").Select(f => f.Attribute("Slot").Value + ":" + f.Value));
        }

        [Fact]
        public void Comm6800_UploadStoresTheCheckedInspectorsAndTheRouteSpotsInTheReader()
        {
            SeedRoute();
            Sql("INSERT INTO Users (UserID, UserName, CardID, Removed) VALUES (3, 'Ann', '0000ABCD', 0)");
            // isFingerCheck 1 on the setting appears as Confirm 1 on the uploaded spot.
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders, isFingerCheck) VALUES (1, 1, 2, 1, 1)");
            // Exception 8 has Orders 1 and exception 7 has Orders 2, so the spot's Items read "8
            // 7".
            Sql("INSERT INTO SpotExceptions (RouteID, SpotID, RouteExceptionID, Orders) VALUES (1, 2, 8, 1), (1, 2, 7, 2)");
            Open(new Communication6800());
            PastSerialCheck();
            Get<Label>("label7").Text = "Route A";
            DevComponents.DotNetBar.TabControl tabs = Get<DevComponents.DotNetBar.TabControl>("tabControl1");
            tabs.SelectedTabIndex = 2;
            Call(w, "LoadPatrolMan", "0");
            // Only row 1 is checked, and only Ann is expected among the reader's users.
            Get<DataGridView>("dgUsers").Rows[1].Cells[0].Value = true;
            // The same button uploads users on tab 2 and route spots on tab 1. The tab is switched
            // before each click, and the route is loaded before the second one.
            Call(w, "btnUpload_Click", null, EventArgs.Empty);
            Pump(() => boxes.Contains("The special users updated ok."));
            Call(w, "LoadBindRouteData", 1UL);
            tabs.SelectedTabIndex = 1;
            Call(w, "btnUpload_Click", null, EventArgs.Empty);
            Pump(() => boxes.Contains("Route settings updaed"));

            XElement r = Reader();
            Assert.Equal(new[] { "Ann|0000ABCD" }, r.Elements("User").Select(u => u.Attribute("Name").Value + "|" + u.Attribute("Card").Value));
            Assert.Equal(new[] { "0|00A1B2C3|Gate|1|8 7" }, r.Elements("Spot").Select(s =>
                string.Join("|", (string)s.Attribute("Slot"), (string)s.Attribute("Card"), (string)s.Attribute("Name"), (string)s.Attribute("Confirm"), (string)s.Attribute("Items"))));
            // label7's text, set above, becomes the reader's Title.
            Assert.Equal("Route A", (string)r.Attribute("Title"));
        }

        [Fact]
        public void Comm6800_DroppedFingerprintIsBoundToTheInspectorAndUnbound()
        {
            SeedRoute();
            // On reader 258, fingerprint 3 is unbound and 5 is Bob's. Fingerprint 4 of reader 259
            // is also Bob's.
            Sql("INSERT INTO FingerData (MeterID, FingerListID, FingerData, UserID) VALUES (258, 3, 0x00, 0), (258, 5, 0x00, 2), (259, 4, 0x00, 2)");
            // UpdateFinger and SetTeam are granted before the window opens, since the window reads
            // the rights while opening.
            UserInfo.UserRight = new Rights { UpdateFinger = true, SetTeam = true };
            Open(new Communication6800());
            PastSerialCheck();
            Get<DevComponents.DotNetBar.TabControl>("tabControl1").SelectedTabIndex = 4;
            Get<ComboBox>("cboFingerDevice").SelectedIndex = 0;
            DevComponents.DotNetBar.Controls.ComboTree team = Get<DevComponents.DotNetBar.Controls.ComboTree>("cboTeam1");
            team.SelectedNode = team.Nodes[0];
            DataGridView grid = Get<DataGridView>("dataGridView1");
            // Bob's row shows his finger 5 on reader 258, with cells 2 and 3 empty.
            Assert.Equal(new[] { "Bob|5|||258|2" }, grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))));

            ListView list = Get<ListView>("lstFingerFromDB");
            list.Items[0].Selected = true;
            // What lstFingerFromDB_ItemDrag keeps before its drag loop, which runs only while a mouse button is held.
            Set(w, "dragItem", list.Items[0]);
            // Move is allowed and no effect is set yet. DragOver must choose Move for the drop to
            // be accepted.
            DragEventArgs over = new DragEventArgs(null, 0, 0, 0, DragDropEffects.Move, DragDropEffects.None);
            Call(w, "dataGridView1_DragOver", grid, over);
            Assert.Equal(DragDropEffects.Move, over.Effect);
            Call(w, "dataGridView1_DragDrop", grid, new DragEventArgs(null, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
            // The binding is asserted only after CellMouseEnter on row 0 follows the drop. The
            // second case below drives the same step by setting bCellDroped.
            Call(w, "dataGridView1_CellMouseEnter", grid, new DataGridViewCellEventArgs(0, 0));
            // Cell 2 now holds finger 3 beside finger 5 in cell 1. The list shows Bob as owner and
            // the FingerData row of 3 gets UserID 2.
            Assert.Equal("5|3|", grid.Rows[0].Cells[1].Value + "|" + grid.Rows[0].Cells[2].Value + "|" + grid.Rows[0].Cells[3].Value);
            Assert.Equal("Bob", list.Items[0].SubItems[2].Text);
            Assert.Equal(1, Count("SELECT COUNT(*) FROM FingerData WHERE MeterID = 258 AND FingerListID = 3 AND UserID = 2"));

            grid.CurrentCell = grid.Rows[0].Cells[2];
            // With cell 2 current, unbinding releases finger 3 back to UserID 0, and finger 5
            // stays Bob's.
            Call(w, "btnUnbindFinger_Click", null, EventArgs.Empty);
            Assert.Equal("", list.Items[0].SubItems[2].Text);
            Assert.Equal(new[] { "3|0", "5|2" }, TestDb.Rows(cnn, "SELECT FingerListID, UserID FROM FingerData WHERE MeterID = 258 ORDER BY FingerListID"));

            // A finger of reader 259 dropped on Bob, who is bound to 258, and the change of reader
            // declined: nothing is bound or released on either reader.
            Get<ComboBox>("cboFingerDevice").SelectedIndex = 1;
            // Index 1 is reader 259, whose finger 4 already belongs to Bob.
            list.Items[0].Selected = true;
            Set(w, "dragItem", list.Items[0]);
            Set(w, "bCellDroped", true);
            // No declines the prompt about the change of reader. The table must then match its
            // state before this step.
            answer = DialogResult.No;
            Call(w, "dataGridView1_CellMouseEnter", grid, new DataGridViewCellEventArgs(0, 0));
            Assert.Equal(new[] { "258|3|0", "258|5|2", "259|4|2" }, TestDb.Rows(cnn, "SELECT MeterID, FingerListID, UserID FROM FingerData ORDER BY MeterID, FingerListID"));
        }

        /// <summary>Choosing the spot Gate lists its own item beside the spots; the upload still sends the whole route's.</summary>
        [Fact]
        public void Form1_ExceptionUploadStoresTheRouteExceptionsAsCheckItems()
        {
            SeedRoute();
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders, isFingerCheck) VALUES (1, 1, 2, 1, 0)");
            Sql("INSERT INTO SpotExceptions (RouteID, SpotID, RouteExceptionID, Orders) VALUES (1, 2, 8, 1)");
            Open(new Form1());
            PastSerialCheck();
            // The route's exceptions and spots are loaded by calling the handlers. The selection
            // change lists Gate's own exception, route exception 8 (Dirty).
            Call(w, "LoadRouteExceptions", 1UL);
            Call(w, "LoadRouteSetting", 1UL);
            Call(w, "dgSpots_SelectionChanged", null, EventArgs.Empty);
            Assert.Equal(new[] { "Dirty" }, Get<ListView>("listViewEx1").Items.Cast<ListViewItem>().Select(i => i.Text));
            Get<DevComponents.DotNetBar.TabControl>("tabControl1").SelectedTabIndex = 3;
            Call(w, "btnUpload_Click", null, EventArgs.Empty);
            // The upload is over when the device's lastCmd returns to cmdNone.
            Pump(() => Get<XDevice>("xdd").lastCmd == XDevice.XCMD.cmdNone);

            // Slot 0 holds Undefined, then the route's exceptions take slots 7 and 8, their route
            // exception IDs.
            Assert.Equal(new[] { "0:Undefined", "7:Broken", "8:Dirty" }, Reader().Elements("CheckItem").Select(s => s.Attribute("Slot").Value + ":" + s.Attribute("Name").Value));
        }

        /// <summary>An error once the database is open, here a missing PatrolTeam table, is shown.</summary>
        [Fact]
        public void Form1_SaysWhatFailedWhileItOpens()
        {
            Sql("DROP TABLE PatrolTeam");
            // The table is dropped and the timer started before the window opens, so the error box
            // shown while it opens is answered.
            closer.Start();
            Open(new Form1());

            // Exactly one box is expected, the one naming the failure.
            Assert.Single(boxes);
        }

        [Fact]
        public void Form1_SaveCardsStoresTheNamedUnknownCardsOfTheRecordsRead()
        {
            SeedRoute();
            cardNames["00C0FFEE"] = "Back Door";
            cardNames["0000BEEF"] = "Carl";
            // The first record is Bob at Gate. The second uses two cards found in neither Cards
            // nor Users.
            Open(new Form1(), "<Record User='12345678' Spot='00A1B2C3' Time='2024-03-05 08:09:10'/>"
                + "<Record User='0000BEEF' Spot='00C0FFEE' Time='2024-03-05 08:19:10'/>");
            Call(w, "btnInitialize_Click", null, EventArgs.Empty);
            // Reading is over once the save-cards button is enabled. By then ChooseRoute has bound
            // the reader.
            Pump(() => Get<Button>("btnSaveCards").Enabled);
            // The known record shows Gate and Bob. The unknown one has both name cells empty.
            Assert.Equal(new[] { "Gate|Bob", "|" }, Get<DataGridView>("dataGridViewX1").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value + "|" + r.Cells[5].Value));
            // The ChooseRoute answer stored reader 258 with route 1 and the serial typed into the
            // dialog.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM Meters WHERE MeterID = 258 AND RouteID = 1 AND SN = 'SN-0001'"));
            Assert.Equal("Route A", Get<Label>("label7").Text);
            Assert.Equal(1UL, Get<ulong>("_RouteID"));

            Call(w, "btnSaveCards_Click", null, EventArgs.Empty);

            Assert.Equal(1, Count("SELECT COUNT(*) FROM Cards WHERE CardID = '00C0FFEE' AND Name = 'Back Door' AND Removed = 0"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM Users WHERE CardID = '0000BEEF' AND UserName = 'Carl' AND Removed = 0"));
            // Each unknown card lands only in the table matching its place in the record: the spot
            // card in Cards, the user card in Users.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM Cards WHERE CardID = '0000BEEF'") + Count("SELECT COUNT(*) FROM Users WHERE CardID = '00C0FFEE'"));
        }

        [Fact]
        public void Comm6800_UnknownReaderIsBoundAndItsRecordsStoredUnderTheChosenRoute()
        {
            SeedRoute();
            Open(new Communication6800(), "<Record User='12345678' Spot='00A1B2C3' Time='2024-03-05 08:09:10' Exceptions='7'/>");
            Call(w, "btnInitialize_Click", null, EventArgs.Empty);
            // The wait also needs isSaving false, so the database rows exist before they are
            // counted.
            Pump(() => Get<Button>("btnExportData").Enabled && !Get<bool>("isSaving"));

            Assert.Equal("Route A", Get<Label>("label7").Text);
            // The record's exception 7 should be stored as PatrolData 7 in an OriginData row
            // joined to its Origin row.
            Assert.Equal(1, Count("SELECT COUNT(*) FROM Origin INNER JOIN OriginData ON Origin.OriginID = OriginData.OriginID WHERE MeterID = 258 AND Origin.RouteID = 1 AND PatrolData = 7"));
        }

        [Fact]
        public void Comm6800_ExportDataWritesTheGridRowsToTheChosenFile()
        {
            SeedRoute();
            Open(new Communication6800(), "<Record User='12345678' Spot='00A1B2C3' Time='2024-03-05 08:09:10' Exceptions='7 8'/>");
            Call(w, "btnInitialize_Click", null, EventArgs.Empty);
            Pump(() => Get<Button>("btnExportData").Enabled && !Get<bool>("isSaving"));
            // No declines opening the exported file.
            answer = DialogResult.No;
            // OnClick is invoked on the button itself, so its Click handlers run as for a real
            // click.
            Call(Get<Button>("btnExportData"), "OnClick", EventArgs.Empty);

            Assert.Contains("File exported, do you want to open it now?", boxes);
            // One tab-separated line per row: row number, spot card, spot name, time in the
            // current culture's format, inspector card, inspector name, and the exception names
            // joined by spaces.
            Assert.Equal(new[] { "1\t00A1B2C3\tGate\t" + new DateTime(2024, 3, 5, 8, 9, 10) + "\t12345678\tBob\tBroken Dirty" }, File.ReadAllLines(exported));
        }

        /// <summary>
        /// The first record has exception 7, the second none, and the third 8 then 7.
        /// </summary>
        const string ThreeRecords = "<Record User='12345678' Spot='00A1B2C3' Time='2024-03-05 08:09:10' Exceptions='7'/>"
            + "<Record User='12345678' Spot='00A1B2C3' Time='2024-03-05 08:19:10'/><Record User='12345678' Spot='00A1B2C3' Time='2024-03-05 08:29:10' Exceptions='8 7'/>";

        // Reads as Initialize does, from a reader answering two records a page, and waits for the save.
        DataGridView Read6800(string type = "65797")
        {
            SeedRoute();
            // A page size of 2 makes the three records span two pages.
            Open(new Communication6800(), ThreeRecords, type, 2);
            Call(w, "btnInitialize_Click", null, EventArgs.Empty);
            Pump(() => Get<Button>("btnExportData").Enabled && !Get<bool>("isSaving"));
            return Get<DataGridView>("dataGridViewX1");
        }

        [Fact]
        public void Comm6800_ReaderAnsweringSeveralRecordsAPageIsReadAndSavedWhole()
        {
            Assert.Equal(3, Read6800().Rows.Count);
            // All three records are stored, in time order, including the one on the second page.
            Assert.Equal(new[] { "08:09:10", "08:19:10", "08:29:10" }, TestDb.Rows(cnn, "SELECT Time FROM Origin WHERE MeterID = 258 ORDER BY Time", "|", "HH:mm:ss"));
        }

        [Fact]
        public void Comm6800_RowsNameTheRouteExceptionsOfTheirRecords()
        {
            // Cell 6 names a record's exceptions one per line in the record's order, so "8 7"
            // gives Dirty then Broken.
            Assert.Equal(new[] { "Broken", "", "Dirty" + Environment.NewLine + "Broken" }, Read6800().Rows.Cast<DataGridViewRow>().Select(r => r.Cells[6].Value));
        }

        [Fact]
        public void Comm6800_CameraReaderRecordsAreShownAndSaved()
        {
            // With reader type 66817 the same three rows and names are expected as with the
            // default type. The Origin rows are saved under route 1.
            Assert.Equal(new[] { "Gate|Bob", "Gate|Bob", "Gate|Bob" }, Read6800("66817").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value + "|" + r.Cells[5].Value));
            Assert.Equal(new[] { "00A1B2C3|12345678|08:09:10", "00A1B2C3|12345678|08:19:10", "00A1B2C3|12345678|08:29:10" },
                TestDb.Rows(cnn, "SELECT CardID, PatrolMan, Time FROM Origin WHERE MeterID = 258 AND RouteID = 1 ORDER BY Time", "|", "HH:mm:ss"));
        }

        [Fact]
        public void Communication2_OpensWithItsDatabaseConnection()
        {
            w = new Communication2();
            w.Show();
            // The window opens its connection while being shown. Its database must match the
            // InitialCatalog of the test's connection string.
            SqlConnection c = Get<SqlConnection>("cnn");
            Assert.Equal(ConnectionState.Open, c.State);
            Assert.Equal(new SqlConnectionStringBuilder(cnn).InitialCatalog, c.Database);
        }
    }
}
