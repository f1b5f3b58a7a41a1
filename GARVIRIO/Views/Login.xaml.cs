/*
 * Runs the login page: each time it appears, it clears the stored access token and key, refills
 * the view model's username and password from settings, subscribes to connectivity changes and,
 * when on Wi-Fi or cellular, checks the store for a newer app version to show an update banner.
 * Taps push the registration, forgot-password and notification pages. The email and SMS code
 * fields switch their error states and the code button, and a six-character code starts the view
 * model's validation command. OnDisappearing removes the connectivity handler that OnAppearing
 * attached.
 */
using GARVIRIO.Helpers;
using Plugin.LatestVersion;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        public Login()
        {
            InitializeComponent();

            // On Android the new-customer section is hidden; other platforms keep the visibility
            // set in XAML.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                newCustStack.IsVisible = false;
            }
        }

        protected override void OnAppearing()
        {
            VersionTracking.Track();
            viewModel.ExecutePageAppearingCommand();

            // Removing before adding leaves exactly one subscription even if OnAppearing runs
            // twice without OnDisappearing, because removing a handler that isn't attached does
            // nothing; a duplicate would show the alert twice.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // Emptying the token and key on every appearance means a return to this page starts
            // without the previous session's values.
            Utils.AccessToken = string.Empty;
            Settings.Key = string.Empty;
            viewModel.Username = Settings.Username;
            viewModel.Password = Settings.Password;

            // The check runs on the main thread because it changes updateBanner. Any exception,
            // whether from the store lookup or from Version.Parse, is swallowed, so the banner
            // just stays hidden.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var current = Connectivity.ConnectionProfiles;

                    if (current.Contains(ConnectionProfile.WiFi) || current.Contains(ConnectionProfile.Cellular))
                    {
                        if (DeviceInfo.Platform == DevicePlatform.iOS)
                        {
                            var latestVersion = await CrossLatestVersion.Current.GetLatestVersionNumber();
                            var versionNum = VersionTracking.CurrentBuild;

                            // Example: store "2.1" against build "2.0.5" gives 2.1 > 2.0.5, so
                            // CompareTo is positive and the banner shows. A build string with a
                            // single number, such as "15", makes Version.Parse throw, and the
                            // catch hides that.
                            if (Version.Parse(latestVersion).CompareTo(Version.Parse(versionNum)) > 0)
                            {
                                updateBanner.IsVisible = true;
                            }
                        }
                        else
                        {
                            if (!await CrossLatestVersion.Current.IsUsingLatestVersion())
                            {
                                updateBanner.IsVisible = true;
                            }
                        }
                    }
                }
                catch (Exception) { }
            });
        }

        void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            try
            {
                var status = $"{e.NetworkAccess}";
                // The enum formats to its name, so this matches only NetworkAccess.None.
                // DisplayAlert is not awaited, so the handler returns at once.
                if (status == "None")
                {
                    DisplayAlert("Network Error", "You seem to have Lost Internet Connection", "OK");
                }
            }
            catch (Exception) { }
        }

        private async void apply_Tapped(object sender, EventArgs e)
        {
            // The IsBusy guard stops a double tap from pushing two registration wizards while the
            // first push is still awaited.
            if (viewModel.IsBusy)
                return;
            viewModel.IsBusy = true;

            await Navigation.PushAsync(new RegistrationWizardView(0));

            viewModel.IsBusy = false;
        }

        private async void ForgotPassword_Tapped(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await DisplayAlert("Network Error", "You seem to have lost Internet Connection. Try again later", "OK");
            }
            else
            {
                await Navigation.PushAsync(new ForgotPasswordWebView());
            }
        }

        private async void NotificationSettings_Tapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new NotificationSettingsPage());
            }
            catch (Exception) { }
        }

        private void email_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This only clears the error once text exists; the format is checked later, on
            // unfocus.
            if (!string.IsNullOrEmpty(email.Text))
            {
                emailContainer.HasError = false;
            }
        }

        private void email_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(email.Text))
            {
                emailContainer.ErrorColor = Color.Red;
                emailContainer.HasError = true;
                btnCode.IsEnabled = false;
            }
            else if (Utils.EmailRegex.IsMatch(email.Text.Trim().ToLower()))
            {
                emailContainer.HasError = false;
                btnCode.IsEnabled = true;
                btnCode.Focus();
            }
            else
            {
                emailContainer.HasError = true;
                emailContainer.ErrorText = "Invalid EMail";
            }
        }

        private void SmsCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(SmsCode.Text))
            {
                CodeContainer.HasError = false;
                // Reaching exactly six characters fires validation with no button press; for
                // example, typing the sixth digit of "123456" runs the command, and any later edit
                // back to six characters runs it again.
                if (SmsCode.Text.Length == 6)
                {
                    btnCode.IsEnabled = true;
                    viewModel.SendAndValidateCodeCommand.Execute(null);
                }
            }
        }

        private void SmsCode_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(SmsCode.Text))
            {
                CodeContainer.ErrorColor = Color.Red;
                CodeContainer.HasError = true;
                btnCode.IsEnabled = false;
            }
            else if (SmsCode.Text.Length == 6)
            {
                CodeContainer.HasError = false;
                btnCode.IsEnabled = true;
                btnCode.Focus();
            }
            else
            {
                // Lengths other than zero or six mark an error but leave the button's enabled
                // state unchanged.
                CodeContainer.HasError = true;
            }
        }

        private void btnLater_Clicked(object sender, EventArgs e)
        {
            updateBanner.IsVisible = false;
        }

        private async void btnUpdate_Clicked(object sender, EventArgs e)
        {
            await CrossLatestVersion.Current.OpenAppInStore();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.ExecutePageDisappearingCommand();
            // This pairs with the subscription in OnAppearing, so a page that is not showing
            // raises no network alerts.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }
    }
}
