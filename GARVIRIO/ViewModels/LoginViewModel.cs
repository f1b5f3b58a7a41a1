/*
 * Runs a two-factor login: a code is texted for the entered email, the code is validated, and only
 * then is the password sent. One command moves through the first two phases using IsSmsCodeVisible
 * and SmsCodeText. The login command then sends users with the "application" role to the wizard
 * page that matches their saved step, and clients and administrators to the dashboard. Service
 * replies are strings: a non-empty value without "Msg~" means success, and otherwise the text
 * after "~" is the message to show. The page's appearing and disappearing handlers must be called
 * in pairs, so the connectivity and timeout subscriptions are added and removed together.
 */
using GARVIRIO.Enums;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.Views;
using System;
using System.IO;
using System.Net;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        string _username;
        string _password;
        bool _isSmsCodeVisible;
        /// <summary>
        /// The button caption also tracks the phase: "Send Code" before a code is requested and
        /// "Validate Code" after.
        /// </summary>
        string _smsCodeText = "Send Code";
        string _smsCode;
        bool _isPasswordVisible;

        public string BadLogin { get; set; }
        /// <summary>
        /// Defaults to true, so credentials are saved after a successful login unless the user
        /// clears the option.
        /// </summary>
        public bool IsSaveSelected { get; set; } = true;
        public bool IsLoging { get; set; } = true;

        public LoginViewModel()
        {
        }

        public string Username
        {
            get { return _username; }
            set => SetProperty(ref _username, value);
        }

        public string Password
        {
            get { return _password; }
            set => SetProperty(ref _password, value);
        }

        public bool IsSmsCodeVisible
        {
            get { return _isSmsCodeVisible; }
            set => SetProperty(ref _isSmsCodeVisible, value);
        }

        public string SmsCodeText
        {
            get { return _smsCodeText; }
            set => SetProperty(ref _smsCodeText, value);
        }

        public string SMSCode
        {
            get { return _smsCode; }
            set => SetProperty(ref _smsCode, value);
        }

        public bool IsPasswordVisible
        {
            get { return _isPasswordVisible; }
            set => SetProperty(ref _isPasswordVisible, value);
        }

        //LoginPage Appearing
        public void ExecutePageAppearingCommand()
        {
            // Removing the handler before adding it keeps repeated appearances from attaching it
            // twice, which would show the network alert once per copy.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // When App sends "ApplicationRestart", the user is told the session timed out, and the
            // process ends once the alert is closed.
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart",
             async (sender) =>
             {
                 await Application.Current.MainPage.DisplayAlert("Timed out", "Your application has timed out due to inactivity, please start your application again", "OK");
                 Environment.Exit(0);
             });

            // Clears the stored token and key each time the login page appears, so coming back to
            // this page drops the previous session values.
            Utils.AccessToken = string.Empty;
            Settings.Key = string.Empty;
        }

        // NETWORK CHANGES
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Compares the enum's name, so only NetworkAccess.None shows the alert; states such as
            // Local or ConstrainedInternet do not.
            if (e.NetworkAccess.ToString() == "None")
            {
                Application.Current.MainPage.DisplayAlert("Network Error", "You seem to have lost Internet Connection. Try again later", "OK");
            }
        }

        //VALIDATE IF THE SUBMITTED EMAIL IS CUSTOMER EMAIL
        public async System.Threading.Tasks.Task<bool> ValidateCustomerEmail(string email)
        {
            var result = false;
            result = await App.ServiceManager.PostIsCustomerAsync(email);
            // Resets IsBusy to false after the check, whatever it was before, and returns the
            // service's answer unchanged.
            IsBusy = false;
            return result;
        }

        //SEND SMS CODE & VALIDATE COMMAND
        public ICommand SendAndValidateCodeCommand => new Command(async () =>
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                #region validation
                // The username is trimmed and lower-cased only for the regex check; an empty or
                // non-matching username does nothing and shows no message.
                if (!string.IsNullOrEmpty(Username) && Utils.EmailRegex.IsMatch(Username.Trim().ToLower()))
                {
                    #region code

                    // In the first phase there is no code field yet, so a code is requested. Once
                    // GetSMSCodeAsync has made the field visible, the next tap sends the typed
                    // code for validation instead.
                    if (!IsSmsCodeVisible)
                    {
                        await GetSMSCodeAsync();
                    }
                    else
                    {
                        var codeResult = await App.ServiceManager.GetMFACodeValidateAsync(SMSCode);
                        // A successful validation only reveals the password field; the returned
                        // value itself is not kept.
                        if (!string.IsNullOrEmpty(codeResult) && !codeResult.Contains("Msg~"))
                        {
                            IsPasswordVisible = true;
                        }
                        else
                        {
                            // Shows the part after the tilde in "Msg~text". "Not a valid token"
                            // also puts the screen back to the request phase so a fresh code can
                            // be sent.
                            var msg = codeResult.Split('~')[1];
                            if (msg == "Not a valid token")
                            {
                                IsSmsCodeVisible = false;
                                SmsCodeText = "Send Code";
                                SMSCode = string.Empty;
                            }
                            await Application.Current.MainPage.DisplayAlert("Failed", msg, "OK");
                        }
                    }
                    #endregion
                }
                #endregion
            }
            catch (Exception)
            {
            }
            // Exceptions from either phase are swallowed above, and IsBusy is still cleared here.
            IsBusy = false;
        });

        //RESEND SMS CODE COMMAND
        public ICommand ReSendCodeCommand => new Command(async () =>
        {
            // Requests a new code without changing phase; if the request succeeds, the code field
            // stays visible.
            if (IsBusy== true)
                return;

            IsBusy = true;
            await GetSMSCodeAsync();
            IsBusy = false;
        });

        //LOGIN COMMAND
        public ICommand LoginCommand => new Command(async () =>
        {
            if (IsBusy == true)
                return;

            IsBusy = true;
            BadLogin = string.Empty;

            if (!string.IsNullOrEmpty(Password))
            {
                try
                {
                    // On success the reply is the access token, which is stored in
                    // Utils.AccessToken before the role lookup.
                    var result = await App.ServiceManager.MFALoginAsync(Password.Trim());
                    if (!string.IsNullOrEmpty(result) && !result.Contains("Msg~")) //Login Success
                    {
                        // With saving selected, the trimmed username and password are written to
                        // Settings; otherwise any saved pair is cleared.
                        if (IsSaveSelected)
                        {
                            Settings.Username = Username.Trim();
                            Settings.Password = Password.Trim();
                        }
                        else
                        {
                            Settings.Username = string.Empty;
                            Settings.Password = string.Empty;
                        }

                        Utils.AccessToken = result;
                        // The trimmed password also goes into Utils.TempPassword, the same shared
                        // slot that the signup flow fills.
                        Utils.TempPassword = Password.Trim();
                        var roles = await App.ServiceManager.GetUserRolesAsync();
                        if (roles != null)
                        {
                            // The "application" role is checked first, so it wins over "client" or
                            // "administrator". A role list with none of these, or a null one,
                            // leaves the user on the login page.
                            if (roles.Contains("application") == true)//ADDITIONAL STEPS
                            {
                                var model = await App.ServiceManager.ApplyGetAsync();
                                if (model != null)
                                {
                                    Utils.UserModel = model;
                                    int pageType = 0;
                                    // Maps the saved application step to the wizard page to
                                    // resume. For example, step 0 opens page 5, step 1 picks the
                                    // benefits or income page from EmploymentType, and steps 9 and
                                    // 10 both open Funding. Any step above 11 or below 0 falls
                                    // through to page 17.
                                    switch (model.Step)
                                    {
                                        case 0:
                                            {
                                                pageType = 5; //QUESTION ONE
                                                break;
                                            }
                                        case 1:
                                            {
                                                pageType = (model.EmploymentType == "Benefits") ? (int)SignupStepsEnums.EmploymentBenefits : (int)SignupStepsEnums.EmploymentIncome;
                                                break;
                                            }

                                        case 2:
                                            {
                                                pageType = 8; //AVERAGE INCOME
                                                break;
                                            }

                                        case 3:
                                            {
                                                pageType = (int)SignupStepsEnums.PersonalInformationCont; //OCCUPATION
                                                break;
                                            }

                                        case 4:
                                            {
                                                pageType = (int)SignupStepsEnums.Verification; //PAY INTERVAL
                                                break;
                                            }

                                        case 5:
                                            {
                                                pageType = 11; //PRIMARY INFO
                                                break;
                                            }

                                        case 6:
                                            {
                                                pageType = 12; //BANK & DEBIT CARD INTRO
                                                break;
                                            }

                                        case 7: //BANK INFO
                                            {
                                                // Step 7 resumes at page 17 when the application has
                                                // a completion time, and at Legal otherwise.
                                                if (model.AppCompletedOn != null)
                                                    pageType = 17;
                                                else
                                                    pageType = (int)SignupStepsEnums.Legal;
                                                break;
                                            }

                                        case 8: //DEBIT CARD
                                            {
                                                pageType = (int)SignupStepsEnums.Legal;
                                                break;
                                            }

                                        case 9:
                                        case 10: //REFERENCE INFO
                                            {
                                                pageType = (int)SignupStepsEnums.Funding;
                                                break;
                                            }

                                        case 11: //ADDITIONAL INFO
                                            {
                                                pageType = 16;
                                                break;
                                            }

                                        default:
                                            {
                                                pageType = 17; //HOME PAGE WITH LAON STEPS COMPLETED ALREADY
                                                break;
                                            }
                                    }
                                    // Pushed onto the current navigation stack, so the login page
                                    // stays underneath.
                                    await App.Current.MainPage.Navigation.PushAsync(new RegistrationWizardView(pageType));
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Failed", "Login failed, Internal server error.", "OK");
                                }
                            }
                            else if (roles.Contains("client") == true|| roles.Contains("administrator") == true) //DASHBOARD
                            {
                                    Utils.IsLoansLoaded = false;
                                    // Replaces the root page instead of pushing onto it, so back
                                    // cannot return to the login page; IsLoansLoaded is reset
                                    // first.
                                    Application.Current.MainPage = new NavigationPage(new DashboardTabbedPage());
                            }
                        }
                        // Recorded for every successful login, including one whose roles were null
                        // or matched none.
                        Settings.LastLoginTime = DateTime.UtcNow;
                    }
                    else
                    {
                        var parts = result.Split('~');
                        // A reply without a tilde falls back to "Login failed". Token errors reset
                        // all three phases, so the user starts again by requesting a code.
                        var msg = parts.Length > 1 ? parts[1] : "Login failed";
                        if (msg =="Not a valid token" || msg=="Invalid token")
                        {
                            IsPasswordVisible = false;
                            IsSmsCodeVisible = false;
                            SmsCodeText = "Send Code";
                            SMSCode = string.Empty;
                        }
                        await Application.Current.MainPage.DisplayAlert("Login Failed", msg, "OK");
                    }
                }
                catch (NullReferenceException e)
                {
                    // The exception message goes into BadLogin rather than an alert. BadLogin is a
                    // plain auto-property, so setting it raises no change notification.
                    this.BadLogin = e.Message;
                }
                catch (WebException ex)
                {
                    // Only a WebException that carries a response is read. Its status code goes to
                    // the console, and its body is stored in BadLogin only when it matches that
                    // one exact text.
                    if (ex.Response != null)
                    using (var response = ex.Response)
                    {
                        var httpResponse = (HttpWebResponse)response;
                        Console.WriteLine("Error code: {0}", httpResponse.StatusCode);
                        using (Stream data = response.GetResponseStream())
                        using (var reader = new StreamReader(data))
                        {
                            string text = reader.ReadToEnd();
                            if (text == "401 (Missing credentials)")//Email does not exit
                            {
                                BadLogin = text;
                            }
                        }
                    }
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Login Failed", $"Invalid password, try again", "OK");
            }

            // Reached on every path, including the empty-password alert, so IsLoging turns false
            // after the first attempt of any kind.
            IsLoging = false;
            IsBusy = false;
        });
       
        //GET SMS CODE METHOD
        async System.Threading.Tasks.Task GetSMSCodeAsync()
        {
            try
            {
                // The username is trimmed but, unlike the check in SendAndValidateCodeCommand, not
                // lower-cased before it is sent.
                var result = await App.ServiceManager.GetMFATokenAsync(Username.Trim());
                #region action on code results
                if (!string.IsNullOrEmpty(result) && !result.Contains("Msg~"))
                {
                    IsSmsCodeVisible = true;
                    SmsCodeText = "Validate Code";
                }
                else
                {
                    // Shows the text after the tilde. Any exception is swallowed, which leaves the
                    // phase unchanged.
                    var msg = result.Split('~')[1];
                    await Application.Current.MainPage.DisplayAlert("Failed", msg, "OK");
                }
                #endregion
            }
            catch (Exception)
            {

            }

        }

        //LoginPage Disappearing
        public void ExecutePageDisappearingCommand()
        {
            // Mirrors the appearing handler: it detaches the connectivity handler and the timeout
            // subscription when the page goes away.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }

    }
}
