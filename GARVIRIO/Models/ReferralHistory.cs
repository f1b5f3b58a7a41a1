/*
 * Referral entry; the amount is text and the date may be null.
 */
using System;

namespace GARVIRIO.Models
{
    public class ReferralHistory
    {
        public DateTime? transactionDate { get; set; }

        public string notes { get; set; }

        public string amount { get; set; }
    }
}
