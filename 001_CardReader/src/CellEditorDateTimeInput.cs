using System;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DevComponents.AdvTree;
using DevComponents.DotNetBar;
using DevComponents.Editors.DateTimeAdv;
using DevComponents.Editors;
using S = System;

namespace CardReader
{
    /// <summary>
    /// Date editor for AdvTree cells. Values pass in and out as short date strings in the current
    /// culture.
    /// </summary>
    class CellEditorDateTimeInput : DateTimeInput, ICellEditControl
    {
        #region ICellEditControl
        /// <summary>
        /// Gets or sets value being edited. You must convert value from this function to appropriate value for your control.
        /// </summary>
        public object CurrentValue
        {
            get
            {
                // The time of day is dropped, so a value read back and set again becomes midnight.
                return this.Value.ToShortDateString();
            }
            set
            {
                // Throws if the value is not a string, or if the text cannot be parsed as a date
                // in the current culture.
                this.Value = S.DateTime.Parse((string)value);
            }
        }
        public bool EditWordWrap { get; set; }
        /// <summary>
        /// Notifies user interface that cell editing has been canceled by the user editor. Cell editor implementation must raise this event when user cancels editing by pressing Escape.
        /// </summary>
        public event EventHandler CancelEdit;
        /// <summary>
        /// Notifies user interface that cell editing has been completed. This event must be raised when editing has completed.
        /// With keyboard editing this is usually achieved by pressing Enter key.
        /// </summary>
        public event EventHandler EditComplete;
        #endregion
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The base control handles the key before the tree is told that editing ended.
            base.OnKeyDown(e);
            // KeyCode excludes modifier keys, so Enter raises EditComplete whatever modifiers are
            // held.
            if (e.KeyCode == Keys.Return || (e.KeyCode==Keys.Return&&e.Modifiers==Keys.Control))
            {
                if (EditComplete != null)
                    EditComplete(this, new EventArgs());
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // Escape raises CancelEdit; nothing is raised when there are no subscribers.
                if (CancelEdit != null)
                    CancelEdit(this, new EventArgs());
            }
        }

        #region ICellEditControl Members
        /// <summary>
        /// Invoked when editing begins. If your control needs to paint itself or perform any changes before displayed and ready for editing this is the place to perform actions.
        /// </summary>
        public void BeginEdit()
        {

        }

        /// <summary>
        /// Invoked when editing ends. if editing has ended and you need to perform any actions on the control before you lose focus you can do so here.
        /// </summary>
        public void EndEdit()
        {

        }
        #endregion
    }
}
