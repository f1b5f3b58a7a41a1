/*
 * Summarizes a new customer's loan: first due date and payment, funding details, loan type, status
 * and a review field.
 */
using System;

namespace GARVIRIO.Models.User
{
    public class NewCustStatementModel
    {
        /// <summary>
        /// Nullable, unlike FirstDueDate and FundDay, which read DateTime.MinValue when unset.
        /// </summary>
        public DateTime? AppCompletedOn { get; set; }


        public DateTime FirstDueDate { get; set; }


        public double FirstPayment { get; set; }


        public DateTime FundDay { get; set; }


        public string? FundingNum { get; set; }

        public string? Ibv { get; set; }

        public string? LoanType { get; set; }

        public string? Status { get; set; }

        public string? TrustPilotReview { get; set; }
    }
}
