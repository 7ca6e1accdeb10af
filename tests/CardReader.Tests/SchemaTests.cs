/*
 * Runs the shipped schema script on a fresh database from TestDb.Fresh and checks what it leaves
 * behind. The server's private CheckNewDB, reached by reflection, must succeed twice without
 * changing columns or existing data. Seed rows must hold ID 1 and let the administrator in, the
 * GetRouteCheckItem procedure must return the columns its reader uses, and Listen must count a
 * spot's check items. Each test inserts only the rows its assertions need.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Text;
using WebPatrolServer;
using Xunit;

namespace CardReader.Tests
{
    /// <summary>The shipped schema script (Data\CardReader.sql) on a fresh database.</summary>
    public class SchemaTests
    {
        /// <summary>
        /// Invokes the non-public static Program.CheckNewDB by reflection with no arguments and
        /// unboxes its bool result.
        /// </summary>
        static bool CheckNewDB()
        {
            return (bool)typeof(Program).GetMethod("CheckNewDB", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        /// <summary>
        /// Describes the listed tables as one string of Table.Column:Type entries separated by
        /// spaces, in the order the columns come back, so two snapshots can be compared with Equal.
        /// </summary>
        static string Columns(string cnn)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string t in new[] { "RouteExceptions", "SpotExceptions", "PlanCollections", "PlanDayCollections", "PlanInspectorCollections", "PlanStationSpaceCollections", "PlanTimeCollections", "Origin", "Meters" })
            {
                DataTable dt = new DataTable();
                // The always-false filter returns no rows, so Fill loads only each table's column
                // definitions.
                new SqlDataAdapter("SELECT * FROM [" + t + "] WHERE 1<>1", cnn).Fill(dt);
                foreach (DataColumn c in dt.Columns)
                    sb.Append(t).Append('.').Append(c.ColumnName).Append(':').Append(c.DataType.Name).Append(' ');
            }
            return sb.ToString();
        }

        [Fact]
        public void CheckNewDbSucceedsOnTheScriptAndChangesNothingTheSecondTime()
        {
            string cnn = TestDb.Fresh();
            // 99 is no real hour offset: it stays only if CheckNewDB leaves the existing TimeZone alone.
            TestDb.Exec(cnn, "INSERT INTO Meters (ID, MeterID, RouteID, SN, TimeZone) VALUES (@p0, @p1, @p2, @p3, @p4)", 1, 1234, 7, "", 99);
            // Taken before CheckNewDB runs, so any column it adds, drops or retypes in these
            // tables makes the later comparison fail.
            string before = Columns(cnn);

            Assert.True(CheckNewDB());
            // The second call checks that an already upgraded database still reports success.
            Assert.True(CheckNewDB());

            Assert.Equal(before, Columns(cnn));
            using (SqlConnection cn = new SqlConnection(cnn))
            using (SqlCommand cmd = new SqlCommand("SELECT TimeZone FROM Meters WHERE ID=@p0", cn))
            {
                cmd.Parameters.AddWithValue("@p0", 1);
                cn.Open();
                Assert.Equal("99", cmd.ExecuteScalar().ToString());
            }
        }

        [Fact]
        public void SeedRowsReserveIdOneAndLetTheAdministratorIn()
        {
            string cnn = TestDb.Fresh();
            using (SqlConnection cn = new SqlConnection(cnn))
            {
                cn.Open();
                // The expected value of 2 in all three tables means the script's seed row already
                // holds ID 1.
                Assert.Equal(2L, cStr.GetNewID(cn, "Cards", "ID"));
                Assert.Equal(2L, cStr.GetNewID(cn, "Users", "UserID"));
                Assert.Equal(2L, cStr.GetNewID(cn, "Operator", "ID"));

                // Compared the way UserEditor.CheckOriginPassword compares it.
                RijndaelCrypto rc = new RijndaelCrypto();
                DataTable dt = new DataTable();
                SqlDataAdapter ada = new SqlDataAdapter("SELECT * FROM Operator WHERE ID=1 AND Pwd=@Pwd", cn);
                // The stored password must equal "admin" encrypted twice with RijndaelCrypto, or
                // no row comes back.
                ada.SelectCommand.Parameters.AddWithValue("@Pwd", rc.Encrypto(rc.Encrypto("admin")));
                ada.Fill(dt);
                Assert.Equal(1, dt.Rows.Count);
                Assert.True(bool.Parse(dt.Rows[0]["SystemSetting"].ToString()));
            }
        }

        [Fact]
        public void GetRouteCheckItemGivesTheColumnsCommunication6800Reads()
        {
            string cnn = TestDb.Fresh();
            TestDb.Exec(cnn, "INSERT INTO ItemTable (ItemID, ItemName, ItemType) VALUES (@p0, @p1, @p2)", 5, "Pressure", 0);
            TestDb.Exec(cnn, "INSERT INTO CheckTable (CheckTableID, RouteID, ItemID) VALUES (@p0, @p1, @p2)", 0, 7, 5);
            // The procedure is called with @ItemID 3, which equals this row's LocusID rather than
            // its ItemID of 0. The name Pressure exists only in ItemTable row 5, which CheckTable
            // links to route 7.
            TestDb.Exec(cnn, "INSERT INTO RouteCheckItem (RouteCheckItemID, RouteID, LocusID, ItemID, ItemType, DefaultValue, MaxValue, MinValue, RouteUnitID) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)", 1, 7, 3, 0, 0, 2.5, 10.0, 0.0, 0);

            using (SqlConnection cn = new SqlConnection(cnn))
            using (SqlCommand cmd = new SqlCommand("GetRouteCheckItem", cn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@RouteID", 7);
                cmd.Parameters.AddWithValue("@ItemID", 3);
                cn.Open();
                using (SqlDataReader rd = cmd.ExecuteReader())
                {
                    Assert.True(rd.Read());
                    Assert.Equal("Pressure", rd["ItemName"].ToString());
                    Assert.Equal("1", rd["RouteCheckItemID"].ToString());
                    Assert.Equal("Numeric", rd["ItemTypeName"].ToString());
                    // The stored 2.5 is parsed and cast to int, which truncates it to 2, so the
                    // check does not depend on how the decimal is formatted.
                    Assert.Equal(2, (int)double.Parse(rd["DefaultValue"].ToString()));
                    Assert.False(rd.Read());
                }
            }
        }

        [Fact]
        public void WebPatrolServerCountsTheCheckItemsOfASpotOnItsDevicesRoute()
        {
            string cnn = TestDb.Fresh();
            TestDb.Exec(cnn, "INSERT INTO Route (RouteID, Name, ParentID) VALUES (@p0, @p1, @p2)", 7, "North", 0);
            TestDb.Exec(cnn, "INSERT INTO Cards (ID, CardID, Name) VALUES (@p0, @p1, @p2)", 2, "0A0B0C0D", "Gate");
            TestDb.Exec(cnn, "INSERT INTO Meters (ID, MeterID, RouteID, SN) VALUES (@p0, @p1, @p2, @p3)", 1, 1234, 7, "");
            for (int i = 1; i <= 2; i++)
                TestDb.Exec(cnn, "INSERT INTO RouteCheckItem (RouteCheckItemID, RouteID, LocusID, ItemID, ItemType) VALUES (@p0, @p1, @p2, @p3, @p4)", i, 7, 2, i - 1, 0);
            // Listen reads this static connection string, so it must point at the test database
            // before the call.
            CDatabase.CnnStr = cnn;

            // GetItemCount is private and is invoked with meter 1234 and card 0A0B0C0D. Both
            // RouteCheckItem rows are on route 7, the meter's route, with LocusID 2, the card's
            // ID, so the expected count is 2.
            object n = typeof(Listen).GetMethod("GetItemCount", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Listen(), new object[] { 1234, "0A0B0C0D" });

            Assert.Equal(2, (int)n);
        }
    }
}
