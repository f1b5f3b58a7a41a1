/*
 * Payment arrangement that RestService's GetPaymentArrangement returns for a line-of-credit loan.
 */
namespace GARVIRIO.Models.LOC.PendingChanges
{
    public class PaymentArrangement
    {
    }
}
