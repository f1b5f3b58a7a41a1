/*
 * UI tests for the document jobs: signing applications, cancelling them, signing pending due-date
 * changes and opening document pages. They drive the app through the dashboard's cards. Every test
 * in the class shares one DocumentsBackEnd, and its data persists between tests, so each
 * successful job uses its own application or loan id. The refusal tests and the document viewer
 * all reuse application 205, which is never signed or cancelled. PressOnCard signs in once per
 * test instance and finds a card's button by the item bound as its command parameter. Sign fills a
 * signing page and waits for the alert that answers it.
 */
using System;
using System.Linq;
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using GARVIRIO.Views;
using GARVIRIO.Views.CustomerPages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace GARVIRIO.Tests
{
    /// <summary>
    /// Back end for these tests, started from the JSON below. It holds two loan products and one
    /// client with four loans, five pending applications and two pending due-date changes.
    /// </summary>
    public sealed class DocumentsBackEnd : LenderBackEnd
    {
        /// <summary>
        /// Hands the fixed data to LenderBackEnd, which writes it to a temp file and starts the
        /// stub API on it.
        /// </summary>
        public DocumentsBackEnd() : base(Data)
        {
        }

        /// <summary>
        /// Application 203 is a payment plan for collections loan 103, whose 200 principal plus 40
        /// fees make its 240 amount. Changes 31 and 32 move the first due dates of loans 102 and
        /// 101.
        /// </summary>
        const string Data = @"{ ""products"": [ { ""ConfigID"": 1, ""LoanType"": ""Payday"", ""MaxAmount"": 500, ""APR"": 365, ""MinLength"": 14 },
    { ""ConfigID"": 2, ""LoanType"": ""InterestBearing"", ""MaxAmount"": 2000, ""APR"": 120, ""MinLength"": 90 } ], ""customers"": [
  { ""email"": ""ann@example.com"", ""password"": ""Ann#12345"", ""phone"": ""5550001"", ""role"": ""client"", ""passwordExpiresOn"": ""2099-01-01"",
    ""profile"": { ""FirstName"": ""Ann"", ""LastName"": ""Lee"", ""PowerID"": 21 },
    ""loans"": [
      { ""loanID"": 101, ""loanType"": ""Payday"", ""loanAmount"": 300, ""payables"": [ { ""dueDate"": ""2099-01-15"", ""principal"": 300, ""cabFee"": 45 } ] },
      { ""loanID"": 102, ""loanType"": ""InterestBearing"", ""loanAmount"": 900, ""payables"": [ { ""dueDate"": ""2099-02-01"", ""principal"": 450, ""interest"": 40 },
        { ""dueDate"": ""2099-03-01"", ""principal"": 450, ""interest"": 30 } ] },
      { ""loanID"": 103, ""loanType"": ""Payday"", ""status"": ""Collections"", ""payables"": [ { ""dueDate"": ""2020-01-01"", ""principal"": 200, ""fees"": 40 } ] },
      { ""loanID"": 104, ""loanType"": ""PreComputed"", ""status"": ""Paid"", ""loanAmount"": 600, ""completedOn"": ""2020-06-01"", ""payables"": [] } ],
    ""applications"": [ { ""AppID"": 201, ""Amount"": 400, ""ApplicationType"": ""New"", ""LoanType"": ""Payday"", ""Status"": ""Pending"" },
      { ""AppID"": 202, ""Amount"": 900, ""ApplicationType"": ""New"", ""LoanType"": ""InterestBearing"", ""Status"": ""Pending"" },
      { ""AppID"": 203, ""Amount"": 240, ""ApplicationType"": ""PaymentPlan"", ""LoanType"": ""Payday"", ""Status"": ""Pending"", ""LoanID"": 103, ""Payments"": 2 },
      { ""AppID"": 204, ""Amount"": 300, ""ApplicationType"": ""New"", ""LoanType"": ""Payday"", ""Status"": ""Pending"" },
      { ""AppID"": 205, ""Amount"": 200, ""ApplicationType"": ""New"", ""LoanType"": ""Payday"", ""Status"": ""Pending"" } ],
    ""pendingChanges"": [ { ""loanID"": 102, ""customerChangeID"": 31, ""loanType"": ""InterestBearing"", ""changeType"": ""DueDate"", ""newValue"": ""2099-02-11"" },
      { ""loanID"": 101, ""customerChangeID"": 32, ""loanType"": ""Payday"", ""changeType"": ""DueDate"", ""newValue"": ""2099-01-20"" } ] } ] }";
    }

    /// <summary>
    /// Sign or cancel a pending application, sign pending changes, view a loan's or an
    /// application's documents, as Ann on the dashboard.
    /// </summary>
    public class DocumentsJobTests : JobTests, IClassFixture<DocumentsBackEnd>
    {
        /// <summary>
        /// The dashboard from the first sign-in. It is null until PressOnCard first runs.
        /// </summary>
        DashboardTabbedPage home;

        /// <summary>
        /// Read on each use, so asserts see the view model's current collections after the app
        /// reloads them.
        /// </summary>
        CustomerDashboardViewModel dashboard => (CustomerDashboardViewModel)home.BindingContext;

        /// <summary>
        /// xUnit supplies the shared class fixture here.
        /// </summary>
        public DocumentsJobTests(DocumentsBackEnd lender) : base(lender)
        {
        }

        /// <summary>Signed in, presses the button with this text on the dashboard card of the item with this id.</summary>
        void PressOnCard(string text, int id)
        {
            // xUnit builds a new instance for each test, so this signs in once per test and reuses
            // the dashboard for later presses.
            home ??= SignedIn("ann@example.com", "Ann#12345");
            // Matches the card's item by the type of its command parameter: an application by
            // AppID, a pending change or a loan by its loan id. Any other parameter never matches.
            // First throws if no visible button fits.
            Press(All(home).OfType<Button>().First(b => b.Text == text && b.IsVisible && b.CommandParameter switch
                { PendingApplication a => a.AppID == id, PendingChange c => c.loanID == id, BasicLoan l => l.LoanID == id, _ => false }));
        }

        /// <summary>
        /// Waits up to Until's timeout for the top page or popup to be a T that passes the given
        /// check, then returns it.
        /// </summary>
        static T Shown<T>(Func<T, bool> loaded) where T : Page
        {
            // Checking type and content together avoids returning a page whose documents or HTML
            // have not loaded yet.
            Until(() => Top is T page && loaded(page));
            return (T)Top;
        }

        /// <summary>
        /// Relies on the view's first gesture recognizer being a tap gesture; the cast throws
        /// otherwise.
        /// </summary>
        static void TapOn(View view) => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);

        /// <summary>On a signing page: ticks each document (or not), types the name, presses Sign and waits for its alert.</summary>
        void Sign(Page page, string first, string last, bool tick = true)
        {
            // Counting alerts first makes the wait below end only on the alert raised by this
            // Sign, not on an earlier one.
            var alerts = HeadlessPlatform.Alerts.Count;
            if (tick)
                All(page).OfType<RadioButton>().ToList().ForEach(TapOn);
            page.FindByName<Entry>("FirstNameEntry").Text = first;
            page.FindByName<Entry>("LastNameEntry").Text = last;
            Press("Sign");
            // Sign is done once any new alert shows, whether it is the success message or a
            // refusal. Callers inspect LastAlert for which one it was.
            Until(() => HeadlessPlatform.Alerts.Count > alerts);
        }

        /// <summary>
        /// Opens an application's signing page from its card. The page counts as shown once its
        /// document radio buttons exist.
        /// </summary>
        LoanContractsPage Contracts(int appId)
        {
            PressOnCard("SIGN DOCUMENTS", appId);
            return Shown<LoanContractsPage>(p => All(p).OfType<RadioButton>().Any());
        }

        /// <summary>
        /// The payday application signs through the queue, leaves the pending list and appears as a
        /// 400 payday loan.
        /// </summary>
        [Fact]
        public void APaydayApplicationSignedThroughTheQueueBecomesALoan()
        {
            // Application 201 asks for 400 on the 365-APR, 14-day payday product.
            Sign(Contracts(201), "Ann", "Lee");

            Assert.Equal(("Success!", "Your loan documents have been signed successfully!"), (LastAlert.Title, LastAlert.Message));
            Until(() => dashboard.PendingApplications.All(a => a.AppID != 201) && dashboard.PaydayLoans.Any(l => l.LoanAmount == 400));
            // The 56 equals 400 at 365% APR over the 14-day MinLength: 400 × 3.65 × 14 / 365 = 56.
            Assert.Equal(400 + 56, dashboard.PaydayLoans.Single(l => l.LoanAmount == 400).TotalBalance);
        }

        /// <summary>
        /// The installment application becomes an installment loan.
        /// </summary>
        [Fact]
        public void AnInstallmentApplicationSignedThroughItsTransactionBecomesALoan()
        {
            // The name is typed in other letter cases than the profile's, and signing still
            // succeeds, so the name check ignores case.
            Sign(Contracts(202), "ann", "LEE");

            Assert.Equal("Success!", LastAlert.Title);
            // Loan 102 already has a 900 amount, so the new loan is told apart by its id.
            Until(() => dashboard.PendingApplications.All(a => a.AppID != 202) && dashboard.InstallmentLoans.Any(l => l.LoanAmount == 900 && l.LoanID != 102));
            Assert.Equal(3, dashboard.InstallmentLoans.Single(l => l.LoanAmount == 900 && l.LoanID != 102).Payables.Count);
        }

        /// <summary>
        /// Signing the payment plan moves collections loan 103 onto a plan.
        /// </summary>
        [Fact]
        public void APaymentPlanApplicationSignedPutsItsLoanOnThePlan()
        {
            Sign(Contracts(203), "Ann", "Lee");

            Assert.Equal("Thank You!", LastAlert.Title);
            Until(() => dashboard.PendingApplications.All(a => a.AppID != 203) && dashboard.PaymentPlans.Any(l => l.LoanID == 103));
            // The 240 plan amount over 2 payments gives two balances of 120.
            Assert.Equal(new[] { 120.0, 120.0 }, dashboard.PaymentPlans.Single(l => l.LoanID == 103).Payables.Select(p => p.Balance));
            // Loan 103 was the only collections loan in this data, so the list empties once it is
            // on the plan.
            Assert.Empty(dashboard.CollectionLoans);
        }

        /// <summary>
        /// Cancelling with a note removes the application and closes the notes popup.
        /// </summary>
        [Fact]
        public void AnApplicationCancelledWithANoteLeavesThePendingList()
        {
            // Application 204 exists only for this job.
            PressOnCard("CANCEL APPLICATION", 204);
            var popup = Shown<CancelLoanNotesPage>(p => true);
            popup.FindByName<Editor>("Notes").Text = "Found a better rate";

            Press("Submit");

            // Searches every recorded alert, including those from before this test started.
            Until(() => HeadlessPlatform.Alerts.Any(a => a.Message == "Application cancelled successfully."));
            Until(() => dashboard.PendingApplications.All(a => a.AppID != 204));
            // The notes popup has closed after the submit.
            Assert.IsNotType<CancelLoanNotesPage>(Top);
        }

        /// <summary>
        /// Two pending changes are signed in turn. Each one shows its own authorization page and
        /// moves its loan's due dates.
        /// </summary>
        [Fact]
        public void PendingChangesAreSignedThroughTheSkipPaymentDisclosureThenTheAddendum()
        {
            // Change 31 is on installment loan 102, so its page opens on the skip-a-payment
            // disclosure.
            PressOnCard("SIGN DOCUMENTS", 102);
            var page = Shown<PendingAuthorizationsPage>(p => All(p).OfType<RadioButton>().Any());
            Assert.Equal("Skip-a-Payment Disclosure", All(page).OfType<Label>().First(l => l.Text?.StartsWith("Skip") == true).Text);
            Sign(page, "Ann", "Lee");
            Assert.Equal("Success!", LastAlert.Title);
            // One change is left once 31 is signed. Its new date falls ten days after the first
            // payable's old one.
            Until(() => dashboard.PendingChanges.Count == 1 && dashboard.InstallmentLoans.Single(l => l.LoanID == 102).Payables[0].DueDate == new DateTime(2099, 2, 11));
            // The later payable moves by the same ten days.
            Assert.Equal(new DateTime(2099, 3, 11), dashboard.InstallmentLoans.Single(l => l.LoanID == 102).Payables[1].DueDate);

            // The remaining change, 32, is on payday loan 101, and its page shows an addendum
            // instead.
            PressOnCard("SIGN DOCUMENTS", 101);
            page = Shown<PendingAuthorizationsPage>(p => All(p).OfType<RadioButton>().Any());
            Assert.Contains(All(page).OfType<Label>(), l => l.Text == "Addendum to loan 101");
            Sign(page, "Ann", "Lee");

            Assert.Equal("Success!", LastAlert.Title);
            // No changes remain, and the payday payable carries its new date.
            Until(() => dashboard.PendingChanges.Count == 0 && dashboard.PaydayLoans.Single(l => l.LoanID == 101).Payables[0].DueDate == new DateTime(2099, 1, 20));
        }

        /// <summary>
        /// Application and loan documents, and a paid loan's documents from the history, are shown
        /// as the back end's HTML.
        /// </summary>
        [Fact]
        public void DocumentsOfAnApplicationALoanAndALoanHistoryRowAreTheBackEndsHtml()
        {
            // Application 205 is read only, so its document stays available for this test.
            PressOnCard("VIEW DOCUMENTS", 205);
            // Each document page is recognised by a heading from the back end's HTML.
            Shown<DocumentViewPage>(p => ((QueueDocumentViewModel)p.BindingContext).WebViewSource.Contains("<h1>Application 205</h1>"));
            // The back button returns to the dashboard before the next card is pressed.
            Application.Current.MainPage.SendBackButtonPressed();

            PressOnCard("VIEW DOCUMENTS", 101);
            // The payday view model's source may still be null while loading, hence the
            // null-conditional check.
            Shown<PayDayDocumentViewPage>(p => ((PayDayViewModel)p.BindingContext).WebViewSource?.Contains("<h1>Payday loan 101</h1>") == true);
            Application.Current.MainPage.SendBackButtonPressed();

            // Loan 104 is paid, so it is reached through the loan history rather than a dashboard
            // card.
            Press(All(home).OfType<Button>().First(b => b.Text == "LOAN HISTORY"));
            var history = Shown<LoanHistoryPage>(p => true);
            // The history row is found by the loan bound to its grid, and is opened by its tap
            // gesture.
            TapOn(All(history).OfType<Grid>().First(g => g.BindingContext is BasicLoan l && l.LoanID == 104));
            Shown<DocumentViewPage>(p => ((QueueDocumentViewModel)p.BindingContext).WebViewSource.Contains("<h1>PreComputed loan 104</h1>"));
        }

        /// <summary>
        /// A blank last name is refused before any name is compared.
        /// </summary>
        [Fact]
        public void ANameLeftEmptyIsRefused()
        {
            Sign(Contracts(205), "Ann", "");

            Assert.Equal(("Sign", "Please make sure your name is signed"), (LastAlert.Title, LastAlert.Message));
        }

        [Fact]
        public void ANameThatIsNotTheCustomersIsRefused()
        {
            // A last name that differs from the profile's is refused as a mismatch.
            Sign(Contracts(205), "Ann", "Leigh");

            Assert.Equal(("Mismatch", "Please make sure you sign the correct names."), (LastAlert.Title, LastAlert.Message));
        }

        [Fact]
        public void DocumentsNotTickedAsReadAreRefused()
        {
            var page = Contracts(205);
            // With no document ticked, signing is refused and the signing page stays on top.
            Sign(page, "Ann", "Lee", tick: false);

            Assert.Equal(("Check Button", "Please check all radio buttons"), (LastAlert.Title, LastAlert.Message));
            Assert.IsType<LoanContractsPage>(Top);

            // The first document ticked, unticked and ticked again leaves the second unread.
            var first = All(page).OfType<RadioButton>().First();
            // An odd number of taps leaves the first document ticked, so only the second is still
            // unread.
            TapOn(first);
            TapOn(first);
            TapOn(first);
            // Re-signing without ticking checks the radio buttons' current state again.
            Sign(page, "Ann", "Lee", tick: false);
            Assert.Equal(("Check Button", "Please check all radio buttons"), (LastAlert.Title, LastAlert.Message));
        }

        [Fact]
        public void ACancellationWithoutANoteIsRefused()
        {
            // Application 205 stays pending because the cancel is refused.
            PressOnCard("CANCEL APPLICATION", 205);
            Shown<CancelLoanNotesPage>(p => true);

            Press("Submit");

            // Only alerts raised since Start are searched, so a refusal left over from an earlier
            // test cannot satisfy the wait.
            Until(() => HeadlessPlatform.Alerts.Skip(alertsBefore).Any(a => a.Title == "Invalid Reason"));
        }
    }
}
