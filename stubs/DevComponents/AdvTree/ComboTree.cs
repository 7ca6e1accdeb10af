// Stands in for the DevComponents AdvTree suite: ComboTree, a box that picks a node from a drop-down AdvTree.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.AdvTree;

namespace DevComponents.DotNetBar.Controls
{
    public class ComboTree : Control
    {
        /// <summary>
        /// The suite draws its own Office-styled caption and frame on this form; this stub keeps
        /// the standard Windows frame.
        /// </summary>
        readonly TextBox box = new TextBox { Dock = DockStyle.Fill, ReadOnly = true, BackColor = SystemColors.Window };
        readonly Button drop = new Button { Dock = DockStyle.Right, Width = 18, Text = "v", Visible = false };
        readonly Panel popup = new Panel { BorderStyle = BorderStyle.FixedSingle, Visible = false };

        public ComboTree()
        {
            AdvTree = new AdvTree.AdvTree { Dock = DockStyle.Fill, InPopup = true };
            popup.Controls.Add(AdvTree);
            ButtonDropDown.Changed = () => drop.Visible = ButtonDropDown.Visible;
            Controls.Add(box);
            Controls.Add(drop);
            Height = box.PreferredHeight;
            drop.Click += (s, e) => Toggle();
            box.Click += (s, e) => Toggle();
            box.TextChanged += (s, e) => OnTextChanged(e);
            AdvTree.SelectedIndexChanged += (s, e) =>
            {
                Text = SelectedNode == null ? "" : SelectedNode.Text;
                if (SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
            };
            AdvTree.NodeClick += (s, e) => CloseDropDown();
        }

        public AdvTree.AdvTree AdvTree { get; }
        public NodeCollection Nodes { get { return AdvTree.Nodes; } }
        public Node SelectedNode { get { return AdvTree.SelectedNode; } set { AdvTree.SelectedNode = value; } }
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public InputButtonSettings ButtonDropDown { get; } = new InputButtonSettings();
        public ImageList ImageList { get { return AdvTree.ImageList; } set { AdvTree.ImageList = value; } }
        public int DropDownWidth { get; set; }
        public int DropDownHeight { get; set; }
        public bool IsPopupOpen { get { return popup.Visible; } }
        public override string Text { get { return box.Text; } set { box.Text = value; } }

        public event CancelEventHandler ButtonDropDownClick;
        public event EventHandler PopupOpen, SelectedIndexChanged;

        // -1 clears the selection.
        public int SelectedIndex
        {
            get { return AdvTree.SelectedIndex; }
            set { SelectedNode = value < 0 ? null : AdvTree.ShownNodes()[value]; }
        }

        void Toggle()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (ButtonDropDownClick != null) ButtonDropDownClick(this, e);
            if (e.Cancel) return;
            if (IsPopupOpen) CloseDropDown(); else ShowDropDown();
        }

        // The tree opens under the box, on the form, over the other controls.
        void ShowDropDown()
        {
            Form f = FindForm();
            if (f == null) return;
            Size size = new Size(DropDownWidth > 0 ? DropDownWidth : Width, DropDownHeight > 0 ? DropDownHeight : 200);
            Point p = f.PointToClient(PointToScreen(new Point(0, Height)));
            // The suite opens the tree in its own popup window, which can extend past the form.
            // This stub clamps the panel inside the form's client area and opens nothing when
            // there is no form.
            p.X = Math.Max(0, Math.Min(p.X, f.ClientSize.Width - size.Width));
            p.Y = Math.Max(0, Math.Min(p.Y, f.ClientSize.Height - size.Height));
            popup.Parent = f;
            popup.Bounds = new Rectangle(p, size);
            popup.Visible = true;
            popup.BringToFront();
            if (PopupOpen != null) PopupOpen(this, EventArgs.Empty);
        }

        public void CloseDropDown() { popup.Visible = false; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) popup.Dispose();
            base.Dispose(disposing);
        }
    }
}
