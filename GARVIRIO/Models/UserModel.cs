/*
 * Flat application record that holds personal, address, employment, bank, card and consent fields
 * as plain values, plus two small helper types, MilitaryDto and PayCycleDto. Most fields are
 * strings or nullable values, so null marks an answer not yet given. UserModel's Military uses
 * NewMilitaryCheck, and its PayCycle uses PayCycleDto.
 */
using System;
using System.Collections.Generic;
using GARVIRIO.Models.User;
namespace GARVIRIO.Models
{
    public class UserModel
    {
        public int AppID { get; set; }

        public string FirstName { get; set; }

        public string MiddleInitial { get; set; }

        public string LastName { get; set; }

        public string Gender { get; set; }

        /// <summary>
        /// Starts at 1 for each new instance unless assigned.
        /// </summary>
        public int OriginID { get; set; } = 1;

        public string RentOwn { get; set; }

        public string Email { get; set; }

        public string SSN { get; set; }

        public string HomePhone { get; set; }

        public string CellPhone { get; set; }

        public string MarketingCellPhone { get; set; }

        public string CellPhoneValidationCode { get; set; }

        public string DLNumber { get; set; }

        public string DLState { get; set; }

        public string Street { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public NewMilitaryCheck Military { get; set; }

        /// <summary>
        /// Nullable, like the other Agree flags, so null means not answered, which is distinct from
        /// false.
        /// </summary>
        public bool? AgreeCredit { get; set; }

        public bool? AgreeConsent { get; set; }

        public bool? AgreeNonMarketingMessages { get; set; }

        public bool? AgreePrivacyPolicy { get; set;  }

        public bool? AgreeOCC { get; set; }

        public DateTime? DOB { get; set; }

        public string Employer { get; set; }

        public string Occupation { get; set; }

        public string Supervisor { get; set; }

        public string EmploymentType { get; set; }

        public string WorkPhone { get; set; }

        public string WorkExt { get; set; }

        public DateTime? EmployedSince { get; set; }

        /// <summary>
        /// Stored as text, while Employment.netIncome is an int, so moving data there needs a parse
        /// that can fail on non-numeric input.
        /// </summary>
        public string NetIncome { get; set; }

        public int? MonthsAtAddress { get; set; }

        public decimal? Amount { get; set; }

        public decimal? AmountRequested { get; set; }

        public int? ConfigID { get; set; }

        public string RoutingNumber { get; set; }

        public string AccountNumber { get; set; }

        public string AccountType { get; set; }

        public int? MonthsAtBank { get; set; }

        public bool? HasDirectDeposit { get; set; }

        public bool? FilingBankruptcy { get; set; }

        public string DiscountCode { get; set; }

        public string ReferralDiscountCode { get; set; }

        public string loanType { get; set; }

        public string BillingName { get; set; }

        public string CardNumber { get; set; }

        public string CVV { get; set; }

        public string BillingStreet { get; set; }

        public string BillingCity { get; set; }

        public string BillingState { get; set; }

        public string BillingZip { get; set; }

        /// <summary>
        /// Plain int with no range check; it starts at 0.
        /// </summary>
        public int Step { get; set; }

        public PayCycleDto PayCycle { get; set; }

        public List<Discount> Discounts { get; set; }

        public DateTime? AppCompletedOn { get; set; }
    }

    public class MilitaryDto
    {
        public int? MilitaryCheckID { get; set; }

        /// <summary>
        /// Both fields are nullable, so either can be unset.
        /// </summary>
        public MilitaryStatus? MilitaryStatus { get; set; }
    }

    public class PayCycleDto
    {
        /// <summary>
        /// Dates are strings here, unlike the DateTime fields of PayCycle, so they need parsing.
        /// </summary>
        public string nextPaydate { get; set; }

        public string secondPaydate { get; set; }

        public string payCycleType { get; set; }

        /// <summary>
        /// Nullable, unlike thisWeek, which reads false when unset.
        /// </summary>
        public bool? sameDate { get; set; }

        public bool thisWeek { get; set; }

        public string dayOfWeek { get; set; }

        /// <summary>
        /// Starts at 0 with no range check.
        /// </summary>
        public int weekOfMonth { get; set; }
    }
}
