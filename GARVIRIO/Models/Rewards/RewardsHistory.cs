/*
 * Records one rewards points entry, optionally tied to a loan, with its creation time and notes.
 */
using System;

namespace GARVIRIO.Models.Rewards
{
    public class RewardsHistory
    {
        public int? LoanID { get; set; }

        public int PointsID { get; set; }

        public int Points { get; set; }

        public DateTime CreatedOn { get; set; }

        public string? Notes { get; set; }
    }
}
