/*
 * Code-behind for the customer profile page: it fills the name, billing-address and card-list
 * controls from a customer the view model already holds or one the dashboard later sends. Button
 * handlers read the form into new card or employment objects and pass them to the view model,
 * which does the saving. The constructor sets up the card template and the "UserInfo"
 * subscription, and OnDisappearing removes that subscription. Password and profile changes run
 * view-model commands and then collapse their accordion sections.
 */
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage
    {
        public ProfilePage()
        {
            InitializeComponent();

            // The card list's items are built from a template made in code rather than in XAML.
            BindableLayout.SetItemTemplate(cardList, CreateCardItemTemplate());

            // This fills the form with the signed-in customer the view model starts with, and again
            // when the dashboard sends the customer under "UserInfo". Address must be non-null; the
            // subscription ends when the page disappears.
            Action<DashboardTabbedPage, Customer> fill = (sender, arg) =>
            {
                // Distinct runs only when there are two or more cards, so duplicates by the card
                // type's equality are shown once; zero or one card goes in as it is.
                var items = (arg.CreditCards.Count <= 1) ? arg.CreditCards : arg.CreditCards?.Distinct();
                viewModel.CreditCardCollection = new(items);
                viewModel.CustomerInfo = arg;
                txtFirstName.Text = viewModel.CustomerInfo.FirstName;
                txtLastName.Text = viewModel.CustomerInfo.LastName;
                txtBillingAddress.Text = viewModel.CustomerInfo.Address.street;
                txtBillingCity.Text = viewModel.CustomerInfo.Address.city;
                txtBillingState.Text = viewModel.CustomerInfo.Address.state;
                txtBillinZip.Text = viewModel.CustomerInfo.Address.zip;
                flName.Text = viewModel.CustomerInfo.FirstName + " " + viewModel.CustomerInfo.LastName;

            };
            MessagingCenter.Subscribe(this, "UserInfo", fill);
            // Customer data already in the view model is shown at once, without waiting for the
            // next message.
            if (viewModel.CustomerInfo != null)
                fill(null, viewModel.CustomerInfo);

            // iOS shows the build number and other platforms show the version string.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                lblAppVersion.Text = "App Version : " + VersionTracking.CurrentBuild;
            else
                lblAppVersion.Text = "App Version : " + VersionTracking.CurrentVersion;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Else a closed profile page would still be filled with the next customer the dashboard sends.
            MessagingCenter.Unsubscribe<DashboardTabbedPage, Customer>(this, "UserInfo");
        }

        private void PasswordChange_Click(object sender, EventArgs e)
        {
            viewModel.ChangePasswordCommand.Execute(null);
            accPassword.IsExpanded = false;
        }

        private async void SaveCardChanges_Clicked(object sender, EventArgs e)
        {
            // The IsBusy flag blocks a second tap while a save is running, so every early return
            // below must clear it again.
            if (viewModel.IsBusy)
                return;

            viewModel.IsBusy = true;

            // Every card and billing field must be filled in; any null or empty one stops the save
            // with an alert.
            if (string.IsNullOrEmpty(txtNewCardNumber.Text) || string.IsNullOrEmpty(txtExpiration.Text) || string.IsNullOrEmpty(txtSecurityCode.Text) ||
                string.IsNullOrEmpty(txtFirstName.Text) || string.IsNullOrEmpty(txtLastName.Text) || string.IsNullOrEmpty(txtBillingAddress.Text) ||
                string.IsNullOrEmpty(txtBillingCity.Text) || string.IsNullOrEmpty(txtBillingState.Text) || string.IsNullOrEmpty(txtBillinZip.Text))
            {
                viewModel.IsBusy = false;

                await DisplayAlert("Empty fields", "Please Fill in all the fields", "OK");
                return;
            }

            // Expiration text is taken as MM/YY: "28/" goes in after the month and "20" before the
            // year, so "07/26" becomes "07/28/2026", day 28 of that month, read month first
            // whatever the device's culture.
            DateTime expiration;
            try
            {
                // Text that is too short for the inserts, or a month outside 1 to 12 such as
                // "13/26", lands in the catch below instead of crashing the handler.
                expiration = Convert.ToDateTime(txtExpiration.Text.Insert(3, "28/").Insert(6,"20"), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentOutOfRangeException)
            {
                viewModel.IsBusy = false;

                await DisplayAlert("Invalid expiration", "Please enter the expiration as MM/YY", "OK");
                return;
            }
            // The card takes its billing address and holder name from the form, and the number has
            // all whitespace removed, so "4111 1111" is sent as "41111111".
            CreditCard card = new()
            {
                Address = new()
                {
                    street = txtBillingAddress.Text,
                    city = txtBillingCity.Text,
                    state = txtBillingState.Text,
                    zip = txtBillinZip.Text

                },

                Number = Regex.Replace(txtNewCardNumber.Text, @"\s", ""),
                CVV = txtSecurityCode.Text,
                AutoSave = true,
                IsNew = true,
                FirstName = txtFirstName.Text,
                LastName = txtLastName.Text,
                Expiration = expiration,
                IsDeleted = true
            };

            var success = await viewModel.ExecuteSaveCardChangesCommand(card, this);
            // A failed save keeps the card section open so the entries can be corrected, and a
            // successful save collapses it.
            accCard.IsExpanded = success ? false : true;
                
            viewModel.IsBusy = false;
        }
        
        private async void Card_Clicked(object sender, EventArgs e)
        {
            var cardButton = sender as Button;
            // The same button works in two steps: the first tap only relabels it "Update", and the
            // second sends the card bound to its CommandParameter to the view model and sets the
            // label back.
            if(cardButton.Text == "Edit Card")
            {
                cardButton.Text = "Update";
                
            }else
            {
                var card = cardButton.CommandParameter as CreditCard;
                await viewModel.ExecuteEditCardCommand(card);
                cardButton.Text = "Edit Card";
            }
        }

        private void SaveProfileChange_Clicked(object sender, EventArgs e)
        {
            viewModel.EditProfileCommand.Execute(null);
            accEmployer.IsExpanded = false;
        }

        private async void editEmploymentBtn_Clicked(object sender, EventArgs e)
        {
            // Turning the date into its short date string and parsing it back drops the time of
            // day, leaving the same date at midnight.
            var time = Convert.ToDateTime(viewModel.CustomerInfo.Employment.employedSince.ToShortDateString());
            // The work phone keeps only digits, so "(555) 123-4567" is sent as "5551234567"; the
            // other employment fields are copied as they are.
            Employment emp = new()
            {
                employer = viewModel.CustomerInfo.Employment.employer,
                employedSince = time,
                workPhone = Regex.Replace(viewModel.CustomerInfo.Employment.workPhone, @"[^0-9]", ""),
                phoneExt = viewModel.CustomerInfo.Employment.phoneExt,
                occupation = viewModel.CustomerInfo.Employment.occupation,
                supervisor = viewModel.CustomerInfo.Employment.supervisor
            };
            
            await viewModel.ExecuteEditEmploymentCommand(emp);
            accEmployer.IsExpanded = false;
        }

        private void Settings_Clicked(object sender, EventArgs e)
        {
            // The settings page is pushed onto this page's navigation stack without awaiting the
            // push.
            Navigation.PushAsync(new NotificationSettingsPage());
        }
    }
}
