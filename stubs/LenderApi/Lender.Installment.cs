// Stand-in for the lender's back end: installment loans (due-date options and changes, the payment
// schedule), past-due loans in collections, and payment plans (offers e-mailed back, the plan's
// contract, signing, paying its instalments, its schedule).
using System.Text.Json.Nodes;

namespace LenderApi;

public partial class Lender
{
    #region installment loans

    static DateTime OriginalDue(JsonNode? payable) => Date(payable, "originalDueDate") is var d && d > DateTime.MinValue ? d : Date(payable, "dueDate");

    /// <summary>
    /// Each payable's due date can move once, to at most its maxExtension days after the date
    /// first set; a date already moved cannot move again (nor one of a loan not open, with a
    /// payment scheduled, or a date past: Extendable).
    /// </summary>
    public JsonObject LoanOptions(JsonObject customer, int loanId)
    {
        var loan = LoanOf(customer, loanId);
        return new JsonObject
        {
            ["canMakePayment"] = loan != null && Balance(loan) > 0,
            ["statementOptions"] = Array(List(loan, "payables").Select(p => (JsonNode)new JsonObject
            {
                ["origDueDate"] = OriginalDue(p).ToString("s"),
                ["canExtend"] = Extendable(loan!, p!),
                ["maxExtension"] = OriginalDue(p).AddDays((double)Num(p, "maxExtension")).ToString("s")
            }))
        };
    }

    /// <summary>The payable first due on the original date gets the new due date, within its options.</summary>
    public IResult ChangeDueDate(JsonObject customer, int loanId, DateTime original, JsonObject body)
    {
        var payable = List(LoanOf(customer, loanId), "payables").FirstOrDefault(p => OriginalDue(p).Date == original.Date);
        var due = Date(body, "dueDate").Date;
        if (payable == null)
            return Refuse("No payment is due on " + original.ToString("yyyy-MM-dd"), 404);
        if (Date(payable, "dueDate") != OriginalDue(payable) || due <= original.Date || due > original.Date.AddDays((double)Num(payable, "maxExtension")))
            return Refuse("The due date cannot be changed to " + due.ToString("yyyy-MM-dd"), 400);
        payable["originalDueDate"] = OriginalDue(payable).ToString("s");
        payable["dueDate"] = due.ToString("s");
        return Results.Text("OK");
    }

    /// <summary>The loan's schedule: each payable still owed with its parts and balance.</summary>
    public JsonObject Installments(JsonObject customer, int loanId)
    {
        var loan = BasicLoan(LoanOf(customer, loanId));
        return new JsonObject
        {
            ["loanID"] = loanId,
            ["loanType"] = Str(loan, "loanType"),
            ["powerID"] = PowerId(customer),
            ["startedOn"] = loan["startedOn"]?.DeepClone(),
            ["principal"] = Num(loan, "loanAmount"),
            ["numOfPayments"] = List(loan, "payables").Count,
            ["balance"] = List(loan, "payables").Sum(p => Num(p, "balance")),
            ["pastDueBalance"] = List(loan, "payables").Where(p => Date(p, "dueDate") < DateTime.Today).Sum(p => Num(p, "balance")),
            ["statements"] = Array(List(loan, "payables").Select(p => (JsonNode)new JsonObject
            {
                ["loanID"] = loanId,
                ["startDate"] = p!["startDate"]?.DeepClone(),
                ["dueDate"] = p["dueDate"]?.DeepClone(),
                ["originalDueDate"] = p["originalDueDate"]?.DeepClone(),
                ["principal"] = Num(p, "principal"),
                ["interest"] = Num(p, "interest"),
                ["cabFee"] = Num(p, "cabFee"),
                ["fees"] = Num(p, "fees"),
                ["originalFees"] = Num(p, "fees"),
                ["balance"] = Num(p, "balance")
            }))
        };
    }

    #endregion

    #region payment plans

    /// <summary>
    /// A counter-proposal the customer wrote when declining every offer, kept for the lender's
    /// staff, who answer it the way the customer asked.
    /// </summary>
    public IResult EmailProposal(JsonObject customer, JsonObject proposal)
    {
        var response = proposal["PreferredResponse"];
        if (string.IsNullOrWhiteSpace(Str(proposal, "Message")) || string.IsNullOrEmpty(Str(response, "PhoneNumber")))
            return Refuse("Your proposal and a phone number are required", 400);
        var sent = customer["proposalsSent"] as JsonArray ?? (JsonArray)(customer["proposalsSent"] = new JsonArray());
        var received = (JsonObject)proposal.DeepClone();
        received["receivedOn"] = DateTime.Now.ToString("s");
        sent.Add(received);
        var way = Str(response, "UsePhone") == "true" ? "call you" : Str(response, "UseText") == "true" ? "text you" : Str(response, "UseEmail") == "true" ? "e-mail you" : "contact you";
        return Results.Text($"Thank you, your proposal was sent. We will {way} about it by {Date(response, "Note"):MMMM d, yyyy}.");
    }

