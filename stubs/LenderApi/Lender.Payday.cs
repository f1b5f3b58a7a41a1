// Stand-in for the lender's back end: a payday loan's due date moved under a signed extension
// contract (when the loan's options allow it), a Texas payday loan's rollover scheduled under a
// signed contract, and a scheduled payment cancelled.
using System.Text.Json.Nodes;

namespace LenderApi;

public partial class Lender
{
    #region contracts

    string Borrower(JsonObject customer) => $"{Str(customer["profile"], "FirstName")} {Str(customer["profile"], "LastName")}";

    /// <summary>A contract of one section to tick, with the payment authorizations the customer may choose.</summary>
    JsonObject PaydayContract(JsonObject customer, JsonNode loan, string title, string html) => new()
    {
        ["Sections"] = new JsonArray(new JsonObject
        {
            ["sectionID"] = 1, ["loanID"] = loan["loanID"]!.DeepClone(), ["loanType"] = Str(loan, "loanType"), ["powerID"] = PowerId(customer),
            ["title"] = title, ["signOrder"] = 1, ["constructOrder"] = 1, ["isChecked"] = false, ["isOptional"] = false,
            ["contract"] = $"<html><body><h2>{title}</h2><p>Borrower: {Borrower(customer)}</p><p>Loan: {Num(loan, "loanID")}</p>{html}</body></html>",
            ["options"] = new JsonArray(
                new JsonObject { ["optionID"] = 1, ["title"] = "ACH AUTHORIZATION (\"ACH Authorization\")", ["isOptional"] = true },
                new JsonObject { ["optionID"] = 2, ["title"] = "DEBIT CARD PAYMENT AUTHORIZATION (\"Debit Card Authorization\")", ["isOptional"] = true })
        }),
        ["isSigned"] = false
    };

    /// <summary>Signed: every section ticked, and the customer's name as signature.</summary>
    bool SignedBy(JsonObject customer, JsonNode? contract, string? signature) =>
        List(contract, "sections").Count > 0 && List(contract, "sections").All(s => s?["isChecked"]?.GetValue<bool>() == true)
        && string.Equals(signature?.Trim(), Borrower(customer), StringComparison.OrdinalIgnoreCase);

    #endregion

    #region extensions

    static DateTime DueOn(JsonNode payable) => Date(payable, "dueDate");

    /// <summary>
    /// A due date may be moved once, by up to the payable's maxExtension days, while it is not
    /// past and the loan is open with no payment scheduled (the loan's options).
    /// </summary>
    static bool Extendable(JsonNode loan, JsonNode payable) =>
        Str(loan, "status") is null or "Open" && loan["scheduled"] == null && Num(payable, "maxExtension") > 0
        && DueOn(payable) == OriginalDue(payable) && DueOn(payable) >= DateTime.Today;

    /// <summary>The loan's first payable when its due date may be moved to this date.</summary>
    JsonNode? Extension(JsonObject customer, int loanId, DateTime date) =>
        LoanOf(customer, loanId) is { } loan && List(loan, "payables").OrderBy(p => DueOn(p!)).FirstOrDefault() is { } payable
        && Extendable(loan, payable) && date > DueOn(payable) && date <= DueOn(payable).AddDays((double)Num(payable, "maxExtension")) ? payable : null;

    public IResult ExtensionContract(JsonObject customer, int loanId, JsonObject asked)
    {
        var date = Date(asked, "dueDate").Date;
        if (Extension(customer, loanId, date) is not { } payable)
            return Refuse("The due date cannot be moved to " + date.ToString("MMMM dd, yyyy"), 400);
        return Results.Json(PaydayContract(customer, LoanOf(customer, loanId)!, "Due Date Extension Agreement",
            $"<p>The payment of ${Owes(payable):0.00} due on {DueOn(payable):MMMM dd, yyyy} " +
            $"is due on {date:MMMM dd, yyyy} instead.</p>"));
    }

    /// <summary>The signed extension moves the due date; the first one is kept as originalDueDate.</summary>
    public IResult Extend(JsonObject customer, int loanId, JsonObject signed)
    {
        var date = Date(signed, "DueDate").Date;
        if (Extension(customer, loanId, date) is not { } payable)
            return Refuse("The due date cannot be moved to " + date.ToString("MMMM dd, yyyy"), 400);
        if (!SignedBy(customer, signed["Contract"], Str(signed, "Signature")))
            return Refuse("The contract is not signed", 400);
        payable["originalDueDate"] = DueOn(payable).ToString("s");
        payable["dueDate"] = date.ToString("s");
        return Results.Text("OK");
    }

