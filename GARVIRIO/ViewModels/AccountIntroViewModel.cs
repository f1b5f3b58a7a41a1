/*
 * Drives the first signup screens: it collects name and email, then password, phone and captcha,
 * then checks a texted code, and finally creates the account for a chosen state. Each step stores
 * what it gathered in the shared Utils.UserModel and Utils.TempPassword. It then moves the wizard
 * on by sending a "SignupSteps" message with the next step number (1, 2, 3, then 4 or 5). The
 * steps must run in that order, because later commands read the phone, email and password that
 * earlier ones stored. Every command except the resend toggle checks IsBusy, so a second tap is
 * ignored while one is running.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.Services;
using GARVIRIO.Views;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels
{
    public class AccountIntroViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields for the bound entries. The two captcha fields must be equal for the
        /// continue step to pass.
        /// </summary>
        string _firstName, _middleName, _lastName, _email, _password, _confPassword, 
        _primaryPhone, _captchText, _captchaCode, _smsCode, _smsCodeError;
        bool _isCodeRequestVisible;
        /// <summary>
        /// Starts true, so a middle name is required until the view turns this off; when it is
        /// false, the middle name must be left empty.
        /// </summary>
        bool _isMiddleNameExists = true;

        public AccountIntroViewModel(){ }

        #region Binding
        public string FirstName
        {
            get { return _firstName; }
            set => SetProperty(ref _firstName, value);
        }

        public bool IsMiddleNameExists
        {
            get { return _isMiddleNameExists; }
            set => SetProperty(ref _isMiddleNameExists, value);
        }

        public string MiddleName
        {
            get { return _middleName; }
            set => SetProperty(ref _middleName, value);
        }

        public string LastName
        {
            get { return _lastName; }
            set => SetProperty(ref _lastName, value);
        }

        public string Email
        {
            get  { return _email; }
            set  => SetProperty(ref _email, value);
        }

        public string Password
        {
            get { return _password; }
            set => SetProperty(ref _password, value);
        }

        public string ConfPassword
        {
            get { return _confPassword; }
            set => SetProperty(ref _confPassword, value);
        }

        public string PrimaryPhone
        {
            get { return _primaryPhone; }
            set => SetProperty(ref _primaryPhone, value);
        }

        public string CaptchText
        {
            get { return _captchText; }
            set => SetProperty(ref _captchText, value);
        }

        public string CaptchaCode
        {
            get { return _captchaCode; }
            set => SetProperty(ref _captchaCode, value);
        }

        public string SMSCode
        {
            get { return _smsCode; }
            set => SetProperty(ref _smsCode, value);
        }

        public string SMSCodeError
        {
            get { return _smsCodeError; }
            set => SetProperty(ref _smsCodeError, value);
        }

        public bool IsCodeRequestVisible
        {
            get { return _isCodeRequestVisible; }
            set => SetProperty(ref _isCodeRequestVisible, value);
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each command property builds a new Command on every read, and none of them has a
        /// CanExecute, so the only guard against repeated taps is IsBusy.
        /// </summary>
        public ICommand PrivacyPolicyCommand => new Command<string>(OpenPrivacyPolicyBrowser);

        public ICommand GetStartedCommand => new Command(ExecuteGetStartedCommand);

        public ICommand VerifyCodeCommand => new Command(ExecuteVerifyCodeCommand);

        public ICommand ReSendCodeCommand => new Command(ExecuteReSendCodeCommand);

        public ICommand ContinueCommand => new Command(ExecuteContinueCommand);

        public ICommand BackCommand => new Command<string>(ExecuteBackCommand);

        public ICommand CreateAccountCommand => new Command<string>(ExecuteCreateAccountCommand);
        #endregion

        void OpenPrivacyPolicyBrowser(string url)
        {
            // A path is a page of the lender's site; a full address (another lender's) opens as it is.
            var _url = url.StartsWith("http") ? url : RestService.Address(Constants.URL + url);
            App.Current.MainPage.Navigation.PushAsync(new WebsiteWebView(_url));
        }

        void ExecuteGetStartedCommand()
        {
            if (IsBusy == true)
                return;
            IsBusy = true;

            if (!string.IsNullOrEmpty(FirstName))
            {
                // The ternary makes the middle name rule two-sided: with IsMiddleNameExists true
                // the middle name must be non-empty, and with it false it must be empty, so text
                // typed before the option was switched off fails the check.
                if ((IsMiddleNameExists == true ? !string.IsNullOrEmpty(MiddleName) : string.IsNullOrEmpty(MiddleName)) &&
                    !string.IsNullOrEmpty(LastName) &&
                    !string.IsNullOrEmpty(Email) &&
                    Utils.EmailRegex.IsMatch(Email))
                {
                    // Replaces any earlier shared model, so resubmitting this step drops the
                    // CellPhone set by the continue step until that step runs again. TrimEnd
                    // removes only trailing spaces.
                    Utils.UserModel = new UserModel
                    {
                        FirstName = FirstName.TrimEnd(),
                        MiddleInitial = (IsMiddleNameExists == true) ? MiddleName.TrimEnd() : string.Empty,
                        LastName = LastName.TrimEnd(),
                        Email = Email.TrimEnd()
                    };
                    MessagingCenter.Send(this, "EmailUpdate", Email.TrimEnd());
                    MessagingCenter.Send(this, "SignupSteps", 1);
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert("Invalid", "Invalid data, enter all required fields with valid values", "OK");
                }
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("Invalid", "Invalid data, enter all required fields with valid values", "OK");
            }

            // The method never awaits, so the busy flag covers only this synchronous run; the
            // alerts are not awaited and the flag clears while they are still showing.
            IsBusy = false;
        }

        async void ExecuteContinueCommand()
        {
            if (IsBusy == true)
                return;

            IsBusy = true;

            #region validate and send authentication request
            if (!string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(ConfPassword) && (Password == ConfPassword) &&
                !string.IsNullOrEmpty(PrimaryPhone) && PrimaryPhone.Length == 14)
            {
                // Passes only when the typed code is non-empty and equals CaptchText exactly, with
                // case and spaces counted.
                if (!string.IsNullOrEmpty(CaptchaCode) && CaptchaCode == CaptchText)
                {
                    //VALIDATE THE PASSWORD STRENGTH
                    var errors = string.Empty;
                    if (Utils.ValidatePassword(Password, out errors))
                    {
                        // Kept because ExecuteCreateAccountCommand later posts it and passes it to
                        // AutoVerifyMFAAsync; without it, the final step has no password.
                        Utils.TempPassword = Password;
                        Utils.UserModel.CellPhone = Regex.Replace(PrimaryPhone, "[^0-9]", "");

                        // Requests a code for the new account on ChannelId 1, sent to the stored
                        // digits-only phone. UserName is the Email entry as typed, not the trimmed
                        // copy in the model.
                        SendMFA sendMFA = new SendMFA
                        {
                            ChannelId = 1,
                            UserName = Email,
                            destination = Utils.UserModel.CellPhone,
                            IsAccountCreate = true
                        };
                        var result = await App.ServiceManager.SendMFAAsync(sendMFA);
                        // An empty or null reply means the code was sent; any other text is the
                        // error shown to the user.
                        if (string.IsNullOrEmpty(result))
                        {
                            MessagingCenter.Send(this, "SignupSteps", 2);
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Invalid", result, "OK");
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Invalid", errors, "OK");
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Warning", $"Invalid captcha code", "OK");
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Warning", $"Passwords do not match", "OK");
            }
            #endregion
            IsBusy = false;
        }

        //VERIFY SMS CODE POPUP
        async void ExecuteVerifyCodeCommand()
        {
            if (IsBusy == true)
                return;

            IsBusy = true;

            #region validate code

            // Only the length is checked here; a six-character entry goes to ValidateMFAAsync,
            // which decides whether it matches. Any other length sets the inline SMSCodeError
            // instead of showing an alert.
            if (!string.IsNullOrEmpty(SMSCode) && SMSCode.Length == 6)
            {
                var result = await App.ServiceManager.ValidateMFAAsync(SMSCode);
                if (string.IsNullOrEmpty(result))
                {
                    MessagingCenter.Send(this, "SignupSteps", 3);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Invalid", result, "OK");
                }
            }
            else
            {
                SMSCodeError = "The 6-digits code you entered is incorrect. Please request a new code";
            }
            #endregion

            IsBusy = false;
        }
        
        // "Code sent" shows while a new code goes to the phone given on the previous step.
        async void ExecuteReSendCodeCommand()
        {
            // Works as a toggle: the first tap shows the notice and sends a new code, the next tap
            // only hides it, and the third sends again. It has no IsBusy check and does not read
            // the send result.
            IsCodeRequestVisible = !IsCodeRequestVisible;
            if (IsCodeRequestVisible)
                await App.ServiceManager.SendMFAAsync(new SendMFA { ChannelId = 1, UserName = Utils.UserModel.Email, destination = Utils.UserModel.CellPhone, IsAccountCreate = true });
        }

        void ExecuteBackCommand(string step)
        {
            if (IsBusy == true)
                return;

            // The view passes the target step as a string, so "1" becomes step 1; a non-numeric
            // parameter makes Convert.ToInt32 throw a FormatException.
            MessagingCenter.Send(this, "SignupSteps", Convert.ToInt32(step));
        }

        async void ExecuteCreateAccountCommand(string location)
        {
            if (IsBusy == true)
                return;

            IsBusy = true;

            // "Others" skips account creation and goes to step 4. IsBusy is cleared here because
            // this early return skips the reset at the end.
            if (location == "Others")
            {
                MessagingCenter.Send(this, "SignupSteps", 4);
                IsBusy = false;
                return;
            }

            try
            {
                // Every value comes from the shared model and TempPassword filled by the earlier
                // steps; the state code comes from Utils.GetStateShortName applied to the chosen
                // location.
                ApplyModel apply = new ApplyModel
                {
                    firstName = Utils.UserModel.FirstName,
                    lastName = Utils.UserModel.LastName,
                    email = Utils.UserModel.Email,
                    state = Utils.GetStateShortName(location),
                    middleInitial = Utils.UserModel.MiddleInitial,
                    password = Utils.TempPassword,
                    cellPhone = Utils.UserModel.CellPhone
                };

                string applyResult = await App.ServiceManager.PostApply(apply);
                // Only the exact string "Created" counts as success; any other reply is shown as
                // the error text.
                if(applyResult == "Created")
                {
                    // The username is saved before verification, so it stays stored even when the
                    // automatic verification below fails.
                    Settings.Username = apply.email;
                    var verifyResult = await App.ServiceManager.AutoVerifyMFAAsync(apply.password);
                    if (string.IsNullOrEmpty(verifyResult))
                    {
                        // The server's copy replaces the shared model when one comes back; a null
                        // reply keeps the locally built model, and step 5 follows either way.
                        var model = await App.ServiceManager.ApplyGetAsync();
                        if (model != null)
                        {
                            Utils.UserModel = model;
                        }
                        await Application.Current.MainPage.DisplayAlert("Congratulations", "Your account has been created successfully", "OK");
                        MessagingCenter.Send(this, "SignupSteps", 5);
                    }
                    else
                    {
                        //SEND Message, unable to login
                        await Application.Current.MainPage.DisplayAlert("Invalid", verifyResult, "OK");
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Invalid", applyResult, "OK");
                }
            }
            catch (Exception)
            {
                // Any exception from the steps above ends in this generic alert, after which
                // IsBusy is still cleared.
                await Application.Current.MainPage.DisplayAlert("Error", "Unable to create your account. Please try again", "OK");
            }

            IsBusy = false;
        }
    }
}
