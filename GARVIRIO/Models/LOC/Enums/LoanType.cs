/*
 * Lists loan types numbered from one, so zero matches no member.
 */
namespace GARVIRIO.Models.LOC.Enums
{
    public enum LoanType
    {
        PreComputed = 1,
        InterestBearing,
        Payday,
        LineOfCredit
    }
}
