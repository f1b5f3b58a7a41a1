/*
 * Describes a payment adjustment split into principal, interest, CAB fee, origination fee, fees
 * and NSF parts, together with its code, the teller who made it and an audit reference.
 */
namespace GARVIRIO.Models {
using System;

    public class Adjustment
    {
        public int adjustmentID { get; set; }
        public int paymentID  {get;set;}
        public AdjustmentCode adjustmentCode { get; set; }
        public object payment { get; set; }
        public double principal { get; set; }
        public int ptpStatementID { get; set; }
        public double interest { get; set; }
        public double cabFee { get; set; }
        public double originationFee { get; set; }
        public double fees { get; set; }
        public double nsf { get; set; }
        public double total { get; set; }
        /// <summary>
        /// Nullable, so an adjustment without a creation time holds null rather than
        /// DateTime.MinValue.
        /// </summary>
        public Nullable<System.DateTime> createdOn { get; set; }
        public Teller teller { get; set; }
        public object noteID { get; set; }
        public string notes { get; set; }
        public Audit audit { get; set; }
    }
    
    public class AdjustmentCode
    {
        public int taskID { get; set; }
        public string shortName { get; set; }
        public string longName { get; set; }
        public bool isVisible { get; set; }
        /// <summary>
        /// isDebit and isCredit are independent bools; nothing in this type keeps them mutually
        /// exclusive, so both or neither may be true.
        /// </summary>
        public bool isDebit { get; set; }
        public bool isCredit { get; set; }
        public int risTaskID { get; set; }
    }
        
    public class Audit
    {
        public int auditID { get; set; }
        public object shortName { get; set; }
        public object longName { get; set; }
    }  
}
