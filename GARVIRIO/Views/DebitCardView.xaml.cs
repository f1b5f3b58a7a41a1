/*
 * Runs a debit-card entry form. When the bound view model reports a change to its Yes/No
 * card-entry choice, the code restyles the buttons, switches layouts, copies name and billing
 * details from the shared Utils.UserModel into the view model, and rebuilds the summary labels.
 * Each entry field has its own validator, run on every text change (card number, CVV) or when the
 * field loses focus (name and address fields). A failing field gets error text and red text, and
 * btnNext is disabled. A passing field has its error cleared and btnNext enabled, and focus may
 * move on to the next empty field. All validators write the same btnNext.IsEnabled, so whichever
 * one ran last decides the button's state.
 */
using GARVIRIO.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace GARVIRIO.Views
{
    public partial class DebitCardView : ContentView
    {
        public DebitCardView()
        {
            InitializeComponent();

            // Removing the handler before adding it means it is never attached twice to the same
            // view model.
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the CardEntrySelChanged notification is handled here; changes to any other
            // view-model property are ignored.
            if (e.PropertyName == "CardEntrySelChanged")
            {
                // The comparison is exact and case-sensitive, so any value other than "Yes",
                // including null, takes the else branch and greys both buttons.
                if (viewModel.CardEntrySelChanged == "Yes")
                {
                    btnYes.TextColor = Color.White;
                    btnYes.BackgroundColor = Color.FromHex("#66CC32");

                    btnNo.TextColor = Color.Black;
                    btnNo.BackgroundColor = Color.FromHex("#BEBEBE");

                    viewModel.IsDebitCardLayout = true;
                    controlBox.IsVisible = false;

                    // The profile values overwrite whatever the view model already held, so
                    // earlier edits are replaced each time "Yes" is chosen.
                    viewModel.FirstName = Utils.UserModel.FirstName;
                    viewModel.LastName = Utils.UserModel.LastName;
                    viewModel.BillingAddress = Utils.UserModel.Street;
                    viewModel.BillingCity = Utils.UserModel.City;
                    viewModel.BillingState = Utils.UserModel.State;
                    viewModel.BillingZip = Utils.UserModel.Zip;
                }
                else
                {
                    btnYes.TextColor = Color.Black;
                    btnYes.BackgroundColor = Color.FromHex("#BEBEBE");

                    btnNo.TextColor = Color.Black;
                    btnNo.BackgroundColor = Color.FromHex("#BEBEBE");

                    // Leaving "Yes" also hides the address layout, not just the card layout, and
                    // shows controlBox again.
                    viewModel.IsDebitCardLayout = false;
                    viewModel.IsAddressLayout = false;
                    controlBox.IsVisible = true;
                }
                // The labels are rebuilt after either branch. For example, FirstName "First" and
                // LastName "Last" give "Name : First, Last".
                lblName.Text = "Name : " + Utils.UserModel.FirstName + ", " + Utils.UserModel.LastName;
                lblAddress.Text = "Address : " + Utils.UserModel.Street + ", " + Utils.UserModel.City + ", " + Utils.UserModel.State + ", " + Utils.UserModel.Zip;
            }
        }

        void CardNumber_TextChanged(System.Object sender, TextChangedEventArgs e)
        {
            // Only the length is checked, with no digit or checksum test: 18 characters fails and
            // 19 or more passes. Because this runs on every keystroke, the error shows until the
            // nineteenth character is typed.
            if (string.IsNullOrEmpty(CardNumber.Text) || CardNumber.Text.Length < 19)
            {
                cardNoContainer.ErrorText = "Invalid card number";
                cardNoContainer.HasError = true;
                CardNumber.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
            else
            {
                cardNoContainer.HasError = false;
                btnNext.IsEnabled = true;
                // The restored colour follows the app theme: white under Dark, black under Light
                // or Unspecified.
                CardNumber.TextColor = (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black);
                // Focus jumps to expiry only when it is still empty, so an expiry already filled
                // in is not revisited.
                if (string.IsNullOrEmpty(expiry.Text))
                {
                    expiry.Focus();
                }
            }
        }

        void Cvv_TextChanged(System.Object sender, TextChangedEventArgs e)
        {
            // The CVV needs at least three characters: "12" fails, and both "123" and "1234" pass.
            // No focus moves on success.
            if (string.IsNullOrEmpty(cvv.Text) || cvv.Text.Length < 3)
            {
                cvvContainer.ErrorText = "Invalid CVV";
                cvvContainer.HasError = true;
                cvv.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
            else
            {
                cvvContainer.HasError = false;
                btnNext.IsEnabled = true;
                cvv.TextColor = (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black);
            }
        }
        void txtFirstName_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // The name and address validators run when a field loses focus. They form a chain:
            // first name, last name, billing address, city, state, zip. Each one passes focus to
            // the next field only if that field is empty.
            if (string.IsNullOrEmpty(txtFirstName.Text) || !Utils.AllowBasicChars.IsMatch(txtFirstName.Text))
            {
                fNameContainer.ErrorText = "Invalid First Name";
                fNameContainer.HasError = true;
                txtFirstName.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
            else
            {
                fNameContainer.HasError = false;
                btnNext.IsEnabled = true;
                txtFirstName.TextColor = (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black);
                if (string.IsNullOrEmpty(txtLastName.Text))
                {
                    txtLastName.Focus();
                }
            }
        }

        void txtLastName_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // The last name must be non-empty and match Utils.AllowBasicChars, the same test used
            // for first name, city and state.
            if (string.IsNullOrEmpty(txtLastName.Text) || !Utils.AllowBasicChars.IsMatch(txtLastName.Text))
            {
                lNameContainer.ErrorText = "Invalid Last Name";
                lNameContainer.HasError = true;
                txtLastName.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
            else
            {
                lNameContainer.HasError = false;
                btnNext.IsEnabled = true;
                txtLastName.TextColor = (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black);
                if (string.IsNullOrEmpty(txtBillingAddress.Text))
                {
                    txtBillingAddress.Focus();
                }
            }
        }

        void BillingAddress_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // The billing address is only checked for being empty; unlike the other text fields it
            // is not tested against Utils.AllowBasicChars.
            if (string.IsNullOrEmpty(txtBillingAddress.Text))
            {
                bAddContainer.ErrorText = "Invalid Billing Address";
                bAddContainer.HasError = true;
                txtBillingAddress.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
            else
            {
                bAddContainer.HasError = false;
                btnNext.IsEnabled = true;
                txtBillingAddress.TextColor = (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black);
                if (string.IsNullOrEmpty(txtBillingCity.Text))
                {
                    txtBillingCity.Focus();
                }
            }
        }

        void BillingCity_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // The same non-empty and AllowBasicChars rule applies; on success focus moves to state
            // only if state is empty.
            if (string.IsNullOrEmpty(txtBillingCity.Text) || !Utils.AllowBasicChars.IsMatch(txtBillingCity.Text))
            {
                bCityContainer.ErrorText = "Invalid Billing City";
                bCityContainer.HasError = true;
                txtBillingCity.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
            else
            {
                bCityContainer.HasError = false;
                btnNext.IsEnabled = true;
                txtBillingCity.TextColor = (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black);
                if (string.IsNullOrEmpty(txtBillingState.Text))
                {
                    txtBillingState.Focus();
                }
            }
        }

        void BillingState_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // State uses the same rule as city; on success an empty zip field gets focus.
            if (string.IsNullOrEmpty(txtBillingState.Text) || !Utils.AllowBasicChars.IsMatch(txtBillingState.Text))
            {
                bStateContainer.ErrorText = "Invalid Billing State";
                bStateContainer.HasError = true;
                txtBillingState.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
            else
            {
                bStateContainer.HasError = false;
                btnNext.IsEnabled = true;
                txtBillingState.TextColor = (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black);
                if (string.IsNullOrEmpty(txtBillingZip.Text))
                {
                    txtBillingZip.Focus();
                }
            }
        }

        void BillingZip_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            // The zip is checked by length only: "1234" fails and "12345" passes. As the end of
            // the focus chain, it moves focus nowhere.
            if (string.IsNullOrEmpty(txtBillingZip.Text) || txtBillingZip.Text.Length < 5)
            {
                bZipContainer.ErrorText = "Invalid Billing Zip";
                bZipContainer.HasError = true;
                txtBillingZip.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
            else
            {
                bZipContainer.HasError = false;
                btnNext.IsEnabled = true;
                txtBillingZip.TextColor = (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black);
            }
        }
    }
}
