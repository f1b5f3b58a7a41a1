/*
 * Shows a popup for a pending loan application and passes its details to a LoanPageViewModel that
 * becomes the binding context. The cancel button runs the view model's CancelLoanCommand, and the
 * close button pops the popup. While the page is visible, an "ApplicationRestart" message from App
 * also closes it.
 */
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CancelLoanNotesPage : PopupPage
    {
        public readonly LoanPageViewModel viewModel;
        public CancelLoanNotesPage(PendingApplication application)
        {
            InitializeComponent();
            viewModel = new LoanPageViewModel();
            BindingContext = viewModel;
            viewModel.AppID = application.AppID;
            viewModel.LoanType = application.LoanType;
            viewModel.PendingApplication = application;

        }
        protected override void OnAppearing()
        {
            // Subscribing here and unsubscribing in OnDisappearing limits the restart handler to
            // the time the page is on screen.
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async (sender) =>
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            });
        }
        private void CancelLoan_Clicked(object sender, EventArgs e)
        {
            // The command gets a null parameter, so any application data it uses must come from
            // the view-model properties set in the constructor.
            viewModel.CancelLoanCommand.Execute(null);
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }
    }
}
