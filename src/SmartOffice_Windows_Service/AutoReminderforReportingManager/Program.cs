/*
 * Runs as a console job whose Main checks four boolean appSettings flags and runs each enabled
 * task in a fixed order: reminder mails to reporting managers, device status mails, queuing a
 * REBOOT command per device, and queuing a CHECK command per device. The reminder task works
 * through the eTimeMate data-access classes and logs to AutoReminderLog.txt. The other three read
 * WebPath.txt to set FileDirectory, then call GetConnectionstring, which reads
 * DatabaseSettings.txt from that folder and builds an OLE DB connection string. These three tasks
 * query the Devices, DeviceCommands and MailDetails tables directly and log to Log.txt. The two
 * queuing tasks insert a Pending command only for devices that have no command with that title
 * yet, then delete that title's Success rows.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

using System.Data;
using eTimeMate_Library.Data_Access_Layler;
using eTimeMate;
using eTimeMate_Library.ClassObj;
using eTimeMate_Library;
using System.Data.OleDb;
using System.Security.Cryptography;

namespace AutoReminderforReportingManager
{
    class Program
    {
        /// <summary>
        /// Set from the first line of WebPath.txt by each device task. GetConnectionstring reads
        /// it, so it must be assigned before that call.
        /// </summary>
        static string FileDirectory = "";
        static string MainConnectionString;
        /// <summary>
        /// Assigned by GetConnectionstring from the first line of DatabaseSettings.txt. Its value
        /// selects the Access, SQL Server or fallback provider branch.
        /// </summary>
        static string DatabaseType;
        /// <summary>
        /// A task is skipped when its key is absent. A value that Convert.ToBoolean cannot parse
        /// throws and ends Main, so no later task runs. An uncaught exception from one task also
        /// prevents the tasks after it from running.
        /// </summary>
        static void Main(string[] args)
        {
            if (ConfigurationManager.AppSettings["ReminderMail"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["ReminderMail"]))
            {
                ReminderMail();
            }
            if (ConfigurationManager.AppSettings["AutoMailDeviceStatus"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["AutoMailDeviceStatus"]))
            {
                AutoMailDeviceStatus();
            }
            if (ConfigurationManager.AppSettings["AutoRestartDevice"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["AutoRestartDevice"]))
            {
                AutoRestartDevice();   
            }
            if (ConfigurationManager.AppSettings["AutodownloadLogsUsingResetCommand"] != null && Convert.ToBoolean(ConfigurationManager.AppSettings["AutodownloadLogsUsingResetCommand"]))
            {
                AutodownloadLogsUsingResetCommand();
            }
        }

        /// <summary>
        /// Loads the reminder template and mail settings once. For each working reporting manager,
        /// it counts the pending leave and OD entries of that manager's reports and sends one HTML
        /// reminder when the total is above zero.
        /// </summary>
        private static void ReminderMail()
        {
            WriteLog("Auto Reminder Started");
            EmployeeDAL empObj = new EmployeeDAL();
            EmployeeLeaveEntryDAL leaveObj = new EmployeeLeaveEntryDAL();
            EmployeeSpecialEntryDAL odObj = new EmployeeSpecialEntryDAL();
            SettingsDAL settingObj = new SettingsDAL();

            ManagerReminderDetails managerReminderDetailsObj = settingObj.GetManagerReminderDetails();
            WriteLog("Got Manager Reminder Details");
            Maildetail maildetailObj = settingObj.GetMailSettingsDetails();
            WriteLog("Got Mail Settings");

            DataTable dataTableNotifyManagerArray = new DataTable();

            // The join on ReportingManagerId means EmployeeCode, EmployeeName and Email are the
            // manager's own details. DISTINCT yields one row per manager, even when several
            // employees report to the same manager.
            string strQuery = "SELECT distinct ReportingManagerId,EmployeeCode,EmployeeName,Email FROM EmployeeReportingManagers INNER JOIN Employees ON EmployeeReportingManagers.ReportingManagerId = " +
                              "Employees.EmployeeId where  Status='Working' and RecordStatus=1";
            settingObj.eTime_FillDataTable(strQuery, "", dataTableNotifyManagerArray);
            WriteLog("Reporting Manager Count - " + dataTableNotifyManagerArray.Rows.Count);

            foreach (DataRow dr in dataTableNotifyManagerArray.Rows)
            {
                // The string returned here is passed unchanged to both pending-entry queries, so
                // its format must match what those two methods expect.
                string ReportingEmployees = empObj.GetReportingEmployeesByManagerId(dr["ReportingManagerId"].ToString());
                DataTable dtNotifyLeave = leaveObj.GetEmployeeAppliedLeave(ReportingEmployees);
                DataTable dtNotifyODSpecial = odObj.GetEmployeeAppliedODEntry(ReportingEmployees);

                // For example, 2 leave rows plus 1 OD row gives 3, so a mail is sent. With 0 and
                // 0, the manager gets only the three count log lines.
                int TotalPendingApprovals = dtNotifyLeave.Rows.Count + dtNotifyODSpecial.Rows.Count;

                WriteLog("Leave entries Pending approvals  Count - " + dtNotifyLeave.Rows.Count);
                WriteLog("OD entries Pending approvals  Count - " + dtNotifyODSpecial.Rows.Count);
                WriteLog("Pending approvals  Count - " + TotalPendingApprovals);
                if (TotalPendingApprovals > 0)
                {
                    try
                    {

                        string ToMailId = dr["Email"] == DBNull.Value ? "" : dr["Email"].ToString();
                        WriteLog("ToMailId - " + ToMailId);
                        // A manager with a null or blank email is skipped by continue. Their
                        // counts have already been logged.
                        if (string.IsNullOrWhiteSpace(ToMailId)) { continue; }
                        // Normalizing a null signature to an empty string lets the Replace call
                        // below run without a null reference. ManagerReminderBody gets no such
                        // check.
                        if (string.IsNullOrWhiteSpace(managerReminderDetailsObj.ManagerReminderSignature))
                        {
                            managerReminderDetailsObj.ManagerReminderSignature = "";
                        }
                        // Newlines become <br> because the mail is sent with the HTML flag set to
                        // true, and plain line breaks would collapse in an HTML body.
                        string Signature = managerReminderDetailsObj.ManagerReminderSignature.Replace("\n", "<br>");
                        WriteLog("Signature - " + Signature);
                        string BodyTemplate = managerReminderDetailsObj.ManagerReminderBody.Replace("\n", "<br>") + "<br><br>" + Signature;
                        WriteLog("BodyTemplate - " + BodyTemplate);

                        // The subject placeholders $$EmployeeCode$$ and $$EmployeeName$$ are
                        // filled with the manager's code and name. Any exception here, including a
                        // Port value too large for Int16, is logged by the catch below, and the
                        // loop moves on to the next manager.
                        CommonFunction.SendmailString_Async(maildetailObj.email, maildetailObj.SMTPHost, Convert.ToInt16(maildetailObj.Port), maildetailObj.EnableSSL, maildetailObj.SMTPUserName, maildetailObj.SMTPPassword, ToMailId,
                            managerReminderDetailsObj.ManagerReminderSubject.Replace("$$EmployeeCode$$", dr["EmployeeCode"].ToString()).Replace("$$EmployeeName$$", dr["EmployeeName"].ToString()), BodyTemplate, true);

                        WriteLog("Mail Sent to - " + ToMailId);
                    }
                    catch (Exception ex)
                    {
                        WriteLog(ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// WriteLog
        /// </summary>
        /// <param name="Message"></param>
        private static void WriteLog(string Message)
        {

            // File.AppendAllText creates the file but not the folder. If the AutoReminderLog
            // folder is missing under the base directory, every log call throws.
            string path = AppDomain.CurrentDomain.BaseDirectory + "//AutoReminderLog//AutoReminderLog.txt";
            System.IO.File.AppendAllText(path, "{" + DateTime.Now.ToString() + "} - " + Message + Environment.NewLine);
        }

        /// <summary>
        /// Groups devices by their email column and, for each recipient, builds plain-text lists of
        /// offline and online device short names. A mail is sent only when at least one device is
        /// offline. Any failure that reaches the outer catch is written to Log.txt and ends the
        /// whole task.
        /// </summary>
        private static void AutoMailDeviceStatus()
        {
            try
            {
                // An empty WebPath.txt makes filelines[0] throw, which the outer catch records.
                string[] filelines = File.ReadAllLines(System.AppDomain.CurrentDomain.BaseDirectory + "WebPath.txt");
                FileDirectory = filelines[0];
                MainConnectionString = GetConnectionstring();

                // The connection string is logged only after its Password values are masked.
                WriteToLogFileSuccess("Main Connection String -" + MaskPasswords(MainConnectionString));
                using (OleDbConnection conn = new OleDbConnection(MainConnectionString))
                {
                    conn.Open();
                    WriteToLogFileSuccess("Connected Successfully");
                    using (OleDbDataAdapter sda = new OleDbDataAdapter("Select distinct email from Devices where DeviceId>5", conn))
                    {
                        DataTable maildt = new DataTable();
                        sda.Fill(maildt);
                        foreach (DataRow drr in maildt.Rows)
                        {
                            string onlineDevices = "";
                            string offlineDevices = "";
                            string ToMailId = drr["email"].ToString();

                            if (!string.IsNullOrWhiteSpace(ToMailId))
                            {
                                // OLE DB binds ? parameters by position, so the name "@email" is
                                // only a label.
                                using (OleDbDataAdapter sda1 = new OleDbDataAdapter("Select * from Devices where DeviceId>5 and email=?", conn))
                                {
                                    try
                                    {
                                        sda1.SelectCommand.Parameters.AddWithValue("@email", ToMailId);
                                        DataTable DeviceDT = new DataTable();
                                        sda1.Fill(DeviceDT);

                                        WriteToLogFileSuccess("Total " + DeviceDT.Rows.Count + "  Devices");

                                        foreach (DataRow dr in DeviceDT.Rows)
                                        {
                                            try
                                            {
                                                WriteToLogFileSuccess(dr["TimeOut"].ToString());
                                                WriteToLogFileSuccess(dr["LastPing"].ToString());
                                                WriteToLogFileSuccess(dr["DeviceSName"].ToString());
                                                int TimeOut = 15;
                                                DateTime Date = Convert.ToDateTime("1900-01-01");

                                                // A null TimeOut defaults to 300 minutes. A null
                                                // LastPing becomes 1900-01-01, so that device is
                                                // always listed as offline. Example: LastPing 10:00
                                                // and TimeOut 15 gives 10:15, so at 10:20 the device
                                                // is offline and at 10:10 it is online.
                                                TimeOut = dr["TimeOut"] == DBNull.Value ? 300 : Convert.ToInt16(dr["TimeOut"]);
                                                Date = dr["LastPing"] == DBNull.Value ? Convert.ToDateTime("1900-01-01") : Convert.ToDateTime(dr["LastPing"]);
                                                if (Date.AddMinutes(TimeOut) < DateTime.Now)
                                                {
                                                    offlineDevices += dr["DeviceSName"].ToString() + ",";
                                                }
                                                else
                                                {
                                                    onlineDevices += dr["DeviceSName"].ToString() + ",";
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A row that fails to convert is logged and left out
                                                // of both lists, and the remaining devices are still
                                                // processed.
                                                WriteToLogFile(ex.Message);
                                            }
                                        }
                                        // MailDetails is read again for each recipient, and only
                                        // its first row supplies the SMTP settings.
                                        using (OleDbDataAdapter sdm1 = new OleDbDataAdapter("select * from MailDetails", conn))
                                        {
                                            DataTable dtMaildt = new DataTable();
                                            sdm1.Fill(dtMaildt);

                                            if (offlineDevices.Trim() != "")
                                            {
                                                // Strips the trailing separator, so "A,B," becomes
                                                // "A,B".
                                                offlineDevices = offlineDevices.Remove(offlineDevices.LastIndexOf(","));
                                            }

                                            if (onlineDevices.Trim() != "")
                                            {
                                                onlineDevices = onlineDevices.Remove(onlineDevices.LastIndexOf(","));
                                            }

                                            string BodyContent = "Offline Devices" + Environment.NewLine + offlineDevices + Environment.NewLine + Environment.NewLine + " Online Devices " + Environment.NewLine + onlineDevices + Environment.NewLine;
                                            string MailStatus = "";
                                            // With no offline devices, MailStatus stays empty and
                                            // an empty status line is logged. If MailDetails has
                                            // no rows when a mail is due, Rows[0] throws. This try
                                            // has no catch, so the exception reaches the outer
                                            // catch and skips the remaining recipients.
                                            if (offlineDevices.Trim() != "")
                                            {
                                                // The SMTP password is stored encrypted in
                                                // MailDetails and is decrypted here before use.
                                                MailStatus = SendmailString(dtMaildt.Rows[0]["email"].ToString(), dtMaildt.Rows[0]["SMTPHost"].ToString(), Convert.ToInt16(dtMaildt.Rows[0]["Port"]), Convert.ToBoolean(dtMaildt.Rows[0]["EnableSSL"]), dtMaildt.Rows[0]["SMTPUserName"].ToString(), Decrypt(dtMaildt.Rows[0]["SMTPPassword"].ToString()), ToMailId, "Biometrics Devices Status", BodyContent);
                                            }

                                            WriteToLogFileSuccess(MailStatus);
                                        }

                                    }
                                    finally
                                    {
                                        sda1.Dispose();
                                    }
                                }
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile(ex.Message);
            }
        }

        /// <summary>
        /// Replaces everything after "Password=" up to the next semicolon, ignoring case. For
        /// example, "User ID=sa;Password=abc;" becomes "User ID=sa;Password=****;". The Access
        /// "Database Password=" form and the "Password = pw" form with spaces are masked the same
        /// way. Null or empty input is returned unchanged.
        /// </summary>
        private static string MaskPasswords(string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return connectionString;
            }
            return Regex.Replace(connectionString, @"(Password\s*=)[^;]*", "$1****", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// WriteToLogFile
        /// </summary>
        /// <param name="strMessage"></param>
        private static void WriteToLogFile(string strMessage)
        {
            // Shares Log.txt with WriteToLogFileSuccess; the two differ only in the "Error
            // occured" prefix. The timestamp uses the dd-MMM-yyyy HH:mm:ss format.
            File.AppendAllText(System.AppDomain.CurrentDomain.BaseDirectory + "Log.txt", "Error occured in AutoMail Service on " + String.Format("{0}-{1}", DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), strMessage) + Environment.NewLine);
        }

        private static void WriteToLogFileSuccess(string strMessage)
        {
            File.AppendAllText(System.AppDomain.CurrentDomain.BaseDirectory + "Log.txt", "AutoMail Service on " + String.Format("{0}-{1}", DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), strMessage) + Environment.NewLine);
        }

        /// <summary>
        /// Decrypts a Base64 TripleDES value in ECB mode with PKCS7 padding and returns the result
        /// as UTF-8 text. Whitespace-only input returns an empty string. Invalid Base64 or
        /// ciphertext throws to the caller.
        /// </summary>
        public static string Decrypt(string strDecrypt)
        {
            if (strDecrypt.Trim() == "")
            {
                return "";
            }

            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
            des.Mode = CipherMode.ECB;
            des.Key = ASCIIEncoding.ASCII.GetBytes("PLACEHOLDER_KEY1");
            des.Padding = PaddingMode.PKCS7;

            ICryptoTransform ct = des.CreateDecryptor();

            // Spaces are turned back into '+' before decoding, so a value whose '+' signs were
            // stored as spaces still decodes.
            byte[] EncryptedByteArr = Convert.FromBase64String(strDecrypt.Replace(" ", "+"));
            return Encoding.UTF8.GetString(ct.TransformFinalBlock(EncryptedByteArr, 0, EncryptedByteArr.Length));
        }

        /// <summary>
        /// Sends one mail and reports the outcome as a string instead of throwing. Every parameter
        /// is logged first, with the password shown only as asterisks or left blank.
        /// </summary>
        public static string SendmailString(string FromMailId, string SMTPHost, int Port, bool EnableSSL, string SMTPUserName, string SMTPPassword, string toMailId, string Subject, string BodyContent, bool IsHTML = false, bool IsHighPriority = false)
        {
            try
            {
                System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient(SMTPHost, Port);
                smtp.EnableSsl = EnableSSL;

                WriteToLogFileSuccess("FromMailId-" + FromMailId);
                WriteToLogFileSuccess("SMTPHost-" + SMTPHost);
                WriteToLogFileSuccess("Port-" + Port);
                WriteToLogFileSuccess("EnableSSL-" + EnableSSL);
                WriteToLogFileSuccess("SMTPUserName-" + SMTPUserName);
                WriteToLogFileSuccess("SMTPPassword-" + (string.IsNullOrEmpty(SMTPPassword) ? "" : "********"));
                WriteToLogFileSuccess("toMailId-" + toMailId);
                WriteToLogFileSuccess("Subject-" + Subject);
                WriteToLogFileSuccess("BodyContent-" + BodyContent);
                System.Net.NetworkCredential myNetworkCredentialObj = new System.Net.NetworkCredential(SMTPUserName, SMTPPassword);
                smtp.Credentials = myNetworkCredentialObj;
                System.Net.Mail.MailMessage objMailMessage = new System.Net.Mail.MailMessage(FromMailId, toMailId);

                objMailMessage.Subject = Subject;
                objMailMessage.Body = BodyContent;
                objMailMessage.IsBodyHtml = IsHTML;
                if (IsHighPriority)
                {
                    objMailMessage.Priority = System.Net.Mail.MailPriority.High;
                }
                else
                {
                    objMailMessage.Priority = System.Net.Mail.MailPriority.Normal;
                }
                smtp.Send(objMailMessage);
                objMailMessage.Dispose();
            }
            catch (Exception ex)
            {
                // Concatenating a null InnerException adds empty text, so a failure with no inner
                // exception returns only "Error Occured ".
                return "Error Occured " + ex.InnerException;
            }

            return "Mail Sent Successfully.";
        }

        /// <summary>
        /// Expects DatabaseSettings.txt lines in this order: type, server path, data source,
        /// database, authentication, user name, user password, service name, then an optional
        /// encrypt flag and an optional Access password. Fewer than eight lines throws.
        /// </summary>
        private static string GetConnectionstring()
        {
            string connectionString = "";

            string fpath = Path.Combine(FileDirectory, "DatabaseSettings.txt");
            string[] filelines = File.ReadAllLines(fpath);
            string EncryptData = "false";
            string Password = "";

            DatabaseType = filelines[0];
            string dataSource = filelines[2];
            string DataBase = filelines[3];
            string Authentication = filelines[4];
            string UserName = filelines[5];
            string UserPassword = filelines[6];
            string ServerPath = filelines[1];
            string ServiceName = filelines[7];

            try
            {
                EncryptData = filelines[8];
                Password = filelines[9];
            }
            catch (Exception) { }

            // An empty server path falls back to SmartOffice.mdb in the application base
            // directory. Only the Access branch uses this path.
            if (ServerPath == "")
            {
                ServerPath = (AppDomain.CurrentDomain.BaseDirectory) + "SmartOffice.mdb";
            }

            if (DatabaseType == "MS Access")
            {
                // EncryptData must be "True" or "False" in any casing. Any other text makes
                // Convert.ToBoolean throw.
                if (!Convert.ToBoolean(EncryptData))
                {
                    connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                                       @"Data Source=" + ServerPath;
                }
                else
                {
                    connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                                       @"Data Source=" + ServerPath + ";Jet OLEDB:Database Password=" + Password;
                }
            }
            else if (DatabaseType == "SQL Server")
            {
                // Any other authentication text matches neither case and leaves connectionString
                // empty.
                switch (Authentication)
                {
                    case "Windows Authentication":
                        connectionString = "Provider=SQLOLEDB;" +
                                        "Data Source=" + dataSource + ";" +
                                        "Initial Catalog=" + DataBase + ";" +
                                        "Integrated Security=SSPI;";
                        break;

                    case "SQL Server Authentication":
                        connectionString = "Provider=SQLOLEDB;" +
                                        "Data Source=" + dataSource + ";" +
                                        "Initial Catalog=" + DataBase + ";" +
                                        "User ID=" + UserName + ";" +
                                        "Password=" + UserPassword + ";";
                        break;
                }
            }
            else
            {
                // Every type other than the two named above takes this branch. The data source
                // must be "host:port": "dbhost:1521" gives host dbhost and port 1521, while a
                // value without a colon makes Split(':')[1] throw.
                string Server = dataSource.Split(':')[0];
                string Port = dataSource.Split(':')[1];
                connectionString = "Provider=MSDAORA.1;" +
                                        "Data Source=(DESCRIPTION = " +
                                        "(ADDRESS_LIST = " +
                                        "(ADDRESS = (PROTOCOL = TCP)(HOST = " + Server + ")(PORT = " + Port + "))" +
                                        ")(CONNECT_DATA = " +
                                        "(SERVER = DEDICATED)" +
                                        "(SERVICE_NAME = " + ServiceName + ")" +
                                        ")); User Id =" + UserName + "; Password = " + UserPassword + ";";
            }

            return connectionString;
        }

        /// <summary>
        /// Queues one pending REBOOT command for each device row that has no command with the same
        /// title. It then clears that title's Success rows. Errors on a single device are
        /// swallowed; a failure to read the settings or open the connection propagates out of Main.
        /// </summary>
        private static void AutoRestartDevice()
        {
            string[] filelines = File.ReadAllLines(System.AppDomain.CurrentDomain.BaseDirectory + "WebPath.txt");
            FileDirectory = filelines[0];
            MainConnectionString = GetConnectionstring();

            using (OleDbConnection conn = new OleDbConnection(MainConnectionString))
            {
                conn.Open();
                using (OleDbDataAdapter sda = new OleDbDataAdapter("Select * from Devices where DeviceId>5", conn))
                {
                    DataTable DeviceDT = new DataTable();
                    sda.Fill(DeviceDT);

                    string DeviceTitle = "Restart  Device";
                    foreach (DataRow dr in DeviceDT.Rows)
                    {
                        try
                        {
                            string DeviceSerialNumber = "0";
                            try
                            {
                                DeviceSerialNumber = Convert.ToString(dr["SerialNumber"]);

                                string DeviceCommandDownload = "REBOOT";
                                // CreationDate is written as yyyy-MM-dd HH:mm:ss text, and
                                // ExecutionDate is written as 1900-01-01. Only the serial number
                                // is passed as a parameter.
                                string strInsert = "Insert into DeviceCommands(Title,DeviceCommand,SerialNumber,Status,CreationDate,ExecutionDate) values('" + DeviceTitle + "','" + DeviceCommandDownload + "',?,'Pending','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','1900-01-01')";
                                // The count covers every status, so a device with a Pending,
                                // failed or Success entry under this title is not queued again.
                                // Trace: run 1 inserts Pending; the row becomes Success; run 2
                                // finds count 1, skips the insert, then deletes it; run 3 inserts
                                // again.
                                using (OleDbCommand cmdDTE = new OleDbCommand("Select Count(*) from DeviceCommands where SerialNumber=? and Title='" + DeviceTitle + "'", conn))
                                {
                                    cmdDTE.Parameters.AddWithValue("@SerialNumber", DeviceSerialNumber);
                                    object objDTE = cmdDTE.ExecuteScalar();

                                    // A DBNull result skips the insert, and only a count of
                                    // exactly zero inserts.
                                    if (objDTE != DBNull.Value && Convert.ToInt16(objDTE) == 0)
                                    {
                                        using (OleDbCommand cmdInsert = new OleDbCommand(strInsert, conn))
                                        {
                                            cmdInsert.Parameters.AddWithValue("@SerialNumber", DeviceSerialNumber);
                                            cmdInsert.ExecuteNonQuery();
                                        }
                                    }
                                }
                            }
                            catch (Exception) { }

                        }
                        catch (Exception) { }
                    }

                    // Runs after the loop, so Success rows still block inserts during this run and
                    // are only cleared for the next one.
                    using (OleDbCommand cmd = new OleDbCommand("Delete from DeviceCommands where Title = '" + DeviceTitle + "' and Status='Success'", conn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }

        }
        /// <summary>
        /// Follows the same steps as AutoRestartDevice, but under the title "Get All LogRecords"
        /// with the command CHECK. The duplicate check and the Success cleanup apply to that title
        /// only, so restart and log commands never block each other.
        /// </summary>
        private static void AutodownloadLogsUsingResetCommand()
        {
            string[] filelines = File.ReadAllLines(System.AppDomain.CurrentDomain.BaseDirectory + "WebPath.txt");
            FileDirectory = filelines[0];
            MainConnectionString = GetConnectionstring();

            using (OleDbConnection conn = new OleDbConnection(MainConnectionString))
            {
                conn.Open();
                using (OleDbDataAdapter sda = new OleDbDataAdapter("Select * from Devices where DeviceId>5", conn))
                {
                    DataTable DeviceDT = new DataTable();
                    sda.Fill(DeviceDT);

                    string DeviceTitle = "Get All LogRecords";
                    foreach (DataRow dr in DeviceDT.Rows)
                    {
                        try
                        {
                            string DeviceSerialNumber = "0";
                            try
                            {
                                DeviceSerialNumber = Convert.ToString(dr["SerialNumber"]);

                                string DeviceCommandDownload = "CHECK";
                                string strInsert = "Insert into DeviceCommands(Title,DeviceCommand,SerialNumber,Status,CreationDate,ExecutionDate) values('" + DeviceTitle + "','" + DeviceCommandDownload + "',?,'Pending','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "','1900-01-01')";
                                // Duplicates are matched on serial number and this title only, so
                                // an existing REBOOT entry for the same device does not stop a
                                // CHECK entry from being queued.
                                using (OleDbCommand cmdDTE = new OleDbCommand("Select Count(*) from DeviceCommands where SerialNumber=? and Title='" + DeviceTitle + "'", conn))
                                {
                                    cmdDTE.Parameters.AddWithValue("@SerialNumber", DeviceSerialNumber);
                                    object objDTE = cmdDTE.ExecuteScalar();

                                    if (objDTE != DBNull.Value && Convert.ToInt16(objDTE) == 0)
                                    {
                                        using (OleDbCommand cmdInsert = new OleDbCommand(strInsert, conn))
                                        {
                                            cmdInsert.Parameters.AddWithValue("@SerialNumber", DeviceSerialNumber);
                                            cmdInsert.ExecuteNonQuery();
                                        }
                                    }
                                }
                            }
                            catch (Exception) { }

                        }
                        catch (Exception) { }
                    }

                    // As in the restart task, the delete runs after the loop, so a Success row
                    // blocks one run and is cleared for the next.
                    using (OleDbCommand cmd = new OleDbCommand("Delete from DeviceCommands where Title = '" + DeviceTitle + "' and Status='Success'", conn))
                    {
                        cmd.ExecuteNonQuery();
                    }
                }
            }

        }
    }
}
