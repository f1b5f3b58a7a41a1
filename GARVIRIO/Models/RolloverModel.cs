/*
 * Rollover request data; buydown is a string while amount is an int, so each needs its own
 * handling.
 */
namespace GARVIRIO.Models
{
    public class RolloverModel
    {
        public int loanConfigID { get; set; }

        public int originalLoanID { get; set; }

        public string buydown { get; set; }

        public MilitaryCheck militaryCheck { get; set; }

        public int amount { get; set; }

        public int powerID { get; set; }

        public Contract contract { get; set; }

        public string signature { get; set; }

        /// <summary>
        /// Typed object, so any value or null fits.
        /// </summary>
        public object discount { get; set; }
    }
}
