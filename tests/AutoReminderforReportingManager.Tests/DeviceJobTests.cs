/*
 * End-to-end tests for the device jobs. Each test seeds Devices rows and runs the built program
 * with one job switched on. It then checks what the program mailed to a local SMTP server or left
 * in DeviceCommands.
 */
using System;
using netDumbster.smtp;
using Xunit;

namespace AutoReminderforReportingManager.Tests
{
    public class DeviceJobTests
    {
        /// <summary>
        /// Asha owns Gate, Canteen and Old, and Kiran owns Lab. Placeholders {0} and {1} fill the
        /// last column for each test, Old has NULL there, and Lab has NULL in the column before it.
        /// </summary>
        private const string Devices = "INSERT INTO Devices VALUES (6,'Gate','S6','asha@example.com',5,'{0}'),(7,'Canteen','S7','asha@example.com',30,'{1}'),"
            + "(3,'Old','S3','asha@example.com',5,NULL),(8,'Lab','S8','kiran@example.com',NULL,'{1}');";

        [Fact]
        public void MailsEachOwnerWithAnOfflineDeviceTheDeviceStatus()
        {
            // Gate is set ten minutes back and Canteen and Lab to now, as "yyyy-MM-dd HH:mm:ss"
            // text.
            string rows = string.Format(Devices, DateTime.Now.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // The SMTP server's port goes into the MailDetails row, so the program's mail reaches
            // this server.
            using (SimpleSmtpServer smtp = SimpleSmtpServer.Start(ProgramFolder.FreePort()))
            using (ProgramFolder program = new ProgramFolder("AutoMailDeviceStatus", rows
                + "INSERT INTO MailDetails VALUES ('hr@example.com','127.0.0.1'," + smtp.Configuration.Port + ",0,'hr','" + ProgramFolder.EncryptedPassword + "');"))
            {
                program.Run();

                // Kiran's Lab is not among the offline devices, so only asha should get a mail.
                SmtpMessage mail = Assert.Single(smtp.ReceivedEmail);
                Assert.Equal("asha@example.com", Assert.Single(mail.ToAddresses).Address);
                Assert.Equal("Biometrics Devices Status", mail.Subject);
                // Allows any whitespace between the headings and the device names, and leaves Old
                // out of both lists.
                Assert.Matches(@"^Offline Devices\s+Gate\s+Online Devices\s+Canteen\s*$", mail.MessageParts[0].BodyData);
            }
        }

        [Theory]
        [InlineData("AutoRestartDevice", "Restart  Device", "REBOOT")]
        [InlineData("AutodownloadLogsUsingResetCommand", "Get All LogRecords", "CHECK")]
        public void QueuesOneCommandPerDeviceAndDeletesTheSucceededOnes(string job, string title, string command)
        {
            // Both placeholders are empty here. S6 already has a pending command, and S1, which is
            // not in Devices, has a succeeded one and an unrelated succeeded Set Time.
            string rows = string.Format(Devices, "", "") + string.Format("INSERT INTO DeviceCommands(Title,DeviceCommand,SerialNumber,Status) VALUES "
                + "('{0}','{1}','S6','Pending'),('{0}','{1}','S1','Success'),('Set Time','TIME','S1','Success');", title, command);
            using (ProgramFolder program = new ProgramFolder(job, rows))
            {
                program.Run();

                // Expected: S6's pending row kept without a duplicate, S1's succeeded job row
                // deleted, Set Time kept, and new pending rows added for S7 and S8 but not for S3.
                Assert.Equal(string.Format("{0} {1} S6 Pending;Set Time TIME S1 Success;{0} {1} S7 Pending;{0} {1} S8 Pending", title, command),
                    program.Scalar("SELECT group_concat(Title || ' ' || DeviceCommand || ' ' || SerialNumber || ' ' || Status, ';') FROM (SELECT * FROM DeviceCommands ORDER BY DeviceCommandId)"));
            }
        }
    }
}
