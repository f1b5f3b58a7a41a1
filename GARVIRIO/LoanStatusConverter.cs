using System;
using System.Globalization;

namespace GARVIRIO
{
    /// <summary>
    /// A loan's CompletedOn as its status: no completion date means the loan is still open.
    /// </summary>
    public class LoanStatusConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null || (value is DateTime d && d == default) ? "Open" : "Closed";
        }
    }
}
