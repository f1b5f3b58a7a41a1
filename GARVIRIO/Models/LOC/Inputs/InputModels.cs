/*
 * Request bodies for RestService's line-of-credit close, statement update and skip calls.
 */
namespace GARVIRIO.Models.LOC.Inputs
{
    public class CloseLoanModel
    {
        public string? Notes { get; set; }
    }

    public class UpdateStatementModel
    {
    }

    public class PostContractModel
    {
    }
}
