/*
 * Holds the outgoing-mail settings read from MailDetails: sender address, SMTP server, port, SSL
 * flag and login.
 */
namespace eTimeMate_Library.ClassObj
{
    public class Maildetail
    {
        public string email { get; set; }
        public string SMTPHost { get; set; }
        public int Port { get; set; }
        public bool EnableSSL { get; set; }
        public string SMTPUserName { get; set; }
        /// <summary>
        /// Holds plain text, because SettingsDAL decrypts the stored value.
        /// </summary>
        public string SMTPPassword { get; set; }
    }
}
