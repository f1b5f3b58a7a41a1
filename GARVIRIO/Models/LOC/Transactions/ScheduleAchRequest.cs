/*
 * Asks to schedule an ACH transaction of a given type and amount on a loan.
 */
using GARVIRIO.Models.LOC.Loans;

namespace GARVIRIO.Models.LOC.Transactions
{
    public class ScheduleAchRequest
    {
        public int LoanId { get; set; }

        public decimal Amount { get; set; }

        public TransactionType TransactionType { get; set; }
    }
}
