// Stands in for CrystalDecisions.Shared (the code imports it and uses none of its types): holds what
// both report stand-ins share, a grid for the data and the print and export of its rows as text lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace CrystalDecisions.Shared
{
    public static class ReportOutput
    {
        internal static DataGridView Grid(Control host, Label caption)
        {
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
            caption.Dock = DockStyle.Top;
            caption.AutoSize = true;
            host.Controls.Add(grid);
            host.Controls.Add(caption);
            return grid;
        }

        /// <summary>The titles, then a header line and one line per row, the fields split by tabs.</summary>
        internal static List<string> Lines(IEnumerable<string> titles, object data)
        {
            List<string> lines = titles.Where(t => !string.IsNullOrEmpty(t)).ToList();
            if (data == null)
                return lines;
            PropertyDescriptor[] fields = ListBindingHelper.GetListItemProperties(data).Cast<PropertyDescriptor>().ToArray();
            lines.Add(string.Join("\t", fields.Select(f => f.Name)));
            foreach (object row in (IList)ListBindingHelper.GetList(data))
                lines.Add(string.Join("\t", fields.Select(f => Convert.ToString(f.GetValue(row)))));
            return lines;
        }

        /// <summary>
        /// Prints the title and data lines as plain text, one line each, not the report's layout; a
        /// cancelled dialog prints nothing and its result comes back.
        /// </summary>
        internal static DialogResult Print(List<string> lines)
        {
            using (PrintDocument doc = new PrintDocument())
            using (PrintDialog dlg = new PrintDialog { Document = doc, UseEXDialog = true })
            {
                DialogResult res = dlg.ShowDialog();
                if (res != DialogResult.OK)
                    return res;
                int next = 0;
                doc.PrintPage += (s, e) =>
                {
                    using (Font font = new Font(FontFamily.GenericSansSerif, 9))
                    using (StringFormat tabs = new StringFormat())
                    {
                        tabs.SetTabStops(0, new float[] { 100 });
                        float y = e.MarginBounds.Top, h = font.GetHeight(e.Graphics);
                        for (; next < lines.Count && y + h <= e.MarginBounds.Bottom; y += h)
                            e.Graphics.DrawString(lines[next++], font, Brushes.Black, e.MarginBounds.Left, y, tabs);
                        e.HasMorePages = next < lines.Count;
                    }
                };
                doc.Print();
                return res;
            }
        }

        /// <summary>"EXCEL": tab-separated Unicode text, which Excel opens; "PDF": the lines on A4 pages.</summary>
        internal static byte[] Render(string format, List<string> lines)
        {
            if (format == "EXCEL")
                return Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes(string.Join("\r\n", lines))).ToArray();
            if (format != "PDF")
                throw new NotSupportedException(format);
            // A fixed 60 lines a page with no wrapping: a line too long for the A4 page runs off
            // its edge instead of being laid out as the real renderers do.
            const int perPage = 60;
            int pages = Math.Max(1, (lines.Count + perPage - 1) / perPage);
            List<string> objs = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Count " + pages + " /Kids [" + string.Join(" ", Enumerable.Range(0, pages).Select(p => (4 + 2 * p) + " 0 R")) + "] >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            for (int p = 0; p < pages; p++)
            {
                StringBuilder text = new StringBuilder("BT /F1 9 Tf 12 TL 36 806 Td\n");
                foreach (string line in lines.Skip(p * perPage).Take(perPage))
                    text.Append('(').Append(new string(line.Select(c => c == '\t' ? ' ' : c < ' ' || c > '~' ? '?' : c).ToArray())
                        .Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
                text.Append("ET");
                objs.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objs.Add("<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream");
            }
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objs.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objs.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets)
                pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objs.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        internal static void Export(List<string> lines)
        {
            using (SaveFileDialog dlg = new SaveFileDialog { Filter = "PDF files (*.pdf)|*.pdf|Excel files (*.xls)|*.xls", RestoreDirectory = true })
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                    File.WriteAllBytes(dlg.FileName, Render(dlg.FilterIndex == 2 ? "EXCEL" : "PDF", lines));
            }
        }
    }
}
