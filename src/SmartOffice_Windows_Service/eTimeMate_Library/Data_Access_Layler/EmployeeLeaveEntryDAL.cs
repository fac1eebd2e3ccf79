using System.Data;
using eTimeMate;

namespace eTimeMate_Library.Data_Access_Layler
{
    public class EmployeeLeaveEntryDAL : DatabaseGlobal
    {
        /// <summary>
        /// The leave entries of the comma-separated EmployeeIds that wait for approval.
        /// </summary>
        public DataTable GetEmployeeAppliedLeave(string EmployeeIds)
        {
            DataTable dt = new DataTable();
            // EmployeeIds goes into IN (...) as written, in the form
            // GetReportingEmployeesByManagerId gives, e.g. "2,6".
            eTime_FillDataTable("SELECT * FROM EmployeeLeaveEntries WHERE Status='Applied' AND EmployeeId IN (" + EmployeeIds + ")", "", dt);
            return dt;
        }
    }
}
