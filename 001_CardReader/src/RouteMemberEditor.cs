/*
 * Edits which spots belong to a route and in what order. Load localizes the labels and calls
 * LoadSpots. LoadSpots fills the left list with the route's spots in Orders sequence and the right
 * list with the other usable cards. Add appends the selected right-hand spots after the last
 * position; Remove deletes the selected left-hand spots with their dependent rows and renumbers
 * the rest. Both first check the operator's SetRoute right and end by reloading the lists, and one
 * connection opened in the constructor serves every query until the form closes.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;

namespace CardReader
{
    /// <summary>
    /// The members of a route are its spots (RouteSetting rows, in Orders). Spots are added at the
    /// end of the route and removed with the check items, options and exceptions set on them.
    /// </summary>
    public partial class RouteMemberEditor : DevComponents.DotNetBar.Office2007Form
    {
        const string mName = "RouteMemberEditor";
        /// <summary>
        /// Must be set by the caller before the form loads; every query is filtered by it.
        /// </summary>
        public int pRouteID;
        OleDbConnection cnn = new OleDbConnection();

        public RouteMemberEditor()
        {
            InitializeComponent();

            try
            {
                CConnection cConnection = new CConnection(Application.StartupPath);
                cnn.ConnectionString = cConnection.getConnection();
                cnn.Open();
            }
            catch (System.Exception ex)
            {
                // A failed open only shows the message; the later queries then fail and report
                // through their own catch blocks.
                MessageBox.Show(ex.Message);
            }
        }

        private void RouteMemberEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            cnn.Dispose();
        }

        private void RouteMemberEditor_Load(object sender, EventArgs e)
        {
            this.Text = cStr.GetStr(mName, "Title", "Route Spots");
            label1.Text = cStr.GetStr(mName, "Members", "Spots of the route:");
            label2.Text = cStr.GetStr(mName, "Available", "Other spots:");
            buttonX1.Text = cStr.GetStr(mName, "Add", "<< &Add");
            buttonX2.Text = cStr.GetStr(mName, "Remove", "&Remove >>");
            buttonX3.Text = cStr.GetStr(mName, "Close", "&Close");
            // The localized header text is split on newlines; if it has fewer than three parts,
            // the English defaults are used instead.
            string[] head = cStr.GetStr(mName, "ListHead", "Index\nCard ID\nSpot Name").Split('\n');
            if (head.Length < 3)
            {
                head = "Index\nCard ID\nSpot Name".Split('\n');
            }
            columnHeader1.Text = head[0];
            columnHeader2.Text = head[1];
            columnHeader3.Text = head[2];
            // The right list has no index column, so it reuses the card ID and name headings.
            columnHeader4.Text = head[1];
            columnHeader5.Text = head[2];
            LoadSpots();
        }

        /// <summary>
        /// Fills both lists; each item's Name is the spot's Cards.ID.
        /// </summary>
        private void LoadSpots()
        {
            OleDbCommand aCmd = new OleDbCommand();
            aCmd.Connection = cnn;
            listViewEx1.Items.Clear();
            listViewEx2.Items.Clear();
            try
            {
                aCmd.CommandText = "SELECT Cards.ID, Cards.CardID, Cards.Name FROM RouteSetting INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID WHERE RouteSetting.RouteID=? ORDER BY RouteSetting.Orders";
                aCmd.Parameters.AddWithValue("@RouteID", pRouteID);
                OleDbDataReader aRs = aCmd.ExecuteReader();
                while (aRs.Read())
                {
                    // The first column is a running 1-based position over the sorted rows, not the
                    // stored Orders value.
                    ListViewItem item = new ListViewItem((listViewEx1.Items.Count + 1).ToString());
                    item.Name = aRs["ID"].ToString();
                    item.SubItems.Add(aRs["CardID"].ToString());
                    item.SubItems.Add(aRs["Name"].ToString());
                    listViewEx1.Items.Add(item);
                }
                // The reader must be closed before the same command runs again.
                aRs.Close();
                // As the other spot lists: cards with ID 1 or less and removed cards are left out.
                aCmd.CommandText = "SELECT ID, CardID, Name FROM Cards WHERE (ID NOT IN (SELECT LocusID FROM RouteSetting WHERE RouteID=?)) AND (ID > 1) AND Removed=0 ORDER BY CardID";
                aRs = aCmd.ExecuteReader();
                while (aRs.Read())
                {
                    ListViewItem item = new ListViewItem(aRs["CardID"].ToString());
                    item.Name = aRs["ID"].ToString();
                    item.SubItems.Add(aRs["Name"].ToString());
                    listViewEx2.Items.Add(item);
                }
                aRs.Close();
                aRs.Dispose();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            aCmd.Dispose();
        }

        /// <summary>
        /// Shows the no-right message itself, so callers simply return on false.
        /// </summary>
        private bool CanEdit()
        {
            if (UserInfo.ComfirmRouteRight(pRouteID.ToString(), UserInfo.UserRight.SetRoute))
            {
                return true;
            }
            MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
            // The selection is checked first, so the no-right message appears only when there is
            // something to add.
            if (listViewEx2.SelectedItems.Count <= 0 || !CanEdit())
            {
                return;
            }
            OleDbCommand aCmd = new OleDbCommand();
            aCmd.Connection = cnn;
            try
            {
                // Positions continue from the list's count, e.g. with 3 spots listed, two added
                // spots get Orders 4 and 5; this matches the stored values when the route is
                // numbered 1..n, as Remove leaves it.
                int order = listViewEx1.Items.Count;
                foreach (ListViewItem item in listViewEx2.SelectedItems)
                {
                    // SetID is the highest one plus one, read again for every spot.
                    int setID = 1;
                    // Clears the previous insert's four parameters before the select reuses the
                    // command.
                    aCmd.Parameters.Clear();
                    aCmd.CommandText = "Select Top 1 SetID from RouteSetting ORDER BY SetID DESC";
                    OleDbDataReader aRs = aCmd.ExecuteReader();
                    if (aRs.Read())
                    {
                        setID = Convert.ToInt32(aRs[0].ToString()) + 1;
                    }
                    aRs.Close();
                    aRs.Dispose();
                    order++;
                    aCmd.CommandText = "INSERT INTO RouteSetting (SetID, RouteID, LocusID, Orders) VALUES (?,?,?,?)";
                    aCmd.Parameters.AddWithValue("@SetID", setID);
                    aCmd.Parameters.AddWithValue("@RouteID", pRouteID);
                    // item.Name is the Cards.ID text set in LoadSpots, stored here as LocusID.
                    aCmd.Parameters.AddWithValue("@LocusID", item.Name);
                    aCmd.Parameters.AddWithValue("@Orders", order);
                    aCmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            aCmd.Dispose();
            // The lists are reloaded even after an error, so they show what was actually written.
            LoadSpots();
        }

        private void buttonX2_Click(object sender, EventArgs e)
        {
            if (listViewEx1.SelectedItems.Count <= 0 || !CanEdit())
            {
                return;
            }
            // The two arrays pair by index: each table and the column in it that holds the spot's
            // Cards.ID.
            string[] tables = { "RouteCheckItem", "SpotOptionItemGroup", "SpotExceptions", "RouteSetting" };
            string[] spotFields = { "LocusID", "SpotID", "SpotID", "LocusID" };
            OleDbCommand aCmd = new OleDbCommand();
            aCmd.Connection = cnn;
            try
            {
                // Walking backward keeps the indexes of unvisited items valid when RemoveAt shifts
                // the later ones.
                for (int n = listViewEx1.Items.Count - 1; n >= 0; n--)
                {
                    if (!listViewEx1.Items[n].Selected)
                    {
                        continue;
                    }
                    // What is set on the spot goes first, so nothing is left pointing at a spot
                    // that is no longer on the route.
                    for (int i = 0; i < tables.Length; i++)
                    {
                        aCmd.CommandText = "DELETE FROM " + tables[i] + " WHERE RouteID=? AND " + spotFields[i] + "=?";
                        aCmd.Parameters.Clear();
                        aCmd.Parameters.AddWithValue("@RouteID", pRouteID);
                        // Bound by position to the second ?, whatever column spotFields names.
                        aCmd.Parameters.AddWithValue("@SpotID", listViewEx1.Items[n].Name);
                        aCmd.ExecuteNonQuery();
                    }
                    // The item leaves the list only after all four deletes, so the renumbering
                    // below sees just the remaining spots.
                    listViewEx1.Items.RemoveAt(n);
                }
                // The spots left are numbered 1..n again in list order.
                for (int i = 0; i < listViewEx1.Items.Count; i++)
                {
                    // E.g. spots at Orders 1, 2, 3, 4 with the second removed leave 1, 3, 4, which
                    // are rewritten as 1, 2, 3.
                    aCmd.CommandText = "UPDATE RouteSetting SET Orders=? WHERE RouteID=? AND LocusID=?";
                    aCmd.Parameters.Clear();
                    aCmd.Parameters.AddWithValue("@Orders", i + 1);
                    aCmd.Parameters.AddWithValue("@RouteID", pRouteID);
                    aCmd.Parameters.AddWithValue("@LocusID", listViewEx1.Items[i].Name);
                    aCmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            aCmd.Dispose();
            // The reload also refreshes the index column, which the renumbering loop does not
            // touch.
            LoadSpots();
        }
    }
}
