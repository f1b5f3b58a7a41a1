/*
 * Pay schedule data with next and second pay dates and a list of adjusted dates; no computation
 * happens here.
 */
using System;
using System.Collections.Generic;

namespace GARVIRIO.Models
{
    public class PayCycle
    {
        public DateTime nextPayDate { get; set; }

        public DateTime secondPayDate { get; set; }

        public string dateOrWeek { get; set; }

        public string thisOrNextWeek { get; set; }

        public string day { get; set; }

        public int weekOfMonth { get; set; }

        /// <summary>
        /// Starts null until assigned.
        /// </summary>
        public List<DateTime> adjustedPaydates { get; set; }

        public string payCycleToPhrase { get; set; }
    }
}
