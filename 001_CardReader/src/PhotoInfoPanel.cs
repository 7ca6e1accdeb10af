/*
 * Shows one record as a bordered, focusable panel: a picture zoomed into 110 by 110 pixels beside
 * five caption and value rows, under a 20-pixel gradient strip. Init sends every child's mouse and
 * key input to shared handlers, which update a hover flag, move focus to the panel and raise the
 * panel's own events with the panel as sender. Paint picks the strip's colour from that hover
 * flag, HotTrack and the selection set by a click. The panel's width follows its parent minus 25
 * pixels. Every constructor runs both Init and SetPos, which fill fields created at declaration.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace CardReader
{
    /// <summary>
    /// The panel fills its area with the layout grids, so a click or key usually lands on a child
    /// rather than on the panel. The class listens to each child and re-raises the input through
    /// its own events, so a subscriber needs only one handler per kind of input.
    /// </summary>
    public class PhotoInfoPanel : Panel
    {
        /// <summary>
        /// Each delegate takes the sender and the event's arguments. The key-press delegate takes
        /// KeyEventArgs, not KeyPressEventArgs, so character input has to be converted before it is
        /// raised.
        /// </summary>
        public delegate void OnClickEventHandler(object sender, System.EventArgs e);
        public delegate void OnMouseDownEventHandler(Object sender, MouseEventArgs e);
        public delegate void OnMouseUpEventHandler(Object sender, MouseEventArgs e);
        public delegate void OnMouseEnterEventHandler(object sender, System.EventArgs e);
        public delegate void OnMouseLeaveEventHandler(object sender, System.EventArgs e);
        public delegate void OnMouseMoveEventHandler(Object sender, MouseEventArgs e);
        public delegate void OnMouseHoverEventHandler(object sender, System.EventArgs e);
        public delegate void OnKeypressEventHandler(Object sender, KeyEventArgs e);
        public delegate void OnKeyDownEventHandler(Object sender, KeyEventArgs e);
        public delegate void OnKeyUpEventHandler(Object sender, KeyEventArgs e);
        public delegate void OnMouseClickEventHandler(Object sender, MouseEventArgs e);
        public delegate void OnMouseWheelEventHandler(Object sender, MouseEventArgs e);

        /// <summary>
        /// The picture sits in the left column of the outer grid. Its Image property reads and
        /// writes this control's image.
        /// </summary>
        System.Windows.Forms.PictureBox pic = new System.Windows.Forms.PictureBox();
        /// <summary>
        /// These captions go in column 0 of the inner grid. The Init defaults can be replaced
        /// through the ...Title properties.
        /// </summary>
        System.Windows.Forms.Label lblSpot=new System.Windows.Forms.Label(), lblUser=new System.Windows.Forms.Label(), lblTime=new System.Windows.Forms.Label();
        /// <summary>
        /// The values are Labels as well, so the user cannot edit them. Each shares a row with its
        /// caption: record 0, spot 1, user 2, time 3, file 4.
        /// </summary>
        System.Windows.Forms.Label txtSpot = new System.Windows.Forms.Label(), txtUser = new System.Windows.Forms.Label(), txtTime = new System.Windows.Forms.Label(), lblRecordIndex = new System.Windows.Forms.Label(), txtRecordIndex = new System.Windows.Forms.Label(), lblFile = new System.Windows.Forms.Label(), txtFile = new System.Windows.Forms.Label();
        /// <summary>
        /// This holds the record number as an int, apart from its display text, so the RecordIndex
        /// getter never has to parse the label.
        /// </summary>
        int _RecordIndex;

        /// <summary>
        /// When true, a pointer over the panel turns the strip to the hot colour. When false,
        /// hovering leaves the normal colour, even on a selected panel.
        /// </summary>
        bool _HotTrack = true;
        /// <summary>
        /// This holds the check time as a DateTime for the CheckTime getter; the label keeps only
        /// its formatted text.
        /// </summary>
        DateTime _CheckTime = new DateTime();
        /// <summary>
        /// tp1 is the outer grid, with the strip row, the picture and the inner grid. tp2 holds the
        /// caption and value rows and sits in tp1's row 1, column 1.
        /// </summary>
        System.Windows.Forms.TableLayoutPanel tp1 = new System.Windows.Forms.TableLayoutPanel(), tp2 = new System.Windows.Forms.TableLayoutPanel();
        /// <summary>
        /// These events are always raised with this panel as sender, whichever child received the
        /// input. A handler cannot tell from the sender which label or the picture was hit.
        /// </summary>
        public event OnClickEventHandler OnClick;
        public event OnMouseDownEventHandler OnMouseDown;
        public event OnMouseUpEventHandler OnMouseUp;
        public event OnMouseEnterEventHandler OnMouseEnter;
        public event OnMouseLeaveEventHandler OnMouseLeave;
        public event OnMouseMoveEventHandler OnMouseMove;
        public event OnMouseHoverEventHandler OnMouseHover;
        public event OnKeypressEventHandler OnKeyPress;
        public event OnKeyDownEventHandler OnKeyDown;
        public event OnKeyUpEventHandler OnKeyUp;
        public event OnMouseClickEventHandler OnMouseClick;
        public event OnMouseWheelEventHandler OnMouseWheel;

        /// <summary>
        /// Each vOn... method checks the event for subscribers before invoking it, so raising with
        /// no handlers attached does nothing. Being protected virtual, they let a subclass
        /// intercept an event before subscribers see it.
        /// </summary>
        protected virtual void vOnClick(EventArgs e)
        {
            if (OnClick != null)
                OnClick(this, e);
        }
        protected virtual void vOnMouseDown(MouseEventArgs e)
        {
            if (OnMouseDown != null)
                OnMouseDown(this, e);
        }
        protected virtual void vOnMouseUp(MouseEventArgs e)
        {
            if (OnMouseUp != null)
                OnMouseUp(this, e);
        }
        protected virtual void vOnMouseEneter(EventArgs e)
        {
            if (OnMouseEnter != null)
                OnMouseEnter(this, e);
        }
        protected virtual void vOnMouseLeave(EventArgs e)
        {
            if (OnMouseLeave != null)
                OnMouseLeave(this, e);
        }
        protected virtual void vOnMouseMove(MouseEventArgs e)
        {
            if (OnMouseMove != null)
                OnMouseMove(this, e);
        }
        protected virtual void vOnMouseHover(EventArgs e)
        {
            if (OnMouseHover != null)
                OnMouseHover(this, e);
        }
        protected virtual void vOnKeyPress(KeyEventArgs e)
        {
            if (OnKeyPress != null)
                OnKeyPress(this, e);
        }
        protected virtual void vOnKeyDown(KeyEventArgs e)
        {
            if (OnKeyDown != null)
                OnKeyDown(this, e);
        }
        protected virtual void vOnKeyUp(KeyEventArgs e)
        {
            if (OnKeyUp != null)
                OnKeyUp(this, e);
        }
        protected virtual void vOnMouseClick(MouseEventArgs e)
        {
            if (OnMouseClick != null)
                OnMouseClick(this, e);
        }
        protected virtual void vOnMouseWheel(MouseEventArgs e)
        {
            if (OnMouseWheel != null)
                OnMouseWheel(this, e);
        }

        /// <summary>
        /// This panel starts empty: no image, blank values and a record index of 0.
        /// </summary>
        public PhotoInfoPanel()
        {
            Init();
            SetPos();
        }
        /// <summary>
        /// Init runs before the image is set, but neither step depends on the other. SetPos then
        /// builds the layout.
        /// </summary>
        public PhotoInfoPanel(Image img)
        {
            Init();
            pic.Image = img;
            SetPos();
        }

        /// <summary>
        /// SetPos runs before Init here, the reverse of the other constructors. SetPos only
        /// arranges and colours the controls, and Init only wires events and sets captions, so
        /// neither reads what the other sets.
        /// </summary>
        public PhotoInfoPanel(Image img, int RecordIndex, string SpotName, string UserName, DateTime CheckTime, string FileName)
        {
            SetPos();
            Init();
            pic.Image = img;
            txtSpot.Text = SpotName;
            txtUser.Text = UserName;
            // The check time is shown as text in the current culture's default format and kept
            // in _CheckTime for the CheckTime property.
            txtTime.Text = CheckTime.ToString();
            // The index is kept both as text for display and in _RecordIndex, so the RecordIndex
            // getter returns the int without parsing.
            txtRecordIndex.Text = RecordIndex.ToString();
            txtFile.Text = FileName;
            _RecordIndex = RecordIndex;
            _CheckTime = CheckTime;
        }

        /// <summary>
        /// Sets up painting and focus, and routes each mouse and key event of all eleven children
        /// to the same handler, and the clicks, entering and leaving of the two grids. A child
        /// added later must be wired the same way, or clicks on it will not select the panel.
        /// </summary>
        private void Init()
        {
            // Double buffering paints the strip off-screen first, so the gradient does not flicker
            // when hover or selection forces a redraw.
            this.DoubleBuffered = true;
            this.Paint += new PaintEventHandler(PhotoInfoPanel_Paint);
            // A Panel is not selectable by default. Without this style and TabStop, the Focus call
            // in SetFocus would have no effect, and the panel could not receive key events or be
            // reached with Tab.
            this.SetStyle(ControlStyles.Selectable, true);
            this.TabStop = true;
            this.Click += new EventHandler(PhotoInfoPanel_Click);
            // With ResizeRedraw, any width change, including one from the parent's Resize,
            // repaints the whole panel, so the strip's gradient is redrawn across the new width.
            this.ResizeRedraw = true;

            lblRecordIndex.Click += new EventHandler(PhotoInfoPanel_Click);
            lblSpot.Click += new EventHandler(PhotoInfoPanel_Click);
            lblUser.Click += new EventHandler(PhotoInfoPanel_Click);
            lblTime.Click += new EventHandler(PhotoInfoPanel_Click);
            lblFile.Click += new EventHandler(PhotoInfoPanel_Click);
            pic.Click += new EventHandler(PhotoInfoPanel_Click);
            txtRecordIndex.Click += new EventHandler(PhotoInfoPanel_Click);
            txtSpot.Click += new EventHandler(PhotoInfoPanel_Click);
            txtUser.Click += new EventHandler(PhotoInfoPanel_Click);
            txtTime.Click += new EventHandler(PhotoInfoPanel_Click);
            txtFile.Click += new EventHandler(PhotoInfoPanel_Click);
            // The two grids fill the panel, so the strip and the empty cells are theirs: they
            // select the panel and keep its hover state as the other children do.
            tp1.Click += new EventHandler(PhotoInfoPanel_Click);
            tp2.Click += new EventHandler(PhotoInfoPanel_Click);
            tp1.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            tp2.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            tp1.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
            tp2.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
           
            // The mouse and key events below are wired to the panel itself and all eleven
            // children. The two grids get only Click, MouseEnter and MouseLeave, wired above.
            this.MouseDown += new MouseEventHandler(PhotoInfoPanel_MouseDown);
            lblRecordIndex.MouseDown += new MouseEventHandler(PhotoInfoPanel_MouseDown);
            lblSpot.MouseDown += new MouseEventHandler(PhotoInfoPanel_MouseDown);
            lblUser.MouseDown += new MouseEventHandler(PhotoInfoPanel_MouseDown);
            lblTime.MouseDown += new MouseEventHandler(PhotoInfoPanel_MouseDown);
            lblFile.MouseDown += new MouseEventHandler(PhotoInfoPanel_MouseDown);
            pic.MouseDown += new MouseEventHandler(PhotoInfoPanel_MouseDown);
            txtRecordIndex.MouseDown += new MouseEventHandler(PhotoInfoPanel_MouseDown);
            txtSpot.MouseDown += new MouseEventHandler(PhotoInfoPanel_MouseDown);
            txtUser.MouseDown += new MouseEventHandler(PhotoInfoPanel_MouseDown);
            txtTime.MouseDown += new MouseEventHandler(PhotoInfoPanel_MouseDown);
            txtFile.MouseDown += new MouseEventHandler(PhotoInfoPanel_MouseDown);

            this.MouseUp += new MouseEventHandler(PhotoInfoPanel_MouseUp);
            lblRecordIndex.MouseUp += new MouseEventHandler(PhotoInfoPanel_MouseUp);
            lblSpot.MouseUp += new MouseEventHandler(PhotoInfoPanel_MouseUp);
            lblUser.MouseUp += new MouseEventHandler(PhotoInfoPanel_MouseUp);
            lblTime.MouseUp += new MouseEventHandler(PhotoInfoPanel_MouseUp);
            lblFile.MouseUp += new MouseEventHandler(PhotoInfoPanel_MouseUp);
            pic.MouseUp += new MouseEventHandler(PhotoInfoPanel_MouseUp);
            txtRecordIndex.MouseUp += new MouseEventHandler(PhotoInfoPanel_MouseUp);
            txtSpot.MouseUp += new MouseEventHandler(PhotoInfoPanel_MouseUp);
            txtUser.MouseUp += new MouseEventHandler(PhotoInfoPanel_MouseUp);
            txtTime.MouseUp += new MouseEventHandler(PhotoInfoPanel_MouseUp);
            txtFile.MouseUp += new MouseEventHandler(PhotoInfoPanel_MouseUp);

            this.MouseMove += new MouseEventHandler(PhotoInfoPanel_MouseMove);
            lblRecordIndex.MouseMove += new MouseEventHandler(PhotoInfoPanel_MouseMove);
            lblSpot.MouseMove += new MouseEventHandler(PhotoInfoPanel_MouseMove);
            lblUser.MouseMove += new MouseEventHandler(PhotoInfoPanel_MouseMove);
            lblTime.MouseMove += new MouseEventHandler(PhotoInfoPanel_MouseMove);
            lblFile.MouseMove += new MouseEventHandler(PhotoInfoPanel_MouseMove);
            pic.MouseMove += new MouseEventHandler(PhotoInfoPanel_MouseMove);
            txtRecordIndex.MouseMove += new MouseEventHandler(PhotoInfoPanel_MouseMove);
            txtSpot.MouseMove += new MouseEventHandler(PhotoInfoPanel_MouseMove);
            txtUser.MouseMove += new MouseEventHandler(PhotoInfoPanel_MouseMove);
            txtTime.MouseMove += new MouseEventHandler(PhotoInfoPanel_MouseMove);
            txtFile.MouseMove += new MouseEventHandler(PhotoInfoPanel_MouseMove);

            this.KeyUp += new KeyEventHandler(PhotoInfoPanel_KeyUp);
            lblRecordIndex.KeyUp += new KeyEventHandler(PhotoInfoPanel_KeyUp);
            lblSpot.KeyUp += new KeyEventHandler(PhotoInfoPanel_KeyUp);
            lblUser.KeyUp += new KeyEventHandler(PhotoInfoPanel_KeyUp);
            lblTime.KeyUp += new KeyEventHandler(PhotoInfoPanel_KeyUp);
            lblFile.KeyUp += new KeyEventHandler(PhotoInfoPanel_KeyUp);
            pic.KeyUp += new KeyEventHandler(PhotoInfoPanel_KeyUp);
            txtRecordIndex.KeyUp += new KeyEventHandler(PhotoInfoPanel_KeyUp);
            txtSpot.KeyUp += new KeyEventHandler(PhotoInfoPanel_KeyUp);
            txtUser.KeyUp += new KeyEventHandler(PhotoInfoPanel_KeyUp);
            txtTime.KeyUp += new KeyEventHandler(PhotoInfoPanel_KeyUp);
            txtFile.KeyUp += new KeyEventHandler(PhotoInfoPanel_KeyUp);

            this.KeyDown += new KeyEventHandler(PhotoInfoPanel_KeyDown);
            lblRecordIndex.KeyDown += new KeyEventHandler(PhotoInfoPanel_KeyDown);
            lblSpot.KeyDown += new KeyEventHandler(PhotoInfoPanel_KeyDown);
            lblUser.KeyDown += new KeyEventHandler(PhotoInfoPanel_KeyDown);
            lblTime.KeyDown += new KeyEventHandler(PhotoInfoPanel_KeyDown);
            lblFile.KeyDown += new KeyEventHandler(PhotoInfoPanel_KeyDown);
            pic.KeyDown += new KeyEventHandler(PhotoInfoPanel_KeyDown);
            txtRecordIndex.KeyDown += new KeyEventHandler(PhotoInfoPanel_KeyDown);
            txtSpot.KeyDown += new KeyEventHandler(PhotoInfoPanel_KeyDown);
            txtUser.KeyDown += new KeyEventHandler(PhotoInfoPanel_KeyDown);
            txtTime.KeyDown += new KeyEventHandler(PhotoInfoPanel_KeyDown);
            txtFile.KeyDown += new KeyEventHandler(PhotoInfoPanel_KeyDown);

            // Control.KeyPress supplies KeyPressEventArgs, so this picks the overload that
            // converts the character into KeyEventArgs.
            this.KeyPress += new KeyPressEventHandler(PhotoInfoPanel_KeyPress);
            lblRecordIndex.KeyPress += new KeyPressEventHandler(PhotoInfoPanel_KeyPress);
            lblSpot.KeyPress += new KeyPressEventHandler(PhotoInfoPanel_KeyPress);
            lblUser.KeyPress += new KeyPressEventHandler(PhotoInfoPanel_KeyPress);
            lblTime.KeyPress += new KeyPressEventHandler(PhotoInfoPanel_KeyPress);
            lblFile.KeyPress += new KeyPressEventHandler(PhotoInfoPanel_KeyPress);
            pic.KeyPress += new KeyPressEventHandler(PhotoInfoPanel_KeyPress);
            txtRecordIndex.KeyPress += new KeyPressEventHandler(PhotoInfoPanel_KeyPress);
            txtSpot.KeyPress += new KeyPressEventHandler(PhotoInfoPanel_KeyPress);
            txtUser.KeyPress += new KeyPressEventHandler(PhotoInfoPanel_KeyPress);
            txtTime.KeyPress += new KeyPressEventHandler(PhotoInfoPanel_KeyPress);
            txtFile.KeyPress += new KeyPressEventHandler(PhotoInfoPanel_KeyPress);

            this.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            lblRecordIndex.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            lblSpot.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            lblUser.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            lblTime.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            lblFile.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            pic.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            txtRecordIndex.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            txtSpot.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            txtUser.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            txtTime.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            txtFile.MouseEnter += new EventHandler(PhotoInfoPanel_MouseEnter);
            
            this.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
            lblRecordIndex.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
            lblSpot.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
            lblUser.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
            lblTime.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
            lblFile.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
            pic.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
            txtRecordIndex.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
            txtSpot.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
            txtUser.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
            txtTime.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);
            txtFile.MouseLeave += new EventHandler(PhotoInfoPanel_MouseLeave);

            this.MouseHover += new EventHandler(PhotoInfoPanel_MouseHover);
            lblRecordIndex.MouseHover += new EventHandler(PhotoInfoPanel_MouseHover);
            lblSpot.MouseHover += new EventHandler(PhotoInfoPanel_MouseHover);
            lblUser.MouseHover += new EventHandler(PhotoInfoPanel_MouseHover);
            lblTime.MouseHover += new EventHandler(PhotoInfoPanel_MouseHover);
            lblFile.MouseHover += new EventHandler(PhotoInfoPanel_MouseHover);
            pic.MouseHover += new EventHandler(PhotoInfoPanel_MouseHover);
            txtRecordIndex.MouseHover += new EventHandler(PhotoInfoPanel_MouseHover);
            txtSpot.MouseHover += new EventHandler(PhotoInfoPanel_MouseHover);
            txtUser.MouseHover += new EventHandler(PhotoInfoPanel_MouseHover);
            txtTime.MouseHover += new EventHandler(PhotoInfoPanel_MouseHover);
            txtFile.MouseHover += new EventHandler(PhotoInfoPanel_MouseHover);
        
            this.MouseWheel += new MouseEventHandler(PhotoInfoPanel_MouseWheel);
            lblRecordIndex.MouseWheel += new MouseEventHandler(PhotoInfoPanel_MouseWheel);
            lblSpot.MouseWheel += new MouseEventHandler(PhotoInfoPanel_MouseWheel);
            lblUser.MouseWheel += new MouseEventHandler(PhotoInfoPanel_MouseWheel);
            lblTime.MouseWheel += new MouseEventHandler(PhotoInfoPanel_MouseWheel);
            lblFile.MouseWheel += new MouseEventHandler(PhotoInfoPanel_MouseWheel);
            pic.MouseWheel += new MouseEventHandler(PhotoInfoPanel_MouseWheel);
            txtRecordIndex.MouseWheel += new MouseEventHandler(PhotoInfoPanel_MouseWheel);
            txtSpot.MouseWheel += new MouseEventHandler(PhotoInfoPanel_MouseWheel);
            txtUser.MouseWheel += new MouseEventHandler(PhotoInfoPanel_MouseWheel);
            txtTime.MouseWheel += new MouseEventHandler(PhotoInfoPanel_MouseWheel);
            txtFile.MouseWheel += new MouseEventHandler(PhotoInfoPanel_MouseWheel);

            this.MouseClick += new MouseEventHandler(PhotoInfoPanel_MouseClick);
            lblRecordIndex.MouseClick += new MouseEventHandler(PhotoInfoPanel_MouseClick);
            lblSpot.MouseClick += new MouseEventHandler(PhotoInfoPanel_MouseClick);
            lblUser.MouseClick += new MouseEventHandler(PhotoInfoPanel_MouseClick);
            lblTime.MouseClick += new MouseEventHandler(PhotoInfoPanel_MouseClick);
            lblFile.MouseClick += new MouseEventHandler(PhotoInfoPanel_MouseClick);
            pic.MouseClick += new MouseEventHandler(PhotoInfoPanel_MouseClick);
            txtRecordIndex.MouseClick += new MouseEventHandler(PhotoInfoPanel_MouseClick);
            txtSpot.MouseClick += new MouseEventHandler(PhotoInfoPanel_MouseClick);
            txtUser.MouseClick += new MouseEventHandler(PhotoInfoPanel_MouseClick);
            txtTime.MouseClick += new MouseEventHandler(PhotoInfoPanel_MouseClick);
            txtFile.MouseClick += new MouseEventHandler(PhotoInfoPanel_MouseClick);

            lblSpot.Text = "Spot:";
            lblUser.Text = "User:";
            lblTime.Text = "Check Time:";
            lblRecordIndex.Text = "Record:";
            lblFile.Text = "File Name:";
            // Width tracking begins only when the panel is placed in a parent. Until then the
            // width stays at its default.
            this.ParentChanged += new EventHandler(PhotoInfoPanel_ParentChanged);
            // The fixed single border outlines each panel, so several panels stacked in one parent
            // stay visually separate.
            this.BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>
        /// This runs when the panel gets or loses a parent. With a parent it sets the width at once
        /// and subscribes to that parent's Resize. With no parent it does nothing.
        /// </summary>
        void PhotoInfoPanel_ParentChanged(object sender, EventArgs e)
        {
            if (this.Parent != null)
            {
                // The width is always the parent's width less 25 pixels. For example, a parent 400
                // pixels wide gives a panel 375 pixels wide.
                this.Width = this.Parent.Width - 25;
                // Each time the panel moves to a new parent, that parent's Resize gains another
                // subscription, so later resizes keep the width in step.
                this.Parent.Resize += new EventHandler(Parent_Resize);
            }
        }

        /// <summary>
        /// This repeats the 25-pixel rule on every resize of the parent. ResizeRedraw then repaints
        /// the strip at the new width.
        /// </summary>
        void Parent_Resize(object sender, EventArgs e)
        {
            if (this.Parent != null)
            {
                this.Width = this.Parent.Width - 25;
            }
        }

        /// <summary>
        /// Hovering marks the panel as hot and takes focus, but it does not invalidate. The hot
        /// colour appears on the next repaint, which MouseEnter normally requests first.
        /// </summary>
        void PhotoInfoPanel_MouseHover(object sender, EventArgs e)
        {
            state = 1;
            SetFocus();
            vOnMouseHover(e);
        }

        /// <summary>
        /// This is called for the panel, the grids and every child. Entering any of them marks the
        /// panel hot and invalidates it, so Paint redraws the strip in the hot colour.
        /// </summary>
        void PhotoInfoPanel_MouseEnter(object sender, EventArgs e)
        {
            state = 1;
            this.Invalidate();
            vOnMouseEneter(e);
        }

        /// <summary>
        /// This forwards key arguments unchanged and, unlike the KeyPressEventArgs overload, does
        /// not move focus.
        /// </summary>
        void PhotoInfoPanel_KeyPress(object sender, KeyEventArgs e)
        {
            vOnKeyPress(e);
        }

        /// <summary>
        /// A mouse click marks the panel hot and takes focus. Selection itself is set in
        /// PhotoInfoPanel_Click, which Control.Click calls for the same press.
        /// </summary>
        void PhotoInfoPanel_MouseClick(object sender, MouseEventArgs e)
        {
            state = 1;
            SetFocus();
            vOnMouseClick(e);
        }

        /// <summary>
        /// The wheel marks the panel hot without invalidating and passes the arguments on
        /// unchanged.
        /// </summary>
        void PhotoInfoPanel_MouseWheel(object sender, MouseEventArgs e)
        {
            state = 1;
            vOnMouseWheel(e);
        }

        /// <summary>
        /// Leaving the panel, a grid or a child clears the hover flag. Because every part reports
        /// enter and leave here, the flag reflects whichever report came last.
        /// </summary>
        void PhotoInfoPanel_MouseLeave(object sender, EventArgs e)
        {
            state = 0;

            PaintEventArgs a = new PaintEventArgs(this.CreateGraphics(), this.ClientRectangle);
            // Invalidating makes Paint run again with state 0, so the strip falls back to the
            // selected colour or the normal colour.
            this.Invalidate();
            vOnMouseLeave(e);
        }

        /// <summary>
        /// Character input takes focus first, then reaches subscribers as KeyEventArgs through the
        /// same OnKeyPress event as the other overload.
        /// </summary>
        void PhotoInfoPanel_KeyPress(object sender, KeyPressEventArgs e)
        {
            this.SetFocus();
            // Only the character code is carried over. For example, 'A' is 65, the value of
            // Keys.A, while 'a' is 97, the value of Keys.NumPad1. Characters are below 0x10000, so
            // Modifiers is always None.
            KeyEventArgs k = new KeyEventArgs((Keys)e.KeyChar);
            vOnKeyPress(k);
        }

        /// <summary>
        /// Key down and key up both keep focus on the panel before raising, so the next keys still
        /// reach these handlers even if they were first taken by a child.
        /// </summary>
        void PhotoInfoPanel_KeyDown(object sender, KeyEventArgs e)
        {
            this.SetFocus();
            vOnKeyDown(e);
        }

        void PhotoInfoPanel_KeyUp(object sender, KeyEventArgs e)
        {
            this.SetFocus();
            vOnKeyUp(e);
        }

        /// <summary>
        /// Mouse movement is forwarded only. It changes no state and does not take focus.
        /// </summary>
        void PhotoInfoPanel_MouseMove(object sender, MouseEventArgs e)
        {
            vOnMouseMove(e);
        }

        /// <summary>
        /// Pressing or releasing a button on any child moves focus to the panel before the event is
        /// raised.
        /// </summary>
        void PhotoInfoPanel_MouseUp(object sender, MouseEventArgs e)
        {
            this.SetFocus();
            vOnMouseUp(e);
        }

        void PhotoInfoPanel_MouseDown(object sender, MouseEventArgs e)
        {
            this.SetFocus();
            vOnMouseDown(e);
        }

        /// <summary>
        /// This is the only place in this class that turns selection on. Turning it off is left to
        /// callers through IsSelected, so several panels can stay selected at once.
        /// </summary>
        void PhotoInfoPanel_Click(object sender, EventArgs e)
        {
            // Setting IsSelected invalidates the panel. The selected colour shows only once the
            // pointer has left, because while state is 1 Paint uses the hot or normal colour.
            IsSelected = true;
            SetFocus();
            vOnClick(e);            
        }

        /// <summary>
        /// This focuses the panel itself rather than the child that received the input. That
        /// depends on the Selectable style set in Init.
        /// </summary>
        private void SetFocus()
        {
            this.Focus();
        }

        /// <summary>
        /// This builds a two-level layout. tp1 has a fixed 20-pixel top row and a second row that
        /// fills the rest, with the picture in column 0 and tp2 in column 1. tp2 is a five-row grid
        /// of captions and values.
        /// </summary>
        private void SetPos()
        {
            tp1.SetColumn(tp2, 1);
            // All grids and labels are transparent, so the panel's own painting, including the
            // gradient strip in tp1's first row, shows through behind them.
            tp1.BackColor = Color.Transparent;
            tp2.BackColor = Color.Transparent;
            lblRecordIndex.BackColor = Color.Transparent;
            lblSpot.BackColor = Color.Transparent;
            lblUser.BackColor = Color.Transparent;
            lblTime.BackColor = Color.Transparent;
            lblFile.BackColor = Color.Transparent;
            txtRecordIndex.BackColor = Color.Transparent;
            txtSpot.BackColor = Color.Transparent;
            txtUser.BackColor = Color.Transparent;
            txtTime.BackColor = Color.Transparent;
            txtFile.BackColor = Color.Transparent;

            
            this.Controls.Add(tp1);
            tp1.Dock = DockStyle.Fill;
            tp1.Controls.Add(tp2);
            tp2.Dock = DockStyle.Fill;
            // Zoom scales the image to fit the 110 by 110 box while keeping its aspect ratio, so a
            // wide photo gets empty space above and below.
            pic.SizeMode = PictureBoxSizeMode.Zoom;
            pic.Width = 110;
            pic.Height = 110;
            // A height of 140 leaves room for the 20-pixel strip above the 110-pixel picture. Only
            // the width is later changed to follow the parent.
            this.Height = 140; 
            tp1.RowCount = 2;
            tp1.Controls.Add(pic);
            tp1.SetRow(pic, 1);
            tp1.ColumnCount = 2;
            tp1.SetColumn(pic, 0);
            // tp2 has two columns and five rows, one row per field. Each caption and its value
            // share a row index set below.
            tp2.ColumnCount = 2;
            tp2.RowCount = 5;
            tp2.Controls.Add(lblRecordIndex);
            tp2.Controls.Add(lblSpot);
            tp2.Controls.Add(lblUser);
            tp2.Controls.Add(lblTime);
            tp2.Controls.Add(lblFile);
            tp2.Controls.Add(txtRecordIndex);
            tp2.Controls.Add(txtSpot);
            tp2.Controls.Add(txtUser);
            tp2.Controls.Add(txtTime);
            tp2.Controls.Add(txtFile);
            tp2.SetRow(lblRecordIndex, 0);
            tp2.SetRow(lblSpot, 1);
            tp2.SetRow(lblUser, 2);
            tp2.SetRow(lblTime, 3);
            tp2.SetRow(lblFile, 4);
            tp2.SetRow(txtRecordIndex, 0);
            tp2.SetRow(txtSpot, 1);
            tp2.SetRow(txtUser, 2);
            tp2.SetRow(txtTime, 3);
            tp2.SetRow(txtFile, 4);
            tp2.SetColumn(lblRecordIndex, 0);
            tp2.SetColumn(lblSpot, 0);
            tp2.SetColumn(lblUser, 0);
            tp2.SetColumn(lblTime, 0);
            tp2.SetColumn(lblFile, 0);
            tp2.SetColumn(txtRecordIndex, 1);
            tp2.SetColumn(txtSpot, 1);
            tp2.SetColumn(txtUser, 1);
            tp2.SetColumn(txtTime, 1);
            tp2.SetColumn(txtFile, 1);
            // The first row is fixed at 20 pixels, the same height Paint uses for the gradient, so
            // the strip appears as a header band above the picture and fields.
            tp1.RowStyles.Add(new RowStyle() { Height = 20 , SizeType = SizeType.Absolute});
            // The second row takes all the remaining height at 100 percent, so the picture and the
            // field grid fill what is left below the strip.
            tp1.RowStyles.Add(new RowStyle() { Height = 100 , SizeType = SizeType.Percent});
            tp1.SetRow(tp2, 1);
            tp1.SetColumn(tp2, 1);

            // Filling their cells makes every label stretch to its cell. A click anywhere in a
            // cell then hits a wired label rather than the grid.
            lblRecordIndex.Dock = DockStyle.Fill;
            lblSpot.Dock = DockStyle.Fill;
            lblUser.Dock = DockStyle.Fill;
            lblTime.Dock = DockStyle.Fill;
            lblFile.Dock = DockStyle.Fill;
            txtRecordIndex.Dock = DockStyle.Fill;
            txtSpot.Dock = DockStyle.Fill;
            txtUser.Dock = DockStyle.Fill;
            txtTime.Dock = DockStyle.Fill;
            txtFile.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// This paints the strip at once, on a Graphics created for the control, instead of waiting
        /// for an Invalidate to be processed.
        /// </summary>
        private void Repaint()
        {
            PaintEventArgs a = new PaintEventArgs(this.CreateGraphics(), this.ClientRectangle);
            PhotoInfoPanel_Paint(this, a);
        }
        /// <summary>
        /// state is 1 while the pointer is taken to be over the panel or a child, and 0 after a
        /// leave. Paint reads it to choose between the hot colour and the selected colour.
        /// </summary>
        int state = 0; int seled = 0;
        /// <summary>
        /// This paints only the 20-pixel strip across the top; the grids and labels draw the rest.
        /// It needs a Width of at least 1, because Bitmap and LinearGradientBrush reject a
        /// zero-sized rectangle.
        /// </summary>
        private void PhotoInfoPanel_Paint(object sender, PaintEventArgs e)
        {
            Color backColor = this._normal;
            // Colour choice, traced by case. Hovered with HotTrack on gives _hot. Hovered with
            // HotTrack off gives _normal, even when selected. Not hovered and selected gives _sel.
            // Otherwise _normal is used.
            if (state == 1)
            {
                if (_HotTrack)
                    backColor = this._hot;
            }
            else
            {
                if (_selected)
                    backColor = this._sel;
            }

            // The gradient is drawn into a bitmap that is Width by 20, then copied to the screen
            // in one DrawImage call.
            Bitmap bmT = new Bitmap(this.Width, 20);
            Rectangle rcT = new Rectangle(0, 0, this.Width, 20);
            // ForwardDiagonal runs from white at the top-left corner to the chosen colour at the
            // bottom-right, so the colour is strongest at the right end of the strip.
            brush = new LinearGradientBrush(rcT, Color.White, backColor, LinearGradientMode.ForwardDiagonal);
            Graphics gT = Graphics.FromImage(bmT);
            gT.FillRectangle(brush, rcT);
            e.Graphics.DrawImage(bmT, rcT);

            // The bitmap, its Graphics and the brush are disposed on every paint, because a new
            // set is created each time.
            bmT.Dispose();
            gT.Dispose();

            brush.Dispose();
        }

        #region Properties
        /// <summary>
        /// The ...Title properties read and write the caption texts on the left, which start as the
        /// defaults set in Init. They do not affect the values on the right.
        /// </summary>
        public string SpotTitle
        {
            get
            {
                return this.lblSpot.Text;
            }
            set
            {
                this.lblSpot.Text = value;
            }
        }
        public string UserTitle
        {
            get
            {
                return this.lblUser.Text;
            }
            set
            {
                this.lblUser.Text = value;
            }
        }
        public string RecordIndexTitle
        {
            get
            {
                return this.lblRecordIndex.Text;
            }
            set
            {
                this.lblRecordIndex.Text = value;
            }
        }
        public string CheckTimeTitle
        {
            get
            {
                return this.lblTime.Text;
            }
            set
            {
                this.lblTime.Text = value;
            }
        }
        public string FileNameTitle
        {
            get
            {
                return this.lblFile.Text;
            }
            set
            {
                this.lblFile.Text = value;
            }
        }

        /// <summary>
        /// The setter updates the label and the stored int together, so the getter and the display
        /// agree.
        /// </summary>
        public int RecordIndex
        {
            get
            {
                return _RecordIndex;
            }
            set
            {
                this.txtRecordIndex.Text = value.ToString();
                _RecordIndex = value;
            }
        }
        public string SpotName
        {
            get
            {
                return this.txtSpot.Text;
            }
            set
            {
                this.txtSpot.Text = value;
            }
        }
        public string UserName
        {
            get
            {
                return this.txtUser.Text;
            }
            set
            {
                this.txtUser.Text = value;
            }
        }
        /// <summary>
        /// The setter shows the time in the current culture's default format, while the getter
        /// returns the exact DateTime that was stored.
        /// </summary>
        public DateTime CheckTime
        {
            get
            {
                return this._CheckTime;
            }
            set
            {
                this.txtTime.Text = value.ToString();
                this._CheckTime = value;
            }
        }
        public string FileName
        {
            get
            {
                return this.txtFile.Text;
            }
            set
            {
                this.txtFile.Text = value;
            }
        }
        /// <summary>
        /// Changing HotTrack does not invalidate the panel, so the strip shows the effect at the
        /// next repaint.
        /// </summary>
        public bool HotTrack
        {
            get
            {
                return this._HotTrack;
            }
            set
            {
                _HotTrack = value;
            }
        }
        /// <summary>
        /// These are the end colours of the strip gradient: _normal when idle, _hot while hovered,
        /// and _sel when selected and not hovered.
        /// </summary>
        private Color _normal = Color.LightBlue, _hot = Color.Green, _sel = Color.Blue;
        /// <summary>
        /// This hides Control.BackColor. Through a PhotoInfoPanel reference, it changes only the
        /// strip's idle colour and not the panel's real background. The setter does not invalidate,
        /// so the change shows at the next repaint.
        /// </summary>
        public System.Drawing.Color BackColor
        {
            get
            {
                return _normal;
            }
            set
            {
                _normal = value;
            }
        }
        /// <summary>
        /// This is used only while the pointer is over the panel and HotTrack is true. Like
        /// BackColor, setting it waits for the next repaint.
        /// </summary>
        public Color HotTrackColor
        {
            get
            {
                return _hot;
            }
            set
            {
                _hot = value;
            }
        }
        /// <summary>
        /// This is used only when the panel is selected and the pointer is not over it. Setting it
        /// does not repaint by itself.
        /// </summary>
        public Color SelectedBackColor
        {
            get
            {
                return _sel;
            }
            set
            {
                _sel = value;
            }
        }

        bool _selected;
        /// <summary>
        /// The setter invalidates, so the strip is redrawn with the new selection at once, unless
        /// the panel is hovered, in which case Paint uses the hot or normal colour.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                if (value)
                    seled = 1;
                else
                    seled = 0;
                this.Invalidate();
            }
        }

        /// <summary>
        /// brush holds only the gradient for the paint in progress. Paint creates it and disposes
        /// of it each time, so it is not valid outside a paint.
        /// </summary>
        LinearGradientBrush brush, hotbrush, selBrush;

        /// <summary>
        /// This reads and writes the picture box's image directly. Assigning an image does not
        /// dispose the previous one.
        /// </summary>
        public System.Drawing.Image Image
        {
            get
            {
                return pic.Image;
            }
            set
            {
                pic.Image = value;
            }
        }
        
        #endregion
    }
}
