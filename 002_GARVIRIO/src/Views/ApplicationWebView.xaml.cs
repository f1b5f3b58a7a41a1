using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplicationWebView : ContentPage
    {
        string _contract;
        /// <summary>
        /// The url argument holds raw HTML, not an address; it is shown as the page body through
        /// HtmlWebViewSource.
        /// </summary>
        public ApplicationWebView(string url)
        {
            InitializeComponent();
            _contract = url;
        }
        protected override void OnAppearing()
        {
            // Spinner is shown on every appearance because the HTML source is reassigned each
            // time, so the page loads again.
            indicator.IsVisible = true;
            indicator.IsRunning = true;
            DocumentView();
            base.OnAppearing();
        }
        public void DocumentView()
        {
            Policy.Source = new HtmlWebViewSource() { Html = _contract };
            Policy.IsVisible = true;
        }
        /// <summary>
        /// Navigated fires once the HTML finishes loading, which is the only place the spinner is
        /// hidden.
        /// </summary>
        private void Policy_Navigated(object sender, WebNavigatedEventArgs e)
        {
            indicator.IsVisible = false;
            indicator.IsRunning = false;
        }
    }
}
