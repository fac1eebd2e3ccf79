// Stand-in for the OLE DB providers (System.Data.OleDb works on Windows only): fills a DataTable with the rows
// of its SelectCommand, run on SQLite through Microsoft.Data.Sqlite.
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbDataAdapter : IDisposable
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public OleDbCommand SelectCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            // Needs it open; OleDbDataAdapter.Fill opens a closed one.
            using (SqliteDataReader reader = SelectCommand.Command.ExecuteReader())
            {
                dataTable.Load(reader);
            }
            return dataTable.Rows.Count;
        }

        public void Dispose()
        {
            SelectCommand.Dispose();
        }
    }
}
