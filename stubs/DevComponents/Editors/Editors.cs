// Stands in for the DevComponents Editors suite: date/time, integer and number inputs, combo items.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;

namespace DevComponents.Editors
{
    public enum eDateTimePickerFormat { Long, Custom }

    public class ComboItem
    {
        public string Text { get; set; }
        public override string ToString() { return Text; }
    }

    public class IntegerInput : NumericUpDown
    {
        public IntegerInput() { Minimum = int.MinValue; Maximum = int.MaxValue; }
        public new int Value { get { return (int)base.Value; } set { base.Value = value; } }
    }

    public class DoubleInput : NumericUpDown
    {
        public DoubleInput() { DecimalPlaces = 2; Minimum = -1000000000; Maximum = 1000000000; }
        public new double Value { get { return (double)base.Value; } set { base.Value = (decimal)value; } }
        public double MinValue { get { return (double)Minimum; } set { Minimum = (decimal)value; } }
        public double MaxValue { get { return (double)Maximum; } set { Maximum = (decimal)value; } }
    }
}

namespace DevComponents.Editors.DateTimeAdv
{
    public class DateTimeInput : DateTimePicker, ISupportInitialize
    {
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public InputButtonSettings ButtonDropDown { get; } = new InputButtonSettings();
        public MonthCalendarItem MonthCalendar { get; } = new MonthCalendarItem();

        public new eDateTimePickerFormat Format
        {
            get { return base.Format == DateTimePickerFormat.Custom ? eDateTimePickerFormat.Custom : eDateTimePickerFormat.Long; }
            set { base.Format = value == eDateTimePickerFormat.Custom ? DateTimePickerFormat.Custom : DateTimePickerFormat.Long; }
        }

        // A value set by code is taken as given: the allowed range widens to hold it.
        public new DateTime Value
        {
            get { return base.Value; }
            set
            {
                // MinDate cannot go below DateTimePicker.MinimumDateTime, so a value set before
                // that year still throws here, just as it does on the WinForms picker.
                if (value < MinDate) MinDate = value;
                if (value > MaxDate) MaxDate = value;
                base.Value = value;
            }
        }

        public event EventHandler ValueObjectChanged;

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            if (ValueObjectChanged != null) ValueObjectChanged(this, e);
        }

        void ISupportInitialize.BeginInit() { SuspendLayout(); }
        void ISupportInitialize.EndInit() { ResumeLayout(); }
    }

    // The drop-down calendar's settings; the stand-in's calendar is the picker's own.
    public class MonthCalendarItem
    {
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public ElementStyle CommandsBackgroundStyle { get; } = new ElementStyle();
        public ElementStyle NavigationBackgroundStyle { get; } = new ElementStyle();
        public DateTime[] AnnuallyMarkedDates { get; set; }
        public DateTime[] MonthlyMarkedDates { get; set; }
        public DateTime[] MarkedDates { get; set; }
        public DateTime DisplayMonth { get; set; }
        public bool ClearButtonVisible { get; set; }
        public bool TodayButtonVisible { get; set; }
        public bool ShowTodayMarker { get; set; }
    }

    public class MonthCalendarAdv : MonthCalendar
    {
    }
}
