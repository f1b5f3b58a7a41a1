/*
 * Referral discount terms whose rate and amount are whole ints, unlike the decimal values on
 * Discount.
 */
namespace GARVIRIO.Models
{
    public class ReferralDiscount
    {
        public string type { get; set; }
        public int discountID { get; set; }
        public string code { get; set; }
        public int rate { get; set; }
        public int amount { get; set; }
    }  
}
