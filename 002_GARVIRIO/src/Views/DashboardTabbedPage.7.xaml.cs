using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardTabbedPage : TabbedPage
    {
        public DashboardTabbedPage()
        {
            // Builds the tabs from markup; Children stays empty until this runs.
            InitializeComponent();
        }
    }
}
