/*
 * Drives the base-data windows through their own event handlers against a fresh test database,
 * then checks both the stored rows and what the lists show. A handler that opens a modal editor or
 * message box blocks inside that dialog's message loop. A 50 ms WinForms timer started in the
 * constructor ticks inside that nested loop and answers the dialogs. Message boxes get answer and
 * their texts go into boxes, and the first other dialog runs the action held in dialog. A test
 * therefore sets dialog (and answer) before the click that opens the dialog, and reads boxes after
 * the click returns.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevComponents.AdvTree;
using Xunit;
using static CardReader.Tests.Reflect;

namespace CardReader.Tests
{
    /// <summary>
    /// Base data: ItemManage with the item, option and unit editors; CardManage with LocusEditor,
    /// ExceptionEditor and the search box; all driven through their own handlers.
    /// </summary>
    public class BaseDataTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with its own database
        /// from TestDb.Fresh and its own closer.
        /// </summary>
        readonly string cnn = TestDb.Fresh();
        /// <summary>
        /// Settings.xml beside the application; only the dispatch test writes it, and Dispose
        /// deletes it so the setting does not carry into later tests.
        /// </summary>
        readonly string settings = Path.Combine(Application.StartupPath, "Settings.xml");
        /// <summary>
        /// Texts of the answered message boxes, in the order they appeared, for the assertions.
        /// </summary>
        readonly List<string> boxes = new List<string>();
        /// <summary>
        /// Ticks inside the nested loop that a handler's ShowDialog runs, which is what lets a
        /// blocked handler's dialog be answered at all.
        /// </summary>
        readonly Timer closer = new Timer { Interval = 50 };
        /// <summary>
        /// Result given to every message box; a test whose confirmations must go ahead sets Yes.
        /// </summary>
        DialogResult answer = DialogResult.No;
        // Run on the next dialog the code opens; a dialog left open after it is cancelled.
        Action<Form> dialog;
        /// <summary>
        /// True while an action posted by closer is still running; meanwhile its own form and any
        /// other dialog that is not a message box are left alone instead of being cancelled.
        /// </summary>
        bool busy;
        /// <summary>
        /// The window under test, set by Open and disposed after the test.
        /// </summary>
        Form w;

        /// <summary>
        /// Sets the static user to ID 1 with the BaseData right before any window is built, then
        /// starts closer.
        /// </summary>
        public BaseDataTests()
        {
            UserInfo.UserID = 1;
            UserInfo.UserRight = new Rights { BaseData = true };
            closer.Tick += delegate
            {
                // Only visible modal forms are dialogs waiting for an answer; the list is copied
                // because closing a form changes Application.OpenForms while the loop runs.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    // A form with a private msgbox_text field is taken as a message box: its text
                    // is kept and it closes with answer.
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null) { boxes.Add((string)text.GetValue(f)); f.DialogResult = answer; }
                    else if (busy) continue;
                    else if (dialog != null)
                    {
                        // Posted, so that the message boxes it opens are answered by later ticks.
                        Action<Form> a = dialog;
                        // Cleared before posting so the same action never runs on a second dialog.
                        dialog = null;
                        // Set before BeginInvoke, so a tick that comes before the action starts
                        // does not cancel its form.
                        busy = true;
                        f.BeginInvoke((MethodInvoker)delegate { a(f); busy = false; });
                    }
                    else f.DialogResult = DialogResult.Cancel;
                }
            };
            // Started here so it is already ticking when a test's first click blocks in a dialog.
            closer.Start();
        }

        public void Dispose()
        {
            closer.Dispose();
            if (w != null) w.Dispose();
            // File.Delete does nothing when no test wrote the file.
            File.Delete(settings);
        }

        void Sql(string sql) { TestDb.Exec(cnn, sql); }

        /// <summary>
        /// Each row comes back as one string with its columns joined by '|', such as "1|Pressure".
        /// </summary>
        List<string> Rows(string sql) { return TestDb.Rows(cnn, sql); }

        /// <summary>
        /// Builds and shows the window, lets its load run through DoEvents, then selects a page by
        /// sending a left click on root node number node to the tree's own handler; ItemManage
        /// tests pass 1 for options and 2 for units, CardManage tests pass 1 for exceptions.
        /// </summary>
        T Open<T>(int node = 0) where T : Form, new()
        {
            w = new T();
            w.Show();
            Application.DoEvents();
            AdvTree t = Get<AdvTree>(w, "advTree1");
            Call(w, "advTree1_NodeClick", t, new TreeNodeMouseEventArgs(t.Nodes[node], MouseButtons.Left, 1, 0, 0, 0));
            return (T)w;
        }

        /// <summary>Opens the editor for a new row, then the one for the list's first row, each running its own action.</summary>
        void AddThenRename(Action<Form> add, string list, Action<Form> rename)
        {
            // Each action must be stored before its click, because the click only returns after
            // the editor it opens has closed.
            dialog = add;
            Call(w, "buttonItem1_Click");
            // The rename editor works on the selected row; in the tests that use this, the list
            // holds only the row just added.
            Get<ListView>(w, list).Items[0].Selected = true;
            dialog = rename;
            Call(w, "buttonItem2_Click");
        }

        static string[] Texts(ListView l)
        {
            return l.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        [Fact]
        public void CheckItemIsAddedAndRenamedKeepingItsComments()
        {
            // Adds with a name, type index 1 and a comment, then renames; the stored row keeps ID
            // 1, the type and the comment, and the list shows only the new name.
            Open<ItemManage>();
            AddThenRename(f =>
            {
                Get<TextBox>(f, "textBox1").Text = "Pressure";
                Get<ComboBox>(f, "comboBoxEx1").SelectedIndex = 1;
                Get<TextBox>(f, "textBox2").Text = "pump room";
                Call(f, "buttonX5_Click");
            }, "listViewEx1", f =>
            {
                Get<TextBox>(f, "textBox1").Text = "Oil pressure";
                Call(f, "buttonX5_Click");
            });

            Assert.Equal(new[] { "1|Oil pressure|1|pump room" }, Rows("SELECT ItemID, ItemName, ItemType, Comments FROM ItemTable"));
            Assert.Equal(new[] { "Oil pressure" }, Texts(Get<ListView>(w, "listViewEx1")));
        }

        [Fact]
        public void RefusedItemNameShowsOnlyItsMessageAndKeepsTheEditorOpen()
        {
            Sql("INSERT INTO ItemTable (ItemID, ItemName, ItemType) VALUES (1, 'Pressure', 0)");
            Open<ItemManage>();
            // Records whether the editor was visible before each press; the last value is taken
            // before the third press, so it shows the editor survived two refused names.
            bool open = false;
            dialog = f =>
            {
                // An empty name, a duplicate, then a new name, all in the same editor.
                foreach (string name in new[] { "", "Pressure", "Oil" })
                {
                    open = f.Visible;
                    Get<TextBox>(f, "textBox1").Text = name;
                    Call(f, "buttonX5_Click");
                }
            };
            Call(w, "buttonItem1_Click");

            Assert.True(open);
            // One message per press: two refusals and the success note, with no extra box.
            Assert.Equal(3, boxes.Count);
            Assert.Contains("input the item name", boxes[0]);
            Assert.Contains("is exists", boxes[1]);
            Assert.Contains("has been added", boxes[2]);
            // The new name takes ID 2, next to the existing 1.
            Assert.Equal(new[] { "1|Pressure", "2|Oil" }, Rows("SELECT ItemID, ItemName FROM ItemTable ORDER BY ItemID"));
        }

        [Fact]
        public void OptionsAreAddedOneAfterAnotherAndRenamed()
        {
            // Only ID 1 is in use at the start, so "Bad" takes 0 and "Broken" takes 2.
            Sql("INSERT INTO LogicTable (LogicID, LogicName) VALUES (1, 'Good')");
            Open<ItemManage>(1);
            // Message boxes in this test are answered Yes, and both new options are entered
            // through one editor.
            answer = DialogResult.Yes;
            dialog = f =>
            {
                Get<TextBox>(f, "textBoxX1").Text = "Bad";
                Call(f, "buttonX1_Click");
                Get<TextBox>(f, "textBoxX1").Text = "Broken";
                Call(f, "buttonX1_Click");
            };
            Call(w, "buttonItem1_Click");
            ListView list = Get<ListView>(w, "listViewEx2");
            // Row 1 holds "Good" (ID 1), which is renamed; the list follows ID order, as the final
            // check shows.
            list.Items[1].Selected = true;
            dialog = f =>
            {
                Get<TextBox>(f, "textBoxX1").Text = "Fine";
                Call(f, "buttonX1_Click");
            };
            Call(w, "buttonItem2_Click");

            // Without dispatch, new options take the lowest free id next to a used one.
            Assert.Equal(new[] { "0|Bad", "1|Fine", "2|Broken" }, Rows("SELECT LogicID, LogicName FROM LogicTable ORDER BY LogicID"));
            Assert.Equal(new[] { "Bad", "Fine", "Broken" }, Texts(list));
        }

        [Fact]
        public void UnitIsAddedAndRenamed()
        {
            // Node 2 opens the units page, whose add and rename go through buttonX2_Click.
            Open<ItemManage>(2);
            AddThenRename(f =>
            {
                Get<TextBox>(f, "textBoxX1").Text = "kPa";
                Call(f, "buttonX2_Click");
            }, "listViewEx3", f =>
            {
                Get<TextBox>(f, "textBoxX1").Text = "MPa";
                Call(f, "buttonX2_Click");
            });

            Assert.Equal(new[] { "1|MPa" }, Rows("SELECT UnitID, UnitName FROM UnitTable"));
            Assert.Equal(new[] { "MPa" }, Texts(Get<ListView>(w, "listViewEx3")));
        }

        [Fact]
        public void WithDispatchToChildRoutesNoEditorGoesPast250Ids()
        {
            // The dispatch setting is written before the window is built.
            File.WriteAllText(settings, "<Settings><DispatchDataToChildRoute>1</DispatchDataToChildRoute></Settings>");
            // IDT rows with tid 1 to 250 give IDs 0 to 249 in each of the three tables, filling
            // every ID below 250.
            Sql("INSERT INTO ItemTable (ItemID, ItemName, ItemType) SELECT tid - 1, CAST(tid AS nvarchar(10)), 0 FROM IDT WHERE tid <= 250");
            Sql("INSERT INTO LogicTable (LogicID, LogicName) SELECT tid - 1, CAST(tid AS nvarchar(10)) FROM IDT WHERE tid <= 250");
            Sql("INSERT INTO UnitTable (UnitID, UnitName) SELECT tid - 1, CAST(tid AS nvarchar(10)) FROM IDT WHERE tid <= 250");
            Open<ItemManage>();
            // Each tuple holds a page node, that page's name box and its save handler.
            foreach (var page in new[] { Tuple.Create(0, "textBox1", "buttonX5_Click"), Tuple.Create(1, "textBoxX1", "buttonX1_Click"), Tuple.Create(2, "textBoxX1", "buttonX2_Click") })
            {
                AdvTree t = Get<AdvTree>(w, "advTree1");
                Call(w, "advTree1_NodeClick", t, new TreeNodeMouseEventArgs(t.Nodes[page.Item1], MouseButtons.Left, 1, 0, 0, 0));
                dialog = f =>
                {
                    Get<TextBox>(f, page.Item2).Text = "Extra";
                    Call(f, page.Item3);
                };
                Call(w, "buttonItem1_Click");
            }

            // Each of the three pages refuses with a message containing "full".
            Assert.Equal(3, boxes.Count);
            Assert.All(boxes, b => Assert.Contains("full", b));
            // No table gained an ID above 249.
            Assert.Empty(Rows("SELECT ItemID FROM ItemTable WHERE ItemID > 249 UNION ALL SELECT LogicID FROM LogicTable WHERE LogicID > 249 UNION ALL SELECT UnitID FROM UnitTable WHERE UnitID > 249"));
        }

        [Fact]
        public void SpotCardMustBeFreeAndAbove300()
        {
            // Card 400 belongs to a spot and card 500 to a user, so both are refused as occupied.
            Sql("INSERT INTO Cards (ID, CardID, Name, Removed) VALUES (2, '00000400', 'Gate', 0)");
            Sql("INSERT INTO Users (UserID, UserName, CardID, Removed) VALUES (2, 'Bob', '00000500', 0)");
            Open<CardManage>();
            dialog = f =>
            {
                Get<TextBox>(f, "textBoxX1").Text = "Hall";
                // One editor tries four cards in turn; the third is refused by a check whose
                // message mentions 300, and only the fourth is stored.
                foreach (string card in new[] { "00000400", "00000500", "0000012B", "00000600" })
                {
                    Get<TextBox>(f, "textBoxX2").Text = card;
                    Call(f, "buttonX1_Click");
                }
            };
            Call(w, "buttonItem1_Click");

            // Three refusals, plus a fourth box that follows the accepted card.
            Assert.Equal(4, boxes.Count);
            Assert.Contains("occupied", boxes[0]);
            Assert.Contains("occupied", boxes[1]);
            Assert.Contains("300", boxes[2]);
            // The new spot takes ID 3 after the seeded 2.
            Assert.Equal(new[] { "2|00000400|Gate", "3|00000600|Hall" }, Rows("SELECT ID, CardID, Name FROM Cards WHERE ID > 1 ORDER BY ID"));
            DataGridView grid = Get<DataGridView>(w, "dataGridViewX1");
            Assert.Equal("Hall", grid.Rows[1].Cells[2].Value);
        }

        [Fact]
        public void ExceptionNameIsLimitedTo28HalfWidthPlaces()
        {
            Open<CardManage>(1);
            dialog = f =>
            {
                TextBox box = Get<TextBox>(f, "textBox1");
                // The same character repeated: fifteen copies are refused as too long, fourteen
                // are accepted.
                box.Text = new string('\u6F0F', 15);
                Call(f, "button1_Click");
                box.Text = new string('\u6F0F', 14);
                Call(f, "button1_Click");
            };
            Call(w, "buttonItem1_Click");

            Assert.Contains("too long", boxes[0]);
            // In the empty table the new exception gets InnerID and ExceptionID 1.
            Assert.Equal(new[] { "1|1|" + new string('\u6F0F', 14) }, Rows("SELECT InnerID, ExceptionID, ExceptionName FROM ExceptionTable"));
            Assert.Equal(new string('\u6F0F', 14), Get<DataGridView>(w, "dataGridViewX1").Rows[0].Cells[2].Value);
        }

        [Fact]
        public void SearchWrapsToTheTop()
        {
            Sql("INSERT INTO Cards (ID, CardID, Name, Removed) VALUES (2, '00000402', 'North gate', 0), (3, '00000403', 'Hall', 0), (4, '00000404', 'South gate', 0), (5, '00000405', 'Yard', 0)");
            Open<CardManage>();
            DataGridView grid = Get<DataGridView>(w, "dataGridViewX1");
            // Search starts from the current cell in row 2; the expected stop is row 0, so the
            // search has to go past the last row and back to the top.
            grid.CurrentCell = grid.Rows[2].Cells[2];
            // Upper case, while the card names are in lower case.
            Get<TextBox>(w, "textBoxX1").Text = "GATE";
            Call(w, "buttonX1_Click");

            Assert.Equal(0, grid.CurrentCell.RowIndex);
        }
    }
}
