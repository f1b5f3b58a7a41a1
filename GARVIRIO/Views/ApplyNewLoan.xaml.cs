/*
 * Runs a loan application page whose steps are panels shown and hidden in place. The constructor
 * fills a verification step from the cached customer record: pay dates moved to avoid weekends and
 * US holidays, bank and contact details, and any card on file. Checking the required boxes enables
 * Next. Next_Clicked then shows either the amount step or, for a customer with no card, a debit
 * card form whose successful save leads on to the amount step. The amount picker and, when several
 * products are eligible, the product list feed the view model, and SubmitLoan_Clicked checks an
 * optional promo code before running the view model's submit command. The customer field,
 * MilitarySelected and the view model's eligibility list are the state these handlers share.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.Models.LOC.Enums;
using GARVIRIO.ViewModels.CustomerPages;
using Nager.Date;
using Plugin.InputKit.Shared.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplyNewLoan : ContentPage
    {
        /// <summary>
        /// Taken from Utils.CustomerInfo in OnInit. The handlers read its card list to choose
        /// between the amount step and the debit card form.
        /// </summary>
        Customer customer;
        public ApplyNewLoan(LoanType lt)
        {
            // Must come first, since OnInit writes to the named controls that this call creates.
            InitializeComponent();

            lblTitle.Text = "Verify Your Information";
            OnInit(lt);
        }

        /// <summary>
        /// Index chosen in the military radio group. It stays null until the user picks, which is
        /// how Next_Clicked tells an unanswered question from an answered one.
        /// </summary>
        int? MilitarySelected = null;

        void OnInit(LoanType lt)
        {
            // Any exception stops the remaining steps without a message, so a failure part way
            // leaves later labels unfilled and radioStack not made visible by this method.
            try
            {
                viewModel.Loantype = lt;
                customer = Utils.CustomerInfo;
                viewModel.EligList = Utils.Eligibilities;

                // Both pay dates are moved earlier when they fall on a weekend or a US public
                // holiday, so the customer confirms the day funds actually arrive. The branches
                // below set payDayString1 from the first date, then secondPay from the second.
                DateTime payDate1 = customer.Employment.payCycle.nextPayDate;
                DateTime payDate2 = customer.Employment.payCycle.secondPayDate;

                DayOfWeek payDayofWeek1 = payDate1.DayOfWeek;
                DayOfWeek payDayofWeek2 = payDate2.DayOfWeek;

                string payDayString1 = string.Empty;
                DateTime secondPay;

                // Saturday moves to Friday, or to Thursday when that Friday is a US public
                // holiday. For example, a Saturday pay date after a Friday holiday shows as the
                // Thursday before.
                if (payDayofWeek1 == DayOfWeek.Saturday)
                {
                    DateTime newPayDate = payDate1.Date.AddDays(-1);


                    bool IsHolidayDay = DateSystem.IsPublicHoliday(newPayDate, CountryCode.US);
                    if (IsHolidayDay == true)
                    {
                        newPayDate = payDate1.Date.AddDays(-2);
                        payDayString1 = string.Format("{0:M/d/yyyy}", newPayDate);
                    }
                    else
                    {
                        newPayDate = payDate1.Date.AddDays(-1);
                        payDayString1 = string.Format("{0:M/d/yyyy}", newPayDate);
                    }
                }
                else if (payDayofWeek1 == DayOfWeek.Sunday)
                {
                    // Sunday moves back two days to Friday, and that Friday is not checked for a
                    // holiday.
                    DateTime newPayDate = payDate1.Date.AddDays(-2);
                    payDayString1 = string.Format("{0:M/d/yyyy}", newPayDate);
                }
                else
                {
                    // A weekday holiday moves to the day before, except a Monday holiday, which
                    // moves back three days to the previous Friday. Neither new day is checked
                    // again.
                    if (DateSystem.IsPublicHoliday(payDate1, CountryCode.US) && payDayofWeek1 != DayOfWeek.Monday)
                    {
                        DateTime newPayDate = payDate1.Date.AddDays(-1);
                        payDayString1 = string.Format("{0:M/d/yyyy}", newPayDate);
                    }
                    else if (DateSystem.IsPublicHoliday(payDate1, CountryCode.US) && payDayofWeek1 == DayOfWeek.Monday)
                    {
                        DateTime newPayDate = payDate1.Date.AddDays(-3);
                        payDayString1 = string.Format("{0:M/d/yyyy}", newPayDate);
                    }
                    else
                    {
                        // A working day is shown as given; the format keeps only the date part.
                        payDayString1 = string.Format("{0:M/d/yyyy}", payDate1);
                    }
                }

                // The second pay date moves the same way whichever way the first one moved.
                //if second pay day is Saturday
                if (payDayofWeek2 == DayOfWeek.Saturday)
                {
                    // Saturday and Sunday both land on the Friday before, without a holiday check.
                    secondPay = payDate2.Subtract(TimeSpan.FromDays(1));
                }
                //if second pay day is sunday
                else if (payDayofWeek2 == DayOfWeek.Sunday)
                {
                    secondPay = payDate2.Subtract(TimeSpan.FromDays(2));
                }
                //if second pay day is monday
                else if (payDayofWeek2 == DayOfWeek.Monday)
                {
                    // Every Monday is moved back to the previous Friday. The holiday check is made
                    // on that Friday, and a holiday there moves the date one more day, to
                    // Thursday.
                    bool IsPubHoliday = DateSystem.IsPublicHoliday(payDate2.Subtract(TimeSpan.FromDays(3)), CountryCode.US);
                    if (IsPubHoliday == true)
                    {
                        secondPay = payDate2.Subtract(TimeSpan.FromDays(4));
                    }
                    else
                    {
                        secondPay = payDate2.Subtract(TimeSpan.FromDays(3));
                    }
                }
                else
                {
                    // Tuesday to Friday stays put unless it is itself a holiday, in which case it
                    // moves back one day.
                    bool IsPubHoliday = DateSystem.IsPublicHoliday(payDate2, CountryCode.US);
                    if (IsPubHoliday == true)
                    {
                        secondPay = payDate2.Subtract(TimeSpan.FromDays(1));
                    }
                    else
                    {
                        secondPay = payDate2.Subtract(TimeSpan.FromDays(0));
                    }
                }

                string payDayString2 = string.Format("{0:M/d/yyyy}", secondPay);

                PayDateRadio.Text = $"I verify my next 2 pay dates are {payDayString1} and {payDayString2}";
                BankRoutingRadio.Text = $"I verify my bank routing number is {customer.Bank.routingNumber} and my bank account number is { customer.Bank.accountNumber}";
                // The second contact line is added only when the employment work phone is
                // non-empty, and it is labelled Home.
                ContactNumberRadio.Text = string.IsNullOrEmpty(customer.Employment.workPhone) ? $"I verify my contact numbers are: \n  ◉ Cell: {customer.CellPhone}" :
                    $"I verify my contact numbers are: \n  ◉ Cell: {customer.CellPhone}" + $"\n  ◉ Home: {customer.Employment.workPhone}";
                // With one card, its number fills the label. With several, the distinct list's
                // second card is written last, so that is the one shown. With none, the card
                // checkbox is hidden, which Radio_CheckChanged accounts for.
                if (customer.CreditCards?.Count == 1)
                {
                    var card = customer.CreditCards[0];
                    CreditCardRadio.Text = $"I verify my credit/debit card number ends in {card.Number}";
                }
                else if (customer.CreditCards.Count > 1)
                {
                    var CreditCards = customer.CreditCards.Distinct().ToList();

                    var card1 = CreditCards[0];
                    var card2 = CreditCards[1];

                    CreditCardRadio.Text = $"I verify my credit/debit card number ends in {card1.Number}";
                    CreditCardRadio.Text = $"I verify my credit/debit card number ends in {card2.Number}";
                }
                else
                {
                    CreditCardRadio.IsVisible = false;
                }

                radioStack.IsVisible = true;

            }
            catch (Exception)
            {

            }
        }


        protected override async void OnAppearing()
        {
            // Awaited before the military check, so viewModel.Military reflects the loaded data
            // when it is tested.
            await viewModel.Initialize();

            // The military question is shown only when there is no military check on file (or its
            // certificate ID renders as an empty string).
            if (string.IsNullOrEmpty(viewModel.Military?.certificateID.ToString()))
            {
                MilitaryStatus.IsVisible = true;
            }
        }

        void MilitaryRadio_SelectedItemChanged(object sender, EventArgs e)
        {
            // Records the chosen index; Next_Clicked only tests whether it is set.
            MilitarySelected = (sender as RadioButtonGroupView).SelectedIndex;
        }

        async void BackBtn_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        void PreviousAmount_Clicked(object sender, EventArgs e)
        {
            // Returns from the amount step to the debit card form, prefilling the billing name and
            // address from the cached customer record each time.
            SelectAmount.IsVisible = false;

            lblTitle.Text = "Verify Your Information";

            txtBillingName.Text = $"{Utils.CustomerInfo.FirstName} {Utils.CustomerInfo.LastName}";
            txtBillingAddress.Text = Utils.CustomerInfo.Address.street;
            txtBillingCity.Text = Utils.CustomerInfo.Address.city;
            txtBillingState.Text = Utils.CustomerInfo.Address.state;
            txtBillinZip.Text = Utils.CustomerInfo.Address.zip;

            stackDebitInfo.IsVisible = true;
        }

        /// <summary>
        /// Next_Clicked advances from verification. When the military question is visible, an
        /// answer is required first. When it is hidden, the page goes straight on.
        /// </summary>
        void Next_Clicked(object sender, EventArgs e)
        {
            // The answered-question branch and the no-question branch both go to the amount step
            // when a card is on file and to the debit card form otherwise. Both fill the picker
            // from the first eligibility's maxAmount, so EligList must hold at least one entry.
            if (MilitarySelected != null && MilitaryStatus.IsVisible == true)
            {
                Verify.IsVisible = false;

                if (customer.CreditCards.Count >= 1)
                {
                    SelectAmount.IsVisible = true;
                }
                else
                {
                    stackDebitInfo.IsVisible = true;
                }

                AmountPicker.ItemsSource = Utils.GetLoanAmountList((Convert.ToInt32(viewModel.EligList[0].maxAmount)));
                // Setting index 0 makes AmountPicker_SelectedIndexChanged put the first listed
                // amount into the view model.
                AmountPicker.SelectedIndex = 0;
            }
            else if (MilitarySelected == null && (MilitaryStatus.IsVisible == true))
            {
                DisplayAlert("Military", "Please answer the military question", "OK");
            }
            else if (MilitarySelected == null && (MilitaryStatus.IsVisible == false))
            {
                Verify.IsVisible = false;
                lblTitle.Text = "Select Amount";

                // As above, a customer without a card passes through the debit card form first.
                if (customer.CreditCards.Count >= 1)
                {
                    SelectAmount.IsVisible = true;
                }
                else
                {
                    stackDebitInfo.IsVisible = true;
                }

                AmountPicker.ItemsSource = Utils.GetLoanAmountList((Convert.ToInt32(viewModel.EligList[0].maxAmount)));
                AmountPicker.SelectedIndex = 0;
            }

            // Runs after every branch above, including the one that only showed the alert. With
            // several eligible products, the list is shown and submission waits for
            // LoanTypeSelect_Tapped to enable it. With exactly one, its loan type replaces the one
            // passed to the constructor and submission is enabled at once.
            if (viewModel.EligList.Count > 1)
            {
                stkLoansList.IsVisible = true;
            }
            else
            {
                stkLoansList.IsVisible = false;
                viewModel.Loantype = viewModel.EligList[0].loanProduct.LoanType;
                SubmitLoan.IsEnabled = true;
            }
        }

        void CardPrevious_Clicked(object sender, EventArgs e)
        {
            // Goes back to the verification step from the debit card form.
            Verify.IsVisible = true;
            stackDebitInfo.IsVisible = false;
        }

        async void CardSubmitLoan_Clicked(object sender, EventArgs e)
        {
            // With any of the three fields empty, no card is saved and the page moves straight to
            // the amount step.
            if (!string.IsNullOrEmpty(cardNumber.Text) && !string.IsNullOrEmpty(cardExpiry.Text) && !string.IsNullOrEmpty(cardSecurity.Text))
            {
                try
                {
                    // Whitespace is removed, so a number typed in groups such as "1234 5678" is
                    // validated and sent as one run of digits.
                    string _card = Regex.Replace(cardNumber.Text, @"\s", "");
                    string _exp = cardExpiry.Text;
                    string _cvv = cardSecurity.Text;

                    if (Utils.ValidateCardDetails(_card, _exp, _cvv))
                    {
                        // The expiry is turned into a full date on day 28 of the month. For
                        // example, "12/25" becomes "12/2025" and then "12/28/2025".
                        // Convert.ToDateTime then parses this as month/day/year whatever the
                        // device's culture.
                        _exp = _exp.Insert(3, "20");
                        // These inserts rely on the entered expiry having a two-digit month
                        // followed by a slash at index 2. Day 28 is used because every month has
                        // it.
                        _exp = _exp.Insert(2, "/28");

                        var req = new CreditCard()
                        {
                            CardType = CardType.Unknown,
                            BTID = 0,
                            CardID = 0,
                            Number = _card,
                            CVV = _cvv,
                            AutoSave = true,
                            IsNew = true,
                            FirstName = Utils.CustomerInfo.FirstName,
                            LastName = Utils.CustomerInfo.LastName,
                            Exp = _exp,
                            Expiration = Convert.ToDateTime(_exp, System.Globalization.CultureInfo.InvariantCulture),
                            Address = new Address
                            {
                                street = txtBillingAddress.Text,
                                city = txtBillingCity.Text,
                                state = txtBillingState.Text,
                                zip = txtBillinZip.Text
                            },
                            IsDeleted = true
                        };

                        var addCardResult = await App.ServiceManager.AddOrEditCard(req);

                        // The reply text counts as a failure when it is empty or contains Invalid,
                        // Decline or Something. Returning here also leaves the title unchanged,
                        // since the last line of the method is skipped.
                        if (string.IsNullOrEmpty(addCardResult) || addCardResult.Contains("Invalid") || addCardResult.Contains("Decline") || addCardResult.Contains("Something"))
                        {
                            await DisplayAlert("Invalid!", addCardResult, "OK");
                            return;
                        }
                        else
                        {
                            // Any other reply counts as success and is shown to the user as it
                            // came back.
                            await DisplayAlert("Success!", addCardResult, "OK");

                            SelectAmount.IsVisible = true;

                            stackDebitInfo.IsVisible = false;
                        }
                    }
                    else
                    {
                        await DisplayAlert("Invalid!", "Invalid card details.", "OK");
                    }
                }
                catch (Exception)
                {
                    // Parsing and service exceptions get the same message as failed validation,
                    // and the title still changes to Select Amount afterwards while the panels
                    // stay as they were.
                    await DisplayAlert("Invalid!", "Invalid card details.", "OK");
                }
            }
            else
            {
                SelectAmount.IsVisible = true;

                stackDebitInfo.IsVisible = false;
            }

            lblTitle.Text = "Select Amount";
        }

        void Radio_CheckChanged(object sender, EventArgs e)
        {
            // With a card on file, all four boxes must be checked to enable Next. Without one, the
            // card box is hidden by OnInit and must stay unchecked.
            if (customer.CreditCards.Count >= 1)
            {
                if (PayDateRadio.IsChecked && BankRoutingRadio.IsChecked && ContactNumberRadio.IsChecked && CreditCardRadio.IsChecked)
                {
                    Next.IsEnabled = true;
                }
                else
                {
                    Next.IsEnabled = false;
                }
            }
            else if (customer.CreditCards.Count < 1)
            {
                if (PayDateRadio.IsChecked && BankRoutingRadio.IsChecked && ContactNumberRadio.IsChecked && !CreditCardRadio.IsChecked)
                {
                    Next.IsEnabled = true;
                }
                else
                {
                    Next.IsEnabled = false;
                }
            }
        }

        private void AmountPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new list of amounts clears the selection before the first is selected again.
            if ((sender as Picker).SelectedItem == null)
            {
                return;
            }
            // The first character of the item's text is dropped before parsing, so an item shown
            // as "$300" sets the amount to 300.
            var s = (sender as Picker).SelectedItem.ToString().Remove(0, 1);
            viewModel.Amount = Convert.ToDecimal(s);
        }

        /// <summary>
        /// Each tap switches the tapped label's character spacing between 0 and 0.1.
        /// </summary>
        void Expand_TapGesture_Tapped(object sender, EventArgs e)
        {
            (sender as Label).CharacterSpacing = (sender as Label).CharacterSpacing == 0 ? 0.1 : 0;
        }

        void LoanTypeSelect_Tapped(object sender, EventArgs e)
        {
            // The tapped frame's binding context must be an Eligibility: the cast throws for any
            // other type, and a null context does nothing.
            var productFrame = ((Xamarin.Forms.Frame)sender);
            var model = (Eligibility)productFrame.BindingContext;

            if (model != null)
            {
                SubmitLoan.IsEnabled = true;
                viewModel.SelectedLoanTypeCommand.Execute(model);

                // The amounts offered are the chosen product's.
                AmountPicker.ItemsSource = Utils.GetLoanAmountList(Convert.ToInt32(model.maxAmount));
                AmountPicker.SelectedIndex = 0;
            }
        }

        async void SubmitLoan_Clicked(object sender, EventArgs e)
        {
            // Clears the error from any earlier attempt before checking again.
            txtPromo.HasError = false;
            //check if promo code is available
            if (!string.IsNullOrEmpty(Promo.Text))
            {
                var promo = await App.ServiceManager.PostPromoCheck(Promo.Text);

                // An empty reply or the literal text null means the code was rejected, and
                // submission stops here.
                if (string.IsNullOrEmpty(promo) || promo == "null")
                {
                    txtPromo.HasError = true;
                    txtPromo.ErrorText = "Invalid promo";
                    return;
                }
                // The contract page sends the promo code kept here.
                Utils.PromoCode = Promo.Text;
            }
            // Without a promo code, Utils.PromoCode keeps whatever value it already had.
            viewModel.SubmitCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // EligList was assigned from Utils.Eligibilities in OnInit. Clearing each entry's
            // isSelected on leaving keeps an earlier product choice from showing as selected
            // later.
            viewModel.EligList.ForEach(x => x.isSelected = false);
        }
    }
}