    /// <summary>
    /// The plan's agreement lists each payment; its payment authorization offers ACH and debit
    /// card authorization. Refused for no payments or a loan not in collections.
    /// </summary>
    public JsonNode? PlanContract(JsonObject customer, JsonArray plans)
    {
        var loan = LoanOf(customer, (int)Num(plans.FirstOrDefault(), "LoanID"));
        if (plans.Count == 0 || Str(loan, "status") != "Collections")
            return null;
        var name = $"{Str(customer["profile"], "FirstName")} {Str(customer["profile"], "LastName")}";
        var payments = string.Concat(plans.Select(p => $"<li>${Num(p, "Amount"):0.00} due on {Date(p, "DueDate"):MMMM d, yyyy}</li>"));
        JsonObject Option(int id, string title) => new() { ["optionID"] = id, ["title"] = title, ["isChecked"] = false, ["isOptional"] = true };
        return new JsonObject
        {
            ["Sections"] = new JsonArray(
                new JsonObject { ["sectionID"] = 1, ["loanID"] = Num(loan, "loanID"), ["title"] = "Payment Plan Agreement", ["options"] = new JsonArray(),
                    ["contract"] = $"<p>{name} agrees to pay the ${Balance(loan!):0.00} owed on loan {Num(loan, "loanID")} in {plans.Count} payment(s):</p><ul>{payments}</ul>" },
                new JsonObject { ["sectionID"] = 2, ["loanID"] = Num(loan, "loanID"), ["title"] = "Payment Authorization",
                    ["contract"] = $"<p>{name} authorizes the lender to collect each payment on its due date.</p>",
                    ["options"] = new JsonArray(Option(1, "ACH AUTHORIZATION (\"ACH Authorization\")"), Option(2, "DEBIT CARD PAYMENT AUTHORIZATION (\"Debit Card Authorization\")")) })
        };
    }

    /// <summary>
    /// The signed plan replaces what the collections loan owes: its payments, which must add up
    /// to the balance (to the cent per payment), become the loan's payables, due on their dates.
    /// </summary>
    public IResult SignPlan(JsonObject customer, JsonObject plan)
    {
        var loan = LoanOf(customer, (int)Num(plan, "LoanID"));
        var statements = List(plan, "Statements");
        if (loan == null || Str(loan, "status") != "Collections")
            return Refuse("No loan in collections " + Num(plan, "LoanID"), 404);
        if (string.IsNullOrWhiteSpace(Str(plan, "Signature")) || statements.Count == 0
            || Math.Abs(statements.Sum(s => Num(s, "Amount")) - Balance(loan)) > 0.01m * statements.Count)
            return Refuse("The plan's payments do not cover the balance", 400);
        var start = DateTime.Today;
        var payables = new JsonArray();
        foreach (var s in statements.OrderBy(s => Date(s, "DueDate")))
        {
            payables.Add(new JsonObject { ["statementID"] = payables.Count + 1, ["startDate"] = start.ToString("s"), ["dueDate"] = Date(s, "DueDate").ToString("s"),
                ["maxExtension"] = 0, ["principal"] = Num(s, "Amount"), ["interest"] = 0, ["cabFee"] = 0, ["fees"] = 0, ["cardID"] = Num(s, "CardID") });
            start = Date(s, "DueDate");
        }
        loan["payables"] = payables;
        loan["status"] = "PaymentPlan";
        loan.AsObject().Remove("plan");
        Plan(customer, loan)["source"] = Num(plan, "Source");
        return Results.Ok();
    }

    /// <summary>The loan's plan: one instalment per payable, made when first asked and kept as it is paid.</summary>
    JsonObject Plan(JsonObject customer, JsonNode loan)
    {
        if (loan["plan"] is JsonObject plan)
            return plan;
        var id = (int)Num(loan, "loanID");
        loan["plan"] = plan = new JsonObject
        {
            ["ptpid"] = id,
            ["powerID"] = PowerId(customer),
            ["createdOn"] = DateTime.Now.ToString("s"),
            ["status"] = "Active",
            ["loanID"] = id,
            ["loanType"] = Str(loan, "loanType"),
            ["statements"] = Array(List(BasicLoan(loan), "payables").Select(p => (JsonNode)new JsonObject
            {
                ["ptpid"] = id,
                ["statementID"] = p!["statementID"]!.DeepClone(),
                ["dueDate"] = p["dueDate"]?.DeepClone(),
                ["amount"] = Num(p, "balance"),
                ["cardID"] = Num(p, "cardID") > 0 ? Num(p, "cardID") : null,
                ["action"] = "Scheduled",
                ["method"] = "Card",
                ["isPaid"] = false
            }))
        };
        return plan;
    }

    public JsonObject PlanInstallments(JsonObject customer, int loanId)
    {
        var loan = LoanOf(customer, loanId);
        if (loan == null || loan["plan"] == null && Str(loan, "status") != "PaymentPlan")
            return new JsonObject();
        var plan = (JsonObject)Plan(customer, loan).DeepClone();
        plan["balance"] = Balance(loan);
        return plan;
    }

    /// <summary>The instalments chosen, charged together to the card; each is then paid in full.</summary>
    public IResult PayPlan(JsonObject customer, int loanId, JsonObject body)
    {
        var loan = LoanOf(customer, loanId);
        var ids = List(body, "statementIDs").Select(n => (int)n!.GetValue<decimal>()).ToHashSet();
        var chosen = List(loan, "payables").Where(p => ids.Contains((int)Num(p, "statementID"))).ToList();
        if (loan == null || Str(loan, "status") != "PaymentPlan" || chosen.Count == 0)
            return Results.Json(new JsonObject { ["message"] = "Choose an instalment of the payment plan to pay" }, statusCode: 400);
        if (Charge(customer, body["card"]) is { } declined)
            return Results.Json(declined, statusCode: 402);
        var plan = Plan(customer, loan);
        var amount = 0m;
        foreach (var payable in chosen)
        {
            amount += Owes(payable);
            ((JsonArray)loan["payables"]!).Remove(payable);
            if (List(plan, "statements").FirstOrDefault(s => Num(s, "statementID") == Num(payable, "statementID")) is JsonObject paid)
            {
                paid["isPaid"] = true;
                paid["action"] = "Paid";
            }
        }
        if (Balance(loan) == 0)
        {
            loan["status"] = "Paid";
            loan["completedOn"] = DateTime.Now.ToString("s");
        }
        return Results.Json(Paid(customer, loan, amount, 0, "Card"));
    }

    #endregion
}
