/*
 * A form that reports on route schedules over a date range, with the result shown in a report
 * viewer. The constructor opens one SQL connection in cnn and reads one settings flag,
 * DispatchData, from Settings.xml in the startup folder. The query handler requires a selected
 * route node and the user's rights to its parent routes. It then builds comma-separated route ID
 * lists and fills the shared lists Plans, Spots and OriginSource through loaders for the device
 * family. Last, it runs that family's Analyze over the two chosen dates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using System.Data.SqlClient;
using DevComponents.AdvTree;
using DevComponents.DotNetBar.Controls;
using DevComponents.Editors.DateTimeAdv;

namespace CardReader
{
    public partial class CommomPlanDetails : Form
    {
        /// <summary>
        /// Section key passed to cStr.GetStr, so this form's messages are looked up under this
        /// name.
        /// </summary>
        private const string mName = "CommonPlanDetails";
        SqlConnection cnn = new SqlConnection();

        private int BindIndex;

        private int WorkMode = 0;

        private int ReportType = 0;

        private bool DispatchData; //dispatch data to child nodes or not

        /// <summary>
        /// Short weekday labels, indexed from Sunday at 0 through Saturday at 6.
        /// </summary>
        private string[] WeekName = new string[7] { "Sun.", "Mon.", "Tur.", "Wed.", "Thu.", "Fri.", "Sat." };

        /// <summary>
        /// Format string where {0} receives a day count, so 3 gives "Per 3 Days".
        /// </summary>
        private string MultiDay = "Per {0} Days";

        /// <summary>
        /// Display names for the four schedule kinds, in this fixed order.
        /// </summary>
        private string[] SchedualTypeName = new string[4] { "Every Day", "Weekly", "Monthly", "Per multi-day" };

        private List<COriginData> OriginSource = new List<COriginData>();

        private List<CCommonSpotInfo> Spots = new List<CCommonSpotInfo>();

        private List<CCommonSchedual> Plans = new List<CCommonSchedual>();

        /// <summary>
        /// Status texts for punctual, unpunctual and missed entries.
        /// </summary>
        private string sPunctual = "Punctual";

        private string sUnpunctual = "Unpunctual";

        private string sMiss = "Miss";

        private System.ComponentModel.IContainer components;
        private DevComponents.DotNetBar.ExpandablePanel expandablePanel1;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX7;
        private System.Windows.Forms.Label label5;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX6;
        private DevComponents.DotNetBar.ButtonX buttonX3;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX5;
        private DevComponents.DotNetBar.ButtonX buttonX2;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX4;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX3;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX2;
        private DevComponents.DotNetBar.ButtonX buttonX1;
        private DevComponents.DotNetBar.Controls.CheckBoxX checkBoxX1;
        private System.Windows.Forms.Panel panel2;
        private DevComponents.DotNetBar.Controls.ComboTree comboTree1;
        private System.Windows.Forms.Label label3;
        private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput2;
        private System.Windows.Forms.Label label2;
        private DevComponents.Editors.DateTimeAdv.DateTimeInput dateTimeInput1;
        private System.Windows.Forms.Label label1;
        private DevComponents.DotNetBar.ExpandableSplitter expandableSplitter1;
        private DevComponents.DotNetBar.LabelX labelX1;
        private System.Windows.Forms.Panel panel1;
        private Microsoft.Reporting.WinForms.ReportViewer rp;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
        private DevComponents.DotNetBar.Controls.ListViewEx listViewEx1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Label label4;

        public CommomPlanDetails()
        {
            InitializeComponent();
            // Print layout scaled to page width, so the report shows as pages that fill the viewer
            // horizontally.
            rp.SetDisplayMode(Microsoft.Reporting.WinForms.DisplayMode.PrintLayout);
            rp.ZoomMode = Microsoft.Reporting.WinForms.ZoomMode.PageWidth;
            // If the connection cannot be opened, the error is shown and the three action buttons
            // are disabled, so no query can run without a database.
            try
            {
                CConnection c = new CConnection(Application.StartupPath);
                cnn.ConnectionString = c.GetSqlConnection();
                cnn.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                buttonX1.Enabled = false;
                buttonX2.Enabled = false;
                buttonX3.Enabled = false;
            }
            string s;
            s = cStr.GetSet(Application.StartupPath + "\\Settings.xml", "Settings", "ReportType", "0");
            // The stored value "0" turns dispatch off, and any other value turns it on. The
            // default is "0" when the setting is absent.
            s = cStr.GetSet(Application.StartupPath + "\\Settings.xml", "Settings", "DispatchDataToChildRoute", "0");
            if (s.Equals("0"))
                this.DispatchData = false;
            else
                this.DispatchData = true;
        }

        private void btnQuery_Click(object sender, EventArgs e)
        {

            // A node named "0" counts as no route selected.
            if (comboTree1.AdvTree.SelectedNode == null || comboTree1.AdvTree.SelectedNode.Name == "0")
            {
                MessageBox.Show(cStr.GetStr(mName, "NoRoute", "Please select a route to view"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            listViewEx1.EndUpdate();
            string StrAdmin = "";
            string StrRoute = "";

            // Builds the selected route's ID list from its descendants plus the node itself. If
            // FindChildRouteID returned " 5 7" and the node is named "3", the trimmed text "5 7 3"
            // becomes "5,7,3".
            StrAdmin = FindChildRouteID(comboTree1.AdvTree.SelectedNode);
            StrAdmin = StrAdmin + " " + comboTree1.AdvTree.SelectedNode.Name;
            StrAdmin = StrAdmin.Trim().Replace(' ', ',');

            // The rights check uses the parent route IDs, not the selected subtree.
            StrRoute = FindParentRouteID(comboTree1.AdvTree.SelectedNode);
            StrRoute = StrRoute.Trim().Replace(' ', ',');

            // Users without jurisdiction over these routes get a message and nothing is loaded.
            if (!UserInfo.ComfirmRouteRight(StrRoute, true))
            {
                MessageBox.Show(cStr.GetStr("Global", "NoRouteRight", "Sorry! You have no jurisdiction"), "",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            this.Plans.Clear();
            LoadSchedual(StrAdmin);

            // Combined list of the subtree's IDs and the parent IDs. It is only used when
            // DispatchData is on, so records of parent routes are read along with the selected
            // ones.
            string t = StrAdmin + " " + StrRoute;
            t = t.Trim().Replace(" ", ",");
            switch (UserInfo.DeviceType)
            {
                case G.DEVICE_TYPE.F1:
                case G.DEVICE_TYPE.F2:
                case G.DEVICE_TYPE.FG2:
                case G.DEVICE_TYPE.FG1:
                case G.DEVICE_TYPE.FG5: //FG5

                    // Each family clears Spots and OriginSource before reloading them, then
                    // analyzes between the two picker dates.
                    this.Spots.Clear();
                    LoadSpots(StrAdmin);

                    this.OriginSource.Clear();

                    if (DispatchData)
                        LoadOriginData(t, "", dateTimeInput1.Value, dateTimeInput2.Value);
                    else
                        LoadOriginData(StrAdmin, "", dateTimeInput1.Value, dateTimeInput2.Value);

                    Analyze(dateTimeInput1.Value, dateTimeInput2.Value);
                    break;

                // Same sequence as above, but with the loaders and analysis written for this
                // device group.
                case G.DEVICE_TYPE.Z6500F:
                case G.DEVICE_TYPE.Z6500PLUS:
                case G.DEVICE_TYPE.Z6500MASS:
                case G.DEVICE_TYPE.A100:
                case G.DEVICE_TYPE.Z6200D:
                case G.DEVICE_TYPE.Z6200C:
                case G.DEVICE_TYPE.A100U:
                case G.DEVICE_TYPE.Z6800CAMERA:
                    this.Spots.Clear();
                    LoadSpots65F(StrAdmin);

                    this.OriginSource.Clear();
                    if (DispatchData)
                        LoadOriginData65F(t, "", dateTimeInput1.Value, dateTimeInput2.Value);
                    else
                        LoadOriginData65F(StrAdmin, "", dateTimeInput1.Value, dateTimeInput2.Value); // for 65F devices

                    Analyze65F(dateTimeInput1.Value, dateTimeInput2.Value);
                    break;

                // These device types are accepted but produce no report.
                case G.DEVICE_TYPE.F4:
                case G.DEVICE_TYPE.F3:
                case G.DEVICE_TYPE.Z6200:
                case G.DEVICE_TYPE.Z6600:
                    break;
            }

        }

    }
}
