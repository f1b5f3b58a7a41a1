/*
 * Holds a loan's statement HTML, keyed by loan and original due date.
 */
using System;

namespace GARVIRIO.Models.LOC.Statements
{
    public class BillingStatement
    {
        /// <summary>
        /// Built fresh on each read from LoanID and OrigDueDate.
        /// </summary>
        public StatementId StatementId => new StatementId(LoanID, OrigDueDate);

        public DateTime OrigDueDate { get; set; }

        public int LoanID { get; set; }

        public string? StatementHTML { get; set; }
    }
}
