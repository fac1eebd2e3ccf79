/*
 * End-to-end tests for the ReminderMail job. Each test seeds employees, reporting lines, pending
 * entries, reminder texts and mail settings, then runs the program. It checks the mail received
 * and the job's log.
 */
using netDumbster.smtp;
using Xunit;

namespace AutoReminderforReportingManager.Tests
{
    public class ReminderMailTests
    {
        // Asha's reporting employee waits on a leave and two OD entries; Kiran's have all been approved;
        // Nila has no email; Omar has left.
        private static string Rows(int smtpPort)
        {
            // The subject uses the $$EmployeeCode$$ and $$EmployeeName$$ placeholders, and the
            // body and signature contain line breaks.
            return @"
INSERT INTO Employees VALUES (1,'M001','Asha Rao','asha@example.com','Working',1),(2,'E002','Ravi','ravi@example.com','Working',1),
  (3,'M003','Kiran','kiran@example.com','Working',1),(4,'E004','Meena','meena@example.com','Working',1),
  (5,'M005','Nila',NULL,'Working',1),(6,'E006','Arun','arun@example.com','Working',1),
  (7,'M007','Omar','omar@example.com','Left',1),(8,'E008','Sita','sita@example.com','Working',1);
INSERT INTO EmployeeReportingManagers VALUES (2,1),(4,3),(6,5),(8,7);
INSERT INTO EmployeeLeaveEntries VALUES (2,'Applied'),(4,'Approved'),(6,'Applied'),(8,'Applied');
INSERT INTO EmployeeSpecialEntries VALUES (2,'Applied'),(2,'Applied'),(4,'Approved');
INSERT INTO Settings VALUES ('Pending approvals for $$EmployeeCode$$ - $$EmployeeName$$','Dear Manager,
Entries wait for your approval.','Regards
HR');
INSERT INTO MailDetails VALUES ('hr@example.com','127.0.0.1'," + smtpPort + ",0,'hr','" + ProgramFolder.EncryptedPassword + "');";
        }

        /// <summary>
        /// Only Asha is working, has an email and has pending entries, so exactly one mail is
        /// expected.
        /// </summary>
        [Fact]
        public void MailsOnlyWorkingManagersWithPendingEntriesOnceEach()
        {
            using (SimpleSmtpServer smtp = SimpleSmtpServer.Start(ProgramFolder.FreePort()))
            using (ProgramFolder program = new ProgramFolder("ReminderMail", Rows(smtp.Configuration.Port)))
            {
                program.Run();

                SmtpMessage mail = Assert.Single(smtp.ReceivedEmail);
                Assert.Equal("asha@example.com", Assert.Single(mail.ToAddresses).Address);
                // Asha's code M001 and name Asha Rao replace the two placeholders.
                Assert.Equal("Pending approvals for M001 - Asha Rao", mail.Subject);
                // Each newline becomes <br>, and the signature follows the body after two of them.
                Assert.Equal("Dear Manager,<br>Entries wait for your approval.<br><br>Regards<br>HR", mail.MessageParts[0].BodyData);
                // One leave plus two OD entries for Ravi gives a count of 3.
                Assert.Contains("Pending approvals  Count - 3", program.Log("AutoReminderLog/AutoReminderLog.txt"));
            }
        }

        [Fact]
        public void LogsAFailedMailAndGoesOnToTheNextManager()
        {
            // No server listens on this port, so every send fails. Giving Nila an email adds a
            // second manager with a pending entry, Arun's leave.
            using (ProgramFolder program = new ProgramFolder("ReminderMail", Rows(ProgramFolder.FreePort()) + "UPDATE Employees SET Email='nila@example.com' WHERE EmployeeId=5;"))
            {
                program.Run();

                string log = program.Log("AutoReminderLog/AutoReminderLog.txt");
                // Nila's address in the log after Asha's failed send shows the run went on. Run
                // also requires exit code 0.
                Assert.Contains("ToMailId - nila@example.com", log);
                Assert.Contains("Failure sending mail.", log);
                // No send succeeds, so no success line may appear.
                Assert.DoesNotContain("Mail Sent to", log);
            }
        }
    }
}
