/*
 * Groups PtpProposal items with the account holder's name and address fields.
 */
using System.Collections.Generic;

namespace GARVIRIO.Models
{
  public class PtpProposalsModel
  { 
    public List<PtpProposal> ptps { get; set; }

    /// <summary>
    /// Element type is object, as in requiredPayments, so items need a cast before they can be
    /// used.
    /// </summary>
    public List<object> cc { get; set; }

    public string firstName { get; set; }

    public string lastName { get; set; }

    public string accountNumber { get; set; }

    public string address { get; set; }

    public string city { get; set; }

    public string zip { get; set; }

    public string state { get; set; }

    public List<object> requiredPayments { get; set; }
  }
}
