using System;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;

namespace CardReader
{
    /// <summary>
    /// A leaver hands his card on: his Users row is retired (Removed=1, fingerprints freed) and a
    /// newcomer is created with the same card, the same TeamID and his place in the team order.
    /// </summary>
    public partial class EmployeeChange : DevComponents.DotNetBar.Office2007Form
    {
        private const string mName = "EmployeeChange";
        public int iTeamID = 0;
        public int iEmployeeID = 0;
        public string sName = "";
        public string sCardID = "";
        public string sTeam = "";
        public string sRemark = "";
        private OleDbConnection cnn = new OleDbConnection();

        public EmployeeChange()
        {
            InitializeComponent();
            try
            {
                CConnection con = new CConnection(Application.StartupPath);
                cnn.ConnectionString = con.getConnection();
                cnn.Open();
            }
            catch (Exception Err)
            {
                MessageBox.Show(Err.Message);
            }
        }

        private void EmployeeChange_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            cnn.Dispose();
        }

        private void EmployeeChange_Load(object sender, EventArgs e)
        {
            this.Text = cStr.GetStr(mName, "Title", "Change Employee");
            groupBox1.Text = cStr.GetStr(mName, "OldEmployee", "Leaving Employee");
            groupBox2.Text = cStr.GetStr(mName, "NewEmployee", "New Employee");
            label1.Text = cStr.GetStr(mName, "Name", "Name:");
            label2.Text = cStr.GetStr(mName, "CardID", "Card ID:");
            label3.Text = cStr.GetStr(mName, "Team", "Patrol Team:");
            label4.Text = cStr.GetStr(mName, "Remark", "Remark:");
            label5.Text = cStr.GetStr(mName, "Name", "Name:");
            label6.Text = cStr.GetStr(mName, "Remark", "Remark:");
            buttonX1.Text = cStr.GetStr(mName, "OK", "&OK");
            buttonX2.Text = cStr.GetStr(mName, "Cancel", "&Cancel");

            lblName.Text = sName;
            lblCard.Text = sCardID;
            lblTeam.Text = sTeam;
            lblRemark.Text = sRemark;
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
            if (textBoxX1.Text.Trim().Length == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoName", "Please input the name of the new employee"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            try
            {
                cmd.CommandText = "Select top 1 UserID from Users Order by UserID DESC";
                OleDbDataReader dr = cmd.ExecuteReader();
                int iNewID = dr.Read() ? int.Parse(dr[0].ToString()) + 1 : 1;
                dr.Close();
                dr.Dispose();

                // Retired the same way as a removal in EmployeeManage, so the card is free again.
                cmd.CommandText = "Update Users Set Removed=1 Where UserID=?";
                cmd.Parameters.AddWithValue("@UserID", iEmployeeID);
                cmd.ExecuteNonQuery();
                cmd.CommandText = "Update FingerData Set UserID=0 Where UserID=?";
                cmd.ExecuteNonQuery();

                cmd.Parameters.Clear();
                cmd.CommandText = "Insert into Users (UserID,UserName,CardID,TeamID,Remark,Orders,Removed) values (?,?,?,?,?,?,0)";
                cmd.Parameters.AddWithValue("@UserID", iNewID);
                cmd.Parameters.AddWithValue("@UserName", textBoxX1.Text.Trim());
                cmd.Parameters.AddWithValue("@CardID", sCardID);
                cmd.Parameters.AddWithValue("@TeamID", iTeamID);
                cmd.Parameters.AddWithValue("@Remark", textBoxX2.Text);
                cmd.Parameters.AddWithValue("@Orders", iNewID);
                cmd.ExecuteNonQuery();

                // The newcomer takes the leaver's place in the team, keeping its Orders.
                cmd.Parameters.Clear();
                cmd.CommandText = "Update PatrolTeamMember Set MemberID=? Where PatrolTeamID=? And MemberID=?";
                cmd.Parameters.AddWithValue("@NewID", iNewID);
                cmd.Parameters.AddWithValue("@TeamID", iTeamID);
                cmd.Parameters.AddWithValue("@OldID", iEmployeeID);
                cmd.ExecuteNonQuery();
            }
            catch (Exception Err)
            {
                MessageBox.Show(Err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                cmd.Dispose();
                return;
            }
            cmd.Dispose();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
