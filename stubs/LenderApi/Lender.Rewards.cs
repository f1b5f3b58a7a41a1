// Stand-in for the lender's back end: rewards (points earned and redeemed), promo codes and a
// returning customer's new loan (contract built from the loan configuration asked, signed
// contract -> a new application in review).
using System.Text.Json.Nodes;

namespace LenderApi;

public partial class Lender
{
    #region rewards

    /// <summary>The customer's points (the profile's RewardPoints) and every award and redemption.</summary>
    public IResult Rewards(JsonObject customer, int powerId) =>
        powerId != PowerId(customer) ? Refuse("Not your rewards", 403) : Results.Text(new JsonObject
        {
            ["PowerID"] = powerId,
            ["CurrentPoints"] = Num(customer["profile"], "RewardPoints"),
            ["History"] = List(customer, "rewards").DeepClone()
        }.ToJsonString(), "application/json");

    /// <summary>
    /// Awards the points data.json's rewardPoints gives for the kind asked; an award for no loan
    /// (e.g. the mobile app) is given once.
    /// </summary>
    public IResult AddReward(JsonObject customer, JsonObject reward)
    {
        var pointsId = (int)Num(reward, "PointsID");
        var kind = List(data, "rewardPoints").FirstOrDefault(p => (int)Num(p, "PointsID") == pointsId);
        if (kind == null || (int)Num(reward, "PowerID") != PowerId(customer))
            return Refuse("Unknown reward", 400);
        if (reward["LoanID"] == null && List(customer, "rewards").Any(r => (int)Num(r, "PointsID") == pointsId && r!["LoanID"] == null))
            return Refuse("Reward already given", 409);
        Earn(customer, pointsId, (int)Num(kind, "Points"), Str(kind, "Notes"), reward["LoanID"]?.DeepClone());
        return Results.Ok();
    }

    void Earn(JsonObject customer, int pointsId, int points, string? notes, JsonNode? loanId)
    {
        customer["profile"]!["RewardPoints"] = Num(customer["profile"], "RewardPoints") + points;
        customer["rewards"] ??= new JsonArray();
        customer["rewards"]!.AsArray().Add(new JsonObject
        {
            ["LoanID"] = loanId, ["PointsID"] = pointsId, ["Points"] = points, ["CreatedOn"] = DateTime.Now.ToString("s"), ["Notes"] = notes
        });
    }

    #endregion

    #region promo codes

    /// <summary>
    /// A promo code of data.json's promoCodes not past its ExpiresOn; one that costs points (a
    /// rewards tier) only while the customer has them. Null when refused.
    /// </summary>
    JsonNode? Promo(JsonObject customer, string? code)
    {
        var promo = List(data, "promoCodes").FirstOrDefault(p => string.Equals(Str(p, "Code"), code?.Trim(), StringComparison.OrdinalIgnoreCase));
        return promo == null || (promo["ExpiresOn"] != null && Date(promo, "ExpiresOn") < DateTime.Today)
            || Num(promo, "Points") > Num(customer["profile"], "RewardPoints") ? null : promo;
    }

    /// <summary>The discount the code gives, or "null" (as the app reads a refusal).</summary>
    public IResult PromoCheck(JsonObject customer, string? code) => Results.Text(Promo(customer, code) is { } promo ? new JsonObject
    {
        ["type"] = Str(promo, "Type"), ["discountID"] = Num(promo, "DiscountID"), ["code"] = Str(promo, "Code"), ["rate"] = Num(promo, "Rate"), ["amount"] = Num(promo, "Amount")
    }.ToJsonString() : "null", "application/json");

    #endregion

    #region new loan

    /// <summary>The product of the loan configuration asked (data.json's loanConfigs) when the customer may take it, with the most they may borrow.</summary>
    (JsonNode Product, decimal Max)? Offer(JsonObject customer, int loanConfigId)
    {
        var type = Str(List(data, "loanConfigs").FirstOrDefault(c => (int)Num(c, "LoanConfigID") == loanConfigId), "LoanType");
        var eligibility = Eligibilities(customer).FirstOrDefault(e => Str(e!["loanProduct"], "LoanType") == type);
        return eligibility?["isEligible"]?.GetValue<bool>() != true ? null : (eligibility["loanProduct"]!, Num(eligibility, "maxAmount"));
    }

