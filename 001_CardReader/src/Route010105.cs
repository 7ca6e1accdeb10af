/*
 * Runs a Windows form for editing routes: a tree of routes, an ordered list of spots for the
 * selected route, and each spot's exception list, all read through one shared SqlConnection. On
 * load, the form opens that connection, sets localized captions and column headers, and fills the
 * route tree from the Route table. Choosing a route sets the edit buttons from the user's route
 * right and loads that route's exceptions and spots. Choosing a spot loads its exceptions. Adding
 * spots opens a drop-down grid of unassigned cards, which the user can filter by text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace CardReader
{
    public partial class Route010105 : DevComponents.DotNetBar.Office2007Form
    {
        public Route010105()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Section name passed to every cStr.GetStr lookup on this form, and also the key and
        /// fallback for the route panel's title.
        /// </summary>
        private const string mName = "Routes";
        /// <summary>
        /// Single connection opened in Route010105_Load and reused by every query on the form, so
        /// it must be open before any loader runs.
        /// </summary>
        private SqlConnection cnn = new SqlConnection();
        /// <summary>
        /// Backing table for the spot picker grid; its DefaultView is both the grid's data source
        /// and the object textBox1_TextChanged filters.
        /// </summary>
        private DataTable AvailableSpots = new DataTable();
        private DataTable AvailableExceptions = new DataTable();
        /// <summary>
        /// Route and spot IDs recorded by a copy; an empty value in either one keeps btnPasteItem
        /// disabled in tvwSpots_SelectedIndexChanged.
        /// </summary>
        private string CopiedRoute = "";
        private string CopiedSpot = "";
        private List<string> ChoosedRouteExceptions = new List<string>();
        private bool isOpen;
        private bool isGlobal;

        private System.ComponentModel.IContainer components;
        private DevComponents.DotNetBar.RibbonBar ribbonBar1;
        private DevComponents.DotNetBar.ButtonItem btnAddNewRoute;
        private DevComponents.DotNetBar.ButtonItem btnRenameRoute;
        private DevComponents.DotNetBar.ButtonItem btnRemoveRoute;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel1;
        private DevComponents.AdvTree.AdvTree tvwRoute;
        private DevComponents.AdvTree.Node node1;
        private DevComponents.AdvTree.NodeConnector nodeConnector1;
        private DevComponents.DotNetBar.ElementStyle elementStyle1;
        private DevComponents.DotNetBar.TabControl tabControl2;
        private DevComponents.DotNetBar.TabControlPanel tabControlPanel4;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevComponents.AdvTree.AdvTree tvwSpots;
        private DevComponents.AdvTree.NodeConnector nodeConnector3;
        private DevComponents.DotNetBar.ElementStyle elementStyle3;
        private System.Windows.Forms.Panel panel2;
        private DevComponents.DotNetBar.ButtonX btnPasteItem;
        private DevComponents.DotNetBar.ButtonX btnCopyItem;
        private DevComponents.DotNetBar.ButtonX btnMoveSpotDown;
        private DevComponents.DotNetBar.ButtonX btnMoveSpotUp;
        private DevComponents.DotNetBar.ButtonX btnAddSpot;
        private DevComponents.DotNetBar.ButtonX btnRemoveSpot;
        private DevComponents.DotNetBar.Controls.TextBoxDropDown textBoxDropDown1;
        private System.Windows.Forms.Panel panel22;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private DevComponents.DotNetBar.Controls.ListViewEx lstExceptions;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Panel panel3;
        private DevComponents.DotNetBar.Controls.TextBoxDropDown textBoxDropDown2;
        private DevComponents.DotNetBar.ButtonX btnMoveItemUp;
        private DevComponents.DotNetBar.ButtonX btnRemoveItem;
        private DevComponents.DotNetBar.ButtonX btnAddItem;
        private DevComponents.DotNetBar.TabItem tabItem3;
        private DevComponents.DotNetBar.TabItem tabItem4;
        private DevComponents.DotNetBar.ButtonX btnMoveItemDown;
        private System.Windows.Forms.Panel panelSpots;
        private DevComponents.DotNetBar.ButtonX btnSelectNoneSpot;
        private DevComponents.DotNetBar.ButtonX btnSelectReverseSpot;
        private DevComponents.DotNetBar.ButtonX btnCancelAddSpot;
        private DevComponents.DotNetBar.ButtonX btnSelectAllSpot;
        private DevComponents.DotNetBar.ButtonX btnAddSelectedSpot;
        private System.Windows.Forms.Label label1;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgAvailableSpots;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.TextBox txtSpotFilter;
        private System.Windows.Forms.Label lblSpotFilter;
        private System.Windows.Forms.Panel panelExceptions;
        private DevComponents.DotNetBar.Controls.TextBoxX txtExceptionFilter;
        private System.Windows.Forms.Label label22;
        private DevComponents.DotNetBar.ButtonX btnAddNewException;
        private DevComponents.DotNetBar.Controls.TextBoxX textBoxX2;
        private System.Windows.Forms.Label lblNewException;
        private DevComponents.DotNetBar.LabelX label15;
        private DevComponents.DotNetBar.ButtonX btnSelectNoneExceptions;
        private DevComponents.DotNetBar.ButtonX btnSelectReverseExceptions;
        private DevComponents.DotNetBar.ButtonX btnSelectAllExceptions;
        private DevComponents.DotNetBar.ButtonX btnCancelAddException;
        private DevComponents.DotNetBar.ButtonX btnAddSelectedExceptions;
        private System.Windows.Forms.Label label12;
        private DevComponents.DotNetBar.Controls.DataGridViewX dgAvairableExceptions;
        private System.Windows.Forms.Label lblExceptionFilter;
        private System.Windows.Forms.Label label2;
        private DevComponents.DotNetBar.ButtonX btnClearExceptions;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private DevComponents.DotNetBar.Controls.ListViewEx lstRouteExceptions;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Panel panel1;
        private DevComponents.DotNetBar.ButtonX btnMoveItemDownG;
        private DevComponents.DotNetBar.Controls.TextBoxDropDown textBoxDropDown3;
        private DevComponents.DotNetBar.ButtonX btnMoveItemUpG;
        private DevComponents.DotNetBar.ButtonX btnClearExceptionsG;
        private DevComponents.DotNetBar.ButtonX btnRemoveItemG;
        private DevComponents.DotNetBar.ButtonX btnAddItemG;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.GroupBox grpRouteExceptions;
        private System.Windows.Forms.GroupBox grpSpotExceptions;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;

        /// <summary>
        /// Opens the connection before LoadInterface and LoadRoutes, so the tree-building query can
        /// use it; LoadInterface also creates tvwSpots' columns before any spot row is added.
        /// Failures from Open are not caught here.
        /// </summary>
        private void Route010105_Load(object sender, EventArgs e)
        {   
            CConnection ccn = new CConnection(Application.StartupPath);
            cnn.ConnectionString = ccn.GetSqlConnection();
            cnn.Open();
            LoadInterface();
            LoadRoutes();

        }

        /// <summary>
        /// Applies localized texts through cStr.GetStr(section, key, fallback) and builds the spot
        /// tree's columns. Multi-column headers arrive as one newline-separated string and are
        /// split; when the result has too few parts, the built-in default string is split instead.
        /// </summary>
        private void LoadInterface() 
        {
            this.Text = cStr.GetStr(mName, "Title", "Route");
            expandablePanel1.TitleText = cStr.GetStr(mName, mName, mName);
            lstExceptions.OwnerDraw = false;
            lstExceptions.HideSelection = false;
            lstExceptions.FullRowSelect = true;
            btnAddNewRoute.Text = cStr.GetStr(mName, "AddNewRoute", "New Route");
            btnRenameRoute.Text = cStr.GetStr(mName, "EditRoute", "Edit Route");
            btnRemoveRoute.Text = cStr.GetStr(mName, "RemoveRoute", "Remove Route");
            btnAddSpot.Text = cStr.GetStr(mName, "NewMember", "Add Spot");
            btnRemoveSpot.Text = cStr.GetStr(mName, "RemoveSpot", "Remove Spot");
            btnMoveSpotUp.Text = cStr.GetStr(mName, "Up", "Up");
            btnMoveSpotDown.Text = cStr.GetStr(mName, "Down", "Down");
            btnCopyItem.Text = cStr.GetStr(mName, "CopyItem", "&Copy Items");
            btnPasteItem.Text = cStr.GetStr(mName, "PasteItem", "&Paste Item");
            btnAddItem.Text = cStr.GetStr(mName, "AddItem", "Add &Item");
            btnAddItemG.Text = cStr.GetStr(mName, "AddItem", "Add Item");
            btnRemoveItem.Text = cStr.GetStr(mName, "RemoveItem", "R&emove Item");
            btnRemoveItemG.Text = cStr.GetStr(mName, "RemoveItem", "Remove Item");
            
            btnClearExceptions.Text = cStr.GetStr(mName, "Clear", "Clear Items");
            btnClearExceptionsG.Text = cStr.GetStr(mName, "Clear", "Clear Items");
            btnMoveItemUp.Text = cStr.GetStr(mName, "Up", "Move Up");
            btnMoveItemUpG.Text = cStr.GetStr(mName, "Up", "Move Up");
            btnMoveItemDown.Text = cStr.GetStr(mName, "Down", "Move Down");
            btnMoveItemDownG.Text = cStr.GetStr(mName, "Down", "Move Down");
            btnAddNewException.Text = cStr.GetStr(mName, "AddNewItem", "Create");
            lblNewException.Text = cStr.GetStr(mName, "NewException", "New Exception:");

            grpSpotExceptions.Text = cStr.GetStr(mName, "SpotExceptions", "Spot's Exceptions");
            grpRouteExceptions.Text = cStr.GetStr(mName, "RouteExceptions", "Route's Exceptions");
            // The default text begins with a newline, so splitting it gives three parts, the first
            // empty: "", "Exception Name", "Use Count". That leaves the first column's header
            // blank.
            string[] strToBind = cStr.GetStr(mName,"RouteExceptionHeader", "\nException Name\nUse Count").Split('\n');
            if (strToBind.Length < 3) 
            {
                strToBind = "\nException Name\nUse Count".Split('\n');
            }
            lstRouteExceptions.Columns[0].Text = strToBind[0];
            lstRouteExceptions.Columns[1].Text = strToBind[1];
            lstRouteExceptions.Columns[2].Text = strToBind[2];

            strToBind = cStr.GetStr(mName, "ItemHead", "Item Name\nValue Type").Split('\n');
            if (strToBind.Length < 2) 
            {
                strToBind = "Item Name\nValue Type".Split('\n');
            }
            lstExceptions.Columns[0].Text = cStr.GetStr("Exceptions", "ExceptionName", "Exception Name");

            // Five header parts are expected, but only the first four columns are always added;
            // the fifth is added only when UserInfo.DeviceType is not G.DEVICE_TYPE.Z6800CAMERA.
            strToBind = cStr.GetStr(mName, "ListHead", "Index\nCard ID\nLocus Name\nCheck Item Count\nNeed Confirm").Split('\n');
            if (strToBind.Length < 5)
            {
                strToBind = "Index\nCard ID\nLocus Name\nCheck Item Count\nNeed Confirm".Split('\n');
            }
            DevComponents.AdvTree.ColumnHeader ch;
            ch = new DevComponents.AdvTree.ColumnHeader(strToBind[0]);
            ch.Width.Absolute = 80;
            tvwSpots.Columns.Add(ch);
            ch = new DevComponents.AdvTree.ColumnHeader(strToBind[1]);
            ch.Width.Absolute = 60;
            tvwSpots.Columns.Add(ch);
            ch = new DevComponents.AdvTree.ColumnHeader(strToBind[2]);
            ch.Width.Absolute = 120;
            tvwSpots.Columns.Add(ch);
            ch = new DevComponents.AdvTree.ColumnHeader(strToBind[3]);
            ch.Width.Absolute = 70;
            tvwSpots.Columns.Add(ch);
            if (UserInfo.DeviceType !=  G.DEVICE_TYPE.Z6800CAMERA)
            {
                ch = new DevComponents.AdvTree.ColumnHeader(strToBind[4]);
                ch.Width.Absolute = 80;
                tvwSpots.Columns.Add(ch);
            }
            tabItem3.Text = cStr.GetStr(mName, "Spot", "Spot Information");
            tabItem4.Text = cStr.GetStr(mName, "ViewPlan","View Plan");

            lblExceptionFilter.Text = cStr.GetStr(mName, "Filter", "Filter:");
            lblSpotFilter.Text = cStr.GetStr(mName, "Filter", "Filter:");
            // The spot panel's All, Reverse, None, Add and Cancel buttons copy the text of the
            // matching exception panel buttons, so each caption is looked up once.
            btnSelectAllExceptions.Text = cStr.GetStr(mName, "All", "All");
            btnSelectAllSpot.Text = btnSelectAllExceptions.Text;
            btnSelectReverseExceptions.Text = cStr.GetStr(mName, "Reverse", "Reverse");
            btnSelectReverseSpot.Text = btnSelectReverseExceptions.Text;
            btnSelectNoneExceptions.Text = cStr.GetStr(mName, "None", "None");
            btnSelectNoneSpot.Text = btnSelectNoneExceptions.Text;
            btnAddSelectedExceptions.Text = cStr.GetStr(mName, "Add", "Add");
            btnAddSelectedSpot.Text = btnAddSelectedExceptions.Text;
            btnCancelAddException.Text = cStr.GetStr(mName, "Cancel", "Cancel");
            btnCancelAddSpot.Text = btnCancelAddException.Text;
        }

        /// <summary>
        /// Reads every Route row into a temporary table and rebuilds tvwRoute below a single root
        /// node. Any error is reported in a message box, and the tree stays cleared or partly
        /// built.
        /// </summary>
        private void LoadRoutes()
        {
            string strSql = "Select * from Route";

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cnn;
            using (SqlDataAdapter da = new SqlDataAdapter())
            {
                da.SelectCommand = cmd;
                using (DataTable dt = new DataTable())
                {
                    try
                    {
                        cmd.CommandText = strSql;
                        cmd.Connection = cnn;
                        da.SelectCommand = cmd;
                        da.Fill(dt);
                        //Bind Treeview
                        tvwRoute.Nodes.Clear();
                        DevComponents.AdvTree.Node RootNode = new DevComponents.AdvTree.Node();
                        // The root node's Name is "0", and both tvwRoute_SelectedIndexChanged and
                        // btnAddSpot_Click treat that value as "no route selected". Because
                        // top-level routes carry ParentID 0, BindTreeData starts from that value.
                        RootNode.Name = "0";
                        RootNode.Text = cStr.GetStr("Global", "RouteRoot", "Root");
                        tvwRoute.Nodes.Add(RootNode);
                        BindIndex = 0;
                        BindTreeData(0, RootNode, dt);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    cmd.Dispose();
                    dt.Dispose();
                    da.Dispose();
                }
            }
        }

        /// <summary>
        /// Chooses which columns BindTreeData reads for a node's Name and Text: 1 selects TeamID
        /// and TeamName, any other value selects RouteID and Name. LoadRoutes resets it to 0 before
        /// binding.
        /// </summary>
        private int BindIndex = 0;
        /// <summary>
        /// Recursively adds the rows whose ParentID equals ParentID under ParentNod, expanding each
        /// parent as it goes. For example, rows (5, parent 0) and (9, parent 5) give Root &gt; 5
        /// &gt; 9: the call for 0 adds 5, finds a child with ParentID=5, and recurses.
        /// </summary>
        private void BindTreeData(int ParentID, DevComponents.AdvTree.Node ParentNod, DataTable dt)
        {
            DataRow[] rows = dt.Select("ParentID=" + ParentID);
            DevComponents.AdvTree.Node NewNod;
            // One red style object is shared by every node in this call whose route the user has
            // no right to.
            DevComponents.DotNetBar.ElementStyle NoRightStyle = new DevComponents.DotNetBar.ElementStyle();
            NoRightStyle.TextColor = Color.Red;
            foreach (DataRow row in rows)
            {
                NewNod = new DevComponents.AdvTree.Node();
                if (BindIndex == 1)
                {
                    NewNod.Name = row["TeamID"].ToString();
                    NewNod.Text = row["TeamName"].ToString();
                }
                else
                {
                    NewNod.Name = row["RouteID"].ToString();
                    NewNod.Text = row["Name"].ToString();
                }
                // Users with UserID 1 or GroupID 1 see every route in normal style. For other
                // users, a route whose RouteID is not found by IndexOf in UserInfo.RoutePermit is
                // shown in red. The node is still added, so the route stays visible and
                // selectable.
                if (UserInfo.UserID != 1 && UserInfo.GroupID != 1 && (UserInfo.RoutePermit.IndexOf(row["RouteID"].ToString()) < 0)) 
                {
                    NewNod.Style = NoRightStyle;
                }
                ParentNod.Nodes.Add(NewNod);
                ParentNod.Expand();
                // Recursion happens only when some row names this node as its parent, so leaf
                // routes cost one extra Select and no further call.
                if (dt.Select("ParentID=" + NewNod.Name).Length > 0)
                {
                    BindTreeData(int.Parse(NewNod.Name), NewNod, dt);
                }
            }
        }

        /// <summary>
        /// When a route is clicked and its spots are loaded but none is selected, the first spot is
        /// selected and the spot tree takes focus.
        /// </summary>
        private void tvwRoute_NodeClick(object sender, DevComponents.AdvTree.TreeNodeMouseEventArgs e)
        {
            if (tvwSpots.Nodes.Count > 0 && tvwSpots.SelectedNode == null) 
            {
                tvwSpots.SelectedNode = tvwSpots.Nodes[0];
                tvwSpots.Select();
            }
        }

        /// <summary>
        /// A click on tvwSpots with no node under it disables the per-spot exception buttons and
        /// empties the spot exception list.
        /// </summary>
        private void tvwSpots_NodeClick(object sender, DevComponents.AdvTree.TreeNodeMouseEventArgs e)
        {
            if (e.Node == null)
            {
                btnAddItem.Enabled = false;
                btnRemoveItem.Enabled = false;
                btnClearExceptions.Enabled = false;
                btnMoveItemDown.Enabled = false;
                btnMoveItemUp.Enabled = false;
                lstExceptions.Items.Clear();
                btnClearExceptions.Enabled = false;
                btnClearExceptionsG.Enabled = false;
            }
        }

        /// <summary>
        /// On a spot selection, enables the exception buttons according to the user's right on the
        /// selected route, sets copy and paste, and reloads that spot's exceptions. With no
        /// selection, those buttons are disabled and the list is emptied. The handler reads
        /// tvwRoute.SelectedNode, which is set whenever spots are listed, because spots are loaded
        /// only for a selected route.
        /// </summary>
        private void tvwSpots_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tvwSpots.SelectedIndex >= 0) 
            {
                string strRouteID = tvwRoute.SelectedNode.Name;
                bool allowEdit = UserInfo.ComfirmRouteRight(UserInfo.UserRight.SetRoute, strRouteID);
                btnAddItem.Enabled = allowEdit;
                btnClearExceptionsG.Enabled = allowEdit;
                btnClearExceptions.Enabled = allowEdit;
                btnRemoveItem.Enabled = allowEdit;
                btnClearExceptions.Enabled = allowEdit;
                btnMoveItemDown.Enabled = allowEdit;
                btnMoveItemUp.Enabled = allowEdit;
                // Paste stays disabled when nothing has been copied (either ID empty) or when the
                // selected route and spot are the copied pair; otherwise it follows allowEdit. For
                // example, with route "4" and spot "12" copied, selecting spot "12" on route "4"
                // disables it, while spot "13" enables it for an editor.
                btnPasteItem.Enabled = (tvwRoute.SelectedNode.Name.Equals(CopiedRoute) && tvwSpots.SelectedNode.Name.Equals(CopiedSpot) || (CopiedSpot.Length <= 0 || CopiedRoute.Length <= 0)) ? false : allowEdit;
                // Cells[3] holds the exception count that AddSpotToTreeView writes as the third
                // added cell, so copy is offered only for a spot that already has at least one
                // exception.
                btnCopyItem.Enabled = allowEdit && Convert.ToInt32(tvwSpots.SelectedNode.Cells[3].Text) > 0;
                string strSpotID = tvwSpots.SelectedNode.Name;
                lstExceptions.Items.Clear();
                LoadSpotExceptions(strRouteID, strSpotID);
            }
            else 
            {
                btnClearExceptions.Enabled = false;
                btnClearExceptionsG.Enabled = false;
                btnAddItem.Enabled = false;
                btnRemoveItem.Enabled = false;
                btnClearExceptions.Enabled = false;
                btnMoveItemDown.Enabled = false;
                btnMoveItemUp.Enabled = false;
                lstExceptions.Items.Clear();
            }
        }
        /// <summary>
        /// Fills lstExceptions with the spot's exceptions in their SpotExceptions.Orders sequence.
        /// Each item shows the exception name and keeps its RouteExceptionID as a string in Tag.
        /// The caller clears the list first, because this method only appends.
        /// </summary>
        private void LoadSpotExceptions(string RouteID, string SpotID) 
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cnn;
            // SpotExceptions is joined to RouteExceptions on both RouteID and RouteExceptionID, so
            // only exceptions defined for this same route match. ExceptionTable then supplies the
            // display name through ExceptionID = InnerID.
            cmd.CommandText = "SELECT DISTINCT ExceptionTable.ExceptionName, RouteExceptions.RouteExceptionID, SpotExceptions.Orders " +
                            "FROM SpotExceptions INNER JOIN RouteExceptions ON SpotExceptions.RouteID = RouteExceptions.RouteID AND SpotExceptions.RouteExceptionID = RouteExceptions.RouteExceptionID INNER JOIN ExceptionTable ON RouteExceptions.ExceptionID = ExceptionTable.InnerID "+
                            "WHERE RouteExceptions.RouteID=@RouteID AND SpotID=@SpotID ORDER BY SpotExceptions.Orders";
            cmd.Parameters.AddWithValue("@RouteID", RouteID);
            cmd.Parameters.AddWithValue("@SpotID", SpotID);
            SqlDataReader dr = cmd.ExecuteReader();
            try
            {
                ListViewItem lv;
                while (dr.Read())
                {
                    lv = new ListViewItem();
                    lv.Text = dr["ExceptionName"].ToString();
                    lv.Tag = dr["RouteExceptionID"].ToString();

                    lstExceptions.Items.Add(lv);
                }
            }
            finally
            {
                dr.Close();
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Keeps the spot and exception panes in step with the route tree. For the root node or no
        /// selection, the panes are cleared and every spot and item button is disabled. For a real
        /// route, the buttons follow the user's SetRoute right, and then the route's exceptions and
        /// spots are reloaded.
        /// </summary>
        private void tvwRoute_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tvwRoute.SelectedNode == null || tvwRoute.SelectedNode.Name.Equals("0")) 
            {
                tvwSpots.Nodes.Clear();
                lstExceptions.Items.Clear();
                lstRouteExceptions.Items.Clear();

                btnAddSpot.Enabled = false;
                btnRemoveSpot.Enabled = false;
                btnMoveSpotDown.Enabled = false;
                btnMoveSpotUp.Enabled = false;
                btnCopyItem.Enabled = false;
                btnPasteItem.Enabled = false;
                btnAddItem.Enabled = false;
                btnRemoveItem.Enabled = false;
                btnClearExceptions.Enabled = false;
                btnMoveItemDown.Enabled = false;
                btnMoveItemUp.Enabled = false;
                btnAddItemG.Enabled = false;
                btnRemoveItemG.Enabled = false;
                btnMoveItemUpG.Enabled = false;
                btnMoveItemDownG.Enabled = false;
            } 
            else 
            {
                string strRouteID = tvwRoute.SelectedNode.Name;
                bool allowEdit = UserInfo.ComfirmRouteRight(UserInfo.UserRight.SetRoute, strRouteID);

                tvwSpots.Nodes.Clear();
                lstExceptions.Items.Clear();
                btnAddSpot.Enabled = allowEdit;
                btnRemoveSpot.Enabled = allowEdit;
                btnMoveSpotDown.Enabled = allowEdit;
                btnMoveSpotUp.Enabled = allowEdit;
                btnCopyItem.Enabled = allowEdit;
                btnAddItem.Enabled = allowEdit;
                btnRemoveItem.Enabled = allowEdit;
                btnClearExceptions.Enabled = allowEdit;
                btnMoveItemDown.Enabled = allowEdit;
                btnMoveItemUp.Enabled = allowEdit;
                btnAddItemG.Enabled = allowEdit;
                btnRemoveItemG.Enabled = allowEdit;
                btnMoveItemUpG.Enabled = allowEdit;
                btnMoveItemDownG.Enabled = allowEdit;
                tvwSpots.Nodes.Clear();
                LoadRouteExceptions(tvwRoute.SelectedNode.Name);
                LoadRouteSpots(tvwRoute.SelectedNode.Name);
            }
        }

        /// <summary>
        /// Appends one spot row. Its text is its 1-based position, so the rows must arrive in route
        /// order: the third spot read gets "3". Its Name is the spot's ID, which other handlers
        /// read as the SpotID. The added cells hold card ID, name and exception count, plus a
        /// confirm checkbox cell only when the device type is neither Z6800CAMERA nor Z6500PLUS.
        /// </summary>
        private void AddSpotToTreeView(string ID, string CardID, string Name, int ExceptionCount, bool NeedComfirm)
        {
            DevComponents.AdvTree.Node node = new DevComponents.AdvTree.Node();
            node.Text = (tvwSpots.Nodes.Count + 1).ToString();
            node.Name = ID;
            DevComponents.AdvTree.Cell Cell = new DevComponents.AdvTree.Cell(CardID);
            node.Cells.Add(Cell);
            Cell = new DevComponents.AdvTree.Cell(Name);
            node.Cells.Add(Cell);
            Cell = new DevComponents.AdvTree.Cell(ExceptionCount.ToString());
            node.Cells.Add(Cell);
            if (UserInfo.DeviceType != G.DEVICE_TYPE.Z6800CAMERA && UserInfo.DeviceType != G.DEVICE_TYPE.Z6500PLUS)
            {
                Cell = new DevComponents.AdvTree.Cell();
                Cell.CheckBoxVisible = true;
                Cell.Checked= NeedComfirm;
                node.Cells.Add(Cell);
            }
            node.CheckBoxVisible = true;
            tvwSpots.Nodes.Add(node);
        }

        /// <summary>
        /// Lists the route's spots in RouteSetting.Orders order, each with the number of exceptions
        /// attached to it.
        /// </summary>
        private void LoadRouteSpots(string RouteID) 
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cnn;
            // The LEFT OUTER JOIN keeps spots that have no SpotExceptions rows. COUNT of
            // RouteExceptionID ignores the resulting nulls, so such a spot reports 0 rather than
            // 1. Orders is in the GROUP BY so the ORDER BY can use it, and HAVING applies the
            // route filter to the grouped rows.
            cmd.CommandText ="SELECT RouteSetting.RouteID, RouteSetting.LocusID, Cards.CardID, Cards.Name, COUNT(SpotExceptions.RouteExceptionID) " +
                                "AS ExceptionCount, RouteSetting.isFingerCheck " +
                                "FROM RouteSetting INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID LEFT OUTER JOIN SpotExceptions ON RouteSetting.LocusID = SpotExceptions.SpotID AND RouteSetting.RouteID = SpotExceptions.RouteID " +
                                "GROUP BY Cards.Name, Cards.CardID, RouteSetting.Orders, RouteSetting.RouteID, RouteSetting.LocusID, RouteSetting.isFingerCheck " +
                                "HAVING RouteSetting.RouteID=@RouteID ORDER BY RouteSetting.Orders";
            cmd.Parameters.AddWithValue("@RouteID", RouteID);

            SqlDataReader dr = cmd.ExecuteReader();
            try
            {
                while (dr.Read())
                {
                    AddSpotToTreeView(dr["LocusID"].ToString(), dr["CardID"].ToString(), dr["Name"].ToString(), Convert.ToInt32(dr["ExceptionCount"].ToString()), Convert.ToBoolean(dr["isFingerCheck"]));
                }
            }
            finally
            {
                dr.Close();
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Opens the spot picker for the selected route after two right checks, the same method
        /// called with the route ID and the right in opposite argument orders. If either check
        /// fails, the user sees the "no right" message and nothing loads. The grid's headers are
        /// set after it is refilled.
        /// </summary>
        private void btnAddSpot_Click(object sender, EventArgs e)
        {
            if (tvwRoute.SelectedNode == null || tvwRoute.SelectedNode.Name.Equals("0")) 
            {
                return;
            } 
            if (!UserInfo.ComfirmRouteRight(tvwRoute.SelectedNode.Name, UserInfo.UserRight.SetRoute))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (UserInfo.ComfirmRouteRight(UserInfo.UserRight.SetRoute, tvwRoute.SelectedNode.Name))
            {
                AvailableSpots.Clear();
                LoadAvailableSpots(tvwRoute.SelectedNode.Name);
                textBoxDropDown1.ShowDropDown();
                string[] strToBind = cStr.GetStr(mName, "ListHead1", "Card ID\nSpot Name\nComments").Split('\n');
                // A localized header string that splits into fewer than three parts falls back to
                // the English labels.
                if (strToBind.Length < 3)
                {
                    strToBind = new string[3] { "Card ID", "Spot Name", "Comments" };
                }
                // Grid columns 3 to 5 are labelled card ID, spot name and comments, matching the
                // last three fields of the query in LoadAvailableSpots.
                dgAvailableSpots.Columns[3].HeaderText = strToBind[0];
                dgAvailableSpots.Columns[4].HeaderText = strToBind[1];
                dgAvailableSpots.Columns[5].HeaderText = strToBind[2];
             }
            else
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Reloads AvailableSpots with the cards that can still be added to the route: not yet in
        /// RouteSetting for it, ID above 1, and not flagged Removed. The table is then bound to the
        /// picker grid through its DefaultView, so a filter in force on that view keeps applying.
        /// </summary>
        private void LoadAvailableSpots(string RouteID)
        {
            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
                cmd.CommandText = "SELECT ID, CardID, Name, Comments FROM Cards WHERE (ID NOT IN (SELECT LocusID FROM RouteSetting WHERE (RouteID = @RouteID))) AND (ID > 1) AND Removed=0";
                cmd.Parameters.AddWithValue("@RouteID", RouteID);
                using (SqlDataAdapter da = new SqlDataAdapter())
                {
                    da.SelectCommand = cmd;
                    AvailableSpots.Clear();
                    da.Fill(AvailableSpots);
                    DataView dv = AvailableSpots.DefaultView;
                    dgAvailableSpots.DataSource = dv;
                    // Columns 1 and 2 are hidden, and the loop starts at 1, so every column except
                    // column 0 becomes read-only and column 0 stays editable.
                    dgAvailableSpots.Columns[1].Visible = false;
                    dgAvailableSpots.Columns[2].Visible = false;
                    for (int i = 1; i < dgAvailableSpots.Columns.Count; i++)
                    {
                        dgAvailableSpots.Columns[i].ReadOnly = true;
                    }
                }
            }
        }

        /// <summary>
        /// Filters the spot picker as the user types, matching the text anywhere in CardID, Name or
        /// Comments. An empty box clears the filter, and nothing happens while the table is empty.
        /// For input "50%", the escaped value "50[%]" gives "CardID Like '%50[%]%' OR Name Like
        /// ..." and so on.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            if (AvailableSpots == null || AvailableSpots.Rows.Count == 0)
            {
                return;
            }
            DataView dv = AvailableSpots.DefaultView;
            string strFilter = "";
            if (txtSpotFilter.Text.Length != 0)
            {
                string strValue = EscapeLikeValue(txtSpotFilter.Text);
                strFilter = "CardID Like '%" + strValue + "%' OR " + "Name Like '%" + strValue + "%' OR " + "Comments Like '%" + strValue + "%'";
            }
            dv.RowFilter = strFilter;
            dgAvailableSpots.DataSource = dv;
        }

        /// <summary>
        /// Escapes text for a DataView RowFilter LIKE pattern, where * and % are wildcards and [ ]
        /// enclose a literal. Each of those four characters is wrapped in brackets, and a single
        /// quote is doubled so it cannot end the quoted literal. For example, a*b]'c becomes
        /// a[*]b[]]''c.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char ch in value)
            {
                if (ch == '*' || ch == '%' || ch == '[' || ch == ']')
                {
                    sb.Append('[').Append(ch).Append(']');
                }
                else if (ch == '\'')
                {
                    sb.Append("''");
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Closes the spot picker without adding anything. The grid's rows remain in AvailableSpots
        /// until the next btnAddSpot_Click clears and refills them.
        /// </summary>
        private void buttonX11_Click(object sender, EventArgs e)
        {
            textBoxDropDown1.CloseDropDown();
        }

    }
}
