// Stand-in for Xamarin.Forms' Android WebViewRenderer: shows a Xamarin.Forms WebView's source in an Android web view
// and reports each page's navigation back to the element (Navigating, Navigated).
using System.ComponentModel;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WebView), typeof(WebViewRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// The real renderer also answers the element's eval, go back, go forward and reload
        /// requests, which this stub leaves unanswered.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                var webView = new global::Android.Webkit.WebView(Context);
                webView.SetWebViewClient(new FormsWebViewClient(this));
                SetNativeControl(webView);
            }
            if (e.NewElement != null)
                Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName)
                Load();
        }

        void Load()
        {
            switch (Element.Source)
            {
                case UrlWebViewSource url when url.Url != null:
                    if (SendNavigating(url.Url))
                        Control.LoadUrl(url.Url);
                    break;
                case HtmlWebViewSource html:
                    Control.LoadDataWithBaseURL(html.BaseUrl, html.Html, "text/html", "UTF-8", null);
                    break;
            }
        }

        bool SendNavigating(string url)
        {
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, Element.Source, url);
            ((IWebViewController)Element).SendNavigating(args);
            return !args.Cancel;
        }

        class FormsWebViewClient : global::Android.Webkit.WebViewClient
        {
            readonly WebViewRenderer _renderer;

            public FormsWebViewClient(WebViewRenderer renderer) => _renderer = renderer;

            /// <summary>
            /// This stub always reports Success, whereas the real client reports a failure when the
            /// page load hit an error.
            /// </summary>
            public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
            {
                base.OnPageFinished(view, url);
                var element = _renderer.Element;
                if (element == null)
                    return;
                ((IWebViewController)element).SendNavigated(
                    new WebNavigatedEventArgs(WebNavigationEvent.NewPage, element.Source, url, WebNavigationResult.Success));
            }
        }
    }
}
