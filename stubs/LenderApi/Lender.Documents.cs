// Stand-in for the lender's back end: contracts and documents. A pending application's contract
// (its amount on its loan product, with the military status declaration) signed makes its loan; a
// payment-plan application's plan contract signed puts its loan (in collections) on the plan; pending
// changes, one addendum per loan, are applied once signed (a due-date change on an installment loan
// through the skip-payment disclosure); a loan's or an application's documents are HTML built from it.
using System.Globalization;
using System.Net;
using System.Text.Json.Nodes;

namespace LenderApi;

public partial class Lender
{
    static string Money(decimal amount) => "$" + amount.ToString("0.00", CultureInfo.InvariantCulture);

    static string Day(DateTime date) => date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

    static string Html(string? text) => WebUtility.HtmlEncode(text ?? "");

    static string Name(JsonObject customer) => $"{Str(customer["profile"], "FirstName")} {Str(customer["profile"], "LastName")}".Trim();

    static JsonObject Section(int id, string title, string html, JsonObject? about = null)
    {
        var section = about ?? new JsonObject();
        section["sectionID"] = id;
        section["title"] = title;
        section["contract"] = html;
        section["constructOrder"] = id;
        section["signOrder"] = id;
        section["isChecked"] = false;
        section["options"] = new JsonArray();
        return section;
    }

    static JsonObject Contract(IEnumerable<JsonObject> sections) =>
        new() { ["sections"] = Array(sections), ["isSigned"] = false, ["discount"] = new JsonObject { ["type"] = "None" } };

    /// <summary>A signed package is refused unless the signature is the customer's name and every document is ticked as read.</summary>
    static string? Unsigned(JsonObject customer, string? signature, JsonNode? sections) =>
        !string.Equals(signature?.Trim(), Name(customer), StringComparison.OrdinalIgnoreCase) ? "The signature is not the customer's name"
        : sections is not JsonArray list || list.Count == 0 || list.Any(s => Str(s, "isChecked") != "true") ? "Every document must be read and ticked"
        : null;

    static string Table(IEnumerable<JsonNode?> payables) => !payables.Any() ? "" :
        "<table><tr><th>Due</th><th>Principal</th><th>Interest and fees</th><th>Payment</th></tr>"
        + string.Concat(payables.Select(p =>
        {
            var charges = Num(p, "interest") + Num(p, "cabFee") + Num(p, "fees");
            return $"<tr><td>{Day(Date(p, "dueDate"))}</td><td>{Money(Num(p, "principal"))}</td><td>{Money(charges)}</td><td>{Money(Num(p, "principal") + charges)}</td></tr>";
        })) + "</table>";

    #region applications

    JsonNode? Application(JsonObject customer, int appId) => List(customer, "applications").FirstOrDefault(a => (int)Num(a, "AppID") == appId);

    JsonNode? Pending(JsonObject customer, int appId) => Application(customer, appId) is { } app && Str(app, "Status") == "Pending" ? app : null;

    JsonNode? Product(Func<JsonNode?, bool> match) => List(data, "products").FirstOrDefault(match);

    /// <summary>
    /// The loan's payments from its start: a payday loan is due once after the product's shortest
    /// term with its fee; an installment loan pays principal and simple interest monthly over it.
    /// </summary>
    static JsonArray Schedule(JsonNode product, decimal amount, DateTime start)
    {
        var days = Math.Max(14, Num(product, "MinLength"));
        var charge = Math.Round(amount * Num(product, "APR") / 100 * days / 365, 2);
        var payday = Str(product, "LoanType") == "Payday";
        var count = payday ? 1 : Math.Max(1, (int)(days / 30));
        return Array(Enumerable.Range(1, count).Select(i =>
        {
            var last = i == count;
            var principal = last ? amount - Math.Round(amount / count, 2) * (count - 1) : Math.Round(amount / count, 2);
            var share = last ? charge - Math.Round(charge / count, 2) * (count - 1) : Math.Round(charge / count, 2);
            return (JsonNode)new JsonObject
            {
                ["statementID"] = i,
                ["startDate"] = (payday ? start : start.AddMonths(i - 1)).ToString("s"),
                ["dueDate"] = (payday ? start.AddDays((double)days) : start.AddMonths(i)).ToString("s"),
                ["principal"] = principal,
                ["interest"] = payday ? 0 : share,
                ["cabFee"] = payday ? share : 0,
                ["fees"] = 0
            };
        }));
    }

