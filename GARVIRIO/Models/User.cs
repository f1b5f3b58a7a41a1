
/*
 * Enums for a user's profile: gender, military status, PTP status, housing, pay cycle and its
 * scheduling, discount and employment type.
 */
namespace GARVIRIO.Models
{
    /// <summary>
    /// Each value is a character code, so each member's integer is the code of its letter.
    /// </summary>
    public enum Gender : int
    {
        Female = 'F',
        Male = 'M',
        Unknown = 'U'
    }

    public enum MilitaryStatus : int
    {
        IsNotMilitary = 0,
        IsMilitary = 1,
        IsMilitaryDependent = 2,
        Unconfirmed = 3
    }

    public enum PTPStatus : int
    {
        Active = 'A',
        Broken = 'B',
        Complete = 'C',
        Inactive = 'I',
        PendingEsign = 'P'
    }

    public enum RentOwn
    {
        Own = 'O',
        Rent = 'R'
    }

    /// <summary>
    /// Numbered from one, so zero matches no pay cycle.
    /// </summary>
    public enum PayCycleType
    {
        Monthly = 1,
        SemiMonthly = 2,
        BiWeekly = 3,
        Weekly = 4
    }

    /// <summary>
    /// NotSet is zero, so a default value reads as unset.
    /// </summary>
    public enum MonthlyDateOrWeek
    {
        NotSet = 0,
        SameDate = 1,
        SameWeek = 2
    }

    public enum ThisOrNextWeek
    {
        NotSet = 0,
        ThisWeek = 1,
        NextWeek = 2
    }

    public enum DiscountType
    {
        None = 0,
        Promo = 1,
        Referral = 2,
        Profile = 3
    }

    public enum EmploymentType
    {
        Unknown = 0,
        Unemployment = 1,
        Employment = 2,
        Benefits = 3,
        Retirement = 4
    }
}
