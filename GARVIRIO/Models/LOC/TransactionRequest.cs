/*
 * Requests a transaction of a given type and amount on a loan for a PowerID, with a nullable
 * CardID and a nullable Card.
 */
using GARVIRIO.Models.LOC.Loans;

namespace GARVIRIO.Models.LOC
{
    public class TransactionRequest
    {
        public int LoanID { get; set; }

        public int PowerID { get; set; }

        public decimal Amount { get; set; }

        public TransactionType TransactionType { get; set; }

        public int? CardID { get; set; }

        public Card? Card { get; set; }
    }
}
