/*
 * Xamarin.Forms content view whose layout comes from build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherLocationView : ContentView
    {
        public OtherLocationView()
        {
            // Builds the XAML-declared content; named elements stay null until then.
            InitializeComponent();
        }
    }
}
