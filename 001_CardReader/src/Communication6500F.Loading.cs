/*
 * Fills the Communication6500F form's captions, grid headers and lists from text lookups and SQL
 * Server queries. LoadInterface sets the captions through cStr.GetStr, each call giving a fallback
 * text. It then calls ShowUIByDeviceType, which shows or hides tabs and panels for the device type
 * and reapplies the record grid headers. The Load* methods share the connection field cnn and bind
 * their results to grids or to team trees. LoadPatrolTeam builds the team hierarchy by recursing
 * through AddChildNode. LoadPatrolManDetails returns its fingerprint holders for the device in
 * _DeviceID instead of binding them.
 */
#define REVAMP_DATABASE
#define BANDKEY
#define PORT_SERIAL
#define GPRSINFO
#define NEWAUTHOR
#define REALTIMEVIEW
#define ZTP5000

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;
using System.Threading;
using System.Resources;

namespace CardReader
{
    public partial class Communication6500F : Form
    {
        /// <summary>
        /// Sets the form's captions and headers, then applies the device-type layout and a resize
        /// pass. Every multi-part caption is read as one newline-separated string and split. When
        /// it yields too few parts, the whole array is replaced by a built-in list, so later
        /// indexing never runs past its end.
        /// </summary>
        private void LoadInterface()
        {

            // The setting's default is "0", so a missing Settings.xml entry leaves DispatchToChild
            // false. Any stored value other than the exact text "0" turns it on.
            DispatchToChild = !cStr.GetSet(global::System.Windows.Forms.Application.StartupPath + "\\Settings.xml", "Settings",
                "DispatchDataToChildRoute", "0").Equals("0");

            //Load Language Pack
            Text = cStr.GetStr(mName, "Title", mName);

            label1.Text = cStr.GetStr(mName, "ComPort", "COM Port:");
            label2.Text = cStr.GetStr(mName, "Version", "Version:");
            label3.Text = cStr.GetStr(mName, "Unknown", "Unknown");
            // The three status labels start with the same "Unknown" text as label3 instead of
            // doing separate lookups.
            label5.Text = label3.Text;
            label7.Text = label3.Text;
            label8.Text = label3.Text;

            label4.Text = cStr.GetStr(mName, "DeviceID", "Device ID:");
            label6.Text = cStr.GetStr(mName, "ToRoute", "Route:");
            label9.Text = cStr.GetStr(mName, "RecCount", "Record Count:");
            // This key is read from the "Statistics" section, not mName, so it shares its wording
            // with that section; label15 below reads the same key.
            label11.Text = cStr.GetStr("Statistics", "PatroTeam", "Patrol Team:");

            btnInitialize.Text = cStr.GetStr(mName, "Initialize", "&Initialize");
            btnAddDevice.Text = cStr.GetStr(mName, "AddDevice", "&Add Device");
            btnSetTimer.Text = cStr.GetStr(mName, "SetTimer", "Set &Timer");
            btnReadData.Text = cStr.GetStr(mName, "ReadData", "&Read Data");
            btnSaveData.Text = cStr.GetStr(mName, "SaveData", "&Save Data");
            btnSaveCards.Text = cStr.GetStr(mName, "SaveCard", "Save &Card");
            btnClearDevice.Text = cStr.GetStr(mName, "ClearData", "Clear &Data");
            btnExportData.Text = cStr.GetStr(mName, "ExportData", "&Export Data");
            btnUpload.Text = cStr.GetStr(mName, "Upgrade", "&Upload");
            btnRefreshPort.Text = cStr.GetStr(mName, "Refresh", "Refresh");
            btnGetUnrelatedFoto.Text = cStr.GetStr(mName, "GetUnrelated", "Get Unrelated Photos");
            btnGetUnrelatedPhoto.Text = cStr.GetStr(mName, "GetUnrelated", "Get Unrelated Photos");
            label18.Text = cStr.GetStr(mName, "Saving", "Data saving...\nYou can do the other works, but please do not close this window");

            // Data title
            RecordIndexTitle = cStr.GetStr(mName, "RecordText", "Index:");
            // These titles are only stored in fields here, for use by code that formats record
            // details later.
            SpotTitle = cStr.GetStr(mName, "SpotText", "Spot:");
            UserTitle = cStr.GetStr(mName, "UserText", "User:");
            TimeTitle = cStr.GetStr(mName, "TimeText", "Time:");
            FileTitle = cStr.GetStr(mName, "FileText", "File:");

            // save options
            ckbSavePhotos.Text = cStr.GetStr(mName, "AutoSavePic", "Save photos");
            cbkClearData.Text = cStr.GetStr(mName, "AutoClearData", "Clear data after saved");
            cbkClearPhoto.Text = cStr.GetStr(mName, "AutoClearPic", "Clear photos after saved");

            // Head of inspector list
            string[] rt = cStr.GetStr(mName, "InspectorListHead", "").Split('\n');
            // The default here is an empty string, and "".Split('\n') yields one element. An
            // absent entry therefore always takes the fallback. The fallback begins with "\n", so
            // rt[0] is empty and rt[1] is "Index", which becomes the header of column 1.
            if (rt.Length < 7)
            {
                string cstr = "\nIndex\nUserID\nInspector\nInspector Card\nPatrol Team\nFingerprint Count";
                rt = cstr.Split('\n');
            }
            dgUsers.Columns[1].HeaderText = rt[1];
            dgUsers.Columns[1].Visible = false;

            rt = cStr.GetStr(mName, "DataHead1", "Index\nSpot Card\nAddress\nPatrol Time\nInspector Card\nInspector\nExceptions\nAuthorization\nPhoto Count").Split('\n');
            // The lookup's own default already has nine parts. The length check only catches a
            // stored translation with fewer lines, for example eight, which would otherwise leave
            // column 8 without a header.
            if (rt.Length < 9)
            {
                string cstr = "Index\nSpot Card\nAddress\nPatrol Time\nInspector Card\nInspector\nExceptions\nAuthorization\nPhoto Count";
                rt = cstr.Split('\n');
            }
            // The loop is bounded by both the caption count and the column count, so extra
            // captions or extra columns are simply ignored.
            for (int i = 0; i < rt.Length && i < dataGridViewX1.Columns.Count; i++)
            {
                dataGridViewX1.Columns[i].HeaderText = rt[i];
            }
            // DeviceType is tested as a bit mask here. Column 8 (photo count) stays visible only
            // when the Z6800PHOTO bit is set and the grid has at least nine columns.
            if ((UserInfo.DeviceType & G.DEVICE_TYPE.Z6800PHOTO) == 0 && dataGridViewX1.Columns.Count >= 9)
            {
                dataGridViewX1.Columns[8].Visible = false;
            }

            rt = cStr.GetStr(mName, "Tab1", "Data Records\nRoute Information\nPatrolman Information\nFoundation data").Split('\n');
            if (rt.Length < 4)
            {
                string cstr = "Data Records\nRoute Information\nPatrolman Information\nFoundation data";
                rt = cstr.Split('\n');
            }
            // The first caption names both record tabs and the second names both route tabs. Part
            // 3 goes to both tabExceptionInfo and tabFoundationData.
            tabItem1.Text = rt[0];
            tabRecordsFG.Text = rt[0];
            tabRouteInfo.Text = rt[1];
            tabRouteInfoFG.Text = rt[1];
            tabInspectorInfo.Text = rt[2];
            tabExceptionInfo.Text = rt[3];
            tabFoundationData.Text = rt[3];
            rt = cStr.GetStr(mName, "RouteInfo", "Current route information\nRetrieve from current device").Split('\n');
            if (rt.Length < 2)
            {
                string cstr = "Current route information\nRetrive from current device";
                rt = cstr.Split('\n');
            }
            // Each of the two route captions labels two tabs: tabItem4/tabItem2 and
            // tabItem5/tabItem3.
            tabItem4.Text = rt[0];
            tabItem2.Text = rt[0];
            tabItem5.Text = rt[1];
            tabItem3.Text = rt[1];

            rt = cStr.GetStr(mName, "PatrolmanInfo", "Patrolman in database\nRetrieve from device\nDevice Fingermark information").Split('\n');
            if (rt.Length < 3)
            {
                string cstr = "Patrolman in database\nRetrieve from device\nDevice Fingermark information";
                rt = cstr.Split('\n');
            }

            tabItem6.Text = rt[0];
            tabItem7.Text = rt[1];
            tabItem8.Text = rt[2];
            rt = cStr.GetStr(mName, "BasedataInfo", "Check Items\nOptions\nUnits").Split('\n');
            if (rt.Length < 3)
            {
                string cstr = "Check Items\nOptions\nUnits";
                rt = cstr.Split('\n');
            }

            tabCheckItems.Text = rt[0];
            tabOptions.Text = rt[1];
            tabUnits.Text = rt[2];

            // The same BasedataInfo entry is read a second time to caption a second set of three
            // tabs.
            rt = cStr.GetStr(mName, "BasedataInfo", "Check Items\nOptions\nUnits").Split('\n');
            if (rt.Length < 3)
            {
                string cstr = "Check Items\nOptions\nUnits";
                rt = cstr.Split('\n');
            }

            tabItem10.Text = rt[0];
            tabItem11.Text = rt[1];
            tabItem12.Text = rt[2];

            labelX1.Text = cStr.GetStr(mName, "ViewFingerData", "To view the fingermark data of current device, please keep the device <b>power on</b> and click <i><a> here</a></i>");

            string aa = CardReader.Properties.Settings.Default.ComPort;

            #region unauthorized
            // The "Unauthorized" text is kept in rep for later use rather than placed on a control
            // here.
            rep = cStr.GetStr(mName, "Unauthorized", "Unauthorized");
            expandablePanel2.TitleText = cStr.GetStr(mName, "CheckItem", "Check Items");
            lstSpotExceptions.Columns[0].Text = cStr.GetStr("Exceptions", "ExceptionName", "Exception Name");
            // The exception list column gets a fixed width of 400 pixels regardless of the caption
            // length.
            lstSpotExceptions.Columns[0].Width = 400;

            expandablePanel4.TitleText = cStr.GetStr(mName, "InspectorList", "Inspector List");

            // Runs the device layout part-way through, before the fingerprint captions are set. It
            // runs again at the end, after ItemTypeName is filled.
            ShowUIByDeviceType(UserInfo.DeviceType);
            #endregion

            tabFingerprint.Text = cStr.GetStr(mName, "Fingerprints", "Fingerprints");
            expandablePanel5.TitleText = cStr.GetStr(mName, "FingerList", "Fingerprint List");
            expandablePanel6.TitleText = cStr.GetStr(mName, "FingerInDB", "Database Fingerprints List");
            expandablePanel1.TitleText = cStr.GetStr(mName, "FingerInDevice", "Device Fingerprints List");

            label10.Text = cStr.GetStr(mName, "ChooseDevice", "Choose device to view Fingerprints");

            dataGridView1.Columns[0].HeaderText = cStr.GetStr(mName, "Inspector", "Inspector");
            dataGridView1.Columns[1].HeaderText = cStr.GetStr(mName, "Finger1", "Finger 1");
            dataGridView1.Columns[2].HeaderText = cStr.GetStr(mName, "Finger2", "Finger 2");
            dataGridView1.Columns[3].HeaderText = cStr.GetStr(mName, "Finger3", "Finger 3");
            dataGridView1.Columns[4].HeaderText = cStr.GetStr(mName, "Device", "Device ID");

            // The three leading spaces pad the first list column's header text.
            lstFingerFromDB.Columns[0].Text = "   " + cStr.GetStr(mName, "FingerID", "Finger ID");
            lstFingerFromDB.Columns[1].Text = cStr.GetStr(mName, "Device", "Device ID");
            lstFingerFromDB.Columns[2].Text = cStr.GetStr(mName, "Inspector", "Inspector");

            btnGetFingerFromDevice.Text = cStr.GetStr(mName, "GetFingers", "Get Fingerprints From Device");
            btnUpdateFingerToDevice.Text = cStr.GetStr(mName, "UpdateFingers", "Update Fingerprints To Device");
            btnClearDeviceFinger.Text = cStr.GetStr(mName, "ClearFingers", "Clear Fingerprints From Device");
            btnUnbindFinger.Text = cStr.GetStr(mName, "Unbind", "Unbind Fingerprint");
            btnConfigeGPS.Text = cStr.GetStr(mName, "Upgrade", "&Upload");
            label21.Text = cStr.GetStr(mName, "DragTips", "To bind fingerprints to user: Please drag the fringerprint from Database Fingerprints List to User List");

            label12.Text = cStr.GetStr(mName, "GPRSServer", "Server:");
            label13.Text = cStr.GetStr(mName, "GPRSPort", "Port:");
            label14.Text = cStr.GetStr(mName, "GPRSISP", "APN:");
            label15.Text = cStr.GetStr("Statistics", "PatroTeam", "Patro Team:");

            tabGPRS.Text = cStr.GetStr(mName, "SetGPRS", "GPRS Information");
            tabCrashLog.Text = cStr.GetStr("Main", "CrashLog", "Crash Log");

            // item type name
            rt = cStr.GetStr("Routes", "ItemType", "Numeric\nOption").Split('\n');
            // ItemTypeName is only overwritten when the lookup yields at least two parts. A
            // shorter value leaves the array as it already was; no fallback is applied.
            if (rt.Length >= 2)
            {
                ItemTypeName[0] = rt[0];
                ItemTypeName[1] = rt[1];
            }

            ShowUIByDeviceType(UserInfo.DeviceType);

            // Calls the resize handler directly, with null sender and args, so the layout matches
            // the current size once the captions are in place.
            Communication6500F_Resize(null, null);
        }


