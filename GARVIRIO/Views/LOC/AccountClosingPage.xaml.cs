/*
 * Opens as a popup whose binding context is an AccountClosingViewModel carrying the given loan.
 * While on screen it listens for the application restart message and then closes the topmost
 * popup; leaving the screen drops that subscription.
 */
using GARVIRIO.Models;
using GARVIRIO.ViewModels.LOC;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views.LOC
{
    /// <summary>
    /// Closing a line of credit with a note; with a balance still due, the outstanding-balance window instead.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountClosingPage : PopupPage
    {
        public AccountClosingPage(BasicLoan loan)
        {
            InitializeComponent();
            BindingContext = new AccountClosingViewModel { LoanModel = loan };
        }

        protected override void OnAppearing()
        {
            // With no argument PopAsync removes the topmost popup, which is this page while it is
            // shown.
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async (sender) =>
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }
    }
}
