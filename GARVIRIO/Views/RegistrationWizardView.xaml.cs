
/*
 * Wizard page that opens at a given step and, only while visible, alerts the user when network
 * access drops to none.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationWizardView : ContentPage
    {
        public RegistrationWizardView(int step)
        {
            InitializeComponent();
            // The step argument becomes the wizard's starting selected index.
            viewModel.SelectedIndex = step;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removing before adding keeps a single subscription if OnAppearing runs twice, so one
            // connectivity change shows one alert.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Compares the enum's text, so only NetworkAccess.None alerts; limited states such as
            // Local do not.
            if ($"{e.NetworkAccess}" == "None")
            {
                DisplayAlert("Network Error", "You seem to have lost Internet Connection. Try again later", "OK");
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Unsubscribing stops the static event from alerting on, or holding onto, a hidden
            // page.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }
    }
}
