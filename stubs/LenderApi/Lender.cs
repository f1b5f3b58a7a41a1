// Stand-in for the lender's back end: its state (customers, sessions, MFA codes, loans, cards,
// notification settings) held in memory, loaded at start from a data file, and the rules that
// compute each reply from it.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace LenderApi;

public partial class Lender
{
    static readonly JsonNodeOptions Options = new() { PropertyNameCaseInsensitive = true };

    class Mfa
    {
        public required string Email, Code;
        public DateTime Expires;
        public bool Validated;
    }

    readonly JsonObject data;
    readonly Dictionary<string, Mfa> codes = new();
    readonly Dictionary<string, JsonObject> sessions = new();
    readonly Dictionary<string, JsonObject> devices = new();

    Lender(JsonObject data) => this.data = data;

    public static Lender Load(string path) => new(JsonNode.Parse(File.ReadAllText(path), Options)!.AsObject());

    public static async Task<JsonObject> Body(HttpRequest request) =>
        JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync() is { Length: > 0 } s ? s : "{}", Options) as JsonObject ?? new();

    public static JsonArray List(JsonNode? o, string name) => o?[name] as JsonArray ?? new JsonArray();

    public static string? Str(JsonNode? o, string name) => o?[name] is JsonValue v ? v.ToString() : null;

    // Numbers read from the data file or a request, or set here (of any numeric type).
    static decimal Num(JsonNode? o, string name) => o?[name] is JsonValue v && decimal.TryParse(v.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;

    static DateTime Date(JsonNode? o, string name) => DateTime.TryParse(Str(o, name), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;

    static JsonArray Array(IEnumerable<JsonNode?> items) => new(items.ToArray());

    static IResult Refuse(string message, int status) => Results.Text(message, statusCode: status);

    JsonObject? ByEmail(string? email) =>
        data["customers"]!.AsArray().OfType<JsonObject>().FirstOrDefault(c => string.Equals(Str(c, "email"), email?.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>The customer whose session the request carries (customer key, else bearer token, else a new applicant's session cookie).</summary>
    public JsonObject? Session(HttpRequest request)
    {
        var key = request.Headers["X-Customer-Key"].ToString();
        var auth = request.Headers.Authorization.ToString();
        var token = key.Length > 0 ? key : auth.StartsWith("Bearer ") ? auth[7..] : request.Cookies[SessionCookie] ?? "";
        return sessions.GetValueOrDefault(token);
    }

    #region log in

    // The log-in's refusals read "Msg~<message>", the form the app splits.

    /// <summary>A new code for each request, sent to the customer's phone (printed).</summary>
    public IResult RequestCode(string? email)
    {
        var customer = ByEmail(email);
        if (customer == null)
            return Refuse("Msg~No account found for this email address", 404);
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        var code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
        codes[token] = new Mfa { Email = Str(customer, "email")!, Code = code, Expires = DateTime.UtcNow.AddMinutes(10) };
        Console.WriteLine($"SMS to {Str(customer, "phone")}: {code}");
        return Results.Text(token);
    }

    public IResult ValidateCode(string? token, string? code)
    {
        if (token == null || !codes.TryGetValue(token, out var mfa) || mfa.Expires < DateTime.UtcNow)
            return Refuse("Msg~Not a valid token", 400);
        if (mfa.Code != code?.Trim())
            return Refuse("Msg~Invalid code, try again", 400);
        mfa.Validated = true;
        return Results.Text("Code validated");
    }

    /// <summary>Needs the validated code's token and the password; issues the session token.</summary>
    public IResult LogIn(string? email, string? password, string? token)
    {
        if (token == null || !codes.TryGetValue(token, out var mfa) || !mfa.Validated || !string.Equals(mfa.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase))
            return Refuse("Msg~Invalid token", 401);
        var customer = ByEmail(email)!;
        if (Str(customer, "password") != password)
            return Refuse("Msg~Invalid email or password", 401);
        codes.Remove(token);
        var session = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        sessions[session] = customer;
        return Results.Text(session);
    }

    public IResult ChangePassword(JsonObject customer, string? password)
    {
        if (string.IsNullOrWhiteSpace(password))
            return Refuse("A new password is required", 400);
        if (password == Str(customer, "password"))
            return Refuse("The new password must differ from the current one", 400);
        customer["password"] = password;
        customer["passwordExpiresOn"] = DateTime.Now.AddDays((double)(Num(data, "passwordLifetimeDays") is > 0 and var days ? days : 90)).ToString("s");
        return Results.NoContent();
    }

    #endregion

    #region customer

    public JsonObject Profile(JsonObject customer)
    {
        var profile = (JsonObject)customer["profile"]!.DeepClone();
        profile["CreditCards"] = Array(List(customer, "cards").Where(card => Str(card, "IsDeleted") != "true").Select(card => card!.DeepClone()));
        profile["Profile"] = new JsonObject { ["Email"] = Str(customer, "email") };
        return profile;
    }

    int PowerId(JsonObject customer) => (int)Num(customer["profile"], "PowerID");

    /// <summary>
    /// A product is open to the customer unless one of its loans of that type is still running
    /// or the account is locked; the amount is capped by the customer's credit limit.
    /// </summary>
    public JsonArray Eligibilities(JsonObject customer)
    {
        var running = List(customer, "loans").Where(l => Str(l, "status") is null or "Open" or "Collections" or "PaymentPlan").Select(l => Str(l, "loanType")).ToHashSet();
        var locked = Str(customer["profile"], "IsLockedOut") == "true";
        var limit = Num(customer["profile"], "CreditLimit");
        return Array(List(data, "products").Select(product =>
        {
            var open = running.Contains(Str(product, "LoanType"));
            return new JsonObject
            {
                ["loanProduct"] = product!.DeepClone(),
                ["isEligible"] = !open && !locked,
                ["ineligibleReason"] = locked ? "Account locked" : open ? "A loan of this type is still open" : null,
                ["maxAmount"] = limit > 0 ? Math.Min(limit, Num(product, "MaxAmount")) : Num(product, "MaxAmount")
            };
        }));
    }

    public JsonObject Notifications(JsonObject customer)
    {
        var settings = (JsonObject)(customer["notifications"]?.DeepClone() ?? new JsonObject());
        settings["powerID"] = PowerId(customer);
        settings["isDeleted"] = false;
        return settings;
    }

    public void SaveNotifications(JsonObject customer, JsonObject settings)
    {
        var saved = customer["notifications"] as JsonObject ?? new JsonObject();
        foreach (var name in new[] { "token", "allowLoanReminders", "allowAccountReminders", "allowPaymentReminders", "allowMarketing" })
            saved[name] = settings[name]?.DeepClone();
        customer["notifications"] = saved;
    }

    /// <summary>Settings of a device whose owner is not signed in, kept by its push token.</summary>
    public IResult SaveDeviceNotifications(JsonObject settings)
    {
        if (string.IsNullOrEmpty(Str(settings, "token")))
            return Refuse("A device token is required", 400);
        devices[Str(settings, "token")!] = settings;
        return Results.Ok();
    }

    #endregion

    #region loans

    /// <summary>What a payable still owes: the sum of its parts.</summary>
    static decimal Owes(JsonNode? payable) => Num(payable, "principal") + Num(payable, "interest") + Num(payable, "cabFee") + Num(payable, "fees");

    /// <summary>
    /// A loan as the app reads it: each payable's balance is the sum of its parts, and an ACH
    /// not yet settled or returned makes the loan's payment pending.
    /// </summary>
    static JsonNode BasicLoan(JsonNode? stored)
    {
        var loan = stored!.DeepClone();
        foreach (var payable in List(loan, "payables"))
        {
            payable!["balance"] = Owes(payable);
            payable["originalDueDate"] ??= payable["dueDate"]?.DeepClone();
        }
        loan["pendingACH"] = List(loan, "ach").Any(a => Str(a, "statusDate") == null && Str(a, "returnCode") == null);
        return loan;
    }

    IEnumerable<JsonNode?> LoansOf(JsonObject customer, bool lineOfCredit) =>
        List(customer, "loans").Where(l => (Str(l, "loanType") == "LineOfCredit") == lineOfCredit);

    public JsonArray Loans(JsonObject customer, params string[] statuses) =>
        Array(LoansOf(customer, false).Where(l => statuses.Contains(Str(l, "status") ?? "Open")).Select(BasicLoan));

    /// <summary>Scheduled payments, each projected to the balance due by its date.</summary>
    public JsonArray Scheduled(JsonObject customer) => Array(LoansOf(customer, false).Where(l => l!["scheduled"] != null).Select(l =>
    {
        var scheduled = l!["scheduled"]!;
        var payables = List(BasicLoan(l), "payables");
        var due = payables.Where(p => Date(p, "dueDate") <= Date(scheduled, "scheduledDate")).Sum(p => Num(p, "balance"));
        return (JsonNode)new JsonObject
        {
            ["loanID"] = l["loanID"]!.DeepClone(),
            ["loanType"] = Str(l, "loanType"),
            ["amount"] = Num(scheduled, "amount"),
            ["projectedAmount"] = due > 0 ? due : Num(payables.FirstOrDefault(), "balance"),
            ["createdOn"] = scheduled["createdOn"]?.DeepClone(),
            ["scheduledDate"] = scheduled["scheduledDate"]?.DeepClone()
        };
    }));

    static JsonObject Amount(IEnumerable<JsonNode?> amounts)
    {
        var sum = new JsonObject();
        foreach (var part in new[] { "principal", "interest", "cabFees", "nsf", "lateFees" })
            sum[part] = amounts.Sum(a => Num(a, part));
        return sum;
    }

    /// <summary>A line of credit: its balance is what its statements still hold, the rest of its limit is available.</summary>
    public JsonArray LineOfCreditLoans(JsonObject customer) => Array(LoansOf(customer, true).Select(l =>
    {
        var balance = Amount(List(l, "statements").Select(s => s!["balance"]));
        return (JsonNode)new JsonObject
        {
            ["loanID"] = l!["loanID"]!.DeepClone(),
            ["loanType"] = "LineOfCredit",
            ["balance"] = balance,
            ["startedOn"] = l["startedOn"]?.DeepClone(),
            ["completedOn"] = l["completedOn"]?.DeepClone(),
            ["creditLimit"] = Num(l, "creditLimit"),
            ["availableLimit"] = Num(l, "creditLimit") - Num(balance, "principal")
        };
    }));

    IEnumerable<(JsonNode Loan, JsonNode? Item)> LineOfCreditItems(JsonObject customer, int? loanId, string list) =>
        LoansOf(customer, true).Where(l => loanId == null || (int)Num(l, "loanID") == loanId).SelectMany(l => List(l, list).Select(i => (l!, i)));

    public JsonArray Statements(JsonObject customer, int? loanId) => Array(LineOfCreditItems(customer, loanId, "statements").Select(x =>
    {
        var statement = x.Item!.DeepClone();
        statement["loanId"] = x.Loan["loanID"]!.DeepClone();
        statement["statementId"] ??= $"{Num(x.Loan, "loanID")}-{Date(statement, "origDueDate"):yyyyMMdd}";
        return statement;
    }));

    public JsonArray AchHistory(JsonObject customer, int? loanId) => Array(LineOfCreditItems(customer, loanId, "ach").Select(x =>
    {
        var ach = x.Item!.DeepClone();
        ach["loanId"] = x.Loan["loanID"]!.DeepClone();
        return ach;
    }));

    public JsonArray PendingApplications(JsonObject customer) =>
        Array(List(customer, "applications").Where(a => Str(a, "Status") is not ("Cancelled" or "Funded")).Select(a => a!.DeepClone()));

    public JsonArray PendingChanges(JsonObject customer) => Array(List(customer, "pendingChanges").Where(c => c!["completedOn"] == null && c["cancelledOn"] == null).Select(c =>
    {
        var change = c!.DeepClone();
        change["powerID"] = PowerId(customer);
        return change;
    }));

    /// <summary>
    /// A payment-plan offer for each of the given loans that is in collections: what is owed
    /// split over each plan length the lender offers, the first payment due two weeks apart from
    /// today on.
    /// </summary>
    public JsonArray Proposals(JsonObject customer, JsonArray asked)
    {
        var ids = asked.Select(l => (int)Num(l, "loanID")).ToHashSet();
        var lengths = List(data, "planLengths").Select(n => (int)n!.GetValue<decimal>()).DefaultIfEmpty(4).ToList();
        return Array(Loans(customer, "Collections").Where(l => ids.Contains((int)Num(l, "loanID"))).Select(l =>
        {
            var payables = List(l, "payables");
            var owed = payables.Sum(p => Num(p, "balance"));
            return (JsonNode)new JsonObject
            {
                ["loanID"] = l!["loanID"]!.DeepClone(),
                ["owed"] = owed,
                ["fees"] = payables.Sum(p => Num(p, "fees")),
                ["dueDate"] = payables.Select(p => Date(p, "dueDate")).DefaultIfEmpty(DateTime.Today).Min().ToString("s"),
                ["matrix"] = Array(Enumerable.Range(1, lengths.Max()).Select(i => (JsonNode)DateTime.Today.AddDays(14 * i).ToString("s"))),
                ["recommended"] = Array(lengths.Select(n => (JsonNode)new JsonObject { ["name"] = $"{n} payments", ["payments"] = n, ["probability"] = 1.0 / lengths.Count })),
                ["minPayment"] = Math.Round(owed / lengths.Max(), 2),
                ["payNowDiscount"] = Math.Round(owed * Num(data, "payNowDiscountRate"), 2),
                ["refno"] = (int)Num(l, "loanID"),
                ["retreivedAt"] = DateTime.Now.ToString("s")
            };
        }));
    }

    #endregion
}
