/*
 * Bundles card transactions and ACH transactions as two lists, either of which may be null.
 */
using GARVIRIO.Models.LOC.Transactions;
using System.Collections.Generic;

namespace GARVIRIO.Models.LOC
{
    public class TransactionsModel
    {
        public List<CardTransactionModel>? CardTransactions { get; set; }

        public List<AchTransactionModel>? AchTransactions { get; set; }
    }
}
