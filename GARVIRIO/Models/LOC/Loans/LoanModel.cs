/*
 * A line-of-credit loan as RestService's GetLOCLoan, GetAllLOCLoans and CloseLoan read it from
 * JSON; its nullable members stay null when the reply leaves them out.
 */
using GARVIRIO.Models.LOC.Enums;
using System;

namespace GARVIRIO.Models.LOC.Loans
{
    public class LoanModel
    {
        public int LoanID { get; set; }

        public LoanType LoanType { get; set; }

        public Amount? Balance { get; set; }

        public DateTime? StartedOn { get; set; }

        public DateTime? CompletedOn { get; set; }

        public decimal CreditLimit { get; set; }

        public decimal AvailableLimit { get; set; }
    }
}
