/*
 * Holds a PowerID's current rewards points and a nullable list of point history entries.
 */
using System.Collections.Generic;

namespace GARVIRIO.Models.Rewards
{
    public class RewardsData
    {
        public int PowerID { get; set; }

        public int CurrentPoints { get; set; }

        public List<RewardsHistory>? History { get; set; }
    }
}
