using System.Data;
using System.Linq;
using eTimeMate;

namespace eTimeMate_Library.Data_Access_Layler
{
    public class EmployeeDAL : DatabaseGlobal
    {
        /// <summary>
        /// The EmployeeIds of the employees who report to the manager, comma-separated.
        /// </summary>
        public string GetReportingEmployeesByManagerId(string ReportingManagerId)
        {
            DataTable dt = new DataTable();
            eTime_FillDataTable("SELECT EmployeeId FROM EmployeeReportingManagers WHERE ReportingManagerId=" + ReportingManagerId, "", dt);
            // Joins the ids in row order, e.g. rows 2 and 6 give "2,6"; with no reports the result
            // is empty.
            return string.Join(",", dt.Rows.Cast<DataRow>().Select(dr => dr["EmployeeId"]));
        }
    }
}
