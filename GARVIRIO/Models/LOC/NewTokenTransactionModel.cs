/*
 * Adds an integer Token to the base new-token transaction fields.
 */
namespace GARVIRIO.Models.LOC
{
    public class NewTokenTransactionModel : NewTokenTransactionBaseModel
    {
        public int Token { get; set; }
    }
}
