// Stands in for the Crystal Reports runtime (CrystalDecisions.CrystalReports.Engine and
// CrystalDecisions.Windows.Forms). It never reads the .rpt file: it keeps the file name, the data source
// and the texts the code sets, and the viewer shows them (texts as a caption, data in a grid).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument
    {
        internal string FileName = "";
        internal object DataSource;

        public ReportDefinition ReportDefinition { get; } = new ReportDefinition();

        public void Load(string filename)
        {
            // A missing file throws FileNotFoundException here, where the real Load raises a
            // LoadSaveReportException.
            if (!File.Exists(filename))
                throw new FileNotFoundException(filename);
            FileName = filename;
        }

        public void SetDataSource(object dataSource)
        {
            DataSource = dataSource;
        }

        internal IEnumerable<string> Titles()
        {
            return new[] { Path.GetFileNameWithoutExtension(FileName.Replace('\\', '/')) }.Concat(
                ReportDefinition.Sections.All.SelectMany(s => s.ReportObjects.All).OfType<TextObject>().Select(t => t.Text));
        }
    }

    public class ReportDefinition
    {
        public Sections Sections { get; } = new Sections();
    }

    /// <summary>Without the .rpt file the sections and objects are the ones the code names, made on first use.</summary>
    public class Sections
    {
        internal readonly List<Section> All = new List<Section>();

        public Section this[string name]
        {
            get
            {
                Section s = All.Find(x => x.Name == name);
                if (s == null)
                    All.Add(s = new Section { Name = name });
                return s;
            }
        }
    }

    public class Section
    {
        public string Name { get; internal set; }

        public ReportObjects ReportObjects { get; } = new ReportObjects();
    }

    public class ReportObjects
    {
        internal readonly List<ReportObject> All = new List<ReportObject>();

        public ReportObject this[string name]
        {
            get
            {
                ReportObject o = All.Find(x => x.Name == name);
                if (o == null)
                    All.Add(o = new TextObject { Name = name });
                return o;
            }
        }
    }

    public abstract class ReportObject
    {
        public string Name { get; internal set; }
    }

    public class TextObject : ReportObject
    {
        public string Text { get; set; } = "";
    }
}

namespace CrystalDecisions.Windows.Forms
{
    public class CrystalReportViewer : UserControl
    {
        private readonly Label caption = new Label();
        private readonly DataGridView grid;

        public CrystalReportViewer()
        {
            grid = ReportOutput.Grid(this, caption);
        }

        public int ActiveViewIndex { get; set; }

        /// <summary>
        /// Neither selection formula is applied here: refresh, print and export always show every
        /// row of the data source, while the real viewer filters records by them.
        /// </summary>
        public string SelectionFormula { get; set; } = "";

        public string ViewTimeSelectionFormula { get; set; } = "";

        public object ReportSource { get; set; }

        public void RefreshReport()
        {
            ReportDocument doc = ReportSource as ReportDocument;
            caption.Text = doc == null ? "" : string.Join("  ", doc.Titles().Where(t => t.Length > 0));
            grid.DataSource = doc == null ? null : doc.DataSource;
        }

        public void PrintReport()
        {
            if (ReportSource is ReportDocument doc)
                ReportOutput.Print(ReportOutput.Lines(doc.Titles(), doc.DataSource));
        }

        /// <summary>
        /// Offers only PDF and Excel text here, where the real viewer's export dialog lists further
        /// formats such as Word.
        /// </summary>
        public void ExportReport()
        {
            if (ReportSource is ReportDocument doc)
                ReportOutput.Export(ReportOutput.Lines(doc.Titles(), doc.DataSource));
        }
    }
}
