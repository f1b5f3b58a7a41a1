/*
 * Outcome of a transaction, where success is zero and failure is one.
 */
namespace GARVIRIO.Models.LOC.Loans
{
    public enum TransactionResult
    {
        Success,
        Fail
    }
}
