using GARVIRIO.Helpers;
using GARVIRIO.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BankIBvPage : ContentPage
    {
        public BankIBvPage()
        {
            InitializeComponent();
            indicator.IsVisible = true;
            indicator.IsRunning = true;
            var query = "%26Menu%3Dfalse%26tab%3Dibv";
            // The return path and its query are appended unescaped, so only the pre-encoded query
            // suffix carries %26 and %3D escapes. The id is the applicant's during sign-up (the
            // customer's PowerId is only known once the dashboard has loaded).
            var url = string.Format("{0}/Pages/Login.aspx?ReturnUrl=/Dashboard/BankVerification/Verify?id={1}", RestService.Address(Constants.URL), Utils.UserModel != null ? Utils.UserModel.AppID : Utils.PowerId) + query;
            MyWebview.Source = url;
        }
        protected override void OnAppearing()
        {
            // Subscription lives only while the page is visible; OnDisappearing removes it, so
            // re-appearing does not stack handlers.
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async (sender) =>
            {
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                    await PopupNavigation.Instance.PopAsync();
            });
            base.OnAppearing();
            // Spinner hides after a fixed ten seconds regardless of whether the page has finished
            // loading.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(10000);
                indicator.IsVisible = false;
                indicator.IsRunning = false;
            });


        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }
    }
}
