/*
 * Loan kinds with explicit numeric values from zero to three.
 */
namespace GARVIRIO.Models.Loans
{
    public enum LoanKind
    {
        PTP = 0,
        RI = 1,
        Open = 2,
        EPP = 3
    }
}
