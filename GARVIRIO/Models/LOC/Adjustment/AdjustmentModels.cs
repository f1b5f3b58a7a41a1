/*
 * Adjustment types RestService sends and receives on its line-of-credit adjustment addresses;
 * AdjustmentModel reuses Models.Adjustment.
 */
namespace GARVIRIO.Models.LOC.Adjustment
{
    public class AdjustmentModel : GARVIRIO.Models.Adjustment
    {
    }

    public class CreateAdjustmentModel
    {
    }

    public class TransactionAdjustmentModel
    {
    }

    public class StatementAdjustmentModel
    {
    }
}
