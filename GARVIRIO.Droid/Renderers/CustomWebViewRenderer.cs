/*
 * Renders the shared CustomWebView on Android with a native WebView. It picks request headers from
 * whichever credential is present and resizes the element to fit the page's content height.
 * OnElementChanged creates the native view if none exists, installs a CustomWebViewClient, applies
 * zoom and scrollbar settings, records the requested URL and starts the load. After a page
 * finishes, the nested client waits for a non-zero content height and copies it to the element's
 * HeightRequest, so the Forms layout grows to fit the page.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using GARVIRIO.Controls;
using GARVIRIO.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomWebView), typeof(GARVIRIO.Droid.Renderers.CustomWebViewRenderer))]
namespace GARVIRIO.Droid.Renderers
{
    class CookieNavigationEventArgs
    {
        public string Url { get; set; }
    }
    public class CustomWebViewRenderer : ViewRenderer<CustomWebView, Android.Webkit.WebView>
    {
        /// <summary>
        /// Keeps the context because OnElementChanged uses it to build the native WebView when no
        /// Control exists yet.
        /// </summary>
        public CustomWebViewRenderer(Context context) : base(context)
        {
            _localContext = context;
        }

        private IWebViewController ElementController => Element;
        private Context _localContext;
        /// <summary>
        /// This field is static, so every renderer instance shares it and it holds the URL of the
        /// latest load in any of them. It becomes null when the source is not a URL source.
        /// </summary>
        public static string LastRequestedUrl;
        /// <summary>
        /// Each SetWebViewClient call replaces the earlier client. When a key or token exists, the
        /// header-carrying client set last is the one in use; otherwise the client from the earlier
        /// steps stays.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<CustomWebView> e)
        {
            base.OnElementChanged(e);

            var webView = Control;

            if (Control != null)
            {
                Control.SetWebViewClient(new CustomWebViewClient(this));
            }

            if (Control == null)
            {
                webView = new Android.Webkit.WebView(_localContext);
                SetNativeControl(webView);
            }
            if (e.OldElement == null)
            {
                Control.SetWebViewClient(new CustomWebViewClient(WebViewElement));
            }

            if (e.NewElement != null)
            {
                var customToken = "";
                // The customer key takes priority. The bearer token is used only when the key is
                // null or empty, and a plain load without extra headers happens when both are.
                if (Settings.Key != null && Settings.Key.Length > 0)
                {
                    customToken = Settings.Key;
                    // These headers are passed with this LoadUrl call. For example, a key of abc
                    // is sent as X-Customer-Key: abc.
                    var requestHeaders = new Dictionary<string, string> { { "X-Customer-Key", customToken } };

                    webView.Settings.JavaScriptEnabled = true;
                    webView.Settings.BuiltInZoomControls = true;
                    webView.Settings.SetSupportZoom(true);
                    webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
                    webView.ScrollbarFadingEnabled = false;
                    webView.SetWebViewClient(new CustomWebViewClient(requestHeaders));

                    // Only a UrlWebViewSource is loaded here. Any other source type leaves source
                    // null, so nothing loads and LastRequestedUrl is cleared.
                    var source = (Element as Xamarin.Forms.WebView)?.Source as UrlWebViewSource;
                    LastRequestedUrl = source?.Url;
                    if (source != null)
                        webView.LoadUrl(url: source.Url, additionalHttpHeaders: requestHeaders);
                }
                else if (Utils.AccessToken != null && Utils.AccessToken.Length > 0)
                {
                    customToken = Utils.AccessToken;
                    // The token is prefixed with "Bearer " and a space, so a token t1 is sent as
                    // Authorization: Bearer t1.
                    var requestHeaders = new Dictionary<string, string> { { "Authorization", "Bearer " + customToken } };

                    webView.Settings.JavaScriptEnabled = true;
                    webView.Settings.BuiltInZoomControls = true;
                    webView.Settings.SetSupportZoom(true);
                    webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
                    webView.ScrollbarFadingEnabled = false;
                    webView.SetWebViewClient(new CustomWebViewClient(requestHeaders));

                    var source = (Element as Xamarin.Forms.WebView)?.Source as UrlWebViewSource;
                    LastRequestedUrl = source?.Url;
                    if (source != null)
                        webView.LoadUrl(url: source.Url, additionalHttpHeaders: requestHeaders);
                }
                else
                {
                    webView.Settings.JavaScriptEnabled = true;
                    webView.Settings.BuiltInZoomControls = true;
                    webView.Settings.SetSupportZoom(true);
                    webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
                    webView.ScrollbarFadingEnabled = false;

                    var source = (Element as Xamarin.Forms.WebView)?.Source as UrlWebViewSource;
                    LastRequestedUrl = source?.Url;
                    if (source != null)
                        webView.LoadUrl(source.Url);
                }
                
            }
        }

        public CustomWebView WebViewElement => Element;

        private class CustomWebViewClient : WebViewClient
        {
            private CustomWebViewRenderer _renderer;
            public Dictionary<string, string> headers { get; set; }
            private readonly CustomWebView _webView = new CustomWebView();
            public CustomWebViewClient(CustomWebViewRenderer renderer)
            {
                _renderer = renderer ?? throw new System.ArgumentNullException("renderer");
            }

            public CustomWebViewClient(Dictionary<string, string> requestHeaders)
            {
                headers = requestHeaders;
            }
            public CustomWebViewClient(CustomWebView webView)
            {
                _webView = webView;
            }
            public override void OnPageStarted(Android.Webkit.WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
            }

            /// <summary>
            /// Because this method is async void, Android's callback returns at the first await
            /// while the polling continues later.
            /// </summary>
            public async override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);

                // The height is applied only when a renderer of this type directly hosts the
                // native view; under any other parent the page loads without resizing.
                if (view.Parent is CustomWebViewRenderer renderer)
                {
                    int retries = 10;
                    // Polls every 100 ms, up to ten times (about one second), because
                    // ContentHeight can still be 0 just after the page finishes. If it stays 0,
                    // HeightRequest is set to 0.
                    while (view.ContentHeight == 0 && retries-- > 0)
                    {
                        await Task.Delay(100);
                    }

                    // HeightRequest goes to the element currently attached to the renderer that
                    // owns this view.
                    if (renderer.Element != null)
                        renderer.Element.HeightRequest = view.ContentHeight;
                }

                base.OnPageFinished(view, url);
            }
            public override void OnReceivedError(Android.Webkit.WebView view, IWebResourceRequest request, WebResourceError error)
            {
                base.OnReceivedError(view, request, error);
            }
        }
    }
}
