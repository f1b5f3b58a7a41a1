/*
 * Payment request and result record: card, amount, target loan and powerID, reference number,
 * return codes, the initiating teller and attempt breakdowns. Most dates and IDs are carried as
 * strings.
 */
namespace GARVIRIO.Models
{
    /// <summary>
    /// Same four members as LockedBy, but isDisabled is a string here rather than a bool.
    /// </summary>
    public class InitatingTeller
    {
        public string initial { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string isDisabled { get; set; }
    }

    public class MakePaymentModel
    {
        public CreditCard creditCard { get; set; }
        public string refNum { get; set; }
        public string location { get; set; }
        public int merchantID { get; set; }
        public string result { get; set; }
        public string statusDate { get; set; }
        public double unappliedAmount { get; set; }
        public string note { get; set; }
        public string paymentType { get; set; }
        public double amount { get; set; }
        public int loanID { get; set; }
        public string loanType { get; set; }
        public int powerID { get; set; }
        public InitatingTeller initatingTeller { get; set; }
        public string returnCode { get; set; }
        public string returnMessage { get; set; }
        /// <summary>
        /// createdOn, originalDueDate, ptpStatementID and scheduleID are strings, so callers must
        /// format and parse them; no date or number check happens here.
        /// </summary>
        public string createdOn { get; set; }
        public string originalDueDate { get; set; }
        public string ptpStatementID { get; set; }
        public string scheduleID { get; set; }
        public string attemptOriginal { get; set; }
        public string attemptNSF { get; set; }
        public string attemptFees { get; set; }
        public int paymentID { get; set; }
        public LockedBy lockedBy { get; set; }
        public string customer { get; set; }
    }
}
