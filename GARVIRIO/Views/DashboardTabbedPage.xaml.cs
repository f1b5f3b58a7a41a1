/*
 * Sets up and runs the dashboard's loan tabs. The constructor gives each loan list from the XAML
 * its item template. Every appearance then fetches notifications, re-registers the connectivity
 * and messaging handlers, and loads the user's loans once, gated by the shared Utils.IsLoansLoaded
 * flag. A "GetLoadLoans" message refreshes the loans through the view model, and
 * "ApplicationRestart" signs the user out after a timeout alert.
 */
using System;
using GARVIRIO.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Utils = GARVIRIO.Helpers.Utils;
using Settings = GARVIRIO.Helpers.Settings;

namespace GARVIRIO.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashboardTabbedPage : TabbedPage
    {
		public DashboardTabbedPage ()
		{
			InitializeComponent ();

            // Each loan list declared in the XAML gets the card its piece builds; the past-due card
            // is the loans tab's ControlTemplate, replaced on the tab by one that shows its lists.
            var pastDueCard = loansPage.ControlTemplate;
            loansPage.ControlTemplate = new ControlTemplate(typeof(ContentPresenter));
            // CreateContent runs once per bound item, so each past-due loan gets its own new card
            // instance.
            BindableLayout.SetItemTemplate(pastDue, new DataTemplate(() => pastDueCard.CreateContent()));
            BindableLayout.SetItemTemplate(LOCStackCard, new DataTemplate(LoadLoanCardTemplate));
            BindableLayout.SetItemTemplate(InstallmentExtendPaymentList, CreateInstallmentItemTemplate());
            BindableLayout.SetItemTemplate(TexasPaydayView, new DataTemplate(LoadDataTemplate));
            BindableLayout.SetItemTemplate(TexasPaydayPendingRolloverView, new DataTemplate(CreatePendingRolloverLoanCard));
            // These three card builders receive this page through parentValues.
            BindableLayout.SetItemTemplate(caPaydayList, new DataTemplate(new PaydayCardTemplate { parentValues = new object[] { this } }.LoadDataTemplate));
            BindableLayout.SetItemTemplate(paymentPlan, new DataTemplate(new PaymentPlanCardTemplate { parentValues = new object[] { this } }.LoadDataTemplate));
            BindableLayout.SetItemTemplate(PendingApplications, new DataTemplate(new PendingApplicationCardTemplate { parentValues = new object[] { this } }.LoadDataTemplate));
            BindableLayout.SetItemTemplate(PendingChanges, CreatePendingChangesTemplate());
            BindableLayout.SetItemTemplate(PtpPraposalList, CreatePaymentPlanTemplate());
            BindableLayout.SetItemTemplate(lHistoryStack, new DataTemplate(LoadHistoryDataTemplate));
		}

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Busy is set before the notification fetch; in this method only the already-loaded
            // branch clears it.
            viewModel.IsBusy = true;

            await viewModel.GetNotificationsModel();
            if(Utils.NotifModel != null)
            {
                // A powerID of either null or 0 clears the stored customer notification text.
                if (Utils.NotifModel.powerID == 0 || Utils.NotifModel.powerID == null)
                {
                    Settings.CustomerNotification = "";
                }
            }
         
            NavigationPage.SetHasBackButton(this, false);
            // Removing the handler before adding it keeps this static event at one handler,
            // however often the page reappears.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // Unsubscribing first has the same effect for both messages, so reappearing never
            // doubles a handler.
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", OnApplicationRestart);

            MessagingCenter.Unsubscribe<object>(this, "GetLoadLoans");
            MessagingCenter.Subscribe<object>(this, "GetLoadLoans", OnGetLoadLoans);

            // Only the loan load sets the flag, so while the password stays expired each appearance
            // asks for the change again; later appearances skip both until something clears it.
            if (!Utils.IsLoansLoaded)
            {
                var auth = await App.ServiceManager.GetUserInfoAsync();

                // A null auth result skips the expiry check and goes straight to loading loans.
                if (auth != null && auth.PasswordExpiresOn < DateTime.Now)
                    await Navigation.PushAsync(new PasswordExpiredPage());
                else
                {
                    await viewModel.GetLoadUserLoanDataAsync();
                    Utils.IsLoansLoaded = true;
                }
            }
            else
            {
                viewModel.IsBusy = false;
            }

            // The "UserInfo" message is sent only once customer info exists.
            if (viewModel.CustomerInfo != null)
			    MessagingCenter.Send<DashboardTabbedPage, Customer>(this, "UserInfo", viewModel.CustomerInfo);
        }

        private async void OnApplicationRestart(App sender)
        {
            viewModel.SignoutApplicationCommand.Execute(null);

            await DisplayAlert("Timed out", "You have been logged out due to inactivity. Please sign in again.", "OK");
            // After the alert closes, further restart messages are ignored until OnAppearing
            // subscribes again.
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Only a total loss of access raises an alert; any other access level is ignored, and
            // the alert is not awaited.
            if (e.NetworkAccess == NetworkAccess.None)
            {
                DisplayAlert("Network Error", "You seem to have lost Internet Connection. Try again later", "OK");
            }
        }

        private async void OnGetLoadLoans(object sender)
        {
            // The busy indicator stays on for the whole refresh.
            viewModel.IsBusy = true;
            await viewModel.GetLoansOnRefresh();
            viewModel.IsBusy = false;
        }
    }
}
