using System;
using System.Globalization;

namespace GARVIRIO
{
    /// <summary>
    /// The back end's loan type ("Payday", "InterestBearing", "LineOfCredit", ...) as the customer
    /// reads it; callers add " Loan", " Balance :" and the like themselves.
    /// </summary>
    public class LoanTypeStringConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value?.ToString())
            {
                case "InterestBearing":
                case "PreComputed":
                    return "Installment";
                case "LineOfCredit":
                    return "Line of Credit";
                default:
                    return value?.ToString();
            }
        }
    }
}
