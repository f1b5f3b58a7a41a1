/*
 * Two single-field shapes: a referral code string and a routing-number validity flag.
 */
namespace GARVIRIO.Models
{

    public class ReferralCode
    {
        public string referralCode { get; set; }
    }

    public class RoutingNumberValidationModel
    {
        public bool valid { get; set; }
    }
}
