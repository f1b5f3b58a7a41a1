using System;
using System.Globalization;
using Xamarin.Forms;

namespace GARVIRIO
{
    /// <summary>
    /// The back end's loan type ("Payday", "InterestBearing", "LineOfCredit", ...) as the customer
    /// reads it; callers add " Loan", " Balance :" and the like themselves.
    /// </summary>
    public class LoanTypeStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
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

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
