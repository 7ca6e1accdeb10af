// Stands in for the DevComponents DotNetBar suite: the form, button, label and input controls on their WinForms bases.
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PushButtonState = System.Windows.Forms.VisualStyles.PushButtonState;

namespace DevComponents.DotNetBar
{
    public class Office2007Form : Form
    {
        // Under Mono the finalizer of a form nobody disposed (a dialog, a message box) runs Dispose(false), which clears
        // its owner and lays out the owner's controls with fonts already freed, ending the process: only Dispose()/using
        // disposes here, and a closing dialog lets go of the message boxes it owned while its fonts are still there.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (Form owned in OwnedForms)
            {
                owned.Owner = null;
            }
            base.OnFormClosed(e);
        }
    }

    /// <summary>The suite's text markup (&lt;b&gt;, &lt;font color=..&gt;, &lt;a&gt;): shown as plain text in the font colour it names.</summary>
    internal static class Markup
    {
        internal static bool Has(string s) { return s != null && s.IndexOf('<') >= 0; }

        internal static string Strip(string s) { return s == null ? null : Regex.Replace(s, "<[^>]*>", ""); }

        internal static Color ColorOf(string s, Color fallback)
        {
            Match m = Regex.Match(s ?? "", "<font color=['\"]?(#[0-9a-fA-F]{6})");
            return m.Success ? ColorTranslator.FromHtml(m.Groups[1].Value) : fallback;
        }
    }

    internal static class Tips
    {
        static ToolTip tip;

        internal static void Set(Control c, string text)
        {
            if (tip == null) tip = new ToolTip();
            tip.SetToolTip(c, text);
        }
    }

    public class ButtonX : Button
    {
        string tooltip;
        eImagePosition imagePosition;

        public eButtonColor ColorTable { get; set; }

        public eImagePosition ImagePosition
        {
            get { return imagePosition; }
            set
            {
                imagePosition = value;
                TextImageRelation = value == eImagePosition.Top ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            }
        }

        public string Tooltip
        {
            get { return tooltip; }
            set { tooltip = value; Tips.Set(this, value); }
        }

        /// <summary>
        /// With markup in Text, the button is drawn with the tags stripped and without its image,
        /// while the suite renders the markup itself.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!Markup.Has(Text)) { base.OnPaint(e); return; }
            ButtonRenderer.DrawButton(e.Graphics, ClientRectangle, Markup.Strip(Text), Font, Focused,
                Enabled ? PushButtonState.Normal : PushButtonState.Disabled);
        }
    }

    public class LabelX : Label
    {
        StringAlignment textAlignment;

        /// <summary>
        /// LabelX's code here does not read this; text with markup is always word-broken, whatever
        /// the setting.
        /// </summary>
        public bool WordWrap { get; set; }

        public StringAlignment TextAlignment
        {
            get { return textAlignment; }
            set
            {
                textAlignment = value;
                TextAlign = value == StringAlignment.Center ? ContentAlignment.MiddleCenter
                    : value == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!Markup.Has(Text)) { base.OnPaint(e); return; }
            TextFormatFlags align = textAlignment == StringAlignment.Center ? TextFormatFlags.HorizontalCenter
                : textAlignment == StringAlignment.Far ? TextFormatFlags.Right : TextFormatFlags.Left;
            TextRenderer.DrawText(e.Graphics, Markup.Strip(Text), Font, ClientRectangle, Markup.ColorOf(Text, ForeColor),
                align | TextFormatFlags.WordBreak);
        }
    }

    public class SuperTooltipInfo
    {
        public string HeaderText { get; set; }
        public string BodyText { get; set; }
    }

    /// <summary>
    /// The suite shows a styled popup with a separate header and body; this stub joins them into
    /// one trimmed line pair on a plain shared ToolTip.
    /// </summary>
    public class SuperTooltip : System.ComponentModel.Component
    {
        public void SetSuperTooltip(Control control, SuperTooltipInfo info)
        {
            Tips.Set(control, info == null ? null : (info.HeaderText + Environment.NewLine + info.BodyText).Trim());
        }
    }

    public interface ISuperTooltipInfoProvider
    {
        Rectangle ComponentRectangle { get; }
        event EventHandler DisplayTooltip;
        event EventHandler HideTooltip;
    }
}

namespace DevComponents.DotNetBar.Controls
{
    public class CheckBoxX : CheckBox
    {
        eCheckBoxStyle style;

        public string CheckValue { get; set; }
        public bool FocusCuesEnabled { get; set; }
        public Color TextColor { get { return ForeColor; } set { ForeColor = value; } }

        // A radio-style box is checked by a click, never unchecked by one, and unchecks its radio-style siblings.
        public eCheckBoxStyle CheckBoxStyle
        {
            get { return style; }
            set { style = value; AutoCheck = value != eCheckBoxStyle.RadioButton; Invalidate(); }
        }

