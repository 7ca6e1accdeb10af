/*
 * Draws temporary visual cues straight onto a WinForms control's surface, timed by WPF dispatcher
 * timers at application-idle priority. FlashControl blinks a thick border by alternating a colored
 * rectangle and a white one, then repaints the control. ArrowTo draws an arrow once and repaints
 * the control after a delay to erase it. Both paths share the static FlashObj, so the most recent
 * call decides which control gets repainted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Threading;
using Comm6091;



namespace CardReader
{
    public static class CFlash
    {
        /// <summary>
        /// t drives the repeating border blink, while tClear fires once to erase an arrow.
        /// </summary>
        private static System.Windows.Threading.DispatcherTimer t = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        private static System.Windows.Threading.DispatcherTimer tClear = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        private static int FlashCount = 0;
        private static Color FlashColor = Color.Red;
        /// <summary>
        /// FlashPen is replaced on every FlashControl call so it uses the requested color;
        /// ReversPen paints white over the same rectangle.
        /// </summary>
        private static Pen FlashPen = new Pen(FlashColor, 15);
        private static Pen ReversPen = new Pen(Color.White, 15);
        private static Control FlashObj;
        private static Graphics FlashGraphics;
        private static Rectangle FlashRectangle;
        private static ObjectType objIndex = ObjectType.None;
        private enum ObjectType
        {
            None = -1,
            ComboBoxEx = 0,
            DataGridViewX = 1,
            ComboBox = 2,
            DataGridView = 3,
            Label = 4,
            Button = 5,
            ButtonX = 6,
            AdvTree = 7,
            TreeView = 8,
            CheckBox = 9,
            CheckBoxX = 10,
            LabelX = 11,
            ListView = 12,
            ListViewEx = 13
        }

        /// <summary>
        /// With b true it draws the colored border, and with false it paints over it in white; any
        /// drawing exception is swallowed so a tick never throws.
        /// </summary>
        private static void DrawWindow(bool b = true)
        {
            try
            {
                if (b)
                {
                    FlashGraphics.DrawRectangle(FlashPen, FlashRectangle);
                }
                else
                {
                    FlashGraphics.DrawRectangle(ReversPen, FlashRectangle);
                }
            }
            catch (Exception ex)
            {

            }
        }

        private static void Refresh()
        {
            FlashObj.Refresh();
        }

        /// <summary>
        /// Ticks with FlashCount 0, 2 and 4 draw the color and 1, 3 and 5 draw white; the seventh
        /// tick, at count 6, repaints the control, stops the timer and resets the count, about 3.5
        /// s at 500 ms.
        /// </summary>
        private static void t_Tick(object sender, EventArgs e)
        {
            if (FlashCount < 6)
            {
                //Draw red rectangle      
                if (FlashCount % 2 == 0)
                {                
                    DrawWindow(true);       
                }             
                //Clear red rectangle
                else
                {                
                    DrawWindow(false);
                }
                
                FlashCount = FlashCount + 1;
            }
            else
            {
                Refresh();

                //stop timer
                t.IsEnabled = false;
                t.Stop();

                //reset FlashCount
                FlashCount = 0;
            }
        }

        /// <summary>
        /// The arrow is drawn once on a temporary Graphics, so it lasts only until tClear fires
        /// after Interval milliseconds and Refresh repaints FlashObj.
        /// </summary>
        public static void ArrowTo(Control o, Point FromPoint, Point ToPoint, int Interval)
        {
            Pen aPen = new Pen(Color.Red, 5F);
            Graphics g = o.CreateGraphics();
            aPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            aPen.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
            g.DrawLine(aPen, FromPoint.X, FromPoint.Y, ToPoint.X, ToPoint.Y);

            aPen.Dispose();
            g.Dispose();

            FlashObj = o;
            tClear.Interval = TimeSpan.FromMilliseconds(Interval);
            // Removing the handler before adding it keeps exactly one subscription, however often
            // ArrowTo is called.
            tClear.Tick -= tClear_Tick;
            tClear.Tick += tClear_Tick;
            objIndex = ObjectType.DataGridView;
            tClear.IsEnabled = true;
        }

        public static void ArrowTo(Control o, int x1, int y1, int x2, int y2, int Interval)
        {
            Point FromPoint = new Point(x1, y1);
            Point ToPoint = new Point(x2, y2);
            ArrowTo(o, FromPoint, ToPoint, Interval);
        }
        
        //Default Time 12s
        public static void ArrowTo(Control o, Point FromPoint, Point ToPoint)
        {
            ArrowTo(o, FromPoint, ToPoint, 12000);
        }

        public static void ArrowTo(Control o, int x1, int y1, int x2, int y2)
        {
            Point FromPoint = new Point(x1, y1);
            Point ToPoint = new Point(x2, y2);
            //Default Time 12s
            ArrowTo(o, FromPoint, ToPoint, 12000);
        }

        private static void tClear_Tick(object sender, EventArgs e)
        {
            // Disabling first makes the timer one-shot, so the arrow is cleared only once.
            tClear.IsEnabled = false;
            Refresh();
        }

        public static void FlashControl(Control obj)
        {
            FlashControl(obj, Color.Red);
        }

        public static void FlashControl(Control obj, Color c)
        {          
            if (obj == null)
            {
                return;
            }

            // The Graphics and bounds are captured now, so later ticks draw over the
            // ClientRectangle the control had at call time.
            FlashGraphics = obj.CreateGraphics();
            FlashRectangle = obj.ClientRectangle;
            FlashObj = obj;
            FlashColor = c;
            FlashCount = 0;

            // The previous pen is disposed before its replacement is created.
            if (FlashPen != null)
                FlashPen.Dispose();
            FlashPen = new Pen(FlashColor, 15);

            t.Tick -= t_Tick;
            t.Tick += t_Tick;

            t.Interval = TimeSpan.FromMilliseconds(500);

            // Turning the timer off and then on restarts its interval, so a new flash begins with
            // fresh timing.
            if (t.IsEnabled == true)
            {
                t.IsEnabled = false;
            }
            t.IsEnabled = true;
        }
    }
}
