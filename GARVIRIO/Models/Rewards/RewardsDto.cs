/*
 * Carries a PointsID with optional PowerID, LoanID and TypeID values.
 */
namespace GARVIRIO.Models.Rewards
{
    public class RewardsDto
    {
        public int PointsID { get; set; }

        public int? PowerID { get; set; }

        public int? LoanID { get; set; }

        public int? TypeID { get; set; }
    }
}
