/*
 * Drives three project controls without real input, calling their protected handlers and a
 * non-public constructor through reflection. CellEditorDateTimeInput is checked for how its date
 * text goes in and comes out, and for which keys end an edit; PhotoInfoPanel for how hovering and
 * clicking its inner strip reach the panel; Map for where it paints into a larger image. Every
 * control or bitmap sits in a using block, so it is disposed even when an assertion fails.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CardReader.Tests
{
    /// <summary>Project code built on the DevComponents stand-ins (run under Xvfb).</summary>
    public class ControlsTests
    {
        static void Press(Control c, Keys k)
        {
            // OnKeyDown is protected on Control, so it is found by reflection and invoked with the
            // key. The control reacts as to a key press without needing focus or a running message
            // loop.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyEventArgs(k) });
        }

        [Fact]
        public void CellEditorDateTimeInputHandsDatesInAndOutAsShortDateStrings()
        {
            using (CellEditorDateTimeInput ed = new CellEditorDateTimeInput())
            {
                DateTime t = new DateTime(2024, 3, 5, 13, 45, 0);
                // The value goes in as the culture's full date-and-time text. Value keeps the time
                // of day, while CurrentValue reads back only the short date.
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
                // Ctrl+Enter completes the edit and Escape cancels it. Tab raises neither event,
                // so seen ends with exactly those two entries, in that order.
                Press(ed, Keys.Enter | Keys.Control);
                Press(ed, Keys.Escape);
                Press(ed, Keys.Tab);
                Assert.Equal("complete;cancel;", seen);
            }
        }

        /// <summary>The two grids fill the panel: the pointer entering them lights it, and a click on the strip selects it.</summary>
        [Fact]
        public void PhotoInfoPanelIsLitAndSelectedThroughItsGrids()
        {
            using (PhotoInfoPanel panel = new PhotoInfoPanel())
            {
                TableLayoutPanel strip = Reflect.Get<TableLayoutPanel>(panel, "tp1");
                // The strip's own OnMouseEnter is raised, not the panel's. The panel's state field
                // reading 1 shows that the pointer on its child reached it.
                Reflect.Call(strip, "OnMouseEnter", EventArgs.Empty);
                Assert.Equal(1, Reflect.Get<int>(panel, "state"));
                Reflect.Call(strip, "OnClick", EventArgs.Empty);
                Assert.True(panel.IsSelected);
            }
        }

        /// <summary>Draw paints the map, at its zoom, into the container image.</summary>
        [Fact]
        public void MapIsDrawnIntoItsContainer()
        {
            using (Bitmap map = new Bitmap(4, 4))
            using (Bitmap container = new Bitmap(8, 8))
            {
                using (Graphics g = Graphics.FromImage(map)) g.Clear(Color.Red);
                // This constructor is not public, so it is looked up by its exact parameter types,
                // Bitmap then Image.
                object m = typeof(Map).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Bitmap), typeof(Image) }, null).Invoke(new object[] { map, container });
                Reflect.Call(m, "Draw");
                // The 4x4 red map is expected to cover pixel (2,2) of the 8x8 container. Pixel
                // (6,6) must keep the alpha of 0 that a new bitmap starts with.
                Assert.Equal(Color.Red.ToArgb(), container.GetPixel(2, 2).ToArgb());
                Assert.Equal(0, container.GetPixel(6, 6).A);
            }
        }
    }
}
