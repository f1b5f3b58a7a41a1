/*
 * Queue entry for a loan, carrying amounts, rates, discounts and approver and updater data; it
 * holds values only.
 */
using System;

namespace GARVIRIO.Models
{
    public class QueueModelDTO
    {
        public int transID { get; set; }

        public bool isCancelled { get; set; }

        public int queueID { get; set; }

        public int loanID { get; set; }

        public LoanProduct loanProduct { get; set; }

        public DateTime createdOn { get; set; }

        public decimal amount { get; set; }

        /// <summary>
        /// apr is double while cabAPR and originationFee are decimal; C# needs an explicit cast to
        /// mix them in arithmetic.
        /// </summary>
        public double apr { get; set; }

        public decimal cabAPR { get; set; }

        public decimal originationFee { get; set; }

        public string status { get; set; }

        public ApprovedBy approvedBy { get; set; }

        public UpdatedBy updatedBy { get; set; }

        public Discount discount { get; set; }

        public Discount referralDiscount { get; set; }

        public int powerID { get; set; }

        /// <summary>
        /// Non-nullable dates read as DateTime.MinValue when never set.
        /// </summary>
        public DateTime startsOn { get; set; }

        public DateTime endsOn { get; set; }

        public Origin origin { get; set; }

        public int loanConfigID { get; set; }
    }
}
