// Stands in for the DevComponents AdvTree suite: event arguments, handlers and the cell editor contract.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevComponents.AdvTree
{
    public class TreeNodeMouseEventArgs : MouseEventArgs
    {
        public TreeNodeMouseEventArgs(Node node, MouseButtons button, int clicks, int x, int y, int delta)
            : base(button, clicks, x, y, delta) { Node = node; }
        public Node Node { get; }
    }

    public class AdvTreeNodeEventArgs : EventArgs
    {
        public AdvTreeNodeEventArgs(Node node) { Node = node; }
        public Node Node { get; }
    }

    public class AdvTreeNodeCancelEventArgs : CancelEventArgs
    {
        public AdvTreeNodeCancelEventArgs(Node node) { Node = node; }
        public Node Node { get; }
    }

    public class AdvTreeCellEventArgs : EventArgs
    {
        public AdvTreeCellEventArgs(Cell cell) { Cell = cell; }
        public Cell Cell { get; }
    }

    public class CellEditEventArgs : EventArgs
    {
        public CellEditEventArgs(Cell cell, string newText) { Cell = cell; NewText = newText; }
        public Cell Cell { get; }
        public string NewText { get; }
    }

    public delegate void TreeNodeMouseEventHandler(object sender, TreeNodeMouseEventArgs e);
    public delegate void AdvTreeNodeEventHandler(object sender, AdvTreeNodeEventArgs e);
    public delegate void AdvTreeNodeCancelEventHandler(object sender, AdvTreeNodeCancelEventArgs e);
    public delegate void AdvTreeCellEventHandler(object sender, AdvTreeCellEventArgs e);
    public delegate void CellEditEventHandler(object sender, CellEditEventArgs e);

    // A control that edits a cell in place; the tree shows it over the cell.
    public interface ICellEditControl
    {
        object CurrentValue { get; set; }
        bool EditWordWrap { get; set; }
        event EventHandler CancelEdit;
        event EventHandler EditComplete;
        void BeginEdit();
        void EndEdit();
    }

    // The tree's own editor for cell text: Enter completes, Escape cancels.
    class TextCellEditor : TextBox, ICellEditControl
    {
        public object CurrentValue { get { return Text; } set { Text = Convert.ToString(value); } }
        public bool EditWordWrap { get { return Multiline; } set { Multiline = value; } }
        public event EventHandler CancelEdit;
        public event EventHandler EditComplete;
        public void BeginEdit() { SelectAll(); }
        public void EndEdit() { }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Enter || keyData == Keys.Escape || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter && EditComplete != null) EditComplete(this, EventArgs.Empty);
            else if (e.KeyCode == Keys.Escape && CancelEdit != null) CancelEdit(this, EventArgs.Empty);
        }
    }
}
