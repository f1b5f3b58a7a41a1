/*
 * Drives a loan-agreement signing step. When a RegistrationWizardViewModel sends
 * "LoadContractSteps", it loads the user's names, whether the user has cards, and the contract
 * sections from App.ServiceManager. Section and option commands open a section's contract in a
 * ContractPageWebView. Saving checks that the typed names match and the documents are marked
 * signed, may first open a funding nudge, and then posts the signed contract and broadcasts the
 * result as "SignupSteps". Loading and saving both set IsBusy, and a save or Back that arrives
 * while IsBusy is set returns without doing anything.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Windows.Input;
using System.Linq;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.ViewModels;
using GARVIRIO.Models.User;

namespace GARVIRIO.Views
{
    public class SignLoanAgreementViewModel : BaseViewModel
    {
        /// <summary>
        /// Set when the user declines the nudge; nothing here resets it, so later saves by this
        /// view model also skip the nudge.
        /// </summary>
        private bool IsExecutedFromNodge = false;
        #region Public List
        public List<string> SelectedList { get; set; }
        #endregion

        #region Private Fields
        private bool _signedDocs;
        private bool _isCardExists;
        private ContractsModel _contracts;
        private bool _isNudgeOpened;
        private string _firstName;
        private string _lastName;
        #endregion

        #region Public Properties
        /// <summary>
        /// Must be true before ExecuteSaveCommand will post anything.
        /// </summary>
        public bool SignedDocs
        {
            get
            {
                return _signedDocs;
            }
            set
            {
                SetProperty(ref _signedDocs, value);
            }
        }

        /// <summary>
        /// Set true only when GetUserCardsAsync returns at least one card; without a card the save
        /// never opens the nudge.
        /// </summary>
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


        /// <summary>
        /// Starts as an empty ContractsModel and is replaced only by a non-null result from
        /// NewUserGetContractAsync, so a null result keeps the previous sections.
        /// </summary>
        public ContractsModel Contracts
        {
            get
            {
                return _contracts;
            }
            set
            {
                SetProperty(ref _contracts, value);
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
        /// Copied from Utils.UserModel on each load; the typed signature must match it.
        /// </summary>
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                SetProperty(ref _firstName, value);
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                SetProperty(ref _lastName, value);
            }
        }

        private string _typedFirstName;
        public string TypedFirstName
        {
            get
            {
                return _typedFirstName;
            }
            set
            {
                SetProperty(ref _typedFirstName, value);
            }
        }

        private string _typedLastName;
        public string TypedLastName
        {
            get
            {
                return _typedLastName;
            }
            set
            {
                SetProperty(ref _typedLastName, value);
            }
        }


        /// <summary>
        /// Each read builds a new Command instance.
        /// </summary>
        public ICommand ViewDocumentCommand
        {
            get
            {
                return new Command<Section>(ExecuteViewDocumentCommand);
            }
        }

        public ICommand NudgeFundingCommand
        {
            get
            {
                return new Command<string>(ExecuteNudgeFundingCommand);
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new Command(ExecuteSaveCommand);
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return new Command<string>(ExecuteBackCommand);
            }
        }

        public ICommand LinkTapped
        {
            get
            {
                return new Command<Option>(ExecuteLinkTapped);
            }
        }
        #endregion

        #region Constructor

        public SignLoanAgreementViewModel()
        {
            SelectedList = new List<string>();
            // Every message triggers a full reload; the string payload is ignored.
            MessagingCenter.Subscribe<RegistrationWizardViewModel, string>(this, "LoadContractSteps", (obj, load) =>
            {
                GetLoadNewUserGetContract();
            });
            Contracts = new ContractsModel();
        }

        #endregion

        #region Private Methods
        private async void GetLoadNewUserGetContract()
        {
            // IsBusy stays true until both service calls complete, so saves and Back taps return
            // early in the meantime.
            IsBusy = true;
            SelectedList = new List<string>();
            FirstName = Utils.UserModel.FirstName;
            LastName = Utils.UserModel.LastName;
            var cardsDTO = await App.ServiceManager.GetUserCardsAsync(Utils.UserModel.AppID);
            if (cardsDTO != null && cardsDTO.Count > 0)
            {
                IsCardExists = true;
            }
            ContractsModel contract = await App.ServiceManager.NewUserGetContractAsync(Utils.UserModel.AppID);
            if (contract != null)
            {
                Contracts = contract;
            } 
            IsBusy = false;
        }

        private async void ExecuteViewDocumentCommand(Section section)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new ContractPageWebView(section.contract));
        }

        /// <summary>
        /// An option's document is the contract of the section that holds the option.
        /// </summary>
        private void ExecuteLinkTapped(Option option)
        {
            var section = Contracts.Sections.FirstOrDefault(x => x.options != null && x.options.Contains(option));
            if (section != null)
                ExecuteViewDocumentCommand(section);
        }

        private void ExecuteNudgeFundingCommand(string value)
        {
            // Only the exact, case-sensitive "YES" closes the nudge. Any other value, null
            // included, sets the flag and saves at once without showing the nudge again.
            if (value == "YES")
            {
                IsNudgeOpened = false;
            }
            else
            {
                IsExecutedFromNodge = true;
                ExecuteSaveCommand();
            }
        }

        private async void ExecuteSaveCommand()
        {
            // Names match when case under the current culture and trailing whitespace are ignored.
            // For example, FirstName "Jane" accepts "jane " but not " Jane".
            if (string.IsNullOrEmpty(TypedFirstName) || string.IsNullOrEmpty(TypedLastName) || !SignedDocs ||
                !(TypedFirstName.TrimEnd().Equals(FirstName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase)) ||
                !(TypedLastName.TrimEnd().Equals(LastName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase)))
            {
                await Application.Current.MainPage.DisplayAlert("Mismatch", "Please make sure you sign the correct names or select all loan documents", "OK");
            }
            else
            {
                try
                {
                    // The first section that has any options is treated as the authorization
                    // section.
                    var authorizationSection = Contracts.Sections.FirstOrDefault(x => x.options.Count > 0);
                    if (authorizationSection != null && IsExecutedFromNodge == false && IsCardExists == true)
                    {
                        var firstUncheckedOption = authorizationSection.options.FirstOrDefault(x => x.isChecked == false);
                        // The nudge opens only if the second option is unchecked. For example,
                        // options [checked, unchecked] open it, but [unchecked, checked] do not.
                        if (firstUncheckedOption != null && authorizationSection.options[1].isChecked == false)
                        {
                            IsNudgeOpened = true;
                            return;
                        }
                    }
                    IsNudgeOpened = false;
                    // This check comes after the nudge check, so a second tap while the post is
                    // running returns here without sending again.
                    if (IsBusy)
                        return;
                    IsBusy = true;
                    // decimal.ToInt32 drops the fraction toward zero, so an amount of 1500.75 is
                    // sent as 1500. The signature is the typed names joined by one space.
                    NewUserContract newUserObj = new NewUserContract()
                    {
                        appID = Utils.UserModel.AppID,
                        configID = Utils.UserModel.ConfigID,
                        amount = decimal.ToInt32(Utils.UserModel.AmountRequested.Value),
                        contract = Contracts.Sections,
                        signature = TypedFirstName + " " + TypedLastName,
                        adminBypass = false
                    };
                    var contractStatement = await App.ServiceManager.PostNewUserSignedContract(newUserObj);

                    if (contractStatement != null)
                    {
                        // Only a non-null statement is broadcast. On a null result the page stays
                        // where it is.
                        MessagingCenter.Send(this, "SignupSteps", contractStatement);
                    }
                }
                catch(Exception)
                { }
                // Reached whether the post succeeded, returned null or threw, because the catch
                // above ignores exceptions.
                IsBusy = false;
            }

        }

        private void ExecuteBackCommand(string step)
        {
            if (IsBusy)
                return;
            // Sends an empty NewCustStatementModel on the same "SignupSteps" message that a
            // successful save uses.
            MessagingCenter.Send(this, "SignupSteps", new NewCustStatementModel());
        }
        #endregion

    }
}
