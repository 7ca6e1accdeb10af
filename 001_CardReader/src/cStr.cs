/*
 * Static helpers shared across the program: localized strings read from XML files, settings read
 * and written by XPath, date-time patterns, number parsing, next-id queries on SQL Server tables,
 * a width-weighted string length and a tab-separated grid export. Init must run first, because it
 * records the current culture and whether a matching language file exists. The two- and
 * three-argument GetStr overloads depend on that state. Every lookup reloads its XML file from
 * disk, so edits to a file are seen on the next call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using System.Windows.Forms;


namespace CardReader
{
    public static class cStr
    {
        public static String LanguageName="";
        public static int LanguageIndex;
        public static String LanguageFile;
        /// <summary>
        /// Set only by Init; while it is false, GetStr returns an empty string without reading the
        /// disk.
        /// </summary>
        private static bool hasLFile = false;
        public static void Init(String appPath)
        {
            try
            {
                LanguageName = System.Globalization.CultureInfo.CurrentCulture.Name;
                // The language file is named after the current culture in the application folder,
                // so culture en-US gives appPath\en-US.xml.
                LanguageFile = appPath + "\\" + System.Globalization.CultureInfo.CurrentCulture.Name + ".xml";
                LanguageIndex = System.Globalization.CultureInfo.CurrentCulture.LCID;
                hasLFile = true;
                // A missing file clears LanguageFile and turns off lookups, so callers fall back
                // to their default texts.
                if (!File.Exists(LanguageFile))
                {
                    LanguageFile = "";
                    hasLFile = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                hasLFile = false;
                LanguageFile = "";

            }
        }

        /// <summary>
        /// Reads the text of Table/Field under the document root and turns the two-character
        /// escapes \n, \b and \t into real control characters; a missing file or node yields
        /// Default.
        /// </summary>
        public static String GetSet(String sFile, String Table, String Field, String Default)
        {
            String res = "";
            XmlDocument doc = new XmlDocument();
            if (File.Exists(sFile))
            {
                doc.Load(sFile);
                XmlNode node;
                node = doc.SelectSingleNode(Table + "/" + Field + "/text()");
                if (node != null)
                {
                    res = node.Value;
                    res = res.Replace("\\n", "\n").Replace("\\b", "\b").Replace("\\t", "\t");
                }
                else res = Default;
                node = null;
                doc = null;
                return res;
            }
            else
            {
                return Default;
            }
        }

        /// <summary>
        /// Replaces the text of the first Field found at any depth under Table and saves the file.
        /// It returns -1 when the file is missing and 0 otherwise, including when no such node
        /// exists, in which case nothing is written.
        /// </summary>
        public static int WriteSet(String Table, String Field, String Value, String sFile)
        {
            int res = 0;
            if (!File.Exists(sFile))
            {
                return -1;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(sFile);
            XmlNode node;
            node = doc.SelectSingleNode(Table + "//" + Field + "/text()");
            if (node != null)
            {
                node.Value = Value;
                doc.Save(sFile);
            }
            return res;
        }

        /// <summary>
        /// Looks under the LanguageData root of the culture file and converts only the \n and \b
        /// escapes. It returns an empty string when Init found no file, when the file has since
        /// gone, or when the node is absent.
        /// </summary>
        public static String GetStr(String Table, String Field)
        {
            String res = "";
            XmlDocument doc = new XmlDocument();

            if (hasLFile == false)
            {
                doc = null;
                return "";
            }

            if (File.Exists(LanguageFile))
            {

                doc.Load(LanguageFile);
                XmlNode node;
                node = doc.SelectSingleNode("LanguageData/" + Table + "/" + Field + "/text()");
                if (node != null)
                {
                    res = node.Value;
                    res = res.Replace("\\n", "\n");
                    res = res.Replace("\\b", "\b");
                }
                node = null;
                doc = null;
            }
            return res;
        }

        /// <summary>
        /// Replaces #1 with the first argument, #2 with the second and so on, so ParamStr("#1 of
        /// #2", "3", "5") gives "3 of 5".
        /// </summary>
        public static String ParamStr(String str, params String[] args)
        {
            String res = str;
            Int32 idx = 0;
            foreach (String s in args)
            {
                res = res.Replace("#" + (idx + 1), s);
                idx++;
            }
            return res;
        }



        public static String DateTimeFormat
        {
            get {
                String res = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                // Forces a two-digit 24-hour hour: h becomes H, then HH: is shortened to H: so
                // that every H: can be widened to HH:. For example, "h:mm:ss tt" becomes "HH:mm:ss
                // tt".
                res = res + " " + DateTimeFormatInfo.CurrentInfo.LongTimePattern.Replace('h', 'H').Replace("HH:", "H:").Replace("H:", "HH:");
                return res;
            }
        }
        public static String DateFormat
        {
            get { return DateTimeFormatInfo.CurrentInfo.ShortDatePattern; }
        }

        /// <summary>
        /// An empty result, from a missing entry or an empty one, is replaced by sDefault.
        /// </summary>
        public static String GetStr(String Table, String Field, String sDefault)
        {
            String res = GetStr(Table, Field);
            if (res.Length == 0)
                return sDefault;
            else
                return res;
        }

        /// <summary>
        /// Unlike the other readers, this one finds Field at any depth under Table, converts no
        /// escapes, and throws when the file is missing instead of returning the default.
        /// </summary>
        public static String GetStr(String Table, String Field, String sDef, String sFile)
        {
            String res = "";
            XmlDocument doc = new XmlDocument();
            System.Exception excl = new System.Exception("File " + sFile + " is nod found");
            if (File.Exists(sFile))
            {
                doc.Load(sFile);
                // A missing node falls back to sDef.
                XmlNode node = doc.SelectSingleNode(Table + "//" + Field + "/text()");
                res = node != null ? node.Value : sDef;
                return res;
            }
            else
                throw excl;
        }

        public static double ToDouble(String s)
        {
            double res = 0;
            // Parses with the current culture; any failure, including null input, leaves 0.
            double.TryParse(s, out res);
            return res;
        }

        public static double ToDouble(String s, double Defautl)
        {
            double res = 0;
            bool br = false;
            // NumberStyles.Number allows a sign and thousands separators but no exponent. The null
            // provider means the current culture, and a failed parse returns the given default.
            br = double.TryParse(s, NumberStyles.Number, null, out res);
            if (br == true)
                return res;
            else return Defautl;
        }

        public static String FilterStr(String str)
        {
            // Doubles single quotes so the text can sit inside a quoted SQL literal, so O'Neil
            // becomes O''Neil.
            return str.Replace("'", "''");
        }

        public static T ConvertTo<T>(Object o, T t)
        {
            // This is a plain cast of o; t is never read and only lets the compiler infer T.
            return (T)o;
        }

        public static long GetNewID(SqlConnection cnn, string Table, string Field, bool BasedZero = false)
        {
            long res = 0;

            // With BasedZero an empty table yields 0 instead of 1, because one is added below.
            if (BasedZero)
                res = 0 - 1;

            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
                // Fetches the row with the highest value of Field; the table and field names are
                // placed in brackets rather than passed as parameters.
                cmd.CommandText = "SELECT TOP 1 [" + Field + "] FROM [" + Table + "] ORDER BY [" + Field + "] DESC";
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        res = long.Parse(reader[Field].ToString());
                    }
                }
            }
            // Adds one to the highest value found, so 41 gives 42 and an empty table gives 1.
            res = res + 1;

            return res;
        }

        public static string GetNewStringID(SqlConnection cnn, string Table, string Field, bool BasedZero = false)
        {
            string res = "0";

            if (BasedZero)
                res = "-1";

            using (SqlCommand cmd = new SqlCommand())
            {
                cmd.Connection = cnn;
                cmd.CommandText = "SELECT TOP 1 [" + Field + "] FROM [" + Table + "] ORDER BY [" + Field + "] DESC";
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        res = reader[Field].ToString();
                    }
                }
            }
            // The highest value must parse as a long. It is incremented as a number and returned
            // as text, so an empty table yields "1", or "0" with BasedZero.
            res = (long.Parse(res) + 1).ToString();

            return res;
        }

        /// <summary>
        /// UTF-16 little-endian stores each character's high byte second, so characters up to
        /// U+00FF count 1 and all others count 2. For example, "ab" plus one CJK character gives 4,
        /// and each half of a surrogate pair counts separately.
        /// </summary>
        public static int GetTrueLength(string s)
        {
            int res = 0;
            byte[] bytes = Encoding.Unicode.GetBytes(s);
            for (int i = 0; i < bytes.Length; i += 2)
            {
                if (bytes[i + 1] != 0)
                    res += 2;
                else
                    res++;
            }
            return res;
        }

        /// <summary>
        /// Saves the rows of a grid to a text file the user names: one line a row, its visible cells as shown,
        /// separated by tabs.
        /// </summary>
        public static void ExportGrid(DataGridView grid)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Text files (*.txt)|*.txt";
            dlg.RestoreDirectory = true;
            try
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (DataGridViewRow row in grid.Rows)
                    {
                        List<string> cells = new List<string>();
                        foreach (DataGridViewCell cell in row.Cells)
                            if (cell.OwningColumn.Visible)
                                cells.Add(Convert.ToString(cell.FormattedValue).Replace(Environment.NewLine, " "));
                        sb.AppendLine(string.Join("\t", cells));
                    }
                    File.WriteAllText(dlg.FileName, sb.ToString());
                    // Asks in the user's language when the CommonPlanDetails entry exists, and
                    // otherwise uses the default text.
                    if (MessageBox.Show(GetStr("CommonPlanDetails", "Exported", "File exported, do you want to open it now?"), "",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        System.Diagnostics.Process.Start(dlg.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure from the dialog, the write or opening the file is shown, and the
                // export stops.
                MessageBox.Show(ex.Message);
            }
            // Runs after the catch as well, so the dialog is released whether or not the export
            // succeeded.
            dlg.Dispose();
        }
    }

}
