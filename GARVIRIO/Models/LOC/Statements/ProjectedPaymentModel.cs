/*
 * Line-of-credit projected payment that adds nothing to its ProjectedPayment base type.
 */
namespace GARVIRIO.Models.LOC.Statements
{
    public class ProjectedPaymentModel : ProjectedPayment
    {
    }
}
