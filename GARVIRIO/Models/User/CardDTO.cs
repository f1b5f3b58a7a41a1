/*
 * Carries a card's number, CVV, expiration, holder name, Address, BTID and CardID, with IsDeleted,
 * IsNew and AutoSave flags.
 */
using System;

namespace GARVIRIO.Models.User
{
    public class CardDTO
    {
        public DateTime Expiration { get; set; }

        public bool IsDeleted { get; set; }

        public string? LastName { get; set; }

        public string? FirstName { get; set; }

        /// <summary>
        /// Starts as CardType.Unknown until a caller or deserializer assigns one.
        /// </summary>
        public CardType CardType { get; set; } = CardType.Unknown;

        public Address? Address { get; set; }

        public string? CVV { get; set; }

        public string? Number { get; set; }

        public int BTID { get; set; }

        public int CardID { get; set; }

        public bool IsNew { get; set; }

        public bool AutoSave { get; set; }
    }
}
