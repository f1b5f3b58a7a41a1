/*
 * Code-behind for a Xamarin.Forms view whose content comes from compiled XAML.
 */
using System.Linq.Expressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LocationView : ContentView
	{
		public LocationView ()
		{
			// Builds the XAML-declared children; without this call the view stays empty.
			InitializeComponent ();
		}
	}
}
