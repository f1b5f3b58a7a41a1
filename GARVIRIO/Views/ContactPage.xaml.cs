using System;
using GARVIRIO.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    /// <summary>
    /// Hours and contacts of customer service; opened modally, closed with the cross.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : ContentPage
    {
        public ContactPage()
        {
            InitializeComponent();
        }

        private async void Close_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void CallUs_Tapped(object sender, EventArgs e)
        {
            await viewModel.ExecuteCallCommand();
        }

        private async void website_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new WebsiteWebView(RestService.Address(Constants.URL)));
        }

        // E-mail and message share one row: opening one form closes the other.
        private void email_Tapped(object sender, EventArgs e)
        {
            sendemail.IsVisible = !sendemail.IsVisible;
            sendsms.IsVisible = false;
        }

        private void sms_Tapped(object sender, EventArgs e)
        {
            sendsms.IsVisible = !sendsms.IsVisible;
            sendemail.IsVisible = false;
        }
    }
}
