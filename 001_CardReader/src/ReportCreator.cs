/*
 * Loads a report definition XML template into one XmlDocument kept by the instance, edits that
 * document in place to add data fields, and writes the result to a new file. The constructor must
 * succeed first: it either parses the template or throws, so later calls always work on a loaded
 * document. Each AddField call changes the same in-memory document and then saves all of it, so
 * fields build up across calls and each saved file holds every earlier addition.
 */
using System;
using System.Linq;
using System.Xml;
using System.IO;

namespace CardReader
{
    class ReportCreator
    {
        /// <summary>
        /// Markup fragments held as plain strings; they use the rd prefix, which resolves only
        /// inside a document that declares it.
        /// </summary>
        private string HeaderString = "<CellContents><Textbox Name=\"Textbox1\"><CanGrow>true</CanGrow><KeepTogether>true</KeepTogether><Paragraphs><Paragraph><TextRuns><TextRun><Value>Company</Value><Style /></TextRun></TextRuns><Style /></Paragraph></Paragraphs><rd:DefaultName>Textbox1</rd:DefaultName><Style><Border><Color>LightGrey</Color><Style>Solid</Style></Border><PaddingLeft>2pt</PaddingLeft><PaddingRight>2pt</PaddingRight><PaddingTop>2pt</PaddingTop><PaddingBottom>2pt</PaddingBottom></Style></Textbox></CellContents></TablixCell>";
        private string FieldString = "<Field Name=\"Company\"><DataField>Company</DataField><rd:TypeName>System.String</rd:TypeName></Field>";
        private string DetailsString = "<TablixCell><CellContents><Textbox Name=\"Company\"><CanGrow>true</CanGrow><KeepTogether>true</KeepTogether><Paragraphs><Paragraph><TextRuns><TextRun><Value>=Fields!Company.Value</Value><Style /></TextRun></TextRuns><Style /></Paragraph></Paragraphs><rd:DefaultName>Company</rd:DefaultName><Style><Border><Color>LightGrey</Color><Style>Solid</Style></Border><PaddingLeft>2pt</PaddingLeft><PaddingRight>2pt</PaddingRight><PaddingTop>2pt</PaddingTop><PaddingBottom>2pt</PaddingBottom></Style></Textbox></CellContents></TablixCell>";
        private string MemberString = "<TablixMember />";
        private string ParameterString = "<ReportParameter Name=\"LogoFile\"><DataType>String</DataType><AllowBlank>true</AllowBlank><Prompt>Report_Parameter_0</Prompt></ReportParameter>";
        private string TmpName = "";
        /// <summary>
        /// The shared document. The constructor fills it, and AddField changes and saves it; it is
        /// never reloaded, so changes last for the lifetime of the object.
        /// </summary>
        private System.Xml.XmlDocument report = new XmlDocument();
        public ReportCreator(string TemplateFileName)
        {
            // A missing template throws. A template that exists but fails to load also throws.
            if (File.Exists(TemplateFileName))
            {
                TmpName = TemplateFileName;
                try
                {
                    // Parses the template into the shared document that AddField later edits.
                    report.Load(TemplateFileName);
                }
                catch (Exception ex)
                {
                    throw new Exception("Report template file could not be loaded", ex);
                }
            }
            else
            {
                throw new Exception("Report template file not found");
            }
        }
        public int AddColumn(string Name, string Caption, double ColumnWidth, string NewReport)
        {
            int ret = 0;
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(report.NameTable);
            // Add the namespace.  
            nsmgr.AddNamespace("ab", "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");
            nsmgr.AddNamespace("cd", "http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition");

            XmlNodeList Reports = report.GetElementsByTagName("Report");
            XmlNode reportNode = report.DocumentElement.SelectSingleNode("TablixColumns", nsmgr);
            XmlElement child = report.CreateElement("TablixColumn", report.DocumentElement.NamespaceURI);

            return ret;
        }
        public int AddField(string Name, string DataType, string NewReport)
        {
            int ret = 0;
            // If the template has no element named Report, nothing is added or saved, and 0 is
            // returned.
            XmlNodeList Reports = report.GetElementsByTagName("Report");
            if (Reports != null && Reports.Count > 0)
            {
                XmlNode rptNode = Reports[0];

                // GetElementsByTagName matches the qualified name anywhere in the document, so the
                // new field goes into the first Fields element in document order; if none exists,
                // the file is still saved, unchanged.
                XmlNodeList FieldsCollection = report.GetElementsByTagName("Fields");
                if(FieldsCollection!=null && FieldsCollection.Count>0)
                {
                    XmlNode FieldsNode = FieldsCollection[0];
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(report.NameTable);
                    // Add the namespace.  
                    nsmgr.AddNamespace("ab", "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");
                    nsmgr.AddNamespace("cd", "http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition");

                    // The element is created in the root's namespace so it matches the template's
                    // report elements instead of landing in the empty namespace. For example,
                    // AddField("Amount","System.Decimal","out.rdl") produces <Field
                    // Name="Amount"><DataField>Amount</DataField><rd:DataType>System.Decimal</rd:DataType></Field>.
                    XmlElement child = report.CreateElement("Field", report.DocumentElement.NamespaceURI);
                    XmlAttribute attr = report.CreateAttribute("Name");
                    attr.Value = Name;
                    child.Attributes.Append(attr);
                    XmlElement Child1 = report.CreateElement("DataField", report.DocumentElement.NamespaceURI);
                    Child1.InnerText = Name; 
                    XmlElement Child2 = report.CreateElement("rd:DataType", "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");
                    Child2.InnerText = DataType;
                    child.AppendChild(Child1);
                    child.AppendChild(Child2);
                    FieldsCollection[0].AppendChild(child);

                }
                string NewFile = NewReport;
                // Save overwrites any existing file at NewReport. Names are not checked, so adding
                // the same name twice gives two Field elements.
                report.Save(NewFile);
            }
            // Every path that does not throw returns 0.
            return ret;
        }
    }
}
