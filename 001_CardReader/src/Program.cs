/*
 * Starts the card reader application. If another process with the same name is already running, it
 * restores and brings forward that process's window and goes no further. Otherwise it reads the
 * database type from Setting.xml. For type 0 it tests the OleDb connection and offers a connection
 * dialog when the test fails. It then runs CheckNewDB to add missing SQL Server tables and
 * columns, and shows Login, followed by Main only if Login ends with OK. FindText is a separate
 * grid search helper that continues after the selected row and wraps to the top.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Data;
using System.Data.OleDb;
using System.Drawing.Drawing2D;
using DevComponents.DotNetBar;

namespace CardReader
{
    public static class Program
    {
        /// <summary>
        /// Section key passed as the first argument to cStr.GetStr when looking up message texts.
        /// </summary>
        private const string mName = "Main";

        /// <summary>
        /// Win32 imports used only to restore and focus the window of the copy that is already
        /// running.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Stays true unless the loop below finds another process with the same name.
            bool res = true;
            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] processCollection = System.Diagnostics.Process.GetProcessesByName(current.ProcessName);
            foreach (System.Diagnostics.Process p in processCollection)
            {
                //Check if Reader is launching 
                if (System.Reflection.Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == current.MainModule.FileName && current.Id != p.Id)
                {
                    // current is replaced by the other process, so the else branch acts on that
                    // process's main window rather than this one.
                    current = p;
                    res = false;
                    break;
                }
            }
            if (res)
            {
                int i = 0;

                // cStr is initialised with the startup folder before its GetSet and GetStr calls
                // below.
                cStr.Init(Application.StartupPath);
                // Reads Setting/Database from Setting.xml, with "0" as the default.
                string strDatabase = cStr.GetSet(Application.StartupPath + "\\Setting.xml", "Setting", "Database", "0");
                // Only the first two characters are parsed, so "012" becomes "01" and gives 1.
                if (strDatabase.Length > 2)
                {
                    strDatabase = strDatabase.Substring(0, 2);
                }

                // A failed parse sets i to 0, so a non-numeric setting takes the type 0 path.
                int.TryParse(strDatabase, out i);
                UserInfo.DatabaseType = i;
                // Any type other than 0 ends Main without showing a form.
                if (i == 0)
                {
                    //Check Database Connection
                    OleDbConnection saveCon = new OleDbConnection();
                    CConnection db = new CConnection(Application.StartupPath);
                    string strCon = db.getConnection();
                    int connect = 0;
                    // The connection is opened and closed at once only to prove it works. Any
                    // exception shows CreateConnection, and OK there counts as connected without
                    // testing again.
                    try
                    {
                        saveCon.ConnectionString = strCon;
                        saveCon.Open();
                        saveCon.Close();

                        connect = 1;
                    }
                    catch (Exception)
                    {
                        CreateConnection frmCon = new CreateConnection();
                        if (frmCon.ShowDialog() == DialogResult.OK)
                        {
                            connect = 1;
                        }
                        else
                        {
                            connect = -1;
                        }
                    }
                    // connect is -1 only when the dialog was cancelled, which leads to the error
                    // message and exit.
                    if (connect == 1)
                    {
                        // CheckNewDB shows its own error before returning false, so Main just ends
                        // here.
                        if (CheckNewDB())
                        {
                            Login _login = new Login();
                            // Application.Run blocks until Login closes. Its DialogResult decides
                            // whether Main starts in a second message loop.
                            Application.Run(_login);
                            if (_login.DialogResult == DialogResult.OK)
                            {
                                _login.Dispose();
                                Application.Run(new Main());
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(cStr.GetStr(mName, "DatabaseError", "Database config failer, Please restart program."), cStr.GetStr(mName, "Login", "Login"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
            }
            else
            {
                ShowWindowAsync(current.MainWindowHandle, 1);
                SetForegroundWindow(current.MainWindowHandle);
            }
        }
        /// <summary>
        /// Brings the SQL Server schema up to date over the connection string from
        /// GetSqlConnection. Each statement is guarded by OBJECT_ID or a syscolumns check, so
        /// running it on every start repeats nothing. Returns true only if every statement
        /// succeeds. Any exception is shown in a message box and yields false.
        /// </summary>
        private static bool CheckNewDB()
        {
            bool res = false;

            using (System.Data.SqlClient.SqlConnection Con = new System.Data.SqlClient.SqlConnection())
            {
                CConnection db1 = new CConnection(Application.StartupPath);
                Con.ConnectionString = db1.GetSqlConnection();
                using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand())
                {
                    // Keeps only the whole hours of the local UTC offset, so +05:30 gives 5 and
                    // -03:30 gives -3. It is also stored in UserInfo.CurrentTimeZone.
                    int TimeZone = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;
                    UserInfo.CurrentTimeZone = TimeZone;
                    try
                    {
                        if (Con.State == ConnectionState.Closed)
                            Con.Open();
                        cmd.Connection = Con;
                        cmd.CommandText = "IF OBJECT_ID('RouteExceptions') IS NULL CREATE TABLE RouteExceptions(RouteExceptionID int NULL,RouteID numeric(18, 0) NULL,ExceptionID numeric(18, 0) NULL)";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "IF OBJECT_ID('SpotExceptions') IS NULL CREATE TABLE SpotExceptions(RouteID numeric(18, 0) NULL,SpotID numeric(18, 0) NULL,RouteExceptionID int NULL,Orders int NULL) ON [PRIMARY]";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "IF OBJECT_ID('PlanCollections') IS NULL CREATE TABLE [PlanCollections]([PlanID] [numeric](18, 0) NOT NULL,[RouteID] [numeric](18, 0) NOT NULL,[ExecuteDate] [datetime] NOT NULL,[PlanType] [int] NOT NULL CONSTRAINT [DF_PlanCollections_PlanType]  DEFAULT ((0)),[PlantID] [numeric](18, 0) NULL,[MinDelay] [int] NULL CONSTRAINT [DF_PlanCollections_MinDelay]  DEFAULT ((0)),[MaxDelay] [int] NULL CONSTRAINT [DF_PlanCollections_MaxDelay]  DEFAULT ((0)),CONSTRAINT [PK_PlanCollections] PRIMARY KEY CLUSTERED ([PlanID] ASC) ON [PRIMARY]) ON [PRIMARY]";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "IF OBJECT_ID('PlanDayCollections') IS NULL CREATE TABLE [PlanDayCollections]([PlanDayListID] [numeric](18, 0) IDENTITY(1,1) NOT NULL,[Day] [int] NULL,[PlanID] [numeric](18, 0) NOT NULL,CONSTRAINT [PK_PlanDayCollections] PRIMARY KEY CLUSTERED ([PlanDayListID] ASC) ON [PRIMARY]) ON [PRIMARY]";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "IF OBJECT_ID('PlanInspectorCollections') IS NULL CREATE TABLE [PlanInspectorCollections]([PlanInspID] [numeric](18, 0) IDENTITY(1,1) NOT NULL,[PlanID] [numeric](18, 0) NOT NULL,[InspectID] [numeric](18, 0) NULL,[Orders] [int] NULL,CONSTRAINT [PK_PlanInspectorCollections] PRIMARY KEY CLUSTERED ([PlanInspID] ASC) ON [PRIMARY]) ON [PRIMARY]";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "IF OBJECT_ID('PlanStationSpaceCollections') IS NULL CREATE TABLE [PlanStationSpaceCollections]([PlanStationID] [numeric](18, 0) IDENTITY(1,1) NOT NULL,[PlanID] [numeric](18, 0) NOT NULL,[SpotID] [numeric](18, 0) NOT NULL,[Spacing] [int] NULL,[Orders] [int] NULL,CONSTRAINT [PK_PlanStationSpaceCollections] PRIMARY KEY CLUSTERED ([PlanStationID] ASC) ON [PRIMARY]) ON [PRIMARY]";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "IF OBJECT_ID('PlanTimeCollections') IS NULL CREATE TABLE [PlanTimeCollections]([PlanTimeListID] [numeric](18, 0) IDENTITY(1,1) NOT NULL,[PlanID] [numeric](18, 0) NOT NULL,[FromTime] [datetime] NULL,[ToTime] [datetime] NULL,CONSTRAINT [PK_PlanTimeCollections] PRIMARY KEY CLUSTERED ([PlanTimeListID] ASC) ON [PRIMARY]) ON [PRIMARY]";
                        cmd.ExecuteNonQuery();
                        // Adds Origin.Comments only when that column is missing.
                        cmd.CommandText = "if not exists(select * from syscolumns where id=object_id('Origin') and name='Comments') begin Alter Table Origin Add Comments nvarchar(500) end";
                        cmd.ExecuteNonQuery();

                        // An empty result means Meters has no TimeZone column yet. The reader must
                        // be closed before the same connection can run the ALTER.
                        cmd.CommandText = "SELECT * FROM syscolumns WHERE ID=OBJECT_ID('Meters') AND name='TimeZone'";
                        using (System.Data.SqlClient.SqlDataReader dr = cmd.ExecuteReader())
                        {
                            if (!dr.Read())
                            {
                                dr.Close();
                                cmd.CommandText = "IF NOT EXISTS (SELECT * FROM syscolumns WHERE ID=OBJECT_ID('Meters') AND name='TimeZone') BEGIN ALTER TABLE Meters ADD TimeZone int END;";
                                cmd.ExecuteNonQuery();
                                // Runs only right after the column is added and fills every Meters
                                // row with this machine's hour offset. Rows of an existing column
                                // are left untouched.
                                cmd.CommandText = "UPDATE Meters SET TimeZone=" + TimeZone.ToString();
                                cmd.ExecuteNonQuery();

                            }
                        }
                        res = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Check Database", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        res = false;
                    }
                    finally
                    {
                        // Releases the command and closes the connection whether or not a
                        // statement failed.
                        cmd.Dispose();
                        if (Con.State == ConnectionState.Open)
                        {
                            Con.Close();
                        }
                        Con.Dispose();
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Searches one column for FindString without regard to case, using substring matching. On
        /// a match it sets CurrentCell to that cell; with no match the grid is left as it was. An
        /// empty FindString matches the first non-null cell searched.
        /// </summary>
        public static void FindText(DevComponents.DotNetBar.Controls.DataGridViewX dg, int Column, string FindString)
        {
            string FS = FindString.ToLower();
            int len = FS.Length;
            int index = 0;
            string Items = "";
            // An empty grid returns at once.
            if (dg.Rows.Count <= 0)
            {
                index = 0;
                return;
            }
            if (dg.SelectedRows.Count > 0)
            {
                index = dg.SelectedRows[0].Index;
            }
            else
            {
                index = 0;
            }
            // When the selection is on the last row, index is reset to 0, so the first pass starts
            // at row 1. With 5 rows and row 4 selected, it scans rows 1 to 4.
            if (index >= dg.Rows.Count - 1)
            {
                index = 0;
            }
            int i = 0;
            // Starts after the selected row, so that row is reached again only in the wrap pass.
            for (i = index + 1; i < dg.Rows.Count; i++)
            {
                // Null cells are skipped; other values are compared through their lowercased
                // ToString text.
                if (dg.Rows[i].Cells[Column].Value != null)
                {
                    Items = dg.Rows[i].Cells[Column].Value.ToString().ToLower();
                    if (Items.Length >= len && Items.IndexOf(FS) >= 0)
                    {
                        index = i;
                        dg.CurrentCell = dg.Rows[i].Cells[Column];

                        break;
                    }
                }
            }
            // i equals Rows.Count only when the first pass ended without a match. The second pass
            // scans from row 0 and includes rows already checked. With 3 rows, row 0 selected and
            // a match only in row 0, the first pass misses rows 1 and 2 and the second pass finds
            // row 0.
            if (i == dg.Rows.Count)
            {
                //search agian
                for (i = 0; i < dg.Rows.Count; i++)
                {
                    if (dg.Rows[i].Cells[Column].Value != null)
                    {
                        Items = dg.Rows[i].Cells[Column].Value.ToString().ToLower();
                        if (Items.Length >= len && Items.IndexOf(FS) >= 0)
                        {
                            index = i;
                            dg.CurrentCell = dg.Rows[i].Cells[Column];
                            return;
                        }
                    }
                }
            }
        }
    }
}
