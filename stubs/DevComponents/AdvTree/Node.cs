// Stands in for the DevComponents AdvTree suite: nodes, cells, columns and their collections.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevComponents.DotNetBar;

namespace DevComponents.AdvTree
{
    public class Node
    {
        internal NodeCollection Owner;
        bool expanded;
        int imageIndex = -1;
        /// <summary>
        /// Only the default (null) is held here; in the suite a node's Style sets how it is drawn,
        /// while this stub just stores it and calls Changed.
        /// </summary>
        ElementStyle style;

        public Node()
        {
            Nodes = new NodeCollection(null, this);
            Cells = new CellCollection(this);
            Cells.Add(new Cell());
            NodesColumns = new ColumnHeaderCollection(() => TreeControl);
        }

        public NodeCollection Nodes { get; }
        // Cells[0] is the node's own cell: its text and check box.
        public CellCollection Cells { get; }
        // Columns shown above this node's children.
        public ColumnHeaderCollection NodesColumns { get; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public string Text { get { return Cells[0].Text; } set { Cells[0].Text = value; } }
        public bool Checked { get { return Cells[0].Checked; } set { Cells[0].Checked = value; } }
        public bool CheckBoxVisible { get { return Cells[0].CheckBoxVisible; } set { Cells[0].CheckBoxVisible = value; } }
        public eCellPartAlignment CheckBoxAlignment { get; set; }
        public int ImageIndex { get { return imageIndex; } set { imageIndex = value; Changed(); } }
        public ElementStyle Style { get { return style; } set { style = value; Changed(); } }
        public Node Parent { get { return Owner == null ? null : Owner.ParentNode; } }
        public AdvTree TreeControl { get { return Owner == null ? null : Owner.Tree ?? Owner.ParentNode.TreeControl; } }
        public int Index { get { return Owner == null ? -1 : Owner.IndexOf(this); } }
        public bool IsSelected { get { AdvTree t = TreeControl; return t != null && t.SelectedNode == this; } }

        public bool Expanded
        {
            get { return expanded; }
            set { if (expanded != value) { expanded = value; Changed(); } }
        }

        public void Expand() { Expanded = true; }

        public string FullPath
        {
            get
            {
                AdvTree t = TreeControl;
                string sep = t == null ? "\\" : t.PathSeparator;
                return Parent == null ? Text : Parent.FullPath + sep + Text;
            }
        }

        public void Remove() { if (Owner != null) Owner.Remove(this); }

        public void EnsureVisible()
        {
            for (Node p = Parent; p != null; p = p.Parent) p.Expanded = true;
            AdvTree t = TreeControl;
            if (t != null) t.ScrollIntoView(this);
        }

        // Opens the inline editor on the node's own cell.
        public void BeginEdit()
        {
            AdvTree t = TreeControl;
            if (t != null) t.BeginCellEdit(Cells[0]);
        }

        internal int Level { get { return Parent == null ? 0 : Parent.Level + 1; } }

        internal bool IsWithin(Node ancestor)
        {
            for (Node n = this; n != null; n = n.Parent) if (n == ancestor) return true;
            return false;
        }

        internal void Changed()
        {
            AdvTree t = TreeControl;
            if (t != null) t.Changed();
        }
    }

    public class NodeCollection
    {
        readonly List<Node> list = new List<Node>();
        internal readonly AdvTree Tree;
        internal readonly Node ParentNode;

        internal NodeCollection(AdvTree tree, Node parent) { Tree = tree; ParentNode = parent; }

        AdvTree TreeControl { get { return Tree ?? ParentNode.TreeControl; } }
        public int Count { get { return list.Count; } }
        public Node this[int index] { get { return list[index]; } }
        public List<Node>.Enumerator GetEnumerator() { return list.GetEnumerator(); }
        internal int IndexOf(Node node) { return list.IndexOf(node); }

        public void Add(Node node)
        {
            if (node.Owner != null) node.Owner.Remove(node);
            node.Owner = this;
            list.Add(node);
            if (TreeControl != null) TreeControl.Changed();
        }

