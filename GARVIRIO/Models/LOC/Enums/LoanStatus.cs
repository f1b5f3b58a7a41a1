/*
 * Lists the states of a loan, from not yet started through rescinded.
 */
namespace GARVIRIO.Models.LOC.Enums
{
    public enum LoanStatus
    {
        NotStarted,
        Open,
        Closed,
        Cancelled,
        Rescinded
    }
}
