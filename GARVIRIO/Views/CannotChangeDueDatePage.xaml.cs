/*
 * A popup that shows a loan's ID, lets the user close it or open the contact page, and closes
 * itself when the app sends a restart message while it is visible.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CannotChangeDueDatePage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public CannotChangeDueDatePage(BasicLoan Val)
        {
            InitializeComponent();
            this.loanId.Text = Val.LoanID.ToString();
        }
        protected override void OnAppearing()
        {
            // On an "ApplicationRestart" message from App, this pops whichever popup is on top of
            // the popup stack.
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async (sender) =>
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            });
        }
        async void Contact_Tapped(object sender, EventArgs e)
        {
            // The popup is dismissed first, so the contact page opens without this popup still
            // layered above it.
            await Navigation.PopPopupAsync();
            await Navigation.PushModalAsync(new ContactPage());
        }
        private async void Close_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removing the subscription here stops a hidden page from popping other popups on
            // restart.
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }
    }
}