    #endregion

    #region scheduled payments

    /// <summary>The customer's Texas payday loan that may roll over (none scheduled yet), if any, and its payable due next.</summary>
    (JsonNode Loan, JsonNode Payable)? Rollable(JsonObject customer, int? loanId) =>
        Str(customer["profile"], "Location") == "Texas" && List(customer, "loans").FirstOrDefault(l => (loanId == null || (int)Num(l, "loanID") == loanId)
            && Str(l, "loanType") == "Payday" && Str(l, "status") is null or "Open" && Str(l, "canRoll") == "true" && l!["scheduled"] == null && List(l, "payables").Count > 0) is { } loan
        ? (loan, List(loan, "payables").OrderBy(p => DueOn(p!)).First()!) : null;

    static decimal Fees(JsonNode payable) => Num(payable, "cabFee") + Num(payable, "projectedInterest");

    /// <summary>
    /// The contract of a rollover (a payday loan configuration's contract asked by a customer with
    /// a Texas payday loan that may roll): the amount asked, from the fees up to the balance, is
    /// paid on the due date and the rest renews for the product's shortest term. Null for any
    /// other request (a new loan's contract).
    /// </summary>
    public IResult? RolloverContract(JsonObject customer, JsonObject asked)
    {
        var amount = Num(asked, "amount");
        var config = List(data, "loanConfigs").FirstOrDefault(c => Num(c, "LoanConfigID") == Num(asked, "loanConfigID"));
        if (Str(config, "LoanType") != "Payday" || Rollable(customer, null) is not (var loan, var payable) || amount < Fees(payable) || amount > Fees(payable) + Num(payable, "principal"))
            return null;
        var term = Num(List(data, "products").FirstOrDefault(p => Str(p, "LoanType") == "Payday"), "MinLength");
        return Results.Json(PaydayContract(customer, loan, "Payday Loan Renewal Agreement",
            $"<p>Payment on {DueOn(payable):MMMM dd, yyyy}: ${amount:0.00} (fees ${Fees(payable):0.00}, principal ${amount - Fees(payable):0.00}).</p>" +
            $"<p>Renewed amount: ${Num(payable, "principal") - amount + Fees(payable):0.00}, due on {DueOn(payable).AddDays((double)term):MMMM dd, yyyy}.</p>"));
    }

    /// <summary>
    /// A Texas payday loan that may roll over: a payment of its fees (cabFee and projected interest)
    /// plus the buydown, in whole dollars, is scheduled for its due date, and the rest of the loan
    /// renews.
    /// </summary>
    public IResult Rollover(JsonObject customer, int loanId, JsonObject signed)
    {
        if (Rollable(customer, loanId) is not (var loan, var payable))
            return Refuse("This loan cannot be rolled over", 400);
        if (!SignedBy(customer, signed["contract"], Str(signed, "signature")))
            return Refuse("The contract is not signed", 400);
        var buydown = decimal.TryParse(Str(signed, "buydown"), System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : -1;
        var amount = Fees(payable) + buydown;
        if (buydown < 0 || buydown > Num(payable, "principal") || amount != Math.Floor(amount))
            return Refuse("The payment must be whole dollars, from the fees up to the balance", 400);
        loan["scheduled"] = new JsonObject
        {
            ["amount"] = (long)amount, ["buydown"] = buydown, ["createdOn"] = DateTime.Now.ToString("s"), ["scheduledDate"] = DueOn(payable).ToString("s")
        };
        return Results.Text("OK");
    }

    /// <summary>The scheduled payment of the loan the request names (under queueID) is cancelled.</summary>
    public IResult CancelScheduled(JsonObject customer, JsonObject asked)
    {
        var loan = LoanOf(customer, (int)Num(asked, "queueID"));
        if (loan?["scheduled"] is not { } scheduled)
            return Results.Text("That loan has no scheduled payment");
        loan.AsObject().Remove("scheduled");
        return Results.Text($"Your scheduled payment of ${Num(scheduled, "amount"):0.00} on {Date(scheduled, "scheduledDate"):MMMM dd, yyyy} is cancelled.");
    }

    #endregion
}
