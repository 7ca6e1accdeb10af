/*
 * Drives the inspector, team, operator-group, login and clear-all forms through their private
 * handlers against a fresh database, then compares the rows written and the controls shown. A
 * WinForms timer started in the constructor handles every modal dialog. It records each message
 * box and gives it the current answer, hands the next other dialog to the test's callback, and
 * cancels any further one. The static UserInfo is reset to an operator with the needed rights for
 * each test, and Dispose closes the forms left open.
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
    /// Inspectors and teams (EmployeeManage and its two dialogs), operator groups (ManageGroup,
    /// ManageGroupEditor, UserEditor, then Login) and ClearAll, driven through their own handlers.
    /// </summary>
    public class PeopleTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own fresh database and
        /// connection string.
        /// </summary>
        readonly string cnn = TestDb.Fresh();
        /// <summary>
        /// Texts of the message boxes in the order they appeared; tests count them to check that
        /// exactly one confirmation or refusal came up.
        /// </summary>
        readonly List<string> boxes = new List<string>();
        /// <summary>
        /// Dialogs already handed to a callback. The timer skips them, so a dialog whose callback
        /// is still queued or running is neither cancelled nor given a second callback.
        /// </summary>
        readonly HashSet<Form> handled = new HashSet<Form>();
        /// <summary>
        /// Ticks every 50 ms; because it is a WinForms timer, it also fires inside the modal loops
        /// the forms start.
        /// </summary>
        readonly Timer closer = new Timer { Interval = 50 };
        /// <summary>
        /// No is the default answer, so confirmations decline unless a test sets Yes before the
        /// handler that asks.
        /// </summary>
        DialogResult answer = DialogResult.No;
        // Run on the next dialog the code opens, from its own message loop (a timer does not tick
        // again inside its own handler under Mono); any other dialog is cancelled.
        Action<Form> dialog;

        public PeopleTests()
        {
            // UserInfo is static and shared by all tests, so each constructor sets the operator,
            // group, rights and permit lists afresh.
            UserInfo.UserID = 1;
            UserInfo.GroupID = 1;
            UserInfo.UserRight = new Rights { SetTeam = true, AddUser = true, Init = true, Plan = true };
            UserInfo.TeamPermit = new List<string>();
            UserInfo.RoutePermit = new List<string>();
            closer.Tick += delegate
            {
                // The open forms are copied to a list first because answering or cancelling a
                // dialog changes Application.OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !handled.Contains(f)).ToList())
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    // A form whose type has a private msgbox_text field counts as a message box:
                    // its text is recorded and setting DialogResult closes it. Otherwise the
                    // pending callback is taken and cleared in the same tick, so it runs once, and
                    // is queued on that dialog. A modal form left over after that is cancelled.
                    if (text != null) { boxes.Add((string)text.GetValue(f)); f.DialogResult = answer; }
                    else if (dialog != null) { Action<Form> a = dialog; dialog = null; handled.Add(f); f.BeginInvoke(new Action(() => a(f))); }
                    else f.DialogResult = DialogResult.Cancel;
                }
            };
            // Started before any form opens, so dialogs that handlers raise synchronously are
            // already covered.
            closer.Start();
        }

        public void Dispose()
        {
            // The timer is stopped first so it does not act on forms that are being closed.
            closer.Dispose();
            // Closed, not only disposed, so that each form's FormClosing closes its connection.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                f.Close();
        }

        void Sql(string sql) { TestDb.Exec(cnn, sql); }

        /// <summary>
        /// Each row comes back as one string with its columns joined by "|", as in "1|0".
        /// </summary>
        List<string> Rows(string sql) { return TestDb.Rows(cnn, sql); }

        T Open<T>() where T : Form, new()
        {
            // Tests that need a modeless window use this, while modal editors go through the
            // dialog callback.
            return Shown(new T());
        }

        /// <summary>Under Mono the Load event may come only with the next messages.</summary>
        static T Shown<T>(T f) where T : Form
        {
            f.Show();
            // DoEvents after Show lets the form's Load run before the test reads or changes its
            // controls.
            Application.DoEvents();
            return f;
        }

        void ClickNode(Form f, string tree, string name)
        {
            AdvTree t = Get<AdvTree>(f, tree);
            Node n = t.FindNodeByName(name);
            // The node is selected before the handler is called because the handler gets no real
            // mouse click and may read the tree's selection as well as the event's node.
            t.SelectedNode = n;
            Call(f, "advTree1_NodeClick", t, new TreeNodeMouseEventArgs(n, MouseButtons.Left, 1, 0, 0, 0));
        }

        void SeedTeam()
        {
            // Team 1 is a top-level team, shown by ParentID 0.
            Sql("INSERT INTO PatrolTeam (TeamID, TeamName, ParentID) VALUES (1, 'Day', 0)");
            // User 1 already exists in the fresh database, which is why queries filter on UserID >
            // 1.
            Sql("INSERT INTO Users (UserID, UserName, CardID, TeamID, Remark, Orders, Removed) VALUES (2, 'Bob', '00000500', 1, 'old hand', 2, 0)");
            // Bob is team 1's first member, Orders 1.
            Sql("INSERT INTO PatrolTeamMember (PatrolTeamID, MemberID, Orders) VALUES (1, 2, 1)");
        }

        [Fact]
        public void NewTeamAndEmployeeShowInTheTeamAndInCommonPlansRotation()
        {
            EmployeeManage m = Open<EmployeeManage>();
            // The new team on an empty table gets TeamID 1 and is made top level, ParentID 0.
            Call(m, "buttonItem4_Click");
            Assert.Equal(new[] { "1|0" }, Rows("SELECT TeamID, ParentID FROM PatrolTeam"));

            // Runs inside the employee editor opened below: it fills name and card, then saves
            // through the editor's own OK handler.
            dialog = f =>
            {
                Get<TextBox>(f, "textBoxX1").Text = "Alice";
                Get<TextBox>(f, "textBoxX2").Text = "1a2b";
                Call(f, "buttonX1_Click");
            };
            Call(m, "buttonX1_Click");

            // The card typed as "1a2b" is expected stored upper-cased and left-padded with zeros
            // to eight characters, "00001A2B", and the new user gets the next ID, 2.
            Assert.Equal(new[] { "2|Alice|00001A2B|1|0" }, Rows("SELECT UserID, UserName, CardID, TeamID, Removed FROM Users WHERE UserID > 1"));
            Assert.Equal(new[] { "1|2|1" }, Rows("SELECT PatrolTeamID, MemberID, Orders FROM PatrolTeamMember"));
            // The list view items are keyed by user ID, so Items["2"] is Alice's row; column 1
            // holds the name.
            Assert.Equal("Alice", Get<ListView>(m, "listView1").Items["2"].SubItems[1].Text);

            CommonPlan plan = Shown(new CommonPlan());
            Call(plan, "LoadPatrolTeam");
            // The separate CommonPlan window must place the new employee (node "2") under team
            // node "1" after its LoadPatrolTeam.
            Assert.Equal("1", Get<AdvTree>(plan, "advTree2").FindNodeByName("2").Parent.Name);
        }

        /// <summary>
        /// Removing a team takes its sub-team too; the members of both are left in no team and with
        /// no membership, so a team made later starts empty.
        /// </summary>
        [Fact]
        public void RemovingATeamTakesItsSubTeamAndTheirMemberships()
        {
            SeedTeam();
            // Team 2 is made a sub-team of team 1 through ParentID 1, with Eve as its only member.
            Sql("INSERT INTO PatrolTeam (TeamID, TeamName, ParentID) VALUES (2, 'Night', 1)");
            Sql("INSERT INTO Users (UserID, UserName, CardID, TeamID, Remark, Orders, Removed) VALUES (3, 'Eve', '00000501', 2, '', 1, 0)");
            Sql("INSERT INTO PatrolTeamMember (PatrolTeamID, MemberID, Orders) VALUES (2, 3, 1)");
            EmployeeManage m = Open<EmployeeManage>();
            ClickNode(m, "advTree1", "1");
            // Yes makes the delete confirmation go ahead.
            answer = DialogResult.Yes;
            Call(m, "buttonItem6_Click");

            Assert.Empty(Rows("SELECT TeamID FROM PatrolTeam"));
            Assert.Empty(Rows("SELECT MemberID FROM PatrolTeamMember"));
            // Both Bob and Eve stay as users but with TeamID 0.
            Assert.Equal(new[] { "0", "0" }, Rows("SELECT TeamID FROM Users WHERE UserID > 1"));
        }

        [Fact]
        public void CardHeldByASpotIsRefused_AnEditKeepsItsOwnCard()
        {
            SeedTeam();
            // A spot already holds card 00000300.
            Sql("INSERT INTO Cards (ID, CardID, Name, Removed) VALUES (2, '00000300', 'Gate', 0)");
            EmployeeEditor f = Shown(new EmployeeEditor { iTeam = "1", iListIndex = 1 });
            Get<TextBox>(f, "textBoxX1").Text = "Eve";
            // "300" pads to "00000300", the spot's card, so the save must be refused with one
            // message box and no new user row.
            Get<TextBox>(f, "textBoxX2").Text = "300";
            Call(f, "buttonX1_Click");
            Assert.Single(boxes);
            Assert.NotEqual(DialogResult.OK, f.DialogResult);
            Assert.Empty(Rows("SELECT UserID FROM Users WHERE UserName = 'Eve'"));

            // The editor gets Bob's current card as sOldCardID, so keeping that card is not taken
            // as a clash with another holder.
            EmployeeEditor e = Shown(new EmployeeEditor { iEmployeeID = 2, sEmployeeName = "Bob", sOldCardID = "00000500", iTeam = "1", iListIndex = 1 });
            // The remark is loaded from the database when the editor is shown, not passed in.
            Assert.Equal("old hand", Get<TextBox>(e, "textBoxX3").Text);
            Get<TextBox>(e, "textBoxX1").Text = "Robert";
            Call(e, "buttonX1_Click");
            Assert.Equal(DialogResult.OK, e.DialogResult);
            Assert.Equal(new[] { "Robert|00000500|old hand" }, Rows("SELECT UserName, CardID, Remark FROM Users WHERE UserID = 2"));
        }

        [Fact]
        public void ChangeEmployeeRetiresTheLeaverAndTheNewcomerKeepsCardTeamAndPlace()
        {
            SeedTeam();
            // A fingerprint row on meter 1 belongs to Bob (user 2).
            Sql("INSERT INTO FingerData (MeterID, FingerListID, UserID) VALUES (1, 4, 2)");
            EmployeeManage m = Open<EmployeeManage>();
            ClickNode(m, "advTree1", "1");
            // Bob's row is selected by its key so buttonX4 knows whom to replace.
            Get<ListView>(m, "listView1").Items["2"].Selected = true;
            dialog = f =>
            {
                Get<TextBox>(f, "textBoxX1").Text = "Carol";
                Call(f, "buttonX1_Click");
            };
            Call(m, "buttonX4_Click");

            // Bob is kept but marked Removed = 1. Carol is a new user, ID 3, with Bob's card and
            // team.
            Assert.Equal(new[] { "2|Bob|00000500|1|1", "3|Carol|00000500|1|0" }, Rows("SELECT UserID, UserName, CardID, TeamID, Removed FROM Users WHERE UserID > 1 ORDER BY UserID"));
            // The membership passes to Carol at Bob's place, Orders 1; Bob has none left.
            Assert.Equal(new[] { "1|3|1" }, Rows("SELECT PatrolTeamID, MemberID, Orders FROM PatrolTeamMember"));
            // Bob's fingerprint row stays but its UserID is reset to 0.
            Assert.Equal(new[] { "0" }, Rows("SELECT UserID FROM FingerData"));
        }

        [Fact]
        public void GroupsRouteAndTeamPermitsAreWhatItsOperatorGetsAtLogin()
        {
            Sql("INSERT INTO Route (RouteID, Name, ParentID) VALUES (1, 'North', 0), (2, 'North Gate', 1), (3, 'South', 0)");
            Sql("INSERT INTO PatrolTeam (TeamID, TeamName, ParentID) VALUES (1, 'Day', 0), (2, 'Night', 0)");
            ManageGroup g = Open<ManageGroup>();
            dialog = f =>
            {
                Get<TextBox>(f, "textBoxX1").Text = "Guards";
                // Only sub-route 2 is ticked, not its parent route 1, so the permit list at login
                // must hold exactly "2".
                Get<AdvTree>(f, "advTree1").FindNodeByName("2").Checked = true;
                Get<AdvTree>(f, "advTree2").FindNodeByName("1").Checked = true;
                Call(f, "buttonX1_Click");
            };
            Call(g, "buttonItem1_Click");
            // Group 1 exists already, so the new group is expected to get ID 2.
            Assert.Equal(new[] { "2|Guards" }, Rows("SELECT ManageGroupID, ManageGroupName FROM ManageGroup WHERE ManageGroupID > 1"));

            AdvTree lists = Get<AdvTree>(g, "advTree1");
            // The list tree's second top-level node is clicked; from then on buttonItem1 opens the
            // operator editor, as the callback's fields show, instead of the group editor.
            Call(g, "advTree1_NodeClick", lists, new TreeNodeMouseEventArgs(lists.Nodes[1], MouseButtons.Left, 1, 0, 0, 0));
            dialog = f =>
            {
                Get<TextBox>(f, "textBox1").Text = "guard";
                Get<TextBox>(f, "textBox2").Text = "pw";
                Get<TextBox>(f, "textBox3").Text = "pw";
                ComboBox groups = Get<ComboBox>(f, "cboGroup");
                // The group combo holds ComboItem objects, so the new group is picked by its Text.
                groups.SelectedItem = groups.Items.Cast<ComboItem>().First(i => i.Text == "Guards");
                Call(f, "buttonX1_Click");
            };
            Call(g, "buttonItem1_Click");
            Assert.Equal(new[] { "guard|2" }, Rows("SELECT [Name], ManageGroupID FROM Operator WHERE ID > 1"));

            // UserID 0 clears the logged-in operator so that the values read after login come from
            // Login alone.
            UserInfo.UserID = 0;
            Login l = Shown(new Login());
            Get<TextBox>(l, "textBoxX1").Text = "guard";
            Get<TextBox>(l, "textBoxX2").Text = "pw";
            Call(l, "buttonX1_Click");
            Assert.Equal(2, UserInfo.GroupID);
            Assert.Equal(new List<string> { "2" }, UserInfo.RoutePermit);
            // Login fills group, route permits and team permits from what the group editor saved.
            Assert.Equal(new List<string> { "1" }, UserInfo.TeamPermit);
        }

        [Fact]
        public void EditingAGroupShowsItsPermitsAndWritesThemAnew()
        {
            Sql("INSERT INTO Route (RouteID, Name, ParentID) VALUES (1, 'North', 0), (2, 'South', 0)");
            Sql("INSERT INTO PatrolTeam (TeamID, TeamName, ParentID) VALUES (1, 'Day', 0)");
            Sql("INSERT INTO ManageGroup (ManageGroupID, ManageGroupName, Description) VALUES (2, 'Guards', '')");
            // The asserts show how these rows are read. RouteType 0 rows feed the route tree and
            // RouteType 1 rows the team tree, and only rows with AllowAccess 1 come up ticked.
            Sql("INSERT INTO Manage (ManageGroupID, RouteID, AllowAccess, RouteType) VALUES (2, 1, 1, 0), (2, 1, 1, 1), (2, 2, 0, 0)");
            ManageGroupEditor f = Shown(new ManageGroupEditor { iGroupID = 2, sName = "Guards", sDesc = "" });
            AdvTree routes = Get<AdvTree>(f, "advTree1");
            Assert.True(routes.FindNodeByName("1").Checked);
            Assert.False(routes.FindNodeByName("2").Checked);
            Assert.True(Get<AdvTree>(f, "advTree2").FindNodeByName("1").Checked);
            // Unticking route 1 leaves the team as the only permit.
            routes.FindNodeByName("1").Checked = false;
            Get<TextBox>(f, "textBoxX2").Text = "gate staff";
            Call(f, "buttonX1_Click");
            Assert.Equal(new[] { "Guards|gate staff" }, Rows("SELECT ManageGroupName, Description FROM ManageGroup WHERE ManageGroupID = 2"));
            // All of the group's permit rows are replaced, so both route rows go, including route
            // 2 with AllowAccess 0, and only the team row is written again.
            Assert.Equal(new[] { "1|1|1" }, Rows("SELECT RouteID, AllowAccess, RouteType FROM Manage WHERE ManageGroupID = 2"));
        }

        [Fact]
        public void ClearAllClearsOnlyTheChosenParts()
        {
            SeedTeam();
            Sql("INSERT INTO Route (RouteID, Name, ParentID) VALUES (1, 'North', 0)");
            Sql("INSERT INTO Cards (ID, CardID, Name, Removed) VALUES (2, '00000300', 'Gate', 0)");
            // Yes answers the clear confirmation, which is the only message box asserted.
            answer = DialogResult.Yes;
            ClearAll f = Shown(new ClearAll());
            Get<CheckBox>(f, "cbUser").Checked = true;
            Get<CheckBox>(f, "cbRoute").Checked = true;
            Call(f, "buttonX1_Click");
            Assert.Single(boxes);
            // Users is cleared except user 1, which the fresh database holds.
            Assert.Equal(new[] { "1" }, Rows("SELECT UserID FROM Users"));
            Assert.Empty(Rows("SELECT RouteID FROM Route"));
            // Cards were not chosen, so both rows stay: the seeded Gate and one already in the
            // fresh database.
            Assert.Equal(2, Rows("SELECT ID FROM Cards").Count);
            // Teams were not chosen either, so team 1 stays.
            Assert.Equal(new[] { "1" }, Rows("SELECT TeamID FROM PatrolTeam"));
        }

        [Fact]
        public void ClearingTeamsTakesTheirMemberships()
        {
            SeedTeam();
            answer = DialogResult.Yes;
            ClearAll f = Shown(new ClearAll());
            Get<CheckBox>(f, "cbTeam").Checked = true;
            Call(f, "buttonX1_Click");
            Assert.Empty(Rows("SELECT TeamID FROM PatrolTeam"));
            Assert.Empty(Rows("SELECT MemberID FROM PatrolTeamMember"));
            // Bob remains, but no longer in any team.
            Assert.Equal(new[] { "0" }, Rows("SELECT TeamID FROM Users WHERE UserID = 2"));
        }
    }
}
