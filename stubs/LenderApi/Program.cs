// Stand-in for the lender's back end (the web API at the addresses in the app's Services/Constants.cs):
// serves the paths RestService calls, on the address given with --urls (e.g. http://127.0.0.1:5080),
// with its state loaded from the data file given with --data (default: data.json beside it).
using System.Text.Json.Nodes;
using LenderApi;

// Runs an in-memory lender back end as an ASP.NET Core minimal-API host: one Lender is loaded from
// the file named by the "data" setting (default data.json beside the binary), and each route is
// mapped to one of its methods. Every handler reaches the Lender through Open, which holds a lock
// on that single instance, so replies are computed one at a time. Signed first looks up the
// caller's session and answers 401 "Not signed in" without one. Request bodies are awaited before
// the lock is taken, since C# allows no await inside a lock. Read maps a signed-in GET to a JSON
// reply.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var app = builder.Build();
var lender = Lender.Load(app.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("Lender back end listening on " + string.Join(", ", app.Urls)));

const string Auth = "/api/authentication/v1/users", V1 = "/api/v1", LM = "/api/loan-management/v1", TM = "/api/accounting/v1/transactions";

// One request at a time works on the state; signed-in calls need a session this back end issued.
IResult Open(Func<IResult> reply)
{
    lock (lender) return reply();
}

IResult Signed(HttpRequest request, Func<JsonObject, IResult> reply) =>
    Open(() => lender.Session(request) is { } customer ? reply(customer) : Results.Text("Not signed in", statusCode: 401));

IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");

void Read(string path, Func<JsonObject, JsonNode> reply) => app.MapGet(path, (HttpRequest r) => Signed(r, c => Json(reply(c))));

app.MapPost(Auth + "/mfa/token", async (HttpRequest r) => { var b = await Lender.Body(r); return Open(() => lender.RequestCode(Lender.Str(b, "email"))); });
app.MapPost(Auth + "/mfa/validate", async (HttpRequest r) => { var b = await Lender.Body(r); return Open(() => lender.ValidateCode(Lender.Str(b, "token"), Lender.Str(b, "code"))); });
app.MapPost(Auth + "/login", async (HttpRequest r) => { var b = await Lender.Body(r); return Open(() => lender.LogIn(Lender.Str(b, "email"), Lender.Str(b, "password"), Lender.Str(b, "token"))); });
Read(Auth + "/roles", c => new JsonArray(Lender.Str(c, "role")));
Read(Auth + "/me", c => new JsonObject { ["passwordExpiresOn"] = Lender.Str(c, "passwordExpiresOn") });
app.MapPost(Auth + "/password", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.ChangePassword(c, Lender.Str(b, "NewPassword"))); });

app.MapGet(V1 + "/apply", (HttpRequest r) => Signed(r, c => c["application"] is { } a ? Json(a) : Results.NotFound()));
Read(V1 + "/customer", lender.Profile);
Read(V1 + "/customer/eligibilities", lender.Eligibilities);
Read(V1 + "/loans", c => lender.Loans(c, "Open", "Paid"));
Read(V1 + "/loans/scheduled", lender.Scheduled);
Read(V1 + "/collections", c => lender.Loans(c, "Collections"));
Read(V1 + "/payment-plans", c => lender.Loans(c, "PaymentPlan"));
Read(V1 + "/applications/pending", lender.PendingApplications);
Read(V1 + "/pending-changes", lender.PendingChanges);
app.MapPost(V1 + "/proposals", async (HttpRequest r) =>
{
    var asked = JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync()) as JsonArray ?? new JsonArray();
    return Signed(r, c => Json(lender.Proposals(c, asked)));
});
Read(V1 + "/notifications", lender.Notifications);
app.MapPut(V1 + "/notifications", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => { lender.SaveNotifications(c, b); return Results.Ok(); }); });
app.MapPut(V1 + "/notifications/device", async (HttpRequest r) => { var b = await Lender.Body(r); return Open(() => lender.SaveDeviceNotifications(b)); });

Read(LM + "/loans", lender.LineOfCreditLoans);
app.MapGet(LM + "/statements", (HttpRequest r, int? loanId) => Signed(r, c => Json(lender.Statements(c, loanId))));
app.MapGet(TM + "/ach", (HttpRequest r, int? loanId) => Signed(r, c => Json(lender.AchHistory(c, loanId))));

// Cards, military check and card payments, which several jobs call
app.MapPost(V1 + "/customer/cards", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.SaveCard(c, b)); });
Read(V1 + "/customer/military-check", lender.MilitaryCheck);
app.MapPost(V1 + "/loans/{loanType}/{loanId:int}/payments", async (HttpRequest r, int loanId) => { var b = await Lender.Body(r); return Signed(r, c => lender.Pay(c, loanId, b)); });

