/*
 * Transaction types numbered from one: debit, disbursement and credit.
 */
namespace GARVIRIO.Models.LOC.Loans
{
    public enum TransactionType
    {
        Debit = 1,
        Disburse,
        Credit
    }
}
