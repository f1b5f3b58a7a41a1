/*
 * Describes one statement for a loan: its period, original and current due dates, an Extension
 * number, and two Amount breakdowns named Balance and Amount.
 */
namespace GARVIRIO.Models.LOC.Statements
{
    public class LOCStatement
    {
        public string? StatementId { get; set; }

        public int LoanId { get; set; }

        public int Extension { get; set; }

        public Period? Period { get; set; }

        public System.DateTime OrigDueDate { get; set; }

        public System.DateTime DueDate { get; set; }

        public Amount? Balance { get; set; }

        public Amount? Amount { get; set; }
    }
}
