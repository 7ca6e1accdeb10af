/*
 * Writes and reads a small XML file that describes a SQL Server connection, and turns its contents
 * into connection strings. CreateConnectionFile stores the server as plain text, and the catalog,
 * user name and password each passed through RijndaelCrypto.Encrypto twice. getConnectionEx and
 * getShortConnectString undo this with two Decrypto calls and cache the decoded values in the m_
 * fields. The read-only properties and GetSqlConnection then return those cached values. Readers
 * return an empty string when the file is missing, cannot be parsed, or lacks a required element,
 * and TestConnect opens and closes an OleDbConnection built from the default file.
 */
using System;
using System.Xml;
using System.IO;
using System.Data.OleDb;

namespace CardReader
{
    class CConnection
    {
        /// <summary>
        /// Folder prefix for the default file; the parameterless constructor leaves it empty, so
        /// the default path becomes just "\Data\Connection.cdt".
        /// </summary>
        private string m_Path = "";
        /// <summary>
        /// One instance serves every double encrypt and decrypt round in this class.
        /// </summary>
        private RijndaelCrypto rj = new RijndaelCrypto();

        /// <summary>
        /// These four values start empty and change only as a side effect of getConnectionEx or
        /// getShortConnectString, which sets all of them except m_Database.
        /// </summary>
        private string m_Account = "";
        private string m_Database = "";
        private string m_Password = "";
        private string m_Server = "";
        /// <summary>
        /// appPath has "\Data\Connection.cdt" appended directly, so it should not end in a
        /// backslash.
        /// </summary>
        public CConnection(string appPath)
        {
            m_Path = appPath;
        }

        public CConnection()
        {
        }

        ~CConnection()
        {
        }

        #region Property
        /// <summary>
        /// Returns the decoded user name from the most recent file read, or an empty string if no
        /// read has set it.
        /// </summary>
        public string Account
        {
            get
            {
                return m_Account;
            }
        }

        public string Database
        {
            get
            {
                return m_Database;
            }
        }

        public string Password
        {
            get
            {
                return m_Password;
            }
        }

        public string Server
        {
            get
            {
                return m_Server;
            }
        }

        /// <summary>
        /// True only when Connection.cdt holds &lt;WindowAccount&gt;1&lt;/WindowAccount&gt;, which
        /// CreateConnectionFile never writes.
        /// </summary>
        public bool isWindowAccount
        {
            get { return cStr.GetSet(m_Path + @"\Data\Connection.cdt", "Database/Connection", "WindowAccount", "0") == "1"; }
        }
        #endregion

        /// <summary>
        /// Returns an empty string on success and the exception message on failure, so callers test
        /// the result's length rather than catching.
        /// </summary>
        public string CreateConnectionFile(string sFilePath, string sServer, string sUser, string sPwd, string sDB)
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                // The empty CDATA sections give each element a text child, so the text() queries
                // below find a node whose Value can be set; without them SelectSingleNode would
                // return null.
                doc.LoadXml("<Database><Connection><Server><![CDATA[]]></Server><Catalog><![CDATA[]]></Catalog><UserName><![CDATA[]]></UserName><Password><![CDATA[]]></Password></Connection></Database>");

                XmlNode node = doc.SelectSingleNode("Database/Connection/Server/text()");
                // The server is left unencrypted, and the readers take it verbatim.
                node.Value = sServer;

                node = doc.SelectSingleNode("Database/Connection/Catalog/text()");
                // Two Encrypto rounds here must match the two Decrypto rounds in the readers, or
                // decoding fails.
                node.Value = rj.Encrypto(rj.Encrypto(sDB));

                node = doc.SelectSingleNode("Database/Connection/UserName/text()");
                node.Value = rj.Encrypto(rj.Encrypto(sUser));

                node = doc.SelectSingleNode("Database/Connection/Password/text()");
                node.Value = rj.Encrypto(rj.Encrypto(sPwd));

                doc.Save(sFilePath);
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Returns -1 when no connection string could be built, 0 when the connection opens, and
        /// the OleDbException's ErrorCode otherwise. Other exception types are not caught.
        /// </summary>
        public int TestConnect()
        {
            string sTmp = getConnection();
            OleDbConnection ocn = new OleDbConnection();

            if (sTmp.Length == 0)
                return -1;

            try
            {
                ocn.ConnectionString = sTmp;
                ocn.Open();
                ocn.Close();
                ocn.Dispose();
                return 0;
            }
            catch (OleDbException ex)
            {
                return ex.ErrorCode;
            }
        }

        /// <summary>
        /// Besides returning the string, this refreshes the cached account, database, password and
        /// server fields.
        /// </summary>
        public string getConnection()
        {
            return getConnectionEx(m_Path + @"\Data\Connection.cdt");
        }

        /// <summary>
        /// The array is ordered to line up with the markers #1 to #4, so reordering one without the
        /// other mismatches the fields.
        /// </summary>
        public string GenConnectString(string sServer, string sName, string sPwd, string sDB)
        {
            string connectionstring = "Provider=SQLOLEDB.1;Password=#1;Persist Security Info=True;User ID=#2;Initial Catalog=#3;Data Source=#4;Max Pool Size=512";
            connectionstring = cStr.ParamStr(connectionstring, new string[] { sPwd, sName, sDB, sServer });
            return connectionstring;
        }

