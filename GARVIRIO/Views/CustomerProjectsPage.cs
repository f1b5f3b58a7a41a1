using Xamarin.Forms;

namespace GARVIRIO.Views
{
    /// <summary>
    /// The dashboard's projects tab.
    /// </summary>
    public class CustomerProjectsPage : ContentPage
    {
    }
}
