using System.Net;
using System.Net.Mail;

namespace eTimeMate_Library
{
    public class CommonFunction
    {
        /// <summary>
        /// Sends one mail and returns once the server has taken it; a failure is thrown to the caller.
        /// </summary>
        public static void SendmailString_Async(string FromMailId, string SMTPHost, int Port, bool EnableSSL, string SMTPUserName, string SMTPPassword, string toMailId, string Subject, string BodyContent, bool IsHTML)
        {
            // Both usings dispose on return or throw; a new client per call ends its SMTP session,
            // so no connection is reused between mails.
            using (SmtpClient smtp = new SmtpClient(SMTPHost, Port) { EnableSsl = EnableSSL, Credentials = new NetworkCredential(SMTPUserName, SMTPPassword) })
            using (MailMessage objMailMessage = new MailMessage(FromMailId, toMailId, Subject, BodyContent) { IsBodyHtml = IsHTML })
            {
                smtp.Send(objMailMessage);
            }
        }
    }
}
