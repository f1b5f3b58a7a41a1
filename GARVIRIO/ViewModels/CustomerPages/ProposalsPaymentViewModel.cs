/*
 * Fetches a contract for the plans in PaymentPlanList, shows its sections, and on signing checks
 * the typed names, the checkbox flag and an optional card nudge before posting the plan and
 * leaving the page. GetPaymentContract has to run first, because ExecuteSignCommand reads the
 * SectionList and ContractsModel it fills. IsBusy is the shared guard for both methods. The nudge
 * answer comes back through NudgeFundingCommand, which can start the signing again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GARVIRIO.Models;
using GARVIRIO.Helpers;
using System.Windows.Input;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;

namespace GARVIRIO.ViewModels.CustomerPages
{
    /// <summary>
    /// View model for signing a proposed payment plan, with the same name, checkbox and card-nudge
    /// checks as the addendum flow.
    /// </summary>
    public class ProposalsPaymentViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// Set by the caller before the contract is fetched. The whole list goes to the contract
        /// request and later as the statements, and its first element supplies the loan ID and
        /// type.
        /// </summary>
        private List<PaymentPlan> _paymentPlan;
        private ObservableCollection<Section> _sections;
        private bool _isNudgeOpened;
        private string _fname;
        private string _lname;
        /// <summary>
        /// Set once the user declines the nudge and never reset here, so every later signing
        /// attempt on this instance skips the nudge.
        /// </summary>
        bool IsExecutedFromNodge;
        private bool _isCardExists;
        #endregion
        #region Property
        public List<PaymentPlan> PaymentPlanList { get { return _paymentPlan; } set { SetProperty(ref _paymentPlan, value); } }
        public ObservableCollection<Section> SectionList { get { return _sections; } set { SetProperty(ref _sections, value); } }
        public bool IsNudgeOpened { get { return _isNudgeOpened; } set { SetProperty(ref _isNudgeOpened, value); } }
        public string FirstName { get { return _fname; } set { SetProperty(ref _fname, value); } }
        public string LastName { get { return _lname; } set { SetProperty(ref _lname, value); } }
        /// <summary>
        /// Only ever set to true in GetPaymentContract, so the nudge can open only after that
        /// method has run.
        /// </summary>
        public bool IsCardExists { get { return _isCardExists; } set { SetProperty(ref _isCardExists, value); } }
        /// <summary>
        /// Source value sent with the plan; it defaults to 1.
        /// </summary>
        public int SelectedProposal { get; set; } = 1;
        #endregion
        #region Constructor
        public ProposalsPaymentViewModel()
        {
            PaymentPlanList = new List<PaymentPlan>();
            SectionList = new ObservableCollection<Section>();
        }
        #endregion
        #region Commands
        public ICommand NudgeFundingCommand { get { return new Command<string>(ExecuteNudgeFundingCommand); } }
        /// <summary>
        /// Each read of this property, like NudgeFundingCommand, builds a new Command, and neither
        /// passes a CanExecute check.
        /// </summary>
        public ICommand SignCommand
        {
            get
            {
                return new Command(async () => await ExecuteSignCommand());
            }
        }
        /// <summary>
        /// Set from the view; signing stops with the checkbox alert while it is false.
        /// </summary>
        public bool SignedDocs { get; set; }
        public List<string> SelectedList { get; set; }
        public ContractsModel ContractsModel { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Card presence is read before the contract is fetched, so the nudge state is ready when
        /// sections appear.
        /// </summary>
        public async Task GetPaymentContract()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            if (Utils.CustomerInfo.CreditCards != null && Utils.CustomerInfo.CreditCards.Count > 0)
            {
                IsCardExists = true;
            }
            ContractsModel = await App.ServiceManager.GetPaymentPlanContracts(PaymentPlanList);
            // A new collection is built from the contract's sections, and the nudge check reads
            // this collection.
            SectionList = new ObservableCollection<Section>(ContractsModel.Sections);
            IsBusy = false;
        }

        /// <summary>
        /// "YES" only closes the nudge. Any other value marks the nudge as answered and signs
        /// again; ExecuteSignCommand catches its own exceptions, so this async void handler is left
        /// with none.
        /// </summary>
        private async void ExecuteNudgeFundingCommand(string value)
        {
            if (value == "YES")
            {
                IsNudgeOpened = false;
            }
            else
            {
                IsExecutedFromNodge = true;
                await ExecuteSignCommand();
            }
        }
        public async Task ExecuteSignCommand()
        {
            try
            {
                // A tap that arrives while the contract is loading or a signing is still running
                // is ignored without any message.
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;
                if (string.IsNullOrEmpty(LastName) || string.IsNullOrEmpty(FirstName))
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Sign", "Please make sure your name is signed", "OK");
                    return;
                }
                if (!(string.IsNullOrEmpty(LastName) || string.IsNullOrEmpty(FirstName)))
                {
                    // Here the typed names are trimmed but the stored names are not, so a stored
                    // name with trailing spaces never matches.
                    if (!Utils.CustomerInfo.FirstName.Equals(FirstName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase) ||
                        !Utils.CustomerInfo.LastName.Equals(LastName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert("Mismatch", "Please make sure you sign the correct names.", "OK");
                        return;
                    }
                }

                if (!SignedDocs)
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Check Button", "Please check all radio buttons", "OK");
                    return;
                }

                // Example: options [checked, unchecked] open the nudge, but [unchecked, checked]
                // do not, because the second option is checked. With only one option, the [1]
                // index throws and the catch shows the failure alert.
                var authorizationSection = SectionList.FirstOrDefault(x => x.options.Count > 0);
                if (authorizationSection != null && !IsExecutedFromNodge && IsCardExists)
                {
                    if (authorizationSection.options.FirstOrDefault(x => !x.isChecked) != null && !authorizationSection.options[1].isChecked)
                    {
                        // IsBusy is cleared so the retry from NudgeFundingCommand passes the busy
                        // guard.
                        IsNudgeOpened = true;
                        IsBusy = false;
                        return;
                    }
                }

                IsNudgeOpened = false;

                // Loan ID and type come from the first plan, and the whole list is sent as
                // statements. An empty list throws here and the catch clears IsBusy and shows an alert.
                PTPPaymentPlan NewFixedPaymentPlanDTO = new PTPPaymentPlan() { AllowCollections = false, Contract = ContractsModel, LoanID = PaymentPlanList[0].LoanID, LoanType = PaymentPlanList[0].LoanType, PowerID = Utils.PowerId, Signature = Utils.CustomerInfo.FirstName + " " + Utils.CustomerInfo.LastName, Source = SelectedProposal, Statements = PaymentPlanList, Status = "Active", WaiveFee = 0 };
                // The contract is sent exactly as fetched, and none of its sections' isChecked
                // flags are changed here.
                var result = await App.ServiceManager.GetSignPaymentPlansContract(NewFixedPaymentPlanDTO);
                // This endpoint reports success with an empty or null string; any other text is
                // the error to show.
                if (string.IsNullOrEmpty(result))
                {
                    // The promo code is cleared and IsLoansLoaded is reset so the loan list is
                    // fetched again. The page is popped before the GetLoadLoans message is sent.
                    Utils.PromoCode = string.Empty;
                    Utils.IsLoansLoaded = false;
                    await Application.Current.MainPage.Navigation.PopAsync();
                    MessagingCenter.Send<object>(this, "GetLoadLoans");
                    await Application.Current.MainPage.DisplayAlert("Success!", "Your loan documents have been signed successfully!", "OK");
                    // The signing popup is closed after the page pop and the success alert.
                    await PopupNavigation.Instance.PopAsync();
                }
                else
                {
                    // On failure the page stays open and IsBusy is cleared below, so the user can
                    // sign again.
                    await Application.Current.MainPage.DisplayAlert("Failed", result, "OK");
                }
                IsBusy = false;
            }
            catch (Exception)
            {
                // Any exception, such as the options index or a missing first plan, ends here with
                // the generic failure alert.
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Failed", "The payment plan could not be signed. Please try again.", "OK");
            }

        }
        #endregion
    }
}