        /// <summary>
        /// Only sets Visible on the controls each case names; controls a case leaves out keep their
        /// current state. Z6200 and any unlisted type change nothing in the first switch. The
        /// second switch reads UserInfo.DeviceType, not the parameter, and reapplies the record
        /// grid headers for non-F/FG devices.
        /// </summary>
        private void ShowUIByDeviceType(G.DEVICE_TYPE deviceType)
        {

            switch (deviceType)
            {
                case G.DEVICE_TYPE.Z6200C:
                case G.DEVICE_TYPE.Z6600:
                case G.DEVICE_TYPE.A100U:

                    // Z6200C, Z6600 and A100U share one layout: the plain record tab is shown and
                    // the FG record, route and foundation tabs are hidden.
                    tabItem1.Visible = true;
                    tabRecordsFG.Visible = false;
                    tabRouteInfoFG.Visible = false;
                    tabFoundationData.Visible = false;
                    break;
                case G.DEVICE_TYPE.Z6200D:
                    tabItem1.Visible = true;
                    tabRouteInfo.Visible = true;
                    tabRecordsFG.Visible = false;
                    tabRouteInfoFG.Visible = false;
                    tabFoundationData.Visible = false;
                    break;
                case G.DEVICE_TYPE.Z6500PLUS:
                    tabItem1.Visible = true;
                    tabInspectorInfo.Visible = true;
                    tabRouteInfo.Visible = true;
                    tabExceptionInfo.Visible = true;
                    tabRecordsFG.Visible = false;
                    tabRouteInfoFG.Visible = false;
                    tabFoundationData.Visible = false;
                    break;
                // Same as Z6500PLUS, plus the fingerprint tab.
                case G.DEVICE_TYPE.Z6500F:
                    tabItem1.Visible = true;
                    tabInspectorInfo.Visible = true;
                    tabRouteInfo.Visible = true;
                    tabExceptionInfo.Visible = true;

                    tabFingerprint.Visible = true;

                    tabRecordsFG.Visible = false;
                    tabRouteInfoFG.Visible = false;
                    tabFoundationData.Visible = false;
                    break;
                // The camera layout adds the photo splitter and panel and the "clear photos"
                // option to the Z6500PLUS set of tabs.
                case G.DEVICE_TYPE.Z6800CAMERA:
                    tabItem1.Visible = true;
                    tabInspectorInfo.Visible = true;
                    tabRouteInfo.Visible = true;
                    tabExceptionInfo.Visible = true;

                    spliter2.Visible = true;
                    picPanel.Visible = true;
                    cbkClearPhoto.Visible = true;

                    tabRecordsFG.Visible = false;
                    tabRouteInfoFG.Visible = false;
                    tabFoundationData.Visible = false;
                    break;
                // FG5 switches to the FG record and route tabs, its own photo panel and the
                // foundation data tab. It hides the plain record, route and exception tabs and the
                // first photo panel. tabInspectorInfo is set visible twice.
                case G.DEVICE_TYPE.FG5:
                    tabRecordsFG.Visible = true;
                    tabRouteInfoFG.Visible = true;
                    tabInspectorInfo.Visible = true;
                    picPanel2.Visible = true;
                    tabFoundationData.Visible = true;
                    spliter3.Visible = true;
                    cbkClearPhoto.Visible = true;

                    tabItem1.Visible = false;
                    tabInspectorInfo.Visible = true;
                    tabRouteInfo.Visible = false;
                    tabExceptionInfo.Visible = false;
                    spliter2.Visible = false;
                    picPanel.Visible = false;
                    break;
                case G.DEVICE_TYPE.Z6200:
                    break;
            }

            switch (UserInfo.DeviceType)
            {
                case G.DEVICE_TYPE.F1:
                case G.DEVICE_TYPE.F2:
                case G.DEVICE_TYPE.FG1:
                case G.DEVICE_TYPE.FG2:
                case G.DEVICE_TYPE.FG5:
                    break;
                default:
                    // Same header fallback as in LoadInterface, so a translation with fewer than
                    // nine lines falls back to the full built-in list.
                    string[] rt = cStr.GetStr(mName, "DataHead1", "Index\nSpot Card\nAddress\nPatrol Time\nInspector Card\nInspector\nExceptions\nAuthorization\nPhoto Count").Split('\n');
                    if (rt.Length < 9)
                    {
                        string cstr = "Index\nSpot Card\nAddress\nPatrol Time\nInspector Card\nInspector\nExceptions\nAuthorization\nPhoto Count";
                        rt = cstr.Split('\n');
                    }

                    // This check is an equality test, not a bit test. Column 8 (photo count) is
                    // hidden for every non-F/FG type except Z6800CAMERA.
                    if (UserInfo.DeviceType != G.DEVICE_TYPE.Z6800CAMERA && dataGridViewX1.Columns.Count >= 9)
                    {
                        dataGridViewX1.Columns[8].Visible = false;
                    }
                    for (int i = 0; i < rt.Length && i < dataGridViewX1.Columns.Count; i++)
                    {
                        dataGridViewX1.Columns[i].HeaderText = rt[i];
                    }
                    break;
            }

            // Redraws the tab strip so the visibility changes show at once.
            tabControl1.Refresh();
        }

