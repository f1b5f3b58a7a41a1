/*
 * A payment-plan request: PTPPaymentPlan carries the plan header, its contract and signature, and
 * a list of PaymentPlan rows, each a dated amount for one loan with numeric action and method
 * codes.
 */
using System;
using System.Collections.Generic;

namespace GARVIRIO.Models
{
    public class PaymentPlan
    {
        public int Action { get; set; }
        public double Amount { get; set; }
        /// <summary>
        /// A plain int, so a row without a card holds 0, unlike the nullable PTPStatement.cardID.
        /// </summary>
        public int CardID { get; set; }
        public DateTime DueDate { get; set; }
        public int LoanID { get; set; }
        public string LoanType { get; set; }
        public int Method { get; set; }
    }

    public class PTPPaymentPlan
    {
        public bool AllowCollections { get; set; }
        public ContractsModel Contract { get; set; }
        public int LoanID { get; set; }
        public string LoanType { get; set; }
        public int PowerID { get; set; }
        public string Signature { get; set; }
        public int Source { get; set; }
        public List<PaymentPlan> Statements { get; set; }
        public string Status { get; set; }
        public double WaiveFee { get; set; }
    }
}
