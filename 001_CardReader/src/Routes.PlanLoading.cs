/*
 * Loads a route's patrol plans from the database into the form's grid, list and tree controls,
 * saves plan templates, and turns the time inputs into new patrol time slots. LoadPlanTemplate and
 * the three-argument LoadPlan read PlanDetails rows over their own SqlConnection and then call
 * LoadTeam, which fills comboTree1 with teams and users over the shared cnn connection.
 * LoadPlan(int) rebuilds the Plans list and listViewEx5, then calls LoadSpotPlan for each plan to
 * add its spots to advTree2. The checkbox handlers set PatrolDateMode and InspectorMode, which
 * buttonX30_Click and buttonX32_Click read later. buttonX32_Click appends to the same Plans list
 * and listViewEx5.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using DevComponents.DotNetBar;
using DevComponents.AdvTree;

using DevComponents.Editors;
using DevComponents.Editors.DateTimeAdv;

namespace CardReader
{
	public partial class Routes : System.Windows.Forms.Form
	{
		#region 窗体变量
		/// <summary>
		/// 加载巡检计划模版
		/// </summary>
		/// <param name="RouteID"></param>
		private void LoadPlanTemplate(int RouteID)
		{
			SqlCommand aCommand=new SqlCommand();
			SqlConnection aConn=new SqlConnection();
			CConnection cCon=new CConnection(Application.StartupPath);
			bChangeInspector=false;
			// Template times show only the day of month and the time of day, while LoadPlan uses
			// the full cStr.DateTimeFormat instead.
			dateTimeInput7.CustomFormat="dd HH:mm:ss";
			dateTimeInput8.CustomFormat="dd HH:mm:ss";
			dateTimeInput7.Visible=false;
			dateTimeInput8.Visible=false;
			comboTree1.Visible=false;

			aConn.ConnectionString=cCon.GetSqlConnection();
			aConn.Open();
			aCommand.Connection=aConn;

			// Template rows are the PlanDetails rows whose BTime falls in the first month of the
			// fixed template year. FromDate is day 1 at 00:00:00. Adding a month and then
			// subtracting a day gives day 31 of that month, which is reset to 23:59:59 so the
			// BETWEEN covers the whole last day.
			DateTime FromDate=new DateTime(2000,1,1,0,0,0);
			DateTime ToDate;
			ToDate=FromDate.AddMonths(1).AddDays(-1);
			ToDate=new DateTime(ToDate.Year,ToDate.Month,ToDate.Day,23,59,59);
            // The SELECT lists twelve fields in a fixed order, and the column indexes below depend
            // on that order. RouteSetting is joined only for the Orders sort, and the left joins
            // keep plan rows that have no matching user or card.
            aCommand.CommandText = "SELECT Cards.CardID, Cards.Name, PlanDetails.BTime, PlanDetails.ETime, Users.UserName, PlanDetails.PlanID, " +
				"PlanDetails.RouteID, PlanDetails.LocusID, PlanDetails.PatrolManID, PlanDetails.PlanMonth, Users.CardID AS Expr1, " +
				"PlanDetails.PlanDetailsID FROM  PlanDetails LEFT OUTER JOIN  RouteSetting ON PlanDetails.RouteID = RouteSetting.RouteID " +
				"AND PlanDetails.LocusID = RouteSetting.LocusID LEFT OUTER JOIN Users ON PlanDetails.PatrolManID = Users.UserID LEFT OUTER " +
				"JOIN Cards ON PlanDetails.LocusID = Cards.ID  WHERE  PlanDetails.RouteID="+RouteID+" And BTime Between '" + UserInfo.GetTimeAsDBFormat(FromDate) + "' And '" + UserInfo.GetTimeAsDBFormat(ToDate) + "'"+
				"ORDER BY PlanDetails.BTime, RouteSetting.Orders";
			SqlDataAdapter Sda=new SqlDataAdapter();
			Sda.SelectCommand=aCommand;
			DataTable Dtb=new DataTable();
			Sda.Fill(Dtb);
			// Columns are cleared and an unbound Index column is added before binding, so it sits
			// at index 0 and the twelve bound fields follow at 1 to 12. CardID, Name, BTime, ETime
			// and UserName are shown, and PlanID through PlanDetailsID (6 to 12) are hidden.
			dataGridViewX3.Columns.Clear();
			dataGridViewX3.Columns.Add("Index",cStr.GetStr(mName,"Index","Index"));
			dataGridViewX3.DataSource=Dtb;
			dataGridViewX3.Columns[0].Width=80;
			dataGridViewX3.Columns[1].Width=80;
			dataGridViewX3.Columns[1].HeaderText=cStr.GetStr(mName,"CardID","Card ID");
			dataGridViewX3.Columns[2].Width=140;
			dataGridViewX3.Columns[2].HeaderText=cStr.GetStr(mName,"Address","Spot");
			dataGridViewX3.Columns[3].Width=185;
			dataGridViewX3.Columns[3].HeaderText=cStr.GetStr(mName,"PatrolFrom","From Time");
			dataGridViewX3.Columns[3].DefaultCellStyle.Format="dd HH:mm:ss";
			dataGridViewX3.Columns[4].Width=185;
			dataGridViewX3.Columns[4].DefaultCellStyle.Format="dd HH:mm:ss";
			dataGridViewX3.Columns[4].HeaderText=cStr.GetStr(mName,"PatrolTo","To Time");
			dataGridViewX3.Columns[5].HeaderText=cStr.GetStr(mName,"UserName","User Name");
			dataGridViewX3.Columns[6].Visible=false;
			dataGridViewX3.Columns[7].Visible=false;
			dataGridViewX3.Columns[8].Visible=false;
			dataGridViewX3.Columns[9].Visible=false;
			dataGridViewX3.Columns[10].Visible=false;
			dataGridViewX3.Columns[11].Visible=false;
			dataGridViewX3.Columns[12].Visible=false;
			// comboTree1 is refilled with teams and users after each grid load.
			LoadTeam();
			Dtb.Dispose();
			aCommand.Dispose();
			aConn.Close(); aConn.Dispose();
		}
		/// <summary>
		/// 加载巡检计划
		/// </summary>
		/// <param name="RouteID"></param>
		/// <param name="PlanMonth"></param>
		private void LoadPlan(int RouteID,int PlanYear,int PlanMonth)
		{
			SqlCommand aCommand=new SqlCommand();
			SqlConnection aConn=new SqlConnection();
			CConnection cCon=new CConnection(Application.StartupPath);
			bChangeInspector=false;
			dateTimeInput7.Visible=false;
			dateTimeInput8.Visible=false;
			comboTree1.Visible=false;

			aConn.ConnectionString=cCon.GetSqlConnection();
			aConn.Open();
			aCommand.Connection=aConn;

			// FromDate is the first day of the requested month at midnight, and ToDate is the last
			// day of that month at 23:59:59. For example, month 4 gives day 30 and month 12 gives
			// day 31 of the same year, so only plans starting in that month are listed.
			DateTime FromDate=new DateTime(PlanYear,PlanMonth,1,0,0,0);
			DateTime ToDate;
			ToDate=FromDate.AddMonths(1).AddDays(-1);
			ToDate=new DateTime(ToDate.Year,ToDate.Month,ToDate.Day,23,59,59);
			aCommand.CommandText="SELECT Cards.CardID, Cards.Name, PlanDetails.BTime, PlanDetails.ETime, Users.UserName, PlanDetails.PlanID, " +
				"PlanDetails.RouteID, PlanDetails.LocusID, PlanDetails.PatrolManID, PlanDetails.PlanMonth, Users.CardID AS Expr1, " +
				"PlanDetails.PlanDetailsID FROM  PlanDetails LEFT OUTER JOIN  RouteSetting ON PlanDetails.RouteID = RouteSetting.RouteID " + 
				"AND PlanDetails.LocusID = RouteSetting.LocusID LEFT OUTER JOIN Users ON PlanDetails.PatrolManID = Users.UserID LEFT OUTER " +
				"JOIN Cards ON PlanDetails.LocusID = Cards.ID  WHERE  PlanDetails.RouteID="+RouteID+" And BTime Between '" + UserInfo.GetTimeAsDBFormat(FromDate) + "' And '" + UserInfo.GetTimeAsDBFormat(ToDate) + "'"+
				"ORDER BY PlanDetails.BTime, RouteSetting.Orders";
			SqlDataAdapter Sda=new SqlDataAdapter();
			Sda.SelectCommand=aCommand;
			DataTable Dtb=new DataTable();
			Sda.Fill(Dtb);
			// The column layout is the same as in LoadPlanTemplate, except that both grid time
			// columns and the two time editors use cStr.DateTimeFormat.
			dataGridViewX3.Columns.Clear();
			dataGridViewX3.Columns.Add("Index",cStr.GetStr(mName,"Index","Index"));
			dataGridViewX3.DataSource=Dtb;
			dataGridViewX3.Columns[0].Width=80;
			dataGridViewX3.Columns[1].Width=80;
			dataGridViewX3.Columns[1].HeaderText=cStr.GetStr(mName,"CardID","Card ID");
            dataGridViewX3.Columns[2].Width=140;
			dataGridViewX3.Columns[2].HeaderText=cStr.GetStr(mName,"Address","Spot");
			dataGridViewX3.Columns[3].Width=185;
			dataGridViewX3.Columns[3].HeaderText=cStr.GetStr(mName,"PatrolFrom","From Time");
			dataGridViewX3.Columns[3].DefaultCellStyle.Format=cStr.DateTimeFormat;
			dataGridViewX3.Columns[4].Width=185;
			dataGridViewX3.Columns[4].DefaultCellStyle.Format=cStr.DateTimeFormat;
			dataGridViewX3.Columns[4].HeaderText=cStr.GetStr(mName,"PatrolTo","To Time");
			dateTimeInput7.CustomFormat=cStr.DateTimeFormat;
			dateTimeInput8.CustomFormat=cStr.DateTimeFormat;
			dataGridViewX3.Columns[5].HeaderText=cStr.GetStr(mName,"UserName","User Name");
			dataGridViewX3.Columns[6].Visible=false;
			dataGridViewX3.Columns[7].Visible=false;
			dataGridViewX3.Columns[8].Visible=false;
			dataGridViewX3.Columns[9].Visible=false;
			dataGridViewX3.Columns[10].Visible=false;
			dataGridViewX3.Columns[11].Visible=false;
			dataGridViewX3.Columns[12].Visible=false;
			LoadTeam();
			Dtb.Dispose();
			aCommand.Dispose();
			aConn.Close(); aConn.Dispose();
		}
		#endregion

		/// <summary>
		/// 加载巡检班组信息
		/// </summary>
		private void LoadTeam()
		{
			// Builds comboTree1 as a tree: a From Device entry, then a root node named "0" holding
			// the team hierarchy from PatrolTeam, with each active user placed under its team's
			// node.
			string strCmd="Select * from PatrolTeam";
			OleDbCommand objCmd=new OleDbCommand();
			OleDbDataAdapter objDa=new OleDbDataAdapter();
			DataSet dt=new DataSet();
			
			comboTree1.DropDownHeight=200;
			comboTree1.DropDownWidth=comboTree1.Width*2;
			comboTree1.ImageList=imageList3;
			comboTree1.ButtonDropDown.DisplayPosition=1;
			try
			{
				objCmd.CommandText=strCmd;
				objCmd.Connection=cnn;
				objDa.SelectCommand=objCmd;
				objDa.Fill(dt);
				comboTree1.AdvTree.Nodes.Clear();
				Node aNode=new Node();
                // The name ends in a space, like the user node names below, so a FindNodeByName
                // lookup on a bare team ID never matches it.
                aNode.Name="-2 ";
                aNode.Text = cStr.GetStr(mName, "FromDevice", "From Device");

                aNode.ImageIndex = 1;
                comboTree1.AdvTree.Nodes.Add(aNode);
				aNode=new Node();
				aNode.Name="0";
				aNode.Text=cStr.GetStr("Global","RouteRoot","Root");
				aNode.ImageIndex=0;
				comboTree1.AdvTree.Nodes.Add(aNode);
				strCmd="Select * from Users";
				objCmd.CommandText=strCmd;
				objDa.SelectCommand=objCmd;
				// Tables.Add() appends an empty second table, so Users lands in Tables[1] while
				// PatrolTeam stays in Tables[0].
				objDa.Fill(dt.Tables.Add());
				BindToComboTree("0",aNode,dt.Tables[0]);
				// Only users with Removed=0 and UserID above 1 are listed. User nodes get Tag 1
				// and a name with a trailing space, so a user whose ID equals a team ID cannot be
				// found in place of that team's node.
				DataRow[] Drs=dt.Tables[1].Select("Removed=0 And UserID>1");
				foreach(DataRow Dr in Drs)
				{
					aNode=new Node();
					aNode.Tag=1;
					aNode.Text=Dr["UserName"].ToString();
					aNode.Name=Dr["UserID"].ToString()+" ";
					aNode.ImageIndex=1;
					// The parent is looked up by team ID across the whole tree. Any exception in
					// this loop goes to the catch below, so users after the failing row are not
					// added.
					comboTree1.AdvTree.FindNodeByName(Dr["TeamID"].ToString()).Nodes.Add(aNode);
				}
			}
			catch(System.Exception ex)
			{
				MessageBox.Show(ex.Message,Text,MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			objCmd.Dispose();objDa.Dispose();dt.Dispose();
		}

		/// <summary>
		/// Recursively adds, depth first, the teams whose ParentID equals ParentID under ParentNod,
		/// so each team appears below its parent team. Team nodes are named by their bare TeamID
		/// and tagged "0", which sets them apart from the user nodes LoadTeam adds.
		/// </summary>
		private void BindToComboTree(String ParentID,Node ParentNod,DataTable dt)
		{
			DataRow[] Drs=dt.Select("ParentID="+ParentID);
			Node aNode;
			// A single red style object is shared by every node it is applied to.
			ElementStyle Estyle=new ElementStyle();
			Estyle.TextColor=Color.Red;
			foreach(DataRow dr in Drs)
			{
				aNode=new Node();
				aNode.Name=dr["TeamID"].ToString();
				aNode.Text=dr["TeamName"].ToString();
				aNode.Tag="0";
				aNode.ImageIndex=0;
				// A team is drawn red when its ID is not found in UserInfo.TeamPermit, unless the
				// current user has UserID 1 or GroupID 1. The node is added either way.
				if((UserInfo.TeamPermit.IndexOf(dr["TeamID"].ToString())<0)&&(UserInfo.UserID!=1)&&(UserInfo.GroupID!=1))
				{
					aNode.Style=Estyle;
				}
				ParentNod.Nodes.Add(aNode);
				ParentNod.Expand();
				// Recursion happens only when the team has children, and the new node's name, its
				// TeamID, becomes the next ParentID filter.
				if(dt.Select("ParentID="+aNode.Name).Length>0)
				{
					BindToComboTree(aNode.Name,aNode,dt);
				}
			}
		}
		
		#region 窗体加载
		/// <summary>
		/// Reloads a route's saved plans into Plans and listViewEx5, then loads their spots into
		/// advTree2. Nothing happens unless advTree1 has a selected node. A plan is listed only
		/// when both its FromDate and its ToDate fall between the dates in dateTimeInput4 and
		/// dateTimeInput5.
		/// </summary>
		private void LoadPlan(int RouteID)
		{
			OleDbCommand objCmd=new OleDbCommand();
			objCmd.Connection=cnn;
			if(advTree1.SelectedNodes.Count<=0)
			{
				return;
			}
			DateTime FromDate=dateTimeInput4.Value;
			DateTime ToDate=dateTimeInput5.Value;
			
			// All three are cleared together because this method appends to Plans and listViewEx5
			// in step, one list row per plan.
			advTree2.Nodes.Clear();
			Plans.Clear();
			listViewEx5.Items.Clear();
			try
			{
				objCmd.CommandText="SELECT PlanID, RouteID, BeginTime, EndTime, NextDay, PlanName,NextDay1 FROM [Plan] WHERE RouteID = "+RouteID
					+" And FromDate between '"+UserInfo.GetTimeAsDBFormat(FromDate)+"' And '"+UserInfo.GetTimeAsDBFormat(ToDate)+"'"
					+" And ToDate Between '"+UserInfo.GetTimeAsDBFormat(FromDate)+"' And '"+UserInfo.GetTimeAsDBFormat(ToDate)+"' Order By BeginTime";
				using(OleDbDataReader aReader=objCmd.ExecuteReader())
				while(aReader.Read())
				{
					ListViewItem aListViewItem=new ListViewItem();
					PatrolPlan aPlan=new PatrolPlan();
					// Each row becomes a PatrolPlan with NewPlan false, while buttonX32_Click sets
					// it true for plans it adds. The list row text is the 1-based running count,
					// and the row's Name is the plan name, which LoadSpotPlan also uses for the
					// tree node.
					aPlan.FromTime=Convert.ToDateTime(aReader["BeginTime"].ToString()).ToLongTimeString();
					aPlan.ToTime=Convert.ToDateTime(aReader["EndTime"].ToString()).ToLongTimeString();
					aPlan.PlanID=Convert.ToInt32(aReader["PlanID"].ToString());
					aPlan.NewPlan=false;
					aPlan.GrpName=aReader["PlanName"].ToString();
					aPlan.NextDay=Convert.ToBoolean(aReader["NextDay"].ToString());
					aPlan.RouteID=aReader["RouteID"].ToString();
					aPlan.NextDay1=Convert.ToBoolean(aReader["NextDay1"].ToString());
					aListViewItem.Text=(listViewEx5.Items.Count+1).ToString();
					aListViewItem.Name=aReader["PlanName"].ToString();
					aListViewItem.SubItems.Add(aPlan.FromTime);
					aListViewItem.SubItems.Add(aPlan.ToTime);
					aListViewItem.SubItems.Add((aPlan.NextDay)?"Y":"");
					Plans.Add(aPlan);
					listViewEx5.Items.Add(aListViewItem);
				}
				
			}
			catch(System.Exception ex)
			{
				MessageBox.Show(ex.Message,Text,MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			// This loop runs even after a failed read, so spots are loaded for whichever plans
			// were read before the error.
			foreach(PatrolPlan aPlan in Plans)
			{
				LoadSpotPlan(aPlan.PlanID,RouteID,aPlan.GrpName);
			}
			// The button is enabled only when both the plan list and advTree3 have entries. Using
			// & on two bools gives the same result as &&.
			buttonX26.Enabled=(listViewEx5.Items.Count>0)&(advTree3.Nodes.Count>0);
			objCmd.Dispose();
		}
		/// <summary>
		/// Adds one advTree2 node for a plan, with one child node per spot in route order. The node
		/// is named and labelled with PlanName and tagged "1".
		/// </summary>
		private void LoadSpotPlan(int PlanID,int RouteID,String PlanName)
		{
			
			OleDbCommand objCmd=new OleDbCommand();
			objCmd.Connection=cnn;
			OleDbDataAdapter objAdapter=new OleDbDataAdapter();
			DataTable dt=new DataTable();
			bool NextDay=false;
			try
			{
                // Cards is inner-joined to RouteSetting before the outer join, so a spot with no
                // RouteSetting row for this route still appears, but with empty card, name and
                // order fields. A missing inspector leaves UserName empty.
                objCmd.CommandText = "SELECT        PlanSpot.PlanSpotID, PlanSpot.RouteID, PlanSpot.SpotID, PlanSpot.PlanID, PlanSpot.FromTime,  " +
                    " PlanSpot.ToTime, PlanSpot.NextDay, PlanSpot.IspectorID, Cards.CardID, Cards.Name, RouteSetting.Orders, Users.UserName " + 
                    " FROM            Users RIGHT OUTER JOIN PlanSpot ON Users.UserID = PlanSpot.IspectorID LEFT OUTER JOIN " +
                     " Cards INNER JOIN RouteSetting ON Cards.ID = RouteSetting.LocusID ON PlanSpot.SpotID = RouteSetting.LocusID AND " + 
                      " PlanSpot.RouteID = RouteSetting.RouteID WHERE        (PlanSpot.RouteID = " + RouteID + ") AND (PlanSpot.PlanID = " + PlanID + ") ORDER BY RouteSetting.Orders";
                
                objAdapter.SelectCommand=objCmd;
				objAdapter.Fill(dt);
				DevComponents.AdvTree.Node aNode=new Node();
				aNode.Text=PlanName;
				aNode.Name=PlanName;
				DevComponents.AdvTree.Node aSubNode;
				Cell aCell;
				// Eight column headers are defined, but the child cells below fill only the first
				// six. The spot ID is kept in the node Name and the inspector ID in the last
				// cell's Tag, rather than in the two hidden columns.
				DevComponents.AdvTree.ColumnHeader aColumn=new DevComponents.AdvTree.ColumnHeader(cStr.GetStr(mName,"Spot","Spot"));
				aColumn.Width.Absolute=120;
				aNode.NodesColumns.Add(aColumn);
				aColumn=new DevComponents.AdvTree.ColumnHeader(cStr.GetStr(mName,"SpotCard","Spot Card"));
				aColumn.Width.Absolute=60;
				aNode.NodesColumns.Add(aColumn);
				aColumn=new DevComponents.AdvTree.ColumnHeader(cStr.GetStr(mName,"FromTime","From Time"));
				aColumn.Width.Absolute=90;
				aNode.NodesColumns.Add(aColumn);
				aColumn=new DevComponents.AdvTree.ColumnHeader(cStr.GetStr(mName,"ToTime","To Time"));
				aColumn.Width.Absolute=90;
				aNode.NodesColumns.Add(aColumn);
				aColumn=new DevComponents.AdvTree.ColumnHeader(cStr.GetStr(mName,"NextDay1","Next Day"));
				aColumn.Width.Absolute=70;
				aNode.NodesColumns.Add(aColumn);
				aColumn=new DevComponents.AdvTree.ColumnHeader(cStr.GetStr(mName,"Inspector","Inspector"));
				aColumn.Width.Absolute=60;
				aNode.NodesColumns.Add(aColumn);
				aColumn=new DevComponents.AdvTree.ColumnHeader("SpotID");
				aColumn.Width.Absolute=100;
				aColumn.Visible=false;
				aNode.NodesColumns.Add(aColumn);
				aColumn=new DevComponents.AdvTree.ColumnHeader("PatrolManID");
				aColumn.Width.Absolute=60;
				aColumn.Visible=false;
				aNode.NodesColumns.Add(aColumn);
				aNode.Tag="1";
				foreach(DataRow dr in dt.Rows)
				{
					aSubNode=new Node();
					aSubNode.Text=dr["Name"].ToString();
					aSubNode.Name=dr["SpotID"].ToString();
					// A null NextDay becomes an empty string, which Convert.ToBoolean rejects. The
					// catch then shows the error, and this plan's node is never added to advTree2.
					NextDay=Convert.ToBoolean(dr["NextDay"].ToString());
					aCell=new Cell(dr["CardID"].ToString());
					aSubNode.Cells.Add(aCell);
					aCell=new Cell(Convert.ToDateTime(dr["FromTime"].ToString()).ToLongTimeString());
					aSubNode.Cells.Add(aCell);
					aCell=new Cell(Convert.ToDateTime(dr["ToTime"].ToString()).ToLongTimeString());
					aSubNode.Cells.Add(aCell);
					aCell=new Cell();
					aCell.EditorType=eCellEditorType.Default;
					// The Next Day check box is shown only for spots that run into the next day,
					// and it is disabled, so it only displays the stored flag.
					aCell.Checked=NextDay;
					aCell.CheckBoxVisible=NextDay;
					aCell.Enabled=false;
					aSubNode.Cells.Add(aCell);
					aCell=new Cell();
					aCell.Text=dr["UserName"].ToString();
					aCell.Tag=dr["IspectorID"].ToString();
					aSubNode.Cells.Add(aCell);
					aNode.Nodes.Add(aSubNode);
					aNode.Expand();
				}
				advTree2.Nodes.Add(aNode);
				
			}
			catch(System.Exception ex)
			{
				MessageBox.Show(ex.Message,Text,MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
			objCmd.Dispose();
			dt.Dispose();
			objAdapter.Dispose();
		}
		#endregion

		#region 巡更日期设置
		private void buttonX30_Click(object sender, System.EventArgs e)
		{
			//保存
			OleDbCommand objCmd=new OleDbCommand();
			objCmd.Connection=cnn;
			
			// An empty or "*" TempFileName means no template is open. In that case the user names
			// a new template in VirtualTemplateFolder and a row is inserted, and cancelling the
			// dialog saves nothing. Otherwise the row with that template name is updated in place.
			if((TempFileName=="")||(TempFileName=="*"))
			{
				VirtualTemplateFolder aForm=new VirtualTemplateFolder();
				if(aForm.ShowDialog()==DialogResult.OK)
				{
					try
					{
						// Times are stored as long time strings, NextDay as 1 or 0, UserID as 0,
						// and RouteID as the selected route node's name. The name is passed
						// through the single ? parameter after cStr.FilterStr, with an empty
						// string used if that returns null.
						objCmd.CommandText="INSERT INTO [PlanTemplates] ([FromTime],[ToTime],[NextDay],"+
							"[PatrolDateMode],[InspectorMode],[TemplateName],[UserID],[RouteID],[CreateTime]) VALUES " + 
							"('"+dateTimeInput1.Value.ToLongTimeString()+"','"+dateTimeInput2.Value.ToLongTimeString()+"',"+(checkBoxX1.Checked?1:0)+","+
							PatrolDateMode+","+InspectorMode+",?,"+
							0+","+advTree1.SelectedNode.Name+",'"+DateTime.Now.ToString()+"')";
						objCmd.Parameters.AddWithValue("?",cStr.FilterStr(aForm.FileName)??"");
						objCmd.ExecuteNonQuery();
					}
					catch(System.Exception ex)
					{
						MessageBox.Show(ex.Message,Text,MessageBoxButtons.OK,MessageBoxIcon.Error);
					}
				}
			}
			else
			{
				try
				{
					objCmd.CommandText="UPDATE [PlanTemplates] SET [FromTime] = '"+dateTimeInput1.Value.ToLongTimeString()+"',[ToTime] = '"+dateTimeInput2.Value.ToLongTimeString()+
						"',[NextDay] = "+(checkBoxX1.Checked?1:0)+",[PatrolDateMode] = "+PatrolDateMode+",[InspectorMode] = "+InspectorMode+
						",[TemplateName] = ?,[UserID] = 0,[RouteID] = "+advTree1.SelectedNode.Name+" "+
						"WHERE TemplateName=?";
					// OleDb binds ? parameters by position, so the first value fills TemplateName
					// and the second fills the WHERE clause. Both are TempFileName, so the stored
					// name stays the same.
					objCmd.Parameters.AddWithValue("?",TempFileName??"");
					objCmd.Parameters.AddWithValue("?",TempFileName??"");
					objCmd.ExecuteNonQuery();
				}
				catch(System.Exception ex)
				{
					MessageBox.Show(ex.Message,Text,MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
			}
			objCmd.Dispose();
		}
		#endregion 

		#region 巡检时间设置
		/// <summary>
		/// 巡更日期计划-整月
		/// </summary>
		private void checkBoxX3_CheckedChanged(object sender, System.EventArgs e)
		{
			// These handlers run on every change of check state, unchecking included, so
			// PatrolDateMode holds the value set by whichever of checkBoxX3 and checkBoxX4 changed
			// last.
			PatrolDateMode=0;
		}
		private void checkBoxX4_CheckedChanged(object sender, System.EventArgs e)
		{
			PatrolDateMode=1;
		}
		#endregion

		#region 巡检设置
		//根据时间划分
		private void checkBoxX7_CheckedChanged(object sender, System.EventArgs e)
		{
			// This also runs on unchecking, so InspectorMode ends up 0 or 1 depending on which of
			// checkBoxX7 and checkBoxX6 changed last.
			InspectorMode=0;			
		}
		//根据路线划分
		private void checkBoxX6_CheckedChanged(object sender, System.EventArgs e)
		{
			InspectorMode=1;
		}
		#endregion

		private void buttonX26_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Adds one patrol time slot, or a run of slots when checkBoxX2 is checked, to listViewEx5
		/// and Plans as new plans for the selected route. The user needs UserInfo.UserRight.Plan.
		/// </summary>
		private void buttonX32_Click(object sender, System.EventArgs e)
		{
			if(advTree1.SelectedNodes.Count<=0)
			{
				return;
			}
            if (!UserInfo.UserRight.Plan)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
			string FromTime;
			string ToTime;
			string NextDay="";
			// Only the time of day is kept, placed on one fixed day, so ETime minus BTime gives
			// the span. With Next Day checked, ETime moves a day forward: 22:00 to 06:00 gives 8
			// hours and is accepted. Unchecked, it gives -16 hours and is rejected, as is any
			// equal start and end without Next Day.
			DateTime BTime=new DateTime(2000,1,1,dateTimeInput1.Value.Hour,dateTimeInput1.Value.Minute,dateTimeInput1.Value.Second);			
			DateTime ETime=new DateTime(2000,1,1,dateTimeInput2.Value.Hour,dateTimeInput2.Value.Minute,dateTimeInput2.Value.Second);
			bool Skip=false;

			FromTime=dateTimeInput1.Value.ToLongTimeString();
			ToTime=dateTimeInput2.Value.ToLongTimeString();
			NextDay=(checkBoxX1.Checked)?"Y":"";
			if(checkBoxX1.Checked) ETime=ETime.AddDays(1);
			if(ETime.Subtract(BTime).Ticks<=0)
			{
				MessageBox.Show(cStr.GetStr(mName,"TimeSpanError","The period of patrol time must larger than 0"),Text,MessageBoxButtons.OK,MessageBoxIcon.Information);
				return;
			}
			if(checkBoxX2.Checked)
			{
				// integerInput1 is the length of each slot in minutes and integerInput2 is the gap
				// between slots. If both were zero, Timer would never move.
				if((integerInput1.Value==0)&&(integerInput2.Value==0))
				{
					MessageBox.Show(cStr.GetStr(mName,"TimeSpanError","The period of patrol time must larger than 0"),Text,MessageBoxButtons.OK,MessageBoxIcon.Information);
					return;
				}
				DateTime Timer=BTime;
			
				// Only the slot start is tested, so the last slot may end after ETime. For 08:00
				// to 12:00 with length 60 and gap 45 the slots are 08:00-09:00, 09:45-10:45 and
				// 11:30-12:30, and then Timer reaches 13:15 and the loop stops. If both minute
				// inputs are zero, Timer would never move, so that case is rejected above.
				while(ETime.Subtract(Timer).Ticks>0)
				{
					PatrolPlan aPlan=new PatrolPlan();
					FromTime=Timer.ToLongTimeString();
					// NextDay1 marks a slot that starts on the following day, and NextDay marks a
					// slot that ends there. For 23:30 to 01:30 with Next Day checked, 60-minute
					// slots and gap 0, the slot 23:30-00:30 gets NextDay only, and the slot
					// 00:30-01:30 gets both.
					if(Timer.Day!=BTime.Day)
						aPlan.NextDay1=true;
					Timer=Timer.AddMinutes((double)integerInput1.Value);
                    ToTime = Timer.ToLongTimeString();
                    if (Timer.Day != BTime.Day)
						NextDay="Y";
					else
						NextDay="";
					foreach (ListViewItem Item in listViewEx5.Items)
					{
						// A slot that matches an existing row in start, end and Next Day is
						// skipped. Timer still moves on by the gap, so later slots keep the same
						// spacing as if it had been added.
						if ((Item.SubItems[1].Text==FromTime)&&(Item.SubItems[2].Text==ToTime)&&(Item.SubItems[3].Text==NextDay))
						{
							Timer = Timer.AddMinutes((double)integerInput2.Value);
							Skip=true;
							break;
						}
					}
					if(Skip)
						Skip=false;
					else
					{
						ListViewItem aListViewItem=new ListViewItem();
						// New plans take the current date and inspector modes, the selected route,
						// and the date range from dateTimeInput4 and dateTimeInput5. GrpName is
						// the start-end text, with a localized Next Day suffix when the slot ends
						// on the next day.
						aPlan.NewPlan=true;
						aPlan.FromTime=FromTime;
						aPlan.ToTime=ToTime;
						aPlan.NextDay=(NextDay.Length>0)?true:false;
						aPlan.PatrolDateType=PatrolDateMode;
						aPlan.InspectorType=InspectorMode;
						aPlan.RouteID=advTree1.SelectedNode.Name;
						if (aPlan.NextDay)
							aPlan.GrpName=FromTime+" - " + ToTime+"("+cStr.GetStr(mName,"NextDay","Next Day") + ")";
						else	aPlan.GrpName=FromTime+" - " + ToTime;
						aPlan.FromDate=dateTimeInput4.Value.Date;
						aPlan.ToDate=dateTimeInput5.Value.Date;
						Plans.Add(aPlan);
						aListViewItem.Text=(listViewEx5.Items.Count+1).ToString();
						aListViewItem.SubItems.Add(FromTime);
						aListViewItem.SubItems.Add(ToTime);
						aListViewItem.SubItems.Add(NextDay);
						aListViewItem.Tag=0;
						aListViewItem.ImageIndex=0;
						listViewEx5.Items.Add(aListViewItem);
						Timer=Timer.AddMinutes((double)integerInput2.Value);
					}
				}
			}
			else
			{
				// Without checkBoxX2 a single slot is added. If an identical row already exists,
				// the method returns with nothing added and the button states unchanged.
				foreach (ListViewItem Item in listViewEx5.Items)
				{
                    if ((Item.SubItems[1].Text == FromTime) && (Item.SubItems[2].Text == ToTime) && (Item.SubItems[3].Text == NextDay))
					{
						return;
					}
				}
				ListViewItem aListViewItem=new ListViewItem();
				aListViewItem.Text=(listViewEx5.Items.Count+1).ToString();
				aListViewItem.SubItems.Add(FromTime);
				aListViewItem.SubItems.Add(ToTime);
				aListViewItem.SubItems.Add(NextDay);
				aListViewItem.Tag="0";
				aListViewItem.ImageIndex=0;
				PatrolPlan aPlan=new PatrolPlan();
				aPlan.FromTime=FromTime;
				aPlan.ToTime=ToTime;
				aPlan.NextDay=(NextDay.Length==1)?true:false;
				aPlan.PatrolDateType=PatrolDateMode;
				aPlan.RouteID=advTree1.SelectedNode.Name;
				aPlan.InspectorType=InspectorMode;
				if (aPlan.NextDay)
					aPlan.GrpName=FromTime+" - " + ToTime+"("+cStr.GetStr(mName,"NextDay","Next Day") + ")";
				else	aPlan.GrpName=FromTime+" - " + ToTime;
				// Only this branch adds a fifth column with today's long date and sets
				// BeginPlanDate to the current time.
				aListViewItem.SubItems.Add(DateTime.Now.ToLongDateString());
				aPlan.NewPlan=true;
				aPlan.BeginPlanDate=DateTime.Now;
				aPlan.FromDate=dateTimeInput4.Value.Date;
				aPlan.ToDate=dateTimeInput5.Value.Date;
				Plans.Add(aPlan);
				listViewEx5.Items.Add(aListViewItem);
			}
			if(listViewEx5.Items.Count<=0)
			{
				buttonX26.Enabled=false;
				buttonX27.Enabled=false;
				advTree2.Nodes.Clear();
				return;
			}
			else
			{
				buttonX26.Enabled=true;
			}
		}
	

		
	}
}
