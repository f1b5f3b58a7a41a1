/*
 * Shapes for EPP plans and loan extensions. EPPContractBody bundles a plan, its contract and a
 * signature. EppModel and PTPInstalModel describe the same plan header, but EppModel lists full
 * Statement records while PTPInstalModel lists PTPStatement rows. ExtendLoanDTO carries a new due
 * date together with a contract and signature.
 */
namespace GARVIRIO.Models
{
    using System;
    using System.Collections.Generic;

    public class EPPContractBody
    {
        public EppModel ptp { get; set; }
        
        public Contract contract { get; set; }
        
        public string signature { get; set; }
    }

    public class EppModel
    {
        public int ptpid { get; set; }        
        
        public int powerID { get; set; }        
        
        public DateTime createdOn { get; set; }        
        
        public string type { get; set; }        
        
        public CreatedBy createdBy { get; set; }        
        
        public string source { get; set; }        
        
        public string status { get; set; }        
        
        public bool allowCollections { get; set; }        
        
        public double waiveFee { get; set; }        
        
        public int loanID { get; set; }        
        
        public string loanType { get; set; }        
        
        public IList<Statement> statements { get; set; }        
        
        public double balance { get; set; }
    }

    public class PTPInstalModel
    {
        public int ptpid { get; set; }
        public int powerID { get; set; }
        public DateTime createdOn { get; set; }
        public string type { get; set; }
        public CreatedBy createdBy { get; set; }
        public string source { get; set; }
        public string status { get; set; }
        public bool allowCollections { get; set; }
        public double waiveFee { get; set; }
        public int loanID { get; set; }
        public string loanType { get; set; }
        /// <summary>
        /// Same header members as EppModel, so the two differ only in the element type of this
        /// statement list.
        /// </summary>
        public IList<PTPStatement> statements { get; set; }
        public double balance { get; set; }
    }

    public class PTPStatement
    {
        public string action { get; set; }
        
        public double amount { get; set; }
        
        /// <summary>
        /// Nullable, so a row with no card holds null rather than 0.
        /// </summary>
        public int? cardID { get; set; }
        
        public DateTime dueDate { get; set; }
        
        public bool isDeleted { get; set; }
        
        public bool isPaid { get; set; }
        
        public bool isPending { get; set; }
        
        public string method { get; set; }
        
        /// <summary>
        /// Typed LockedBy, the same initial, first name, last name and disabled-flag shape used for
        /// locks on loans and statements.
        /// </summary>
        public LockedBy ownedBy { get; set; }
        
        public int ptpid { get; set; }
        
        public int statementID { get; set; }
    }

    public class ExtendLoanDTO
    {
        public DateTime DueDate { get; set; }
        /// <summary>
        /// Uses ContractsModel rather than Contract, so an extension request also carries css, page
        /// markup strings and opt-in flags.
        /// </summary>
        public ContractsModel Contract { get; set; }
        public string Signature { get; set; }
    }
}
