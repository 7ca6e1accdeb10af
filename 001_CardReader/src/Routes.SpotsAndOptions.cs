using System;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.AdvTree;

namespace CardReader
{
    public partial class Routes : Form
    {
        /// <summary>
        /// Runs sql on cmd with values for its ? markers, in their order.
        /// </summary>
        private void RunSql(OleDbCommand cmd, string sql, params object[] values)
        {
            cmd.CommandText = sql;
            cmd.Parameters.Clear();
            foreach (object value in values)
            {
                cmd.Parameters.AddWithValue("?", value);
            }
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Without the SetRoute right this says so and gives false.
        /// </summary>
        private bool CanSetRoute()
        {
            if (!UserInfo.UserRight.SetRoute)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return UserInfo.UserRight.SetRoute;
        }

        /// <summary>
        /// Renames the selected route in RouteEditor, as Route010105 does; the tree is loaded again
        /// with the route still selected.
        /// </summary>
        private void buttonX2_Click(object sender, EventArgs e)
        {
            if (!CanSetRoute() || advTree1.SelectedNode == null || advTree1.SelectedNode.Name == "0")
            {
                return;
            }
            string routeID = advTree1.SelectedNode.Name;
            RouteEditor oEditor = new RouteEditor();
            oEditor.newRouteID = int.Parse(routeID);
            oEditor.parentRouteID = int.Parse(advTree1.SelectedNode.Parent.Name);
            oEditor.pRouteName = advTree1.SelectedNode.Text;
            if (oEditor.ShowDialog() == DialogResult.OK)
            {
                LoadRoutes();
                advTree1.SelectedNode = advTree1.FindNodeByName(routeID);
            }
        }

        /// <summary>
        /// Asks, then removes the selected route and its sub-routes with all that hangs on them, as
        /// Route010105 does.
        /// </summary>
        private void buttonX3_Click(object sender, EventArgs e)
        {
            if (!CanSetRoute() || advTree1.SelectedNode == null || advTree1.SelectedNode.Name == "0")
            {
                return;
            }
            if (MessageBox.Show(cStr.ParamStr(cStr.GetStr(mName, "AskRemove", "Are you sure to remove the route '#1' ? If remove this route, all the subroute it contains will be removed."), advTree1.SelectedNode.Text), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            try
            {
                RemoveRoute(cmd, advTree1.SelectedNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
            LoadRoutes();
            // No route is selected now, so this clears the spots, items and plan tabs.
            advTree1_NodeClick(advTree1, null);
        }

        private void RemoveRoute(OleDbCommand cmd, Node route)
        {
            foreach (Node child in route.Nodes)
            {
                RemoveRoute(cmd, child);
            }
            // The first four tables hang on PlanCollections and the next two on [Plan], so they
            // are cleared before those.
            string[] tables = { "PlanInspectorCollections", "PlanDayCollections", "PlanStationSpaceCollections", "PlanTimeCollections", "PlanDayList", "PlanInspecterList",
                "PlanCollections", "[Plan]", "PlanSpot", "PlanDetails", "RouteCheckItem", "CheckTable", "RouteLogicItems", "RouteUnit", "SpotOptionItemGroup",
                "SpotExceptions", "RouteExceptions", "RouteSetting", "Meters", "Route" };
            for (int i = 0; i < tables.Length; i++)
            {
                RunSql(cmd, "DELETE FROM " + tables[i] + " WHERE " + (i < 4 ? "PlanID IN (SELECT PlanID FROM PlanCollections WHERE RouteID=?)" : i < 6 ? "PlanID IN (SELECT PlanID FROM [Plan] WHERE RouteID=?)" : "RouteID=?"), int.Parse(route.Name));
            }
        }

        /// <summary>
        /// Removes the ticked spots from the route with what is set on them, as RouteMemberEditor
        /// does, and numbers the spots left again.
        /// </summary>
        private void buttonX8_Click(object sender, EventArgs e)
        {
            if (!CanSetRoute() || advTree1.SelectedNode == null)
            {
                return;
            }
            bool ticked = false;
            foreach (Node spot in advTree3.Nodes)
            {
                ticked |= spot.Checked;
            }
            if (!ticked)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoSpotToRemove", "Please check at least one spot to remove"), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            string[] tables = { "RouteCheckItem", "SpotOptionItemGroup", "SpotExceptions", "RouteSetting" };
            string[] spotFields = { "LocusID", "SpotID", "SpotID", "LocusID" };
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            try
            {
                for (int n = advTree3.Nodes.Count - 1; n >= 0; n--)
                {
                    if (!advTree3.Nodes[n].Checked)
                    {
                        continue;
                    }
                    for (int i = 0; i < tables.Length; i++)
                    {
                        RunSql(cmd, "DELETE FROM " + tables[i] + " WHERE RouteID=? AND " + spotFields[i] + "=?", int.Parse(advTree1.SelectedNode.Name), int.Parse(advTree3.Nodes[n].Name));
                    }
                    advTree3.Nodes[n].Remove();
                }
                SaveSpotOrders(cmd);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Stores the spots' places in advTree3 as their Orders 1..n and shows each as its index.
        /// </summary>
        private void SaveSpotOrders(OleDbCommand cmd)
        {
            for (int i = 0; i < advTree3.Nodes.Count; i++)
            {
                RunSql(cmd, "UPDATE RouteSetting SET Orders=? WHERE RouteID=? AND LocusID=?", i + 1, int.Parse(advTree1.SelectedNode.Name), int.Parse(advTree3.Nodes[i].Name));
                advTree3.Nodes[i].Text = (i + 1).ToString();
            }
        }

        private void buttonX9_Click(object sender, EventArgs e)
        {
            MoveSpots(-1);
        }

        private void buttonX12_Click(object sender, EventArgs e)
        {
            MoveSpots(1);
        }

        /// <summary>
        /// Moves the ticked spots one place up (step -1) or down (step 1) as Route010105 does: a
        /// ticked run moves as a block, and nothing moves while the first (up) or the last (down)
        /// spot is ticked. The new order is stored.
        /// </summary>
        private void MoveSpots(int step)
        {
            int count = advTree3.Nodes.Count;
            if (!CanSetRoute() || advTree1.SelectedNode == null || count == 0 || advTree3.Nodes[step < 0 ? 0 : count - 1].Checked)
            {
                return;
            }
            for (int n = 0; n < count; n++)
            {
                Node spot = advTree3.Nodes[step < 0 ? n : count - 1 - n];
                if (spot.Checked)
                {
                    ExchangeSpots(spot, advTree3.Nodes[spot.Index + step]);
                }
            }
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            try
            {
                SaveSpotOrders(cmd);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Swaps two spot nodes' spot (Name, card, name, item count, the ticks); the nodes keep
        /// their places and index texts, and the selection follows the spot.
        /// </summary>
        private void ExchangeSpots(Node a, Node b)
        {
            bool aSelected = a.IsSelected, bSelected = b.IsSelected;
            string name = a.Name;
            a.Name = b.Name;
            b.Name = name;
            for (int c = 1; c < 4; c++)
            {
                string text = a.Cells[c].Text;
                a.Cells[c].Text = b.Cells[c].Text;
                b.Cells[c].Text = text;
            }
            bool tick = a.Checked;
            a.Checked = b.Checked;
            b.Checked = tick;
            tick = a.Cells[4].Checked;
            a.Cells[4].Checked = b.Cells[4].Checked;
            b.Cells[4].Checked = tick;
            if (aSelected || bSelected)
            {
                advTree3.SelectedNode = aSelected ? b : a;
            }
        }

        /// <summary>
        /// Opens the name cell of the selected spot for typing; advTree3_AfterCellEditComplete
        /// stores the name.
        /// </summary>
        private void buttonX34_Click(object sender, EventArgs e)
        {
            if (!CanSetRoute() || advTree3.SelectedNode == null)
            {
                return;
            }
            advTree3.EditCell(advTree3.SelectedNode.Cells[2], eTreeAction.Code);
        }

        private void advTree3_AfterCellEditComplete(object sender, CellEditEventArgs e)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            try
            {
                RunSql(cmd, "UPDATE Cards SET Name=? WHERE ID=?", e.NewText.Trim(), int.Parse(e.Cell.Parent.Name));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
        }

        /// <summary>
        /// The Need Confirm tick (the cell with no text) is stored as 1 or 0 for the spot, as
        /// Route010105 does; the node's own tick only marks the spot for the spot buttons.
        /// </summary>
        private void advTree3_AfterCheck(object sender, AdvTreeCellEventArgs e)
        {
            if (e.Cell.Text == null || e.Cell.Text.Length == 0)
            {
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = cnn;
                try
                {
                    RunSql(cmd, "UPDATE RouteSetting SET isFingerCheck=? WHERE RouteID=? AND LocusID=?", e.Cell.Checked ? 1 : 0, int.Parse(advTree1.SelectedNode.Name), int.Parse(e.Cell.Parent.Name));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Shows the item picked in lstSpotCheckItems in listViewEx2: a numeric item as its Max,
        /// Min, Default and Unit rows (the Unit row's Tag is the UnitID), an option item as its
        /// options in their order with the default in bold (a row's Name is the LogicID, its Tag
        /// the option's slot on the route).
        /// </summary>
        private void lstSpotCheckItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            listViewEx2.Items.Clear();
            textBoxX4.Visible = false;
            comboBoxEx6.Visible = false;
            OldItemIndex = -1;
            if (lstSpotCheckItems.SelectedItems.Count <= 0)
            {
                return;
            }
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            OleDbDataAdapter adp = new OleDbDataAdapter();
            adp.SelectCommand = cmd;
            DataTable item = new DataTable(), options = new DataTable();
            try
            {
                cmd.CommandText = "SELECT RouteCheckItem.ItemType, DefaultValue, MaxValue, MinValue, RouteUnit.UnitID, UnitTable.UnitName FROM RouteCheckItem LEFT OUTER JOIN RouteUnit ON RouteUnit.RouteUnitID = RouteCheckItem.RouteUnitID AND RouteUnit.RouteID = RouteCheckItem.RouteID AND RouteCheckItem.RouteUnitID <> 0 LEFT OUTER JOIN UnitTable ON UnitTable.UnitID = RouteUnit.UnitID WHERE RouteCheckItem.RouteCheckItemID=?";
                cmd.Parameters.AddWithValue("@RouteCheckItemID", Convert.ToInt32(lstSpotCheckItems.SelectedItems[0].Tag));
                adp.Fill(item);
                cmd.CommandText = "SELECT RouteLogicItems.LogicID, LogicTable.LogicName, SpotOptionItemGroup.LogicOptionID FROM RouteCheckItem INNER JOIN SpotOptionItemGroup ON SpotOptionItemGroup.ItemID = RouteCheckItem.ItemID AND SpotOptionItemGroup.RouteID = RouteCheckItem.RouteID AND SpotOptionItemGroup.SpotID = RouteCheckItem.LocusID INNER JOIN RouteLogicItems ON RouteLogicItems.RouteLogicItemID = SpotOptionItemGroup.LogicOptionID AND RouteLogicItems.RouteID = SpotOptionItemGroup.RouteID INNER JOIN LogicTable ON LogicTable.LogicID = RouteLogicItems.LogicID WHERE RouteCheckItem.RouteCheckItemID=? ORDER BY SpotOptionItemGroup.Orders";
                adp.Fill(options);
                DataRow row = item.Rows[0];
                EditNumeric = Convert.ToInt32(row["ItemType"]);
                if (EditNumeric == 0)
                {
                    string[] names = { cStr.GetStr(mName, "Max", "Max:"), cStr.GetStr(mName, "Min", "Min:"), cStr.GetStr(mName, "Def", "Default:"), cStr.GetStr(mName, "Unit", "Unit:") };
                    string[] values = { Convert.ToDouble(row["MaxValue"]).ToString(), Convert.ToDouble(row["MinValue"]).ToString(), Convert.ToDouble(row["DefaultValue"]).ToString(), row["UnitName"].ToString() };
                    for (int i = 0; i < names.Length; i++)
                    {
                        listViewEx2.Items.Add(new ListViewItem(new string[] { names[i], values[i] }));
                    }
                    listViewEx2.Items[3].Tag = row["UnitID"].ToString();
                }
                else
                {
                    if (bFirstLoadOption)
                    {
                        LoadOption();
                        bFirstLoadOption = false;
                    }
                    foreach (DataRow r in options.Rows)
                    {
                        ListViewItem option = listViewEx2.Items.Add(r["LogicName"].ToString());
                        option.Name = r["LogicID"].ToString();
                        option.Tag = r["LogicOptionID"].ToString();
                        if (Convert.ToDouble(r["LogicOptionID"]) == Convert.ToDouble(row["DefaultValue"]))
                        {
                            option.Font = new Font(option.Font, FontStyle.Bold);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            adp.Dispose();
            cmd.Dispose();
        }

        /// <summary>
        /// Fills comboBoxEx7 with every option name; the item's ID is LogicTable.LogicID.
        /// </summary>
        private void LoadOption()
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            comboBoxEx7.Items.Clear();
            try
            {
                cmd.CommandText = "Select LogicID, LogicName From LogicTable Order By LogicID";
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    comboBoxEx7.Items.Add(new CUnitItem(dr["LogicName"].ToString(), dr["LogicID"].ToString()));
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
        }

        /// <summary>
        /// Adds the option chosen in comboBoxEx7 to an option item's list; the first one is the
        /// default. It gets a slot on the route when saved.
        /// </summary>
        private void btnAddOptionItem_Click(object sender, EventArgs e)
        {
            if (EditNumeric == 0 || comboBoxEx7.SelectedItem == null)
            {
                return;
            }
            CUnitItem logic = (CUnitItem)comboBoxEx7.SelectedItem;
            ListViewItem option = listViewEx2.Items.Add(logic.Text);
            option.Name = logic.ID;
            if (listViewEx2.Items.Count == 1)
            {
                option.Font = new Font(option.Font, FontStyle.Bold);
            }
        }

        /// <summary>
        /// Takes the selected option off the list; when it was the default, the bold passes to the
        /// option after it, or before it when it was the last.
        /// </summary>
        private void btnRemoveOptionItem_Click(object sender, EventArgs e)
        {
            if (listViewEx2.SelectedItems.Count <= 0)
            {
                return;
            }
            ListViewItem option = listViewEx2.SelectedItems[0];
            if (option.Font.Bold && listViewEx2.Items.Count > 1)
            {
                listViewEx2.Items[option.Index < listViewEx2.Items.Count - 1 ? option.Index + 1 : option.Index - 1].Font = option.Font;
            }
            option.Remove();
        }

        private void btnSetDefaultOptionItem_Click(object sender, EventArgs e)
        {
            if (listViewEx2.SelectedItems.Count <= 0)
            {
                return;
            }
            ListViewItem chosen = listViewEx2.SelectedItems[0];
            foreach (ListViewItem option in listViewEx2.Items)
            {
                option.Font = new Font(listViewEx2.Font, option == chosen ? FontStyle.Bold : FontStyle.Regular);
            }
        }

        /// <summary>
        /// Stores what listViewEx2 shows for the item picked in lstSpotCheckItems: a numeric item's
        /// values and unit (a unit typed rather than chosen is made as buttonX16_Click makes one,
        /// and a unit the route has already keeps its slot), or an option item's options in their
        /// order, a new one with its own slot on the route, the bold one as the default.
        /// </summary>
        private void btnSaveOptionItems_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.EditCheckItem || advTree1.SelectedNode == null || advTree3.SelectedNode == null || lstSpotCheckItems.SelectedItems.Count <= 0 || listViewEx2.Items.Count == 0)
            {
                return;
            }
            int routeID = Convert.ToInt32(advTree1.SelectedNode.Name);
            int spotID = Convert.ToInt32(advTree3.SelectedNode.Name);
            int checkItemID = Convert.ToInt32(lstSpotCheckItems.SelectedItems[0].Tag);
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            try
            {
                if (EditNumeric == 0)
                {
                    // The value still in an editor is written to its row first.
                    if (OldItemIndex == 3)
                    {
                        listViewEx2.Items[3].SubItems[1].Text = comboBoxEx6.Text;
                        listViewEx2.Items[3].Tag = comboBoxEx6.SelectedItem != null ? ((CUnitItem)comboBoxEx6.SelectedItem).ID : (object)(-1);
                    }
                    else if (OldItemIndex >= 0)
                    {
                        listViewEx2.Items[OldItemIndex].SubItems[1].Text = textBoxX4.Text;
                    }
                    double max = Convert.ToDouble(listViewEx2.Items[0].SubItems[1].Text), min = Convert.ToDouble(listViewEx2.Items[1].SubItems[1].Text), def = Convert.ToDouble(listViewEx2.Items[2].SubItems[1].Text);
                    string unit = listViewEx2.Items[3].SubItems[1].Text.Trim();
                    if (max < min || def > max || def < min)
                    {
                        MessageBox.Show(cStr.GetStr(mName, "ValueError", "Max >= Default >= Min"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        int unitID = 0;
                        if (unit.Length > 0)
                        {
                            int baseUnit = Convert.ToInt32(listViewEx2.Items[3].Tag);
                            if (baseUnit < 0)
                            {
                                baseUnit = GenNewUnitTableID(unit);
                            }
                            cmd.CommandText = "SELECT RouteUnitID FROM RouteUnit WHERE RouteID=? AND UnitID=? AND RouteUnitID <> 0";
                            cmd.Parameters.AddWithValue("@RouteID", routeID);
                            cmd.Parameters.AddWithValue("@UnitID", baseUnit);
                            OleDbDataReader dr = cmd.ExecuteReader();
                            unitID = dr.Read() ? Convert.ToInt32(dr[0]) : -1;
                            dr.Close();
                            dr.Dispose();
                            if (unitID < 0)
                            {
                                unitID = GetNewUnitTableID(unit, baseUnit, routeID);
                            }
                            listViewEx2.Items[3].Tag = baseUnit.ToString();
                        }
                        RunSql(cmd, "UPDATE RouteCheckItem SET MaxValue=?, MinValue=?, DefaultValue=?, RouteUnitID=? WHERE RouteCheckItemID=?", max, min, def, unitID, checkItemID);
                    }
                }
                else
                {
                    cmd.CommandText = "SELECT ItemID FROM RouteCheckItem WHERE RouteCheckItemID=?";
                    cmd.Parameters.AddWithValue("@RouteCheckItemID", checkItemID);
                    OleDbDataReader dr = cmd.ExecuteReader();
                    dr.Read();
                    int itemID = Convert.ToInt32(dr[0]);
                    dr.Close();
                    dr.Dispose();
                    RunSql(cmd, "DELETE FROM SpotOptionItemGroup WHERE RouteID=? AND SpotID=? AND ItemID=?", routeID, spotID, itemID);
                    double def = 0;
                    for (int i = 0; i < listViewEx2.Items.Count; i++)
                    {
                        ListViewItem option = listViewEx2.Items[i];
                        if (option.Tag == null)
                        {
                            option.Tag = GetNewOptionTableID(Convert.ToInt32(option.Name), routeID).ToString();
                        }
                        WriteSpotOptionItemGroup(GetNewSpotOptionItemID(routeID), routeID, spotID, itemID, Convert.ToInt32(option.Tag), i + 1);
                        if (option.Font.Bold)
                        {
                            def = Convert.ToInt32(option.Tag);
                        }
                    }
                    RunSql(cmd, "UPDATE RouteCheckItem SET DefaultValue=? WHERE RouteCheckItemID=?", def, checkItemID);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
        }

        /// <summary>
        /// A time of day as the lists show it (ToLongTimeString), on 2000-01-01 as slots are kept,
        /// in the form the database takes.
        /// </summary>
        private static string PlanTime(string time)
        {
            return UserInfo.GetTimeAsDBFormat(new DateTime(2000, 1, 1) + Convert.ToDateTime(time).TimeOfDay);
        }

        /// <summary>
        /// The highest value of field in table plus one, or 1 when the table is empty.
        /// </summary>
        private int NextPlanID(OleDbCommand cmd, string field, string table)
        {
            cmd.CommandText = "SELECT TOP 1 " + field + " FROM " + table + " ORDER BY " + field + " DESC";
            cmd.Parameters.Clear();
            OleDbDataReader dr = cmd.ExecuteReader();
            int id = dr.Read() ? Convert.ToInt32(dr[0]) + 1 : 1;
            dr.Close();
            dr.Dispose();
            return id;
        }

        /// <summary>
        /// Stores the new plans that Generate Plan put in advTree2: each slot as a [Plan] row over
        /// its period, its spot rows as PlanSpot rows, and for each day of the period that the
        /// date mode keeps (every day, the work days' week days, or the days picked in the month,
        /// which also go to PlanDayList) one PlanDetails row per spot row, with its inspector. The
        /// plans of the period are then shown as stored.
        /// </summary>
        private void buttonX27_Click(object sender, EventArgs e)
        {
            if (!UserInfo.UserRight.Plan)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (advTree1.SelectedNodes.Count <= 0)
            {
                return;
            }
            int routeID = Convert.ToInt32(advTree1.SelectedNode.Name);
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            try
            {
                int planID = NextPlanID(cmd, "PlanID", "[Plan]"), planSpotID = NextPlanID(cmd, "PlanSpotID", "PlanSpot"), detailsID = NextPlanID(cmd, "PlanDetailsID", "PlanDetails");
                foreach (PatrolPlan plan in Plans)
                {
                    Node group = advTree2.FindNodeByName(plan.GrpName);
                    if (!plan.NewPlan || group == null)
                    {
                        continue;
                    }
                    RunSql(cmd, "INSERT INTO [Plan] (PlanID, RouteID, PlanName, BeginTime, EndTime, NextDay, NextDay1, InspectorMode, DayMode, FromDate, ToDate) VALUES (?,?,?,?,?,?,?,?,?,?,?)",
                        planID, routeID, plan.GrpName, PlanTime(plan.FromTime), PlanTime(plan.ToTime), plan.NextDay ? 1 : 0, plan.NextDay1 ? 1 : 0, plan.InspectorType, PatrolDateMode, UserInfo.GetTimeAsDBFormat(plan.FromDate), UserInfo.GetTimeAsDBFormat(plan.ToDate));
                    for (int i = 0; PatrolDateMode == 2 && i < plan.DayList.Count; i++)
                    {
                        RunSql(cmd, "INSERT INTO PlanDayList (PlanID, [Day]) VALUES (?,?)", planID, plan.DayList[i]);
                    }
                    foreach (Node spot in group.Nodes)
                    {
                        int inspector = Convert.ToInt32(spot.Cells[5].Tag);
                        RunSql(cmd, "INSERT INTO PlanSpot (PlanSpotID, RouteID, SpotID, PlanID, FromTime, ToTime, NextDay, IspectorID) VALUES (?,?,?,?,?,?,?,?)",
                            planSpotID++, routeID, int.Parse(spot.Name), planID, PlanTime(spot.Cells[2].Text), PlanTime(spot.Cells[3].Text), spot.Cells[4].Checked ? 1 : 0, inspector);
                        for (DateTime day = plan.FromDate.Date; day <= plan.ToDate.Date; day = day.AddDays(1))
                        {
                            if (PatrolDateMode != 0 && !plan.DayList.Contains(PatrolDateMode == 1 ? (int)day.DayOfWeek : day.Day))
                            {
                                continue;
                            }
                            // A batch slot that starts after midnight begins the next day; a spot
                            // marked Next Day ends the day after the plan's day.
                            DateTime begin = day.AddDays(plan.NextDay1 ? 1 : 0) + Convert.ToDateTime(spot.Cells[2].Text).TimeOfDay;
                            DateTime end = day.AddDays(spot.Cells[4].Checked ? 1 : 0) + Convert.ToDateTime(spot.Cells[3].Text).TimeOfDay;
                            RunSql(cmd, "INSERT INTO PlanDetails (PlanDetailsID, PlanID, RouteID, LocusID, PatrolManID, BTime, ETime, PlanMonth) VALUES (?,?,?,?,?,?,?,?)",
                                detailsID++, planID, routeID, int.Parse(spot.Name), inspector, UserInfo.GetTimeAsDBFormat(begin), UserInfo.GetTimeAsDBFormat(end), begin.Month);
                        }
                    }
                    planID++;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
            buttonX27.Enabled = false;
            LoadPlan(routeID);
        }

        /// <summary>
        /// Lists the route's plan details of the month chosen in dateTimeInput6.
        /// </summary>
        private void buttonX41_Click(object sender, EventArgs e)
        {
            if (advTree1.SelectedIndex <= 0)
            {
                return;
            }
            bInTemplate = false;
            LoadPlan(Convert.ToInt32(advTree1.SelectedNode.Name), dateTimeInput6.Value.Year, dateTimeInput6.Value.Month);
        }
    }
}
