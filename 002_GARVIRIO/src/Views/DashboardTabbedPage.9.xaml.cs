namespace GARVIRIO.Views
{
    using Rg.Plugins.Popup.Events;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\CustomerPages\\DashboardTabbedPage.xaml")]
    public partial class DashboardTabbedPage : TabbedPage
    {
    }
}
