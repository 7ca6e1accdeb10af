using System;
using System.IO;
using System.Windows.Forms;
using System.Data.OleDb;

namespace CardReader
{
    /// <summary>
    /// Database setup: tests the server, user, password and database given, then writes
    /// Data\Connection.cdt and closes with OK. A failed test keeps the dialog open.
    /// </summary>
    public partial class CreateConnection : DevComponents.DotNetBar.Office2007Form
    {
        private const string mName = "CreateConnection";
        private CConnection cc = new CConnection(Application.StartupPath);

        public CreateConnection()
        {
            InitializeComponent();
        }

        private void CreateConnection_Load(object sender, EventArgs e)
        {
            this.Text = cStr.GetStr(mName, "Title", "Database Connection");
            labelX1.Text = cStr.GetStr(mName, "Server", "Server:");
            labelX2.Text = cStr.GetStr(mName, "User", "User Name:");
            labelX3.Text = cStr.GetStr(mName, "Password", "Password:");
            labelX4.Text = cStr.GetStr(mName, "Database", "Database:");
            buttonX1.Text = cStr.GetStr(mName, "OK", "&OK");
            buttonX2.Text = cStr.GetStr(mName, "Cancel", "&Cancel");

            // An existing file fills in the values it holds, so only the wrong one needs retyping.
            cc.getConnection();
            txtServer.Text = cc.Server;
            txtUser.Text = cc.Account;
            txtPassword.Text = cc.Password;
            txtDatabase.Text = cc.Database;
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
            // The values are tried as the program will read them back: from a written file. (The
            // four-value GenConnectString goes through cStr.ParamStr, which spoils a value holding
            // "#2".."#4", e.g. a password.) Only a file that connects replaces Connection.cdt.
            string dir = Application.StartupPath + "\\Data";
            string tmp = dir + "\\Connection.tst";
            Directory.CreateDirectory(dir);
            string err = cc.CreateConnectionFile(tmp, txtServer.Text.Trim(), txtUser.Text.Trim(), txtPassword.Text, txtDatabase.Text.Trim());
            if (err.Length == 0)
            {
                try
                {
                    using (OleDbConnection ocn = new OleDbConnection(cc.GenConnectString(tmp)))
                    {
                        ocn.Open();
                    }
                    File.Copy(tmp, dir + "\\Connection.cdt", true);
                }
                catch (Exception ex)
                {
                    err = ex.Message;
                }
            }
            File.Delete(tmp);
            if (err.Length > 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "TestError", "Can not connect to the database:") + "\n" + err, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
