/*
 * Edits the plan detail grid (dataGridViewX3) of the Routes form in place and saves the edits.
 * Clicking a begin-time cell (column 3), end-time cell (column 4) or inspector cell (column 5)
 * moves a floating editor over that cell: DevComponents date inputs when bInTemplate is false, the
 * WinForms date pickers when it is true, and comboTree1 for the inspector. The editors share
 * state: edOledIndex and edOldCol name the cell being edited, edDate1 and edDate2 hold its
 * original value, and edOK marks a pending change. SelectionChanged or a picker's ValueChanged
 * merges the edited time of day into the cell's date, then SaveEditPlan writes the row; an
 * inspector change is written straight to the database. The file also drives the in-place editor
 * of the check-item list, a cursor helper and the template and plan load buttons.
 */
namespace CardReader
{
    using DevComponents.DotNetBar;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.OleDb;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class Routes : Form
    {
        /// <summary>
        /// Starts an edit. Each branch places one editor over the clicked cell, records the row and
        /// column in edOledIndex and edOldCol, and clears edOK. A click on any other column or on
        /// the header row (RowIndex -1) hides every editor and sets both indexes to -1, which makes
        /// SelectionChanged skip its write-back.
        /// </summary>
        private void dataGridViewX3_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Users without the Plan right never get an editor, so the grid stays read-only for
            // them.
            if (UserInfo.UserRight.Plan == false)
                return;
            // Outside template mode the DevComponents inputs dateTimeInput7 and dateTimeInput8 are
            // used; template mode is handled further down with the two DateTimePickers.
            if (bInTemplate == false)
            {
                if (e.RowIndex >= 0)
                {
                    if (e.ColumnIndex == 3)
                    {
                        // With cutOverflow false the rectangle is the full cell in grid client
                        // coordinates; setting the editor's Parent to the grid a few lines below
                        // makes those coordinates land on the cell.
                        Rectangle rectangle2 = this.dataGridViewX3.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                        int width = rectangle2.Width;
                        int height = rectangle2.Height;
                        this.dateTimeInput7.Left = rectangle2.Left;
                        this.dateTimeInput7.Top = rectangle2.Top;
                        this.dateTimeInput7.Width = width;
                        this.dateTimeInput7.Height = height;
                        // edDate1 keeps the cell's original value; dateTimeInput7_ValueChanged
                        // uses its year, month and day to pin the date so that only the time of
                        // day can change.
                        this.edDate1 = Convert.ToDateTime(this.dataGridViewX3.Rows[e.RowIndex].Cells[3].Value);
                        this.dateTimeInput7.Value = this.edDate1;
                        this.dateTimeInput7.Visible = true;
                        this.dateTimeInput7.Parent = (Control)this.dataGridViewX3;
                        // Only one date editor is shown at a time; the other one is hidden in case
                        // it was left open on another cell.
                        this.dateTimeInput8.Visible = false;
                        this.dateTimeInput7.Select();
                        this.dateTimeInput7.Focus();
                        // SelectionChanged reads these two fields to know which cell to write
                        // back; an edOldCol of 3 means begin time and any other value means end
                        // time.
                        this.edOledIndex = e.RowIndex;
                        this.edOldCol = 3;
                        // edOK is cleared after Value has been assigned, so a change event raised
                        // by that assignment does not count as a user edit.
                        this.edOK = false;
                        this.comboTree1.Visible = false;
                        return;
                    }
                    else
                    {
                        if (e.ColumnIndex == 4)
                        {
                            // Same steps as the begin-time branch, but for the end time in column
                            // 4 with dateTimeInput8 and edDate2.
                            Rectangle rectangle = this.dataGridViewX3.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                            int num = rectangle.Width;
                            int num2 = rectangle.Height;
                            this.dateTimeInput8.Left = rectangle.Left;
                            this.dateTimeInput8.Top = rectangle.Top;
                            this.dateTimeInput8.Width = num;
                            this.dateTimeInput8.Height = num2;
                            this.edDate2 = Convert.ToDateTime(this.dataGridViewX3.Rows[e.RowIndex].Cells[4].Value);
                            this.dateTimeInput8.Value = this.edDate2;
                            this.dateTimeInput8.Visible = true;
                            this.dateTimeInput8.Parent = (Control)this.dataGridViewX3;
                            this.dateTimeInput7.Visible = false;
                            this.dateTimeInput8.Select();
                            this.dateTimeInput8.Focus();
                            this.edOledIndex = e.RowIndex;
                            this.edOldCol = 4;
                            this.edOK = false;
                            this.comboTree1.Visible = false;
                            return;
                        }
                        else
                        {
                            if (e.ColumnIndex == 5)
                            {
                                // The inspector combo is inset by one pixel. A cell at (100, 40)
                                // sized 120 by 22 gives a combo at (101, 41) sized 119 by 21.
                                Rectangle rectangle1 = this.dataGridViewX3.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                                int num1 = rectangle1.Width - 1;
                                int num2 = rectangle1.Height - 1;
                                this.comboTree1.Top = rectangle1.Top + 1;
                                this.comboTree1.Left = rectangle1.Left + 1;
                                this.comboTree1.Width = rectangle1.Width - 1;
                                this.comboTree1.Height = rectangle1.Height - 1;
                                this.dateTimeInput8.Visible = false;
                                this.dateTimeInput7.Visible = false;
                                // bChangeInspector is false while a node is preselected, so
                                // comboTree1_SelectedIndexChanged ignores this selection made by
                                // code and writes nothing. It is set back to true once the
                                // preselection is done.
                                this.bChangeInspector = false;
                                this.comboTree1.Visible = true;
                                this.comboTree1.Parent = (Control)this.dataGridViewX3;
                                // The node is looked up by the inspector ID from column 9 plus one
                                // trailing space, so node names carry that space.
                                // comboTree1_SelectedIndexChanged trims it off again. If no node
                                // matches, the combo keeps its previous selection.
                                DevComponents.AdvTree.Node node = this.comboTree1.AdvTree.FindNodeByName(this.dataGridViewX3.Rows[e.RowIndex].Cells[9].Value.ToString() + " ");
                                if (node != null)
                                    this.comboTree1.SelectedNode = node;
                                this.bChangeInspector = true;
                                return;
                            }
                            else
                            {
                                // Any other column hides the editors. The -1 indexes make
                                // SelectionChanged's edOledIndex >= 0 guard skip the write-back.
                                this.dateTimeInput8.Visible = false;
                                this.dateTimeInput7.Visible = false;
                                this.comboTree1.Visible = false;
                                this.edOledIndex = -1;
                                this.edOldCol = -1;
                                return;
                            }
                        }
                    }
                }
                // A header row click (RowIndex -1) lands here.
                this.dateTimeInput8.Visible = false;
                this.dateTimeInput7.Visible = false;
                this.comboTree1.Visible = false;
                this.edOledIndex = -1;
                this.edOldCol = -1;
                return;
            }
            // Template mode uses the same layout with dateTimePicker1 and dateTimePicker2.
            // bBeginEdit is set before Value is assigned so that the pickers' ValueChanged
            // handlers skip the save for that assignment.
            if (e.RowIndex >= 0)
            {
                if (e.ColumnIndex == 3)
                {
                    Rectangle rectangle3 = this.dataGridViewX3.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                    int num3 = rectangle3.Width;
                    int num4 = rectangle3.Height;
                    this.dateTimePicker1.Left = rectangle3.Left;
                    this.dateTimePicker1.Top = rectangle3.Top;
                    this.dateTimePicker1.Width = num3;
                    this.dateTimePicker1.Height = num4;
                    this.edDate1 = Convert.ToDateTime(this.dataGridViewX3.Rows[e.RowIndex].Cells[3].Value);
                    // bBeginEdit must be true before the Value assignment below, because the
                    // assignment may raise dateTimePicker1_ValueChanged, which would otherwise
                    // save the row at once.
                    this.bBeginEdit = true;
                    this.dateTimePicker1.Value = this.edDate1;
                    this.dateTimePicker1.Visible = true;
                    this.dateTimePicker1.Parent = (Control)this.dataGridViewX3;
                    this.dateTimePicker2.Visible = false;
                    this.dateTimePicker1.Select();
                    this.dateTimePicker1.Focus();
                    this.edOledIndex = e.RowIndex;
                    this.edOldCol = 3;
                    this.edOK = false;
                    this.comboTree1.Visible = false;
                    return;
                }
                else
                {
                    if (e.ColumnIndex == 4)
                    {
                        Rectangle rectangle4 = this.dataGridViewX3.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                        int num5 = rectangle4.Width;
                        int num6 = rectangle4.Height;
                        // Set before the picker's Value changes, for the same reason as in the
                        // begin-time branch.
                        this.bBeginEdit = true;
                        this.dateTimePicker2.Left = rectangle4.Left;
                        this.dateTimePicker2.Top = rectangle4.Top;
                        this.dateTimePicker2.Width = num5;
                        this.dateTimePicker2.Height = num6;
                        this.edDate2 = Convert.ToDateTime(this.dataGridViewX3.Rows[e.RowIndex].Cells[4].Value);
                        this.dateTimePicker2.Value = this.edDate2;
                        this.dateTimePicker2.Visible = true;
                        this.dateTimePicker2.Parent = (Control)this.dataGridViewX3;
                        this.dateTimePicker1.Visible = false;
                        this.dateTimePicker2.Select();
                        this.dateTimePicker2.Focus();
                        this.edOledIndex = e.RowIndex;
                        this.edOldCol = 4;
                        this.edOK = false;
                        this.comboTree1.Visible = false;
                        return;
                    }
                    else
                    {
                        if (e.ColumnIndex == 5)
                        {
                            // Same inspector handling as outside template mode: a one-pixel inset
                            // and a preselection made while bChangeInspector is false.
                            Rectangle rectangle5 = this.dataGridViewX3.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
                            int num7 = rectangle5.Width - 1;
                            int num8 = rectangle5.Height - 1;
                            this.comboTree1.Top = rectangle5.Top + 1;
                            this.comboTree1.Left = rectangle5.Left + 1;
                            this.comboTree1.Width = rectangle5.Width - 1;
                            this.comboTree1.Height = rectangle5.Height - 1;
                            this.dateTimePicker2.Visible = false;
                            this.dateTimePicker1.Visible = false;
                            this.bChangeInspector = false;
                            this.comboTree1.Visible = true;
                            this.comboTree1.Parent = (Control)this.dataGridViewX3;
                            DevComponents.AdvTree.Node node1 = this.comboTree1.AdvTree.FindNodeByName(this.dataGridViewX3.Rows[e.RowIndex].Cells[9].Value.ToString() + " ");
                            if (node1 != null)
                                this.comboTree1.SelectedNode = node1;
                            this.bChangeInspector = true;
                            return;
                        }
                        else
                        {
                            // A click on any other column clears the edit state so that
                            // SelectionChanged writes nothing.
                            this.dateTimePicker2.Visible = false;
                            this.dateTimePicker1.Visible = false;
                            this.comboTree1.Visible = false;
                            this.edOledIndex = -1;
                            this.edOldCol = -1;
                            return;
                        }
                    }
                }
            }
            this.dateTimePicker2.Visible = false;
            this.dateTimePicker1.Visible = false;
            this.comboTree1.Visible = false;
            this.edOledIndex = -1;
            this.edOldCol = -1;
        }

