/*
 * Handles the form's button clicks by building command packets with xdd and writing them to
 * vdevice, turning on tLoop before each write. The upload handler uses the selected tab to choose
 * spots, users or check items, and sends only the item at OpIndex 0 here. LoadRouteSettingDetails
 * fills the upSpots field from the spot grid and the SpotExceptions table before the spot upload.
 * Other handlers refresh the device list, clear the device, request its fingerprint list, or fill
 * a grid with generated rows.
 */
namespace CardReader
{
    using Comm6091;
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.Shared;
    using DevComponents.AdvTree;
    using DevComponents.DotNetBar;
    using DevComponents.DotNetBar.Controls;
    using StanyCalendarSelector;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing.Printing;
    using System.IO.Ports;
    using System.Windows.Forms;
    using System.Windows.Threading;

    public partial class Form1 : Form
    {
        /// <summary>
        /// 指定下载数据
        /// </summary>
        private void btnUpload_Click(object sender, EventArgs e)
        {
            byte[] writedata;

            // Tab 1 sends spots, tab 3 sends exception check items and tab 2 sends users. Any
            // other tab sends nothing.
            if (this.tabControl1.SelectedTabIndex == 1)
            {
                // Rebuilds upSpots from the spot grid and the database so the upload uses the
                // current route setting.
                this.LoadRouteSettingDetails(this._RouteID.ToString());

                if (upSpots.Count > 0)
                {
                    // OpIndex is a field, so the position of the item just sent stays set after
                    // this handler returns.
                    OpIndex = 0;
                    ushort id = (ushort)OpIndex;
                    // Only the first spot is written here. If the spot grid has no DataTable,
                    // upSpots stays empty and nothing is sent.
                    writedata = xdd.SetSpot(this._DeviceID, id, upSpots[OpIndex]);
                    tLoop.IsEnabled = true;
                    vdevice.Write(writedata);
                }
            }
            else if (this.tabControl1.SelectedTabIndex == 3)
            { 
                //设置异常项目
                DataTable dt = this.dgExceptions.DataSource as DataTable;
                if (dt != null)
                {
                    if (dt.Rows.Count > 0)
                    {

                        OpIndex = 0;

                        // Check item ID 0 is written first either way. If row 0 has a nonzero ID,
                        // a placeholder named by the "UndefinedItem" text (default "Undefined")
                        // takes slot 0 and OpIndex becomes -1, so no grid row has been used yet.
                        if (!dt.Rows[0]["RouteExceptionID"].ToString().Equals("0"))
                        {
                            OpIndex = -1;
                            writedata = xdd.SetCheckItem(this._DeviceID, 0, cStr.GetStr(mName, "UndefinedItem", "Undefined"));
                        }
                        else
                        {
                            // Row 0 already has ID 0, so its own name goes into slot 0.
                            // ushort.Parse throws if the ID is not a number from 0 to 65535.
                            writedata = xdd.SetCheckItem(this._DeviceID, ushort.Parse(dt.Rows[OpIndex]["RouteExceptionID"].ToString()), dt.Rows[OpIndex]["ExceptionName"].ToString());

                        }

                        tLoop.IsEnabled = true;
                        vdevice.Write(writedata);
                    }
                }
            }
            else if (this.tabControl1.SelectedTabIndex == 2)
            {
                DevComponents.AdvTree.Node n = this.comboTree3.SelectedNode;
                // With no tree node selected, the user ID string "0" is passed to
                // LoadPatrolManDetails.
                string s_UserIDs = "0";
                if (n != null)
                {
                    s_UserIDs = n.Name;
                }
                  upUsers = LoadPatrolManDetails(s_UserIDs);

                  if (upUsers.Count > 0)
                  {
                      OpIndex = 0;

                      writedata = xdd.SetUser(this._DeviceID, (ushort)OpIndex, upUsers[OpIndex]);
                      tLoop.IsEnabled = true;
                      vdevice.Write(writedata);
                  } 
            }
        }

        
        /// <summary>
        /// 从数据库返回带转发到手持机的线路巡更奖惩信息
        /// </summary>
        private void LoadRouteSettingDetails(string RouteID)
        {
            // The list is cleared first, so a grid without a DataTable leaves upSpots empty
            // instead of holding an earlier route's spots.
            upSpots.Clear();

            DataTable dts = this.dgSpots.DataSource as DataTable;

            using (DataTable dt = new DataTable())
            {
                if (dts != null)
                {
                    using (SqlCommand cmd = new SqlCommand()
                    {
                        Connection = this.cnn
                    })
                    {
                        cmd.CommandText = "SELECT SpotID, RouteExceptionID, Orders FROM SpotExceptions WHERE RouteID=@RouteID ORDER BY SpotID, Orders";
                        // The route ID is bound as a parameter rather than joined into the SQL
                        // text.
                        cmd.Parameters.AddWithValue("@RouteID", RouteID);
                        using (SqlDataAdapter da = new SqlDataAdapter())
                        {
                            da.SelectCommand = cmd;
                            da.Fill(dt);
                        }
                        

                        // Builds one spot for each grid row, in grid order. ulong.Parse throws if
                        // a LocusID is not numeric.
                        for (int index = 0; index < dts.Rows.Count; index++)
                        {
                            DataView dvTimeBoundary = dt.DefaultView;
                            CSpot10105 one = new CSpot10105()
                            {
                                SpotID = ulong.Parse(dts.Rows[index]["LocusID"].ToString()),
                                SpotCard = dts.Rows[index]["CardID"].ToString(),
                                SpotName = dts.Rows[index]["Name"].ToString(),
                                NeedComfirm = dts.Rows[index]["isFingerCheck"].ToString().Equals("0") ? false : true

                            };

                            // The same DefaultView is reused for every spot, and resetting
                            // RowFilter narrows it to this spot's exception rows.
                            dvTimeBoundary.RowFilter = "SpotID=" + one.SpotID;
                            dvTimeBoundary.Sort = "Orders";
                            // Each spot takes at most 15 exceptions, the lowest by Orders. For
                            // example, a spot with 20 rows keeps only its first 15.
                            for (int i = 0; i < dvTimeBoundary.Count && i < 15; i++)
                            {
                                CException ce = new CException()
                                {
                                    ExceptionID = int.Parse(dvTimeBoundary[i]["RouteExceptionID"].ToString())
                                };

                                one.Items.Add(ce);
                            }

                            this.upSpots.Add(one);
                        }
                    }
                }
            }
           
        }

 

