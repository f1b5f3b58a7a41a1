/*
 * Starts the Android app: the activity initialises Xamarin.Forms and then loads the shared App,
 * and Init must run before LoadApplication.
 */
using Android.App;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace GARVIRIO.Droid
{
    [Activity(Label = "GARVIRIO", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }
    }
}
