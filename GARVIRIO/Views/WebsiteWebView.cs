using Xamarin.Forms;

namespace GARVIRIO.Views
{
    /// <summary>
    /// Shows one page of the lender's web site (e.g. the privacy policy) inside the app.
    /// </summary>
    public class WebsiteWebView : ContentPage
    {
        readonly WebView webView;
        readonly ActivityIndicator indicator;

        public WebsiteWebView(string url)
        {
            Style = (Style)Application.Current.Resources["ContentPageStyle"];
            webView = new WebView { Source = url };
            indicator = new ActivityIndicator { IsRunning = true, Style = (Style)Application.Current.Resources["IndicatorStyle"] };
            webView.Navigated += (s, e) => indicator.IsRunning = indicator.IsVisible = false;
            Content = new Grid { Children = { webView, indicator } };
        }
    }
}
