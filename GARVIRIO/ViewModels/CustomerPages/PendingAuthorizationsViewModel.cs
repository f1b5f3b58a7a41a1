/*
 * Loads a pending-change contract for a customer's loan and lets the customer sign it. Initialize
 * fetches the addendum list and uses the first addendum to choose between two contracts: the
 * skip-payment contract for its loan, or the contract built by posting all addenda. Either one
 * fills ContractsModel and SectionList. ExecuteSingCommand, bound as SignCommand, checks the typed
 * names and SignedDocs, and can open a funding nudge first when a card exists; NudgeFundingCommand
 * answers that nudge. The signed sections then go to the endpoint chosen by the same
 * first-addendum test, and an "OK" reply closes the page and asks for loans to reload. IsBusy also
 * guards against running twice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GARVIRIO.Models;
using GARVIRIO.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;
using GARVIRIO.ViewModels.CustomerPages;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class PendingAuthorizationsViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// ExecuteSingCommand compares the typed names against this customer's stored names and
        /// builds the sent signature from them, dereferencing it directly, so it must be set before
        /// signing.
        /// </summary>
        public Models.Customer _cust;
        private DocumentModel _customer;
        private PendingChange _pendingChange;
        private ContractsModel _contract;
        private List<AddendumModel> _addendumList;
        private ObservableCollection<Models.Section> _sectionsList;
        /// <summary>
        /// Only NudgeFundingCommand sets this, when the user answers anything but "YES". No shown
        /// code resets it, so once it is true, later sign attempts on this instance skip the nudge
        /// check.
        /// </summary>
        private bool IsExecutedFromNodge;
        private bool _isNudgeOpened;
        /// <summary>
        /// Initialize sets this true when the cached customer has at least one credit card; no
        /// shown code sets it back to false.
        /// </summary>
        private bool _isCardExists;
        #endregion
       
        #region Property
        public DocumentModel Customer { get { return _customer; } set { SetProperty(ref _customer, value); } }
        public Models.Customer Cust { get { return _cust; } set { SetProperty(ref _cust, value); } }
        public PendingChange PendingChange { get { return _pendingChange; } set { SetProperty(ref _pendingChange, value); } }
        public ContractsModel ContractsModel { get { return _contract; } set { SetProperty(ref _contract, value); } }
        public List<AddendumModel> AddendumList { get { return _addendumList; } set { SetProperty(ref _addendumList, value); } }
        public ObservableCollection<Section> SectionList { get { return _sectionsList; } set { SetProperty(ref _sectionsList, value); } }
        public bool IsNudgeOpened { get { return _isNudgeOpened; } set { SetProperty(ref _isNudgeOpened, value); } }
        public bool IsCardExists { get { return _isCardExists; } set { SetProperty(ref _isCardExists, value); } }
        /// <summary>
        /// SignedDocs, FirstName and LastName are plain auto-properties without change
        /// notification; ExecuteSingCommand reads all three when signing.
        /// </summary>
        public bool SignedDocs { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        #endregion
       
        #region Constructor
        public PendingAuthorizationsViewModel()
        {
            Customer = new DocumentModel();
            PendingChange = new PendingChange();
            ContractsModel = new ContractsModel();
            AddendumList = new List<AddendumModel>();
            // SignCommand is created once here, unlike NudgeFundingCommand, which builds a new
            // Command each time it is read.
            SignCommand = new Command(async () => await ExecuteSingCommand());
        }
        #endregion
        
        #region Generic Methods
        public async Task Initialize()
        {
            try
            {
                IsBusy = true;
                // This assigns the backing field, so no change notification is raised for the
                // empty collection; bound views see new sections only when a contract arrives and
                // SectionList is set.
                _sectionsList = new ObservableCollection<Models.Section>();
                var addendum = await App.ServiceManager.GetAddendumAsync();
                if (addendum != null)
                {
                    AddendumList = addendum;
                    // Only the first addendum picks the path. An interest-bearing loan whose
                    // changes include a due-date change gets the skip-payment contract; anything
                    // else posts the whole list. An empty list throws here and lands in the catch,
                    // which shows the generic error.
                    if (AddendumList[0].loanType == "InterestBearing" && AddendumList[0].changes != null && AddendumList[0].changes.ContainsKey(Models.PendingChangeType.DueDate))
                    {
                        // The skip-payment contract is fetched by the first addendum's loan ID and
                        // arrives already typed; its Sections seed SectionList.
                        var result = await App.ServiceManager.GetSkipPaymentContractAsync(AddendumList[0].loanID);
                        ContractsModel = result;
                        SectionList = new ObservableCollection<Models.Section>(result.Sections);

                    }
                    else
                    {
                        // This endpoint answers with a JSON string that is deserialized into
                        // ContractsModel. A null reply leaves ContractsModel and SectionList as
                        // they were.
                        var result = await App.ServiceManager.PostPendingChangesContracts(addendum);
                        if (result != null)
                        {
                            var res = JsonConvert.DeserializeObject<ContractsModel>(result);
                            ContractsModel = res;
                            SectionList = new ObservableCollection<Models.Section>(res.Sections);
                        }
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "There was an issue, try again later", "OK");
                }
                // This check runs even after the null-addendum alert. A card on file turns on the
                // nudge check in ExecuteSingCommand.
                if (Utils.CustomerInfo.CreditCards != null && Utils.CustomerInfo.CreditCards.Count > 0)
                {
                    IsCardExists = true;
                }
                // IsBusy stays true while the null-addendum alert is awaited, so signing is
                // blocked until that alert is dismissed.
                IsBusy = false;
            }
            catch (Exception)
            {
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Error", "There was an issue, try again later", "OK");
            }
        }
        #endregion

        #region Commands
        public ICommand SignCommand { get; private set; }
        /// <summary>
        /// "YES" only closes the nudge. Any other value marks the call as coming from the nudge and
        /// runs the sign flow, which then skips the nudge check.
        /// </summary>
        public ICommand NudgeFundingCommand { get { return new Command<string>(ExecuteNudgeFundingCommand); } }
        private async void ExecuteNudgeFundingCommand(string value)
        {
            if (value == "YES")
            {
                IsNudgeOpened = false;
            }
            else
            {
                IsExecutedFromNodge = true;
                await ExecuteSingCommand();
            }
        }

        public async Task ExecuteSingCommand()
        {
            try
            {
                // Returns early on a second tap while signing or Initialize is still running.
                // Every early return below clears IsBusy before its alert, so the user can try
                // again.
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
                    // Only trailing whitespace is trimmed, and case is ignored under the current
                    // culture. So "Ann " matches "ann", but " Ann" does not match "Ann".
                    if (!FirstName.TrimEnd().Equals(Cust.FirstName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase) ||
                        !LastName.TrimEnd().Equals(Cust.LastName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert("Mismatch", "Please make sure you sign the correct names.", "OK");
                        return;
                    }
                }

                // SignedDocs must be true before any section is examined.
                if (!SignedDocs)
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Check Button", "Please check all radio buttons", "OK");
                    return;
                }

                // The first section that has at least one option is treated as the authorization
                // section.
                var authorizationSection = SectionList.FirstOrDefault(x => x.options.Count > 0);
                if (authorizationSection != null && !IsExecutedFromNodge && IsCardExists)
                {
                    // The nudge opens when some option is unchecked and the second option is also
                    // unchecked. With options [checked, unchecked] it opens; with [unchecked,
                    // checked] signing goes on. The check is skipped when no card exists or the
                    // call came from the nudge.
                    if (authorizationSection.options.FirstOrDefault(x => !x.isChecked) != null && !authorizationSection.options[1].isChecked)
                    {
                        IsNudgeOpened = true;
                        IsBusy = false;
                        return;
                    }
                }

                // This closes a nudge left open once signing goes ahead.
                IsNudgeOpened = false;
                IList<Models.Section> signedSections = new List<Models.Section>();
                // signedSections points to the same list as ContractsModel.Sections, so marking each
                // section checked changes the contract model itself before it is sent.
                signedSections = ContractsModel.Sections;
                for (int i = 0; i < ContractsModel.Sections.Count; i++)
                {
                    signedSections[i].isChecked = true;
                }
                // This repeats the test from Initialize, including the null check on changes, so both
                // places must agree on which endpoint is used.
                if (AddendumList[0].loanType == "InterestBearing" && AddendumList[0].changes != null && AddendumList[0].changes.ContainsKey(Models.PendingChangeType.DueDate))
                {
                    // The signature is built from the stored customer names, not from the typed
                    // FirstName and LastName, which were only compared against them.
                    var modelSkip = new TilaPackageModel()
                    {
                        signature = Cust.FirstName + " " + Cust.LastName,
                        tilaPackage = new TilaPackage()
                        {
                            sections = signedSections,

                        }
                    };
                    var resultSkip = await App.ServiceManager.PostSignedSkipPayment(AddendumList[0].loanID, modelSkip);
                    // Only the exact reply "OK" counts as success; any other reply string is shown
                    // to the user as the failure message.
                    if (resultSkip == "OK")
                    {
                        // The steps run in this order: clear the loans-loaded flag, leave this
                        // page, send "GetLoadLoans" so subscribers reload, then confirm. IsBusy is
                        // cleared only after the success alert is dismissed.
                        Utils.IsLoansLoaded = false;
                        await Application.Current.MainPage.Navigation.PopAsync();
                        MessagingCenter.Send<object>(this, "GetLoadLoans");
                        await Application.Current.MainPage.DisplayAlert("Success!", "Your loan documents have been signed successfully!", "OK");
                        IsBusy = false;
                        return;
                    }

                    else
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert("Failed", resultSkip, "OK");
                        return;
                    }
                }

                // Every case not matched by the skip-payment test is posted as an addendum package
                // carrying the same signed sections and signature.
                var addendumPackage = new AddendumPackageModel()
                {
                    signature = Cust.FirstName + " " + Cust.LastName,
                    addendumPackage = new AddendumPackage()
                    {
                        sections = signedSections,

                    }
                };

                var resultAddendum = await App.ServiceManager.PostSignedAddendum(addendumPackage);
                // This reply is handled like the skip-payment one: an exact "OK" pops the page and
                // triggers the reload, and any other string is shown as the failure text.
                if (resultAddendum == "OK")
                {
                    Utils.IsLoansLoaded = false;
                    await Application.Current.MainPage.Navigation.PopAsync();
                    MessagingCenter.Send<object>(this, "GetLoadLoans");
                    await Application.Current.MainPage.DisplayAlert("Success!", "Your loan documents have been signed successfully!", "OK");
                    IsBusy = false;
                }
                else
                {
                    IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Failed", resultAddendum, "OK");
                }
            }
            catch (Exception)
            {
                // Any exception thrown anywhere in the flow ends here, with IsBusy cleared and a
                // generic failure message.
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Failed", "There was a problem signing your documents", "OK");
            }
        }
        #endregion
    }
}
