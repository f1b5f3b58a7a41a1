/*
 * Exercises a Texas customer's payday loans through the dashboard: paying with a saved, new or
 * declined card, scheduling a payment under a signed contract, cancelling it, extending or failing
 * to extend a due date, and texting from the contact page. PaydayBackEnd seeds one customer with
 * seven payday loans, each used by only one or two tests, so changes made to one loan do not upset
 * another test sharing the fixture. The helpers stack: PressOnCard opens a flow from a loan's card
 * and waits for the top page to change, PressShown picks only visible buttons, and Sign completes
 * the contract pages. Tests then wait for an alert title and for the dashboard view model to
 * reflect the change.
 */
using System;
using System.IO;
using System.Linq;
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using GARVIRIO.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace GARVIRIO.Tests
{
    /// <summary>
    /// Seeds the back end for the payday tests through LenderBackEnd.
    /// </summary>
    public sealed class PaydayBackEnd : LenderBackEnd
    {
        public PaydayBackEnd() : base(Data)
        {
        }

        /// <summary>
        /// Card 2 shares its number with the single entry in declinedCards, so paying with it is
        /// refused. Loan 303 is the only one with canRoll, and 304 already has a scheduled payment.
        /// Loan 306 is already two days past its original due date with a maxExtension of 3.
        /// </summary>
        const string Data = @"{ ""declinedCards"": [ ""4000000000000002"" ], ""products"": [ { ""LoanType"": ""Payday"", ""MaxAmount"": 500, ""MinLength"": 14 } ],
  ""loanConfigs"": [ { ""LoanConfigID"": 701, ""LoanType"": ""Payday"" } ], ""promoCodes"": [ { ""Code"": ""NEWYEAR10"", ""DiscountID"": 21, ""Rate"": 10 } ], ""customers"": [
  { ""email"": ""tess@example.com"", ""password"": ""Tess#12345"", ""phone"": ""5550011"", ""role"": ""client"", ""passwordExpiresOn"": ""2099-01-01"",
    ""profile"": { ""FirstName"": ""Tess"", ""LastName"": ""Garza"", ""PowerID"": 21, ""Location"": ""Texas"", ""Address"": { ""street"": ""31 Pecan St"", ""city"": ""Austin"", ""state"": ""TX"", ""zip"": ""78701"" } },
    ""cards"": [ { ""CardID"": 1, ""Number"": ""5555555555554444"", ""Exp"": ""0329"" }, { ""CardID"": 2, ""Number"": ""4000000000000002"", ""Exp"": ""0528"" } ],
    ""loans"": [
      { ""loanID"": 301, ""loanType"": ""Payday"", ""payables"": [ { ""dueDate"": ""2099-06-01"", ""principal"": 300, ""cabFee"": 45 } ] },
      { ""loanID"": 302, ""loanType"": ""Payday"", ""payables"": [ { ""dueDate"": ""2099-06-02"", ""principal"": 200, ""cabFee"": 30 } ] },
      { ""loanID"": 303, ""loanType"": ""Payday"", ""canRoll"": true, ""payables"": [ { ""dueDate"": ""2099-07-01"", ""principal"": 300, ""cabFee"": 45 } ] },
      { ""loanID"": 304, ""loanType"": ""Payday"", ""payables"": [ { ""dueDate"": ""2099-07-02"", ""principal"": 200, ""cabFee"": 30 } ],
        ""scheduled"": { ""amount"": 80, ""createdOn"": ""2099-01-01"", ""scheduledDate"": ""2099-07-02"" } },
      { ""loanID"": 305, ""loanType"": ""Payday"", ""payables"": [ { ""dueDate"": ""2099-12-31"", ""maxExtension"": 3, ""principal"": 200, ""cabFee"": 30 } ] },
      { ""loanID"": 306, ""loanType"": ""Payday"", ""payables"": [ { ""dueDate"": ""2099-12-22"", ""originalDueDate"": ""2099-12-20"", ""maxExtension"": 3, ""principal"": 200, ""cabFee"": 30 } ] },
      { ""loanID"": 307, ""loanType"": ""Payday"", ""payables"": [ { ""dueDate"": ""2099-06-03"", ""principal"": 100, ""cabFee"": 15 } ] } ] } ] }";
    }

    /// <summary>
    /// A Texas customer's payday loans: paid with a saved or a new card, a payment
    /// scheduled under a signed rollover contract and cancelled, the due date extended.
    /// </summary>
    public class PaydayJobTests : JobTests, IClassFixture<PaydayBackEnd>
    {
        /// <summary>
        /// View model of the dashboard reached by SignedIn; Loan and the tests read loans and lists
        /// from it.
        /// </summary>
        CustomerDashboardViewModel dashboard;

        public PaydayJobTests(PaydayBackEnd lender) : base(lender)
        {
        }

        void SignedIn() => dashboard = (CustomerDashboardViewModel)SignedIn("tess@example.com", "Tess#12345").BindingContext;

        /// <summary>
        /// Throws unless exactly one loan has that id.
        /// </summary>
        BasicLoan Loan(int id) => dashboard.Loans.Single(l => l.LoanID == id);

        /// <summary>Presses the button with this text on the loan's dashboard card and waits for what it opens.</summary>
        void PressOnCard(int loanId, string text)
        {
            var page = Top;
            // The loan id is compared through BindingContext; a button bound to something other
            // than BasicLoan yields null and is skipped, so same-text buttons on other cards are
            // not picked.
            Press(All(HeadlessPlatform.CurrentPage).OfType<Button>().First(b => b.Text == text && b.IsVisible && (b.BindingContext as BasicLoan)?.LoanID == loanId));
            // Blocks until a different page or popup is on top, so the caller can look up controls
            // on what the press opened.
            Until(() => Top != page);
        }

        /// <summary>
        /// Walks up the parents: an element counts as shown when it and every ancestor up to a Page
        /// is visible. A chain that ends in null before a Page gives false, because null is neither
        /// a Page nor a VisualElement.
        /// </summary>
        static bool Shown(Element e) => e is Page || e is VisualElement v && v.IsVisible && Shown(e.Parent);

        /// <summary>Presses the button with this text that is shown (its layouts too) on the popup or page on top.</summary>
        static void PressShown(string text) => Press(All(Top).OfType<Button>().First(b => b.Text == text && Shown(b)));

        /// <summary>
        /// Fires each tap recognizer on the view directly, since nothing is rendered to tap. ToList
        /// copies the recognizers before they are invoked.
        /// </summary>
        static void TapOn(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(t => t.SendTapped(view));

        void UntilAlert(string title) => Until(() => HeadlessPlatform.Alerts.Skip(alertsBefore).Any(a => a.Title == title));

        /// <summary>Ticks the contract's section and signs with the customer's name.</summary>
        static void Sign(Page page)
        {
            // The contract's controls are waited for before Single is used. Single then throws
            // unless there is exactly one radio button.
            Until(() => All(page).OfType<RadioButton>().Any());
            All(page).OfType<RadioButton>().Single().IsChecked = true;
            page.FindByName<Entry>("FirstNameEntry").Text = "Tess";
            page.FindByName<Entry>("LastNameEntry").Text = "Garza";
            Press("Sign");
        }

        void PayWithCard(int loanId, int cardId)
        {
            PressOnCard(loanId, "MAKE PAYMENT");
            PressShown("NEXT");
            // Chooses the listed card whose bound CreditCard has the wanted CardID.
            Press(All(Top).OfType<Button>().First(b => b.Text == "Select" && ((CreditCard)b.BindingContext).CardID == cardId));
            PressShown("PAY");
        }

        /// <summary>Opens the loan's payment with a new card and types the card in.</summary>
        void EnterNewCard(int loanId, string number, string expiration, string security)
        {
            PressOnCard(loanId, "MAKE PAYMENT");
            PressShown("NEXT");
            PressShown("ADD NEW CARD");
            Top.FindByName<Entry>("NewCardNumber").Text = number;
            Top.FindByName<Entry>("NewCardExpiration").Text = expiration;
            Top.FindByName<Entry>("NewCardSecurity").Text = security;
        }

        /// <summary>
        /// Loan 301 is paid with card 1. The loan leaves the Texas payday list once the back end
        /// marks it completed.
        /// </summary>
        [Fact]
        public void PayingWithASavedCardPaysTheLoanOff()
        {
            SignedIn();

            PayWithCard(301, 1);

            UntilAlert("Approved!");
            Until(() => Loan(301).CompletedOn != null);
            Assert.DoesNotContain(dashboard.TexasPaydayLoans, l => l.LoanID == 301);
        }

        [Fact]
        public void ANewCardIsSavedAndPays()
        {
            SignedIn();
            EnterNewCard(302, "4242424242424242", "092029", "123");

            // Tapping the save option with the card typed in raises a "Card" alert; its message is
            // checked after payment.
            TapOn(Top.FindByName<View>("SaveCardRadio"));
            UntilAlert("Card");
            PressShown("NEXT");
            UntilAlert("Success!");
            PressShown("PAY");

            UntilAlert("Approved!");
            Assert.Equal("Card added successfully", HeadlessPlatform.Alerts.Skip(alertsBefore).First(a => a.Title == "Card").Message);
            Until(() => Loan(302).CompletedOn != null);
            // Exactly one stored card has the new number, so saving did not add it twice.
            Assert.Single(lender.Get("/api/v1/customer")["CreditCards"], c => (string)c["Number"] == "4242424242424242");
        }

        [Fact]
        public void ANewCardNotToBeSavedPaysAndIsNotKept()
        {
            SignedIn();
            // Snapshot of the stored cards as JSON text, compared whole after paying to show
            // nothing was added.
            var cards = lender.Get("/api/v1/customer")["CreditCards"].ToString();
            EnterNewCard(307, "378282246310005", "082031", "4321");

            PressShown("NEXT");
            UntilAlert("Success!");
            PressShown("PAY");

            UntilAlert("Approved!");
            Until(() => Loan(307).CompletedOn != null);
            Assert.Equal(cards, lender.Get("/api/v1/customer")["CreditCards"].ToString());
        }

        [Fact]
        public void SchedulingAPaymentSignsTheRolloverAndShowsItAsPending()
        {
            SignedIn();
            PressOnCard(303, "SCHEDULE PAYMENT");
            // A 100 extra amount and the seeded promo code are entered before OK opens the
            // contract.
            Top.FindByName<Entry>("ExtraAmount").Text = "100";
            Top.FindByName<Entry>("txtPromo").Text = "NEWYEAR10";

            Press("OK");
            Until(() => HeadlessPlatform.CurrentPage is SchedulePaymentContractPage);
            Sign(HeadlessPlatform.CurrentPage);

            UntilAlert("Success!");
            Until(() => dashboard.PendingRolloverLoans.Any(l => l.LoanID == 303));
            // Loan 303's due balance becomes the 100 extra amount entered.
            Assert.Equal(100, Loan(303).DueBalance);
        }

        [Fact]
        public void CancellingTheScheduledPaymentTakesTheLoanOffPendingRollover()
        {
            SignedIn();
            PressOnCard(304, "CANCEL SCHEDULED PAYMENT");

            Press("Cancel Payment");

            UntilAlert("Success!");
            // Cancelling returns loan 304 to the Texas payday list and removes it from pending
            // rollover.
            Until(() => dashboard.TexasPaydayLoans.Any(l => l.LoanID == 304));
            Assert.DoesNotContain(dashboard.PendingRolloverLoans, l => l.LoanID == 304);
        }

        [Fact]
        public void ExtendingTheDueDateMovesItToTheDatePicked()
        {
            SignedIn();
            PressOnCard(305, "EXTEND DUE DATE");
            // Picks the third offered date: loan 305 is due 2099-12-31, and the asserted new date
            // 2100-01-03 is three days later, matching its maxExtension of 3.
            TapOn(Top.FindByName<Label>("ThirdDate"));

            Press("Change Date");
            Until(() => HeadlessPlatform.CurrentPage is PaydayDueDateExtensionDoc);
            Sign(HeadlessPlatform.CurrentPage);

            UntilAlert("Success!");
            Until(() => Loan(305).Payables[0].DueDate == new DateTime(2100, 1, 3));
        }

        [Fact]
        public void ADeclinedCardIsRefused()
        {
            SignedIn();

            PayWithCard(306, 2);

            UntilAlert("Declined!");
            Assert.Equal("Your card was declined, try another card", LastAlert.Message);
            // The declined payment leaves loan 306 open.
            Assert.Null(Loan(306).CompletedOn);
        }

        [Fact]
        public void EmptyCardFieldsAreRefused()
        {
            SignedIn();
            PressOnCard(306, "MAKE PAYMENT");
            PressShown("NEXT");
            PressShown("ADD NEW CARD");

            // With the card fields empty, the save option only raises "Empty fields" and stores
            // nothing, so NEXT then finds no card.
            TapOn(Top.FindByName<View>("SaveCardRadio"));
            UntilAlert("Empty fields");
            PressShown("NEXT");

            UntilAlert("Invalid Card");
            Assert.Equal("Please select a card or enter a new card", LastAlert.Message);
        }

        [Fact]
        public void ALoanThatCannotBeExtendedOffersContactUsWhoseTextGoesToTheSmsNumber()
        {
            SignedIn();
            PressOnCard(306, "EXTEND DUE DATE");
            // Loan 306 is past the extension it is allowed, so the press opens the page that
            // refuses the change.
            Assert.IsType<CannotChangeDueDatePage>(Top);
            TapOn(All(Top).OfType<Frame>().Single());
            Until(() => HeadlessPlatform.CurrentPage is ContactPage);
            var contact = HeadlessPlatform.CurrentPage;
            TapOn(contact.FindByName<Label>("sms"));
            contact.FindByName<Entry>("txtMessage").Text = "Call me";
            // Console output is captured while the SMS is sent, then restored before the assert,
            // so the check reads only what Send SMS wrote.
            var console = Console.Out;
            var written = new StringWriter();
            Console.SetOut(written);

            Press("Send SMS");

            Console.SetOut(console);
            // The written line must name the recipient number and carry the typed message.
            Assert.Contains("[Sms] to 15555550101: Call me", written.ToString());
        }
    }
}
