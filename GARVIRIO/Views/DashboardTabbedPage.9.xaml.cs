namespace GARVIRIO.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class DashboardTabbedPage : TabbedPage
    {
    }
}
