using Xamarin.Forms;

namespace GARVIRIO.Views
{
    /// <summary>
    /// The dashboard's loans tab; its cards and lists are declared in DashboardTabbedPage.xaml.
    /// </summary>
    public class CustomerLoans : ContentPage
    {
    }
}
