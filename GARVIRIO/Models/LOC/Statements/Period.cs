/*
 * A start and end date pair used by statements and projected payments.
 */
using System;

namespace GARVIRIO.Models.LOC.Statements
{
    public class Period
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
