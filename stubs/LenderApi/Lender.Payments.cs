// Stand-in for the lender's back end: card payments on a loan, applied to what it owes.
using System.Text.Json.Nodes;

namespace LenderApi;

public partial class Lender
{
    #region payments

    public JsonNode? LoanOf(JsonObject customer, int loanId) => List(customer, "loans").FirstOrDefault(l => (int)Num(l, "loanID") == loanId);

    /// <summary>
    /// What the loan owes, oldest first: a line of credit's statements, else its payables. Each
    /// item's parts in the order a payment pays them.
    /// </summary>
    static IEnumerable<(JsonNode Amounts, string[] Parts)> Owed(JsonNode loan) => Str(loan, "loanType") == "LineOfCredit"
        ? List(loan, "statements").OrderBy(s => Date(s, "dueDate")).Select(s => (s!["balance"]!, new[] { "lateFees", "nsf", "cabFees", "interest", "principal" }))
        : List(loan, "payables").OrderBy(p => Date(p, "dueDate")).Select(p => (p!, new[] { "fees", "interest", "cabFee", "principal" }));

    static decimal Balance(JsonNode loan) => Owed(loan).Sum(o => o.Parts.Sum(part => Num(o.Amounts, part)));

    /// <summary>
    /// Applies a payment to the loan, oldest first, fees before interest before principal;
    /// payables paid in full are done, and a loan that owes nothing more is paid off. Returns
    /// what is left unapplied.
    /// </summary>
    public decimal Apply(JsonNode loan, decimal amount)
    {
        foreach (var (amounts, parts) in Owed(loan).ToList())
        {
            foreach (var part in parts)
            {
                var paid = Math.Min(amount, Num(amounts, part));
                amounts[part] = Num(amounts, part) - paid;
                amount -= paid;
            }
        }
        if (loan["payables"] is JsonArray payables)
            foreach (var done in payables.Where(p => Owes(p) == 0).ToList())
                payables.Remove(done);
        if (Balance(loan) == 0 && Str(loan, "loanType") != "LineOfCredit")
        {
            loan["status"] = "Paid";
            loan["completedOn"] = DateTime.Now.ToString("s");
            loan.AsObject().Remove("scheduled");
        }
        return amount;
    }

    /// <summary>The approved payment's record, kept with the loan, as the app reads it.</summary>
    public JsonObject Paid(JsonObject customer, JsonNode loan, decimal amount, decimal unapplied, string paymentType)
    {
        var payments = loan["payments"] as JsonArray ?? (JsonArray)(loan["payments"] = new JsonArray());
        var payment = new JsonObject
        {
            ["refNum"] = $"{Num(loan, "loanID")}-{payments.Count + 1}",
            ["amount"] = amount - unapplied,
            ["unappliedAmount"] = unapplied,
            ["loanID"] = loan["loanID"]!.DeepClone(),
            ["loanType"] = Str(loan, "loanType"),
            ["powerID"] = PowerId(customer),
            ["paymentType"] = paymentType,
            ["result"] = "Approved",
            ["returnCode"] = "A",
            ["statusDate"] = DateTime.Now.ToString("s")
        };
        payments.Add(payment.DeepClone());
        return payment;
    }

    /// <summary>A card payment on an open loan (payday, installment, line of credit).</summary>
    public IResult Pay(JsonObject customer, int loanId, JsonObject body)
    {
        var loan = LoanOf(customer, loanId);
        var amount = Num(body, "amount");
        if (loan == null || Str(loan, "status") is "Paid" or "Closed")
            return Refuse("No open loan " + loanId, 404);
        if (amount <= 0 || amount > Balance(loan))
            return Results.Json(new JsonObject { ["message"] = $"The amount must be more than $0 and at most ${Balance(loan):0.00}" }, statusCode: 400);
        if (Charge(customer, body["card"]) is { } declined)
            return Results.Json(declined, statusCode: 402);
        return Results.Json(Paid(customer, loan, amount, Apply(loan, amount), "Card"));
    }

    #endregion
}
