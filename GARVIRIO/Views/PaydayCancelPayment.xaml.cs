/*
 * Shows a popup asking the user to confirm cancelling a scheduled payment on the given loan. It
 * binds a new PayDayViewModel to the page, stores the loan on it, and hands the two buttons to its
 * reject and accept commands. While visible, the page closes the top popup when App sends
 * "ApplicationRestart".
 */
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaydayCancelPayment : PopupPage
    {
        readonly PayDayViewModel viewModel;

        public PaydayCancelPayment(BasicLoan lm)
        {
            InitializeComponent();
            viewModel = new PayDayViewModel();
            BindingContext = viewModel;

            viewModel.LoanModel = lm;

            // Requires lm.Payables to hold at least one entry, because the prompt shows the first
            // payable's due date.
            cancelMsg.Text = $"Are you sure you want to cancel your scheduled payment" +
                $" of ${lm.DueBalance} due on {lm.Payables[0].DueDate.ToString("MMMM dd, yyyy")}?";
        }

        protected override void OnAppearing()
        {
            // The handler runs only between OnAppearing and OnDisappearing, because OnDisappearing
            // removes it.
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async (sender) =>
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            });
        }

        private void SecondaryCancel_Clicked(object sender, EventArgs e)
        {
            viewModel.RejectCommand.Execute(null);
        }

        private void SecondaryOk_Clicked(object sender, EventArgs e)
        {
            viewModel.AcceptCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }
    }
}
