/*
 * Identifies the kind of a pending change with codes from one to nine.
 */
namespace GARVIRIO.Models
{
    public enum PendingChangeType : int
    {
        DueDate = 1,
        Discount = 2,
        Fee = 3,
        Commission = 4,
        Principal = 5,
        ABA = 6,
        Account = 7,
        AutoACH = 8,
        AutoCC = 9
    }
}
