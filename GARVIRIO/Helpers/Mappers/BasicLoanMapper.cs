/*
 * Converts a line-of-credit loan, its ACH transactions and its statements into a flat BasicLoan
 * view. GetMappedLoan copies amounts as doubles and calls GetPayablesMapper to turn each statement
 * into a Payable. It then keeps only the payables with a positive balance. Partial payment is
 * always allowed and rolling is never allowed.
 */
using GARVIRIO.Models;
using GARVIRIO.Models.LOC;
using GARVIRIO.Models.LOC.Loans;
using GARVIRIO.Models.LOC.Transactions;
using GARVIRIO.Models.Loans;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARVIRIO.Helpers.Mappers
{
    public class BasicLoanMapper
    {
        public static BasicLoan GetMappedLoan(LoanKind kind, LoanModel lModel, List<AchTransactionModel> achTrans, List<Models.LOC.Statements.LOCStatement> statements)
        {
            return new BasicLoan
            {
                LoanID = lModel.LoanID,
                LoanType = lModel.LoanType.ToString(),
                Kind = kind.ToString(),
                LoanAmount = Convert.ToDouble(lModel.Balance.Total),
                StartedOn = lModel.StartedOn ?? DateTime.MinValue,
                CompletedOn = lModel.CompletedOn,
                PendingACH = achTrans.FirstOrDefault(t => t != null && t.ReturnCode == null) == null ? false : true,
                Payables = GetPayablesMapper(statements)?.Where(p => p.Balance > 0)?.ToList(),
                AllowPartialPayment = true,
                CanRoll = false,
                CreditLimit = Convert.ToDouble(lModel.CreditLimit),
                AvailableLimit = Convert.ToDouble(lModel.AvailableLimit),
                TotalBalance = Convert.ToDouble(lModel.Balance.Total)
            };
        }

        /// <summary>
        /// Builds one Payable per statement in input order, so an empty list yields an empty list
        /// and not null.
        /// </summary>
        public static List<Payable> GetPayablesMapper(List<Models.LOC.Statements.LOCStatement> statements)
        {
            List<Payable> payables = new List<Payable>();
            foreach(var statement in statements)
            {
                var payable = new Payable
                {
                    Balance = Convert.ToDouble(statement.Balance.Total),
                    CabFee = Convert.ToDouble(statement.Balance.CabFees),
                    DueDate = statement.DueDate,
                    Interest = Convert.ToDouble(statement.Balance.Interest),
                    Fees = Convert.ToDouble(statement.Balance.LateFees),
                    MaxExtension = statement.Extension,
                    OriginalDueDate = statement.OrigDueDate,
                    Principal = Convert.ToDouble(statement.Balance.Principal),
                    ProjectedInterest = 0,
                    StartDate = statement.Period.StartDate,
                    StatementID = statement.LoanId
                };
                payables.Add(payable);
            }

            return payables;
        }
    }
}
