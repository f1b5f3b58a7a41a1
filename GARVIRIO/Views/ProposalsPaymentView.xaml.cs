/*
 * Drives a popup that walks a customer through repayment offers for one owed amount: a single
 * payment first, then, after each decline, the same amount split over two, three, four and five
 * dates taken from the proposal's matrix. Each decline handler disables its button and either
 * reveals the next split or closes the popup when the matrix has too few dates. Each accept
 * handler records how many installments were chosen in the view model and swaps to the card list.
 * There a saved or new card is picked. After the fifth decline, a form lets the customer email
 * their own proposal with a preferred contact method and time.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProposalsPaymentView : PopupPage
    {
        /// <summary>
        /// Built up across the popup's life: the contact checkboxes set its flags as they change,
        /// and SendProposal fills the message, email, phone and time before posting it.
        /// </summary>
        PtpEmailProposal emailProposal;
        PtpProposal ptpProposal;
        CreditCard SelectedCard = null;



        /// <summary>
        /// The constructor shows the full owed amount and the first due date, and fills the card
        /// list. The card list is deduplicated with Distinct, by CreditCard equality, only when
        /// there is more than one card.
        /// </summary>
        public ProposalsPaymentView(PtpProposal praposal)
        {
            
            InitializeComponent();
            ptpProposal = praposal;
            emailProposal = new PtpEmailProposal();
            emailProposal.PreferredResponse = new PreferredResponse();

            lblOwedAmount.Text = praposal.owed.ToString("C2");

            // matrix[0] is read only when matrix has at least one date, as the decline handlers
            // also check matrix.
            if (praposal.matrix != null && praposal.matrix.Count > 0)
                lblDueDate.Text = praposal.matrix[0].ToString("MMM dd, yyyy");
            // Keeps the proposal date picker from offering days before today.
            dpDate.MinimumDate = DateTime.Now;

            IEnumerable<CreditCard> creditCards = Utils.CustomerInfo.CreditCards.Count <= 1 ? Utils.CustomerInfo.CreditCards : Utils.CustomerInfo.CreditCards?.Distinct();

            BindableLayout.SetItemsSource(custom, creditCards);
            inputFName.HelperText = Utils.CustomerInfo.FirstName;
            inputLName.HelperText = Utils.CustomerInfo.LastName;
            BindableLayout.SetItemTemplate(sectionList, new DataTemplate(CreateProposalItemView));
            nudgePopup.PopupView.ContentTemplate = new DataTemplate(new FundingChoiceTemplate().LoadDataTemplate);

        }

        /// <summary>
        /// Runs each time the popup is shown. An "ApplicationRestart" message from App closes the
        /// popup. The view model's signed-docs flag and selection list are reset so a reopened
        /// popup starts clean.
        /// </summary>
        protected override void OnAppearing()
        {
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async sender =>
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            });
            viewModel.SignedDocs = false;
            viewModel.SelectedList = new List<string>();
        }

        /// <summary>
        /// Accepting the first offer means paying the whole amount at once, so SelectedProposal 1
        /// matches one installment.
        /// </summary>
        private void BtnAcceptOffer_Clicked(object sender, EventArgs e)
        {
            lablHeader.Text = "Select A Payment Method";
            stkProposal.IsVisible = false;
            CreditCardStack.IsVisible = true;
            viewModel.SelectedProposal = 1;

        }

        /// <summary>
        /// Reveals the two-way split only if the matrix holds at least two dates, since it reads
        /// matrix[0] and matrix[1]. With fewer dates the popup closes. The button stays disabled so
        /// the same step cannot be revealed twice.
        /// </summary>
        private void BtnDeclineOffer_Clicked(object sender, EventArgs e)
        {

            (sender as Button).IsEnabled = false;

            if (ptpProposal.matrix != null && ptpProposal.matrix.Count > 1)
            {
                Step2Stack.IsVisible = true;
                // Each installment is the owed amount halved and formatted as currency in the
                // current culture, e.g. 300 owed shows 150.00 twice.
                var owedString = (ptpProposal.owed / 2.00).ToString("C2");
                lblStep2_1OwedAmount.Text = owedString;
                lblStep2_1DueDate.Text = ptpProposal.matrix[0].ToString("MMM dd, yyyy");

                lblStep2_2OwedAmount.Text = owedString;
                lblStep2_2DueDate.Text = ptpProposal.matrix[1].ToString("MMM dd, yyyy");
            }
            else
            {
                Navigation.PopPopupAsync();
            }


        }

        /// <summary>
        /// SelectedProposal is set to the installment count of the step accepted, here 2, and later
        /// steps follow the same pattern up to 5.
        /// </summary>
        private void BtnStep2AcceptOffer_Clicked(object sender, EventArgs e)
        {
            lablHeader.Text = "Select A Payment Method";
            stkProposal.IsVisible = false;
            CreditCardStack.IsVisible = true;
            viewModel.SelectedProposal = 2;
        }

        /// <summary>
        /// Same pattern as the first decline, one step further: needs three matrix dates and shows
        /// owed / 3 on each, e.g. 300 becomes 100.00 three times.
        /// </summary>
        private void BtnStep2DeclineOffer_Clicked(object sender, EventArgs e)
        {

            (sender as Button).IsEnabled = false;

            if (ptpProposal.matrix != null && ptpProposal.matrix.Count > 2)
            {
                Step3Stack.IsVisible = true;
                var owedString = (ptpProposal.owed / 3.00).ToString("C2");
                lblStep3_1OwedAmount.Text = owedString;
                lblStep3_1DueDate.Text = ptpProposal.matrix[0].ToString("MMM dd, yyyy");

                lblStep3_2OwedAmount.Text = owedString;
                lblStep3_2DueDate.Text = ptpProposal.matrix[1].ToString("MMM dd, yyyy");

                lblStep3_3OwedAmount.Text = owedString;
                lblStep3_3DueDate.Text = ptpProposal.matrix[2].ToString("MMM dd, yyyy");

                // The new step is added below the earlier ones, so the page is scrolled down to
                // bring it into view.
                PageScrollToDown();

            }
            else
            {
                Navigation.PopPopupAsync();
            }
        }

        private void BtnStep3AcceptOffer_Clicked(object sender, EventArgs e)
        {
            lablHeader.Text = "Select A Payment Method";
            stkProposal.IsVisible = false;
            CreditCardStack.IsVisible = true;
            viewModel.SelectedProposal = 3;
        }

        /// <summary>
        /// Needs four dates. Each installment is owed / 4, e.g. 300 gives 75.00.
        /// </summary>
        private void BtnStep3DeclineOffer_Clicked(object sender, EventArgs e)
        {

            (sender as Button).IsEnabled = false;


            if (ptpProposal.matrix != null && ptpProposal.matrix.Count > 3)
            {
                Step4Stack.IsVisible = true;
                var owedString = (ptpProposal.owed / 4.00).ToString("C2");
                lblStep4_1OwedAmount.Text = owedString;
                lblStep4_1DueDate.Text = ptpProposal.matrix[0].ToString("MMM dd, yyyy");

                lblStep4_2OwedAmount.Text = owedString;
                lblStep4_2DueDate.Text = ptpProposal.matrix[1].ToString("MMM dd, yyyy");

                lblStep4_3OwedAmount.Text = owedString;
                lblStep4_3DueDate.Text = ptpProposal.matrix[2].ToString("MMM dd, yyyy");

                lblStep4_4OwedAmount.Text = owedString;
                lblStep4_4DueDate.Text = ptpProposal.matrix[3].ToString("MMM dd, yyyy");

                PageScrollToDown();
            }
            else
            {
                Navigation.PopPopupAsync();
            }

        }

        private void BtnStep4AcceptOffer_Clicked(object sender, EventArgs e)
        {
            lablHeader.Text = "Select A Payment Method";
            stkProposal.IsVisible = false;
            CreditCardStack.IsVisible = true;
            viewModel.SelectedProposal = 4;
        }

        /// <summary>
        /// Last split offer: needs five dates. Each installment is owed / 5, e.g. 300 gives 60.00.
        /// Past this point a decline leads to the custom-proposal form.
        /// </summary>
        private void BtnStep4DeclineOffer_Clicked(object sender, EventArgs e)
        {

            (sender as Button).IsEnabled = false;

            if (ptpProposal.matrix != null && ptpProposal.matrix.Count > 4)
            {
                Step5Stack.IsVisible = true;
                var owedString = (ptpProposal.owed / 5.00).ToString("C2");
                lblStep5_1OwedAmount.Text = owedString;
                lblStep5_1DueDate.Text = ptpProposal.matrix[0].ToString("MMM dd, yyyy");

                lblStep5_2OwedAmount.Text = owedString;
                lblStep5_2DueDate.Text = ptpProposal.matrix[1].ToString("MMM dd, yyyy");

                lblStep5_3OwedAmount.Text = owedString;
                lblStep5_3DueDate.Text = ptpProposal.matrix[2].ToString("MMM dd, yyyy");

                lblStep5_4OwedAmount.Text = owedString;
                lblStep5_4DueDate.Text = ptpProposal.matrix[3].ToString("MMM dd, yyyy");

                lblStep5_5OwedAmount.Text = owedString;
                lblStep5_5DueDate.Text = ptpProposal.matrix[4].ToString("MMM dd, yyyy");

                PageScrollToDown();
            }
            else
            {
                Navigation.PopPopupAsync();
            }

        }

        private void BtnStep5AcceptOffer_Clicked(object sender, EventArgs e)
        {
            lablHeader.Text = "Select A Payment Method";
            stkProposal.IsVisible = false;
            CreditCardStack.IsVisible = true;
            viewModel.SelectedProposal = 5;
        }

        /// <summary>
        /// Declining every split does not close the popup. The offer panel is replaced by the
        /// stackSelectePayMethod panel, and focus moves to lbTitle.
        /// </summary>
        private void BtnStep5DeclineOffer_Clicked(object sender, EventArgs e)
        {
            lablHeader.Text = "Select A Payment Method";
            stkProposal.IsVisible = false;
            stackSelectePayMethod.IsVisible = true;
            lbTitle.Focus();
        }

        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PopPopupAsync();
        }


        /// <summary>
        /// The three contact checkboxes share this handler and are told apart by their Text. "Mail"
        /// sets the email preference. A checkbox with any other text changes nothing.
        /// </summary>
        void Radio_CheckChanged(System.Object sender, System.EventArgs e)
        {
            Plugin.InputKit.Shared.Controls.CheckBox s = (sender as Plugin.InputKit.Shared.Controls.CheckBox);
            switch (s.Text)
            {
                case "Phone":
                    emailProposal.PreferredResponse.UsePhone = s.IsChecked;
                    break;
                case "Text":
                    emailProposal.PreferredResponse.UseText = s.IsChecked;
                    break;
                case "Mail":
                    emailProposal.PreferredResponse.UseEmail = s.IsChecked;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns silently unless both a note and a phone number were entered. activity3 doubles
        /// as a busy flag so a second tap during the post is ignored.
        /// </summary>
        async void SendProposal_Clicked(System.Object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(edtNote.Text) || string.IsNullOrEmpty(txtPhone.Text))
                return;

            if (activity3.IsRunning)
                return;

            activity3.IsRunning = true;
            emailProposal.Message = edtNote.Text;
            emailProposal.PreferredResponse.Email = txtEmail.Text;
            // Only digits are kept, e.g. "(555) 123-4567" becomes "5551234567".
            emailProposal.PreferredResponse.PhoneNumber = Regex.Replace(txtPhone.Text, "[^0-9]", "");

            var date = dpDate.Date;
            var time = dpTime.Time;

            // The date and time pickers are merged into one DateTime. For example, a date of the
            // 3rd with a time of 14:30:00 becomes the 3rd at 14:30:00. It is stored in the Note
            // field.
            emailProposal.PreferredResponse.Note = new DateTime(date.Year, date.Month, date.Day, time.Hours, time.Minutes, time.Seconds);

            // Whatever string the service returns is shown to the user as is. The popup stays open
            // afterwards.
            var result = await App.ServiceManager.PostEmailProposalAsync(emailProposal);
            await DisplayAlert("Message!", result, "OK");
            activity3.IsRunning = false;


        }

        private void CancelProposal_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Returns to the offers without clearing SelectedProposal. The next accept overwrites it.
        /// </summary>
        private void Card_Previous_Clicked(object sender, EventArgs e)
        {
            stkProposal.IsVisible = true;
            CreditCardStack.IsVisible = false;
        }

        private void AddCardBtn_Clicked(object sender, EventArgs e)
        {

                NewCardstack.IsVisible = !NewCardstack.IsVisible;

        }

        /// <summary>
        /// Shares the activity3 busy flag with SendProposal, so neither can start while the other
        /// is running. Every path except the early returns clears the flag at the end.
        /// </summary>
        async void NewCardSave_Clicked(object sender, EventArgs e)
        {
           
                if (activity3.IsRunning)
                    return;

            activity3.IsRunning = true;

            // All three new-card fields must be non-empty. Otherwise the user is alerted and
            // nothing is sent.
            if (string.IsNullOrEmpty(NewCardNumber.Text) || string.IsNullOrEmpty(NewCardSecurity.Text) || string.IsNullOrEmpty(NewCardExpiration.Text))
            {
                await DisplayAlert("Invalid Card", "Please select a card or enter a new card", "OK");
            }
            else
            {
                if (!Utils.ValidateCardDetails(NewCardNumber.Text, NewCardExpiration.Text, NewCardSecurity.Text))
                {
                    activity3.IsRunning = false;
                    await Application.Current.MainPage.DisplayAlert("Card Details", "Invalid card details, enter all required fields with valid values", "OK");

                    return;
                }


                // Expiration is read as "MM/yy…" split on '/'. A two-digit year such as "27" is
                // placed in the current century. The day is always 1.
                var expData = NewCardExpiration.Text.Split('/');

                // The text must contain '/' with numeric parts on both sides, or the indexing or
                // Convert.ToInt32 throws. For example, "08/27" gives 27, plus 2000 in the 2000s,
                // so the expiration becomes 1 August 2027.
                var expYear = Convert.ToInt32(expData[1]);
                if (expYear < 100)
                    expYear += DateTime.Now.Year / 100 * 100;
                var date = new DateTime(expYear, Convert.ToInt32(expData[0]), 1);

                // The billing address and name come from the signed-in customer's stored profile,
                // not from the form. Spaces are stripped from the number, and AutoSave follows the
                // save-card checkbox.
                var card = new CreditCard
                {
                    Address = new Address
                    {
                        street = Utils.CustomerInfo.Address.street,
                        city = Utils.CustomerInfo.Address.city,
                        state = Utils.CustomerInfo.Address.state,
                        zip = Utils.CustomerInfo.Address.zip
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
                    Expiration = date,
                    IsDeleted = true
                };

                var response = await App.ServiceManager.AddOrEditCard(card);

                // The service replies with text, so failure is detected by content. An empty
                // reply, or one containing "Invalid", "Decline" or "Something" (case-sensitive),
                // is treated as a failure.
                if (string.IsNullOrEmpty(response) || response.Contains("Invalid") || response.Contains("Decline") || response.Contains("Something"))
                {
                    await DisplayAlert("Invalid!", response, "OK");
                }
                else
                {
                    await DisplayAlert("Success!", response, "OK");
                    // Only a card that was saved successfully is taken, as a selected saved card
                    // is: the review-plan panel replaces the card list and the plan is built on it.
                    BtnCard_Select_Clicked(new Button { CommandParameter = card }, e);

                }
            }
                      
            activity3.IsRunning = false;
        }
    }
}
