using GARVIRIO.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace GARVIRIO.Helpers
{
    /// <summary>
    /// Session state shared by the pages and view models, and the small helpers they share.
    /// Nothing here is persisted: a new start begins with an empty session (see Settings).
    /// </summary>
    public static class Utils
    {
        public static string AccessToken { get; set; }
        public static string TempPassword { get; set; }
        public static UserModel UserModel { get; set; }
        public static Customer CustomerInfo { get; set; }
        public static NotificationsModel NotifModel { get; set; }
        public static bool IsLoansLoaded { get; set; }
        public static List<Eligibility> Eligibilities { get; set; }
        public static string PromoCode { get; set; }
        public static int PowerId { get; set; }

        // Profile values as last saved, so the profile page shows an edit before the next reload.
        public static Address StaticAddress { get; set; }
        public static string StaticCellPhone { get; set; }
        public static string StaticHomePhone { get; set; }
        public static string StaticDLNumber { get; set; }

        public static readonly Regex EmailRegex = new Regex(@"^[a-zA-Z0-9._%+\-]+@[a-zA-Z0-9.\-]+\.[a-zA-Z]{2,}$");

        // Letters, digits, spaces and the punctuation found in names, jobs and addresses.
        public static readonly Regex AllowBasicChars = new Regex(@"^[a-zA-Z0-9 .,'\-#&/]+$");

        /// <summary>
        /// The password rule the sign-up and password pages show: at least 7 characters with at
        /// least one letter and one number.
        /// </summary>
        public static bool ValidatePassword(string pwd, out string error)
        {
            error = string.Empty;
            if (string.IsNullOrEmpty(pwd) || pwd.Length < 7)
                error = "Password must be at least 7 characters";
            else if (!pwd.Any(char.IsDigit))
                error = "Password must contain at least 1 number";
            else if (!pwd.Any(char.IsLetter))
                error = "Password must contain at least 1 letter";
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Card number (spaces allowed) passing the Luhn check, an expiry "MM/YY" or "MM/YYYY" not
        /// before the current month, and a 3 or 4 digit security code.
        /// </summary>
        public static bool ValidateCardDetails(string number, string expMMYY, string cvv)
        {
            var digits = (number ?? string.Empty).Replace(" ", "");
            if (digits.Length < 13 || digits.Length > 19 || !digits.All(char.IsDigit))
                return false;

            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int d = digits[digits.Length - 1 - i] - '0';
                if (i % 2 == 1)
                {
                    d *= 2;
                    if (d > 9) d -= 9;
                }
                sum += d;
            }
            if (sum % 10 != 0)
                return false;

            var exp = Regex.Match(expMMYY ?? string.Empty, @"^(\d{2})/(\d{2}|\d{4})$");
            if (!exp.Success)
                return false;
            int month = int.Parse(exp.Groups[1].Value);
            int year = int.Parse(exp.Groups[2].Value);
            if (year < 100) year += 2000;
            if (month < 1 || month > 12 || new DateTime(year, month, 1).AddMonths(1) <= DateTime.Today.AddDays(1 - DateTime.Today.Day))
                return false;

            return Regex.IsMatch(cvv ?? string.Empty, @"^\d{3,4}$");
        }

        /// <summary>
        /// The amounts a customer may borrow, from the maximum down to $100 in steps of $50, as
        /// "$500" (the callers drop the first character before parsing).
        /// </summary>
        public static List<string> GetLoanAmountList(int maxAmount)
        {
            var list = new List<string>();
            for (int amount = maxAmount; amount >= 100; amount -= 50)
                list.Add("$" + amount);
            return list;
        }

        // Spelled as in the state pickers.
        private static readonly Dictionary<string, string> States = new Dictionary<string, string>
        {
            { "AL", "Alabama" }, { "AK", "Alaska" }, { "AZ", "Arizona" }, { "AR", "Arkansas" }, { "CA", "California" },
            { "CO", "Colorado" }, { "CT", "Connecticut" }, { "DE", "Delaware" }, { "FL", "Florida" }, { "GA", "Georgia" },
            { "HI", "Hawaii" }, { "ID", "Idaho" }, { "IL", "Illinois" }, { "IN", "Indiana" }, { "IA", "Iowa" },
            { "KS", "Kansas" }, { "KY", "Kentucky" }, { "LA", "Louisiana" }, { "ME", "Maine" }, { "MD", "Maryland" },
            { "MA", "Massachusetts" }, { "MI", "Michigan" }, { "MN", "Minnesota" }, { "MS", "Mississippi" }, { "MO", "Missouri" },
            { "MT", "Montana" }, { "NE", "Nebraska" }, { "NV", "Nevada" }, { "NH", "New Hamshire" }, { "NJ", "New Jersey" },
            { "NM", "New Mexico" }, { "NY", "New York" }, { "NC", "North Carolina" }, { "ND", "North Dakota" }, { "OH", "Ohio" },
            { "OK", "Oklahoma" }, { "OR", "Oregon" }, { "PA", "Pennsylvania" }, { "RI", "Rhode Island" }, { "SC", "South Carolina" },
            { "SD", "South Dakota" }, { "TN", "Tennessee" }, { "TX", "Texas" }, { "UT", "Utah" }, { "VT", "Vermont" },
            { "VA", "Virginia" }, { "WA", "Washington" }, { "WV", "West Virginia" }, { "WI", "Wisconsin" }, { "WY", "Wyoming" },
            { "DC", "District of Columbia" }
        };

        public static string GetStateShortName(string fullName)
        {
            var match = States.FirstOrDefault(s => string.Equals(s.Value, fullName?.Trim(), StringComparison.OrdinalIgnoreCase));
            return match.Key ?? fullName;
        }

        public static string GetStateFullName(string abbrev)
        {
            return abbrev != null && States.TryGetValue(abbrev.Trim().ToUpperInvariant(), out var name) ? name : abbrev;
        }

        /// <summary>
        /// The pay-cycle picker text for a PayCycleType value ("BiWeekly" is "Every two weeks").
        /// </summary>
        public static string GetPayCycleFromEnum(string payCycleType)
        {
            if (!Enum.TryParse(payCycleType, true, out PayCycleType cycle))
                return null;
            switch (cycle)
            {
                case PayCycleType.Weekly: return "Weekly";
                case PayCycleType.BiWeekly: return "Every two weeks";
                case PayCycleType.SemiMonthly: return "Twice per month";
                case PayCycleType.Monthly: return "Monthly";
                default: return null;
            }
        }

        // The choices of "How long has this account been open?" with the months each stands for.
        private static readonly (string Text, int Months)[] MonthsAtBank =
        {
            ("Less Than 30 days", 0),
            ("Less than 3 months", 2),
            ("3 to 6 months", 6),
            ("7 to 9 months", 9),
            ("9 months to 1 year", 12),
            ("1 year to 1 1/2 years", 18),
            ("2 to 3 years", 36),
            ("More than 3 years", 48)
        };

        public static string GetMonthsAtBankFromNumber(int months)
        {
            foreach (var choice in MonthsAtBank)
            {
                if (months <= choice.Months)
                    return choice.Text;
            }
            return MonthsAtBank[MonthsAtBank.Length - 1].Text;
        }

        public static int? GetMonthsAtBankInNumber(string text)
        {
            foreach (var choice in MonthsAtBank)
            {
                if (choice.Text == text)
                    return choice.Months;
            }
            return null;
        }

        public static IEnumerable<DateTime> AllDatesInMonth(DateTime date)
        {
            int days = DateTime.DaysInMonth(date.Year, date.Month);
            for (int day = 1; day <= days; day++)
                yield return new DateTime(date.Year, date.Month, day);
        }

        /// <summary>
        /// Which occurrence of its weekday the date is in its month (1 for days 1-7, 2 for 8-14, ...).
        /// </summary>
        public static int GetWeekNumberOfMonth(DateTime date)
        {
            return (date.Day - 1) / 7 + 1;
        }

        public static bool FindIsLeapYear(int year)
        {
            return DateTime.IsLeapYear(year);
        }

        private static readonly Random random = new Random();

        public static string GenerateRandomString(int length)
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz23456789";
            var sb = new StringBuilder(length);
            for (int i = 0; i < length; i++)
                sb.Append(chars[random.Next(chars.Length)]);
            return sb.ToString();
        }

        /// <summary>
        /// The installment loan's payables up to the one now due: unpaid ones in due-date order,
        /// ending with the first due today or later. The loan itself is left unchanged.
        /// </summary>
        public static BasicLoan WithPayablesDueSoFar(BasicLoan loan)
        {
            var ordered = (loan.Payables ?? new List<Payable>()).OrderBy(p => p.DueDate).ToList();
            var unpaid = ordered.Where(p => p.Balance > 0).ToList();
            if (unpaid.Count == 0)
                unpaid = ordered;
            int current = unpaid.FindIndex(p => p.DueDate.Date >= DateTime.Today);
            if (current >= 0)
                unpaid = unpaid.Take(current + 1).ToList();

            return new BasicLoan
            {
                LoanID = loan.LoanID,
                LoanType = loan.LoanType,
                Kind = loan.Kind,
                Payables = unpaid
            };
        }
    }
}
