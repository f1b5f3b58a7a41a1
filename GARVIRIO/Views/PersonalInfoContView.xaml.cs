/*
 * Validates a personal-information form one field at a time as each input loses focus. Each
 * Unfocused handler checks a single input and either marks its container with a red error state or
 * clears that state. It then sets btnNext.IsEnabled from that one check alone, so the button
 * follows whichever field was left last. On success, a handler moves focus to the next input in a
 * fixed chain: ZipCode, Address, City, stateSelectPicker, YearsResidence, MonthsResidence,
 * HomePhone, MarketingCellPhone. It does this only when the next input is still empty, so
 * revisiting a filled form does not jump the cursor.
 */
using System;
using Xamarin.Forms;

namespace GARVIRIO.Views
{
    public partial class PersonalInfoContView : ContentView
    {
        public PersonalInfoContView()
        {
            // InitializeComponent creates the named controls and containers that every handler
            // below reads, so it must run before any of them.
            InitializeComponent();
        }

        private void ZipCode_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(ZipCode.Text))
            {
                // ErrorColor is set each time an error is raised, but clearing only resets
                // HasError and leaves the color as it was.
                ZipContainer.ErrorColor = Color.Red;
                ZipContainer.HasError = true;
                btnNext.IsEnabled = false;
                return;
            }

            ZipContainer.HasError = false;
            btnNext.IsEnabled = true;
            if (string.IsNullOrEmpty(Address.Text))
            {
                Address.Focus();
            }
        }

        private void Address_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(Address.Text))
            {
                addressContainer.ErrorColor = Color.Red;
                addressContainer.HasError = true;
                btnNext.IsEnabled = false;
                return;
            }

            addressContainer.HasError = false;
            btnNext.IsEnabled = true;
            if (string.IsNullOrEmpty(City.Text))
            {
                City.Focus();
            }
        }

        private void City_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(City.Text))
            {
                cityContainer.ErrorColor = Color.Red;
                cityContainer.HasError = true;
                btnNext.IsEnabled = false;
                return;
            }

            cityContainer.HasError = false;
            btnNext.IsEnabled = true;
            // The picker has no text, so an unchosen state is detected by a null SelectedItem
            // rather than by IsNullOrEmpty.
            if (stateSelectPicker.SelectedItem == null)
            {
                stateSelectPicker.Focus();
            }
        }

        private void stateSelectPicker_Unfocused(object sender, FocusEventArgs e)
        {
            if (stateSelectPicker.SelectedItem == null)
            {
                stateContainer.ErrorColor = Color.Red;
                stateContainer.HasError = true;
                btnNext.IsEnabled = false;
                return;
            }

            stateContainer.HasError = false;
            btnNext.IsEnabled = true;
            if (string.IsNullOrEmpty(YearsResidence.Text))
            {
                YearsResidence.Focus();
            }
        }

        private void YearsResidence_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(YearsResidence.Text))
            {
                YearsContainer.ErrorColor = Color.Red;
                YearsContainer.HasError = true;
                btnNext.IsEnabled = false;
                return;
            }

            YearsContainer.HasError = false;
            btnNext.IsEnabled = true;
            if (string.IsNullOrEmpty(MonthsResidence.Text))
            {
                MonthsResidence.Focus();
            }
        }

        private void MonthsResidence_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(MonthsResidence.Text))
            {
                MonthsContainer.ErrorColor = Color.Red;
                MonthsContainer.HasError = true;
                btnNext.IsEnabled = false;
                return;
            }

            // Anything that is not an integer, or is above 11, is an error: "12" or "abc" fails
            // and "11" passes. Text too large for int also fails TryParse and lands here.
            if (!int.TryParse(MonthsResidence.Text, out int months) || months > 11)
            {
                MonthsContainer.ErrorColor = Color.Red;
                MonthsContainer.HasError = true;
                btnNext.IsEnabled = false;
                return;
            }

            MonthsContainer.HasError = false;
            btnNext.IsEnabled = true;
            if (string.IsNullOrEmpty(HomePhone.Text))
            {
                HomePhone.Focus();
            }
        }

        private void HomePhone_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(HomePhone.Text))
            {
                HomePhoneContainer.ErrorColor = Color.Red;
                HomePhoneContainer.HasError = true;
                btnNext.IsEnabled = false;
                return;
            }

            HomePhoneContainer.HasError = false;
            btnNext.IsEnabled = true;
            // The chain of focus moves ends here; the optional-phone handler below never moves
            // focus.
            if (string.IsNullOrEmpty(MarketingCellPhone.Text))
            {
                MarketingCellPhone.Focus();
            }
        }

        /// <summary>
        /// This handler reads MarketingCellPhone. Unlike every other field, empty text is accepted.
        /// Any non-empty text shorter than 14 characters is an error, so "555-1234" (8 characters)
        /// fails while a 14-character entry passes.
        /// </summary>
        private void OptionalPhone_Unfocused(object sender, FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(MarketingCellPhone.Text) && MarketingCellPhone.Text.Length < 14)
            {
                optionalContainer.ErrorColor = Color.Red;
                optionalContainer.HasError = true;
                btnNext.IsEnabled = false;
                return;
            }

            // Reached either when the field is empty or when it holds at least 14 characters, and
            // both cases clear the error and enable btnNext.
            optionalContainer.HasError = false;
            btnNext.IsEnabled = true;
        }
    }
}
