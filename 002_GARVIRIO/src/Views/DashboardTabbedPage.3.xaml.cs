using GARVIRIO.Interface;
using GARVIRIO.Models;
using GARVIRIO.Models.DormantCustomerUpdateRequest;
using GARVIRIO.Models.Enquiry;
using GARVIRIO.Models.Enquiry.EnquiryValueList;
using GARVIRIO.Models.Enums;
using GARVIRIO.Models.ErrorHandling;
using GARVIRIO.Services;
using GARVIRIO.Views.Enquiries;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardTabbedPage : TabbedPage
    {
    }
}
