/*
 * Drives a verification screen: image taps move a carousel back or forward one position, and a tap
 * on bank verification opens the bank page unless the device reports no network access. On Android
 * the verify button is hidden.
 */
using Syncfusion.XForms.Accordion;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerificationPage : ContentPage
    {
        public VerificationPage()
        {
            InitializeComponent();
            // This check must come after InitializeComponent, because btnVerify exists only once
            // the XAML has loaded.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                btnVerify.IsVisible = false;
            }
        }
        private void TapGestureVerifyCorosal_Tapped(object sender, EventArgs e)
        {
            // Only the image with AutomationId "imgRight" moves forward; any other tapped image
            // moves back.
            if ((sender as Image).AutomationId == "imgRight")
            {
                verifyCarosal.Position = verifyCarosal.Position + 1;
            }
            else
            {
                verifyCarosal.Position = verifyCarosal.Position - 1;
            }
        }
        private async void BankVerification_Tapped(object sender, EventArgs e)
        {
            // Only NetworkAccess.None blocks navigation, so limited or local-only access still
            // opens the page.
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await DisplayAlert("Network Error", "You seem to have lost Internet Connection. Try again later", "OK");
            }
            else
            {
                await Navigation.PushAsync(new BankIBvPage());
            }
        }
    }
}
