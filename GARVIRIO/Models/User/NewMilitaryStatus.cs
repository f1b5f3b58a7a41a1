/*
 * Military status with the same names and values as MilitaryStatus.
 */
namespace GARVIRIO.Models.User
{
    public enum NewMilitaryStatus : int
    {
        IsNotMilitary = 0,
        IsMilitary = 1,
        IsMilitaryDependent = 2,
        Unconfirmed = 3
    }
}
