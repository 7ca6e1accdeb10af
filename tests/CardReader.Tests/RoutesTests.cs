/*
 * Drives the route forms, Routes and Route010105, along with RouteMemberEditor and DataQuery,
 * through private handlers and real control events. Each test runs against a fresh database and
 * compares table rows, read back as "|"-joined strings with times as HH:mm, and tree, list and
 * grid contents. A timer set up in the constructor handles modal dialogs: it records each message
 * box and gives it the current answer, runs the test's callback on the next other dialog, and
 * cancels any other dialog still open. Open keeps the form it opens in w, which Pick and Tick work
 * on and Dispose frees.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevComponents.AdvTree;
using Xunit;
using static CardReader.Tests.Reflect;

namespace CardReader.Tests
{
    /// <summary>
    /// The two route editors, Routes (check-item routes, plans) and Route010105 (exception routes),
    /// driven through their own handlers against a fresh database.
    /// </summary>
    public class RoutesTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts from its own fresh
        /// database.
        /// </summary>
        readonly string cnn = TestDb.Fresh();
        readonly List<string> boxes = new List<string>();
        readonly Timer closer = new Timer { Interval = 50 };
        /// <summary>
        /// OK is the default answer here; tests that confirm a removal set Yes first.
        /// </summary>
        DialogResult answer = DialogResult.OK;
        // Run on the next dialog the code opens (after this tick, so the boxes it opens are answered
        // too); a dialog left open after it is cancelled.
        Action<Form> dialog;
        /// <summary>
        /// The dialog whose callback is queued or running. The timer leaves it alone until the
        /// callback returns and clears the field.
        /// </summary>
        Form busy;
        /// <summary>
        /// The form opened last by Open; Pick, Tick and Dispose use it.
        /// </summary>
        Form w;

        public RoutesTests()
        {
            UserInfo.UserID = 1;
            UserInfo.GroupID = 1;
            // UserInfo is static, so each test instance resets the operator and rights. The permit
            // list starts empty so tests can see routes being added to it.
            UserInfo.UserRight = new Rights { SetRoute = true, Plan = true, EditCheckItem = true };
            UserInfo.RoutePermit = new List<string>();
            closer.Tick += delegate
            {
                // The open forms are copied to a list first because answering or cancelling
                // changes Application.OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    // A form whose type has a private msgbox_text field counts as a message box:
                    // its text is recorded and setting DialogResult closes it.
                    if (text != null) { boxes.Add((string)text.GetValue(f)); f.DialogResult = answer; }
                    else if (dialog != null)
                    {
                        // The callback is taken and the field cleared in the same tick, so later
                        // ticks cannot start it a second time.
                        Action<Form> a = dialog;
                        dialog = null;
                        busy = f;
                        // busy is cleared only after the callback returns. Until then this dialog
                        // is neither cancelled nor given a callback, while other boxes it opens
                        // are still answered.
                        f.BeginInvoke((MethodInvoker)delegate { a(f); busy = null; });
                    }
                    else if (f != busy) f.DialogResult = DialogResult.Cancel;
                }
            };
            closer.Start();
        }

        public void Dispose()
        {
            closer.Dispose();
            // Only the form kept in w is disposed. RouteMemberEditor and DataQuery are disposed by
            // their own using blocks.
            if (w != null) w.Dispose();
        }

        void Sql(string sql) { TestDb.Exec(cnn, sql); }

        /// <summary>
        /// Rows are "|"-joined and DateTime columns are formatted as HH:mm, so times compare as
        /// text like "08:00" whatever the stored date.
        /// </summary>
        List<string> Rows(string sql) { return TestDb.Rows(cnn, sql, "|", "HH:mm"); }

        void Seed()
        {
            // Route 2 is a sub-route of route 1 through ParentID 1; routes 1 and 3 are top level.
            Sql("INSERT INTO Route (RouteID, Name, ParentID) VALUES (1, 'North', 0), (2, 'North Gate', 1), (3, 'South', 0)");
            // Spot IDs 2, 3 and 4 are Gate, Hall and Yard, which the later asserts use both by ID
            // and by name.
            Sql("INSERT INTO Cards (ID, CardID, Name, Removed) VALUES (2, '00000102', 'Gate', 0), (3, '00000103', 'Hall', 0), (4, '00000104', 'Yard', 0)");
        }

        T Open<T>() where T : Form, new()
        {
            w = new T();
            w.Show();
            // DoEvents lets Load run before the test reads or changes the form.
            Application.DoEvents();
            return (T)w;
        }

        /// <summary>Selects a node of a tree, and clicks it when the form acts on clicks.</summary>
        void Pick(string tree, string name, string click = null)
        {
            AdvTree t = Get<AdvTree>(w, tree);
            Node n = t.FindNodeByName(name);
            // The node is selected before any handler is called, since handlers may read the
            // tree's selection.
            t.SelectedNode = n;
            // Without a click handler name the node is only selected, which is enough for forms
            // that react to selection itself.
            if (click != null) Call(w, click, t, new TreeNodeMouseEventArgs(n, MouseButtons.Left, 1, 0, 0, 0));
        }

        [Fact]
        public void NewRouteIsMadeUnderTheSelectedRouteWithAccessForItsMakersGroup()
        {
            Seed();
            // Operator 5 in group 1: the new route's access row must be for the group, not the
            // operator.
            UserInfo.UserID = 5;
            Open<Routes>();
            Pick("advTree1", "1");
            dialog = f =>
            {
                // The padding spaces must be trimmed, since the stored name is "West".
                Get<TextBox>(f, "textBoxX1").Text = " West ";
                // A bare null argument reaches Call as a null params array. Call turns it into {
                // null } and then, for a two-argument handler, into (null, EventArgs.Empty).
                Call(f, "buttonX2_Click", null);
            };
            Call(w, "buttonX1_Click");

            // The new route takes the next free ID, 4, and the selected route 1 as its parent.
            Assert.Equal(new[] { "West|1" }, Rows("SELECT Name, ParentID FROM Route WHERE RouteID = 4"));
            Assert.Equal(new[] { "4" }, Rows("SELECT RouteID FROM Manage WHERE ManageGroupID = 1 AND AllowAccess = 1 AND RouteType = 0"));
            Node made = Get<AdvTree>(w, "advTree1").FindNodeByName("4");
            Assert.Equal("West", made.Text);
            Assert.Equal("1", made.Parent.Name);
            // The in-memory permit list is updated too, so the operator can use the route without
            // logging in again.
            Assert.Contains("4", UserInfo.RoutePermit);
        }

        [Fact]
        public void SpotsAddedInTheMemberDialogAreTheRouteSpotsInOrder()
        {
            Seed();
            Open<Routes>();
            // Clicking route 1 loads its spots, which buttonX4's member dialog starts from.
            Pick("advTree1", "1", "advTree1_NodeClick");
            dialog = f =>
            {
                ListView other = Get<ListView>(f, "listViewEx2");
                // Yard, the third spot offered, is added first, alone.
                other.Items[2].Selected = true;
                Call(f, "buttonX1_Click", null);
                // After Yard has been added, items 0 and 1 are expected to be Gate and Hall, added
                // together in list order.
                other.Items[0].Selected = true;
                other.Items[1].Selected = true;
                Call(f, "buttonX1_Click", null);
                // The dialog is closed with OK from inside the callback.
                f.DialogResult = DialogResult.OK;
            };
            Call(w, "buttonX4_Click");

            // Orders follow the adding order, 1 to 3, giving Yard, Gate, Hall.
            Assert.Equal(new[] { "4|1", "2|2", "3|3" }, Rows("SELECT LocusID, Orders FROM RouteSetting WHERE RouteID = 1 ORDER BY Orders"));
            AdvTree spots = Get<AdvTree>(w, "advTree3");
            // Cell 2 of each spot node shows the spot's name.
            Assert.Equal(new[] { "Yard", "Gate", "Hall" }, Enumerable.Range(0, spots.Nodes.Count).Select(i => spots.Nodes[i].Cells[2].Text).ToArray());
        }

        [Fact]
        public void RemovingASpotTakesWhatIsSetOnItAndRenumbersTheRest()
        {
            Seed();
            // Route 3 also uses spot 2, so the removal below can be checked to keep route 3's
            // rows.
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1), (2, 1, 3, 2), (3, 1, 4, 3), (4, 3, 2, 1)");
            Sql("INSERT INTO RouteCheckItem (RouteCheckItemID, RouteID, LocusID, ItemID, ItemType, DefaultValue, MaxValue, MinValue, RouteUnitID) VALUES (1, 1, 2, 0, 0, 5, 9, 1, 0), (2, 3, 2, 0, 0, 5, 9, 1, 0)");
            Sql("INSERT INTO SpotOptionItemGroup (SpotOptionItemGroupID, ItemID, SpotID, RouteID, LogicOptionID, Orders) VALUES (1, 1, 2, 1, 0, 0), (1, 1, 2, 3, 0, 0)");
            Sql("INSERT INTO SpotExceptions (RouteID, SpotID, RouteExceptionID, Orders) VALUES (1, 2, 0, 1), (3, 2, 0, 1)");
            // This editor is made here rather than through Open, so w is not set, and the using
            // block disposes it.
            using (RouteMemberEditor f = new RouteMemberEditor())
            {
                f.pRouteID = 1;
                f.Show();
                // The first item is spot 2 (Gate).
                Get<ListView>(f, "listViewEx1").Items[0].Selected = true;
                Call(f, "buttonX2_Click", null);
            }

            // Hall and Yard move up from Orders 2 and 3 to 1 and 2.
            Assert.Equal(new[] { "3|1", "4|2" }, Rows("SELECT LocusID, Orders FROM RouteSetting WHERE RouteID = 1 ORDER BY Orders"));
            foreach (string table in new[] { "RouteCheckItem", "SpotOptionItemGroup", "SpotExceptions" })
                Assert.Equal(new[] { "3" }, Rows("SELECT RouteID FROM " + table));
        }

        [Fact]
        public void PlanTemplateIsSavedUnderANewNameAndTheTemplatePlanLoads()
        {
            Seed();
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1)");
            Sql("INSERT INTO PlanDetails (PlanDetailsID, PlanID, RouteID, LocusID, PatrolManID, BTime, ETime, PlanMonth) VALUES (1, 1, 1, 2, 0, '2000-01-03 08:00:00', '2000-01-03 09:00:00', 1), (2, 2, 1, 2, 0, '2024-05-03 08:00:00', '2024-05-03 09:00:00', 5)");
            Routes r = Open<Routes>();
            Pick("advTree1", "1", "advTree1_NodeClick");
            // From 22:00 to 06:00, an end time earlier than the start.
            Get<DevComponents.Editors.DateTimeAdv.DateTimeInput>(r, "dateTimeInput1").Value = new DateTime(2024, 1, 1, 22, 0, 0);
            Get<DevComponents.Editors.DateTimeAdv.DateTimeInput>(r, "dateTimeInput2").Value = new DateTime(2024, 1, 1, 6, 0, 0);
            Get<CheckBox>(r, "checkBoxX1").Checked = true;
            // The two ticked boxes are expected to be saved as NextDay 1 and InspectorMode 1.
            Get<CheckBox>(r, "checkBoxX6").Checked = true;
            dialog = f => { Get<TextBox>(f, "textBoxX1").Text = "Night"; Call(f, "buttonX2_Click", null); };
            Call(r, "buttonX30_Click");
            // The same name again is refused by the dialog, and nothing more is saved.
            dialog = f => { Get<TextBox>(f, "textBoxX1").Text = "night"; Call(f, "buttonX2_Click", null); };
            // "night" differs from "Night" only in case, yet it is refused with the one message
            // box asserted below.
            Call(r, "buttonX30_Click");

            Assert.Equal(new[] { "1|1|22:00|06:00" }, Rows("SELECT NextDay, InspectorMode, FromTime, ToTime FROM PlanTemplates WHERE TemplateName = 'Night' AND RouteID = 1"));
            Assert.Single(boxes);

            // buttonX50 loads the template plan into the data grid and sets bInTemplate.
            Call(r, "buttonX50_Click");
            DataGridView grid = Get<DataGridView>(r, "dataGridViewX3");
            // Cell 2 of each grid row holds the spot name.
            Assert.Equal(new[] { "Gate" }, grid.Rows.Cast<DataGridViewRow>().Select(x => x.Cells[2].Value.ToString()).ToArray());
            Assert.True(Get<bool>(r, "bInTemplate"));
        }

        [Fact]
        public void WheelOverThePlanTreeKeepsTheEditedTimesOfTheSpot()
        {
            Seed();
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1), (2, 1, 3, 2)");
            Routes r = Open<Routes>();
            Pick("advTree1", "1", "advTree1_NodeClick");
            Get<DevComponents.Editors.DateTimeAdv.DateTimeInput>(r, "dateTimeInput1").Value = new DateTime(2024, 1, 1, 8, 0, 0);
            Get<DevComponents.Editors.DateTimeAdv.DateTimeInput>(r, "dateTimeInput2").Value = new DateTime(2024, 1, 1, 9, 0, 0);
            // These two buttons build a plan in advTree2 with one child node per spot of route 1,
            // starting from 08:00 to 09:00.
            Call(r, "buttonX32_Click");
            Call(r, "buttonX26_Click_1");
            AdvTree plan = Get<AdvTree>(r, "advTree2");
            // The second spot node is edited; the first stays as a check.
            Node spot = plan.Nodes[0].Nodes[1];
            plan.SelectedNode = spot;
            Get<DevComponents.Editors.DateTimeAdv.DateTimeInput>(r, "dt1").Value = new DateTime(2024, 1, 1, 8, 15, 0);
            Get<DevComponents.Editors.DateTimeAdv.DateTimeInput>(r, "dt2").Value = new DateTime(2024, 1, 1, 8, 45, 0);
            // Edit is set directly, as if the time editors had been opened on this node.
            Set(r, "Edit", true);
            // One wheel notch down (delta -120) must write the dt1 and dt2 values into the
            // selected node and hide the editors rather than drop the edit.
            Call(r, "advTree2_MouseWheel", plan, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));

            // ToLongTimeString follows the current culture on both sides, so the compare holds in
            // any locale.
            Assert.Equal(new DateTime(1, 1, 1, 8, 15, 0).ToLongTimeString(), spot.Cells[2].Text);
            Assert.Equal(new DateTime(1, 1, 1, 8, 45, 0).ToLongTimeString(), spot.Cells[3].Text);
            Assert.Equal("2", spot.Tag);
            Assert.False(Get<Control>(r, "dt1").Visible);
            // The first spot keeps its 08:00 start.
            Assert.Equal(new DateTime(1, 1, 1, 8, 0, 0).ToLongTimeString(), plan.Nodes[0].Nodes[0].Cells[2].Text);
        }

        [Fact]
        public void TheUnitEditorOffersTheUnitsAndKeepsTheChosenOne()
        {
            // The unit combo is expected to offer exactly these names, in this order.
            Sql("INSERT INTO UnitTable (UnitID, UnitName) VALUES (3, 'kPa'), (4, 'mm')");
            Routes r = Open<Routes>();
            ListView detail = Get<ListView>(r, "listViewEx2");
            foreach (string s in new[] { "Max", "Min", "Default", "Unit" })
                detail.Items.Add(new ListViewItem(new[] { s, "0" }));
            detail.Items[3].Selected = true;
            ComboBox units = Get<ComboBox>(r, "comboBoxEx6");
            Assert.Equal(new[] { "kPa", "mm" }, units.Items.Cast<object>().Select(o => o.ToString()).ToArray());
            // Index 1 is "mm", from the list asserted above.
            units.SelectedIndex = 1;
            detail.Items[3].Selected = false;
            // Moving the selection off the unit row is what writes the chosen unit back into that
            // row.
            detail.Items[0].Selected = true;

            Assert.Equal("mm", detail.Items[3].SubItems[1].Text);
            // The row's Tag holds the unit's ID, 4 for "mm", while its text shows the name.
            Assert.Equal("4", detail.Items[3].Tag);
        }

        [Fact]
        public void ANumericAndAnOptionItemAreAddedToTheSelectedSpot()
        {
            Seed();
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1), (2, 1, 3, 2)");
            Routes r = Open<Routes>();
            Pick("advTree1", "1", "advTree1_NodeClick");
            // Spot 3 (Hall) gets the new items.
            Pick("advTree3", "3");
            // The drop-down with the item editors is opened before its fields are filled.
            Get<DevComponents.DotNetBar.Controls.TextBoxDropDown>(r, "textBoxDropDown2").ShowDropDown();
            Get<ComboBox>(r, "comboBoxEx1").Text = "Pressure";
            Get<ComboBox>(r, "comboBoxEx2").Text = "kPa";
            Get<DevComponents.Editors.DoubleInput>(r, "doubleInput1").Value = 9;
            Get<DevComponents.Editors.DoubleInput>(r, "doubleInput2").Value = 1;
            // Max 9, min 1, default 5, read back below as "5|9|1" in default, max, min order.
            Get<DevComponents.Editors.DoubleInput>(r, "doubleInput3").Value = 5;
            Call(r, "buttonX16_Click");
            Get<ComboBox>(r, "comboBoxEx1").Text = "Door";
            // Tab 1 holds the option editor, so "Door" becomes an option item of ItemType 1.
            Get<DevComponents.DotNetBar.TabControl>(r, "tabControl1").SelectedTabIndex = 1;
            foreach (string o in new[] { "Open", "Shut" })
            {
                Get<ComboBox>(r, "comboBoxEx5").Text = o;
                // Each call adds the option typed in comboBoxEx5, Open then Shut.
                Call(r, "buttonX17_Click");
            }
            Get<ListView>(r, "listViewEx3").Items[1].Selected = true;
            // buttonX21 is expected to make the selected option, Shut, the item's default.
            Call(r, "buttonX21_Click");
            Call(r, "buttonX16_Click");

            // Item rows for route 1, spot 3, with their unit name; the unit join matches only
            // numeric items (ItemType 0), so option items show a blank unit.
            const string items = "SELECT ItemName, RouteCheckItem.ItemType, CAST(DefaultValue AS int), CAST(MaxValue AS int), CAST(MinValue AS int), ISNULL(UnitName, '') FROM RouteCheckItem INNER JOIN CheckTable ON CheckTableID = RouteCheckItem.ItemID AND CheckTable.RouteID = RouteCheckItem.RouteID INNER JOIN ItemTable ON ItemTable.ItemID = CheckTable.ItemID LEFT JOIN RouteUnit ON RouteUnit.RouteUnitID = RouteCheckItem.RouteUnitID AND RouteUnit.RouteID = RouteCheckItem.RouteID AND RouteCheckItem.ItemType = 0 LEFT JOIN UnitTable ON UnitTable.UnitID = RouteUnit.UnitID WHERE RouteCheckItem.RouteID = 1 AND LocusID = 3 ORDER BY RouteCheckItemID";
            List<string> rows = Rows(items);
            Assert.Equal("Pressure|0|5|9|1|kPa", rows[0]);
            const string options = "SELECT LogicName, RouteLogicItemID FROM SpotOptionItemGroup INNER JOIN RouteCheckItem ON RouteCheckItem.ItemID = SpotOptionItemGroup.ItemID AND RouteCheckItem.RouteID = SpotOptionItemGroup.RouteID AND RouteCheckItem.LocusID = SpotID INNER JOIN RouteLogicItems ON RouteLogicItemID = LogicOptionID AND RouteLogicItems.RouteID = SpotOptionItemGroup.RouteID INNER JOIN LogicTable ON LogicTable.LogicID = RouteLogicItems.LogicID WHERE SpotID = 3 AND RouteCheckItem.ItemType = 1 ORDER BY SpotOptionItemGroup.Orders";
            List<string> opts = Rows(options);
            Assert.Equal(new[] { "Open", "Shut" }, opts.Select(o => o.Split('|')[0]).ToArray());
            // The option item's DefaultValue must equal Shut's RouteLogicItemID, which is read
            // back rather than written into the expected text.
            Assert.Equal("Door|1|" + opts[1].Split('|')[1] + "|0|0|", rows[1]);
            // Cell 3 of the spot node counts the spot's items, 2 here.
            Assert.Equal("2", Get<AdvTree>(r, "advTree3").FindNodeByName("3").Cells[3].Text);
            Assert.Empty(boxes);
        }

        [Fact]
        public void AnExistingItemTickedInThePickerIsAddedToTheSelectedSpot()
        {
            Seed();
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1), (2, 1, 3, 2)");
            // Items already defined, so the picker below has rows to offer.
            Sql("INSERT INTO ItemTable (ItemID, ItemName, ItemType) VALUES (1, 'Pressure', 0), (2, 'Door', 1)");
            Routes r = Open<Routes>();
            Pick("advTree1", "1", "advTree1_NodeClick");
            Pick("advTree3", "3");
            // PerformClick goes through the button's real Click wiring, not the handler alone.
            Get<Button>(r, "btnAddCheckItem").PerformClick();
            Assert.True(Get<Panel>(r, "panel8").Visible);
            foreach (DataGridViewRow row in Get<DataGridView>(r, "dgUsableCheckItems").Rows)
                row.Cells[0].Value = row.Cells["ItemName"].Value.ToString() == "Door";
            Get<Button>(r, "btnAddSelectedItemToSpot").PerformClick();

            Assert.Equal(new[] { "Door|1" }, Rows("SELECT ItemName, RouteCheckItem.ItemType FROM RouteCheckItem INNER JOIN CheckTable ON CheckTableID = RouteCheckItem.ItemID AND CheckTable.RouteID = RouteCheckItem.RouteID INNER JOIN ItemTable ON ItemTable.ItemID = CheckTable.ItemID WHERE RouteCheckItem.RouteID = 1 AND LocusID = 3"));
            Assert.Equal("Door", Get<ListView>(r, "lstSpotCheckItems").Items[0].Text);
            // The picker panel is hidden again after adding.
            Assert.False(Get<Panel>(r, "panel8").Visible);
            Assert.Empty(boxes);
        }

        [Fact]
        public void CopiedSpotItemsArePastedOnAnotherSpotAndOneIsRemovedWithItsOptions()
        {
            Seed();
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1), (2, 1, 3, 2)");
            Sql("INSERT INTO ItemTable (ItemID, ItemName, ItemType) VALUES (1, 'Pressure', 0), (2, 'Door', 1)");
            Sql("INSERT INTO LogicTable (LogicID, LogicName) VALUES (1, 'Open'), (2, 'Shut')");
            Sql("INSERT INTO CheckTable (CheckTableID, RouteID, ItemID) VALUES (1, 1, 1), (2, 1, 2)");
            Sql("INSERT INTO RouteLogicItems (RouteLogicItemID, RouteID, LogicID) VALUES (1, 1, 1), (2, 1, 2)");
            // Spot 2 holds a numeric Pressure (default 5, max 9, min 1) and the option item Door,
            // whose DefaultValue 2 is the RouteLogicItemID of Shut.
            Sql("INSERT INTO RouteCheckItem (RouteCheckItemID, RouteID, LocusID, ItemID, ItemType, DefaultValue, MaxValue, MinValue, RouteUnitID) VALUES (1, 1, 2, 1, 0, 5, 9, 1, 0), (2, 1, 2, 2, 1, 2, 0, 0, 0)");
            Sql("INSERT INTO SpotOptionItemGroup (SpotOptionItemGroupID, ItemID, SpotID, RouteID, LogicOptionID, Orders) VALUES (1, 2, 2, 1, 1, 1), (2, 2, 2, 1, 2, 2)");
            Routes r = Open<Routes>();
            Pick("advTree1", "1", "advTree1_NodeClick");
            Pick("advTree3", "2");
            // buttonX28 copies spot 2's items and buttonX33 pastes them onto the selected spot 3.
            Get<Button>(r, "buttonX28").PerformClick();
            Pick("advTree3", "3");
            Get<Button>(r, "buttonX33").PerformClick();

            const string items = "SELECT ItemName, CAST(DefaultValue AS int), CAST(MaxValue AS int), CAST(MinValue AS int) FROM RouteCheckItem INNER JOIN CheckTable ON CheckTableID = RouteCheckItem.ItemID AND CheckTable.RouteID = RouteCheckItem.RouteID INNER JOIN ItemTable ON ItemTable.ItemID = CheckTable.ItemID WHERE LocusID = 3 ORDER BY RouteCheckItemID";
            // DefaultValue minus LogicOptionID is 0 exactly for the option that is the item's
            // default.
            const string options = "SELECT LogicName, CAST(DefaultValue AS int) - LogicOptionID FROM SpotOptionItemGroup INNER JOIN RouteCheckItem ON RouteCheckItem.ItemID = SpotOptionItemGroup.ItemID AND RouteCheckItem.LocusID = SpotID INNER JOIN RouteLogicItems ON RouteLogicItemID = LogicOptionID AND RouteLogicItems.RouteID = SpotOptionItemGroup.RouteID INNER JOIN LogicTable ON LogicTable.LogicID = RouteLogicItems.LogicID WHERE SpotID = 3 ORDER BY SpotOptionItemGroup.Orders";
            List<string> pasted = Rows(items);
            Assert.Equal("Pressure|5|9|1", pasted[0]);
            Assert.StartsWith("Door|", pasted[1]);
            List<string> opts = Rows(options);
            Assert.Equal(new[] { "Open", "Shut" }, opts.Select(o => o.Split('|')[0]).ToArray());
            // The paste keeps Shut as Door's default on spot 3.
            Assert.Equal("Shut|0", opts[1]);
            Assert.Equal("2", Get<AdvTree>(r, "advTree3").FindNodeByName("3").Cells[3].Text);

            ListView spotItems = Get<ListView>(r, "lstSpotCheckItems");
            // Row 1 is Door on spot 3.
            spotItems.Items[1].Selected = true;
            Get<Button>(r, "btnRemoveCheckItem").PerformClick();

            Assert.Equal(new[] { "Pressure|5|9|1" }, Rows(items));
            Assert.Empty(Rows(options));
            // Spot 2 keeps both its option rows; only spot 3's options are removed with its Door
            // item.
            Assert.Equal(2, Rows("SELECT 1 FROM SpotOptionItemGroup WHERE SpotID = 2").Count);
            Assert.Equal("1", Get<AdvTree>(r, "advTree3").FindNodeByName("3").Cells[3].Text);
            // The list is updated at once, leaving only Pressure.
            Assert.Single(spotItems.Items);
            Assert.Empty(boxes);
        }

        [Fact]
        public void ARouteIsRenamedAndThenRemovedWithItsSubRoute()
        {
            Seed();
            // Spots are set on all three routes, and plan rows on routes 2 and 3.
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1), (2, 2, 3, 1), (3, 3, 4, 1)");
            Sql("INSERT INTO PlanDetails (PlanDetailsID, PlanID, RouteID, LocusID, PatrolManID) VALUES (1, 1, 2, 3, 0), (2, 2, 3, 4, 0)");
            Open<Routes>();
            Pick("advTree1", "1", "advTree1_NodeClick");
            dialog = f =>
            {
                Get<TextBox>(f, "textBoxX1").Text = "North Side";
                Call(f, "buttonX2_Click", null);
            };
            Call(w, "buttonX2_Click");
            // Renaming keeps ParentID 0, and the selected tree node shows the new name at once.
            Assert.Equal(new[] { "North Side|0" }, Rows("SELECT Name, ParentID FROM Route WHERE RouteID = 1"));
            Assert.Equal("North Side", Get<AdvTree>(w, "advTree1").SelectedNode.Text);

            answer = DialogResult.Yes;
            // Yes confirms the removal of route 1, which takes sub-route 2 with it.
            Call(w, "buttonX3_Click");

            foreach (string table in new[] { "Route", "RouteSetting", "PlanDetails" })
                Assert.Equal(new[] { "3" }, Rows("SELECT RouteID FROM " + table));
            Assert.Null(Get<AdvTree>(w, "advTree1").FindNodeByName("2"));
            // The spot tree that showed the removed route is emptied.
            Assert.Equal(0, Get<AdvTree>(w, "advTree3").Nodes.Count);
            Assert.Single(boxes);
        }

        [Fact]
        public void TickedSpotsMoveAndAreRemovedAndASpotIsRenamedAndNeedsConfirm()
        {
            Seed();
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1), (2, 1, 3, 2), (3, 1, 4, 3)");
            Sql("INSERT INTO RouteCheckItem (RouteCheckItemID, RouteID, LocusID, ItemID, ItemType, DefaultValue, MaxValue, MinValue, RouteUnitID) VALUES (1, 1, 3, 1, 0, 5, 9, 1, 0)");
            Routes r = Open<Routes>();
            Pick("advTree1", "1", "advTree1_NodeClick");
            AdvTree spots = Get<AdvTree>(r, "advTree3");
            spots.FindNodeByName("4").Checked = true;
            // Between them, buttonX9 on the ticked Yard and buttonX12 on the ticked Gate turn
            // order Gate, Hall, Yard into Yard, Gate, Hall.
            Call(r, "buttonX9_Click");
            spots.FindNodeByName("4").Checked = false;
            spots.FindNodeByName("2").Checked = true;
            Call(r, "buttonX12_Click");
            const string order = "SELECT LocusID, Orders FROM RouteSetting WHERE RouteID = 1 ORDER BY Orders";
            Assert.Equal(new[] { "4|1", "2|2", "3|3" }, Rows(order));
            spots.FindNodeByName("2").Checked = false;
            spots.FindNodeByName("3").Checked = true;
            // Removing the ticked Hall also removes its one check item.
            Call(r, "buttonX8_Click");
            Assert.Equal(new[] { "4|1", "2|2" }, Rows(order));
            Assert.Empty(Rows("SELECT RouteCheckItemID FROM RouteCheckItem"));

            Pick("advTree3", "2");
            // buttonX34 puts a TextBox into the spot tree to rename the selected spot.
            Call(r, "buttonX34_Click");
            TextBox editor = spots.Controls.OfType<TextBox>().Single();
            editor.Text = "Front Gate";
            // OnKeyDown is protected, so Enter is delivered by reflection; it commits the typed
            // name.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, new object[] { new KeyEventArgs(Keys.Enter) });
            Cell confirm = spots.FindNodeByName("2").Cells[4];
            confirm.Checked = true;
            // The after-check handler gets the confirm cell, which is cell 4, directly, because
            // setting Checked in code does not go through a user click.
            Call(r, "advTree3_AfterCheck", spots, new AdvTreeCellEventArgs(confirm));

            // The new name is read from Cards through the spot's ID, and isFingerCheck is set on
            // the spot's RouteSetting row.
            Assert.Equal(new[] { "Yard|0", "Front Gate|1" }, Rows("SELECT Name, isFingerCheck FROM RouteSetting INNER JOIN Cards ON ID = LocusID WHERE RouteID = 1 ORDER BY RouteSetting.Orders"));
            // Node text is the spot's position, and cell 2 its name.
            Assert.Equal(new[] { "1 Yard", "2 Front Gate" }, Enumerable.Range(0, spots.Nodes.Count).Select(i => spots.Nodes[i].Text + " " + spots.Nodes[i].Cells[2].Text));
            Assert.Empty(boxes);
        }

        [Fact]
        public void ASpotItemsValuesAndOptionsAreShownChangedAndSaved()
        {
            Seed();
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1)");
            Sql("INSERT INTO ItemTable (ItemID, ItemName, ItemType) VALUES (1, 'Pressure', 0), (2, 'Door', 1)");
            Sql("INSERT INTO LogicTable (LogicID, LogicName) VALUES (1, 'Open'), (2, 'Shut'), (3, 'Ajar')");
            Sql("INSERT INTO UnitTable (UnitID, UnitName) VALUES (3, 'kPa'), (4, 'mm')");
            Sql("INSERT INTO CheckTable (CheckTableID, RouteID, ItemID) VALUES (1, 1, 1), (2, 1, 2)");
            Sql("INSERT INTO RouteLogicItems (RouteLogicItemID, RouteID, LogicID) VALUES (1, 1, 1), (2, 1, 2)");
            Sql("INSERT INTO RouteUnit (RouteUnitID, UnitID, RouteID) VALUES (1, 3, 1)");
            // Pressure uses RouteUnit 1, which maps to kPa; Door's default 2 is the
            // RouteLogicItemID of Shut.
            Sql("INSERT INTO RouteCheckItem (RouteCheckItemID, RouteID, LocusID, ItemID, ItemType, DefaultValue, MaxValue, MinValue, RouteUnitID) VALUES (1, 1, 2, 1, 0, 5, 9, 1, 1), (2, 1, 2, 2, 1, 2, 0, 0, 0)");
            Sql("INSERT INTO SpotOptionItemGroup (SpotOptionItemGroupID, ItemID, SpotID, RouteID, LogicOptionID, Orders) VALUES (1, 2, 2, 1, 1, 1), (2, 2, 2, 1, 2, 2)");
            Routes r = Open<Routes>();
            Pick("advTree1", "1", "advTree1_NodeClick");
            Pick("advTree3", "2");
            ListView items = Get<ListView>(r, "lstSpotCheckItems"), detail = Get<ListView>(r, "listViewEx2");
            items.Items[0].Selected = true;
            // Selecting a numeric item fills the detail list with max, min, default and unit.
            Assert.Equal(new[] { "9", "1", "5", "kPa" }, detail.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
            detail.Items[0].Selected = true;
            // textBoxX4 edits the selected detail row, and the value is written back when the row
            // is unselected.
            Get<TextBox>(r, "textBoxX4").Text = "12";
            detail.Items[0].Selected = false;
            detail.Items[3].Selected = true;
            Get<ComboBox>(r, "comboBoxEx6").SelectedIndex = 1;
            // Saving is expected to store max 12 and switch the item's unit to mm.
            Call(r, "btnSaveOptionItems_Click");
            Assert.Equal(new[] { "12|1|5|mm" }, Rows("SELECT CAST(MaxValue AS int), CAST(MinValue AS int), CAST(DefaultValue AS int), UnitName FROM RouteCheckItem INNER JOIN RouteUnit ON RouteUnit.RouteUnitID = RouteCheckItem.RouteUnitID AND RouteUnit.RouteID = RouteCheckItem.RouteID INNER JOIN UnitTable ON UnitTable.UnitID = RouteUnit.UnitID WHERE RouteCheckItemID = 1"));

            items.Items[0].Selected = false;
            items.Items[1].Selected = true;
            // The default option shows in bold; the added space marks the bold row, so "Shut "
            // says Shut is Door's default.
            Assert.Equal(new[] { "Open", "Shut " }, detail.Items.Cast<ListViewItem>().Select(i => i.Text + (i.Font.Bold ? " " : "")));
            // Index 2 is expected to add Ajar, as the saved rows below show.
            Get<ComboBox>(r, "comboBoxEx7").SelectedIndex = 2;
            Call(r, "btnAddOptionItem_Click");
            detail.Items[0].Selected = true;
            Call(r, "btnRemoveOptionItem_Click");
            // After Open is removed, row 1 is Ajar, which becomes the default.
            detail.Items[1].Selected = true;
            Call(r, "btnSetDefaultOptionItem_Click");
            Call(r, "btnSaveOptionItems_Click");

            // Shut and Ajar remain in that order, with Ajar, value 0, as the default.
            Assert.Equal(new[] { "Shut|1", "Ajar|0" }, Rows("SELECT LogicName, CAST(DefaultValue AS int) - LogicOptionID FROM SpotOptionItemGroup INNER JOIN RouteCheckItem ON RouteCheckItem.ItemID = SpotOptionItemGroup.ItemID AND RouteCheckItem.LocusID = SpotID INNER JOIN RouteLogicItems ON RouteLogicItemID = LogicOptionID AND RouteLogicItems.RouteID = SpotOptionItemGroup.RouteID INNER JOIN LogicTable ON LogicTable.LogicID = RouteLogicItems.LogicID WHERE RouteCheckItemID = 2 ORDER BY SpotOptionItemGroup.Orders"));
            Assert.Empty(boxes);
        }

        [Fact]
        public void AnItemsUnitTakesSlotOneAndAPasteKeepsIt()
        {
            Seed();
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1), (2, 1, 3, 2)");
            Routes r = Open<Routes>();
            Pick("advTree1", "1", "advTree1_NodeClick");
            Pick("advTree3", "2");
            Get<ComboBox>(r, "comboBoxEx1").Text = "Pressure";
            Get<ComboBox>(r, "comboBoxEx2").Text = "kPa";
            // The first numeric item of the route takes RouteUnit 1 for kPa.
            Call(r, "buttonX16_Click");
            Call(r, "buttonX28_Click");
            Pick("advTree3", "3");
            Call(r, "buttonX33_Click");

            // The pasted copy gets its own RouteUnit row, ID 2, still pointing to kPa.
            Assert.Equal(new[] { "2|1|kPa", "3|2|kPa" }, Rows("SELECT LocusID, RouteCheckItem.RouteUnitID, UnitName FROM RouteCheckItem LEFT JOIN RouteUnit ON RouteUnit.RouteUnitID = RouteCheckItem.RouteUnitID AND RouteUnit.RouteID = RouteCheckItem.RouteID LEFT JOIN UnitTable ON UnitTable.UnitID = RouteUnit.UnitID ORDER BY LocusID"));
        }

        /// <summary>
        /// 08:00-09:00 on the work days of March 2024 (21 of them) at Gate and Hall.
        /// </summary>
        [Fact]
        public void AnAppliedPlanIsSeenInThePlanViewAndInDataQuery()
        {
            Seed();
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1), (2, 1, 3, 2)");
            Routes r = Open<Routes>();
            Pick("advTree1", "1", "advTree1_NodeClick");
            Get<DevComponents.Editors.DateTimeAdv.DateTimeInput>(r, "dateTimeInput4").Value = new DateTime(2024, 3, 1);
            // The plan runs over the whole month up to the last second of its last day.
            Get<DevComponents.Editors.DateTimeAdv.DateTimeInput>(r, "dateTimeInput5").Value = new DateTime(2024, 3, 31, 23, 59, 59);
            Get<DevComponents.Editors.DateTimeAdv.DateTimeInput>(r, "dateTimeInput1").Value = new DateTime(2024, 1, 1, 8, 0, 0);
            Get<DevComponents.Editors.DateTimeAdv.DateTimeInput>(r, "dateTimeInput2").Value = new DateTime(2024, 1, 1, 9, 0, 0);
            // checkBoxX4 is expected to be saved as DayMode 1.
            Get<CheckBox>(r, "checkBoxX4").Checked = true;
            Call(r, "buttonX32_Click");
            Call(r, "buttonX26_Click_1");
            // buttonX27 writes the plan built by the two previous buttons.
            Call(r, "buttonX27_Click");

            Assert.Equal(new[] { "1|08:00|09:00|1" }, Rows("SELECT PlanID, BeginTime, EndTime, DayMode FROM [Plan] WHERE RouteID = 1"));
            Assert.Equal(new[] { "2|08:00|09:00", "3|08:00|09:00" }, Rows("SELECT SpotID, FromTime, ToTime FROM PlanSpot WHERE PlanID = 1 ORDER BY PlanSpotID"));
            Node plan = Get<AdvTree>(r, "advTree2").Nodes[0];
            Assert.Equal(new[] { "Gate", "Hall" }, new[] { plan.Nodes[0].Text, plan.Nodes[1].Text });
            Get<DevComponents.Editors.DateTimeAdv.DateTimeInput>(r, "dateTimeInput6").Value = new DateTime(2024, 3, 1);
            Call(r, "buttonX41_Click");
            DataGridView grid = Get<DataGridView>(r, "dataGridViewX3");
            // 42 rows: each of the 21 days times the two spots.
            Assert.Equal(42, grid.Rows.Count);
            // The first row is Gate on the first day at 08:00, compared through DateTime's
            // current-culture text.
            Assert.Equal("Gate " + new DateTime(2024, 3, 1, 8, 0, 0), grid.Rows[0].Cells[2].Value + " " + grid.Rows[0].Cells[3].Value);
            Assert.Empty(boxes);

            string rpt = System.IO.Path.Combine(Application.StartupPath, "PatrolReportCommonPlan.rpt");
            // DataQuery is given the report file in Application.StartupPath, copied from the
            // output folder when it is not already there.
            if (!System.IO.File.Exists(rpt)) System.IO.File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PatrolReportCommonPlan.rpt"), rpt);
            using (DataQuery q = new DataQuery())
            {
                q.Show();
                Application.DoEvents();
                DevComponents.DotNetBar.Controls.ComboTree routes = Get<DevComponents.DotNetBar.Controls.ComboTree>(q, "comboTree1");
                // The route is chosen through the combo tree's inner AdvTree node.
                routes.SelectedNode = routes.AdvTree.FindNodeByName("1");
                Get<DateTimePicker>(q, "dateTimeInput1").Value = new DateTime(2024, 3, 1);
                Get<DateTimePicker>(q, "dateTimeInput2").Value = new DateTime(2024, 3, 31, 23, 59, 59);
                Get<Button>(q, "buttonX1").PerformClick();
                System.Data.DataTable report = Get<System.Data.DataTable>(q, "Report");
                Assert.Equal(42, report.Rows.Count);
                // No patrol records were seeded, so all 42 rows share one State value, asserted as
                // "2".
                Assert.All(report.Rows.Cast<System.Data.DataRow>(), row => Assert.Equal("2", row["State"].ToString()));
            }
            Assert.Empty(boxes);
        }

        [Fact]
        public void AStoredPlanOfThisMonthShowsItsSpotsAndInspectorWhenTheWindowOpensAndItsRouteIsChosen()
        {
            Seed();
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1), (2, 1, 3, 2)");
            Sql("INSERT INTO Users (UserID, UserName, CardID, Removed) VALUES (2, 'Bob', '00000500', 0)");
            DateTime first = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            // Last day of this month: for a 30-day month, the 1st plus one month minus one day
            // gives the 30th.
            string from = first.ToString("yyyy-MM-dd"), to = first.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
            Sql("INSERT INTO [Plan] (PlanID, RouteID, PlanName, BeginTime, EndTime, FromDate, ToDate) VALUES (1, 1, 'Morning', '" + from + " 08:00', '" + from + " 09:00', '" + from + "', '" + to + "')");
            // Two spots split the plan hour into 08:00-08:30 and 08:30-09:00, both for Bob.
            Sql("INSERT INTO PlanSpot (PlanSpotID, RouteID, SpotID, PlanID, FromTime, ToTime, IspectorID) VALUES (1, 1, 2, 1, '" + from + " 08:00', '" + from + " 08:30', 2), (2, 1, 3, 1, '" + from + " 08:30', '" + from + " 09:00', 2)");
            Routes r = Open<Routes>();
            Pick("advTree1", "1", "advTree1_NodeClick");

            AdvTree plans = Get<AdvTree>(r, "advTree2");
            // Choosing the route is enough to load its stored plan; no button is pressed.
            Assert.Equal(1, plans.Nodes.Count);
            Node plan = plans.Nodes[0];
            Assert.Equal("Morning", plan.Text);
            // Cell 5 of a spot node shows the inspector's name.
            Assert.Equal(new[] { "Gate|Bob", "Hall|Bob" }, new[] { plan.Nodes[0].Text + "|" + plan.Nodes[0].Cells[5].Text, plan.Nodes[1].Text + "|" + plan.Nodes[1].Cells[5].Text });
            Assert.Empty(boxes);
        }

        void SeedExceptionRoute()
        {
            Seed();
            // Route 1 holds spots 2 and 3; route 2 holds spot 4.
            Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (1, 1, 2, 1), (2, 1, 3, 2), (3, 2, 4, 1)");
            // Exceptions are linked by InnerID in the joins below.
            Sql("INSERT INTO ExceptionTable (InnerID, ExceptionID, ExceptionName) VALUES (1, 1, 'Broken'), (2, 2, 'Dirty'), (3, 3, 'Lost')");
        }

        /// <summary>Ticks the rows of the exception picker whose name is given.</summary>
        void Tick(params string[] names)
        {
            DataGridView g = Get<DataGridView>(w, "dgAvairableExceptions");
            foreach (DataGridViewRow row in g.Rows)
                row.Cells[0].Value = names.Contains(row.Cells[3].Value.ToString());
        }

        [Fact]
        public void RouteExceptionsAreAddedReorderedAndBoundToASpot()
        {
            SeedExceptionRoute();
            Route010105 r = Open<Route010105>();
            Pick("tvwRoute", "1");
            // One handler serves both add buttons, and the sender tells it which one was used:
            // btnAddItemG for the route, btnAddItem for the selected spot.
            Call(r, "btnAddItem_Click", Get<Control>(r, "btnAddItemG"));
            Tick("Broken", "Dirty");
            Call(r, "btnAddSelectedExceptions_Click");
            Get<ListView>(r, "lstRouteExceptions").Items[0].Checked = true;
            // Broken, checked, moves down past Dirty.
            Call(r, "btnMoveItemDownG_Click");
            Pick("tvwSpots", "3");
            Call(r, "btnAddItem_Click", Get<Control>(r, "btnAddItem"));
            Tick("Broken");
            // Spot 3 gets Broken alone.
            Call(r, "btnAddSelectedExceptions_Click");

            Assert.Equal(new[] { "Dirty", "Broken" }, Rows("SELECT ExceptionName FROM RouteExceptions INNER JOIN ExceptionTable ON RouteExceptions.ExceptionID = InnerID WHERE RouteID = 1 ORDER BY Orders"));
            Assert.Equal(new[] { "Broken|3|1" }, Rows("SELECT ExceptionName, SpotID, SpotExceptions.Orders FROM SpotExceptions INNER JOIN RouteExceptions ON SpotExceptions.RouteID = RouteExceptions.RouteID AND SpotExceptions.RouteExceptionID = RouteExceptions.RouteExceptionID INNER JOIN ExceptionTable ON RouteExceptions.ExceptionID = InnerID"));
            // Cell 3 of the spot node counts its exceptions.
            Assert.Equal("1", Get<AdvTree>(r, "tvwSpots").FindNodeByName("3").Cells[3].Text);
            // Row 1 is Broken, and column 2 counts the spots it is set on.
            Assert.Equal("1", Get<ListView>(r, "lstRouteExceptions").Items[1].SubItems[2].Text);
        }

        [Fact]
        public void RouteExceptionButtonsAreOffWithNoRouteChosen()
        {
            SeedExceptionRoute();
            Route010105 r = Open<Route010105>();
            string[] routeButtons = { "btnAddItemG", "btnRemoveItemG", "btnMoveItemUpG", "btnMoveItemDownG" };
            Pick("tvwRoute", "1");
            Assert.All(routeButtons, b => Assert.True(Get<Control>(r, b).Enabled));
            // Selecting the node named "0", which matches no seeded route ID, is expected to turn
            // all four buttons off.
            Pick("tvwRoute", "0");
            Assert.All(routeButtons, b => Assert.False(Get<Control>(r, b).Enabled));

            Pick("tvwRoute", "1");
            dialog = f =>
            {
                Get<TextBox>(f, "textBoxX1").Text = "West";
                Call(f, "buttonX2_Click", null);
            };
            Call(r, "btnAddNewRoute_Click");
            Assert.Null(Get<AdvTree>(r, "tvwRoute").SelectedNode);
            // After a new route is added the selection is cleared, so the route buttons go off
            // again.
            Assert.All(routeButtons, b => Assert.False(Get<Control>(r, b).Enabled));
        }

        [Fact]
        public void CopiedSpotExceptionsArePastedOnceOnAnotherSpot()
        {
            SeedExceptionRoute();
            Sql("INSERT INTO RouteExceptions (RouteExceptionID, RouteID, ExceptionID, Orders) VALUES (0, 1, 3, 0), (1, 1, 1, 1)");
            // Spot 2 lists Broken (1) before Lost (0).
            Sql("INSERT INTO SpotExceptions (RouteID, SpotID, RouteExceptionID, Orders) VALUES (1, 2, 1, 1), (1, 2, 0, 2)");
            Route010105 r = Open<Route010105>();
            Pick("tvwRoute", "1");
            Pick("tvwSpots", "2");
            Call(r, "btnCopyItem_Click");
            Pick("tvwSpots", "3");
            Call(r, "btnPasteItem_Click");
            // The second paste adds nothing, so each exception is on spot 3 once, in spot 2's
            // order.
            Call(r, "btnPasteItem_Click");

            Assert.Equal(new[] { "1", "0" }, Rows("SELECT RouteExceptionID FROM SpotExceptions WHERE RouteID = 1 AND SpotID = 3 ORDER BY Orders"));
            Assert.Equal(new[] { "Broken", "Lost" }, Get<ListView>(r, "lstExceptions").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
        }

        [Fact]
        public void RemovingARouteTakesItsSubRoutesAndTheirRows()
        {
            SeedExceptionRoute();
            // Both route 1 and route 3 have an exception row.
            Sql("INSERT INTO RouteExceptions (RouteExceptionID, RouteID, ExceptionID, Orders) VALUES (0, 1, 1, 0), (0, 3, 1, 0)");
            Sql("INSERT INTO SpotExceptions (RouteID, SpotID, RouteExceptionID, Orders) VALUES (1, 2, 0, 1)");
            Sql("INSERT INTO PlanDetails (PlanDetailsID, PlanID, RouteID, LocusID, PatrolManID) VALUES (1, 1, 2, 4, 0), (2, 2, 3, 4, 0)");
            Route010105 r = Open<Route010105>();
            Pick("tvwRoute", "1");
            answer = DialogResult.Yes;
            // Yes confirms removing route 1 with sub-route 2.
            Call(r, "btnRemoveRoute_Click");

            Assert.Equal(new[] { "3" }, Rows("SELECT RouteID FROM Route"));
            // All RouteSetting rows belonged to routes 1 and 2, so none are left.
            Assert.Empty(Rows("SELECT RouteID FROM RouteSetting"));
            Assert.Equal(new[] { "3" }, Rows("SELECT RouteID FROM RouteExceptions"));
            Assert.Empty(Rows("SELECT RouteID FROM SpotExceptions"));
            // Plan rows of the removed sub-route 2 go; route 3's stay.
            Assert.Equal(new[] { "3" }, Rows("SELECT RouteID FROM PlanDetails"));
            Assert.Null(Get<AdvTree>(r, "tvwRoute").FindNodeByName("2"));
        }

        [Fact]
        public void WithoutTheSetRouteRightTheRouteIsNotChanged()
        {
            SeedExceptionRoute();
            UserInfo.UserID = 5;
            UserInfo.GroupID = 2;
            // Without SetRoute, operator 5 of group 2 can still see every route through the permit
            // list.
            UserInfo.UserRight = new Rights { SetRoute = false };
            UserInfo.RoutePermit = new List<string> { "1", "2", "3" };
            Route010105 r = Open<Route010105>();
            Pick("tvwRoute", "1");
            // The spot button is off, yet both handlers are called directly to check that they
            // refuse by themselves.
            Assert.False(Get<Control>(r, "btnAddSpot").Enabled);
            Call(r, "btnAddNewRoute_Click");
            Call(r, "btnAddSpot_Click");

            // Each handler shows one refusal whose text contains "insufficient".
            Assert.Equal(2, boxes.Count(b => b.Contains("insufficient")));
            Assert.Equal(3, Rows("SELECT RouteID FROM Route").Count);
            // The refused add leaves the spot panel hidden.
            Assert.False(Get<Control>(r, "panelSpots").Visible);
        }
    }
}
