/*
 * Combo box that catches the Windows paste message and raises OnPaste before the paste happens. A
 * handler can inspect the message data and cancel the paste through PasteEventArgs.
 */
using System;
using System.Security.Permissions;
using S = System;  
using Systemds = System.Data.SqlClient;  
using DevComponents.DotNetBar.Controls;
using System.Windows.Forms;

namespace CardReader
{
    public class pComboBox : ComboBoxEx
    {
        public delegate void PasteEventHandler(object sender, PasteEventArgs e);
        public event PasteEventHandler OnPaste;
        protected virtual void virOnPaste(PasteEventArgs e)
        {
            // With no handler attached, CancelPaste stays false and the paste goes ahead normally.
            if (e != null && OnPaste != null)
                OnPaste(this, e);
        }
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == (0x300 + 2))           //Paste message = 770
            {
                PasteEventArgs ea = new PasteEventArgs();
                // The message's LParam is marshalled as a string and passed to handlers as an
                // object.
                ea.Message = m.GetLParam(typeof(string));
                virOnPaste(ea);
                // Paste messages reach base.WndProc only when no handler set CancelPaste.
                // The result is 1 when a handler set CancelPaste.
                m.Result = (IntPtr)Convert.ToInt32(ea.CancelPaste);
                if (!ea.CancelPaste)
                    base.WndProc(ref m);
            }
            else
                base.WndProc(ref m);
        }
    }

    public class PasteEventArgs : EventArgs
    {
        public bool CancelPaste;
        public object Message;
    }
}
