/*
 * Checks an operator's name and password against the Operator table with parameterized SQL. On a
 * match it fills the static UserInfo fields with the operator's identity, rights, and the route
 * and team permits of the operator's group. It then reads ScheduleMode from Settings.xml and
 * closes with OK. Main_Load later reads UserInfo.UserName, UserID and UserRight, so those values
 * come from a successful CheckUser.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace CardReader
{
    /// <summary>
    /// Checks an operator's name and password against Operator and, on success, fills UserInfo
    /// and closes with DialogResult OK. A failed try shows a message and keeps the form open.
    /// </summary>
    public partial class Login : DevComponents.DotNetBar.Office2007Form
    {
        /// <summary>
        /// Section name passed to every cStr.GetStr call in this form.
        /// </summary>
        private const string mName = "Login";

        public Login()
        {
            InitializeComponent();
        }

        private void Login_Load(object sender, EventArgs e)
        {
            // Each caption is fetched by key, with the designer's own text passed as the last
            // argument.
            this.Text = cStr.GetStr(mName, "Title", "Login");
            labelX1.Text = cStr.GetStr(mName, "UserName", "User Name:");
            labelX2.Text = cStr.GetStr(mName, "Password", "Password:");
            buttonX1.Text = cStr.GetStr(mName, "OK", "&OK");
            buttonX2.Text = cStr.GetStr(mName, "Cancel", "&Cancel");
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
            // Only the name is trimmed; the password goes to CheckUser exactly as typed, spaces
            // included. An empty name returns before any database work.
            string name = textBoxX1.Text.Trim();
            if (name.Length == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoName", "Please enter the user name."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Connection, SQL and parse errors from CheckUser all land in the catch below, which
            // shows the exception text and keeps the form open.
            try
            {
                if (!CheckUser(name, textBoxX2.Text))
                {
                    MessageBox.Show(cStr.GetStr(mName, "WrongPassword", "The user name or the password is wrong."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Clearing the password and focusing it lets the operator retry at once.
                    textBoxX2.Text = "";
                    textBoxX2.Focus();
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Only reached after a successful check. The key is spelled "SchedualMode" in the
            // file, and "0" is used when it is missing. A value TryParse rejects, such as "abc",
            // also leaves ScheduleMode at 0.
            int.TryParse(cStr.GetSet(Application.StartupPath + "\\Settings.xml", "Settings", "SchedualMode", "0"), out UserInfo.ScheduleMode);
            // The result is set before Close so the caller can read OK; Cancel closes without
            // setting it.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        // Login runs as the main form, not as a dialog, so a DialogResult alone would not close it.
        private void buttonX2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Pwd holds the password encrypted twice, as UserEditor stores it. On a match the
        /// operator's rights and the group's route and team permissions go into UserInfo.
        /// </summary>
        private bool CheckUser(string name, string pwd)
        {
            RijndaelCrypto rc = new RijndaelCrypto();
            using (SqlConnection cnn = new SqlConnection(new CConnection(Application.StartupPath).GetSqlConnection()))
            using (SqlCommand cmd = new SqlCommand("SELECT * FROM Operator WHERE [Name]=@Name AND Pwd=@Pwd", cnn))
            using (DataTable table = new DataTable())
            {
                cmd.Parameters.AddWithValue("@Name", name);
                // The stored Pwd is compared as text, so a login matches only if Encrypto returns
                // the same output for the same input every time.
                cmd.Parameters.AddWithValue("@Pwd", rc.Encrypto(rc.Encrypto(pwd)));
                cnn.Open();
                new SqlDataAdapter(cmd).Fill(table);
                // Zero rows and more than one matching row both count as a failed login.
                if (table.Rows.Count != 1)
                {
                    return false;
                }
                DataRow dr = table.Rows[0];
                // A NULL column becomes "" through ToString, and int.Parse("") throws; the
                // FormatException reaches the catch in buttonX1_Click.
                UserInfo.UserID = int.Parse(dr["ID"].ToString());
                UserInfo.UserName = dr["Name"].ToString();
                UserInfo.GroupID = int.Parse(dr["ManageGroupID"].ToString());

                Rights rt = new Rights();
                // SQL bit columns stringify as "True" or "False", which bool.Parse accepts.
                rt.Download = bool.Parse(dr["Download"].ToString());
                rt.Upload = bool.Parse(dr["Upload"].ToString());
                rt.Init = bool.Parse(dr["Init"].ToString());
                rt.AddUser = bool.Parse(dr["AddUser"].ToString());
                rt.ClearMeter = bool.Parse(dr["ClearMeter"].ToString());
                // Column ExportFile feeds ExportReport, and SystemSetting feeds SysSetting below;
                // the names differ.
                rt.ExportReport = bool.Parse(dr["ExportFile"].ToString());
                rt.Plan = bool.Parse(dr["Plan"].ToString());
                rt.EditCheckItem = bool.Parse(dr["EditCheckItem"].ToString());
                rt.BaseData = bool.Parse(dr["BaseData"].ToString());
                rt.SysSetting = bool.Parse(dr["SystemSetting"].ToString());
                rt.SetRoute = bool.Parse(dr["SetRoute"].ToString());
                rt.SetTeam = bool.Parse(dr["SetTeam"].ToString());
                rt.UpdateFinger = bool.Parse(dr["UpdateFinger"].ToString());
                UserInfo.UserRight = rt;

                // RouteType 1 rows hold a team ID in RouteID; the others are routes.
                UserInfo.RoutePermit.Clear();
                // Clearing both lists first keeps permits from an earlier login out of this one.
                UserInfo.TeamPermit.Clear();
                // Reuses the same command and open connection; the old parameters are cleared so
                // only @GroupID is sent.
                cmd.CommandText = "SELECT RouteID, RouteType FROM Manage WHERE ManageGroupID=@GroupID AND AllowAccess=1";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@GroupID", UserInfo.GroupID);
                using (SqlDataReader rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                    {
                        // Only the exact text "1" marks a team. Any other value, NULL included, is
                        // treated as a route.
                        if (rd["RouteType"].ToString() == "1")
                            UserInfo.TeamPermit.Add(rd["RouteID"].ToString());
                        else
                            UserInfo.RoutePermit.Add(rd["RouteID"].ToString());
                    }
                }
            }
            return true;
        }
    }
}
