/*
 * Adds a new inspector or edits an existing one, using a single OleDb connection that is opened in
 * the constructor and closed when the form closes. On load the form localises its labels, reads
 * the remark and TeamID for an edit, and fills the team combo with the team that should be shown.
 * Card text is limited to hex digits as it is typed, checked by parsing it in base 16, then padded
 * or cut to eight digits before the duplicate check. Saving either inserts new rows, with IDs
 * taken as the current maximum plus one, or updates name, card and remark, and then refreshes the
 * opener through pParent.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;

namespace CardReader
{
    /// <summary>
    /// Adds an inspector (Users row, and a PatrolTeamMember row when a team is chosen) or edits
    /// one's name, card and remark. iEmployeeID 0 means a new inspector.
    /// </summary>
    public partial class EmployeeEditor : DevComponents.DotNetBar.Office2007Form
    {
        private const string mName = "EmployeeEditor";
        public int iEmployeeID = 0;
        public string sEmployeeName = "";
        /// <summary>
        /// Shown unchanged as the card text when editing; the save path does not compare against
        /// it, because MatchCard already leaves the user's own row out.
        /// </summary>
        public string sOldCardID = "";
        /// <summary>
        /// 1 when opened from the team member list, 0 from the list of users outside the team.
        /// </summary>
        public int iListIndex = 0;
        /// <summary>
        /// The team selected in the opener; "0" is the root, "-1" means no team is known.
        /// </summary>
        public string iTeam = "0";
        /// <summary>
        /// May be null; it is used only after an add into the team the opener is showing.
        /// </summary>
        public EmployeeManage pParent = null;
        /// <summary>
        /// Stays false until the user answers Yes to the first "add more" question, after which
        /// later adds no longer ask.
        /// </summary>
        private bool bAskForMore = false;
        /// <summary>
        /// The one connection every query in this form uses; its lifetime runs from the constructor
        /// to FormClosing.
        /// </summary>
        private OleDbConnection cnn = new OleDbConnection();

        public EmployeeEditor()
        {
            InitializeComponent();
            // If opening fails, the message is shown and the form still opens; later queries then
            // fail inside their own try blocks and report there.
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

        /// <summary>
        /// Runs on every close, including the Close call after a successful save.
        /// </summary>
        private void EmployeeEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            cnn.Dispose();
        }

        private void EmployeeEditor_Load(object sender, EventArgs e)
        {
            LoadInterface();
            string team = iTeam;
            // Name and card come from the opener's fields, while the remark and TeamID are read
            // from the database.
            if (iEmployeeID != 0)
            {
                textBoxX1.Text = sEmployeeName;
                textBoxX2.Text = sOldCardID;
                string userTeam = LoadEmployee(iEmployeeID);
                // From the outside list the opener knows no team, so the user's own TeamID is shown.
                if (iListIndex != 1)
                {
                    team = userTeam;
                }
                // Membership is changed in the team lists of the opener, not here.
                cboTeam.Enabled = false;
            }
            // LoadTeams runs last, so the team chosen above decides which entry ends up selected.
            LoadTeams(team);
        }

        private void LoadInterface()
        {
            if (iEmployeeID == 0)
                this.Text = cStr.GetStr(mName, "Title1", "Add New Employee");
            else
                this.Text = cStr.GetStr(mName, "Title2", "Edit Employee Information");

            label1.Text = cStr.GetStr(mName, "Name", "Name:");
            label2.Text = cStr.GetStr(mName, "CardID", "Card ID:");
            label3.Text = cStr.GetStr(mName, "Team", "Patrol Team:");
            label4.Text = cStr.GetStr(mName, "Remark", "Remark:");
            buttonX1.Text = cStr.GetStr(mName, "OK", "&OK");
            buttonX2.Text = cStr.GetStr(mName, "Cancel", "&Cancel");
        }

        /// <summary>
        /// Fills the team list; the first entry (ID 0) is "no team". Selects the given team.
        /// </summary>
        private void LoadTeams(string TeamID)
        {
            cboTeam.Items.Clear();
            // Entry 0 is selected first, so if no PatrolTeam row matches the requested ID, for
            // example "-1", the combo stays on "(Non-group)".
            cboTeam.Items.Add(new ComboItem(cStr.GetStr(mName, "NoTeam", "(Non-group)"), 0));
            cboTeam.SelectedIndex = 0;
            OleDbCommand cmd = new OleDbCommand("Select TeamID, TeamName from PatrolTeam Order By TeamID", cnn);
            try
            {
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    int i = cboTeam.Items.Add(new ComboItem(dr["TeamName"].ToString(), int.Parse(dr["TeamID"].ToString())));
                    // This is a text comparison, so a TeamID of 3 matches only the string "3".
                    if (dr["TeamID"].ToString() == TeamID)
                    {
                        cboTeam.SelectedIndex = i;
                    }
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception Err)
            {
                MessageBox.Show(Err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Reads the remark into its box and returns the user's TeamID as text.
        /// </summary>
        private string LoadEmployee(int UserID)
        {
            string team = "0";
            OleDbCommand cmd = new OleDbCommand("Select TeamID, Remark from Users Where UserID=?", cnn);
            // OleDb binds ? placeholders by position, so the parameter order must match the SQL
            // and the name is ignored.
            cmd.Parameters.AddWithValue("@UserID", UserID);
            try
            {
                OleDbDataReader dr = cmd.ExecuteReader();
                // If no row is found, the remark box is left as it is and "0" is returned.
                if (dr.Read())
                {
                    textBoxX3.Text = dr["Remark"].ToString();
                    team = dr["TeamID"].ToString();
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception Err)
            {
                MessageBox.Show(Err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
            return team;
        }

        private void textBoxX2_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only hex digits and backspace (0x08) get through, and letters are turned to upper
            // case, so typing "a" enters "A".
            if ((e.KeyChar >= '0' && e.KeyChar <= '9') ||
                (e.KeyChar >= 'a' && e.KeyChar <= 'f') ||
                (e.KeyChar >= 'A' && e.KeyChar <= 'F') ||
                e.KeyChar == 0x08)
            {
                e.KeyChar = char.ToUpper(e.KeyChar);
            }
            else
            {
                // Marking the key as handled drops any other key press.
                e.Handled = true;
            }
        }

        private void textBoxX2_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string sCardID = textBoxX2.Text.Trim();
            // An empty box passes here; buttonX1_Click rejects it on save.
            if (sCardID.Length == 0)
                return;
            // e.Cancel is never set, so focus still moves on after the message, and the save
            // button repeats this check.
            if (!ValidCardID(sCardID))
            {
                MessageBox.Show(cStr.GetStr(mName, "CardIDError", "There is invalid character in card id, The card id is composed of Number and character A~F"),
                            this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            textBoxX2.Text = FillCardID(sCardID);
        }

        private bool ValidCardID(string sCard)
        {
            try
            {
                // This accepts only text that parses as a 64-bit hex number, so the check fails
                // for text that is too long or not hex.
                Convert.ToInt64(sCard, 16);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pads on the left to 8 hex digits, the form cards are stored and compared in.
        /// </summary>
        private string FillCardID(string sCard)
        {
            sCard = sCard.Trim().ToUpper();
            // Longer text keeps only its first eight characters, so "123456789" becomes
            // "12345678".
            if (sCard.Length >= 8)
                return sCard.Substring(0, 8);
            // Shorter text is padded with leading zeros, so "1A2B" becomes "00001A2B".
            return new String('0', 8 - sCard.Length) + sCard;
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
            // Checks run in order: name, empty card, hex card, then padding and the duplicate
            // check. Each failure shows a message and leaves the form open.
            if (textBoxX1.Text.Trim().Length == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoName", "Please input the name of the employee"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (textBoxX2.Text.Trim().Length == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoCard", "Please input the card id"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!ValidCardID(textBoxX2.Text.Trim()))
            {
                MessageBox.Show(cStr.GetStr(mName, "CardIDError", "There is invalid character in card id, The card id is composed of Number and character A~F"),
                                this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // The padded form is written back to the box and used for both the duplicate check and
            // storage, so all stored cards share the eight-digit form.
            string sCard = FillCardID(textBoxX2.Text);
            textBoxX2.Text = sCard;
            if (MatchCard(sCard, iEmployeeID) != 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "CardRepeat", "The card id has been occupied by another spot or user,please change the card id"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            bool bExit = false;
            try
            {
                if (iEmployeeID == 0)
                {
                    // The new ID is also stored as Orders, so new users sort after the existing
                    // ones.
                    int iNewID = GenNewEmployeeID();
                    // Combo entry 0 carries ID 0, so "(Non-group)" gives a TeamID of 0 and no
                    // membership row.
                    int iTeamID = int.Parse(((ComboItem)cboTeam.SelectedItem).ID.ToString());
                    cmd.CommandText = "Insert into Users (UserID,UserName,CardID,TeamID,Remark,Orders,Removed) values (?,?,?,?,?,?,0)";
                    cmd.Parameters.AddWithValue("@UserID", iNewID);
                    cmd.Parameters.AddWithValue("@UserName", textBoxX1.Text.Trim());
                    cmd.Parameters.AddWithValue("@CardID", sCard);
                    cmd.Parameters.AddWithValue("@TeamID", iTeamID);
                    cmd.Parameters.AddWithValue("@Remark", textBoxX3.Text);
                    cmd.Parameters.AddWithValue("@Orders", iNewID);
                    cmd.ExecuteNonQuery();
                    if (iTeamID > 0)
                    {
                        // The new member goes to the end of the team's order.
                        cmd.Parameters.Clear();
                        cmd.CommandText = "Select Count(MemberID) from PatrolTeamMember Where PatrolTeamID=?";
                        cmd.Parameters.AddWithValue("@TeamID", iTeamID);
                        OleDbDataReader dr = cmd.ExecuteReader();
                        // Count plus one places the member last; for example, a team with 3
                        // members gives Orders 4, and an empty team gives 1.
                        int iOrders = dr.Read() ? int.Parse(dr[0].ToString()) + 1 : 1;
                        dr.Close();
                        dr.Dispose();
                        cmd.Parameters.Clear();
                        cmd.CommandText = "Insert into PatrolTeamMember (PatrolTeamID,MemberID,Orders) values (?,?,?)";
                        cmd.Parameters.AddWithValue("@TeamID", iTeamID);
                        cmd.Parameters.AddWithValue("@MemberID", iNewID);
                        cmd.Parameters.AddWithValue("@Orders", iOrders);
                        cmd.ExecuteNonQuery();
                        // The opener shows the selected team's members; refresh it while this stays open.
                        if (pParent != null && iTeamID.ToString() == iTeam)
                        {
                            pParent.LoadUsers(iTeamID);
                        }
                    }
                    // Only the first add asks; after a Yes every add clears the fields and stays open.
                    if (bAskForMore == false)
                    {
                        if (MessageBox.Show(cStr.GetStr(mName, "AskForMore", "Employee has been added, do you want to add more employees?"),
                                        "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            // Answering No ends the dialog with DialogResult.OK below.
                            bExit = true;
                        }
                        else
                        {
                            bAskForMore = true;
                        }
                    }
                    // The team combo is not reset, so further adds go to the same team.
                    if (!bExit)
                    {
                        textBoxX1.Text = "";
                        textBoxX2.Text = "";
                        textBoxX3.Text = "";
                        textBoxX1.Focus();
                    }
                }
                else
                {
                    // TeamID is not part of this update, which matches the disabled combo.
                    cmd.CommandText = "Update Users Set UserName=?, CardID=?, Remark=? Where UserID=?";
                    cmd.Parameters.AddWithValue("@UserName", textBoxX1.Text.Trim());
                    cmd.Parameters.AddWithValue("@CardID", sCard);
                    cmd.Parameters.AddWithValue("@Remark", textBoxX3.Text);
                    cmd.Parameters.AddWithValue("@UserID", iEmployeeID);
                    cmd.ExecuteNonQuery();
                    bExit = true;
                }
            }
            catch (Exception Err)
            {
                // Any database error keeps the form open with its input, so the save can be
                // retried.
                bExit = false;
                MessageBox.Show(Err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();

            if (bExit)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private int GenNewEmployeeID()
        {
            // The highest UserID plus one; for example, a maximum of 41 gives 42, and an empty
            // table gives 1. Rows marked Removed are counted too, because no filter is applied.
            OleDbCommand cmd = new OleDbCommand("Select top 1 UserID from Users Order by UserID DESC", cnn);
            int iID = 1;
            OleDbDataReader dr = cmd.ExecuteReader();
            if (dr.Read())
            {
                iID = int.Parse(dr[0].ToString()) + 1;
            }
            dr.Close();
            dr.Dispose();
            cmd.Dispose();
            return iID;
        }

        /// <summary>
        /// Returns 1 when a spot or another inspector (not removed) holds the card; the user's own
        /// row is left out so an edit may keep its card.
        /// </summary>
        private int MatchCard(string CardID, int UserID)
        {
            OleDbCommand cmd = new OleDbCommand();
            int iCount = 0;
            // Both tables are searched, so a card cannot be shared by a spot and an inspector.
            // Only rows with Removed=0 count.
            cmd.CommandText = "Select CardID from Cards Where CardID=? And Removed=0"
                + " union all Select CardID from Users Where CardID=? And Removed=0 And UserID<>?";
            // The three values bind by position to the two CardID placeholders and then the UserID
            // placeholder.
            cmd.Parameters.AddWithValue("@CardID1", CardID);
            cmd.Parameters.AddWithValue("@CardID2", CardID);
            cmd.Parameters.AddWithValue("@UserID", UserID);
            try
            {
                cmd.Connection = cnn;
                OleDbDataReader dr = cmd.ExecuteReader();
                // Finding any single row is enough to report the card as taken.
                iCount = dr.Read() ? 1 : 0;
                dr.Close();
                dr.Dispose();
            }
            catch (Exception Err)
            {
                // On a query error the card is treated as taken, so the save stops.
                iCount = 1;
                MessageBox.Show(Err.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
            return iCount;
        }
    }
}