    /// <summary>The loan agreement for the amount on the product, and the customer's military status declaration.</summary>
    JsonObject[] LoanSections(JsonObject customer, JsonNode product, decimal amount)
    {
        var payables = Schedule(product, amount, DateTime.Today);
        var charges = payables.Sum(p => Num(p, "interest") + Num(p, "cabFee"));
        var agreement = $"<h2>{Html(Str(product, "LoanType"))} Loan Agreement</h2><p>Borrower: {Html(Name(customer))}</p>"
            + $"<p>Amount financed: {Money(amount)}. Finance charge: {Money(charges)}. Annual percentage rate: {Num(product, "APR")}%. Total of payments: {Money(amount + charges)}.</p>"
            + Table(payables);
        return new[] { Section(1, "Loan Agreement", agreement), Section(2, "Military Status Declaration", Str(MilitaryCheck(customer), "contractText") ?? "") };
    }

    /// <summary>A pending application in the lender's queue: its amount and the loan product it applies for.</summary>
    public IResult Queue(JsonObject customer, int appId)
    {
        if (Pending(customer, appId) is not { } app || Product(p => Str(p, "LoanType") == Str(app, "LoanType")) is not { } product)
            return Refuse("No pending application " + appId, 404);
        var payables = Schedule(product, Num(app, "Amount"), DateTime.Today);
        return Results.Json(new JsonObject
        {
            ["queueID"] = appId,
            ["transID"] = appId,
            ["amount"] = Num(app, "Amount"),
            ["loanConfigID"] = Num(product, "ConfigID"),
            ["apr"] = Num(product, "APR"),
            ["status"] = "Pending",
            ["powerID"] = PowerId(customer),
            ["startsOn"] = DateTime.Today.ToString("s"),
            ["endsOn"] = payables.Last()!["dueDate"]!.DeepClone()
        });
    }

    public IResult QueueContracts(JsonObject customer, JsonObject request)
    {
        if (Product(p => (int)Num(p, "ConfigID") == (int)Num(request, "LoanConfigID")) is not { } product)
            return Refuse("No loan product " + Num(request, "LoanConfigID"), 404);
        return Results.Json(Contract(LoanSections(customer, product, Num(request, "Amount"))));
    }

    /// <summary>
    /// The application's contract signed: its loan is made on the application's product and
    /// amount, and the application is funded, keeping the signed contract.
    /// </summary>
    public IResult SignApplication(JsonObject customer, int appId, JsonObject signed)
    {
        if (Pending(customer, appId) is not { } app || Product(p => Str(p, "LoanType") == Str(app, "LoanType")) is not { } product)
            return Refuse("No pending application " + appId, 404);
        if (Unsigned(customer, Str(signed, "signature"), signed["contract"]?["sections"]) is { } refused)
            return Refuse(refused, 400);
        if ((int)Num(signed["militaryCheck"], "certificateID") != (int)Num(MilitaryCheck(customer), "certificateID"))
            return Refuse("The military status check is missing", 400);
        var id = data["customers"]!.AsArray().SelectMany(c => List(c, "loans")).Select(l => (int)Num(l, "loanID")).DefaultIfEmpty(50000).Max() + 1;
        var type = Str(app, "LoanType");
        var loans = customer["loans"] as JsonArray ?? (JsonArray)(customer["loans"] = new JsonArray());
        loans.Add(new JsonObject
        {
            ["loanID"] = id,
            ["loanType"] = type,
            ["kind"] = type == "Payday" ? "Payday" : "Installment",
            ["status"] = "Open",
            ["loanAmount"] = Num(app, "Amount"),
            ["startedOn"] = DateTime.Today.ToString("s"),
            ["appID"] = appId,
            ["payables"] = Schedule(product, Num(app, "Amount"), DateTime.Today)
        });
        app["Status"] = "Funded";
        app["LoanID"] = id;
        app["contract"] = new JsonObject { ["sections"] = signed["contract"]!["sections"]!.DeepClone(), ["signature"] = Str(signed, "signature"), ["signedOn"] = DateTime.Now.ToString("s") };
        return Results.Text("OK");
    }

