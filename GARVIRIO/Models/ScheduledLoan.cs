/*
 * Scheduled loan entry with actual and projected double amounts and its scheduled date.
 */
using System;

namespace GARVIRIO.Models
{
    public class ScheduledLoan
    {
        public double Amount { get; set; }

        public DateTime CreatedOn { get; set; }

        public int LoanID { get; set; }

        public string LoanType { get; set; }

        public double ProjectedAmount { get; set; }

        public DateTime ScheduledDate { get; set; }
    }
}
