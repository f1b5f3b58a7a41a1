/*
 * Reusable Xamarin.Forms view whose constructor loads its layout from XAML markup.
 */
using Xamarin.Forms;

namespace GARVIRIO.Views
{
    public partial class IncomeTypeSelectionView : ContentView
    {
        public IncomeTypeSelectionView()
        {
            InitializeComponent();
        }
    }
}
