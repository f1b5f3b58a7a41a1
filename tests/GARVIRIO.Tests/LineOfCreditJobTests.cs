/*
 * UI tests for lines of credit, run against the shared LineOfCreditBackEnd by two clients. One
 * client has an owing line. The other has a card that takes no instant deposits, and three lines
 * with nothing owed. Each test signs in as one client, opens a popup from a line's card in the
 * LOCStackCard list, and reads what it shows through the labels of visible views only. Tests that
 * change a line reload the dashboard with its refresh view and compare the line's figures with
 * values read before the job. This keeps them valid whatever earlier tests did to the shared data.
 */
using System.Collections.Generic;
using System.Linq;
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using GARVIRIO.Views;
using GARVIRIO.Views.LOC;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace GARVIRIO.Tests
{
    /// <summary>
    /// Back end for these tests, with two clients and their line-of-credit loans.
    /// </summary>
    public sealed class LineOfCreditBackEnd : LenderBackEnd
    {
        /// <summary>
        /// Hands the fixed data to LenderBackEnd to start the stub API on it.
        /// </summary>
        public LineOfCreditBackEnd() : base(Data)
        {
        }

        // Dana's line 301 owes on its newer statement (drawn on, paid in part, never closed); Eli's
        // card takes no instant deposits and his lines owe nothing: 401 is closed, 402 only asked
        // to, 403 drawn on by ACH.
        const string Data = @"{ ""noInstantDeposit"": [ ""5555555555554444"" ], ""customers"": [
  { ""email"": ""dana@example.com"", ""password"": ""Dana#12345"", ""phone"": ""5550004"", ""role"": ""client"", ""passwordExpiresOn"": ""2099-01-01"",
    ""profile"": { ""FirstName"": ""Dana"", ""LastName"": ""Kim"", ""PowerID"": 14 }, ""cards"": [ { ""CardID"": 1, ""Number"": ""4012888888881881"", ""Exp"": ""0430"" } ],
    ""loans"": [ { ""loanID"": 301, ""loanType"": ""LineOfCredit"", ""creditLimit"": 1000, ""statements"": [
      { ""origDueDate"": ""2098-12-20"", ""dueDate"": ""2098-12-20"", ""period"": { ""startDate"": ""2098-11-20"", ""endDate"": ""2098-12-19"" },
        ""balance"": { ""principal"": 0 }, ""amount"": { ""principal"": 100, ""interest"": 5 } },
      { ""origDueDate"": ""2099-01-20"", ""dueDate"": ""2099-01-20"", ""period"": { ""startDate"": ""2098-12-20"", ""endDate"": ""2099-01-19"" },
        ""balance"": { ""principal"": 250, ""interest"": 10 }, ""amount"": { ""principal"": 250, ""interest"": 10 } } ],
      ""ach"": [ { ""id"": 1, ""transactionType"": ""Debit"", ""amount"": 105, ""createdOn"": ""2098-12-15"", ""statusDate"": ""2098-12-17"", ""returnCode"": ""A"" } ] } ] },
  { ""email"": ""eli@example.com"", ""password"": ""Eli#12345"", ""phone"": ""5550005"", ""role"": ""client"", ""passwordExpiresOn"": ""2099-01-01"",
    ""profile"": { ""FirstName"": ""Eli"", ""PowerID"": 15 }, ""cards"": [ { ""CardID"": 1, ""Number"": ""5555555555554444"", ""Exp"": ""0430"" } ],
    ""loans"": [ { ""loanID"": 401, ""loanType"": ""LineOfCredit"", ""creditLimit"": 500 }, { ""loanID"": 402, ""loanType"": ""LineOfCredit"", ""creditLimit"": 500 },
      { ""loanID"": 403, ""loanType"": ""LineOfCredit"", ""creditLimit"": 500 } ] } ] }";
    }

    /// <summary>
    /// A line of credit: draw on it, see its statements, their billing statement and its
    /// ACH history, pay it and close it, from its card on the dashboard.
    /// </summary>
    public class LineOfCreditJobTests : JobTests, IClassFixture<LineOfCreditBackEnd>
    {
        /// <summary>
        /// xUnit supplies the shared class fixture here.
        /// </summary>
        public LineOfCreditJobTests(LineOfCreditBackEnd lender) : base(lender)
        {
        }

        /// <summary>
        /// Set by SignedIn and searched for line cards.
        /// </summary>
        DashboardTabbedPage dashboard;

        /// <summary>
        /// Takes a lower-case first name. The e-mail is the name plus the test domain, and the
        /// password is the name with its first letter upper-cased plus a fixed suffix.
        /// </summary>
        void SignedIn(string name) => dashboard = SignedIn(name + "@example.com", char.ToUpper(name[0]) + name.Substring(1) + "#12345");

        /// <summary>
        /// Null when no card in the list is bound to that id, as after a line is closed.
        /// </summary>
        BasicLoan Loan(int id) => dashboard.FindByName<StackLayout>("LOCStackCard").Children.Select(c => (BasicLoan)c.BindingContext).FirstOrDefault(l => l.LoanID == id);

        /// <summary>The button on the line's card, then the popup it opens.</summary>
        T Open<T>(int id, string button) where T : Page
        {
            // First throws if the line has no card.
            var card = dashboard.FindByName<StackLayout>("LOCStackCard").Children.First(c => ((BasicLoan)c.BindingContext).LoanID == id);
            Press(All(card).OfType<Button>().First(b => b.Text == button && b.IsVisible));
            Until(() => Top is T);
            MainLoop.RunUntilIdle();
            return (T)Top;
        }

        /// <summary>
        /// Unlike All, any view that is not visible is dropped together with everything under it,
        /// so hidden error labels or steps are not read.
        /// </summary>
        static IEnumerable<Element> Shown(Element e) =>
            e is VisualElement v && !v.IsVisible ? Enumerable.Empty<Element>() : new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Shown));

        /// <summary>
        /// A label's formatted text is preferred when it has one, otherwise its plain text is used.
        /// </summary>
        static string[] Labels() => Shown(Top).OfType<Label>().Select(l => l.FormattedText?.ToString() ?? l.Text).ToArray();

        /// <summary>The dashboard pulled down to reload its loans.</summary>
        void Reload()
        {
            // Setting IsRefreshing starts the pull-to-refresh reload. The wait ends when the
            // refresh and the view model's load have both finished.
            var refresh = All(dashboard).OfType<RefreshView>().First();
            refresh.IsRefreshing = true;
            Until(() => !refresh.IsRefreshing && !((CustomerDashboardViewModel)dashboard.BindingContext).IsBusy);
        }

        void Draw(int id, string amount)
        {
            // Fills the amount and presses Continue. The confirm step is left to the caller, so an
            // invalid amount can be checked before confirming.
            Open<RequestDrawPage>(id, "REQUEST A DRAW");
            Top.FindByName<Entry>("DrawAmount").Text = amount;
            Press("Continue");
        }

        [Fact]
        public void ADrawIsDepositedToTheCardAndShowsOnTheLineAfterAReload()
        {
            SignedIn("dana");
            var available = Loan(301).AvailableLimit;

            Draw(301, "200");
            Press("Confirm");

            // The first client's card accepts instant deposits, so the draw goes to it.
            Until(() => Labels().Contains("Your funds will be instantly deposited to the debit card ending in 4012888888881881"));
            Press("Back to Home");
            Reload();
            // The dashboard only shows the new limit after the reload.
            Assert.Equal(available - 200, Loan(301).AvailableLimit);
        }

        [Fact]
        public void StatementsAndAchHistoryAreShownAndAStatementOpensItsBillingStatement()
        {
            SignedIn("dana");
            Open<StatementHistoryPage>(301, "STATEMENTS / ACCOUNT HISTORY");
            // The ACH row is shown once the history has loaded.
            Until(() => Labels().Contains("12/15/2098 Debit $105.00"));
            // Newest statement first. The first 14 characters are the "Due " prefix followed by
            // the date.
            Assert.Equal(new[] { "Due 01/20/2099", "Due 12/20/2098" }, Labels().Where(l => l.StartsWith("Due")).Select(l => l.Substring(0, 14)));

            // The first visible View button opens the newest statement.
            Press("View");

            // The billing statement is a full page rather than a popup, hence CurrentPage instead
            // of Top.
            Until(() => HeadlessPlatform.CurrentPage is StatementPDFView page && All(page).OfType<WebView>().First().Source is HtmlWebViewSource);
            var html = ((HtmlWebViewSource)All(HeadlessPlatform.CurrentPage).OfType<WebView>().First().Source).Html;
            Assert.Contains("statement 301-20990120", html);
            Assert.Contains("Period 12/20/2098 - 01/19/2099, due 01/20/2099", html);
            // The 10 in interest comes from the newer statement's amount.
            Assert.Contains("<td>Interest</td><td>$10.00</td>", html);
        }

        [Fact]
        public void ALineIsPaidWithTheSavedCard()
        {
            SignedIn("dana");
            var balance = Loan(301).TotalBalance;
            var page = Open<MakeInstallmentPaymentPage>(301, "MAKE PAYMENT");

            // Taps every recognizer on the optional-payment option, so a custom amount can be
            // typed.
            foreach (var tap in page.FindByName<View>("optionalPymt").GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(page.FindByName<View>("optionalPymt"));
            page.FindByName<Entry>("amountentry").Text = "50";
            Press("NEXT");
            Press("Select");
            Press("PAY");

            Until(() => HeadlessPlatform.Alerts.Skip(alertsBefore).Any(a => a.Title == "Approved!"));
            // A 50 payment lowers the balance read before it by exactly 50.
            Until(() => Loan(301).TotalBalance == balance - 50);
        }

        [Fact]
        public void ALineThatOwesNothingIsClosedWithANote()
        {
            SignedIn("eli");
            Open<AccountClosingPage>(401, "CLOSE LOAN");
            Top.FindByName<Editor>("Notes").Text = "No longer needed";

            Press("Continue");

            Until(() => Labels().Contains("Your account has been closed."));
            Press("Back to Home");
            Reload();
            // The closed line leaves the card list but stays in the view model's loans with a
            // completion date.
            Assert.Null(Loan(401));
            Assert.NotNull(((CustomerDashboardViewModel)dashboard.BindingContext).Loans.Single(l => l.LoanID == 401).CompletedOn);
        }

        [Fact]
        public void AnAmountOutOfRangeIsNotDrawn()
        {
            SignedIn("dana");

            Draw(301, "1500");

            // Only the title, the prompt with the $50 to $1,000 range, and the error are visible,
            // so the draw never reaches its confirm step.
            Assert.Equal(new[] { "Request Draw", "How much would you like to draw? ($50 - $1,000)", "Invalid draw amount" }, Labels());
        }

        [Fact]
        public void ADrawTheCardRefusesIsDepositedByAch()
        {
            SignedIn("eli");

            // The second client's card refuses instant deposits, so this draw goes to the bank
            // account.
            Draw(403, "100");
            Press("Confirm");

            Until(() => Labels().Any(l => l.StartsWith("Your funds will be deposited to your bank account ending in")));
            Press("Back to Home");
            Reload();
            // 500 limit minus the 100 drawn leaves 400, and the line is flagged as having an ACH
            // pending.
            Assert.Equal(400, Loan(403).AvailableLimit);
            Assert.True(Loan(403).PendingACH);
        }

        [Fact]
        public void AnEmptyNoteIsNotSent()
        {
            SignedIn("eli");
            Open<AccountClosingPage>(402, "CLOSE LOAN");

            // Continue is pressed with the note left empty.
            Press("Continue");

            // The reason prompt shows, and the account is not closed.
            Assert.Contains("Please enter a reason", Labels());
            Assert.DoesNotContain("Your account has been closed.", Labels());
        }

        [Fact]
        public void ABalanceStillDueShowsTheOutstandingBalanceInsteadOfClosing()
        {
            SignedIn("dana");
            Open<AccountClosingPage>(301, "CLOSE LOAN");
            Top.FindByName<Editor>("Notes").Text = "Moving away";

            Press("Continue");

            Assert.Equal(new[] { "Close Account", $"Your account still has a balance of {Loan(301).DueBalance:C}. Please pay it before closing your account." }, Labels());
        }
    }
}
