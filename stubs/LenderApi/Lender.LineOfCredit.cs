// Stand-in for the lender's back end: a line of credit's draws (instantly to a card, else by a
// scheduled ACH), its billing statements and its closing.
using System.Net;
using System.Text.Json.Nodes;

namespace LenderApi;

public partial class Lender
{
    #region line of credit

    static readonly string[] TransactionTypes = { "Debit", "Disburse", "Credit" };

    /// <summary>A transaction type sent by name or by the app's number (Debit = 1, Disburse, Credit).</summary>
    static string? TransactionType(JsonNode? o) =>
        int.TryParse(Str(o, "transactionType"), out var n) ? TransactionTypes.ElementAtOrDefault(n - 1) : Str(o, "transactionType");

    JsonNode? OpenLineOfCredit(JsonObject customer, int loanId) =>
        LoansOf(customer, true).FirstOrDefault(l => (int)Num(l, "loanID") == loanId && l!["completedOn"] == null);

    static decimal Available(JsonNode loan) => Num(loan, "creditLimit") - List(loan, "statements").Sum(s => Num(s!["balance"], "principal"));

    /// <summary>A draw is billed on the line's newest statement (a new one from today when it has none).</summary>
    static void Draw(JsonNode loan, decimal amount)
    {
        var statements = loan["statements"] as JsonArray ?? (JsonArray)(loan["statements"] = new JsonArray());
        if (statements.OrderBy(s => Date(s, "origDueDate")).LastOrDefault() is not { } statement)
        {
            statements.Add(statement = new JsonObject
            {
                ["origDueDate"] = DateTime.Today.AddDays(30).ToString("s"),
                ["dueDate"] = DateTime.Today.AddDays(30).ToString("s"),
                ["extension"] = 0,
                ["period"] = new JsonObject { ["startDate"] = DateTime.Today.ToString("s"), ["endDate"] = DateTime.Today.AddDays(29).ToString("s") },
                ["balance"] = new JsonObject(),
                ["amount"] = new JsonObject()
            });
        }
        foreach (var part in new[] { "balance", "amount" })
        {
            var amounts = statement[part] ?? (statement[part] = new JsonObject());
            amounts["principal"] = Num(amounts, "principal") + amount;
        }
    }

    /// <summary>
    /// A draw paid instantly to a card on file (the token is its CardID). The card's bank may not
    /// take instant deposits (the data file's noInstantDeposit numbers), and the draw must fit the
    /// credit left; a refused draw is a transaction with a return code other than "A".
    /// </summary>
    public JsonObject CardDraw(JsonObject customer, JsonObject request)
    {
        var loan = OpenLineOfCredit(customer, (int)Num(request, "loanId"));
        var amount = Num(request, "amount");
        var card = List(customer, "cards").FirstOrDefault(c => (int)Num(c, "CardID") == (int)Num(request, "token") && Str(c, "IsDeleted") != "true");
        var refused = loan == null ? "No open line of credit"
            : TransactionType(request) != "Disburse" ? "Only a draw is paid to a card"
            : card == null ? "No such card on file"
            : List(data, "noInstantDeposit").Any(n => n?.ToString() == Str(card, "Number")) ? "This card does not take instant deposits"
            : amount <= 0 || amount > Available(loan) ? $"The draw must be more than $0 and at most ${Available(loan):0.00}"
            : null;
        if (refused == null)
            Draw(loan!, amount);
        return new JsonObject
        {
            ["loanId"] = (int)Num(request, "loanId"),
            ["transactionType"] = TransactionType(request),
            ["amount"] = amount,
            ["createdOn"] = DateTime.Now.ToString("s"),
            ["returnCode"] = refused == null ? "A" : "D",
            ["returnMessage"] = refused ?? "Approved"
        };
    }

