using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CardReader.Tests
{
    /// <summary>Project code built on the DevComponents stand-ins (run under Xvfb).</summary>
    public class ControlsTests
    {
        /// <summary>
        /// OnKeyDown is protected, so it is reached by reflection; this runs the control's own key
        /// handling without focus or a real keystroke.
        /// </summary>
        static void Press(Control c, Keys k)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(k) });
        }

        [Fact]
        public void CellEditorDateTimeInputHandsDatesInAndOutAsShortDateStrings()
        {
            using (CellEditorDateTimeInput ed = new CellEditorDateTimeInput())
            {
                // The 13:45 time must survive in Value, while CurrentValue hands back only the
                // short date.
                DateTime t = new DateTime(2024, 3, 5, 13, 45, 0);
                ed.CurrentValue = t.ToString();
                Assert.Equal(t, ed.Value);
                Assert.Equal(t.ToShortDateString(), ed.CurrentValue);
            }
        }

        [Fact]
        public void CellEditorDateTimeInputCompletesOnEnterAndCancelsOnEscape()
        {
            using (CellEditorDateTimeInput ed = new CellEditorDateTimeInput())
            {
                string seen = "";
                ed.EditComplete += (s, e) => seen += "complete;";
                ed.CancelEdit += (s, e) => seen += "cancel;";
                // Control+Enter must still complete, and Tab must raise neither event, so exactly
                // two entries are expected.
                Press(ed, Keys.Enter | Keys.Control);
                Press(ed, Keys.Escape);
                Press(ed, Keys.Tab);
                Assert.Equal("complete;cancel;", seen);
            }
        }
    }
}
