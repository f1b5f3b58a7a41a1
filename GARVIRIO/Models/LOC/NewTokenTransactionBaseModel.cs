/*
 * Carries the fields shared by a new token transaction: loan, statement and power identifiers,
 * amount, teller and transaction type; NewTokenTransactionModel extends it.
 */
using GARVIRIO.Models.LOC.Loans;

namespace GARVIRIO.Models.LOC
{
    public class NewTokenTransactionBaseModel
    {
        public int LoanId { get; set; }


        public string? StatementId { get; set; }


        public int PowerId { get; set; }


        public decimal Amount { get; set; }


        public string? Teller { get; set; }


        public TransactionType TransactionType { get; set; }
    }
}
