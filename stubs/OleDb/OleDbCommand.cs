// Stands in for System.Data.OleDb.OleDbCommand and its parameters: the command runs as a SqlCommand,
// each `?` marker becoming the positional parameter @p0, @p1 ..., and a stored-procedure call
// (`{ CALL name(...) }`, or CommandType.StoredProcedure with "name(...)" or a bare name) becoming EXEC.
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand : IDisposable
    {
        private readonly SqlCommand builtCommand;

        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText)
        {
            CommandText = cmdText;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection) : this(cmdText)
        {
            Connection = connection;
        }

        /// <summary>A command SqlCommandBuilder made; it runs as it stands.</summary>
        internal OleDbCommand(SqlCommand builtCommand)
        {
            this.builtCommand = builtCommand;
        }

        public string CommandText { get; set; } = "";

        public CommandType CommandType { get; set; } = CommandType.Text;

        public OleDbConnection Connection { get; set; }

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public int ExecuteNonQuery()
        {
            return OleDbException.Run(() =>
            {
                SqlCommand c = Prepared();
                if (!Implicit(c))
                    return c.ExecuteNonQuery();
                using (c.Connection)
                {
                    c.Connection.Open();
                    return c.ExecuteNonQuery();
                }
            });
        }

        public OleDbDataReader ExecuteReader()
        {
            return OleDbException.Run(() =>
            {
                SqlCommand c = Prepared();
                if (!Implicit(c))
                    return Connection.Reader = new OleDbDataReader(c.ExecuteReader());
                c.Connection.Open();
                return new OleDbDataReader(c.ExecuteReader(CommandBehavior.CloseConnection));
            });
        }

        public void Dispose()
        {
        }

        private bool Implicit(SqlCommand c)
        {
            return Connection != null && c.Connection != Connection.Sql;
        }

        /// <summary>A SqlCommand for the text and parameters as they stand now.</summary>
        internal SqlCommand Prepared()
        {
            if (builtCommand != null)
                return builtCommand;
            SqlCommand c = new SqlCommand(Translate(), Connection == null ? null : Connection.ForCommand());
            for (int i = 0; i < Parameters.Count; i++)
                c.Parameters.AddWithValue("@p" + i, Parameters[i].Value ?? DBNull.Value);
            return c;
        }

        private string Translate()
        {
            string text = CommandText.Trim();
            Match call = Regex.Match(text, @"^\{\s*CALL\s+(.*)\}$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (call.Success)
                text = call.Groups[1].Value.Trim();
            else if (CommandType != CommandType.StoredProcedure)
                return Positional(text);
            int open = text.IndexOf('(');
            if (open < 0)
                return Positional("EXEC " + text + " " + string.Join(",", new string('?', Parameters.Count).ToCharArray()));
            return Positional("EXEC " + text.Substring(0, open).Trim() + " " + text.Substring(open + 1, text.LastIndexOf(')') - open - 1));
        }

        /// <summary>Numbers the `?` markers that stand outside quotes and brackets.</summary>
        private static string Positional(string text)
        {
            StringBuilder sb = new StringBuilder();
            int n = 0;
            char close = '\0';
            foreach (char c in text)
            {
                if (close != '\0')
                {
                    if (c == close)
                        close = '\0';
                }
                else if (c == '\'' || c == '"')
                    close = c;
                else if (c == '[')
                    close = ']';
                else if (c == '?')
                {
                    sb.Append("@p").Append(n++);
                    continue;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public sealed class OleDbParameter
    {
        public string ParameterName { get; set; }

        public object Value { get; set; }
    }

    /// <summary>Bound by position; the names are kept but not used.</summary>
    public sealed class OleDbParameterCollection
    {
        private readonly List<OleDbParameter> items = new List<OleDbParameter>();

        public int Count
        {
            get { return items.Count; }
        }

        public OleDbParameter this[int index]
        {
            get { return items[index]; }
        }

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            OleDbParameter p = new OleDbParameter { ParameterName = parameterName, Value = value };
            items.Add(p);
            return p;
        }

        public void Clear()
        {
            items.Clear();
        }
    }
}
