/*
 * Popup page that shows a Trustpilot review form in its web view and closes itself if the app
 * sends "ApplicationRestart" while it is visible.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TrustPilotPage : PopupPage
{
    public TrustPilotPage()
    {
        InitializeComponent();
        WebView.Source = "https://www.trustpilot.com/evaluate/lender.example";
    }

    protected override void OnAppearing()
    {
        // Paired with the unsubscribe in OnDisappearing, so the pop runs only while this page is
        // on screen.
        MessagingCenter.Subscribe(this, "ApplicationRestart",
            async (App sender) => { await PopupNavigation.Instance.PopAsync(); });
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
    }
}
