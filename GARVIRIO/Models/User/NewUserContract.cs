/*
 * Submits a signed contract: its sections, signature, integer amount, optional configID, appID and
 * an adminBypass flag.
 */
using System.Collections.Generic;

namespace GARVIRIO.Models.User
{
    public class NewUserContract
    {
        public IList<Section>? contract { get; set; }

        public string? signature { get; set; }

        public int amount { get; set; }

        public int? configID { get; set; }

        public int appID { get; set; }

        public bool adminBypass { get; set; }
    }
}
