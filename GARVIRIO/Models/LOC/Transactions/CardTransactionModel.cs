namespace GARVIRIO.Models.LOC.Transactions
{
    public class CardTransactionModel
    {
        /// <summary>
        /// "A" when the card accepted the transaction.
        /// </summary>
        public string? ReturnCode { get; set; }
    }
}
