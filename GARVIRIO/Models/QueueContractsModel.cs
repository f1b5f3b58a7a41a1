/*
 * Adds a config ID, referral discount, origin, military check and disclosure flag to
 * LoanParamsDTO.
 */
using System;

namespace GARVIRIO.Models
{
    public class QueueContractsModel : LoanParamsDTO
    {
        public int LoanConfigID { get; set; }

        /// <summary>
        /// Has its own backing field and DateTime.Now default; reads through a LoanParamsDTO
        /// reference return this value.
        /// </summary>
        public override DateTime StartsOn { get; set; } = DateTime.Now;

        public Discount ReferralDiscount { get; set; }

        public Origin Origin { get; set; }

        public MilitaryCheck MilitaryCheck { get; set; }

        public bool IncludeDisclosures { get; set; }
    }
}