        private void btnAddDevice_Click(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            RefreshDevice();
        }

        /// <summary>
        /// 清空移动备份器里数据
        /// </summary>
        private void btnClearDevice_Click(object sender, EventArgs e)
        {
            // Sends the device clear command for the current _DeviceID.
            byte[] writedata = xdd.ClearData(this._DeviceID);
            tLoop.IsEnabled = true;
            vdevice.Write(writedata);
        }
        /// <summary>
        /// 选择或拉出其他菜单
        /// </summary>
        private void tabControl1_SelectedTabChanged(object sender, TabStripTabChangedEventArgs e)
        {

        }
 


        /// <summary>
        /// 从手持设备获取巡更指纹列表
        /// </summary>
        private void btnGetFingerFromDevice_Click(object sender, EventArgs e)
        {
            // Both the list and the list box are emptied before the request is sent, so an earlier
            // result is not shown again.
            FingerList.Clear();
            this.lstFingersFromDevice.Items.Clear();

            byte[] writedata = xdd.GetFingerprintList(this._DeviceID);
            tLoop.IsEnabled = true;
            vdevice.Write(writedata);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            DataTable dt = new DataTable(); 
            dt.Columns.Add("Index");
            dt.Columns.Add("CardID");
            dt.Columns.Add("Name");
            dt.Columns.Add("Time");
            dt.Columns.Add("User");
            dt.Columns.Add("DeviceID");
            for (int i = 
                0; i < 10000; i++)
            {
                // Adds generated rows: Index runs from 1 to 10000, CardID is i*1000 (so 0, 1000,
                // 2000 and so on), and Time is the current time plus i minutes.
                dt.Rows.Add(i + 1, i*1000, "Spot " + i, DateTime.Now.AddMinutes(i).ToString(), "Admin", 128);
      
            }

            this.dataGridViewX1.DataSource = dt;
        }

        protected override void Dispose(bool disposing)
        {
            // The designer components are released only on an explicit dispose, not from a
            // finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
