/*
 * Describes an ACH transaction on a loan, with nullable dates and return details.
 */
using GARVIRIO.Models.LOC.Enums;
using GARVIRIO.Models.LOC.Loans;
using Newtonsoft.Json;
using System;

namespace GARVIRIO.Models.LOC.Transactions
{
    public class AchTransactionModel
    {
        public int Id { get; set; }

        public int LoanId { get; set; }

        public TransactionType TransactionType { get; set; }

        public decimal Amount { get; set; }

        public DateTime? CreatedOn { get; set; }

        public string? Teller { get; set; }

        public DateTime? StatusDate { get; set; }

        public string? ReturnCode { get; set; }

        public string? ReturnMessage { get; set; }

        /// <summary>
        /// Newtonsoft.Json skips this property when writing and reading JSON, so LoanType never
        /// comes from or goes into a JSON payload.
        /// </summary>
        [JsonIgnore]
        public LoanType LoanType { get; set; }
    }
}
