/*
 * One contract section, with the same IDs, signing data and ordering as AddendumModel, but with
 * string filePath, title and contract and a list of Option objects.
 */
using System;
using System.Collections.Generic;

namespace GARVIRIO.Models
{
    public class Section
    {
        public int addendumID { get; set; }
        public int loanID { get; set; }
        public int powerID { get; set; }
        public string loanType { get; set; }
        public DateTime signedOn { get; set; }
        public object signature { get; set; }
        /// <summary>
        /// One PendingChange per PendingChangeType key; Add throws on an existing key, while the
        /// indexer replaces the entry.
        /// </summary>
        public Dictionary<PendingChangeType, PendingChange> Changes { get; set; }
        public int transID { get; set; }
        public int queueID { get; set; }
        public int sectionID { get; set; }
        public string filePath { get; set; }
        public string title { get; set; }
        public bool isOptional { get; set; }
        public int constructOrder { get; set; }
        public int signOrder { get; set; }
        public bool isChecked { get; set; }
        public string contract { get; set; }
        public object sectionType { get; set; }
        public IList<Option> options { get; set; }
        public object href { get; set; }
        public object links { get; set; }
    }
}
