using GARVIRIO.Models;
using GARVIRIO.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class DashboardTabbedPage : TabbedPage
    {
    }
}
