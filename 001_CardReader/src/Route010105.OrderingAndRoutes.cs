/*
 * Handles the route form's reordering, copy and paste, route add, rename and delete, and
 * exception-name actions, keeping the trees and list on screen in step with SQL Server tables
 * through the shared connection cnn. Reordering swaps the contents of adjacent checked rows in
 * place, either in the exception list or among the top-level spot nodes. It then rewrites every
 * row's Orders column as its position plus one. Copy records the selected route and spot names in
 * CopiedRoute and CopiedSpot, and paste later reads them to add that spot's exceptions to the spot
 * now selected. Route deletion clears all descendant routes bottom-up, then the selected route's
 * rows, then its tree node. Most actions refuse the route named "0" and check SetRoute rights
 * before writing to the database.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevComponents.AdvTree;
using DevComponents.DotNetBar;
using System.Data;
using System.Data.SqlClient;
using DevComponents.DotNetBar.Controls;
using DevComponents.Editors;
using DevComponents.Editors.DateTimeAdv;

namespace CardReader
{
    public partial class Route010105 : Office2007Form
    {
        //上移路线项目
        private void btnMoveItemUp_Click(object sender, EventArgs e)
        {
            // Moves every checked exception up one place in lstExceptions and stores the new
            // order. It needs a selected route that is not the system route and a selected spot,
            // because both node names key the SpotExceptions update.
            if (tvwRoute.SelectedNode == null)
                return;

            //表示系统路线
            if (tvwRoute.SelectedNode.Name.Equals("0"))
                return;

            if (tvwSpots.SelectedNode == null)
                return;

            int nChecked = 0;
            // Rights are checked before any list change, so a refused user sees the list
            // unchanged.
            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
                return;
            }
            //说明没有了例外代码
            if (lstExceptions.Items.Count == 0)
                return;

            // A checked top item has nowhere to go, so the whole move is refused rather than
            // moving the other checked items past it.
            if (lstExceptions.Items[0].Checked)     //不允许上移的情况
                return;
            // Looks for a checked item from index 1 on and stops at the first one, so nChecked
            // ends as 0 or 1.
            for (int iLoop = 1; iLoop < lstExceptions.Items.Count; iLoop++)
                if (lstExceptions.Items[iLoop].Checked)
                {
                    nChecked++;
                    break;
                }

            //说明没有选中项目
            if (nChecked == 0)
                return;


            // Walking forward and swapping each checked item with the one above carries a run of
            // checked items up together. Example: [A, B*, C*] becomes [B*, A, C*] at index 1, then
            // [B*, C*, A] at index 2. nChecked keeps the first checked index (1 here), so item 0,
            // the new top of the block, is scrolled into view.
            nChecked = 0;
            //再判断是否能够完全挤上去
            for (int iLoop = 1; iLoop < lstExceptions.Items.Count; iLoop++)
            {
                if (lstExceptions.Items[iLoop].Checked)
                {
                    if (nChecked == 0)
                        nChecked = iLoop;
                    ExchangeExceptionItem(lstExceptions.Items[iLoop], lstExceptions.Items[iLoop - 1]);
                }
            }

            //选择新的

            lstExceptions.Items[nChecked - 1].EnsureVisible();
            // Every item's Orders is rewritten as its list position plus one, keyed by the route
            // exception ID held in Tag, so the stored order matches the list after any number of
            // swaps.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cnn;
            try
            {
                for (int iLoop = 0; iLoop < lstExceptions.Items.Count; iLoop++)
                {
                    cmd.CommandText = "UPDATE SpotExceptions SET Orders=@Orders WHERE RouteID=@RouteID AND SpotID=@SpotID AND RouteExceptionID=@RouteExceptionID";
                    // The same command is reused on each pass, so its parameters are cleared
                    // first; otherwise AddWithValue would add a second parameter with the same
                    // name.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@Orders", iLoop + 1);
                    cmd.Parameters.AddWithValue("@RouteID", tvwRoute.SelectedNode.Name);
                    cmd.Parameters.AddWithValue("@SpotID", tvwSpots.SelectedNode.Name);
                    cmd.Parameters.AddWithValue("@RouteExceptionID", lstExceptions.Items[iLoop].Tag.ToString());
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }
        }

        /// <summary>
        /// Swaps what two list items show (text, Tag, check state and selection) instead of moving
        /// the items, so list positions stay fixed. itm2 receives the string form of itm1's former
        /// Tag; the callers in this file read Tag only through ToString, so either form serves
        /// them.
        /// </summary>
        private void ExchangeExceptionItem(ListViewItem itm1, ListViewItem itm2)
        {
            string sTemp = "";
            string tTemp = "";
            Boolean bTemp;

            bTemp = itm1.Checked;
            bool sel = itm1.Selected;

            sTemp = itm1.Text;
            tTemp = itm1.Tag.ToString();
            itm1.Text = itm2.Text;
            itm1.Tag = itm2.Tag;
            itm1.Checked = itm2.Checked;
            itm1.Selected = itm2.Selected;
            itm2.Selected = sel;

            itm2.Tag = tTemp;
            itm2.Text = sTemp;
            itm2.Checked = bTemp;
        }

        //下移项目
        private void btnMoveItemDown_Click(object sender, EventArgs e)
        {
            // Mirror of btnMoveItemUp_Click: moves every checked exception down one place and
            // rewrites the stored order.
            if (tvwRoute.SelectedNode == null)
                return;

            //表示系统路线
            if (tvwRoute.SelectedNode.Name.Equals("0"))
                return;

            if (tvwSpots.SelectedNode == null)
                return;

            //说明没有了例外代码
            if (lstExceptions.Items.Count == 0)
                return;

            // A checked bottom item has nowhere to go, so the move is refused as a whole.
            if (lstExceptions.Items[lstExceptions.Items.Count - 1].Checked)     //不允许下移的情况
                return;



            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
                return;
            }

            int nCheck = 0;
            // Only tests that some item is checked; the loop breaks on the first hit.
            for (int iLoop = 0; iLoop < lstExceptions.Items.Count; iLoop++)
                if (lstExceptions.Items[iLoop].Checked)
                {
                    nCheck++;
                    break;
                }

            //说明没有选中项目
            if (nCheck == 0)
                return;

            // Walking backward from the second-to-last item and swapping each checked item with
            // the one below moves a checked run down together. Example: [A*, B*, C] becomes [A*,
            // C, B*] at index 1, then [C, A*, B*] at index 0. nCheck keeps the first index hit,
            // the highest checked index before the move (1 here), and item 2 is scrolled into
            // view.
            nCheck = 0;
            for (int iLoop = lstExceptions.Items.Count - 2; iLoop >= 0; iLoop--)
            {
                if (lstExceptions.Items[iLoop].Checked)
                {
                    ExchangeExceptionItem(lstExceptions.Items[iLoop], lstExceptions.Items[iLoop + 1]);

                    if (nCheck == 0)
                        nCheck = iLoop;
                }
            }

            //选择新的项目
            lstExceptions.Items[nCheck + 1].EnsureVisible();

            // Same full renumbering as the up move: each item's Orders becomes its position plus
            // one.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cnn;
            try
            {
                for (int iLoop = 0; iLoop < lstExceptions.Items.Count; iLoop++)
                {
                    cmd.CommandText = "UPDATE SpotExceptions SET Orders=@Orders WHERE RouteID=@RouteID AND SpotID=@SpotID AND RouteExceptionID=@RouteExceptionID";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@Orders", iLoop + 1);
                    cmd.Parameters.AddWithValue("@RouteID", tvwRoute.SelectedNode.Name);
                    cmd.Parameters.AddWithValue("@SpotID", tvwSpots.SelectedNode.Name);
                    cmd.Parameters.AddWithValue("@RouteExceptionID", lstExceptions.Items[iLoop].Tag.ToString());
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }
        }

        //保存点位的排序
        private void SaveSpotOrders(string RouteID)
        {
            // Writes each top-level spot node's position plus one into RouteSetting.Orders for the
            // given route, matching rows by the node Name as LocusID. Child nodes are not visited.
            // Both spot move handlers call it after swapping, so the stored order follows the
            // tree.
            SqlCommand cmd = new SqlCommand();
            try
            {
                cmd.Connection = cnn;

                string sSql = "";

                for (int iLoop = 0; iLoop < tvwSpots.Nodes.Count; iLoop++)
                {
                    sSql = "UPDATE RouteSetting SET Orders=@Orders WHERE LocusID=@LocusID AND RouteID=@RouteID";
                    cmd.CommandText = sSql;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@Orders", iLoop + 1);
                    cmd.Parameters.AddWithValue("@LocusID", tvwSpots.Nodes[iLoop].Name);
                    cmd.Parameters.AddWithValue("@RouteID", RouteID);
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }
        }


        //上移巡检点
        private void btnMoveSpotUp_Click(object sender, EventArgs e)
        {
            // Moves every checked top-level spot node up one place and saves the spot order.
            // Unlike the exception moves, it does not need a selected spot.
            if (tvwSpots.Nodes.Count == 0)
                return;

            if (tvwRoute.SelectedNode == null)
                return;

            //表示系统路线
            if (tvwRoute.SelectedNode.Name.Equals("0"))
                return;

            //不能移动
            if (tvwSpots.Nodes[0].Checked)
                return;

            int nChecked = 0;

            // Rights are checked only after the structural tests, so a move blocked by those tests
            // shows no message.
            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
                return;
            }

            // Same forward swap as the exception list: a checked run climbs one place, and
            // nChecked keeps its first index so the node above it is scrolled into view. If
            // nothing is checked, no swap or scroll happens, and SaveSpotOrders still rewrites the
            // unchanged order.
            nChecked = 0;
            //再判断是否能够完全挤上去
            for (int iLoop = 1; iLoop < tvwSpots.Nodes.Count; iLoop++)
            {
                if (tvwSpots.Nodes[iLoop].Checked)
                {
                    if (nChecked == 0)
                        nChecked = iLoop;
                    ExchangeSpotOrders(tvwSpots.Nodes[iLoop], tvwSpots.Nodes[iLoop - 1]);

                }
            }

            //选择新的
            if (nChecked > 0)
                tvwSpots.Nodes[nChecked - 1].EnsureVisible();
            SaveSpotOrders(tvwRoute.SelectedNode.Name);

        }

        /// <summary>
        /// Swaps the contents of two spot nodes (Name, cell 1 to 3 text, check state, and cell 4's
        /// check box when present), leaving the Node objects where they are. The cell count of
        /// node2 decides whether cell 4 is swapped for both nodes, so both are expected to have the
        /// same columns.
        /// </summary>
        private void ExchangeSpotOrders(Node node1, Node node2)
        {
            string sName = "";
            string tTemp = "";
            string tTemp2 = "";
            Boolean bTemp;
            string sTemp2 = "";
            Boolean bTemp2 = false;

            sTemp2 = node1.Cells[1].Text;
            tTemp = node1.Cells[2].Text;
            tTemp2 = node1.Cells[3].Text;
            sName = node1.Name;
            bTemp = node1.Checked;
            if (node2.Cells.Count > 4)
            {
                bTemp2 = node1.Cells[4].Checked;
            }
            // Selection is read before the swap. b1 means node2 was selected; after the swap its
            // content sits in node1, so the selection moves there, and b2 does the same the other
            // way. Reassigning SelectedNode makes the tree raise its selection event for the node
            // now showing the selected spot's data.
            Boolean b1 = node2.IsSelected;
            Boolean b2 = node1.IsSelected;
            node1.Name = node2.Name;
            node1.Cells[1].Text = node2.Cells[1].Text;
            node1.Cells[2].Text = node2.Cells[2].Text;
            node1.Cells[3].Text = node2.Cells[3].Text;
            if (node2.Cells.Count > 4)
            {
                node1.Cells[4].Checked = node2.Cells[4].Checked;
            }
            node1.Checked = node2.Checked;


            node2.Name = sName;
            node2.Cells[1].Text = sTemp2;
            node2.Cells[2].Text = tTemp;
            node2.Cells[3].Text = tTemp2;
            node2.Checked = bTemp;
            if (node2.Cells.Count > 4)
            {
                node2.Cells[4].Checked = bTemp2;
            }

            if (b1)
                tvwSpots.SelectedNode = node1;  //这个地方如果不赋值，则TreeView会认为选中的是当前树的最后一个节点,从而发送选中标志到最后一个节点
            //上,交换玩之后，表面上node1的选中与否的状态还在，但是树的事件不被激发，
            //简言之就是，先选择一这个节点要掉下去的元素，然后交换位置，然后再选择一这个新节点，那个事件就会被激发
            //新被激发的节点显示的东西确实是当前选中节点的东西
            if (b2)
                tvwSpots.SelectedNode = node2;
        }

        //下移巡检点
        private void btnMoveSpotDown_Click(object sender, EventArgs e)
        {
            // Mirror of btnMoveSpotUp_Click: moves each checked top-level spot down one place and
            // saves the order.
            if (tvwSpots.Nodes.Count == 0)
                return;

            if (tvwRoute.SelectedNode == null)
                return;

            //表示系统路线
            if (tvwRoute.SelectedNode.Name.Equals("0"))
                return;


            //不能移动
            if (tvwSpots.Nodes[tvwSpots.Nodes.Count - 1].Checked)
                return;

            int nChecked = 0;
            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
                return;
            }

            nChecked = 0;
            // The backward swap moves a checked run down together. nChecked keeps the first index
            // hit, the highest checked one before the move, and the node below it is scrolled into
            // view. The bound test covers a single unchecked node, where nChecked stays 0 and
            // there is no node 1.
            for (int iLoop = tvwSpots.Nodes.Count - 2; iLoop >= 0; iLoop--)
            {
                if (tvwSpots.Nodes[iLoop].Checked)
                {
                    if (nChecked == 0)
                        nChecked = iLoop;
                    ExchangeSpotOrders(tvwSpots.Nodes[iLoop], tvwSpots.Nodes[iLoop + 1]);


                }
            }

            //选择新的项目
            if (nChecked + 1 <= tvwSpots.Nodes.Count - 1)
                tvwSpots.Nodes[nChecked + 1].EnsureVisible();

            SaveSpotOrders(tvwRoute.SelectedNode.Name);
        }

        /// <summary>
        /// Remembers the selected route and spot as the source for btnPasteItem_Click. A spot is
        /// taken only when its cell 3 holds a count above zero, and paste sets that cell to the
        /// spot's exception count. Convert.ToInt32 throws if the cell text is not a number. No
        /// rights check is made because nothing is written here.
        /// </summary>
        private void btnCopyItem_Click(object sender, EventArgs e)
        {

            if (tvwRoute.SelectedNode == null)
                return;

            //表示系统路线
            if (tvwRoute.SelectedNode.Name.Equals("0"))
                return;

            if (tvwSpots.Nodes.Count == 0 || tvwSpots.SelectedNode == null)
                return;

            if (Convert.ToInt32(tvwSpots.SelectedNode.Cells[3].Text) <= 0)
                return;

            CopiedRoute = tvwRoute.SelectedNode.Name;
            CopiedSpot = tvwSpots.SelectedNode.Name;
        }

        private void btnPasteItem_Click(object sender, EventArgs e)
        {
            // Adds the copied spot's exceptions to the selected spot of the selected route, in
            // their stored order, skipping any already present, and appends them to lstExceptions.
            if (tvwRoute.SelectedNode == null)
                return;

            //表示系统路线
            if (tvwRoute.SelectedNode.Name.Equals("0"))
                return;

            if (tvwSpots.SelectedNode == null)
                return;



            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
                return;
            }

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cnn;
            DataTable tbl = new DataTable();
            SqlDataAdapter adp;
            string sRouteID, sSpotID;
            int nRoute, OrderMax, nAdded;
            SqlDataReader dr;


            try
            {
                //复制一定会复制例外的
                cmd.CommandText = "SELECT ExceptionTable.InnerID, ExceptionTable.ExceptionName FROM (SELECT SpotExceptions.SpotID, SpotExceptions.RouteID, RouteExceptions.ExceptionID, SpotExceptions.Orders FROM SpotExceptions INNER JOIN RouteExceptions ON SpotExceptions.RouteID = RouteExceptions.RouteID AND SpotExceptions.RouteExceptionID = RouteExceptions.RouteExceptionID WHERE SpotExceptions.RouteID=@CopiedRoute AND SpotID=@CopiedSpot) AS a INNER JOIN ExceptionTable ON a.ExceptionID = ExceptionTable.InnerID ORDER BY Orders";
                // The inner query joins SpotExceptions to RouteExceptions for the copied route and
                // spot to get each ExceptionID. The outer join adds its InnerID and name from
                // ExceptionTable, sorted by the source Orders so pasted items keep the source
                // sequence.
                cmd.Parameters.AddWithValue("@CopiedRoute", CopiedRoute);
                cmd.Parameters.AddWithValue("@CopiedSpot", CopiedSpot);
                adp = new SqlDataAdapter();
                adp.SelectCommand = cmd;
                try
                {
                    // Only the adapter is disposed here; cmd is reused for the per-row queries
                    // below.
                    adp.Fill(tbl);
                }
                finally
                {
                    if (adp != null)
                        adp.Dispose();
                }


                sRouteID = tvwRoute.SelectedNode.Name;      //当前路线
                sSpotID = tvwSpots.SelectedNode.Name;       //当前点位
                nRoute = 0;
                // New rows are numbered after the current list: with 3 items shown, the first
                // pasted exception gets Orders 4 and the next 5.
                OrderMax = lstExceptions.Items.Count;

                // AddExceptionIDToRoute gives the route exception ID for this exception in the
                // target route. Results below 0 or above 500 are skipped without inserting.
                for (nAdded = 0; nAdded < tbl.Rows.Count; nAdded++)
                {
                    //添加路线例外
                    nRoute = AddExceptionIDToRoute(sRouteID, tbl.Rows[nAdded]["InnerID"].ToString(), tbl.Rows[nAdded]["ExceptionName"].ToString());


                    //不支持超过500个路线例外
                    if (nRoute < 0 || nRoute > 500)
                        continue;

                    // Clearing here drops the copy-source parameters, and on later passes the
                    // previous @Orders, before the existence test.
                    cmd.CommandText = "SELECT 1 FROM SpotExceptions WHERE RouteID=@RouteID AND SpotID=@SpotID AND RouteExceptionID=@RouteExceptionID";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@RouteID", sRouteID);
                    cmd.Parameters.AddWithValue("@SpotID", sSpotID);
                    cmd.Parameters.AddWithValue("@RouteExceptionID", nRoute);
                    dr = cmd.ExecuteReader();
                    try
                    {
                        // If the spot already has this route exception it is left alone, so
                        // pasting twice adds nothing new.
                        if (dr.Read())
                        {
                            dr.Close();
                            continue;   //不重复进行添加
                        }
                        // The reader is closed before the INSERT because both use the same
                        // connection, which cannot run another command while a reader is open
                        // unless multiple active result sets are enabled.
                        dr.Close();

                        cmd.CommandText = "INSERT INTO SpotExceptions (RouteID, SpotID, RouteExceptionID, Orders) VALUES (@RouteID, @SpotID, @RouteExceptionID, @Orders)";
                        // @Orders is added to the three parameters still bound from the SELECT,
                        // which the INSERT reuses; ++OrderMax raises the counter before it is
                        // used.
                        cmd.Parameters.AddWithValue("@Orders", ++OrderMax);
                        cmd.ExecuteNonQuery();

                        //同时添加到表格中去

                        ListViewItem itm = new ListViewItem();
                        // The item's Tag holds the route exception ID, the key the move handlers
                        // write back to SpotExceptions.
                        itm.Text = tbl.Rows[nAdded]["ExceptionName"].ToString();
                        itm.Tag = nRoute;
                        lstExceptions.Items.Add(itm);
                    }
                    finally
                    {
                        if (dr != null)
                            dr.Dispose();
                    }

                }


                //同时添加到最初始从Spot添加的地方去
                if (OrderMax > 0)
                {
                    //将按钮进行激活
                    btnCopyItem.Enabled = true;
                }
                // Cell 3 of the spot node shows its exception count, which btnCopyItem_Click tests
                // before allowing a copy. The copy button is enabled just above when OrderMax is
                // above zero, that is, when the list already had items or rows were added.
                tvwSpots.SelectedNode.Cells[3].Text = (lstExceptions.Items.Count).ToString();


            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }

        }

        //增加新的路线
        private void btnAddNewRoute_Click(object sender, EventArgs e)
        {
            // Creates a child route under the selected route, or under the first root node when
            // none is selected, and reloads the whole route tree if the editor returns OK. This
            // rights check passes the right first and the route name second, the reverse of the
            // order used by the move handlers.
            if (tvwRoute.SelectedNode == null)
                tvwRoute.SelectedNode = tvwRoute.Nodes[0];

            if (!UserInfo.ComfirmRouteRight(UserInfo.UserRight.SetRoute, tvwRoute.SelectedNode.Name))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                return;
            }
            // The selected node's Name is parsed as the parent route ID, and int.Parse throws if
            // it is not an integer. With no node selected the parent is 0.
            RouteEditor frm = new RouteEditor();

            //设置父路线ID
            if (tvwRoute.SelectedNodes.Count <= 0)
                frm.parentRouteID = 0;
            else
                frm.parentRouteID = int.Parse(tvwRoute.SelectedNode.Name);
            DialogResult ret = frm.ShowDialog();
            if (ret == DialogResult.OK)
                LoadRoutes();			//根据增加路线更新当前树
        }

        //更改路线名称
        private void btnRenameRoute_Click(object sender, EventArgs e)
        {

            // Renames a route other than the system route through RouteEditor, passing its ID, its
            // parent's ID and its current name. Only the tree text changes, and only when the
            // editor returns OK; nothing is reloaded.
            if (tvwRoute.SelectedNode == null)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoRouteSelected", "Please choose a route"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                CFlash.FlashControl(tvwRoute);
                return;
            }

            if (!UserInfo.ComfirmRouteRight(UserInfo.UserRight.SetRoute, tvwRoute.SelectedNode.Name))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                return;
            }
            if (tvwRoute.SelectedNodes.Count <= 0)
                return;
            if (tvwRoute.SelectedNode.Name.Equals("0"))
            {
                MessageBox.Show(cStr.GetStr(mName, "EditRoot", "The system route cannot be modified, please choose a child route"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                CFlash.FlashControl(tvwRoute);
                return;
            }
            RouteEditor frm = new RouteEditor();
            frm.newRouteID = Convert.ToInt32(tvwRoute.SelectedNode.Name);									//路线ID
            // Parent is read without a null test, so the route has to be a child node; the system
            // route is refused just above.
            frm.parentRouteID = Convert.ToInt32(tvwRoute.SelectedNode.Parent.Name);					//必须给出父路线ID
            frm.pRouteName = tvwRoute.SelectedNode.Text;							                            //传入原路线名称
            if (frm.ShowDialog() == DialogResult.OK)
                tvwRoute.SelectedNode.Text = frm.pRouteName;							//修改根据返回的路线名称修改
        }

        //删除某路线
        private void btnRemoveRoute_Click(object sender, EventArgs e)
        {
            // After the user confirms, deletes the selected route, every descendant route and
            // their dependent rows. Descendants go first through DeleteRouteRecursion, which needs
            // the tree nodes still in place to find them.
            if (tvwRoute.SelectedNode == null)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoRouteSelected", "Please choose a route"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                CFlash.FlashControl(tvwRoute);
                return;
            }
            if (tvwRoute.SelectedNode.Name.Equals("0"))
            {
                MessageBox.Show(cStr.GetStr(mName, "RemoveRoot", "The system route cannot be deleted, please choose a child route"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                CFlash.FlashControl(tvwRoute);
                return;
            }

            if (!UserInfo.ComfirmRouteRight(UserInfo.UserRight.SetRoute, tvwRoute.SelectedNode.Name))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                return;
            }

            //判断是否遗漏没有处理的值
            if (tvwRoute.SelectedNode == null)
                return;

            //让用户确认当前操作是否正确
            if (MessageBox.Show(cStr.ParamStr(cStr.GetStr(mName, "AskRemove", "Are you sure to remove the route '#1' ? If remove this route, all the subroute it contains will be removed."), tvwRoute.SelectedNode.Text), cStr.GetStr(mName, "RemoveTeam", "Remove Team"),
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;


            //首先需要重复得到当前节点所有节点
            DeleteRouteRecursion(tvwRoute.SelectedNode.Name);

            // One command with one @RouteID parameter runs every delete for the selected route.
            // The deletes on the plan detail tables select PlanIDs from PlanCollections, so they
            // run before PlanCollections itself is emptied; in the other order those rows would no
            // longer match and would stay.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cnn;
            cmd.Parameters.AddWithValue("@RouteID", tvwRoute.SelectedNode.Name);
            cmd.CommandText = "Delete From Route Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "Delete From RouteSetting Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "Delete From Meters Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "Delete From SpotOptionItemGroup Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "Delete From RouteUnit Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "Delete From RouteCheckItem Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "Delete From RouteLogicItems Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "Delete From CheckTable Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();             //删除已经设置的计划

            cmd.CommandText = "Delete From PlanDetails Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "Delete From [Plan] Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();


            cmd.CommandText = "Delete From [PlanInspectorCollections] Where PlanID In (Select PlanID From PlanCollections Where RouteID=@RouteID)";
            cmd.ExecuteNonQuery();


            cmd.CommandText = "Delete From [PlanDayCollections] Where PlanID In (Select PlanID From PlanCollections Where RouteID=@RouteID)";
            cmd.ExecuteNonQuery();


            cmd.CommandText = "Delete From [PlanStationSpaceCollections] Where PlanID In (Select PlanID From PlanCollections Where RouteID=@RouteID)";
            cmd.ExecuteNonQuery();


            cmd.CommandText = "Delete From [PlanTimeCollections] Where PlanID In (Select PlanID From PlanCollections Where RouteID=@RouteID)";
            cmd.ExecuteNonQuery();


            cmd.CommandText = "Delete From [RouteLogicItems] Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "Delete From [SpotOptionItemGroup] Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();


            cmd.CommandText = "Delete From [PlanCollections] Where RouteID=@RouteID";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "DELETE FROM RouteExceptions WHERE RouteID=@RouteID";
            cmd.ExecuteNonQuery();

            cmd.CommandText = "DELETE FROM SpotExceptions WHERE RouteID=@RouteID";
            cmd.ExecuteNonQuery();


            // If the removed route was the copy source, the copy is forgotten and paste is
            // disabled so it cannot read from a deleted route.
            if (tvwRoute.SelectedNode.Name.Equals(CopiedRoute))
            {
                CopiedRoute = "";
                CopiedSpot = "";
                btnPasteItem.Enabled = false;
            }


            cmd.Dispose();

            //从数中去掉自身
            tvwRoute.SelectedNode.Remove();
            // The spot tree and exception list showed the removed route, so both are emptied.
            tvwSpots.Nodes.Clear();
            lstExceptions.Items.Clear();
        }


        //递归删除此节点
        private void DeleteRouteRecursion(string TeamID)
        {
            // Deletes the rows and tree nodes of every descendant of the named route, leaving the
            // named route itself. Children are visited from last to first, so removing one does
            // not shift the index of those still to visit. A child with its own children is
            // emptied by recursion before its own rows go. Example: route 5 with children 7 and 8,
            // where 8 has child 9, handles 9, then 8, then 7.
            Node nodeR = tvwRoute.FindNodeByName(TeamID);	//由名称得到相应节点
            int nCounter = nodeR.Nodes.Count;
            while (nCounter > 0)
            {
                if (nodeR.Nodes[nCounter - 1].Nodes.Count > 0)
                    DeleteRouteRecursion(nodeR.Nodes[nCounter - 1].Name);		//如果此项下面还有子项，则递归删除

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = cnn;
                // A failure in any delete shows the message and moves on to the next child. The
                // child's node is removed only when all its deletes succeed, so a failed child
                // stays in the tree.
                try
                {
                    cmd.Parameters.AddWithValue("@RouteID", nodeR.Nodes[nCounter - 1].Name);
                    cmd.CommandText = "Delete From RouteSetting Where RouteID = @RouteID";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "Delete From CheckTable Where RouteID=@RouteID";
                    cmd.ExecuteNonQuery();             //删除已经设置的计划

                    cmd.CommandText = "Delete From Meters Where RouteID = @RouteID";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "Delete From Route Where RouteID = @RouteID";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "Delete From PlanDetails Where RouteID=@RouteID";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "Delete From [Plan] Where RouteID=@RouteID";
                    cmd.ExecuteNonQuery();


                    // These four deletes pick PlanIDs from PlanCollections, so they must run
                    // before PlanCollections is cleared further down.
                    cmd.CommandText = "Delete From [PlanInspectorCollections] Where PlanID In (Select PlanID From PlanCollections Where RouteID=@RouteID)";
                    cmd.ExecuteNonQuery();


                    cmd.CommandText = "Delete From [PlanDayCollections] Where PlanID In (Select PlanID From PlanCollections Where RouteID=@RouteID)";
                    cmd.ExecuteNonQuery();


                    cmd.CommandText = "Delete From [PlanStationSpaceCollections] Where PlanID In (Select PlanID From PlanCollections Where RouteID=@RouteID)";
                    cmd.ExecuteNonQuery();


                    cmd.CommandText = "Delete From [PlanTimeCollections] Where PlanID In (Select PlanID From PlanCollections Where RouteID=@RouteID)";
                    cmd.ExecuteNonQuery();


                    cmd.CommandText = "Delete From [RouteCheckItem] Where RouteID=@RouteID";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "Delete From [RouteLogicItems] Where RouteID=@RouteID";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "Delete From [RouteUnit] Where RouteID=@RouteID";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "Delete From [SpotOptionItemGroup] Where RouteID=@RouteID";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "Delete From [PlanCollections] Where RouteID=@RouteID";
                    cmd.ExecuteNonQuery();


                    // A deleted descendant that was the copy source clears the copy and disables
                    // paste.
                    if (nodeR.Nodes[nCounter - 1].Name.Equals(CopiedRoute))
                    {
                        CopiedRoute = "";
                        CopiedSpot = "";
                        btnPasteItem.Enabled = false;
                    }

                    nodeR.Nodes[nCounter - 1].Remove();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, this.Text,
                                     MessageBoxButtons.OK,
                                     MessageBoxIcon.Error);
                }


                cmd.Dispose();
                nCounter--;
            }
        }

        //增加新的异常代码
        private void btnAddNewException_Click(object sender, EventArgs e)
        {
            // Adds a new exception name to ExceptionTable unless the same name already exists,
            // reports problems in label2, and shows the new row in the available-exceptions grid.
            label2.Visible = false;
            string sName = textBoxX2.Text.Trim();
            if (sName.Length == 0)
                return;

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cnn;
            try
            {
                cmd.CommandText = "SELECT * FROM ExceptionTable WHERE ExceptionName=@ExceptionName";
                cmd.Parameters.AddWithValue("@ExceptionName", sName);
                SqlDataReader dr = cmd.ExecuteReader();
                try
                {
                    // A matching name stops here with a message, and the finally block still
                    // disposes the reader.
                    if (dr.Read())
                    {
                        label2.Text = cStr.GetStr(mName, "NameExists", "This exception already existed");
                        label2.Visible = true;
                        return;
                    }
                }
                finally
                {
                    // The reader is disposed before the INSERT below, which runs on the same
                    // connection.
                    if (dr != null)
                        dr.Dispose();
                }
                try
                {
                    // cStr.GetNewID supplies the InnerID, and the same number as text is stored as
                    // ExceptionID. The @ExceptionName parameter added for the SELECT stays on the
                    // command and is reused by the INSERT.
                    long ID = cStr.GetNewID(cnn, "ExceptionTable", "InnerID", false);
                    cmd.CommandText = "INSERT INTO ExceptionTable (InnerID, ExceptionID, ExceptionName) VALUES (@InnerID, @ExceptionID, @ExceptionName)";
                    cmd.Parameters.AddWithValue("@InnerID", ID);
                    cmd.Parameters.AddWithValue("@ExceptionID", ID.ToString());
                    cmd.ExecuteNonQuery();

                    // When the grid is bound to a DataView, the row is added to its underlying
                    // table so the grid shows it without a reload. The values fill the table's
                    // first two columns in order, InnerID then name.
                    object src = dgAvairableExceptions.DataSource;
                    if (src is DataView)
                    {
                        DataView dv = src as DataView;
                        DataTable dt = dv.Table;
                        dt.Rows.Add(new object[] { ID, sName });
                    }
                }
                catch (Exception ex)
                {
                    // Insert errors are shown in label2 rather than raised.
                    label2.Text = ex.Message;
                    label2.Visible = true;
                }
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }
        }

        private void dgAvairableExceptions_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Caps a spot's exceptions at 15: the lstExceptions count plus the rows checked in
            // grid column 0. Once the total reaches 15, starting an edit on an unchecked row is
            // cancelled, but a checked row can still be edited so it can be cleared. Example: 10
            // in the list and 5 checked gives 15, so a sixth check is cancelled.
            int counter = lstExceptions.Items.Count;
            int counter2 = 0;
            bool v = false;
            for (int i = 0; i < dgAvairableExceptions.Rows.Count; i++)
            {
                // Values are read through ToString and bool.TryParse, so null or non-boolean
                // values count as unchecked.
                if (dgAvairableExceptions.Rows[i].Cells[0].Value != null && bool.TryParse(dgAvairableExceptions.Rows[i].Cells[0].Value.ToString(), out v))
                {
                    if (v)
                    {
                        counter2++;
                    }
                }
            }
            v = false;
            // Column 0 of the edited row is tested whatever column the edit is in.
            if (dgAvairableExceptions.Rows[e.RowIndex].Cells[0].Value != null)
            {
                bool.TryParse(dgAvairableExceptions.Rows[e.RowIndex].Cells[0].Value.ToString(), out v);
            }
                if (counter2 + counter >= 0x0F && !v)
                {
                    e.Cancel = true;
                }
        }

        //从巡检点中删除异常代码
        private void RemoveExceptionFromSpot(string RouteID, string SpotID, string RouteExceptionID)
        {
            // Deletes one spot-exception link from SpotExceptions. It neither changes
            // lstExceptions nor renumbers the Orders of the rows left.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cnn;
            try
            {
                //从数据库中删除
                cmd.CommandText = "DELETE FROM SpotExceptions WHERE RouteID=@RouteID AND SpotID=@SpotID AND RouteExceptionID=@RouteExceptionID";
                cmd.Parameters.AddWithValue("@RouteID", RouteID);
                cmd.Parameters.AddWithValue("@SpotID", SpotID);
                cmd.Parameters.AddWithValue("@RouteExceptionID", RouteExceptionID);
                cmd.ExecuteNonQuery();
            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }
        }

    }
}
