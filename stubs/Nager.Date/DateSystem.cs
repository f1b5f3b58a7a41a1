// Stand-in for Nager.Date (DateSystem.IsPublicHoliday, CountryCode): the United States' federal public holidays,
// computed by their rules. A fixed-date holiday falling on a Saturday is observed the Friday before, on a Sunday the
// Monday after (New Year's Day on a Saturday is observed on December 31 of the year before).
using System;
using System.Collections.Generic;

namespace Nager.Date
{
    public enum CountryCode
    {
        US
    }

    public static class DateSystem
    {
        public static bool IsPublicHoliday(DateTime date, CountryCode countryCode)
        {
            var day = date.Date;
            // New Year's Day of the next year can be observed in this one.
            foreach (var year in new[] { day.Year, day.Year + 1 })
            {
                foreach (var holiday in UnitedStatesHolidays(year))
                {
                    if (holiday == day)
                        return true;
                }
            }
            return false;
        }

        static IEnumerable<DateTime> UnitedStatesHolidays(int year)
        {
            yield return Observed(new DateTime(year, 1, 1));
            if (year >= 1986)
                yield return NthWeekday(year, 1, DayOfWeek.Monday, 3); // Martin Luther King Jr. Day
            yield return NthWeekday(year, 2, DayOfWeek.Monday, 3); // Washington's Birthday
            yield return LastWeekday(year, 5, DayOfWeek.Monday); // Memorial Day
            if (year >= 2021)
                yield return Observed(new DateTime(year, 6, 19)); // Juneteenth
            yield return Observed(new DateTime(year, 7, 4)); // Independence Day
            yield return NthWeekday(year, 9, DayOfWeek.Monday, 1); // Labor Day
            yield return NthWeekday(year, 10, DayOfWeek.Monday, 2); // Columbus Day
            yield return Observed(new DateTime(year, 11, 11)); // Veterans Day
            yield return NthWeekday(year, 11, DayOfWeek.Thursday, 4); // Thanksgiving Day
            yield return Observed(new DateTime(year, 12, 25)); // Christmas Day
        }

        static DateTime Observed(DateTime date)
        {
            if (date.DayOfWeek == DayOfWeek.Saturday)
                return date.AddDays(-1);
            if (date.DayOfWeek == DayOfWeek.Sunday)
                return date.AddDays(1);
            return date;
        }

        static DateTime NthWeekday(int year, int month, DayOfWeek dayOfWeek, int n)
        {
            var first = new DateTime(year, month, 1);
            var offset = ((int)dayOfWeek - (int)first.DayOfWeek + 7) % 7;
            return first.AddDays(offset + 7 * (n - 1));
        }

        static DateTime LastWeekday(int year, int month, DayOfWeek dayOfWeek)
        {
            var last = new DateTime(year, month, DateTime.DaysInMonth(year, month));
            var offset = ((int)last.DayOfWeek - (int)dayOfWeek + 7) % 7;
            return last.AddDays(-offset);
        }
    }
}
