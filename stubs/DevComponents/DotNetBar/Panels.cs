// Stands in for the DevComponents DotNetBar suite: panels, the expandable panel, the splitter and the tab control.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>Common base of the panels styled by an ElementStyle (GroupPanel, RibbonClientPanel).</summary>
    public class PanelControl : Panel
    {
        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ElementStyle Style { get; } = new ElementStyle();
    }

    public class PanelEx : Panel
    {
        public PanelEx()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public Color CanvasColor { get; set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ItemStyle Style { get; } = new ItemStyle();
        public ItemStyle StyleMouseDown { get; } = new ItemStyle();
        public ItemStyle StyleMouseOver { get; } = new ItemStyle();

        internal static void Fill(Graphics g, Rectangle r, ItemStyle s, Color back)
        {
            if (r.Width <= 0 || r.Height <= 0) return;
            using (LinearGradientBrush b = new LinearGradientBrush(r, s.BackColor1.Or(back), s.BackColor2.Or(s.BackColor1.Or(back)), s.GradientAngle))
                g.FillRectangle(b, r);
            if (s.Border == eBorderType.None) return;
            using (Pen p = new Pen(s.BorderColor.Or(SystemColors.ControlDark)))
            {
                if ((s.BorderSide & eBorderSide.Left) != 0) g.DrawLine(p, r.Left, r.Top, r.Left, r.Bottom - 1);
                if ((s.BorderSide & eBorderSide.Top) != 0) g.DrawLine(p, r.Left, r.Top, r.Right - 1, r.Top);
                if ((s.BorderSide & eBorderSide.Right) != 0) g.DrawLine(p, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
                if ((s.BorderSide & eBorderSide.Bottom) != 0) g.DrawLine(p, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Fill(e.Graphics, ClientRectangle, Style, BackColor);
            Image img = Style.BackgroundImage;
            if (img != null)
                e.Graphics.DrawImage(img, (Width - img.Width) / 2, (Height - img.Height) / 2, img.Width, img.Height);
        }
    }

    public class TabControlPanel : PanelEx
    {
        public TabItem TabItem { get; set; }
    }

    public delegate void ExpandChangeEventHandler(object sender, ExpandedChangeEventArgs e);

    public class ExpandedChangeEventArgs : EventArgs
    {
        internal ExpandedChangeEventArgs(bool newValue) { NewExpandedValue = newValue; }
        public bool NewExpandedValue { get; private set; }
    }

    /// <summary>A panel with a title bar; its button (or the title, with ExpandOnTitleClick) collapses it to the title.</summary>
    public class ExpandablePanel : PanelEx
    {
        bool expanded = true;
        Size fullSize;
        string titleText;
        int titleHeight = 26;

        public ItemStyle TitleStyle { get; } = new ItemStyle();
        public bool ExpandButtonVisible { get; set; } = true;
        public bool ExpandOnTitleClick { get; set; }
        public eCollapseDirection CollapseDirection { get; set; }
        public event ExpandChangeEventHandler ExpandedChanged;

        public int TitleHeight
        {
            get { return titleHeight; }
            set { titleHeight = value; PerformLayout(); Invalidate(); }
        }

        public string TitleText
        {
            get { return titleText; }
            set { titleText = value; Invalidate(new Rectangle(0, 0, Width, titleHeight)); }
        }

        Rectangle ButtonRect { get { return new Rectangle(Width - titleHeight, 0, titleHeight, titleHeight); } }

        public override Rectangle DisplayRectangle
        {
            get
            {
                Rectangle r = base.DisplayRectangle;
                r.Y += titleHeight;
                r.Height = Math.Max(0, r.Height - titleHeight);
                return r;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (titleHeight <= 0) return;
            Rectangle t = new Rectangle(0, 0, Width, titleHeight);
            Fill(e.Graphics, t, TitleStyle, SystemColors.GradientInactiveCaption);
            TextRenderer.DrawText(e.Graphics, titleText, Font, t, TitleStyle.ForeColor.Or(SystemColors.ControlText),
                (TitleStyle.Alignment == StringAlignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left) | TextFormatFlags.VerticalCenter);
            if (ExpandButtonVisible)
                TextRenderer.DrawText(e.Graphics, expanded ? "\u25B2" : "\u25BC", Font, ButtonRect, SystemColors.ControlText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left && e.Y < titleHeight
                && ((ExpandButtonVisible && ButtonRect.Contains(e.Location)) || ExpandOnTitleClick))
            {
                expanded = !expanded;
                bool sideways = CollapseDirection == eCollapseDirection.RightToLeft;
                if (!expanded) fullSize = Size;
                if (sideways) Width = expanded ? fullSize.Width : titleHeight;
                else Height = expanded ? fullSize.Height : titleHeight;
                Invalidate();
                if (ExpandedChanged != null) ExpandedChanged(this, new ExpandedChangeEventArgs(expanded));
            }
        }
    }

    public class ExpandableSplitter : Splitter
    {
        public Color BackColor2 { get; set; }
        public eColorSchemePart BackColor2SchemePart { get; set; }
        public eColorSchemePart BackColorSchemePart { get; set; }
        public Color ExpandFillColor { get; set; }
        public eColorSchemePart ExpandFillColorSchemePart { get; set; }
        public Color ExpandLineColor { get; set; }
        public eColorSchemePart ExpandLineColorSchemePart { get; set; }
        public Color GripDarkColor { get; set; }
        public eColorSchemePart GripDarkColorSchemePart { get; set; }
        public Color GripLightColor { get; set; }
        public eColorSchemePart GripLightColorSchemePart { get; set; }
        public Color HotBackColor { get; set; }
        public Color HotBackColor2 { get; set; }
        public eColorSchemePart HotBackColor2SchemePart { get; set; }
        public eColorSchemePart HotBackColorSchemePart { get; set; }
        public Color HotExpandFillColor { get; set; }
        public eColorSchemePart HotExpandFillColorSchemePart { get; set; }
        public Color HotExpandLineColor { get; set; }
        public eColorSchemePart HotExpandLineColorSchemePart { get; set; }
        public Color HotGripDarkColor { get; set; }
        public eColorSchemePart HotGripDarkColorSchemePart { get; set; }
        public Color HotGripLightColor { get; set; }
        public eColorSchemePart HotGripLightColorSchemePart { get; set; }
    }

    public class TabStripTabChangedEventArgs : EventArgs
    {
    }

    /// <summary>The strip of tab buttons a TabControl shows above its panels.</summary>
    public class TabStrip : ToolStrip
    {
        public delegate void SelectedTabChangedEventHandler(object sender, TabStripTabChangedEventArgs e);
    }

    public class TabItem : Component
    {
        internal readonly ToolStripButton Button = new ToolStripButton();
        internal TabControl Owner;
        Control attached;
        bool visible = true;

        public TabItem(IContainer container)
        {
            if (container != null) container.Add(this);
            Button.Click += (s, e) =>
            {
                if (Owner != null) Owner.Select(this);
                if (Click != null) Click(this, e);
            };
        }

        public event EventHandler Click;

        public string Name { get { return Button.Name; } set { Button.Name = value; } }
        public string Text { get { return Button.Text; } set { Button.Text = value; } }

        public Control AttachedControl
        {
            get { return attached; }
            set { attached = value; if (Owner != null) Owner.ShowSelected(); }
        }

        public bool Visible
        {
            get { return visible; }
            // Mono lays the strip out again only when asked, so a tab shown later would stay off it.
            set { visible = value; Button.Available = value; if (Button.Owner != null) Button.Owner.PerformLayout(); if (Owner != null) Owner.CheckSelection(); }
        }
    }

    public class TabsCollection : Collection<TabItem>
    {
        readonly TabControl owner;

        internal TabsCollection(TabControl owner) { this.owner = owner; }

        protected override void InsertItem(int index, TabItem item)
        {
            base.InsertItem(index, item);
            owner.Added(item);
        }
    }

    /// <summary>Shows a strip of tab buttons; the selected tab's AttachedControl is shown below it, the others are hidden.</summary>
    public class TabControl : Control, ISupportInitialize
    {
        const int StripHeight = 26;
        readonly TabStrip strip = new TabStrip { GripStyle = ToolStripGripStyle.Hidden, AutoSize = false, Dock = DockStyle.None };
        TabItem selected;
        int pendingIndex;
        bool initializing;

        public TabControl()
        {
            Tabs = new TabsCollection(this);
            strip.Height = StripHeight;
            Controls.Add(strip);
        }

        public TabsCollection Tabs { get; private set; }
        public bool CanReorderTabs { get; set; }
        public Font SelectedTabFont { get; set; }
        public eTabLayoutType TabLayoutType { get; set; }
        public event TabStrip.SelectedTabChangedEventHandler SelectedTabChanged;

        public TabItem SelectedTab { get { return selected; } }

        public int SelectedTabIndex
        {
            get { return selected == null ? -1 : Tabs.IndexOf(selected); }
            set
            {
                pendingIndex = value;
                if (value >= 0 && value < Tabs.Count) Select(Tabs[value]);
            }
        }

        public override Rectangle DisplayRectangle
        {
            get { return new Rectangle(0, StripHeight, Width, Math.Max(0, Height - StripHeight)); }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            strip.SetBounds(0, 0, Width, StripHeight);
        }

        internal void Added(TabItem tab)
        {
            tab.Owner = this;
            strip.Items.Add(tab.Button);
            if (selected == null && Tabs.IndexOf(tab) == Math.Max(pendingIndex, 0)) selected = tab;
            ShowSelected();
        }

        internal void Select(TabItem tab)
        {
            if (tab == selected) return;
            selected = tab;
            ShowSelected();
            if (!initializing && SelectedTabChanged != null) SelectedTabChanged(this, new TabStripTabChangedEventArgs());
        }

        internal void CheckSelection()
        {
            if (selected == null || selected.Visible) return;
            foreach (TabItem t in Tabs)
                if (t.Visible) { Select(t); return; }
        }

        internal void ShowSelected()
        {
            foreach (TabItem t in Tabs)
            {
                t.Button.Checked = t == selected;
                t.Button.Font = t == selected && SelectedTabFont != null ? SelectedTabFont : strip.Font;
                if (t.AttachedControl != null) t.AttachedControl.Visible = t == selected;
            }
            if (selected != null && selected.AttachedControl != null) selected.AttachedControl.BringToFront();
        }

        public void BeginInit() { initializing = true; }
        public void EndInit() { initializing = false; ShowSelected(); }
    }
}

namespace DevComponents.DotNetBar.Controls
{
    /// <summary>A panel whose Text is drawn as a caption above the children (which move down by its height).</summary>
    public class GroupPanel : PanelControl
    {
        bool placed;

        public GroupPanel()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        int Caption { get { return string.IsNullOrEmpty(Text) ? 0 : Font.Height + 6; } }

        public override Rectangle DisplayRectangle
        {
            get
            {
                Rectangle r = base.DisplayRectangle;
                r.Y += Caption;
                r.Height = Math.Max(0, r.Height - Caption);
                return r;
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (placed) return;
            placed = true;
            int c = Caption;
            if (c > 0)
                foreach (Control k in Controls)
                    if (k.Dock == DockStyle.None) k.Top += c;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen p = new Pen(Style.BorderColor.IsEmpty ? SystemColors.ControlDark : Style.BorderColor))
                e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
            if (Caption > 0)
                TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(4, 0, Width - 8, Caption),
                    Style.TextColor.IsEmpty ? ForeColor : Style.TextColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }
}

namespace DevComponents.DotNetBar.Ribbon
{
    public class RibbonClientPanel : PanelControl
    {
    }
}
