/*
 * Supplies the parameterless constructor for the LegalView content view, which builds its
 * XAML-defined layout.
 */
using System.Resources;
using GARVIRIO.ViewModels;
using Plugin.InputKit.Shared.Controls;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.ProgressBar;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
namespace GARVIRIO.Views
{
    public partial class LegalView : ContentView
    {
        public LegalView()
        {
            // Loads the XAML markup; named elements stay null until this call has run.
            InitializeComponent();
        }
    }
}
