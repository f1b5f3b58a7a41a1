using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class DashboardTabbedPage : TabbedPage
    {
    }
}
