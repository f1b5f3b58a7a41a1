/*
 * Backs a statement-history popup for one loan. GetLoadStatements fetches the loan's statements
 * and ACH transactions and publishes them as bindable collections. The period command filters the
 * kept statement list by OrigDueDate relative to now. AllStatements holds the full fetched list,
 * while StatementHistory holds whatever subset is shown, so filtering needs no further service
 * call. Selecting a statement pushes a PDF page on the main navigation stack and closes the popup.
 * LoanModel must be set before loading.
 */
using GARVIRIO.Models.LOC.Loans;
using GARVIRIO.Models.LOC.Statements;
using GARVIRIO.Models.LOC.Transactions;
using GARVIRIO.Views.LOC;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.LOC
{
    public class StatementHistoryViewModel : BaseViewModel
    {
        private LoanModel _loanModel;
        /// <summary>
        /// Holds the full statement list from the last load. The period filter reads only from this
        /// list, never from StatementHistory.
        /// </summary>
        public List<LOCStatement> AllStatements;
        private string _statementDate;
        private int _statementSelPeriod;
        private bool _isStatementHistoryAvailable;
        private ObservableCollection<LOCStatement> _statementHistory;
        private bool _isTransactionsHistoryAvailable;
        private ObservableCollection<AchTransactionModel> _transactionsHistory;

        public ICommand StatementPeriodChangedCommand { get; private set; }
        public ICommand ViewStatementCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public StatementHistoryViewModel()
        {
            // Builds the initial label in the form "Current Month (01 <month> - <day> <month>)",
            // taken from the device clock when the object is constructed.
            _statementDate = "Current Month (01 "
                            + DateTime.Now.ToString("MMM")
                            + " - "
                            + DateTime.Now.ToString("dd MMM") + ")";
            _statementHistory = new ObservableCollection<LOCStatement>();
            TransactionsHistory = new ObservableCollection<AchTransactionModel>();

            StatementPeriodChangedCommand = new Command<string>(ExecuteStatementPeriodChangedCommand);
            ViewStatementCommand = new Command<LOCStatement>(async (LOCStatement obj) => await ExecuteViewStatementCommand(obj));
            CancelCommand = new Command(() => ExecuteCancelCommand());
        }

        public async Task GetLoadStatements()
        {
            IsBusy = true;
            var statementsResponse = await App.ServiceManager.GetStatements(LoanModel?.LoanID);
            if (statementsResponse != null && statementsResponse.Count > 0)
            {
                var _sthistory = statementsResponse.ToList();
                // The service order is reversed before being kept, and both AllStatements and
                // StatementHistory start from that reversed list.
                _sthistory.Reverse();
                AllStatements = _sthistory;
                StatementHistory = new ObservableCollection<LOCStatement>(_sthistory);

                // When the response is empty or null, this flag and the collection keep their
                // previous values.
                IsStatementHistoryAvailable = StatementHistory != null && StatementHistory.Count > 0;
            }

            var transactionsResponse = await App.ServiceManager.GetAchTransactionHistory(LoanModel.LoanID);
            if (transactionsResponse != null && transactionsResponse.Count > 0)
            {
                // Transactions whose ReturnCode equals "R01" are dropped, and all others are kept.
                var res = transactionsResponse.Where(x => x.ReturnCode != "R01");
                if (res != null)
                {
                    var transactionList = res.ToList();
                    if (transactionList != null && transactionList.Count > 0)
                    {
                        // Each kept transaction gets the loan's LoanType copied onto it before the
                        // collection is built.
                        transactionList.ForEach(x =>
                        {
                            x.LoanType = LoanModel.LoanType;
                        });
                        TransactionsHistory = new ObservableCollection<AchTransactionModel>(transactionList);

                        IsTransactionsHistoryAvailable = TransactionsHistory != null && TransactionsHistory.Count > 0;
                    }
                }
            }
            IsBusy = false;
        }
        public LoanModel LoanModel
        {
            get => _loanModel;
            set => SetProperty(ref _loanModel, value);
        }
        public string StatementDate
        {
            get => _statementDate;
            set => SetProperty(ref _statementDate, value);
        }
        public int StatementSelPeriod
        {
            get => _statementSelPeriod;
            set => SetProperty(ref _statementSelPeriod, value);
        }
        public bool IsStatementHistoryAvailable
        {
            get => _isStatementHistoryAvailable;
            set => SetProperty(ref _isStatementHistoryAvailable, value);
        }
        public ObservableCollection<LOCStatement> StatementHistory
        {
            get => _statementHistory;
            set => SetProperty(ref _statementHistory, value);
        }
        public bool IsTransactionsHistoryAvailable
        {
            get => _isTransactionsHistoryAvailable;
            set => SetProperty(ref _isTransactionsHistoryAvailable, value);
        }
        public ObservableCollection<AchTransactionModel> TransactionsHistory
        {
            get => _transactionsHistory;
            set => SetProperty(ref _transactionsHistory, value);
        }
        private void ExecuteStatementPeriodChangedCommand(string selectedOption)
        {
            // With no loaded statements the command does nothing, and the shown list is left as it
            // is.
            if (AllStatements != null && AllStatements.Count > 0)
            {
                List<LOCStatement> locHistory = new List<LOCStatement>();
                switch (selectedOption)
                {
                    case "Current Month":
                        // AddDays(-Day) lands on the last day of the previous month at the current
                        // time of day. For example, on the 15th it subtracts 15 days, and only
                        // statements due after that moment are kept.
                        locHistory = AllStatements
                                        .Where(x => x.OrigDueDate > DateTime.Now.AddDays(-DateTime.Now.Day))
                                        .ToList();
                        break;
                    case "Last Month":
                        // AddMonths(-1) keeps the day number where possible. On the 15th this
                        // keeps statements due after the 15th of the previous month, which is a
                        // rolling window rather than the previous calendar month.
                        locHistory = AllStatements
                                        .Where(x => x.OrigDueDate > DateTime.Now.AddMonths(-1))
                                        .ToList();
                        break;
                    case "Last 3 Months":
                        locHistory = AllStatements
                                        .Where(x => x.OrigDueDate > DateTime.Now.AddMonths(-3))
                                        .ToList();
                        break;
                    case "Last 6 Months":
                        locHistory = AllStatements
                                        .Where(x => x.OrigDueDate > DateTime.Now.AddMonths(-6))
                                        .ToList();
                        break;
                    case "Last 1 Year":
                        locHistory = AllStatements
                                        .Where(x => x.OrigDueDate > DateTime.Now.AddYears(-1))
                                        .ToList();
                        break;
                    default:
                        // Any other option, including an unrecognised string, shows the whole
                        // list. Here locHistory refers to AllStatements itself, and the new
                        // ObservableCollection copies its items.
                        locHistory = AllStatements;
                        break;
                }
                StatementHistory = new ObservableCollection<LOCStatement>(locHistory);
            }
        }

        private async Task ExecuteViewStatementCommand(LOCStatement statement)
        {
            // The PDF page is pushed before the popup is popped, so the statement page is already
            // on the stack when the popup closes.
            await Application.Current.MainPage.Navigation.PushAsync(new StatementPDFView(statement));
            await PopupNavigation.Instance.PopAsync();
        }
        private void ExecuteCancelCommand()
        {
            PopupNavigation.Instance.PopAsync();
        }
    }
}
