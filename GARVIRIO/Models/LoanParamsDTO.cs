/*
 * Loan request parameters whose virtual members a subclass can override; StartsOn defaults to the
 * local time at construction.
 */
using System;

namespace GARVIRIO.Models
{
    public class LoanParamsDTO
    {
        public virtual decimal Amount { get; set; }

        public virtual Discount Discount { get; set; }

        public int PowerID { get; set; }

        public virtual DateTime StartsOn { get; set; } = DateTime.Now;

    }
}