// Sign-up wizard
app.MapPost(V1 + "/mfa/send", async (HttpContext x) => { var b = await Lender.Body(x.Request); return Open(() => lender.SendSignUpCode(x, b)); });
app.MapPost(V1 + "/mfa/validate", async (HttpRequest r) => { var b = await Lender.Body(r); return Open(() => lender.ValidateSignUpCode(r, Lender.Str(b, "code"))); });
app.MapPost(V1 + "/apply", async (HttpRequest r) => { var b = await Lender.Body(r); return Open(() => lender.CreateAccount(r, b)); });
app.MapPost(V1 + "/mfa/auto-verify", async (HttpContext x) => { var b = await Lender.Body(x.Request); return Open(() => lender.AutoVerify(x, Lender.Str(b, "password"))); });
app.MapPut(V1 + "/apply/{appId:int}", async (HttpRequest r, int appId) => { var b = await Lender.Body(r); return Signed(r, c => lender.SaveApplication(c, appId, b)); });
app.MapGet(V1 + "/banks/routing/{number}", (HttpRequest r, string number) => Signed(r, c => Json(lender.RoutingNumber(number))));
app.MapGet(V1 + "/apply/{appId:int}/cards", (HttpRequest r, int appId) => Signed(r, c => lender.ApplicantCards(c, appId)));
app.MapPost(V1 + "/apply/{appId:int}/cards", async (HttpRequest r, int appId) => { var b = await Lender.Body(r); return Signed(r, c => lender.AddApplicantCard(c, appId, b)); });
app.MapPost(V1 + "/referral-codes", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => Results.Text(lender.ReferralCode(c, Lender.Str(b, "code")))); });
app.MapPost(V1 + "/promo-codes", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => Results.Text(lender.PromoCode(c, Lender.Str(b, "code")))); });
app.MapPost(V1 + "/apply/{appId:int}/military", (HttpRequest r, int appId) => Signed(r, c => lender.ApplicantMilitaryCheck(c, appId)));
app.MapGet(V1 + "/apply/{appId:int}/underwriting", (HttpRequest r, int appId) => Signed(r, c => lender.Underwrite(c, appId)));
app.MapGet(V1 + "/apply/{appId:int}/contract", (HttpRequest r, int appId) => Signed(r, c => lender.Contract(c, appId)));
app.MapPost(V1 + "/apply/{appId:int}/contract", async (HttpRequest r, int appId) => { var b = await Lender.Body(r); return Signed(r, c => lender.SignContract(c, appId, b)); });

// Payday loans: payments, scheduled payments, extensions
app.MapPost(V1 + "/loans/scheduled/cancel", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.CancelScheduled(c, b)); });
app.MapPost(V1 + "/loans/{loanId:int}/rollover", async (HttpRequest r, int loanId) => { var b = await Lender.Body(r); return Signed(r, c => lender.Rollover(c, loanId, b)); });
app.MapPost(V1 + "/loans/{loanId:int}/extensions/contract", async (HttpRequest r, int loanId) => { var b = await Lender.Body(r); return Signed(r, c => lender.ExtensionContract(c, loanId, b)); });
app.MapPost(V1 + "/loans/{loanId:int}/extensions", async (HttpRequest r, int loanId) => { var b = await Lender.Body(r); return Signed(r, c => lender.Extend(c, loanId, b)); });

// Installment loans, collections and payment plans
app.MapGet(V1 + "/loans/{loanType}/{loanId:int}/options", (HttpRequest r, int loanId) => Signed(r, c => Json(lender.LoanOptions(c, loanId))));
app.MapPost(V1 + "/loans/{loanId:int}/due-date", async (HttpRequest r, int loanId, DateTime originalDate) => { var b = await Lender.Body(r); return Signed(r, c => lender.ChangeDueDate(c, loanId, originalDate, b)); });
app.MapGet(V1 + "/loans/{loanId:int}/installments", (HttpRequest r, int loanId) => Signed(r, c => Json(lender.Installments(c, loanId))));
app.MapPost(V1 + "/collections/{loanType}/{loanId:int}/payments", async (HttpRequest r, int loanId) => { var b = await Lender.Body(r); return Signed(r, c => lender.Pay(c, loanId, b)); });
app.MapPost(V1 + "/proposals/email", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.EmailProposal(c, b)); });
app.MapPost(V1 + "/payment-plans/contracts", async (HttpRequest r) =>
{
    var plans = JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync()) as JsonArray ?? new JsonArray();
    return Signed(r, c => lender.PlanContract(c, plans) is { } contract ? Json(contract) : Results.BadRequest());
});
app.MapPost(V1 + "/payment-plans", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.SignPlan(c, b)); });
app.MapGet(V1 + "/payment-plans/{loanType}/{loanId:int}/installments", (HttpRequest r, int loanId) => Signed(r, c => Json(lender.PlanInstallments(c, loanId))));
app.MapPost(V1 + "/payment-plans/{loanType}/{loanId:int}/payments", async (HttpRequest r, int loanId) => { var b = await Lender.Body(r); return Signed(r, c => lender.PayPlan(c, loanId, b)); });

