/*
 * Describes one projected payment for a loan's period, with remaining principal, an Amount
 * breakdown, the payment value and a Skipped flag.
 */
namespace GARVIRIO.Models.LOC.Statements
{
    public class ProjectedPayment
    {
        public int LoanID { get; set; }

        public System.DateTime OrigDueDate { get; set; }

        public Period? Period { get; set; }

        public decimal RemainingPrincipal { get; set; }

        public Amount? Amount { get; set; }

        public decimal Payment { get; set; }

        public bool Skipped { get; set; }
    }
}
