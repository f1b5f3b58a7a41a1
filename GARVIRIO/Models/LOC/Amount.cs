/*
 * Groups five decimal charge components and sums them as Total.
 */
namespace GARVIRIO.Models.LOC
{
    public class Amount
    {
        /// <summary>
        /// Recomputed on each read, so Principal 100 plus Interest 10 with no other charges gives
        /// 110.
        /// </summary>
        public decimal Total => Principal + Interest + CabFees + Nsf + LateFees;

        public decimal Principal { get; set; }

        public decimal Interest { get; set; }

        public decimal CabFees { get; set; }

        public decimal Nsf { get; set; }

        public decimal LateFees { get; set; }
    }
}
