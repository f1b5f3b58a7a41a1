// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a Forms application.
using Android.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        /// <summary>Sets Application.Current; the app's start (OnStart) and its MainPage showing follow on the main loop.</summary>
        protected void LoadApplication(Application application) => HeadlessPlatform.Load(application);
    }
}
