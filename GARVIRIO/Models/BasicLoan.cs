/*
 * Summarises a loan for display. JSON-mapped fields carry IDs, amounts, dates, payables, any
 * scheduled transaction and credit limits, while display-only balances and a visibility flag are
 * never read from or written to JSON. Payable, ScheduledTransaction, StatementModel,
 * LoanOptionsDTO and StatementOptionsDTO are the nested and companion shapes. BasicLoan derives
 * from BaseViewModel, and its IsShown flag goes through the base class so a view can bind to it.
 */
namespace GARVIRIO.Models {
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using GARVIRIO.ViewModels;
    using LOC.Enums;

    public class BasicLoan : BaseViewModel
    {
        /// <summary>
        /// JsonProperty keeps the camelCase wire keys while the C# properties stay PascalCase.
        /// </summary>
        [JsonProperty("loanID")]
        public int LoanID { get; set; }

        [JsonProperty("loanType")]
        public string LoanType { get; set; }

        [JsonProperty("appID")]
        public int? AppID { get; set; }

        [JsonProperty("kind")]
        public string Kind { get; set; }

        [JsonProperty("auditID")]
        public object AuditID { get; set; }

        /// <summary>
        /// On a non-nullable double, NullValueHandling.Ignore only matters when reading: a JSON
        /// null for loanAmount is skipped and the value stays 0 instead of failing conversion.
        /// </summary>
        [JsonProperty("loanAmount", NullValueHandling = NullValueHandling.Ignore)]
        public double LoanAmount { get; set; }

        [JsonProperty("startedOn", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime StartedOn { get; set; }

        /// <summary>
        /// Typed object, so no fixed date type is imposed; callers must check the runtime type
        /// before using it.
        /// </summary>
        [JsonProperty("completedOn", NullValueHandling = NullValueHandling.Ignore)]
        public object CompletedOn { get; set; }

        [JsonProperty("pendingACH")]
        public bool PendingACH { get; set; }

        [JsonProperty("canRoll")]
        public bool CanRoll { get; set; }

        [JsonProperty("payables")]
        public List<Payable> Payables { get; set; }

        [JsonProperty("scheduled", NullValueHandling = NullValueHandling.Ignore)]
        public ScheduledTransaction Scheduled { get; set; }

        /// <summary>
        /// Nullable with Ignore, so a null limit is left out of serialised JSON rather than written
        /// as creditLimit: null.
        /// </summary>
        [JsonProperty("creditLimit", NullValueHandling = NullValueHandling.Ignore)]
        public double? CreditLimit { get; set; }

        [JsonProperty("availableLimit", NullValueHandling = NullValueHandling.Ignore)]
        public double? AvailableLimit { get; set; }

        /// <summary>
        /// Defaults to true, so a payload that omits allowPartialPayment still allows partial
        /// payment; only an explicit false turns it off.
        /// </summary>
        [JsonProperty("allowPartialPayment")]
        public bool AllowPartialPayment { get; set; } = true;

        /// <summary>
        /// This and the following JsonIgnore values are outside the JSON mapping, so after
        /// deserialisation they hold defaults (0, null, DateTime.MinValue) until code assigns them.
        /// </summary>
        [JsonIgnore]
        public double TotalBalance { get; set; }

        [JsonIgnore]
        public double? DueBalance { get; set; }
        
        [JsonIgnore]
        public double PastDueBalance { get; set; }
        
        [JsonIgnore]
        public DateTime PastDueOn { get; set; }

        [JsonIgnore]
        public DateTime? ScheduleCreatedOn { get; set; }

        [JsonIgnore]
        public double? OutStandingBalance { get; set; }

        [JsonIgnore]
        private bool _isShown;
        /// <summary>
        /// Writes go through BaseViewModel.SetProperty, which receives the backing field by ref,
        /// instead of a plain assignment.
        /// </summary>
        [JsonIgnore]
        public bool IsShown
        {
            get
            {
                return _isShown;
            }
            set
            {
                SetProperty(ref _isShown, value);
            }
        }
    }

    public class Payable
    {
        [JsonProperty("statementID")]
        public int StatementID { get; set; }

        [JsonProperty("startDate")]
        public DateTime StartDate { get; set; }

        [JsonProperty("originalDueDate")]
        public DateTime OriginalDueDate { get; set; }

        [JsonProperty("dueDate")]
        public DateTime DueDate { get; set; }

        /// <summary>
        /// Held as an int count here, whereas StatementOptionsDTO.MaxExtension is a DateTime.
        /// </summary>
        [JsonProperty("maxExtension")]
        public int MaxExtension { get; set; }

        [JsonProperty("balance")]
        public double Balance { get; set; }

        [JsonProperty("principal")]
        public double Principal { get; set; }

        [JsonProperty("interest")]
        public double Interest { get; set; }

        [JsonProperty("cabFee")]
        public double CabFee { get; set; }

        [JsonProperty("fees")]
        public double Fees { get; set; }

        [JsonProperty("projectedInterest")]
        public double ProjectedInterest { get; set; }
    }

    public class StatementModel
    {
        public DateTime StartDate { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime OrigDueDate { get; set; }
        public decimal Balance { get; set; }
        public bool IsPendingACH { get; set; }
        public string PaymentMethod { get; set; }
    }

    /// <summary>
    /// Amounts here are int, unlike the double amounts on Payable, so they hold whole numbers only.
    /// </summary>
    public class ScheduledTransaction
    {
        public int LoanID { get; set; }
        public LoanType LoanType { get; set; }
        public int Amount { get; set; }
        public int ProjectedAmount { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ScheduledDate { get; set; }
    }

    public class LoanOptionsDTO
    {
        public bool CanMakePayment { get; set; }
        public List<StatementOptionsDTO> StatementOptions { get; set; }
    }

    public class StatementOptionsDTO
    {
        public DateTime OrigDueDate { get; set; }
        public bool CanExtend { get; set; }
        public DateTime MaxExtension { get; set; }
    }

   
}
