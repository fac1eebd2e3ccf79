/*
 * Carries the manager reminder mail's subject, body and signature, as read from the Settings
 * table.
 */
namespace eTimeMate_Library.ClassObj
{
    public class ManagerReminderDetails
    {
        public string ManagerReminderSubject { get; set; }
        public string ManagerReminderBody { get; set; }
        public string ManagerReminderSignature { get; set; }
    }
}
