/*
 * Queries patrol results for one route over a time range and shows them in a Crystal Reports
 * viewer. The constructor opens a shared OleDb connection. Load fills the route tree from the
 * Route table and sets the range to the current month, and choosing a route fills the spot lists.
 * A search calls QueryData, which works out a status for each plan detail, writes the rows to the
 * PlanTemp table over a second SqlConnection and reads a joined result back into Report.
 * Checkboxes and checked spots then become a RowFilter on Report, whose view is bound to a loaded
 * .rpt file; ConditionChanged decides whether a search queries again or only re-filters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using System.IO.Ports;

using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace CardReader
{
	public partial class DataQuery : DevComponents.DotNetBar.Office2007Form
	{
		/// <summary>
		/// Section key passed to every cStr.GetStr call on this form, together with a per-control
		/// key and a default text.
		/// </summary>
		private const string mName = "DataQuery";
		/// <summary>
		/// Shared OleDb connection, opened in the constructor and closed in DataQuery_FormClosing.
		/// The route tree, the spot lists and the OleDb-based query helpers all run their commands
		/// on it.
		/// </summary>
		private OleDbConnection cnn = new OleDbConnection();
		/// <summary>
		/// Rows behind the report. QueryData refills it, and the search handlers narrow it through
		/// DefaultView.RowFilter, so a filter change can be shown again without another database
		/// query.
		/// </summary>
		private DataTable Report = new DataTable();
		/// <summary>
		/// Starts true so the first search runs a query. The route, date and spot-check handlers
		/// set it again; a search that finds rows clears it.
		/// </summary>
		private bool ConditionChanged = true;

		/// <summary>
		/// 0 after dateTimeInput1 gets focus and 1 after dateTimeInput2 does. Each ValueChanged
		/// handler adjusts the other picker only while its own value is current, so the adjustment
		/// does not bounce back.
		/// </summary>
		private int ChangeDT;
		/// <summary>
		/// Value of the picker that last got focus. The ValueChanged handlers compare year and
		/// month against it to detect a move into another month.
		/// </summary>
		private DateTime oldDT;  

		/// <summary>
		/// Supplies the OleDb connection string plus the server, database, account and password
		/// that QueryData and Query use to build their SqlConnection strings.
		/// </summary>
		private CConnection cc = new CConnection(Application.StartupPath);

		/// <summary>
		/// If opening fails, the error is shown and construction still finishes, leaving cnn
		/// unopened.
		/// </summary>
		public DataQuery()
		{
			InitializeComponent();
            try
            {
				cnn.ConnectionString = cc.getConnection();
				cnn.Open();

            }
            catch (Exception ex)
            {
				MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
		}

		/// <summary>
		/// Sets every caption from cStr.GetStr, and both date pickers take their display format
		/// from cStr.DateTimeFormat.
		/// </summary>
		private void LoadInterface()
		{
			this.Text = cStr.GetStr(mName, "Title", "Data Query");
			label1.Text = cStr.GetStr(mName, "FromTime", "From:");
			label2.Text = cStr.GetStr(mName, "ToTime", "To:");
			label3.Text = cStr.GetStr(mName, "PatrolRoute", "Patrol Route:");
			label4.Text = cStr.GetStr(mName, "PatrolSpot", "Patrol Spot:");
			listViewEx1.Columns[0].Text = cStr.GetStr(mName, "Spot", "Spot Name");
			listViewEx1.Columns[1].Text = cStr.GetStr(mName, "CardID", "Card ID");
			label5.Text = cStr.GetStr(mName, "Filter", "Filter");
			checkBoxX1.Text = cStr.GetStr(mName, "Valid", "Valid");
			checkBoxX2.Text = cStr.GetStr(mName, "Later", "Later");
			checkBoxX3.Text = cStr.GetStr(mName, "Miss", "Miss");
			checkBoxX4.Text = cStr.GetStr(mName, "Unauthorize", "Unauthorize");
			checkBoxX5.Text = cStr.GetStr(mName, "OutRange", "Item data out of range");
			buttonX1.Text = cStr.GetStr(mName, "Search", "Search");
			buttonX2.Text = cStr.GetStr(mName, "Print", "Print");
			buttonX3.Text = cStr.GetStr(mName, "Export", "Export");
			dateTimeInput1.CustomFormat = cStr.DateTimeFormat;
			dateTimeInput2.CustomFormat = cStr.DateTimeFormat;

			//Patrol page
			expandablePanel1.TitleText = cStr.GetStr(mName, "Requirement", "Requirement Panel");
			checkBoxX6.Text = cStr.GetStr(mName, "Include", "Including sub-route");
			checkBoxX7.Text = cStr.GetStr(mName, "DataNormal", "Normal item data");
		}

		/// <summary>
		/// Captions and tree styling come first, then the route list, so the tree exists before a
		/// route can be picked. The range is then set to the whole current month.
		/// </summary>
		private void DataQuery_Load(object sender, EventArgs e)
		{
			LoadInterface();
			InitComboTree(comboTree1);
			LoadRouteList(0);

			listViewEx1.OwnerDraw = false;
			listViewEx1.HideSelection = false;
			this.dateTimeInput1.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1, 0, 0, 0);
			// Example: in a 30-day month the range runs from day 1 at 00:00:00 to day 30 at
			// 23:59:59. AddMonths(1).AddDays(-1) steps from day 1 of next month back to this
			// month's last day.
			DateTime dtFirstDay=dateTimeInput1.Value;
			DateTime dt = dtFirstDay.AddMonths(1).AddDays(-1);
			dateTimeInput2.Value = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
			reportViewer1.RefreshReport();
		}
		///
		///Initial the comboTree.
		/// 
		private void InitComboTree(DevComponents.DotNetBar.Controls.ComboTree cb)
		{
			comboTree1.AdvTree.ExpandButtonType = DevComponents.AdvTree.eExpandButtonType.Rectangle;
			DevComponents.AdvTree.NodeConnector nc = new DevComponents.AdvTree.NodeConnector();
			nc.ConnectorType = DevComponents.AdvTree.eNodeConnectorType.Curve;
			cb.AdvTree.NodesConnector = nc;
			cb.AdvTree.Indent = 16;
		}

		///
		///Load the info of route to the comboTree control.
		/// 
		private void LoadRouteList(int RouteID)
		{
			string strSQL = "";

			OleDbCommand cmd = new OleDbCommand();
			OleDbDataAdapter da = new OleDbDataAdapter();
			DataSet ds = new DataSet();

			try
			{
				strSQL = $"Select * from Route";
				cmd.CommandText = strSQL;
				cmd.CommandType = CommandType.Text;
				cmd.Connection = cnn;
				da.SelectCommand = cmd;
				da.Fill(ds);
				// The root node has the Name "0". comboTree1_SelectedIndexChanged treats "0" as
				// the root and disables searching when it is picked.
				DevComponents.AdvTree.Node mNode=new DevComponents.AdvTree.Node();
				mNode.Text = cStr.GetStr("Global", "RouteRoot", "Root");
				mNode.Name = "0";
				comboTree1.Nodes.Add(mNode);

				//bind route data;
				BindComboTreeData(0, ds.Tables[0], mNode);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// These disposals come after the try/catch, so they run whether or not the query
			// failed.
			cmd.Dispose();
			ds.Dispose();
			da.Dispose();
		}

		///
		///  Bind route data to comboTree
		///
		/// 
		private void BindComboTreeData(int ParentID, DataTable dt, DevComponents.AdvTree.Node ParentNod)
		{
			DataRow[] dr = dt.Select($"ParentID={ParentID}");

			DevComponents.AdvTree.Node mNode;
			// One red style shared by all nodes at this level. It marks routes the current user
			// may not open; UserID 1 sees no marking.
			DevComponents.DotNetBar.ElementStyle es = new DevComponents.DotNetBar.ElementStyle();
			es.TextColor = Color.Red;

			foreach (DataRow d in dr)
			{
				mNode=new DevComponents.AdvTree.Node();
				// The node Name carries the RouteID. The selection handler and the searches parse
				// it back with Convert.ToInt32.
				mNode.Name = d["RouteID"].ToString();
				mNode.Text = d["Name"].ToString();
				if (UserInfo.UserID != 1)
				{
					if (UserInfo.RoutePermit.IndexOf(d["RouteID"].ToString()) < 0)
						mNode.Style = es;
				}
				ParentNod.Nodes.Add(mNode);
				ParentNod.Expand();

				// Checks for children first, so leaf routes do not trigger another call.
				if (dt.Select($"ParentID={d["RouteID"]}").Length > 0)
				{
					BindComboTreeData(Int32.Parse(mNode.Name), dt, mNode);
				}
			}

		}

		/// <summary>
		/// Search using PatrolReport.rpt. It gathers checked spots only when conditions changed,
		/// queries through QueryData, then builds the status filter and binds the filtered view to
		/// the report.
		/// </summary>
		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (comboTree1.SelectedIndex < 0)
			{
				MessageBox.Show(cStr.GetStr(mName, "NoRoute", "Please choose a patrol route to view the patrol information."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			buttonX1.Enabled = false;
			buttonX2.Enabled = false;
			buttonX3.Enabled = false;
			labelX1.Text = cStr.GetStr(mName, "Msg1", "Loading Data...\n\nPlease Wait.");
			labelX1.Visible = true;
			ReportDocument myDoc = new ReportDocument();
			string reportPath = Application.StartupPath + "\\PatrolReport.rpt";

			// On a missing report file only the search button is enabled again.
			if (!File.Exists(reportPath))
			{
				MessageBox.Show(cStr.GetStr(mName, "NoReport", "Report file not found."),this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				buttonX1.Enabled = true;
				return;
			}
			myDoc.Load(reportPath);

			this.UseWaitCursor = true;
			// DoEvents lets the wait label and cursor paint before the blocking query starts.
			Application.DoEvents();
			string SpotIDs = "";
			string strFilterSql = "";
			DateTime hisdate = dateTimeInput2.Value;
			// Swaps the pickers so From is not later than To. Example: From on day 10 and To on
			// day 3 become From day 3 and To day 10. Both assignments can raise the ValueChanged
			// handlers, which set ConditionChanged.
			if (dateTimeInput2.Value < dateTimeInput1.Value)
            {
				dateTimeInput2.Value = dateTimeInput1.Value;
				dateTimeInput1.Value = hisdate;
            }

			// SpotIDs is collected only inside this branch. On a repeat search with unchanged
			// conditions it stays empty, so the SpotID clause below is not added.
			if (ConditionChanged)
			{
				//get Selected Spot's ID
				for (int i = 0; i < listViewEx1.Items.Count; i++)
				{
					if (listViewEx1.Items[i].Checked == true)
						SpotIDs = SpotIDs + " " + listViewEx1.Items[i].Name;
				}
				// Example: checked items named 4, 7 and 9 give " 4 7 9", which becomes "4,7,9" for
				// a SQL-style IN list.
				SpotIDs = SpotIDs.Trim().Replace(' ', ',');

				Report.Clear();
				// QueryData returns Report's row count. Zero or less clears the viewer and reports
				// that no plan lies in the range.
				if (QueryData(Convert.ToInt32(comboTree1.SelectedNode.Name), dateTimeInput1.Value, dateTimeInput2.Value, SpotIDs) <= 0)
				{
					crystalReportViewer1.ReportSource = null;
					crystalReportViewer1.RefreshReport();
					buttonX1.Enabled = true;
					this.UseWaitCursor = false;
					labelX1.Visible = false;

					MessageBox.Show(String.Format(cStr.GetStr(mName, "NoPlan", "There is not any plan between {0} and {1}"), this.dateTimeInput1.Value.ToString(), this.dateTimeInput2.Value.ToString()), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
			}
			ConditionChanged = false;

			#region Apply Data Filter
			// Each ticked status adds an OR term. Example: Valid and Miss give "State=0 OR
			// State=2"; with spots 4 and 7 this becomes "(State=0 OR State=2) And SpotID IN
			// (4,7)". With nothing ticked the filter stays empty and every row shows.
			if (checkBoxX1.Checked == true)
			{
				if (strFilterSql.Length != 0)
					strFilterSql = strFilterSql + " OR  State=0";
				else
					strFilterSql = "State=0";
			}
			if (checkBoxX2.Checked == true)
			{
				if (strFilterSql.Length == 0)
					strFilterSql = " State=1";
				else
					strFilterSql = strFilterSql + " OR State=1";
			}
			if (checkBoxX3.Checked == true)
			{
				if (strFilterSql.Length == 0)
					strFilterSql = "State=2";
				else
					strFilterSql = strFilterSql + " OR State=2";
			}
			if (checkBoxX4.Checked == true)
			{
				if (strFilterSql.Length == 0)
					strFilterSql = " IsAgent<>0";
				else
					strFilterSql = strFilterSql + " OR IsAgent<>0";
			}
			// Out-of-range items: type 1 items differ from DefaultValue, and type 0 items fall
			// outside MinValue..MaxValue.
			if (checkBoxX5.Checked == true)
			{
				if (strFilterSql.Length == 0)
					strFilterSql = " (ItemType=1 And PatrolData<>DefaultValue) OR (ItemType=0 And (PatrolData<MinValue OR PatrolData>MaxValue))";
				else
					strFilterSql = strFilterSql + " OR (ItemType=1 And PatrolData<>DefaultValue) OR (ItemType=0 And (PatrolData<MinValue OR PatrolData>MaxValue))";
			}

			if (SpotIDs.Length > 0)
			{
				if (strFilterSql.Length == 0)
					strFilterSql = " SpotID IN (" + SpotIDs + ")";
				else
					strFilterSql = "(" + strFilterSql + ") And SpotID IN (" + SpotIDs + ")";
			}
		
			// The filter runs in memory on Report's default view, so changing checkboxes needs no
			// new query.
			Report.DefaultView.RowFilter = strFilterSql;

			// The report reads the filtered view, so it prints only rows that pass the filter.
			myDoc.SetDataSource(Report.DefaultView);

			Console.Write(myDoc.ReportDefinition.Sections["Section1"].ReportObjects["Text1"].ToString());
			((TextObject)(myDoc.ReportDefinition.Sections["Section1"].ReportObjects["Text1"])).Text = comboTree1.SelectedNode.Text;

			// The report's Text1 object has just been set to the route name. It must exist in
			// Section1, and the cast needs it to be a TextObject.
			this.crystalReportViewer1.ReportSource = myDoc;
			this.crystalReportViewer1.RefreshReport();
			#endregion
			SpotIDs = "";
			buttonX1.Enabled = true;
			// Print and export follow Report's unfiltered row count, so they stay enabled even
			// when the filter hides every row.
			if (Report.Rows.Count > 0)
			{
				buttonX2.Enabled = true;
				buttonX3.Enabled = true;
			}
			labelX1.Visible = false;

			this.UseWaitCursor = false;
		}

		/// <summary>
		/// Builds the report rows for one route and range. It fetches plan details whose BTime lies
		/// in the range, reads the Permit and Miss minutes from [System], and classifies each
		/// detail from its card's scans. It then bulk-copies the results into PlanTemp and fills
		/// Report from a join on PlanTemp. The result is Report's row count.
		/// </summary>
		private int QueryData(int RouteID, DateTime FromTime, DateTime ToTime, string SpotIDs)
		{
			SqlConnection cnn2 = new SqlConnection();

			// Chooses Windows authentication or a SQL login from cc.isWindowAccount.
			if(cc.isWindowAccount)
            {
				cnn2.ConnectionString = "Data Source=" + cc.Server + ";Initial Catalog=" + cc.Database + ";Integrated Security=True";
			}
			else
             {

				cnn2.ConnectionString = "Data Source=" + cc.Server + ";Initial Catalog=" + cc.Database + ";User ID=" + cc.Account + " ;Password=" + cc.Password;
			}

			// A separate SqlConnection is opened because SqlBulkCopy needs a SqlConnection. The
			// form's OleDb connection cannot serve it. This connection is closed before the method
			// returns.
			cnn2.Open();

			SqlCommand mCmd = new SqlCommand();
			SqlDataAdapter mAda = new SqlDataAdapter();
			mCmd.Connection = cnn2;

			//Create Temptable
			mCmd.CommandText = "IF OBJECT_ID('PlanTemp') IS NOT NULL DROP TABLE PlanTemp CREATE TABLE PlanTemp (PlanID numeric(18,0), RouteID numeric(18,0), FromTime datetime, ToTime datetime, SpotID numeric(18,0), SpotCard nvarchar(20), PlanSpotID  numeric(18,0),InspectorID numeric(18,0),State int,PatrolTime datetime, LogicName nvarchar(30), IsAgent int Default (0), OriginID int, Inspector nvarchar(30), FingerUser nvarchar(30),PlanInspID numeric(18,0),CheckInspID numeric(18,0))";
			mCmd.ExecuteNonQuery();

			// "1<>1" returns no rows, only PlanTemp's schema. dt therefore gets the same columns
			// in the same order, which the positional Rows.Add calls and the unmapped bulk copy
			// rely on.
			mCmd.CommandText = "Select * from PlanTemp Where 1<>1";
			DataTable dt = new DataTable();
			mAda.SelectCommand = mCmd;
			mAda.Fill(dt);

			string FromDate = "";
			string ToDate = "";
			 // Builds the date from UserInfo.DBDateFormat and the time from unpadded parts.
			 // Example: 8:05:00 becomes "8:5:0".
			 FromDate = FromTime.ToString(UserInfo.DBDateFormat) + " " + FromTime.Hour.ToString() + ":" + FromTime.Minute.ToString() + ":" + FromTime.Second.ToString();
			 ToDate = ToTime.ToString(UserInfo.DBDateFormat) + " " + ToTime.Hour.ToString() + ":" + ToTime.Minute.ToString() + ":" + ToTime.Second.ToString();
			mCmd.CommandText = $"SELECT PlanDetails.PlanID, PlanDetails.RouteID, PlanDetails.LocusID, PlanDetails.PatrolManID, PlanDetails.BTime, PlanDetails.ETime, PlanDetails.PlanMonth, PlanDetails.PlanDetailsID, Cards.CardID, Cards.Name, Users.CardID AS Expr1, Users.UserName FROM PlanDetails LEFT OUTER JOIN Users ON PlanDetails.PatrolManID = Users.UserID LEFT OUTER JOIN Cards ON PlanDetails.LocusID = Cards.ID  WHERE PlanDetails.RouteID={RouteID} And BTime Between '{FromDate}' And '{ToDate}' ORDER BY PlanDetails.BTime";
			mAda.SelectCommand = mCmd;
			DataTable tPlans = new DataTable();
			DataTable Origins = new DataTable();
			mAda.Fill(tPlans);
			
			// Only the first [System] row is read. With no row both tolerances stay 0, and scans
			// are then fetched only between BTime and ETime.
			mCmd.CommandText = "Select * From [System]";
			SqlDataReader mReaderx = mCmd.ExecuteReader();
			int PermitTime=0;
			int MissTime = 0;
			if(mReaderx.Read())
            {
				PermitTime = Convert.ToInt32(mReaderx["Permit"].ToString());
				MissTime = Convert.ToInt32(mReaderx["Miss"].ToString());
            }
			mReaderx.Close();
			mReaderx.Dispose();
			
			DateTime FRDDate;
			bool isFRDConved = false;
			//Query Origin data for one plan

			foreach (DataRow dr in tPlans.Rows)
			{
				 // The times are parsed from their string forms, so they depend on the current
				 // culture's date parsing.
				 DateTime BTime = Convert.ToDateTime(dr["BTime"].ToString());
				 DateTime ETime = Convert.ToDateTime(dr["ETime"].ToString());

				// Fetches this card's scans on the route between BTime minus Permit minutes and
				// ETime plus Miss minutes. Example: Permit 10, Miss 15, BTime 08:00, ETime 08:30
				// give a window of 07:50 to 08:45.
				mCmd.CommandText = $"SELECT Origin.OriginID, Origin.UserID, Origin.CardID, Origin.PatrolMan, Origin.Time, Origin.MeterID, Origin.ExceptionID, Origin.RouteID, Origin.isAgent, Origin.Comments, Users_1.UserName, FgUsers.UserName AS FingerUserName, FgUsers.UserID AS FingerUserID, Users_1.UserID AS UID FROM (SELECT FingerData_1.MeterID, FingerData_1.UserID, FingerData_1.FingerHexID, Users_2.UserName FROM FingerData AS FingerData_1 INNER JOIN Users AS Users_2 ON FingerData_1.UserID = Users_2.UserID WHERE (FingerData_1.CanUse = 1)) AS FgUsers RIGHT OUTER JOIN Origin ON FgUsers.FingerHexID = Origin.PatrolMan AND FgUsers.MeterID = Origin.MeterID LEFT OUTER JOIN Users AS Users_1 ON Origin.PatrolMan = Users_1.CardID WHERE (Origin.RouteID IN ({RouteID})) AND (Origin.Time BETWEEN '{UserInfo.GetTimeAsDBFormat(BTime.AddMinutes(-Convert.ToInt32(PermitTime)))}' AND '{UserInfo.GetTimeAsDBFormat(ETime.AddMinutes(Convert.ToInt32(MissTime)))}' AND Origin.CardID='{dr["CardID"].ToString()}')";

				mAda.SelectCommand = mCmd;
				Origins.Clear();
				mAda.Fill(Origins);
				if (Origins.Rows.Count > 0)
				{
					// Scans from BTime to ETime are valid. The others fetched lie only within the
					// Permit and Miss tolerances, and fall to the else branch as late.
					DataRow[] Rs = Origins.Select("Time>= '" + UserInfo.GetTimeAsDBFormat(BTime) + "' And Time<='" + UserInfo.GetTimeAsDBFormat(ETime) + "'");

					// State 0 uses the last in-window row for patrol time, agent flag, origin and
					// inspector. Continuing the example, a scan at 08:20 gives state 0.
					if (Rs.Length > 0)
					{
						// An unparseable scan time falls back to the fixed date in the next line
						// rather than throwing.
						isFRDConved = DateTime.TryParse(Rs[Rs.Length - 1]["Time"].ToString(), out FRDDate);
						if (!isFRDConved)
							FRDDate = new DateTime(2000, 1, 1, 0, 0, 0);

						// Values fill PlanTemp's columns in order. The last one, CheckInspID, is
						// UID if present, else FingerUserID if present, else "-1".
						dt.Rows.Add(new object[] { dr["PlanID"], RouteID, UserInfo.GetTimeAsDBFormat(BTime), UserInfo.GetTimeAsDBFormat(ETime), dr["LocusID"], dr["CardID"], dr["PlanDetailsID"], dr["PatrolManID"], 0, UserInfo.GetTimeAsDBFormat(FRDDate), "", Rs[Rs.Length - 1]["IsAgent"], Rs[Rs.Length - 1]["OriginID"], Rs[Rs.Length - 1]["PatrolMan"], Rs[Rs.Length - 1]["FingerUserName"], dr["PatrolManID"].ToString(), Rs[Rs.Length - 1]["UID"].ToString().Length==0?Rs[Rs.Length - 1]["FingerUserID"].ToString().Length==0?"-1": Rs[Rs.Length - 1]["FingerUserID"].ToString():Rs[Rs.Length - 1]["UID"].ToString() });
					}
					else
					{
						// State 1 takes the last fetched scan. In the example, a lone scan at
						// 08:40 lands here.
						DataRow LastOrigin = Origins.Rows[Origins.Rows.Count - 1];
						isFRDConved = DateTime.TryParse(LastOrigin["Time"].ToString(), out FRDDate);
						if (!isFRDConved)
							FRDDate = new DateTime(2000, 1, 1, 0, 0, 0);
						dt.Rows.Add(new object[] { dr["PlanID"], RouteID, UserInfo.GetTimeAsDBFormat(BTime), UserInfo.GetTimeAsDBFormat(ETime), dr["LocusID"], dr["CardID"], dr["PlanDetailsID"], dr["PatrolManID"], 1, UserInfo.GetTimeAsDBFormat(FRDDate), "", LastOrigin["IsAgent"], LastOrigin["OriginID"], LastOrigin["PatrolMan"], LastOrigin["FingerUserName"], dr["PatrolManID"].ToString(), LastOrigin["UID"].ToString().Length==0? LastOrigin["FingerUserID"].ToString().Length==0?"-1": LastOrigin["FingerUserID"].ToString(): LastOrigin["UID"].ToString() });
					}
				}
				else
				{
					// State 2 is for a detail with no scan in the tolerance window. Fewer values
					// than columns are given, so the columns after the last value get their column
					// defaults.
					dt.Rows.Add(new object[] { dr["PlanID"], RouteID, UserInfo.GetTimeAsDBFormat(BTime), UserInfo.GetTimeAsDBFormat(ETime), dr["LocusID"], dr["CardID"], dr["PlanDetailsID"], dr["PatrolManID"], 2, "2000-1-1 0:0:0",dr["PatrolManID"] ,0 });
				}
			}

			//Bulk Data to table of Database.
			SqlBulkCopy mBulk = new SqlBulkCopy(cnn2);
			// Writes in batches of 300 rows with a 300-second timeout. Without column mappings,
			// columns match by position, which is why dt was built from PlanTemp's schema.
			mBulk.BatchSize = 300;
			mBulk.BulkCopyTimeout = 300;
			mBulk.DestinationTableName = "PlanTemp";
			mBulk.WriteToServer(dt);

			#region CompressData
			// Expands each PlanTemp row with the spot name, its route check items (units, limits,
			// default), user names, recorded item values and logic names. Left and right outer
			// joins keep spots that have no check items.
			mCmd.CommandText = "SELECT E.PlanID, E.RouteID, E.FromTime, E.ToTime, E.SpotID, E.SpotCard, E.PlanSpotID, E.InspectorID, E.State, E.PatrolTime, E.IsAgent, E.Inspector, E.OriginID, E.Name, E.ItemName, E.UnitName, E.ItemID, E.ItemType, E.MaxValue, E.MinValue, E.DefaultValue, E.UserName, E.FingerUser, E.PlanUser, E.PatrolData, LogicTable.LogicName, Users_3.UserName AS Expr1, E.Orders, E.PlanInspID, E.CheckInspID FROM (SELECT d.PlanID, d.RouteID, d.FromTime, d.ToTime, d.SpotID, d.SpotCard, d.PlanSpotID, d.InspectorID, d.State, d.PatrolTime, d.IsAgent, d.Inspector, d.OriginID, d.Name, d.ItemName, d.UnitName, d.ItemID, d.ItemType, d.MaxValue, d.MinValue, d.DefaultValue, Users_2.UserName, Users_1.UserName AS FingerUser, Users.UserName AS PlanUser, OriginData.PatrolData, d.Orders, d.PlanInspID, d.CheckInspID FROM Users RIGHT OUTER JOIN (SELECT PlanTemp.PlanID, PlanTemp.RouteID, PlanTemp.FromTime, PlanTemp.ToTime, PlanTemp.SpotID, PlanTemp.SpotCard, PlanTemp.PlanSpotID, PlanTemp.InspectorID, PlanTemp.State, PlanTemp.PatrolTime, PlanTemp.LogicName, PlanTemp.IsAgent, PlanTemp.Inspector, PlanTemp.FingerUser, PlanTemp.OriginID, Cards.Name, ItemTable.ItemName, UnitTable.UnitName, RouteCheckItem.ItemID, RouteCheckItem.ItemType, RouteCheckItem.MaxValue, RouteCheckItem.MinValue, RouteCheckItem.Orders, RouteCheckItem.DefaultValue, PlanTemp.PlanInspID, PlanTemp.CheckInspID FROM Cards RIGHT OUTER JOIN ItemTable INNER JOIN CheckTable ON ItemTable.ItemID = CheckTable.ItemID INNER JOIN RouteCheckItem ON CheckTable.CheckTableID = RouteCheckItem.ItemID AND CheckTable.RouteID = RouteCheckItem.RouteID RIGHT OUTER JOIN PlanTemp ON RouteCheckItem.LocusID = PlanTemp.SpotID AND RouteCheckItem.RouteID = PlanTemp.RouteID ON Cards.ID = PlanTemp.SpotID LEFT OUTER JOIN RouteUnit INNER JOIN UnitTable ON RouteUnit.UnitID = UnitTable.UnitID ON RouteCheckItem.RouteUnitID = RouteUnit.RouteUnitID AND RouteCheckItem.RouteID = RouteUnit.RouteID) AS d ON Users.UserID = d.InspectorID LEFT OUTER JOIN Users AS Users_1 ON d.FingerUser = Users_1.CardID LEFT OUTER JOIN Users AS Users_2 ON d.Inspector = Users_2.CardID LEFT OUTER JOIN OriginData ON d.ItemID = OriginData.ItemID AND d.OriginID = OriginData.OriginID) AS E LEFT OUTER JOIN Users AS Users_3 INNER JOIN (SELECT UserID, FingerHexID FROM FingerData AS FingerData_1 WHERE (MeterID IN (SELECT MeterID FROM Meters WHERE (RouteID IN (" + RouteID + @"))))) AS derivedtbl_1 ON Users_3.UserID = derivedtbl_1.UserID ON E.Inspector = derivedtbl_1.FingerHexID LEFT OUTER JOIN LogicTable INNER JOIN RouteLogicItems ON LogicTable.LogicID = RouteLogicItems.LogicID ON E.RouteID = RouteLogicItems.RouteID AND E.PatrolData = RouteLogicItems.RouteLogicItemID";
			mAda.SelectCommand = mCmd;
			// Clears the previous rows; Fill then adds the new result to Report, adopting the
			// result's columns.
			Report.Clear();
			mAda.Fill(Report);

			#endregion

			mBulk.Close();
			mAda.Dispose();
			mCmd.Dispose();
			cnn2.Close();
			cnn2.Dispose();

			// Callers treat zero as "no plan in range".
			return Report.Rows.Count;
		}

		/// <summary>
		/// Expands plans into one row per plan spot per day, using the shared OleDb connection.
		/// Plans are the latest one starting before FromTime plus every plan starting inside the
		/// range. Each plan's window is clipped to the range, and every plan spot's time of day is
		/// applied to each day in it. The elapsed seconds are shown, and the rows go to
		/// dataGridViewX1.
		/// </summary>
		private void ThreadQuery(int RouteID, DateTime FromTime, DateTime ToTime, string SpotIDs)
		{
			OleDbCommand mCmd = new OleDbCommand();
			mCmd.Connection = cnn;
			OleDbDataAdapter mAda = new OleDbDataAdapter();
			DataTable tPlans = new DataTable();
			DataTable tPlanSpots = new DataTable();
			DataTable dt = new DataTable();

			//Create Temptable
			mCmd.CommandText = @"IF OBJECT_ID('tempdb..#PlanTemp') IS NOT NULL DROP TABLE #PlanTemp CREATE TABLE #PlanTemp (PlanID numeric(18,0), RouteID numeric(18,0), FromTime datetime, ToTime datetime, SpotID numeric(18,0), PlanSpotID  numeric(18,0),InspectorID numeric(18,0))";
			mCmd.ExecuteNonQuery();

			mCmd.CommandText = "Select * from #PlanTemp Where 1<>1";
			mAda.SelectCommand = mCmd;
			mAda.Fill(dt);

			//Query for plans on the period
			mCmd.CommandText = "SELECT PlanID, RouteID, BeginTime, EndTime, NextDay, InspectorMode, DayMode, PlanName, FromDate, ToDate FROM (SELECT TOP 1 PlanID, RouteID, BeginTime, EndTime, NextDay, InspectorMode, DayMode, PlanName, FromDate, ToDate FROM [Plan] WHERE (FromDate < '" + FromTime.ToString() + "') And RouteID=" + RouteID + " ORDER BY FromDate DESC) AS d UNION ALL SELECT PlanID, RouteID, BeginTime, EndTime, NextDay, InspectorMode, DayMode, PlanName, FromDate, ToDate FROM [Plan] AS Plan_1 WHERE (FromDate BETWEEN '" + FromTime + "' AND '" + ToTime + "' And RouteID=" + RouteID + ")";
			mAda.SelectCommand = mCmd;
			mAda.Fill(tPlans);

			int PlanCount = tPlans.Rows.Count;
			DateTime dt1;
			DateTime FromDateTime;
			DateTime ToDateTime;
			DateTime T2;
			List<int> DaysRange = new List<int>();
			List<int> Days = new List<int>();
			List<int> WeekDays = new List<int>();
			DataRow[] drs;
			int i;
			
			// Day numbers 1 to 31, used as the day list for DayMode 0.
			for (i = 1; i < 32; i++)
				DaysRange.Add(i);

			//Days for range mode
			mCmd.CommandText = "Select * from WorkDayList Where isWorkDay=1";
			OleDbDataReader mReader = mCmd.ExecuteReader();
			while (mReader.Read())
			{
				WeekDays.Add(Convert.ToInt32(mReader["WeekDay"].ToString()));
			}
			mReader.Close();
			//Days for month modle.
			mCmd.CommandText = "Select PlanID, Day from PlanDayList";
			DataTable dtDays = new DataTable();
			mAda.SelectCommand = mCmd;
			mAda.Fill(dtDays);

			//Query for plan spot
			DateTime fromtime;
			DateTime ToTime2;
			DateTime t = DateTime.Now;


			if (PlanCount > 0)
			{
				foreach (DataRow dr in tPlans.Rows)
				{
					mCmd.CommandText = "SELECT PlanSpot.PlanSpotID, PlanSpot.RouteID, PlanSpot.SpotID, PlanSpot.PlanID, PlanSpot.FromTime, PlanSpot.ToTime, PlanSpot.NextDay, PlanSpot.IspectorID, [Plan].FromDate, [Plan].ToDate, [Plan].DayMode FROM PlanSpot INNER JOIN [Plan] ON PlanSpot.PlanID = [Plan].PlanID Where [Plan].PlanID = " + dr["PlanID"];
					mAda.SelectCommand = mCmd;
					mAda.Fill(tPlanSpots);

					// Example: FromDate on day 5 with BeginTime 08:00 gives day 5 08:00. If that
					// is before FromTime, FromTime is used instead.
					FromDateTime = Convert.ToDateTime(dr["FromDate"].ToString());
					T2 = Convert.ToDateTime(dr["BeginTime"].ToString());
					FromDateTime = new DateTime(FromDateTime.Year, FromDateTime.Month, FromDateTime.Day, T2.Hour, T2.Minute, T2.Second);

					if (FromDateTime < FromTime)
						FromDateTime = FromTime;

					ToDateTime = Convert.ToDateTime(dr["ToDate"].ToString());
					T2 = Convert.ToDateTime(dr["EndTime"].ToString());
					ToDateTime = new DateTime(ToDateTime.Year, ToDateTime.Month, ToDateTime.Day, T2.Hour, T2.Minute, T2.Second);
					if (ToDateTime > ToTime)
						ToDateTime = ToTime;
					int intDayMode = Convert.ToInt32(dr["DayMode"].ToString());
					// DayMode 0 uses all days 1–31, 1 uses the WeekDay values from WorkDayList,
					// and 2 uses this plan's rows from PlanDayList.
					switch (intDayMode)
					{
						case 0:
							Days = DaysRange;
							break;
						case 1:
							Days = WeekDays;
							break;
						case 2:
							drs = dtDays.Select("PlanID=" + dr["PlanID"].ToString());
							Days.Clear();
							foreach (DataRow d in drs)
							{
								Days.Add(Convert.ToInt32(d["Day"].ToString()));
							}
							break;
					}

					// Continues while the difference to ToDateTime is zero or fewer whole days.
					// Example: dt1 at 08:00 and ToDateTime at 07:00 on the same day differ by one
					// hour, whose Days is 0, so that day is included.
					for (dt1 = FromDateTime; dt1.Subtract(ToDateTime).Days <= 0; dt1 = dt1.AddDays(1))
					{
						foreach (DataRow dr2 in tPlanSpots.Rows)
						{
							T2 = Convert.ToDateTime(dr2["FromTime"].ToString());
							fromtime = new DateTime(dt1.Year, dt1.Month, dt1.Day, T2.Hour, T2.Minute, T2.Second);
							T2 = Convert.ToDateTime(dr2["ToTime"].ToString());
							ToTime2 = new DateTime(dt1.Year, dt1.Month, dt1.Day, T2.Hour, T2.Minute, T2.Second);
							// NextDay moves the spot's end to the following day. Example: 22:00 to
							// 06:00 with NextDay set ends at 06:00 the next day.
							if (Convert.ToBoolean(dr2["NextDay"].ToString()))
								ToTime2 = ToTime2.AddDays(1);
							dt.Rows.Add(new object[] { dr["PlanID"], dr["RouteID"], fromtime.ToString(), ToTime2.ToString(), dr2["SpotID"], dr2["IspectorID"] });
						}

					}

				}
			}

			MessageBox.Show(DateTime.Now.Subtract(t).TotalSeconds.ToString());
			mCmd.Dispose();
			mAda.Dispose();
			dataGridViewX1.DataSource = dt;
		}
		private void ExecThreadQuery(DataTable dt,int From,int To)
		{

		}
		/// <summary>
		/// Another expansion using a SQL login connection. Plan spots are expanded per day of each
		/// clipped plan window into #PlanTemp, joined with check items, cards and users into a new
		/// Report table, and given a state from scans fetched once for the whole range.
		/// </summary>
		private void Query(int RouteID,DateTime FromTime, DateTime ToTime, string SpotIDs)
		{
			SqlConnection cnn2 = new SqlConnection();	
			cnn2.ConnectionString = "Data Source=" + cc.Server + ";Initial Catalog=" + cc.Database + ";User ID=" + cc.Account + " ;Password=" + cc.Password;
			cnn2.Open();

			SqlCommand mCmd = new SqlCommand();
			mCmd.Connection = cnn2;
			SqlDataAdapter mAda = new SqlDataAdapter();

			DataTable mDT = new DataTable();
			DataTable mDT2=new DataTable();
			DataTable dtDays = new DataTable();
			List<int> DaysRange = new List<int>();
			List<int> WeekDays = new List<int>();
			List<int> Days=new List<int>();
			DataTable tPlanSpots = new DataTable();
			DateTime dt1, FromDateTime, ToDateTime, T2;
			int i;
			//Create Temptable
			mCmd.CommandText = "IF OBJECT_ID('tempdb..#PlanTemp') IS NOT NULL DROP TABLE #PlanTemp";
			mCmd.ExecuteNonQuery();
			// The probe's error, if any, is caught and ignored.
			try
			{
				mCmd.CommandText = "Select * from #PlanTemp";
				mCmd.ExecuteNonQuery();
			}
			catch (Exception)
			{
 
			}
			// mCmd2 runs on the same cnn2 as mCmd, because #PlanTemp is visible only to the
			// session that created it.
			SqlCommand mCmd2 = new SqlCommand();
			mCmd2.CommandText = "CREATE TABLE #PlanTemp (PlanID numeric(18,0), RouteID numeric(18,0), FromTime datetime, ToTime datetime, SpotID numeric(18,0), PlanSpotID  numeric(18,0),InspectorID numeric(18,0),State int,PatrolTime datetime, LogicName nvarchar(30), IsAgent int, Inspector nvarchar(30), FingerUser nvarchar(30))";
			mCmd2.Connection=cnn2;
			mCmd2.ExecuteNonQuery();
			mCmd2.CommandText = "Select * from #PlanTemp Where 1<>1";
			SqlDataAdapter mAda2 = new SqlDataAdapter();
			mAda2.SelectCommand = mCmd2;
			mAda2.Fill(mDT);

			//Query all day
			for (i = 1; i < 32; i++)
				DaysRange.Add(i);

			//Query Days for Range Mode
			mCmd.CommandText = "Select WeekDay From WorkDayList Where isWorkDay=1";
			mCmd.Connection = cnn2;
			mCmd.CommandType = CommandType.Text;
			SqlDataReader mReader = mCmd.ExecuteReader();
			while (mReader.Read())
			{
				WeekDays.Add(Convert.ToInt32(mReader["WeekDay"].ToString()));
			}
			mReader.Close();
			mReader.Dispose();

			//Query for plan
			mCmd.CommandText = @"SELECT PlanID, RouteID, BeginTime, EndTime, NextDay, InspectorMode, DayMode, PlanName, FromDate, ToDate FROM (SELECT TOP 1 PlanID, RouteID, BeginTime, EndTime, NextDay, InspectorMode, DayMode, PlanName, FromDate, ToDate FROM [Plan] WHERE (FromDate < '" + FromTime.ToString() + "') And RouteID=" + RouteID + " ORDER BY FromDate DESC) AS d UNION ALL SELECT PlanID, RouteID, BeginTime, EndTime, NextDay, InspectorMode, DayMode, PlanName, FromDate, ToDate FROM [Plan] AS Plan_1 WHERE (FromDate BETWEEN '" + FromTime + "' AND '" + ToTime + "' And RouteID=" + RouteID + ")";
			mAda.SelectCommand = mCmd;
			mAda.Fill(mDT2);

			//Query for plan spot
			foreach (DataRow dr in mDT2.Rows)
			{
				int intDayMode = Convert.ToInt32(dr["DayMode"].ToString());
				int intInspectorMode = Convert.ToInt32(dr["InspectorMode"].ToString());
				// Clips the plan to the query range: the start is the later of FromDate and
				// FromTime, and the end the earlier of ToDate and ToTime.
				FromDateTime = Convert.ToDateTime(dr["FromDate"].ToString());
				if (FromDateTime.Subtract(FromTime).TotalSeconds < 0)
					FromDateTime = FromTime;
				if (Convert.ToDateTime(dr["ToDate"].ToString()).Subtract(ToTime).TotalSeconds > 0)
					ToDateTime = ToTime;
				else
					ToDateTime = Convert.ToDateTime(dr["ToDate"].ToString());

				switch (intDayMode)
				{
					case 0:
						Days = DaysRange;
						break;
					case 1:
						Days = WeekDays;
						break;
					case 2:
						mCmd.CommandText = "Select PlanID, Day From PlanDayList Where PlanID=" + dr["PlanID"].ToString() + " Order By Day ";
						mAda.SelectCommand = mCmd;
						mAda.Fill(dtDays);
						Days.Clear();
						foreach(DataRow dr3 in dtDays.Rows)
						{
							Days.Add(Convert.ToInt32(dr3["Day"].ToString()));
						}

						dtDays.Clear();
						dtDays.Dispose();
						break;
				}

				// With no checked spots every plan spot of the route is taken; otherwise only
				// those in the IN list.
				if (SpotIDs.Length == 0)
				{
					mCmd.CommandText = $"SELECT PlanSpot.PlanSpotID, PlanSpot.RouteID, PlanSpot.SpotID, PlanSpot.PlanID, PlanSpot.FromTime, PlanSpot.ToTime, PlanSpot.NextDay, PlanSpot.IspectorID FROM PlanSpot LEFT OUTER JOIN Users ON PlanSpot.IspectorID = Users.UserID WHERE (PlanSpot.PlanID = {dr["PlanID"]}) AND (PlanSpot.RouteID = {RouteID})";
				}
				else
				{
					mCmd.CommandText = $"SELECT PlanSpot.PlanSpotID, PlanSpot.RouteID, PlanSpot.SpotID, PlanSpot.PlanID, PlanSpot.FromTime, PlanSpot.ToTime, PlanSpot.NextDay, PlanSpot.IspectorID FROM PlanSpot LEFT OUTER JOIN Users ON PlanSpot.IspectorID = Users.UserID WHERE (PlanSpot.PlanID = {dr["PlanID"]}) AND (PlanSpot.RouteID = {RouteID}) And (PlanSpot.SpotID IN ({SpotIDs}))"; 
				}
				mAda.SelectCommand = mCmd;
				mAda.Fill(tPlanSpots);

				for (dt1 = FromDateTime; dt1.Subtract(ToDateTime).TotalSeconds <= 0; dt1 = dt1.AddDays(1))
				{
					// Compares against the day of the month. Example: with Days {1, 15}, only the
					// 1st and 15th of each month within the window add rows.
					if (Days.IndexOf(dt1.Day) >= 0)
					{
						foreach (DataRow dr2 in tPlanSpots.Rows)
						{
							DateTime fromtime;
							DateTime ToTime2;

							T2 = Convert.ToDateTime(dr2["FromTime"].ToString());
							fromtime = new DateTime(dt1.Year, dt1.Month, dt1.Day, T2.Hour, T2.Minute, T2.Second);
							T2 = Convert.ToDateTime(dr2["ToTime"].ToString());
							ToTime2 = new DateTime(dt1.Year, dt1.Month, dt1.Day, T2.Hour, T2.Minute, T2.Second);
							if (Convert.ToBoolean(dr2["NextDay"].ToString()))
								ToTime2 = ToTime2.AddDays(1);
							// Seven values match #PlanTemp's first seven columns; State and the
							// later columns get their defaults.
							mDT.Rows.Add(new object[] { dr["PlanID"], RouteID, fromtime.ToString(), ToTime2.ToString(), dr2["SpotID"], dr2["PlanSpotID"], dr2["IspectorID"] });

						}
					}
				}
			}
			#region Create Query Data set
			//Create quering data
			SqlBulkCopy mBulkCopy = new SqlBulkCopy(cnn2);
			mBulkCopy.BatchSize = 100;
			mBulkCopy.BulkCopyTimeout = 300;
			// Bulk copy runs on cnn2, the connection that owns #PlanTemp.
			mBulkCopy.DestinationTableName = "tempdb..#PlanTemp";
			mBulkCopy.WriteToServer(mDT);
			mBulkCopy.Close();

			mCmd2.CommandText = @"SELECT #PlanTemp.PlanSpotID, #PlanTemp.PlanID, #PlanTemp.RouteID, #PlanTemp.FromTime, #PlanTemp.ToTime, #PlanTemp.SpotID, #PlanTemp.State, #PlanTemp.PatrolTime, #PlanTemp.LogicName, #PlanTemp.IsAgent, #PlanTemp.Inspector, #PlanTemp.FingerUser, RouteCheckItem.ItemID, RouteCheckItem.MaxValue, RouteCheckItem.MinValue, RouteCheckItem.DefaultValue, RouteCheckItem.RouteUnitID, RouteCheckItem.ItemType, Cards.CardID, Cards.Name, Users.UserName, UnitTable.UnitName, ItemTable.ItemName FROM CheckTable INNER JOIN ItemTable ON CheckTable.ItemID = ItemTable.ItemID RIGHT OUTER JOIN RouteCheckItem ON CheckTable.CheckTableID = RouteCheckItem.ItemID AND CheckTable.RouteID = RouteCheckItem.RouteID LEFT OUTER JOIN UnitTable INNER JOIN RouteUnit ON UnitTable.UnitID = RouteUnit.UnitID ON RouteCheckItem.RouteID = RouteUnit.RouteID AND RouteCheckItem.RouteUnitID = RouteUnit.RouteUnitID RIGHT OUTER JOIN Users RIGHT OUTER JOIN Cards INNER JOIN #PlanTemp ON Cards.ID = #PlanTemp.SpotID ON Users.UserID = #PlanTemp.InspectorID ON RouteCheckItem.RouteID = #PlanTemp.RouteID AND RouteCheckItem.LocusID = #PlanTemp.SpotID";

			mAda2.SelectCommand = mCmd2;

			Report.Clear();
			// Replaces the shared table object, so Report now holds only this join's columns.
			Report = new DataTable();
			mAda2.Fill(Report);
			// Fetches all of the route's scans from 10 minutes before FromTime to 10 minutes after
			// ToTime once. The loop below then picks from them in memory.
			mCmd.CommandText = "SELECT Origin.OriginID, Origin.CardID, Origin.PatrolMan, LogicTable.LogicName, OriginData.PatrolData, ItemTable.ItemName, Origin.Time, Origin.MeterID, Origin.RouteID, Origin.isAgent, Users_1.UserName, Users.UserName AS Expr1, OriginData.ItemID FROM FingerData INNER JOIN Users ON FingerData.UserID = Users.UserID RIGHT OUTER JOIN Origin ON FingerData.FingerHexID = Origin.PatrolMan LEFT OUTER JOIN Users AS Users_1 ON Origin.PatrolMan = Users_1.CardID LEFT OUTER JOIN CheckTable INNER JOIN OriginData ON CheckTable.RouteID = OriginData.RouteID AND CheckTable.CheckTableID = OriginData.ItemID INNER JOIN ItemTable ON CheckTable.ItemID = ItemTable.ItemID ON Origin.RouteID = OriginData.RouteID AND Origin.OriginID = OriginData.OriginID LEFT OUTER JOIN RouteLogicItems INNER JOIN LogicTable ON RouteLogicItems.LogicID = LogicTable.LogicID ON OriginData.PatrolData = RouteLogicItems.RouteLogicItemID AND OriginData.RouteID = RouteLogicItems.RouteID Where Origin.RouteID=" + RouteID + " And Origin.Time Between '" + FromTime.AddMinutes(-10) + "' And '" + ToTime.AddMinutes(10) + "'";

			mAda.SelectCommand = mCmd;

			DataTable Origins = new DataTable();
			mAda.Fill(Origins);
			foreach (DataRow dr in Report.Rows)
			{
				dr["IsAgent"] = 0;
				// Picks this card's scans from FromTime+10 to ToTime-10 minutes, newest first.
				// Example: a plan spot from 08:00 to 09:00 searches 08:10 to 08:50.
				DataRow[] Rs = Origins.Select("CardID='" + dr["CardID"] + "' And Time>='" + Convert.ToDateTime(dr["FromTime"].ToString()).AddMinutes(10) + "' And Time<='" + Convert.ToDateTime(dr["ToTime"].ToString()).AddMinutes(-10) + "'", "Time DESC");
				if (Rs.Length > 0)
				{
					dr["PatrolTime"] = Rs[0]["Time"].ToString();
					dr["IsAgent"] = Rs[0]["IsAgent"];
					dr["Inspector"] = Rs[0]["UserName"];
					dr["FingerUser"] = Rs[0]["Expr1"];
					dr["IsAgent"] = Rs[0]["isAgent"];
					// Repeats with 5-minute margins, 08:05 to 08:55 in the example. A hit sets
					// State 0, and a miss sets State 1.
					Rs = Origins.Select("CardID='" + dr["CardID"] + "' And Time>='" + Convert.ToDateTime(dr["FromTime"].ToString()).AddMinutes(5) + "' And Time<='" + Convert.ToDateTime(dr["ToTime"].ToString()).AddMinutes(-5) + "'", "Time DESC");
					if (Rs.Length > 0)
					{
						dr["State"] = 0;
						if (dr["ItemID"].ToString().Length != 0)
						{
							// Item values are read from the scan row with the same card, time and
							// ItemID; rows without an ItemID keep no value.
							Rs = Origins.Select("CardID='" + dr["CardID"] + "' And Time='" + Rs[0]["Time"].ToString() + "' And ItemID=" + dr["ItemID"]);
							if (Rs.Length > 0)
							{
								dr["PatrolData"] = Rs[0]["PatrolData"].ToString();
								dr["LogicName"] = Rs[0]["LogicName"].ToString();
							}
						}
					}
					else
					{
						dr["State"] = 1;
						if (dr["ItemID"].ToString().Length != 0)
						{
							Rs = Origins.Select("CardID='" + dr["CardID"] + "' And Time='" + dr["PatrolTime"].ToString() + "' And ItemID=" + dr["ItemID"]);
							if (Rs.Length > 0)
							{
								dr["PatrolData"] = Rs[0]["PatrolData"].ToString();
								dr["LogicName"] = Rs[0]["LogicName"].ToString();
							}
						}
					}

				}
				else
					dr["State"] = 2;

			}
			#endregion
		}

		private DataTable CombinePlans(DataTable dt)
		{
			return null;	
		}

		/// <summary>
		/// Builds Report rows for the selected route and picker range on the shared OleDb
		/// connection. Each plan spot is expanded over GetPatrolsDates into #PlanTemp, one insert
		/// per row. The stored procedure's scans then assign each row a Valide code, the scan time,
		/// the user, the meter and the agent flag.
		/// </summary>
		private void Query()
		{
			OleDbCommand mCmd = new OleDbCommand();
			OleDbDataAdapter mAda = new OleDbDataAdapter();
			DataTable mDT = new DataTable();
			DataTable mDT2 = new DataTable();
			DataTable mTemp = new DataTable();
			OleDbDataAdapter Ada = new OleDbDataAdapter();


			int PlanID = 0;
			
			DataRow dr;

			OleDbCommandBuilder b = new OleDbCommandBuilder();
			mCmd.Connection = cnn;
			try
			{
				#region Query_Schedual
				mCmd.CommandText = "SELECT PlanID, RouteID, NextDay, InspectorMode, DayMode FROM [Plan] Where RouteID=" + Convert.ToInt32(comboTree1.SelectedNode.Name) + " Order By BeginTime";
				mAda.SelectCommand = mCmd;
				mAda.Fill(mDT);
				//Create Temp Table
				mCmd.CommandText = "IF   OBJECT_ID('tempdb..#PlanTemp')   IS   NOT   NULL   DROP   TABLE   #PlanTemp";
				mCmd.ExecuteNonQuery();
				mCmd.CommandText = "CREATE TABLE #PlanTemp (PlanID numeric(18,0), RouteID numeric(18,0), FromTime datetime, ToTime datetime, SpotID numeric(18,0), SpotName nvarchar(30), RouteName nvarchar(30), InspectorID numeric(18,0), InspectorName nvarchar(30))";
				mCmd.ExecuteNonQuery();

				mCmd.CommandText = "Select * from #PlanTemp";
				Ada.SelectCommand = mCmd;
				Ada.Fill(mTemp);
				// The command builder derives the INSERT for #PlanTemp from the "Select * from
				// #PlanTemp" command, so each new row can be written with Ada.Update.
				b = new OleDbCommandBuilder(Ada);

				OleDbCommand mcmd2 = b.GetInsertCommand();

				List<DateTime> PD;
				foreach (DataRow dr2 in mDT.Rows)
				{
					mCmd.CommandText = "SELECT PlanSpotID, RouteID, SpotID, PlanID, FromTime, ToTime, NextDay, IspectorID FROM PlanSpot WHERE PlanID=" + dr2[0].ToString() + " And RouteID=" + Convert.ToInt32(comboTree1.SelectedNode.Name);
					mDT2.Clear();
					mAda.SelectCommand = mCmd;
					mAda.Fill(mDT2);
					PlanID = Convert.ToInt32(dr2[0].ToString());
					foreach (DataRow dr3 in mDT2.Rows)
					{
						// The dates depend only on the plan, its DayMode and the picker range, so
						// each spot of one plan gets the same list.
						PD = GetPatrolsDates(PlanID, Convert.ToInt32(dr2["DayMode"].ToString()), this.dateTimeInput1.Value, this.dateTimeInput2.Value);
						foreach (DateTime D in PD)
						{
							dr = mTemp.NewRow();
							dr[0] = PlanID;
							dr[1] = dr2["RouteID"].ToString();
							DateTime RecordDay = Convert.ToDateTime(dr3["FromTime"].ToString());
							RecordDay = new DateTime(D.Year, D.Month, D.Day, RecordDay.Hour, RecordDay.Minute, RecordDay.Second);
							dr[2] = RecordDay.ToString();
							RecordDay = Convert.ToDateTime(dr3["ToTime"].ToString());
							RecordDay = new DateTime(D.Year, D.Month, D.Day, RecordDay.Hour, RecordDay.Minute, RecordDay.Second);
							if (Convert.ToBoolean(dr3["NextDay"].ToString()))
								RecordDay = RecordDay.AddDays(1);
							dr[3] = RecordDay;
							dr[4] = dr3["SpotID"].ToString();
							mTemp.Rows.Add(dr);
							Ada.InsertCommand=mcmd2;
							// Writes this single row at once, so #PlanTemp holds it before the
							// select below reads the table back.
							Ada.Update(new DataRow[]{dr});
						}
					}
				}
				#endregion

				#region Query_OriginData
				//Query OriginData
				DataTable mDT3 = new DataTable();
				mCmd.CommandText = "SELECT #PlanTemp.PlanID, #PlanTemp.RouteID, #PlanTemp.FromTime, #PlanTemp.ToTime, #PlanTemp.SpotID, Route.Name, Cards.Name AS Expr1, Cards.CardID FROM #PlanTemp LEFT OUTER JOIN Cards ON #PlanTemp.SpotID = Cards.ID LEFT OUTER JOIN Route ON #PlanTemp.RouteID = Route.RouteID Where #PlanTemp.RouteID=" + Convert.ToInt32(comboTree1.SelectedNode.Name) + " And #PlanTemp.FromTime Between '" + this.dateTimeInput1.Value + "' And '" + this.dateTimeInput2.Value + "'";
				mAda.SelectCommand= mCmd;

				mAda.Fill(mDT3);
				dataGridViewX1.DataSource = mDT3;
				this.Text = mDT3.Rows.Count.ToString();
				mCmd.CommandText = "GetOriginDataWithFingerUser(" + Convert.ToInt32(comboTree1.SelectedNode.Name) + ",'" + this.dateTimeInput1.Value.ToString() + "','" + dateTimeInput2.Value.ToString() + "')";
			
				DataTable dt = new DataTable();
				mCmd.CommandType = CommandType.StoredProcedure;
				mAda.SelectCommand = mCmd;
				mAda.Fill(dt);
				int UserID = 0;
				foreach (DataRow drr in mDT3.Rows)
				{
					// NewRow takes Report's current schema, so Report must already hold columns
					// 0–6 and the named ones set below, such as Valide, ValideName, Time,
					// UserName, UserID, MeterID, OriginID, isAgent, bAgent and SpotCard.
					dr = Report.NewRow();
					dr[0] = drr["RouteID"].ToString();
					dr[1] = drr["FromTime"].ToString();
					dr[2] = drr["ToTime"].ToString();
					dr[3] = drr["SpotID"].ToString();
					dr[4] = drr["CardID"].ToString();
					dr[5] = drr["Expr1"];
					dr[6] = drr["Name"].ToString();
					dr["SpotCard"] = drr["CardID"];
					DateTime From=Convert.ToDateTime(drr["FromTime"].ToString());
					DateTime To =Convert.ToDateTime(drr["ToTime"].ToString());
					// Open interval from 5 minutes before From to 5 minutes after To gives Valide
					// 0. Failing that, a match within 10 minutes gives Valide 1, and no match
					// gives Valide 2. The last match is used.
					DataRow[] s = dt.Select("CardID='" + drr["CardID"].ToString() + "' And ([Time] > '" + From.AddMinutes(-5).ToString() + "' And [Time]<'" + To.AddMinutes(5).ToString() + "')");
					if (s.Length <= 0)
					{
						s = dt.Select("CardID='" + drr["CardID"].ToString() + "' And [Time] >'" + From.AddMinutes(-10).ToString() + "' And [Time]<'" + To.AddMinutes(10).ToString() + "'");
						if (s.Length > 0)
						{
							dr["Valide"] = "1";
							dr["ValideName"] = "误点";
							DataRow s2 = s[s.Length - 1];
							dr["Time"]=s2["Time"].ToString();
							// Patrolman is read as hex. Example: "FFFF" is 65535 and "012C" is
							// 300, and both take the finger user name; "0140" is 320 and takes the
							// card user columns.
							UserID=Convert.ToInt32(s2["Patrolman"].ToString(),16);
							if (UserID == 65535)
							{
								dr["UserName"] = s2["FingerUserName"].ToString();
								dr["UserID"] = s2["Expr1"];
							}
							else if(UserID <= 300)
							{
								dr["UserName"] = s2["FingerUserName"].ToString();
								dr["UserID"] = s2["Expr1"];
							}
							else
							{
								dr["UserName"] = s2["UserName"].ToString();
								dr["UserID"] = s2["UserID"].ToString();
							}
						
							dr["MeterID"] = s2["MeterID"];
							dr["OriginID"] = s2["OriginID"];
							// Any nonzero isAgent shows the marker string, and zero shows empty
							// text. bAgent keeps the raw value for filtering.
							dr["isAgent"] = Convert.ToInt32(s2["isAgent"].ToString()) == 0 ? "" : "是";
							dr["bAgent"] = s2["isAgent"];
						}
						else
						{
							dr["Valide"] = "2";
							dr["ValideName"] = "漏检";
							dr["isAgent"] = "";
							dr["bAgent"] = 0;
						}
					}
					else
					{
						dr["Valide"] = 0;
						dr["ValideName"] = "合格";
						DataRow s2 = s[s.Length - 1];
						dr["Time"] = s2["Time"].ToString();
					    UserID=Convert.ToInt32(s2["Patrolman"].ToString(),16);
						dr["MeterID"] = s2["MeterID"];
						if (UserID == 65535)
						{
							dr["UserName"] = s2["FingerUserName"].ToString();
							dr["UserID"] = s2["Expr1"];
						}
						else if(UserID <= 300)
						{
							dr["UserName"] = s2["FingerUserName"].ToString();
							dr["UserID"] = s2["Expr1"];
						}
						else
						{
							dr["UserName"] = s2["UserName"].ToString();
							dr["UserID"] = s2["UserID"].ToString();
						}
						dr["OriginID"] = s2["OriginID"];
						dr["MeterID"] = s2["MeterID"];
						dr["isAgent"] = Convert.ToInt32(s2["isAgent"].ToString()) == 0 ? "" : "是";
	                    dr["bAgent"] = s2["isAgent"].ToString();
					}

					Report.Rows.Add(dr);
				}
				#endregion
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			mCmd.Dispose();
		}

		/// <summary>
		/// Lists candidate patrol dates for one plan from FromDate. Each date keeps FromDate's time
		/// of day. Mode 0 adds dates while at least one whole day remains before ToDate. Example:
		/// From day 1 00:00 and To day 3 23:59:59 give day 1 and day 2, since day 3 is less than
		/// one whole day from To.
		/// </summary>
		private List<DateTime> GetPatrolsDates(int PlanID, int DayMode, DateTime FromDate, DateTime ToDate)
		{
			List<DateTime> mDates = new List<DateTime>();
			DateTime dt;

			switch (DayMode)
			{
				case 0:
					for (dt = FromDate; ToDate.Subtract(dt).Days > 0; dt = dt.AddDays(1))
						mDates.Add(dt);
					break;
				case 1:
					for (dt = FromDate; ToDate.Subtract(dt).Days > 0 && dt.DayOfWeek != DayOfWeek.Sunday && dt.DayOfWeek != DayOfWeek.Saturday; dt = dt.AddDays(1))
						mDates.Add(dt);
					break;
				case 2:
					OleDbCommand mCmd = new OleDbCommand();
					mCmd.Connection = cnn;
					// Indexed by day number, so stored Day values must lie between 0 and 31. A
					// nonzero slot marks an allowed day.
					int[] days = new int[32];
					try
					{
						mCmd.CommandText = "Select [Day] From PlayDayList Where PlanID=" + PlanID;
						OleDbDataReader mReader = mCmd.ExecuteReader();
						int day = 0;
						while (mReader.Read())
						{
							day = Convert.ToInt32(mReader[0].ToString());
							days[day] = day;
						}
						for (dt = FromDate; ToDate.Subtract(dt).Days > 0 && days[dt.Day]!=0; dt = dt.AddDays(1))
							mDates.Add(dt);
						mReader.Close();
						mReader.Dispose();
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					mCmd.Dispose();
					break;
			}

			return mDates;
		}

		/// <summary>
		/// Handles a route pick. The root clears the spots and disables Search. For users other
		/// than UserID 1, a route outside RoutePermit is rejected. Otherwise it marks conditions
		/// changed and reloads both spot lists in RouteSetting.Orders order.
		/// </summary>
		private void comboTree1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (comboTree1.SelectedIndex < 0)
				return;

			if (comboTree1.SelectedNode.Name == "0")
            {
				listViewEx1.Items.Clear();
				this.buttonX1.Enabled = false;
				return;

            }
			this.buttonX1.Enabled = true;
			if (UserInfo.UserID != 1)
			{
				if (UserInfo.RoutePermit.IndexOf(comboTree1.SelectedNode.Name) < 0)
				{
					// Clearing the selection keeps a route the user may not open from staying
					// selected for a search.
					comboTree1.SelectedIndex = -1;
					MessageBox.Show(cStr.GetStr("Global", "NoTeamRight", "Sorry, You have insufficient jurisdiciton to access this patrol team."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
			}
			ConditionChanged = true;

			OleDbCommand mCmd = new OleDbCommand();
			mCmd.Connection = cnn;

			try
			{
				//get spot no.
				listViewEx1.Items.Clear();
				listViewEx2.Items.Clear();

				mCmd.CommandText = "SELECT RouteSetting.LocusID, Cards.CardID, Cards.Name FROM RouteSetting INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID WHERE RouteSetting.RouteID = " + Convert.ToInt32(comboTree1.SelectedNode.Name) + " ORDER BY RouteSetting.Orders";
				
				//load spot id and Card no. 
				OleDbDataReader mReader = mCmd.ExecuteReader();
				
				while (mReader.Read())
				{			
					ListViewItem mItem = new ListViewItem();
					ListViewItem mItem2 = new ListViewItem();
					// Column 2 is the spot name and is shown as the item text. Column 0, LocusID,
					// goes into Name, which the searches join into the SpotID IN list. Column 1,
					// the CardID, is the sub-item.
					mItem.Text = mReader[2].ToString();
					mItem.Name = mReader[0].ToString();
					mItem.SubItems.Add(mReader[1].ToString());

					mItem2.Text= mReader[2].ToString();
					mItem.Name = mReader[0].ToString();

					listViewEx1.Items.Add(mItem);

					listViewEx2.Items.Add(mItem2);
				}

				mReader.Close();
				mReader.Dispose();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			mCmd.Dispose();
		}

		private void DataQuery_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Releases the report table and closes the shared connection only if it is open.
			Report.Clear();
			Report.Dispose();
			if (cnn.State == ConnectionState.Open)
				cnn.Close();
			cnn.Dispose();
		}

		/// <summary>
		/// While From is the edited picker (ChangeDT 0), moving it to another month sets To to that
		/// month's last day at 23:59:59. Example: moving into June builds June 1 23:59:59, adds a
		/// month to reach July 1, and steps back a day to June 30 23:59:59.
		/// </summary>
		private void dateTimeInput1_ValueChanged(object sender, EventArgs e)
		{
			ConditionChanged = true;

			DateTime d = dateTimeInput1.Value;
			if (ChangeDT == 0)
			{
				if (d.Year != oldDT.Year || d.Month != oldDT.Month)
				{
					d = new DateTime(d.Year, d.Month, 1, 23, 59, 59);
					d = d.AddMonths(1).AddDays(-1);
					this.dateTimeInput2.Value = d;
					// Updating oldDT stops later edits within the same month from resetting To
					// again.
					oldDT = d;
				}
			}
		}

		/// <summary>
		/// Mirror of the handler above: while To is edited (ChangeDT 1), moving it to another month
		/// sets From to day 1 of that month at 00:00:00.
		/// </summary>
		private void dateTimeInput2_ValueChanged(object sender, EventArgs e)
		{
			ConditionChanged = true;

			DateTime d = dateTimeInput2.Value;
			if (ChangeDT == 1)
			{
				if (d.Year != oldDT.Year || d.Month != oldDT.Month)
				{
					d = new DateTime(d.Year, d.Month, 1, 0, 0, 0);
					this.dateTimeInput1.Value = d;
					oldDT = d;
				}
			}
		}

		/// <summary>
		/// Printing is gated by the same ExportReport right as exporting.
		/// </summary>
		private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (!UserInfo.UserRight.ExportReport)
			{
			    MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			    return;
			}
			crystalReportViewer1.PrintReport();
		}

		private void linkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (!UserInfo.UserRight.ExportReport)
			{
			    MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			    return;
			}
			crystalReportViewer1.ExportReport();
		}

		/// <summary>
		/// Closes the tree drop-down when focus leaves it.
		/// </summary>
		private void comboTree1_Leave(object sender, EventArgs e)
		{
			comboTree1.CloseDropDown();
		}

		private void comboTree1_ButtonDropDownClick(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Console.Write(comboTree1.IsPopupOpen.ToString());
		}

		private void comboTree1_TextChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Checking or unchecking a spot forces the next search to query again rather than only
		/// re-filtering.
		/// </summary>
		private void listViewEx1_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			ConditionChanged = true;
		}

		private void comboTree1_PopupOpen(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Closes the route drop-down when a mouse button is held while moving over the panel.
		/// </summary>
		private void expandablePanel1_MouseMove(object sender, MouseEventArgs e)
		{
			if (comboTree1.IsPopupOpen && e.Button!=MouseButtons.None)
				comboTree1.CloseDropDown();
		}

		private void expandablePanel1_Click(object sender, EventArgs e)
		{
			if (comboTree1.IsPopupOpen)
				comboTree1.CloseDropDown();
		}

		private void panel2_Click(object sender, EventArgs e)
		{
			if (comboTree1.IsPopupOpen)
				comboTree1.CloseDropDown();
		}

		private void tableLayoutPanel1_Click(object sender, EventArgs e)
		{
			if (comboTree1.IsPopupOpen)
				comboTree1.CloseDropDown();
		}

		/// <summary>
		/// Records that To is being edited and its starting value, for dateTimeInput2_ValueChanged.
		/// </summary>
		private void dateTimeInput2_Enter(object sender, EventArgs e)
		{
			ChangeDT = 1;
			oldDT = dateTimeInput2.Value;
		}

		/// <summary>
		/// Records that From is being edited and its starting value, for
		/// dateTimeInput1_ValueChanged.
		/// </summary>
		private void dateTimeInput1_Enter(object sender, EventArgs e)
		{
			ChangeDT = 0;
			oldDT = dateTimeInput1.Value;
			Console.Write(oldDT.Month.ToString());
		}

		/// <summary>
		/// Main search, using PatrolReportCommonPlan.rpt. It differs from linkLabel1_LinkClicked in
		/// three ways: it checks for the file before disabling buttons, it collects checked spots
		/// on every click, and it sets the report's captions from cStr.GetStr.
		/// </summary>
		private void buttonX1_Click(object sender, EventArgs e)
		{
			if (comboTree1.SelectedIndex < 0)
			{
				MessageBox.Show(cStr.GetStr(mName, "NoRoute", "Please choose a patrol route to view the patrol information."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			string reportPath = Application.StartupPath + "\\PatrolReportCommonPlan.rpt";

			if (!File.Exists(reportPath))
			{
				MessageBox.Show(cStr.GetStr(mName, "NoReport", "Report file not found."),this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				buttonX1.Enabled = true;
				return;
			}
			buttonX1.Enabled = false;
			buttonX2.Enabled = false;
			buttonX3.Enabled = false;

			labelX1.Text = cStr.GetStr(mName, "Msg1", "Loading Data...\n\nPlease Wait.");
			labelX1.Visible = true;
			ReportDocument myDoc = new ReportDocument();

			myDoc.Load(reportPath);

			this.UseWaitCursor = true;
			Application.DoEvents();
			string SpotIDs = "";
			string strFilterSql = "";
			DateTime hisdate = dateTimeInput2.Value;
			if (dateTimeInput2.Value < dateTimeInput1.Value)
			{
				dateTimeInput2.Value = dateTimeInput1.Value;
				dateTimeInput1.Value = hisdate;
			}
			//get Selected Spot's ID
			for (int i = 0; i < listViewEx1.Items.Count; i++)
			{
				if (listViewEx1.Items[i].Checked == true)
					SpotIDs = SpotIDs + " " + listViewEx1.Items[i].Name;
			}
			SpotIDs = SpotIDs.Trim().Replace(' ', ',');

			if (ConditionChanged)
			{
				Report.Clear();
				if (QueryData(Convert.ToInt32(comboTree1.SelectedNode.Name), dateTimeInput1.Value, dateTimeInput2.Value, SpotIDs) <= 0)
				{
					crystalReportViewer1.ReportSource = null;
					crystalReportViewer1.RefreshReport();
					buttonX1.Enabled = true;
					this.UseWaitCursor = false;
					labelX1.Visible = false;

					MessageBox.Show(String.Format(cStr.GetStr(mName, "NoPlan", "There is not any plan between {0} and {1}"), this.dateTimeInput1.Value.ToString(), this.dateTimeInput2.Value.ToString()), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
			}			
			ConditionChanged = false;



			#region Apply Data Filter
			if (checkBoxX1.Checked == true)
			{
				if (strFilterSql.Length != 0)
					strFilterSql = strFilterSql + " OR  State=0";
				else
					strFilterSql = "State=0";
			}
			if (checkBoxX2.Checked == true)
			{
				if (strFilterSql.Length == 0)
					strFilterSql = " State=1";
				else
					strFilterSql = strFilterSql + " OR State=1";
			}
			if (checkBoxX3.Checked == true)
			{
				if (strFilterSql.Length == 0)
					strFilterSql = "State=2";
				else
					strFilterSql = strFilterSql + " OR State=2";
			}
			if (checkBoxX4.Checked == true)
			{
				if (strFilterSql.Length == 0)
					strFilterSql = " IsAgent<>0";
				else
					strFilterSql = strFilterSql + " OR IsAgent<>0";
			}
			// The out-of-range and normal item terms apply only when exactly one of checkBoxX5 and
			// checkBoxX7 is ticked. With both ticked, neither term is added and item values are
			// not filtered.
			if (checkBoxX5.Checked == true && checkBoxX7.Checked==false)
			{
				if (strFilterSql.Length == 0)
					strFilterSql = " (ItemType=1 And PatrolData<>DefaultValue) OR (ItemType=0 And (PatrolData<MinValue OR PatrolData>MaxValue))";
				else
					strFilterSql = strFilterSql + " OR (ItemType=1 And PatrolData<>DefaultValue) OR (ItemType=0 And (PatrolData<MinValue OR PatrolData>MaxValue))";
			}
			if(checkBoxX7.Checked==true && checkBoxX5.Checked==false)
			{
				if(strFilterSql.Length==0)
					strFilterSql = " (ItemType=1 And PatrolData=DefaultValue) OR (ItemType=0 And (PatrolData>=MinValue AND PatrolData<=MaxValue))";
				else
					strFilterSql = strFilterSql + " OR (ItemType=1 And PatrolData=DefaultValue) OR (ItemType=0 And (PatrolData>=MinValue AND PatrolData<=MaxValue))";
			}

			if (SpotIDs.Length > 0)
			{
				if (strFilterSql.Length == 0)
					strFilterSql = " SpotID IN (" + SpotIDs + ")";
				else
					strFilterSql = "(" + strFilterSql + ") And SpotID IN (" + SpotIDs + ")";
			}

			// Applied to the possibly reused Report, so the viewer shows the new filter on the
			// rows from the last query.
			Report.DefaultView.RowFilter = strFilterSql;

			myDoc.SetDataSource(Report.DefaultView);

			((TextObject)(myDoc.ReportDefinition.Sections["Section1"].ReportObjects["Text1"])).Text = comboTree1.SelectedNode.Text;
			((TextObject)(myDoc.ReportDefinition.Sections["Section1"].ReportObjects["Text2"])).Text = cStr.GetStr(mName, "ReportTitle", "Patrol Infor Details Form");
			// GroupHeaderSection2
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection2"].ReportObjects["Text12"])).Text = cStr.GetStr(mName, "PlanTime", "Plan Time:");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection2"].ReportObjects["Text11"])).Text = cStr.GetStr(mName, "From", "From:");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection2"].ReportObjects["Text13"])).Text = cStr.GetStr(mName, "To", "To:");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection2"].ReportObjects["Text18"])).Text = cStr.GetStr(mName, "PlanInspector", "Plan Inspector:");
			//GroupHeaderSection1
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection1"].ReportObjects["Text8"])).Text = cStr.GetStr(mName, "Spot", "Spot");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection1"].ReportObjects["Text15"])).Text = cStr.GetStr(mName, "CheckTime", "Check Time:");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection1"].ReportObjects["Text25"])).Text = cStr.GetStr(mName, "Inspector", "Inspector:");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection1"].ReportObjects["Text3"])).Text = cStr.GetStr(mName, "State", "State:");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection1"].ReportObjects["Text14"])).Text = cStr.GetStr(mName, "Miss", "Miss");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection1"].ReportObjects["Text9"])).Text = cStr.GetStr(mName, "Later", "Later");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection1"].ReportObjects["Text10"])).Text = cStr.GetStr(mName, "Valid", "Valid");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection1"].ReportObjects["Text19"])).Text = cStr.GetStr(mName, "Unauthor", "Unauthor");
			//GroupHeaderSection5
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection5"].ReportObjects["Text22"])).Text = cStr.GetStr(mName, "CheckItem", "Check Item");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection5"].ReportObjects["Text7"])).Text = cStr.GetStr(mName, "MaxValue", "Max Value");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection5"].ReportObjects["Text4"])).Text = cStr.GetStr(mName, "MinValue", "Min Value");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection5"].ReportObjects["Text5"])).Text = cStr.GetStr(mName, "DefValue", "Default");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection5"].ReportObjects["Text6"])).Text = cStr.GetStr(mName, "CheckValue", "Check Value");
			((TextObject)(myDoc.ReportDefinition.Sections["GroupHeaderSection5"].ReportObjects["Text23"])).Text = cStr.GetStr(mName, "Unit", "Unit");
			//Section4
			((TextObject)(myDoc.ReportDefinition.Sections["Section4"].ReportObjects["Text20"])).Text = cStr.GetStr(mName, "MadeBy", "Made By:");
			((TextObject)(myDoc.ReportDefinition.Sections["Section4"].ReportObjects["Text16"])).Text = cStr.GetStr(mName, "CheckBy", "Checked By:");
			((TextObject)(myDoc.ReportDefinition.Sections["Section4"].ReportObjects["Text17"])).Text = cStr.GetStr(mName, "ApproveBy", "Approved By:");
			((TextObject)(myDoc.ReportDefinition.Sections["Section4"].ReportObjects["Text21"])).Text = cStr.GetStr(mName, "PrintDate", "Print Date:");

			this.crystalReportViewer1.ReportSource = myDoc;
			this.crystalReportViewer1.RefreshReport();
			#endregion
			SpotIDs = "";
			buttonX1.Enabled = true;
			// As in linkLabel1_LinkClicked, print and export follow the unfiltered row count.
			if (Report.Rows.Count > 0)
			{
				buttonX2.Enabled = true;
				buttonX3.Enabled = true;
			}
			labelX1.Visible = false;

			this.UseWaitCursor = false;
		}

        /// <summary>
        /// Printing requires the ExportReport right.
        /// </summary>
        private void buttonX2_Click(object sender, EventArgs e)
        {
			if (!UserInfo.UserRight.ExportReport)
			{
				MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			crystalReportViewer1.PrintReport();
		}

        /// <summary>
        /// Exporting requires the ExportReport right.
        /// </summary>
        private void buttonX3_Click(object sender, EventArgs e)
        {
			if (!UserInfo.UserRight.ExportReport)
			{
				MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			crystalReportViewer1.ExportReport();
        }

        private void dateTimeInput1_Click(object sender, EventArgs e)
        {

        }

        private void reportViewer1_Load(object sender, EventArgs e)
        {

        }

        private void checkBoxX5_CheckedChanged(object sender, EventArgs e)
        {

        }
    }
}
