using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentViewPage : ContentPage
    {
        /// <summary>
        /// The view model is created by the XAML, so it exists only after InitializeComponent;
        /// setting QueueModel earlier would hit a null field. The id is an application's or a
        /// loan's, asked for under its loan type.
        /// </summary>
        public DocumentViewPage(int loanID, string loanType)
        {
            InitializeComponent();
            viewModel.QueueModel = new PendingApplication { AppID = loanID, LoanType = loanType };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            activity3.IsVisible = true;
            activity3.IsRunning = true;
            // The spinner is driven by hand here, not bound to IsBusy, so it is hidden after
            // loading ends even though the WebView follows IsBusy.
            await viewModel.InitializePageView();
            activity3.IsVisible = false;
            activity3.IsRunning = false;
        }
    }
}
