/*
 * A popup page for paying selected statements of a payment-plan loan, in three panels that are
 * switched by visibility: schedule (PtpSchedule), payment method (PtpPayment) and review
 * (PaymentReview). Checking payables builds SelectedTotal and statementIDs together, and Next
 * opens the method panel only when the total is positive. A saved card is picked through
 * BtnSelectCard, or a new one is typed in and optionally saved through viewModel; either path sets
 * SelectedCreditCard and fills the review labels. SubmitPayment sends the loan, that card and the
 * statement IDs to App.ServiceManager, then reports approval or decline from the JSON reply.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPtpPaymentPage : PopupPage
    {
        /// <summary>
        /// Running sum of the balances of the checked payables, starting at zero; Next_Clicked
        /// requires it to be above zero.
        /// </summary>
        public decimal SelectedTotal = 0.0M;
        private Customer Custinfo;

        private BasicLoan payLoan;
        private List<int> statementIDs;
        /// <summary>
        /// Null until a card is chosen or built; the review labels and SubmitPayment_Clicked read
        /// it.
        /// </summary>
        private CreditCard SelectedCreditCard;
        public SelectPtpPaymentPage(BasicLoan loan)
        {
            InitializeComponent();

            payLoan = loan;
            Custinfo = Utils.CustomerInfo;
            statementIDs = new List<int>();

            // With two or more cards, Distinct removes duplicates using CreditCard's own equality;
            // a null list or a single card is bound unchanged.
            var cards = (Custinfo.CreditCards != null) && (Custinfo.CreditCards.Count > 1) ? Custinfo.CreditCards.Distinct() : Custinfo.CreditCards;
            BindableLayout.SetItemsSource(MyPayment, cards);

            BillingPortraitFirstName.Text = Custinfo.FirstName;
            BillingPortraitLastName.Text = Custinfo.LastName;
            BillingStreet.Text = Custinfo.Address.street;
            BillingCity.Text = Custinfo.Address.city;
            BillingState.Text = Custinfo.Address.state;
            BillingZip.Text = Custinfo.Address.zip;
            // Each schedule item's checkbox raises AmountSelection_Changed with its Payable as
            // BindingContext.
            BindableLayout.SetItemsSource(MyPaymentSchedule, loan.Payables);
        }

        protected override void OnAppearing()
        {
            // Runs on every appearance, so the popup closes whenever App sends
            // "ApplicationRestart".
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async (sender) =>
            {
                await PopupNavigation.Instance.PopAsync();
            });
        }

        /// <summary>
        /// Adds or subtracts the payable's balance as its box toggles: checking balances of 50.00
        /// and 25.50 gives 75.50, and unchecking the first leaves 25.50. Remove drops the first
        /// matching statement ID.
        /// </summary>
        private void AmountSelection_Changed(object sender, EventArgs e)
        {
            var selection = sender as Plugin.InputKit.Shared.Controls.CheckBox;
            var payable = selection.BindingContext as Payable;

            if (selection.IsChecked == true)
            {
                SelectedTotal += Convert.ToDecimal(payable.Balance);
                // Kept in step with SelectedTotal. These IDs are the statements sent with the
                // payment.
                statementIDs.Add(payable.StatementID);
                // Hides the error that Next_Clicked shows when nothing is selected.
                lblError.IsVisible = false;
            }
            else
            {
                SelectedTotal -= Convert.ToDecimal(payable.Balance);
                statementIDs.Remove(payable.StatementID);
            }
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {

            await PopupNavigation.Instance.PopAsync();
        }

        private void Next_Clicked(object sender, EventArgs e)
        {
            // A zero total, with nothing checked, keeps the schedule panel and shows the error
            // instead.
            if (SelectedTotal > 0.0M)
            {
                lblTitle.Text = "Select Payment Method";
                PtpPayment.IsVisible = true;
                PtpSchedule.IsVisible = false;
            }
            else
            {
                lblError.IsVisible = true;
            }
        }

        /// <summary>
        /// Path for a saved card: the card comes from the button's CommandParameter, the new-card
        /// entry is hidden, and the page jumps straight to review without PaymentNext_Clicked.
        /// </summary>
        private void BtnSelectCard_Clicked(object sender, EventArgs e)
        {
            Button btnSelect = sender as Button;
            SelectedCreditCard = btnSelect.CommandParameter as CreditCard;
            NewCardstack.IsVisible = false;
            PaymentReview.IsVisible = true;
            PtpPayment.IsVisible = false;
            PtpSchedule.IsVisible = false;

            // Uses the stored Number as is, unlike PaymentNext_Clicked, which takes the last four
            // digits of a typed number.
            lblMethod.Text = "Ending in " + SelectedCreditCard.Number + ", Exp. " + SelectedCreditCard.Exp;
            lblBalance.Text = payLoan.TotalBalance.ToString("C2");
            lblPayable.Text = SelectedTotal.ToString("C2");
        }

        private void NewCardBtn_Clicked(object sender, EventArgs e)
        {
            // PaymentNext_Clicked checks this visibility to decide whether to build a card from
            // the entry fields.
            NewCardstack.IsVisible = !NewCardstack.IsVisible;
        }

        /// <summary>
        /// Acts only when the box becomes checked. Unchecking it after a failed save raises this
        /// handler again, but with IsChecked false it does nothing.
        /// </summary>
        private async void SaveCardRadio_CheckChanged(object sender, EventArgs e)
        {
            if (SaveCardRadio.IsChecked)
            {
                try
                {
                    // viewModel.IsBusy blocks a second save while one is running; returning here
                    // skips the reset below.
                    if (viewModel.IsBusy)
                    {
                        return;
                    }

                    viewModel.IsBusy = true;
                    if (!string.IsNullOrEmpty(NewCardNumber.Text) && !string.IsNullOrEmpty(NewCardExpiration.Text) && !string.IsNullOrEmpty(NewCardSecurity.Text))
                    {

                        // Turns an "MM/YY" entry into a full date with the day fixed at 28:
                        // "05/26" becomes "05/28/26" and then "05/28/2026".
                        StringBuilder expDate = new StringBuilder(NewCardExpiration.Text);
                        expDate.Insert(2, "/28");
                        expDate.Insert(6, "20");

                        // Parse throws on a malformed entry; the empty catch below swallows it,
                        // and the box stays checked.
                        var expiration = DateTime.Parse(expDate.ToString(), CultureInfo.InvariantCulture);

                        CreditCard card = new CreditCard
                        {
                            Address = new Address
                            {
                                street = BillingStreet.Text,
                                city = BillingCity.Text,
                                state = BillingState.Text,
                                zip = BillingZip.Text,
                            },
                            Number = Regex.Replace(NewCardNumber.Text, @"\s", ""),
                            CVV = NewCardSecurity.Text,
                            AutoSave = true,
                            IsNew = true,
                            FirstName = BillingPortraitFirstName.Text,
                            LastName = BillingPortraitLastName.Text,
                            Expiration = expiration,
                            Exp = NewCardExpiration.Text,
                            IsDeleted = true
                        };
                        viewModel.CreditCard = card;
                        // Set before the save result is known, so this card is used at submit even
                        // if ExecuteAddCard returns false.
                        SelectedCreditCard = card;
                        if (!await viewModel.ExecuteAddCard())
                            SaveCardRadio.IsChecked = false;

                    }
                    else
                    {
                        await DisplayAlert("Empty fields", "Please fill in all card details", "OK");
                        SaveCardRadio.IsChecked = false;
                    }
                }
                catch (Exception)
                {

                }
                // Reset after success, failure or a caught exception.
                viewModel.IsBusy = false;
            }
        }

        private void PaymentNext_Clicked(object sender, EventArgs e)
        {
            // Builds a card only when the new-card entry is open; saved cards are taken through
            // BtnSelectCard_Clicked instead.
            if (NewCardstack.IsVisible)
            {
                if (!string.IsNullOrEmpty(NewCardNumber.Text) && !string.IsNullOrEmpty(NewCardExpiration.Text) && !string.IsNullOrEmpty(NewCardSecurity.Text))
                {
                    StringBuilder expDate = new StringBuilder(NewCardExpiration.Text);
                    expDate.Insert(2, "/28");
                    expDate.Insert(6, "20");

                    DateTime expiration;
                    // Same "05/26" to "05/28/2026" expansion, but parsed exactly as MM/dd/yyyy, so
                    // a bad entry shows an alert instead of throwing.
                    if (!DateTime.TryParseExact(expDate.ToString(), "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out expiration))
                    {
                        // The alert is not awaited, so the handler returns at once and the page
                        // stays on the method panel.
                        DisplayAlert("Invalid", "Please enter the expiration as MM/YY", "OK");
                        return;
                    }
                    SelectedCreditCard = new CreditCard
                    {
                        Address = new Address
                        {
                            street = BillingStreet.Text,
                            city = BillingCity.Text,
                            state = BillingState.Text,
                            zip = BillingZip.Text,
                        },
                        Number = Regex.Replace(NewCardNumber.Text, @"\s", ""),
                        CVV = NewCardSecurity.Text,
                        AutoSave = true,
                        IsNew = true,
                        FirstName = BillingPortraitFirstName.Text,
                        LastName = BillingPortraitLastName.Text,
                        Expiration = expiration,
                        Exp = NewCardExpiration.Text,
                        IsDeleted = true
                    };

                    PaymentReview.IsVisible = true;
                    PtpPayment.IsVisible = false;
                    PtpSchedule.IsVisible = false;

                }
                else
                {
                    DisplayAlert("Empty fields", "Please fill in all card details", "OK");
                    return;
                }

            }
            else
            {
                // The message depends only on whether saved cards exist; either way the page stays
                // put.
                if (Custinfo.CreditCards != null && Custinfo.CreditCards.Count > 0)
                {
                    DisplayAlert("Invalid", "Please select a card or add a new card to proceed", "OK");
                    return;
                }
                else
                {
                    DisplayAlert("Invalid", "Add a new card to proceed", "OK");
                    return;
                }

            }
            // Expects a card number of at least 4 digits after whitespace removal, and shows
            // the last four digits.
            lblMethod.Text = "Ending in " + SelectedCreditCard.Number.Substring(SelectedCreditCard.Number.Length - 4) + ", Exp. " + SelectedCreditCard.Exp;
            // Shows the loan's whole balance next to the amount being paid, which is only the
            // checked statements.
            lblBalance.Text = payLoan.TotalBalance.ToString("C2");
            lblPayable.Text = SelectedTotal.ToString("C2");
        }

        /// <summary>
        /// Steps from the method panel back to the schedule; the checked amounts and IDs are kept.
        /// </summary>
        private void Previous_Clicked(object sender, EventArgs e)
        {
            lblTitle.Text = "Select Payment";
            PtpPayment.IsVisible = false;
            PtpSchedule.IsVisible = true;
        }

        /// <summary>
        /// The page's IsBusy guards against a second tap while the request is pending.
        /// </summary>
        private async void SubmitPayment_Clicked(object sender, EventArgs e)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            var response = await App.ServiceManager.MakePaymentPlansPayment(payLoan, SelectedCreditCard, statementIDs);
            // A reply containing "message" is read as an error body, and its message is shown as a
            // decline.
            if (response.Contains("message"))
            {
                var error = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonResponseMsg>(response);
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Declined!", error.message, "OK");

                IsBusy = false;
            }
            else
            {
                var payModel = Newtonsoft.Json.JsonConvert.DeserializeObject<MakePaymentModel>(response);
                // Only returnCode "A" is handled as approval; anything else shows returnMessage as
                // a decline.
                if (payModel.returnCode == "A")
                {
                    // Marks loans stale and sends "GetLoadLoans" so they reload. The popup is
                    // closed first, so alerts go through the application's main page.
                    Utils.IsLoansLoaded = false;
                    await PopupNavigation.Instance.PopAsync();
                    MessagingCenter.Send<object>(this, "GetLoadLoans");
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Approved!", "Approval code, " + payModel.refNum, "OK");
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Declined!", payModel.returnMessage, "OK");
                }
            }
            IsBusy = false;
        }

        /// <summary>
        /// Steps from review back to the method panel; SelectedCreditCard stays set until another
        /// card is chosen.
        /// </summary>
        private void Back_Clicked(object sender, EventArgs e)
        {
            lblTitle.Text = "Select Payment Method";
            PaymentReview.IsVisible = false;
            PtpPayment.IsVisible = true;
            PtpSchedule.IsVisible = false;
        }
    }
}
