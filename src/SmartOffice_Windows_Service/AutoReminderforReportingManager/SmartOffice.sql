CREATE TABLE Employees (EmployeeId INTEGER PRIMARY KEY, EmployeeCode TEXT, EmployeeName TEXT, Email TEXT, Status TEXT, RecordStatus INTEGER);
CREATE TABLE EmployeeReportingManagers (EmployeeId INTEGER, ReportingManagerId INTEGER);
-- Status 'Applied': waiting for approval.
CREATE TABLE EmployeeLeaveEntries (EmployeeId INTEGER, Status TEXT);
CREATE TABLE EmployeeSpecialEntries (EmployeeId INTEGER, Status TEXT);
CREATE TABLE Settings (ManagerReminderSubject TEXT, ManagerReminderBody TEXT, ManagerReminderSignature TEXT);
-- SMTPPassword is stored encrypted, as Program.Decrypt reads it.
CREATE TABLE MailDetails (email TEXT, SMTPHost TEXT, Port INTEGER, EnableSSL INTEGER, SMTPUserName TEXT, SMTPPassword TEXT);
CREATE TABLE Devices (DeviceId INTEGER PRIMARY KEY, DeviceSName TEXT, SerialNumber TEXT, email TEXT, TimeOut INTEGER, LastPing DATETIME);
CREATE TABLE DeviceCommands (DeviceCommandId INTEGER PRIMARY KEY, Title TEXT, DeviceCommand TEXT, SerialNumber TEXT, Status TEXT, CreationDate DATETIME, ExecutionDate DATETIME);