        public string GenConnectString(string sFile)
        {
            return getConnectionEx(sFile);
        }

        /// <summary>
        /// No Initial Catalog is set, so the login's default database applies.
        /// </summary>
        public string getShortConnectString(string sServer, string sUser, string sPwd)
        {
            string connectionstring = "Provider=SQLOLEDB.1;Password=#1;Persist Security Info=True;User ID=#2;Data Source=#3;Max Pool Size=512";
            connectionstring = cStr.ParamStr(connectionstring, new string[] { sPwd, sUser, sServer });
            return connectionstring;
        }

        /// <summary>
        /// Follows the same parsing as getConnectionEx but skips Catalog, so m_Database is left as
        /// it was.
        /// </summary>
        public string getShortConnectString(string sFileName)
        {
            string dbFile = sFileName;
            String strconnect = "";

            if (!File.Exists(dbFile))
            {
                return "";
            }

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(dbFile);
                XmlNode outNode = doc.SelectSingleNode("Database/Connection/Password/text()");

                strconnect = "Provider=SQLOLEDB.1;";

                // The password is optional: a missing text node adds nothing, and an empty one
                // adds only Persist Security Info. UserName and Server are required.
                if (outNode != null)
                {
                    if (outNode.Value.Length > 0)
                    {
                        m_Password = rj.Decrypto(rj.Decrypto(outNode.Value));
                        strconnect += "Password=" + m_Password + ";Persist Security Info=True;";
                    }
                    else
                    {
                        strconnect += "Persist Security Info=true;";
                    }
                }

                outNode = doc.SelectSingleNode("Database/Connection/UserName/text()");
                if (outNode != null)
                {
                    if (outNode.Value.Length > 0)
                    {
                        m_Account = rj.Decrypto(rj.Decrypto(outNode.Value));
                        strconnect += "User ID=" + m_Account + ";";
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }

                outNode = doc.SelectSingleNode("Database/Connection/Server/text()");
                if (outNode != null)
                {
                    if (outNode.Value.Length > 0)
                    {
                        m_Server = outNode.Value;
                        strconnect += "Data Source=" + m_Server;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                    return "";
            }
            catch (Exception e)
            {
                return "";
            }
            return strconnect;
        }

        /// <summary>
        /// The string returned by getConnectionEx is discarded; only its cached fields are used. If
        /// that read stops early, the fields keep earlier values, which start as empty strings.
        /// There is no Provider part, unlike the OLE DB strings.
        /// </summary>
        public string GetSqlConnection(string sFileName)
        {
            getConnectionEx(sFileName);
            string strconnect = "Max Pool Size=512;Data Source=" + m_Server + ";Initial Catalog=" + m_Database + ";User ID=" + m_Account + " ;Password=" + m_Password;
            return strconnect;
        }

        public string GetSqlConnection()
        {
            return GetSqlConnection(m_Path + @"\Data\Connection.cdt");
        }

        /// <summary>
        /// Reads Password, UserName, Catalog and then Server, assigning each cached field as it
        /// goes, so a failure midway leaves the earlier fields updated. For example, with password
        /// p, user u, catalog d and server s, the result is "Provider=SQLOLEDB.1;Password=p;Persist
        /// Security Info=True;User ID=u;Initial Catalog=d;Data Source=s".
        /// </summary>
        public string getConnectionEx(string sFileName)
        {
            string dbFile = sFileName;
            String strconnect = "";

            if (!File.Exists(dbFile))
            {
                return "";
            }

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(dbFile);
                XmlNode outNode = doc.SelectSingleNode("Database/Connection/Password/text()");

                strconnect = "Provider=SQLOLEDB.1;";

                if (outNode != null)
                {
                    if (outNode.Value.Length > 0)
                    {
                        m_Password = rj.Decrypto(rj.Decrypto(outNode.Value));
                        strconnect += "Password=" + m_Password + ";Persist Security Info=True;";
                    }
                    else
                    {
                        strconnect += "Persist Security Info=true;";
                    }
                }

                outNode = doc.SelectSingleNode("Database/Connection/UserName/text()");
                if (outNode != null)
                {
                    if (outNode.Value.Length > 0)
                    {
                        m_Account = rj.Decrypto(rj.Decrypto(outNode.Value));
                        strconnect += "User ID=" + m_Account + ";";
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }

                outNode = doc.SelectSingleNode("Database/Connection/Catalog/text()");
                if (outNode != null)
                {
                    if (outNode.Value.Length > 0)
                    {
                        // A Catalog value that makes the double Decrypto throw is used verbatim as
                        // the database name, so a file holding a plain catalog still loads.
                        try
                        {
                            m_Database = rj.Decrypto(rj.Decrypto(outNode.Value));
                        }
                        catch (Exception e)
                        {
                            // 沿用舊版
                            m_Database = outNode.Value;
                        }
                        strconnect += "Initial Catalog=" + m_Database + ";";
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }

                outNode = doc.SelectSingleNode("Database/Connection/Server/text()");
                if (outNode != null)
                {
                    if (outNode.Value.Length > 0)
                    {
                        m_Server = outNode.Value;
                        // Data Source is appended last and has no trailing semicolon.
                        strconnect += "Data Source=" + m_Server;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                    return "";

            }
            catch (Exception e)
            {
                return "";
            }
            return strconnect;
        }
    }
}
