// Stand-in for the OLE DB providers (System.Data.OleDb works on Windows only): the connection string's
// Data Source, an MS Access file for Jet, is opened as a SQLite file through Microsoft.Data.Sqlite.
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Connection;

        public OleDbConnection(string connectionString)
        {
            // Only Data Source is read here; OLE DB also honours Provider.
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            // ReadWrite: like Jet, a missing database file is an error, not a new empty database.
            Connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = builder["Data Source"].ToString(), Mode = SqliteOpenMode.ReadWrite }.ToString());
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Close()
        {
            Connection.Close();
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }
}
