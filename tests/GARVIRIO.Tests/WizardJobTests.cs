/*
 * Walks the registration wizard against a back end seeded with four applicants left at different
 * steps, plus lists of a declined card, a promo code and a known routing number. The wizard is an
 * SfRotator, and its SelectedIndex is the step. Tests either log in and wait for the wizard to
 * resume at a given index, or push a fresh wizard at index 0 and fill the account steps up to the
 * SMS code. The helpers fill fields by hint, pick combo items by content, and press NEXT and then
 * wait until the rotator reaches the expected index. Results are checked on the page, on alerts
 * raised since the test began, and on the application that the back end returns from
 * /api/v1/apply.
 */
using System;
using System.Linq;
using GARVIRIO.Helpers;
using GARVIRIO.Views;
using Syncfusion.SfRotator.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace GARVIRIO.Tests
{
    /// <summary>
    /// Passes its seed JSON to LenderBackEnd; xUnit shares one instance across WizardJobTests.
    /// </summary>
    public sealed class WizardBackEnd : LenderBackEnd
    {
        public WizardBackEnd() : base(Data)
        {
        }

        /// <summary>
        /// The Step stored for each applicant is on a different scale from the rotator index the
        /// tests wait on. The applicant stored at 5 resumes at index 11 and still reads 5 after a
        /// refused card, and a run that reaches index 16 reads 11.
        /// </summary>
        const string Data = @"{ ""declinedCards"": [ ""4000000000000002"" ], ""promoCodes"": [ { ""Code"": ""WELCOME10"" } ], ""routingNumbers"": [ { ""routingNumber"": ""111000025"" } ],
  ""products"": [ { ""ConfigID"": 1, ""LoanType"": ""Payday"", ""MinAmount"": 100, ""MaxAmount"": 500, ""APR"": 390 } ], ""customers"": [
  { ""email"": ""eve@example.com"", ""password"": ""Eve#12345"", ""phone"": ""5550011"", ""role"": ""application"",
    ""application"": { ""AppID"": 501, ""FirstName"": ""Eve"", ""LastName"": ""Hart"", ""State"": ""TX"", ""Step"": 0 } },
  { ""email"": ""dan@example.com"", ""password"": ""Dan#12345"", ""phone"": ""5550012"", ""role"": ""application"",
    ""application"": { ""AppID"": 502, ""FirstName"": ""Dan"", ""LastName"": ""Cole"", ""State"": ""KS"", ""Step"": 7, ""NetIncome"": ""900"", ""FilingBankruptcy"": true } },
  { ""email"": ""fay@example.com"", ""password"": ""Fay#12345"", ""phone"": ""5550013"", ""role"": ""application"",
    ""application"": { ""AppID"": 503, ""FirstName"": ""Fay"", ""LastName"": ""Lund"", ""State"": ""KS"", ""Step"": 4 } },
  { ""email"": ""gus@example.com"", ""password"": ""Gus#12345"", ""phone"": ""5550014"", ""role"": ""application"",
    ""application"": { ""AppID"": 504, ""FirstName"": ""Gus"", ""LastName"": ""Park"", ""State"": ""KS"", ""Step"": 5 } } ] }";
    }

    /// <summary>
    /// Apply for a first loan through the sign-up wizard: an applicant continues from
    /// log-in to the approved view and the bank verification page, a new customer creates an
    /// account, an application is denied; and the refusals the steps check.
    /// </summary>
    public class WizardJobTests : JobTests, IClassFixture<WizardBackEnd>
    {
        public WizardJobTests(WizardBackEnd lender) : base(lender)
        {
        }

        /// <summary>
        /// Single throws unless the current page holds exactly one rotator, so Step can only be
        /// read while the wizard is on top.
        /// </summary>
        static int Step => All(HeadlessPlatform.CurrentPage).OfType<SfRotator>().Single().SelectedIndex;

        /// <summary>
        /// Takes the first Entry anywhere under the layouts with this hint, whether it is the
        /// InputView or nested deeper. It does not filter for visibility, and no match makes First
        /// throw.
        /// </summary>
        static void Fill(string hint, string text) =>
            All(Top).OfType<SfTextInputLayout>().Where(l => l.Hint == hint).SelectMany(All).OfType<Entry>().First().Text = text;

        /// <summary>
        /// Matches by content rather than by name: the first combo box in the tree whose source
        /// holds the item gets it as SelectedItem.
        /// </summary>
        static void Choose(string item) =>
            All(Top).OfType<SfComboBox>().First(c => c.ComboBoxSource.Cast<object>().Contains(item)).SelectedItem = item;

        /// <summary>
        /// Presses and then waits for the expected index, so a step the app refuses leaves the wait
        /// running instead of passing.
        /// </summary>
        static void Next(int step)
        {
            Press("NEXT");
            Until(() => Step == step);
        }

        void AtStep(string email, string password, int step)
        {
            LogIn(email, password);
            // The page check comes first so that Step, which needs the rotator, is read only once
            // the wizard is on top.
            Until(() => HeadlessPlatform.CurrentPage is RegistrationWizardView && Step == step);
        }

        /// <summary>Login's "Apply Now" (hidden on Android): the wizard at step 0, then name, e-mail, password, phone and captcha.</summary>
        void CreateAccountUpToTheCode()
        {
            Start();
            login.Navigation.PushAsync(new RegistrationWizardView(0));
            Until(() => HeadlessPlatform.CurrentPage is RegistrationWizardView);
            Fill("What is Your First Name?", "Gil");
            Fill("Middle Initial", "J");
            Fill("What is Your Last Name?", "Moss");
            Fill("What is Your Email?", "gil@example.com");
            // Step 0 moves on with GET STARTED rather than NEXT, so Next cannot be used here.
            Press("GET STARTED");
            Until(() => Step == 1);
            Fill("Create Password", "Gil#12345");
            Fill("Confirm Password", "Gil#12345");
            Fill("Primary Phone", "(555) 555-0120");
            // The captcha's answer is the text of the one struck-through label, copied into the
            // code entry. Both lookups use Single, so either being ambiguous fails.
            All(Top).OfType<Entry>().Single(e => e.Placeholder == "Enter the code").Text = All(Top).OfType<Label>().Single(l => l.TextDecorations == TextDecorations.Strikethrough).Text;
            // Index 2 is the SMS code step, where both account tests take over.
            Next(2);
        }

        void LegalAgreed()
        {
            All(Top).OfType<RadioButton>().First().IsChecked = true;
            // Each of the four switches is found by its StyleId; Single fails if one is missing or
            // repeated.
            foreach (var name in new[] { "privacy", "Authorize", "consent", "txsOCCC" })
                All(Top).OfType<Switch>().Single(s => s.StyleId == name).IsToggled = true;
        }

        [Fact]
        public void AnApplicantContinuesToTheApprovedViewAndOpensTheBankVerificationPage()
        {
            AtStep("eve@example.com", "Eve#12345", 5);

            // EMPLOYED goes straight from index 5 to 7; index 6 is where BENEFITS leads in the
            // account test.
            Press("EMPLOYED");
            Until(() => Step == 7);
            Fill("Employer", "Lake Bakery");
            Fill("Job Title", "Baker");
            Fill("Work Phone", "(555) 555-0198");
            Fill("How much do you receive per payment?", "600");
            Choose("Weekly");
            Choose("Friday");
            All(Top).OfType<SfSegmentedControl>().Last().SelectedIndex = 1;
            Next(8);
            All(Top).OfType<DatePicker>().Single().Date = new DateTime(1990, 5, 1);
            Fill("What is your social security number?", "123-45-6789");
            Fill("Confirm Social Security Number", "123-45-6789");
            Fill("What is your driver license number?", "H1234567");
            Choose("Texas");
            Next(9);
            Fill("Zip Code", "73301");
            Fill("Street Address", "5 Mill St");
            Fill("City", "Austin");
            Choose("Texas");
            Fill("Years At Address", "2");
            Fill("Months At Address", "3");
            Fill("Home Phone", "(555) 555-0101");
            Next(10);
            Press("CHECKING");
            // This routing number is in the data's routingNumbers list, unlike the one the routing
            // test uses.
            Fill("Routing Number", "111000025");
            Fill("Account Number", "123456789");
            Fill("Confirm Account Number", "123456789");
            Choose("2 to 3 years");
            Next(11);
            Press("YES");
            // This card is not in the data's declinedCards list.
            Fill("Card Number", "4111 1111 1111 1111");
            All(Top).OfType<Entry>().Single(e => e.Placeholder == "MM/YY").Text = "12/30";
            Fill("CVV", "123");
            Next(12);
            // WELCOME10 is the one promo code in the data.
            Fill("Do you have a promo code?", "WELCOME10");
            Next(13);
            LegalAgreed();
            Next(14);
            // Index 14 needs no input and moves on to 15.
            Next(15);
            // The contract's two radio buttons load after the step changes, so the test waits for
            // them.
            Until(() => All(Top).OfType<RadioButton>().Count() == 2);
            foreach (var radio in All(Top).OfType<RadioButton>().ToList())
                radio.IsChecked = true;
            All(Top).OfType<Entry>().Single(e => e.Placeholder == "First Name").Text = "Eve";
            All(Top).OfType<Entry>().Single(e => e.Placeholder == "Last Name").Text = "Hart";
            Next(16);
            // The back end reports 11 while the rotator shows 16, because the two count steps
            // differently.
            Assert.Equal(11, lender.Get("/api/v1/apply").Value<int>("Step"));

            Press("Start Bank Verification");

            // Waits among the recorded web view loads for the verify address carrying AppID 501
            // from the data.
            Until(() => Android.Webkit.WebView.Loads.Any(l => l.Url.Contains("/Dashboard/BankVerification/Verify?id=501")));
            var load = Android.Webkit.WebView.Loads.Last();
            // The load goes to the lender's log-in page with the verify address as ReturnUrl, so
            // the verification page is reached through that redirect.
            Assert.StartsWith(lender.Url + "/Pages/Login.aspx?ReturnUrl=", load.Url);
            // Unescaped by the log-in page, the return address carries the id and the page's own parameters apart.
            Assert.EndsWith("/Dashboard/BankVerification/Verify?id=501&Menu=false&tab=ibv", Uri.UnescapeDataString(load.Url));
            // The access token is sent as a bearer Authorization header on the load.
            Assert.Equal("Bearer " + Utils.AccessToken, load.Headers["Authorization"]);
        }

        [Fact]
        public void ANewCustomerCreatesAnAccountWithThePrintedCode()
        {
            CreateAccountUpToTheCode();
            // lender.Sms() gives the code the back end sent. Setting the text is enough to move
            // on, since no NEXT press follows.
            All(Top).OfType<Entry>().Single(e => e.StyleId == "SmsCode").Text = lender.Sms();
            Until(() => Step == 3);

            // TEXAS is the state choice; the assertions below see it as State TX.
            Press("TEXAS");

            Until(() => Step == 5);
            Assert.Equal(("Congratulations", "Your account has been created successfully"), (LastAlert.Title, LastAlert.Message));
            // A newly created account starts at Step 0 in the user model.
            Assert.Equal(("Gil", "TX", 0), (Utils.UserModel.FirstName, Utils.UserModel.State, Utils.UserModel.Step));
            // The session the back end keeps in a cookie carries the next step.
            Press("BENEFITS");
            Until(() => Step == 6);
        }

        [Fact]
        public void AnApplicantFilingForBankruptcyIsDenied()
        {
            // This applicant's data sets FilingBankruptcy, and the wizard resumes at the legal
            // step.
            AtStep("dan@example.com", "Dan#12345", 13);
            LegalAgreed();

            // From the legal step, NEXT lands on index 17, the denied view, rather than 14.
            Next(17);

            // A local function, so each call searches the tree again and the wait sees the span's
            // current text. Single needs exactly one span with StyleId newDate.
            Span ReapplyOn() => All(Top).OfType<Label>().Where(l => l.FormattedText != null).SelectMany(l => l.FormattedText.Spans).Single(s => s.StyleId == "newDate");
            Until(() => !string.IsNullOrEmpty(ReapplyOn().Text));
            // The reapply date is today plus 30 days in MM/dd/yyyy form.
            Assert.Equal(DateTime.Today.AddDays(30).ToString("MM/dd/yyyy"), ReapplyOn().Text);
            // The back end's step for the denied application is 12.
            Assert.Equal(12, lender.Get("/api/v1/apply").Value<int>("Step"));
        }

        [Fact]
        public void AWrongSmsCodeIsRefusedAndANewCodeSent()
        {
            CreateAccountUpToTheCode();
            var code = All(Top).OfType<Entry>().Single(e => e.StyleId == "SmsCode");

            // Whatever code was sent, this picks a six-digit code that differs from it: 000001
            // when the real one is 000000, and 000000 otherwise.
            code.Text = lender.Sms() == "000000" ? "000001" : "000000";

            // Any new alert ends the wait; the next line checks it is the refusal.
            Until(() => HeadlessPlatform.Alerts.Count > alertsBefore);
            Assert.Equal(("Invalid", "Invalid code, try again"), (LastAlert.Title, LastAlert.Message));
            // The wizard stays on the code step.
            Assert.Equal(2, Step);
            var resend = All(Top).OfType<Label>().Single(l => l.Text == "Resend verification code");
            // Fires the label's only tap recognizer; Single fails if there is none or more than
            // one.
            resend.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(resend);
            // lender.Sms() now gives the code sent after the resend.
            code.Text = lender.Sms();
            Until(() => Step == 3);
        }

        [Fact]
        public void AnUnknownRoutingNumberIsRefused()
        {
            // This applicant resumes at the bank step.
            AtStep("fay@example.com", "Fay#12345", 10);
            Press("SAVINGS");
            // This routing number is not in the data's routingNumbers list.
            Fill("Routing Number", "123456789");
            Fill("Account Number", "555");
            Fill("Confirm Account Number", "555");
            Choose("More than 3 years");

            Press("NEXT");

            Until(() => HeadlessPlatform.Alerts.Skip(alertsBefore).Any(a => a.Title == "Failed"));
            Assert.Equal("Invalid Routing Number, try again", LastAlert.Message);
            // The wizard stays on the bank step.
            Assert.Equal(10, Step);
        }

        [Fact]
        public void ARefusedCardIsNotSaved()
        {
            AtStep("gus@example.com", "Gus#12345", 11);
            Press("YES");
            // Apart from the spaces, the digits match the declinedCards entry in the data.
            Fill("Card Number", "4000 0000 0000 0002");
            All(Top).OfType<Entry>().Single(e => e.Placeholder == "MM/YY").Text = "12/30";
            Fill("CVV", "123");

            Press("NEXT");

            // Waits until no spinner is running, so the card request has finished.
            Until(() => !All(Top).OfType<ActivityIndicator>().Any(i => i.IsRunning));
            // Drains queued main-loop work, so a late step change would happen before the
            // assertion instead of after it.
            MainLoop.RunUntilIdle();
            Assert.Equal(11, Step);
            var application = lender.Get("/api/v1/apply");
            // The application still has its seeded Step of 5 and no CardNumber, so the refused
            // card was not stored.
            Assert.Equal((5, null), (application.Value<int>("Step"), application.Value<string>("CardNumber")));
        }
    }
}
