/*
 * Bank account record with a nested Address; it holds data only, with no validation or behavior.
 */
using System;

namespace GARVIRIO.Models
{
    /// <summary>
    /// Customers bank account 
    /// </summary>
    public class Bank
    {
        public string issuerName { get; set; }

        public string accountNumber { get; set; }

        public string routingNumber { get; set; }

        public string accountType { get; set; }

        /// <summary>
        /// Nullable, so an unknown time at the bank stays null rather than 0.
        /// </summary>
        public Int32? monthsAtBank { get; set; }

        public int accountStatus { get; set; }

        public Address address { get; set; }

        public string name { get; set; }
    }
}
