/*
 * Defines a set of navigation modes and two delegate types for handlers of navigating and
 * navigated events.
 */
using GARVIRIO.Services;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace GARVIRIO.Controls
{
    public enum CookieNavigationMode
    {
        Back,
        Forward,
        New,
        Refresh,
        Reset
    }

    public delegate void WebViewNavigatingHandler(object sender, CookieNavigationEventArgs args);
    public delegate void WebViewNavigatedHandler(object sender, CookieNavigatedEventArgs args);
}
