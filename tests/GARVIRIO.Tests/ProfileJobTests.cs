/*
 * Covers the profile page, the survey and the password-expired route to the dashboard, checking
 * each save both on the back end via lender.Get and in the app. OpenProfile is the entry point for
 * most tests: the first call signs in and keeps the dashboard, and each later call goes back and
 * reopens the profile page, so shown values are loaded fresh. Field finds entries by placeholder,
 * and Shown waits for an alert message raised after the test's own steps. ProfileBackEnd seeds one
 * full profile, one sparse one, and two customers with expired passwords; the fixture is shared by
 * the class, so saved edits stay for later tests.
 */
using System;
using System.Linq;
using GARVIRIO.Helpers;
using GARVIRIO.ViewModels.CustomerPages;
using GARVIRIO.Views;
using Plugin.InputKit.Shared.Controls;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace GARVIRIO.Tests
{
    /// <summary>
    /// Seeds the back end for the profile tests through LenderBackEnd.
    /// </summary>
    public sealed class ProfileBackEnd : LenderBackEnd
    {
        public ProfileBackEnd() : base(Data)
        {
        }

        /// <summary>
        /// The five survey questions use ids 41 to 45; the first four are rated 1 to 5 and the last
        /// 0 to 10. The first client has full profile, employment and one card. The second client
        /// has little data and a valid password. The third and fourth clients have passwords that
        /// expired in 2001, and only the third has a loan.
        /// </summary>
        const string Data = @"{ ""surveyQuestions"": [
    { ""questionID"": 41, ""question"": ""Applying?"", ""min"": 1, ""max"": 5 }, { ""questionID"": 42, ""question"": ""Paying?"", ""min"": 1, ""max"": 5 },
    { ""questionID"": 43, ""question"": ""Service?"", ""min"": 1, ""max"": 5 }, { ""questionID"": 44, ""question"": ""App?"", ""min"": 1, ""max"": 5 },
    { ""questionID"": 45, ""question"": ""Recommend?"", ""min"": 0, ""max"": 10 } ], ""customers"": [
  { ""email"": ""ann@example.com"", ""password"": ""Ann#12345"", ""phone"": ""5555550001"", ""role"": ""client"", ""passwordExpiresOn"": ""2099-01-01"",
    ""profile"": { ""FirstName"": ""Ann"", ""LastName"": ""Lee"", ""PowerID"": 21, ""CellPhone"": ""5555550001"", ""HomePhone"": ""5555550002"", ""DLNumber"": ""D111"",
      ""Address"": { ""street"": ""1 Elm St"", ""city"": ""Austin"", ""state"": ""TX"", ""zip"": ""73301"" },
      ""Employment"": { ""employer"": ""Hill Grocers"", ""occupation"": ""Clerk"", ""workPhone"": ""5555550003"", ""employedSince"": ""2021-03-01T00:00:00"" } },
    ""cards"": [ { ""CardID"": 1, ""Number"": ""4111111111111111"", ""Exp"": ""1228"", ""Expiration"": ""2028-12-28T00:00:00"", ""FirstName"": ""Ann"", ""LastName"": ""Lee"" } ],
    ""survey"": { ""customerSurveyID"": 77 } },
  { ""email"": ""dan@example.com"", ""password"": ""Dan#12345"", ""phone"": ""5555550004"", ""role"": ""client"", ""passwordExpiresOn"": ""2099-01-01"",
    ""profile"": { ""FirstName"": ""Dan"", ""PowerID"": 22, ""Address"": { ""street"": ""2 Oak Ave"" } } },
  { ""email"": ""ben@example.com"", ""password"": ""Ben#12345"", ""phone"": ""5555550005"", ""role"": ""client"", ""passwordExpiresOn"": ""2001-01-01"",
    ""profile"": { ""PowerID"": 23, ""Address"": { ""street"": ""3 Bay Rd"" } }, ""loans"": [ { ""loanID"": 601, ""loanType"": ""Payday"", ""payables"": [ { ""dueDate"": ""2099-01-15"", ""principal"": 200 } ] } ] },
  { ""email"": ""eve@example.com"", ""password"": ""Eve#12345"", ""phone"": ""5555550006"", ""role"": ""client"", ""passwordExpiresOn"": ""2001-01-01"", ""profile"": { ""PowerID"": 24 } } ] }";
    }

    /// <summary>
    /// Edit one's profile, answer the survey and reach the dashboard after an expired password,
    /// through MainActivity against the lender back end stand-in.
    /// </summary>
    public class ProfileJobTests : JobTests, IClassFixture<ProfileBackEnd>
    {
        public ProfileJobTests(ProfileBackEnd lender) : base(lender)
        {
        }

        /// <summary>
        /// Dashboard of the signed-in customer. xUnit builds a new test class instance per test, so
        /// it starts null in every test.
        /// </summary>
        DashboardTabbedPage dashboard;

        /// <summary>
        /// The email and password are used only on the first call, when dashboard is still null.
        /// </summary>
        ProfilePage OpenProfile(string email = "ann@example.com", string password = "Ann#12345")
        {
            if (dashboard == null)
                dashboard = SignedIn(email, password);
            else
            {
                // Leaves the open profile page before reopening it, so the page pressed open next
                // is a new instance.
                Application.Current.MainPage.SendBackButtonPressed();
                Until(() => !(HeadlessPlatform.CurrentPage is ProfilePage));
            }
            Press(All(dashboard).OfType<Button>().First(b => b.Text == "PROFILE"));
            Until(() => HeadlessPlatform.CurrentPage is ProfilePage);
            return (ProfilePage)HeadlessPlatform.CurrentPage;
        }

        /// <summary>
        /// Returns the first entry with that placeholder text.
        /// </summary>
        static Entry Field(Page page, string placeholder) => All(page).OfType<Entry>().First(e => e.Placeholder == placeholder);

        void Shown(string message) => Until(() => HeadlessPlatform.Alerts.Skip(alertsBefore).Any(a => a.Message == message));

        [Fact]
        public void AddressPhonesAndLicenceAreSavedAndShownAgain()
        {
            var page = OpenProfile();
            Field(page, "Street").Text = "40 Pine Rd";
            // The phone is typed formatted; the asserts below expect the back end to keep only
            // digits, and the reopened page to show them unformatted.
            Field(page, "Home Phone").Text = "(555) 555-0009";
            Field(page, "Driving License Number").Text = "D222";

            Press("SAVE");

            Shown("Profile updated successfully");
            var customer = lender.Get("/api/v1/customer");
            Assert.Equal(("40 Pine Rd", "5555550009", "D222"), ((string)customer["Address"]["street"], (string)customer["HomePhone"], (string)customer["DLNumber"]));
            page = OpenProfile();
            Assert.Equal(("40 Pine Rd", "5555550009"), (Field(page, "Street").Text, Field(page, "Home Phone").Text));
        }

        [Fact]
        public void EmploymentIsSavedAndShownAgain()
        {
            var page = OpenProfile();
            Field(page, "Employer").Text = "Lake Foods";

            Press("SAVE EMPLOYMENT");

            Shown("Profile updated succefully");
            Assert.Equal("Lake Foods", (string)lender.Get("/api/v1/customer")["Employment"]["employer"]);
            Assert.Equal("Lake Foods", Field(OpenProfile(), "Employer").Text);
        }

        [Fact]
        public void ACardIsAddedAndListedAgain()
        {
            var page = OpenProfile();
            Field(page, "Card Number").Text = "5555555555554444";
            Field(page, "MM/YY").Text = "0730";
            Field(page, "CVV").Text = "123";

            Press("SAVE CARD");

            Until(() => HeadlessPlatform.Alerts.Skip(alertsBefore).Any(a => a.Title == "Card"));
            Assert.Equal("Successful", LastAlert.Message);
            Assert.Contains(lender.Get("/api/v1/customer")["CreditCards"], c => (string)c["Number"] == "5555555555554444");
            Assert.Contains(BindableLayout.GetItemsSource(OpenProfile().FindByName<StackLayout>("cardList")).Cast<Models.CreditCard>(), c => c.Number == "5555555555554444");
        }

        [Fact]
        public void ACardsExpirationIsEditedAndShownAgain()
        {
            var row = OpenProfile().FindByName<StackLayout>("cardList").Children[0];
            var button = All(row).OfType<Button>().Single();
            // The row's single button first reveals the expiry entry; the second press saves it.
            Press(button);
            var expiry = All(row).OfType<Entry>().Single();
            Assert.True(expiry.IsVisible);
            expiry.Text = "03/2030";

            Press(button);

            Shown("Success, Card Expiration Edited");
            // "03/2030" is stored as the first day of that month, 2030-03-01.
            Assert.Equal(new DateTime(2030, 3, 1), (DateTime)lender.Get("/api/v1/customer")["CreditCards"][0]["Expiration"]);
            // Reopening the profile shows the edited expiry in the same month/year form it was
            // typed in.
            Assert.Equal("03/2030", All(OpenProfile().FindByName<StackLayout>("cardList").Children[0]).OfType<Entry>().Single().Text);
        }

        [Fact]
        public void ThePasswordIsChangedAndTheNextLogInTakesIt()
        {
            var page = OpenProfile("dan@example.com", "Dan#12345");
            Field(page, "New Password").Text = Field(page, "Confirm Password").Text = "Dan#67890";

            Press("CHANGE PASSWORD");

            Shown("Password Changed Successfully");
            // Signing in again with the new password must reach the dashboard.
            Assert.IsType<DashboardTabbedPage>(SignedIn("dan@example.com", "Dan#67890"));
        }

        [Fact]
        public void TheProfileLinksToNotificationSettings()
        {
            OpenProfile();

            Press("NOTIFICATION SETTINGS");

            Until(() => HeadlessPlatform.CurrentPage is NotificationSettingsPage);
        }

        [Fact]
        public void TheSurveysAnswersAreKeptByQuestionAndCloseOpensTheReviewPage()
        {
            Press(All(SignedIn("ann@example.com", "Ann#12345")).OfType<Button>().First(b => b.Text == "SURVEY"));
            // Waits until the fifth label has text, so the question texts have loaded before
            // answers are chosen.
            Until(() => HeadlessPlatform.CurrentPage is SurveyPage page && page.FindByName<Label>("SurveyFive").Text != null);
            var survey = HeadlessPlatform.CurrentPage;
            // Presses the only button in a step's layout, which moves the survey on.
            void Next(string step) => Press(survey.FindByName<StackLayout>(step).Children.OfType<Button>().Single());
            foreach (var (step, group, rating) in new[] { ("StackOne", "SurveyOneRadio", 4), ("StackTwo", "SurveyTwoRadio", 5), ("StackThree", "SurveyThreeRadio", 3), ("StackFour", "SurveyFourRadio", 2) })
            {
                // Radio buttons are zero-based, so rating 4 checks the fourth button at index 3.
                survey.FindByName<RadioButtonGroupView>(group).Children.OfType<RadioButton>().ElementAt(rating - 1).IsChecked = true;
                Next(step);
                // Each step's layout hides once passed; the next rating waits for that.
                Until(() => !survey.FindByName<StackLayout>(step).IsVisible);
            }
            // The slider answers question 45 (range 0 to 10), giving the 9 expected in the stored
            // answers.
            survey.FindByName<Slider>("servaySlider").Value = 9;
            Next("StackFive");
            Until(() => survey.FindByName<StackLayout>("StackSix").IsVisible);
            survey.FindByName<Editor>("QuestionSixComments").Text = "Quick and friendly";
            Next("StackSix");
            Until(() => survey.FindByName<StackLayout>("StackSeven").IsVisible);

            Next("StackSeven");

            Until(() => Top is TrustPilotPage);
            // Closing the survey opens the review page, and the test checks the address it loads.
            Assert.Equal("https://www.trustpilot.com/evaluate/lender.example", ((UrlWebViewSource)Top.FindByName<WebView>("WebView").Source).Url);
            var kept = lender.Get("/api/v1/surveys");
            // Answers are stored keyed by question id: 41 to 44 get the four radio ratings and 45
            // gets the slider value.
            Assert.Equal("{\"41\":4,\"42\":5,\"43\":3,\"44\":2,\"45\":9}", kept["answers"].ToString(Newtonsoft.Json.Formatting.None));
            Assert.Equal("Quick and friendly", (string)kept["comment"]);
        }

        [Fact]
        public void AfterAnExpiredPasswordIsChangedTheDashboardLoadsItsLoans()
        {
            LogIn("ben@example.com", "Ben#12345");
            Until(() => HeadlessPlatform.CurrentPage is PasswordExpiredPage);
            var first = HeadlessPlatform.CurrentPage;
            Application.Current.MainPage.SendBackButtonPressed();
            // Going back from the expired-password page brings up a new instance of the same page,
            // so the test waits for one that is not the first.
            Until(() => HeadlessPlatform.CurrentPage is PasswordExpiredPage again && again != first);
            var page = HeadlessPlatform.CurrentPage;
            page.FindByName<Entry>("NewPassword").Text = page.FindByName<Entry>("ConfirmPassword").Text = "Ben#67890";

            Press(page.FindByName<Button>("changePassword"));

            // Waits for the app to report its loans loaded, then reads the dashboard from the
            // navigation stack.
            Until(() => Utils.IsLoansLoaded);
            var dashboard = Assert.IsType<DashboardTabbedPage>(((NavigationPage)Application.Current.MainPage).CurrentPage);
            // The customer's single seeded loan, 601, is listed.
            Assert.Single(BindableLayout.GetItemsSource(dashboard.FindByName<StackLayout>("caPaydayList")).Cast<object>());
        }

        [Fact]
        public void AProfileWithARequiredFieldLeftEmptyIsNotSent()
        {
            Field(OpenProfile(), "Zip").Text = "";

            Press("SAVE");

            Shown("Fill all fields");
            Assert.Equal("Error", LastAlert.Title);
            // The zip still holds its seeded value, so the form with the empty field was not
            // saved.
            Assert.Equal("73301", (string)lender.Get("/api/v1/customer")["Address"]["zip"]);
        }

        [Fact]
        public void ANewPasswordThatFailsTheRulesIsNotSent()
        {
            LogIn("eve@example.com", "Eve#12345");
            Until(() => HeadlessPlatform.CurrentPage is PasswordExpiredPage);
            var page = HeadlessPlatform.CurrentPage;
            // "abc" is 3 characters, below the 7-character minimum named in the error.
            page.FindByName<Entry>("NewPassword").Text = page.FindByName<Entry>("ConfirmPassword").Text = "abc";

            Press(page.FindByName<Button>("changePassword"));

            Until(() => ((PasswordExpiredViewModel)page.BindingContext).ErrorMessage != null);
            Assert.Equal("Password must be at least 7 characters", ((PasswordExpiredViewModel)page.BindingContext).ErrorMessage);
            // The expiry is still in the past, so nothing reached the back end.
            Assert.True(lender.Get("/api/authentication/v1/users/me").Value<DateTime>("passwordExpiresOn") < DateTime.Now);
        }
    }
}
