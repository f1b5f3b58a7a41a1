/*
 * Gathers the signed-in customer and every loan list the dashboard shows, and turns card taps into
 * page or popup pushes. GetLoadUserLoanDataAsync fetches the customer into shared Utils state and
 * then calls GetLoansOnRefresh. That runs LoadLoans, which fetches regular, line-of-credit,
 * collection and payment-plan loans, fills their balances through SetBalances, and splits the open
 * ones by type and by whether the customer is in Texas. Each list property raises PropertyChanged
 * only when a different list is assigned; adding to or removing from a List raises nothing. The
 * statement-history command looks up _locLoanModels, so LoadLoans must have run before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GARVIRIO.Helpers;
using GARVIRIO.Helpers.Mappers;
using GARVIRIO.Models;
using GARVIRIO.Models.LOC.Transactions;
using GARVIRIO.Models.Loans;
using GARVIRIO.Views;
using GARVIRIO.Views.CustomerPages;
using GARVIRIO.Views.LOC;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    /// <summary>
    /// The dashboard's view model: loads the signed-in customer and every loan list the dashboard
    /// cards show, and holds the commands the cards bind (each card passes its item).
    /// </summary>
    public class CustomerDashboardViewModel : BaseViewModel
    {
        #region Variables
        Customer _customerInfo;
        bool _isRefreshing;
        /// <summary>
        /// The lists start empty rather than null, so anything reading them before the first load
        /// sees no items.
        /// </summary>
        List<BasicLoan> _loans = new List<BasicLoan>();
        List<BasicLoan> _paydayLoans = new List<BasicLoan>();
        List<BasicLoan> _texasPaydayLoans = new List<BasicLoan>();
        List<BasicLoan> _pendingRolloverLoans = new List<BasicLoan>();
        List<BasicLoan> _installmentLoans = new List<BasicLoan>();
        List<BasicLoan> _locLoans = new List<BasicLoan>();
        List<ScheduledLoan> _scheduledLoans = new List<ScheduledLoan>();
        List<BasicLoan> _collectionLoans = new List<BasicLoan>();
        List<BasicLoan> _paymentPlans = new List<BasicLoan>();
        List<PendingApplication> _pendingApplications = new List<PendingApplication>();
        List<PendingChange> _pendingChanges = new List<PendingChange>();
        List<PtpProposal> _proposals = new List<PtpProposal>();
        // The lines of credit as loan management returns them (their statement history reads these).
        List<Models.LOC.Loans.LoanModel> _locLoanModels = new List<Models.LOC.Loans.LoanModel>();
        #endregion

        #region Property
        public Customer CustomerInfo { get => _customerInfo; set => SetProperty(ref _customerInfo, value); }
        public bool IsRefreshing { get => _isRefreshing; set => SetProperty(ref _isRefreshing, value); }
        // Every loan of the customer, open and completed (the loan history).
        public List<BasicLoan> Loans { get => _loans; set => SetProperty(ref _loans, value); }
        // Open payday loans outside Texas.
        public List<BasicLoan> PaydayLoans { get => _paydayLoans; set => SetProperty(ref _paydayLoans, value); }
        // Open Texas payday loans with no scheduled payment.
        public List<BasicLoan> TexasPaydayLoans { get => _texasPaydayLoans; set => SetProperty(ref _texasPaydayLoans, value); }
        // Open Texas payday loans with a scheduled payment (pending rollover).
        public List<BasicLoan> PendingRolloverLoans { get => _pendingRolloverLoans; set => SetProperty(ref _pendingRolloverLoans, value); }
        public List<BasicLoan> InstallmentLoans { get => _installmentLoans; set => SetProperty(ref _installmentLoans, value); }
        public List<BasicLoan> LOCLoans { get => _locLoans; set => SetProperty(ref _locLoans, value); }
        public List<ScheduledLoan> ScheduledLoans { get => _scheduledLoans; set => SetProperty(ref _scheduledLoans, value); }
        public List<BasicLoan> CollectionLoans { get => _collectionLoans; set => SetProperty(ref _collectionLoans, value); }
        public List<BasicLoan> PaymentPlans { get => _paymentPlans; set => SetProperty(ref _paymentPlans, value); }
        public List<PendingApplication> PendingApplications { get => _pendingApplications; set => SetProperty(ref _pendingApplications, value); }
        public List<PendingChange> PendingChanges { get => _pendingChanges; set => SetProperty(ref _pendingChanges, value); }
        public List<PtpProposal> Proposals { get => _proposals; set => SetProperty(ref _proposals, value); }
        #endregion

        #region Commands
        public ICommand SignoutApplicationCommand { get; private set; }
        public ICommand RefreshLoansCommand { get; private set; }
        public ICommand NotificationSettingsCommand { get; private set; }
        public ICommand LoanHistoryCommand { get; private set; }
        public ICommand ProfileCommand { get; private set; }
        public ICommand RewardsCommand { get; private set; }
        public ICommand SurveyCommand { get; private set; }
        public ICommand MakeOverduePaymentCommand { get; private set; }
        public ICommand PastDueViewDocumentCommand { get; private set; }
        public ICommand RequestDrawCommand { get; private set; }
        public ICommand MakePaymentCommand { get; private set; }
        public ICommand DueDatExtensionCommand { get; private set; }
        public ICommand StatementHistoryCommand { get; private set; }
        public ICommand CloseAccountCommand { get; private set; }
        public ICommand ViewDocumentCommand { get; private set; }
        public ICommand ShowMoreTapCommand { get; private set; }
        public ICommand PaydaySchedulePaymentCommand { get; private set; }
        public ICommand PaydayCancelPaymentCommand { get; private set; }
        public ICommand MakePtpPaymentCommand { get; private set; }
        public ICommand PaymentScheduleCommand { get; private set; }
        public ICommand PendingChangesSignCommand { get; private set; }
        public ICommand ViewApplicationDocumentsCommand { get; private set; }
        public ICommand SignDocumentsCommand { get; private set; }
        public ICommand CancelApplicationCommand { get; private set; }
        public ICommand PaymentPlanCommand { get; private set; }
        public ICommand LoanDocumentViewCommand { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Only commands are built here; no data loads until a caller awaits
        /// GetLoadUserLoanDataAsync or RefreshLoansCommand runs.
        /// </summary>
        public CustomerDashboardViewModel()
        {
            SignoutApplicationCommand = new Command(ExecuteSignoutApplicationCommand);
            RefreshLoansCommand = new Command(async () => await ExecuteRefreshLoansCommand());
            NotificationSettingsCommand = new Command(async () => await Navigation.PushAsync(new NotificationSettingsPage()));
            // The JSON round-trip hands the history page new BasicLoan objects, so changes made
            // there do not reach the objects in Loans.
            LoanHistoryCommand = new Command(async () => await Navigation.PushAsync(new LoanHistoryPage(JsonConvert.DeserializeObject<List<BasicLoan>>(JsonConvert.SerializeObject(Loans)))));
            // The profile opens on the customer as the back end now holds it (a card added there shows next time).
            ProfileCommand = new Command(async () => { await GetLoadUserLoanDataAsync(); await Navigation.PushAsync(new ProfilePage()); });
            RewardsCommand = new Command(async () => await Navigation.PushAsync(new RewardsPage()));
            SurveyCommand = new Command(async () => await Navigation.PushAsync(new SurveyPage()));

            // Each command from here on receives the tapped card's item as its parameter.
            // PushPopupAsync shows a popup over the current page; PushAsync puts a new page on the
            // navigation stack.
            MakeOverduePaymentCommand = new Command<BasicLoan>(async loan => await Navigation.PushPopupAsync(new RIPaymentPage(loan)));
            PastDueViewDocumentCommand = new Command<BasicLoan>(async loan => await ShowLoanDocument(loan));
            MakePaymentCommand = new Command<BasicLoan>(async loan => await ExecuteMakePaymentCommand(loan));
            // A throwaway LoanPageViewModel is given the loan and asked for its loan options; this
            // view model keeps no reference to it.
            DueDatExtensionCommand = new Command<BasicLoan>(async loan => await new LoanPageViewModel { LoanModel = loan }.ExecuteGetLoanOptionCommand());
            ViewDocumentCommand = new Command<BasicLoan>(async loan => await ShowLoanDocument(loan));
            LoanDocumentViewCommand = new Command<BasicLoan>(async loan => await ShowLoanDocument(loan));
            // Flips IsShown on the tapped loan itself, so the state lives on the item rather than
            // here.
            ShowMoreTapCommand = new Command<BasicLoan>(loan => loan.IsShown = !loan.IsShown);
            PaydaySchedulePaymentCommand = new Command<BasicLoan>(async loan => await Navigation.PushPopupAsync(new SchedulePaydayPaymentPage(loan)));
            PaydayCancelPaymentCommand = new Command<BasicLoan>(async loan => await Navigation.PushPopupAsync(new PaydayCancelPayment(loan)));
            MakePtpPaymentCommand = new Command<BasicLoan>(async loan => await Navigation.PushPopupAsync(new SelectPtpPaymentPage(loan)));
            // Only the loan's ID and type are passed, not the loan object.
            PaymentScheduleCommand = new Command<BasicLoan>(async loan => await Navigation.PushPopupAsync(new ViewPaymentSchedulePage(loan.LoanID, loan.LoanType)));
            PendingChangesSignCommand = new Command<PendingChange>(async change => await Navigation.PushAsync(new PendingAuthorizationsPage(change)));
            // A pending application passes its AppID where the loan pages pass a LoanID.
            ViewApplicationDocumentsCommand = new Command<PendingApplication>(async app => await Navigation.PushAsync(new DocumentViewPage(app.AppID, app.LoanType)));
            SignDocumentsCommand = new Command<PendingApplication>(async app => await Navigation.PushAsync(new LoanContractsPage(app)));
            CancelApplicationCommand = new Command<PendingApplication>(async app => await Navigation.PushPopupAsync(new CancelLoanNotesPage(app)));
            // This command takes a PtpProposal from Proposals rather than a loan.
            PaymentPlanCommand = new Command<PtpProposal>(async proposal => await Navigation.PushPopupAsync(new ProposalsPaymentView(proposal)));
            RequestDrawCommand = new Command<BasicLoan>(async loan => await Navigation.PushPopupAsync(new RequestDrawPage(loan)));
            StatementHistoryCommand = new Command<BasicLoan>(async loan => await ExecuteStatementHistoryCommand(loan));
            CloseAccountCommand = new Command<BasicLoan>(async loan => await Navigation.PushPopupAsync(new AccountClosingPage(loan)));
        }
        #endregion

        #region Methods
        /// <summary>
        /// The navigation is read from the current MainPage on every use. After sign-out replaces
        /// MainPage, pushes go to the new page's stack.
        /// </summary>
        static INavigation Navigation => Application.Current.MainPage.Navigation;

        /// <summary>
        /// Loads the customer (kept in Utils for the other pages), then every loan list.
        /// </summary>
        public async Task GetLoadUserLoanDataAsync()
        {
            try
            {
                IsBusy = true;
                // When this returns null, CustomerInfo becomes null and the Utils copies below
                // keep their earlier values. Later, LoadLoans treats the customer as outside
                // Texas.
                CustomerInfo = await App.ServiceManager.GetCustomerInfoAsync();
                if (CustomerInfo != null)
                {
                    Utils.CustomerInfo = CustomerInfo;
                    Utils.PowerId = CustomerInfo.PowerID;
                    // A copy: the profile's entries edit CustomerInfo.Address and compare it with this saved one.
                    Utils.StaticAddress = JsonConvert.DeserializeObject<Address>(JsonConvert.SerializeObject(CustomerInfo.Address));
                    Utils.StaticCellPhone = CustomerInfo.CellPhone;
                    Utils.StaticHomePhone = CustomerInfo.HomePhone;
                    Utils.StaticDLNumber = CustomerInfo.DLNumber;
                }
                // A null result is stored as an empty list, so readers of Utils.Eligibilities
                // never see null from this path.
                Utils.Eligibilities = await App.ServiceManager.GetCustomerLoansEligibilityAsync() ?? new List<Eligibility>();
                await GetLoansOnRefresh();
            }
            catch (Exception ex)
            {
            }
            // Sits outside the try, so IsBusy is cleared whether the load finished or any call
            // threw and the exception was caught.
            IsBusy = false;
        }

        /// <summary>
        /// Fetches every loan list again ("GetLoadLoans" and pull-to-refresh).
        /// </summary>
        public async Task GetLoansOnRefresh()
        {
            try
            {
                // Any exception from LoadLoans is caught here. Lists already assigned before the
                // failure keep their new values; the rest keep their old ones.
                await LoadLoans();
            }
            catch (Exception ex)
            {
            }
        }

        async Task LoadLoans()
        {
            // The scheduled loans are fetched first so each regular loan can be matched to its
            // schedule before the balances are set.
            var scheduled = await App.ServiceManager.GetScheduledLoansAsync() ?? new List<ScheduledLoan>();
            var loans = await App.ServiceManager.GetLoansAsync() ?? new List<BasicLoan>();
            foreach (var loan in loans)
                SetBalances(loan, scheduled.FirstOrDefault(s => s.LoanID == loan.LoanID));

            var locLoans = new List<BasicLoan>();
            // Kept in a field so ExecuteStatementHistoryCommand can find a line of credit's model
            // by LoanID after this method returns.
            _locLoanModels = await App.ServiceManager.GetAllLOCLoans() ?? new List<Models.LOC.Loans.LoanModel>();
            foreach (var locLoan in _locLoanModels)
            {
                // Two calls per line of credit, awaited one after another: for three lines of
                // credit that is six sequential requests.
                var ach = await App.ServiceManager.GetAchTransactionHistory(locLoan.LoanID) ?? new List<AchTransactionModel>();
                var statements = await App.ServiceManager.GetStatements(locLoan.LoanID) ?? new List<Models.LOC.Statements.LOCStatement>();
                var mapped = BasicLoanMapper.GetMappedLoan(LoanKind.Open, locLoan, ach, statements);
                // The due balance is set from the first payable after mapping, without going
                // through SetBalances.
                mapped.DueBalance = mapped.Payables.FirstOrDefault()?.Balance;
                locLoans.Add(mapped);
            }

            var collections = await App.ServiceManager.GetLoanCollectionsAsync() ?? new List<BasicLoan>();
            // Collection loans and payment plans are never matched to a schedule, so their due
            // balance is always their first payable's balance.
            collections.ForEach(l => SetBalances(l, null));
            var plans = await App.ServiceManager.GetPaymentPlans() ?? new List<BasicLoan>();
            plans.ForEach(l => SetBalances(l, null));

            // Only loans with no CompletedOn count as open. Completed loans reach only Loans, for
            // the history.
            var open = loans.Where(l => l.CompletedOn == null).ToList();
            var payday = open.Where(l => l.LoanType == "Payday").ToList();
            // For example, a Texas customer with two open payday loans, one with ScheduleCreatedOn
            // set, gets one loan in TexasPaydayLoans and one in PendingRolloverLoans, and
            // PaydayLoans is empty. Outside Texas, both loans go to PaydayLoans.
            bool texas = CustomerInfo?.Location == Location.Texas;

            ScheduledLoans = scheduled;
            // Regular loans come first, then every mapped line of credit, open or not.
            Loans = loans.Concat(locLoans).ToList();
            // Three LoanType strings count as installment loans; a payday or other type never
            // lands here.
            InstallmentLoans = open.Where(l => l.LoanType == "InterestBearing" || l.LoanType == "PreComputed" || l.LoanType == "Installment").ToList();
            // ScheduleCreatedOn was filled by SetBalances above from the matching scheduled loan,
            // which is what splits these two lists.
            TexasPaydayLoans = texas ? payday.Where(l => l.ScheduleCreatedOn == null).ToList() : new List<BasicLoan>();
            PendingRolloverLoans = texas ? payday.Where(l => l.ScheduleCreatedOn != null).ToList() : new List<BasicLoan>();
            PaydayLoans = texas ? new List<BasicLoan>() : payday;
            LOCLoans = locLoans.Where(l => l.CompletedOn == null).ToList();
            CollectionLoans = collections;
            PaymentPlans = plans;
            // These two lists are fetched after the loan lists are assigned, so the loan cards can
            // update before these requests finish.
            PendingApplications = await App.ServiceManager.GetPendingApplicationsAsync() ?? new List<PendingApplication>();
            PendingChanges = await App.ServiceManager.GetPendingChangesAsync() ?? new List<PendingChange>();
            // No collection loans means no proposals request is made; otherwise the proposals are
            // fetched for exactly those collection loans.
            Proposals = collections.Count == 0 ? new List<PtpProposal>() : await App.ServiceManager.GetProposalsAsync(collections) ?? new List<PtpProposal>();
        }

        /// <summary>
        /// The balances the cards and payment pages read: the total of the payables, the amount
        /// due next (a scheduled payment's amount when there is one) and what is past due.
        /// </summary>
        static void SetBalances(BasicLoan loan, ScheduledLoan scheduled)
        {
            // A loan with no payables ends with TotalBalance and PastDueBalance of 0 and a null
            // DueBalance, unless a schedule supplies the amount.
            var payables = loan.Payables ?? new List<Payable>();
            // A payable counts as past due when its due date is before the current local time.
            var pastDue = payables.Where(p => p.DueDate < DateTime.Now).ToList();
            loan.TotalBalance = payables.Sum(p => p.Balance);
            // For example, payables of 100 due yesterday and 50 due next month give TotalBalance
            // 150, PastDueBalance 100 and DueBalance 100. A schedule with Amount 80 makes
            // DueBalance 80 instead.
            loan.DueBalance = scheduled != null ? scheduled.Amount : payables.FirstOrDefault()?.Balance;
            loan.PastDueBalance = pastDue.Sum(p => p.Balance);
            // PastDueOn takes the first past-due payable in list order. When none is past due, the
            // loan keeps whatever PastDueOn it already carried.
            if (pastDue.Count > 0)
                loan.PastDueOn = pastDue[0].DueDate;
            // Null when there is no schedule. The Texas split and the payday payment page both
            // test this value.
            loan.ScheduleCreatedOn = scheduled?.CreatedOn;
        }

        public async Task GetNotificationsModel()
        {
            try
            {
                // The result is shared through Utils. Sign-out sets it back to null, and any
                // exception here leaves the previous value in place.
                Utils.NotifModel = await App.ServiceManager.GetNotificationsModelAsync();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Pull-to-refresh loads the customer too, so the cards refresh even when the first load
        /// was skipped (the expired-password path).
        /// </summary>
        async Task ExecuteRefreshLoansCommand()
        {
            // GetLoadUserLoanDataAsync catches its own exceptions, so the reset to false below is
            // reached after a failed reload too.
            IsRefreshing = true;
            await GetLoadUserLoanDataAsync();
            IsRefreshing = false;
        }

        /// <summary>
        /// Payday loans pay through the payday page (cancelling a scheduled payment first when
        /// there is one), installment and line-of-credit loans through the installment page.
        /// </summary>
        async Task ExecuteMakePaymentCommand(BasicLoan loan)
        {
            // The second argument is true only when SetBalances found a scheduled payment for this
            // loan.
            if (loan.LoanType == "Payday")
                await Navigation.PushPopupAsync(new MakePaydayPaymentPage(loan, loan.ScheduleCreatedOn != null));
            else
                await Navigation.PushPopupAsync(new MakeInstallmentPaymentPage(loan));
        }

        /// <summary>
        /// A line of credit's statements and ACH history open from its loan-management loan; an
        /// installment loan's statements are its payment schedule.
        /// </summary>
        async Task ExecuteStatementHistoryCommand(BasicLoan loan)
        {
            // Relies on _locLoanModels from the last LoadLoans holding a model with this LoanID.
            if (loan.LoanType == "LineOfCredit")
                await Navigation.PushPopupAsync(new StatementHistoryPage(_locLoanModels.First(l => l.LoanID == loan.LoanID)));
            else
                await Navigation.PushAsync(new ViewInstallmentPaymentSchedulePage(new List<BasicLoan> { loan }));
        }

        /// <summary>
        /// A payday loan's documents come from PayDayDocumentViewPage, other loans' from
        /// DocumentViewPage, as on the loan history page.
        /// </summary>
        async Task ShowLoanDocument(BasicLoan loan)
        {
            if (loan.LoanType == "Payday")
                await Navigation.PushAsync(new PayDayDocumentViewPage(loan.LoanID, loan.LoanType));
            else
                await Navigation.PushAsync(new DocumentViewPage(loan.LoanID, loan.LoanType));
        }

        /// <summary>
        /// Ends the session and returns to Login.
        /// </summary>
        void ExecuteSignoutApplicationCommand()
        {
            // Clears the token, stored key, loaded flag, customer and notifications before
            // swapping the root page. Setting MainPage drops the whole old navigation stack, this
            // dashboard included.
            Utils.AccessToken = string.Empty;
            Settings.Key = string.Empty;
            Utils.IsLoansLoaded = false;
            Utils.CustomerInfo = null;
            Utils.NotifModel = null;
            Application.Current.MainPage = new NavigationPage(new Login());
        }
        #endregion
    }
}
