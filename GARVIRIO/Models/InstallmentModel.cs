/*
 * Detailed state of an installment loan: identifiers, rates, balances, lifecycle timestamps,
 * payment flags and origin, with its statements as Statement records and currentStatement as a
 * CurrentStatement. Each statement splits its amounts into original, waived, current, projected
 * and escrow parts and lists Adjustment records. The two statement types share every member except
 * two: CurrentStatement leaves both due dates nullable, and it has no status.
 */
namespace GARVIRIO.Models {
    using System;
    using System.Collections.Generic;

    public class InstallmentModel
    {
        public int previousLoanID { get; set; }
        public bool isPendingPayment { get; set; }
        public UpdatedBy updatedBy { get; set; }
        public Escrow escrow { get; set; }
        public ApprovedBy approvedBy { get; set; }
        public CurrentStatement currentStatement { get; set; }
        public double remainingBalance { get; set; }
        public double apr { get; set; }
        public double cabAPR { get; set; }
        public double quotedAPR { get; set; }
        public double originationFee { get; set; }
        /// <summary>
        /// Lifecycle dates here are nullable, so an absent date holds null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? endsOn { get; set; }
        public bool isBounced { get; set; }
        public double riAmount { get; set; }
        /// <summary>
        /// Elements are typed object, so each entry's shape has to be checked at run time.
        /// </summary>
        public IList<object> statementsDue { get; set; }
        public int numOfPayments { get; set; }
        public int transID { get; set; }
        public int queueID { get; set; }
        public DateTime? startedOn { get; set; }
        public DateTime? completedOn { get; set; }
        public bool autoDebit { get; set; }
        public bool autoACH { get; set; }
        public DateTime? contractStartDate { get; set; }
        public double principal { get; set; }
        public int fundID { get; set; }
        public int configID { get; set; }
        public DateTime? createdOn { get; set; }
        public bool hasEsigned { get; set; }
        public DateTime? fundedOn { get; set; }
        public DateTime? fundReceivedOn { get; set; }
        public bool isCancelled { get; set; }
        /// <summary>
        /// Origin is a struct, so this property never holds null; an unset value has OriginID 0 and
        /// Name null. Because the getter returns a copy, writing origin.Name directly does not
        /// compile, and a whole new Origin must be assigned instead.
        /// </summary>
        public Origin origin { get; set; }
        public IList<Statement> statements { get; set; }
        public double balance { get; set; }
        public double balanceDue { get; set; }
        public double pastDueBalance { get; set; }
        public double totalFees { get; set; }
        public int powerID { get; set; }
        public string loanType { get; set; }
        public string location { get; set; }
        public int loanID { get; set; }
        /// <summary>
        /// A reference type, so it stays null unless it is assigned or present in the payload.
        /// </summary>
        public LockedBy lockedBy { get; set; }
    }

    public class Statement
    {
        public int loanID { get; set; }
        public DateTime? startDate { get; set; }
        /// <summary>
        /// adjustments are typed Adjustment records, while pendingAdjustments entries are untyped
        /// objects.
        /// </summary>
        public IList<Adjustment> adjustments { get; set; }
        public IList<object> pendingAdjustments { get; set; }
        /// <summary>
        /// fullBalance and balance are stored figures; this type does not derive either of them
        /// from the component amounts below.
        /// </summary>
        public double fullBalance { get; set; }
        public double balance { get; set; }
        /// <summary>
        /// The original, waive, current, projected and escrow groups are independent doubles;
        /// nothing in this class keeps them consistent, so any totals must be computed by the
        /// caller.
        /// </summary>
        public double originalPrincipal { get; set; }
        public double originalInterest { get; set; }
        public double originalCabFee { get; set; }
        public double originalOriginationFee { get; set; }
        public double originalFees { get; set; }
        public double originalNSF { get; set; }
        public double waiveFees { get; set; }
        public double waiveNSF { get; set; }
        public double principal { get; set; }
        public double interest { get; set; }
        public double cabFee { get; set; }
        public double originationFee { get; set; }
        public double fees { get; set; }
        public double nsf { get; set; }
        public double projectedInterest { get; set; }
        public double projectedCABFee { get; set; }
        public double projectedPrincipal { get; set; }
        public double projectedRemainingPrincipal { get; set; }
        public double projectedPayment { get; set; }
        public double escrowCabFee { get; set; }
        public double escrowInterest { get; set; }
        public bool isPendingPayment { get; set; }
        /// <summary>
        /// Non-nullable here: a Statement built without a due date reads DateTime.MinValue, where
        /// CurrentStatement would give null.
        /// </summary>
        public DateTime dueDate { get; set; }
        public DateTime originalDueDate { get; set; }
        public LockedBy lockedBy { get; set; }
        public bool isDeleted { get; set; }

        /// <summary>
        /// JsonIgnore keeps status out of JSON in both directions, so it is null after
        /// deserialisation until code sets it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string status { get; set; }
    }

    public class CurrentStatement
    {
        public int loanID { get; set; }
        public DateTime? startDate { get; set; }
        public IList<Adjustment> adjustments { get; set; }
        public IList<object> pendingAdjustments { get; set; }
        public double fullBalance { get; set; }
        public double balance { get; set; }
        public double originalPrincipal { get; set; }
        public double originalInterest { get; set; }
        public double originalCabFee { get; set; }
        public double originalOriginationFee { get; set; }
        public double originalFees { get; set; }
        public double originalNSF { get; set; }
        public double waiveFees { get; set; }
        public double waiveNSF { get; set; }
        public double principal { get; set; }
        public double interest { get; set; }
        public double cabFee { get; set; }
        public double originationFee { get; set; }
        public double fees { get; set; }
        public double nsf { get; set; }
        public double projectedInterest { get; set; }
        public double projectedCABFee { get; set; }
        public double projectedPrincipal { get; set; }
        public double projectedRemainingPrincipal { get; set; }
        public double projectedPayment { get; set; }
        public double escrowCabFee { get; set; }
        public double escrowInterest { get; set; }
        public bool isPendingPayment { get; set; }
        /// <summary>
        /// Nullable, unlike Statement.dueDate, so a current statement with no due date holds null.
        /// </summary>
        public DateTime? dueDate { get; set; }
        public DateTime? originalDueDate { get; set; }
        public LockedBy lockedBy { get; set; }
        public bool isDeleted { get; set; }
    }
}
