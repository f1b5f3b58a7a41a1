/*
 * Card record with a nested Address and CardType; it holds data only, with no behavior.
 */
using System;

namespace GARVIRIO.Models
{
    /// <summary>
    /// Customers card payment information
    /// </summary>
    public class CreditCard
    {
        /// <summary>
        /// Expiration in string form; the class does not tie it to Expiration, so each is set on
        /// its own.
        /// </summary>
        public string Exp { get; set; }
        public DateTime Expiration { get; set; }
        public bool IsDeleted { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public Address Address { get; set; }
        public string CVV { get; set; }
        public string Number { get; set; }
        public int BTID { get; set; }
        public int CardID { get; set; }
        public CardType CardType { get; set; }
        public bool IsNew { get; set; }
        public bool AutoSave { get; set; }
    }
}
