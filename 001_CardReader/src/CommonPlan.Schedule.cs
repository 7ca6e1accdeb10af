/*
 * A partial Windows Forms class behind a plan editor. It builds a checkable tree of teams or
 * routes with their users, lets the user search that tree and move the checked people into an
 * inspector list, and builds a list of working-time slots. On save it writes one PlanCollections
 * row, then replaces the plan's inspector, day and time rows in PlanInspectorCollections,
 * PlanDayCollections and PlanTimeCollections. New row IDs come from GetNewID, which returns the
 * column's current maximum plus one. The shared connection cnn and the fields bEdit, SelPlanID and
 * WorkMode tie these steps together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Data.SqlClient;

using DevComponents.AdvTree;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;

namespace CardReader
{
    public partial class CommonPlan : Office2007Form
    {
        /// <summary>
        /// Recursively adds a child node to ParentNod for each row of dt whose ParentID equals
        /// ParentID, then descends into each new node by its own ID. A permitted node also gets its
        /// users from UserData.
        /// </summary>
        private void BindTreeDataEx(int ParentID, Node ParentNod, DataTable dt, DataTable UserData)
        {
            // The ID is concatenated into the filter expression, so ParentID and the Name of each
            // node must be integer strings for the recursive call and its int.Parse to work.
            DataRow[] dr = dt.Select("ParentID=" + ParentID);
            Node Nod;

            ElementStyle redCode = new ElementStyle();
            redCode.TextColor = Color.Red;

            bool bCheckEnable = false;
            foreach (DataRow dR in dr)
            {
                Nod = new Node();
                // When BindIndex is 1 the rows are read as teams (TeamID, TeamName); otherwise
                // they are read as routes (RouteID, Name).
                if (BindIndex == 1)
                {
                    Nod.Name = dR["TeamID"].ToString();
                    Nod.Text = dR["TeamName"].ToString();
                    // User 1 and group 1 see every node. Any other user needs the node's ID to
                    // appear as a substring of the TeamPermit text.
                    if (UserInfo.UserID != 1 && UserInfo.GroupID != 1 && UserInfo.TeamPermit.IndexOf(dR["TeamID"].ToString()) < 0)
                    {
                        Nod.Style = redCode;
                        bCheckEnable = false;
                    }
                    else
                    {
                        // Only permitted nodes get a checkbox, so only they can be picked in
                        // GetSelectedNode.
                        Nod.CheckBoxAlignment = eCellPartAlignment.NearCenter;
                        Nod.CheckBoxVisible = true;
                        bCheckEnable = true;
                    }
                }
                else
                {
                    Nod.Name = dR["RouteID"].ToString();
                    Nod.Text = dR["Name"].ToString();
                    if (UserInfo.UserID != 1 && UserInfo.GroupID != 1 && UserInfo.RoutePermit.IndexOf(dR["RouteID"].ToString()) < 0)
                    {
                        Nod.Style = redCode;
                        bCheckEnable = false;
                    }
                    else
                    {
                        Nod.CheckBoxAlignment = eCellPartAlignment.NearCenter;
                        Nod.CheckBoxVisible = true;
                        bCheckEnable = true;
                    }
                }

                ParentNod.Nodes.Add(Nod);
                // Tag "0" marks a group node, as opposed to Tag "1" for user nodes.
                // GetSelectedNode relies on this to expand a checked group into its users.
                Nod.Tag = "0";

                Nod.Style = new ElementStyle();
                Nod.Style.TextColor = Color.Blue;

                // Users are attached before the recursive call below, so a node's members come
                // before its sub-groups among its children.
                if (bCheckEnable)
                {
                    AddMemberToTeamNode(Nod, UserData);
                }

                ParentNod.Expand();

                // Recursion only happens when dt has rows under this node. That check stops the
                // descent at leaves.
                if (dt.Select("ParentID=" + Nod.Name).Length > 0)
                {

                    BindTreeDataEx(int.Parse(Nod.Name), Nod, dt, UserData);

                }

            }

        }

        /// <summary>
        /// Appends a green, checkable child for every row of Users whose TeamID text equals the
        /// node's Name. An empty table adds nothing.
        /// </summary>
        private void AddMemberToTeamNode(Node node, DataTable Users)
        {
            Node TmpNode;
            foreach (DataRow r in Users.Rows)
            {
                if (r["TeamID"].ToString() == node.Name)
                {
                    TmpNode = new Node();
                    TmpNode.Name = r["UserID"].ToString();
                    TmpNode.Text = r["UserName"].ToString();

                    TmpNode.Style = new ElementStyle();
                    TmpNode.Style.TextColor = Color.Green;

                    TmpNode.CheckBoxAlignment = eCellPartAlignment.NearCenter;
                    TmpNode.CheckBoxVisible = true;

                    // Tag "1" marks a user node. GetSelectedNode adds it directly when it is
                    // checked.
                    TmpNode.Tag = "1";

                    node.Nodes.Add(TmpNode);
                }
            }
        }


        /// <summary>
        /// Closes the drop-down that hosts the selection tree without copying anything.
        /// </summary>
        private void buttonX13_Click(object sender, EventArgs e)
        {
            textBoxDropDown1.CloseDropDown();
        }
        /// <summary>
        /// Finds a node in advTree2 by its text and selects it. If nothing matches, the selection
        /// stays as it is.
        /// </summary>
        private void buttonX11_Click(object sender, EventArgs e)
        {
            // The search text is trimmed and lowercased before it is passed to FindNodeByText.
            string str = textBox1.Text.ToLower().Trim();
            Node Node = null;
            if (advTree2.SelectedIndex > -1)
            {
                // With a current selection, the search is first run relative to the selected node.
                // A hit that is the selected node itself leaves the selection unchanged.
                Node = advTree2.FindNodeByText(str, advTree2.SelectedNode, true);
                if (Node != null && Node != advTree2.SelectedNode)
                {

                    advTree2.SelectedNode = Node;
                }
                // If the search relative to the selection finds nothing, it is repeated without a
                // start node.
                if (Node == null)
                {
                    Node = advTree2.FindNodeByText(str, true);
                    if (Node != null)
                    {
                        advTree2.SelectedNode = Node;
                    }
                }
            }
            else
            {
                Node = advTree2.FindNodeByText(str, true);
                if (Node != null)
                {
                    advTree2.SelectedNode = Node;

                }
            }
        }

        /// <summary>
        /// Collects the IDs and texts of checked nodes under the first top-level node, appends them
        /// to listViewEx1 and closes the drop-down.
        /// </summary>
        private void buttonX12_Click(object sender, EventArgs e)
        {
            List<string> Ids = new List<string>();
            List<string> texts = new List<string>();
            GetSelectedNode(advTree2.Nodes[0], Ids, texts);
            listViewEx2.CheckBoxes = true;
            for (int i = 0; i < Ids.Count; i++)
            {
                // The Tag holds the node's Name. btnSavePlan_Click later writes it as InspectID,
                // with Orders taken from the list position.
                listViewEx1.Items.Add(new ListViewItem { Tag = Ids[i], Text = texts[i] });
            }

            textBoxDropDown1.CloseDropDown();
        }

        /// <summary>
        /// Walks the tree depth first and fills IDs and Names in parallel. The two lists stay
        /// index-aligned because each match adds to both.
        /// </summary>
        private void GetSelectedNode(Node n, List<string> IDs, List<string> Names)
        {
            for (int i = 0; i < n.Nodes.Count; i++)
            {
                // Children are visited before the node's own check state is tested, so deeper
                // matches come first in the lists.
                if (n.Nodes[i].Nodes.Count > 0)
                {
                    GetSelectedNode(n.Nodes[i], IDs, Names);
                }
                if (n.Nodes[i].Checked)
                {


                    // A checked group node contributes its direct children whose Tag is not "0",
                    // which are its user nodes. Its sub-groups are reached only through the
                    // recursion above.
                    if (n.Nodes[i].Tag != null && n.Nodes[i].Tag.ToString() == "0")
                    {


                        for (int j = 0; j < n.Nodes[i].Nodes.Count; j++)
                        {
                            if (n.Nodes[i].Nodes[j].Tag.ToString() != "0")
                            {
                                IDs.Add(n.Nodes[i].Nodes[j].Name);
                                Names.Add(n.Nodes[i].Nodes[j].Text);
                            }
                        }
                    }
                    else
                    {
                        // A checked node with a null Tag is skipped. Any other non-group Tag is
                        // added as a single entry.
                        if (n.Nodes[i].Tag != null)
                        {
                            IDs.Add(n.Nodes[i].Name);
                            Names.Add(n.Nodes[i].Text);
                        }
                    }
                }
            }
        }

        private void CommonPlan_Leave(object sender, EventArgs e)
        {
            textBoxDropDown1.CloseDropDown();
        }

        /// <summary>
        /// Collapsing the panel closes the drop-down. groupPanel5 is hidden on every change,
        /// whether the panel expands or collapses.
        /// </summary>
        private void expandablePanel2_ExpandedChanged(object sender, DevComponents.DotNetBar.ExpandedChangeEventArgs e)
        {
            if (!e.NewExpandedValue)
            {
                textBoxDropDown1.CloseDropDown();
            }

            groupPanel5.Visible = false;
        }

        private static void SetParameters(SqlCommand cmd, params object[] values)
        {
            cmd.Parameters.Clear();
            for (int i = 0; i < values.Length; i++)
            {
                // A null value is sent as DBNull.Value, because AddWithValue given null leaves the
                // parameter without a value.
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
        }


        /// <summary>
        /// Validates the form, then inserts or updates the plan and rewrites its inspector, day and
        /// time rows. After the save attempt, success or failure, it refreshes the plan list
        /// through advTree1_SelectedIndexChanged.
        /// </summary>
        private void btnSavePlan_Click(object sender, EventArgs e)
        {
            bool bResult = true;

            // User 1 may save without the Plan right. Every other user needs it.
            if (!UserInfo.UserRight.Plan && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }


            if (advTree1.SelectedNode == null)
            {
                return;
            }

            // Only a selection past index 0 is saved. A selection at index 0 returns silently.
            if (advTree1.SelectedIndex > 0)
            {
                string RouteID = advTree1.SelectedNodes[0].Name;
                DateTime dt = dateTimeInput1.Value;

                // Working times are required for every mode except 3, which disables the
                // working-time panel (see checkBoxX1_CheckedChanged).
                if (WorkMode != 3 && listViewEx2.Items.Count == 0)
                {
                    MessageBox.Show(cStr.GetStr(mName, "NoWorkingTime", "Please add at least one working time for current schedual"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    CFlash.FlashControl(groupPanel2);
                    return;
                }

                bool bHasDayChecked = false;

                // Modes 1 and 2 need at least one checked day, from panel9 and panel10
                // respectively. Only CheckBoxX children are counted.
                if (WorkMode == 1)
                {
                    foreach (Control c in panel9.Controls)
                    {
                        if (c.GetType().Equals(typeof(CheckBoxX)))
                        {
                            if ((c as CheckBoxX).Checked)
                            {
                                bHasDayChecked = true;
                                break;
                            }
                        }
                    }

                    if (!bHasDayChecked)
                    {
                        MessageBox.Show(cStr.GetStr(mName, "NoDays", "Please choose at least one day to run this plan"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        CFlash.FlashControl(panel9);
                        return;
                    }
                }

                if (WorkMode == 2)
                {
                    foreach (Control c in panel10.Controls)
                    {
                        if (c.GetType().Equals(typeof(CheckBoxX)))
                        {
                            if ((c as CheckBoxX).Checked)
                            {
                                bHasDayChecked = true;
                                break;
                            }
                        }
                    }

                    if (!bHasDayChecked)
                    {
                        MessageBox.Show(cStr.GetStr(mName, "NoDays", "Please choose at least one day to run this plan"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        CFlash.FlashControl(panel10);
                        return;
                    }
                }


                // The duplicate check on route and date runs only for new plans, so editing a plan
                // never hits its own existing row.
                if (!bEdit && !CheckRepetitive(RouteID, dt))
                {
                    return;
                }


                // GetNewID runs even when editing, but the edited plan keeps SelPlanID. A GetNewID
                // failure yields 0 here.
                long PlanID = GetNewID("PlanCollections", "PlanID");
                if (bEdit)
                {
                    PlanID = long.Parse(SelPlanID);
                }


                // One command object is reused for every statement below. SetParameters clears the
                // previous parameters before each reuse.
                SqlCommand cmd = new SqlCommand();

                try
                {
                    cmd.Connection = cnn;

                    if (bEdit)
                    {
                        cmd.CommandText = "UPDATE PlanCollections SET ExecuteDate=@p0, PlanType=@p1, MinDelay=@p2, MaxDelay=@p3 WHERE PlanID=@p4";
                        SetParameters(cmd, UserInfo.GetTimeAsDBFormat(dateTimeInput1.Value), WorkMode, numericUpDown1.Value, numericUpDown2.Value, SelPlanID);
                    }
                    else
                    {
                        cmd.CommandText = "INSERT INTO PlanCollections (PlanID, RouteID, ExecuteDate, PlanType, MinDelay, MaxDelay) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)";
                        SetParameters(cmd, PlanID, RouteID, UserInfo.GetTimeAsDBFormat(dateTimeInput1.Value), WorkMode, numericUpDown1.Value, numericUpDown2.Value);
                    }

                    // If the first write throws, it is retried once. A new plan is re-inserted
                    // with isInfinite set to 1, and an edit repeats the same update. An exception
                    // from the retry goes to the outer catch.
                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {

                        if (!bEdit)
                        {
                            cmd.CommandText = "INSERT INTO PlanCollections (PlanID, RouteID, ExecuteDate, PlanType, MinDelay, MaxDelay, isInfinite) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 1)";
                            SetParameters(cmd, PlanID, RouteID, UserInfo.GetTimeAsDBFormat(dateTimeInput1.Value), WorkMode, numericUpDown1.Value, numericUpDown2.Value);
                        }
                        else
                        {
                            cmd.CommandText = "UPDATE PlanCollections SET ExecuteDate=@p0, PlanType=@p1, MinDelay=@p2, MaxDelay=@p3 WHERE PlanID=@p4";
                            SetParameters(cmd, UserInfo.GetTimeAsDBFormat(dateTimeInput1.Value), WorkMode, numericUpDown1.Value, numericUpDown2.Value, SelPlanID);
                        }

                        cmd.ExecuteNonQuery();


                    }


                    // These statements are not wrapped in a transaction, so an exception part way
                    // through leaves the rows already written in place.
                    long newID = 0;

                    // When editing, the plan's inspector rows are deleted first, so the list is
                    // rewritten as a whole rather than merged.
                    if (bEdit)
                    {
                        cmd.CommandText = "DELETE FROM PlanInspectorCollections WHERE PlanID=@p0";
                        SetParameters(cmd, SelPlanID);
                        cmd.ExecuteNonQuery();
                    }


                    // Orders is the 1-based position in listViewEx1, so the list order becomes the
                    // inspection order.
                    for (int i = 0; i < listViewEx1.Items.Count; i++)
                    {
                        newID = GetNewID("PlanInspectorCollections", "InspectorListID");

                        // bResult starts true, so the first row tries the insert that includes
                        // InspectorListID. After one failure, that row and all later rows use the
                        // insert without the ID column.
                        if (bResult)
                        {
                            try
                            {

                                cmd.CommandText = "Insert Into PlanInspectorCollections (InspectorListID, InspectID, PlanID, Orders) Values (@p0, @p1, @p2, @p3)";
                                SetParameters(cmd, newID, listViewEx1.Items[i].Tag.ToString(), PlanID, i + 1);
                                cmd.ExecuteNonQuery();
                            }
                            catch (Exception)
                            {
                                bResult = false;
                                cmd.CommandText = "Insert Into PlanInspectorCollections (InspectID, PlanID, Orders) Values (@p0, @p1, @p2)";
                                SetParameters(cmd, listViewEx1.Items[i].Tag, PlanID, i + 1);
                                cmd.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            cmd.CommandText = "Insert Into PlanInspectorCollections (InspectID, PlanID, Orders) Values (@p0, @p1, @p2)";
                            SetParameters(cmd, listViewEx1.Items[i].Tag, PlanID, i + 1);
                            cmd.ExecuteNonQuery();
                        }
                    }

                    //Save Selected days

                    System.Collections.Generic.List<long> AlphaDays = new System.Collections.Generic.List<long>();

                    // Existing day rows of an edited plan are deleted even when the new mode is 0,
                    // which writes no days.
                    if (bEdit)
                    {
                        cmd.CommandText = "DELETE FROM PlanDayCollections WHERE PlanID=@p0";
                        SetParameters(cmd, SelPlanID);
                        cmd.ExecuteNonQuery();
                    }

                    if (WorkMode != 0)
                    {
                        string SelDay = "";
                        long DayID = 0;
                        CheckBoxX c;
                        switch (WorkMode)
                        {
                            case 1:
                                {
                                    bResult = true;

                                    // Mode 1 reads each checkbox's Tag as the day number. Every
                                    // control in panel9 is cast to CheckBoxX.
                                    for (int i = 0; i < panel9.Controls.Count; i++)
                                    {
                                        c = (CheckBoxX)panel9.Controls[i];
                                        if (c.Checked)
                                        {
                                            AlphaDays.Add(long.Parse(c.Tag.ToString()));
                                        }
                                    }

                                    // Days are sorted, so the rows are inserted in ascending day
                                    // order whatever the order of the controls.
                                    AlphaDays.Sort();

                                    for (int i = 0; i < AlphaDays.Count; i++)
                                    {
                                        SelDay = AlphaDays[i].ToString();
                                        // Same fallback as the inspector rows: once an insert with
                                        // PlanDayListID fails, the rest use the form without the
                                        // ID column. bResult is reset to true for each mode.
                                        if (bResult)
                                        {
                                            try
                                            {
                                                DayID = GetNewID("PlanDayCollections", "PlanDayListID");

                                                cmd.CommandText = "Insert Into PlanDayCollections (PlanDayListID, [Day], PlanID) Values (@p0, @p1, @p2)";
                                                SetParameters(cmd, DayID, SelDay, PlanID);
                                                cmd.ExecuteNonQuery();
                                            }
                                            catch (Exception)
                                            {
                                                bResult = false;
                                                cmd.CommandText = "Insert Into PlanDayCollections ([Day], PlanID) Values (@p0, @p1)";
                                                SetParameters(cmd, SelDay, PlanID);
                                                cmd.ExecuteNonQuery();
                                            }
                                        }
                                        else
                                        {
                                            cmd.CommandText = "Insert Into PlanDayCollections ([Day], PlanID) Values (@p0, @p1)";
                                            SetParameters(cmd, SelDay, PlanID);
                                            cmd.ExecuteNonQuery();
                                        }
                                    }
                                }
                                break;

                            case 2:
                                {
                                    bResult = true;

                                    AlphaDays.Clear();

                                    for (int i = 0; i < panel10.Controls.Count; i++)
                                    {
                                        c = (CheckBoxX)panel10.Controls[i];
                                        if (c.Checked)
                                        {

                                            // Mode 2 reads each checkbox's Text, not its Tag, as
                                            // the day number.
                                            AlphaDays.Add(long.Parse(c.Text));
                                           
                                        }
                                    }

                                    AlphaDays.Sort();

                                    for (int i = 0; i < AlphaDays.Count; i++)
                                    {
                                        SelDay = AlphaDays[i].ToString();
                                        if (bResult)
                                        {
                                            try
                                            {
                                                DayID = GetNewID("PlanDayCollections", "PlanDayListID");

                                                cmd.CommandText = "Insert Into PlanDayCollections (PlanDayListID, [Day], PlanID) Values (@p0, @p1, @p2)";
                                                SetParameters(cmd, DayID, SelDay, PlanID);
                                                cmd.ExecuteNonQuery();
                                            }
                                            catch (Exception)
                                            {
                                                bResult = false;
                                                cmd.CommandText = "Insert Into PlanDayCollections ([Day], PlanID) Values (@p0, @p1)";
                                                SetParameters(cmd, SelDay, PlanID);
                                                cmd.ExecuteNonQuery();
                                            }
                                        }
                                        else
                                        {
                                            cmd.CommandText = "Insert Into PlanDayCollections ([Day], PlanID) Values (@p0, @p1)";
                                            SetParameters(cmd, SelDay, PlanID);
                                            cmd.ExecuteNonQuery();
                                        }
                                    }
                                }
                                break;
                            // Mode 3 stores a single day row whose Day is the value of
                            // numericUpDown3.
                            case 3:
                                {
                                    DayID = GetNewID("PlanDayCollections", "PlanDayListID");
                                    SelDay = numericUpDown3.Value.ToString();

                                    try
                                    {
                                        cmd.CommandText = "Insert Into PlanDayCollections (PlanDayListID, [Day], PlanID) Values (@p0, @p1, @p2)";
                                        SetParameters(cmd, DayID, SelDay, PlanID);
                                        cmd.ExecuteNonQuery();
                                    }
                                    catch (Exception)
                                    {
                                        cmd.CommandText = "Insert Into PlanDayCollections ([Day], PlanID) Values (@p0, @p1)";
                                        SetParameters(cmd, SelDay, PlanID);
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                                break;
                        }
                    }


                    //Save Working Time

                    if (bEdit)
                    {
                        // Time rows are replaced the same way. Mode 3 deletes them and adds none.
                        cmd.CommandText = "DELETE FROM PlanTimeCollections WHERE PlanID=@p0";
                        SetParameters(cmd, SelPlanID);
                        cmd.ExecuteNonQuery();
                    }


                    if (WorkMode != 3)
                    {
                        long PlanTimeListID = 0;

                        bResult = true;
                        foreach (ListViewItem lvi in listViewEx2.Items)
                        {
                            PlanTimeListID = GetNewID("PlanTimeCollections", "PlanTimeListID");


                            DateTime dtS = new DateTime(2000, 1, 1);
                            // Each slot's text is prefixed with a fixed date so it parses as a
                            // DateTime. Only the time of day is stored.
                            dtS = DateTime.Parse("2000-1-1 " + lvi.Text);
                            DateTime dtE = new DateTime(2000, 1, 1);
                            dtE = DateTime.Parse("2000-1-1 " + lvi.SubItems[1].Text);
                            // Same ID-column fallback as above, with bResult reset to true before
                            // the loop.
                            if (bResult)
                            {
                                try
                                {
                                    cmd.CommandText = "Insert Into PlanTimeCollections (PlanTimeListID, PlanID, FromTime, ToTime) Values (@p0, @p1, @p2, @p3)";
                                    SetParameters(cmd, PlanTimeListID, PlanID, UserInfo.GetTimeAsDBFormat(dtS), UserInfo.GetTimeAsDBFormat(dtE));
                                    cmd.ExecuteNonQuery();
                                }
                                catch (Exception)
                                {
                                    cmd.CommandText = "Insert Into PlanTimeCollections (PlanID, FromTime, ToTime) Values (@p0, @p1, @p2)";
                                    SetParameters(cmd, PlanID, UserInfo.GetTimeAsDBFormat(dtS), UserInfo.GetTimeAsDBFormat(dtE));
                                    bResult = false;
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            else
                            {
                                cmd.CommandText = "Insert Into PlanTimeCollections (PlanID, FromTime, ToTime) Values (@p0, @p1, @p2)";
                                SetParameters(cmd, PlanID, UserInfo.GetTimeAsDBFormat(dtS), UserInfo.GetTimeAsDBFormat(dtE));
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }

                    // The message is shown only when every statement above succeeded. An exception
                    // skips it and the form reset after it.
                    MessageBox.Show(cStr.GetStr(mName, "SaveSchedualOK", "New schedual has been saved."), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    if (bEdit)
                    {

                        // InitializeNewPlan runs only after an edit. After a new insert the form
                        // keeps its inputs.
                        InitializeNewPlan();
                    }

                    bEdit = false;
                    tabItem2.Text = cStr.GetStr(mName, "NewSchedual", "New Plan");
                    tabControl1.SelectedTabIndex = 0;

                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    cmd.Dispose();
                }

                // Reloads the plan list for the selected route. It runs after both success and
                // failure.
                advTree1_SelectedIndexChanged(null, null);
            }

        }

        /// <summary>
        /// Returns one more than the largest value of Field in Table: 1 for an empty table, 0 if
        /// the query throws. Table and Field are formatted into the SQL text inside brackets, so
        /// callers pass fixed names.
        /// </summary>
        private long GetNewID(String Table, String Field)
        {
            long NewID = 0;
            SqlCommand cmd = new SqlCommand();
            SqlDataReader sqlR = null;

            try
            {
                cmd.Connection = cnn;
                cmd.CommandText = String.Format("Select Top 1 [{0}] From [{1}] Order By [{2}] DESC", Field, Table, Field);
                sqlR = cmd.ExecuteReader();
                if (sqlR.Read())
                {
                    // The value is read through its text, so the column must hold a whole number
                    // that fits a long.
                    NewID = long.Parse(sqlR[Field].ToString());
                }
                else
                {
                    NewID = 0;
                }

                sqlR.Close();
                sqlR.Dispose();
            }

            catch (Exception)
            {
                // On failure NewID becomes -1, which the increment below turns into 0.
                NewID = -1;
            }
            finally
            {
                if (sqlR != null && !sqlR.IsClosed)
                {
                    sqlR.Close();
                    sqlR.Dispose();
                }
                cmd.Dispose();
            }

            return ++NewID;
        }


        /// <summary>
        /// Returns true only when no PlanCollections row has this route and date. A found row or a
        /// query error returns false and shows a message.
        /// </summary>
        private bool CheckRepetitive(string RouteID, DateTime dt)
        {
            SqlCommand cmd = new SqlCommand();
            SqlDataReader sqlR = null;
            bool bResult = false;

            try
            {
                cmd.Connection = cnn;
                // The date is compared in the format GetTimeAsDBFormat produces, the same format
                // the save writes.
                cmd.CommandText = "Select * From PlanCollections Where RouteID=@p0 And ExecuteDate = @p1";
                SetParameters(cmd, RouteID, UserInfo.GetTimeAsDBFormat(dt));
                sqlR = cmd.ExecuteReader();
                if (sqlR.Read())
                {
                    MessageBox.Show(cStr.GetStr(mName, "Repetitive", "Current route has one or more scheduals on " + UserInfo.GetTimeAsDBFormat(dt)), "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    CFlash.FlashControl(dateTimeInput1);
                    bResult = false;
                }
                else
                {
                    bResult = true;
                }

            }
            catch (Exception exp)
            {
                // bResult is still false here, so a query error also blocks the save.
                MessageBox.Show(exp.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (sqlR != null && !sqlR.IsClosed)
                {
                    sqlR.Close();
                    sqlR.Dispose();
                }
                cmd.Dispose();
            }

            return bResult;
        }

        /// <summary>
        /// Each mode checkbox's Tag holds its WorkMode number. Unchecking a box leaves WorkMode as
        /// it was.
        /// </summary>
        private void checkBoxX1_CheckedChanged(object sender, EventArgs e)
        {
            CheckBoxX c = (CheckBoxX)sender;

            if (c.Checked)
            {
                WorkMode = int.Parse(c.Tag.ToString());
            }

            // Mode 3 disables the working-time panel, which in turn disables its controls through
            // groupPanel4_EnabledChanged.
            groupPanel4.Enabled = (WorkMode == 3) ? false : true;
        }



        /// <summary>
        /// Tests whether the time of day of datetime lies in [From, To], including ranges that
        /// cross midnight. Dates are dropped and every value is moved to 2000-01-01.
        /// </summary>
        private bool DateInRange(DateTime datetime, DateTime From, DateTime To)
        {
            bool result = false;
            DateTime dt1 = new DateTime(2000, 1, 1, From.Hour, From.Minute, From.Second);
            DateTime dt2 = new DateTime(2000, 1, 1, To.Hour, To.Minute, To.Second);

            // An end not after the start is moved to the next day. With From 22:00 and To 02:00
            // the range becomes 22:00 to 02:00 the next day. If From equals To, the range spans a
            // full day.
            if (dt1 >= dt2) dt2 = dt2.AddDays(1);

            DateTime dt3 = new DateTime(2000, 1, 1, datetime.Hour, datetime.Minute, datetime.Second);

            // A time earlier than the start is moved a day later. With the range above, 01:00
            // becomes 01:00 the next day and tests as inside.
            if (dt3 < dt1) dt3 = dt3.AddDays(1);

            if (dt3 >= dt1 && dt3 <= dt2)
            {
                return true;
            }

            return result;
        }

        /// <summary>
        /// Adds one working-time slot, or a series of slots, to listViewEx2. A slot is skipped when
        /// its start or end falls inside an existing slot.
        /// </summary>
        private void buttonX9_Click(object sender, EventArgs e)
        {
            ListViewItem lvi;

            DateTime FDate, LDate;
            string FTime = dateTimeInput2.Value.ToString("HH:mm:ss");
            string TTime = dateTimeInput3.Value.ToString("HH:mm:ss");

            bool result = false;

            // With checkBoxX43 checked, the span from start to stop is cut into work periods of
            // numericUpDown4 minutes, separated by rests of numericUpDown5 minutes.
            if (checkBoxX43.Checked)
            {
                int wrokspace = (int)numericUpDown4.Value;
                int restspace = (int)numericUpDown5.Value;

                DateTime StartWork=new DateTime(2000,1,1,dateTimeInput2.Value.Hour,dateTimeInput2.Value.Minute,dateTimeInput2.Value.Second);
                DateTime StopWork = new DateTime(2000, 1, 1, dateTimeInput3.Value.Hour, dateTimeInput3.Value.Minute, dateTimeInput3.Value.Second);

                // A stop time earlier than the start is taken to be on the next day.
                if (StopWork < StartWork)
                {
                    StopWork = StopWork.AddDays(1);
                }

                DateTime TempWSD = StartWork;

                // Each pass makes the slot [TempWSD, TempWSD+work−1s] and then advances by work
                // plus rest. The loop test comes after the advance. Trace for 08:00 to 10:00, work
                // 30, rest 10: 08:00–08:29:59, 08:40–09:09:59, 09:20–09:49:59, then 10:00 ≤ 10:00
                // so 10:00–10:29:59 is also added, and 10:40 ends the loop.
                do
                {
                    FTime = TempWSD.ToString("HH:mm:ss");
                    DateTime WSD=TempWSD;
                    TempWSD = TempWSD.AddMinutes(wrokspace);
                    DateTime WED=TempWSD.AddSeconds(-1);
                    TTime = TempWSD.AddSeconds(-1).ToString("HH:mm:ss");
                    TempWSD = TempWSD.AddMinutes(restspace);

                    for (int i = 0; i < listViewEx2.Items.Count; i++)
                    {
                        FDate = DateTime.Parse("2000-1-1 " + listViewEx2.Items[i].Text);
                        LDate = DateTime.Parse("2000-1-1 " + listViewEx2.Items[i].SubItems[1].Text);
                        // Only the two endpoints of the new slot are tested against each existing
                        // slot.
                        if (DateInRange(WSD, FDate, LDate) || DateInRange(WED, FDate, LDate))
                        {
                            result = true;
                            break;
                        }
                    }

                    if (!result)
                    {
                        lvi = new ListViewItem();
                        lvi.Text = FTime;
                        lvi.SubItems.Add(TTime);
                        listViewEx2.Items.Add(lvi);
                    }

                    // result is reset so a conflict in one slot does not block the next.
                    result = false;
                } while (TempWSD <= StopWork);

                return;
            }

            // Without splitting, a single slot from dateTimeInput2 to dateTimeInput3 is added
            // unless either end falls inside an existing slot.
            for (int i = 0; i < listViewEx2.Items.Count; i++)
            {
                FDate = DateTime.Parse("2000-1-1 " + listViewEx2.Items[i].Text);
                LDate = DateTime.Parse("2000-1-1 " + listViewEx2.Items[i].SubItems[1].Text);
                if (DateInRange(dateTimeInput2.Value, FDate, LDate) || DateInRange(dateTimeInput3.Value, FDate, LDate))
                {
                    result = true;
                    break;
                }
            }

            if (!result)
            {
                lvi = new ListViewItem();
                lvi.Text = FTime;
                lvi.SubItems.Add(TTime);
                listViewEx2.Items.Add(lvi);
            }

            result = false;

        }

        /// <summary>
        /// Removes only the first selected working-time slot.
        /// </summary>
        private void buttonX8_Click(object sender, EventArgs e)
        {
            if (listViewEx2.SelectedItems.Count == 0)
            {
                return;
            }

            listViewEx2.SelectedItems[0].Remove();
        }

        /// <summary>
        /// Clears every working-time slot.
        /// </summary>
        private void buttonX7_Click(object sender, EventArgs e)
        {
            listViewEx2.Items.Clear();
        }

        /// <summary>
        /// Selects the first four characters of the text on entry, so typing replaces the shown
        /// value.
        /// </summary>
        private void numericUpDown1_Enter(object sender, EventArgs e)
        {
            NumericUpDown n = (NumericUpDown)sender;
            n.Select(0, 4);
        }

        /// <summary>
        /// Mirrors the panel's enabled state onto its working-time controls, so mode 3 locks them
        /// all.
        /// </summary>
        private void groupPanel4_EnabledChanged(object sender, EventArgs e)
        {
            dateTimeInput2.Enabled = groupPanel4.Enabled;
            dateTimeInput3.Enabled = groupPanel4.Enabled;
            numericUpDown4.Enabled = groupPanel4.Enabled;
            numericUpDown5.Enabled = groupPanel4.Enabled;
            buttonX7.Enabled = groupPanel4.Enabled;
            buttonX8.Enabled = groupPanel4.Enabled;
            buttonX9.Enabled = groupPanel4.Enabled;
            listViewEx2.Enabled = groupPanel4.Enabled;
        }

        /// <summary>
        /// After confirmation, deletes the plan of the current grid row and its rows in the four
        /// child tables, then removes the row from the grid's data.
        /// </summary>
        private void buttonX10_Click(object sender, EventArgs e)
        {
            if (dataGridViewX1.CurrentRow == null || dataGridViewX1.CurrentRow.Index < 0)
            {
                return;
            }

            if (dataGridViewX1.DataSource == null)
            {
                return;
            }

            // Same right check as saving: user 1 or the Plan right.
            if (!UserInfo.UserRight.Plan && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }


            SqlCommand cmd = new SqlCommand();
            // The plan is the data row bound to the current grid row, so it matches whatever
            // order the grid shows; it is also the row taken out of the grid below.
            DataRowView plan = (DataRowView)dataGridViewX1.CurrentRow.DataBoundItem;
            string PlanID = plan["PlanID"].ToString();

            if (MessageBox.Show(cStr.GetStr(mName, "AskRemovePlan", "Are you sure to remove the selected schedual?"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try
                {
                    cmd.Connection = cnn;
                    // The parameters are set once. Each statement below uses only @p0, so changing
                    // CommandText keeps the same PlanID value.
                    SetParameters(cmd, PlanID);
                    cmd.CommandText = "Delete From PlanCollections Where PlanID=@p0";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "Delete From PlanInspectorCollections Where PlanID=@p0";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "Delete From PlanDayCollections Where PlanID=@p0";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "Delete From PlanTimeCollections Where PlanID=@p0";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "Delete From PlanStationSpaceCollections Where PlanID=@p0";
                    cmd.ExecuteNonQuery();

                    // The row is removed from the bound data only after every delete has run. An
                    // exception leaves it in the grid.
                    plan.Delete();
                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    cmd.Dispose();
                }

            }
        }

        /// <summary>
        /// Removes every checked item from the inspector list.
        /// </summary>
        private void buttonX3_Click(object sender, EventArgs e)
        {
            // The loop runs backwards so that RemoveAt does not shift items that have not been
            // visited yet.
            for (int i = listViewEx1.Items.Count - 1; i >= 0; i--)
            {
                if (listViewEx1.Items[i].Checked)
                {
                    listViewEx1.Items.RemoveAt(i);
                }
            }
        }
    }
}
