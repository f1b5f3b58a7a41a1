/*
 * UI tests for installment loans, past-due loans and payment plans, run as one client against the
 * shared InstallmentBackEnd. Each test signs in, presses a button on a loan's dashboard card, and
 * drives the page or popup that opens through its named views, buttons and tap gestures. It then
 * waits for the back end's alert and for the dashboard card to reflect the change. The back end's
 * state lasts across the class, so every job that changes data uses its own loan. Loans 106 and
 * 109 are only read or refused on, which lets several tests share them.
 */
using System;
using System.Linq;
using GARVIRIO.Models;
using GARVIRIO.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace GARVIRIO.Tests
{
    /// <summary>
    /// Back end for these tests. It has one client with two saved cards and seven loans, and it
    /// lists a declined card and the plan lengths it offers.
    /// </summary>
    public sealed class InstallmentBackEnd : LenderBackEnd
    {
        /// <summary>
        /// Hands the fixed data to LenderBackEnd to start the stub API on it.
        /// </summary>
        public InstallmentBackEnd() : base(Data)
        {
        }

        // Each job works on its own loan: 102 is paid, 105's date changed, 106 only read; 103 is paid
        // in collections, 108 becomes a payment plan, 109 is only offered one; plan 104 is paid.
        static readonly string Data = @"{ ""declinedCards"": [ ""4000000000000002"" ], ""planLengths"": [ 2, 4, 6 ], ""customers"": [
  { ""email"": ""ann@example.com"", ""password"": ""Ann#12345"", ""phone"": ""5550001"", ""role"": ""client"", ""passwordExpiresOn"": ""2099-01-01"",
    ""profile"": { ""FirstName"": ""Ann"", ""LastName"": ""Lee"", ""PowerID"": 11, ""Address"": { ""street"": ""1 Elm St"", ""city"": ""Austin"", ""state"": ""TX"", ""zip"": ""73301"" } },
    ""cards"": [ { ""CardID"": 1, ""Number"": ""4111111111111111"", ""Exp"": ""12/30"" }, { ""CardID"": 2, ""Number"": ""4000000000000002"", ""Exp"": ""12/30"" } ],
    ""loans"": [
      { ""loanID"": 102, ""loanType"": ""InterestBearing"", ""loanAmount"": 900, ""payables"": [
        { ""statementID"": 1, ""dueDate"": ""2099-01-15"", ""principal"": 150, ""interest"": 40 }, { ""statementID"": 2, ""dueDate"": ""2099-02-15"", ""principal"": 150, ""interest"": 30 } ] },
      { ""loanID"": 105, ""loanType"": ""InterestBearing"", ""loanAmount"": 600, ""payables"": [
        { ""statementID"": 1, ""dueDate"": ""2099-12-30"", ""maxExtension"": 3, ""principal"": 100, ""interest"": 20 } ] },
      { ""loanID"": 106, ""loanType"": ""InterestBearing"", ""loanAmount"": 700, ""payables"": [
        { ""statementID"": 1, ""dueDate"": ""2099-01-20"", ""principal"": 110, ""interest"": 25 }, { ""statementID"": 2, ""dueDate"": ""2099-02-20"", ""principal"": 110, ""interest"": 15 } ] },
      { ""loanID"": 103, ""loanType"": ""Payday"", ""status"": ""Collections"", ""payables"": [ { ""dueDate"": ""2020-01-01"", ""principal"": 200, ""fees"": 25 } ] },
      { ""loanID"": 108, ""loanType"": ""Payday"", ""status"": ""Collections"", ""payables"": [ { ""dueDate"": ""2020-02-01"", ""principal"": 300, ""fees"": 30 } ] },
      { ""loanID"": 109, ""loanType"": ""Payday"", ""status"": ""Collections"", ""payables"": [ { ""dueDate"": ""2020-03-01"", ""principal"": 100 } ] },
      { ""loanID"": 104, ""loanType"": ""PreComputed"", ""status"": ""PaymentPlan"", ""payables"": [
        { ""statementID"": 11, ""dueDate"": ""2099-01-31"", ""principal"": 120 }, { ""statementID"": 12, ""dueDate"": ""2099-02-28"", ""principal"": 120 } ] } ] } ] }";
    }

    /// <summary>
    /// Installment loans, past-due loans and payment plans: pay, change the due date, see
    /// the schedule, pay in collections, set up a plan from a proposal, pay it and see its schedule.
    /// </summary>
    public class InstallmentJobTests : JobTests, IClassFixture<InstallmentBackEnd>
    {
        /// <summary>
        /// xUnit supplies the shared class fixture here.
        /// </summary>
        public InstallmentJobTests(InstallmentBackEnd lender) : base(lender)
        {
        }

        /// <summary>
        /// Set by SignedIn. Card and Loan search its named lists.
        /// </summary>
        DashboardTabbedPage dashboard;

        /// <summary>
        /// Each test starts the app and signs in again, replacing the dashboard from any earlier
        /// sign-in.
        /// </summary>
        void SignedIn() => dashboard = SignedIn("ann@example.com", "Ann#12345");

        /// <summary>The card of this loan (or proposal) in the dashboard list.</summary>
        View Card(string list, int id) => dashboard.FindByName<StackLayout>(list).Children.FirstOrDefault(c =>
            c.BindingContext is BasicLoan loan ? loan.LoanID == id : ((PtpProposal)c.BindingContext).loanID == id);

        /// <summary>
        /// Scoping the search to one element picks the button of one card or one step, where the
        /// same text shows more than once, such as DECLINE OFFER.
        /// </summary>
        static void PressIn(Element e, string text) => Press(All(e).OfType<Button>().First(b => b.Text == text && b.IsVisible));

        /// <summary>A tap on a view with a tap gesture (InputKit's check boxes and radio buttons, tappable labels).</summary>
        static void Touch(Element e)
        {
            // The recognizers are copied to an array first, so a handler that changes the view's
            // gestures does not break the loop. The cast throws if the element is not a View.
            foreach (var tap in ((View)e).GestureRecognizers.OfType<TapGestureRecognizer>().ToArray())
                tap.SendTapped((View)e);
        }

        /// <summary>
        /// Searches the popup on top if one is open, else the current page.
        /// </summary>
        static T Named<T>(string name) => Top.FindByName<T>(name);

        /// <summary>
        /// Looks only at alerts raised since Start, and waits until one with this title appears.
        /// </summary>
        void Alerted(string title) => Until(() => HeadlessPlatform.Alerts.Skip(alertsBefore).Any(a => a.Title == title));

        /// <summary>The popup or page opened from a dashboard button.</summary>
        static T Opened<T>() where T : Page
        {
            // The page counts as opened once its type is on top. The loop is then pumped until
            // idle before the page is returned.
            Until(() => Top is T);
            MainLoop.RunUntilIdle();
            return (T)Top;
        }

        /// <summary>
        /// Null once the loan's card has left the list, thanks to the null-conditional.
        /// </summary>
        BasicLoan Loan(string list, int id) => (BasicLoan)Card(list, id)?.BindingContext;

        [Fact]
        public void AnInstallmentIsPaidWithASavedCard()
        {
            SignedIn();
            // Loan 102 owes 150 + 40 = 190 on its first statement and 150 + 30 = 180 on its
            // second.
            PressIn(Card("InstallmentExtendPaymentList", 102), "MAKE PAYMENT");
            var page = Opened<MakeInstallmentPaymentPage>();

            // Chooses the payment option before moving to the card step.
            Touch(Named<View>("paymentrb"));
            Press("NEXT");
            // Picks the first visible saved card, which is CardID 1, not the declined one.
            Press("Select");
            Press("PAY");

            Alerted("Approved!");
            // Paying the first statement leaves the second one's 180.
            Until(() => Loan("InstallmentExtendPaymentList", 102).TotalBalance == 180);
        }

        [Fact]
        public void AnInstallmentsDueDateIsChanged()
        {
            SignedIn();
            // Loan 105's only payable allows an extension of up to 3.
            PressIn(Card("InstallmentExtendPaymentList", 105), "EXTEND DUE DATE");
            var page = Opened<InstallmentPage>();
            // With the extension capped at 3, a fourth date is not offered.
            Assert.False(page.FindByName<Label>("FourthDate").IsVisible);

            // The third date is three days past a due date that sits near the year's end.
            Touch(page.FindByName<Label>("ThirdDate"));
            Press("Change Date");

            Alerted("Thank You");
            // Into the next year: the date picked reads back with its year.
            Until(() => Loan("InstallmentExtendPaymentList", 105).Payables[0].DueDate == new DateTime(2100, 1, 2));
        }

        [Fact]
        public void AnInstallmentsScheduleIsShownFromItsStatements()
        {
            SignedIn();
            PressIn(Card("InstallmentExtendPaymentList", 106), "STATEMENTS / ACCOUNT HISTORY");

            // Loan 106 is not paid in these tests, so its schedule keeps its seeded amounts.
            var page = Opened<ViewInstallmentPaymentSchedulePage>();

            // The grid's source is null until the statements load.
            Until(() => page.FindByName<Syncfusion.SfDataGrid.XForms.SfDataGrid>("paymentScheduleGrid").ItemsSource != null);
            var rows = ((System.Collections.Generic.List<Statement>)page.FindByName<Syncfusion.SfDataGrid.XForms.SfDataGrid>("paymentScheduleGrid").ItemsSource);
            // Each statement's balance is principal plus interest: 110 + 25 = 135 and 110 + 15 =
            // 125.
            Assert.Equal(new[] { (135.0, "Unpaid"), (125.0, "Unpaid") }, rows.Select(s => (s.balance, s.status)));
        }

        [Fact]
        public void APastDueLoanIsPaidInFullWithANewCard()
        {
            SignedIn();
            // Past-due loan 103 owes 200 principal plus 25 fees.
            PressIn(Card("pastDue", 103), "MAKE PAYMENT");
            Opened<RIPaymentPage>();

            Press("Next");
            // The add-card link is a label with formatted text, found by its text and tapped.
            Touch(All(Top).OfType<Label>().First(l => l.FormattedText?.ToString() == "+ Add new card"));
            Named<Entry>("NewCardNumber").Text = "4111 1111 1111 1111";
            Named<Entry>("Expiration").Text = "12/2030";
            Named<Entry>("SecurityCode").Text = "123";
            Press("Save");
            // Saving the card reveals the final pay step for the new card.
            Until(() => Named<StackLayout>("finalPaymentStepAddCard").IsVisible);
            Press(Named<Button>("addCardPay"));

            Alerted("Approved!");
            // Paid in full, the loan leaves the past-due list.
            Until(() => Card("pastDue", 103) == null);
        }

        [Fact]
        public void APaymentPlanIsSetUpFromAProposalWithANewCardAndSigned()
        {
            SignedIn();
            // Loan 108 is in collections with 300 principal and 30 fees, and has a plan proposal.
            PressIn(Card("PtpPraposalList", 108), "SETUP PAYMENT PLAN");
            Opened<ProposalsPaymentView>();

            // The first offer is declined, so the one accepted below is the second step's offer.
            Press("DECLINE OFFER");
            PressIn(Named<StackLayout>("Step2Stack"), "ACCEPT OFFER");
            Press("ADD NEW CARD");
            Named<Entry>("NewCardNumber").Text = "5555 5555 5555 4444";
            Named<Entry>("NewCardExpiration").Text = "12/2030";
            Named<Entry>("NewCardSecurity").Text = "123";
            Press("NEXT");
            // A valid new card gets the success alert before the plan can be reviewed.
            Alerted("Success!");
            // The card is taken once the alert is answered: the plan's review replaces the card list.
            Until(() => Named<StackLayout>("ReviewPlanStack").IsVisible);
            Press("CONTINUE TO E-SIGN");
            // Both section check boxes must be visible before the sections are ticked.
            Until(() => All(Named<StackLayout>("sectionList")).OfType<Plugin.InputKit.Shared.Controls.CheckBox>().Count(c => c.IsVisible) == 2);
            var sections = Named<StackLayout>("sectionList");
            foreach (var radio in All(sections).OfType<Plugin.InputKit.Shared.Controls.RadioButton>().ToList())
                Touch(radio);
            // Only the first check box is ticked. The last one is left for after the nudge.
            Touch(All(sections).OfType<Plugin.InputKit.Shared.Controls.CheckBox>().First());
            var names = All(Named<StackLayout>("SignPlanStack")).OfType<Entry>().ToList();
            (names[0].Text, names[1].Text) = ("Ann", "Lee");

            // Without the debit card authorization the nudge asks first.
            Press("SIGN");
            // SIGN without the last check box opens the nudge instead of signing.
            Until(() => Named<View>("nudgePopup").IsVisible);
            Press("I WANT INSTANT FUNDING");
            // The last check box is ticked after the nudge, so the second SIGN goes through.
            Touch(All(sections).OfType<Plugin.InputKit.Shared.Controls.CheckBox>().Last());
            Press("SIGN");

            Alerted("Success!");
            // The proposal view closes once the plan is signed.
            Until(() => !(Top is ProposalsPaymentView));
            Until(() => Card("pastDue", 108) == null);
            // The 330 owed on loan 108 (300 + 30) splits into two payments of 165.
            Assert.Equal(new[] { 165.0, 165.0 }, Loan("paymentPlan", 108).Payables.Select(p => p.Balance));
        }

        /// <summary>
        /// Declining each of the five offers leads to the counter-proposal form.
        /// </summary>
        [Fact]
        public void DecliningEveryOfferSendsTheCounterProposal()
        {
            SignedIn();
            PressIn(Card("PtpPraposalList", 109), "SETUP PAYMENT PLAN");
            Opened<ProposalsPaymentView>();

            // Each step's DECLINE OFFER is pressed within its own stack, in order from the first
            // proposal to the fifth.
            foreach (var step in new[] { "stkProposal", "Step2Stack", "Step3Stack", "Step4Stack", "Step5Stack" })
                PressIn(Named<StackLayout>(step), "DECLINE OFFER");
            Named<Editor>("edtNote").Text = "I can pay $25 a month";
            Named<Entry>("txtPhone").Text = "5551234567";
            // The phone check box is found by its text among every check box on top.
            Touch(All(Top).OfType<Plugin.InputKit.Shared.Controls.CheckBox>().First(c => c.Text == "Phone"));
            Press("SEND");

            Alerted("Message!");
            // A phone contact with a phone number is used, and the reply message starts with a
            // call-back promise.
            Assert.StartsWith("Thank you, your proposal was sent. We will call you", LastAlert.Message);
        }

        [Fact]
        public void APaymentPlanInstalmentIsPaidAndShownPaidInItsSchedule()
        {
            SignedIn();
            // Plan loan 104 has two statements of 120 each, 240 in all.
            PressIn(Card("paymentPlan", 104), "MAKE PAYMENT");
            Opened<SelectPtpPaymentPage>();

            // The first check box in the schedule is the first instalment.
            Touch(All(Named<StackLayout>("MyPaymentSchedule")).OfType<Plugin.InputKit.Shared.Controls.CheckBox>().First());
            Press("NEXT");
            Press("Select");
            Press("SUBMIT PAYMENT");
            // A second tap while the first is paying is not sent.
            Press("SUBMIT PAYMENT");

            Alerted("Approved!");
            // One 120 instalment paid leaves 120.
            Until(() => Loan("paymentPlan", 104).TotalBalance == 120);
            // The second SUBMIT PAYMENT tap has not produced a declined alert.
            Assert.DoesNotContain(HeadlessPlatform.Alerts.Skip(alertsBefore), a => a.Title == "Declined!");
            PressIn(Card("paymentPlan", 104), "SCHEDULED PAYMENT HISTORY");
            var page = Opened<ViewPaymentSchedulePage>();
            var grid = page.FindByName<Syncfusion.SfDataGrid.XForms.SfDataGrid>("MyPaymentSchedule");
            Until(() => grid.ItemsSource != null);
            // The converter turns each schedule row into its status text: the paid instalment,
            // then the one still scheduled.
            var converter = new PaymentPlanInstallmentsConverter();
            Assert.Equal(new[] { "Paid", "Scheduled" }, ((System.Collections.Generic.IEnumerable<PTPStatement>)grid.ItemsSource).Select(s => converter.Convert(s, null, null, null)));
        }

        [Fact]
        public void ADeclinedCardIsRefused()
        {
            SignedIn();
            PressIn(Card("InstallmentExtendPaymentList", 106), "MAKE PAYMENT");
            Opened<MakeInstallmentPaymentPage>();

            Touch(Named<View>("paymentrb"));
            Press("NEXT");
            // The declined card's Select button is found through the CreditCard bound to it,
            // because every card's button shares the same text.
            Press(All(Top).OfType<Button>().First(b => b.Text == "Select" && (b.BindingContext as CreditCard)?.Number == "4000000000000002"));
            Press("PAY");

            Alerted("Declined!");
            Assert.Equal("Your card was declined, try another card", LastAlert.Message);
            // A declined payment keeps the payment page open.
            Assert.IsType<MakeInstallmentPaymentPage>(Top);
        }

        [Fact]
        public void EmptyNewCardFieldsAreNotTaken()
        {
            SignedIn();
            PressIn(Card("InstallmentExtendPaymentList", 106), "MAKE PAYMENT");
            Opened<MakeInstallmentPaymentPage>();
            Touch(Named<View>("paymentrb"));
            Press("NEXT");
            Press("ADD NEW CARD");

            // The new-card form's only button is pressed with every field left empty.
            Press(All(Named<StackLayout>("NewCardstack")).OfType<Button>().Single());

            Alerted("Empty fields");
            // The final step for a new card stays hidden when its fields are empty.
            Assert.False(Named<StackLayout>("NewCardfinalPaymentStep").IsVisible);
        }

        [Fact]
        public void AnInvalidNewCardIsNotTakenForThePlan()
        {
            SignedIn();
            PressIn(Card("PtpPraposalList", 109), "SETUP PAYMENT PLAN");
            Opened<ProposalsPaymentView>();
            Press("ACCEPT OFFER");
            Press("ADD NEW CARD");
            // This number differs only in its last digit from the one saved in the past-due test,
            // and it is refused.
            Named<Entry>("NewCardNumber").Text = "4111 1111 1111 1112";
            Named<Entry>("NewCardExpiration").Text = "12/2030";
            Named<Entry>("NewCardSecurity").Text = "123";

            Press("NEXT");

            Alerted("Card Details");
            // The plan review stays hidden, so no plan is set up with that card.
            Assert.False(Named<StackLayout>("ReviewPlanStack").IsVisible);
        }

        [Fact]
        public void ThePlanIsSignedOnlyWithTheCustomersNameAndEverySectionChecked()
        {
            SignedIn();
            PressIn(Card("PtpPraposalList", 109), "SETUP PAYMENT PLAN");
            Opened<ProposalsPaymentView>();
            Press("ACCEPT OFFER");
            // Picks the first visible saved card for the plan.
            Press("Select");
            Press("CONTINUE TO E-SIGN");
            // Signing starts once both section radio buttons exist.
            Until(() => All(Named<StackLayout>("sectionList")).OfType<Plugin.InputKit.Shared.Controls.RadioButton>().Count() == 2);
            var entries = All(Named<StackLayout>("SignPlanStack")).OfType<Entry>().ToList();
            entries[0].Text = "Ann";
            // A last name that differs from the profile's triggers the mismatch alert.
            entries[1].Text = "Smith";

            Press("SIGN");
            Alerted("Mismatch");
            // With the right name but no section ticked, the section check refuses next. So the
            // name is checked before the sections.
            entries[1].Text = "Lee";
            Press("SIGN");
            Alerted("Check Button");

            // The refused plan leaves loan 109's proposal in place for the other tests that use
            // it.
            Assert.NotNull(Card("PtpPraposalList", 109));
            Assert.IsType<ProposalsPaymentView>(Top);
        }
    }
}