    public IResult CancelApplication(JsonObject customer, int appId, string? note)
    {
        if (Pending(customer, appId) is not { } app)
            return Refuse("No pending application " + appId, 404);
        if (string.IsNullOrWhiteSpace(note))
            return Refuse("A reason is required", 400);
        app["Status"] = "Cancelled";
        app["CancelNote"] = note;
        app["CancelledOn"] = DateTime.Now.ToString("s");
        return Results.Text("OK");
    }

    #endregion

    #region payment-plan applications

    /// <summary>A pending payment-plan application and its loan in collections.</summary>
    (JsonNode App, JsonNode Loan)? PlanApplication(JsonObject customer, int appId) =>
        Pending(customer, appId) is { } app && Str(app, "ApplicationType") == "PaymentPlan" && LoanOf(customer, (int)Num(app, "LoanID")) is { } loan && Str(loan, "status") == "Collections"
            ? (app, loan) : null;

    /// <summary>What the loan owes, split over the plan's payments (each part evenly), two weeks apart from today.</summary>
    static JsonArray PlanSchedule(JsonNode loan, int count)
    {
        var parts = new[] { "principal", "interest", "cabFee", "fees" };
        var owed = parts.ToDictionary(part => part, part => List(loan, "payables").Sum(p => Num(p, part)));
        return Array(Enumerable.Range(1, count).Select(i =>
        {
            var payable = new JsonObject { ["statementID"] = i, ["startDate"] = DateTime.Today.AddDays(14 * (i - 1)).ToString("s"), ["dueDate"] = DateTime.Today.AddDays(14 * i).ToString("s") };
            foreach (var part in parts)
                payable[part] = i == count ? owed[part] - Math.Round(owed[part] / count, 2) * (count - 1) : Math.Round(owed[part] / count, 2);
            return (JsonNode)payable;
        }));
    }

    JsonObject[] PlanSections(JsonObject customer, JsonNode app, JsonNode loan)
    {
        var payables = PlanSchedule(loan, Math.Max(1, (int)Num(app, "Payments")));
        var agreement = $"<h2>Payment Plan Agreement</h2><p>Borrower: {Html(Name(customer))}</p>"
            + $"<p>The {Money(payables.Sum(p => Owes(p)))} owed on loan {Num(loan, "loanID")} is paid in {payables.Count} payments:</p>"
            + Table(payables);
        return new[] { Section(1, "Payment Plan Agreement", agreement) };
    }

    public IResult PlanApplicationContract(JsonObject customer, int appId) =>
        PlanApplication(customer, appId) is var (app, loan) ? Results.Json(Contract(PlanSections(customer, app, loan))) : Refuse("No pending payment plan " + appId, 404);

    /// <summary>The plan signed: its loan's payables become the plan's payments and the loan is on the plan.</summary>
    public IResult SignPlanApplication(JsonObject customer, int appId, JsonObject signed)
    {
        if (PlanApplication(customer, appId) is not var (app, loan))
            return Refuse("No pending payment plan " + appId, 404);
        if (Unsigned(customer, Str(signed, "signature"), signed["sections"]) is { } refused)
            return Refuse(refused, 400);
        loan["payables"] = PlanSchedule(loan, Math.Max(1, (int)Num(app, "Payments")));
        loan["status"] = "PaymentPlan";
        app["Status"] = "Funded";
        app["contract"] = new JsonObject { ["sections"] = signed["sections"]!.DeepClone(), ["signature"] = Str(signed, "signature"), ["signedOn"] = DateTime.Now.ToString("s") };
        return Results.Text("OK");
    }

    #endregion

    #region pending changes

    IEnumerable<JsonNode> OpenChanges(JsonObject customer, int? loanId = null) =>
        List(customer, "pendingChanges").Where(c => c!["completedOn"] == null && c["cancelledOn"] == null && (loanId == null || (int)Num(c, "loanID") == loanId))!;

    /// <summary>The customer's open pending changes, one addendum per loan, named by its first change.</summary>
    public JsonArray Addendums(JsonObject customer) => Array(OpenChanges(customer).GroupBy(c => (int)Num(c, "loanID")).Select(g =>
    {
        var changes = new JsonObject();
        foreach (var change in g)
            changes[Str(change, "changeType")!] = change.DeepClone();
        return (JsonNode)new JsonObject
        {
            ["addendumID"] = (int)Num(g.First(), "customerChangeID"),
            ["loanID"] = g.Key,
            ["powerID"] = PowerId(customer),
            ["loanType"] = Str(g.First(), "loanType"),
            ["queueID"] = (int)Num(g.First(), "queueID"),
            ["transID"] = (int)Num(g.First(), "transID"),
            ["changes"] = changes
        };
    }));

