/*
 * Runs a multi-step signup wizard: the constructor builds one view per step into
 * ApplyWizardCollection, and SelectedIndex chooses the step shown. Step view models post
 * "SignupSteps" messages with a target index. The handlers here move SelectedIndex and, when the
 * move goes backwards or reaches certain steps, send "Load..." messages so those steps reload
 * their data. IsInstantInitialied is a one-shot flag that lets the SelectedIndex setter trigger
 * loading of the contract or legal step while it is still set. WizardControlModel holds each
 * step's view.
 */
using GARVIRIO.Enums;
using GARVIRIO.Models.User;
using GARVIRIO.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels
{
    class RegistrationWizardViewModel : BaseViewModel
    {
        List<WizardControlModel> applyCollection;
        int selectedIndex;
        /// <summary>
        /// Starts true and only ever changes from true to false. It is cleared by the income-type,
        /// legal and preapproved messages and by the SelectedIndex setter.
        /// </summary>
        bool IsInstantInitialied;
        public RegistrationWizardViewModel()
        {
            applyCollection = new List<WizardControlModel>();
            IsInstantInitialied = true;

            ListenForEvents();
            // The list order is the index order used by SelectedIndex. Index 0 is SelfIntroView,
            // 11 is DebitCardView, 12 is ReferalDiscountsView, 15 is SignLoanAgreementView, 16 is
            // LoanApprovedView and 17 is LoanDeniedView.
            ApplyWizardCollection.Add(new WizardControlModel(new SelfIntroView()));
            ApplyWizardCollection.Add(new WizardControlModel(new AccountCreationView()));
            ApplyWizardCollection.Add(new WizardControlModel(new VerifyView()));
            ApplyWizardCollection.Add(new WizardControlModel(new LocationView()));
            ApplyWizardCollection.Add(new WizardControlModel(new OtherLocationView()));
            ApplyWizardCollection.Add(new WizardControlModel(new IncomeTypeSelectionView()));
            ApplyWizardCollection.Add(new WizardControlModel(new BenefitsView()));
            ApplyWizardCollection.Add(new WizardControlModel(new EmploymentView()));
            ApplyWizardCollection.Add(new WizardControlModel(new PersonalInfoView()));
            ApplyWizardCollection.Add(new WizardControlModel(new PersonalInfoContView()));
            ApplyWizardCollection.Add(new WizardControlModel(new FundsDepositView()));
            ApplyWizardCollection.Add(new WizardControlModel(new DebitCardView()));
            ApplyWizardCollection.Add(new WizardControlModel(new ReferalDiscountsView()));
            ApplyWizardCollection.Add(new WizardControlModel(new LegalView()));
            ApplyWizardCollection.Add(new WizardControlModel(new PreapprovedView()));
            ApplyWizardCollection.Add(new WizardControlModel(new SignLoanAgreementView()));
            ApplyWizardCollection.Add(new WizardControlModel(new LoanApprovedView()));
            ApplyWizardCollection.Add(new WizardControlModel(new LoanDeniedView()));
        }
        /// <summary>
        /// The getter creates a new Command on every read.
        /// </summary>
        public ICommand SignoutCommand => new Command(ExecuteSignoutCommand);
        private void ListenForEvents()
        {
            // Existing "SignupSteps" subscriptions of this instance are removed first, so each of
            // these eight sender types has at most one handler from it.
            MessagingCenter.Unsubscribe<AccountIntroViewModel, int>(this, "SignupSteps");
            MessagingCenter.Unsubscribe<IncomeTypeSelectionViewModel, int>(this, "SignupSteps");
            MessagingCenter.Unsubscribe<PersonalInfoViewModel, int>(this, "SignupSteps");
            MessagingCenter.Unsubscribe<FundsDepositViewModel, int>(this, "SignupSteps");
            MessagingCenter.Unsubscribe<DebitCardViewModel, int>(this, "SignupSteps");
            MessagingCenter.Unsubscribe<ReferalDiscountsView, int>(this, "SignupSteps");
            MessagingCenter.Unsubscribe<LegalViewModel, int>(this, "SignupSteps");
            MessagingCenter.Unsubscribe<PreapprovedViewModel, int>(this, "SignupSteps");

            MessagingCenter.Subscribe<AccountIntroViewModel, int>(this, "SignupSteps", (obj, index) =>
            {
                SelectedIndex = index;
            });

            MessagingCenter.Subscribe<IncomeTypeSelectionViewModel, int>(this, "SignupSteps", (obj, index) =>
            {
                IsInstantInitialied = false;
                SelectedIndex = index;
            });

            MessagingCenter.Subscribe<PersonalInfoViewModel, int>(this, "SignupSteps", (obj, index) =>
            {
                // When the incoming index is lower than the current one, the benefits and
                // employment steps are told to reload before the index moves.
                if (SelectedIndex > index)
                {
                    MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadBenefitsSteps", "Load");
                    MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadEmployesSteps", "Load");
                }

                SelectedIndex = index;
            });

            MessagingCenter.Subscribe<FundsDepositViewModel, int>(this, "SignupSteps", (obj, index) =>
            {
                if (SelectedIndex > index)
                {
                    MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadPersonalInfoSteps", "Load");
                    MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadPersonalInfoContSteps", "Load");
                }

                SelectedIndex = index;
            });
            MessagingCenter.Subscribe<DebitCardViewModel, int>(this, "SignupSteps", (obj, index) =>
            {
                if (SelectedIndex > index)
                {
                    MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadFundsDepositsSteps", "Load");
                }

                SelectedIndex = index;
            });
            // The sender type here is ReferalDiscountsView itself, not a view model. After the
            // index moves, the legal step is always told to load, and the debit card step is also
            // told to load when the move goes backwards.
            MessagingCenter.Subscribe<ReferalDiscountsView, int>(this, "SignupSteps", (obj, index) =>
            {
                if (SelectedIndex > index)
                {
                    MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadDebitCardSteps", "Load");
                }


                SelectedIndex = index;
                MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadLegalSteps", "Load");
            });
            MessagingCenter.Subscribe<LegalViewModel, int>(this, "SignupSteps", (obj, index) =>
            {
                IsInstantInitialied = false;
                if (SelectedIndex > index)
                {
                    MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadReferalDataSteps", "Load");
                }

                SelectedIndex = index;
                // Reaching the Denial step also asks the denied page to load.
                if (index == (int)SignupStepsEnums.Denial)
                {
                    MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadDeniedSteps", "Load");
                    
                }
            });
            MessagingCenter.Subscribe<PreapprovedViewModel, int>(this, "SignupSteps", (obj, index) =>
            {
                IsInstantInitialied = false;
                // Moving forward or staying on the same index loads the contract step. Moving back
                // loads the legal step only when the current step is PreapprovedLoans. Both
                // comparisons use SelectedIndex before it is updated.
                if (SelectedIndex <= index)
                {
                    MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadContractSteps", "Load");
                }
                else if (SelectedIndex == (int)SignupStepsEnums.PreapprovedLoans)
                {
                    MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadLegalSteps", "Load");
                }

                SelectedIndex = index;
            });

            MessagingCenter.Subscribe<SignLoanAgreementViewModel, NewCustStatementModel>(this, "SignupSteps", (obj, stmtModel) => {
                // A null or empty Status sends the wizard back to the PreapprovedLoans step. Any
                // other status moves to index 16, which is LoanApprovedView in the constructor's
                // order, and forwards the statement model to that step.
                if (String.IsNullOrEmpty(stmtModel.Status))
                {
                    SelectedIndex = (int)SignupStepsEnums.PreapprovedLoans;
                }
                else
                {
                    SelectedIndex = 16;
                    MessagingCenter.Send<RegistrationWizardViewModel, NewCustStatementModel>(this, "LoadLoanApprovedSteps", stmtModel);
                }
                
            });
        }
        private void ExecuteSignoutCommand()
        {
            try
            {
                // The stack is copied before Login is pushed, so the loop removes only pages that
                // existed before Login. PushAsync is not awaited, and any exception during the
                // swap is caught and discarded.
                var existingPages = Application.Current.MainPage.Navigation.NavigationStack.ToList();
                Application.Current.MainPage.Navigation.PushAsync(new Login());
                foreach (var page in existingPages)
                {
                    Application.Current.MainPage.Navigation.RemovePage(page);
                }
            }
            catch (Exception)
            {

            }
        }


        public List<WizardControlModel> ApplyWizardCollection
        {
            get
            {
                return applyCollection;
            }
            set
            {
                SetProperty(ref applyCollection, value);
            }
        }
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                // After storing the value, the setter checks the new index. While the flag is
                // still set, reaching Funding sends LoadContractSteps and reaching Legal sends
                // LoadLegalSteps, and each clears the flag. Any other index above 11, meaning
                // ReferalDiscountsView onward, clears the flag without sending anything.
                SetProperty(ref selectedIndex, value);

                if (SelectedIndex == (int)SignupStepsEnums.Funding && IsInstantInitialied)
                {
                    IsInstantInitialied = false;
                    MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadContractSteps", "Load");
                }
                else if (SelectedIndex == (int)SignupStepsEnums.Legal && IsInstantInitialied)
                {
                    IsInstantInitialied = false;
                    MessagingCenter.Send<RegistrationWizardViewModel, string>(this, "LoadLegalSteps", "Load");
                }
                else if(SelectedIndex > 11)
                {
                    IsInstantInitialied = false;
                }

            }
        }
    }

    /// <summary>
    /// Pairs a step's view with the wizard list. ItemTemplate is a plain property without change
    /// notification, so replacing it after construction does not notify bindings.
    /// </summary>
    class WizardControlModel
    {
        private Xamarin.Forms.View _itemTemplate;
        public WizardControlModel(Xamarin.Forms.View itemTemplate)
        {
            ItemTemplate = itemTemplate;
        }

        public Xamarin.Forms.View ItemTemplate
        {
            get
            {
                return _itemTemplate;
            }
            set
            {
                _itemTemplate = value;
            }
        }
    }
}
