// Stand-in for the lender's back end: the customer's cards on file and the military status check
// (the lending law's certificate the contracts name).
using System.Text.Json.Nodes;

namespace LenderApi;

public partial class Lender
{
    #region cards

    /// <summary>A card number passes the Luhn check and is not on the data file's list of declined cards.</summary>
    bool Accepted(string? number) =>
        number != null && number.Length is >= 13 and <= 19 && number.All(char.IsDigit) && !List(data, "declinedCards").Any(n => n?.ToString() == number)
        && number.Reverse().Select((c, i) => i % 2 == 1 ? ((c - '0') * 2 is var d && d > 9 ? d - 9 : d) : c - '0').Sum() % 10 == 0;

    static string Digits(string? text) => new((text ?? "").Where(char.IsDigit).ToArray());

    /// <summary>
    /// A card without a CardID is added to the customer's cards once its number is accepted
    /// ("Successful"; the app marks every card it adds as deleted, and an added card is on file;
    /// a number already on file is not added again; one sent with AutoSave false is only checked,
    /// not kept);
    /// one with a CardID is that card edited (expiration, names, deleted) ("OK").
    /// </summary>
    public IResult SaveCard(JsonObject customer, JsonObject card)
    {
        var cards = customer["cards"] as JsonArray ?? (JsonArray)(customer["cards"] = new JsonArray());
        var id = (int)Num(card, "CardID");
        if (id > 0)
        {
            if (cards.FirstOrDefault(c => (int)Num(c, "CardID") == id) is not JsonObject saved)
                return Refuse("Invalid card", 404);
            foreach (var name in new[] { "Exp", "Expiration", "FirstName", "LastName", "Address", "IsDeleted" })
                if (card[name] != null)
                    saved[name] = card[name]!.DeepClone();
            // The profile edits the expiration date; the MMYY the payment pages show follows it.
            if (Date(card, "Expiration") is var expires && expires > DateTime.MinValue)
                saved["Exp"] = expires.ToString("MMyy");
            return Results.Text("OK");
        }
        var number = Digits(Str(card, "Number"));
        if (!Accepted(number))
            return Refuse("Invalid card number or card declined", 400);
        if (Str(card, "AutoSave") == "false" || cards.Any(c => Str(c, "Number") == number && Str(c, "IsDeleted") != "true"))
            return Results.Text("Successful");
        var added = (JsonObject)card.DeepClone();
        added["Number"] = number;
        added["CardID"] = cards.Select(c => (int)Num(c, "CardID")).DefaultIfEmpty(0).Max() + 1;
        // Two nodes: one JSON value cannot have two parents.
        added["IsNew"] = false;
        added["IsDeleted"] = false;
        // The payment pages show the MMYY of the expiration date the app sends.
        if (Date(card, "Expiration") is var expiration && expiration > DateTime.MinValue)
            added["Exp"] = expiration.ToString("MMyy");
        cards.Add(added);
        return Results.Text("Successful");
    }

    /// <summary>
    /// The card a payment names is charged: a saved card by its CardID, else the number sent.
    /// Null when accepted, else the decline the app shows.
    /// </summary>
    public JsonObject? Charge(JsonObject customer, JsonNode? card)
    {
        var id = (int)Num(card, "CardID");
        var saved = id > 0 ? List(customer, "cards").FirstOrDefault(c => (int)Num(c, "CardID") == id && Str(c, "IsDeleted") != "true") : null;
        var number = Digits(Str(saved ?? card, "Number"));
        return Accepted(number) ? null : new JsonObject { ["message"] = "Your card was declined, try another card" };
    }

    #endregion

    #region military check

    /// <summary>The customer's military status certificate, made on the first check and kept.</summary>
    public JsonNode MilitaryCheck(JsonObject customer)
    {
        if (customer["military"] is not JsonObject check)
        {
            var name = $"{Str(customer["profile"], "FirstName")} {Str(customer["profile"], "LastName")}".Trim();
            customer["military"] = check = new JsonObject
            {
                ["status"] = 0,
                ["certificateID"] = 90000 + PowerId(customer),
                ["createdOn"] = DateTime.Now.ToString("s"),
                ["contractText"] = $"<p>I, {name}, certify that I am not a regular or reserve member of the armed forces on active duty, nor a dependent of one.</p>"
            };
        }
        return check.DeepClone();
    }

    #endregion
}
