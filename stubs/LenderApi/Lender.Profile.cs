// Stand-in for the lender's back end: the customer's own edits to the profile (address, phones,
// driver's licence number, employment) and the customer satisfaction survey sent to the customer.
using System.Text.Json.Nodes;

namespace LenderApi;

public partial class Lender
{
    #region profile

    static bool Missing(JsonNode? o, params string[] names) => names.Any(name => string.IsNullOrWhiteSpace(Str(o, name)));

    JsonObject ProfileOf(JsonObject customer) => customer["profile"] as JsonObject ?? (JsonObject)(customer["profile"] = new JsonObject());

    /// <summary>The home address (or the mailing one); every part is required.</summary>
    public IResult EditAddress(JsonObject customer, JsonObject address, bool mailing)
    {
        if (Missing(address, "street", "city", "state", "zip"))
            return Refuse("Street, city, state and zip are required", 400);
        ProfileOf(customer)[mailing ? "MailingAddress" : "Address"] = new JsonObject
        {
            ["street"] = Str(address, "street"), ["city"] = Str(address, "city"), ["state"] = Str(address, "state"), ["zip"] = Str(address, "zip")
        };
        return Results.Ok();
    }

    /// <summary>The cell phone (ten digits, where the codes are then sent) and the home phone (ten digits or none).</summary>
    public IResult EditPhones(JsonObject customer, JsonObject phones)
    {
        string Phone(string name) => new((Str(phones, name) ?? "").Where(char.IsDigit).ToArray());
        var cell = Phone("CellPhone");
        var home = Phone("HomePhone");
        if (cell.Length != 10 || home.Length is not (0 or 10))
            return Refuse("Phone numbers have ten digits", 400);
        ProfileOf(customer)["CellPhone"] = cell;
        customer["phone"] = cell;
        ProfileOf(customer)["HomePhone"] = home.Length > 0 ? home : null;
        return Results.Ok();
    }

    public IResult EditLicence(JsonObject customer, JsonObject licence)
    {
        if (Missing(licence, "DlNumber"))
            return Refuse("A driver's licence number is required", 400);
        ProfileOf(customer)["DLNumber"] = Str(licence, "DlNumber")!.Trim();
        return Results.Ok();
    }

    /// <summary>The employer (required), occupation, work phone, extension, supervisor and start date.</summary>
    public IResult EditEmployment(JsonObject customer, JsonObject employment)
    {
        if (Missing(employment, "employer"))
            return Refuse("The employer is required", 400);
        var saved = ProfileOf(customer)["Employment"] as JsonObject ?? (JsonObject)(ProfileOf(customer)["Employment"] = new JsonObject());
        foreach (var name in new[] { "employer", "occupation", "workPhone", "phoneExt", "supervisor", "employedSince" })
            saved[name] = employment[name]?.DeepClone();
        return Results.Ok();
    }

    #endregion

    #region survey

    /// <summary>The survey sent to the customer (its id, the answers and comment so far) with the data file's questions.</summary>
    public IResult Survey(JsonObject customer)
    {
        if (customer["survey"]?.DeepClone() is not JsonObject survey)
            return Refuse("No survey for this customer", 404);
        survey["questions"] = List(data, "surveyQuestions").DeepClone();
        return Results.Text(survey.ToJsonString(), "application/json");
    }

    JsonObject? SurveyOf(JsonObject customer, int id) =>
        customer["survey"] is JsonObject survey && (int)Num(survey, "customerSurveyID") == id ? survey : null;

    /// <summary>A rating within the question's range, kept by question id (a later answer replaces it).</summary>
    public IResult AnswerSurvey(JsonObject customer, int id, JsonObject answer)
    {
        if (SurveyOf(customer, id) is not { } survey)
            return Refuse("No such survey", 404);
        var question = List(data, "surveyQuestions").FirstOrDefault(q => Num(q, "questionID") == Num(answer, "questionID"));
        var rating = Num(answer, "rating");
        if (question == null || rating < Num(question, "min") || rating > Num(question, "max"))
            return Refuse("Not a question of this survey or a rating outside its range", 400);
        var answers = survey["answers"] as JsonObject ?? (JsonObject)(survey["answers"] = new JsonObject());
        answers[Str(question, "questionID")!] = rating;
        return Results.Ok();
    }

    /// <summary>The closing comment completes the survey.</summary>
    public IResult CommentSurvey(JsonObject customer, int id, JsonObject comment)
    {
        if (SurveyOf(customer, id) is not { } survey)
            return Refuse("No such survey", 404);
        if (Missing(comment, "comment"))
            return Refuse("A comment is required", 400);
        survey["comment"] = Str(comment, "comment");
        survey["completedOn"] = DateTime.Now.ToString("s");
        return Results.Ok();
    }

    #endregion
}
