// Stands in for System.Data.OleDb.OleDbException: carries the message and error code of the
// SqlException that the SqlClient call underneath raised.
using System.Data.Common;
using System.Data.SqlClient;

namespace System.Data.OleDb
{
    public sealed class OleDbException : DbException
    {
        private OleDbException(SqlException e) : base(e.Message, e.ErrorCode)
        {
        }

        internal static T Run<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (SqlException e)
            {
                throw new OleDbException(e);
            }
        }
    }
}
