using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using GARVIRIO.Models.User;
using GARVIRIO.ViewModels;

namespace GARVIRIO.Views
{
    public partial class LoanApprovedView : ContentView
    {
        public LoanApprovedView()
        {
            InitializeComponent();

            // The handler runs only for "LoadLoanApprovedSteps" messages sent by a
            // RegistrationWizardViewModel with a NewCustStatementModel payload, and it refreshes
            // the button each time one arrives.
            MessagingCenter.Subscribe<RegistrationWizardViewModel, NewCustStatementModel>(this, "LoadLoanApprovedSteps", (obj, stmtModel) =>
            {
                GetLoadApproveLoanDetails(stmtModel);
            });
        }

        /// <summary>
        /// The signed contract's statement: the bank verification button shows when the lender asks
        /// for verification (Ibv).
        /// </summary>
        private void GetLoadApproveLoanDetails(NewCustStatementModel sModel)
        {
            // A null or empty Ibv hides the button; any other value shows it.
            bankVerifyButton.IsVisible = !string.IsNullOrEmpty(sModel.Ibv);
        }

        private async void BankVerifyButton_Clicked(object sender, EventArgs e)
        {
            // Only NetworkAccess.None blocks navigation. Limited or local access still opens the
            // verification page.
            if (Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.None)
            {
                await Application.Current.MainPage.DisplayAlert("Network Error", "You seem to have lost Internet Connection. Try again later", "OK");
            }
            else
            {
                // The page opens modally on top of the current stack.
                await Navigation.PushModalAsync(new BankIBvPage());
            }
        }
    }
}
