/*
 * Runs a popup that pays a loan in steps: an amount step (PayDayPaymentStack), a card list
 * (CreditCardStack), then a review step. The review step is finalPaymentStep for a saved card or
 * NewCardfinalPaymentStep for a new card. The constructor fills in the billing fields and sets
 * minAmt and totalAmt. The click handlers switch which stack is visible and copy the chosen card
 * and amounts into the view model. The view model's PayCommand or NewCardPayCommand then makes the
 * payment. A subscription to "ApplicationRestart" is added in OnAppearing and removed in
 * OnDisappearing.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MakePaydayPaymentPage : PopupPage
    {
        /// <summary>
        /// This is the binding context. The handlers write the card, amount and new-card fields
        /// into it before its commands run.
        /// </summary>
        public readonly MakePaydayPaymentViewModel viewModel;
        /// <summary>
        /// This is the first payable's full balance. It is shown as the selected balance and, as
        /// plain text, becomes the starting viewModel.Amount.
        /// </summary>
        private double totalAmt;
        /// <summary>
        /// This is the amount due. It is shown on the amount step and again as lblPayAmount on the
        /// new-card review.
        /// </summary>
        private double minAmt;

        /// <summary>
        /// Fills billing fields from Utils.CustomerInfo and sets both amounts from the first
        /// payable. minAmt is the loan's DueBalance when hasScheduledPayment is true, otherwise the first
        /// payable's balance.
        /// </summary>
        public MakePaydayPaymentPage(BasicLoan value, bool hasScheduledPayment)
        {
            InitializeComponent();
            viewModel = new MakePaydayPaymentViewModel();
            BindingContext = viewModel;
            Customer c = Utils.CustomerInfo;
            BillingFirstName.Text = c.FirstName;
            BillingLastName.Text = c.LastName;
            BillingStreet.Text = c.Address.street;
            BillingCity.Text = c.Address.city;
            BillingState.Text = c.Address.state;
            BillingZip.Text = c.Address.zip;

            // With two or more cards, Distinct drops repeats using CreditCard's equality. With
            // zero or one card, the list is used as it is.
            var cards = c.CreditCards.Count <= 1 ? c.CreditCards : c.CreditCards?.Distinct();

            // Each item's button passes its CreditCard as the CommandParameter that
            // paymentBtn_Clicked reads.
            BindableLayout.SetItemsSource(custom, cards);
            viewModel.LoanModel = value;
            // For example, with hasScheduledPayment true, DueBalance 50 and a first payable
            // balance of 200, minAmt is 50 and totalAmt is 200. SelectedBalance then shows $200.00
            // and SelectedAmount shows $50.00 under a US culture.
            minAmt = hasScheduledPayment ? (double)viewModel.LoanModel.DueBalance : viewModel.LoanModel.Payables[0].Balance;
            totalAmt = viewModel.LoanModel.Payables[0].Balance;
            SelectedBalance.Text = totalAmt.ToString("C2");
            SelectedAmount.Text = minAmt.ToString("C2");
            viewModel.Amount = totalAmt.ToString();
            next.IsEnabled = true;
            // Only the dates are compared, so a payable due today is shown as "Current due".
            string dueCaption = viewModel.LoanModel.Payables[0].DueDate.Date >= DateTime.Now.Date ? "Current due" : "Past due";

            paymentPayDay.Text = $"{dueCaption} ${minAmt} due on {viewModel.LoanModel.Payables[0].DueDate.ToString("MMMM dd, yyyy")}";
        }

        protected override void OnAppearing()
        {
            // When the App sends "ApplicationRestart", this popup closes itself.
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async (sender) =>
            {
                await PopupNavigation.Instance.PopAsync();
            }, null);
        }

        /// <summary>
        /// Moves from the amount step to the card list.
        /// </summary>
        private void next_Clicked(object sender, EventArgs e)
        {
            lblPopTitle.Text = "Select Payment Method";
            PayDayPaymentStack.IsVisible = false;
            CreditCardStack.IsVisible = true;
        }

        /// <summary>
        /// This is the saved-card path. The card list is hidden and the review shows card.Number as
        /// stored, without the last-four trimming used for new cards.
        /// </summary>
        private void paymentBtn_Clicked(object sender, EventArgs e)
        {
            CreditCardStack.IsVisible = false;

            var card = (sender as Button).CommandParameter as CreditCard;
            viewModel.Creditcard = card;
            var cardNumber = card.Number;
            viewModel.CardCVV = card.CVV;
            SelectedCardNumber.Text = "Ending in " + cardNumber + ", Exp. " + card.Exp;
            viewModel.SelectedCardNumber = cardNumber;
            finalPaymentStep.IsVisible = true;
        }


        /// <summary>
        /// Going back works in two levels. From the new-card review it returns to the card list.
        /// Otherwise it returns from the card list to the amount step.
        /// </summary>
        private void previous_Clicked(object sender, EventArgs e)
        {
            if (NewCardfinalPaymentStep.IsVisible)
            {
                NewCardfinalPaymentStep.IsVisible = false;
                CreditCardStack.IsVisible = true;
                return;
            }
            CreditCardStack.IsVisible = false;
            PayDayPaymentStack.IsVisible = true;
        }

        private async void Next_Clicked(object sender, EventArgs e)
        {
            // IsBusy stops a second tap from starting another save while the awaits below are
            // still pending.
            if (viewModel.IsBusy)
            {
                return;
            }
            viewModel.IsBusy = true;
            if (string.IsNullOrEmpty(NewCardNumber.Text) || string.IsNullOrEmpty(NewCardSecurity.Text) || string.IsNullOrEmpty(NewCardExpiration.Text))
            {
                await DisplayAlert("Invalid Card", "Please select a card or enter a new card", "OK");
            }
            else
            {
                if (Utils.ValidateCardDetails(NewCardNumber.Text, NewCardExpiration.Text, NewCardSecurity.Text))
                {
                    // The expiration is read as month before the slash and year after it.
                    // ToFourDigitYear expands a two-digit year and leaves a four-digit year
                    // unchanged. For example, "04/27" and "04/2027" both give April 1, 2027.
                    string[] expiration = NewCardExpiration.Text.Split('/');
                    DateTime expDate = new DateTime(CultureInfo.InvariantCulture.Calendar.ToFourDigitYear(Convert.ToInt32(expiration[1])), Convert.ToInt32(expiration[0]), 1);
                    // Number drops all whitespace, so "4111 1111 1111 1111" is sent as
                    // "4111111111111111".
                    CreditCard card = new CreditCard
                    {
                        Address = new Address
                        {
                            street = BillingStreet.Text,
                            city = BillingCity.Text,
                            state = BillingState.Text,
                            zip = BillingZip.Text,
                        },
                        CardType = CardType.Unknown,
                        BTID = 0,
                        CardID = 0,
                        Number = Regex.Replace(NewCardNumber.Text, @"\s", ""),
                        CVV = NewCardSecurity.Text,
                        AutoSave = SaveCardRadio.IsChecked,
                        IsNew = true,
                        FirstName = Utils.CustomerInfo.FirstName,
                        LastName = Utils.CustomerInfo.LastName,
                        Exp = NewCardExpiration.Text,
                        Expiration = expDate,
                        IsDeleted = true,
                    };
                    // The service returns a message string. It counts as a failure when it is
                    // empty or contains "Invalid", "Decline" or "Something". On failure the entry
                    // form stays open. Any other text is shown as a success.
                    var result = await App.ServiceManager.AddOrEditCard(card);
                    if (string.IsNullOrEmpty(result) || result.Contains("Invalid") || result.Contains("Decline") || result.Contains("Something"))
                    {
                        await DisplayAlert("Invalid!", result, "OK");
                        viewModel.IsBusy = false;
                        return;
                    }
                    else
                    {
                        await DisplayAlert("Success!", result, "OK");
                    }
                    PayDayPaymentStack.IsVisible = false;
                    CreditCardStack.IsVisible = false;
                    // The view model keeps the number as typed, spaces included, while card.Number
                    // has them removed.
                    viewModel.NewCardNumber = NewCardNumber.Text;
                    viewModel.Expiration = expDate;

                    // Amount comes from the constructor or from the radio-group handler.
                    lblAmount.Text = Convert.ToDouble(viewModel.Amount).ToString("C2");
                    lblPayAmount.Text = minAmt.ToString("C2");
                    viewModel.NewCardSecurity = NewCardSecurity.Text;
                    finalPaymentStep.IsVisible = false;
                    NewCardfinalPaymentStep.IsVisible = true;
                    viewModel.NewCardExpiration = expDate.ToString("MM/yy");
                    // Takes the last four digits of the typed number. For example,
                    // "xxxx xxxx xxxx 1234" shows "1234".
                    NewSelctdCardNumber.Text = "Ending in " + card.Number.Substring(Math.Max(0, card.Number.Length - 4)) + ", Exp. " + expDate.ToString("MM/yy");
                    lblPopTitle.Text = "Review Payment";
                }
                else
                {
                    // IsBusy is cleared before the alert. The line at the end of the method clears
                    // it again.
                    viewModel.IsBusy = false;
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Card Details", "Invalid card details, enter all required fields with valid values", "OK");
                }
            }
            // The empty-fields path and the success path both reach this reset.
            viewModel.IsBusy = false;
        }

        /// <summary>
        /// Whatever item is picked, this resets the amount to the first payable's full balance.
        /// lblAmount gets the plain number rather than currency.
        /// </summary>
        private void RadioButtonGroupView_SelectedItemChanged(object sender, EventArgs e)
        {
            SelectedAmount.Text = minAmt.ToString("C2");
            lblAmount.Text = viewModel.LoanModel.Payables[0].Balance.ToString();
            viewModel.Amount = viewModel.LoanModel.Payables[0].Balance.ToString();
            next.IsEnabled = true;
        }

        private void NewCardBtn_Clicked(object sender, EventArgs e)
        {
            // Shows or hides the form for entering a new card.
            NewCardstack.IsVisible = !NewCardstack.IsVisible;
        }

        private async void SaveCardRadio_CheckChanged(object sender, EventArgs e)
        {
            // Only checking the box runs the save command. Unchecking does nothing. The command
            // saves the typed card and billing fields, the expiration as MM/yy.
            if (SaveCardRadio.IsChecked)
            {
                viewModel.NewCardNumber = NewCardNumber.Text;
                // A 7-character expiration such as "04/2027" loses the two characters at index 3
                // and becomes "04/27". Other lengths pass through unchanged.
                viewModel.NewCardExpiration = NewCardExpiration.Text?.Length == 7 ? NewCardExpiration.Text.Remove(3, 2) : NewCardExpiration.Text;
                viewModel.NewCardSecurity = NewCardSecurity.Text;
                viewModel.BillingPortraitFirstName = BillingFirstName.Text;
                viewModel.BillingPortraitLastName = BillingLastName.Text;
                viewModel.BillingStreet = BillingStreet.Text;
                viewModel.BillingCity = BillingCity.Text;
                viewModel.BillingState = BillingState.Text;
                viewModel.BillingZip = BillingZip.Text;
                await viewModel.ExecuteSaveCardCommand();
            }
        }

        private void addCardPay_Clicked(object sender, EventArgs e)
        {
            // This runs from the new-card review, while Pay_Clicked runs the saved-card
            // PayCommand.
            viewModel.NewCardPayCommand.Execute(null);
        }

        private void prev_Clicked(object sender, EventArgs e)
        {
            // Returns from the saved-card review to the card list.
            finalPaymentStep.IsVisible = false;
            CreditCardStack.IsVisible = true;
        }

        private void Pay_Clicked(object sender, EventArgs e)
        {
            viewModel.PayCommand.Execute(null);
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            // PopAsync is not awaited, so the handler returns before the popup has closed.
            PopupNavigation.Instance.PopAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing the subscription means a popup that is no longer shown does not react to
            // later restart messages.
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }
    }
}
