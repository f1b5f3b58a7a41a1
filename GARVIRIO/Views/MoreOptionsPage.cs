using Xamarin.Forms;

namespace GARVIRIO.Views
{
    /// <summary>
    /// The dashboard's more tab; its buttons are declared in DashboardTabbedPage.xaml.
    /// </summary>
    public class MoreOptionsPage : ContentPage
    {
    }
}
