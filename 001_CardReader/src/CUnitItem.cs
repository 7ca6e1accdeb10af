/*
 * Pairs a display text with a string ID so one object can sit in a list control. ToString returns
 * only the text, so the control shows the text while the ID stays with the item.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using CrystalDecisions.Shared;
using System.Net.Sockets;
using S = System;
using Systemds = System.Data.SqlClient;
using CrystalDecisions.CrystalReports.Engine;
using Sys = System.IO;
using Sys3 = System.Collections;
using Sys5 = System.Threading;
using Sys7 = System.IO.Ports;
using Sys8 = System.Media;
using Sys10 = System.Timers;
using Sys11 = System.Windows.Forms;
using Sys16 = System.Net.Mail;
using Sys17 = System.Text;
namespace CardReader
{
    class CUnitItem
    {
        private string m_Text = "";
        private string m_ID = "0";
        /// <summary>
        /// Text comes first and ID second, and both are stored exactly as given, replacing the
        /// field defaults.
        /// </summary>
        public CUnitItem(string Text, string ID)
        {
            m_ID = ID;
            m_Text = Text;
        }
        public override string ToString()
        {
            return m_Text;
        }
        public string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
        public string ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
    }
}
