/*
 * Renders a contract passed in as an HTML string in a web view, reassigning it on each appearance
 * and hiding the spinner right after the source is set, without waiting for loading to finish.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractPageWebView : ContentPage
    {
        string _contract;
        public ContractPageWebView(string contract)
        {
            InitializeComponent();
            _contract = contract;
        }
        protected override void OnAppearing()
        {
            activity3.IsVisible = true;
            activity3.IsRunning = true;
            DocumentView();
            
            base.OnAppearing();
        }

        public void DocumentView()
        {
            // The contract text itself is the page, so no address is built.
            documentweb.Source = new HtmlWebViewSource() { Html = _contract };
            activity3.IsVisible = false;
            activity3.IsRunning = false;
            documentweb.IsVisible = true;
        }
    }
}
