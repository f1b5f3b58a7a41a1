/*
 * A pending application: its ID, amount, application type, loan type and status as text.
 */
namespace GARVIRIO.Models
{
    public class PendingApplication
    {
        public int AppID { get; set; }
        public double Amount { get; set; }
        public string ApplicationType { get; set; }
        public string LoanType { get; set; }
        public string Status { get; set; }
    }
}
