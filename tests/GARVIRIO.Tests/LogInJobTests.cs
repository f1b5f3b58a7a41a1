/*
 * Drives sign-in flows end to end on the headless platform against a lender back end built from a
 * JSON seed, then checks both the app's state (Utils, Settings, the current page, alerts) and what
 * the back end reports through lender.Get. LogInBackEnd supplies the seed, and xUnit builds one
 * fixture per test class and shares it, so a change one test makes to a customer is still there
 * for later tests of the class. Each test logs in through JobTests helpers, waits with Until for
 * the page, alert or flag it expects, and only then asserts.
 */
using System;
using System.Linq;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.ViewModels;
using GARVIRIO.ViewModels.CustomerPages;
using GARVIRIO.Views;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace GARVIRIO.Tests
{
    /// <summary>
    /// Seeds the back end for the log-in tests by handing the Data document to LenderBackEnd.
    /// </summary>
    public sealed class LogInBackEnd : LenderBackEnd
    {
        public LogInBackEnd() : base(Data)
        {
        }

        /// <summary>
        /// The first client carries one loan of each kind the dashboard lists: 103 is past due and
        /// in collections, 104 is on a payment plan, 105 is a line of credit. That client also has
        /// a pending application (201) and a pending change on loan 102. The second client's
        /// password expired in 2001. The third has role "application" with an application at Step
        /// 2.
        /// </summary>
        const string Data = @"{ ""products"": [ { ""LoanType"": ""Payday"", ""MaxAmount"": 500 } ], ""customers"": [
  { ""email"": ""ann@example.com"", ""password"": ""Ann#12345"", ""phone"": ""5550001"", ""role"": ""client"", ""passwordExpiresOn"": ""2099-01-01"",
    ""profile"": { ""FirstName"": ""Ann"", ""PowerID"": 11 }, ""notifications"": { ""token"": ""ann-device"", ""allowMarketing"": false },
    ""loans"": [
      { ""loanID"": 101, ""loanType"": ""Payday"", ""loanAmount"": 300, ""payables"": [ { ""dueDate"": ""2099-01-15"", ""principal"": 300, ""cabFee"": 45 } ] },
      { ""loanID"": 102, ""loanType"": ""InterestBearing"", ""loanAmount"": 900, ""payables"": [ { ""dueDate"": ""2099-02-01"", ""principal"": 150, ""interest"": 40 } ] },
      { ""loanID"": 103, ""loanType"": ""Payday"", ""status"": ""Collections"", ""payables"": [ { ""dueDate"": ""2020-01-01"", ""principal"": 200, ""fees"": 25 } ] },
      { ""loanID"": 104, ""loanType"": ""PreComputed"", ""status"": ""PaymentPlan"", ""payables"": [ { ""dueDate"": ""2099-01-31"", ""principal"": 120 } ] },
      { ""loanID"": 105, ""loanType"": ""LineOfCredit"", ""creditLimit"": 1000, ""statements"": [ { ""origDueDate"": ""2099-01-20"", ""dueDate"": ""2099-01-20"",
        ""period"": { ""startDate"": ""2098-12-20"", ""endDate"": ""2099-01-19"" }, ""balance"": { ""principal"": 250, ""interest"": 10 } } ] } ],
    ""applications"": [ { ""AppID"": 201, ""Amount"": 400, ""LoanType"": ""Payday"", ""Status"": ""Pending"" } ],
    ""pendingChanges"": [ { ""loanID"": 102, ""changeID"": 301, ""changeType"": ""DueDate"" } ] },
  { ""email"": ""ben@example.com"", ""password"": ""Ben#12345"", ""phone"": ""5550002"", ""role"": ""client"", ""passwordExpiresOn"": ""2001-01-01"", ""profile"": { ""PowerID"": 12 } },
  { ""email"": ""cara@example.com"", ""password"": ""Cara#12345"", ""phone"": ""5550003"", ""role"": ""application"", ""application"": { ""AppID"": 401, ""Step"": 2 } } ] }";

    }

    /// <summary>
    /// Log in with an SMS code and land on the dashboard, through MainActivity on the
    /// stand-ins against the lender back end stand-in.
    /// </summary>
    public class LogInJobTests : JobTests, IClassFixture<LogInBackEnd>
    {
        public LogInJobTests(LogInBackEnd lender) : base(lender)
        {
        }

        /// <summary>
        /// Signs in as the first customer in the seed, the one with the full set of loans.
        /// </summary>
        DashboardTabbedPage SignedIn() => SignedIn("ann@example.com", "Ann#12345");

        [Fact]
        public void LogInWithThePrintedCodeShowsTheDataFilesLoansOnTheDashboard()
        {
            var dashboard = SignedIn();

            // 11 is the PowerID in that customer's profile.
            Assert.Equal(11, Utils.PowerId);
            // Each pair is a named layout on the dashboard and the id of the one item it should
            // list; loan 103 appears twice, as a past-due loan and as a promise-to-pay proposal.
            foreach (var (list, id) in new[] { ("caPaydayList", 101), ("InstallmentExtendPaymentList", 102), ("pastDue", 103), ("PtpPraposalList", 103),
                ("paymentPlan", 104), ("LOCStackCard", 105), ("PendingApplications", 201), ("PendingChanges", 102) })
            {
                var stack = dashboard.FindByName<StackLayout>(list);
                // The layout must belong to the tab that is currently selected, not just exist
                // somewhere on the tabbed page.
                Assert.Contains(stack, All(dashboard.CurrentPage));
                var shown = Assert.Single(BindableLayout.GetItemsSource(stack).Cast<object>());
                // Each item type keeps its id under a different member; anything that is not a
                // loan, proposal or application is cast to PendingChange, so an unexpected type
                // fails with a cast exception.
                Assert.Equal(id, shown switch { BasicLoan b => b.LoanID, PtpProposal p => p.loanID, PendingApplication a => a.AppID, _ => ((PendingChange)shown).loanID });
                // Checks the rendered children too, not only the items source, so exactly one card
                // was drawn.
                Assert.Single(stack.Children);
            }
            // 345 is loan 101's single payable summed: principal 300 plus cabFee 45.
            Assert.Equal(345, ((BasicLoan)dashboard.FindByName<StackLayout>("caPaydayList").Children[0].BindingContext).TotalBalance);
        }

        [Fact]
        public void AnApplicantIsTakenToTheWizardAtTheStepTheApplicationReached()
        {
            LogIn("cara@example.com", "Cara#12345");

            Until(() => HeadlessPlatform.CurrentPage is RegistrationWizardView);
            // The rotator's selected index is the wizard step the app chose for an application
            // whose seed Step is 2.
            Assert.Equal(8, HeadlessPlatform.CurrentPage.FindByName<Syncfusion.SfRotator.XForms.SfRotator>("Rotator").SelectedIndex);
            Assert.Equal(401, Utils.UserModel.AppID);
        }

        [Fact]
        public void AnExpiredPasswordIsChanged()
        {
            LogIn("ben@example.com", "Ben#12345");
            Until(() => HeadlessPlatform.CurrentPage is PasswordExpiredPage);
            var page = (PasswordExpiredPage)HeadlessPlatform.CurrentPage;
            // Both entries are set to the same value in one chained assignment, so the
            // confirmation always matches.
            page.FindByName<Entry>("NewPassword").Text = page.FindByName<Entry>("ConfirmPassword").Text = "Ben#67890";

            Press(page.FindByName<Button>("changePassword"));

            // Only alerts after the first alertsBefore are searched, so an earlier alert with the
            // same text cannot satisfy the wait.
            Until(() => HeadlessPlatform.Alerts.Skip(alertsBefore).Any(a => a.Message == "Password updated successfully."));
            // The seed expiry was 2001; a date later than now shows the back end accepted the
            // change.
            Assert.True(lender.Get("/api/authentication/v1/users/me").Value<DateTime>("passwordExpiresOn") > DateTime.Now);
            // The new password is also what the app keeps in Settings.
            Assert.Equal("Ben#67890", Settings.Password);
        }

        [Fact]
        public void NotificationSettingsChangedFromTheDashboardAreSaved()
        {
            var dashboard = SignedIn();
            Press(All(dashboard).OfType<Button>().First(b => b.Text == "NOTIFICATION SETTINGS"));
            Until(() => HeadlessPlatform.CurrentPage is NotificationSettingsPage);
            var page = (NotificationSettingsPage)HeadlessPlatform.CurrentPage;
            // Lets queued main-loop work run before the switch is toggled, so the toggle is the
            // last change the page sees.
            MainLoop.RunUntilIdle();

            page.FindByName<Switch>("MyFourthSwitch").IsToggled = true;

            // Waits for the view model to stop being busy, so the save the toggle started has
            // finished before the back end is read.
            Until(() => !((DashboardViewModel)page.BindingContext).IsBusy);
            Assert.True(lender.Get("/api/v1/notifications").Value<bool>("allowMarketing"));
        }

        [Fact]
        public void SignOutFromTheDashboardReturnsToLogin()
        {
            var dashboard = SignedIn();

            Press(All(dashboard).OfType<Button>().First(b => b.Text == "SIGN OUT"));

            Until(() => HeadlessPlatform.CurrentPage is Login);
            // Signing out clears the access token.
            Assert.Empty(Utils.AccessToken);
            // "Remember me" (on by default) kept the e-mail and password, and Login fills them in.
            var next = (LoginViewModel)HeadlessPlatform.CurrentPage.BindingContext;
            Assert.Equal(("ann@example.com", "Ann#12345"), (next.Username, next.Password));
        }

        [Fact]
        public void ResumingAfterMoreThanTwoMinutesAwaySignsOut()
        {
            SignedIn();
            HeadlessPlatform.Sleep();
            // Set after Sleep, so at Resume the session start is three minutes old, past the
            // two-minute limit.
            App._sessionStart = DateTime.Now.AddMinutes(-3);

            HeadlessPlatform.Resume();

            Until(() => HeadlessPlatform.CurrentPage is Login);
            Assert.Contains(HeadlessPlatform.Alerts.Skip(alertsBefore), a => a.Title == "Timed out");
        }

        [Fact]
        public void AWrongCodeIsRefused()
        {
            SendCode("ann@example.com");
            // Reads the code the back end sent and types a different six-digit code, so the entry
            // is wrong whatever code was sent.
            Enter("SmsCode", lender.Sms() == "000000" ? "000001" : "000000");

            Tap("btnCode");

            Assert.Equal(("Failed", "Invalid code, try again"), (LastAlert.Title, LastAlert.Message));
            // After a refused code the password field stays hidden.
            Assert.False(vm.IsPasswordVisible);
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            LogIn("ann@example.com", "Wrong#123");

            Assert.Equal(("Login Failed", "Invalid email or password"), (LastAlert.Title, LastAlert.Message));
            // The same Login page instance is still on top, so no navigation happened.
            Assert.Same(login, HeadlessPlatform.CurrentPage);
        }

        [Fact]
        public void AnEmptyPasswordIsNotSent()
        {
            LogIn("ann@example.com", "");

            Assert.Equal(("Login Failed", "Invalid password, try again"), (LastAlert.Title, LastAlert.Message));
            // No token exists after the refusal, so the empty password never produced a session.
            Assert.Empty(Utils.AccessToken);
        }
    }
}
