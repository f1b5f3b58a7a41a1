// Stand-in for Android.Webkit (Mono.Android): WebView, WebSettings, WebViewClient, IWebResourceRequest, WebResourceError.
// Headless: the web view prints (and records) each page it is asked to load with its headers, then tells its client
// the page started and finished, on the thread's synchronization context (the main loop) when there is one.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Graphics;

namespace Android.Webkit
{
    public class WebSettings
    {
        bool _supportZoom = true;

        public bool JavaScriptEnabled { get; set; }

        public bool BuiltInZoomControls { get; set; }

        public void SetSupportZoom(bool support) => _supportZoom = support;

        public bool SupportZoom() => _supportZoom;
    }

    public interface IWebResourceRequest
    {
        global::System.Uri Url { get; }
        string Method { get; }
        IDictionary<string, string> RequestHeaders { get; }
        bool IsForMainFrame { get; }
    }

    public class WebResourceError
    {
        public WebResourceError(int errorCode, string description)
        {
            ErrorCode = errorCode;
            Description = description;
        }

        public int ErrorCode { get; }

        public string Description { get; }
    }

    public class WebViewClient
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
        }
    }

    public class WebView : Android.Views.View
    {
        WebViewClient _client = new WebViewClient();

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>Height of the laid-out page content; a headless web view lays out nothing, so it stays 0.</summary>
        public int ContentHeight { get; protected set; }

        public void SetWebViewClient(WebViewClient client) => _client = client ?? new WebViewClient();

        /// <summary>Each page any web view was asked to load, with its headers, in order.</summary>
        public static List<(string Url, IDictionary<string, string> Headers)> Loads { get; } = new List<(string, IDictionary<string, string>)>();

        public void LoadUrl(string url) => LoadUrl(url, new Dictionary<string, string>());

        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            Loads.Add((url, additionalHttpHeaders ?? new Dictionary<string, string>()));
            Console.WriteLine("[WebView] GET " + url);
            foreach (var header in additionalHttpHeaders ?? new Dictionary<string, string>())
                Console.WriteLine("[WebView]   " + header.Key + ": " + header.Value);
            Show(url);
        }

        /// <summary>Shows the given HTML as a page at the base address (about:blank when there is none).</summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            var url = string.IsNullOrEmpty(baseUrl) ? "about:blank" : baseUrl;
            Console.WriteLine("[WebView] " + (mimeType ?? "text/html") + " page at " + url + ", " + (data?.Length ?? 0) + " characters");
            Show(url);
        }

        void Show(string url)
        {
            var client = _client;
            void Load()
            {
                client.OnPageStarted(this, url, null);
                client.OnPageFinished(this, url);
            }

            var context = SynchronizationContext.Current;
            if (context != null)
                context.Post(_ => Load(), null);
            else
                Load();
        }
    }
}
