/*
 * Drives the plan-settings part of the Routes form: it limits what can be typed into a name combo
 * box and a numeric text box, fills a patrol-team tree from the PatrolTeam and Users tables
 * through the shared OleDb connection, and copies teams or users from that tree into listViewEx4.
 * A red text style on a team node marks a team the current user may not access, and both ways of
 * picking from the tree check that style before adding anything. Time cells of advTree2 rows are
 * edited through the overlay controls dt1, dt2, cx and cb, which move from row to row, with
 * PreNode, Edit and bCanEdit tracking the pending edit between selections. The date pickers and
 * tabs reload plans through LoadPlan, using the selected advTree1 node's Name as the ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using DevComponents.Editors;
using DevComponents.Editors.DateTimeAdv;
using DevComponents.AdvTree;
using System.Data.OleDb;
namespace CardReader
{
    public partial class Routes : Form
    {
                #region 路线默认时间

        private void comboBoxEx6_TextChanged(object sender, EventArgs e)
        {
           
        }
        /// <summary>
        /// Counts the text in GB2312 bytes, where a Chinese character takes two bytes and an ASCII
        /// character one, so the 16-byte limit is 8 Chinese characters or 16 ASCII ones.
        /// </summary>
        private void comboBoxEx6_KeyUp(object sender, KeyEventArgs e)
        {
            
            
            if (System.Text.Encoding.GetEncoding("GB2312").GetByteCount(comboBoxEx6.Text) >= 16)
            {
                e.Handled = true;
            }

        }
        private void comboBoxEx6_TextUpdate(object sender, EventArgs e)
        {
            // Each GB2312 character takes at most two bytes, so more than 16 bytes means more than
            // 8 characters, and Substring(0, 8) always has enough text to cut; for example 10
            // Chinese characters (20 bytes) become 8 (16 bytes).
            if (System.Text.Encoding.GetEncoding("GB2312").GetByteCount(comboBoxEx6.Text) > 16)
            {
                comboBoxEx6.Text = comboBoxEx6.Text.Substring(0, 8);
            }
        }
        private void textBoxX4_TextChanged(object sender, EventArgs e)
        {
            // Accepts an optional minus sign, digits and an optional fraction, such as "-12" or
            // "3.5".
            System.Text.RegularExpressions.Regex vRegex = new System.Text.RegularExpressions.Regex(@"^(-?\d+)(\.\d+)?$");
            string ks = textBoxX4.Text;
            // A trailing dot gets a "0" appended for the test only, so a half-typed "12." passes
            // instead of being cut back.
            if (ks.EndsWith("."))
            {
                ks += "0";
            }
            if (!vRegex.IsMatch(ks)) 
            {
                // On a mismatch the text is replaced by the first numeric run; for "12a", \d*
                // gives back one digit so \d+ can match, and the result is "12". A lone "-" has no
                // digit to match and is left alone, so a negative number can still be typed.
                vRegex = new System.Text.RegularExpressions.Regex(@"(-?\d*)\.?\d+");
                if (vRegex.IsMatch(ks))
                {
                    // The match runs on the box's own text, not on ks; setting Text raises this
                    // handler again, and the new text then passes the first pattern.
                    textBoxX4.Text = vRegex.Match(textBoxX4.Text).Value;
                }
            }
        }
        private void textBoxX4_Validating(object sender, CancelEventArgs e)
        {
            // Nothing is checked when no row is being edited (OldItemIndex below zero).
            if (OldItemIndex < 0)
                return;
            if (textBoxX4.Text.Trim().Length == 0)
            {
                textBoxX4.Text = "0";
            }
            double d1, d2, d3,d;
            // If parsing fails, d stays 0.
            double.TryParse(textBoxX4.Text.Trim(), out d);
            // Clamps to 999999999.9999 at the top and -99999999.9999 at the bottom before
            // rounding.
            if (d > 999999999.9999)
            {
                textBoxX4.Text = "999999999.9999";
                d = 999999999.9999;
            }
            else if(d<-99999999.9999)
            {
                textBoxX4.Text = "-99999999.9999";
                d = -99999999.9999;
            }
            // Rounds to four places, so "3.141592" is written back as "3.1416".
            string ks = Math.Round(d, 4).ToString();
            textBoxX4.Text = ks;
            // OldItemIndex picks the listViewEx2 row under edit. d1, d2 and d3 hold rows 0, 1 and
            // 2, and the row under edit is read from the text box instead of the list.
            switch (OldItemIndex)
            {
                case 0:
                    d1 = Convert.ToDouble(textBoxX4.Text);
                    d2 = Convert.ToDouble(listViewEx2.Items[1].SubItems[1].Text);
                    d3 = Convert.ToDouble(listViewEx2.Items[2].SubItems[1].Text);
                    if (d1 < d2)
                        return;
                    if (d1 < d3)
                        return;
                    break;
                case 1:
                    d1 = Convert.ToDouble(listViewEx2.Items[0].SubItems[1].Text);
                    d2 = Convert.ToDouble(textBoxX4.Text);
                    d3 = Convert.ToDouble(listViewEx2.Items[2].SubItems[1].Text);
                    if (d1 < d2)
                        return;
                    if (d1 < d3)
                        return;
                    if (d3 < d2)
                        return;
                    break;
                case 2:
                    d1 = Convert.ToDouble(listViewEx2.Items[0].SubItems[1].Text);
                    d2 = Convert.ToDouble(listViewEx2.Items[1].SubItems[1].Text);
                    d3 = Convert.ToDouble(textBoxX4.Text);

                    if (d1 < d2)
                        return;
                    if (d1 < d3)
                        return;
                    break;
            }
        }

        #endregion

        #region 检查点管理

        #region 读取

        /// <summary>
        /// Rebuilds the team tree each time, before the drop-down opens.
        /// </summary>
        private void buttonX22_Click(object sender, EventArgs e)
        {
            LoadPatrolTeam();
            textBoxDropDown3.ShowDropDown();
        }

        /// <summary>
        /// Builds advTree4 from scratch. It adds a root named "0", nests teams under it by
        /// ParentID, and then hangs each user under the node whose Name equals the user's TeamID.
        /// </summary>
        private void LoadPatrolTeam()
        {
            string qry;
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataAdapter OleDataAdapter1 = new OleDbDataAdapter();
            DataSet DS = new DataSet();
            try
            {
                qry = "Select * from PatrolTeam";
                cmd.CommandText = qry;
                cmd.Connection = cnn;
                OleDataAdapter1.SelectCommand = cmd;
                // Table 0 of DS holds PatrolTeam; the Users query below fills a second table added
                // to the same DataSet.
                OleDataAdapter1.Fill(DS);
                advTree4.Nodes.Clear();
                Node RN = new Node();
                RN.Name = "0";
                RN.Text = cStr.GetStr("Global","RouteRoot", "Root");
                RN.ImageIndex = 0;
                advTree4.Nodes.Add(RN);
                qry = "Select * from Users";
                cmd.CommandText = qry;
                OleDataAdapter1.SelectCommand = cmd;
                OleDataAdapter1.Fill( DS.Tables.Add());
                BindIndex = 1;
                BindPatrolTeamTreeData(0, RN, DS.Tables[0],DS.Tables[1]);
                // Leaves out removed users and users with UserID 0 or 1.
                DataRow[] rows = DS.Tables[1].Select("Removed=0 And UserID>1");
             
                foreach (DataRow row in rows)
                {
                    RN = new Node();
                    // Users get an integer Tag of 1 and team nodes get the string "0"; both are
                    // compared through ToString elsewhere.
                    RN.Tag = 1;
                    RN.Text = row["UserName"].ToString();
                    // A trailing space is added to the user ID, so user 5 is named "5 " and cannot
                    // be found by FindNodeByName("5"), which looks up team 5.
                    RN.Name = row["UserID"].ToString()+" ";
                    RN.ImageIndex = 1;
                    advTree4.FindNodeByName(row["TeamID"].ToString()).Nodes.Add(RN);
                   
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The catch does not rethrow, so these disposals run after both success and failure.
            cmd.Dispose();
            DS.Dispose();
            OleDataAdapter1.Dispose();
        }

        /// <summary>
        /// Adds the teams whose ParentID matches under ParentNod. A team that has children of its
        /// own is passed to BindTreeData to fill in the deeper levels.
        /// </summary>
        void BindPatrolTeamTreeData(int ParentID, Node ParentNod, DataTable dt,DataTable UserData)
        {

            DataRow[] rows = dt.Select("ParentID=" + ParentID);
            // One red style object is shared by every denied node; the pick handlers test
            // TextColor == Red to refuse a team.
            DevComponents.DotNetBar.ElementStyle ES = new DevComponents.DotNetBar.ElementStyle();
            ES.TextColor = System.Drawing.Color.Red;
            foreach (DataRow row in rows)
            {
                Node nod = new Node();
                nod.Name = row["TeamID"].ToString();
                nod.Text = row["TeamName"].ToString();
                nod.Tag = "0";
                nod.ImageIndex=0;
                // A team is denied when its ID text is not found in TeamPermit, unless the user
                // has UserID 1 or GroupID 1.
                if (UserInfo.TeamPermit.IndexOf(row["TeamID"].ToString()) < 0 && UserInfo.UserID!=1 && UserInfo.GroupID!=1)
                {
                    nod.Style = ES;
                }
                ParentNod.Nodes.Add(nod);
                ParentNod.Expand();
                if (dt.Select("ParentID=" + nod.Name).Length > 0)
                {
                    BindTreeData(System.Convert.ToInt32(nod.Name), nod, dt);
                }
            }

        }

        /// <summary>
        /// Loads one level on demand. It only runs when the team node exists and has no children,
        /// or only a single child with an empty Name. That child is replaced by the team's direct
        /// sub-teams, each given a "Loading" child so it can be expanded.
        /// </summary>
        void LoadPatrolTeam(int TeamID)
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataAdapter OleDataAdapter1 = new OleDbDataAdapter();
            DataSet DS = new DataSet();

            if (advTree4.FindNodeByName(TeamID.ToString()) != null)
            {
                if (advTree4.FindNodeByName(TeamID.ToString()).Nodes.Count == 0 || (advTree4.FindNodeByName(TeamID.ToString()).Nodes.Count==1 && advTree4.FindNodeByName(TeamID.ToString()).Nodes[0].Name==""))
                {
                    advTree4.FindNodeByName(TeamID.ToString()).Nodes.Clear();

                    try
                    {
                        // TeamID is an int, so the query text is built from a number only.
                        cmd.CommandText = "Select * from PatrolTeam Where ParentID=" + TeamID;
                        cmd.Connection = cnn;
                        OleDataAdapter1.SelectCommand = cmd;
                        OleDataAdapter1.Fill(DS);

                        foreach (DataRow dr in DS.Tables[0].Rows)
                        {
                            Node nod = new Node();
                            nod.Name = dr["TeamID"].ToString();
                            nod.Text = dr["TeamName"].ToString();
                           
                            Node nd = new Node();
                            nd.Text = cStr.GetStr(mName, "Loading", "Loading");
                            nod.Nodes.Add(nd);
                            advTree4.FindNodeByName(TeamID.ToString()).Nodes.Add(nod);
                        }

                    }
                    catch (Exception err)
                    {
                        MessageBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            DS.Dispose();
            OleDataAdapter1.Dispose();
            cmd.Dispose();
           
           
        }

        void LoadPatrolTeamAndInspector() 
        {
           }

        /// <summary>
        /// Does nothing for the root. A team node (Tag "0") adds all its direct child nodes to
        /// listViewEx4, and a user node adds itself. Both are refused when the team, or the user's
        /// parent team, carries the red denied style.
        /// </summary>
        private void advTree4_NodeDoubleClick(object sender, TreeNodeMouseEventArgs e)
        {
            if (e.Node.Name == "0")
            {
                return;
            }
            if (e.Node.Tag.ToString() == "0")
            {
                if (e.Node.Style != null)
                {
                    if (e.Node.Style.TextColor == System.Drawing.Color.Red)
                    {
                        textBoxDropDown3.CloseDropDown();
                        MessageBox.Show(cStr.GetStr("Global", "NoTeamRight", "Sorry, You have insufficient jurisdiciton to access this patrol team."), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }
                // Every direct child is copied as it is, with no check on Tag or on items already
                // in the list.
                foreach (Node nd in e.Node.Nodes)
                {
                    ListViewItem lxp = new ListViewItem();
                    lxp.Text = nd.Text;
                    lxp.Name = nd.Name;
                    listViewEx4.Items.Add(lxp);
                }
                textBoxDropDown3.CloseDropDown();
                return;
            }
            if (e.Node.Parent != null)
            {
                if (e.Node.Parent.Style != null)
                {
                    if (e.Node.Parent.Style.TextColor == System.Drawing.Color.Red)
                    {
                        textBoxDropDown3.CloseDropDown();
                        MessageBox.Show(cStr.GetStr("Global", "NoTeamRight", "Sorry, You have insufficient jurisdiciton to access this patrol team."), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }
            }
            
            ListViewItem lx = new ListViewItem();
            lx.Text = e.Node.Text;
            lx.Name = e.Node.Name;
            listViewEx4.Items.Add(lx);
            textBoxDropDown3.CloseDropDown();
        }

        /// <summary>
        /// Button version of the double-click pick. For a team it adds only child users (Tag "1")
        /// whose text is not already in listViewEx4, so duplicates are judged by the shown name,
        /// not by the node Name.
        /// </summary>
        private void buttonX46_Click(object sender, EventArgs e)
        {
            if (advTree4.SelectedNodes.Count <= 0)
            {
                return;
            }
            if (advTree4.SelectedNode.Name == "0")
            {
                return;
            }
            Node nod = advTree4.SelectedNode;
            if (nod.Tag.ToString() == "0")
            {
                if (nod.Style != null)
                {
                    if (nod.Style.TextColor == System.Drawing.Color.Red)
                    {
                        textBoxDropDown3.CloseDropDown();
                        MessageBox.Show(cStr.GetStr("Global", "NoTeamRight", "Sorry, You have insufficient jurisdiciton to access this patrol team."), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }
                foreach (Node nd in nod.Nodes)
                {
                    if (nd.Tag.ToString() == "1")
                    {
                        if (listViewEx4.FindItemWithText(nd.Text) == null)
                        {
                            ListViewItem lxp = new ListViewItem();
                            lxp.Text = nd.Text;
                            lxp.Name = nd.Name;
                            listViewEx4.Items.Add(lxp);
                        }
                    }
                }
                textBoxDropDown3.CloseDropDown();
                return;
            }
            if (nod.Parent != null)
            {
                if (nod.Parent.Style != null)
                {
                    if (nod.Parent.Style.TextColor == System.Drawing.Color.Red)
                    {
                        textBoxDropDown3.CloseDropDown();
                        MessageBox.Show(cStr.GetStr("Global", "NoTeamRight", "Sorry, You have insufficient jurisdiciton to access this patrol team."), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }
            }
            // For a single user the drop-down closes only when the user was actually added.
            if (listViewEx4.FindItemWithText(nod.Text) == null)
            {
                ListViewItem lxp = new ListViewItem();
                lxp.Text = nod.Text;
                lxp.Name = nod.Name;
                listViewEx4.Items.Add(lxp);
                textBoxDropDown3.CloseDropDown();
            }
        }

        /// <summary>
        /// Before the selection moves while an edit is open, it checks the overlay times. If the
        /// end is not after the start, dt1 and dt2 go back to EditDT1 and EditDT2. For example,
        /// 22:00 to 06:00 is refused, but with cx checked the end moves to the next day and gives a
        /// valid 8 hours.
        /// </summary>
        private void advTree2_BeforeNodeSelect(object sender, AdvTreeNodeCancelEventArgs e)
        {
            if (bCanEdit)
            {
                if (PreNode != null)
                {
                    if (UserInfo.UserRight.Plan)
                    {
                        DateTime dt1 = new DateTime(this.dt1.Value.Year, this.dt1.Value.Month, this.dt1.Value.Day, this.dt1.Value.Hour, this.dt1.Value.Minute, this.dt1.Value.Second);
                        // The end time is put on dt1's date so that only the time of day and the
                        // cx next-day flag decide the order.
                        DateTime dt2 = new DateTime(this.dt1.Value.Year, this.dt1.Value.Month, this.dt1.Value.Day, this.dt2.Value.Hour, this.dt2.Value.Minute, this.dt2.Value.Second);
                        if (cx.Checked)
                        {
                            dt2 = dt2.AddDays(1);
                        }
                        if (dt2.Subtract(dt1).TotalSeconds <= 0)
                        {
                            this.dt1.Value = EditDT1;
                            this.dt2.Value = EditDT2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the overlay editor between advTree2 rows. Rows tagged 1 get no editor: choosing
        /// one saves any pending edit into PreNode and hides the editor. Any other row first saves
        /// PreNode, if there is one, and then gets dt1, dt2, cx and cb placed over its cells 2 to
        /// 5.
        /// </summary>
        private void advTree2_AfterNodeSelect(object sender, AdvTreeNodeEventArgs e)
        {
            if (advTree2.SelectedNode == null)
                return;
            if (UserInfo.UserRight.Plan == false)
                return;

            if (Convert.ToInt16(advTree2.SelectedNode.Tag) == 1)
            {
                if (PreNode != null)
                {
                    if (Edit)
                    {
                        // Both times are set on a fixed day so only time of day counts; with start
                        // 08:00, end 07:00 and cx checked, the end becomes 07:00 the next day, 23
                        // hours later, and is saved.
                        DateTime dt1 = new DateTime(2000, 1, 1, this.dt1.Value.Hour, this.dt1.Value.Minute, this.dt1.Value.Second);
                        DateTime dt2 = new DateTime(2000, 1, 1, this.dt2.Value.Hour, this.dt2.Value.Minute, this.dt2.Value.Second);
                        if (cx.Checked)
                        {
                            dt2 = dt2.AddDays(1);
                        }
                        if (dt2.Subtract(dt1).TotalSeconds > 0)
                        {
                            PreNode.Cells[2].Text = this.dt1.Value.ToLongTimeString();
                            PreNode.Cells[3].Text = this.dt2.Value.ToLongTimeString();
                            PreNode.Cells[4].Checked = cx.Checked;
                            PreNode.Cells[5].Text = cb.Text;
                        }
                        // Tag "2" is set on PreNode whenever Edit is true, even if the times were
                        // not saved because the range was invalid.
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
            }
            else
            {
                if (Convert.ToInt16(advTree2.SelectedNode.Tag) != 1)
                {
                    if (PreNode == null)
                    {
                        // bCanEdit stays false while the controls are repositioned, so
                        // BeforeNodeSelect skips its range check until PreNode points at the new
                        // row.
                        bCanEdit = false;
                       
                        Rectangle rect = e.Node.Cells[2].Bounds;
                        // MinDate is cleared before Value is set so that an earlier time from the
                        // cell is not rejected; afterwards it is pinned to that value.
                        dt1.MinDate = DateTime.MinValue;
                        dt1.Value = Convert.ToDateTime(e.Node.Cells[2].Text);
                        dt1.MinDate = dt1.Value;
                        dt1.Top = rect.Top - 4;
                        dt1.Left = rect.Left - 2;
                        dt1.Width = rect.Width;
                        dt1.Height = rect.Height;
                        dt1.BringToFront();
                        dt1.Parent = advTree2;
                        dt1.Visible = true;

                        rect = e.Node.Cells[3].Bounds;
                        dt2.Value = Convert.ToDateTime(e.Node.Cells[3].Text);
                        dt2.Top = rect.Top - 4;
                        dt2.Left = rect.Left - 2;
                        dt2.Width = rect.Width;
                        dt2.Height = rect.Height;
                        dt2.BringToFront();
                        dt2.Parent = advTree2;
                        dt2.Visible = true;

                        rect = e.Node.Cells[4].Bounds;
                        // Cell 4 marks an end time on the next day, so dt2 is moved forward a day
                        // to lie after dt1.
                        cx.Checked = e.Node.Cells[4].Checked;
                        if (cx.Checked)
                        {
                            dt2.Value = dt2.Value.AddDays(1);
                        }
                        cx.Top = rect.Top;
                        cx.Left = rect.Left-4;
                        cx.Width = rect.Width;
                        cx.Height = rect.Height;
                        cx.BringToFront();
                        cx.Parent = advTree2;
                        // The next-day checkbox is shown only where the row's cell shows one.
                        cx.Visible = e.Node.Cells[4].CheckBoxVisible;

                        rect = e.Node.Cells[5].Bounds;
                        cb.Text = e.Node.Cells[5].Text;
                        cb.Top = rect.Top - 4;
                        cb.Left = rect.Left - 2;
                        cb.Width = rect.Width;
                        cb.Height = rect.Height;
                        cb.BringToFront();
                        cb.Parent = advTree2;
                        
                        PreNode = advTree2.SelectedNode;
                        bCanEdit = true;
                    }
                    else
                    {
                        // Saves the previous row's edits before the overlay moves. The times are
                        // written back when the range is valid, and Tag "2" is set only when Edit
                        // is true.
                        DateTime dt1 = new DateTime(2000, 1, 1, this.dt1.Value.Hour, this.dt1.Value.Minute, this.dt1.Value.Second);
                        DateTime dt2 = new DateTime(2000, 1, 1, this.dt2.Value.Hour, this.dt2.Value.Minute, this.dt2.Value.Second);
                        if (cx.Checked)
                        {
                            dt2 = dt2.AddDays(1);
                        }
                        if (dt2.Subtract(dt1).TotalSeconds > 0)
                        {
                            PreNode.Cells[2].Text = this.dt1.Value.ToLongTimeString();
                            PreNode.Cells[3].Text = this.dt2.Value.ToLongTimeString();
                            PreNode.Cells[4].Checked = cx.Checked;
                            PreNode.Cells[5].Text = cb.Text;
                        }
                        if (Edit)
                        {
                            PreNode.Tag = "2";
                        }
                        Edit = false;
                        bCanEdit = false;

                        Rectangle rect = e.Node.Cells[2].Bounds;
                        // Unlike the first-row branch, MinDate is left at its minimum here after
                        // the value is loaded.
                        this.dt1.MinDate = DateTime.MinValue;
                        this.dt1.Value = Convert.ToDateTime(e.Node.Cells[2].Text);
                        this.dt1.Top = rect.Top - 4;
                        this.dt1.Left = rect.Left - 2;
                        this.dt1.Width = rect.Width;
                        this.dt1.Height = rect.Height;
                        this.dt1.BringToFront();
                        this.dt1.Parent = advTree2;
                        this.dt1.Visible = true;

                        rect = e.Node.Cells[3].Bounds;
                        this.dt2.Value = Convert.ToDateTime(e.Node.Cells[3].Text);
                        this.dt2.Top = rect.Top - 4;
                        this.dt2.Left = rect.Left - 2;
                        this.dt2.Width = rect.Width;
                        this.dt2.Height = rect.Height;
                        this.dt2.BringToFront();
                        this.dt2.Parent = advTree2;
                        this.dt2.Visible = true;

                        rect = e.Node.Cells[4].Bounds;
                        cx.Checked = e.Node.Cells[4].Checked;
                        if (cx.Checked)
                        {
                            this.dt2.Value = this.dt2.Value.AddDays(1);
                        }
                        cx.Top = rect.Top;
                        cx.Left = rect.Left - 4;
                        cx.Width = rect.Width;
                        cx.Height = rect.Height;
                        cx.BringToFront();
                        cx.Parent = advTree2;

                        cx.Visible = e.Node.Cells[4].CheckBoxVisible;

                        rect = e.Node.Cells[5].Bounds;
                        cb.Text = e.Node.Cells[5].Text;
                        cb.Top = rect.Top - 4;
                        cb.Left = rect.Left - 2;
                        cb.Width = rect.Width;
                        cb.Height = rect.Height;
                        cb.BringToFront();
                        cb.Parent = advTree2;

                        PreNode = advTree2.SelectedNode;
                        bCanEdit = true;
                    }
                }
            }
        }

        private void buttonX47_Click(object sender, EventArgs e)
        {
            textBoxDropDown3.CloseDropDown();
        }

        /// <summary>
        /// Removes every selected entry from listViewEx4.
        /// </summary>
        private void buttonX23_Click(object sender, EventArgs e)
        {
            if (listViewEx4.SelectedItems.Count <= 0)
            {
                return;
            }
            foreach (ListViewItem lx in listViewEx4.SelectedItems)
            {
                lx.Remove();
            }
        }

        /// <summary>
        /// Moves the selected entries up one place. Nothing happens if the first selected entry is
        /// already at the top.
        /// </summary>
        private void buttonX24_Click(object sender, EventArgs e)
        {
            if (listViewEx4.SelectedItems.Count <= 0)
            {
                return;
            }
            if (listViewEx4.SelectedItems[0].Index == 0)
            {
                return;
            }
            // Runs from the top down, so a block of selected entries moves as a whole; with
            // entries 2 and 3 selected, 2 swaps with 1, then 3 swaps with the new 2.
            for (int i = 1; i < listViewEx4.Items.Count; i++)
            {
                if (listViewEx4.Items[i].Selected)
                {
                    listViewEx4.Items[i].Selected = false;
                    SwapListItem(listViewEx4.Items[i], listViewEx4.Items[i - 1]);
                    listViewEx4.Items[i - 1].Selected = true;
                }
            }
        }

        /// <summary>
        /// Swaps only Name, Text and Tag; the ListViewItem objects stay where they are, and
        /// sub-items are not exchanged.
        /// </summary>
        void SwapListItem(ListViewItem source, ListViewItem target)
        {
            ListViewItem tmp = new ListViewItem();
            tmp.Name = source.Name;
            tmp.Text = source.Text;
            tmp.Tag = source.Tag;
            source.Name = target.Name;
            source.Text = target.Text;
            source.Tag = target.Tag;
            target.Text = tmp.Text;
            target.Name = tmp.Name;
            target.Tag = tmp.Tag;
        }

        /// <summary>
        /// Mirror of the move-up button. It does nothing when the last entry is selected, and runs
        /// from the bottom up so that adjacent selected entries move down together.
        /// </summary>
        private void buttonX25_Click(object sender, EventArgs e)
        {
            if (listViewEx4.SelectedItems.Count <= 0)
            {
                return;
            }
            if (listViewEx4.Items[listViewEx4.Items.Count - 1].Selected)
            {
                return;
            }
            for (int i = listViewEx4.Items.Count - 2; i >= 0; i--)
            {
                if (listViewEx4.Items[i].Selected)
                {
                    listViewEx4.Items[i].Selected = false;
                    SwapListItem(listViewEx4.Items[i], listViewEx4.Items[i + 1]);
                    listViewEx4.Items[i + 1].Selected = true;
                }
            }
        }
        #endregion

        #endregion

        private void checkBoxX1_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Keeps dt2's date in step with the next-day box: checking moves the end forward one day
        /// and unchecking moves it back, so the range checks elsewhere see the right order.
        /// </summary>
        private void cx_CheckValueChanged(object sender, EventArgs e)
        {
            DateTime dt = new DateTime(dt2.Value.Year, dt2.Value.Month, dt2.Value.Day, dt2.Value.Hour, dt2.Value.Minute, dt2.Value.Second);
            if (cx.Checked)
                dt = dt.AddDays(1);
            else
                dt = dt.AddDays(-1);
            dt2.Value = dt;
        }

        private void dateTimeInput4_ValueChanged(object sender, EventArgs e)
        {
            // The start picker's month sets the view. When kTimeIndex is 0 and the month differs
            // from kTime, the end picker goes to the month's last day (first of next month minus
            // one), so February ends on its last day.
            DateTime dt = new DateTime(dateTimeInput4.Value.Year, dateTimeInput4.Value.Month, 1);
            if (kTimeIndex == 0)
            {
                if ((dt.Year != kTime.Year) || (dt.Month != kTime.Month))
                {
                    // This assignment raises dateTimeInput5_ValueChanged. That handler only syncs
                    // months when kTimeIndex is 1, so here it only reloads.
                    dateTimeInput5.Value = dt.AddMonths(1).AddDays(-1);
                    stanyDateSelector1.Year = dateTimeInput5.Value.Year;
                    stanyDateSelector1.Month = dateTimeInput5.Value.Month;
                }
            }
            // The plan is reloaded only while ld is set, for the advTree1 node whose Name is
            // parsed as the ID.
            if (ld)
            {
                LoadPlan(Convert.ToInt32(advTree1.SelectedNode.Name));
            }
        }

        private void dateTimeInput5_ValueChanged(object sender, EventArgs e)
        {
            // Mirror of the start-picker handler: when kTimeIndex is 1, a month change moves the
            // start picker to the first of that month.
            DateTime dt = new DateTime(dateTimeInput5.Value.Year, dateTimeInput5.Value.Month, 1);
            if (kTimeIndex == 1)
            {
                if ((dt.Year != kTime.Year) || (dt.Month != kTime.Month))
                {
                    dateTimeInput4.Value = dt;
                    stanyDateSelector1.Year = dt.Year;
                    stanyDateSelector1.Month = dt.Month;
                }
            }
            if (ld)
            {
                LoadPlan(Convert.ToInt32(advTree1.SelectedNode.Name));
            }            
        }

        #region 路线预览
        
        private void tabItem3_Click(object sender, EventArgs e)
        {
            // PlanOrRoute records which tab is active: 0 for this one, 2 for the month preview.
            PlanOrRoute = 0;
        }

        private void tabItem4_Click(object sender, EventArgs e)
        {
            PlanOrRoute = 2;
            if (advTree1.SelectedNodes.Count <= 0)
            {
                return;
            }
            // Grid columns are cleared so the preview for the dateTimeInput6 month is built fresh.
            dataGridViewX3.Columns.Clear();
            LoadPlan(Convert.ToInt32(advTree1.SelectedNode.Name), dateTimeInput6.Value.Year, dateTimeInput6.Value.Month);
        }

        /// <summary>
        /// Reloads the preview month for the selected advTree1 node; nothing happens when no node
        /// is selected.
        /// </summary>
        private void dateTimeInput6_ValueChanged(object sender, EventArgs e)
        {
            if (advTree1.SelectedNodes.Count <= 0)
            {
                return;
            }
            LoadPlan(Convert.ToInt32(advTree1.SelectedNode.Name), dateTimeInput6.Value.Year, dateTimeInput6.Value.Month);
        }

        #endregion
    }
}
