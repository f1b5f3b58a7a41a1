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

namespace GARVIRIO.Views
{
    public partial class DashboardTabbedPage : TabbedPage
    {
    }
}
