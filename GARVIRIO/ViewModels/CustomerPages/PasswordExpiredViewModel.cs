/*
 * Handles the forced change of an expired password. The method checks that the confirmation
 * matches, validates the new password with Utils.ValidatePassword, posts the trimmed password, and
 * on the reply "No Content" stores the new password in Settings and leaves the page. Every failure
 * is reported through ErrorMessage, which is set on the main thread, and the form fields are
 * cleared.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class PasswordExpiredViewModel : BaseViewModel
    {
        private string _newPassword;

        public string NewPassword
        {
            get { return _newPassword; }
            set => SetProperty(ref _newPassword, value);
        }

        private string _confPassword;

        public string ConfirmPassword
        {
            get { return _confPassword; }
            set => SetProperty(ref _confPassword, value);
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set => SetProperty(ref _errorMessage, value);
        }


        public ICommand ChangePasswordCommand { get; private set; }

        public PasswordExpiredViewModel()
        {
            ChangePasswordCommand = new Command(async () => await ExecuteChangePasswordCommand());
        }

        public async Task ExecuteChangePasswordCommand()
        {
            // The match is an exact, case-sensitive comparison, and it runs before the IsBusy
            // guard.
            if (NewPassword == ConfirmPassword)
            {
                if (IsBusy)
                    return;
                IsBusy = true;

                string errorMsg = string.Empty;

                // On a failed validation, the validator's own message is shown and nothing is
                // posted.
                if (!Utils.ValidatePassword(NewPassword, out errorMsg))
                {
                    IsBusy = false;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ErrorMessage = errorMsg;
                    });
                    return;
                }
                var model = new ChangePasswordModel
                {
                    NewPassword = NewPassword.Trim()
                };


                // The trimmed value is what is posted to the service.
                var result = await App.ServiceManager.PostChangePassword(model);

                // Success is exactly the reply "No Content". Settings.Password then receives
                // NewPassword as typed, before the page is popped.
                if (result == "No Content")
                {
                    Settings.Password = NewPassword;
                    await Application.Current.MainPage.Navigation.PopAsync();
                    await Application.Current.MainPage.DisplayAlert("Success", "Password updated successfully.", "OK");
                } else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ErrorMessage = "Password Couldn't be changed, try again";
                    });
                    // A failed server change clears both fields, while a mismatch clears only the
                    // confirmation.
                    ConfirmPassword = "";
                    NewPassword = "";
                }
            } else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ErrorMessage = "Confirm Password doesn't match password, try again";
                });
                ConfirmPassword = "";
            }

            IsBusy = false;
        }
    }
}
