// Stands in for the DevComponents DotNetBar suite: bar items and the bars that host them (shown as ToolStrip items).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>An item shown through a ToolStripItem; its text may hold markup tags, which are not displayed.</summary>
    public class BaseItem : Component
    {
        internal readonly ToolStripItem Tool;
        internal SubItemsCollection Container;
        string text;
        string tooltip;
        bool beginGroup;

        protected BaseItem() : this(new ToolStripLabel()) { }

        internal BaseItem(ToolStripItem tool)
        {
            Tool = tool;
            Tool.Click += (s, e) => OnClick(e);
        }

        public event EventHandler Click;

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null) Click(this, e);
        }

        public string Name { get { return Tool.Name; } set { Tool.Name = value; } }
        public bool Enabled { get { return Tool.Enabled; } set { Tool.Enabled = value; } }
        public bool Visible { get { return Tool.Available; } set { Tool.Available = value; } }
        public string Tooltip { get { return tooltip; } set { tooltip = value; Tool.ToolTipText = value; } }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                Tool.Text = Markup.Strip(value);
                ToolStripLabel label = Tool as ToolStripLabel;
                if (label != null) label.IsLink = value != null && value.Contains("<a");
            }
        }

        public bool BeginGroup
        {
            get { return beginGroup; }
            set { beginGroup = value; if (Container != null) Container.Sync(); }
        }

        public void Refresh()
        {
            Tool.Invalidate();
        }
    }

    /// <summary>Items of a bar or of a parent item, mirrored into the ToolStrip items that show them.</summary>
    public class SubItemsCollection : Collection<BaseItem>
    {
        readonly ToolStripItemCollection shown;

        internal SubItemsCollection(ToolStripItemCollection shown) { this.shown = shown; }

        public void AddRange(BaseItem[] items)
        {
            foreach (BaseItem i in items) Add(i);
        }

        protected override void InsertItem(int index, BaseItem item)
        {
            base.InsertItem(index, item);
            item.Container = this;
            Sync();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Container = null;
            base.RemoveItem(index);
            Sync();
        }

        protected override void ClearItems()
        {
            foreach (BaseItem i in this) i.Container = null;
            base.ClearItems();
            Sync();
        }

        internal void Sync()
        {
            shown.Clear();
            foreach (BaseItem i in this)
            {
                if (i.BeginGroup && shown.Count > 0) shown.Add(new ToolStripSeparator());
                shown.Add(i.Tool);
            }
        }
    }

    public class ButtonItem : BaseItem
    {
        public ButtonItem() : base(new ToolStripMenuItem())
        {
            SubItems = new SubItemsCollection(((ToolStripMenuItem)Tool).DropDownItems);
        }

        public SubItemsCollection SubItems { get; private set; }
        public bool AutoExpandOnClick { get; set; }
        public eButtonStyle ButtonStyle { get; set; }
        /// <summary>
        /// Stored only: ButtonItem does not pass it to its ToolStripMenuItem, unlike the suite,
        /// where it picks an image from the image list.
        /// </summary>
        public int ImageIndex { get; set; }
        public int ImagePaddingHorizontal { get; set; }
        public int SubItemsExpandWidth { get; set; }
    }

    /// <summary>
    /// Carries no data here; the suite's arguments give the clicked link's name and href.
    /// </summary>
    public class MarkupLinkClickEventArgs : EventArgs
    {
    }

    public delegate void MarkupLinkClickEventHandler(object sender, MarkupLinkClickEventArgs e);

    /// <summary>A text item; text with a link tag is shown as a link whose click raises MarkupLinkClick.</summary>
    public class LabelItem : BaseItem
    {
        public LabelItem() : base(new ToolStripLabel()) { }

        public event MarkupLinkClickEventHandler MarkupLinkClick;
        public eItemAlignment ItemAlignment { get; set; }
        public StringAlignment TextAlignment { get; set; }
        public Image Image { get { return Tool.Image; } set { Tool.Image = value; } }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (((ToolStripLabel)Tool).IsLink && MarkupLinkClick != null) MarkupLinkClick(this, new MarkupLinkClickEventArgs());
        }
    }

    public class TextBoxItem : BaseItem
    {
        public TextBoxItem() : base(new ToolStripTextBox()) { }

        public Color WatermarkColor { get; set; }
    }

    /// <summary>
    /// Empty here, so it shows as the bare ToolStripLabel from BaseItem's protected constructor,
    /// while the suite's item hosts a docked control.
    /// </summary>
    public class DockContainerItem : BaseItem
    {
    }

    /// <summary>
    /// Empty here, so it shows as a bare ToolStripLabel, while the suite's container lays out
    /// gallery items.
    /// </summary>
    public class GalleryContainer : BaseItem
    {
    }

    /// <summary>A bar of items laid out on a ToolStrip filling the control.</summary>
    public class RibbonBar : Control
    {
        readonly ToolStrip strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden };

        public RibbonBar()
        {
            Items = new SubItemsCollection(strip.Items);
            Controls.Add(strip);
        }

        public SubItemsCollection Items { get; private set; }
        public bool AutoOverflowEnabled { get { return strip.CanOverflow; } set { strip.CanOverflow = value; } }
        public eDotNetBarStyle Style { get; set; }
        public bool TitleVisible { get; set; }

        public void RecalcLayout()
        {
            Items.Sync();
            strip.PerformLayout();
        }
    }

    public class ItemPanel : Control
    {
        readonly ToolStrip strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden };
        eOrientation orientation;

        public ItemPanel()
        {
            Items = new SubItemsCollection(strip.Items);
            Controls.Add(strip);
        }

        public SubItemsCollection Items { get; private set; }
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();

        public eOrientation LayoutOrientation
        {
            get { return orientation; }
            set
            {
                orientation = value;
                strip.LayoutStyle = value == eOrientation.Vertical ? ToolStripLayoutStyle.VerticalStackWithOverflow : ToolStripLayoutStyle.HorizontalStackWithOverflow;
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (!BackgroundStyle.BackColor.IsEmpty) strip.BackColor = BackgroundStyle.BackColor;
        }
    }

    /// <summary>Holds popup menus (items with sub-items); like the bar it stands for, it is not shown itself.</summary>
    public class ContextMenuBar : Control, ISupportInitialize
    {
        readonly MenuStrip strip = new MenuStrip { Dock = DockStyle.Fill };

        public ContextMenuBar()
        {
            Items = new SubItemsCollection(strip.Items);
            Controls.Add(strip);
            Visible = false;
        }

        public SubItemsCollection Items { get; private set; }
        public eDockSide DockSide { get; set; }
        public bool Stretch { get; set; }
        public eDotNetBarStyle Style { get; set; }

        /// <summary>
        /// Both do nothing in this stub.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }
}
