/*
 * Edits a stored schedule plan on the form: double-clicking a grid row sets SelPlanID and calls
 * PrepareEdit, which fills the edit tab from PlanCollections, PlanDayCollections,
 * PlanTimeCollections and PlanInspectorCollections through one command on cnn. The buttons reorder
 * or clear the checked inspector list, and the Validating handlers put a default back into a
 * numeric box whose text is not a number. The bEdit flag, set once a plan is loaded, cancels tree
 * node selection and shows the cancel button on tab change. Only a confirmed cancel clears it
 * again. ExecuteReader needs cnn to be open before PrepareEdit runs.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
namespace CardReader
{
    public partial class CommonPlan : DevComponents.DotNetBar.Office2007Form
    {
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary> 
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Moves every checked inspector up one place. The forward loop keeps a run of checked
        /// items together: with A, B*, C*, step 1 gives B*, A, C* and step 2 gives B*, C*, A.
        /// </summary>
        private void buttonX5_Click(object sender, EventArgs e)
        {
            if (this.listViewEx1.Items.Count == 0)
                return;
            // Once the top item is checked, nothing moves, so checked items below it cannot swap
            // with it and change their order.
            if (this.listViewEx1.Items[0].Checked)
                return;
            for (int i = 1; i < this.listViewEx1.Items.Count; i++)
            {
                if (this.listViewEx1.Items[i].Checked)
                {
                    ExchangeItem(listViewEx1.Items[i], listViewEx1.Items[i - 1]);
                }
            }
        }

        /// <summary>
        /// Swaps Text, Tag, Checked and Selected between the two items instead of moving them in
        /// the list. Subitems and other properties stay where they are, and temp is only a holder
        /// that is never added to a list.
        /// </summary>
        void ExchangeItem(ListViewItem item1, ListViewItem item2)
        {
            ListViewItem temp = new ListViewItem();
            temp.Tag = item1.Tag;
            temp.Text = item1.Text;
            temp.Checked = item1.Checked;
            temp.Selected = item1.Selected;
            item1.Text = item2.Text;
            item1.Tag = item2.Tag;
            item1.Checked = item2.Checked;
            item1.Selected = item2.Selected;

            item2.Text = temp.Text;
            item2.Tag = temp.Tag;
            item2.Checked = temp.Checked;
            item2.Selected = temp.Selected;
        }

        /// <summary>
        /// Moves every checked inspector down one place. The loop runs from the bottom up so a run
        /// of checked items moves as a block, and it stops entirely once the last item is checked.
        /// </summary>
        private void buttonX4_Click(object sender, EventArgs e)
        {
            if (this.listViewEx1.Items.Count == 0)
                return;
            if (this.listViewEx1.Items[this.listViewEx1.Items.Count - 1].Checked)
                return;
            for (int i = this.listViewEx1.Items.Count - 2; i >= 0; i--)
            {
                if (this.listViewEx1.Items[i].Checked)
                {
                    ExchangeItem(listViewEx1.Items[i], listViewEx1.Items[i + 1]);
                }
            }
        }

        private void buttonX6_Click(object sender, EventArgs e)
        {
            this.listViewEx1.Items.Clear();
        }

        private void numericUpDown5_ValueChanged(object sender, EventArgs e)
        {

        }

        private void numericUpDown5_Leave(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Controls[1] of the NumericUpDown is taken as its text box. Text that double.TryParse
        /// rejects under the current culture becomes "0". e.Cancel is never set, so focus still
        /// leaves the control.
        /// </summary>
        private void numericUpDown5_Validating(object sender, CancelEventArgs e)
        {
            double f;
            bool bok = double.TryParse((numericUpDown5.Controls[1] as System.Windows.Forms.TextBox).Text, out f);
            if (!bok)
            {
                (numericUpDown5.Controls[1] as System.Windows.Forms.TextBox).Text = "0";
            }
        }

        /// <summary>
        /// Same check as numericUpDown5, but an unparsable entry becomes "120".
        /// </summary>
        private void numericUpDown4_Validating(object sender, CancelEventArgs e)
        {
            double f;
            bool bok = double.TryParse((numericUpDown4.Controls[1] as System.Windows.Forms.TextBox).Text, out f);
            if (!bok)
            {
                (numericUpDown4.Controls[1] as System.Windows.Forms.TextBox).Text = "120";
            }
        }

        private void dataGridViewX1_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Ignores double-clicks when no data row is current or the grid is not data-bound.
            if (this.dataGridViewX1.CurrentRow == null) return;
            if (this.dataGridViewX1.CurrentRow.Index<0) return;
            if (this.dataGridViewX1.DataSource == null) return;

            // Only users with the Plan right, or the user whose UserID is 1, may open a plan for
            // editing. Anyone else gets no message.
            if (!UserInfo.UserRight.Plan && UserInfo.UserID != 1)
                return;

            SqlCommand cmd = new SqlCommand();
            
            // The plan ID is read from the data row bound to the grid's current row.
            SelPlanID = ((DataRowView)this.dataGridViewX1.CurrentRow.DataBoundItem)["PlanID"].ToString();

            PrepareEdit();

            // cStr.GetStr returns a text for the key, with "Edit Plan" given as the fallback.
            this.tabItem2.Text = cStr.GetStr(mName, "EditSchedule", "Edit Plan");
            // PrepareEdit catches its own exceptions, so bEdit is set here even after a load that
            // showed an error.
            bEdit = true;
        }
        /// <summary>
        /// Rebuilds the lists after clearing them, so repeated calls do not add duplicates. List
        /// order sets the day mapping: weekctrls has 7 boxes indexed by the stored Day value.
        /// monthctrls has 31 boxes for days 1 to 31, so index 0 is checkBoxX17 and index 7 is
        /// checkBoxX18.
        /// </summary>
        private void MakeCheckBoxArray()
        {
            weekctrls.Clear();
            monthctrls.Clear();
            this.weekctrls.Add(this.checkBoxX3);
            this.weekctrls.Add(this.checkBoxX4);
            this.weekctrls.Add(this.checkBoxX5);
            this.weekctrls.Add(this.checkBoxX6);
            this.weekctrls.Add(this.checkBoxX7);
            this.weekctrls.Add(this.checkBoxX8);
            this.weekctrls.Add(this.checkBoxX9);

            this.monthctrls.Add(this.checkBoxX17);
            this.monthctrls.Add(this.checkBoxX11);
            this.monthctrls.Add(this.checkBoxX12);
            this.monthctrls.Add(this.checkBoxX13);
            this.monthctrls.Add(this.checkBoxX14);
            this.monthctrls.Add(this.checkBoxX15);
            this.monthctrls.Add(this.checkBoxX16);
            this.monthctrls.Add(this.checkBoxX18);
            this.monthctrls.Add(this.checkBoxX19);
            this.monthctrls.Add(this.checkBoxX20);
            this.monthctrls.Add(this.checkBoxX21);
            this.monthctrls.Add(this.checkBoxX22);
            this.monthctrls.Add(this.checkBoxX23);
            this.monthctrls.Add(this.checkBoxX24);
            this.monthctrls.Add(this.checkBoxX25);
            this.monthctrls.Add(this.checkBoxX26);
            this.monthctrls.Add(this.checkBoxX27);
            this.monthctrls.Add(this.checkBoxX28);
            this.monthctrls.Add(this.checkBoxX29);
            this.monthctrls.Add(this.checkBoxX30);
            this.monthctrls.Add(this.checkBoxX31);
            this.monthctrls.Add(this.checkBoxX32);
            this.monthctrls.Add(this.checkBoxX33);
            this.monthctrls.Add(this.checkBoxX34);
            this.monthctrls.Add(this.checkBoxX35);
            this.monthctrls.Add(this.checkBoxX36);
            this.monthctrls.Add(this.checkBoxX37);
            this.monthctrls.Add(this.checkBoxX38);
            this.monthctrls.Add(this.checkBoxX39);
            this.monthctrls.Add(this.checkBoxX40);
            this.monthctrls.Add(this.checkBoxX41);
        }
        private void PrepareEdit()
        {
            try
            {

                int plantype = 0;
                int val = 0;
                System.DateTime dt;
                System.DateTime dt2;
                MakeCheckBoxArray();
                for (int i = 0; i < weekctrls.Count; i++)
                    weekctrls[i].Checked = false;

                for (int i = 0; i < monthctrls.Count; i++)
                    monthctrls[i].Checked = false;

                this.listViewEx2.Items.Clear();
                this.listViewEx1.Items.Clear();

                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = cnn;
                    cmd.Parameters.AddWithValue("@PlanID", SelPlanID);
                    cmd.CommandText = "SELECT * FROM PlanCollections WHERE PlanID=@PlanID";
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            // A failed parse leaves dt at DateTime's default year 1, and only
                            // years after 2000 replace the shown date.
                            System.DateTime.TryParse(dr["ExecuteDate"].ToString(), out dt);

                            if (dt.Year > 2000)
                                this.dateTimeInput1.Value = dt;

                            // If no PlanCollections row exists, plantype stays 0.
                            int.TryParse(dr["PlanType"].ToString(), out plantype);

                            int.TryParse(dr["MinDelay"].ToString(), out val);
                            // Assigning a value outside the control's Minimum and Maximum throws.
                            // The outer catch then reports it, and nothing after this point is
                            // loaded.
                            this.numericUpDown1.Value = val;

                            int.TryParse(dr["MaxDelay"].ToString(), out val);
                            this.numericUpDown2.Value = val;
                        }
                    }
                    // Any type outside 0 to 3 is treated as type 0. Type 0 loads no day rows, 1
                    // marks weekdays, 2 marks days of the month, and 3 reads one number into
                    // numericUpDown3.
                    if (plantype < 0 || plantype > 3) plantype = 0;
                    switch (plantype)
                    {
                        case 0:
                            checkBoxX1.Checked = true;
                            break;
                        case 1:
                            checkBoxX2.Checked = true;
                            break;
                        case 2:
                            checkBoxX10.Checked = true;
                            break;
                        case 3:
                            checkBoxX42.Checked = true;
                            break;
                    }
                    if (plantype != 0)
                    {
                        cmd.CommandText = "SELECT * FROM PlanDayCollections WHERE PlanID=@PlanID ORDER BY Day";
                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            switch (plantype)
                            {
                                case 1:
                                    while (dr.Read())
                                    {
                                        int.TryParse(dr["Day"].ToString(), out val);

                                        // The weekly Day value is used directly as an index 0 to
                                        // 6. Any other value throws and ends the load through the
                                        // catch.
                                        weekctrls[val].Checked = true;
                                    }
                                    break;
                                case 2:
                                    while (dr.Read())
                                    {
                                        int.TryParse(dr["Day"].ToString(), out val);
                                        // Monthly Day values are 1-based: Day 15 gives index 14.
                                        // Out-of-range values fall back to index 0, so they mark
                                        // day 1.
                                        val--;
                                        if (val < 0 || val > 30)
                                            val = 0;

                                        monthctrls[val].Checked = true;
                                    }

                                    break;
                                case 3:
                                    // Only the first day row is used for type 3.
                                    if (dr.Read())
                                    {
                                        int.TryParse(dr["Day"].ToString(), out val);
                                        this.numericUpDown3.Value = val;
                                    }
                                    break;
                            }
                        }
                    }
                    // Type 3 plans load no time ranges. For the other types, each row becomes one
                    // list item with FromTime as its text and ToTime as its subitem, showing only
                    // the time of day.
                    if (plantype != 3)
                    {
                        cmd.CommandText = "SELECT * FROM PlanTimeCollections WHERE PlanID=@PlanID ORDER BY FromTime";
                        using (SqlDataReader dr2 = cmd.ExecuteReader())
                        {
                            while (dr2.Read())
                            {
                                System.DateTime.TryParse(dr2["FromTime"].ToString(), out dt);
                                System.DateTime.TryParse(dr2["ToTime"].ToString(), out dt2);
                                ListViewItem item = new ListViewItem();
                                item.Text = dt.ToString("HH:mm:ss");
                                item.SubItems.Add(dt2.ToString("HH:mm:ss"));
                                this.listViewEx2.Items.Add(item);
                            }
                        }
                    }

                    // The inner join drops inspectors whose user is marked Removed, and Orders
                    // keeps the saved sequence. Each item keeps the UserID as its Tag and shows
                    // the UserName.
                    cmd.CommandText="SELECT A.CardID, A.UserName, A.UserID from PlanInspectorCollections inner join (select * from Users where Removed=0) A on PlanInspectorCollections.InspectID=A.UserID WHERE PlanID=@PlanID ORDER BY PlanInspectorCollections.Orders";
                    using(SqlDataReader dr3=cmd.ExecuteReader())
                    {
                        while (dr3.Read())
                        {
                             this.listViewEx1.Items.Add(new ListViewItem { Tag = dr3["UserID"].ToString(), Text =  dr3["UserName"].ToString()});
                         }
                    }
                }
                bEdit = true;
                // Switches to the edit tab, which raises tabControl1_SelectedTabChanged with bEdit
                // already true.
                this.tabControl1.SelectedTabIndex = 1;

            }
            catch (Exception exp)
            {
                // Any error during loading is shown here. Controls filled before the error keep
                // their new values.
                MessageBox.Show(exp.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void advTree1_BeforeNodeSelect(object sender, DevComponents.AdvTree.AdvTreeNodeCancelEventArgs e)
        {
            // While a plan is being edited, selecting another tree node is refused.
            if (bEdit)
            {
                MessageBox.Show(
                    cStr.GetStr(mName, "InEdit",
                    "A plan of current route is in editing, please finish or ignore editing")
                    , "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                e.Cancel = true;
            }
        }

        private void btnCancelEdit_Click(object sender, EventArgs e)
        {
            // Nothing happens unless editing is in progress and the user answers Yes. The default
            // button is No.
            if (bEdit && MessageBox.Show(
                cStr.GetStr(mName, "AskCancel", "Are you sure to cancel edit current plan?")
                , "", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                bEdit = false;
                this.tabControl1.SelectedTabIndex = 0;
                this.tabItem2.Text = cStr.GetStr(mName, "NewSchedual", "New Plan");
                InitializeNewPlan();
            }
        }

        private void tabControl1_SelectedTabChanged(object sender, DevComponents.DotNetBar.TabStripTabChangedEventArgs e)
        {
            // Outside editing, the cancel button is hidden and the date resets to the first day of
            // the current month, so any date this month becomes day 1.
            if (!bEdit)
            {
                this.btnCancelEdit.Visible = false;
                this.dateTimeInput1.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            }
            else
                this.btnCancelEdit.Visible = true;
        }
    }
}
