// Stand-in for Rg.Plugins.Popup.Services.PopupNavigation (Rg.Plugins.Popup): the stack of popups shown over
// the application's main page. A pushed popup appears and navigates through the main page; popping removes
// the top popup, which disappears; popping an empty stack does nothing. PopupStack lists the popups shown.
namespace Rg.Plugins.Popup.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Rg.Plugins.Popup.Pages;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public class PopupNavigation
    {
        private readonly List<PopupPage> popupStack = new List<PopupPage>();

        private PopupNavigation()
        {
        }

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => popupStack;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            var mainPage = Application.Current?.MainPage;
            page.Parent = Application.Current;
            if (mainPage != null && page.Navigation is NavigationProxy proxy)
            {
                proxy.Inner = mainPage.Navigation;
            }

            popupStack.Add(page);
            ((IPageController)page).SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (popupStack.Count == 0)
            {
                return Task.CompletedTask;
            }

            var page = popupStack[popupStack.Count - 1];
            popupStack.RemoveAt(popupStack.Count - 1);
            ((IPageController)page).SendDisappearing();
            return Task.CompletedTask;
        }
    }
}