    /// <summary>
    /// A draw by ACH to the customer's bank account, within the credit left: billed now, pending
    /// until the bank settles it.
    /// </summary>
    public IResult ScheduleAch(JsonObject customer, JsonObject request)
    {
        var loan = OpenLineOfCredit(customer, (int)Num(request, "loanId"));
        var amount = Num(request, "amount");
        if (loan == null)
            return Refuse("No open line of credit", 404);
        if (TransactionType(request) != "Disburse" || amount <= 0 || amount > Available(loan))
            return Refuse($"Only a draw of more than $0 and at most ${Available(loan):0.00} is scheduled", 400);
        var ach = loan["ach"] as JsonArray ?? (JsonArray)(loan["ach"] = new JsonArray());
        var id = ach.Select(a => (int)Num(a, "id")).DefaultIfEmpty(7000).Max() + 1;
        ach.Add(new JsonObject { ["id"] = id, ["transactionType"] = "Disburse", ["amount"] = amount, ["createdOn"] = DateTime.Now.ToString("s") });
        Draw(loan, amount);
        return Results.Json(new JsonObject
        {
            ["scheduleId"] = id,
            ["loanId"] = loan["loanID"]!.DeepClone(),
            ["paymentId"] = id,
            ["transactionType"] = "Disburse",
            ["createdOn"] = DateTime.Now.ToString("s"),
            ["createdBy"] = Str(customer, "email"),
            ["amount"] = amount,
            ["scheduledDate"] = DateTime.Today.ToString("s")
        });
    }

    /// <summary>A statement's billing statement as a page: its period, due date, what was billed and what is still owed.</summary>
    public IResult BillingStatement(JsonObject customer, string statementId)
    {
        if (Statements(customer, null).FirstOrDefault(s => Str(s, "statementId") == statementId) is not { } statement)
            return Refuse("No statement " + statementId, 404);
        var loan = LineOfCreditLoans(customer).First(l => Num(l, "loanID") == Num(statement, "loanId"));
        string Money(string amounts, string part) => $"${Num(statement[amounts], part):0.00}";
        var rows = string.Concat(new[] { ("Principal", "principal"), ("Interest", "interest"), ("CAB fees", "cabFees"), ("NSF fees", "nsf"), ("Late fees", "lateFees") }
            .Select(p => $"<tr><td>{p.Item1}</td><td>{Money("amount", p.Item2)}</td><td>{Money("balance", p.Item2)}</td></tr>"));
        var name = WebUtility.HtmlEncode($"{Str(customer["profile"], "FirstName")} {Str(customer["profile"], "LastName")}".Trim());
        var html = $"<html><body><h2>Line of credit statement {WebUtility.HtmlEncode(statementId)}</h2><p>{name}, loan {Num(statement, "loanId")}</p>"
            + $"<p>Period {Date(statement["period"], "startDate"):MM/dd/yyyy} - {Date(statement["period"], "endDate"):MM/dd/yyyy}, due {Date(statement, "dueDate"):MM/dd/yyyy}</p>"
            + $"<table><tr><th></th><th>Billed</th><th>Balance</th></tr>{rows}</table>"
            + $"<p>Credit limit ${Num(loan, "creditLimit"):0.00}, available ${Num(loan, "availableLimit"):0.00}</p></body></html>";
        return Results.Content(html, "text/html");
    }

    /// <summary>
    /// Closes a line that owes nothing and has no ACH pending, keeping the customer's note; the
    /// reply is the closed loan.
    /// </summary>
    public IResult CloseLineOfCredit(JsonObject customer, int loanId, string? notes)
    {
        var loan = OpenLineOfCredit(customer, loanId);
        if (loan == null)
            return Refuse("No open line of credit " + loanId, 404);
        if (string.IsNullOrWhiteSpace(notes))
            return Refuse("A note is required", 400);
        if (Balance(loan) > 0 || List(loan, "ach").Any(a => Str(a, "statusDate") == null && Str(a, "returnCode") == null))
            return Refuse("The balance must be paid and no payment pending before the account is closed", 400);
        loan["status"] = "Closed";
        loan["completedOn"] = DateTime.Now.ToString("s");
        loan["closeNotes"] = notes;
        return Results.Json(LineOfCreditLoans(customer).First(l => Num(l, "loanID") == loanId));
    }

    #endregion
}
