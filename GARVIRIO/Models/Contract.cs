/*
 * A contract made of an indexed list of sections, any standard and referral discount, and whether
 * it has been signed.
 */
using System.Collections.Generic;

namespace GARVIRIO.Models
{
    public class Contract
    {
        public IList<Section> sections { get; set; }

        public Discount discount { get; set; }

        public ReferralDiscount referralDiscount { get; set; }

        public bool isSigned { get; set; }
    }
}
