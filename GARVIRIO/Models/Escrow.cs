namespace GARVIRIO.Models
{
    /// <summary>
    /// CAB fee and interest held apart from the loan balance, in decimal.
    /// </summary>
    public class Escrow
    {   
        public decimal CabFee { get; set; }
        public decimal Interest { get; set; }
        public int LoanID { get; set; }
        /// <summary>
        /// Has a setter, so a deserializer can assign it.
        /// </summary>
        public decimal Balance { get; set; }
    }

}
