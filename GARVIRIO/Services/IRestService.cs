/*
 * Declares the asynchronous contract through which callers reach application, verification, loan,
 * contract, payment, statement, rewards, promo and referral operations, grouped roughly in that
 * order. Every member returns a Task or Task<T>, so callers must await each one to get its result
 * or see its exceptions. Many members key on an int application or loan id, while most statement
 * members key on a string stmtId. Types flow between members: UserModel comes back from
 * ApplyGetAsync and is passed into NewCustomerPostApply, and BasicLoan lists from the loan getters
 * feed GetProposalsAsync.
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

namespace GARVIRIO.Services
{
    /// <summary>
    /// Callers hold only this interface, so every implementation must supply each member, and
    /// adding or changing a signature forces changes in all of them.
    /// </summary>
    public interface IRestService
    {
        /// <summary>
        /// The first set of MFA members takes a SendMFA model, a code and a password in turn and
        /// returns each result as a raw string for the caller to interpret.
        /// </summary>
        Task<string> SendMFAAsync(SendMFA mfa);
        Task<string> ValidateMFAAsync(string code);
        Task<string> AutoVerifyMFAAsync(string password);
        Task<string> PostApply(ApplyModel apply);
        Task<UserModel> ApplyGetAsync();
        /// <summary>
        /// Takes the UserModel type that ApplyGetAsync returns, together with an application id.
        /// </summary>
        Task<string> NewCustomerPostApply(int appID, UserModel uModel);
        Task<bool> GetValidateRoutingNumber(string routingNo);
        Task<NewMilitaryCheck> PostNonMilitaryCheck(int appId);
        /// <summary>
        /// Results are keyed by string, so a caller gets at most one ProductEligibility per key.
        /// </summary>
        Task<Dictionary<string, ProductEligibility>> UnderwritingGetAsync(int appId);
        Task<List<CardDTO>> GetUserCardsAsync(int appId);
        Task<CardDTO> PostNewCard(int appID, CardDTO c);
        Task<ContractsModel> NewUserGetContractAsync(int appId);
        Task<NewCustStatementModel> PostNewUserSignedContract(NewUserContract nUserContract);

        /// <summary>
        /// The second set of MFA members starts from an email rather than a SendMFA model and again
        /// returns plain strings.
        /// </summary>
        Task<string> GetMFATokenAsync(string email);
        Task<string> GetMFACodeValidateAsync(string code);
        Task<string> MFALoginAsync(string password);
        Task<List<string>> GetUserRolesAsync();
        Task<bool> PostIsCustomerAsync(string email);
        Task<Customer> GetCustomerInfoModelAsync();
        Task<LoanOptionsDTO> GetLoanOptions(BasicLoan lm);
        Task<List<ScheduledLoan>> GetScheduledLoansAsync();
        Task<List<BasicLoan>> GetLoansAsync();
        Task<Rollover> GetRolloverModelAsync(int LoanId);
        Task<List<PendingChange>> GetPendingChangesAsync();
        Task<List<Eligibility>> GetCustomerLoansEligibilityAsync();
        Task<List<BasicLoan>> GetLoanCollectionsAsync();

        Task<List<PendingApplication>> GetPendingApplicationsAsync();

        /// <summary>
        /// Accepts the BasicLoan list shape that GetLoansAsync, GetLoanCollectionsAsync and
        /// GetPaymentPlans return.
        /// </summary>
        Task<List<PtpProposal>> GetProposalsAsync(List<BasicLoan> loans);
        Task<string> PostEmailProposalAsync(PtpEmailProposal c);
        Task<string> AddOrEditCard(CreditCard c);
        Task<Authentication> GetUserInfoAsync();
        Task<string> PostChangePassword(ChangePasswordModel p);
        Task<string> PutNonCustomerNotifications(NotificationsModel nModel);
        Task<NotificationsModel> GetNotificationsModelAsync();
        Task<string> PutNotifications(NotificationsModel nModel);
        /// <summary>
        /// isMailingAddress is sent as the request's mailing flag.
        /// </summary>
        Task<bool> PutEditAddress(Address address, bool isMailingAddress);
        Task<bool> PutEditPhoneNumber(Customer c);
        Task<bool> PutEditDrivingLicenceNumber(CustomerDlNumberDTO dlNumber);
        Task<bool> PutEditEmployment(Employment emp);
        Task<SurveyModel> GetSurveyModelAsync();
        /// <summary>
        /// The survey updates return a bare Task, so awaiting them yields no value and only reports
        /// completion or a thrown exception.
        /// </summary>
        Task PutSurveyQuestion(SendSurveyQuestionModel surveyQuestions, int surveyID);
        Task PutSurveyComments(SendSurveyCommentsModel surveyComments, int surveyID);

        Task<string> PostCancelApplication(PendingApplication loan, string note);

        Task<string> PostCancelScheduledPayment(CancelLoanModel l);
        /// <summary>
        /// Besides the new date model, the caller must pass the original date and the loan id
        /// separately.
        /// </summary>
        Task<string> PostChangeDueDate(DueOrExtDateModel d, DateTime oDate, int loanID);
        Task<ContractsModel> PostQueueContracts(QueueContractsModel qc);

        Task<List<BasicLoan>> GetPaymentPlans();
        /// <summary>
        /// This overload builds contracts from PaymentPlan objects, while
        /// GetPaymentPlanContractsAsync further down takes an application id and loan type instead.
        /// </summary>
        Task<ContractsModel> GetPaymentPlanContracts(List<PaymentPlan> plans);
        Task<string> GetSignPaymentPlansContract(PTPPaymentPlan plans);

        Task<List<Loan>> GetPendingActionsAsync(int powerID);

        Task<ContractsModel> PostCustomerNewLoanContracts(ApplyLoanModel nl);
        Task<string> PostPendingChangesContracts(List<AddendumModel> pc);
        /// <summary>
        /// The signed-contract posts share ContractBody, and only the queue and transaction
        /// variants also take an application id.
        /// </summary>
        Task<string> PostSignedQueueContract(int appId, ContractBody qc);
        Task<string> PostSignedTransContract(int appId, ContractBody qc);
        Task<string> PostSignedApplicationContract(ContractBody qc);
        Task<string> PostSignedPaydayRolloverContract(RolloverModel qc);
        Task<string> PostSignedAddendum(AddendumPackageModel qc);
        Task<string> PostSignedSkipPayment(int loanId, TilaPackageModel qc);

        Task<SmsResponse> NewSmsPost(int appID, Sms s);
        Task<MilitaryCheck> GetMilitaryCheckAsync();
        Task<QueueModelDTO> GetQueueAsync(int QueueID, string loanType);
        Task<ContractsModel> GetPaymentPlanContractsAsync(int appId, string loanType);
        Task<String> SignPaymentPlanContractsAsync(int appId, string loanType, PaymentPlanContract model);

        Task<List<AddendumModel>> GetAddendumAsync();
        Task<InstallmentModel> GetInstallmentAsync(int LoanID);
        Task<ContractsModel> GetSkipPaymentContractAsync(int loanId);
        Task<PTPInstalModel> GetPayPlansInstallmentsAsync(int LoanID, string loanType);
        /// <summary>
        /// Callers pass two amounts of different numeric types, a decimal amount and a double
        /// payAmt, along with the card; MakeCollectionsPayment uses the same parameter shape.
        /// </summary>
        Task<string> MakeInstallmentPaymentAsync(int LoanID, string lType, decimal amount, CreditCard card, double payAmt);

        Task<ContractsModel> PostPaydayExtensionsAsync(int loanId, DueOrExtDateModel extDateModel);
        Task<string> PaydayExtensionsAsync(int loanId, ExtendLoanDTO extendLoan);
        Task<string> MakeCollectionsPayment(int loanId, string lType, decimal amount, CreditCard card, double payAmt);
        /// <summary>
        /// Unlike the other payment members, this one takes the whole BasicLoan plus a list of int
        /// ids rather than separate amounts.
        /// </summary>
        Task<string> MakePaymentPlansPayment(BasicLoan loan, CreditCard card, List<int> stateIds);


        Task<List<AdjustmentModel>> GetAdjustments(int loanID);
        Task<AdjustmentModel> GetAdjustment(int adjustmentId);
        Task<LOCStatement> CreateAdjustment(CreateAdjustmentModel adj);
        Task<AdjustmentModel> ApplyTransaction(TransactionAdjustmentModel request);
        Task<Authorizations> CreateAuthorization(string stmtId);
        Task<Authorizations> CancelAuthorization(string stmtId);
        Task<List<StatementAdjustmentModel>> GetStatementAdjustments(int loanID);
        Task<PaymentArrangement> GetPaymentArrangement(int loanID);
        Task<LoanModel> GetLOCLoan(int loanId);
        Task<List<LoanModel>> GetAllLOCLoans();
        Task<List<ProjectedPaymentModel>> GetProjectedPayments(int loanID);
        Task<LoanModel> CloseLoan(int loanID, CloseLoanModel close);
        /// <summary>
        /// loanID is nullable here, as in the ACH and transaction history members, so the compiler
        /// lets callers pass null; what null selects depends on the implementation.
        /// </summary>
        Task<List<LOCStatement>> GetStatements(int? loanID);
        Task<LOCStatement> GetStatementById(string stmtId);
        Task<LOCStatement> UpdateStatement(string stmtId, UpdateStatementModel ext);
        Task<LOCContract> GetSkipContract(string stmtId);
        Task<LOCContract> SkipStatement(string stmtId, PostContractModel request);
        Task<string> GetBillingStatement(string stmtId);
        /// <summary>
        /// stmtId is an int here while the other statement members take a string, and the three
        /// dates are strings, so their format is not checked at compile time.
        /// </summary>
        Task<string> CreateBillingStatement(int stmtId, string dueDate, string startDate, string endDate);
        Task<List<AchTransactionModel>> GetAchTransactionHistory(int? loanId);
        Task<CardTransactionModel> SubmitTokenPayment(NewTokenTransactionModel newTransaction);
        Task<CardTransactionModel> GetCardTransaction(int transId);
        Task<ScheduledAchModel> ScheduleAch(ScheduleAchRequest achCommand);
        Task<ScheduledAchModel> GetScheduledAch(int id);
        Task<List<TransactionsModel>> GetTransactionHistory(int? loanId);


        /// <summary>
        /// AddRewards reports only a bool, while GetRewards is keyed by a power id like
        /// GetPendingActionsAsync.
        /// </summary>
        Task<bool> AddRewards(RewardsDto rewards);
        Task<RewardsData> GetRewards(int powerID);


        /// <summary>
        /// The promo and referral posts return raw strings, while GetReferralCodeModelAsync returns
        /// a typed model.
        /// </summary>
        Task<string> PostPromoCode(string code);
        Task<string> PostPromoCheck(string promocode);

        Task<string> PostReferralCode(string code);
        Task<ReferralCode> GetReferralCodeModelAsync();



        /// <summary>
        /// Takes the loan id together with a loan type string and returns the document as a string.
        /// </summary>
        Task<string> GetDocumentForViewAsync(int loanId, string ltype);

    }
}
