// Stand-in for Rg.Plugins.Popup.Extensions.NavigationExtensions (Rg.Plugins.Popup): pushes and pops popups
// from any page's navigation through PopupNavigation.Instance.
namespace Rg.Plugins.Popup.Extensions
{
    using System.Threading.Tasks;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;

    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }

        public static Task PopPopupAsync(this INavigation sender, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync(animate);
        }
    }
}
