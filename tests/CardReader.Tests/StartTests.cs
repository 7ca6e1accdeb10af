/*
 * Drives the start-up forms directly on a fresh database: the database setup dialog, the login
 * dialog and the main window's menu. Controls are found by name and buttons are clicked in code. A
 * timer closes any modal form a click opens so the test does not block, and that form's caption
 * shows whether one appeared. Results are read back through CConnection and the static UserInfo,
 * which the tests set or reset themselves because that state outlives each form.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CardReader.Tests
{
    /// <summary>The start: database setup dialog, login and the main window's menu.</summary>
    public class StartTests
    {
        /// <summary>
        /// Searches the whole control tree and takes the first match; a name that is not found
        /// throws instead of returning null.
        /// </summary>
        static T Ctl<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>Runs the action; a message box it opens is closed and its caption returned.</summary>
        static string Closing(Action act)
        {
            // Stays null when no modal form opened, which the tests treat as a click that went
            // through.
            string shown = null;
            using (Timer t = new Timer { Interval = 200 })
            {
                // A Windows Forms timer ticks on the UI thread's message loop, which a modal form
                // keeps pumping while act is blocked, so this handler can close the form act is
                // waiting on.
                t.Tick += delegate
                {
                    // The list is copied before closing because closing changes
                    // Application.OpenForms; with several modal forms open, the last caption is
                    // kept.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        shown = f.Text;
                        f.Close();
                    }
                };
                t.Start();
                act();
            }
            return shown;
        }

        static string Click(Control form, string button)
        {
            // Returns the caption of the modal form the click opened, or null.
            return Closing(() => Ctl<Button>(form, button).PerformClick());
        }

        [Fact]
        public void CreateConnection_WritesAFileThatCConnectionReadsBack()
        {
            SqlConnectionStringBuilder db = new SqlConnectionStringBuilder(TestDb.Fresh());
            string file = Application.StartupPath + "\\Data\\Connection.cdt";
            // Fresh has already written this file, so deleting it makes the later read depend on
            // what the dialog writes.
            File.Delete(file);
            using (CreateConnection frm = new CreateConnection())
            {
                frm.Show();
                Ctl<TextBox>(frm, "txtServer").Text = db.DataSource;
                Ctl<TextBox>(frm, "txtUser").Text = db.UserID;
                Ctl<TextBox>(frm, "txtPassword").Text = "wrong";
                Ctl<TextBox>(frm, "txtDatabase").Text = db.InitialCatalog;
                // A wrong password must bring up a form and save nothing.
                Assert.NotNull(Click(frm, "buttonX1"));
                Assert.False(File.Exists(file));
                Assert.NotEqual(DialogResult.OK, frm.DialogResult);

                Ctl<TextBox>(frm, "txtPassword").Text = db.Password;
                Assert.Null(Click(frm, "buttonX1"));
                Assert.Equal(DialogResult.OK, frm.DialogResult);
            }
            CConnection cc = new CConnection(Application.StartupPath);
            // A TestConnect result of 0 counts as success, and the file must give back the same
            // database and password the dialog was given.
            Assert.Equal(0, cc.TestConnect());
            Assert.Equal(db.InitialCatalog, cc.Database);
            Assert.Equal(db.Password, cc.Password);
        }

        [Fact]
        public void Login_AcceptsTheRightPasswordOnly_AndFillsUserInfo()
        {
            RijndaelCrypto rc = new RijndaelCrypto();
            using (SqlConnection cn = new SqlConnection(TestDb.Fresh()))
            {
                cn.Open();
                SqlCommand cmd = new SqlCommand("INSERT INTO ManageGroup (ManageGroupID, ManageGroupName) VALUES (2, 'Guards');"
                    + "INSERT INTO Operator (ID, [Name], PWD, ManageGroupID, Download, ExportFile) VALUES (2, 'guard', @Pwd, 2, 1, 1);"
                    + "INSERT INTO Manage (ManageGroupID, RouteID, AllowAccess, RouteType) VALUES (2, 7, 1, 0), (2, 3, 1, 1), (2, 9, 0, 0), (1, 8, 1, 0)", cn);
                // Stored as the password encrypted twice, the form the login compares against.
                cmd.Parameters.AddWithValue("@Pwd", rc.Encrypto(rc.Encrypto("secret")));
                cmd.ExecuteNonQuery();
            }
            // UserID is static and may hold a value from an earlier test, so it is reset to make
            // the failed attempt's check of 0 meaningful.
            UserInfo.UserID = 0;
            using (Login frm = new Login())
            {
                frm.Show();
                Ctl<TextBox>(frm, "textBoxX1").Text = "guard";
                // Only the letter case differs from the stored password, so this attempt checks
                // that the comparison is case-sensitive.
                Ctl<TextBox>(frm, "textBoxX2").Text = "Secret";
                Assert.NotNull(Click(frm, "buttonX1"));
                Assert.Equal(0, UserInfo.UserID);
                Assert.NotEqual(DialogResult.OK, frm.DialogResult);

                Ctl<TextBox>(frm, "textBoxX2").Text = "secret";
                Assert.Null(Click(frm, "buttonX1"));
                Assert.Equal(DialogResult.OK, frm.DialogResult);
            }
            Assert.Equal(2, UserInfo.UserID);
            Assert.Equal("guard", UserInfo.UserName);
            Assert.Equal(2, UserInfo.GroupID);
            Assert.True(UserInfo.UserRight.Download && UserInfo.UserRight.ExportReport);
            Assert.False(UserInfo.UserRight.Upload || UserInfo.UserRight.SysSetting);
            // Only group 2's allowed Manage rows count: route 7 with RouteType 0 becomes a route
            // permit and route 3 with RouteType 1 a team permit. Route 9 is denied and route 8
            // belongs to group 1.
            Assert.Equal(new List<string> { "7" }, UserInfo.RoutePermit);
            Assert.Equal(new List<string> { "3" }, UserInfo.TeamPermit);
        }

        [Fact]
        public void Main_OpensAWindowOnlyForAnOperatorWithItsRight()
        {
            TestDb.Fresh();
            UserInfo.UserID = 2;
            foreach (bool right in new[] { false, true })
            {
                // The rights are static, so each pass replaces them before building a new Main.
                UserInfo.UserRight = new Rights { AddUser = right };
                using (Main frm = new Main())
                {
                    Assert.Null(Closing(() =>
                    {
                        frm.Show();
                        ((ToolStripMenuItem)frm.MainMenuStrip.Items["mnuSystem"]).DropDownItems["mnuOperators"].PerformClick();
                    }));
                    // The operators item must open a ManageGroup child only when AddUser is
                    // granted, and StartPage must be there in both passes.
                    Assert.Equal(right, frm.MdiChildren.Any(f => f is ManageGroup));
                    Assert.Contains(frm.MdiChildren, f => f is StartPage);
                }
            }
        }
    }
}
