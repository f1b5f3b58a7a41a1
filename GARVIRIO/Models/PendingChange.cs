/*
 * Change request tied to a loan, with creator fields and cancel and complete fields; it holds data
 * only.
 */
using System;
namespace GARVIRIO.Models
{
    public class PendingChange
    {
        public int loanID { get; set; } 
        public int transID { get; set; } 
        public int powerID { get; set; } 
        public int customerChangeID { get; set; } 
        public int changeID { get; set; } 
        public string loanType { get; set; } 
        public string newValue { get; set; } 
        public DateTime createdOn { get; set; } 
        public CreatedBy createdBy { get; set; } 
        public string note { get; set; } 
        public string changeType { get; set; } 
        /// <summary>
        /// Typed object, like the cancel and complete fields below, so each may hold null or any
        /// value and needs a type check before use.
        /// </summary>
        public object addendumID { get; set; } 
        public object cancelledOn { get; set; } 
        public object cancelledBy { get; set; } 
        public object completedOn { get; set; } 
        public object completedBy { get; set; } 
        public int queueID { get; set; }
    }
}
