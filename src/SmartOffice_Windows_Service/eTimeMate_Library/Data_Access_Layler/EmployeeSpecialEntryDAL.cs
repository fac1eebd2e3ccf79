using System.Data;
using eTimeMate;

namespace eTimeMate_Library.Data_Access_Layler
{
    public class EmployeeSpecialEntryDAL : DatabaseGlobal
    {
        /// <summary>
        /// The OD entries of the comma-separated EmployeeIds that wait for approval.
        /// </summary>
        public DataTable GetEmployeeAppliedODEntry(string EmployeeIds)
        {
            DataTable dt = new DataTable();
            // EmployeeIds is placed unquoted into IN (...), as a comma-joined list like "2,6".
            eTime_FillDataTable("SELECT * FROM EmployeeSpecialEntries WHERE Status='Applied' AND EmployeeId IN (" + EmployeeIds + ")", "", dt);
            return dt;
        }
    }
}
