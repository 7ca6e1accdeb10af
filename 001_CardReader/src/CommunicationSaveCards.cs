/*
 * ShowUnknownCards takes every card ID from the read records that has no name, tags each as spot
 * or guard, and opens the dialog only when there is at least one. On load the dialog fills its
 * grid from that table, carrying the tag in each row's Tag, and opens its own connection. OK
 * inserts each named row into Cards or Users under a new ID from cStr.GetNewID and removes it from
 * the grid. Closing the form disposes the connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace CardReader
{
    /// <summary>
    /// Names the unknown cards found in the records read from a reader and saves them: a spot card
    /// (RowError "0") into Cards, a guard card (RowError "1") into Users. Cards left without a name
    /// are not saved.
    /// </summary>
    public partial class CommunicationSaveCards : Office2007Form
    {
        private const string mName = "CommunicationSaveCards";
        private SqlConnection cnn = new SqlConnection();
        public DataTable dt;

        public CommunicationSaveCards()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists the spot cards (column 1, name in 2) and guard cards (column 4, name in 5) of the records read
        /// that have no name, and opens the dialog for them.
        /// </summary>
        public static void ShowUnknownCards(DataTable Results)
        {
            DataTable dt = new DataTable();
            DataRow dr;
            // cds is shared by both loops, so an ID that is both an unnamed spot and an unnamed
            // guard is listed once, as a spot.
            List<string> cds = new List<string>();
            dt.Columns.Add("SpotID");

            for (int i = 0; i < Results.Rows.Count; i++)
            {
                // RowError tags the kind: "0" a spot card, "1" a guard card.
                if (Results.Rows[i][2].ToString().Equals("") && !cds.Contains(Results.Rows[i][1].ToString()))
                {
                    dr = dt.Rows.Add(new object[] { Results.Rows[i][1].ToString() });
                    dr.RowError = "0";
                    cds.Add(Results.Rows[i][1].ToString());
                }
            }

            for (int i = 0; i < Results.Rows.Count; i++)
            {
                if (Results.Rows[i][5].ToString().Equals("") && !cds.Contains(Results.Rows[i][4].ToString()))
                {
                    dr = dt.Rows.Add(new object[] { Results.Rows[i][4].ToString() });
                    dr.RowError = "1";
                    cds.Add(Results.Rows[i][4].ToString());
                }
            }
            // With no unknown cards, no dialog is created.
            if (cds.Count > 0)
            {
                CommunicationSaveCards csc = new CommunicationSaveCards();
                csc.dt = dt;
                csc.ShowDialog();
            }
        }

        private void LoadInterface()
        {
            Text = cStr.GetStr(mName, "Title", "Save Cards");
            label1.Text = cStr.GetStr(mName, "Tips", "These cards are not in the database. Name the cards to save:");
            Column1.HeaderText = cStr.GetStr(mName, "CardID", "Card ID");
            Column2.HeaderText = cStr.GetStr(mName, "CardType", "Type");
            Column3.HeaderText = cStr.GetStr(mName, "CardName", "Name");
            buttonX1.Text = cStr.GetStr(mName, "OK", "&OK");
            buttonX2.Text = cStr.GetStr(mName, "Cancel", "&Cancel");
        }

        private void CommunicationSaveCards_Load(object sender, EventArgs e)
        {
            LoadInterface();
            string spot = cStr.GetStr(mName, "Spot", "Spot");
            string guard = cStr.GetStr(mName, "Inspector", "Inspector");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                int r = dgCards.Rows.Add(dt.Rows[i]["SpotID"].ToString(), dt.Rows[i].RowError == "0" ? spot : guard, "");
                // The cell shows localized text, so the Tag carries the "0" or "1" kind on to the
                // OK handler.
                dgCards.Rows[r].Tag = dt.Rows[i].RowError;
            }
            try
            {
                CConnection con = new CConnection(Application.StartupPath);
                cnn.ConnectionString = con.GetSqlConnection();
                // If the connection fails to open, the message is shown and the dialog still opens
                // with its grid filled.
                cnn.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
            // EndEdit commits a name still being typed before the cells are read.
            dgCards.EndEdit();
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
                try
                {
                    // A saved card leaves the list, so after an error only the rest are saved again.
                    int i = 0;
                    // i moves on only past unnamed rows, because RemoveAt shifts the next row into
                    // i. Rows A named, B empty and C named save A and C and leave B.
                    while (i < dgCards.Rows.Count)
                    {
                        string name = Convert.ToString(dgCards.Rows[i].Cells[2].Value).Trim();
                        if (name.Length == 0)
                        {
                            i++;
                            continue;
                        }
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@CardID", dgCards.Rows[i].Cells[0].Value.ToString());
                        cmd.Parameters.AddWithValue("@Name", name);
                        if (dgCards.Rows[i].Tag.ToString() == "0")
                        {
                            cmd.Parameters.AddWithValue("@ID", cStr.GetNewID(cnn, "Cards", "ID"));
                            cmd.CommandText = "INSERT INTO Cards (ID, CardID, Name) VALUES (@ID, @CardID, @Name)";
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue("@ID", cStr.GetNewID(cnn, "Users", "UserID"));
                            cmd.CommandText = "INSERT INTO Users (UserID, UserName, CardID) VALUES (@ID, @Name, @CardID)";
                        }
                        cmd.ExecuteNonQuery();
                        dgCards.Rows.RemoveAt(i);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Returning keeps the dialog open with the unsaved rows still listed.
                    return;
                }
            }
            // The dialog closes with OK even when unnamed rows remain unsaved.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CommunicationSaveCards_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The connection is disposed however the dialog closes.
            cnn.Dispose();
        }
    }
}
