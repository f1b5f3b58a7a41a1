/*
 * Code-behind for the account-creation form. It sets the progress bar and listens for an
 * "EmailUpdate" message from AccountIntroViewModel, which fills the username and resets the
 * captcha. As each field is left in a valid state, focus moves on through password, confirm
 * password, primary number and captcha. The Next button's enabled state depends only on whether
 * the primary number is filled.
 */
using GARVIRIO.Helpers;
using GARVIRIO.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountCreationView : ContentView
    {
        public AccountCreationView()
        {
            InitializeComponent();
            progress.Progress = 16;

            MessagingCenter.Subscribe<AccountIntroViewModel, string>(this, "EmailUpdate", (obj, uName) =>
            {
                txtUsername.Text = uName;
                // Each message issues a new 6-character challenge and clears the typed code.
                viewModel.CaptchText = GARVIRIO.Helpers.Utils.GenerateRandomString(6);
                viewModel.CaptchaCode = string.Empty;
            });
        }

        void Password_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            string message = string.Empty;
            // The validation message is discarded. Focus moves on only when confirm is still
            // empty, so going back to edit the password doesn't force a jump.
            if (!string.IsNullOrEmpty(Password.Text) && Utils.ValidatePassword(Password.Text, out message) && string.IsNullOrEmpty(ConfirmPassword.Text))
            {
                ConfirmPassword.Focus();
            }
        }

        void ConfirmPassword_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Equals is an exact, case-sensitive comparison. Matching text takes the theme's
            // normal color.
            if (!string.IsNullOrEmpty(ConfirmPassword.Text) && ConfirmPassword.Text.Equals(Password.Text))
            {
                ConfirmPassword.TextColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black;
            }
            else
            {
                ConfirmPassword.TextColor = Color.Red;
            }
        }

        void ConfirmPassword_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(ConfirmPassword.Text) && ConfirmPassword.Text.Equals(Password.Text) && string.IsNullOrEmpty(PrimaryNumber.Text))
            {
                PrimaryNumber.Focus();
            }
        }

        void PrimaryNumber_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // Leaving the number empty disables Next until a later unfocus finds text.
            if (string.IsNullOrEmpty(this.PrimaryNumber.Text))
            {
                PrimaryNumberContainer.ErrorColor = Xamarin.Forms.Color.Red;
                PrimaryNumberContainer.HasError = true;
                btnNext.IsEnabled = false;
            }
            else
            {
                PrimaryNumberContainer.HasError = false;
                btnNext.IsEnabled = true;
                if (string.IsNullOrEmpty(this.txtCaptcha.Text))
                {
                    txtCaptcha.Focus();
                }
            }
        }

        void RefreshButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // Unlike the EmailUpdate handler, this leaves the already typed CaptchaCode in place.
            viewModel.CaptchText = Utils.GenerateRandomString(6);
        }
    }
}
