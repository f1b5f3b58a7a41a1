using Xamarin.Forms;

namespace GARVIRIO.Controls
{
    /// <summary>
    /// A web view whose Android renderer loads the first page with the signed-in session's
    /// headers (CustomWebViewRenderer).
    /// </summary>
    public class CustomWebView : WebView
    {
    }
}
