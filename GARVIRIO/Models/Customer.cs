/*
 * Customer record that links Address, Bank, Employment, Profile and a CreditCards list; it only
 * holds values, so every link can be null until assigned.
 */
using GARVIRIO.Models;
using System;
using System.Collections.Generic;

namespace GARVIRIO.Models
{
    public class Customer
    {
        public string FirstName { get; set; }

        /// <summary>
        /// A char, so an unset initial reads as the '\0' default; UserModel keeps the initial as a
        /// string.
        /// </summary>
        public char MiddleInitial { get; set; }

        public string LastName { get; set; }

        public Gender Gender { get; set; }

        public string DLState { get; set; }

        public string DLNumber { get; set; }

        /// <summary>
        /// Non-nullable, so an unset date reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DOB { get; set; }

        public string SSN { get; set; }

        public bool HasMiddleName { get; set; }

        public string HomePhone { get; set; }

        public string CellPhone { get; set; }

        public int PowerID { get; set; }

        public int MonthsAtResidence { get; set; }

        /// <summary>
        /// Virtual, so a derived type may override these four links.
        /// </summary>
        public virtual Address Address { get; set; }

        public virtual Bank Bank { get; set; }

        public virtual Employment Employment { get; set; }

        public virtual CustomerProfile Profile { get; set; }

        public Location Location { get; set; }

        public bool OptInMarketing { get; set; }

        public bool OptInTextMessaging { get; set; }

        public bool RevokeDebits { get; set; }

        public int CreditLimit { get; set; }

        public bool HasPreviouslyLoaned { get; set; }

        public bool HasDirectDeposit { get; set; }

        public bool IsLockedOut { get; set; }

        public RentOwn RentOwn { get; set; }

        /// <summary>
        /// Starts null; callers must create the list before adding cards.
        /// </summary>
        public List<CreditCard> CreditCards { get; set; }

        public string ReferralCode { get; set; }

        public int RewardPoints { get; set; }

        public int AvatarID { get; set; }
    }
}
