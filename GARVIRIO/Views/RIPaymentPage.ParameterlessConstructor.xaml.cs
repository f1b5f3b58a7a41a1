/*
 * Gives the popup page a parameterless constructor that only builds its XAML-defined layout.
 */
using Plugin.InputKit.Shared.Controls;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class RIPaymentPage : PopupPage
    {
        public RIPaymentPage()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
