/*
 * Adds a route under a given parent or renames an existing one, writing the Route table through a
 * connection that the constructor opens and FormClosing closes. The caller sets parentRouteID,
 * newRouteID and pRouteName before showing the form. On OK the new or changed values are left in
 * newRouteID and pRouteName. Pressing Enter in the name box runs the same save as the OK button.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;

namespace CardReader
{
    public partial class RouteEditor : DevComponents.DotNetBar.Office2007Form
    {
        const string mName = "RouteEditor";
        /// <summary>
        /// The route a new route is made under; 0 is the root.
        /// </summary>
        public int parentRouteID;
        /// <summary>
        /// Zero means add a new route (after OK it holds the new RouteID); any other value is the
        /// route being renamed.
        /// </summary>
        public int newRouteID;
        /// <summary>
        /// Shown in the box when editing; after a save it holds the trimmed name.
        /// </summary>
        public string pRouteName = "";
        OleDbConnection cnn = new OleDbConnection();

        public RouteEditor()
        {
            InitializeComponent();

            // A failed open only shows the message; any save attempted afterwards reports its own
            // error through the catch in buttonX2_Click.
            try
            {
                CConnection cConnection = new CConnection(Application.StartupPath);
                cnn.ConnectionString = cConnection.getConnection();
                cnn.Open();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void RouteEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            cnn.Dispose();
        }

        private void RouteEditor_Load(object sender, EventArgs e)
        {
            // Only an edit fills the box; a new route starts with it blank.
            if (newRouteID == 0)
            {
                this.Text = cStr.GetStr(mName, "Title1", "New Route");
            }
            else
            {
                this.Text = cStr.GetStr(mName, "Title2", "Edit Route");
                textBoxX1.Text = pRouteName;
            }
            label1.Text = cStr.GetStr(mName, "RouteName", "Route Name:");
            buttonX2.Text = cStr.GetStr(mName, "OK", "&OK");
            buttonX1.Text = cStr.GetStr(mName, "Cancel", "&Cancel");
        }

        private void buttonX2_Click(object sender, EventArgs e)
        {
            // Leading and trailing spaces are dropped, so a name made only of spaces counts as
            // blank.
            string str = textBoxX1.Text.Trim();
            if (str.Length == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoRouteName", "Please input route name"), this.Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxX1.Focus();
                return;
            }

            OleDbCommand aCmd = new OleDbCommand();
            aCmd.Connection = cnn;
            try
            {
                if (newRouteID == 0)
                {
                    // The new RouteID is the highest one plus one, or 1 for an empty table.
                    int id = 1;
                    aCmd.CommandText = "Select Top 1 RouteID From Route Order By RouteID DESC";
                    OleDbDataReader aRs = aCmd.ExecuteReader();
                    if (aRs.Read())
                    {
                        // E.g. a highest RouteID of 12 gives the new route 13.
                        id = Convert.ToInt32(aRs[0].ToString()) + 1;
                    }
                    aRs.Close();
                    aRs.Dispose();

                    aCmd.CommandText = "Insert Into Route (RouteID, Name, ParentID) Values (?,?,?)";
                    aCmd.Parameters.AddWithValue("@RouteID", id);
                    aCmd.Parameters.AddWithValue("@Name", str);
                    aCmd.Parameters.AddWithValue("@ParentID", parentRouteID);
                    aCmd.ExecuteNonQuery();
                    // Cleared so that the Route insert's three parameters are not carried into the
                    // Manage insert.
                    aCmd.Parameters.Clear();
                    // As for a new team: other operators get an access row for their group, or the
                    // new route would be drawn red and locked on the next tree load.
                    if (UserInfo.UserID != 1)
                    {
                        aCmd.CommandText = "INSERT INTO Manage (ManageGroupID, RouteID, AllowAccess, RouteType) VALUES (?, ?, 1, 0)";
                        aCmd.Parameters.AddWithValue("@ManageGroupID", UserInfo.GroupID);
                        aCmd.Parameters.AddWithValue("@RouteID", id);
                        aCmd.ExecuteNonQuery();
                        // UserInfo.RoutePermit gets the ID too, so the in-memory permits match the
                        // row just written.
                        UserInfo.RoutePermit.Add(id.ToString());
                    }
                    // Set only after every write has run, so a failure leaves it at 0.
                    newRouteID = id;
                }
                else
                {
                    // ParentID is written as well, so when renaming, parentRouteID must hold the
                    // route's current parent; left at 0 it places the route at the root.
                    aCmd.CommandText = "Update Route Set Name=?, ParentID=? Where RouteID=?";
                    aCmd.Parameters.AddWithValue("@Name", str);
                    aCmd.Parameters.AddWithValue("@ParentID", parentRouteID);
                    aCmd.Parameters.AddWithValue("@RouteID", newRouteID);
                    aCmd.ExecuteNonQuery();
                }
                pRouteName = str;
                // Close comes after every write, so on an error the catch shows it and the dialog
                // stays open with the typed name.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            aCmd.Dispose();
        }

        private void textBoxX1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // The handler never reads its arguments, so passing null EventArgs is enough.
                this.buttonX2_Click(this, null);
            }
        }
    }
}
