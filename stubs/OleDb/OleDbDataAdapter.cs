// Stands in for System.Data.OleDb.OleDbDataAdapter and OleDbCommandBuilder: fill and update run
// through SqlDataAdapter and SqlCommandBuilder.
using System.Data.SqlClient;

namespace System.Data.OleDb
{
    public sealed class OleDbDataAdapter : IDisposable
    {
        internal readonly SqlDataAdapter Sql = new SqlDataAdapter();

        public OleDbDataAdapter()
        {
        }

        public OleDbCommand SelectCommand { get; set; }

        public OleDbCommand InsertCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            Sql.SelectCommand = SelectCommand.Prepared();
            return OleDbException.Run(() => Sql.Fill(dataTable));
        }

        public int Fill(DataSet dataSet)
        {
            Sql.SelectCommand = SelectCommand.Prepared();
            return OleDbException.Run(() => Sql.Fill(dataSet));
        }

        public int Update(DataRow[] dataRows)
        {
            Sql.InsertCommand = InsertCommand == null ? null : InsertCommand.Prepared();
            return OleDbException.Run(() => Sql.Update(dataRows));
        }

        public void Dispose()
        {
            Sql.Dispose();
        }
    }

    public sealed class OleDbCommandBuilder
    {
        private readonly OleDbDataAdapter adapter;

        public OleDbCommandBuilder()
        {
        }

        /// <summary>
        /// Unlike the real builder, this one does not hook the adapter's updates: Update runs only
        /// an InsertCommand set on the adapter, and none is generated.
        /// </summary>
        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            this.adapter = adapter;
        }

        public OleDbCommand GetInsertCommand()
        {
            adapter.Sql.SelectCommand = adapter.SelectCommand.Prepared();
            return new OleDbCommand(OleDbException.Run(() => new SqlCommandBuilder(adapter.Sql).GetInsertCommand()));
        }
    }
}
