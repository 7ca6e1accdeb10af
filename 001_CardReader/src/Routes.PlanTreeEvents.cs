/*
 * Event handlers for the plan-building part of the Routes form. buttonX26_Click_1 turns each plan
 * in Plans into a group node in advTree2. Each group gets one child row per spot of the route
 * selected in advTree1, with day and inspector settings taken from the form's check boxes.
 * buttonX31_Click removes selected plans from the list and the group tree, and for stored plans
 * also from four database tables. advTree2_NodeClick lays time, check and combo editors over the
 * clicked spot row and copies their values back when another row or a group is clicked. Plans,
 * listViewEx5 and advTree2 are tied together by list position and GrpName, and all database work
 * uses the form's cnn connection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.Sql;
using DevComponents.AdvTree;
using ColumnHeader = DevComponents.AdvTree.ColumnHeader;
using System.Data.OleDb;
using DevComponents.DotNetBar.Controls;
using DevComponents.DotNetBar;

namespace CardReader
{
    public partial class Routes : Form
    {
        #region Events

        /// <summary>
        /// Deletes the plans selected in listViewEx5 and requires the Plan right. Plans is indexed
        /// by each item's Index, so the list and Plans must stay in the same order for the right
        /// plan to be removed.
        /// </summary>
        private void buttonX31_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.Plan)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            using (OleDbCommand cmd = new OleDbCommand())
            {
                cmd.Connection = cnn;
                if (listViewEx5.SelectedItems.Count <= 0)
                { return; }
                // Walks backwards so that removing an item and its Plans entry does not shift the
                // indices of items still to be visited. For example, with items 0 to 3 and items 1
                // and 3 selected, item 3 is removed first and item 1 still points at the same
                // plan.
                for (int i = listViewEx5.Items.Count - 1; i >= 0; i--)
                {
                    ListViewItem lvi = listViewEx5.Items[i];
                    if (lvi.Selected)
                    {
                        // A null or "0" tag marks a plan that is already stored. Only these lose
                        // their group node in advTree2 and their rows in PlanSpot, Plan,
                        // PlanInspecterList and PlanDetails; any other tag is dropped from memory
                        // only.
                        if (lvi.Tag == null || lvi.Tag.ToString() == "0")
                        {
                            Node cNodeP = advTree2.FindNodeByName(((PatrolPlan)Plans[lvi.Index]).GrpName);
                            if (cNodeP != null) { cNodeP.Remove(); }
                            // The four deletes run one after another on the same command in this
                            // order. If one throws, the ones before it have already taken effect
                            // and the loop stops.
                            cmd.CommandText = "Delete From PlanSpot Where PlanID=" + ((PatrolPlan)Plans[lvi.Index]).PlanID;
                            cmd.ExecuteNonQuery();
                            cmd.CommandText = "Delete From [Plan] Where PlanID=" + ((PatrolPlan)Plans[lvi.Index]).PlanID;
                            cmd.ExecuteNonQuery();
                            cmd.CommandText = "Delete From PlanInspecterList Where PlanID=" + ((PatrolPlan)Plans[lvi.Index]).PlanID;
                            cmd.ExecuteNonQuery();
                            cmd.CommandText = "Delete From PlanDetails Where PlanID=" + ((PatrolPlan)Plans[lvi.Index]).PlanID;
                            cmd.ExecuteNonQuery();
                        }
                        // Removes the entry from Plans before the list item, while lvi.Index still
                        // refers to it.
                        Plans.Remove(Plans[lvi.Index]);
                        listViewEx5.Items.Remove(lvi);
                    }
                }
            }
        }

        /// <summary>
        /// Builds group nodes in advTree2 for the plans in Plans from the spots of the route
        /// selected in advTree1. It returns early in five cases: no Plan right, no route selected
        /// (silently), an empty advTree3, special-day mode without calendar days, or by-turn
        /// inspector mode without inspectors.
        /// </summary>
        private void buttonX26_Click_1(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.Plan)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (advTree1.SelectedNodes.Count <= 0)
            { return; }

            if (advTree3.Nodes.Count <= 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoSpot", "Please insert at least a spot into the current patrol route"), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (checkBoxX5.Checked && stanyDateSelector1.SelectedDays.Length <= 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoGivinDay", "To plan the special patrol day, Please select at least one day on the calendar."), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (checkBoxX6.Checked && listViewEx4.Items.Count <= 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoInspector", "The inspector mode is By Turn, you have to add at least one inspector to the inspector list. Otherwise, please plan in by device mode."), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataAdapter da = new OleDbDataAdapter();
            DataTable dtbl = new DataTable();
            List<Int32> PID = new List<Int32>();
            List<string> PName = new List<string>();
            List<Int32> wDay = new List<Int32>();
            // wDay collects the day numbers given to the plans. It stays empty when neither day
            // check box is set.
            wDay.Clear();
            // With checkBoxX4 set, the list is the WeekDay values flagged as work days in
            // WorkDayList.
            if (checkBoxX4.Checked)
            {
                cmd.CommandText = "Select * from WorkDayList Where isWorkDay=1";
                cmd.Connection = cnn;
                OleDbDataReader dr = cmd.ExecuteReader();
                wDay.Clear();
                while (dr.Read())
                {
                    wDay.Add(Convert.ToInt32(dr["WeekDay"].ToString()));
                }
                dr.Close();
                dr.Dispose();
            }
            // checkBoxX5 clears whatever checkBoxX4 loaded, so it wins when both are checked. It
            // stores day-of-month numbers; for example, selecting the 3rd and 17th of a month
            // gives {3, 17}.
            if (checkBoxX5.Checked)
            {
                DateTime[] gDays = stanyDateSelector1.SelectedDays;
                wDay.Clear();
                for (int y = 0; y < gDays.Length; y++)
                {
                    wDay.Add(gDays[y].Day);
                }
            }
            // A query failure is only reported. The method carries on with an empty table, so
            // groups are still created but with no spot rows.
            try
            {
                // Spots come back in the route's Orders sequence. Because of the left join against
                // non-removed cards, a route position whose card is removed still yields a row,
                // with empty Name, ID and CardID.
                cmd.CommandText = "SELECT Spots.ID, Spots.CardID, Spots.Name FROM RouteSetting " +
                    "LEFT OUTER JOIN (SELECT ID, CardID, Name FROM Cards WHERE (Removed = 0)) AS Spots " +
                    "ON RouteSetting.LocusID = Spots.ID WHERE RouteSetting.RouteID = ? ORDER BY RouteSetting.Orders";
                // SelectedNode.Name must parse as an integer route ID; otherwise Convert throws
                // inside the try.
                cmd.Parameters.AddWithValue("@RouteID", Convert.ToInt32(advTree1.SelectedNode.Name));
                cmd.Connection = cnn;
                da.SelectCommand = cmd;
                da.Fill(dtbl);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Stop); }
            PatrolPlan fPlan;
            Node aNode;

            Cell cCell;
            ColumnHeader cLH;
            // In by-turn mode, PID and PName hold the inspector IDs (parsed from each item's Name)
            // and names in list order, at matching positions.
            if (checkBoxX6.Checked)
            {
                foreach (ListViewItem lvi in listViewEx4.Items)
                {
                    PID.Add(Convert.ToInt32(lvi.Name));
                    PName.Add(lvi.Text);
                }
            }
            // A plan whose GrpName already has a node in advTree2 is skipped. Clicking again
            // therefore adds only new groups and leaves existing rows and edits alone.
            for (int j = 0; j < Plans.Count; j++)
            {
                fPlan = (PatrolPlan)Plans[j];
                Node thitNode = advTree2.FindNodeByText(fPlan.GrpName);
                if (thitNode == null)
                {
                    // The group node defines eight columns for its children, and the Inspector,
                    // SpotID and PatrolManID columns are hidden.
                    thitNode = new Node();
                    cLH = new ColumnHeader(cStr.GetStr(mName, "Spot", "Spot"));
                    cLH.Width.Absolute = 120;
                    thitNode.NodesColumns.Add(cLH);
                    cLH = new ColumnHeader(cStr.GetStr(mName, "SpotCard", "Spot Card"));
                    cLH.Width.Absolute = 60;
                    thitNode.NodesColumns.Add(cLH);
                    cLH = new ColumnHeader(cStr.GetStr(mName, "FromTime", "From Time"));
                    cLH.Width.Absolute = 80;
                    thitNode.NodesColumns.Add(cLH);
                    cLH = new ColumnHeader(cStr.GetStr(mName, "ToTime", "To Time"));
                    cLH.Width.Absolute = 80;
                    thitNode.NodesColumns.Add(cLH);
                    cLH = new ColumnHeader(cStr.GetStr(mName, "NextDay", "Next Day"));
                    cLH.Width.Absolute = 70;
                    thitNode.NodesColumns.Add(cLH);
                    cLH = new ColumnHeader(cStr.GetStr(mName, "Inspector", "Inspector"));
                    cLH.Width.Absolute = 100;
                    cLH.Visible = false;
                    thitNode.NodesColumns.Add(cLH);
                    cLH = new ColumnHeader("SpotID");
                    cLH.Width.Absolute = 100;
                    cLH.Visible = false;
                    thitNode.NodesColumns.Add(cLH);
                    cLH = new ColumnHeader("PatrolManID");
                    cLH.Width.Absolute = 60;
                    cLH.Visible = false;
                    thitNode.NodesColumns.Add(cLH);
                    thitNode.Text = fPlan.GrpName;
                    thitNode.Name = fPlan.GrpName;
                    // New plans get an extra cell showing image 1 of the tree's image list.
                    if (fPlan.NewPlan)
                    {
                        cCell = new Cell();
                        cCell.Images.ImageIndex = 1;
                        thitNode.Cells.Add(cCell);
                    }
                    // Tag "1" identifies a group node; advTree2_NodeClick uses it to tell groups
                    // from spot rows.
                    thitNode.Tag = "1";
                    // InspectorType is 1 for by-turn mode and 0 otherwise. Every plan added in
                    // this call receives the same PID and wDay list objects, not copies.
                    fPlan.InspectorType = checkBoxX6.Checked ? 1 : 0;
                    fPlan.Inspectors = PID;
                    fPlan.DayList = wDay;
                    // Adds one child per spot row: Cells[1] is the card, and Cells[2] and [3] are
                    // the from/to times copied from the plan. Cells[4] is a disabled next-day
                    // check, shown only when NextDay is set, Cells[5] is the inspector and
                    // Cells[6] is "Auto". advTree2_NodeClick reads Cells[2] to [5] by these
                    // positions.
                    foreach (DataRow dr in dtbl.Rows)
                    {
                        aNode = new Node();
                        aNode.Text = dr["Name"].ToString();
                        aNode.Name = dr["ID"].ToString();
                        cCell = new Cell(dr["CardID"].ToString());
                        aNode.Cells.Add(cCell);
                        cCell = new Cell(fPlan.FromTime);
                        aNode.Cells.Add(cCell);
                        cCell = new Cell(fPlan.ToTime);
                        aNode.Cells.Add(cCell);
                        cCell = new Cell();
                        cCell.EditorType = eCellEditorType.Default;
                        cCell.CheckBoxVisible = fPlan.NextDay;
                        cCell.Checked = fPlan.NextDay;
                        cCell.Enabled = false;
                        aNode.Cells.Add(cCell);
                        cCell = new Cell();
                        // Inspectors rotate by plan index, not by spot. With 3 plans and 2
                        // inspectors, plans 0, 1 and 2 get inspectors 0, 1 and 0, and all spots of
                        // one plan share the same inspector. The cell Tag holds the inspector ID,
                        // or 0 when there is none.
                        if (PID.Count > 0 && checkBoxX6.Checked)
                        {
                            cCell.Tag = PID[j % PID.Count];
                            cCell.Text = PName[j % PName.Count];
                        }
                        else
                        {
                            cCell.Tag = 0;
                        }
                        aNode.Cells.Add(cCell);
                        aNode.Cells.Add(new Cell("Auto"));
                        thitNode.Nodes.Add(aNode);
                        thitNode.Expand();
                    }
                    advTree2.Nodes.Add(thitNode);
                }
            }
            cmd.Dispose();
            dtbl.Dispose();
            da.Dispose();
            // buttonX27 is enabled only while advTree2 has at least one group node.
            buttonX27.Enabled = advTree2.Nodes.Count > 0;

        }

        /// <summary>
        /// Hides the four overlay editors and clears Edit, the flag that decides whether a row
        /// written back by advTree2_NodeClick gets Tag "2".
        /// </summary>
        private void HideEditor()
        {
            dt1.Visible = false;
            dt2.Visible = false;
            cx.Visible = false;
            cb.Visible = false;
            Edit = false;
        }

        /// <summary>
        /// Moves the in-place editors between rows of advTree2. PreNode is the row the editors
        /// currently sit over, and its values are copied back before the editors move away or hide.
        /// </summary>
        private void advTree2_NodeClick(object sender, TreeNodeMouseEventArgs e)
        {
            if (advTree2.SelectedNode == null) { return; }
            // Convert.ToInt16 on the Tag gives 1 only for group nodes; spot rows carry null (read
            // as 0) or "2" after an edit. Clicking a group copies the editors back into the
            // pending row only when Edit is set, then hides the editors.
            if (Convert.ToInt16(advTree2.SelectedNode.Tag) == 1)
            {
                if (PreNode != null)
                {
                    if (Edit)
                    {
                        PreNode.Cells[2].Text = dt1.Value.ToLongTimeString();
                        PreNode.Cells[3].Text = dt2.Value.ToLongTimeString();
                        PreNode.Cells[4].Checked = cx.Checked;
                        PreNode.Cells[5].Text = cb.Text;
                        PreNode.Tag = "2";
                    }
                    Edit = false;
                    PreNode = null;
                }
                else
                {
                    PreNode = null;
                }
                HideEditor();
                return;
            }

            if (Convert.ToInt16(advTree2.SelectedNode.Tag) != 1)
            {
                if (PreNode == null)
                {
                    // bCanEdit is false while the editors are loaded from the row and is set to
                    // true once they are placed.
                    bCanEdit = false;
                    // Each editor is sized to its cell's bounds and offset a few pixels up and
                    // left. Once advTree2 is its parent, these coordinates are relative to the
                    // tree.
                    Rectangle r = e.Node.Cells[2].Bounds;
                    // Convert.ToDateTime parses the cell text, so Cells[2] and [3] must hold a
                    // parseable time. For example, "08:00:00" becomes today at 08:00.
                    dt1.Value = Convert.ToDateTime(e.Node.Cells[2].Text);
                    dt1.Top = r.Top - 4;
                    dt1.Left = r.Left - 2;
                    dt1.Width = r.Width;
                    dt1.Height = r.Height;
                    dt1.BringToFront();
                    dt1.Parent = advTree2;
                    dt1.Visible = true;
                    r = e.Node.Cells[3].Bounds;
                    dt2.Value = Convert.ToDateTime(e.Node.Cells[3].Text);
                    dt2.Top = r.Top - 4;
                    dt2.Left = r.Left - 2;
                    dt2.Width = r.Width;
                    dt2.Height = r.Height;
                    dt2.BringToFront();
                    dt2.Parent = advTree2;
                    dt2.Visible = true;
                    r = e.Node.Cells[4].Bounds;
                    cx.Checked = e.Node.Cells[4].Checked;
                    cx.Top = r.Top;
                    cx.Left = r.Left - 4;
                    cx.Width = r.Width;
                    cx.Height = r.Height;
                    cx.BringToFront();
                    cx.Parent = advTree2;
                    // The next-day box shows only when that row's cell displays a check box, which
                    // for rows built by buttonX26_Click_1 means the plan had NextDay set.
                    cx.Visible = e.Node.Cells[4].CheckBoxVisible;
                    r = e.Node.Cells[5].Bounds;
                    cb.Text = e.Node.Cells[5].Text;
                    cb.Top = r.Top - 4;
                    cb.Left = r.Left - 2;
                    cb.Width = r.Width;
                    cb.Height = r.Height;
                    cb.BringToFront();
                    cb.Parent = advTree2;
                    PreNode = advTree2.SelectedNode;
                    bCanEdit = true;
                }
                else
                {
                    // Unlike the group branch, the previous row's cells are overwritten even when
                    // Edit is false; only the "2" tag depends on Edit. Times are written with
                    // ToLongTimeString, so the text follows the current culture's long time
                    // format.
                    PreNode.Cells[2].Text = dt1.Value.ToLongTimeString();
                    PreNode.Cells[3].Text = dt2.Value.ToLongTimeString();
                    PreNode.Cells[4].Checked = cx.Checked;
                    PreNode.Cells[5].Text = cb.Text;
                    if (Edit)
                    {
                        PreNode.Tag = "2";
                    }
                    Edit = false;
                    bCanEdit = false;
                    // The rest repeats the first-click placement, this time for the newly clicked
                    // row.
                    Rectangle r = e.Node.Cells[2].Bounds;
                    dt1.Value = Convert.ToDateTime(e.Node.Cells[2].Text);
                    dt1.Top = r.Top - 4;
                    dt1.Left = r.Left - 2;
                    dt1.Width = r.Width;
                    dt1.Height = r.Height;
                    dt1.BringToFront();
                    dt1.Parent = advTree2;
                    dt1.Visible = true;
                    r = e.Node.Cells[3].Bounds;
                    dt2.Value = Convert.ToDateTime(e.Node.Cells[3].Text);
                    dt2.Top = r.Top - 4;
                    dt2.Left = r.Left - 2;
                    dt2.Width = r.Width;
                    dt2.Height = r.Height;
                    dt2.BringToFront();
                    dt2.Parent = advTree2;
                    dt2.Visible = true;
                    r = e.Node.Cells[4].Bounds;
                    cx.Checked = e.Node.Cells[4].Checked;
                    cx.Top = r.Top;
                    cx.Left = r.Left - 4;
                    cx.Width = r.Width;
                    cx.Height = r.Height;
                    cx.BringToFront();
                    cx.Parent = advTree2;
                    cx.Visible = e.Node.Cells[4].CheckBoxVisible;
                    r = e.Node.Cells[5].Bounds;
                    cb.Text = e.Node.Cells[5].Text;
                    cb.Top = r.Top - 4;
                    cb.Left = r.Left - 2;
                    cb.Width = r.Width;
                    cb.Height = r.Height;
                    cb.BringToFront();
                    cb.Parent = advTree2;
                    PreNode = advTree2.SelectedNode;
                    bCanEdit = true;
                }
            }
        }

        #region Commons
        /// <summary>
        /// Clears both labels and resets iii to 0 when the drop-down closes.
        /// </summary>
        private void textBoxDropDown2_PopupClose(object sender, EventArgs e)
        {
            label10.Text = "";
            label11.Text = "";
            iii = 0;
        }
        #endregion

        #endregion
    }
}
