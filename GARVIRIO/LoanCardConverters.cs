using GARVIRIO.Models;
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace GARVIRIO
{
    // The converters the dashboard's loan and application cards look up by key in App.xaml. Most
    // receive the whole card item (a BasicLoan or a PendingApplication); anything else hides the
    // button or shows nothing.

    /// <summary>
    /// Base for the one-way converters below and the app's other one-way converters.
    /// </summary>
    public abstract class OneWayConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        protected static Color AppColor(string key)
        {
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var color) ? (Color)color : Color.Default;
        }
    }

    /// <summary>
    /// Red border for a loan with a past-due balance, the primary colour otherwise.
    /// </summary>
    public class BorderColorConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is BasicLoan loan && loan.PastDueBalance > 0 ? AppColor("RedColor") : AppColor("PrimaryColor");
        }
    }

    /// <summary>
    /// A loan can be paid while it has a balance and no payment is already pending.
    /// </summary>
    public class CanPayConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is BasicLoan loan && !loan.PendingACH && loan.TotalBalance > 0;
        }
    }

    /// <summary>
    /// A line of credit can be drawn on while credit is left and nothing is past due.
    /// </summary>
    public class CanRequestDrawVisible : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is BasicLoan loan && (loan.AvailableLimit ?? 0) > 0 && loan.PastDueBalance <= 0;
        }
    }

    /// <summary>
    /// A line of credit can be asked to close while no payment is pending; with a balance still
    /// due the closing popup shows it instead of closing.
    /// </summary>
    public class CloseLoanBtnVisibleConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is BasicLoan loan && !loan.PendingACH;
        }
    }

    /// <summary>
    /// The due date can be moved while the current payable still allows an extension and no
    /// payment is pending.
    /// </summary>
    public class ExtendDateEnableConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is BasicLoan loan && !loan.PendingACH && loan.Payables != null && loan.Payables.Count > 0 && loan.Payables[0].MaxExtension > 0;
        }
    }

    /// <summary>
    /// The pay button of a payday loan takes the primary colour, the other loan types the
    /// secondary one.
    /// </summary>
    public class LoanTypeToColorConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString() == "Payday" ? AppColor("PrimaryColor") : AppColor("SecondaryColor");
        }
    }

    /// <summary>
    /// A date the back end sends in UTC, shown in the device's time zone.
    /// </summary>
    public class UtcToLocalTimeZoneConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? DateTime.SpecifyKind(date, DateTimeKind.Utc).ToLocalTime() : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToUniversalTime() : value;
        }
    }

    /// <summary>
    /// The due line shows only when there is a due date.
    /// </summary>
    public class DueAmountVisibleConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date && date != default;
        }
    }

    /// <summary>
    /// The amount of a payment plan's next instalment: the first payable's balance.
    /// </summary>
    public class PaymentPlanDueAmountConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var loan = value as BasicLoan;
            var amount = loan?.Payables?.FirstOrDefault()?.Balance ?? loan?.DueBalance ?? 0;
            return amount.ToString("C", culture);
        }
    }

    /// <summary>
    /// The past-due amount of a loan.
    /// </summary>
    public class OverdDueAmountConverver : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((value as BasicLoan)?.PastDueBalance ?? 0).ToString("C", culture);
        }
    }

    /// <summary>
    /// A pending application's title: its loan type and status, e.g. "Payday Loan - Approved".
    /// </summary>
    public class PendingApplicationTextConvert : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is PendingApplication application))
                return string.Empty;
            var type = new LoanTypeStringConverter().Convert(application.LoanType, typeof(string), null, culture);
            return string.IsNullOrEmpty(application.Status) ? $"{type} Loan" : $"{type} Loan - {application.Status}";
        }
    }

    /// <summary>
    /// An application's documents can be viewed whatever its status.
    /// </summary>
    public class ViewDocVisibleConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value?.ToString());
        }
    }

    /// <summary>
    /// A pending application waits for the customer's signature.
    /// </summary>
    public class SignDocVisibleConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is PendingApplication application && application.Status == "Pending";
        }
    }

    /// <summary>
    /// An application can be cancelled while it is pending.
    /// </summary>
    public class CancelAppVisibleConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is PendingApplication application && application.Status == "Pending";
        }
    }
}
