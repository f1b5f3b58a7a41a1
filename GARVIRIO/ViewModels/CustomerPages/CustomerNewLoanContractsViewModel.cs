/*
 * Loads a loan contract for the Amount and LoanType set on it, then checks the customer's typed
 * signature and posts the signed contract. Initialize picks a loan configuration ID from the
 * customer's location and loan type. It then asks App.ServiceManager for the contract sections and
 * notes whether the customer has saved cards. ExecuteSignCommand reads the typed names, Cust,
 * SignedDocs and those sections. It may stop to open a funding nudge, whose answer comes back
 * through NudgeFundingCommand and runs signing again. IsBusy is shared by both flows and stops a
 * sign run from starting while another run or loading is in progress.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.Models.LOC.Enums;
using GARVIRIO.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class CustomerNewLoanContractsViewModel : BaseViewModel
    {
        #region Public Properties     
        public string BtnChecked { get; set; }
        private string _fname;
        private string _lname;
        private DocumentModel _customer;
        /// <summary>
        /// Public backing field for Cust; writing it directly skips the change notification that
        /// the property raises.
        /// </summary>
        public Customer _cust;
        public decimal Amount { get; set; }
        public MilitaryCheck MilitaryCheck { get; set; }
        public LoanType LoanType { get; set; }
        private ObservableCollection<Section> _sections;
        public List<string> SelectedList { get; set; }
        public string Cont { get; set; }
        public int LoanConfigID { get; set; }
        /// <summary>
        /// Set only when the nudge is answered with anything but "YES"; while true,
        /// ExecuteSignCommand skips the nudge check. Nothing in this class clears it, so later sign
        /// attempts skip the nudge too.
        /// </summary>
        bool IsExecutedFromNodge = false;

        private bool _isNudgeOpened;
        private ContractsModel _contract;
        private bool _isCardExists = false;

        public string FirstName
        {
            get
            {
                return _fname;
            }
            set
            {
                SetProperty(ref _fname, value);
            }
        }
        public string LastName
        {
            get
            {
                return _lname;
            }
            set
            {
                SetProperty(ref _lname, value);
            }
        }

        public DocumentModel Customer
        {
            get
            {
                return _customer;
            }
            set
            {
                SetProperty(ref _customer, value);
            }
        }
        public Customer Cust
        {
            get
            {
                return _cust;
            }
            set
            {
                SetProperty(ref _cust, value);
            }
        }

        public ObservableCollection<Section> SectionList
        {
            get
            {
                return _sections;
            }
            set
            {
                SetProperty(ref _sections, value);
            }
        }
        public bool IsNudgeOpened
        {
            get
            {
                return _isNudgeOpened;
            }
            set
            {
                SetProperty(ref _isNudgeOpened, value);
            }
        }

        /// <summary>
        /// Must be true or signing stops with an alert; this class never sets it.
        /// </summary>
        public bool SignedDocs { get; set; }

        public ContractsModel Contract
        {
            get
            {
                return _contract;
            }
            set
            {
                SetProperty(ref _contract, value);
            }
        }

        public bool IsCardExists
        {
            get
            {
                return _isCardExists;
            }
            set
            {
                SetProperty(ref _isCardExists, value);
            }
        }

        #endregion
        #region Commands
        public ICommand SignCommand { get; private set; }
        #endregion


        #region Constructor
        public CustomerNewLoanContractsViewModel()
        {
            SignCommand = new Command(async () => await ExecuteSignCommand());
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Each read builds a new Command, so two reads of the property give different instances.
        /// </summary>
        public ICommand NudgeFundingCommand
        {
            get
            {
                return new Command<string>(ExecuteNudgeFundingCommand);
            }
        }

        public async System.Threading.Tasks.Task Initialize()
        {
            try
            {
                IsBusy = true;

                // Writes the field directly, so no change is raised. If the service returns no
                // contract, SectionList stays this empty collection and signing finds no
                // authorization section.
                _sections = new ObservableCollection<Section>();

                MilitaryCheck = await App.ServiceManager.GetMilitaryCheckAsync();

                // Examples: Texas with InterestBearing gives 3, Texas with any other type gives
                // 701, and Kansas gives 702. California and every location not listed give 700.
                switch (Utils.CustomerInfo.Location)
                {
                    case Location.California:
                        LoanConfigID = 700;
                        break;


                    case Location.Texas:
                        if (LoanType == LoanType.InterestBearing)
                        {
                            LoanConfigID = 3;
                        }
                        else // PayDay-Loan
                        {
                            LoanConfigID = 701;
                        }
                        break;

                    case Location.Kansas:
                        LoanConfigID = 702;
                        break;
                    default:
                        LoanConfigID = 700;
                        break;
                }

                ApplyLoanModel appLoan = new ApplyLoanModel()
                {
                    amount = Amount,
                    militaryCheck = MilitaryCheck,
                    powerID = Utils.PowerId,
                    loanConfigID = LoanConfigID, 
                    discount = null
                };

                Contract = await App.ServiceManager.PostCustomerNewLoanContracts(appLoan);

                if (Contract != null)
                {
                    SectionList = new ObservableCollection<Section>(Contract.Sections);
                }

                // Only ever switched on here. It lets ExecuteSignCommand open the funding nudge.
                if (Utils.CustomerInfo.CreditCards != null && Utils.CustomerInfo.CreditCards.Count > 0)
                {
                    IsCardExists = true;
                }
                IsBusy = false;
            }
            catch (Exception e1)
            {
                // Any failure while loading clears IsBusy and shows a fixed message; the
                // exception's own text is not shown.
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Failed", "The loan contract could not be loaded. Please try again.", "OK");
            }
        }

        /// <summary>
        /// "YES" just closes the nudge and leaves the user on the page. Any other value marks the
        /// nudge as answered and runs signing again, which now passes the nudge check.
        /// ExecuteSignCommand catches its own exceptions, so none escape this async void method.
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

        public async System.Threading.Tasks.Task ExecuteSignCommand()
        {
            try
            {
                // Returns silently while loading or another sign run holds the flag. Every exit
                // below clears IsBusy again so the next tap can go through.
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

                // The typed names lose only trailing whitespace and are compared
                // case-insensitively under the current culture. So "jane " matches a stored
                // "Jane", but " jane" does not. If Cust is unset, this throws and the catch shows
                // the generic failure alert.
                if (!string.IsNullOrEmpty(LastName) || !string.IsNullOrEmpty(FirstName))
                {
                    if (Cust.FirstName.Equals(FirstName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase) == false || Cust.LastName.Equals(LastName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase) == false)
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert("Mismatch", "Please make sure you sign the correct names.", "OK");
                        return;
                    }
                }

                if (SignedDocs == false)
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Check Button", "Please check all radio buttons", "OK");
                    return;
                }

                // The first section with any options is taken as the authorization section. With a
                // saved card and no earlier nudge answer, the nudge opens when the second option
                // is unchecked. For example, options [checked, unchecked] open the nudge, while
                // [unchecked, checked] go on to signing.
                Section authorizationSection = SectionList.FirstOrDefault(x => x.options.Count > 0);
                if (authorizationSection != null && IsExecutedFromNodge == false && IsCardExists == true)
                {
                    if (authorizationSection.options.FirstOrDefault(o => o.isChecked == false) != null && authorizationSection.options[1].isChecked == false)
                    {
                        IsNudgeOpened = true;
                        IsBusy = false;
                        return;
                    }                    
                }

                IsNudgeOpened = false;

                // This is the same list object as Contract.Sections, not a separate one, so
                // marking every section checked also changes the loaded contract.
                IList<Section> sectionsCopy = Contract.Sections;
                for (int i = 0; i < Contract.Sections.Count; i++)
                {
                    sectionsCopy[i].isChecked = true;
                }
                // The signature is built from Cust's stored names, not the typed ones. The
                // discount code is null when no promo code is saved; the other discount fields are
                // fixed at zero or "None".
                ContractBody cbody = new ContractBody()
                {
                    amount = Amount,
                    Signature = Cust.FirstName + " " + Cust.LastName,
                    militaryCheck = MilitaryCheck,
                    Contract = new Contract() { isSigned = true, sections = sectionsCopy, discount = new Discount { Code = string.IsNullOrEmpty(Utils.PromoCode) ? null : Utils.PromoCode, Type = "None", Amount = 0, DiscountID = 0, Rate = 0 } },
                    loanConfigID = LoanConfigID,  
                    powerID = Utils.PowerId
                };
                // Compares the enum's name as text. A loan type other than these two posts nothing
                // and only clears IsBusy. Only this Payday branch clears the saved promo code
                // after success.
                if (LoanType.ToString() == "Payday")
                {
                    var response = await App.ServiceManager.PostSignedApplicationContract(cbody);
                    if (response == "OK")
                    {
                        Utils.IsLoansLoaded = false;
                        Utils.PromoCode = string.Empty;
                        // Two pages are popped, with "GetLoadLoans" sent between the pops so
                        // subscribers can reload loans. IsLoansLoaded is also reset above. Any
                        // response other than "OK" is shown as the alert text instead.
                        await App.Current.MainPage.Navigation.PopAsync();
                        MessagingCenter.Send<object>(this, "GetLoadLoans");
                        await App.Current.MainPage.Navigation.PopAsync();
                        await Application.Current.MainPage.DisplayAlert("Success!", "Your loan documents have been signed successfully!", "OK");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Failed", response, "OK");
                    }
                }
                else if (LoanType.ToString() == "InterestBearing")
                {
                    var response = await App.ServiceManager.PostSignedApplicationContract(cbody);
                    if (response == "OK")
                    {
                        Utils.IsLoansLoaded = false;
                        await App.Current.MainPage.Navigation.PopAsync();
                        MessagingCenter.Send<object>(this, "GetLoadLoans");
                        await App.Current.MainPage.Navigation.PopAsync();
                        await Application.Current.MainPage.DisplayAlert("Success!", "Your loan documents have been signed successfully!", "OK");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Failed", response, "OK");
                    }
                }
                IsBusy = false;
            }
            catch (Exception e1)
            {
                // Clears IsBusy so the user can try signing again after the fixed failure message.
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Failed", "Your loan documents could not be signed. Please try again.", "OK");
            }
        }
        #endregion
    }
}
