/*
 * Each public method joins a Constants base and a path, then hands the address to one of three
 * readers that share SendAsync: Json deserializes a success reply into the typed result, Text
 * returns the reply's text or its status phrase, and Done reports only whether the status was a
 * success. SendAsync rewrites the host through Address and picks the session header on every call,
 * so a key or token stored between calls takes effect on the next request. The log-in calls depend
 * on order: GetMFATokenAsync stores the token and e-mail that GetMFACodeValidateAsync and
 * MFALoginAsync send later, and because those fields belong to the instance, all three must go
 * through the same RestService.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.Models.LOC;
using GARVIRIO.Models.LOC.Adjustment;
using GARVIRIO.Models.LOC.Common;
using GARVIRIO.Models.LOC.Contracts;
using GARVIRIO.Models.LOC.Inputs;
using GARVIRIO.Models.LOC.Loans;
using GARVIRIO.Models.LOC.PendingChanges;
using GARVIRIO.Models.LOC.Statements;
using GARVIRIO.Models.LOC.Transactions;
using GARVIRIO.Models.Rewards;
using GARVIRIO.Models.User;
using Newtonsoft.Json;

namespace GARVIRIO.Services
{
    /// <summary>
    /// The app's back end over HTTP: every member is one request to the addresses in Constants,
    /// with JSON bodies and results. The signed-in session travels as the web view renderer sends
    /// it: the customer key when one is stored, else the access token as a bearer token.
    /// String results are the reply's text, refusals included; a reply with no text other than a
    /// plain 200 gives its status phrase ("Created", "No Content"). Typed results are null when
    /// the back end refuses.
    /// </summary>
    public class RestService : IRestService
    {
        /// <summary>
        /// One HttpClient is shared by every instance and every request; session headers are set on
        /// each request, not on the client, so a new key or token never needs a new client.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        // The log-in's MFA token and e-mail, kept between "Send Code", "Validate Code" and "Log In".
        string mfaToken;
        /// <summary>
        /// Sent only by MFALoginAsync; until GetMFATokenAsync stores a reply it is null and
        /// serializes as a JSON null.
        /// </summary>
        string mfaEmail;

        /// <summary>
        /// No setup is needed: the client is static and the MFA fields start as null.
        /// </summary>
        public RestService()
        {
        }

        #region helpers

        /// <summary>
        /// GARVIRIO_API_URL, when set, stands for the lender's host in every address (the web pages
        /// the app opens on the lender's site too).
        /// </summary>
        internal static string Address(string url)
        {
            // Read on every call, so setting or clearing the variable changes the host of the very
            // next request.
            var host = Environment.GetEnvironmentVariable("GARVIRIO_API_URL");
            // Every occurrence of Constants.URL in the address is replaced, after trailing slashes
            // are trimmed from the variable; an address without Constants.URL passes through
            // unchanged.
            return string.IsNullOrEmpty(host) ? url : url.Replace(Constants.URL, host.TrimEnd('/'));
        }

        async Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, object body)
        {
            // Every request passes through Address here, so the host override applies whichever
            // reader called.
            var request = new HttpRequestMessage(method, Address(url));
            // The customer key wins over the access token; when both are empty, the request goes
            // out with no session header at all.
            if (!string.IsNullOrEmpty(Settings.Key))
                request.Headers.Add("X-Customer-Key", Settings.Key);
            else if (!string.IsNullOrEmpty(Utils.AccessToken))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Utils.AccessToken);
            // Calls without a body pass null and send no content; any other body is serialized
            // with Json.NET as UTF-8 JSON.
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // A refused status does not throw here, only a transport failure does; the caller
            // reads the response and disposes of it.
            return await client.SendAsync(request);
        }

        async Task<T> Json<T>(HttpMethod method, string url, object body = null)
        {
            // The using block disposes of the response and its content once the text has been
            // read.
            using (var response = await SendAsync(method, url, body))
            {
                var text = await response.Content.ReadAsStringAsync();
                // A refused status and an empty success body both give default(T): null for the
                // model and list types, false for bool. Malformed JSON in a success reply throws
                // from JsonConvert instead.
                return response.IsSuccessStatusCode && text.Length > 0 ? JsonConvert.DeserializeObject<T>(text) : default(T);
            }
        }

        async Task<string> Text(HttpMethod method, string url, object body = null)
        {
            using (var response = await SendAsync(method, url, body))
            {
                var text = await response.Content.ReadAsStringAsync();
                // Any body wins, refusals included; only an empty body on a status other than 200
                // falls back to the phrase. So a 200 with no body gives an empty string, while a
                // 204 gives "No Content".
                return text.Length > 0 || response.StatusCode == HttpStatusCode.OK ? text : response.ReasonPhrase;
            }
        }

        async Task<bool> Done(HttpMethod method, string url, object body = null)
        {
            // The body is never read; callers learn only whether the status was in the 2xx range.
            using (var response = await SendAsync(method, url, body))
                return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Short aliases, so each endpoint line reads as method, address, body.
        /// </summary>
        static readonly HttpMethod Get = HttpMethod.Get, Post = HttpMethod.Post, Put = HttpMethod.Put, Delete = HttpMethod.Delete;

        /// <summary>
        /// An optional loan filter: GetStatements(5) asks for "/statements?loanId=5", and
        /// GetStatements(null) asks for "/statements" with no query.
        /// </summary>
        static string Query(int? loanId) => loanId == null ? "" : "?loanId=" + loanId;

        #endregion

        #region new signup

        public Task<string> SendMFAAsync(SendMFA mfa) => Text(Post, Constants.URL_V1 + "/mfa/send", mfa);

        /// <summary>
        /// Unlike the log-in validate call, no token is sent with the code; only the session
        /// header, when there is one, goes with it.
        /// </summary>
        public Task<string> ValidateMFAAsync(string code) => Text(Post, Constants.URL_V1 + "/mfa/validate", new { code });

        /// <summary>
        /// Posts only the password as the body, with no code.
        /// </summary>
        public Task<string> AutoVerifyMFAAsync(string password) => Text(Post, Constants.URL_V1 + "/mfa/auto-verify", new { password });

        public Task<string> PostApply(ApplyModel apply) => Text(Post, Constants.URL_V1 + "/apply", apply);

        public Task<UserModel> ApplyGetAsync() => Json<UserModel>(Get, Constants.URL_V1 + "/apply");

        /// <summary>
        /// A PUT to the existing application's own address, with the whole user model as the body.
        /// </summary>
        public Task<string> NewCustomerPostApply(int appID, UserModel uModel) => Text(Put, Constants.URL_V1 + "/apply/" + appID, uModel);

        public async Task<bool> GetValidateRoutingNumber(string routingNo)
        {
            // The routing number is escaped into the path; a null number throws from
            // Uri.EscapeDataString before any request is sent.
            var result = await Json<RoutingNumberValidationModel>(Get, Constants.URL_V1 + "/banks/routing/" + Uri.EscapeDataString(routingNo));
            // A refused or empty reply and a reply marked not valid both give false, so callers
            // cannot tell a failed lookup from an invalid number.
            return result != null && result.valid;
        }

        /// <summary>
        /// A POST with no body; the application id in the path is all the back end receives.
        /// </summary>
        public Task<NewMilitaryCheck> PostNonMilitaryCheck(int appId) => Json<NewMilitaryCheck>(Post, Constants.URL_V1 + "/apply/" + appId + "/military");

        /// <summary>
        /// The reply is a JSON object keyed by string, each value read as a ProductEligibility; a
        /// refusal gives null, not an empty dictionary.
        /// </summary>
        public Task<Dictionary<string, ProductEligibility>> UnderwritingGetAsync(int appId) => Json<Dictionary<string, ProductEligibility>>(Get, Constants.URL_V1 + "/apply/" + appId + "/underwriting");

        public Task<List<CardDTO>> GetUserCardsAsync(int appId) => Json<List<CardDTO>>(Get, Constants.URL_V1 + "/apply/" + appId + "/cards");

        public Task<CardDTO> PostNewCard(int appID, CardDTO c) => Json<CardDTO>(Post, Constants.URL_V1 + "/apply/" + appID + "/cards", c);

        public Task<ContractsModel> NewUserGetContractAsync(int appId) => Json<ContractsModel>(Get, Constants.URL_V1 + "/apply/" + appId + "/contract");

        /// <summary>
        /// The application id in the path is read from the body itself, so nUserContract must not
        /// be null.
        /// </summary>
        public Task<NewCustStatementModel> PostNewUserSignedContract(NewUserContract nUserContract) => Json<NewCustStatementModel>(Post, Constants.URL_V1 + "/apply/" + nUserContract.appID + "/contract", nUserContract);

        public Task<SmsResponse> NewSmsPost(int appID, Sms s) => Json<SmsResponse>(Post, Constants.URL_V1 + "/apply/" + appID + "/sms", s);

        #endregion

        #region log in

        public async Task<string> GetMFATokenAsync(string email)
        {
            // Posts the e-mail to the auth base address, not the general one.
            var result = await Text(Post, Constants.URL_V1_Auth + "/mfa/token", new { email });
            // A reply starting with "Msg~" is a message and leaves the earlier token and e-mail in
            // place; any other reply, whatever its status, is stored as the token together with
            // this e-mail.
            if (!result.StartsWith("Msg~"))
            {
                mfaToken = result;
                mfaEmail = email;
            }
            // The caller gets the raw reply in both cases and decides what to show.
            return result;
        }

        /// <summary>
        /// Must follow GetMFATokenAsync on this same instance; it pairs the stored token with the
        /// code the user typed.
        /// </summary>
        public Task<string> GetMFACodeValidateAsync(string code) => Text(Post, Constants.URL_V1_Auth + "/mfa/validate", new { token = mfaToken, code });

        /// <summary>
        /// Sends the stored e-mail, not one passed in, so after a new token request for another
        /// address the log-in uses that newer address.
        /// </summary>
        public Task<string> MFALoginAsync(string password) => Text(Post, Constants.URL_V1_Auth + "/login", new { email = mfaEmail, password, token = mfaToken });

        public Task<List<string>> GetUserRolesAsync() => Json<List<string>>(Get, Constants.URL_V1_Auth + "/roles");

        public Task<Authentication> GetUserInfoAsync() => Json<Authentication>(Get, Constants.URL_V1_Auth + "/me");

        public Task<string> PostChangePassword(ChangePasswordModel p) => Text(Post, Constants.URL_V1_Auth + "/password", p);

        /// <summary>
        /// Json&lt;bool&gt; turns a refusal into false, the same answer as an unknown e-mail.
        /// </summary>
        public Task<bool> PostIsCustomerAsync(string email) => Json<bool>(Post, Constants.URL_V1 + "/customers/exists", new { email = email });

        #endregion

        #region customer

        public Task<Customer> GetCustomerInfoModelAsync() => Json<Customer>(Get, Constants.URL_V1 + "/customer");

        public Task<List<Eligibility>> GetCustomerLoansEligibilityAsync() => Json<List<Eligibility>>(Get, Constants.URL_V1 + "/customer/eligibilities");

        /// <summary>
        /// The flag is written in lower case, giving mailing=true or mailing=false; one address
        /// model serves both the home and the mailing address.
        /// </summary>
        public Task<bool> PutEditAddress(Address address, bool isMailingAddress) => Done(Put, Constants.URL_V1 + "/customer/address?mailing=" + isMailingAddress.ToString().ToLower(), address);

        /// <summary>
        /// Sends the whole Customer as the body, and only success or failure comes back.
        /// </summary>
        public Task<bool> PutEditPhoneNumber(Customer c) => Done(Put, Constants.URL_V1 + "/customer/phones", c);

        public Task<bool> PutEditDrivingLicenceNumber(CustomerDlNumberDTO dlNumber) => Done(Put, Constants.URL_V1 + "/customer/dl", dlNumber);

        public Task<bool> PutEditEmployment(Employment emp) => Done(Put, Constants.URL_V1 + "/customer/employment", emp);

        /// <summary>
        /// Adding and editing a card share one POST; the reply's text or status phrase is returned
        /// to the caller.
        /// </summary>
        public Task<string> AddOrEditCard(CreditCard c) => Text(Post, Constants.URL_V1 + "/customer/cards", c);

        /// <summary>
        /// Device registration uses /notifications/device, while the customer's own settings go to
        /// /notifications through PutNotifications.
        /// </summary>
        public Task<string> PutNonCustomerNotifications(NotificationsModel nModel) => Text(Put, Constants.URL_V1 + "/notifications/device", nModel);

        public Task<NotificationsModel> GetNotificationsModelAsync() => Json<NotificationsModel>(Get, Constants.URL_V1 + "/notifications");

        public Task<string> PutNotifications(NotificationsModel nModel) => Text(Put, Constants.URL_V1 + "/notifications", nModel);

        public Task<SurveyModel> GetSurveyModelAsync() => Json<SurveyModel>(Get, Constants.URL_V1 + "/surveys");

        /// <summary>
        /// Done's bool is returned as a plain Task, so callers can await it but cannot see whether
        /// the back end accepted it; PutSurveyComments works the same way.
        /// </summary>
        public Task PutSurveyQuestion(SendSurveyQuestionModel surveyQuestions, int surveyID) => Done(Put, Constants.URL_V1 + "/surveys/" + surveyID + "/questions", surveyQuestions);

        public Task PutSurveyComments(SendSurveyCommentsModel surveyComments, int surveyID) => Done(Put, Constants.URL_V1 + "/surveys/" + surveyID + "/comments", surveyComments);

        public Task<MilitaryCheck> GetMilitaryCheckAsync() => Json<MilitaryCheck>(Get, Constants.URL_V1 + "/customer/military-check");

        /// <summary>
        /// The customer is named by the PowerId passed in, not by the session, and the pending
        /// actions are read as Loan items.
        /// </summary>
        public Task<List<Loan>> GetPendingActionsAsync(int powerID) => Json<List<Loan>>(Get, Constants.URL_V1 + "/customers/" + powerID + "/pending-actions");

        #endregion

        #region loans

        /// <summary>
        /// The loan type goes into the path before the id as its ToString text, e.g.
        /// "/loans/Payday/12/options".
        /// </summary>
        public Task<LoanOptionsDTO> GetLoanOptions(BasicLoan lm) => Json<LoanOptionsDTO>(Get, Constants.URL_V1 + "/loans/" + lm.LoanType + "/" + lm.LoanID + "/options");

        public Task<List<ScheduledLoan>> GetScheduledLoansAsync() => Json<List<ScheduledLoan>>(Get, Constants.URL_V1 + "/loans/scheduled");

        public Task<List<BasicLoan>> GetLoansAsync() => Json<List<BasicLoan>>(Get, Constants.URL_V1 + "/loans");

        public Task<Rollover> GetRolloverModelAsync(int LoanId) => Json<Rollover>(Get, Constants.URL_V1 + "/loans/" + LoanId + "/rollover");

        public Task<List<BasicLoan>> GetLoanCollectionsAsync() => Json<List<BasicLoan>>(Get, Constants.URL_V1 + "/collections");

        public Task<InstallmentModel> GetInstallmentAsync(int LoanID) => Json<InstallmentModel>(Get, Constants.URL_V1 + "/loans/" + LoanID + "/installments");

        /// <summary>
        /// The body names the scheduled payment to cancel; the path has no id.
        /// </summary>
        public Task<string> PostCancelScheduledPayment(CancelLoanModel l) => Text(Post, Constants.URL_V1 + "/loans/scheduled/cancel", l);

        /// <summary>
        /// The original due date travels in the query as yyyy-MM-dd with its time of day dropped,
        /// and the new date goes in the body.
        /// </summary>
        public Task<string> PostChangeDueDate(DueOrExtDateModel d, DateTime oDate, int loanID) => Text(Post, Constants.URL_V1 + "/loans/" + loanID + "/due-date?originalDate=" + oDate.ToString("yyyy-MM-dd"), d);

        /// <summary>
        /// Fetches the contract for the requested extension; the extension itself is posted by
        /// PaydayExtensionsAsync to the same address without "/contract".
        /// </summary>
        public Task<ContractsModel> PostPaydayExtensionsAsync(int loanId, DueOrExtDateModel extDateModel) => Json<ContractsModel>(Post, Constants.URL_V1 + "/loans/" + loanId + "/extensions/contract", extDateModel);

        public Task<string> PaydayExtensionsAsync(int loanId, ExtendLoanDTO extendLoan) => Text(Post, Constants.URL_V1 + "/loans/" + loanId + "/extensions", extendLoan);

        /// <summary>
        /// The decimal amount and the double payAmt both go into the body under their own names,
        /// next to the card.
        /// </summary>
        public Task<string> MakeInstallmentPaymentAsync(int LoanID, string lType, decimal amount, CreditCard card, double payAmt) => Text(Post, Constants.URL_V1 + "/loans/" + lType + "/" + LoanID + "/payments", new { amount, card, payAmt });

        /// <summary>
        /// Same body as MakeInstallmentPaymentAsync, sent to the collections address instead of the
        /// loans one.
        /// </summary>
        public Task<string> MakeCollectionsPayment(int loanId, string lType, decimal amount, CreditCard card, double payAmt) => Text(Post, Constants.URL_V1 + "/collections/" + lType + "/" + loanId + "/payments", new { amount, card, payAmt });

        /// <summary>
        /// Fetching the skip-payment contract and posting the signed package
        /// (PostSignedSkipPayment) share one address and differ only by GET and POST.
        /// </summary>
        public Task<ContractsModel> GetSkipPaymentContractAsync(int loanId) => Json<ContractsModel>(Get, Constants.URL_V1 + "/loans/" + loanId + "/skip-payment");

        public Task<string> PostSignedSkipPayment(int loanId, TilaPackageModel qc) => Text(Post, Constants.URL_V1 + "/loans/" + loanId + "/skip-payment", qc);

        /// <summary>
        /// The loan id in the path comes from the rollover model's originalLoanID.
        /// </summary>
        public Task<string> PostSignedPaydayRolloverContract(RolloverModel qc) => Text(Post, Constants.URL_V1 + "/loans/" + qc.originalLoanID + "/rollover", qc);

        /// <summary>
        /// The document comes back as the reply's text, and a refusal's text is returned the same
        /// way.
        /// </summary>
        public Task<string> GetDocumentForViewAsync(int loanId, string ltype) => Text(Get, Constants.URL_V1 + "/documents/" + ltype + "/" + loanId);

        #endregion

        #region pending actions

        public Task<List<PendingChange>> GetPendingChangesAsync() => Json<List<PendingChange>>(Get, Constants.URL_V1 + "/pending-changes");

        /// <summary>
        /// All the addendum contracts go in one POST as a list.
        /// </summary>
        public Task<string> PostPendingChangesContracts(List<AddendumModel> pc) => Text(Post, Constants.URL_V1 + "/pending-changes/contracts", pc);

        public Task<List<AddendumModel>> GetAddendumAsync() => Json<List<AddendumModel>>(Get, Constants.URL_V1 + "/addendums");

        public Task<string> PostSignedAddendum(AddendumPackageModel qc) => Text(Post, Constants.URL_V1 + "/addendums", qc);

        public Task<List<PendingApplication>> GetPendingApplicationsAsync() => Json<List<PendingApplication>>(Get, Constants.URL_V1 + "/applications/pending");

        /// <summary>
        /// Only AppID is read from the application, and the note is the whole body.
        /// </summary>
        public Task<string> PostCancelApplication(PendingApplication loan, string note) => Text(Post, Constants.URL_V1 + "/applications/" + loan.AppID + "/cancel", new { note });

        /// <summary>
        /// Fetching the contracts for a new loan uses /applications/contracts; the signed contract
        /// goes to /applications through PostSignedApplicationContract.
        /// </summary>
        public Task<ContractsModel> PostCustomerNewLoanContracts(ApplyLoanModel nl) => Json<ContractsModel>(Post, Constants.URL_V1 + "/applications/contracts", nl);

        public Task<string> PostSignedApplicationContract(ContractBody qc) => Text(Post, Constants.URL_V1 + "/applications", qc);

        public Task<ContractsModel> PostQueueContracts(QueueContractsModel qc) => Json<ContractsModel>(Post, Constants.URL_V1 + "/queues/contracts", qc);

        /// <summary>
        /// The loan type comes before the queue id in the path, as in the loan addresses.
        /// </summary>
        public Task<QueueModelDTO> GetQueueAsync(int QueueID, string loanType) => Json<QueueModelDTO>(Get, Constants.URL_V1 + "/queues/" + loanType + "/" + QueueID);

        public Task<string> PostSignedQueueContract(int appId, ContractBody qc) => Text(Post, Constants.URL_V1 + "/queues/" + appId + "/sign", qc);

        public Task<string> PostSignedTransContract(int appId, ContractBody qc) => Text(Post, Constants.URL_V1 + "/transactions/" + appId + "/sign", qc);

        #endregion

        #region payment plans

        /// <summary>
        /// A POST despite the name: the loans are sent as the body and the proposals come back.
        /// </summary>
        public Task<List<PtpProposal>> GetProposalsAsync(List<BasicLoan> loans) => Json<List<PtpProposal>>(Post, Constants.URL_V1 + "/proposals", loans);

        public Task<string> PostEmailProposalAsync(PtpEmailProposal c) => Text(Post, Constants.URL_V1 + "/proposals/email", c);

        public Task<List<BasicLoan>> GetPaymentPlans() => Json<List<BasicLoan>>(Get, Constants.URL_V1 + "/payment-plans");

        /// <summary>
        /// Also a POST, with the chosen plans as the body; the reply is the contract, and signed
        /// plans go to /payment-plans through GetSignPaymentPlansContract.
        /// </summary>
        public Task<ContractsModel> GetPaymentPlanContracts(List<PaymentPlan> plans) => Json<ContractsModel>(Post, Constants.URL_V1 + "/payment-plans/contracts", plans);

        public Task<string> GetSignPaymentPlansContract(PTPPaymentPlan plans) => Text(Post, Constants.URL_V1 + "/payment-plans", plans);

        public Task<ContractsModel> GetPaymentPlanContractsAsync(int appId, string loanType) => Json<ContractsModel>(Get, Constants.URL_V1 + "/payment-plans/" + loanType + "/" + appId + "/contracts");

        public Task<String> SignPaymentPlanContractsAsync(int appId, string loanType, PaymentPlanContract model) => Text(Post, Constants.URL_V1 + "/payment-plans/" + loanType + "/" + appId + "/contracts", model);

        public Task<PTPInstalModel> GetPayPlansInstallmentsAsync(int LoanID, string loanType) => Json<PTPInstalModel>(Get, Constants.URL_V1 + "/payment-plans/" + loanType + "/" + LoanID + "/installments");

        /// <summary>
        /// The ids of the statements being paid are sent under the name statementIDs, next to the
        /// card.
        /// </summary>
        public Task<string> MakePaymentPlansPayment(BasicLoan loan, CreditCard card, List<int> stateIds) => Text(Post, Constants.URL_V1 + "/payment-plans/" + loan.LoanType + "/" + loan.LoanID + "/payments", new { card, statementIDs = stateIds });

        #endregion

        #region line of credit

        /// <summary>
        /// Line-of-credit calls use the URL_V1_LM base, transactions URL_V1_TM and scheduling
        /// URL_V1_Sch; each goes through Address like every other call.
        /// </summary>
        public Task<List<AdjustmentModel>> GetAdjustments(int loanID) => Json<List<AdjustmentModel>>(Get, Constants.URL_V1_LM + "/loans/" + loanID + "/adjustments");

        public Task<AdjustmentModel> GetAdjustment(int adjustmentId) => Json<AdjustmentModel>(Get, Constants.URL_V1_LM + "/adjustments/" + adjustmentId);

        public Task<LOCStatement> CreateAdjustment(CreateAdjustmentModel adj) => Json<LOCStatement>(Post, Constants.URL_V1_LM + "/adjustments", adj);

        public Task<AdjustmentModel> ApplyTransaction(TransactionAdjustmentModel request) => Json<AdjustmentModel>(Post, Constants.URL_V1_LM + "/adjustments/transactions", request);

        /// <summary>
        /// Creating and cancelling an authorization share one address and differ only by POST and
        /// DELETE; neither sends a body.
        /// </summary>
        public Task<Authorizations> CreateAuthorization(string stmtId) => Json<Authorizations>(Post, Constants.URL_V1_LM + "/statements/" + stmtId + "/authorizations");

        public Task<Authorizations> CancelAuthorization(string stmtId) => Json<Authorizations>(Delete, Constants.URL_V1_LM + "/statements/" + stmtId + "/authorizations");

        public Task<List<StatementAdjustmentModel>> GetStatementAdjustments(int loanID) => Json<List<StatementAdjustmentModel>>(Get, Constants.URL_V1_LM + "/loans/" + loanID + "/statement-adjustments");

        public Task<PaymentArrangement> GetPaymentArrangement(int loanID) => Json<PaymentArrangement>(Get, Constants.URL_V1_LM + "/loans/" + loanID + "/payment-arrangement");

        public Task<LoanModel> GetLOCLoan(int loanId) => Json<LoanModel>(Get, Constants.URL_V1_LM + "/loans/" + loanId);

        public Task<List<LoanModel>> GetAllLOCLoans() => Json<List<LoanModel>>(Get, Constants.URL_V1_LM + "/loans");

        public Task<List<ProjectedPaymentModel>> GetProjectedPayments(int loanID) => Json<List<ProjectedPaymentModel>>(Get, Constants.URL_V1_LM + "/loans/" + loanID + "/projected-payments");

        /// <summary>
        /// Returns the loan as the reply describes it after the close, or null when the request is
        /// refused.
        /// </summary>
        public Task<LoanModel> CloseLoan(int loanID, CloseLoanModel close) => Json<LoanModel>(Post, Constants.URL_V1_LM + "/loans/" + loanID + "/close", close);

        /// <summary>
        /// Passing null lists the statements of every loan; a loan id adds the filter built by
        /// Query.
        /// </summary>
        public Task<List<LOCStatement>> GetStatements(int? loanID) => Json<List<LOCStatement>>(Get, Constants.URL_V1_LM + "/statements" + Query(loanID));

        public Task<LOCStatement> GetStatementById(string stmtId) => Json<LOCStatement>(Get, Constants.URL_V1_LM + "/statements/" + stmtId);

        /// <summary>
        /// Sends the changes with a PUT and reads the updated statement from the reply.
        /// </summary>
        public Task<LOCStatement> UpdateStatement(string stmtId, UpdateStatementModel ext) => Json<LOCStatement>(Put, Constants.URL_V1_LM + "/statements/" + stmtId, ext);

        /// <summary>
        /// Fetching and posting the skip contract share one address, as the installment
        /// skip-payment calls do.
        /// </summary>
        public Task<LOCContract> GetSkipContract(string stmtId) => Json<LOCContract>(Get, Constants.URL_V1_LM + "/statements/" + stmtId + "/skip");

        public Task<LOCContract> SkipStatement(string stmtId, PostContractModel request) => Json<LOCContract>(Post, Constants.URL_V1_LM + "/statements/" + stmtId + "/skip", request);

        public Task<string> GetBillingStatement(string stmtId) => Text(Get, Constants.URL_V1_LM + "/statements/" + stmtId + "/billing");

        /// <summary>
        /// Unlike the other statement calls, the id here is an int; the three date strings pass
        /// unchanged into the body.
        /// </summary>
        public Task<string> CreateBillingStatement(int stmtId, string dueDate, string startDate, string endDate) => Text(Post, Constants.URL_V1_LM + "/statements/" + stmtId + "/billing", new { dueDate, startDate, endDate });

        /// <summary>
        /// The ACH history sits under /ach on the transaction base, with the same optional loan
        /// filter as the statements.
        /// </summary>
        public Task<List<AchTransactionModel>> GetAchTransactionHistory(int? loanId) => Json<List<AchTransactionModel>>(Get, Constants.URL_V1_TM + "/ach" + Query(loanId));

        /// <summary>
        /// A refused request gives null instead of a CardTransactionModel, so callers have no
        /// ReturnCode to read.
        /// </summary>
        public Task<CardTransactionModel> SubmitTokenPayment(NewTokenTransactionModel newTransaction) => Json<CardTransactionModel>(Post, Constants.URL_V1_TM + "/card", newTransaction);

        public Task<CardTransactionModel> GetCardTransaction(int transId) => Json<CardTransactionModel>(Get, Constants.URL_V1_TM + "/card/" + transId);

        /// <summary>
        /// With no /ach or /card segment, the transaction base address itself lists the
        /// transactions, optionally filtered by loan.
        /// </summary>
        public Task<List<TransactionsModel>> GetTransactionHistory(int? loanId) => Json<List<TransactionsModel>>(Get, Constants.URL_V1_TM + Query(loanId));

        /// <summary>
        /// Schedules an ACH and returns it; GetScheduledAch reads one back by its id.
        /// </summary>
        public Task<ScheduledAchModel> ScheduleAch(ScheduleAchRequest achCommand) => Json<ScheduledAchModel>(Post, Constants.URL_V1_Sch + "/ach", achCommand);

        public Task<ScheduledAchModel> GetScheduledAch(int id) => Json<ScheduledAchModel>(Get, Constants.URL_V1_Sch + "/ach/" + id);

        #endregion

        #region rewards

        /// <summary>
        /// Only success is reported, and the reply body is never read.
        /// </summary>
        public Task<bool> AddRewards(RewardsDto rewards) => Done(Post, Constants.URL_V1 + "/rewards", rewards);

        /// <summary>
        /// The customer is named by the PowerId passed in, not by the session.
        /// </summary>
        public Task<RewardsData> GetRewards(int powerID) => Json<RewardsData>(Get, Constants.URL_V1 + "/rewards/" + powerID);

        /// <summary>
        /// Applying a promo code and checking one (PostPromoCheck) both send the code under the
        /// name "code" to neighbouring addresses and return the reply's text or status phrase.
        /// </summary>
        public Task<string> PostPromoCode(string code) => Text(Post, Constants.URL_V1 + "/promo-codes", new { code });

        public Task<string> PostPromoCheck(string promocode) => Text(Post, Constants.URL_V1 + "/promo-codes/check", new { code = promocode });

        /// <summary>
        /// Posting a referral code and reading the customer's own (GetReferralCodeModelAsync) share
        /// /referral-codes.
        /// </summary>
        public Task<string> PostReferralCode(string code) => Text(Post, Constants.URL_V1 + "/referral-codes", new { code = code });

        public Task<ReferralCode> GetReferralCodeModelAsync() => Json<ReferralCode>(Get, Constants.URL_V1 + "/referral-codes");

        #endregion
    }
}
