/*
 * Describes a scheduled ACH transaction on a loan, with creation, cancellation and scheduled
 * dates.
 */
using GARVIRIO.Models.LOC.Loans;
using System;

namespace GARVIRIO.Models.LOC.Transactions
{
    public class ScheduledAchModel
    {
        public int ScheduleId { get; }

        public int LoanId { get; }

        /// <summary>
        /// PaymentId is the only property here with a setter; all the others are read-only.
        /// </summary>
        public int? PaymentId { get; set; }

        public TransactionType TransactionType { get; }

        public DateTime CreatedOn { get; }

        public string? CreatedBy { get; }

        public DateTime? CancelledOn { get; }

        public string? CancelledBy { get; }

        public decimal Amount { get; }

        public DateTime ScheduledDate { get; }
    }
}
