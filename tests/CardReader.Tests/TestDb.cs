/*
 * Gives each test its own new database built from the shipped schema script. It also offers
 * helpers that run parameterised statements and read results as a number or as joined text. Fresh
 * creates the database through master, runs the script batch by batch, and writes
 * Data\Connection.cdt through CConnection so the application code under test connects to the same
 * database. Test parallelisation is turned off for the assembly because that file and the
 * application's static state are shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CardReader.Tests
{
    /// <summary>
    /// A fresh database for a test: made from the shipped schema script through the SQL Server stand-in
    /// (stubs/SqlServer, started by .ci/test), and written into Data\Connection.cdt the way CreateConnection does.
    /// </summary>
    static class TestDb
    {
        /// <summary>
        /// An optional port from the environment is appended after a comma, the host,port form used
        /// in SQL Server connection strings; with none set, the default port applies.
        /// </summary>
        public static readonly string Server = "127.0.0.1" + (Environment.GetEnvironmentVariable("SQLSTANDIN_PORT") is string p && p.Length > 0 ? "," + p : "");
        public const string User = "sa";
        /// <summary>
        /// Taken from the environment when set, otherwise a fixed default.
        /// </summary>
        public static readonly string Password = Environment.GetEnvironmentVariable("SQLSTANDIN_PASSWORD") ?? "Patrol#2026";
        /// <summary>
        /// Incremented by each Fresh call so that names made within the same second still differ.
        /// </summary>
        static int count;

        public static string CnnStr(string db)
        {
            return "Data Source=" + Server + ";Initial Catalog=" + db + ";User ID=" + User + ";Password=" + Password;
        }

        public static void Exec(string cnn, string sql, params object[] values)
        {
            using (SqlConnection c = new SqlConnection(cnn))
            using (SqlCommand cmd = new SqlCommand(sql, c))
            {
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
                c.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the first column of the first row; a query with no rows yields a null scalar,
        /// which Convert turns into 0.
        /// </summary>
        public static int Count(string cnn, string sql)
        {
            using (SqlConnection c = new SqlConnection(cnn))
            using (SqlCommand cmd = new SqlCommand(sql, c))
            {
                c.Open();
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>Every row as its columns joined by sep; dates in timeFormat when one is given.</summary>
        public static List<string> Rows(string cnn, string sql, string sep = "|", string timeFormat = null)
        {
            // A value is formatted with timeFormat only when it is a DateTime and a format was
            // given; a database null becomes an empty string.
            List<string> res = new List<string>();
            using (SqlConnection c = new SqlConnection(cnn))
            using (SqlCommand cmd = new SqlCommand(sql, c))
            {
                c.Open();
                using (SqlDataReader r = cmd.ExecuteReader())
                    while (r.Read())
                        res.Add(string.Join(sep, Enumerable.Range(0, r.FieldCount).Select(i => timeFormat != null && r[i] is DateTime ? ((DateTime)r[i]).ToString(timeFormat) : r[i].ToString())));
            }
            return res;
        }

        public static string Fresh()
        {
            // the previous test's pooled sessions each hold a server connection
            SqlConnection.ClearAllPools();
            // Combines the time, the running count and six random hex digits, for example
            // t143005_3_ab12cd, so names are unlikely to repeat across calls or runs.
            string db = "t" + DateTime.Now.ToString("HHmmss") + "_" + (++count) + "_" + Guid.NewGuid().ToString("N").Substring(0, 6);
            using (SqlConnection cn = new SqlConnection(CnnStr("master")))
            {
                cn.Open();
                new SqlCommand("CREATE DATABASE [" + db + "]", cn).ExecuteNonQuery();
            }
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CardReader.sql"));
            using (SqlConnection cn = new SqlConnection(CnnStr(db)))
            {
                cn.Open();
                StringBuilder batch = new StringBuilder();
                // GO separates batches for client tools and is not T-SQL, so the script is split
                // on lines holding only GO; the appended GO flushes the last batch.
                foreach (string line in (script + "\nGO\n").Split('\n'))
                {
                    // Trim also drops the carriage return that splitting on '\n' leaves on CRLF
                    // lines, and the match ignores case.
                    if (line.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase))
                    {
                        // Empty batches, such as the text between two adjacent GO lines, are
                        // skipped.
                        if (batch.ToString().Trim().Length > 0)
                            new SqlCommand(batch.ToString(), cn).ExecuteNonQuery();
                        batch.Clear();
                    }
                    else
                        batch.Append(line).Append('\n');
                }
            }
            string dir = Path.Combine(Application.StartupPath, "Data");
            Directory.CreateDirectory(dir);
            // Writing the file the way the setup dialog does lets application code that reads
            // Data\Connection.cdt reach this database; an empty string back means it succeeded.
            string err = new CConnection(Application.StartupPath).CreateConnectionFile(Path.Combine(dir, "Connection.cdt"), Server, User, Password, db);
            Assert.Equal("", err);
            return CnnStr(db);
        }
    }
}
