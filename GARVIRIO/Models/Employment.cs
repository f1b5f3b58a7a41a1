/*
 * Job record with a nested Address and PayCycle; it holds data only.
 */
using System;

namespace GARVIRIO.Models
{
    public class Employment
    {
        public DateTime employedSince { get; set; }

        public string employer { get; set; }

        public Address address { get; set; }

        public string workPhone { get; set; }

        public string phoneExt { get; set; }

        public string occupation { get; set; }

        public string supervisor { get; set; }

        public bool directDeposit { get; set; }

        /// <summary>
        /// A whole number here, while UserModel carries NetIncome as a string, so moving between
        /// them needs parsing.
        /// </summary>
        public int netIncome { get; set; }

        public string employmentType { get; set; }

        public PayCycle payCycle { get; set; }
    }
}