    static string Describe(JsonNode change) => Str(change, "changeType") == "DueDate"
        ? $"<li>Your next payment is due on {Day(Date(change, "newValue"))}; each later payment moves by as many days.</li>"
        : $"<li>{Html(Str(change, "changeType"))} changes to {Html(Str(change, "newValue"))}.</li>";

    /// <summary>One addendum section for each of the asked addendums that is the customer's.</summary>
    public IResult AddendumContracts(JsonObject customer, JsonArray asked)
    {
        var ids = asked.Select(a => (int)Num(a, "addendumID")).ToHashSet();
        var sections = Addendums(customer).Where(a => ids.Contains((int)Num(a, "addendumID"))).Select((a, i) => Section(i + 1, $"Addendum to loan {Num(a, "loanID")}",
            $"<h2>Addendum to loan {Num(a, "loanID")}</h2><p>Borrower: {Html(Name(customer))}</p><ul>{string.Concat(a!["changes"]!.AsObject().Select(c => Describe(c.Value!)))}</ul>",
            new JsonObject { ["addendumID"] = (int)Num(a, "addendumID"), ["loanID"] = Num(a, "loanID"), ["loanType"] = Str(a, "loanType"), ["changes"] = a["changes"]!.DeepClone() })).ToList();
        return sections.Count == 0 ? Refuse("No pending changes", 404) : Results.Json(Contract(sections));
    }

    /// <summary>
    /// The loan's open changes made: a due date moves the loan's payments (and a scheduled payment)
    /// so that the next one falls on it; any other change is kept on the loan under its name.
    /// </summary>
    void ApplyChanges(JsonObject customer, int loanId)
    {
        var loan = LoanOf(customer, loanId);
        foreach (var change in OpenChanges(customer, loanId).ToList())
        {
            if (loan != null && Str(change, "changeType") == "DueDate")
            {
                var payables = List(loan, "payables").OrderBy(p => Date(p, "dueDate")).ToList();
                var shift = payables.Count > 0 ? Date(change, "newValue") - Date(payables[0], "dueDate") : TimeSpan.Zero;
                foreach (var payable in payables)
                {
                    payable!["originalDueDate"] ??= payable["dueDate"]!.DeepClone();
                    payable["dueDate"] = (Date(payable, "dueDate") + shift).ToString("s");
                }
                if (loan["scheduled"] is JsonObject scheduled)
                    scheduled["scheduledDate"] = (Date(scheduled, "scheduledDate") + shift).ToString("s");
            }
            else if (loan != null)
                loan[Str(change, "changeType")!] = Str(change, "newValue");
            change["completedOn"] = DateTime.Now.ToString("s");
        }
    }

    public IResult SignAddendums(JsonObject customer, JsonObject signed)
    {
        var sections = signed["addendumPackage"]?["sections"];
        if (Unsigned(customer, Str(signed, "signature"), sections) is { } refused)
            return Refuse(refused, 400);
        var ids = sections!.AsArray().Select(s => (int)Num(s, "addendumID")).ToHashSet();
        var loans = Addendums(customer).Where(a => ids.Contains((int)Num(a, "addendumID"))).Select(a => (int)Num(a, "loanID")).ToList();
        if (loans.Count == 0)
            return Refuse("No pending changes to sign", 404);
        loans.ForEach(id => ApplyChanges(customer, id));
        return Results.Text("OK");
    }

    /// <summary>The installment loan's skip-payment disclosure: its schedule once its pending due-date change is made.</summary>
    public IResult SkipContract(JsonObject customer, int loanId)
    {
        if (LoanOf(customer, loanId) is not { } loan || OpenChanges(customer, loanId).FirstOrDefault(c => Str(c, "changeType") == "DueDate") is not { } change)
            return Refuse("No due date change pending on loan " + loanId, 404);
        var payables = List(loan, "payables").OrderBy(p => Date(p, "dueDate")).ToList();
        var shift = Date(change, "newValue") - Date(payables.FirstOrDefault(), "dueDate");
        var moved = payables.Select(p => { var m = p!.DeepClone(); m["dueDate"] = (Date(p, "dueDate") + shift).ToString("s"); return (JsonNode?)m; });
        var disclosure = $"<h2>Skip-a-Payment Truth in Lending Disclosure</h2><p>Borrower: {Html(Name(customer))}</p>"
            + $"<p>The payment due on {Day(Date(payables.FirstOrDefault(), "dueDate"))} on loan {loanId} is skipped; your payments become:</p>" + Table(moved);
        return Results.Json(Contract(new[] { Section(1, "Skip-a-Payment Disclosure", disclosure, new JsonObject { ["loanID"] = loanId, ["loanType"] = Str(loan, "loanType") }) }));
    }

