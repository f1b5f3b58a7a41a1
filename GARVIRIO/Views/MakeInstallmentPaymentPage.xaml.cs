/*
 * Runs a popup that walks a customer through paying a loan installment in steps, by switching
 * which stack is visible: PaymentStack to choose an amount, CreditCardStack to pick a saved card
 * or enter a new one, then finalPaymentStep or NewCardfinalPaymentStep to confirm. The radio
 * handler and the Next handler fill the shared view model's Amount and PaymentAmount and their
 * labels. The card handlers fill its card fields, and the Pay buttons then run the view model's
 * commands. While shown, the page closes itself when the app sends the restart message.
 */
using GARVIRIO.Models;
using Plugin.InputKit.Shared.Controls;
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
    public partial class MakeInstallmentPaymentPage : PopupPage
    {
        /// <summary>
        /// Set once in the constructor and also used as BindingContext, so the XAML bindings and
        /// these handlers read and write the same state.
        /// </summary>
        public readonly ViewModels.CustomerPages.MakeInstallmentPaymentViewModel viewModel;
        public MakeInstallmentPaymentPage(BasicLoan value)
        {
            InitializeComponent();
            viewModel = new ViewModels.CustomerPages.MakeInstallmentPaymentViewModel();
            BindingContext = viewModel;
            // Runs after InitializeComponent because it writes to controls declared in XAML.
            Initialize(value);
        }

        protected override void OnAppearing()
        {
            // Paired with the Unsubscribe in OnDisappearing, so only a visible page reacts; on the
            // message the top popup is popped.
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async sender =>
            {
                await PopupNavigation.Instance.PopAsync();

            });
        }

        void Initialize(BasicLoan value)
        {
            try
            {
                viewModel.LoanID = value.LoanID;
                viewModel.LoanModel = value;
                // A line of credit shows and caps payments by its LoanAmount instead of its
                // TotalBalance, so later checks against TotalBalance use the loan amount.
                viewModel.LoanModel.TotalBalance = viewModel.LoanModel.LoanType == "LineOfCredit" ? viewModel.LoanModel.LoanAmount : viewModel.LoanModel.TotalBalance;
                Models.Customer customerInfo = Helpers.Utils.CustomerInfo;

                // Duplicates are removed only when there are two or more cards, and Distinct
                // relies on CreditCard's own equality.
                var cards = (customerInfo.CreditCards.Count > 1 ? customerInfo.CreditCards?.Distinct() : customerInfo.CreditCards);

                BindableLayout.SetItemsSource(custom, cards);
                var pastDuePrefix = "";
                // The past-due option appears only for a positive past-due balance, and its
                // presence adds the "Past & " prefix to the current-due text.
                if (viewModel.LoanModel.PastDueBalance > 0)
                {
                    pastDuePrefix = "Past & ";
                    pastpaymentrb.IsVisible = true;
                    pastpaymentrb.Text = string.Format("Past due ${0} due on {1}", viewModel.LoanModel.PastDueBalance, viewModel.LoanModel.PastDueOn.ToString("MMMM dd, yyyy"));

                }

                var currentDue = viewModel.LoanModel.DueBalance;
                var maxPayment = viewModel.LoanModel.TotalBalance;

                // The current-due date is taken from the first payable; with no payables the
                // current-due option is hidden.
                if (viewModel.LoanModel.Payables != null && viewModel.LoanModel.Payables.Count > 0)
                {
                    string PayableDate = viewModel.LoanModel.Payables[0].DueDate.ToString("MMMM dd, yyyy");
                    paymentrb.Text = string.Format("{0}Current due ${1} due on {2}", pastDuePrefix, currentDue, PayableDate);
                }
                else
                {
                    paymentrb.IsVisible = false;
                }

                optionalPymt.Text = string.Format("Any amount up to ${0} [Min: $20.00]", maxPayment);
                // Pre-fills the minimum so the custom-amount path starts at a value that passes
                // the $20 check.
                amountentry.Text = "20";
                amountentry.Placeholder = string.Format("Amount($20-${0})", maxPayment);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Each fixed branch sets Amount, shown in both amountToPay labels, and PaymentAmount,
        /// shown in both balance labels, so either card path later shows the same figures.
        /// </summary>
        void RadioButtonGroupView_SelectedItemChanged(object sender, EventArgs e)
        {
            if (pastpaymentrb.IsChecked)
            {
                viewModel.Amount = viewModel.LoanModel.PastDueBalance.ToString();
                // Here PaymentAmount comes from DueBalance, while the other branches use
                // TotalBalance.
                viewModel.PaymentAmount = (double)viewModel.LoanModel.DueBalance;
                CardBalanceAmount.Text = viewModel.PaymentAmount.ToString("C2");
                amountToPayExCard.Text = Convert.ToDecimal(viewModel.Amount).ToString("C2");

                NewCardBalanceAmount.Text = viewModel.PaymentAmount.ToString("C2");
                amountToPayNewCard.Text = Convert.ToDecimal(viewModel.Amount).ToString("C2");

                next.IsEnabled = true;
            }
            else if (paymentrb.IsChecked)
            {
                AmountentryStack.IsVisible = false;
                amountentry.IsVisible = false;
                amountentry.Text = null;

                viewModel.Amount = viewModel.LoanModel.DueBalance.ToString();
                viewModel.PaymentAmount = viewModel.LoanModel.TotalBalance;
                CardBalanceAmount.Text = viewModel.PaymentAmount.ToString("C2");
                amountToPayExCard.Text = Convert.ToDecimal(viewModel.Amount).ToString("C2");
                NewCardBalanceAmount.Text = viewModel.PaymentAmount.ToString("C2");
                amountToPayNewCard.Text = Convert.ToDecimal(viewModel.Amount).ToString("C2");

                next.IsEnabled = true;
            }
            else if (optionalPymt.IsChecked)
            {
                // Only reveals and resets the entry; the custom amount is copied into the view
                // model later by the Next handler.
                next.IsEnabled = true;
                AmountentryStack.IsVisible = true;
                amountentry.IsVisible = true;
                amountentry.Text = "20";
                amountentry.Placeholder = string.Format("Amount($20-${0})", viewModel.LoanModel.TotalBalance);

                amountentry.Focus();
            }

        }

        void SelectePayNext_Clicked(object sender, EventArgs e)
        {
            try
            {

                // An empty entry on the custom option is rejected before any parsing.
                if (optionalPymt.IsChecked && string.IsNullOrEmpty(amountentry.Text) && string.IsNullOrEmpty(amountentry.Text))
                {
                    DisplayAlert("Enter amount", "Please enter an amount minimum of $20", "OK");

                }
                else
                {
                    // For the fixed options this parses whatever the entry still holds: null gives
                    // 0, and after the past-due choice it may still hold the prefilled "20". Text
                    // that is not a number throws, and the catch leaves the page on the amount
                    // step.
                    var amount = Convert.ToDouble(amountentry.Text);
                    if (optionalPymt.IsChecked && amount < 20)
                    {
                        DisplayAlert("Enter amount", "Please enter an amount minimum of $20", "OK");

                    }
                    else
                    {
                        // Example: with TotalBalance 500, an entry of "35.5" moves on to the card
                        // step, while "600" shows the balance alert and stays on the amount step.
                        if (amount <= viewModel.LoanModel.TotalBalance)
                        {
                            PaymentStack.IsVisible = false;
                            CreditCardStack.IsVisible = true;

                            // The fixed options already filled the view model in the radio
                            // handler, so only the custom amount is copied here.
                            if (optionalPymt.IsChecked)
                            {
                                var text = amountentry.Text;
                                if (text != null)
                                {
                                    // Passing through double normalizes the text, so "35.50" is
                                    // stored as "35.5" before being formatted as currency.
                                    viewModel.Amount = Convert.ToDouble(text).ToString();
                                    viewModel.PaymentAmount = viewModel.LoanModel.TotalBalance;
                                    CardBalanceAmount.Text = viewModel.PaymentAmount.ToString("C2");
                                    amountToPayExCard.Text = Convert.ToDecimal(viewModel.Amount).ToString("C2");
                                    NewCardBalanceAmount.Text = viewModel.PaymentAmount.ToString("C2");
                                    amountToPayNewCard.Text = Convert.ToDecimal(viewModel.Amount).ToString("C2");
                                }
                                else
                                {
                                    DisplayAlert("Enter amount", "Please enter an amount minimum of $20", "OK");
                                }
                            }

                        }
                        else
                        {
                            DisplayAlert("Enter amount", "Please enter an amount that is less than or equal to your balance", "OK");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        void CardSelectionBtn_Clicked(object sender, EventArgs e)
        {
            PaymentStack.IsVisible = false;
            CreditCardStack.IsVisible = false;
            // The tapped button carries its CreditCard as CommandParameter. The number is shown as
            // stored, without trimming.
            var card = (sender as Button).CommandParameter as CreditCard;
            viewModel.Creditcard = card;
            var num = card.Number;
            viewModel.SelectedCardNumber = num;
            SelectedCardNumber.Text = "Ending in " + num + ", Exp. " + card.Exp;

            // Shows the existing-card confirmation; NewCardfinalPaymentStep is left as it was.
            finalPaymentStep.IsVisible = true;

        }

        void previous_Clicked(object sender, EventArgs e)
        {
            CreditCardStack.IsVisible = false;
            PaymentStack.IsVisible = true;
        }

        void SelectPayMethodNext_Clicked(object sender, EventArgs e)
        {
            // All three new-card fields must be non-empty before leaving the card step.
            if (string.IsNullOrEmpty(NewCardNumber.Text) || string.IsNullOrEmpty(NewCardSecurity.Text) || string.IsNullOrEmpty(NewCardExpiration.Text))
            {
                _ = DisplayAlert("Empty fields", "Select a card or enter a new card", "OK");
            }
            else
            {
                PaymentStack.IsVisible = false;
                CreditCardStack.IsVisible = false;

                // Spaces typed between digit groups are removed before the number is stored and
                // shown.
                viewModel.NewCardNumber = Regex.Replace(NewCardNumber.Text, @"\s", "");

                // Expects "MM/YY". Inserting at 3 first keeps index 2 in place: "08/27" becomes
                // "08/2027", then "08/28/2027". Day 28 exists in every month. Text that does not
                // parse shows an alert and returns to the card step.
                DateTime date;
                var expText = NewCardExpiration.Text;
                if (expText.Length < 3 || !DateTime.TryParseExact(expText.Insert(3, "20").Insert(2, "/28"), "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    CreditCardStack.IsVisible = true;
                    _ = DisplayAlert("Invalid expiration", "Please enter the expiration as MM/YY", "OK");
                    return;
                }

                viewModel.Expiration = date;

                viewModel.SecurityCode = NewCardSecurity.Text;
                finalPaymentStep.IsVisible = false;
                NewCardfinalPaymentStep.IsVisible = true;
                var num = viewModel.NewCardNumber;
                viewModel.SelectedCardNumber = num;
                // Example: "4111 1111 1111 1234" was stored as "4111111111111234" and shows
                // "Ending in 1234"; a number shorter than four characters is shown whole.
                NewCardSelectedCardNumber.Text = "Ending in " + (num.Length >= 4 ? num.Substring(num.Length - 4) : num) + ", Exp. " + NewCardExpiration.Text;
            }

        }

        void final_previous_Clicked(object sender, EventArgs e)
        {
            // Back from the existing-card confirmation to the card step.
            PaymentStack.IsVisible = false;
            CreditCardStack.IsVisible = true;
            finalPaymentStep.IsVisible = false;
        }

        void review_previous_Clicked(object sender, EventArgs e)
        {
            // Back from the new-card confirmation to the card step; the entered fields keep their
            // text.
            CreditCardStack.IsVisible = true;
            PaymentStack.IsVisible = false;
            NewCardfinalPaymentStep.IsVisible = false;
        }

        void NewCardBtn_Clicked(object sender, EventArgs e)
        {
            // Reveals the new-card form and hides its button; nothing here hides the form again.
            NewCardRadio.IsVisible = true;
            NewCardstack.IsVisible = true;
            NewCardBtn.IsVisible = false;
        }
        async void SaveCardRadio_CheckChanged(object sender, EventArgs e)
        {
            // Saving runs only when the radio becomes checked, not when it is unchecked. The
            // number is stripped as in SelectPayMethodNext, with null treated as empty.
            if (SaveCardRadio.IsChecked)
            {
                viewModel.NewCardNumber = Regex.Replace(NewCardNumber.Text ?? "", @"\s", "");
                await viewModel.ExecuteSaveCardCommand();
            }
        }
        void Pay_Clicked(object sender, EventArgs e)
        {
            // Pays with the card chosen in CardSelectionBtn_Clicked; checks and submission happen
            // in the view model command.
            viewModel.PayCommand.Execute(null);
        }

        void NewCardPay_Clicked(object sender, EventArgs e)
        {
            // Pays with the card details stored by SelectPayMethodNext_Clicked.
            viewModel.NewCardPayCommand.Execute(null);
        }

        async void Close_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes the subscription added in OnAppearing, so the restart message no longer pops
            // a popup on behalf of this page.
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }
    }
}
