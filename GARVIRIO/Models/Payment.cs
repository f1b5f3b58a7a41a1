/*
 * Enums for payment data. Account and card types store character codes, so CardType.Unknown is the
 * character '0' and not numeric zero.
 */
namespace GARVIRIO.Models
{
    public enum Location
    {
        None = 0,
        California = 700,
        Texas = 701,
        Kansas = 702
    }

    public enum AccountType : int
    {
        Unknown = 0,
        Checking = 'C',
        Savings = 'S',
    }

    public enum CardType
    {
        Unknown = '0',
        MasterCard = 'M',
        Visa = 'V',
    }
}