// Contracts and documents
app.MapGet(V1 + "/queues/{loanType}/{appId:int}", (HttpRequest r, int appId) => Signed(r, c => lender.Queue(c, appId)));
app.MapPost(V1 + "/queues/contracts", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.QueueContracts(c, b)); });
app.MapPost(V1 + "/queues/{appId:int}/sign", async (HttpRequest r, int appId) => { var b = await Lender.Body(r); return Signed(r, c => lender.SignApplication(c, appId, b)); });
app.MapPost(V1 + "/transactions/{appId:int}/sign", async (HttpRequest r, int appId) => { var b = await Lender.Body(r); return Signed(r, c => lender.SignApplication(c, appId, b)); });
app.MapPost(V1 + "/applications/{appId:int}/cancel", async (HttpRequest r, int appId) => { var b = await Lender.Body(r); return Signed(r, c => lender.CancelApplication(c, appId, Lender.Str(b, "note"))); });
app.MapGet(V1 + "/payment-plans/{loanType}/{appId:int}/contracts", (HttpRequest r, int appId) => Signed(r, c => lender.PlanApplicationContract(c, appId)));
app.MapPost(V1 + "/payment-plans/{loanType}/{appId:int}/contracts", async (HttpRequest r, int appId) => { var b = await Lender.Body(r); return Signed(r, c => lender.SignPlanApplication(c, appId, b)); });
Read(V1 + "/addendums", lender.Addendums);
app.MapPost(V1 + "/pending-changes/contracts", async (HttpRequest r) =>
{
    var asked = JsonNode.Parse(await new StreamReader(r.Body).ReadToEndAsync()) as JsonArray ?? new JsonArray();
    return Signed(r, c => lender.AddendumContracts(c, asked));
});
app.MapPost(V1 + "/addendums", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.SignAddendums(c, b)); });
app.MapGet(V1 + "/loans/{loanId:int}/skip-payment", (HttpRequest r, int loanId) => Signed(r, c => lender.SkipContract(c, loanId)));
app.MapPost(V1 + "/loans/{loanId:int}/skip-payment", async (HttpRequest r, int loanId) => { var b = await Lender.Body(r); return Signed(r, c => lender.SignSkip(c, loanId, b)); });
app.MapGet(V1 + "/documents/{type}/{id:int}", (HttpRequest r, string type, int id) => Signed(r, c => lender.Document(c, type, id)));

// Line of credit
app.MapPost(TM + "/card", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => Json(lender.CardDraw(c, b))); });
app.MapPost("/api/accounting/v1/scheduled/ach", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.ScheduleAch(c, b)); });
app.MapGet(LM + "/statements/{id}/billing", (HttpRequest r, string id) => Signed(r, c => lender.BillingStatement(c, id)));
app.MapPost(LM + "/loans/{loanId:int}/close", async (HttpRequest r, int loanId) => { var b = await Lender.Body(r); return Signed(r, c => lender.CloseLineOfCredit(c, loanId, Lender.Str(b, "notes"))); });

// Profile and survey
app.MapPut(V1 + "/customer/address", async (HttpRequest r, bool mailing) => { var b = await Lender.Body(r); return Signed(r, c => lender.EditAddress(c, b, mailing)); });
app.MapPut(V1 + "/customer/phones", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.EditPhones(c, b)); });
app.MapPut(V1 + "/customer/dl", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.EditLicence(c, b)); });
app.MapPut(V1 + "/customer/employment", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.EditEmployment(c, b)); });
app.MapGet(V1 + "/surveys", (HttpRequest r) => Signed(r, lender.Survey));
app.MapPut(V1 + "/surveys/{id}/questions", async (HttpRequest r, int id) => { var b = await Lender.Body(r); return Signed(r, c => lender.AnswerSurvey(c, id, b)); });
app.MapPut(V1 + "/surveys/{id}/comments", async (HttpRequest r, int id) => { var b = await Lender.Body(r); return Signed(r, c => lender.CommentSurvey(c, id, b)); });

// Rewards, referrals and new loans
app.MapGet(V1 + "/rewards/{powerId:int}", (HttpRequest r, int powerId) => Signed(r, c => lender.Rewards(c, powerId)));
app.MapPost(V1 + "/rewards", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.AddReward(c, b)); });
app.MapPost(V1 + "/promo-codes/check", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.PromoCheck(c, Lender.Str(b, "code"))); });
app.MapPost(V1 + "/applications/contracts", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.RolloverContract(c, b) ?? lender.NewLoanContract(c, b)); });
app.MapPost(V1 + "/applications", async (HttpRequest r) => { var b = await Lender.Body(r); return Signed(r, c => lender.Apply(c, b)); });

app.Run();
