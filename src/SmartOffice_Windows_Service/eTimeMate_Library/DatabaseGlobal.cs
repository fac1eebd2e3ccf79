/*
 * Base class for the data-access classes: each query opens its own OLE DB connection from the
 * eTimeMate connection string, fills the given table and then disposes both.
 */
using System.Configuration;
using System.Data;
using System.Data.OleDb;

namespace eTimeMate
{
    public class DatabaseGlobal
    {
        /// <summary>
        /// A missing eTimeMate entry makes the class fail to initialize on first use.
        /// </summary>
        protected static readonly string ConnectionString = ConfigurationManager.ConnectionStrings["eTimeMate"].ConnectionString;

        /// <summary>
        /// Fills objDataTable with the rows of cmdText (no caller passes a FilterExpression).
        /// </summary>
        public void eTime_FillDataTable(string cmdText, string FilterExpression, DataTable objDataTable)
        {
            using (OleDbConnection conn = new OleDbConnection(ConnectionString))
            {
                conn.Open();
                using (OleDbDataAdapter sda = new OleDbDataAdapter(cmdText, conn))
                {
                    // Rows are added to whatever the table already holds.
                    sda.Fill(objDataTable);
                }
            }
        }
    }
}
