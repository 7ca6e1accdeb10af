// Stands in for System.Data.OleDb.OleDbDataReader: reads through the SqlDataReader underneath.
using System.Data.SqlClient;

namespace System.Data.OleDb
{
    public sealed class OleDbDataReader : IDisposable
    {
        private readonly SqlDataReader sql;

        internal OleDbDataReader(SqlDataReader reader)
        {
            sql = reader;
        }

        public object this[int ordinal]
        {
            get { return sql[ordinal]; }
        }

        public object this[string name]
        {
            get { return sql[name]; }
        }

        public bool HasRows
        {
            get { return sql.HasRows; }
        }

        /// <summary>
        /// Public on the real reader; internal here, read by the connection to see whether a reader
        /// still holds it.
        /// </summary>
        internal bool IsClosed
        {
            get { return sql.IsClosed; }
        }

        public int FieldCount
        {
            get { return sql.FieldCount; }
        }

        public bool Read()
        {
            return OleDbException.Run(() => sql.Read());
        }

        public void Close()
        {
            sql.Close();
        }

        public void Dispose()
        {
            sql.Dispose();
        }
    }
}
