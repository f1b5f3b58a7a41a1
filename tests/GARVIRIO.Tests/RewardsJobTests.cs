/*
 * Drives the rewards screens end to end against a back end seeded from the JSON in RewardsBackEnd.
 * Each test signs a customer in and opens REWARDS, then reads the balance, redeems the 1000-point
 * tier into a loan application, or meets a refusal. xUnit builds one RewardsBackEnd for the whole
 * class through IClassFixture, so any state that back end keeps is shared by every test here. The
 * private helpers find controls among the visible elements of the top page and act on them.
 * Rewards and Redeem chain those helpers into the common path, and the tests wait with Until
 * before most assertions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using GARVIRIO.Views;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using RadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace GARVIRIO.Tests
{
    /// <summary>
    /// Passes its seed JSON to LenderBackEnd. Each of the four customers sets up one case: reward
    /// history and no loans; bank and pay cycle but no card; the same with a card on file; and open
    /// loans of both product types.
    /// </summary>
    public sealed class RewardsBackEnd : LenderBackEnd
    {
        public RewardsBackEnd() : base(Data)
        {
        }

        /// <summary>
        /// The rewardPoints entry of 100 is the amount the first test expects on top of 1250. OLD25
        /// carries an expiry, unlike the Elite code, and the promo test expects OLD25 to be
        /// refused.
        /// </summary>
        const string Data = @"{ ""products"": [ { ""LoanType"": ""Payday"", ""MinAmount"": 100, ""MaxAmount"": 500, ""APR"": 390, ""MinLength"": 14 },
    { ""LoanType"": ""InterestBearing"", ""MinAmount"": 500, ""MaxAmount"": 2500, ""APR"": 179, ""MinLength"": 120 } ],
  ""loanConfigs"": [ { ""LoanConfigID"": 701, ""LoanType"": ""Payday"" }, { ""LoanConfigID"": 3, ""LoanType"": ""InterestBearing"" } ],
  ""promoCodes"": [ { ""Code"": ""OLD25"", ""ExpiresOn"": ""2020-01-01"" }, { ""Code"": ""Elite"", ""DiscountID"": 31, ""Points"": 1000 } ],
  ""rewardPoints"": [ { ""PointsID"": 11, ""Points"": 100 } ],
  ""customers"": [
  { ""email"": ""eve@example.com"", ""password"": ""Eve#12345"", ""phone"": ""5550005"", ""role"": ""client"", ""passwordExpiresOn"": ""2099-01-01"",
    ""profile"": { ""FirstName"": ""Eve"", ""PowerID"": 15, ""ReferralCode"": ""EVE15"", ""RewardPoints"": 1250 },
    ""rewards"": [ { ""LoanID"": 91, ""PointsID"": 1, ""Points"": 1000 }, { ""PointsID"": 5, ""Points"": 250 } ] },
  { ""email"": ""dee@example.com"", ""password"": ""Dee#12345"", ""phone"": ""5550004"", ""role"": ""client"", ""passwordExpiresOn"": ""2099-01-01"",
    ""profile"": { ""FirstName"": ""Dee"", ""LastName"": ""Walsh"", ""PowerID"": 14, ""Location"": ""Texas"", ""CreditLimit"": 1000, ""ReferralCode"": ""DEE14"", ""RewardPoints"": 2000,
      ""Bank"": { }, ""Employment"": { ""payCycle"": { ""nextPayDate"": ""2099-01-15"", ""secondPayDate"": ""2099-01-29"" } } } },
  { ""email"": ""fay@example.com"", ""password"": ""Fay#12345"", ""phone"": ""5550006"", ""role"": ""client"", ""passwordExpiresOn"": ""2099-01-01"",
    ""profile"": { ""FirstName"": ""Fay"", ""PowerID"": 16, ""ReferralCode"": ""FAY16"", ""RewardPoints"": 1000,
      ""Bank"": { }, ""Employment"": { ""payCycle"": { ""nextPayDate"": ""2099-01-15"", ""secondPayDate"": ""2099-01-29"" } } },
    ""cards"": [ { ""CardID"": 1, ""Number"": ""4111111111111111"" } ] },
  { ""email"": ""ann@example.com"", ""password"": ""Ann#12345"", ""phone"": ""5550001"", ""role"": ""client"", ""passwordExpiresOn"": ""2099-01-01"",
    ""profile"": { ""FirstName"": ""Ann"", ""PowerID"": 11, ""ReferralCode"": ""ANN11"", ""RewardPoints"": 1500 },
    ""loans"": [ { ""loanID"": 101, ""loanType"": ""Payday"", ""payables"": [] }, { ""loanID"": 102, ""loanType"": ""InterestBearing"", ""payables"": [] } ] } ] }";
    }

    /// <summary>
    /// See one's rewards and redeem them for a new loan, through MainActivity on the
    /// stand-ins against the lender back end stand-in.
    /// </summary>
    public class RewardsJobTests : JobTests, IClassFixture<RewardsBackEnd>
    {
        public RewardsJobTests(RewardsBackEnd lender) : base(lender)
        {
        }

        /// <summary>The views of this type on the page on top that a person sees (they and their parents visible).</summary>
        static IEnumerable<T> Shown<T>() where T : VisualElement => All(Top).OfType<T>().Where(v => Visible(v));

        /// <summary>
        /// Recurses up the parent chain. Null, past the root, counts as visible, and elements that
        /// are not VisualElements are passed through. Any VisualElement with IsVisible false hides
        /// everything below it, so a Button inside a hidden StackLayout yields false even when its
        /// own IsVisible is true.
        /// </summary>
        static bool Visible(Element e) => e == null || (!(e is VisualElement v) || v.IsVisible) && Visible(e.Parent);

        /// <summary>
        /// First throws InvalidOperationException when no visible button has exactly this text, so
        /// a missing button fails the test at the click rather than later.
        /// </summary>
        static void Click(string text) => Press(Shown<Button>().First(b => b.Text == text));

        /// <summary>
        /// Fires the view's first TapGestureRecognizer directly, since the check boxes, radio
        /// buttons and frames used here respond to taps, not presses. A view with no tap recognizer
        /// makes First throw.
        /// </summary>
        static void TapOn(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);

        /// <summary>
        /// Finds the visible input layout by its hint and casts its InputView, so a layout whose
        /// input is not an Entry throws InvalidCastException.
        /// </summary>
        static Entry Field(string hint) => (Entry)Shown<SfTextInputLayout>().First(l => l.Hint == hint).InputView;

        /// <summary>Signed in, More tab's REWARDS, the rewards loaded.</summary>
        RewardsViewModel Rewards(string email, string password)
        {
            // Searches the page that SignedIn returns without the visibility filter, so the
            // REWARDS button is found even if its tab is not the one on screen.
            Press(All(SignedIn(email, password)).OfType<Button>().First(b => b.Text == "REWARDS"));
            Until(() => HeadlessPlatform.CurrentPage is RewardsPage);
            var rewards = (RewardsViewModel)HeadlessPlatform.CurrentPage.BindingContext;
            // RewardCode stays null until the view model has loaded, so waiting on it keeps the
            // assertions from reading a half-filled page.
            Until(() => rewards.RewardCode != null);
            return rewards;
        }

        /// <summary>REDEEM POINTS, the 1000-point tier, then the information ticked and Next.</summary>
        static void Redeem()
        {
            Click("REDEEM POINTS");
            // The tier buttons exist only after REDEEM POINTS is pressed.
            Until(() => Shown<Button>().Any(b => b.Text == "1000 POINTS"));
            Click("1000 POINTS");
            // Both conditions are needed because the current page can already be ApplyNewLoan
            // before its check boxes are shown.
            Until(() => HeadlessPlatform.CurrentPage is ApplyNewLoan && Shown<CheckBox>().Any());
            // ToList captures the boxes found now, so the taps cannot change the sequence being
            // walked.
            foreach (var check in Shown<CheckBox>().ToList())
                TapOn(check);
            Click("Next");
        }

        [Fact]
        public void RewardsShowPointsHistoryAndReferralCodeWhichCopies()
        {
            // Starting with the flag false makes the app earn the mobile app's points on this
            // visit, which the last two lines check.
            Settings.IsRewardsEnabled = false;
            Rewards("eve@example.com", "Eve#12345");

            Until(() => Shown<Label>().Any(l => l.Text == "1250 points"));
            Assert.Equal("https://www.harborlending.example/EVE15", HeadlessPlatform.CurrentPage.FindByName<Label>("lblRefUrl").Text);
            // Two rows, one for each entry in this customer's rewards list in the data.
            Assert.Equal(2, ((IEnumerable)Shown<SfDataGrid>().Single().ItemsSource).Cast<object>().Count());
            Click("COPY CODE");
            // Skip(alertsBefore) leaves out alerts raised before this test, so only the copy's own
            // alert counts.
            Until(() => HeadlessPlatform.Alerts.Skip(alertsBefore).Any(a => a.Message == "Referral Code Copied"));
            // The app's first rewards page on this device earned the mobile app's points.
            Until(() => Settings.IsRewardsEnabled);
            // 1350 is the profile's 1250 plus the 100 of the rewardPoints entry.
            Assert.Equal(1350, lender.Get("/api/v1/rewards/15").Value<int>("CurrentPoints"));
        }

        [Fact]
        public void RedeemingPointsAppliesForANewLoanThatShowsPendingOnTheDashboard()
        {
            // This device has had its mobile app's points, so the rewards page shown again
            // after signing earns none while the balance is read.
            Settings.IsRewardsEnabled = true;
            Rewards("dee@example.com", "Dee#12345");
            Redeem();
            // No card on file: the debit card form first.
            Field("Card Number").Text = "5555555555554444";
            Field("Exp (MM/YY)").Text = "12/30";
            Field("Security code").Text = "123";
            Click("Next");
            // The products show once the card's "Success!" alert is answered.
            Until(() => HeadlessPlatform.Alerts.Skip(alertsBefore).Any(a => a.Title == "Success!") && Shown<Frame>().Any());
            // Of the two products in the data, picks the frame whose Eligibility is the Payday
            // one; the cast assumes every shown Frame is bound to an Eligibility.
            TapOn(Shown<Frame>().First(f => ((Eligibility)f.BindingContext).loanProduct.LoanType == Models.LOC.Enums.LoanType.Payday));
            Click("Next");
            // The contract is ready only when both of its radio buttons are visible; tapping
            // sooner could miss one.
            Until(() => HeadlessPlatform.CurrentPage is CustomerNewLoanContractsPage && Shown<RadioButton>().Count() == 2);
            var contract = HeadlessPlatform.CurrentPage;
            foreach (var radio in Shown<RadioButton>().ToList())
                TapOn(radio);
            contract.FindByName<Entry>("FirstNameEntry").Text = "Dee";
            contract.FindByName<Entry>("LastNameEntry").Text = "Walsh";

            Click("Sign");

            // Waiting for this alert makes sure the signing round trip has finished before the
            // balance is read.
            Until(() => HeadlessPlatform.Alerts.Skip(alertsBefore).Any(a => a.Message == "Your loan documents have been signed successfully!"));
            Assert.IsType<RewardsPage>(HeadlessPlatform.CurrentPage);
            // The profile's 2000 points less the 1000-point tier leaves 1000.
            Assert.Equal(1000, lender.Get("/api/v1/rewards/14").Value<int>("CurrentPoints"));
            // The dashboard is the navigation root, so its pending list is read from there while
            // the rewards page is still on top.
            var pending = ((NavigationPage)Application.Current.MainPage).RootPage.FindByName<StackLayout>("PendingApplications");
            // The ?. and == true keep the wait going while the items source is still null.
            Until(() => BindableLayout.GetItemsSource(pending)?.Cast<object>().Any() == true);
            var application = Assert.IsType<PendingApplication>(Assert.Single(BindableLayout.GetItemsSource(pending).Cast<object>()));
            // 500 is the Payday product's MaxAmount in the data. The tuple compares type, amount
            // and status in one assertion.
            Assert.Equal(("Payday", 500d, "In Review"), (application.LoanType, application.Amount, application.Status));
        }

        [Fact]
        public void ACustomerWithOpenLoansIsToldWhyThereIsNoNewLoan()
        {
            // No Redeem here, because the refusal comes before any ApplyNewLoan page.
            Rewards("ann@example.com", "Ann#12345");

            Click("REDEEM POINTS");
            Until(() => Shown<Button>().Any(b => b.Text == "1000 POINTS"));

            Click("1000 POINTS");

            Until(() => HeadlessPlatform.Alerts.Skip(alertsBefore).Any(a => a.Title == "Invalid!"));
            // This customer holds open loans of both product types, so the tier's loan type is
            // already open whichever type it is.
            Assert.Equal("A loan of this type is still open", LastAlert.Message);
            Assert.IsType<RewardsPage>(HeadlessPlatform.CurrentPage);
        }

        [Fact]
        public void APromoCodeTheLenderRefusesStopsTheApplication()
        {
            Rewards("fay@example.com", "Fay#12345");
            Redeem();
            // With a card on file there is no card form, so the product frames show right after
            // Redeem, and the first frame is taken.
            TapOn(Shown<Frame>().First());
            Field("Promo Code (Optional)").Text = "OLD25";

            Click("Next");

            var promo = Shown<SfTextInputLayout>().First(l => l.Hint == "Promo Code (Optional)");
            // The refusal shows as an error on the promo layout, not as an alert, so the wait is
            // on HasError.
            Until(() => promo.HasError);
            Assert.Equal("Invalid promo", promo.ErrorText);
            // The application stays on ApplyNewLoan instead of moving to the contract.
            Assert.IsType<ApplyNewLoan>(HeadlessPlatform.CurrentPage);
        }

        [Fact]
        public void EmptyCardFieldsSkipTheCardAndGoOnToTheAmount()
        {
            Rewards("dee@example.com", "Dee#12345");
            Redeem();

            // Presses Next with every card field left empty.
            Click("Next");

            // No wait is made, so the amount field must already be shown when Click returns.
            Assert.Contains(Shown<SfTextInputLayout>(), l => l.Hint == "Select an Amount");
            Assert.Empty(Shown<SfTextInputLayout>().Where(l => l.Hint == "Card Number"));
            // Neither a card success nor a card refusal was raised, so no card was sent.
            Assert.DoesNotContain(HeadlessPlatform.Alerts.Skip(alertsBefore), a => a.Title == "Success!" || a.Title == "Invalid!");
        }
    }
}
