/*
 * Drives the loan-contract signing screen. It loads a contract for a pending application, checks
 * the typed name and the consent flag, may pause on a funding nudge, and then posts the signed
 * contract. Initialize builds a contract from the military check and the queue entry, while
 * GetLoadPaymentPlanContract loads a payment-plan contract directly; either one fills Contract,
 * SectionList and IsCardExists. CustLoan and Cust must be set before loading and signing.
 * ExecuteSignCommand picks the endpoint by CustLoan.ApplicationType and LoanType, and on success
 * it pops the page and broadcasts GetLoadLoans.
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
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class LoanContractsViewModel : BaseViewModel
    {
        public string MyRadioBtn { get; set; }
        string _fname;
        string _lname;
        DocumentModel _customer;
        Customer _cust;
        public string btnChecked { get; set; }
        /// <summary>
        /// Set from outside this class; ExecuteSignCommand refuses to go on while it is false.
        /// </summary>
        public bool SignedDocs { get; set; }
        ObservableCollection<Section> _Sections;
        public string Cont { get; set; }
        public List<string> SelectedList { get; set; }
        public ContractsModel Contract { get; set; }
        /// <summary>
        /// Queue entry set by Initialize. Its amount and loanConfigID go into both the unsigned
        /// contract request and the signed ContractBody for non-payment-plan applications.
        /// </summary>
        public QueueModelDTO qModelDto { get; set; }
        /// <summary>
        /// Set only by a non-YES nudge answer and never cleared here. Once set, every later
        /// ExecuteSignCommand call on this instance skips the funding nudge.
        /// </summary>
        bool IsExecutedFromNodge;
        public PendingApplication CustLoan { get; set; }
        /// <summary>
        /// Fetched in Initialize and sent again with the signed non-payment-plan contract;
        /// payment-plan loading leaves it unset.
        /// </summary>
        MilitaryCheck MilitaryCheck;

        bool _isNudgeOpened;
        /// <summary>
        /// Only ever set to true, once the customer info holds at least one credit card; the nudge
        /// can open only while it is true.
        /// </summary>
        bool _isCardExists;
        public ICommand SignCommand { get; private set; }
        /// <summary>
        /// A new Command is built each time this property is read. The argument "YES" only hides
        /// the nudge; any other value, null included, retries signing with the nudge check
        /// bypassed.
        /// </summary>
        public ICommand NudgeFundingCommand => new Command<string>(ExecuteNudgeFundingCommand);
        private async void ExecuteNudgeFundingCommand(string value)
        {
            if (value == "YES")
            {
                IsNudgeOpened = false;
            }
            else
            {
                IsExecutedFromNodge = true;
                // The first attempt cleared IsBusy when it opened the nudge, so the busy guard
                // does not reject this retry.
                await ExecuteSignCommand();
            }
        }

        public LoanContractsViewModel()
        {
            SignCommand = new Command(async () => await ExecuteSignCommand());
        }

        public string FirstName
        {
            get => _fname;
            set => SetProperty(ref _fname, value);
        }


        public string LastName
        {
            get => _lname;
            set => SetProperty(ref _lname, value);
        }

        public DocumentModel Customer
        {
            get => _customer;
            set => SetProperty(ref _customer, value);
        }
        public Customer Cust
        {
            get => _cust;
            set => SetProperty(ref _cust, value);
        }
        public ObservableCollection<Section> SectionList
        {
            get => _Sections;
            set => SetProperty(ref _Sections, value);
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
        /// Loads the military check, the queue entry for CustLoan, and then the contract built from
        /// that queue entry's amount and loan config, always with no discount. CustLoan must be set
        /// before this is called. Any failure is shown to the user in an alert and leaves Contract
        /// and SectionList unset.
        /// </summary>
        public async Task Initialize()
        {
            try
            {
                MilitaryCheck = await App.ServiceManager.GetMilitaryCheckAsync();
                qModelDto = await App.ServiceManager.GetQueueAsync(CustLoan.AppID, CustLoan.LoanType);
                var c = new QueueContractsModel()
                {
                    Amount = qModelDto.amount,
                    MilitaryCheck = MilitaryCheck,
                    PowerID = Utils.PowerId,
                    LoanConfigID = qModelDto.loanConfigID,
                    Discount = new Discount()
                    {
                        Code = null,
                        Type = "None",
                        Amount = 0,
                        DiscountID = 0,
                        Rate = 0
                    }
                };
                // PostQueueContracts may return null; SectionList then keeps its previous value.
                Contract = await App.ServiceManager.PostQueueContracts(c);
                if (Contract != null)
                {
                    SectionList = new ObservableCollection<Section>(Contract.Sections);
                }
                // Enables the funding nudge in ExecuteSignCommand. With no cards the flag is left
                // as it was, not cleared.
                if (Utils.CustomerInfo.CreditCards != null && Utils.CustomerInfo.CreditCards.Count > 0)
                {
                    IsCardExists = true;
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", "The contract could not be loaded. Please try again later.", "OK");
            }
        }

        /// <summary>
        /// Payment-plan counterpart of Initialize. It loads the contract by AppID and LoanType,
        /// with no military check or queue entry, and it has no try/catch, so failures propagate to
        /// the caller.
        /// </summary>
        public async Task GetLoadPaymentPlanContract(PendingApplication application)
        {
            Contract = await App.ServiceManager.GetPaymentPlanContractsAsync(application.AppID, application.LoanType);
            if (Contract != null)
            {
                SectionList = new ObservableCollection<Section>(Contract.Sections);
            }
            if (Utils.CustomerInfo.CreditCards != null && Utils.CustomerInfo.CreditCards.Count > 0)
            {
                IsCardExists = true;
            }
        }

        /// <summary>
        /// Checks run in this order: busy guard, typed names present, typed names match Cust,
        /// SignedDocs, then the funding nudge. Each early exit clears IsBusy before returning. Any
        /// exception is swallowed after IsBusy is cleared, with no alert.
        /// </summary>
        public async Task ExecuteSignCommand()
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;
                if (string.IsNullOrEmpty(FirstName) || string.IsNullOrEmpty(LastName))
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Sign", "Please make sure your name is signed", "OK");
                    return;
                }

                if (!string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(LastName))
                {
                    // Only trailing spaces are trimmed and case is ignored in the current culture.
                    // For example, "Smith " matches "smith", but " Smith" does not.
                    if (!FirstName.TrimEnd().Equals(Cust.FirstName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase) ||
                        !LastName.TrimEnd().Equals(Cust.LastName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase))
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
                // Only the first section that has any options is looked at for the nudge.
                var section = SectionList.FirstOrDefault(x => x.options.Count > 0);

                if (section != null && !IsExecutedFromNodge && IsCardExists)
                {
                    if (section.options.FirstOrDefault(x => x.isChecked == false) != null)
                    {
                        // The nudge opens only when the second option of that section is
                        // unchecked, a card exists, and the call did not come from the nudge.
                        if (section.options[1].isChecked == false)
                        {
                            //show funding nudge
                            IsNudgeOpened = true;
                            IsBusy = false;
                            return;
                        }
                    }
                }

                IsNudgeOpened = false;

                // Every section is marked checked before sending, so the submitted contract
                // reports all sections as agreed.
                var contractsections = Contract.Sections;
                for (int i = 0; i < Contract.Sections.Count; i++)
                {
                    contractsections[i].isChecked = true;
                }



                // The non-payment-plan branch reads qModelDto and MilitaryCheck, so Initialize
                // must have run first. The payment-plan branch needs only the sections and the
                // signature.
                if (CustLoan.ApplicationType != "PaymentPlan")
                {
                    var c = new ContractBody()
                    {
                        amount = qModelDto.amount,
                        Signature = Cust.FirstName + " " + Cust.LastName,
                        militaryCheck = MilitaryCheck,
                        Contract = new Contract()
                        {
                            isSigned = true,
                            sections = contractsections,
                            discount = new Discount() { Code = null, Type = "None", Amount = 0, DiscountID = 0, Rate = 0 }
                        }
                        ,
                        loanConfigID = qModelDto.loanConfigID,
                        powerID = Utils.PowerId
                    };
                    // Only Payday and InterestBearing are handled here. Any other LoanType posts
                    // nothing and falls through to the IsBusy reset below.
                    if (CustLoan.LoanType == "Payday")
                    {
                        string FinalResult = await App.ServiceManager.PostSignedQueueContract(CustLoan.AppID, c);
                        // The endpoint's reply counts as success only when it equals "OK"; any
                        // other text is shown as the failure message.
                        if (FinalResult == "OK")
                        {
                            // On success the loans flag is cleared, the page is popped, and
                            // GetLoadLoans is broadcast before the success alert is shown.
                            Utils.IsLoansLoaded = false;
                            await Application.Current.MainPage.Navigation.PopAsync();
                            MessagingCenter.Send<object>(this, "GetLoadLoans");
                            await Application.Current.MainPage.DisplayAlert("Success!", "Your loan documents have been signed successfully!", "OK");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Failed", FinalResult, "OK");
                        }
                        IsBusy = false;
                    }
                    else if (CustLoan.LoanType == "InterestBearing")
                    {
                        string FinalResult = await App.ServiceManager.PostSignedTransContract(CustLoan.AppID, c);
                        if (FinalResult == "OK")
                        {
                            Utils.IsLoansLoaded = false;
                            await Application.Current.MainPage.Navigation.PopAsync();
                            MessagingCenter.Send<object>(this, "GetLoadLoans");
                            await Application.Current.MainPage.DisplayAlert("Success!", "Your loan documents have been signed successfully!", "OK");
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Failed", FinalResult, "OK");
                        }
                    }
                }
                else
                {
                    var c = new PaymentPlanContract()
                    {
                        Sections = contractsections,
                        Signature = Cust.FirstName + " " + Cust.LastName
                    };
                    // The payment-plan signing call is keyed by AppID and LoanType and uses the
                    // same "OK" success test as the loan branches.
                    string FinalResult = await App.ServiceManager.SignPaymentPlanContractsAsync(CustLoan.AppID, CustLoan.LoanType, c);
                    if (FinalResult == "OK")
                    {
                        Utils.IsLoansLoaded = false;
                        await Application.Current.MainPage.Navigation.PopAsync();
                        MessagingCenter.Send<object>(this, "GetLoadLoans");
                        await Application.Current.MainPage.DisplayAlert("Thank You!", "Your loan documents have been signed.", "OK");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Failed", FinalResult, "OK");
                    }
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
