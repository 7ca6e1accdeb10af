/*
 * Runs the CommonPlan and CommomPlanDetails windows against a database from TestDb.Fresh, seeded
 * in the constructor with a route, two users in one team and four spots. Each test then checks the
 * rows that were saved or the rows handed to the report. A WinForms timer started in the
 * constructor sweeps the open forms every 50 ms. Any form that has a msgbox_text field is given
 * the current answer and has its text recorded, so a modal box neither blocks the test nor goes
 * unseen. Tests change answer before the call that raises a box. Calls on the window are followed
 * by Application.DoEvents, so handlers and the sweep run before the next assertion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevComponents.AdvTree;
using Xunit;

namespace CardReader.Tests
{
    /// <summary>
    /// CommonPlan saves a schedule; CommomPlanDetails rates the scans of a day against one.
    /// Route 2 has the spots S1..S4 in that order; Ann (card U1) and Bob (card U2) patrol it.
    /// </summary>
    public class PlanTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own connection string
        /// and seed data.
        /// </summary>
        readonly string cnn = TestDb.Fresh();
        readonly List<string> boxes = new List<string>();
        /// <summary>
        /// The sweep has to tick while a modal box runs its own message loop, since the code that
        /// shows the box does not return until the box is closed.
        /// </summary>
        readonly Timer closer = new Timer { Interval = 50 };
        /// <summary>
        /// OK by default. The removal test sets Yes before its confirmation prompt appears.
        /// </summary>
        DialogResult answer = DialogResult.OK;
        Form w;

        public PlanTests()
        {
            // UserInfo is static and read by the windows, so each test sets the user ID and rights
            // again.
            UserInfo.UserID = 1;
            UserInfo.UserRight = new Rights();
            Sql("INSERT INTO Route (RouteID, Name, ParentID) VALUES (2, 'North', 0)");
            // Ann is user 2 with card U1, and Bob is user 3 with card U2. Later assertions compare
            // InspectID and PlanInspID with 2 and 3, and scans name these cards as PatrolMan.
            Sql("INSERT INTO Users (UserID, UserName, CardID, Removed) VALUES (2, 'Ann', 'U1', 0), (3, 'Bob', 'U2', 0)");
            Sql("INSERT INTO PatrolTeam (TeamID, TeamName, ParentID) VALUES (1, 'Guards', 0)");
            // Orders puts Ann first and Bob second in team 1. This is the starting order of the
            // rotation in the save test.
            Sql("INSERT INTO PatrolTeamMember (PatrolTeamID, MemberID, Orders) VALUES (1, 2, 1), (1, 3, 2)");
            for (int i = 1; i <= 4; i++)
            {
                // For i = 1 this inserts card row 2 as S1 and setting 1, which links route 2 to
                // locus 2 with Orders 1. Since Orders equals SetID, the route visits S1 to S4 in
                // that order.
                Sql("INSERT INTO Cards (ID, CardID, Name, Removed) VALUES (@p0, @p1, @p2, 0)", i + 1, "S" + i, "Spot " + i);
                Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (@p0, 2, @p1, @p0)", i, i + 1);
            }
            // Message boxes are answered and their texts kept.
            closer.Tick += (s, e) =>
            {
                // ToList copies the open forms before the loop, because answering a box closes it
                // and changes OpenForms while the loop is running.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    // Forms without the field are left alone. Setting DialogResult on a modal form
                    // ends its ShowDialog with that result.
                    if (text != null) { boxes.Add((string)text.GetValue(f)); f.DialogResult = answer; }
                }
            };
            closer.Start();
        }

        public void Dispose()
        {
            closer.Dispose();
            if (w != null) w.Dispose();
            // DeviceType is static. Leaving F1 or Z6500F set would carry into whichever test runs
            // next.
            UserInfo.DeviceType = 0;
        }

        void Sql(string sql, params object[] values) { TestDb.Exec(cnn, sql, values); }

        /// <summary>
        /// Passes a space as the column separator and a minute-precision date format. The expected
        /// strings such as "2000-01-01 08:00 2000-01-01 09:00" take that shape.
        /// </summary>
        List<string> Rows(string sql) { return TestDb.Rows(cnn, sql, " ", "yyyy-MM-dd HH:mm"); }

        T Get<T>(string name) { return Reflect.Get<T>(w, name); }

        /// <summary>The rows the report was last given.</summary>
        DataView Report() { return (DataView)Get<Microsoft.Reporting.WinForms.ReportViewer>("rp").LocalReport.DataSources[0].Value; }

        void Call(string name)
        {
            Reflect.Call(w, name);
            // DoEvents lets the sweep and any work the handler posted run before the caller
            // asserts.
            Application.DoEvents();
        }

        /// <summary>Opens CommomPlanDetails and searches route 2 on 2024-03-04.</summary>
        void Query()
        {
            w = new CommomPlanDetails();
            w.Show();
            Application.DoEvents();
            DevComponents.DotNetBar.Controls.ComboTree tree = Get<DevComponents.DotNetBar.Controls.ComboTree>("comboTree1");
            // The route is picked by node name "2", its RouteID.
            tree.SelectedNode = tree.AdvTree.FindNodeByName("2");
            Get<DateTimePicker>("dateTimeInput1").Value = new DateTime(2024, 3, 4);
            // The range runs from midnight to 23:59:59 of 2024-03-04, so the search covers exactly
            // one day.
            Get<DateTimePicker>("dateTimeInput2").Value = new DateTime(2024, 3, 4, 23, 59, 59);
            // PerformClick goes through the button's Click event, so the window's own handler
            // runs, including whatever it does to the button's Enabled state.
            Get<Button>("buttonX1").PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void CommonPlanSavesWeeklyScheduleWithSpansAndRotation()
        {
            w = new CommonPlan();
            w.Show();
            Application.DoEvents();
            AdvTree routes = Get<AdvTree>("advTree1");
            routes.SelectedNode = routes.FindNodeByName("2");
            Get<DevComponents.Editors.DateTimeAdv.DateTimeInput>("dateTimeInput1").Value = new DateTime(2024, 3, 4);
            // These become MinDelay 5 and MaxDelay 30 in the PlanCollections row asserted below.
            Get<NumericUpDown>("numericUpDown1").Value = 5;
            Get<NumericUpDown>("numericUpDown2").Value = 30;
            // Monday and Wednesday; a weekday box switches the mode to weekly.
            Get<CheckBox>("checkBoxX4").Checked = true;
            Get<CheckBox>("checkBoxX6").Checked = true;
            foreach (int h in new[] { 8, 14 })
            {
                // Only the time of day counts, so the spans use 2000-01-01. The pass for 8 adds
                // 08:00-09:00 and the pass for 14 adds 14:00-15:00.
                Get<DateTimePicker>("dateTimeInput2").Value = new DateTime(2000, 1, 1, h, 0, 0);
                Get<DateTimePicker>("dateTimeInput3").Value = new DateTime(2000, 1, 1, h + 1, 0, 0);
                Call("buttonX9_Click");
            }
            // Both guards from the team tree, then Bob moved up to go first.
            Call("buttonX2_Click");
            AdvTree team = Get<AdvTree>("advTree2");
            team.FindNodeByName("1").Checked = true;
            // The checked team node's members are added in team order, Ann then Bob. Checking row
            // 1 (Bob) and calling buttonX5 moves him up, giving the stored orders "3 1" and "2 2".
            Call("buttonX12_Click");
            ListView rotation = Get<ListView>("listViewEx1");
            rotation.Items[1].Checked = true;
            Call("buttonX5_Click");
            Call("btnSavePlan_Click");

            Assert.Equal(new[] { "New schedual has been saved." }, boxes);
            // The plan is stored with PlanType 1, the weekly mode, and ExecuteDate keeps only the
            // date, 2024-03-04 00:00.
            Assert.Equal(new[] { "1 2 2024-03-04 00:00 1 5 30" }, Rows("SELECT PlanID, RouteID, ExecuteDate, PlanType, MinDelay, MaxDelay FROM PlanCollections"));
            // Monday and Wednesday are stored as days 1 and 3, matching checkBoxX4 and checkBoxX6.
            Assert.Equal(new[] { "1", "3" }, Rows("SELECT [Day] FROM PlanDayCollections WHERE PlanID=1 ORDER BY [Day]"));
            Assert.Equal(new[] { "2000-01-01 08:00 2000-01-01 09:00", "2000-01-01 14:00 2000-01-01 15:00" }, Rows("SELECT FromTime, ToTime FROM PlanTimeCollections WHERE PlanID=1 ORDER BY FromTime"));
            Assert.Equal(new[] { "3 1", "2 2" }, Rows("SELECT InspectID, Orders FROM PlanInspectorCollections WHERE PlanID=1 ORDER BY Orders"));
        }

        /// <summary>
        /// With the plans sorted newest first, the top row is plan 2: removing it takes plan 2 and
        /// its rows and leaves plan 1.
        /// </summary>
        [Fact]
        public void CommonPlanRemovesThePlanOfTheChosenRowWhateverTheGridsOrder()
        {
            // Both plans are on route 2 but differ in date and inspector: plan 1 is Ann's and plan
            // 2 is Bob's. The grid row left after removal shows which plan survived.
            Sql("INSERT INTO PlanCollections (PlanID, RouteID, ExecuteDate, PlanType, MinDelay, MaxDelay) VALUES (1, 2, '2024-03-04', 0, 5, 30), (2, 2, '2024-04-01', 0, 5, 30)");
            Sql("INSERT INTO PlanInspectorCollections (PlanID, InspectID, Orders) VALUES (1, 2, 1), (2, 3, 1)");
            w = new CommonPlan();
            w.Show();
            Application.DoEvents();
            AdvTree routes = Get<AdvTree>("advTree1");
            routes.SelectedNode = routes.FindNodeByName("2");
            DataGridView grid = Get<DataGridView>("dataGridViewX1");
            // After the descending sort, plan 2's 2024-04-01 row is row 0. Grid order no longer
            // matches the order of the underlying data.
            grid.Sort(grid.Columns["ExecuteDate"], System.ComponentModel.ListSortDirection.Descending);
            grid.CurrentCell = grid.Rows[0].Cells["ExecuteDate"];
            // Yes accepts the confirmation that buttonX10 raises. With OK, the removal would not
            // be confirmed in this way.
            answer = DialogResult.Yes;
            Call("buttonX10_Click");

            Assert.Equal(new[] { "1" }, Rows("SELECT PlanID FROM PlanCollections"));
            Assert.Equal(new[] { "1" }, Rows("SELECT PlanID FROM PlanInspectorCollections"));
            // The user name cell is expected with a leading space, exactly as the window fills it.
            Assert.Equal(new[] { " Ann" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["UserName"].Value));
        }

        /// <summary>
        /// Daily 08:00-09:00 with 5 and 30 minutes of margin, due: Ann. S1 at 08:30 by Ann is on time,
        /// S2 at 09:20 by Ann late (with a value), S3 missed, S4 at 08:40 by Bob on time but by an agent.
        /// Then only the on-time and late visits of S1, S3 and S4 are asked for.
        /// </summary>
        [Theory]
        [InlineData(G.DEVICE_TYPE.F1)]
        [InlineData(G.DEVICE_TYPE.Z6500F)]
        public void CommomPlanDetailsRatesADay(G.DEVICE_TYPE device)
        {
            Sql("INSERT INTO PlanCollections (PlanID, RouteID, ExecuteDate, PlanType, MinDelay, MaxDelay) VALUES (1, 2, '2024-03-04', 0, 5, 30)");
            // The span rows carry the date 2000-01-01. Only their time of day is compared with the
            // scan times.
            Sql("INSERT INTO PlanTimeCollections (PlanID, FromTime, ToTime) VALUES (1, '2000-01-01 08:00:00', '2000-01-01 09:00:00')");
            Sql("INSERT INTO PlanInspectorCollections (PlanID, InspectID, Orders) VALUES (1, 2, 1)");
            // Each entry is spot, inspector card and time. S3 gets no scan, so it must come out as
            // missed.
            string[,] scans = { { "S1", "U1", "08:30" }, { "S2", "U1", "09:20" }, { "S4", "U2", "08:40" } };
            for (int i = 0; i < 3; i++)
                Sql("INSERT INTO Origin (OriginID, UserID, CardID, PatrolMan, [Time], MeterID, RouteID, isAgent) VALUES (@p0, 1, @p1, @p2, @p3, 258, 2, 0)",
                    i + 1, scans[i, 0], scans[i, 1], "2024-03-04 " + scans[i, 2] + ":00");
            // A PatrolData value attached to scan 2, the late S2 visit.
            Sql("INSERT INTO OriginData (OriginID, RouteID, ItemID, PatrolData) VALUES (2, 2, 1, 1)");
            UserInfo.DeviceType = device;
            Query();

            Assert.Empty(boxes);
            // The list holds one entry per route spot. The second search below filters by checking
            // these entries.
            Assert.Equal(4, Get<ListView>("listViewEx1").Items.Count);
            DataView result = Report();
            // StateIndex is 1 for S1 (08:30, inside 08:00-09:00) and 2 for S2 (09:20, twenty
            // minutes past the end and within MaxDelay 30). S3, with no scan, is 0. S4 is scanned
            // on time by Bob while Ann is due, so isAgent is 1 even though 0 was stored. Rows are
            // sorted before comparing because the view's order is not relied on.
            Assert.Equal(new[] { "S1 1 0", "S2 2 0", "S3 0 0", "S4 1 1" },
                result.Cast<DataRowView>().Select(r => r["CardID"] + " " + r["StateIndex"] + " " + r["isAgent"]).OrderBy(s => s));
            Assert.True(Get<Button>("buttonX1").Enabled);

            // checkBoxX1 and checkBoxX2 ask for on-time and late visits. Unchecking S2 leaves S1,
            // S3 and S4, and S3 then drops out as missed.
            Get<CheckBox>("checkBoxX1").Checked = Get<CheckBox>("checkBoxX2").Checked = true;
            foreach (ListViewItem spot in Get<ListView>("listViewEx1").Items)
                spot.Checked = spot.SubItems[1].Text != "S2";
            Get<Button>("buttonX1").PerformClick();
            Application.DoEvents();
            result = Report();
            Assert.Equal(new[] { "S1 1", "S4 1" }, result.Cast<DataRowView>().Select(r => r["CardID"] + " " + r["StateIndex"]).OrderBy(s => s));
        }

        /// <summary>
        /// Weekly on Mondays and Wednesdays from Monday 2024-02-26, Ann and Bob in turn: two listed days
        /// have passed by Monday 2024-03-04, so that day is Ann's again.
        /// </summary>
        [Theory]
        [InlineData(G.DEVICE_TYPE.F1)]
        [InlineData(G.DEVICE_TYPE.Z6500F)]
        public void CommomPlanDetailsTurnsAWeeklyRotationOnlyOnItsListedDays(G.DEVICE_TYPE device)
        {
            // Counting only Mondays and Wednesdays from 2024-02-26 gives: Mon 26 Feb to Ann, Wed
            // 28 Feb to Bob, Mon 4 Mar to Ann again.
            Sql("INSERT INTO PlanCollections (PlanID, RouteID, ExecuteDate, PlanType, MinDelay, MaxDelay) VALUES (1, 2, '2024-02-26', 1, 5, 30)");
            Sql("INSERT INTO PlanDayCollections (PlanID, [Day]) VALUES (1, 1), (1, 3)");
            Sql("INSERT INTO PlanTimeCollections (PlanID, FromTime, ToTime) VALUES (1, '2000-01-01 08:00:00', '2000-01-01 09:00:00')");
            Sql("INSERT INTO PlanInspectorCollections (PlanID, InspectID, Orders) VALUES (1, 2, 1), (1, 3, 2)");
            UserInfo.DeviceType = device;
            Query();

            DataView result = Report();
            // Every spot is due by PlanInspID 2, Ann's user ID.
            Assert.Equal(new[] { "S1 2", "S2 2", "S3 2", "S4 2" }, result.Cast<DataRowView>().Select(r => r["CardID"] + " " + r["PlanInspID"]).OrderBy(s => s));
        }

        /// <summary>
        /// Every 3 days from 2024-02-26 with Ann and Bob in turn: 2024-03-04 lies in the third cycle,
        /// which is Ann's again, so its spots are due by her and her scan of S1 is not an agent's;
        /// the row keeps the scan's Origin row.
        /// </summary>
        [Theory]
        [InlineData(G.DEVICE_TYPE.F1)]
        [InlineData(G.DEVICE_TYPE.Z6500F)]
        public void CommomPlanDetailsGivesAnEveryFewDaysCycleToItsInspector(G.DEVICE_TYPE device)
        {
            // In three-day cycles from 2024-02-26 (a leap year), 26-28 Feb go to Ann, 29 Feb-2 Mar
            // to Bob, and 3-5 Mar to Ann again, so 4 Mar is Ann's.
            Sql("INSERT INTO PlanCollections (PlanID, RouteID, ExecuteDate, PlanType, MinDelay, MaxDelay) VALUES (1, 2, '2024-02-26', 3, 5, 30)");
            Sql("INSERT INTO PlanDayCollections (PlanID, [Day]) VALUES (1, 3)");
            Sql("INSERT INTO PlanInspectorCollections (PlanID, InspectID, Orders) VALUES (1, 2, 1), (1, 3, 2)");
            // Ann's scan of S1 at 10:00 carries OriginID 7. No PlanTimeCollections rows are seeded
            // in this test.
            Sql("INSERT INTO Origin (OriginID, UserID, CardID, PatrolMan, [Time], MeterID, RouteID, isAgent) VALUES (7, 1, 'S1', 'U1', '2024-03-04 10:00:00', 258, 2, 0)");
            UserInfo.DeviceType = device;
            Query();

            DataView result = Report();
            // S1 is rated 1 and isAgent stays 0 because Ann is the one due. The other three spots
            // are 0, and all four are due by user 2.
            Assert.Equal(new[] { "S1 1 0 2", "S2 0 0 2", "S3 0 0 2", "S4 0 0 2" },
                result.Cast<DataRowView>().Select(r => r["CardID"] + " " + r["StateIndex"] + " " + r["isAgent"] + " " + r["PlanInspID"]).OrderBy(s => s));
            // Only the Z6500F run checks that the S1 row carries the scan's OriginID.
            if (device == G.DEVICE_TYPE.Z6500F)
                Assert.Equal("7", result.Cast<DataRowView>().Single(r => r["CardID"].ToString() == "S1")["OriginID"].ToString());
        }

        [Fact]
        public void CommomPlanDetailsWithoutScheduleSaysSoAndSearchStaysEnabled()
        {
            UserInfo.DeviceType = G.DEVICE_TYPE.F1;
            // No plan rows are seeded, so the search over 2024-03-04 finds no schedule.
            Query();

            Assert.Equal(new[] { "There is not any schedual in given time period" }, boxes);
            // The button is still enabled after the box, so a search can be run again.
            Assert.True(Get<Button>("buttonX1").Enabled);
        }
    }
}
