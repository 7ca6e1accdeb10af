/*
 * Supports a device communication form: it drives a progress bar, loads the fingerprint users
 * stored for one device into FingerUser, shows message panels, and parses device reply byte
 * arrays. The two parsers share one reply layout, where byte 5 is a status code that is returned
 * negated when nonzero, and big-endian values start at byte 8.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Windows.Forms;
using Comm6091;

namespace CardReader
{
    public partial class Communication6500F : Form
    {
        /// <summary>
        /// 显示进度条。
        /// </summary>
        /// <param name="Value">当前值，若值小于0，则隐藏进度条。</param>
        /// <param name="Max">最大值</param>
        private void ShowProg(int Value, int Max)
        {
            // Any negative value hides the bar and resets it to zero, so the next display starts
            // empty.
            if (Value < 0)
            {
                progressBar1.Visible = false;
                progressBar1.Value = 0;
                return;
            }
            // Maximum is set before Value because ProgressBar rejects a Value above the current
            // Maximum.
            progressBar1.Maximum = Max;
            progressBar1.Value = Value;
            progressBar1.Visible = true;
        }

        /// <summary>
        /// 读取数据库中已有的指纹登记用户。
        /// </summary>
        /// <param name="DeviceID">当前控制器的ID</param>
        private void LoadDeviceFingerUser(UInt32 DeviceID)
        {
            SqlCommand command = new SqlCommand() {Connection = cnn};
            try
            {
                // Clearing first leaves the list holding only this device's rows, sorted by
                // FingerHexID.
                FingerUser.Clear();
                command.CommandText = "SELECT Users.UserName, FingerData.FingerHexID FROM FingerData INNER JOIN Users ON FingerData.UserID = Users.UserID WHERE (FingerData.MeterID = @MeterID)  ORDER BY FingerHexID";
                // The unsigned ID is widened to long so the parameter maps to a signed SQL integer
                // type.
                command.Parameters.AddWithValue("@MeterID", (long)DeviceID);
                using(SqlDataReader dr = command.ExecuteReader())
                    while(dr.Read())
                        FingerUser.Add(new CCard() {CardID = dr["FingerHexID"].ToString(), CardName = dr["UserName"].ToString()});
            }
            finally
            {
                command.Dispose();
            }
        }

        /// <summary>
        /// 显示提示消息
        /// </summary>
        /// <param name="panel">容器</param>
        /// <param name="lable">消息文本容器</param>
        /// <param name="text">提示消息</param>
        private void ShowMsg(Panel panel, Label lable, string text)
        {
            panel.Visible = true;
            lable.Text = text;
        }

        private void ToDeviceType(UInt32 DeviceTypeID)
        {

        }

        private Int64 ToCrashCount(byte[] data)
        {
            Int64 rt = 0;
            if (data == null || data.Length < 16)
            {
                rt = -1;
                return rt;
            }      
            // A nonzero status byte becomes the negated result; status 3 returns -3.
            rt = data[5];
            if (rt != 0)
            {
                rt = -(rt);
            }
            else
            {
                // Bytes 8 to 11 form a big-endian count, so 00 00 01 02 gives 258.
                rt = (data[8] << 24) | (data[9] << 16) | (data[10] << 8) | data[11];
            }
            return rt;
        }

        private Int32 ToCrashRecord(byte[] data, out List<CrashInfo> rt)
        {
            rt = new List<CrashInfo>();
            // A missing or short reply returns 0 with an empty list, the same as zero records.
            if (data == null || data.Length < 18)
            {
                return 0;
            }
            Int32 Data0 = data[5];
            if (Data0 != 0)
            {
                return -(Data0);
            }
            Int32 count = (data[8] << 8) | data[9];


            // Each record takes 4 bytes from offset 10, so a count of 3 needs 22 bytes.
            if (data.Length < count * 4 + 10)
            {
                return -239;
            }

            Int64 crash;
            DateTime begin = new DateTime(2000, 1, 1, 0, 0, 0);
            for (Int32 i = 0; i < count; i++)
            {
                crash = (data[i * 4 + 10] << 24) | (data[i * 4 + 11] << 16) | (data[i * 4 + 12] << 8) | data[i * 4 + 13];
                // Times are seconds after 2000-01-01, so 86400 gives 2000-01-02, and every record
                // is tagged with _DeviceID.
                rt.Add(new CrashInfo() {DeviceID = _DeviceID, CrashTimeInt = crash, CrashTime = begin.AddSeconds(crash)});
            }
            return count;
        }
    }
}
