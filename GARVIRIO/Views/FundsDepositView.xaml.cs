/*
 * Drives a deposit-details form: two buttons toggle between checking and savings and record the
 * choice on viewModel, while the routing, account and confirm-account entries are checked as the
 * user types and when they lose focus. Each text handler marks its field's container with an error
 * when the input fails and turns btnNext off, or clears the error and turns it back on. The
 * unfocused handlers re-check the field, then move focus along the chain routing, account,
 * confirm, HowLong, stopping at the first one still empty.
 */
using System;
using Xamarin.Forms;

namespace GARVIRIO.Views
{
    public partial class FundsDepositView : ContentView
    {
        public FundsDepositView()
        {
            InitializeComponent();
        }

        #region UI Events
        /// <summary>
        /// Only a caption of exactly "CHECKING" picks checking; any other caption, including a null
        /// one, falls to the savings branch.
        /// </summary>
        private void DepositTypeSelection_Clicked(object sender, EventArgs e)
        {
            if ((sender as Button).Text == "CHECKING")
            {
                btnchecking.TextColor = Color.White;
                // The chosen button gets white text on green and the other black on grey, so one
                // of the pair always shows as selected.
                btnchecking.BackgroundColor = Color.FromHex("#66CC32");

                btnSavings.TextColor = Color.Black;
                btnSavings.BackgroundColor = Color.FromHex("#BEBEBE");
                routingLayout.IsVisible = true;
                // The stored string is the same literal as the button caption that chose it.
                viewModel.SelectedDepositType = "CHECKING";
            }
            else
            {
                btnSavings.TextColor = Color.White;
                btnSavings.BackgroundColor = Color.FromHex("#66CC32");

                btnchecking.TextColor = Color.Black;
                btnchecking.BackgroundColor = Color.FromHex("#BEBEBE");
                routingLayout.IsVisible = true;
                viewModel.SelectedDepositType = "SAVINGS";
            }
        }

        /// <summary>
        /// Each text handler sets btnNext.IsEnabled from its own field alone, so the button follows
        /// whichever field changed last.
        /// </summary>
        private void RoutingNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(RoutingNumber.Text))
            {
                routingNumberContainer.ErrorColor = Color.Red;
                routingNumberContainer.HasError = true;
                btnNext.IsEnabled = false;
            }
            else
            {
                routingNumberContainer.HasError = false;
                btnNext.IsEnabled = true;
            }
        }

        /// <summary>
        /// Leaving a filled routing field sends focus to AccountNumber only when that field is
        /// still empty, so a field already typed in is not re-entered.
        /// </summary>
        private void RoutingNumber_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(RoutingNumber.Text))
            {
                routingNumberContainer.ErrorColor = Color.Red;
                routingNumberContainer.HasError = true;
                btnNext.IsEnabled = false;
            }
            else
            {
                routingNumberContainer.HasError = false;
                if (string.IsNullOrEmpty(AccountNumber.Text))
                {
                    AccountNumber.Focus();
                };
            }
        }

        private void AccountNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(AccountNumber.Text))
            {
                accNumberContainer.ErrorColor = Color.Red;
                accNumberContainer.HasError = true;
                btnNext.IsEnabled = false;
            }
            else
            {
                accNumberContainer.HasError = false;
                btnNext.IsEnabled = true;
            }
        }

        private void AccountNumber_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(AccountNumber.Text))
            {
                accNumberContainer.HasError = true;
                btnNext.IsEnabled = false;
            }
            else
            {
                accNumberContainer.HasError = false;
                // As with the routing field, focus moves on only to an empty confirm field.
                if (string.IsNullOrEmpty(ConfirmAccount.Text))
                {
                    ConfirmAccount.Focus();
                };
            }
        }

        private void ConfirmAccount_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Passes only when the confirm text is non-empty and matches AccountNumber exactly, by
            // ordinal comparison; for example, "1234" against "123" sets the error.
            if (string.IsNullOrEmpty(ConfirmAccount.Text) || ConfirmAccount.Text != AccountNumber.Text)
            {
                confAccNumberContainer.ErrorColor = Color.Red;
                confAccNumberContainer.HasError = true;
                btnNext.IsEnabled = false;
            }
            else
            {
                confAccNumberContainer.HasError = false;
                btnNext.IsEnabled = true;
            }
        }

        private void ConfirmAccount_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(ConfirmAccount.Text))
            {
                confAccNumberContainer.HasError = true;
                btnNext.IsEnabled = false;
            }
            else
            {
                confAccNumberContainer.HasError = false;
                // The chain ends at the HowLong picker, which gets focus only while nothing is
                // selected.
                if (HowLong.SelectedItem == null)
                {
                    HowLong.Focus();
                };
            }
        }
        #endregion
    }
}
