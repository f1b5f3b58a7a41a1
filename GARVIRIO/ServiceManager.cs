/*
 * Gives the app one facade over its server operations, grouped into sign-up, login, profile,
 * pending actions, documents, payments, loan statements and rewards. Each public method awaits
 * exactly one call on the IRestService given to the constructor. It passes its arguments in the
 * same order and returns that call's result, if there is one, without inspecting or changing it.
 * The only state is that readonly service reference, which every method shares. No call order is
 * enforced here, so any sequencing is left to callers and the service.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
using GARVIRIO.Services;

namespace GARVIRIO
{
    /// <summary>
    /// Adds no caching, retry or error handling, so callers see exactly the values, nulls and
    /// exceptions the service produces.
    /// </summary>
    public class ServiceManager
    {
        /// <summary>
        /// Set once in the constructor and never reassigned; every method dereferences it, so it
        /// must be non-null before the first call.
        /// </summary>
        private readonly IRestService restService;

        /// <summary>
        /// Stores the given service without checking it; a null argument is accepted here and fails
        /// with NullReferenceException only when a method is called.
        /// </summary>
        public ServiceManager(IRestService service)
        {
            restService = service;
        }

        #region MFA Manager
        public async Task<string> SendMFAAsync(SendMFA mfa) {
            // Because the method is async, an exception from the service, whether thrown
            // synchronously or from its task, reaches the caller as a faulted task and is rethrown
            // when awaited.
            return await restService.SendMFAAsync(mfa);
        }

        public async Task<string> ValidateMFAAsync(string code)
        {
            // The code string is forwarded as typed; no trimming or format check happens here, so
            // an empty or null code reaches the service unchanged.
            return await restService.ValidateMFAAsync(code);
        }
        public async Task<string> AutoVerifyMFAAsync(string password)
        {
            // The password goes straight to the service; nothing here stores it, and the returned
            // string is whatever the service produced.
            return await restService.AutoVerifyMFAAsync(password);
        }

        #endregion

        #region User Manager

        //Newsignup
        #region New Signup

        public async Task<string> PostApply(ApplyModel apply) {

            // The service's string is returned without parsing, so any identifier or message in it
            // must be read by the caller.
            return await restService.PostApply(apply);
        }


        public async Task<UserModel> ApplyGetAsync() {
            // No argument is sent, so nothing here chooses which UserModel comes back.
            return await restService.ApplyGetAsync();
        }

        public async Task<string> NewCustomerPostApply(int appId, UserModel uModel) {

            // appId comes first and the user model second, matching the service method's parameter
            // order.
            return await restService.NewCustomerPostApply(appId, uModel);
        }

        public async Task<bool> GetValidateRoutingNumber(string routingNo) {

            // The routing number stays a string, so leading zeros survive; any validation happens
            // in the service and arrives as the bool.
            return await restService.GetValidateRoutingNumber(routingNo);
        }

        public async Task<NewMilitaryCheck> PostNonMilitaryCheck(int appId) {

            // Only the application id is sent; the returned object, including null, is passed
            // through untouched.
            return await restService.PostNonMilitaryCheck(appId);
        }

        public async Task<Dictionary<string, ProductEligibility>> UnderwritingGetAsync(int appId) {

            // The service's dictionary is returned itself; callers must check for a missing key
            // with TryGetValue or ContainsKey.
            return await restService.UnderwritingGetAsync(appId);
        }

        public async Task<List<CardDTO>> GetUserCardsAsync(int appId) {

            // An empty list and null are not told apart or normalized here.
            return await restService.GetUserCardsAsync(appId);
        }

        public async Task<CardDTO> PostNewCard(int appID, CardDTO card) {

            // Returns the CardDTO the service gives back, not the card argument.
            return await restService.PostNewCard(appID,card);
        }

        public async Task<ContractsModel> NewUserGetContractAsync(int appId)
        {
            // Returns the ContractsModel for the given application id without post-processing.
            return await restService.NewUserGetContractAsync(appId);
        }

        public async Task<NewCustStatementModel> PostNewUserSignedContract(NewUserContract nUserContract)
        {
            // The signed contract is the sole argument; the response is typed as a statement model
            // and returned unchanged.
            return await restService.PostNewUserSignedContract(nUserContract);
        }

        #endregion

        //DepMFA
        public async Task<string> GetMFATokenAsync(string email)
        {
            // The email is passed as given; no format check is made here, unlike EmailValidator,
            // which only recolors an Entry.
            return await restService.GetMFATokenAsync(email);
        }

        public async Task<string> GetMFACodeValidateAsync(string code)
        {
            // This and ValidateMFAAsync call separate service methods, so callers must pick the
            // one their flow uses.
            return await restService.GetMFACodeValidateAsync(code);
        }

        public async Task<string> MFALoginAsync(string password)
        {
            return await restService.MFALoginAsync(password);
        }

        //Deplogin
        #region login
        public async Task<List<string>> GetUserRolesAsync()
        {
            // Returns the role names from the service; no filtering or deduplication is added.
            return await restService.GetUserRolesAsync();
        }

        public async Task<bool> PostIsCustomerAsync(string email)
        {
            // Returns the service's bool answer as it is.
            return await restService.PostIsCustomerAsync(email);
        }

        #endregion

        //DepHomePage
        #region HomePage

        public async Task<Customer> GetCustomerInfoAsync()
        {
            // Calls GetCustomerInfoModelAsync, a differently named service method, so searching
            // the service for this wrapper's own name will not find it.
            return await restService.GetCustomerInfoModelAsync();
        }

        #endregion

        //DepApply
        #region Apply

        public async Task<LoanOptionsDTO> GetLoanOptions(BasicLoan lm)
        {
            // The BasicLoan argument is sent whole; the loan options come back as a single DTO.
            return await restService.GetLoanOptions(lm);
        }

        #endregion

        //Deploans
        #region Loans
        public async Task<List<ScheduledLoan>> GetScheduledLoansAsync()
        {
            // Sorting or filtering of the scheduled loans, if needed, is left to the caller.
            return await restService.GetScheduledLoansAsync();
        }

        public async Task<List<BasicLoan>> GetLoansAsync()
        {
            // The same BasicLoan list type is also returned by GetLoanCollectionsAsync and
            // GetPaymentPlans, which call different service methods.
            return await restService.GetLoansAsync();
        }
        #endregion

        //DepRollovers
        #region Rollovers

        public async Task<Rollover> GetRolloverModelAsync(int LoanId)
        {
            // LoanId is forwarded unchanged; no range check rejects zero or negative ids here.
            return await restService.GetRolloverModelAsync(LoanId);
        }

        #endregion

        //DepPendingChanges
        #region PandingChanges

        public async Task<List<PendingChange>> GetPendingChangesAsync()
        {
            return await restService.GetPendingChangesAsync();
        }

        public async Task<List<Eligibility>> GetCustomerLoansEligibilityAsync()
        {
            // Eligibility entries keep the service's order; no per-loan lookup is built.
            return await restService.GetCustomerLoansEligibilityAsync();
        }

       #endregion

        //DepCollections
        #region Collections
        public async Task<List<BasicLoan>> GetLoanCollectionsAsync()
        {
            return await restService.GetLoanCollectionsAsync();
        }
        #endregion

        //DepPendingPTP
        #region PendinPTP

        public async Task<List<PendingApplication>> GetPendingApplicationsAsync()
        {
            // Returns PendingApplication objects of the type that PostCancelApplication later
            // accepts together with a note.
            return await restService.GetPendingApplicationsAsync();
        }

        public async Task<List<PtpProposal>> GetProposalsAsync(List<BasicLoan> loans)
        {
            // The list is a reference type and is handed on without copying or validation; an
            // empty list is forwarded as is.
            return await restService.GetProposalsAsync(loans);
        }

        public async Task<string> PostEmailProposalAsync(PtpEmailProposal ptpProposal)
        {
            return await restService.PostEmailProposalAsync(ptpProposal);
        }


        #endregion


        //DepCards
        #region Cards
        public async Task<string> AddOrEditCard(CreditCard card)
        {
            // One method serves both adding and editing; whatever tells the two apart lives in the
            // CreditCard object or the service.
            return await restService.AddOrEditCard(card);
        }
        #endregion

        //DepProfile
        #region Profile

        public async Task<Authentication> GetUserInfoAsync()
        {
            // No argument selects the user; the Authentication object is returned as the service
            // built it.
            return await restService.GetUserInfoAsync();
        }

        public async Task<string> PostChangePassword(ChangePasswordModel pws)
        {
            // The password model goes out whole; its contents are not compared or checked here.
            return await restService.PostChangePassword(pws);
        }

        public async Task<string> PutNonCustomerNotifications(NotificationsModel nModel)
        {
            // This and PutNotifications take the same model type but call different service
            // methods, so choosing the wrong one sends the model elsewhere.
            return await restService.PutNonCustomerNotifications(nModel);
        }

        public async Task<NotificationsModel> GetNotificationsModelAsync()
        {
            // Returns the NotificationsModel type that both put methods accept, so it can be
            // edited and sent back.
            return await restService.GetNotificationsModelAsync();
        }

        public async Task<string> PutNotifications(NotificationsModel nModel)
        {
            return await restService.PutNotifications(nModel);
        }

        /// <summary>
        /// Forwards the address and its mailing flag to restService.
        /// </summary>
        public async Task<bool> PutEditAddress(Address address,bool isMailingAddress)
        {
            return await restService.PutEditAddress(address,isMailingAddress);
        }

        public async Task<bool> PutEditPhoneNumber(Customer cust)
        {
            // A whole Customer object is sent; which of its fields the service uses is not decided
            // here.
            return await restService.PutEditPhoneNumber(cust);
        }

        public async Task<bool> PutEditDrivingLicenceNumber(CustomerDlNumberDTO dlNumber) {
            // Sends a dedicated DTO rather than the Customer object used by PutEditPhoneNumber.
            return await restService.PutEditDrivingLicenceNumber(dlNumber);
        }

        public async Task<bool> PutEditEmployment(Employment emp)
        {
            return await restService.PutEditEmployment(emp);
        }


        #endregion

        //DepSurvey
        #region Survey

        public async Task<SurveyModel> GetSurveyModelAsync()
        {
            return await restService.GetSurveyModelAsync();
        }

        public async Task PutSurveyQuestion(SendSurveyQuestionModel surveyQuestions,int surveyID)
        {
            // Returns a plain Task with no value, so success shows only as the task completing
            // without an exception.
            await restService.PutSurveyQuestion(surveyQuestions,surveyID);
        }


        public async Task PutSurveyComments(SendSurveyCommentsModel surveyComments,int surveyID)
        {
            // Like PutSurveyQuestion it yields no value; surveyID follows the comments model.
            await restService.PutSurveyComments(surveyComments,surveyID);
        }


        #endregion
        #endregion


        #region Pending Action Manager
        //DepPendingApplication
        public async Task<string> PostCancelApplication(PendingApplication loan, string note)
        {
            // The loan and note are forwarded in that order; a null or empty note is not rejected
            // here.
            return await restService.PostCancelApplication(loan, note);
        }

        //DepSPayment
        public async Task<string> PostCancelScheduledPayment(CancelLoanModel loan)
        {
            return await restService.PostCancelScheduledPayment(loan);
        }

        //Deprestrictedactions
        public async Task<string> PostChangeDueDate(DueOrExtDateModel due, DateTime date,int loanID)
        {
            // The DateTime travels as its own argument beside the model, so its Kind and time of
            // day reach the service unchanged.
            return await restService.PostChangeDueDate(due, date,loanID);
        }

        public async Task<ContractsModel> PostQueueContracts(QueueContractsModel qc)
        {
            return await restService.PostQueueContracts(qc);
        }

        /// <summary>
        /// Payment plans come back typed as BasicLoan, the same element type as GetLoansAsync.
        /// </summary>
        public async Task<List<BasicLoan>> GetPaymentPlans()
        {
            return await restService.GetPaymentPlans();
        }

        /// <summary>
        /// Takes a list of PaymentPlan; GetPaymentPlanContractsAsync returns the same
        /// ContractsModel type but asks by application id and loan type through another service
        /// method.
        /// </summary>
        public async Task<ContractsModel> GetPaymentPlanContracts(List<PaymentPlan> plans)
        {
            return await restService.GetPaymentPlanContracts(plans);
        }

        public async Task<string> GetSignPaymentPlansContract(PTPPaymentPlan plans) {
            // Sends a PTPPaymentPlan object and returns the service's string.
            return await restService.GetSignPaymentPlansContract(plans);
        }
        public async Task<List<Loan>> GetPendingActionsAsync(int powerId)
        {
            // powerId is forwarded unchanged; the result is a list of Loan, a different type from
            // the BasicLoan lists elsewhere.
            return await restService.GetPendingActionsAsync(powerId);
        }

        public async Task<ContractsModel> PostCustomerNewLoanContracts(ApplyLoanModel newLoan)
        {
            return await restService.PostCustomerNewLoanContracts(newLoan);
        }

        /// <summary>
        /// The addendum list is forwarded as is; GetAddendumAsync returns the same element type.
        /// </summary>
        public async Task<string> PostPendingChangesContracts(List<AddendumModel> pc)
        {
            return await restService.PostPendingChangesContracts(pc);
        }

        public async Task<string> PostSignedQueueContract(int appId, ContractBody qc)
        {
            // appId precedes the contract body, as in PostSignedTransContract; the two differ only
            // in the service method called.
            return await restService.PostSignedQueueContract(appId, qc);
        }

        public async Task<string> PostSignedTransContract(int appId, ContractBody qc) {
            return await restService.PostSignedTransContract(appId, qc);
        }

        public async Task<string> PostSignedApplicationContract(ContractBody qc)
        {
            // Unlike the queue and trans variants, no application id is sent, only the contract
            // body.
            return await restService.PostSignedApplicationContract(qc);
        }

        public async Task<string> PostSignedPaydayRolloverContract(RolloverModel qc)
        {
            // Takes a RolloverModel rather than a ContractBody.
            return await restService.PostSignedPaydayRolloverContract(qc);
        }

        public async Task<string> PostSignedAddendum(AddendumPackageModel qc)
        {
            return await restService.PostSignedAddendum(qc);
        }

        /// <summary>
        /// The loan id is forwarded in first position, as the other contract-signing calls do.
        /// </summary>
        public async Task<string> PostSignedSkipPayment(int loanId,TilaPackageModel qc)
        {
            return await restService.PostSignedSkipPayment(loanId,qc);
        }


        public async Task<SmsResponse> NewSmsPost(int appID,Sms s) {

            // The result is an SmsResponse object rather than a string, passed through as the
            // service built it.
            return await restService.NewSmsPost(appID,s);
        }


        #endregion

        #region ManagerDocuments

        //DepMilitaryCheck
        public async Task<MilitaryCheck> GetMilitaryCheckAsync()
        {
            // PostNonMilitaryCheck is a separate call that takes an application id and returns a
            // different type.
            return await restService.GetMilitaryCheckAsync();
        }

        //DepAddendum
        public async Task<QueueModelDTO> GetQueueAsync(int QueueID, string loanType)
        {
            // loanType is a free-form string; it is not checked against any set of values here.
            return await restService.GetQueueAsync(QueueID, loanType);
        }

        public async Task<ContractsModel> GetPaymentPlanContractsAsync(int appId, string loanType) {
            return await restService.GetPaymentPlanContractsAsync(appId,loanType);
        }

        public async Task<string> SignPaymentPlanContractsAsync(int appId, string loanType, PaymentPlanContract model) {
            // The model comes last, after the same appId and loanType pair that
            // GetPaymentPlanContractsAsync takes.
            return await restService.SignPaymentPlanContractsAsync(appId,loanType,model);
        }

        //DepPendingChanges
        public async Task<List<AddendumModel>> GetAddendumAsync()
        {
            return await restService.GetAddendumAsync();
        }

        //SSP
        public async Task<InstallmentModel> GetInstallmentAsync(int LoanID) {
            return await restService.GetInstallmentAsync(LoanID);
        }

        //SkipPay
       public async Task<ContractsModel> GetSkipPaymentContractAsync(int loanId) {
            // Takes an int loan id, while GetSkipContract in the LOC region takes a string
            // statement id.
            return await restService.GetSkipPaymentContractAsync(loanId);
        }


        //DepPayInstallment
        public async Task<PTPInstalModel> GetPayPlansInstallmentsAsync(int LoanID, string loanType) {
            // Both LoanID and loanType go to the service; the PTPInstalModel comes back untouched.
            return await restService.GetPayPlansInstallmentsAsync(LoanID, loanType);
        }

        public async Task<string> MakeInstallmentPaymentAsync(int LoanID,string lType,decimal amount, CreditCard card, double payAmt) {
            // Carries two amounts, amount as decimal and payAmt as double; both are forwarded in
            // position without conversion or comparison.
            return await restService.MakeInstallmentPaymentAsync(LoanID,lType, amount, card,payAmt);
        }

        //NewExtensions

        public async Task<ContractsModel> PostPaydayExtensionsAsync(int loanId, DueOrExtDateModel extDateModel) {
            // Sends a date model and returns contracts, while PaydayExtensionsAsync sends an
            // ExtendLoanDTO and returns a string.
            return await restService.PostPaydayExtensionsAsync(loanId,extDateModel);
        }

        public async Task<string> PaydayExtensionsAsync(int loanId, ExtendLoanDTO extendLoan) {
            return  await restService.PaydayExtensionsAsync(loanId,extendLoan);
        }

        //Dep Make Payments

        #region Make Payments

        public async Task<string> MakeCollectionsPayment(int loanId,string lType,decimal amount, CreditCard card, double payAmt)
        {
            // Same argument shape as MakeInstallmentPaymentAsync, but routed to the collections
            // service method.
            return await restService.MakeCollectionsPayment(loanId, lType, amount, card, payAmt);
        }

        public async Task<string> MakePaymentPlansPayment(BasicLoan loan, CreditCard card, List<int> stateIds)
        {
            // stateIds is forwarded as is; an empty or null list is not rejected here.
            return await restService.MakePaymentPlansPayment(loan, card, stateIds);
        }
        #endregion
        #endregion

        #region LOC Manager

        public async Task<List<AdjustmentModel>> GetAdjustments(int loanID) {
            // The LOC calls take ids as int or string depending on the method, and each id is
            // forwarded without conversion.
            return await restService.GetAdjustments(loanID);
        }

        public async Task<AdjustmentModel> GetAdjustment(int adjustmentId) {
            return await restService.GetAdjustment(adjustmentId);
        }

        public async Task<LOCStatement> CreateAdjustment(CreateAdjustmentModel adj) {
            // The created adjustment is answered with a LOCStatement, not an AdjustmentModel.
            return await restService.CreateAdjustment(adj);
        }

        public async Task<AdjustmentModel> ApplyTransaction(TransactionAdjustmentModel request) {
            return await restService.ApplyTransaction(request);
        }

        public async Task<Authorizations> CreateAuthorization(string stmtId) {
            // CreateAuthorization and CancelAuthorization both take a statement id string and
            // return Authorizations.
            return await restService.CreateAuthorization(stmtId);
        }

        public async Task<Authorizations> CancelAuthorization(string stmtId) {
            return await restService.CancelAuthorization(stmtId);
        }

        public async Task<List<StatementAdjustmentModel>> GetStatementAdjustments(int loanID) {
            return await restService.GetStatementAdjustments(loanID);
        }

        public async Task<PaymentArrangement> GetPaymentArrangement(int loanID) {
            return await restService.GetPaymentArrangement(loanID);
        }

        public async Task<LoanModel> GetLOCLoan(int loanId) {
            return await restService.GetLOCLoan(loanId);
        }

        public async Task<List<LoanModel>> GetAllLOCLoans() {
            return await restService.GetAllLOCLoans();
        }

        public async Task<List<ProjectedPaymentModel>> GetProjectedPayments(int loanID) {
            return await restService.GetProjectedPayments(loanID);
        }

        public async Task<LoanModel> CloseLoan(int loanID, CloseLoanModel close) {
            // loanID and the close model are forwarded in that order, and the service's LoanModel
            // is returned.
            return await restService.CloseLoan(loanID, close);
        }

        public async Task<List<LOCStatement>> GetStatements(int? loanID) {
            // loanID is nullable; a null value is forwarded unchanged, leaving its meaning to the
            // service.
            return await restService.GetStatements(loanID);
        }

        public async Task<LOCStatement> GetStatementById(string stmtId) {
            return await restService.GetStatementById(stmtId);
        }

        public async Task<LOCStatement> UpdateStatement(string stmtId, UpdateStatementModel ext) {
            return await restService.UpdateStatement(stmtId, ext);
        }

        public async Task<LOCContract> GetSkipContract(string stmtId) {
            return await restService.GetSkipContract(stmtId);
        }

        public async Task<LOCContract> SkipStatement(string stmtId, PostContractModel request) {
            return await restService.SkipStatement(stmtId, request);
        }

        public async Task<string> GetBillingStatement(string stmtId)
        {
            // The statement comes back as a string; its content is not decoded here.
            return await restService.GetBillingStatement(stmtId);
        }
        public async Task<string> CreateBillingStatement(int stmtId, string dueDate, string startDate, string endDate)
        {
            // Takes an int id, unlike GetBillingStatement's string id, plus three date strings
            // passed without parsing, so their format must already suit the service.
            return await restService.CreateBillingStatement(stmtId, dueDate, startDate, endDate);
        }
        public async Task<List<AchTransactionModel>> GetAchTransactionHistory(int? loanId) {
            // As with GetStatements, a null loanId passes through untouched.
            return await restService.GetAchTransactionHistory(loanId);
        }

        public async Task<CardTransactionModel> SubmitTokenPayment(NewTokenTransactionModel newTransaction) {
            // Returns the CardTransactionModel the service produced for the new token transaction.
            return await restService.SubmitTokenPayment(newTransaction);
        }

        public async Task<CardTransactionModel> GetCardTransaction(int transId) {
            return await restService.GetCardTransaction(transId);
        }

        public async Task<ScheduledAchModel> ScheduleAch(ScheduleAchRequest achCommand) {
            // ScheduleAch and GetScheduledAch both return ScheduledAchModel; GetScheduledAch looks
            // one up by int id.
            return await restService.ScheduleAch(achCommand);
        }

        public async Task<ScheduledAchModel> GetScheduledAch(int id) {
            return await restService.GetScheduledAch(id);
        }

        public async Task<List<TransactionsModel>> GetTransactionHistory(int? loanId) {
            // The nullable loanId is forwarded as is.
            return await restService.GetTransactionHistory(loanId);
        }

        #endregion

        #region Rewards

        public async Task<bool> AddRewards(RewardsDto rewards) {
            // Returns the service's bool; nothing here retries on false.
            return await restService.AddRewards(rewards);
        }

        public async Task<RewardsData> GetRewards(int powerID)
        {
            return await restService.GetRewards(powerID);
        }

        public async Task<string> PostPromoCode(string code)
        {
            // PostPromoCode and PostPromoCheck both send a single string but call different
            // service methods.
            return await restService.PostPromoCode(code);
        }

        public async Task<string> PostPromoCheck(string promocode)
        {
            return await restService.PostPromoCheck(promocode);
        }

        public async Task<string> PostReferralCode(string referral)
        {
            // The referral string is sent unmodified; no trimming or case change is applied.
            return await restService.PostReferralCode(referral);
        }

        public async Task<ReferralCode> GetReferralCodeModelAsync()
        {
            return await restService.GetReferralCodeModelAsync();
        }

        public async Task<string> GetDocumentForViewAsync(int loanId, string ltype)
        {
            // Takes a loan id and type string; the document comes back as a string without
            // decoding.
            return await restService.GetDocumentForViewAsync(loanId,ltype);
        }

        #endregion
    }
}
