using System;
using System.Globalization;
using Xamarin.Forms;

namespace GARVIRIO
{
    /// <summary>
    /// Maps a bound value's string form to a boolean, so only a fixed set of strings yields true.
    /// </summary>
    public class TextToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value makes ToString throw, which the catch turns into false.
            try
            {
                switch (value.ToString())
                {
                    case "Edit Card":
                        return false;
                    case "Update":
                        return true;
                    // Numbers match by their ToString text: a double 0.1 gives "0.1" and so true,
                    // while 0, 1 or 0.5 give false.
                    case "0":
                        return false;
                    case "0.1":
                        return true;
                    case "ACH AUTHORIZATION (\"ACH Authorization\")":
                    case "DEBIT CARD PAYMENT AUTHORIZATION (\"Debit Card Authorization\")":
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

        }
        /// <summary>
        /// Conversion is one-way; a two-way binding would get null back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

}
