/*
 * Drives signing the contract that moves a payday loan's due date to Date. Initialize posts Date
 * for LoanID to get the contract, fills SectionList and sets IsCardExists when the customer has
 * saved cards. ExecuteSignCommand checks the typed names against Cust and requires SignedDocs.
 * When a saved card exists and the authorization section's second option is unticked, it opens a
 * nudge instead of submitting; otherwise it sends an ExtendLoanDTO. The nudge answers through
 * NudgeFundingCommand: "YES" closes it, and any other value resubmits with the nudge check
 * skipped. Date, LoanID and Cust must be set before Initialize or signing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class PaydayDueDateExtensionDocViewModel : BaseViewModel
    {
        /// <summary>
        /// This backs the Customer property and is created in the constructor, so that property
        /// starts non-null.
        /// </summary>
        private DocumentModel _customer;
        private ContractsModel _contract;
        public Customer _cust;
        private string _firstName;
        private string _lastName;
        private ObservableCollection<Section> _sections;


        public DateTime Date { get; set; }
        public int LoanID { get; set; }
        public string Cont { get; set; }
        public bool SignedDocs { get; set; }
        public ICommand SignCommand { get; private set; }
        public ICommand NudgeFundingCommand { get; private set; }


        public PaydayDueDateExtensionDocViewModel()
        {
            _customer = new DocumentModel();
            SignCommand = new Command(async () => await ExecuteSignCommand());
            NudgeFundingCommand = new Command<string>(ExecuteNudgeFundingCommand);
        }

        public DocumentModel Customer
        {
            get { return _customer; }
            set => SetProperty(ref _customer, value);
        }

        public ContractsModel Contract
        {
            get { return _contract; }
            set => SetProperty(ref _contract, value);
        }

        public Customer Cust
        {
            get { return _cust; }
            set => SetProperty(ref _cust, value);
        }


        public string FirstName
        {
            get { return _firstName; }
            set => SetProperty(ref _firstName, value);
        }


        public string LastName
        {
            get { return _lastName; }
            set => SetProperty(ref _lastName, value);
        }


        public ObservableCollection<Section> SectionList
        {
            get { return _sections; }
            set => SetProperty(ref _sections, value);
        }
        /// <summary>
        /// Once the nudge has resubmitted, this flag stays true for the life of the instance, so
        /// later sign attempts skip the nudge check.
        /// </summary>
        bool IsExecutedFromNodge = false;

        private bool _isNudgeOpened;

        public bool IsNudgeOpened
        {
            get { return _isNudgeOpened; }
            set => SetProperty(ref _isNudgeOpened, value);
        }


        private bool _isCardExists;

        public bool IsCardExists
        {
            get { return _isCardExists; }
            set => SetProperty(ref _isCardExists, value);
        }

        public async Task Initialize()
        {
            try
            {
                // The backing field is set directly, without change notification, so SectionList
                // reads as empty if the contract call below fails.
                _sections = new ObservableCollection<Section>();
                DueOrExtDateModel model = new DueOrExtDateModel();
                model.dueDate = Date;
                Contract = await App.ServiceManager.PostPaydayExtensionsAsync(LoanID, model);
                // If Contract or its Sections is null, this throws, and the catch swallows it,
                // leaving the empty list from above.
                SectionList = new ObservableCollection<Section>(Contract.Sections);
                // IsCardExists is only ever set to true here, never cleared.
                if (Utils.CustomerInfo.CreditCards != null && Utils.CustomerInfo.CreditCards.Count > 0)
                {
                    IsCardExists = true;
                }
            }
            catch (Exception ex)
            {
                var msg = ex;
            }
        }


        /// <summary>
        /// This is async void because Command&lt;string&gt; takes a plain action;
        /// ExecuteSignCommand catches its own exceptions.
        /// </summary>
        private async void ExecuteNudgeFundingCommand(string value)
        {
            // Only the exact text "YES" closes the nudge without submitting; any other value, null
            // included, goes on to submit.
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
                if (IsBusy)
                    return;

                IsBusy = true;

                if (string.IsNullOrEmpty(LastName) || string.IsNullOrEmpty(FirstName))
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Sign", "Please make sure your name is signed", "OK");
                    return;

                }

                if (!string.IsNullOrEmpty(LastName) || !string.IsNullOrEmpty(FirstName))
                {
                    // Only trailing whitespace is trimmed, and case is ignored under the current
                    // culture, so "john " matches "John" but " john" does not. A null Cust throws
                    // here and ends in the catch alert.
                    if (!FirstName.TrimEnd().Equals(Cust.FirstName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase) || !LastName.TrimEnd().Equals(Cust.LastName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert("Mismatch", "Please make sure you sign the correct names. Names are case sensitive", "OK");
                        return;
                    }
                }




                // SignedDocs is set by the page and cleared after every submission attempt, so it
                // must be set again before each retry.
                if (!SignedDocs)
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Check Button", "Please check all radio buttons", "OK");
                    return;
                }


                // The authorization section is the first section that has any options. A section
                // whose options is null throws on Count.
                var authorizationSection = SectionList.FirstOrDefault(x => x.options.Count > 0);

                if (authorizationSection != null && !IsExecutedFromNodge && IsCardExists)
                {
                    if (authorizationSection.options.FirstOrDefault(x => x.isChecked == false) != null)
                    {
                        // The nudge opens only when the second option is unticked. For example,
                        // [ticked, unticked] opens the nudge and [unticked, ticked] submits. A
                        // section with one option throws on the index and ends in the catch.
                        if (!authorizationSection.options[1].isChecked)
                        {
                            IsNudgeOpened = true;
                            IsBusy = false;
                            return;
                        }
                    }
                }


                IsNudgeOpened = false;
                // The signature is built from Cust's names, not the typed ones. Only the first
                // contract section is sent, marked checked, with its options as the user left
                // them.
                ExtendLoanDTO loanModel = new ExtendLoanDTO
                {
                    DueDate = Date,
                    Signature = Cust.FirstName + " " + Cust.LastName,
                    Contract = new ContractsModel
                    {
                        isSigned = true,
                        signature = Cust.FirstName + " " + Cust.LastName,
                        Sections = new List<Section>()
                        {
                            new Section
                            {
                                isChecked = true,
                                sectionID = Contract.Sections[0].sectionID,
                                options = Contract.Sections[0].options,
                                contract = Contract.Sections[0].contract
                            }
                        }
                    }
                };

                var result = await App.ServiceManager.PaydayExtensionsAsync(LoanID, loanModel);

                // Success is exactly the reply "OK". The loaded flag is cleared before the page is
                // popped and "GetLoadLoans" is sent, so listeners reload fresh data.
                if (result == "OK")
                {
                    Utils.IsLoansLoaded = false;
                    await Application.Current.MainPage.Navigation.PopAsync();
                    MessagingCenter.Send<object>(this, "GetLoadLoans");
                    await Application.Current.MainPage.DisplayAlert("Success!", "Due date changed successfully.", "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Failed", "There was a problem changing the due date", "OK");
                }
                SignedDocs = false;
                IsBusy = false;

            }
            catch (Exception ex)
            {
                var msg = ex;

                SignedDocs = false;
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Failed", "There was a problem changing the due date", "OK");
            }
        }
    }
}
