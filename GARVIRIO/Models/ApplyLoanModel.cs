/*
 * Carries a loan application request: the chosen loan configuration, decimal amount, powerID, a
 * military check result and an untyped discount.
 */
namespace GARVIRIO.Models
{    
    
    public class ApplyLoanModel
    {
        public int loanConfigID { get; set; }
        public MilitaryCheck militaryCheck { get; set; }
        public decimal amount { get; set; }
        public int powerID { get; set; }
        public object discount { get; set; }
    }
    
}
