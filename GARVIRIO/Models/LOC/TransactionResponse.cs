/*
 * Reports a recorded loan transaction with its status date and return code and message.
 */
using GARVIRIO.Models.LOC.Loans;
using System;

namespace GARVIRIO.Models.LOC
{
    public class TransactionResponse
    {
        public int Id { get; set; }

        public int LoanId { get; set; }

        public TransactionType TransactionType { get; set; }

        public decimal Amount { get; set; }

        public DateTime CreatedOn { get; set; }

        public string? Teller { get; set; }

        /// <summary>
        /// Non-nullable like CreatedOn, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime StatusDate { get; set; }

        public string? ReturnCode { get; set; }

        public string? ReturnMessage { get; set; }
    }
}