        public void AddRange(Node[] nodes) { foreach (Node n in nodes) Add(n); }

        internal void Remove(Node node) { Detach(new List<Node> { node }); }

        public void Clear() { Detach(new List<Node>(list)); }

        // Takes nodes out; a selection inside them is cleared afterwards, raising the select events.
        void Detach(List<Node> nodes)
        {
            AdvTree t = TreeControl;
            bool lost = t != null && nodes.Exists(n => t.SelectedNode != null && t.SelectedNode.IsWithin(n));
            if (t != null) t.EndCellEditWithin(nodes);
            foreach (Node n in nodes) { list.Remove(n); n.Owner = null; }
            if (t == null) return;
            t.Changed();
            if (lost) t.SetSelected(null, false);
        }
    }

    public class Cell
    {
        string text = "";
        bool isChecked, checkBoxVisible, enabled = true;
        internal Rectangle Box;

        public Cell() { Images = new CellImages(this); }
        public Cell(string text) : this() { this.text = text; }

        public Node Parent { get; internal set; }
        public object Tag { get; set; }
        public eCellEditorType EditorType { get; set; }
        public CellImages Images { get; }
        public string Text { get { return text; } set { text = value; Changed(); } }
        public bool Checked { get { return isChecked; } set { isChecked = value; Changed(); } }
        public bool CheckBoxVisible { get { return checkBoxVisible; } set { checkBoxVisible = value; Changed(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; Changed(); } }

        // The cell's area in the tree's client coordinates (empty while not shown).
        public Rectangle Bounds
        {
            get
            {
                AdvTree t = Parent == null ? null : Parent.TreeControl;
                return t == null ? Rectangle.Empty : t.GetCellBounds(this);
            }
        }

        internal void Changed() { if (Parent != null) Parent.Changed(); }
    }

    public class CellImages
    {
        readonly Cell cell;
        int imageIndex = -1;
        internal CellImages(Cell cell) { this.cell = cell; }
        public int ImageIndex { get { return imageIndex; } set { imageIndex = value; cell.Changed(); } }
    }

    public class CellCollection
    {
        readonly List<Cell> list = new List<Cell>();
        readonly Node node;
        internal CellCollection(Node node) { this.node = node; }
        public int Count { get { return list.Count; } }
        public Cell this[int index] { get { return list[index]; } }
        public void Add(Cell cell) { cell.Parent = node; list.Add(cell); node.Changed(); }
    }

    public class ColumnHeader
    {
        internal readonly string Text;
        bool visible = true;
        internal Func<AdvTree> Tree;
        public ColumnHeader(string text) { Text = text; }
        public ColumnWidth Width { get; } = new ColumnWidth();
        public bool Visible
        {
            get { return visible; }
            set { visible = value; AdvTree t = Tree == null ? null : Tree(); if (t != null) t.Changed(); }
        }
    }

    public class ColumnWidth
    {
        // 0 leaves the column at its default width.
        public int Absolute { get; set; }
    }

    public class ColumnHeaderCollection
    {
        internal readonly List<ColumnHeader> Items = new List<ColumnHeader>();
        readonly Func<AdvTree> tree;
        internal ColumnHeaderCollection(Func<AdvTree> tree) { this.tree = tree; }

        public void Add(ColumnHeader column)
        {
            column.Tree = tree;
            Items.Add(column);
            AdvTree t = tree();
            if (t != null) t.Changed();
        }
    }

    public class NodeConnector
    {
        public eNodeConnectorType ConnectorType { get; set; }
        public Color LineColor { get; set; } = SystemColors.ControlDark;
    }

    public class ElementStyleCollection
    {
        readonly List<ElementStyle> list = new List<ElementStyle>();
        public void Add(ElementStyle style) { list.Add(style); }
    }

    /// <summary>
    /// These enums have only the members listed, fewer than the suite's enums of the same names.
    /// </summary>
    public enum eCellEditorType { Default }
    public enum eTreeAction { Code }
    public enum eCellPartAlignment { NearCenter }
    public enum eExpandButtonType { Rectangle }
    public enum eNodeConnectorType { Line, Curve }
}
