/*
 * Loan terms that serve as the base for contract requests, which ContractBody extends: start date,
 * configuration, amount, powerID, discounts, origin, military check and whether disclosures are
 * included.
 */
using System;

namespace GARVIRIO.Models
{
    public class LoanContractsDTO
    {
        public DateTime startsOn { get; set; }

        public int loanConfigID { get; set; }

        public Discount referralDiscount { get; set; }

        public Origin origin { get; set; }

        public MilitaryCheck militaryCheck { get; set; }

        public bool includeDisclosures { get; set; }

        public decimal amount { get; set; }

        public Discount discount { get; set; }

        public int powerID { get; set; }
    }
}
