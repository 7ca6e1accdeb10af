// Stands in for Microsoft.Reporting.WinForms (ReportViewer with its LocalReport). It never reads the
// .rdlc file: it keeps the report name, the parameters and the data sources the code hands over and
// shows the first data source in a grid, the report name and parameters as a caption.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CrystalDecisions.Shared;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode
    {
        Normal,
        PrintLayout
    }

    public enum ZoomMode
    {
        Percent,
        PageWidth
    }

    public class ReportViewer : UserControl
    {
        private readonly Label caption = new Label();
        private readonly DataGridView grid;

        public ReportViewer()
        {
            grid = ReportOutput.Grid(this, caption);
            LocalReport = new LocalReport(this);
        }

        public LocalReport LocalReport { get; }

        public DisplayMode DisplayMode { get; private set; }

        /// <summary>
        /// Stored only; like DisplayMode it changes nothing on screen.
        /// </summary>
        public ZoomMode ZoomMode { get; set; }

        /// <summary>
        /// Only stores the mode: the grid looks the same, where the real viewer switches to a paged
        /// print preview.
        /// </summary>
        public void SetDisplayMode(DisplayMode mode)
        {
            DisplayMode = mode;
        }

        public void RefreshReport()
        {
            caption.Text = string.Join("  ", LocalReport.Titles());
            grid.DataSource = LocalReport.Data;
        }

        public DialogResult PrintDialog()
        {
            // Prints plain text lines without the report layout and shows no preview first; the
            // print dialog's result is returned.
            return ReportOutput.Print(LocalReport.Lines());
        }
    }

    public class LocalReport
    {
        private readonly ReportViewer viewer;
        private readonly List<ReportParameter> parameters = new List<ReportParameter>();

        internal LocalReport(ReportViewer viewer)
        {
            this.viewer = viewer;
        }

        public string ReportPath { get; set; }

        public string ReportEmbeddedResource { get; set; }

        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();

        /// <summary>A parameter given again replaces the earlier value of that name.</summary>
        public void SetParameters(IEnumerable<ReportParameter> values)
        {
            foreach (ReportParameter p in values)
            {
                parameters.RemoveAll(x => x.Name == p.Name);
                parameters.Add(p);
            }
        }

        public void Refresh()
        {
            viewer.RefreshReport();
        }

        public ReportPageSettings GetDefaultPageSettings()
        {
            return new ReportPageSettings();
        }

        /// <summary>format "PDF" or "EXCEL".</summary>
        public byte[] Render(string format)
        {
            // Formats the real LocalReport also renders, such as WORD or IMAGE, throw
            // NotSupportedException here.
            return ReportOutput.Render(format, Lines());
        }

        internal object Data
        {
            get { return DataSources.Count > 0 ? DataSources[0].Value : null; }
        }

        internal IEnumerable<string> Titles()
        {
            string name = string.IsNullOrEmpty(ReportPath) ? ReportEmbeddedResource : Path.GetFileNameWithoutExtension(ReportPath.Replace('\\', '/'));
            return new[] { name }.Concat(parameters.Select(p => p.Name + ": " + p.Value));
        }

        internal List<string> Lines()
        {
            return ReportOutput.Lines(Titles(), Data);
        }
    }

    public class ReportDataSource
    {
        public ReportDataSource()
        {
        }

        public ReportDataSource(string name, object dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    public class ReportParameter
    {
        internal readonly string Name;
        internal readonly string Value;

        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }

    /// <summary>Without the .rdlc file the page is the report designer's default Letter page.</summary>
    public class ReportPageSettings
    {
        internal ReportPageSettings()
        {
        }

        public PaperSize PaperSize { get; } = new PaperSize("Letter", 850, 1100);
    }
}
