/*
 * Maps one PTPStatement to a single word, testing cancellation first, then payment, then pending,
 * then the due date.
 */
using GARVIRIO.Models;
using System;
using System.Globalization;

namespace GARVIRIO
{
    /// <summary>
    /// The status of one payment-plan instalment (PTPStatement) for the schedule grid.
    /// </summary>
    public class PaymentPlanInstallmentsConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything but a PTPStatement, null included, shows an empty cell.
            if (!(value is PTPStatement statement))
                return string.Empty;
            // Deleted wins over every other flag, so an instalment both deleted and paid reads
            // Cancelled.
            if (statement.isDeleted)
                return "Cancelled";
            if (statement.isPaid)
                return "Paid";
            if (statement.isPending)
                return "Pending";
            // Only the date parts are compared, so an instalment due today still reads Scheduled.
            return statement.dueDate.Date < DateTime.Today ? "Past Due" : "Scheduled";
        }
    }
}
