/*
 * Lists the two kinds of bank account, checking and savings.
 */
namespace GARVIRIO.Models.LOC
{
    public enum BankAccountType
    {
        Checking,
        Savings
    }
}
