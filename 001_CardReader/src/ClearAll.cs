/*
 * Clears chosen groups of patrol data from the database whose connection the constructor opens.
 * Selecting the whole-database option or ticking any item box enables the clear button. Clicking
 * it checks the user's rights and asks for confirmation, then collects one ClearDataType per
 * ticked box (all ten for the whole-database option) into ClearList and passes each in turn to
 * DoClear. DoClear turns each kind into a batch of DELETE/UPDATE statements on the shared
 * connection; for photos it also deletes the files in the folder GetPhotoFolder resolves. A
 * failure sets clearFailed and shows the error without stopping later kinds, and the dialog closes
 * with OK only when nothing failed.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Data.OleDb;

namespace CardReader
{
	public class ClearAll : DevComponents.DotNetBar.Office2007Form
	{
        /// <summary>
        /// Section name passed to every cStr.GetStr lookup in this form.
        /// </summary>
        private const string mName="ClearSystem";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
        private DevComponents.DotNetBar.LabelX labelX1;
        private DevComponents.DotNetBar.Controls.CheckBoxX cbAll;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX2;
        private System.Windows.Forms.Panel panel2;
		private DevComponents.DotNetBar.Controls.CheckBoxX cbOrigin;
		private DevComponents.DotNetBar.Controls.CheckBoxX cbFoundation;
		private DevComponents.DotNetBar.Controls.CheckBoxX cbPlan;
		private DevComponents.DotNetBar.Controls.CheckBoxX cbDevice;
		private DevComponents.DotNetBar.Controls.CheckBoxX cbTeam;
		private DevComponents.DotNetBar.Controls.CheckBoxX cbRoute;
		private DevComponents.DotNetBar.Controls.CheckBoxX cbUser;
		private DevComponents.DotNetBar.Controls.CheckBoxX cbSpots;
		private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private DevComponents.DotNetBar.ButtonX buttonX1;
        private DevComponents.DotNetBar.ButtonX buttonX2;
        /// <summary>
        /// Opened once in the constructor and shared by every command DoClear builds; nothing here
        /// reopens it.
        /// </summary>
        private OleDbConnection cnn = new OleDbConnection();
		private DevComponents.DotNetBar.Controls.CheckBoxX cbFinger;
        private DevComponents.DotNetBar.Controls.CheckBoxX cbPhoto;
        /// <summary>
        /// Rebuilt on each click of buttonX1. A kind can appear twice when the whole-database
        /// option and its item box are both checked, and each entry runs DoClear again.
        /// </summary>
        private List<ClearDataType> ClearList = new List<ClearDataType>();
        /// <summary>
        /// Reset before each run and set by DoClear whenever a kind throws; it decides whether the
        /// dialog closes.
        /// </summary>
        private bool clearFailed;

		public ClearAll()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

            CConnection cn = new CConnection(Application.StartupPath);
			// If opening fails, the exception is dropped and the dialog still opens. Each later
			// command then throws on the unopened connection into DoClear's catch, which reports
			// it and sets clearFailed.
			try
			{
				cnn.ConnectionString=cn.getConnection();
				cnn.Open();
			}
			catch(Exception)
			{
			}

		}

	

        // 选择“全部清除”或勾选任一清除项时，解锁 “CLEAR DATA”按钮。
		private void checkBoxX1_CheckedChanged(object sender, System.EventArgs e)
		{
			// The whole-database option alone is enough to enable the button, so the item boxes
			// are not consulted.
			if (cbAll.Checked)
			{
				buttonX1.Enabled=true;
				return;
			}

			// Every child of panel2 is cast to CheckBoxX, so another control type placed there
			// would throw here. The button is disabled first and re-enabled on the first ticked
			// box. For example, choosing "Clear part" with no item ticked leaves it disabled.
			foreach (DevComponents.DotNetBar.Controls.CheckBoxX cb in panel2.Controls)
			{
				buttonX1.Enabled=false;
				if (cb.Checked)
				{
					buttonX1.Enabled=true;
					break;
				}

			}

		}

        /// <summary>
        /// Runs all statements for one kind as a single command text on cnn. Errors are caught per
        /// kind, so the caller's loop always reaches the next kind.
        /// </summary>
        private void DoClear(ClearDataType type)
        {
            OleDbCommand cm = new OleDbCommand();
            cm.Connection = cnn;

            string sql;
            string foldername;

            try
            {
                #region 纺
                switch (type)
                { 
                    case ClearDataType.typeUsers:                       //人员
                        // Users with UserID 0 or 1 stay; all others go.
                        sql = @"DELETE FROM Users WHERE UserID>1;";   
                        break;

                    case ClearDataType.typeSpots:                       // 地址
                        // Cards with ID up to 1 stay, while the other four tables are emptied
                        // outright.
                        sql = @"DELETE FROM Cards WHERE ID>1;";
                        sql += "DELETE FROM RouteSetting;";
                        sql += "DELETE FROM SpotExceptions;";
                        sql += "DELETE FROM SpotOptionItemGroup;";
                        sql += "DELETE FROM RouteCheckItem;";
                        break;

                    case ClearDataType.typeFingers:
                        sql = "DELETE FROM FingerData;";
                        break;

                    case ClearDataType.typeMeters:
                        sql = "DELETE FROM Meters;";
                        break;	

                    case ClearDataType.typeFoundationData:                      // 基础数据
                        sql = "DELETE FROM ExceptionTable;";
                        sql += "DELETE FROM RouteExceptions;";
                        sql += "DELETE FROM SpotExceptions;";
                        sql += "DELETE FROM ItemTable;";
                        sql += "DELETE FROM CheckTable;";
                        sql += "DELETE FROM RouteCheckItem;";
                        sql += "DELETE FROM LogicTable;";
                        sql += "DELETE FROM RouteLogicItems;";
                        sql += "DELETE FROM SpotOptionItemGroup;";
                        sql += "DELETE FROM UnitTable;";
                        sql += "DELETE FROM RouteUnit;";
                        break;

                    case ClearDataType.typeOperators:
                        // Every operator except ID 1 is removed, and ID 1's stored password is
                        // then overwritten with the fixed value below.
                        sql = "DELETE FROM Operator WHERE ID<>1;";
                        sql += "UPDATE Operator SET PWD='KhohtGMJleg+HiAdwIuvzw==' WHERE ID=1;";
                        break;	
			
				    case ClearDataType.typeOrigin:
					    sql = "DELETE FROM Origin;";
					    sql += "DELETE FROM OriginData;";
					    break;	

                    case ClearDataType.typePictures:
                        sql = "DELETE FROM Photos;";
                        break;

                    case ClearDataType.typePlan:
                        sql = "DELETE FROM PlanCollections;";
                        sql += "DELETE FROM PlanTimeCollections;";
                        sql += "DELETE FROM PlanDayCollections;";
                        sql += "DELETE FROM PlanInspectorCollections;";
                        sql += "DELETE FROM PlanStationSpaceCollections;";
                        sql += "DELETE FROM [Plan];";
                        sql += "DELETE FROM PlanSpot;";
                        sql += "DELETE FROM PlanDayList;";
                        sql += "DELETE FROM PlanDetails;";

                        break;	

                    case ClearDataType.typeRoute:					// 路线
                        sql = "DELETE FROM Route;";                 
                        break;

                    case ClearDataType.typeTeam:
                        sql = "DELETE FROM PatrolTeam;";
                        // The teams' memberships go with them, as when a team is removed in
                        // EmployeeManage.
                        sql += "DELETE FROM PatrolTeamMember;";
                        // Remaining users get TeamID 0 so that none refers to a deleted team.
                        sql += "UPDATE Users SET TeamID=0;";
                        break;

                    default:
                        // typeNone and any unmapped value leave sql empty, so the length check
                        // below skips execution.
                        sql = "";
                        break;
                }
                #endregion

                if (sql.Length>0)
                {    
                    try
                    {
                        cm.CommandText = sql;
                        cm.ExecuteNonQuery();

                        // Files are touched only after the Photos delete succeeded. If the SQL
                        // throws, the folder is left as it is.
                        if (type == ClearDataType.typePictures)
                        {
                            foldername = GetPhotoFolder();

                            if (System.IO.Directory.Exists(foldername))
                            {
                                // GetFiles without a search option lists only top-level files, so
                                // subfolders remain. If one delete throws, the files after it stay
                                // and clearFailed is set.
                                string[] Files = System.IO.Directory.GetFiles(foldername);

                                foreach (string file in Files)
                                {
                                    System.IO.File.Delete(file);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is shown once per failing kind, and the loop in buttonX1_Click
                        // continues with the next kind.
                        clearFailed = true;
                        MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            finally
            {
                // Disposes the command on every path; the shared connection is left open for the
                // next kind.
                if (cm != null)
                    cm.Dispose();
            }
        }

        /// <summary>
        /// Resolves the photo folder from the PhotoFolder entry in Settings.xml beside the
        /// executable, falling back to the local Photos folder.
        /// </summary>
        private string GetPhotoFolder()
        {
            string foldername = cStr.GetSet(Application.StartupPath + "\\Settings.xml", "Settings", "PhotoFolder", "").Trim();

            if (foldername.Length == 0)
            {
                foldername = Application.StartupPath + "\\Photos";
            }

            // Only local paths are used. For example, "\\host\share", "http..." or even "ftpfiles"
            // (a case-insensitive prefix match) all resolve to StartupPath\Photos, while "D:\Pics"
            // is returned as written.
            if (foldername.StartsWith("\\") || foldername.StartsWith("http", StringComparison.OrdinalIgnoreCase) || foldername.StartsWith("ftp", StringComparison.OrdinalIgnoreCase))
            {
                foldername = Application.StartupPath + "\\Photos";
            }

            return foldername;
        }
        
        private void buttonX1_Click(object sender, System.EventArgs e)
		{
            // Clearing is allowed when UserRight.Init is true or the user ID is 1; anyone else
            // gets the no-right message and nothing is cleared.
            if (UserInfo.UserRight.Init == false && UserInfo.UserID != 1)
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRight", "Sorry, You have insufficient jurisdiction!"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // 确认警告信息
            if (MessageBox.Show(cStr.GetStr(mName, "Warning2", "Warning: This operate will clear all the part of data that your checked, are you sure to CLEAR?"), cStr.GetStr(mName, "WarnTitle", "Warning"), MessageBoxButtons.YesNo
                , MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                return;
            }

            // Reached only after Yes, since the default button is No and pressing Enter cancels.
            // Both fields are reset here so that a previous run's list or failure does not carry
            // over.
            ClearList.Clear();
            clearFailed = false;

            // 确定要执行的清除清求
            if (cbSpots.Checked)
            {
                // The order of these checks fixes the order in which the kinds run.
                ClearList.Add(ClearDataType.typeSpots);
            }
            if (cbUser.Checked)
            {
                ClearList.Add(ClearDataType.typeUsers);
            }
            if (cbRoute.Checked)
            {
                ClearList.Add(ClearDataType.typeRoute);
            }
            if (cbTeam.Checked)
            {
                ClearList.Add(ClearDataType.typeTeam);
            }
            if (cbFinger.Checked)
			{
                ClearList.Add(ClearDataType.typeFingers);
            }
			if (cbDevice.Checked)
			{
                ClearList.Add(ClearDataType.typeMeters);
            }
			if (cbFoundation.Checked)
			{
                ClearList.Add(ClearDataType.typeFoundationData);
            }
			if (cbOrigin.Checked)
			{
                ClearList.Add(ClearDataType.typeOrigin);
            }
            if (cbPhoto.Checked)
            {
                ClearList.Add(ClearDataType.typePictures);
            }
			if (cbPlan.Checked)
			{
                ClearList.Add(ClearDataType.typePlan);
            }

            // 全部清除
            if (cbAll.Checked)
            {
                // All ten kinds are added even if some were already added from their item boxes
                // above.
                ClearList.Add(ClearDataType.typeSpots);
                ClearList.Add(ClearDataType.typeUsers);
                ClearList.Add(ClearDataType.typeRoute);
                ClearList.Add(ClearDataType.typeTeam);
                ClearList.Add(ClearDataType.typeFingers);
                ClearList.Add(ClearDataType.typeMeters);
                ClearList.Add(ClearDataType.typeFoundationData);
                ClearList.Add(ClearDataType.typeOrigin);
                ClearList.Add(ClearDataType.typePictures);
                ClearList.Add(ClearDataType.typePlan);
            }

            // 执行清除操作
            for (int i = 0; i < ClearList.Count; i++)
			{
                // Each kind runs even after an earlier one failed; clearFailed only records that a
                // failure occurred.
                DoClear(ClearList[i]);
            }


            // The form closes with OK only when at least one kind was run and none failed.
            // Otherwise it stays open.
            if (ClearList.Count > 0 && !clearFailed)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
		}

		private void checkBoxX3_Click(object sender, System.EventArgs e)
		{
			// Clicking any item box also selects the "Clear part" radio, whose CheckedChanged
			// re-runs the enable check.
			checkBoxX2.Checked=true;
		}

        private void ClearAll_Load(object sender, EventArgs e)
        {
            // Runs at Load, after the constructor's InitializeComponent, so its texts overwrite
            // the designer's.
            LoadInterface();
        }

        private void LoadInterface()
        {
            // Each text is looked up under section mName with a key per control, and the English
            // wording is passed as the last argument.
            this.Text = cStr.GetStr(mName, "Title", "Clear Patrol Database");

            labelX1.Text = cStr.GetStr(mName, "Warning", "<font color='#ff0000'> <b>Warning:</b> All the cleared data can not be restored.</font>");
            cbAll.Text = cStr.GetStr(mName, "ClearAll", "Clear the whole patrol system database");
            checkBoxX2.Text = cStr.GetStr(mName, "ClearPart", "Clear part");
            buttonX1.Text = cStr.GetStr(mName, "ClearData", "CLEAR DATA");
            buttonX2.Text = cStr.GetStr(mName, "Cancel", "&Cancel");

            cbSpots.Text = cStr.GetStr(mName, "ClearCheckSpot", "Check Spot");
            cbUser.Text = cStr.GetStr(mName, "ClearInspector", "Inspector");
            cbRoute.Text = cStr.GetStr(mName, "ClearRoute", "Patrol Route");
            cbTeam.Text = cStr.GetStr(mName, "ClearTeam", "Patrol Team");
            cbDevice.Text = cStr.GetStr(mName, "ClearDevice", "Device List");
            cbPlan.Text = cStr.GetStr(mName, "ClearPlan", "Patrol Plan");
            cbFoundation.Text = cStr.GetStr(mName, "ClearBasedata", "Base Data");
            cbOrigin.Text = cStr.GetStr(mName, "ClearOrigin", "Origin Data");
            cbFinger.Text = cStr.GetStr(mName, "ClearFingers", "Fingerprints");
            cbPhoto.Text = cStr.GetStr(mName, "ClearPhoto", "Photos");
        }

        #region 组件设计器生成的代码
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes only designer-owned components before the base form cleanup.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.labelX1 = new DevComponents.DotNetBar.LabelX();
            this.cbAll = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.checkBoxX2 = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.panel2 = new System.Windows.Forms.Panel();
            this.cbPhoto = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.cbFinger = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.cbOrigin = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.cbFoundation = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.cbPlan = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.cbDevice = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.cbTeam = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.cbRoute = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.cbUser = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.cbSpots = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonX1 = new DevComponents.DotNetBar.ButtonX();
            this.buttonX2 = new DevComponents.DotNetBar.ButtonX();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.labelX1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(411, 38);
            this.panel1.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Location = new System.Drawing.Point(3, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(409, 2);
            this.label2.TabIndex = 7;
            // 
            // labelX1
            // 
            this.labelX1.BackColor = System.Drawing.Color.White;
            this.labelX1.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelX1.Location = new System.Drawing.Point(0, 0);
            this.labelX1.Name = "labelX1";
            this.labelX1.Size = new System.Drawing.Size(411, 38);
            this.labelX1.TabIndex = 0;
            this.labelX1.Text = "<font color='#ff0000'> <b>警告：</b>数据库初始化将部分或全部清除本系统内所有用户数据，请慎重使用。</font>";
            this.labelX1.WordWrap = true;
            // 
            // cbAll
            // 
            this.cbAll.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.RadioButton;
            this.cbAll.Location = new System.Drawing.Point(3, 44);
            this.cbAll.Name = "cbAll";
            this.cbAll.Size = new System.Drawing.Size(135, 25);
            this.cbAll.TabIndex = 1;
            this.cbAll.Text = "清除全部用户数据";
            this.cbAll.CheckedChanged += new System.EventHandler(this.checkBoxX1_CheckedChanged);
            // 
            // checkBoxX2
            // 
            this.checkBoxX2.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.RadioButton;
            this.checkBoxX2.Location = new System.Drawing.Point(3, 76);
            this.checkBoxX2.Name = "checkBoxX2";
            this.checkBoxX2.Size = new System.Drawing.Size(135, 25);
            this.checkBoxX2.TabIndex = 2;
            this.checkBoxX2.Text = "选择性清除";
            this.checkBoxX2.CheckedChanged += new System.EventHandler(this.checkBoxX1_CheckedChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.cbPhoto);
            this.panel2.Controls.Add(this.cbFinger);
            this.panel2.Controls.Add(this.cbOrigin);
            this.panel2.Controls.Add(this.cbFoundation);
            this.panel2.Controls.Add(this.cbPlan);
            this.panel2.Controls.Add(this.cbDevice);
            this.panel2.Controls.Add(this.cbTeam);
            this.panel2.Controls.Add(this.cbRoute);
            this.panel2.Controls.Add(this.cbUser);
            this.panel2.Controls.Add(this.cbSpots);
            this.panel2.Location = new System.Drawing.Point(3, 89);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(416, 113);
            this.panel2.TabIndex = 3;
            // 
            // cbPhoto
            // 
            this.cbPhoto.Location = new System.Drawing.Point(111, 81);
            this.cbPhoto.Name = "cbPhoto";
            this.cbPhoto.Size = new System.Drawing.Size(98, 25);
            this.cbPhoto.TabIndex = 9;
            this.cbPhoto.Text = "现场照片";
            this.cbPhoto.CheckedChanged += new System.EventHandler(this.checkBoxX1_CheckedChanged);
            this.cbPhoto.Click += new System.EventHandler(this.checkBoxX3_Click);
            // 
            // cbFinger
            // 
            this.cbFinger.Location = new System.Drawing.Point(10, 81);
            this.cbFinger.Name = "cbFinger";
            this.cbFinger.Size = new System.Drawing.Size(98, 25);
            this.cbFinger.TabIndex = 8;
            this.cbFinger.Text = "指纹数据";
            this.cbFinger.CheckedChanged += new System.EventHandler(this.checkBoxX1_CheckedChanged);
            this.cbFinger.Click += new System.EventHandler(this.checkBoxX3_Click);
            // 
            // cbOrigin
            // 
            this.cbOrigin.Location = new System.Drawing.Point(313, 50);
            this.cbOrigin.Name = "cbOrigin";
            this.cbOrigin.Size = new System.Drawing.Size(98, 25);
            this.cbOrigin.TabIndex = 7;
            this.cbOrigin.Text = "原始记录";
            this.cbOrigin.CheckedChanged += new System.EventHandler(this.checkBoxX1_CheckedChanged);
            this.cbOrigin.Click += new System.EventHandler(this.checkBoxX3_Click);
            // 
            // cbFoundation
            // 
            this.cbFoundation.Location = new System.Drawing.Point(212, 50);
            this.cbFoundation.Name = "cbFoundation";
            this.cbFoundation.Size = new System.Drawing.Size(98, 25);
            this.cbFoundation.TabIndex = 6;
            this.cbFoundation.Text = "基础数据";
            this.cbFoundation.CheckedChanged += new System.EventHandler(this.checkBoxX1_CheckedChanged);
            this.cbFoundation.Click += new System.EventHandler(this.checkBoxX3_Click);
            // 
            // cbPlan
            // 
            this.cbPlan.Location = new System.Drawing.Point(111, 50);
            this.cbPlan.Name = "cbPlan";
            this.cbPlan.Size = new System.Drawing.Size(98, 25);
            this.cbPlan.TabIndex = 5;
            this.cbPlan.Text = "巡检计划";
            this.cbPlan.CheckedChanged += new System.EventHandler(this.checkBoxX1_CheckedChanged);
            this.cbPlan.Click += new System.EventHandler(this.checkBoxX3_Click);
            // 
            // cbDevice
            // 
            this.cbDevice.Location = new System.Drawing.Point(10, 50);
            this.cbDevice.Name = "cbDevice";
            this.cbDevice.Size = new System.Drawing.Size(98, 25);
            this.cbDevice.TabIndex = 4;
            this.cbDevice.Text = "巡检设备";
            this.cbDevice.CheckedChanged += new System.EventHandler(this.checkBoxX1_CheckedChanged);
            this.cbDevice.Click += new System.EventHandler(this.checkBoxX3_Click);
            // 
            // cbTeam
            // 
            this.cbTeam.Location = new System.Drawing.Point(313, 18);
            this.cbTeam.Name = "cbTeam";
            this.cbTeam.Size = new System.Drawing.Size(98, 25);
            this.cbTeam.TabIndex = 3;
            this.cbTeam.Text = "巡检班组";
            this.cbTeam.CheckedChanged += new System.EventHandler(this.checkBoxX1_CheckedChanged);
            this.cbTeam.Click += new System.EventHandler(this.checkBoxX3_Click);
            // 
            // cbRoute
            // 
            this.cbRoute.Location = new System.Drawing.Point(212, 18);
            this.cbRoute.Name = "cbRoute";
            this.cbRoute.Size = new System.Drawing.Size(98, 25);
            this.cbRoute.TabIndex = 2;
            this.cbRoute.Text = "巡检线路";
            this.cbRoute.CheckedChanged += new System.EventHandler(this.checkBoxX1_CheckedChanged);
            this.cbRoute.Click += new System.EventHandler(this.checkBoxX3_Click);
            // 
            // cbUser
            // 
            this.cbUser.Location = new System.Drawing.Point(111, 18);
            this.cbUser.Name = "cbUser";
            this.cbUser.Size = new System.Drawing.Size(98, 25);
            this.cbUser.TabIndex = 1;
            this.cbUser.Text = "巡检人员";
            this.cbUser.CheckedChanged += new System.EventHandler(this.checkBoxX1_CheckedChanged);
            this.cbUser.Click += new System.EventHandler(this.checkBoxX3_Click);
            // 
            // cbSpots
            // 
            this.cbSpots.Location = new System.Drawing.Point(10, 18);
            this.cbSpots.Name = "cbSpots";
            this.cbSpots.Size = new System.Drawing.Size(98, 25);
            this.cbSpots.TabIndex = 0;
            this.cbSpots.Text = "巡检地址";
            this.cbSpots.CheckedChanged += new System.EventHandler(this.checkBoxX1_CheckedChanged);
            this.cbSpots.Click += new System.EventHandler(this.checkBoxX3_Click);
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(1, 215);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(413, 4);
            this.label1.TabIndex = 4;
            // 
            // buttonX1
            // 
            this.buttonX1.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonX1.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.buttonX1.Enabled = false;
            this.buttonX1.Location = new System.Drawing.Point(243, 222);
            this.buttonX1.Name = "buttonX1";
            this.buttonX1.Size = new System.Drawing.Size(75, 27);
            this.buttonX1.TabIndex = 5;
            this.buttonX1.Text = "清除数据";
            this.buttonX1.Click += new System.EventHandler(this.buttonX1_Click);
            // 
            // buttonX2
            // 
            this.buttonX2.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonX2.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.buttonX2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonX2.Location = new System.Drawing.Point(324, 222);
            this.buttonX2.Name = "buttonX2";
            this.buttonX2.Size = new System.Drawing.Size(75, 27);
            this.buttonX2.TabIndex = 6;
            this.buttonX2.Text = "取消";
            // 
            // ClearAll
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(411, 262);
            this.Controls.Add(this.checkBoxX2);
            this.Controls.Add(this.buttonX2);
            this.Controls.Add(this.buttonX1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.cbAll);
            this.Controls.Add(this.panel1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ClearAll";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "数据库初始化";
            this.Load += new System.EventHandler(this.ClearAll_Load);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
		#endregion

        /// <summary>
        /// DoClear's switch maps each value to its statements. typeNone reaches the default branch
        /// and runs nothing.
        /// </summary>
        private enum ClearDataType
        { 
            typeNone = 0,
            typeRoute=1,						            // 路线
            typeTeam=2,						                // 班组
            typeSpots=3,						            // 地址
            typeUsers=4,						            // 人员
            typeOperators=5,					            // 操作员
            typeOrigin=6,						            // 原始记录
            typeFoundationData=7,                           // 基础数据
            typeMeters=8,                                   // 设备
            typePlan=9,                                     // 巡检计划
            typeFingers=10,                                 // 指纹
            typePictures = 11,                               // 照片
        }	
	}
}
