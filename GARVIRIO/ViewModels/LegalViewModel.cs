/*
 * Runs the legal-consent step of the signup wizard, where the user picks a military status and
 * ticks the policy boxes. When RegistrationWizardViewModel sends "LoadLegalSteps", the Texas box
 * is shown for a "TX" user and the military check record is fetched into militoryCheck. Saving
 * validates the choices, fetches a fresh military check record and sets its status from the picker
 * index, then posts a partial UserModel. On "Success" it copies the agreements into the shared
 * Utils.UserModel and asks underwriting which loans apply. The result goes out over
 * MessagingCenter as "SignupSteps" and, when products exist, as "LoanProducts" for
 * PreapprovedViewModel.
 */
using Plugin.Settings.Abstractions;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using GARVIRIO.Models;
using GARVIRIO.Views;
using GARVIRIO.Models.User;
using GARVIRIO.Helpers;
using GARVIRIO.Enums;

using System.Linq;

namespace GARVIRIO.ViewModels
{
    public class LegalViewModel : BaseViewModel
    {
        /// <summary>
        /// Most recent military check record from the service. It is filled on load, replaced on
        /// save and sent as UserModel.Military, and stays null if every reply was null.
        /// </summary>
        private NewMilitaryCheck militoryCheck;

        private bool _isTexasPolicyVisible;
        /// <summary>
        /// -1 means no military status is chosen yet, and save rejects it. Indexes 0 to 2 map to
        /// statuses in the save switch.
        /// </summary>
        private int _militarySelectedIndex = -1;

        private bool _isPrivacyChecked;
        private bool _isAuthorizeChecked;
        private bool _isConsentChecked;
        /// <summary>
        /// Starts checked, but save still refuses to continue if the user unticks it.
        /// </summary>
        private bool _isMarketingConsentChecked = true;
        /// <summary>
        /// Required only while IsTexasPolicyVisible is true.
        /// </summary>
        private bool _isTexsasChecked = false;

        public LegalViewModel()
        {
            // The string payload of "LoadLegalSteps" is ignored; the message only triggers the
            // Texas check and the record fetch.
            MessagingCenter.Subscribe<RegistrationWizardViewModel, string>(this, "LoadLegalSteps", (obj, load) =>
            {
                // Only the exact code "TX" shows the Texas box. Nothing here sets the flag back to
                // false, so once shown it stays visible for this instance.
                if (Utils.UserModel.State == "TX")
                    IsTexasPolicyVisible = true;

                // Async void call, so the handler returns before the record arrives.
                GetMilitaryCheckDetails();
            });
        }

        #region Properties

        public bool IsTexasPolicyVisible
        {
            get => _isTexasPolicyVisible;
            set => SetProperty(ref _isTexasPolicyVisible, value);
        }

        public int MilitarySelectedIndex
        {
            get => _militarySelectedIndex;
            set => SetProperty(ref _militarySelectedIndex, value);
        }

        public bool IsPrivacyChecked
        {
            get => _isPrivacyChecked;
            set => SetProperty(ref _isPrivacyChecked, value);
        }

        public bool IsAuthorizeChecked
        {
            get => _isAuthorizeChecked;
            set => SetProperty(ref _isAuthorizeChecked, value);
        }

        public bool IsConsentChecked
        {
            get => _isConsentChecked;
            set => SetProperty(ref _isConsentChecked, value);
        }

        public bool IsMarketingConsentChecked
        {
            get => _isMarketingConsentChecked;
            set => SetProperty(ref _isMarketingConsentChecked, value);
        }

        public bool IsTexsasChecked
        {
            get => _isTexsasChecked;
            set => SetProperty(ref _isTexsasChecked, value);
        }

        #endregion

        #region Commands

        public ICommand PrivacyPolicyCommand => new Command<string>(OpenPrivacyPolicyBrowser);

        public ICommand DisclosureCommand => new Command<string>(ExecuteDisclosureCommand);

        public ICommand OpenUrlCommand => new Command<string>(ExecuteOpenUrlCommand);

        public ICommand SaveCommand => new Command(ExecuteSaveCommand);

        public ICommand BackCommand => new Command<string>(ExecuteBackCommand);

        #endregion

        /// <summary>
        /// Fetches the record for the current AppID and keeps it only when non-null, so a null
        /// reply leaves any earlier record in place.
        /// </summary>
        private async void GetMilitaryCheckDetails()
        {
            var militaryCheck = await App.ServiceManager.PostNonMilitaryCheck(Utils.UserModel.AppID);
            if (militaryCheck != null)
            {
                militoryCheck = militaryCheck;
            }
        }

        /// <summary>
        /// Appends the bound path parameter to the fixed site base and pushes an ApplicationWebView
        /// onto the main page's navigation stack. DisclosureCommand and OpenUrlCommand do exactly
        /// the same.
        /// </summary>
        private void OpenPrivacyPolicyBrowser(string url)
        {
            string urlToOpen = string.Concat("https://www.lender.example", url);
            Application.Current.MainPage.Navigation.PushAsync(new ApplicationWebView(urlToOpen));
        }

