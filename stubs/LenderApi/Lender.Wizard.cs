// Stand-in for the lender's back end: the sign-up wizard's rules (a new applicant's SMS code, account
// and session cookie, the application saved step by step, the routing-number check, the applicant's
// debit cards, referral and promo codes, the military check, underwriting and the signed contract).
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace LenderApi;

public partial class Lender
{
    // A new applicant has no token: the sign-up's code and then the session travel as cookies.
    const string SignUpCookie = "signup", SessionCookie = "session";

    #region new account

    Mfa? SignUp(HttpRequest request) =>
        request.Cookies[SignUpCookie] is { } token && codes.TryGetValue(token, out var mfa) && mfa.Expires >= DateTime.UtcNow ? mfa : null;

    /// <summary>A code to the new applicant's phone (printed), for an e-mail no account has yet.</summary>
    public IResult SendSignUpCode(HttpContext context, JsonObject mfa)
    {
        var email = Str(mfa, "UserName")?.Trim();
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(Str(mfa, "destination")))
            return Refuse("An e-mail and a phone number are required", 400);
        if (ByEmail(email) != null)
            return Refuse("An account with this e-mail already exists, please log in", 409);
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        var code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
        codes[token] = new Mfa { Email = email, Code = code, Expires = DateTime.UtcNow.AddMinutes(10) };
        Console.WriteLine($"SMS to {Str(mfa, "destination")}: {code}");
        context.Response.Cookies.Append(SignUpCookie, token);
        return Results.Ok();
    }

    public IResult ValidateSignUpCode(HttpRequest request, string? code)
    {
        if (SignUp(request) is not { } mfa)
            return Refuse("The code has expired, please request a new one", 400);
        if (mfa.Code != code?.Trim())
            return Refuse("Invalid code, try again", 400);
        mfa.Validated = true;
        return Results.Ok();
    }

    /// <summary>The account and its application (step 0), for the e-mail whose code was validated.</summary>
    public IResult CreateAccount(HttpRequest request, JsonObject apply)
    {
        if (SignUp(request) is not { Validated: true } mfa || !string.Equals(mfa.Email, Str(apply, "email")?.Trim(), StringComparison.OrdinalIgnoreCase))
            return Refuse("Please verify your phone number first", 401);
        if (ByEmail(mfa.Email) != null)
            return Refuse("An account with this e-mail already exists, please log in", 409);
        var appId = data["customers"]!.AsArray().Select(c => (int)Num(c!["application"], "AppID")).Append(8000).Max() + 1;
        data["customers"]!.AsArray().Add(new JsonObject
        {
            ["email"] = mfa.Email, ["password"] = Str(apply, "password"), ["phone"] = Str(apply, "cellPhone"), ["role"] = "application",
            ["passwordExpiresOn"] = DateTime.Now.AddDays((double)(Num(data, "passwordLifetimeDays") is > 0 and var days ? days : 90)).ToString("s"),
            ["profile"] = new JsonObject { ["FirstName"] = Str(apply, "firstName"), ["LastName"] = Str(apply, "lastName"), ["CellPhone"] = Str(apply, "cellPhone") },
            ["application"] = new JsonObject
            {
                ["AppID"] = appId, ["FirstName"] = Str(apply, "firstName"), ["MiddleInitial"] = Str(apply, "middleInitial"), ["LastName"] = Str(apply, "lastName"),
                ["Email"] = mfa.Email, ["CellPhone"] = Str(apply, "cellPhone"), ["State"] = Str(apply, "state"), ["Step"] = 0
            }
        });
        return Results.StatusCode(201);
    }

    /// <summary>Signs the new applicant in with the password just chosen: the session goes in a cookie.</summary>
    public IResult AutoVerify(HttpContext context, string? password)
    {
        if (SignUp(context.Request) is not { Validated: true } mfa || ByEmail(mfa.Email) is not { } customer)
            return Refuse("Please verify your phone number first", 401);
        if (Str(customer, "password") != password)
            return Refuse("Invalid email or password", 401);
        codes.Remove(context.Request.Cookies[SignUpCookie]!);
        var session = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        sessions[session] = customer;
        context.Response.Cookies.Append(SessionCookie, session);
        return Results.Ok();
    }

    #endregion

    #region application

    // The applicant's own application (the sign-up), not a signed-in customer's pending ones.
    JsonObject? SignUp(JsonObject customer, int appId) =>
        customer["application"] is JsonObject a && (int)Num(a, "AppID") == appId ? a : null;

    /// <summary>Saves what the step sends (the fields it leaves empty stay as they were), and the step it reached.</summary>
    public IResult SaveApplication(JsonObject customer, int appId, JsonObject form)
    {
        if (SignUp(customer, appId) is not { } application)
            return Refuse("No such application", 404);
        foreach (var (name, value) in form.ToList())
            if (value != null && name != "AppID")
                application[name] = value.DeepClone();
        return Results.Text("Success");
    }

    public JsonObject RoutingNumber(string number) =>
        new() { ["valid"] = List(data, "routingNumbers").Any(r => Str(r, "routingNumber") == number) };

    public IResult ApplicantCards(JsonObject customer, int appId) =>
        SignUp(customer, appId) is { } application ? Results.Text(List(application, "cards").ToJsonString(), "application/json") : Refuse("No such application", 404);

    /// <summary>The applicant's debit card, kept on the application once its number is accepted.</summary>
    public IResult AddApplicantCard(JsonObject customer, int appId, JsonObject card)
    {
        if (SignUp(customer, appId) is not { } application)
            return Refuse("No such application", 404);
        var number = Digits(Str(card, "Number"));
        if (!Accepted(number))
            return Refuse("Invalid card number or card declined", 400);
        var cards = application["cards"] as JsonArray ?? (JsonArray)(application["cards"] = new JsonArray());
        var added = (JsonObject)card.DeepClone();
        added["Number"] = number;
        added["CardID"] = cards.Select(c => (int)Num(c, "CardID")).DefaultIfEmpty(0).Max() + 1;
        cards.Add(added);
        return Results.Text(added.ToJsonString(), "application/json");
    }

    /// <summary>"true" for another customer's referral code.</summary>
    public string ReferralCode(JsonObject customer, string? code) =>
        (!string.IsNullOrWhiteSpace(code) && data["customers"]!.AsArray().Any(c => c != customer && string.Equals(Str(c!["profile"], "ReferralCode"), code.Trim(), StringComparison.OrdinalIgnoreCase))).ToString().ToLower();

    /// <summary>"true" for a promo code the lender runs (as the promo check takes it).</summary>
    public string PromoCode(JsonObject customer, string? code) => (Promo(customer, code) != null).ToString().ToLower();

    /// <summary>The application's military status check, made unconfirmed on the first call; the legal step saves the answer in it.</summary>
    public IResult ApplicantMilitaryCheck(JsonObject customer, int appId)
    {
        if (SignUp(customer, appId) is not { } application)
            return Refuse("No such application", 404);
        application["Military"] ??= new JsonObject { ["militaryCheckID"] = 90000 + appId, ["createdOn"] = DateTime.Now.ToString("s"), ["militaryStatus"] = 3, ["contractText"] = null };
        return Results.Text(application["Military"]!.ToJsonString(), "application/json");
    }

    #endregion

    #region underwriting and contract

    /// <summary>
    /// The products offered on the application's own data: none to an applicant filing for
    /// bankruptcy or on active duty (or a dependent), else each active product up to the pay
    /// received per payday (in steps of 50), where that reaches the product's minimum. An
    /// application offered nothing is denied and closed.
    /// </summary>
    public IResult Underwrite(JsonObject customer, int appId)
    {
        if (SignUp(customer, appId) is not { } application)
            return Refuse("No such application", 404);
        var pay = Math.Floor(Num(application, "NetIncome") / 50) * 50;
        var covered = (int)Num(application["Military"], "militaryStatus") is 1 or 2;
        var offers = new JsonObject();
        if (Str(application, "FilingBankruptcy") != "true" && !covered)
            foreach (var product in List(data, "products").Where(p => Str(p, "IsActive") != "false" && Math.Min(pay, Num(p, "MaxAmount")) >= Num(p, "MinAmount")))
                offers[Str(product, "LoanType")!] = new JsonObject
                {
                    ["LoanType"] = Str(product, "LoanType"), ["APR"] = Num(product, "APR"), ["ConfigID"] = Num(product, "ConfigID"),
                    ["MinEligible"] = Num(product, "MinAmount"), ["MaxEligible"] = Math.Min(pay, Num(product, "MaxAmount"))
                };
        application["offers"] = offers.DeepClone();
        if (offers.Count == 0)
        {
            application["Status"] = "Denied";
            application["AppCompletedOn"] = DateTime.Now.ToString("s");
            application["Step"] = 12;
        }
        return Results.Text(offers.ToJsonString(), "application/json");
    }

    JsonNode? Offer(JsonObject application) =>
        (application["offers"] as JsonObject)?.Select(o => o.Value).FirstOrDefault(o => Num(o, "ConfigID") == Num(application, "ConfigID"));

    /// <summary>The loan agreement and the payment authorization for the product and amount chosen.</summary>
    public IResult Contract(JsonObject customer, int appId)
    {
        if (SignUp(customer, appId) is not { } application || Offer(application) is not { } offer)
            return Refuse("No loan chosen on this application", 404);
        var name = $"{Str(application, "FirstName")} {Str(application, "LastName")}";
        JsonObject Section(int id, string title, string text) => new()
        {
            ["sectionID"] = id, ["title"] = title, ["contract"] = $"<h3>{title}</h3><p>{text}</p>", ["isOptional"] = false, ["signOrder"] = id, ["isChecked"] = false, ["options"] = new JsonArray()
        };
        return Results.Text(new JsonObject
        {
            ["Sections"] = new JsonArray(
                Section(1, "Loan Agreement", $"{name} borrows ${Num(application, "Amount")} ({Str(offer, "LoanType")}, APR {Num(offer, "APR")}%) from the lender."),
                Section(2, "ACH Authorization", $"{name} authorizes the lender to debit account {Str(application, "AccountNumber")} at routing number {Str(application, "RoutingNumber")}.")),
            ["isSigned"] = false
        }.ToJsonString(), "application/json");
    }

    /// <summary>
    /// The contract signed with the applicant's name, every section agreed and an amount the
    /// offer allows: the application is complete and waits for the bank verification.
    /// </summary>
    public IResult SignContract(JsonObject customer, int appId, JsonObject signed)
    {
        if (SignUp(customer, appId) is not { } application || Offer(application) is not { } offer)
            return Refuse("No loan chosen on this application", 404);
        if (!string.Equals(Str(signed, "signature")?.Trim(), $"{Str(application, "FirstName")} {Str(application, "LastName")}", StringComparison.OrdinalIgnoreCase))
            return Refuse("The signature does not match the applicant's name", 400);
        if (List(signed, "contract").Count == 0 || List(signed, "contract").Any(s => Str(s, "isChecked") != "true" && Str(s, "isOptional") != "true"))
            return Refuse("Every section of the contract must be agreed", 400);
        var amount = Num(signed, "amount");
        if (amount < Num(offer, "MinEligible") || amount > Num(offer, "MaxEligible"))
            return Refuse("The amount is not within the offer", 400);
        var due = Date(application["PayCycle"], "nextPaydate") is var d && d > DateTime.Today ? d : DateTime.Today.AddDays(14);
        application["Status"] = "Pending";
        application["AppCompletedOn"] = DateTime.Now.ToString("s");
        application["Step"] = 11;
        return Results.Text(new JsonObject
        {
            ["AppCompletedOn"] = Str(application, "AppCompletedOn"), ["FirstDueDate"] = due.ToString("s"),
            ["FirstPayment"] = Math.Round(amount * (1 + Num(offer, "APR") / 100 * (decimal)(due - DateTime.Today).TotalDays / 365), 2),
            ["FundDay"] = DateTime.Today.AddDays(1).ToString("s"), ["FundingNum"] = $"F{appId}", ["LoanType"] = Str(offer, "LoanType"),
            ["Status"] = "Pending", ["Ibv"] = Str(application, "IbvCompleted") == "true" ? null : "Required"
        }.ToJsonString(), "application/json");
    }

    #endregion
}
