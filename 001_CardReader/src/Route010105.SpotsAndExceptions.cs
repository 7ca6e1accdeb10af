/*
 * Lets a user attach spots to the selected route and attach exceptions either to the whole route
 * or to one spot, keeping the database tables and the on-screen lists in step. Ticked rows in
 * dgAvailableSpots become RouteSetting rows and nodes in tvwSpots. Ticked rows in the
 * dgAvairableExceptions dropdown become RouteExceptions rows, plus SpotExceptions rows when a
 * single spot is targeted. All queries share the cnn connection. The isGlobal flag set by
 * btnAddItem_Click decides which of these two modes the later select and add handlers use. Use
 * counts shown in lstRouteExceptions are adjusted in place as links are added or removed, not
 * reloaded.
 */
#region
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using DevComponents.AdvTree;
using DevComponents.DotNetBar;
using ListViewItem=System.Windows.Forms.ListViewItem;

#endregion


namespace CardReader
{
    public partial class Route010105 : Office2007Form
    {
        /// <summary>
        /// Ticks rows from the top until ticked rows plus spots already on the route reach 1000.
        /// The first loop counts the rows already ticked. The second loop adds one to that count
        /// for every row it sets, even a row that was already ticked. Example: 990 nodes and 5
        /// ticked rows give 995, so rows 0 to 4 are set and the loop stops at 1000.
        /// </summary>
        private void buttonX4_Click(object sender, EventArgs e)
        {
            int existingCount = tvwSpots.Nodes.Count;
            int checkedCount = 0;
            int maxCount = 1000;
            // Commits any checkbox the user is still editing, so the Value read below matches what
            // is on screen.
            dgAvailableSpots.EndEdit();
            for (int i = 0; i < dgAvailableSpots.Rows.Count; i++)
            {
                if (Convert.ToBoolean(dgAvailableSpots.Rows[i].Cells[0].Value))
                {
                    checkedCount++;
                }
            }
            for (int i = 0; i < dgAvailableSpots.Rows.Count && maxCount > existingCount + checkedCount; i++)
            {
                checkedCount++;
                dgAvailableSpots.Rows[i].Cells[0].Value = true;
            }
        }

        /// <summary>
        /// Inverts the ticks within the 1000-spot cap. An unticked row becomes ticked only while
        /// the existing nodes plus the newly ticked rows stay under 1000. A ticked row is cleared.
        /// Once the cap is reached, every later row is cleared whatever its state.
        /// </summary>
        private void buttonX5_Click(object sender, EventArgs e)
        {
            // Starts at zero because rows that were ticked before are cleared here and so do not
            // count.
            int checkedCount = 0;
            int existingCount = tvwSpots.Nodes.Count;
            int maxCount = 1000;
            dgAvailableSpots.EndEdit();
            for (int i = 0; i < dgAvailableSpots.Rows.Count; i++)
            {
                if (maxCount > checkedCount + existingCount)
                {
                    if (!Convert.ToBoolean(dgAvailableSpots.Rows[i].Cells[0].Value))
                    {
                        dgAvailableSpots.Rows[i].Cells[0].Value = true;
                        checkedCount++;
                    }
                    else
                    {
                        dgAvailableSpots.Rows[i].Cells[0].Value = false;
                    }
                }
                else
                {
                    dgAvailableSpots.Rows[i].Cells[0].Value = false;
                }
            }
        }

        /// <summary>
        /// Clears the tick on every row of the available-spots grid.
        /// </summary>
        private void btnSelectNoneSpot_Click(object sender, EventArgs e)
        {
            dgAvailableSpots.EndEdit();
            for (int i = 0; i < dgAvailableSpots.Rows.Count; i++)
            {
                dgAvailableSpots.Rows[i].Cells[0].Value = false;
            }
        }

        /// <summary>
        /// Does nothing unless a route node is selected and the user holds the SetRoute right for
        /// that route's Name.
        /// </summary>
        private void btnAddSelectedSpot_Click(object sender, EventArgs e)
        {
            if (tvwRoute.SelectedNode != null)
            {
                if (UserInfo.ComfirmRouteRight(UserInfo.UserRight.SetRoute, new string[] { tvwRoute.SelectedNode.Name }))
                {
                    AddSpots(tvwRoute.SelectedNode.Name);
                }
            }
        }

