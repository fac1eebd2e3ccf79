// Stand-in for the OLE DB providers (System.Data.OleDb works on Windows only): the command runs on SQLite
// through Microsoft.Data.Sqlite, its positional '?' parameters bound in the order they are added.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbCommand : IDisposable
    {
        internal readonly SqliteCommand Command;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            // Numbers each '?' outside quoted literals as ?1, ?2, ..., the names that Parameters gives the values.
            int position = 0;
            Command = new SqliteCommand(Regex.Replace(cmdText, @"'[^']*'|\?", m => m.Value == "?" ? "?" + ++position : m.Value), connection.Connection);
            Parameters = new OleDbParameterCollection(Command.Parameters);
        }

        public OleDbParameterCollection Parameters { get; }

        public object ExecuteScalar()
        {
            return Command.ExecuteScalar();
        }

        public int ExecuteNonQuery()
        {
            return Command.ExecuteNonQuery();
        }

        public void Dispose()
        {
            Command.Dispose();
        }
    }

    public class OleDbParameterCollection
    {
        private readonly SqliteParameterCollection parameters;

        internal OleDbParameterCollection(SqliteParameterCollection parameters)
        {
            this.parameters = parameters;
        }

        // As in OLE DB, the name is not used: the value binds to the next '?'.
        public void AddWithValue(string parameterName, object value)
        {
            // Returns no OleDbParameter, unlike System.Data.OleDb, whose AddWithValue returns the
            // added one.
            parameters.AddWithValue("?" + (parameters.Count + 1), value);
        }
    }
}
