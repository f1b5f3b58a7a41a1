/*
 * Rollover record holding the loan ID, buydown amount, creation date and rollover date.
 */
using System;

namespace GARVIRIO.Models
{
    public class Rollover
    {
        public int loanID { get; set; }

        public double buydownAmount { get; set; }

        public DateTime createdOn { get; set; }

        public DateTime rolloverDate { get; set; }
    }
}
