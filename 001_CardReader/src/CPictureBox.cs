/*
 * A PictureBox that holds a flat, transparent 20 by 20 check box, checked at creation, near its
 * lower-right corner. The box is placed again on every resize, and its state is exposed as Checked
 * and passed on as a CheckedChanged event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CardReader
{
    public class CPictureBox : PictureBox
    {
        #region

       
        private CheckBox ck = new CheckBox();

        public CPictureBox()
        {
            ck.FlatStyle = FlatStyle.Flat;

            this.Controls.Add(ck);
            ck.Checked = true;
            ck.BackColor = Color.Transparent;
            ck.Width = 20;
            ck.Height = 20;
            // Keeps the box's left edge 45 pixels in from the right edge, 25 plus its own width; a
            // width of 100 gives Left 55.
            ck.Left = this.Width - ck.Width - 25;
            ck.Top = this.Height - ck.Height + 5;

            // Without this handler the check box would stay at the coordinates computed from the
            // size at construction.
            this.Resize += new EventHandler(CPictureBox_Resize);
            ck.CheckedChanged += new EventHandler(ck_CheckedChanged);
        }

        private void ck_CheckedChanged(object sender, EventArgs e)
        {
            virCheckedChanged(e);
        }

        public bool Checked
        {
            get
            {
                return ck.Checked;
            }

            set
            {
                ck.Checked = value;
            }
        }

        private void CPictureBox_Resize(object sender, EventArgs e)
        {
            ck.Left = this.Width - ck.Width - 25;
            ck.Top = this.Height - ck.Height + 5;
        }

        public delegate void CheckedChangedEventHandler(object sender, System.EventArgs e);

        public event CheckedChangedEventHandler CheckedChanged;

        protected virtual void virCheckedChanged(System.EventArgs e)
        {
            // The null check covers the case of no subscribers; the sender is the picture box, not
            // the inner check box.
            if(CheckedChanged != null) CheckedChanged(this, e);
        }
        #endregion
    }
}
