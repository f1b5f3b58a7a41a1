/*
 * Loan record that gathers escrow, approval, update, statement and origin data; it only holds
 * values, with no logic tying balances or dates together.
 */
using System;
using System.Collections.Generic;

namespace GARVIRIO.Models
{
    /// <summary>
    /// All information about the customers Loan
    /// </summary>
    public class Loan
    {
        /// <summary>
        /// Typed object, as are paymentPlan, completedOn, fundedOn and fundReceivedOn, so they
        /// accept any value or null, and readers must check the runtime type before use.
        /// </summary>
        public object previousLoanID { get; set; } 
        
        public bool isPendingPayment { get; set; } 
        
        public UpdatedBy updatedBy { get; set; } 
        
        public Escrow escrow { get; set; } 
        
        public ApprovedBy approvedBy { get; set; } 
        
        public CurrentStatement currentStatement { get; set; } 
        
        /// <summary>
        /// Money and rates here are double, while Escrow uses decimal; C# has no implicit
        /// conversion between the two, so combining them needs an explicit cast.
        /// </summary>
        public double remainingBalance { get; set; } 
        
        public double apr { get; set; } 
        
        public double cabAPR { get; set; } 
        
        public double quotedAPR { get; set; } 

        public double originationFee { get; set; } 

        public object paymentPlan { get; set; } 
        
        /// <summary>
        /// Non-nullable, so if never set it reads as DateTime.MinValue; the same holds for
        /// startedOn, createdOn and contractStartDate.
        /// </summary>
        public DateTime endsOn { get; set; } 
        
        public bool isBounced { get; set; } 
        
        public double riAmount { get; set; } 
        
        /// <summary>
        /// Elements are object, so items need a cast; the typed list is statements.
        /// </summary>
        public IList<object> statementsDue { get; set; } 
        
        public int numOfPayments { get; set; } 
        
        public int transID { get; set; } 
        
        public int queueID { get; set; } 
        
        public DateTime startedOn { get; set; } 
        
        public object completedOn { get; set; } 
        
        public bool autoDebit { get; set; } 
        
        public bool autoACH { get; set; } 
        
        public double principal { get; set; } 
        
        public int fundID { get; set; } 

        public int configID { get; set; } 

        public DateTime createdOn { get; set; } 
        
        public bool hasEsigned { get; set; } 
        
        public object fundedOn { get; set; } 

        public bool isCancelled { get; set; } 

        public Origin origin { get; set; } 

        public IList<Statement> statements { get; set; } 
        
        public double balance { get; set; } 
        
        public double balanceDue { get; set; } 
        
        public double pastDueBalance { get; set; } 
        
        public double totalFees { get; set; } 
        
        public int powerID { get; set; }

        public string loanType { get; set; }

        public string location { get; set; }

        public DateTime contractStartDate { get; set; }

        public object fundReceivedOn { get; set; }

        public int loanID { get; set; }
    }
}
