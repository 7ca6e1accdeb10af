/*
 * Drives three pieces of application code from outside and checks each by what it leaves behind.
 * TestConnect is checked by its return code, the private CheckUser lookup by the count it returns,
 * and CFlash.FlashControl by reading a real screen pixel while a message loop runs.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CardReader.Tests
{
    /// <summary>The OleDb and DispatcherTimer stand-ins, reached through the code that uses them.</summary>
    public class MonoGapsTests
    {
        [Fact]
        public void TestConnectGivesZeroOnAGoodFileAndAnErrorCodeOnAWrongPassword()
        {
            // Only the catalog name of the fresh database is kept, so that the second connection
            // file differs from a working one in nothing but its password.
            string db = new SqlConnectionStringBuilder(TestDb.Fresh()).InitialCatalog;
            Assert.Equal(0, new CConnection(Application.StartupPath).TestConnect());

            string dir = Path.Combine(Path.GetTempPath(), "wrongpwd" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "Data"));
            CConnection wrong = new CConnection(dir);
            // Appending "x" to the real password makes it wrong for certain while server, user and
            // catalog stay valid.
            wrong.CreateConnectionFile(Path.Combine(dir, "Data", "Connection.cdt"), TestDb.Server, TestDb.User, TestDb.Password + "x", db);
            int code = wrong.TestConnect();
            // The temporary folder is removed before the asserts run, so a failed assert does not
            // leave it behind.
            Directory.Delete(dir, true);
            Assert.NotEqual(0, code);
            // The code must be neither success (0) nor -1, so this only passes when TestConnect
            // hands back some other error code.
            Assert.NotEqual(-1, code);
        }

        [Fact]
        public void UserEditorCheckUserFillsItsTableThroughAPositionalParameter()
        {
            TestDb.Fresh();
            using (UserEditor editor = new UserEditor())
            {
                MethodInfo checkUser = typeof(UserEditor).GetMethod("CheckUser", BindingFlags.NonPublic | BindingFlags.Instance);
                // CheckUser is private, so it is reached by reflection. Both calls pass 0 as the
                // second argument, and the results are 1 for the seeded "admin" and 0 for an
                // unknown name.
                Assert.Equal(1, checkUser.Invoke(editor, new object[] { "admin", 0 }));
                Assert.Equal(0, checkUser.Invoke(editor, new object[] { "nobody", 0 }));
            }
        }

        [Fact]
        public void FlashControlDrawsRedOnTheControlWhileTheMessageLoopRuns()
        {
            bool red = false;
            Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(40, 40), Size = new Size(300, 200) };
            Label target = new Label { Dock = DockStyle.Fill, BackColor = Color.White };
            form.Controls.Add(target);
            // The probe samples the screen every 100 ms from the form's own message loop.
            Timer probe = new Timer { Interval = 100 };
            // The four-second deadline ends Application.Run even if red never shows, and the
            // assert then fails.
            DateTime end = DateTime.Now.AddSeconds(4);
            probe.Tick += (s, e) =>
            {
                using (Bitmap pixel = new Bitmap(1, 1))
                {
                    using (Graphics g = Graphics.FromImage(pixel))
                        g.CopyFromScreen(target.PointToScreen(new Point(2, 2)), Point.Empty, new Size(1, 1));
                    // The |= latches the result: once a red pixel has been seen, later white
                    // samples cannot clear it.
                    red |= pixel.GetPixel(0, 0).ToArgb() == Color.Red.ToArgb();
                }
                if (red || DateTime.Now > end)
                    form.Close();
            };
            // The flash and the probe start only after Shown, so the label has a handle and is on
            // screen. Application.Run then pumps messages until a tick closes the form.
            form.Shown += (s, e) => { CFlash.FlashControl(target); probe.Start(); };
            Application.Run(form);
            probe.Dispose();
            Assert.True(red);
        }
    }
}