        /// <summary>
        /// Renumbers column 0 with the row's 1-based position each time a row is painted, so the
        /// third visible row shows 3 after sorting or deletion.
        /// </summary>
        private void dataGridViewX3_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            this.dataGridViewX3.Rows[e.RowIndex].Cells[0].Value = e.RowIndex + 1;
        }

        private void dataGridViewX3_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
        }

        private void dataGridViewX3_ControlAdded(object sender, ControlEventArgs e)
        {
        }

        /// <summary>
        /// Scrolling would leave a floating editor over the wrong cell, so all editors are hidden
        /// and focus goes back to the grid. edOledIndex is kept, so SelectionChanged can still
        /// write the pending edit.
        /// </summary>
        private void dataGridViewX3_MouseWheel(object sender, MouseEventArgs e)
        {
            this.dateTimeInput7.Visible = false;
            this.dateTimeInput8.Visible = false;
            this.dateTimePicker2.Visible = false;
            this.dateTimePicker1.Visible = false;
            this.comboTree1.Visible = false;
            this.dataGridViewX3.Select();
            this.dataGridViewX3.Focus();
        }

        /// <summary>
        /// Holds the date part at edDate1. If the user picks another day, the value is rebuilt from
        /// edDate1's date and the new time. That assignment raises this event again, which now
        /// passes the check and sets edOK. Example: edDate1 is day D at 08:00 and the user picks
        /// day D+1 at 09:30; the value becomes day D at 09:30 and edOK turns true.
        /// </summary>
        private void dateTimeInput7_ValueChanged(object sender, EventArgs e)
        {
            if ((this.dateTimeInput7.Value.Year == this.edDate1.Year) && (this.dateTimeInput7.Value.Month == this.edDate1.Month) && (this.dateTimeInput7.Value.Day == this.edDate1.Day))
            {
                this.edOK = true;
            }
            else
            {
                this.dateTimeInput7.Value = new DateTime(this.edDate1.Year, this.edDate1.Month, this.edDate1.Day, this.dateTimeInput7.Value.Hour, this.dateTimeInput7.Value.Minute, this.dateTimeInput7.Value.Second);
            }
        }

        /// <summary>
        /// Same date pinning for the end-time input against edDate2.
        /// </summary>
        private void dateTimeInput8_ValueChanged(object sender, EventArgs e)
        {
            if ((this.dateTimeInput8.Value.Year == this.edDate2.Year) && (this.dateTimeInput8.Value.Month == this.edDate2.Month) && (this.dateTimeInput8.Value.Day == this.edDate2.Day))
            {
                this.edOK = true;
            }
            else
            {
                this.dateTimeInput8.Value = new DateTime(this.edDate2.Year, this.edDate2.Month, this.edDate2.Day, this.dateTimeInput8.Value.Hour, this.dateTimeInput8.Value.Minute, this.dateTimeInput8.Value.Second);
            }
        }

        /// <summary>
        /// The text path of dateTimeInput8 applies the same pinning as its ValueChanged handler, so
        /// a typed date is also pulled back to edDate2's day.
        /// </summary>
        private void dateTimeInput8_TextChanged(object sender, EventArgs e)
        {
            if ((this.dateTimeInput8.Value.Year == this.edDate2.Year) && (this.dateTimeInput8.Value.Month == this.edDate2.Month) && (this.dateTimeInput8.Value.Day == this.edDate2.Day))
            {
                this.edOK = true;
            }
            else
            {
                this.dateTimeInput8.Value = new DateTime(this.edDate2.Year, this.edDate2.Month, this.edDate2.Day, this.dateTimeInput8.Value.Hour, this.dateTimeInput8.Value.Minute, this.dateTimeInput8.Value.Second);
            }
        }

        /// <summary>
        /// The ValueObjectChanged path repeats the same pinning, so any way the DevComponents input
        /// reports a change ends in the same check.
        /// </summary>
        private void dateTimeInput8_ValueObjectChanged(object sender, EventArgs e)
        {
            if ((this.dateTimeInput8.Value.Year == this.edDate2.Year) && (this.dateTimeInput8.Value.Month == this.edDate2.Month) && (this.dateTimeInput8.Value.Day == this.edDate2.Day))
            {
                this.edOK = true;
            }
            else
            {
                this.dateTimeInput8.Value = new DateTime(this.edDate2.Year, this.edDate2.Month, this.edDate2.Day, this.dateTimeInput8.Value.Hour, this.dateTimeInput8.Value.Minute, this.dateTimeInput8.Value.Second);
            }
        }

        /// <summary>
        /// Commits the cell edit. The guard requires a valid edit row: Rows.Count &gt;= edOledIndex
        /// + 1 means that, for example, edOledIndex 4 needs at least five rows. The time of day
        /// from the active editor is always merged into the cell's date; the database is written
        /// only when edOK is set.
        /// </summary>
        private void dataGridViewX3_SelectionChanged(object sender, EventArgs e)
        {
            if ((this.edOledIndex >= 0) && (this.dataGridViewX3.Rows.Count >= (this.edOledIndex + 1)))
            {
                if (UserInfo.UserRight.Plan == false)
                    return;
                DateTime time1;
                // edOldCol is 3 or 4 here, because any other column sets edOledIndex to -1 and
                // fails the guard above; any value other than 3 is treated as the end time.
                if (this.edOldCol != 3)
                {
                    time1 = Convert.ToDateTime(this.dataGridViewX3.Rows[this.edOledIndex].Cells[4].Value);
                    if (this.bInTemplate == false)
                    {
                        // Only hour, minute and second come from the editor. A cell holding day D
                        // at 08:00 and an editor showing 17:45:00 becomes day D at 17:45:00.
                        time1 = new DateTime(time1.Year, time1.Month, time1.Day, this.dateTimeInput8.Value.Hour, this.dateTimeInput8.Value.Minute, this.dateTimeInput8.Value.Second);
                    }
                    else
                    {
                        time1 = new DateTime(time1.Year, time1.Month, time1.Day, this.dateTimePicker2.Value.Hour, this.dateTimePicker2.Value.Minute, this.dateTimePicker2.Value.Second);
                    }
                    this.dataGridViewX3.Rows[this.edOledIndex].Cells[4].Value = time1;
                }
                else
                {
                    time1 = Convert.ToDateTime(this.dataGridViewX3.Rows[this.edOledIndex].Cells[3].Value);
                    if (this.bInTemplate == false)
                    {
                        time1 = new DateTime(time1.Year, time1.Month, time1.Day, this.dateTimeInput7.Value.Hour, this.dateTimeInput7.Value.Minute, this.dateTimeInput7.Value.Second);
                    }
                    else
                    {
                        time1 = new DateTime(time1.Year, time1.Month, time1.Day, this.dateTimePicker1.Value.Hour, this.dateTimePicker1.Value.Minute, this.dateTimePicker1.Value.Second);
                    }
                    this.dataGridViewX3.Rows[this.edOledIndex].Cells[3].Value = time1;
                }
                // SaveEditPlan gets the values as strings: column 3 begin time, column 4 end time,
                // column 9 inspector ID (trimmed) and column 12 PlanDetailsID. edOK is then
                // cleared so that the next selection change does not save the same edit again.
                if (this.edOK)
                {
                    if (this.bInTemplate == false)
                    {
                        this.SaveEditPlan(this.dataGridViewX3[3, this.edOledIndex].Value.ToString(), this.dataGridViewX3[4, this.edOledIndex].Value.ToString(), this.dataGridViewX3[9, this.edOledIndex].Value.ToString().Trim(), this.dataGridViewX3[12, this.edOledIndex].Value.ToString());
                    }
                    else
                    {
                        this.SaveEditPlan(this.dataGridViewX3[3, this.edOledIndex].Value.ToString(), this.dataGridViewX3[4, this.edOledIndex].Value.ToString(), this.dataGridViewX3[9, this.edOledIndex].Value.ToString().Trim(), this.dataGridViewX3[12, this.edOledIndex].Value.ToString());
                    }
                    this.edOK = false;
                }
            }
        }

        private void SaveEditTemplate(string Time1, string Time2, string InspectorID, string TemplateID)
        {
            SqlConnection conn = new SqlConnection();
            OleDbCommand cmd = new OleDbCommand();
            try
            {
                SqlConnection conn2 = new SqlConnection();
                CConnection cconn = new CConnection(Application.StartupPath);
                conn2.ConnectionString = cconn.GetSqlConnection();
                conn2.Open();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates one PlanDetails row through the form's OleDb connection cnn, which this method
        /// neither opens nor closes. OleDb uses positional ? markers, so the parameters must be
        /// added in the order BTime, ETime, PatrolManID, PlanDetailsID; their names are ignored.
        /// The time strings are parsed back with DateTime.Parse and formatted by
        /// UserInfo.GetTimeAsDBFormat. An unparsable ID or time throws inside the try block, is
        /// shown in a message box, and nothing is written.
        /// </summary>
        private void SaveEditPlan(string Time1, string Time2, string InspectorID, string DetailsID)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = this.cnn;
            try
            {
                cmd.CommandText = "Update PlanDetails set BTime=?, ETime=?, PatrolManID=? Where PlanDetailsID=?";
                cmd.Parameters.AddWithValue("@BTime", UserInfo.GetTimeAsDBFormat(DateTime.Parse(Time1)));
                cmd.Parameters.AddWithValue("@ETime", UserInfo.GetTimeAsDBFormat(DateTime.Parse(Time2)));
                cmd.Parameters.AddWithValue("@PatrolManID", int.Parse(InspectorID));
                cmd.Parameters.AddWithValue("@PlanDetailsID", int.Parse(DetailsID));
                // Writes the ID and column 12 of the row at edOledIndex to the console; this reads
                // edOledIndex, so that field must point at a valid row when the method is called.
                Console.Write("+++++++++++++++++++" + DetailsID + "\t" + this.dataGridViewX3.Rows[this.edOledIndex].Cells[12].Value);
                cmd.ExecuteNonQuery();
            }
            catch (Exception obj1)
            {
                MessageBox.Show(obj1.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // The command is disposed whether or not the update failed, since every exception is
            // caught above.
            cmd.Dispose();
        }

        /// <summary>
        /// Leaving the grid hides the DevComponents inputs and discards any pending edit by
        /// resetting edOledIndex and edOK. The template pickers hide themselves in their own Leave
        /// handlers.
        /// </summary>
        private void dataGridViewX3_Leave(object sender, EventArgs e)
        {
            this.dateTimeInput7.Visible = false;
            this.dateTimeInput8.Visible = false;
            this.edOledIndex = -1;
            this.edOK = false;
        }

        /// <summary>
        /// kTime stores the value on entry; kTimeIndex records which input it came from, 1 for
        /// dateTimeInput5.
        /// </summary>
        private void dateTimeInput5_Enter(object sender, EventArgs e)
        {
            this.kTime = this.dateTimeInput5.Value;
            this.kTimeIndex = 1;
        }


        private void dateTimeInput4_Enter(object sender, EventArgs e)
        {
            // Index 0 marks dateTimeInput4 as the source of the kTime snapshot.
            this.kTime = this.dateTimeInput4.Value;
            this.kTimeIndex = 0;
        }

      

        /// <summary>
        /// Needs the Plan right; the refusal text comes from cStr.GetStr with an English fallback.
        /// Every item in listViewEx5 is selected before buttonX31_Click is invoked with null event
        /// arguments, so that handler sees the full list as selected. Plans is cleared afterwards.
        /// </summary>
        private void buttonX48_Click(object sender, EventArgs e)
        {
            if (UserInfo.UserRight.Plan == false)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            foreach (ListViewItem item1 in this.listViewEx5.Items)
            {
                item1.Selected = true;
            }
            this.buttonX31_Click(this, null);
            this.Plans.Clear();
        }

        private void integerInput2_ValueChanged(object sender, EventArgs e)
        {
        }

        private void dataGridViewX3_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
        }

        /// <summary>
        /// Both dt1 and dt2 are saved on entering either control, so EditDT1 and EditDT2 always
        /// hold the pair as it was before editing began.
        /// </summary>
        private void dt2_Enter(object sender, EventArgs e)
        {
            this.EditDT2 = this.dt2.Value;
            this.EditDT1 = this.dt1.Value;
        }

        private void dt2_Leave(object sender, EventArgs e)
        {
        }

        private void dt1_Enter(object sender, EventArgs e)
        {
            this.EditDT1 = this.dt1.Value;
            this.EditDT2 = this.dt2.Value;
        }

        private void dt1_Leave(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Applies an inspector chosen by the user. Selections made by code during CellClick are
        /// ignored through bChangeInspector. The grid row gets the trimmed node Name in column 9
        /// and the display text in column 5, and then PatrolManID is written straight away over a
        /// new SQL Server connection. This write does not go through SaveEditPlan.
        /// </summary>
        private void comboTree1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.bChangeInspector)
            {
                // A node with image index 0 is not taken as an inspector; the combo stays open and
                // the row is unchanged.
                if (this.comboTree1.SelectedNode.ImageIndex == 0)
                    return;
                // Setting edOK also lets a later SelectionChanged save the row through
                // SaveEditPlan if edOledIndex still points at it.
                this.edOK = true;
                this.dataGridViewX3.CurrentRow.Cells[9].Value = this.comboTree1.SelectedNode.Name.Trim();
                this.dataGridViewX3.CurrentRow.Cells[5].Value = this.comboTree1.SelectedNode.Text;
                this.comboTree1.CloseDropDown();
                this.comboTree1.Visible = false;
                this.dataGridViewX3.Select();
                this.dataGridViewX3.Focus();
                // Unlike SaveEditPlan, this uses SqlClient with named @ parameters and passes the
                // IDs as strings. The command and connection are disposed after the try block
                // whether or not the update succeeded.
                SqlCommand cmd = new SqlCommand();
                SqlConnection conn = new SqlConnection();
                try
                {
                    CConnection cconn = new CConnection(Application.StartupPath);
                    conn.ConnectionString = cconn.GetSqlConnection();
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "Update PlanDetails Set PatrolManID=@PatrolManID Where PlanDetailsID=@PlanDetailsID";
                    cmd.Parameters.AddWithValue("@PatrolManID", this.dataGridViewX3.CurrentRow.Cells[9].Value.ToString());
                    cmd.Parameters.AddWithValue("@PlanDetailsID", this.dataGridViewX3.CurrentRow.Cells[12].Value.ToString());
                    cmd.ExecuteNonQuery();
                }
                catch (Exception exception1)
                {
                    MessageBox.Show(exception1.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                cmd.Dispose();
                conn.Dispose();
            }
        }

        /// <summary>
        /// Builds a cursor from a bitmap and places the image so that hotPoint lands at
        /// (cursor.Width, cursor.Height) of a larger transparent canvas. For a 32 by 32 cursor and
        /// hotPoint (4, 6), the canvas is 60 by 58, the image is drawn at (28, 26), and the hot
        /// pixel ends at (32, 32).
        /// </summary>
        public void SetCursor(Control st, Bitmap cursor, Point hotPoint)
        {
            int x = hotPoint.X;
            int y = hotPoint.Y;
            Bitmap image = new Bitmap((cursor.Width * 2) - x, (cursor.Height * 2) - y);
            Graphics graphics1 = Graphics.FromImage(image);
            // The canvas is cleared to fully transparent, so the padding around the image does not
            // show.
            graphics1.Clear(Color.FromArgb(0, 0, 0, 0));
            graphics1.DrawImage(cursor, cursor.Width - x, cursor.Height - y, cursor.Width, cursor.Height);
            st.Cursor = new System.Windows.Forms.Cursor(image.GetHicon());
            // The Graphics and the bitmap are released only after GetHicon has produced the handle
            // the Cursor uses.
            graphics1.Dispose();
            image.Dispose();
        }

        /// <summary>
        /// SelectedIndex 0 or below (the first node or no selection) does nothing. Otherwise
        /// template mode is switched on and the template whose ID is the node's Name is loaded;
        /// int.Parse throws on a Name that is not a number.
        /// </summary>
        private void buttonX50_Click(object sender, EventArgs e)
        {
            if (this.advTree1.SelectedIndex <= 0)
                return;
            this.bInTemplate = true;
            this.LoadPlanTemplate(int.Parse(this.advTree1.SelectedNode.Name));
        }

        private void dateTimeInput8_Validating(object sender, CancelEventArgs e)
        {
        }

        private void dateTimeInput8_Validated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Leaves template mode and hides its pickers before loading the plan for the selected
        /// node. When PlanOrRoute is 2, the overload taking dateTimeInput6's year and month runs
        /// first; the single-argument LoadPlan call follows in every case.
        /// </summary>
        private void buttonX49_Click(object sender, EventArgs e)
        {
            if (this.advTree1.SelectedIndex <= 0)
                return;
            this.dateTimePicker1.Visible = false;
            this.dateTimePicker2.Visible = false;
            this.bInTemplate = false;
            if (this.PlanOrRoute == 2)
            {
                this.LoadPlan(Convert.ToInt32(this.advTree1.SelectedNode.Name), this.dateTimeInput6.Value.Year, this.dateTimeInput6.Value.Month);
            }
            this.LoadPlan(Convert.ToInt32(this.advTree1.SelectedNode.Name));
        }

        /// <summary>
        /// Leaving the picker marks the edit as pending even if the time did not change, so the
        /// next SelectionChanged saves the row.
        /// </summary>
        private void dateTimePicker1_Leave(object sender, EventArgs e)
        {
            this.edOK = true;
            this.dateTimePicker1.Visible = false;
        }

        /// <summary>
        /// Same as dateTimePicker1_Leave, for the end-time picker.
        /// </summary>
        private void dateTimePicker2_Leave(object sender, EventArgs e)
        {
            this.edOK = true;
            this.dateTimePicker2.Visible = false;
        }

        /// <summary>
        /// Unless the change came from CellClick's Value assignment (bBeginEdit), the picker's time
        /// of day is merged into the date in column 4 and the row is saved at once. bBeginEdit is
        /// always cleared, so only the first change event after a CellClick is skipped.
        /// </summary>
        private void dateTimePicker2_ValueChanged(object sender, EventArgs e)
        {
            if (this.bBeginEdit == false)
            {
                DateTime time1 = Convert.ToDateTime(this.dataGridViewX3.Rows[this.edOledIndex].Cells[4].Value);
                time1 = new DateTime(time1.Year, time1.Month, time1.Day, this.dateTimePicker2.Value.Hour, this.dateTimePicker2.Value.Minute, this.dateTimePicker2.Value.Second);
                this.dataGridViewX3.Rows[this.edOledIndex].Cells[4].Value = time1;
                this.SaveEditPlan(this.dataGridViewX3[3, this.edOledIndex].Value.ToString(), this.dataGridViewX3[4, this.edOledIndex].Value.ToString(), this.dataGridViewX3[9, this.edOledIndex].Value.ToString().Trim(), this.dataGridViewX3[12, this.edOledIndex].Value.ToString());
            }
            this.bBeginEdit = false;
        }

        /// <summary>
        /// Same immediate save as dateTimePicker2_ValueChanged, for the begin time in column 3.
        /// </summary>
        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
            if (this.bBeginEdit == false)
            {
                DateTime time1 = Convert.ToDateTime(this.dataGridViewX3.Rows[this.edOledIndex].Cells[3].Value);
                time1 = new DateTime(time1.Year, time1.Month, time1.Day, this.dateTimePicker1.Value.Hour, this.dateTimePicker1.Value.Minute, this.dateTimePicker1.Value.Second);
                this.dataGridViewX3.Rows[this.edOledIndex].Cells[3].Value = time1;
                this.SaveEditPlan(this.dataGridViewX3[3, this.edOledIndex].Value.ToString(), this.dataGridViewX3[4, this.edOledIndex].Value.ToString(), this.dataGridViewX3[9, this.edOledIndex].Value.ToString().Trim(), this.dataGridViewX3[12, this.edOledIndex].Value.ToString());
            }
            this.bBeginEdit = false;
        }

        private void dataGridViewX3_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Runs only with the EditCheckItem right. No selection disables both option buttons. When
        /// EditNumeric is 0, the selected item's second column gets an in-place editor: row 3 uses
        /// the unit combo comboBoxEx6 and every other row uses textBoxX4. When EditNumeric is not
        /// 0, the option buttons are enabled instead.
        /// </summary>
        private void listViewEx2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (UserInfo.UserRight.EditCheckItem)
            {
                if (this.listViewEx2.SelectedItems.Count <= 0)
                {
                    this.btnSetDefaultOptionItem.Enabled = false;
                    this.btnRemoveOptionItem.Enabled = false;
                    return;
                }
                if (this.EditNumeric == 0)
                {
                    // Subitem bounds are in listViewEx2 client coordinates, which is why each
                    // editor's Parent is set to the list; the editor is raised one pixel.
                    Rectangle bounds = this.listViewEx2.SelectedItems[0].SubItems[1].Bounds;
                    if (this.listViewEx2.SelectedItems[0].Index != 3)
                    {
                        // Before the editor moves, the previously edited row (OldItemIndex) gets
                        // the editor's content back. Row 3 takes the combo text and stores the
                        // chosen CUnitItem ID in Tag, or -1 when nothing is selected; any other
                        // row takes the text box text.
                        if (this.OldItemIndex >= 0)
                        {
                            if (this.OldItemIndex == 3)
                            {
                                this.listViewEx2.Items[this.OldItemIndex].SubItems[1].Text = this.comboBoxEx6.Text;
                                if (this.comboBoxEx6.SelectedItem != null)
                                {
                                    this.listViewEx2.Items[this.OldItemIndex].Tag = ((CUnitItem)this.comboBoxEx6.SelectedItem).ID;
                                }
                                else
                                {
                                    this.listViewEx2.Items[this.OldItemIndex].Tag = -1;
                                }
                            }
                            else
                            {
                                this.listViewEx2.Items[this.OldItemIndex].SubItems[1].Text = this.textBoxX4.Text;
                            }
                        }
                        this.OldItemIndex = this.listViewEx2.SelectedItems[0].Index;
                        this.textBoxX4.Left = bounds.Left;
                        this.textBoxX4.Top = bounds.Top - 1;
                        this.textBoxX4.Width = bounds.Width;
                        this.textBoxX4.Height = bounds.Height;
                        this.textBoxX4.Parent = this.listViewEx2;
                        this.comboBoxEx6.Visible = false;
                        this.textBoxX4.Text = this.listViewEx2.SelectedItems[0].SubItems[1].Text;
                        this.textBoxX4.Visible = true;
                        this.textBoxX4.Select();
                        this.textBoxX4.Focus();


                    }
                    else
                    {
                        // The units are loaded only once, just before the combo is shown for the
                        // first time; bFirstLoadUnit then stays false.
                        if (this.bFirstLoadUnit)
                        {
                            this.LoadUnit();
                            this.bFirstLoadUnit = false;
                        }
                        // Same write-back of the previous row as in the text box branch, done
                        // before OldItemIndex is moved to row 3.
                        if (this.OldItemIndex >= 0)
                        {
                            if (this.OldItemIndex == 3)
                            {
                                this.listViewEx2.Items[this.OldItemIndex].SubItems[1].Text = this.comboBoxEx6.Text;
                                if (this.comboBoxEx6.SelectedItem != null)
                                {
                                    this.listViewEx2.Items[this.OldItemIndex].Tag = ((CUnitItem)this.comboBoxEx6.SelectedItem).ID;
                                }
                                else
                                {
                                    this.listViewEx2.Items[this.OldItemIndex].Tag = -1;
                                }
                            }
                            else
                            {
                                this.listViewEx2.Items[this.OldItemIndex].SubItems[1].Text = this.textBoxX4.Text;
                            }
                        }
                        this.OldItemIndex = this.listViewEx2.SelectedItems[0].Index;
                        this.comboBoxEx6.Left = bounds.Left;
                        this.comboBoxEx6.Top = bounds.Top - 1;
                        this.comboBoxEx6.Width = bounds.Width;
                        this.comboBoxEx6.Height = bounds.Height;
                        this.comboBoxEx6.Parent = this.listViewEx2;
                        this.textBoxX4.Visible = false;
                        this.comboBoxEx6.Text = this.listViewEx2.SelectedItems[0].SubItems[1].Text;
                        this.comboBoxEx6.Visible = true;
                        this.comboBoxEx6.Select();
                        this.comboBoxEx6.Focus();
                    }
                }
                else
                {
                    this.btnSetDefaultOptionItem.Enabled = true;
                    this.btnRemoveOptionItem.Enabled = true;
                }
            }
        }

        private void listViewEx2_MouseDown(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Releases the designer's components container when the form is disposed explicitly, then
        /// lets the base Form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