    public IResult SignSkip(JsonObject customer, int loanId, JsonObject signed)
    {
        if (OpenChanges(customer, loanId).All(c => Str(c, "changeType") != "DueDate"))
            return Refuse("No due date change pending on loan " + loanId, 404);
        if (Unsigned(customer, Str(signed, "signature"), signed["tilaPackage"]?["sections"]) is { } refused)
            return Refuse(refused, 400);
        ApplyChanges(customer, loanId);
        return Results.Text("OK");
    }

    #endregion

    #region documents

    /// <summary>
    /// A loan's documents (by its type or kind and id) or an application's (type "Queues", or its
    /// loan type, and its id): what it is, its payments, and the contract signed or to be signed.
    /// </summary>
    public IResult Document(JsonObject customer, string type, int id)
    {
        var loan = type == "Queues" ? null : List(customer, "loans").FirstOrDefault(l => (int)Num(l, "loanID") == id && (Str(l, "loanType") == type || Str(l, "kind") == type));
        var app = loan != null ? Application(customer, (int)Num(loan, "appID"))
            : List(customer, "applications").FirstOrDefault(a => (int)Num(a, "AppID") == id && (type == "Queues" || Str(a, "LoanType") == type));
        if (loan == null && app == null)
            return Refuse("No document for " + type + " " + id, 404);
        string html;
        if (loan != null)
        {
            var rows = Str(loan, "loanType") == "LineOfCredit" ? List(loan, "statements").Select(s => (JsonNode?)new JsonObject { ["dueDate"] = s!["dueDate"]?.DeepClone(), ["principal"] = Num(s["balance"], "principal"), ["interest"] = Num(s["balance"], "interest") + Num(s["balance"], "cabFees") + Num(s["balance"], "nsf") + Num(s["balance"], "lateFees") }) : List(loan, "payables");
            html = $"<h1>{Html(Str(loan, "loanType"))} loan {id}</h1><p>Borrower: {Html(Name(customer))}</p>"
                + (Str(loan, "loanType") == "LineOfCredit" ? $"<p>Credit limit: {Money(Num(loan, "creditLimit"))}" : $"<p>Amount: {Money(Num(loan, "loanAmount"))}") + $". Started: {Day(Date(loan, "startedOn"))}. Status: {Html(Str(loan, "status") ?? "Open")}.</p>"
                + Table(rows);
        }
        else
            html = $"<h1>Application {id}</h1><p>Applicant: {Html(Name(customer))}</p>"
                + $"<p>{Html(Str(app, "ApplicationType"))} {Html(Str(app, "LoanType"))} application for {Money(Num(app, "Amount"))}. Status: {Html(Str(app, "Status"))}.</p>"
                + (Str(app, "Status") == "Cancelled" ? $"<p>Cancelled on {Day(Date(app, "CancelledOn"))}: {Html(Str(app, "CancelNote"))}</p>" : "");
        if (app?["contract"] is { } signed)
            html += string.Concat(List(signed, "sections").Select(s => Str(s, "contract"))) + $"<p>Signed by {Html(Str(signed, "signature"))} on {Day(Date(signed, "signedOn"))}.</p>";
        else if (app != null && Str(app, "Status") == "Pending")
        {
            var product = Product(p => Str(p, "LoanType") == Str(app, "LoanType"));
            var sections = Str(app, "ApplicationType") == "PaymentPlan" ? PlanApplication(customer, id) is var (a, l) ? PlanSections(customer, a, l) : System.Array.Empty<JsonObject>()
                : product != null ? LoanSections(customer, product, Num(app, "Amount")) : System.Array.Empty<JsonObject>();
            html += string.Concat(sections.Select(s => Str(s, "contract")));
        }
        return Results.Content(html, "text/html");
    }

    #endregion
}
