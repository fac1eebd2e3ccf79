/*
 * Reads the settings rows that the reminder jobs need: the reminder mail texts from Settings, and
 * the SMTP settings from MailDetails with the stored password decrypted. Each reader takes only
 * the first row of its table, so an empty table throws instead of giving defaults.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using eTimeMate;
using eTimeMate_Library.ClassObj;

namespace eTimeMate_Library.Data_Access_Layler
{
    public class SettingsDAL : DatabaseGlobal
    {
        public ManagerReminderDetails GetManagerReminderDetails()
        {
            DataTable dt = new DataTable();
            // Any extra Settings rows are ignored, and a NULL text column becomes an empty string
            // through DBNull.ToString.
            eTime_FillDataTable("SELECT ManagerReminderSubject,ManagerReminderBody,ManagerReminderSignature FROM Settings", "", dt);
            return new ManagerReminderDetails
            {
                ManagerReminderSubject = dt.Rows[0]["ManagerReminderSubject"].ToString(),
                ManagerReminderBody = dt.Rows[0]["ManagerReminderBody"].ToString(),
                ManagerReminderSignature = dt.Rows[0]["ManagerReminderSignature"].ToString()
            };
        }

        /// <summary>
        /// The mail settings, with SMTPPassword decrypted for the SMTP login.
        /// </summary>
        public Maildetail GetMailSettingsDetails()
        {
            DataTable dt = new DataTable();
            eTime_FillDataTable("SELECT email,SMTPHost,Port,EnableSSL,SMTPUserName,SMTPPassword FROM MailDetails", "", dt);
            // A NULL Port or EnableSSL makes the Convert call throw, while the string columns
            // become empty strings.
            return new Maildetail
            {
                email = dt.Rows[0]["email"].ToString(),
                SMTPHost = dt.Rows[0]["SMTPHost"].ToString(),
                Port = Convert.ToInt32(dt.Rows[0]["Port"]),
                EnableSSL = Convert.ToBoolean(dt.Rows[0]["EnableSSL"]),
                SMTPUserName = dt.Rows[0]["SMTPUserName"].ToString(),
                SMTPPassword = Decrypt(dt.Rows[0]["SMTPPassword"].ToString())
            };
        }

        // The stored password's encryption, as the program's Decrypt reads it: TripleDES, ECB, PKCS7, Base64.
        private static string Decrypt(string strDecrypt)
        {
            // A blank or whitespace-only stored password comes back as an empty string and never
            // reaches the cipher.
            if (strDecrypt.Trim() == "")
            {
                return "";
            }
            using (TripleDES des = TripleDES.Create())
            {
                // ECB uses no IV, and padding stays at the default PKCS7, so the decoded
                // ciphertext must be a whole number of 8-byte blocks.
                des.Mode = CipherMode.ECB;
                // This must be the same key the password was encrypted with, or decryption throws
                // or gives garbage.
                des.Key = Encoding.ASCII.GetBytes("PLACEHOLDER_KEY1");
                // Turns spaces back into '+' before Base64 decoding, so stored text like "ab c="
                // is read as "ab+c=".
                byte[] DecryptedByteArr = Convert.FromBase64String(strDecrypt.Replace(" ", "+"));
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(DecryptedByteArr, 0, DecryptedByteArr.Length));
            }
        }
    }
}
