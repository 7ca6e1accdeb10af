// Stands in for the StanyCalendarSelector control library: StanyDateSelector, a month on which days are
// picked (a click toggles a day, the arrows of the title row turn the month; picks stay across months),
// and TaskList, which the code only declares.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace StanyCalendarSelector
{
    public class StanyDateSelector : UserControl
    {
        private readonly SortedSet<DateTime> selected = new SortedSet<DateTime>();
        private int year = DateTime.Today.Year;
        private int month = DateTime.Today.Month;
        private string[] monthNames = DateTimeFormatInfo.InvariantInfo.AbbreviatedMonthNames;

        public StanyDateSelector()
        {
            DoubleBuffered = true;
            Size = new Size(210, 150);
        }

        public int Year
        {
            get { return year; }
            set { year = value; Invalidate(); }
        }

        public int Month
        {
            get { return month; }
            set { month = value; Invalidate(); }
        }

        public string[] MonthNames
        {
            get { return monthNames; }
            set { monthNames = value; Invalidate(); }
        }

        public DateTime[] SelectedDays
        {
            get { return selected.ToArray(); }
        }

        /// <summary>Row 0 is the title; the days fill rows 1 to 6, one column per weekday from Sunday.</summary>
        private Rectangle Cell(int row, int col)
        {
            int w = ClientSize.Width / 7, h = ClientSize.Height / 7;
            return new Rectangle(col * w, row * h, w, h);
        }

        private int FirstColumn
        {
            get { return (int)new DateTime(year, month, 1).DayOfWeek; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            TextRenderer.DrawText(e.Graphics, "<", Font, Cell(0, 0), ForeColor);
            TextRenderer.DrawText(e.Graphics, monthNames[month - 1] + " " + year, Font, Rectangle.Union(Cell(0, 1), Cell(0, 5)), ForeColor);
            TextRenderer.DrawText(e.Graphics, ">", Font, Cell(0, 6), ForeColor);
            for (int d = 1; d <= DateTime.DaysInMonth(year, month); d++)
            {
                int i = FirstColumn + d - 1;
                Rectangle r = Cell(1 + i / 7, i % 7);
                bool on = selected.Contains(new DateTime(year, month, d));
                if (on)
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, r);
                TextRenderer.DrawText(e.Graphics, d.ToString(), Font, r, on ? SystemColors.HighlightText : ForeColor);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int w = Math.Max(1, ClientSize.Width / 7), h = Math.Max(1, ClientSize.Height / 7);
            int col = e.X / w, row = e.Y / h;
            if (col > 6)
                return;
            if (row == 0)
            {
                if (col == 0 || col == 6)
                {
                    DateTime m = new DateTime(year, month, 1).AddMonths(col == 0 ? -1 : 1);
                    year = m.Year;
                    month = m.Month;
                    Invalidate();
                }
                return;
            }
            int day = (row - 1) * 7 + col - FirstColumn + 1;
            if (day < 1 || day > DateTime.DaysInMonth(year, month))
                return;
            DateTime picked = new DateTime(year, month, day);
            if (!selected.Remove(picked))
                selected.Add(picked);
            Invalidate();
        }
    }

    public class TaskList : ListBox
    {
    }
}
