using System;

namespace GARVIRIO.Models.LOC.Statements
{
    /// <summary>
    /// A statement is named by its loan and its original due date.
    /// </summary>
    public class StatementId
    {
        public StatementId(int loanId, DateTime origDueDate)
        {
            LoanId = loanId;
            OrigDueDate = origDueDate;
        }

        public int LoanId { get; }

        public DateTime OrigDueDate { get; }
    }
}
