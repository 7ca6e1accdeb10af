/*
 * Drives two report windows against a test database by setting their private controls and clicking
 * their buttons. The constructor seeds the routes, patrolman Ann and the four spots of route 2;
 * each test then adds Origin scans (and, for DataQuery, plan rows) before searching. Afterwards
 * the tests read the window's DataTable or its report viewer's data source, sorting rows so order
 * does not matter. A timer collects and closes message boxes, so a modal box raised inside a click
 * cannot stall the test, and its text can be asserted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevComponents.DotNetBar.Controls;
using Xunit;

namespace CardReader.Tests
{
    /// <summary>
    /// DataQuery (plan against visits, Crystal report) and OriginDataSGR (records of a period, local report).
    /// Route 2 "North" has the spots S1..S4 in that order; Ann (card U1) patrols it.
    /// </summary>
    public class ReportsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own connection string from
        /// TestDb.Fresh and its own seed rows.
        /// </summary>
        readonly string cnn = TestDb.Fresh();
        readonly List<string> boxes = new List<string>();
        /// <summary>
        /// Being a Forms timer, it also ticks inside the modal loop of a shown message box, which
        /// is what lets it close one raised during a click.
        /// </summary>
        readonly Timer closer = new Timer { Interval = 50 };
        Form w;

        public ReportsTests()
        {
            // Acts as user 1 with a Rights object left at its defaults, under which the plan test
            // expects export to be refused.
            UserInfo.UserID = 1;
            UserInfo.UserRight = new Rights();
            Sql("INSERT INTO Route (RouteID, Name, ParentID) VALUES (2, 'North', 0), (3, 'South', 0)");
            Sql("INSERT INTO Users (UserID, UserName, CardID, Removed) VALUES (2, 'Ann', 'U1', 0)");
            for (int i = 1; i <= 4; i++)
            {
                // Cards get IDs 2..5 and RouteSetting places them on route 2 as LocusID 2..5 with
                // Orders 1..4, so spot Si is card ID i+1 at position i.
                Sql("INSERT INTO Cards (ID, CardID, Name, Removed) VALUES (@p0, @p1, @p2, 0)", i + 1, "S" + i, "Spot " + i);
                Sql("INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (@p0, 2, @p1, @p0)", i, i + 1);
            }
            closer.Tick += (s, e) =>
            {
                // ToList snapshots OpenForms so forms closing during the loop do not disturb the
                // enumeration; a form with a private msgbox_text field is treated as a message
                // box, its text kept and its modal loop ended by setting DialogResult.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (text != null) { boxes.Add((string)text.GetValue(f)); f.DialogResult = DialogResult.OK; }
                }
            };
            closer.Start();
        }

        public void Dispose()
        {
            // Disposing the timer stops it, so no tick runs against the disposed window.
            closer.Dispose();
            if (w != null) w.Dispose();
        }

        void Sql(string sql, params object[] values) { TestDb.Exec(cnn, sql, values); }

        void Scan(int id, string spot, int route, string time)
        {
            // Each scan is an Origin row by user 2 with patrolman card U1 and meter 258, plus one
            // OriginData row under the same ID and route.
            Sql("INSERT INTO Origin (OriginID, UserID, CardID, PatrolMan, [Time], MeterID, RouteID, isAgent) VALUES (@p0, 2, @p1, 'U1', @p2, 258, @p3, 0)", id, spot, time, route);
            Sql("INSERT INTO OriginData (OriginID, RouteID, ItemID, PatrolData) VALUES (@p0, @p1, 0, 0)", id, route);
        }

        T Get<T>(string name) { return Reflect.Get<T>(w, name); }

        /// <summary>Shows the window, picks route 2 and March 2024, and presses Search.</summary>
        void Search(Form form)
        {
            w = form;
            w.Show();
            Application.DoEvents();
            ComboTree tree = Get<ComboTree>("comboTree1");
            tree.SelectedNode = tree.AdvTree.FindNodeByName("2");
            Get<DateTimePicker>("dateTimeInput1").Value = new DateTime(2024, 3, 1);
            // Ending at 23:59:59 on the 31st keeps scans made late on the last day inside the
            // range.
            Get<DateTimePicker>("dateTimeInput2").Value = new DateTime(2024, 3, 31, 23, 59, 59);
            Click("buttonX1");
        }

        void Click(string button)
        {
            Get<Button>(button).PerformClick();
            // Lets the click's queued work and the closer timer run before the caller asserts.
            Application.DoEvents();
        }

        /// <summary>
        /// Visits due 08:00-09:00 on 4 March, 10 minutes early and 15 late allowed: S1 at 08:30 is valid, S2 at
        /// 09:10 late, S3 at 09:40 and S4 (no scan) missed; the plan of 2 April is outside the range.
        /// </summary>
        [Fact]
        public void DataQueryRatesThePlannedVisitsOfTheRange()
        {
            Sql("UPDATE [System] SET Permit=10, Miss=15");
            // Plans 1..4 put LocusID 2..5 (S1..S4) on 4 March 08:00-09:00; plan 5 puts S1 on 2
            // April, which the March range must leave out.
            for (int i = 1; i <= 5; i++)
                Sql("INSERT INTO PlanDetails (PlanDetailsID, PlanID, RouteID, LocusID, PatrolManID, BTime, ETime, PlanMonth) VALUES (@p0, 1, 2, @p1, 2, @p2, @p3, 3)",
                    i, i == 5 ? 2 : i + 1, i == 5 ? "2024-04-02 08:00:00" : "2024-03-04 08:00:00", i == 5 ? "2024-04-02 09:00:00" : "2024-03-04 09:00:00");
            Scan(1, "S1", 2, "2024-03-04 08:30:00");
            Scan(2, "S2", 2, "2024-03-04 09:10:00");
            Scan(3, "S3", 2, "2024-03-04 09:40:00");
            // The program looks for its report file beside itself; under the test host that is elsewhere.
            string rpt = Path.Combine(Application.StartupPath, "PatrolReportCommonPlan.rpt");
            // File.Copy throws when the target exists, so the copy is made only when it is absent.
            if (!File.Exists(rpt)) File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PatrolReportCommonPlan.rpt"), rpt);

            Search(new DataQuery());

            Assert.Empty(boxes);
            DataTable report = Get<DataTable>("Report");
            // S2 at 09:10 is 10 minutes past the 09:00 end, within the 15 allowed, so it rates 1;
            // S3 at 09:40 is 40 past and rates 2 with an empty Inspector, like the unscanned S4.
            Assert.Equal(new[] { "S1 0 U1", "S2 1 U1", "S3 2 ", "S4 2 " },
                report.DefaultView.Cast<DataRowView>().Select(r => r["SpotCard"] + " " + r["State"] + " " + r["Inspector"]).OrderBy(s => s));
            CrystalDecisions.Windows.Forms.CrystalReportViewer viewer = Get<CrystalDecisions.Windows.Forms.CrystalReportViewer>("crystalReportViewer1");
            Assert.True(viewer.Visible);
            Assert.IsType<CrystalDecisions.CrystalReports.Engine.ReportDocument>(viewer.ReportSource);

            // The Miss box re-filters the rows already read; export needs the ExportReport right.
            Get<CheckBox>("checkBoxX3").Checked = true;
            Click("buttonX1");
            // The same DataTable's view now keeps only the two spots rated 2.
            Assert.Equal(new[] { "S3", "S4" }, report.DefaultView.Cast<DataRowView>().Select(r => r["SpotCard"].ToString()).OrderBy(s => s));
            Click("buttonX3");
            // Exactly one box was shown, the refusal of the export.
            Assert.Equal(new[] { "Sorry, You have insufficient jurisdiction!" }, boxes);
        }

        /// <summary>Records of route 2 in March only: not those of February, April or route 3.</summary>
        [Theory]
        [InlineData(G.DEVICE_TYPE.F1)]
        [InlineData(G.DEVICE_TYPE.Z6500F)]
        public void OriginDataShowsTheRecordsOfRouteAndPeriod(G.DEVICE_TYPE device)
        {
            Scan(1, "S1", 2, "2024-03-04 08:30:00");
            // 23:00 on the 31st must be kept; one second into 1 April, the last second of 29
            // February and the route 3 scan must not.
            Scan(2, "S2", 2, "2024-03-31 23:00:00");
            Scan(3, "S1", 2, "2024-04-01 00:00:01");
            Scan(4, "S2", 2, "2024-02-29 23:59:59");
            Scan(5, "S1", 3, "2024-03-05 08:30:00");
            // The same route and period must give the same rows under both device types.
            UserInfo.DeviceType = device;

            Search(new OriginDataSGR());

            Assert.Empty(boxes);
            // The local report's first data source holds a DataView of the rows found.
            DataView result = (DataView)Get<Microsoft.Reporting.WinForms.ReportViewer>("reportViewer1").LocalReport.DataSources[0].Value;
            Assert.Equal(new[] { "1 S1", "2 S2" }, result.Cast<DataRowView>().Select(r => r["OriginID"] + " " + r["CardID"]).OrderBy(s => s));
        }

        /// <summary>The period it opens on is this month up to the end of its last day.</summary>
        [Fact]
        public void OriginDataOpensOnThisMonthWithItsLastDayWhole()
        {
            // The expected period comes from today: for March 2024, first.AddMonths(1).AddDays(-1)
            // is 31 March, and a 23:00 scan on it must be kept.
            DateTime first = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            Scan(1, "S1", 2, first.ToString("yyyy-MM-dd") + " 08:30:00");
            Scan(2, "S2", 2, first.AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd") + " 23:00:00");
            UserInfo.DeviceType = G.DEVICE_TYPE.F1;
            // The dates are left as the window opens them; only the route is chosen.
            w = new OriginDataSGR();
            w.Show();
            Application.DoEvents();
            ComboTree tree = Get<ComboTree>("comboTree1");
            tree.SelectedNode = tree.AdvTree.FindNodeByName("2");
            Click("buttonX1");

            DataView result = (DataView)Get<Microsoft.Reporting.WinForms.ReportViewer>("reportViewer1").LocalReport.DataSources[0].Value;
            Assert.Equal(new[] { "1 S1", "2 S2" }, result.Cast<DataRowView>().Select(r => r["OriginID"] + " " + r["CardID"]).OrderBy(s => s));
        }
    }
}
