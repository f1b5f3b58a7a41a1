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
        /// setting QueueID earlier would hit a null field.
        /// </summary>
        public DocumentViewPage(int loanID)
        {
            InitializeComponent();
            viewModel.QueueID = loanID;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            activity3.IsVisible = true;
            activity3.IsRunning = true;
            // The spinner is driven by hand here, not bound to IsBusy, so it is hidden after
            // loading ends even though the WebView follows IsBusy.
            await viewModel.InitializeView();
            activity3.IsVisible = false;
            activity3.IsRunning = false;
        }
    }
}
