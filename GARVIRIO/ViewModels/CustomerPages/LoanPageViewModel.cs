/*
 * Backs the loan page. It chooses which due-date change popup to show for LoanModel, saves a card,
 * loads a new-loan contract and cancels a pending application. ExecuteGetLoanOptionCommand fetches
 * the loan options and matches a statement option to the current due date to learn whether that
 * date can be extended. LoadNewLoanContractAsync pairs a fresh military check with Amount to
 * request a contract and exposes its sections through ContractsCollection.
 * ExecuteCancelLoanCommand requires Notes as the reason and, on success, closes the popup and
 * broadcasts GetLoadLoans.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.Views;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class LoanPageViewModel : BaseViewModel
    {
        string _notes;
        double _amount;
        BasicLoan _loanModel;
        CreditCard _creditCard;
        public int AppID { get; set; }
        public string LoanType { get; set; }
        /// <summary>
        /// Sent together with Notes when the application is cancelled.
        /// </summary>
        public PendingApplication PendingApplication { get; set; }
        ContractsModel _contract;
        MilitaryCheck _militaryCheck;
        ObservableCollection<Section> _contractsCollection;
        public bool IsExecutedFromNodge = false;

        bool _isNudgeOpened;
        bool _isCardExists;

        public ICommand GetLoanOptionCommand { get; private set; }
        public ICommand CancelLoanCommand { get; private set; }

        public LoanPageViewModel()
        {
            // The loan, card, contract and military-check objects start as empty instances rather
            // than null, so members bound to them can be read before anything is assigned.
            _loanModel = new BasicLoan();
            _creditCard = new CreditCard();
            _contract = new ContractsModel();
            _militaryCheck = new MilitaryCheck();

            GetLoanOptionCommand = new Command(async () => await ExecuteGetLoanOptionCommand());
            CancelLoanCommand = new Command(async () => await ExecuteCancelLoanCommand());
        }

        public string Notes
        {
            get => _notes;
            set => SetProperty(ref _notes, value);
        }


        public double Amount
        {
            get => _amount;
            set => SetProperty(ref _amount, value);
        }

        public ContractsModel Contract
        {
            get => _contract;
            set => SetProperty(ref _contract, value);
        }



        public ObservableCollection<Section> ContractsCollection
        {
            get => _contractsCollection;
            set => SetProperty(ref _contractsCollection, value);
        }

        public BasicLoan LoanModel
        {
            get => _loanModel;
            set => SetProperty(ref _loanModel, value);
        }
        public CreditCard CreditCard
        {
            get => _creditCard;
            set => SetProperty(ref _creditCard, value);
        }
        public MilitaryCheck MilitaryCheck
        {
            get => _militaryCheck;
            set => SetProperty(ref _militaryCheck, value);
        }
        public bool IsNudgeOpened
        {
            get => _isNudgeOpened;
            set => SetProperty(ref _isNudgeOpened, value);
        }
        public bool IsCardExists
        {
            get => _isCardExists;
            set => SetProperty(ref _isCardExists, value);
        }


        /// <summary>
        /// Any exception, including a LoanModel with no payables or an options call that fails, is
        /// swallowed and no popup is shown.
        /// </summary>
        public async Task ExecuteGetLoanOptionCommand()
        {
            try
            {
                var loanOptions = await App.ServiceManager.GetLoanOptions(this.LoanModel);
                // For Payday loans the date to match is the first payable's due date.
                DateTime paymentUntildate = this.LoanModel.Payables[0].DueDate;
                if (LoanModel.LoanType == "InterestBearing" || LoanModel.LoanType == "Installment")
                {
                    // The list from WithPayablesDueSoFar is reversed, so index 0 becomes its last
                    // entry. For example, payables due on the 1st, 15th and 29th give the 29th.
                    List<GARVIRIO.Models.Payable> payables = GARVIRIO.Helpers.Utils.WithPayablesDueSoFar(LoanModel).Payables;
                    payables.Reverse();
                    paymentUntildate = payables[0].DueDate;
                }

                // Looks up the statement option whose original due date equals that date; when
                // none matches, canExtend is false.
                var canExtend = loanOptions.StatementOptions.Find(x => x.OrigDueDate == paymentUntildate)?.CanExtend ?? false;
                if (canExtend && this.LoanModel.LoanType == "Payday")
                {
                    await Application.Current.MainPage.Navigation.PushPopupAsync(new GARVIRIO.Views.PaydayPage(paymentUntildate, this.LoanModel.LoanID, loanOptions));
                }
                else if (canExtend && (LoanModel.LoanType == "InterestBearing" || LoanModel.LoanType == "Installment"))
                {
                    await Application.Current.MainPage.Navigation.PushPopupAsync(new GARVIRIO.Views.InstallmentPage(paymentUntildate, this.LoanModel.LoanID, this.LoanModel, loanOptions));
                }
                else
                {
                    // When canExtend is true but the loan type is none of the three handled above,
                    // no popup is shown.
                    if (!canExtend)
                    {
                        await Application.Current.MainPage.Navigation.PushPopupAsync(new CannotChangeDueDatePage(this.LoanModel));
                    }
                }
            }
            catch(Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns true only when AddOrEditCard replies exactly "Successful". Any other reply shows
        /// a failure alert and returns false; an exception returns false with no alert.
        /// </summary>
        public async Task<bool> ExecuteAddCard()
        {
            try
            {
                if (await App.ServiceManager.AddOrEditCard(CreditCard) == "Successful")
                {
                    await Application.Current.MainPage.DisplayAlert("Card", "Card added successfully", "OK");
                    return true;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Card", "Saving your card failed. You can try saving again or continue with payment", "OK");
                    return false;
                }
            }
            catch { return false; }
        }

        public async Task<ObservableCollection<Section>> LoadNewLoanContractAsync()
        {
            try
            {
                // Sets the backing field directly, so no change notification fires until the
                // property is replaced on success.
                this._contractsCollection = new ObservableCollection<Section>();
                this.MilitaryCheck = await App.ServiceManager.GetMilitaryCheckAsync();
                var newLoanModel = new ApplyLoanModel()
                {
                    amount = Convert.ToDecimal(Amount),
                    militaryCheck = this.MilitaryCheck,
                    powerID = Utils.PowerId,
                    loanConfigID = 701,
                    discount = null
                };

                // A null contract and an exception both end with the same failure alert and a null
                // return.
                this.Contract = await App.ServiceManager.PostCustomerNewLoanContracts(newLoanModel);
                if (Contract != null)
                {
                    this.ContractsCollection = new ObservableCollection<Section>(Contract.Sections);
                    return ContractsCollection;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Failed", "Loan contract fail, try again", "OK");
                    return null;
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", "Loan contract fail, try again", "OK");
                return null;
            }
        }

        public async Task ExecuteCancelLoanCommand()
        {

            try
            {
                if (IsBusy)
                {
                    return;
                }

                IsBusy = true;

                // A cancellation reason in Notes is required; without one no request is made.
                if (!string.IsNullOrEmpty(Notes))
                {
                    string result = await App.ServiceManager.PostCancelApplication(PendingApplication, Notes);
                    if (result == "OK")
                    {
                        Utils.IsLoansLoaded = false;
                        // Closes the top popup, not a page, before GetLoadLoans is broadcast and
                        // the completion alert is shown.
                        await PopupNavigation.Instance.PopAsync(true);
                        MessagingCenter.Send<object>(this, "GetLoadLoans");
                        await Application.Current.MainPage.DisplayAlert("Complete", "Application cancelled successfully.", "OK");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Failed", "Loan cancellation failed, please try again", "OK");
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Invalid Reason", "Cancelation reason required", "OK");
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
            }

        }
    }
}
