/*
 * Property bag for one addendum: IDs linking it to a loan and a powerID, signing time and
 * signature, construction and signing order, and option state. It has the same members as Section,
 * but filePath, title, contract and options are loosely typed here.
 */
using System;
using System.Collections.Generic;

namespace GARVIRIO.Models
{
    public class AddendumModel
    {
        public int addendumID { get; set; }
        public int loanID { get; set; }
        public int powerID { get; set; }
        public string loanType { get; set; }
        public DateTime signedOn { get; set; }
        public object signature { get; set; }
        /// <summary>
        /// Keyed by PendingChangeType, so it holds at most one PendingChange per change type;
        /// calling Add with a key that is already present throws.
        /// </summary>
        public Dictionary<PendingChangeType, PendingChange> changes { get; set; }
        public int transID { get; set; }
        public int queueID { get; set; }
        public int sectionID { get; set; }
        public object filePath { get; set; }
        public object title { get; set; }
        public bool isOptional { get; set; }
        public int constructOrder { get; set; }
        public int signOrder { get; set; }
        public bool isChecked { get; set; }
        public object contract { get; set; }
        public object sectionType { get; set; }
        public IList<object> options { get; set; }
        public object href { get; set; }
        public object links { get; set; }
    }
}
