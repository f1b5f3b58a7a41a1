/*
 * One proposal with amounts owed, a date matrix and recommended options; it holds data only.
 */
using System;
using System.Collections.Generic;

namespace GARVIRIO.Models
{
  public class PtpProposal
  {
    public double owed { get; set; }

    public double fees { get; set; }

    public int loanID { get; set; }

    public DateTime dueDate { get; set; }

    /// <summary>
    /// Both lists start null until assigned.
    /// </summary>
    public List<DateTime> matrix { get; set; }

    public List<Recommended> recommended { get; set; }

    public double payNowDiscount { get; set; }

    public int refno { get; set; }

    public double minPayment { get; set; }

    public DateTime retreivedAt { get; set; }
  }
}
