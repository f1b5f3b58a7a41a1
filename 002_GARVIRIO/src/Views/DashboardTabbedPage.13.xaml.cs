using GARVIRIO.Extensions;
using GARVIRIO.Models;
using GARVIRIO.Services;
using GARVIRIO.ViewModels;
using GARVIRIO.Views.CustomerPages;
using Plugin.LatestVersion;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfRotator.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GARVIRIO.Helpers;
using GARVIRIO.CloudServices;
using Xamarin.CommunityToolkit.Extensions;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardTabbedPage : TabbedPage
    {
    }
}