        // Raised when the user toggles the box (not when code sets Checked).
        public event EventHandler CheckValueChanged;

        protected override void OnClick(EventArgs e)
        {
            bool was = Checked;
            if (style == eCheckBoxStyle.RadioButton && !Checked) Checked = true;
            base.OnClick(e);
            if (Checked != was && CheckValueChanged != null) CheckValueChanged(this, EventArgs.Empty);
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (style == eCheckBoxStyle.RadioButton && Checked && Parent != null)
                foreach (Control c in Parent.Controls)
                {
                    CheckBoxX other = c as CheckBoxX;
                    if (other != null && other != this && other.style == eCheckBoxStyle.RadioButton) other.Checked = false;
                }
            base.OnCheckedChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (style != eCheckBoxStyle.RadioButton) { base.OnPaint(e); return; }
            e.Graphics.Clear(BackColor);
            Rectangle box = new Rectangle(1, (Height - 13) / 2, 13, 13);
            ControlPaint.DrawRadioButton(e.Graphics, box, Checked ? ButtonState.Checked : ButtonState.Normal);
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(18, 0, Width - 18, Height),
                Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }

    /// <summary>Draws its items itself when the designer sets an owner-draw mode.</summary>
    public class ComboBoxEx : ComboBox
    {
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }

    public class TextBoxX : TextBox
    {
        public ElementStyle Border { get; } = new ElementStyle();
    }

    /// <summary>
    /// Empty: this gives plain WinForms behaviour, without the suite's own styling.
    /// </summary>
    public class DataGridViewX : DataGridView
    {
    }

    /// <summary>Draws items, sub-items and headers the standard way when OwnerDraw is set.</summary>
    public class ListViewEx : ListView
    {
        public ElementStyle Border { get; } = new ElementStyle();

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e) { e.DrawDefault = true; base.OnDrawColumnHeader(e); }
        protected override void OnDrawItem(DrawListViewItemEventArgs e) { e.DrawDefault = true; base.OnDrawItem(e); }
        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e) { e.DrawDefault = true; base.OnDrawSubItem(e); }

        bool restacking;

        // Mono stacks a control put on the list (an in-place editor) under the items when it is shown; added again
        // then, it shows over them, as on the suite's list.
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            Control c = e.Control;
            if (restacking) return;
            c.VisibleChanged += delegate
            {
                if (!c.Visible || restacking || c.Parent != this) return;
                restacking = true;
                Controls.Remove(c);
                Controls.Add(c);
                restacking = false;
            };
        }
    }

    public class ProgressBarX : ProgressBar
    {
    }

    public class InputButtonSettings
    {
        bool visible;
        internal Action Changed;

        public int DisplayPosition { get; set; }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; if (Changed != null) Changed(); }
        }
    }

    /// <summary>A text box whose drop-down button shows DropDownControl under it, on the form, until CloseDropDown.</summary>
    public class TextBoxDropDown : Control
    {
        readonly TextBox box = new TextBox { Dock = DockStyle.Fill };
        readonly Button drop = new Button { Dock = DockStyle.Right, Width = 18, Text = "v", Visible = false };

        public TextBoxDropDown()
        {
            ButtonDropDown = new InputButtonSettings();
            ButtonDropDown.Changed = () => drop.Visible = ButtonDropDown.Visible;
            Controls.Add(box);
            Controls.Add(drop);
            box.TextChanged += (s, e) => OnTextChanged(e);
            drop.Click += (s, e) =>
            {
                if (DropDownControl != null && DropDownControl.Visible) CloseDropDown(); else ShowDropDown();
            };
        }

        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public InputButtonSettings ButtonDropDown { get; private set; }
        public Control DropDownControl { get; set; }
        public AutoCompleteSource AutoCompleteSource { get { return box.AutoCompleteSource; } set { box.AutoCompleteSource = value; } }
        public override string Text { get { return box.Text; } set { box.Text = value; } }

        public void ShowDropDown()
        {
            Form f = FindForm();
            Control c = DropDownControl;
            if (f == null || c == null) return;
            Point p = f.PointToClient(PointToScreen(new Point(0, Height)));
            // The drop-down becomes a child of the form rather than a free popup, so it is kept
            // inside the form's client area: with a client width of 300, a drop-down 120 wide and
            // a text box whose bottom-left lies at X 250, X becomes min(250, 300 - 120) = 180.
            p.X = Math.Max(0, Math.Min(p.X, f.ClientSize.Width - c.Width));
            p.Y = Math.Max(0, Math.Min(p.Y, f.ClientSize.Height - c.Height));
            c.Parent = f;
            c.Location = p;
            c.Visible = true;
            c.BringToFront();
        }

        public event EventHandler PopupClose;

        public void CloseDropDown()
        {
            if (DropDownControl == null || !DropDownControl.Visible) return;
            DropDownControl.Visible = false;
            if (PopupClose != null) PopupClose(this, EventArgs.Empty);
        }
    }
}
