/*
 * Loads route, check-item, option, unit, exception and fingerprint data from SQL Server through
 * the shared connection cnn. It either shows this data in the form's grids and lists or builds the
 * in-memory spot lists (_SpotsF5, upSpots) that describe a route for the device. When
 * DispatchToChild is set, the route queries widen from _RouteID or the given route to that route
 * plus all its descendants, using the comma list from GetAllChildRoutes. Tab changes drive the
 * grid loaders. Clearing the device and reading its fingerprint list each build a command with
 * xdd, enable tLoop and send the command through WritePort.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO.Ports;
using System.Collections.Generic;
using DevComponents.DotNetBar;
using System.Data.SqlClient;
using System.Media;


namespace CardReader
{
    public partial class Communication6500F : Form
    {
        #region Functions
        /// <summary>
        /// 提取巡檢數據表
        /// </summary>
        /// <param name="SourceRouteID">巡检線路</param>
        private void GenRouteSpotInfo(ulong TargetID, ulong SourceRouteID)
        {
            // Rebuilds _SpotsF5 with one CSpot10501 per RouteSetting row, in Orders order. Each
            // spot gets its check items, and each non-numeric item gets up to five option IDs. The
            // nested queries reuse cmd and da. The outer rows are already copied into routein, so
            // rewriting CommandText inside the loop does not disturb it.
            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable routein = new DataTable();
            DataTable checkin = new DataTable();
            DataTable optionin = new DataTable();

            int SpotID = 0;

            // Cleared before any query runs. If a query or a parse throws partway, the catch below
            // leaves _SpotsF5 holding only the spots finished before the failure.
            _SpotsF5.Clear();
            cmd.Connection = cnn;
            try
            {
                if (!DispatchToChild)
                {
                    cmd.CommandText = "SELECT Cards.CardID, Cards.Name, RouteSetting.LocusID, RouteSetting.isFingerCheck, RouteID FROM RouteSetting INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID Where RouteSetting.RouteID = " + SourceRouteID + " ORDER BY RouteSetting.Orders";

                }
                else
                {
                    // In dispatch mode the IN list holds the route first and then its descendants,
                    // e.g. "5,7,12,9". Spots from all these routes are merged and sorted by Orders
                    // alone.
                    string SQlFilter = GetAllChildRoutes(SourceRouteID.ToString());
                    cmd.CommandText = "SELECT Cards.CardID, Cards.Name, RouteSetting.LocusID, RouteSetting.isFingerCheck, RouteID FROM RouteSetting INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID Where RouteSetting.RouteID IN (" + SQlFilter + ") ORDER BY RouteSetting.Orders";

                }
                da.SelectCommand = cmd;
                da.Fill(routein);
                {
                    CSpot10501 cs;
                    CCheckItem ci;
                    for (int i = 0; i < routein.Rows.Count; i++)
                    {
                        cs = new CSpot10501();
                        cs.SpotCard = routein.Rows[i]["CardID"].ToString().ToUpper();
                        cs.SpotName = routein.Rows[i]["Name"].ToString();
                        cs.Items = new List<CCheckItem>();
                        // Only Z6500F and FG5 read isFingerCheck; a value of 1 means confirmation
                        // is needed. Every other device type gets false without looking at the
                        // column.
                        switch (UserInfo.DeviceType)
                        { 
                            case G.DEVICE_TYPE.Z6500F:
                            case G.DEVICE_TYPE.FG5:
                                cs.NeedComfirm = ushort.Parse(routein.Rows[i]["isFingerCheck"].ToString()) == 1;
                                break;
                            default:
                                cs.NeedComfirm = false;
                                break;
                        }
                        SpotID = int.Parse(routein.Rows[i]["LocusID"].ToString());
                        // For a single route the check items are filtered by the _RouteID field.
                        // In dispatch mode they are filtered by the RouteID of the spot's own row,
                        // so each spot's items come from the child route that holds it.
                        if (!DispatchToChild)
                        {
                           cmd.CommandText = "SELECT MaxValue, MinValue, DefaultValue, ItemType, RouteUnitID, ItemID FROM RouteCheckItem Where RouteID=" + _RouteID + " And LocusID=" + SpotID + " ORDER BY Orders";
                        }
                        else
                        {
                           cmd.CommandText = "SELECT MaxValue, MinValue, DefaultValue, ItemType, RouteUnitID, ItemID FROM RouteCheckItem Where RouteID=" + routein.Rows[i]["RouteID"].ToString() + " And LocusID=" + SpotID + " ORDER BY Orders";
                        }
                        da.SelectCommand = cmd;
                        // Fill appends rows to a table that already has rows. Clearing first keeps
                        // checkin to this spot's items; otherwise TotalItem and the item list
                        // would build up across spots.
                        checkin.Rows.Clear();
                        da.Fill(checkin);
                        cs.TotalItem = (ushort)checkin.Rows.Count;
                        if (checkin.Rows.Count > 0)
                        {
                            for (int k = 0; k < checkin.Rows.Count; k++)
                            {
                                ci = new CCheckItem();
                                // ItemType 0 marks a numeric item. Any other value is treated as
                                // an option item and gets the option lookup below.
                                ci.IsNumericItem = ushort.Parse(checkin.Rows[k]["ItemType"].ToString()) == 0;

                                // byte.Parse throws for an ItemID above 255. The catch below turns
                                // that into an error box, and no further spots are built.
                                ci.ItemID = byte.Parse(checkin.Rows[k]["ItemID"].ToString());
                                ci.MaxValue = double.Parse(checkin.Rows[k]["MaxValue"].ToString());
                                ci.MinValue = double.Parse(checkin.Rows[k]["MinValue"].ToString());
                                ci.RefrenceValue = double.Parse(checkin.Rows[k]["DefaultValue"].ToString());
                                // The "0" prefix turns an empty RouteUnitID (a null column gives
                                // "") into "0", which parses to 0. A value of "3" becomes "03",
                                // which still parses to 3.
                                ci.UnitID = byte.Parse("0" + checkin.Rows[k]["RouteUnitID"].ToString());
                                if (!ci.IsNumericItem)
                                {
                                    // For option items, DefaultValue is cast to byte and becomes
                                    // the default option, e.g. 2.0 gives 2.
                                    ci.OptionDefault = (byte)ci.RefrenceValue;

                                    if (!DispatchToChild)
                                    {
                                        cmd.CommandText = "SELECT LogicOptionID FROM SpotOptionItemGroup Where RouteID=" + SourceRouteID + " And SpotID=" + SpotID + " And ItemID=" + ci.ItemID;
                                    }
                                    else
                                    {
                                        cmd.CommandText = "SELECT LogicOptionID FROM SpotOptionItemGroup Where RouteID=" + routein.Rows[i]["RouteID"].ToString() + " And SpotID=" + SpotID + " And ItemID=" + ci.ItemID;
                                    }
                                    da.SelectCommand = cmd;
                                    // Cleared for the same reason as checkin, since Fill appends
                                    // to the rows of the previous item.
                                    optionin.Rows.Clear();
                                    da.Fill(optionin);
                                    // All five slots start at 255, and the switch overwrites only
                                    // as many slots as there are rows. With 3 rows, Option1 to
                                    // Option3 come from the rows and Option4 and Option5 stay 255.
                                    // With more than 5 rows only the first five returned are kept.
                                    // With no rows, OptionDefault is reset to 0.
                                    ci.Option1 = 255;
                                    ci.Option2 = 255;
                                    ci.Option3 = 255;
                                    ci.Option4 = 255;
                                    ci.Option5 = 255;
                                    switch (optionin.Rows.Count)
                                    {
                                        case 0:
                                            ci.Option1 = 255;
                                            ci.Option2 = 255;
                                            ci.Option3 = 255;
                                            ci.Option4 = 255;
                                            ci.Option5 = 255;
                                            ci.OptionDefault = 0;
                                            break;
                                        case 1:
                                            ci.Option1 = byte.Parse(optionin.Rows[0][0].ToString());
                                            break;
                                        case 2:
                                            ci.Option1 = byte.Parse(optionin.Rows[0][0].ToString());
                                            ci.Option2 = byte.Parse(optionin.Rows[1][0].ToString());
                                            break;
                                        case 3:
                                            ci.Option1 = byte.Parse(optionin.Rows[0][0].ToString());
                                            ci.Option2 = byte.Parse(optionin.Rows[1][0].ToString());
                                            ci.Option3 = byte.Parse(optionin.Rows[2][0].ToString());
                                            break;
                                        case 4:
                                            ci.Option1 = byte.Parse(optionin.Rows[0][0].ToString());
                                            ci.Option2 = byte.Parse(optionin.Rows[1][0].ToString());
                                            ci.Option3 = byte.Parse(optionin.Rows[2][0].ToString());
                                            ci.Option4 = byte.Parse(optionin.Rows[3][0].ToString());
                                            break;
                                        case 5:
                                            ci.Option1 = byte.Parse(optionin.Rows[0][0].ToString());
                                            ci.Option2 = byte.Parse(optionin.Rows[1][0].ToString());
                                            ci.Option3 = byte.Parse(optionin.Rows[2][0].ToString());
                                            ci.Option4 = byte.Parse(optionin.Rows[3][0].ToString());
                                            ci.Option5 = byte.Parse(optionin.Rows[4][0].ToString());
                                            break;
                                        default:
                                            ci.Option1 = byte.Parse(optionin.Rows[0][0].ToString());
                                            ci.Option2 = byte.Parse(optionin.Rows[1][0].ToString());
                                            ci.Option3 = byte.Parse(optionin.Rows[2][0].ToString());
                                            ci.Option4 = byte.Parse(optionin.Rows[3][0].ToString());
                                            ci.Option5 = byte.Parse(optionin.Rows[4][0].ToString());
                                            break;
                                    }
                                }
                                cs.Items.Add(ci);
                            }
                        }
                        _SpotsF5.Add(cs);
                    }
                }
            }
            catch (Exception e)
            {
                // The error is only shown with the form caption and not rethrown, so callers
                // cannot tell a partial list from a complete one.
                MessageBox.Show(e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
        }
        /// <summary>
        /// 加载巡檢線路
        /// </summary>
        /// <param name="RouteID">巡检線路</param>
        private void LoadRouteSettingDetails(string RouteID)
        {
            // The as cast yields null when dgSpots is not bound to a DataTable. In that case the
            // static overload only clears upSpots.
            LoadRouteSettingDetails(cnn, dgSpots.DataSource as DataTable, upSpots, RouteID);
        }

        /// <summary>
        /// Rebuilds upSpots from the spots of a route grid's DataTable dg, attaching each spot's
        /// exception IDs. When the grid has no DataTable bound, upSpots is simply left empty.
        /// </summary>
        internal static void LoadRouteSettingDetails(SqlConnection cnn, DataTable dg, List<CSpot10105> upSpots, string RouteID)
        {
            upSpots.Clear();
            using (DataTable ti = new DataTable())
            {
                if (dg != null)
                {
                    using (SqlCommand cmd = new SqlCommand() { Connection = cnn })
                    {
                        CSpot10105 cs;
                        DataView dv;
                        // The RouteID is passed as a parameter here, unlike the concatenated
                        // filters elsewhere in this form. All exceptions for the route are read
                        // once and then split per spot in memory.
                        cmd.CommandText = "SELECT SpotID, RouteExceptionID, Orders FROM SpotExceptions WHERE RouteID=@RouteID ORDER BY SpotID, Orders";
                        cmd.Parameters.AddWithValue("@RouteID", RouteID);
                        using (SqlDataAdapter da = new SqlDataAdapter() { SelectCommand = cmd })
                        {
                            da.Fill(ti);
                        }
                        for (int i = 0; i < dg.Rows.Count; i++)
                        {
                            // DefaultView is a single view object shared by all iterations. Each
                            // pass replaces RowFilter and Sort rather than stacking onto the
                            // previous spot's filter.
                            dv = ti.DefaultView;
                            // NeedComfirm is false only when isFingerCheck reads exactly "0". A
                            // null column gives "" and so yields true.
                            cs = new CSpot10105() { SpotID = ulong.Parse(dg.Rows[i]["LocusID"].ToString()), SpotCard = dg.Rows[i]["CardID"].ToString(), SpotName = dg.Rows[i]["Name"].ToString(), NeedComfirm = dg.Rows[i]["isFingerCheck"].ToString().Equals("0") ? false : true };
                            dv.RowFilter = "SpotID=" + cs.SpotID;
                            dv.Sort = "Orders";
                            // At most 15 exceptions are attached per spot, taken in Orders order.
                            // For example, a spot with 20 exceptions keeps the 15 with the lowest
                            // Orders.
                            for (int j = 0; j < dv.Count && j < 15; j++)
                            {
                                cs.Items.Add(new CException() { ExceptionID = int.Parse(dv[j]["RouteExceptionID"].ToString()) });
                            }
                            upSpots.Add(cs);
                        }
                    }
                }
            }
        }
        #endregion

        private void btnAddDevice_Click(object sender, EventArgs e)
        {
          
        }

        private void button1_Click(object sender, EventArgs e)
        {
            IsReady = false;
            RefreshDevice();
        }

        private void btnClearDevice_Click(object sender, EventArgs e)
        {
            // Requires the ClearMeter right. User ID 1 passes regardless of rights.
            if (!UserInfo.UserRight.ClearMeter && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Button2 is the default, so pressing Enter answers No and nothing is cleared.
            if (MessageBox.Show(cStr.GetStr(mName, "AskForClear", "Are you sure to remove all the records in the current device?"), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }
            // ClearData builds the command bytes for _DeviceID. WritePort receives them together
            // with xdd.lastCmd, which is read after ClearData has run.
            byte[] rec = xdd.ClearData(_DeviceID);
            tLoop.IsEnabled = true;
            WritePort(rec, xdd.lastCmd);
        }

        private void tabControl1_SelectedTabChanged(object sender, TabStripTabChangedEventArgs e)
        {
            // Upload is hidden on the two record tabs and shown on all others. btnUpload.Enabled
            // is only ever set to true in this handler.
            if (tabControl1.SelectedTab.Equals(tabRecordsFG) || tabControl1.SelectedTab.Equals(tabItem1))
            {
                btnUpload.Visible = false;
            }
            else
            {
                btnUpload.Visible = true;
            }
            // The fingerprint tab swaps the normal operation panel for the finger operation panel;
            // every other tab swaps them back.
            if (tabControl1.SelectedTab.Equals(tabFingerprint))
            {
                panelNormalOperate.Visible = false;
                panelFingerOperate.Visible = true;
            }
            else
            {
                panelNormalOperate.Visible = true;
                panelFingerOperate.Visible = false;
            }
            // The route-info and foundation tabs reload the same four grids from the database on
            // every visit, so edits made elsewhere show up when the tab is reselected.
            if (tabControl1.SelectedTab.Equals(tabRouteInfoFG))
            {
                LoadFsRouteInfo();
                LoadCheckItemsInRoute(_RouteID);
                LoadOptionItemsInRoute(_RouteID);
                LoadUnitTable(_RouteID);
                btnUpload.Enabled = true;
            }
            if (tabControl1.SelectedTab.Equals(tabFoundationData))
            {
                LoadFsRouteInfo();
                LoadCheckItemsInRoute(_RouteID);
                LoadOptionItemsInRoute(_RouteID);
                LoadUnitTable(_RouteID);
                btnUpload.Enabled = true;
            }
            if (tabControl1.SelectedTab.Equals(tabInspectorInfo))
            {
                btnUpload.Enabled = true;
            }
        }

        /// <summary>
        /// Fills dgCheckItems with the check items of RouteID. Both branches run the same query, so
        /// DispatchToChild does not change the result. The RIGHT OUTER JOIN keeps CheckTable rows
        /// whose ItemID has no ItemTable match, with empty name and type.
        /// </summary>
        private void LoadCheckItemsInRoute(ulong RouteID)
        {
            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable dt = new DataTable();
            try
            {
                if (!DispatchToChild)
                {
                    cmd.CommandText = "SELECT CheckTable.CheckTableID, ItemTable.ItemName, ItemTable.ItemType, ItemType.ItemTypeName FROM ItemType INNER JOIN ItemTable ON ItemType.ItemTypeID = ItemTable.ItemType RIGHT OUTER JOIN CheckTable ON ItemTable.ItemID = CheckTable.ItemID WHERE CheckTable.RouteID = " + RouteID + " ORDER BY CheckTable.CheckTableID";

                }
                else
                {

                    cmd.CommandText = "SELECT CheckTable.CheckTableID, ItemTable.ItemName, ItemTable.ItemType, ItemType.ItemTypeName FROM ItemType INNER JOIN ItemTable ON ItemType.ItemTypeID = ItemTable.ItemType RIGHT OUTER JOIN CheckTable ON ItemTable.ItemID = CheckTable.ItemID WHERE CheckTable.RouteID = " + RouteID + " ORDER BY CheckTable.CheckTableID";
                }
                cmd.Connection = cnn;
                da.SelectCommand = cmd;
                da.Fill(dt);
                dgCheckItems.DataSource = dt;
                // Column headers come from a newline-separated localized string, one entry per
                // column, matched by index. The built-in text is used when fewer than three
                // entries come back; its empty third entry belongs to the ItemType column hidden
                // below.
                string[] headerTexts = cStr.GetStr(mName, "CheckTableListHead", "").Split('\n');
                if (headerTexts.Length < 3)
                {
                    string htexts = "Index\nItem Name\n\nItem Type";
                    headerTexts = htexts.Split('\n');
                }
                for (int i = 0; i < dgCheckItems.Columns.Count; i++)
                {
                    dgCheckItems.Columns[i].HeaderText = headerTexts[i];
                }
                // Column 2 holds the raw ItemType and is hidden. Column 3 is rewritten from it:
                // "0" gives ItemTypeName[0]. Anything else, including the empty value of an
                // unmatched row, gives ItemTypeName[1].
                dgCheckItems.Columns[2].Visible = false;
                for (int i = 0; i < dgCheckItems.Rows.Count; i++)
                {
                    dgCheckItems.Rows[i].Cells[3].Value = dgCheckItems.Rows[i].Cells[2].Value.ToString().Equals("0") ? ItemTypeName[0] : ItemTypeName[1];
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
            dt.Dispose();
            da.Dispose();

        }

        /// <summary>
        /// Fills dgOptionItems with the route's RouteLogicItems joined to their LogicTable names.
        /// Both branches use the same single-route query.
        /// </summary>
        private void LoadOptionItemsInRoute(ulong RouteID)
        {
            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable dt = new DataTable();
            try
            {
                if (!DispatchToChild)
                {
                    cmd.CommandText = "SELECT RouteLogicItems.RouteLogicItemID, LogicTable.LogicName FROM RouteLogicItems INNER JOIN LogicTable ON RouteLogicItems.LogicID = LogicTable.LogicID Where RouteID=" + RouteID + " Order By RouteLogicItemID";
                }
                else
                {

                    cmd.CommandText = "SELECT RouteLogicItems.RouteLogicItemID, LogicTable.LogicName FROM RouteLogicItems INNER JOIN LogicTable ON RouteLogicItems.LogicID = LogicTable.LogicID Where RouteID=" + RouteID + " Order By RouteLogicItemID";
                }
                cmd.Connection = cnn;
                da.SelectCommand = cmd;
                da.Fill(dt);
                dgOptionItems.DataSource = dt;
                // Header text comes from a localized string with newline-separated entries. The
                // built-in pair is used when fewer than two entries come back.
                string[] headerTexts = cStr.GetStr(mName, "LogicListHead", "").Split('\n');
                if (headerTexts.Length < 2)
                {
                    string htexts = "Index\nOption Name";
                    headerTexts = htexts.Split('\n');
                }
                dgOptionItems.Columns[0].HeaderText = headerTexts[0];
                dgOptionItems.Columns[1].HeaderText = headerTexts[1];
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
            dt.Dispose();
            da.Dispose();
        }

        /// <summary>
        /// Fills dgUnits with the route's RouteUnit entries and their UnitTable names. Headers
        /// follow the same localized-or-fallback pattern as the other grids.
        /// </summary>
        private void LoadUnitTable(ulong RouteID)
        {
            SqlCommand cmd = new SqlCommand();
            DataTable dt = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter();
            try
            {
                if (!DispatchToChild)
                {
                    cmd.CommandText = "SELECT RouteUnit.RouteUnitID, UnitTable.UnitName FROM RouteUnit INNER JOIN UnitTable ON RouteUnit.UnitID = UnitTable.UnitID Where RouteID=" + RouteID + " Order By RouteUnitID";
                }
                else
                {
                    cmd.CommandText = "SELECT RouteUnit.RouteUnitID, UnitTable.UnitName FROM RouteUnit INNER JOIN UnitTable ON RouteUnit.UnitID = UnitTable.UnitID Where RouteID=" + RouteID + " Order By RouteUnitID";
                }
                cmd.Connection = cnn;
                da.SelectCommand = cmd;
                da.Fill(dt);
                dgUnits.DataSource = dt;
                string[] headerText = cStr.GetStr(mName, "UnitListHead", "").Split('\n');
                if (headerText.Length < 2)
                {
                    string htext = "Index\nUnit Name";
                    headerText = htext.Split('\n');
                }
                dgUnits.Columns[0].HeaderText = headerText[0];
                dgUnits.Columns[1].HeaderText = headerText[1];
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            dt.Dispose();
            da.Dispose();
            cmd.Dispose();
        }

        /// <summary>
        /// Lists the spots of _RouteID, or of it and its descendants in dispatch mode, each with
        /// its count of check items. The LEFT OUTER JOIN keeps spots with no items. COUNT over the
        /// joined ItemID skips nulls, so such spots show 0.
        /// </summary>
        private void LoadFsRouteInfo()
        {
            SqlCommand cmd = new SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataSet ds = new DataSet();
            try
            {
                string RouteIDFilter;
                if (!DispatchToChild)
                {
                    // Orders is in the GROUP BY so the grouped result can be sorted by it. HAVING
                    // filters the groups by route after grouping.
                    cmd.CommandText = "SELECT Route.RouteID, RouteSetting.LocusID, Cards.CardID, Cards.Name, COUNT(RouteCheckItem.ItemID) AS ItemCount, RouteSetting.isFingerCheck FROM RouteSetting INNER JOIN Route ON RouteSetting.RouteID = Route.RouteID INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID LEFT OUTER JOIN RouteCheckItem ON RouteSetting.RouteID = RouteCheckItem.RouteID AND RouteSetting.LocusID = RouteCheckItem.LocusID GROUP BY Route.RouteID, RouteSetting.LocusID, Cards.CardID, Cards.Name, RouteSetting.isFingerCheck, RouteSetting.Orders HAVING Route.RouteID = " + _RouteID + " ORDER BY RouteSetting.Orders";
                }
                else
                {
                    RouteIDFilter = GetAllChildRoutes(_RouteID.ToString());
                    cmd.CommandText = "SELECT Route.RouteID, RouteSetting.LocusID, Cards.CardID, Cards.Name, COUNT(RouteCheckItem.ItemID) AS ItemCount, RouteSetting.isFingerCheck FROM RouteSetting INNER JOIN Route ON RouteSetting.RouteID = Route.RouteID INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID LEFT OUTER JOIN RouteCheckItem ON RouteSetting.RouteID = RouteCheckItem.RouteID AND RouteSetting.LocusID = RouteCheckItem.LocusID GROUP BY Route.RouteID, RouteSetting.LocusID, Cards.CardID, Cards.Name, RouteSetting.isFingerCheck, RouteSetting.Orders HAVING Route.RouteID IN (" + RouteIDFilter + ") ORDER BY RouteSetting.Orders";
                }
                cmd.Connection = cnn;
                da.SelectCommand = cmd;
                da.Fill(ds);
                dgRouteSpots.DataSource = ds.Tables[0];
                // The first two selected columns, RouteID and LocusID, stay in the bound table but
                // are hidden from the user.
                dgRouteSpots.Columns[0].Visible = false;
                dgRouteSpots.Columns[1].Visible = false;
                string[] headerText = cStr.GetStr(mName, "SpotListHead", "").Split('\n');
                // One header per selected column is needed. Fewer than six localized entries falls
                // back to the built-in six.
                if (headerText.Length < 6)
                {
                    string htext = "RouteID\nSpotID\nSpot Card\nAddress\nCheck Items\nNeed Confirm";
                    headerText = htext.Split('\n');
                }
                for (int i = 0; i < dgRouteSpots.Columns.Count; i++)
                    dgRouteSpots.Columns[i].HeaderText = headerText[i];

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            ds.Dispose();
            da.Dispose();
            cmd.Dispose();
        }

        /// <summary>
        /// Builds the comma list used in IN filters: the route itself followed by all its
        /// descendants, depth first. For route 5 with children 7 and 9, where 7 has child 12, the
        /// result is "5,7,12,9". A route with no children gives just "5".
        /// </summary>
        private string GetAllChildRoutes(string RouteID)
        {
            string RouteIDFilter = "";
            using (SqlCommand cmd = new SqlCommand() { Connection = cnn })
            {
                // The whole Route table is loaded once, so the recursive search runs in memory
                // instead of querying once per level.
                cmd.CommandText = "SELECT * FROM Route";
                using (SqlDataAdapter da = new SqlDataAdapter() { SelectCommand = cmd })
                {
                    using (DataTable routes = new DataTable())
                    {
                        da.Fill(routes);
                        RouteIDFilter = RetrieveChildRoute(RouteID, routes);
                        // RetrieveChildRoute pads its result with extra spaces, e.g. " 7  12  9 ".
                        // Splitting on single spaces leaves empty pieces, which this loop drops so
                        // that no doubled commas appear later.
                        string[] AllChildRoute = RouteIDFilter.Split(' ');
                        RouteIDFilter = "";
                        for (int i = 0; i < AllChildRoute.Length; i++)
                        {
                            if (AllChildRoute[i].Length > 0)
                                RouteIDFilter += " " + AllChildRoute[i];
                        }
                    }
                }
            }
            RouteIDFilter = RouteIDFilter.Trim();
            RouteIDFilter = RouteID + " " + RouteIDFilter;
            // Trimming before replacing spaces prevents a leading or trailing comma.
            RouteIDFilter = RouteIDFilter.Trim().Replace(' ', ',');
            return RouteIDFilter;
        }

        /// <summary>
        /// Returns the IDs of every route below RouteID as space-separated text. Each child is
        /// followed by its own descendants, and a route with no children returns "". The filter
        /// text is built from RouteID, so RouteID must be text that DataTable.Select can parse as a
        /// value for ParentID.
        /// </summary>
        private string RetrieveChildRoute(string RouteID, DataTable dt)
        {
            string ResultID = "";
            DataRow[] Rows = dt.Select("ParentID=" + RouteID);
            if (Rows.Length > 0)
            {
                foreach (DataRow dr in Rows)
                {
                    ResultID += " " + dr["RouteID"].ToString();
                    ResultID += " " + RetrieveChildRoute(dr["RouteID"].ToString(), dt);
                }
            }
            return ResultID;
        }



        private void cboFingerDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reloads the database fingerprint list for the meter chosen in the combo box.
            LoadFingerIDsByDeviceID((cboFingerDevice.SelectedItem).ToString());        
        }

       

        private void btnGetFingerFromDevice_Click(object sender, EventArgs e)
        {
            // The panel is disabled immediately. The request itself runs on the first tick of a
            // new 100 ms DispatcherTimer, after this click handler has returned.
            panelFingerOperate.Enabled = false;
            System.Windows.Threading.DispatcherTimer t = new System.Windows.Threading.DispatcherTimer();
            t.Interval = TimeSpan.FromMilliseconds(100);
            t.Tick += new EventHandler(tGetFinger_Tick);
            t.IsEnabled = true;
        }

        private void tGetFinger_Tick(object sender, EventArgs e)
        {
            // The handler detaches itself and stops the timer, so each click leads to exactly one
            // request. Removing a freshly created delegate works because delegates compare equal
            // by target and method.
            System.Windows.Threading.DispatcherTimer t = (System.Windows.Threading.DispatcherTimer)sender;
            t.Tick -= new EventHandler(tGetFinger_Tick);
            t.IsEnabled = false;
            // Like clearing records, this requires the UpdateFinger right, except for user 1. The
            // panel disabled above is re-enabled on these early returns.
            if (!UserInfo.UserRight.UpdateFinger && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                panelFingerOperate.Enabled = true;
                return;
            }
            if (isBusy)
            {
                MessageBox.Show(cStr.GetStr("Global", "Busy", "Data processing....Please wait"));
                panelFingerOperate.Enabled = true;
                return;
            }
            tOut.Enabled = false;
            // Earlier fingerprint results are cleared before the list request goes out.
            FingerList.Clear();
            progressBar2.Visible = true;
            lstFingersFromDevice.Items.Clear();
            byte[] rec = xdd.GetFingerprintList(_DeviceID);
            tLoop.IsEnabled = true;
            byte[] bData = new byte[8192];
            vdevice.Read(bData);
            // The command ID is passed explicitly as XDevice.XCMD.cmdGetFingerprintList, whereas
            // clearing passes xdd.lastCmd.
            WritePort(rec, XDevice.XCMD.cmdGetFingerprintList);
        }

        private void RefreshFingerDevice()
        {
            using (SqlCommand cmd = new SqlCommand() { Connection = cnn })
            {
                // ExecuteReader needs cnn to be open already. SqlDataAdapter.Fill, used by the
                // loaders above, opens a closed connection itself and closes it again.
                cmd.CommandText = "SELECT DISTINCT MeterID FROM FingerData ORDER BY MeterID";
                cboFingerDevice.Items.Clear();
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        cboFingerDevice.Items.Add(dr[0].ToString());
                    }
                }
            }
        }

        private void LoadFingerIDsByDeviceID(string DeviceID)
        {
            using (SqlCommand cmd = new SqlCommand() { Connection = cnn })
            {
                ListViewItem lvt;
                lstFingerFromDB.Items.Clear();
                // Users are filtered inside the joined subquery, keeping only those with Removed =
                // 0 and UserID > 1. Fingerprints of removed users or of user 1 are therefore still
                // listed, with an empty name.
                cmd.CommandText = "SELECT FingerData.FingerListID, FingerData.UserID, us1.UserName FROM FingerData LEFT OUTER JOIN (SELECT UserID, UserName, CardID, TeamID, Remark, Orders, Removed FROM Users WHERE (Removed = 0) AND (UserID > 1)) AS us1 ON FingerData.UserID = us1.UserID WHERE MeterID=@MeterID ORDER BY FingerData.FingerListID";
                cmd.Parameters.AddWithValue("@MeterID", DeviceID);
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        lvt = new ListViewItem() { Text = dr["FingerListID"].ToString() };
                        lvt.SubItems.Add(DeviceID);
                        lvt.SubItems.Add(dr["UserName"].ToString());
                        // Tag holds FingerData's own UserID as text, so it is set even when no
                        // user name matched.
                        lvt.Tag = dr["UserID"].ToString();
                        lstFingerFromDB.Items.Add(lvt);
                    }
                }
            }
        }

        private void cboTeam1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboTeam1.SelectedNode == null)
                return;
            // The selected tree node's Name is used as the team ID for the lookup.
            string TeamID = cboTeam1.SelectedNode.Name;
            List<MemberWithFingerInfo> user = GetUsersWithFinger(TeamID);
            dataGridView1.Rows.Clear();
            for (int i = 0; i < user.Count; i++)
            {
                // A finger ID of -1 means the slot is empty and is shown blank. The device column
                // shows DeviceID1 only when FingerID1 is set, and MemberID goes in the last
                // column.
                dataGridView1.Rows.Add(new object[] { user[i].MemberName, (user[i].FingerID1 == -1 ? "" : user[i].FingerID1.ToString()), (user[i].FingerID2 == -1 ? "" : user[i].FingerID2.ToString()), (user[i].FingerID3 == -1 ? "" : user[i].FingerID3.ToString()), (user[i].FingerID1 == -1 ? "" : user[i].DeviceID1.ToString()), user[i].MemberID });
            }
        }
    }
}