        /// <summary>
        /// Inserts one RouteSetting row for each ticked spot and appends it to the spot tree.
        /// Orders continues after the current number of nodes in the tree. The first failing insert
        /// stops the loop and shows the message, while the rows inserted before it stay in the
        /// database.
        /// </summary>
        private void AddSpots(string RouteID)
        {
            // One command is reused for every insert, which is why its parameters are cleared on
            // each pass.
            using (SqlCommand cmd = new SqlCommand { Connection = cnn })
            {
                // Positions carry on from the tree. With 3 nodes already there, the first new spot
                // is stored with Orders 4, the next with 5.
                int order = tvwSpots.Nodes.Count + 1;
                try
                {
                    dgAvailableSpots.EndEdit();
                    for (int i = 0; i < dgAvailableSpots.Rows.Count; i++)
                    {
                        if (Convert.ToBoolean(dgAvailableSpots.Rows[i].Cells[0].Value))
                        {
                            // A new ID is read for each row, so each insert sees the row written
                            // on the previous pass.
                            int setID = GetNewSetID();
                            // Column 2 of the grid holds the LocusID that is stored and later used
                            // as the tree node's key.
                            string locusID = dgAvailableSpots.Rows[i].Cells[2].Value.ToString();
                            cmd.CommandText = "INSERT INTO [RouteSetting] ([SetID], [RouteID], [LocusID],[Orders]) VALUES (@SetID, @RouteID, @LocusID, @Orders)";
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@SetID", setID);
                            cmd.Parameters.AddWithValue("@RouteID", RouteID);
                            cmd.Parameters.AddWithValue("@LocusID", locusID);
                            cmd.Parameters.AddWithValue("@Orders", order);
                            cmd.ExecuteNonQuery();
                            order++;
                            AddSpotToTreeView(locusID, Convert.ToString(dgAvailableSpots.Rows[i].Cells[3].Value), Convert.ToString(dgAvailableSpots.Rows[i].Cells[4].Value), 0, false);
                        }
                    }
                    // Reached only when every insert succeeded, so after an error the dropdown
                    // stays open with its ticks intact.
                    textBoxDropDown1.CloseDropDown();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Returns one more than the highest SetID in RouteSetting, or 1 when the table is empty.
        /// Example: a highest SetID of 41 gives 42. If the query throws, the message is shown and
        /// -1 is returned.
        /// </summary>
        private int GetNewSetID()
        {
            int setID = -1;
            using (SqlCommand cmd = new SqlCommand { Connection = cnn })
            {
                try
                {
                    cmd.CommandText = "Select Top 1 SetID from RouteSetting ORDER BY SetID DESC";
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            setID = Convert.ToInt32(reader[0]) + 1;
                        }
                        else
                        {
                            setID = 1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            return setID;
        }

        /// <summary>
        /// Removes every ticked spot node from the selected route, together with its exception
        /// links, and then renumbers the spots that remain.
        /// </summary>
        private void btnRemoveSpot_Click(object sender, EventArgs e)
        {
            int checkedCount = 0;
            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // Only needs to know whether any node is ticked, so it stops at the first one found.
            for (int i = 0; i < tvwSpots.Nodes.Count; i++)
            {
                if (tvwSpots.Nodes[i].Checked)
                {
                    checkedCount++;
                    break;
                }
            }
            if (checkedCount == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoSpotToRemove", "Please check at least one spot to remove"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CFlash.FlashControl(tvwSpots);
                CFlash.ArrowTo(tvwSpots, 200, 100, 20, 30);
                return;
            }
            string routeID = tvwRoute.SelectedNode.Name;
            string spotID = "";
            // Walks backwards so that removing node i does not shift the indexes of nodes still to
            // be visited.
            for (int i = tvwSpots.Nodes.Count - 1; i >= 0; i--)
            {
                if (tvwSpots.Nodes[i].Checked)
                {
                    spotID = tvwSpots.Nodes[i].Name;
                    // Every SpotExceptions link for this spot is removed before its RouteSetting
                    // row is deleted.
                    List<string> exceptions = GetSpotExceptions(routeID, spotID);
                    for (int j = 0; j < exceptions.Count; j++)
                    {
                        RemoveExceptionFromSpot(routeID, spotID, exceptions[j]);
                    }
                    using (SqlCommand cmd = new SqlCommand { Connection = cnn })
                    {
                        cmd.CommandText = "DELETE FROM RouteSetting WHERE RouteID=@RouteID AND LocusID=@LocusID";
                        cmd.Parameters.AddWithValue("@RouteID", tvwRoute.SelectedNode.Name);
                        cmd.Parameters.AddWithValue("@LocusID", tvwSpots.Nodes[i].Name);
                        cmd.ExecuteNonQuery();
                    }
                    tvwSpots.Nodes[i].Remove();
                }
            }
            // Rewrites Orders and the node text to 1..n in tree order, closing the gaps left by
            // the removal. Example: removing the second of four spots turns the positions 1, 3 and
            // 4 into 1, 2 and 3.
            for (int i = 0; i < tvwSpots.Nodes.Count; i++)
            {
                using (SqlCommand cmd = new SqlCommand { Connection = cnn })
                {
                    cmd.CommandText = "UPDATE RouteSetting Set Orders=@Orders WHERE RouteID=@RouteID AND LocusID=@LocusID";
                    cmd.Parameters.AddWithValue("@Orders", i + 1);
                    cmd.Parameters.AddWithValue("@RouteID", tvwRoute.SelectedNode.Name);
                    cmd.Parameters.AddWithValue("@LocusID", tvwSpots.Nodes[i].Name);
                    cmd.ExecuteNonQuery();
                    tvwSpots.Nodes[i].Text = (i + 1).ToString();
                }
            }
        }

        /// <summary>
        /// Returns the RouteExceptionID of each SpotExceptions row that links this spot on this
        /// route, as strings. The list is empty when there are none.
        /// </summary>
        private List<string> GetSpotExceptions(string RouteID, string SpotID)
        {
            List<string> result = new List<string>();
            using (SqlCommand cmd = new SqlCommand { Connection = cnn })
            {
                cmd.CommandText = "SELECT RouteExceptionID FROM SpotExceptions WHERE RouteID=@RouteID AND SpotID=@SpotID";
                cmd.Parameters.AddWithValue("@RouteID", RouteID);
                cmd.Parameters.AddWithValue("@SpotID", SpotID);
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(reader[0].ToString());
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only a cell with empty text is treated as the fingerprint checkbox. Its checked state is
        /// stored as 1 or 0 for the selected route and the clicked spot.
        /// </summary>
        private void tvwSpots_AfterCheck(object sender, AdvTreeCellEventArgs e)
        {
            if (e.Cell.Text == null || e.Cell.Text.Length == 0)
            {
                using (SqlCommand cmd = new SqlCommand { Connection = cnn })
                {
                    cmd.CommandText = "UPDATE RouteSetting SET IsFingerCheck=@IsFingerCheck WHERE RouteID=@RouteID AND LocusID=@LocusID";
                    cmd.Parameters.AddWithValue("@IsFingerCheck", e.Cell.Checked ? 1 : 0);
                    cmd.Parameters.AddWithValue("@RouteID", tvwRoute.SelectedNode.Name);
                    // The node's Name is the LocusID, the same key that AddSpots inserts and
                    // btnRemoveSpot_Click deletes by.
                    cmd.Parameters.AddWithValue("@LocusID", e.Cell.Parent.Name);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Opens the exception dropdown. The "btnAddItem" button opens it for the selected spot.
        /// Any other button using this handler opens it for the whole route. The mode is kept in
        /// isGlobal so that the select and add handlers later read the right limits and lists.
        /// </summary>
        private void btnAddItem_Click(object sender, EventArgs e)
        {
            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            ButtonX button = sender as ButtonX;
            // A dropdown that is already showing is closed first so it can be reloaded and moved.
            if (isOpen)
            {
                textBoxDropDown2.CloseDropDown();
            }
            if (button.Name.Equals("btnAddItem"))
            {
                // Spot mode. The dropdown stays closed when no real route is selected (Name "0")
                // or when no spot is selected.
                textBoxDropDown2.Left = 383;
                isGlobal = false;
                if (tvwRoute.SelectedNode == null || tvwRoute.SelectedNode.Name.Equals("0"))
                {
                    return;
                }
                if (tvwSpots.SelectedNode == null)
                {
                    return;
                }
                if (UserInfo.ComfirmRouteRight(UserInfo.UserRight.SetRoute, new string[] { tvwRoute.SelectedNode.Name }))
                {
                    // Loads only exceptions not yet linked to this spot. Column 3 is renamed and
                    // made read-only so that only the tick column can be edited.
                    AvailableExceptions.Clear();
                    LoadExceptionsNotInSpot(tvwRoute.SelectedNode.Name, tvwSpots.SelectedNode.Name);
                    dgAvairableExceptions.Columns[3].HeaderText = cStr.GetStr("Exceptions", "ExceptionName", "Exception Name");
                    dgAvairableExceptions.Columns[3].ReadOnly = true;
                    textBoxDropDown2.ShowDropDown();
                }
            }
            else
            {
                // Route mode lists exceptions not yet on the route. The dropdown is shifted right
                // by the width of the first layout column so it opens beside the route list.
                isGlobal = true;
                LoadExceptionNotInRoute(tvwRoute.SelectedNode.Name);
                textBoxDropDown2.Left = 383 + tableLayoutPanel4.GetColumnWidths()[0];
                textBoxDropDown2.ShowDropDown();
            }
            isOpen = true;
        }

        /// <summary>
        /// Keeps isOpen in step however the dropdown closes, so the next click does not try to
        /// close it again.
        /// </summary>
        private void textBoxDropDown2_PopupClose(object sender, EventArgs e)
        {
            isOpen = false;
        }

        /// <summary>
        /// Fills lstRouteExceptions with the route's exceptions in their stored order. The LEFT
        /// JOIN and COUNT give each exception the number of spot links that use it, which is 0 when
        /// there are none. Each item's Text is its 1-based position, its Name is the
        /// RouteExceptionID, its Tag is the ExceptionID and its third column is the use count. The
        /// add and remove handlers find items by that Name and adjust that third column.
        /// </summary>
        private void LoadRouteExceptions(string RouteID)
        {
            using (SqlCommand cmd = new SqlCommand { Connection = cnn })
            {
                lstRouteExceptions.Items.Clear();
                cmd.CommandText = "SELECT RouteExceptions.RouteID, RouteExceptions.RouteExceptionID, ExceptionTable.ExceptionID, ExceptionTable.ExceptionName, COUNT(SpotExceptions.RouteExceptionID) AS UseCount FROM RouteExceptions INNER JOIN ExceptionTable ON RouteExceptions.ExceptionID = ExceptionTable.ExceptionID LEFT OUTER JOIN SpotExceptions ON RouteExceptions.RouteID = SpotExceptions.RouteID AND RouteExceptions.RouteExceptionID = SpotExceptions.RouteExceptionID GROUP BY RouteExceptions.RouteID, RouteExceptions.RouteExceptionID, ExceptionTable.ExceptionID, ExceptionTable.ExceptionName, RouteExceptions.Orders Having RouteExceptions.RouteID=@RouteID ORDER BY RouteExceptions.Orders";
                cmd.Parameters.AddWithValue("@RouteID", RouteID);
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ListViewItem item = new ListViewItem { Text = (lstRouteExceptions.Items.Count + 1).ToString() };
                        item.SubItems.Add(reader["ExceptionName"].ToString());
                        item.SubItems.Add(reader["UseCount"].ToString());
                        item.Name = reader["RouteExceptionID"].ToString();
                        item.Tag = reader["ExceptionID"].ToString();
                        lstRouteExceptions.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Loads every ExceptionTable row whose InnerID is not already linked to this spot through
        /// a RouteExceptions and SpotExceptions pair. The grid then shows the tick column and the
        /// name.
        /// </summary>
        private void LoadExceptionsNotInSpot(string RouteID, string SpotID)
        {
            using (SqlCommand cmd = new SqlCommand { Connection = cnn })
            {
                cmd.CommandText = "SELECT InnerID, ExceptionName FROM ExceptionTable WHERE (InnerID NOT IN (SELECT ExceptionID FROM RouteExceptions INNER JOIN SpotExceptions ON RouteExceptions.RouteID = SpotExceptions.RouteID AND RouteExceptions.RouteExceptionID = SpotExceptions.RouteExceptionID WHERE RouteExceptions.RouteID=@RouteID AND SpotID=@SpotID))";
                cmd.Parameters.AddWithValue("@RouteID", RouteID);
                cmd.Parameters.AddWithValue("@SpotID", SpotID);
                using (SqlDataAdapter adapter = new SqlDataAdapter { SelectCommand = cmd })
                {
                    // A new table replaces the old one, so the filter box and the add handler work
                    // on this result.
                    AvailableExceptions = new DataTable();
                    adapter.Fill(AvailableExceptions);
                    dgAvairableExceptions.DataSource = AvailableExceptions.DefaultView;
                    // Columns 1 and 2 are hidden. The add handler still reads column 2 as the
                    // exception ID and column 3 as the name.
                    dgAvairableExceptions.Columns[2].Visible = false;
                    dgAvairableExceptions.Columns[1].Visible = false;
                }
            }
        }

        /// <summary>
        /// Loads every ExceptionTable row whose InnerID is not yet used by any RouteExceptions row
        /// of this route.
        /// </summary>
        private void LoadExceptionNotInRoute(string RouteID)
        {
            using (SqlCommand cmd = new SqlCommand { Connection = cnn })
            {
                cmd.CommandText = "SELECT InnerID, ExceptionName FROM ExceptionTable WHERE (InnerID NOT IN (SELECT ExceptionID FROM RouteExceptions WHERE (RouteID = @RouteID)))";
                cmd.Parameters.AddWithValue("@RouteID", RouteID);
                using (SqlDataAdapter adapter = new SqlDataAdapter())
                {
                    adapter.SelectCommand = cmd;
                    AvailableExceptions = new DataTable();
                    adapter.Fill(AvailableExceptions);
                    dgAvairableExceptions.DataSource = AvailableExceptions.DefaultView;
                    dgAvairableExceptions.Columns[2].Visible = false;
                    dgAvairableExceptions.Columns[1].Visible = false;
                }
            }
        }

        private void btnCancelAddException_Click(object sender, EventArgs e)
        {
            textBoxDropDown2.CloseDropDown();
        }

        /// <summary>
        /// Ticks unticked rows while the total stays under the cap. The cap is 15 counted against
        /// the spot's list in spot mode, and 500 counted against the route's list in route mode.
        /// Rows already ticked count toward the cap. Example: a spot with 12 exceptions and 1
        /// ticked row allows 2 more ticks.
        /// </summary>
        private void btnSelectAllExceptions_Click(object sender, EventArgs e)
        {
            int existingCount = lstExceptions.Items.Count;
            int checkedCount = 0;
            int maxCount = 15;
            if (isGlobal)
            {
                maxCount = 500;
                existingCount = lstRouteExceptions.Items.Count;
            }
            dgAvairableExceptions.EndEdit();
            for (int i = dgAvairableExceptions.Rows.Count - 1; i >= 0; i--)
            {
                if (Convert.ToBoolean(dgAvairableExceptions.Rows[i].Cells[0].Value))
                {
                    checkedCount++;
                }
            }
            for (int i = 0; i < dgAvairableExceptions.Rows.Count; i++)
            {
                if (!Convert.ToBoolean(dgAvairableExceptions.Rows[i].Cells[0].Value) && maxCount > existingCount + checkedCount)
                {
                    dgAvairableExceptions.Rows[i].Cells[0].Value = true;
                    checkedCount++;
                }
            }
        }

        /// <summary>
        /// Inverts the ticks. Ticked rows are always cleared. Unticked rows are ticked only while
        /// the same cap as select-all still has room, and the count starts at zero because earlier
        /// ticks are being cleared.
        /// </summary>
        private void btnSelectReverseExceptions_Click(object sender, EventArgs e)
        {
            int existingCount = lstExceptions.Items.Count;
            int checkedCount = 0;
            int maxCount = 15;
            if (isGlobal)
            {
                maxCount = 500;
                existingCount = lstRouteExceptions.Items.Count;
            }
            dgAvairableExceptions.EndEdit();
            for (int i = 0; i < dgAvairableExceptions.Rows.Count; i++)
            {
                if (!Convert.ToBoolean(dgAvairableExceptions.Rows[i].Cells[0].Value))
                {
                    if (maxCount > existingCount + checkedCount)
                    {
                        dgAvairableExceptions.Rows[i].Cells[0].Value = true;
                        checkedCount++;
                    }
                }
                else
                {
                    dgAvairableExceptions.Rows[i].Cells[0].Value = false;
                }
            }
        }

        /// <summary>
        /// Clears the tick on every row of the exceptions grid.
        /// </summary>
        private void btnSelectNoneExceptions_Click(object sender, EventArgs e)
        {
            dgAvairableExceptions.EndEdit();
            for (int i = dgAvairableExceptions.Rows.Count - 1; i >= 0; i--)
            {
                dgAvairableExceptions.Rows[i].Cells[0].Value = false;
            }
        }

        /// <summary>
        /// Shows only the names that contain the typed text. Single quotes are doubled so the text
        /// stays inside the filter's string literal. An empty box gives '%%', which matches every
        /// row.
        /// </summary>
        private void txtExceptionFilter_TextChanged(object sender, EventArgs e)
        {
            string filter = txtExceptionFilter.Text;
            DataView view = AvailableExceptions.DefaultView;
            view.RowFilter = "ExceptionName Like '%" + filter.Replace("'", "''") + "%'";
            dgAvairableExceptions.DataSource = view;
        }

        /// <summary>
        /// Adds each ticked exception to the route. In spot mode it also links each one to the
        /// selected spot, places it at the end of lstExceptions and raises its use count in
        /// lstRouteExceptions.
        /// </summary>
        private void btnAddSelectedExceptions_Click(object sender, EventArgs e)
        {
            string routeID = tvwRoute.SelectedNode.Name;
            dgAvairableExceptions.EndEdit();
            int exceptionCount;
            if (isGlobal)
            {
                // Route mode only creates or reuses the RouteExceptions rows. The break compares
                // the grid row index with 500, not the number of exceptions added.
                for (int i = 0; i < dgAvairableExceptions.Rows.Count; i++)
                {
                    if (Convert.ToBoolean(dgAvairableExceptions.Rows[i].Cells[0].Value))
                    {
                        string exceptionID = dgAvairableExceptions.Rows[i].Cells[2].Value.ToString();
                        AddExceptionIDToRoute(tvwRoute.SelectedNode.Name, exceptionID, dgAvairableExceptions.Rows[i].Cells[3].Value.ToString());
                        if (i >= 500)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                exceptionCount = lstExceptions.Items.Count;
                try
                {
                    for (int i = 0; i < dgAvairableExceptions.Rows.Count; i++)
                    {
                        if (Convert.ToBoolean(dgAvairableExceptions.Rows[i].Cells[0].Value))
                        {
                            string exceptionID = dgAvairableExceptions.Rows[i].Cells[2].Value.ToString();
                            // Returns the route's existing RouteExceptionID for this exception, or
                            // the ID it has just assigned.
                            int routeExceptionID = AddExceptionIDToRoute(tvwRoute.SelectedNode.Name, exceptionID, dgAvairableExceptions.Rows[i].Cells[3].Value.ToString());
                            if (i < 500)
                            {
                                string spotID = tvwSpots.SelectedNode.Name;
                                // The new link goes after the spot's current exceptions. With 4
                                // listed, it is stored with Orders 5.
                                int order = lstExceptions.Items.Count + 1;
                                using (SqlCommand cmd = new SqlCommand { Connection = cnn })
                                {
                                    cmd.CommandText = "INSERT INTO SpotExceptions (RouteID, SpotID, RouteExceptionID, Orders) VALUES (@RouteID, @SpotID, @RouteExceptionID, @Orders)";
                                    cmd.Parameters.AddWithValue("@RouteID", routeID);
                                    cmd.Parameters.AddWithValue("@SpotID", spotID);
                                    cmd.Parameters.AddWithValue("@RouteExceptionID", routeExceptionID);
                                    cmd.Parameters.AddWithValue("@Orders", order);
                                    cmd.ExecuteNonQuery();
                                }
                                // The Tag holds the RouteExceptionID, which btnRemoveItem_Click
                                // uses as its delete key.
                                lstExceptions.Items.Add(new ListViewItem { Text = dgAvairableExceptions.Rows[i].Cells[3].Value.ToString(), Tag = routeExceptionID.ToString() });
                                for (int j = 0; j < lstRouteExceptions.Items.Count; j++)
                                {
                                    if (lstRouteExceptions.Items[j].Name.Equals(routeExceptionID.ToString()))
                                    {
                                        int useCount = 0;
                                        // A blank count is set to "0" before it is parsed, so a
                                        // first use goes from "" to "0" to "1".
                                        if (lstRouteExceptions.Items[j].SubItems[2].Text.Length == 0)
                                        {
                                            lstRouteExceptions.Items[j].SubItems[2].Text = "0";
                                        }
                                        int.TryParse(lstRouteExceptions.Items[j].SubItems[2].Text, out useCount);
                                        lstRouteExceptions.Items[j].SubItems[2].Text = (useCount + 1).ToString();
                                        break;
                                    }
                                }
                                exceptionCount++;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                btnCopyItem.Enabled = lstExceptions.Items.Count > 0;
                // Column 3 of the spot's node shows how many exceptions the spot has.
                tvwSpots.SelectedNode.Cells[3].Text = exceptionCount.ToString();
            }
            textBoxDropDown2.CloseDropDown();
        }

        /// <summary>
        /// Finds the route's RouteExceptionID for ExceptionID, or creates one. A new row is
        /// inserted, and an item is appended to lstRouteExceptions with a use count of "0", only
        /// when the chosen ID lies in 0..499. Any other value is returned without an insert.
        /// </summary>
        private int AddExceptionIDToRoute(string RouteID, string ExceptionID, string ExceptionName)
        {
            int routeExceptionID = -1;
            using (SqlCommand cmd = new SqlCommand { Connection = cnn })
            {
                // Both parameters stay on the command and serve all three statements. The insert
                // adds two more.
                cmd.Parameters.AddWithValue("@RouteID", RouteID);
                cmd.Parameters.AddWithValue("@ExceptionID", ExceptionID);
                cmd.CommandText = "SELECT RouteExceptionID FROM RouteExceptions WHERE RouteID=@RouteID AND ExceptionID=@ExceptionID";
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        routeExceptionID = Convert.ToInt32(reader[0].ToString());
                    }
                }
                if (routeExceptionID < 0)
                {
                    // Picks the lowest unused ID by taking MIN of ID+1 over rows that have no
                    // successor, and only when ID 0 exists for the route. Otherwise COALESCE
                    // yields 0. Example: if the table holds only this route's IDs 0, 1, 2 and 4,
                    // then rows 2 and 4 have no successor and MIN gives 3.
                    cmd.CommandText = "SELECT COALESCE (MIN(RouteExceptionID + 1), 0) AS ID FROM RouteExceptions AS a WHERE (NOT EXISTS (SELECT RouteExceptionID FROM RouteExceptions AS B WHERE (RouteExceptionID = a.RouteExceptionID + 1) AND (RouteID = @RouteID))) AND EXISTS (SELECT RouteExceptionID FROM RouteExceptions AS c WHERE (RouteExceptionID = 0) AND (RouteID = @RouteID))";
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            routeExceptionID = Convert.ToInt32(reader[0].ToString());
                        }
                        else
                        {
                            routeExceptionID = -1;
                        }
                    }
                    if (routeExceptionID >= 0 && routeExceptionID < 500)
                    {
                        cmd.CommandText = "INSERT INTO RouteExceptions (RouteExceptionID, RouteID, ExceptionID, Orders) VALUES (@RouteExceptionID, @RouteID, @ExceptionID, @Orders)";
                        cmd.Parameters.AddWithValue("@RouteExceptionID", routeExceptionID);
                        // The new route exception is placed after those already listed.
                        cmd.Parameters.AddWithValue("@Orders", lstRouteExceptions.Items.Count + 1);
                        cmd.ExecuteNonQuery();
                        ListViewItem item = new ListViewItem { Text = (lstRouteExceptions.Items.Count + 1).ToString(), Tag = ExceptionID };
                        item.Name = routeExceptionID.ToString();
                        item.SubItems.Add(ExceptionName);
                        item.SubItems.Add("0");
                        lstRouteExceptions.Items.Add(item);
                    }
                }
            }
            return routeExceptionID;
        }

        /// <summary>
        /// Unlinks the ticked exceptions from the selected spot, lowers their route use counts and
        /// renumbers the remaining links. Without a real route selected (Name "0") or without the
        /// SetRoute right, it returns. Only the second right check shows a message.
        /// </summary>
        private void btnRemoveItem_Click(object sender, EventArgs e)
        {
            if (tvwRoute.SelectedNode == null || tvwRoute.SelectedNode.Name.Equals("0"))
            {
                return;
            }
            if (!UserInfo.ComfirmRouteRight(UserInfo.UserRight.SetRoute, new string[] { tvwRoute.SelectedNode.Name }))
            {
                return;
            }
            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            int checkedCount = 0;
            for (int i = 0; i < lstExceptions.Items.Count; i++)
            {
                if (lstExceptions.Items[i].Checked)
                {
                    checkedCount++;
                }
            }
            if (checkedCount == 0)
            {
                MessageBox.Show(cStr.GetStr("Exceptions", "NoItemToRemove", "Please check at least one exception to remove"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                CFlash.FlashControl(lstExceptions);
                CFlash.ArrowTo(lstExceptions, 200, 80, 15, 30);
                return;
            }
            string routeID = tvwRoute.SelectedNode.Name;
            string spotID = tvwSpots.SelectedNode.Name;
            using (SqlCommand cmd = new SqlCommand { Connection = cnn })
            {
                // Walks backwards so that removing item i does not shift the items still to be
                // checked.
                for (int i = lstExceptions.Items.Count - 1; i >= 0; i--)
                {
                    if (lstExceptions.Items[i].Checked)
                    {
                        // The Tag holds the RouteExceptionID that was set when the link was added.
                        string routeExceptionID = lstExceptions.Items[i].Tag.ToString();
                        cmd.CommandText = "DELETE FROM SpotExceptions WHERE RouteID=@RouteID AND SpotID=@SpotID AND RouteExceptionID=@RouteExceptionID";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@RouteID", routeID);
                        cmd.Parameters.AddWithValue("@SpotID", spotID);
                        cmd.Parameters.AddWithValue("@RouteExceptionID", routeExceptionID);
                        cmd.ExecuteNonQuery();
                        for (int j = 0; j < lstRouteExceptions.Items.Count; j++)
                        {
                            if (lstRouteExceptions.Items[j].Name.Equals(routeExceptionID))
                            {
                                int useCount;
                                if (lstRouteExceptions.Items[j].SubItems[2].Text.Length == 0)
                                {
                                    lstRouteExceptions.Items[j].SubItems[2].Text = "0";
                                }
                                int.TryParse(lstRouteExceptions.Items[j].SubItems[2].Text, out useCount);
                                // Lowers the matching route exception's use count by one. Example:
                                // "3" becomes "2".
                                lstRouteExceptions.Items[j].SubItems[2].Text = (useCount - 1).ToString();
                                break;
                            }
                        }
                        lstExceptions.Items[i].Remove();
                    }
                }
                // Rewrites Orders as 1..n in list order so that no gaps remain after the removals.
                for (int i = 0; i < lstExceptions.Items.Count; i++)
                {
                    cmd.CommandText = "UPDATE SpotExceptions SET Orders=@Orders WHERE RouteID=@RouteID AND SpotID=@SpotID AND RouteExceptionID=@RouteExceptionID";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@Orders", i + 1);
                    cmd.Parameters.AddWithValue("@RouteID", routeID);
                    cmd.Parameters.AddWithValue("@SpotID", spotID);
                    cmd.Parameters.AddWithValue("@RouteExceptionID", lstExceptions.Items[i].Tag.ToString());
                    cmd.ExecuteNonQuery();
                }
                // Updates the spot node's exception count to the number of items left.
                tvwSpots.SelectedNode.Cells[3].Text = lstExceptions.Items.Count.ToString();
            }
        }
    }
}
