/*
 * Runs a popup for paying a past-due loan, stepping the customer through an amount step, a card
 * step and a review step by switching which stack is visible. The amount chosen, either the full
 * balance or a custom amount of at least $20, is kept in the view model's Amount. Picking a saved
 * card leads to one review stack, and entering a new card leads to another. The actual payment
 * runs through the view model's commands, and the page closes itself when an application restart
 * message arrives while it is showing.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Nager.Date;
using Newtonsoft.Json;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RIPaymentPage : PopupPage
    {
        public readonly RIPaymentViewModel viewModel;
        /// <summary>
        /// Builds the amount step from the past-due loan; Utils.CustomerInfo supplies the saved
        /// cards listed in the card step.
        /// </summary>
        public RIPaymentPage(BasicLoan pastDueLoan)
        {
            InitializeComponent();
            viewModel = new(); ;
            BindingContext = viewModel;


            var customer = Utils.CustomerInfo;


            // With more than one card, Distinct drops entries that are equal by the card type's
            // own equality; a single card or none is bound as it is.
            var validCard = customer.CreditCards.Count > 1 ? customer.CreditCards?.Distinct() : customer.CreditCards;
            BindableLayout.SetItemsSource(this.custom, validCard);
            viewModel.RIModel = pastDueLoan;
            // The due date shown is that of the last entry in Payables, written as the full month
            // name, the day without a leading zero and a four-digit year.
            paymentRI.Text = $"Past due ${pastDueLoan.TotalBalance} due on {pastDueLoan.Payables[(pastDueLoan.Payables.Count)-1].DueDate.ToString("MMMM d, yyyy")}";
            optionalRIPymt.Text = $"Any amount up to ${pastDueLoan.TotalBalance} [Min: $20.00]";
            // The entry starts at the $20 minimum so the custom option already holds a valid
            // value.
            amountRIEntry.Text = "20";
            amountRIEntry.Placeholder=$"($20-${pastDueLoan.TotalBalance})";
            // The full balance, checked in the XAML, is the amount until another choice is made.
            RadioButtonGroupView_SelectedItemChanged(paymentRI, EventArgs.Empty);
           
        }
        protected override void OnAppearing()
        {
            // Subscribed each time the page appears and removed in OnDisappearing, so a restart
            // message pops this popup only while it is showing.
            MessagingCenter.Subscribe(this, "ApplicationRestart", async (App sender) => {

                await PopupNavigation.Instance.PopAsync();
            });
        }
        /// <summary>
        /// Only the custom-amount branch checks the amount, because the full-balance amount was
        /// already set when that option was selected.
        /// </summary>
        private void next_Clicked(object sender, EventArgs e)
        {
            if (optionalRIPymt.IsChecked)
            {
                var amount=amountRIEntry.Text;
                // Empty, non-numeric or out-of-range text goes to the alert.
                if (decimal.TryParse(amount, out var enteredAmount) && enteredAmount >= 20 && enteredAmount <= Convert.ToDecimal(viewModel.RIModel.TotalBalance))
                {
                    // The selected-amount label keeps the full balance while the pay label shows
                    // the entered amount; with a balance of 150 and "75" entered, these read
                    // $150.00 and $75.00.
                    txtSelectedAmount.Text = viewModel.RIModel.TotalBalance.ToString("C2");
                    txtPayAmount.Text = enteredAmount.ToString("C2");
                    // Stored as currency text, which is why the add-card review parses it back
                    // with NumberStyles.Currency.
                    viewModel.Amount = enteredAmount.ToString("C2");
                    lblPopTitle.Text = "Select Payment Method";
                    RIPaymentStack.IsVisible = false;
                    CreditCardStack.IsVisible = true;
                }
                else
                {
                    DisplayAlert("Enter amount", "Please Enter an amount minimum of $20", "OK");
                }
               
            }
            else if (paymentRI.IsChecked)
            {
                lblPopTitle.Text = "Select Payment Method";
                RIPaymentStack.IsVisible = false;
                CreditCardStack.IsVisible = true;

            }

        }
        private void AddNewCard_Tapped(object sender, EventArgs e)
        {
            grdAddCard.IsVisible = !grdAddCard.IsVisible;

        }

        /// <summary>
        /// Goes from the new-card review back to the card list, or otherwise from the card list
        /// back to the amount step.
        /// </summary>
        private void previous_Clicked(object sender, EventArgs e)
        {
            if (finalPaymentStepAddCard.IsVisible)
            {
                finalPaymentStepAddCard.IsVisible = false;
                CreditCardStack.IsVisible = true;
            }
            else
            {
                CreditCardStack.IsVisible = false;
                RIPaymentStack.IsVisible = true;
            }

        }

        private async void SaveCard_Clicked(object sender, EventArgs e)
        {
            // The busy flag stops a second tap from starting another save while EditCard is still
            // running.
            if (viewModel.IsBusy)
                return;
            viewModel.IsBusy = true;
            try
            {
                var SSN = Utils.CustomerInfo.SSN;
                bool valid = Utils.ValidateCardDetails(NewCardNumber.Text, Expiration.Text, SecurityCode.Text);
                if (!valid)
                {
                    // Reset here because the return below skips the reset at the end of the
                    // method.
                    viewModel.IsBusy = false;
                    await Application.Current.MainPage.DisplayAlert("Card Details", "Invalid card details, enter all required fields with valid values", "OK");
                    return;
                }
                var monthYear = Expiration.Text.Split('/');
                // The first part of the expiry is read as the month and the second as the year
                // (a two-digit year in its century), giving the first day of that month. Bad
                // values throw here and end up in the catch below.
                DateTime date = new(System.Globalization.CultureInfo.InvariantCulture.Calendar.ToFourDigitYear(Convert.ToInt32(monthYear[1])), Convert.ToInt32(monthYear[0]), 1);
                viewModel.Expiration = date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                // Spaces typed into the number are removed, so "4111 1111" is stored as
                // "41111111".
                viewModel.NewCardNumber = Regex.Replace(NewCardNumber.Text, @"\s", "");
                viewModel.SecurityCode = SecurityCode.Text;

                viewModel.NewCardModel.Address =
                     new()
                     {
                         street = Utils.CustomerInfo.Address.street,
                         city = Utils.CustomerInfo.Address.city,
                         state = Utils.CustomerInfo.Address.state,
                         zip = Utils.CustomerInfo.Address.zip
                     };
                viewModel.NewCardModel.CardType = CardType.Unknown;
                viewModel.NewCardModel.Number = Regex.Replace(NewCardNumber.Text, @"\s", "");
                viewModel.NewCardModel.CVV = SecurityCode.Text;
                viewModel.NewCardModel.AutoSave = saveCheck.IsChecked;
                viewModel.NewCardModel.IsNew = true;
                viewModel.NewCardModel.FirstName = Utils.CustomerInfo.FirstName;
                viewModel.NewCardModel.LastName = Utils.CustomerInfo.LastName;
                viewModel.NewCardModel.Exp = Expiration.Text;
                viewModel.NewCardModel.Expiration = date;
                viewModel.NewCardModel.IsDeleted = true;
                // The views change only after this save finishes; if it throws, the catch shows an
                // alert and the card step stays on screen.
                await viewModel.EditCard();


                RIPaymentStack.IsVisible = false;
                CreditCardStack.IsVisible = false;
                // The last four digits of the card number are shown; "4111 1111 1111
                // 1234" shows "1234".
                AddedCardNumber.Text = "Ending in " + viewModel.NewCardModel.Number.Substring(viewModel.NewCardModel.Number.Length - 4) + ", Exp." + date.ToString("MM/yy");
                lblAmount.Text= viewModel.RIModel.TotalBalance.ToString("C2");
                // An empty Amount falls back to the full balance, and a stored value such as
                // "$75.00" is parsed and shown again as $75.00.
                lblPayAmount.Text = string.IsNullOrEmpty(viewModel.Amount) ? viewModel.RIModel.TotalBalance.ToString("C2"):decimal.Parse(viewModel.Amount, System.Globalization.NumberStyles.Currency).ToString("C2");
                finalPaymentStepAddCard.IsVisible = true;
                lblPopTitle.Text = "Review Payment";
            }
            catch (Exception)
            {
                await DisplayAlert("Card Details", "Unable to save the card, please check the details and try again", "OK");
            }
            // Reached after both a successful save and a caught failure, so the page leaves the
            // busy state either way.
            viewModel.IsBusy = false;
        }
        /// <summary>
        /// Called by the constructor as well as by the radio group, so the full-balance values are
        /// set before any tap.
        /// </summary>
        private void RadioButtonGroupView_SelectedItemChanged(object sender, EventArgs e)
        {
            if (paymentRI.IsChecked)
            {
                amountRIEntry.IsVisible = false;
                AmountRIEntryStack.IsVisible=false;
                txtSelectedAmount.Text = viewModel.RIModel.TotalBalance.ToString("C2");
                // Stored without currency formatting, unlike the custom amount; the add-card
                // review parses both kinds with NumberStyles.Currency.
                viewModel.Amount = viewModel.RIModel.TotalBalance.ToString();
                txtPayAmount.Text = txtSelectedAmount.Text;
                next.IsEnabled = true;
            }
            else if (optionalRIPymt.IsChecked)
            {

                next.IsEnabled = true;
                amountRIEntry.IsVisible = true;
                AmountRIEntryStack.IsVisible = true;
                // Focus moves to the entry so the custom amount can be typed at once.
                amountRIEntry.Focus();
            }
              
           

        }

        private void paymentBtn_Clicked(object sender, EventArgs e)
        {
            RIPaymentStack.IsVisible = false;
            CreditCardStack.IsVisible = false;
            // Each card button in the bound list passes its card as CommandParameter, and that
            // card becomes the one used for payment.
            var card = (sender as Button).CommandParameter as CreditCard;
            viewModel.CreditCard = card;
            var cardNum = card.Number;
            txtSelCardNo.Text = cardNum;
            viewModel.SelectedCardNumber = cardNum;
            txtExpriry.Text = card.Exp;
            finalPaymentStep.IsVisible = true;
        }

        private void addCardPay_Clicked(object sender, EventArgs e)
        {
            // Paying with a newly added card is handled entirely by the view model command.
            viewModel.AddCardPayCommand.Execute(null);
        }

        private void Pay_Clicked(object sender, EventArgs e)
        {
            // Paying with a saved card runs the view model command, which uses the CreditCard and
            // Amount set in the earlier steps.
            viewModel.PayCommand.Execute(null);
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Returns from the saved-card review to the card list; the amount step stays hidden.
        /// </summary>
        private void prev_Clicked(object sender, EventArgs e)
        {
            CreditCardStack.IsVisible = true;
            finalPaymentStep.IsVisible = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing, so a message sent after the popup closes
            // does not reach this page.
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }
    }

}
