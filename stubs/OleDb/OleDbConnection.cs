// Stands in for System.Data.OleDb.OleDbConnection (Mono's throws NotImplementedException, even from its
// finalizer): the SQLOLEDB connection string loses its Provider= part and SqlClient does the work.
using System.Data.Common;
using System.Data.SqlClient;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        private string connectionString = "";
        private string translated = "";
        internal readonly SqlConnection Sql = new SqlConnection();
        internal OleDbDataReader Reader;

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString
        {
            get { return connectionString; }
            set
            {
                DbConnectionStringBuilder b = new DbConnectionStringBuilder();
                b.ConnectionString = value ?? "";
                b.Remove("Provider");
                translated = b.ConnectionString;
                Sql.ConnectionString = translated;
                connectionString = value ?? "";
            }
        }

        /// <summary>
        /// SQLOLEDB runs a command on a connection that a reader still holds over a new, implicit
        /// connection; that one comes back unopened, the rest get this connection.
        /// </summary>
        internal SqlConnection ForCommand()
        {
            if (Reader == null || Reader.IsClosed)
                return Sql;
            return new SqlConnection(translated);
        }

        public ConnectionState State
        {
            get { return Sql.State; }
        }

        public void Open()
        {
            OleDbException.Run(() => { Sql.Open(); return 0; });
        }

        public void Close()
        {
            Sql.Close();
        }

        public void Dispose()
        {
            Sql.Dispose();
        }
    }
}
