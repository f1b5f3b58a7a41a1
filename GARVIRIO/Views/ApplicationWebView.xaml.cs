using GARVIRIO.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationWebView : ContentPage
    {
        string _url;
        /// <summary>
        /// The url argument is the address of a page on the lender's site (the legal step's policies
        /// and disclosures); GARVIRIO_API_URL stands for the lender's host as for every address.
        /// </summary>
        public ApplicationWebView(string url)
        {
            InitializeComponent();
            _url = url;
        }
        protected override void OnAppearing()
        {
            // Spinner is shown on every appearance because the source is reassigned each time, so
            // the page loads again.
            indicator.IsVisible = true;
            indicator.IsRunning = true;
            DocumentView();
            base.OnAppearing();
        }
        public void DocumentView()
        {
            Policy.Source = RestService.Address(_url);
            Policy.IsVisible = true;
        }
        /// <summary>
        /// Navigated fires once the page finishes loading, which is the only place the spinner is
        /// hidden.
        /// </summary>
        private void Policy_Navigated(object sender, WebNavigatedEventArgs e)
        {
            indicator.IsVisible = false;
            indicator.IsRunning = false;
        }
    }
}
