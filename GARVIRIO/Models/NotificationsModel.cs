/*
 * Notification settings for a token: an optional powerID, a deleted flag and four opt-ins covering
 * loan, account and payment reminders and marketing.
 */
namespace GARVIRIO.Models
{
    public class NotificationsModel
    {
        public string token { get; set; }
        public int? powerID { get; set; }
        public bool isDeleted { get; set; }
        public bool allowLoanReminders { get; set; }
        public bool allowAccountReminders { get; set; }
        public bool allowPaymentReminders { get; set; }
        public bool allowMarketing { get; set; }
    }
}