        /// <summary>
        /// Loads the ordered spot list of one route into dgSpots. Each spot is joined to its card
        /// row and carries a count of its exception rows.
        /// </summary>
        private void LoadRouteSetting(UInt64 RouteID)
        {
            using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand())
            {
                cmd.Connection = cnn;
                // The LEFT OUTER JOIN keeps spots that have no SpotExceptions rows; COUNT on the
                // joined ID gives 0 for them. HAVING keeps only the requested route, and ORDER BY
                // Orders preserves the route's spot sequence.
                cmd.CommandText = "SELECT RouteSetting.RouteID, RouteSetting.LocusID, Cards.CardID, Cards.Name, COUNT(SpotExceptions.RouteExceptionID) AS ExceptionCount, RouteSetting.isFingerCheck FROM RouteSetting INNER JOIN Cards ON RouteSetting.LocusID = Cards.ID LEFT OUTER JOIN SpotExceptions ON RouteSetting.LocusID = SpotExceptions.SpotID AND RouteSetting.RouteID = SpotExceptions.RouteID GROUP BY Cards.Name, Cards.CardID, RouteSetting.Orders, RouteSetting.RouteID, RouteSetting.LocusID, RouteSetting.isFingerCheck HAVING (RouteSetting.RouteID = " + RouteID.ToString() + ") ORDER BY RouteSetting.Orders";
                using (DataTable dt = new DataTable())
                {
                    using (SqlDataAdapter da = new SqlDataAdapter())
                    {
                        da.SelectCommand = cmd;
                        da.Fill(dt);
                        dgSpots.DataSource = dt;
                    }
                    // Columns 0 and 1 are RouteID and LocusID, which are needed as keys but not
                    // shown.
                    dgSpots.Columns[0].Visible = false;
                    dgSpots.Columns[1].Visible = false;
                    string[] head;

                    head = cStr.GetStr(mName, "SpotListHead", "").Split('\n');
                    // The default is empty, so an absent entry splits to one part and takes the
                    // six-name fallback. Its names map in order to the six selected columns.
                    if (head.Length < 6)
                    {
                        string cstr = "RouteID\nSpotID\nSpot Card\nAddress\nCheck Items\nNeed Confirm";
                        head = cstr.Split('\n');
                    }
                    for (int i = 0; i < dgSpots.Columns.Count && i < head.Length; i++)
                        dgSpots.Columns[i].HeaderText = head[i];

                    // Column 5 is isFingerCheck, hidden for camera devices when present.
                    if (UserInfo.DeviceType == G.DEVICE_TYPE.Z6800CAMERA && dgSpots.Columns.Count >= 6)
                    {
                        dgSpots.Columns[5].Visible = false;
                    }
                }
            }

        }
        /// <summary>
        /// Reads all PatrolTeam rows once and builds two identical team trees from them, one for
        /// each combo box. Each tree gets its own root node, because a node can only belong to one
        /// tree.
        /// </summary>
        private void LoadPatrolTeam()
        {
            using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand())
            {
                cmd.Connection = cnn;
                cmd.CommandText = "SELECT * FROM PatrolTeam";
                using (DataTable dt = new DataTable())
                {
                    using (SqlDataAdapter da = new SqlDataAdapter())
                    {
                        da.SelectCommand = cmd;
                        da.Fill(dt);

                        cboTeam.Nodes.Clear();
                        cboTeam1.Nodes.Clear();

                        DevComponents.AdvTree.Node root = new DevComponents.AdvTree.Node();
                        root.Text = cStr.GetStr("Global", "TeamRoot", "All Teams");
                        // The root's Name "0" makes AddChildNode first select teams whose ParentID
                        // is 0, which are the top-level teams.
                        root.Name = "0";
                        root.Expanded = true;
                        cboTeam.Nodes.Add(root);
                        AddChildNode(root, dt);

                        root = new DevComponents.AdvTree.Node();
                        root.Text = cStr.GetStr("Global", "TeamRoot", "All Teams");
                        root.Name = "0";
                        root.Expanded = true;
                        cboTeam1.Nodes.Add(root);
                        AddChildNode(root, dt);
                    }
                }
            }

        }
        /// <summary>
        /// Attaches every team whose ParentID equals node.Name, then recurses into each child using
        /// its TeamID as the next filter. For example, root "0" finds team 3, and team 3 then finds
        /// the rows with ParentID=3. Recursion stops at teams with no children, so the ParentID
        /// links must form a tree without loops.
        /// </summary>
        private void AddChildNode(DevComponents.AdvTree.Node node, DataTable dt)
        {
            var subNode = dt.Select("ParentID=" + node.Name);
            for (int i = 0; i < subNode.Length; i++)
            {
                DevComponents.AdvTree.Node c = new DevComponents.AdvTree.Node();
                c.Name = subNode[i]["TeamID"].ToString();
                c.Text = subNode[i]["TeamName"].ToString();
                c.Expanded = true;
                node.Nodes.Add(c);
                AddChildNode(c, dt);
            }
        }
        /// <summary>
        /// Binds the team's active users, with fingerprint counts, to dgUsers. It then fills each
        /// row's DeviceID from that user's fingerprint records. Any exception is shown in a message
        /// box and the grid is left as it was at that point.
        /// </summary>
        private void LoadPatrolMan(string TeamID)
        {
            System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand();
            SqlDataAdapter da = new SqlDataAdapter();
            DataTable dt = new DataTable();
            try
            {
                // An empty TeamID or "0" (the tree root) lists all active users above ID 1, with
                // the team taken from Users.TeamID. Otherwise membership comes from
                // PatrolTeamMember, filtered by the @TeamID parameter.
                if (TeamID.Length == 0 || TeamID == "0")
                    cmd.CommandText =
                        @"SELECT Users.UserID, Users.UserName, Users.CardID, PatrolTeam.TeamName, COUNT(a.FingerListID) AS FingerCount, 0 AS DeviceID 
FROM Users LEFT OUTER JOIN PatrolTeam ON Users.TeamID = PatrolTeam.TeamID 
LEFT OUTER JOIN (SELECT FingerDataID, FingerData, MeterID, FingerListID, UserID, FingerHexID, CanUse FROM FingerData ) AS a ON a.UserID = Users.UserID 
GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.Removed, PatrolTeam.TeamName having users.userid>1 And Removed=0";
                else
                {
                    // "0 AS DeviceID" adds a placeholder column that is overwritten per row below.
                    // COUNT(a.FingerListID) ignores the NULLs from the outer join, so users
                    // without fingerprints count 0.
                    cmd.CommandText =
                        @"SELECT Users.UserID, Users.UserName, Users.CardID, PatrolTeam.TeamName, COUNT(a.FingerListID) AS FingerCount, 0 AS DeviceID
FROM (Users INNER JOIN PatrolTeamMember ON Users.UserID = PatrolTeamMember.MemberID) 
INNER JOIN PatrolTeam ON PatrolTeamMember.PatrolTeamID = PatrolTeam.TeamID 
LEFT OUTER JOIN (SELECT FingerDataID, FingerData, MeterID, FingerListID, UserID, FingerHexID, CanUse FROM FingerData ) AS a ON a.UserID = Users.UserID 
GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.Removed, PatrolTeamMember.PatrolTeamID, PatrolTeam.TeamName
HAVING (Users.UserID > 1) AND (Users.Removed = 0) AND (PatrolTeamMember.PatrolTeamID = @TeamID)";
                    cmd.Parameters.AddWithValue("@TeamID", TeamID);
                }

                cmd.Connection = cnn;
                da.SelectCommand = cmd;
                da.Fill(dt);

                dgUsers.DataSource = dt;
                dgUsers.Columns[2].Visible = false;

                // Same empty-default fallback as the inspector header in LoadInterface. Entry 0 is
                // blank and the list has a DeviceID caption at index 7.
                string[] rt = cStr.GetStr(mName, "InspectorListHead1", "").Split('\n');
                if (rt.Length < 7)
                {
                    string cstr = "\nIndex\nUserID\nInspector\nInspector Card\nPatrol Team\nFingerprint Count\nDevice ID";
                    rt = cstr.Split('\n');
                }

                // Every bound column is made read-only first; column 0 is made editable again at
                // the end.
                for (int i = 0; i < dgUsers.Columns.Count && i < rt.Length; i++)
                {
                    dgUsers.Columns[i].ReadOnly = true;
                    dgUsers.Columns[i].HeaderText = rt[i];
                }
                // 设置设备号

                cmd.CommandText = @"SELECT Users.UserID, FingerData.FingerListID, FingerData.MeterID FROM Users LEFT OUTER JOIN FingerData ON FingerData.UserID = Users.UserID WHERE (Users.UserID > 0) AND (Users.Removed = 0)";

                using (DataTable dtd = new DataTable())
                {
                    da.SelectCommand = cmd;
                    da.Fill(dtd);
                    DataView dv = dtd.DefaultView;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Narrows the fingerprint rows to the current user. The inner loop breaks
                        // after j = 0, so only the first matching row's MeterID is used.
                        dv.RowFilter = "UserID=" + dt.Rows[i]["UserID"].ToString();
                        if (dv.Count > 0)
                        {
                            for (int j = 0; j < dv.Count; j++)
                            {
                                // Prefixing "0" turns a NULL or empty MeterID into "0", giving 0;
                                // a MeterID of 12 becomes "012", giving 12.
                                dt.Rows[i]["DeviceID"] = Convert.ToUInt64("0" + dv[j]["MeterID"].ToString());
                                break;
                            }
                        }
                    }
                }
                dgUsers.Columns[1].Visible = false;
                dgUsers.Columns[0].ReadOnly = false;

            }
            catch (Exception xe)
            {
                MessageBox.Show(xe.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The command is disposed on both the success and the error path, since the catch does
            // not rethrow.
            cmd.Dispose();
        }

        /// <summary>
        /// Builds CFingerUsers entries for the users listed in limited, with fingerprint data
        /// restricted to the device in _DeviceID. The second query only runs when the first returns
        /// rows; otherwise the list comes back empty.
        /// </summary>
        private List<CFingerUsers> LoadPatrolManDetails(string TeamID, string limited)
        {
            List<CFingerUsers> f = new List<CFingerUsers>();
            CFingerUsers fu;
            using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand())
            {
                using (SqlDataAdapter da = new SqlDataAdapter())
                {
                    using (DataTable dt = new DataTable())
                    {
                        // The parameter is added once before the branch. It stays on cmd when
                        // CommandText is replaced later, so the team-branch fingerprint query can
                        // use it too.
                        cmd.Parameters.AddWithValue("@TeamID", TeamID);
                        // limited is placed verbatim inside an IN (...) list, so it is expected as
                        // comma-separated user IDs such as 5,9,12. The FingerCount subquery only
                        // counts fingerprints whose MeterID equals _DeviceID.
                        if (TeamID.Length == 0 || TeamID == "0")
                            cmd.CommandText =
                                @"SELECT Users.UserID, Users.UserName, Users.CardID, PatrolTeam.TeamName, COUNT(a.FingerListID) AS FingerCount
FROM Users LEFT OUTER JOIN PatrolTeam ON Users.TeamID = PatrolTeam.TeamID 
LEFT OUTER JOIN (SELECT FingerDataID, FingerData, MeterID, FingerListID, UserID, FingerHexID, CanUse FROM FingerData WHERE (MeterID=" + _DeviceID + ")) AS a ON a.UserID = Users.UserID GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.Removed, PatrolTeam.TeamName having Users.userid>1 And Removed=0 AND Users.UserID IN (" + limited + ")";
                        else
                            cmd.CommandText =
                                @"SELECT Users.UserID, Users.UserName, Users.CardID, PatrolTeam.TeamName, COUNT(a.FingerListID) AS FingerCount 
FROM Users INNER JOIN PatrolTeamMember ON Users.UserID = PatrolTeamMember.MemberID INNER JOIN PatrolTeam 
ON PatrolTeamMember.PatrolTeamID = PatrolTeam.TeamID LEFT OUTER JOIN (SELECT FingerDataID, FingerData, MeterID, FingerListID, UserID, FingerHexID, CanUse FROM FingerData WHERE (MeterID = " + _DeviceID + ")) AS a ON a.UserID = Users.UserID GROUP BY Users.UserID, Users.UserName, Users.CardID, Users.Removed, PatrolTeamMember.PatrolTeamID, PatrolTeam.TeamName HAVING (Users.UserID > 1) AND (Users.Removed = 0) AND (PatrolTeamMember.PatrolTeamID = @TeamID) AND Users.UserID IN (" + limited + ")";

                        cmd.Connection = cnn;
                        da.SelectCommand = cmd;
                        da.Fill(dt);

                        if (dt.Rows.Count > 0)
                        {
                            // The all-teams query filters on MeterID in WHERE, so users without
                            // fingerprints on this device have no rows. The team query inner-joins
                            // FingerData, giving the same result for team members.
                            if (TeamID.Length == 0 || TeamID == "0")
                                cmd.CommandText = @"SELECT Users.UserID, FingerData.FingerListID, FingerData.MeterID FROM Users LEFT OUTER JOIN FingerData ON FingerData.UserID = Users.UserID WHERE (Users.UserID > 0) AND (Users.Removed = 0) AND MeterID=" + _DeviceID.ToString();
                            else
                                cmd.CommandText = @"SELECT  A.UserID, A.CardID, A.UserName, FingerData.FingerListID, FingerData.MeterID FROM (SELECT UserID, CardID, UserName FROM Users WHERE (UserID > 0) AND (Removed = 0)) AS A INNER JOIN PatrolTeamMember ON A.UserID = PatrolTeamMember.MemberID INNER JOIN FingerData ON A.UserID = FingerData.UserID WHERE (PatrolTeamMember.PatrolTeamID = @TeamID) AND MeterID=" + _DeviceID.ToString();

                            using (DataTable dtd = new DataTable())
                            {
                                da.SelectCommand = cmd;
                                da.Fill(dtd);
                                using (DataView dv = dtd.DefaultView)
                                {
                                    for (int i = 0; i < dt.Rows.Count; i++)
                                    {
                                        // Each user from the first query yields one entry. Its
                                        // fingerprint rows are found by re-filtering the view on
                                        // UserID.
                                        fu = new CFingerUsers();
                                        fu.CardID = dt.Rows[i]["CardID"].ToString();
                                        fu.Name = dt.Rows[i]["UserName"].ToString();
                                        fu.UserID = long.Parse(dt.Rows[i]["UserID"].ToString());
                                        dv.RowFilter = "UserID=" + fu.UserID;
                                        if (dv.Count > 0)
                                        {
                                            // DeviceID is taken from the first matching row. With
                                            // no match it is left unassigned here.
                                            fu.DeviceID = Convert.ToUInt64("0" + dv[0]["MeterID"].ToString());
                                        }
                                        for (int j = 0; j < dv.Count; j++)
                                        {
                                            // Blank FingerListID values are skipped, and the "0"
                                            // prefix covers the numeric conversion.
                                            if (dv[j]["FingerListID"].ToString().Length > 0)
                                                fu.FingerID.Add(Convert.ToInt32("0" + dv[j]["FingerListID"].ToString()));
                                        }
                                        f.Add(fu);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return f;
        }

        /// <summary>
        /// Reloads the route's exception list into the shared RouteExceptions table and binds it to
        /// dgExceptions.
        /// </summary>
        private void LoadRouteExceptions(UInt64 Route)
        {
            using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand())
            {
                cmd.Connection = cnn;
                cmd.CommandText = "SELECT RouteExceptions.RouteExceptionID, RouteExceptions.RouteID, RouteExceptions.ExceptionID, ExceptionTable.ExceptionName FROM RouteExceptions INNER JOIN ExceptionTable ON RouteExceptions.ExceptionID = ExceptionTable.InnerID WHERE RouteID="
                    + Route.ToString() + " ORDER BY RouteExceptionID";

                using (SqlDataAdapter da = new SqlDataAdapter())
                {
                    da.SelectCommand = cmd;
                    // Clearing before Fill stops a reload from appending the new route's rows to
                    // the previous route's.
                    RouteExceptions.Clear();
                    da.Fill(RouteExceptions);
                    dgExceptions.DataSource = RouteExceptions;
                }
            }
            // Only ExceptionName is shown; the three ID columns stay bound but hidden.
            dgExceptions.Columns[0].Visible = false;
            dgExceptions.Columns[1].Visible = false;
            dgExceptions.Columns[2].Visible = false;
            dgExceptions.Columns[3].HeaderText = cStr.GetStr("Exceptions", "ExceptionName", "Exception Name");
        }
    }
}
