/*
 * Opens as a popup whose binding context is a RequestDrawViewModel holding the given loan. A
 * restart message received while it shows pops the topmost popup, and OnDisappearing removes that
 * subscription so a closed page stops reacting.
 */
using GARVIRIO.Models;
using GARVIRIO.ViewModels.LOC;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views.LOC
{
    /// <summary>
    /// A draw on a line of credit: the amount, its confirmation, then where the funds go.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestDrawPage : PopupPage
    {
        public RequestDrawPage(BasicLoan loan)
        {
            InitializeComponent();
            BindingContext = new RequestDrawViewModel { LoanModel = loan };
        }

        protected override void OnAppearing()
        {
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async (sender) =>
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Matches the subscription made each time the page appears.
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }
    }
}
