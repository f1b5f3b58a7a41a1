using Newtonsoft.Json;
using GARVIRIO.ViewModels;

namespace GARVIRIO
{
    /// <summary>
    /// Describes one loan product a borrower may qualify for, with optional rate figures, eligible
    /// bounds and a selection flag for the UI.
    /// </summary>
    public class ProductEligibility : BaseViewModel
    {
        [JsonIgnore]
        bool _isSelected = false;
        public string LoanType { get; set; }
        /// <summary>
        /// Nullable rates allow a product to omit any of them.
        /// </summary>
        public decimal? APR { get; set; }
        public decimal? InterestRate { get; set; }
        public decimal? CabRate { get; set; }
        public int MaxEligible { get; set; }
        public int MinEligible { get; set; }
        public int ConfigID { get; set; }

        /// <summary>
        /// Excluded from JSON so selection is never sent or read back.
        /// </summary>
        [JsonIgnore]
        public bool isSelected
        {
            get { return _isSelected; }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

    }
}