        private void ExecuteDisclosureCommand(string url)
        {
            string urlToOpen = string.Concat("https://www.lender.example", url);
            Application.Current.MainPage.Navigation.PushAsync(new ApplicationWebView(urlToOpen));
        }

        private void ExecuteOpenUrlCommand(string url)
        {
            string urlToOpen = string.Concat("https://www.lender.example", url);
            Application.Current.MainPage.Navigation.PushAsync(new ApplicationWebView(urlToOpen));
        }

        private async void ExecuteSaveCommand()
        {
            // Fails if no status is picked, any of the four consent boxes is off, or the Texas box
            // is off while shown. A non-TX user with index 0 and four boxes on passes. This check
            // runs before the busy guard, so the alert can appear while a save is in flight.
            if (MilitarySelectedIndex == -1 || IsPrivacyChecked == false || IsAuthorizeChecked == false || IsConsentChecked == false || IsMarketingConsentChecked == false || (IsTexasPolicyVisible && IsTexsasChecked == false))
            {
                await Application.Current.MainPage.DisplayAlert("Invalid", "You must select at lease one 'Military Status' and agree to all 'Policies'", "OK");
                return;
            }

            // Blocks a second tap during the service calls. IsBusy is reset after the try/catch on
            // every path past this point.
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                var militaryCheck = await App.ServiceManager.PostNonMilitaryCheck(Utils.UserModel.AppID);
                if (militaryCheck != null)
                {
                    // Index 0 maps to IsNotMilitary, 1 to IsMilitary and 2 to IsMilitaryDependent.
                    // Any other index reaching here, which validation already keeps from being -1,
                    // becomes Unconfirmed.
                    switch (MilitarySelectedIndex)
                    {
                        case 0:
                            militaryCheck.militaryStatus = NewMilitaryStatus.IsNotMilitary;
                            break;
                        case 1:
                            militaryCheck.militaryStatus = NewMilitaryStatus.IsMilitary;
                            break;
                        case 2:
                            militaryCheck.militaryStatus = NewMilitaryStatus.IsMilitaryDependent;
                            break;
                        default:
                            militaryCheck.militaryStatus = NewMilitaryStatus.Unconfirmed;
                            break;
                    }
                    militoryCheck = militaryCheck;


                    // Only this step's fields plus AppID are sent. Step never moves backwards: a
                    // stored step of 5 sends 8, and a stored 11 sends 11.
                    var userModel = new UserModel
                    {
                        AppID = Utils.UserModel.AppID,
                        AgreeConsent = IsConsentChecked,
                        AgreeNonMarketingMessages = IsMarketingConsentChecked,
                        AgreeCredit = IsAuthorizeChecked,
                        AgreePrivacyPolicy = IsPrivacyChecked,
                        AgreeOCC = IsTexsasChecked,
                        Military = militoryCheck,
                        Step = Utils.UserModel.Step <= 8 ? 8 : Utils.UserModel.Step,
                    };

                    var result = await App.ServiceManager.NewCustomerPostApply(Utils.UserModel.AppID, userModel);

                    // Only the exact string "Success" counts. Any other result leaves
                    // Utils.UserModel unchanged and keeps the user on this page with no alert.
                    if (result == "Success")
                    {
                        // Copies the posted values into the shared model so later steps see them
                        // without a refetch.
                        Utils.UserModel.AgreeConsent = IsConsentChecked;
                        Utils.UserModel.AgreeNonMarketingMessages = IsMarketingConsentChecked;
                        Utils.UserModel.AgreeCredit = IsAuthorizeChecked;
                        Utils.UserModel.AgreePrivacyPolicy = IsPrivacyChecked;
                        Utils.UserModel.AgreeOCC = IsTexsasChecked;
                        Utils.UserModel.Military = militoryCheck;

                        // A non-empty result routes to PreapprovedLoans and passes the products
                        // on, an empty result routes to Denial, and null sends nothing.
                        // PreapprovedViewModel receives "LoanProducts" only when the argument's
                        // type matches its Dictionary<string, ProductEligibility> subscription.
                        var underwritingResult = await App.ServiceManager.UnderwritingGetAsync(Utils.UserModel.AppID);
                        if (underwritingResult != null)
                        {
                            if (underwritingResult.Count > 0)
                            {
                                // MessagingCenter delivers synchronously, so the page switch is
                                // handled before the product list arrives.
                                MessagingCenter.Send(this, "SignupSteps", (int)SignupStepsEnums.PreapprovedLoans);
                                MessagingCenter.Send(this, "LoanProducts", underwritingResult);
                            }
                            else
                                MessagingCenter.Send(this, "SignupSteps", (int)SignupStepsEnums.Denial);
                        }
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Invalid!", "Military check failed, try again later", "OK");
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console; the user sees no alert, and IsBusy is
                // still cleared below.
                Console.WriteLine("Exception in LegalViewModel Signing : " + ex.Message);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Always sends step 12 whatever string is passed, and does nothing while a save is busy.
        /// </summary>
        private void ExecuteBackCommand(string step)
        {
            if (IsBusy) return;

            var signupStep = 12;
            MessagingCenter.Send(this, "SignupSteps", signupStep);
        }
    }
}