    /// <summary>
    /// The loan's contract for the amount asked: the agreement (amount, APR, finance charge over
    /// the product's shortest term) and the payment authorization, each a section to tick.
    /// </summary>
    public IResult NewLoanContract(JsonObject customer, JsonObject asked)
    {
        var amount = Num(asked, "amount");
        if (Offer(customer, (int)Num(asked, "loanConfigID")) is not (var product, var max) || amount < Num(product, "MinAmount") || amount > max)
            return Refuse("No loan of this amount is offered", 400);
        var type = Str(product, "LoanType");
        var charge = Math.Round(amount * Num(product, "APR") / 100 * Num(product, "MinLength") / 365, 2);
        var name = $"{Str(customer["profile"], "FirstName")} {Str(customer["profile"], "LastName")}";
        JsonNode Section(int id, string title, string html) => new JsonObject
        {
            ["sectionID"] = id, ["title"] = title, ["loanType"] = type, ["powerID"] = PowerId(customer), ["signOrder"] = id, ["constructOrder"] = id,
            ["isChecked"] = false, ["isOptional"] = false, ["options"] = new JsonArray(), ["contract"] = $"<html><body><h2>{title}</h2>{html}</body></html>"
        };
        return Results.Text(new JsonObject
        {
            ["Sections"] = new JsonArray(
                Section(1, $"{(type == "InterestBearing" ? "Installment" : type)} Loan Agreement", $"<p>Borrower: {name}</p><p>Amount financed: {Money(amount)}</p><p>APR: {Num(product, "APR")}%</p>" +
                    $"<p>Finance charge: {Money(charge)}</p><p>Total of payments: {Money(amount + charge)}</p><p>Term: {Num(product, "MinLength")} days</p>"),
                Section(2, "Payment Authorization", $"<p>{name} authorizes the lender to debit the account or card on file for {Money(amount + charge)}.</p>")),
            ["isSigned"] = false
        }.ToJsonString(), "application/json");
    }

    /// <summary>
    /// A signed contract (every section ticked, signed with the customer's name) for a loan the
    /// customer may take becomes an application in review (not "Pending", which asks for a
    /// signature on the dashboard); a rewards promo code spends its points.
    /// </summary>
    public IResult Apply(JsonObject customer, JsonObject signed)
    {
        var amount = Num(signed, "amount");
        var contract = signed["Contract"];
        var code = Str(contract?["discount"], "Code");
        var profile = customer["profile"];
        if (contract?["isSigned"]?.GetValue<bool>() != true || List(contract, "sections").Any(s => s?["isChecked"]?.GetValue<bool>() != true)
            || !string.Equals(Str(signed, "Signature"), $"{Str(profile, "FirstName")} {Str(profile, "LastName")}", StringComparison.OrdinalIgnoreCase))
            return Refuse("The contract is not signed", 400);
        if (Offer(customer, (int)Num(signed, "loanConfigID")) is not (var product, var max) || amount < Num(product, "MinAmount") || amount > max)
            return Refuse("No loan of this amount is offered", 400);
        var type = Str(product, "LoanType");
        if (List(customer, "applications").Any(a => Str(a, "LoanType") == type && Str(a, "Status") is not ("Cancelled" or "Funded")))
            return Refuse("An application for this loan is already pending", 400);
        var promo = code == null ? null : Promo(customer, code);
        if (code != null && promo == null)
            return Refuse("Invalid promo code " + code, 400);
        if (Num(promo, "Points") > 0)
            Earn(customer, (int)Num(promo, "DiscountID"), -(int)Num(promo, "Points"), "Redeemed " + Str(promo, "Code"), null);
        customer["applications"] ??= new JsonArray();
        customer["applications"]!.AsArray().Add(new JsonObject
        {
            ["AppID"] = data["customers"]!.AsArray().SelectMany(c => List(c, "applications")).Select(a => (int)Num(a, "AppID")).DefaultIfEmpty(7000).Max() + 1,
            ["Amount"] = amount, ["ApplicationType"] = "New", ["LoanType"] = type, ["Status"] = "In Review", ["PromoCode"] = Str(promo, "Code")
        });
        return Results.Text("OK");
    }

    #endregion
}
