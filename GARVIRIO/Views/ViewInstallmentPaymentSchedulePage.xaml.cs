/*
 * Shows the payment statements of a customer's interest-bearing loans in a grid. The constructor
 * stores the loans, styles the grid and starts the busy indicator. OnAppearing fetches each
 * qualifying loan's installment, marks every statement Paid or Unpaid and binds the combined list.
 * While the page is shown, an "ApplicationRestart" message closes the top popup.
 */
using GARVIRIO.Models;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewInstallmentPaymentSchedulePage : ContentPage
    {
        #region PRIVATE MEMBERS

        private List<BasicLoan> CustLoans { get; set; }

        #endregion PRIVATE MEMBERS

        #region CONSTRUCTOR

        public ViewInstallmentPaymentSchedulePage(List<BasicLoan> loans)
        {
            InitializeComponent();
            this.CustLoans = loans;
            paymentScheduleGrid.GridStyle.AlternatingRowColor = Color.LightGray;
            // An alternation count of 2 puts the light gray color on every second row.
            paymentScheduleGrid.AlternationCount = 2;
            Indicator.IsRunning = true;
        }

        #endregion CONSTRUCTOR

        #region PRIVATE METHODS

        protected async override void OnAppearing()
        {
            // Paired with the Unsubscribe in OnDisappearing, so the handler only lives while the
            // page is visible.
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async (sender) =>
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAsync(true);
                return;
            });

            try
            {
                var loans = from x in CustLoans where x.LoanType == "InterestBearing" select x;
                // With no interest-bearing loans, the grid gets no items source.
                if (loans != null && loans.Count() > 0)
                {
                    List<Statement> statementList = new List<Statement>();
                    foreach (BasicLoan loan in loans)
                    {
                        // Loans are fetched one after another. A null installment or null
                        // statement list is skipped.
                        InstallmentModel installment = await App.ServiceManager.GetInstallmentAsync(loan.LoanID);
                        if (installment != null && installment.statements != null)
                        {
                            foreach (Statement statement in installment.statements)
                            {
                                // A balance of 0 gives "Paid". Any other balance, even a negative
                                // one, gives "Unpaid".
                                statement.status = statement.balance != 0 ? "Unpaid" : "Paid";
                                statementList.Add(statement);
                            }
                        }
                    }

                    // The grid is bound only after every loan has loaded.
                    paymentScheduleGrid.ItemsSource = statementList;
                }
                Indicator.IsRunning = false;
            }
            catch (Exception)
            {
                // If any fetch throws, the collected statements are never bound.
                Indicator.IsRunning = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }

        #endregion PRIVATE METHODS
    }
}
