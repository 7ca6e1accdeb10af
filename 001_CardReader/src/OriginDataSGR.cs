/*
 * Lets the operator pick a patrol route, a date-time window and optionally some check spots, then
 * loads matching patrol records over OleDb and shows them in a local report that can be printed or
 * exported as PDF or Excel. The constructor opens one connection that every query on the form
 * reuses, and FormClosing closes it. On Load the route tree is built recursively from the Route
 * table. Choosing a route fills the spot list with that route's cards. Search runs GenMSReport,
 * which picks F1Report or F65Report by device type; both fill the shared OriginDataTable and bind
 * its filtered view to the viewer. The two date pickers cooperate through ChangeDT and oldDT so
 * that moving one into another month moves the other to match.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Data.OleDb;
using System.Diagnostics;

namespace CardReader
{
    public partial class OriginDataSGR : DevComponents.DotNetBar.Office2007Form
    {
        /// <summary>
        /// Section name passed to every cStr.GetStr lookup made with it on this form, so changing
        /// it changes which localized texts are found.
        /// </summary>
        const string mName = "OriginData";
        /// <summary>
        /// Shared result table: cleared and refilled by F1Report or F65Report, bound to the report
        /// through its DefaultView, and checked by GenMSReport to decide whether print and export
        /// are enabled.
        /// </summary>
        private DataTable OriginDataTable = new DataTable();

        /// <summary>
        /// One connection for the whole form, opened in the constructor, used by every query and
        /// closed in OriginData_FormClosing.
        /// </summary>
        private OleDbConnection cnn = new OleDbConnection();
        /// <summary>
        /// 0 when the start picker was last entered, 1 for the end picker; the ValueChanged
        /// handlers act only for the picker the user is in, so a change made by code to the other
        /// picker does not bounce back.
        /// </summary>
        private int ChangeDT;
        /// <summary>
        /// Value of the picker when it was entered, or the value last set automatically; compared
        /// by year and month to detect a switch to another month.
        /// </summary>
        private DateTime oldDT;
        private bool ConditionChanged;

        //MS报表浏览器句柄
        private Microsoft.Reporting.WinForms.ReportViewer p;
        //读取当前报表套用格式的标记
        private int ReportType = 0;

        public OriginDataSGR()
        {
            InitializeComponent();

            // Int32.TryParse leaves ReportType at 0 when the stored text is not a number, for
            // example "abc" gives 0.
            string st = cStr.GetSet(Application.StartupPath + "\\Settings.xml", "Settings", "ReportType", "0");
            Int32.TryParse(st, out ReportType);
            // p and reportViewer1 are the same viewer; the report methods use p while the padding
            // checks read reportViewer1.Parent.
            p = reportViewer1;
            try
            {
                // The connection string is built from the application folder; if building or
                // opening fails, the message is shown and the form is still created with cnn not
                // open.
                CConnection c = new CConnection(Application.StartupPath);
                cnn.ConnectionString = c.getConnection();
                cnn.Open();
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message);
            }
        }

        /// <summary>
        /// Closes only an open connection, then disposes it in every case.
        /// </summary>
        private void OriginData_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            cnn.Dispose();
        }

        private void OriginData_Load(object sender, EventArgs e)
        {
            // Order matters: texts and default dates first, then the tree style, then the tree
            // contents starting from parent id 0; RefreshReport then shows the viewer with no data
            // yet.
            LoadInterface();
            InitComboTree(comboTree1);
            LoadRouteList(0);

            reportViewer1.RefreshReport();            
        }

        //载入界面资源
        private void LoadInterface()
        {
            // Every caption comes from cStr.GetStr under section mName, replacing the texts set in
            // the designer.
            this.Text = cStr.GetStr(mName, "Title", "Origin Data");
            label1.Text = cStr.GetStr(mName, "FromTime", "From Time:");
            label2.Text = cStr.GetStr(mName, "ToTime", "To Time:");
            label3.Text = cStr.GetStr(mName, "PatrolRoute", "Patrol Route:");
            buttonX1.Text = cStr.GetStr(mName, "Search", "&Search");

            //默认将检查起始时间定为每个月的1日到月底
            DateTime d;
            // The default range runs from the 1st of the current month to its last day. The start
            // is at 00:00 and the end is at 23:59:59 of the last day.
            d = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            dateTimeInput1.Value = d;
            // Example: on any day in February of a non-leap year, d is Feb 1 00:00:00,
            // AddMonths(1) gives Mar 1 and minus one second gives Feb 28 23:59:59.
            d = d.AddMonths(1).AddSeconds(-1);
            dateTimeInput2.Value = d;

            // Column 0 holds the spot name and column 1 the card number; GenMSReport reads
            // SubItems[1] as the card id for filtering.
            listViewEx1.Columns[0].Text = cStr.GetStr(mName, "CheckSpot", "Check Spot");
            listViewEx1.Columns[1].Text = cStr.GetStr(mName, "SpotCard", "Spot Card");

            buttonX2.Text = cStr.GetStr(mName, "Print", "&Print");
            buttonX4.Text = cStr.GetStr(mName, "Export", "&Export");

            label4.Text = cStr.GetStr(mName, "CheckSpots", "Check Spots:");

            // Format is switched to Custom so the pickers show cStr.DateTimeFormat instead of the
            // format string set in the designer.
            dateTimeInput1.Format = DevComponents.Editors.eDateTimePickerFormat.Custom;
            dateTimeInput2.Format = DevComponents.Editors.eDateTimePickerFormat.Custom;

            dateTimeInput1.CustomFormat = cStr.DateTimeFormat;
            dateTimeInput2.CustomFormat = cStr.DateTimeFormat;

            // This text is shown in labelX1 while GenMSReport runs a query.
            labelX1.Text = cStr.GetStr("DataQuery", "Msg1", "Loading Data...\n\nPlease Wait.");
        }

        //初始化菜单关系组合树，生成下拉线路选择树结构
        private void InitComboTree(DevComponents.DotNetBar.Controls.ComboTree cb)
        {
            //与财产管理树不同，检查路线选择树使用复杂的连接符
            comboTree1.AdvTree.ExpandButtonType = DevComponents.AdvTree.eExpandButtonType.Rectangle;
            // Called once, from Load, with comboTree1, so the mix of comboTree1 and cb here styles
            // a single control.
            DevComponents.AdvTree.NodeConnector nc = new DevComponents.AdvTree.NodeConnector();
            nc.ConnectorType = DevComponents.AdvTree.eNodeConnectorType.Line;
            cb.AdvTree.NodesConnector = nc;
            // Each tree level is indented by 16 pixels.
            cb.AdvTree.Indent = 16;
        }

        //从本地数据库导出数据，以便正确排序
        private void LoadRouteList(int RouteID)
        {
            // Reads the whole Route table into memory, adds a root node named "0" and builds the
            // tree below it from rows whose ParentID is 0.
            string SqlStr = "";
            OleDbCommand myCommand = new OleDbCommand();
            OleDbDataAdapter mAdapter = new OleDbDataAdapter();
            DataSet ds = new DataSet();

            try
            {
                SqlStr = "Select * from Route";

                myCommand.CommandText = SqlStr;
                myCommand.CommandType = CommandType.Text;
                myCommand.Connection = this.cnn;
                mAdapter.SelectCommand = myCommand;
                mAdapter.Fill( ds);

                
                DevComponents.AdvTree.Node rootNode = new DevComponents.AdvTree.Node();
                rootNode.Text = cStr.GetStr("Global", "RouteRoot","Root");
                // The name "0" is what comboTree1_SelectedIndexChanged tests for to recognize the
                // root, and it parses to route id 0 in GenMSReport.
                rootNode.Name = "0";
                comboTree1.Nodes.Add(rootNode);

                BindComboTreeData(0, ds.Tables[0], rootNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,this.Text ,MessageBoxButtons.OK,MessageBoxIcon.Error );
            }

            // These disposals sit after the catch, so they run both on success and after a handled
            // error.
            myCommand.Dispose();
            ds.Dispose();
            mAdapter.Dispose();
        }

        //生成树
        private void BindComboTreeData(int ParentID, DataTable dt, DevComponents.AdvTree.Node ParentNod)
        {
            // Finds the rows whose ParentID equals ParentID in the in-memory table, adds one node
            // per row and recurses into any row that has children of its own. ParentID links must
            // form a tree, since a loop keeps the recursion going. Example: rows (1, parent 0),
            // (2, parent 1), (3, parent 0) give root children 1 and 3, and node 2 under node 1.
            DataRow[] dr;

            dr = dt.Select("ParentID=" + ParentID);

            DevComponents.AdvTree.Node resultNode;
            // One red style is shared by every restricted node created in this call.
            DevComponents.DotNetBar.ElementStyle es = new DevComponents.DotNetBar.ElementStyle();
            es.TextColor = Color.Red;

            foreach (DataRow tmp in dr)
            {
                resultNode = new DevComponents.AdvTree.Node();
                resultNode.Name = tmp["RouteID"].ToString();
                resultNode.Text = tmp["Name"].ToString();
                //禁止下拉菜单显示操作员可能无法访问的线路
                if (UserInfo.UserID != 1 && UserInfo.RoutePermit.IndexOf(tmp["RouteID"].ToString() )<0)
                {
                    resultNode.Style = es;
                }

                ParentNod.Nodes.Add(resultNode);
                // Expanding after each add leaves the whole tree open.
                ParentNod.Expand();

                //如果当前节点还有子节点，则调用自身产生子节点
                if (dt.Select("ParentID=" + resultNode.Name).Length > 0)
                {
                    // The node name holds the RouteID text, so it parses back to the id used in
                    // the next ParentID filter.
                    BindComboTreeData(Int32.Parse(resultNode.Name), dt, resultNode);
                }
            }
        }

        /// <summary>
        /// Swaps the dates if they are reversed, requires a route, disables the action buttons,
        /// builds the time bounds and the card filter, runs the report for the device type and then
        /// re-enables buttons according to the result.
        /// </summary>
        private void GenMSReport()
        {
            DateTime dt;

            //如果开始时间大于结束时间，将对调时间
            dt = dateTimeInput1.Value;
            // Example: start on the 20th and end on the 10th are exchanged, so the query always
            // runs from the earlier to the later value.
            if (dateTimeInput1.Value > dateTimeInput2.Value)
            {
                dateTimeInput1.Value = dateTimeInput2.Value;
                dateTimeInput2.Value = dt;
            }

            //检查有没有选择一条线路，如果没有就退出
            if (comboTree1.SelectedIndex < 0)
            {
                MessageBox.Show(cStr.GetStr(mName,"NoRoute", "Please choose a route to search patrol data"),this.Text,MessageBoxButtons.OK,MessageBoxIcon.Information);
                return;
            }

            //先禁止当前窗口操作键
            buttonX1.Enabled = false;
            // Disabled before the query so a second click cannot start another run on the shared
            // table while this one is in progress.
            buttonX2.Enabled = false;
            buttonX3.Enabled = false;
            buttonX4.Enabled = false;

            string bt = UserInfo.GetTimeAsDBFormat(dateTimeInput1.Value);
            string et = UserInfo.GetTimeAsDBFormat(dateTimeInput2.Value);
            // The selected node's name is its RouteID; choosing the root node gives 0.
            int rtID = Int32.Parse(comboTree1.AdvTree.SelectedNode.Name);
            DataTable dtKP = new DataTable();
            dtKP.Columns.Add();

            string KPSearch = "";
            //在查询的最后一步，按选择的检查地点对结果进行一下筛选
            foreach (ListViewItem li in listViewEx1.Items)
            {
                if (li.Checked == true)
                    KPSearch = KPSearch + " " + li.SubItems[1].Text;
            }
            // Example: checked cards "A1" and "B2" give " A1 B2", then "A1 B2", then "A1','B2",
            // which the report methods wrap as CardID in ('A1','B2'). With nothing checked the
            // string stays empty and no filter is applied.
            KPSearch = KPSearch.Trim().Replace(" ", "','");


            try
            {
                //显示当前正在加载标志
                labelX1.Visible = true;
                

                // F1, F2 and FG5 devices use F1Report with OriginDatax.rdlc; every other device
                // type uses F65Report with OriginData65x.rdlc.
                switch (UserInfo.DeviceType)
                {
                    case G.DEVICE_TYPE.F1:
                    case G.DEVICE_TYPE.F2:
                    case G.DEVICE_TYPE.FG5:
                        F1Report(rtID.ToString(), bt, et, KPSearch);
                        break;
                    default:
                        F65Report(rtID.ToString(), bt, et, KPSearch);
                        break;
                }


            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message,this.Text ,MessageBoxButtons.OK,MessageBoxIcon.Error);
            }

            
            // Search is always re-enabled, even after an error.
            buttonX1.Enabled = true;

            // The count is taken on the table itself, before the card RowFilter applied to its
            // view.
            if (OriginDataTable.Rows.Count > 0)
            {
                buttonX2.Enabled = true;
                buttonX3.Enabled = true;
                buttonX4.Enabled = true;
            }
            else
            {
                buttonX2.Enabled = false;
                buttonX3.Enabled = false;
                buttonX4.Enabled = false;
            }
        }

        /// <summary>
        /// Runs one joined query over Origin, OriginData, cards, users, finger data and route
        /// exceptions for the route and time window, filters the result by the checked cards and
        /// shows it with OriginData65x.rdlc. The time bounds come in already formatted by
        /// UserInfo.GetTimeAsDBFormat and are compared inclusively by BETWEEN.
        /// </summary>
        private void F65Report(string rtID,string bt,string et, string CardLimit)
        {
            string CardString = CardLimit;
            OleDbCommand myCommand = new OleDbCommand();
            myCommand.Connection = cnn;

            try
            {
                //ms access版
                myCommand.CommandText = "SELECT Origin.OriginID, Origin.UserID, Origin.CardID, Origin.PatrolMan, Origin.Time, Origin.MeterID, Origin.RouteID, Origin.isAgent, OriginData.OriginDataID, OriginData.PatrolData, ExceptionTable.ExceptionName ExpName, Users_2.UserName, Users_1.UserName AS FingerUser, Cards1.Name FROM (SELECT CardID, Name FROM Cards WHERE (Removed = 0)) AS Cards1 RIGHT OUTER JOIN Origin INNER JOIN OriginData ON Origin.OriginID = OriginData.OriginID ON Cards1.CardID = Origin.CardID LEFT OUTER JOIN (SELECT UserID, CardID, UserName FROM Users WHERE (Removed = 0)) AS Users_1 INNER JOIN FingerData ON Users_1.UserID = FingerData.UserID ON Origin.PatrolMan = FingerData.FingerHexID AND Origin.MeterID = FingerData.MeterID LEFT OUTER JOIN (SELECT CardID, UserName FROM Users AS Users_3 WHERE (Removed = 0)) AS Users_2 ON Origin.PatrolMan = Users_2.CardID LEFT OUTER JOIN RouteExceptions INNER JOIN ExceptionTable ON RouteExceptions.ExceptionID = ExceptionTable.InnerID ON Origin.RouteID = RouteExceptions.RouteID AND OriginData.PatrolData = RouteExceptions.RouteExceptionID GROUP BY Origin.OriginID, Origin.UserID, Origin.CardID, Origin.PatrolMan, Origin.Time, Origin.MeterID, Origin.RouteID, Origin.isAgent, OriginData.OriginDataID, OriginData.PatrolData, ExceptionTable.ExceptionName, Users_1.UserName, Users_2.UserName, Cards1.Name HAVING (Origin.RouteID = " + rtID + ") AND ([Time] BETWEEN '" + bt + "' AND '" + et + "')";

                OleDbDataAdapter mAdapter = new OleDbDataAdapter();
                mAdapter.SelectCommand = myCommand;
                try
                {
                    // Clearing before Fill keeps the rows of a previous search from piling up in
                    // the shared table.
                    OriginDataTable.Clear();
                    mAdapter.Fill(OriginDataTable);

                    //按选择的巡检地点，最后进行一次筛选
                    if (CardString.Length > 0)
                    {
                        // The filter works on the view only, so the table keeps every fetched row
                        // while the report sees just the checked cards.
                        OriginDataTable.DefaultView.RowFilter = "CardID in ('" + CardString + "')";
                    }
                    else
                    {
                        OriginDataTable.DefaultView.RowFilter = "";
                    }

                    //***  先选择页面，再选择数据集，原来的顺序无效
                    p.LocalReport.ReportPath = Application.StartupPath + "\\OriginData65x.rdlc";
                    p.LocalReport.DataSources.Clear();
                    // Eleven captions; each name must match a parameter declared in the .rdlc file
                    // or SetParameters fails.
                    Microsoft.Reporting.WinForms.ReportParameter[] rptPara = new Microsoft.Reporting.WinForms.ReportParameter[11];
                    rptPara[0] = new Microsoft.Reporting.WinForms.ReportParameter("Title", cStr.GetStr(mName, "CheckOrigin", "Original Data Form"));
                    rptPara[1] = new Microsoft.Reporting.WinForms.ReportParameter("PrintDate", cStr.GetStr(mName, "PrintDate", "Print Date:"));
                    rptPara[2] = new Microsoft.Reporting.WinForms.ReportParameter("SpotName", cStr.GetStr(mName, "CheckSpot", "Check Spot"));
                    rptPara[3] = new Microsoft.Reporting.WinForms.ReportParameter("CheckTime", cStr.GetStr(mName, "CheckTime", "Check Time"));
                    rptPara[4] = new Microsoft.Reporting.WinForms.ReportParameter("UserName", cStr.GetStr(mName, "Inspector", "Inspector"));
                    rptPara[5] = new Microsoft.Reporting.WinForms.ReportParameter("CheckItem", cStr.GetStr(mName, "CheckItem", "Check Item"));
                    rptPara[6] = new Microsoft.Reporting.WinForms.ReportParameter("CheckValue", cStr.GetStr(mName, "CheckData", "Check Data"));
                    rptPara[7] = new Microsoft.Reporting.WinForms.ReportParameter("Unit", cStr.GetStr(mName, "Unit", "Unit"));
                    rptPara[8] = new Microsoft.Reporting.WinForms.ReportParameter("Device", cStr.GetStr(mName, "Device", "Device"));
                    rptPara[9] = new Microsoft.Reporting.WinForms.ReportParameter("Unauth", cStr.GetStr(mName, "Unauthorized", "Unauthorized"));
                    rptPara[10] = new Microsoft.Reporting.WinForms.ReportParameter("Yes", cStr.GetStr(mName, "Yes", "Yes"));
                    p.LocalReport.SetParameters(rptPara);

                    // "DataSet2" must match the dataset name inside OriginData65x.rdlc; F1Report
                    // uses "DataSet1" for its own file.
                    p.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("DataSet2", OriginDataTable.DefaultView));


                    p.LocalReport.Refresh();

                    //设置页面
                    p.RefreshReport();
                    // Centers the page by padding the viewer on the left. The test uses the parent
                    // panel's width but the amount uses the form's width. Example: form 1201,
                    // paper 850 gives 351 / 2 = 175 in integer division, then 87.5, cast to 87.
                    Microsoft.Reporting.WinForms.ReportPageSettings rps = p.LocalReport.GetDefaultPageSettings();
                    if (reportViewer1.Parent.Width > rps.PaperSize.Width)
                    {
                        double m = (p.ParentForm.Width - rps.PaperSize.Width) / 2;
                        m /= 2;
                        p.Padding = new Padding((int)m, 1, 1, 1);
                    }
                    else
                    {
                        p.Padding = new Padding(1, 1, 1, 1);
                    }
                }
                finally
                {
                    // The adapter is disposed here and the command in the outer finally, so both
                    // are released even when Fill or rendering throws, and the exception still
                    // reaches GenMSReport's catch.
                    mAdapter.Dispose();
                }
            }
            finally
            {
                myCommand.Dispose();
            }
        }

        /// <summary>
        /// Same flow as F65Report, but the rows come from GetOriginData, called as a stored
        /// procedure with the route id and both times written into the command text, and the report
        /// is OriginDatax.rdlc with dataset "DataSet1".
        /// </summary>
        private void F1Report(string rtID, string bt, string et,string CardLimit)
        {
            string CardString = CardLimit;
            OleDbCommand myCommand = new OleDbCommand();
            myCommand.Connection = cnn;

             //*** 老版F1格式的解决方法 GetOriginData function
            try
            {
                myCommand.CommandText = "GetOriginData(" + rtID + ",'" + bt + "','" + et + "')";
                myCommand.CommandType = CommandType.StoredProcedure;

                OleDbDataAdapter mAdapter = new OleDbDataAdapter();
                mAdapter.SelectCommand = myCommand;
                try
                {
                    OriginDataTable.Clear();
                    mAdapter.Fill(OriginDataTable);

                    //按选择的巡检地点，最后进行一次筛选
                    if (CardString.Length > 0)
                    {
                        OriginDataTable.DefaultView.RowFilter = "CardID in ('" + CardString + "')";
                    }
                    else
                    {
                        OriginDataTable.DefaultView.RowFilter = "";
                    }

                    //***  先选择页面，再选择数据集，原来的顺序无效
                    p.LocalReport.ReportPath = Application.StartupPath + "\\OriginDatax.rdlc";
                    p.LocalReport.DataSources.Clear();
                    Microsoft.Reporting.WinForms.ReportParameter[] rptPara = new Microsoft.Reporting.WinForms.ReportParameter[11];
                    rptPara[0] = new Microsoft.Reporting.WinForms.ReportParameter("Title", cStr.GetStr(mName, "CheckOrigin", "Original Data Form"));
                    rptPara[1] = new Microsoft.Reporting.WinForms.ReportParameter("PrintDate", cStr.GetStr(mName, "PrintDate", "Print Date:"));
                    rptPara[2] = new Microsoft.Reporting.WinForms.ReportParameter("SpotName", cStr.GetStr(mName, "CheckSpot", "Check Spot"));
                    rptPara[3] = new Microsoft.Reporting.WinForms.ReportParameter("CheckTime", cStr.GetStr(mName, "CheckTime", "Check Time"));
                    rptPara[4] = new Microsoft.Reporting.WinForms.ReportParameter("UserName", cStr.GetStr(mName, "Inspector", "Inspector"));
                    rptPara[5] = new Microsoft.Reporting.WinForms.ReportParameter("CheckItem", cStr.GetStr(mName, "CheckItem", "Check Item"));
                    rptPara[6] = new Microsoft.Reporting.WinForms.ReportParameter("CheckValue", cStr.GetStr(mName, "CheckData", "Check Data"));
                    rptPara[7] = new Microsoft.Reporting.WinForms.ReportParameter("Unit", cStr.GetStr(mName, "Unit", "Unit"));
                    rptPara[8] = new Microsoft.Reporting.WinForms.ReportParameter("Device", cStr.GetStr(mName, "Device", "Device"));
                    rptPara[9] = new Microsoft.Reporting.WinForms.ReportParameter("Unauth", cStr.GetStr(mName, "Unauthorized", "Unauthorized"));
                    rptPara[10] = new Microsoft.Reporting.WinForms.ReportParameter("Yes", cStr.GetStr(mName, "Yes", "Yes"));
                    p.LocalReport.SetParameters(rptPara);

                    p.LocalReport.DataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource("DataSet1", OriginDataTable.DefaultView));
                    
                    p.LocalReport.Refresh();

                    //设置页面
                    p.RefreshReport();
                    Microsoft.Reporting.WinForms.ReportPageSettings rps = p.LocalReport.GetDefaultPageSettings();
                    if (reportViewer1.Parent.Width > rps.PaperSize.Width)
                    {
                        double m = (p.ParentForm.Width - rps.PaperSize.Width) / 2;
                        m /= 2;
                        p.Padding = new Padding((int)m, 1, 1, 1);
                    }
                    else
                    {
                        p.Padding = new Padding(1, 1, 1, 1);
                    }

                    
                }
                finally
                {
                    mAdapter.Dispose();
                }
            }
            finally
            {
                myCommand.Dispose();
            }
        }

        private void GenCrystalReport()
        {
        }                

        /// <summary>
        /// Search only runs GenMSReport, which reports its own errors.
        /// </summary>
        private void buttonX1_Click(object sender, EventArgs e)
        {            
            GenMSReport();            
        }
        
        // 如果不是读取新数据集，则只对需要修改的新旧两行单元格进行刷新
        private int CreateRow(DevComponents.DotNetBar.Controls.DataGridViewX dx, DataRow dr, Color TextColor, string AgentTrue, string AgentFalse, bool NewData)
        {
            DataGridViewRow dataRow = new DataGridViewRow();
            DataGridViewTextBoxCell tmpCell;
            string st = "";

            //如果是新记录，编写卡号，线路名称，巡更时间，和巡更人
            if (NewData == true)
            {
                tmpCell = new DataGridViewTextBoxCell();
                tmpCell.Value = dr["CardID"].ToString();
                tmpCell.Style.ForeColor = TextColor;
                dataRow.Cells.Add(tmpCell);

                tmpCell = new DataGridViewTextBoxCell();
                tmpCell.Value = dr["Name"].ToString();
                tmpCell.Style.ForeColor = TextColor;
                dataRow.Cells.Add(tmpCell);

                tmpCell = new DataGridViewTextBoxCell();
                tmpCell.Value = dr["Time"].ToString();
                tmpCell.Style.ForeColor = TextColor;
                dataRow.Cells.Add(tmpCell);

                tmpCell = new DataGridViewTextBoxCell();
                tmpCell.Value = dr["PatrolMan"].ToString();
                tmpCell.Style.ForeColor = TextColor;
                dataRow.Cells.Add(tmpCell);

                st = dr["PatrolMan"].ToString();
                // PatrolMan is parsed as hexadecimal: "12B" is 299, below 300, so the finger
                // user's name is shown; "12C" is 300, so UserName is used. Text that is not
                // hexadecimal makes Convert.ToInt32 throw.
                if (Convert.ToInt32(st,16) < 300)
                {
                    tmpCell = new DataGridViewTextBoxCell();
                    tmpCell.Value = dr["FingerUserName"].ToString();
                    tmpCell.Style.ForeColor = TextColor;
                    dataRow.Cells.Add(tmpCell);
                }
                else
                {
                    tmpCell = new DataGridViewTextBoxCell();
                    tmpCell.Value = dr["UserName"].ToString();
                    tmpCell.Style.ForeColor = TextColor;
                    dataRow.Cells.Add(tmpCell);
                }

                tmpCell = new DataGridViewTextBoxCell();
                st = dr["isAgent"].ToString();
                // A null isAgent becomes an empty string through ToString, and Convert.ToInt32
                // throws on it; the same holds for ItemType below.
                if (Convert.ToInt32(st) == 0)
                {
                    tmpCell.Value = AgentFalse;
                }
                else
                {
                    tmpCell.Value = AgentTrue;
                }
                tmpCell.Style.ForeColor = TextColor;
                dataRow.Cells.Add(tmpCell);
            }
            else  //插入6个空格对应位置，保证接下里的类型判断等格式正确
            {
                for (int i=0;i<6;i++)
                {
                tmpCell = new DataGridViewTextBoxCell();                
                dataRow.Cells.Add(tmpCell);
                }
            }

            tmpCell = new DataGridViewTextBoxCell();
            tmpCell.Value = dr["ItemName"].ToString();
            tmpCell.Style.ForeColor = TextColor;
            dataRow.Cells.Add(tmpCell);

            st = dr["ItemType"].ToString();
            if (Convert.ToInt32(st) == 0)
            {
                tmpCell = new DataGridViewTextBoxCell();
                tmpCell.Value = dr["MaxValue"].ToString();
                tmpCell.Style.ForeColor = TextColor;
                dataRow.Cells.Add(tmpCell);

                tmpCell = new DataGridViewTextBoxCell();
                tmpCell.Value = dr["MinValue"].ToString();
                tmpCell.Style.ForeColor = TextColor;
                dataRow.Cells.Add(tmpCell);

                tmpCell = new DataGridViewTextBoxCell();
                tmpCell.Value = dr["DefaultValue"].ToString();
                tmpCell.Style.ForeColor = TextColor;
                dataRow.Cells.Add(tmpCell);

                tmpCell = new DataGridViewTextBoxCell();
                tmpCell.Value = dr["PatrolData"].ToString();
                tmpCell.Style.ForeColor = TextColor;
                dataRow.Cells.Add(tmpCell);

                tmpCell = new DataGridViewTextBoxCell();
                tmpCell.Value = dr["UnitName"].ToString();
                tmpCell.Style.ForeColor = TextColor;
                dataRow.Cells.Add(tmpCell);
            }
            else
            {
                tmpCell = new DataGridViewTextBoxCell();
                dataRow.Cells.Add(tmpCell);

                tmpCell = new DataGridViewTextBoxCell();
                dataRow.Cells.Add(tmpCell);

                tmpCell = new DataGridViewTextBoxCell();
                dataRow.Cells.Add(tmpCell);

                tmpCell = new DataGridViewTextBoxCell();
                tmpCell.Value = dr["LogicName"].ToString();
                tmpCell.Style.ForeColor = TextColor;
                dataRow.Cells.Add(tmpCell);

                tmpCell = new DataGridViewTextBoxCell();
                tmpCell.Value = "";
                dataRow.Cells.Add(tmpCell);
            }
            return dx.Rows.Add(dataRow);
        }

        private void buttonX2_Click(object sender, EventArgs e)
        {            
            OleDbCommand myCommand = new OleDbCommand();
            // Printing is guarded by the same ExportReport right as export.
            if (UserInfo.UserRight.ExportReport == false)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            try
            {
                // Prints whatever report the viewer currently holds, through the viewer's own
                // print dialog.
                p.PrintDialog();
            }
            finally
            {
                myCommand.Dispose();
            }
        }

        private void comboTree1_SelectedIndexChanged(object sender, EventArgs e)
        {
            string NodeName;
            // No selection means nothing to load.
            if (comboTree1.SelectedIndex < 0)
            {
                return;
            }
            NodeName = comboTree1.SelectedNode.Name;
            // The root node carries no spots, so the list is just emptied.
            if (NodeName == "0")
            {
                listViewEx1.Items.Clear();
                return;
            }

            //禁止操作员选择可能没有权限访问的线路
            if (UserInfo.UserID != 1 && UserInfo.RoutePermit.IndexOf(comboTree1.SelectedNode.Name) <0)
            {
                //先清除下此处不安全设置，然后警告操作员
                comboTree1.SelectedIndex = -1;
                MessageBox.Show(cStr.GetStr("Global", "NoRouteRight", "Sorry, You have insufficient jurisdiction to access this patrol route."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            ConditionChanged = true;

            OleDbCommand mCommand = new OleDbCommand();
            mCommand.Connection = cnn;
            try
            {
                listViewEx1.Items.Clear();
                // Lists the spots of the route in their route order; item Text is the spot name,
                // Name is the LocusID and the sub-item is the card number read later by
                // GenMSReport.
                mCommand.CommandText = "SELECT RouteSetting.LocusID, Cards.CardID, Cards.Name FROM RouteSetting INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID WHERE RouteSetting.RouteID = ? ORDER BY RouteSetting.Orders";
                // OleDb binds "?" placeholders by position, so this single value fills the one "?"
                // whatever name it is given.
                mCommand.Parameters.AddWithValue("@RouteID", Convert.ToInt32(comboTree1.SelectedNode.Name));
                OleDbDataReader mReader;
                mReader = mCommand.ExecuteReader();

                while (mReader.Read())
                {
                    ListViewItem item = new ListViewItem();
                    item.Text = mReader[2].ToString();
                    item.Name = mReader[0].ToString();
                    item.SubItems.Add(mReader[1].ToString());

                    listViewEx1.Items.Add(item);
                }
                mReader.Close();
                mReader.Dispose();
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message,this.Text ,MessageBoxButtons.OK,MessageBoxIcon.Error);
            }
            mCommand.Dispose();
        }

        /// <summary>
        /// Checks the export right, asks for a file name and renders the report currently in the
        /// viewer: FilterIndex is 1-based, so 2 selects Excel and 1 selects PDF. FileMode.Create
        /// overwrites an existing file. Opening the file afterwards is optional and uses the
        /// program registered for its type. Any error is shown in a message box.
        /// </summary>
        private void buttonX4_Click(object sender, EventArgs e)
        {
            if (UserInfo.UserRight.ExportReport == false)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Byte[] bytes;
            //存档对话框
            SaveFileDialog dlgSFile = new SaveFileDialog();
            try
            {
                //单击OK按钮后，进行的操作
                dlgSFile.Filter = "PDF files (*.pdf)|*.pdf|Excel files (*.xls)|*.xls";
                dlgSFile.RestoreDirectory = true;
                if (dlgSFile.ShowDialog() == DialogResult.OK)
                {
                    //输出文件流
                    if (dlgSFile.FilterIndex == 2)
                    {
                        bytes = p.LocalReport.Render("EXCEL" );
                    }
                    else
                    {
                        bytes = p.LocalReport.Render("PDF");                        
                    }                    
                    FileStream fs = new FileStream(dlgSFile.FileName, FileMode.Create);
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Close();

                    if (MessageBox.Show(cStr.GetStr("CommonPlanDetails", "Exported", "File exported, do you want to open it now?"), "",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        Process.Start(dlgSFile.FileName);
                    }
                }
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
        }

        //记录当前正在修改的是开始日期
        private void dateTimeInput1_Enter(object sender, EventArgs e)
        {
            // Marks the start picker as the one being edited and remembers its value to compare
            // months against.
            ChangeDT = 0;
            oldDT = dateTimeInput1.Value;
        }

        //记录当前正在修改的是结束日期
        private void dateTimeInput2_Enter(object sender, EventArgs e)
        {
            // Marks the end picker as the one being edited and remembers its value.
            ChangeDT = 1;
            oldDT = dateTimeInput2.Value;
        }

        //开始日期切换到另一个月时，结束日期自动设置为该月的最后一天
        private void dateTimeInput1_ValueChanged(object sender, EventArgs e)
        {
            // Acts only while the start picker is the one being edited. Example: oldDT Oct 5, new
            // start Nov 12 gives Nov 1 23:59:59, then Dec 1 23:59:59, then Nov 30 23:59:59 as the
            // new end. A change within October does nothing.
            if (ChangeDT == 0)
            {
                if (dateTimeInput1.Value.Year != oldDT.Year || dateTimeInput1.Value.Month != oldDT.Month)
                {
                    DateTime st = dateTimeInput1.Value;
                    st = new DateTime(st.Year, st.Month, 1, 23, 59, 59);
                    st = st.AddMonths(1);
                    st = st.AddDays(-1);
                    dateTimeInput2.Value = st;
                    // Storing the new end in oldDT means further changes inside November do not
                    // trigger again; only a move to another month does.
                    oldDT = st;

                }
            }
        }

        //一旦切换成结束日期不在一个月之内，新开始日期自动设置为结束日期所在月的第一天
        private void dateTimeInput2_ValueChanged(object sender, EventArgs e)
        {
            // Acts only while the end picker is the one being edited. Example: end moved from Oct
            // 31 to Dec 15 sets the start to Dec 1 00:00:00 and leaves the end itself as chosen.
            if (ChangeDT == 1)
            {
                if (dateTimeInput2.Value.Year != oldDT.Year || dateTimeInput2.Value.Month != oldDT.Month)
                {
                    DateTime end = dateTimeInput2.Value;
                    end = new DateTime(end.Year, end.Month, 1, 0, 0, 0);
                    dateTimeInput1.Value = end;
                    oldDT = end;
                }
            }
        }

        /// <summary>
        /// Repeats the report methods' padding calculation when the size changes; any exception
        /// from reading page settings is ignored and the padding stays as it was.
        /// </summary>
        private void OriginData_Resize(object sender, EventArgs e)
        {
            try
            {
                Microsoft.Reporting.WinForms.ReportPageSettings rps = p.LocalReport.GetDefaultPageSettings();
                if (reportViewer1.Parent.Width > rps.PaperSize.Width)
                {
                    double m = (p.ParentForm.Width - rps.PaperSize.Width) / 2;
                    m /= 2;
                    p.Padding = new Padding((int)m, 1, 1, 1);
                }
                else
                {
                    p.Padding = new Padding(1, 1, 1, 1);
                }
            }
            catch
            {
            }
        }

        //全选按钮
        private void button1_Click(object sender, EventArgs e)
        {
            // The button's Tag is its state: null or "0" means the next click checks all items,
            // "1" means it unchecks all. With an empty list the state is reset to "0" and nothing
            // else happens.
            if (listViewEx1.Items.Count == 0)
            {
                ((Button)sender).Tag = "0";
                return;
            }
            if (((Button)sender).Tag == null || ((Button)sender).Tag.ToString().Equals("0"))
            {
                for (int i = 0; i < listViewEx1.Items.Count; i++)
                {
                    listViewEx1.Items[i].Checked = true;
                }
                ((Button)sender).Tag = "1";
                ((Button)sender).Text = "不选";
            }
            else
            {
                for (int i = 0; i < listViewEx1.Items.Count; i++)
                {
                    listViewEx1.Items[i].Checked = false;
                }
                ((Button)sender).Tag = "0";
                ((Button)sender).Text = "全选";
            }
        }

        //同库点多巡检地点全选
        private void button2_Click(object sender, EventArgs e)
        {
            // Uses the Tag state like button1: in state "0" it checks every spot whose name starts
            // with the prefix in textBox1, in state "1" it unchecks all spots.
            if (listViewEx1.Items.Count == 0)
            {
                ((Button)sender).Tag = "0";
                return;
            }
            if (((Button)sender).Tag == null || ((Button)sender).Tag.ToString().Equals("0"))
            {
                // 查找第一个已选择的库点，取消其选择
                string NewSelect="";
                // Only the first checked item is unchecked, because the loop breaks there; other
                // checked items stay checked alongside the new matches.
                for (int i = 0; i < listViewEx1.Items.Count; i++)
                {
                    string name = listViewEx1.Items[i].Text;
                    if (listViewEx1.Items[i].Checked == true)
                    {
                        listViewEx1.Items[i].Checked = false;
                        break;
                    }
                }


                //定义匹配库点的关键词
                bool bFind=false;
                // The prefix comes only from textBox1, which listViewEx1_SelectedIndexChanged
                // fills from the clicked item.
                if (textBox1.Text.Length > 0)
                {
                    NewSelect = textBox1.Text;
                    bFind = true;
                }

                // With no prefix the user is told and the method stops, after the first checked
                // item has already been unchecked.
                if (bFind == false)
                {
                    MessageBox.Show("请先选择一个货位，或者输入货位前缀进行匹配", "");
                    return;
                }

                int j = 0;
                for (int k=0; k < listViewEx1.Items.Count; k++)
                {
                    // StartsWith is case-sensitive, so prefix "a01" does not match "A01-03".
                    if (listViewEx1.Items[k].Text.StartsWith(NewSelect))
                    {
                        listViewEx1.Items[k].Checked = true;
                        j++;
                    }
                }

                //如果有1个以上巡检货位被选中，置标识为其他模式了
                if (j >=1)
                {
                    ((Button)sender).Text = "取消选择";
                    ((Button)sender).Tag = "1";
                }
            }
            else
            {
                for (int i = 0; i < listViewEx1.Items.Count; i++)
                {
                    listViewEx1.Items[i].Checked = false;
                } 
                ((Button)sender).Text = "选择同一库点";
                ((Button)sender).Tag = "0";

            }

        }

        //选择库点值之后，鼠标点击列表，显示最后一个选择的值方便处理下一次
        private void listViewEx1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Copies the first three characters of the selected spot name into textBox1 as the
            // prefix for button2: "A01-03" gives "A01", a shorter name is copied whole, and no
            // selection clears the box.
            if (listViewEx1.SelectedItems.Count > 0)
            {
                string name = listViewEx1.SelectedItems[0].Text;
                if (name.Length >= 3)
                {
                    name = name.Substring(0, 3);
                }
                textBox1.Text = name;
            }
            else
            {
                textBox1.Text = "";
            }
        }

     
    }
}
