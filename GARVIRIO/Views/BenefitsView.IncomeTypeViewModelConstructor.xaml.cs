/*
 * Builds the benefits view from its XAML layout and binds it to a new income-type selection view
 * model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GARVIRIO.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ProgressBar;

namespace GARVIRIO.Views
{
    public partial class BenefitsView : ContentView
    {
        public BenefitsView()
        {
            InitializeComponent();
            // Each BenefitsView gets its own view model instance, so selection state is not shared
            // between views.
            this.BindingContext = new IncomeTypeSelectionViewModel();

            
        }
    }
}
