/*
 * An eligibility result for one loan product. It holds the verdict, any reason for refusal, a
 * maximum amount, an optional discount and the LoanProduct terms, plus a selection flag for the
 * view that stays out of JSON. Discount and MilitaryCheck are shared with application and contract
 * requests.
 */
namespace GARVIRIO.Models
{
    using Newtonsoft.Json;
    using GARVIRIO.ViewModels;
    using System;

    
    
    public class Eligibility : BaseViewModel
    {
        [JsonIgnore]
        private bool _isSelected;
        public Discount discount { get; set; }

        public bool isEligible { get; set; }

        public LoanProduct loanProduct { get; set; }

        public string ineligibleReason { get; set; }

        public decimal maxAmount { get; set; }

        /// <summary>
        /// JsonIgnore keeps isSelected out of JSON in both directions. Writes go through
        /// BaseViewModel.SetProperty, which receives the backing field by ref.
        /// </summary>
        [JsonIgnore]
        public bool isSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }
    }

    public class LoanProduct
    {                
        /// <summary>
        /// Rates and fees are decimal, while amounts and lengths are whole ints. MinAmount and
        /// MaxAmount, and MinLength and MaxLength, are plain values with no check here that the
        /// minimum does not exceed the maximum.
        /// </summary>
        public decimal DefaultAPRRate { get; set; }
        
        public decimal TrxFeeRate { get; set; }
        
        public int MaxAmountNewCustomer { get; set; }
        
        public int MinDaysFirstPayment { get; set; }        
        
        public decimal TargetAPR { get; set; }
        
        public bool IsActive { get; set; }        
        
        public decimal CabAPR { get; set; }
        
        public int DefaultAmount { get; set; }
        
        public decimal OriginationFee { get; set; }        
        
        public int MaxLength { get; set; }        
        
        public int MinLength { get; set; }        
        
        public int MaxAmount { get; set; }        
        
        public int MinAmount { get; set; } 
        
        public LOC.Enums.LoanType LoanType { get; set; }
        
        public Location Location { get; set; }
        
        public int ConfigID { get; set; }
        
        public decimal APR { get; set; }
        
        public bool HasCSO { get; set; }
    }

    public class Discount
    {
        public string Type { get; set; }

        public int DiscountID { get; set; }

        public string Code { get; set; }

        public decimal Rate { get; set; }

        public decimal Amount { get; set; }
    }

    public class MilitaryCheck
    {
        public MilitaryStatus status { get; set; }
        public int certificateID { get; set; }
        public DateTime createdOn { get; set; }
        public string contractText { get; set; }
    }
}
