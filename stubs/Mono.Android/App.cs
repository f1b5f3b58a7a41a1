// Stand-in for Android.App (Mono.Android): Activity, its [Activity] attribute and the OS step that starts the launcher activity.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>What the OS does to start an activity: creates it and calls OnCreate on the calling (main) thread.</summary>
        public static Activity Start(Type activityType, Bundle savedInstanceState = null)
        {
            // A device always has a locale; this one is a US phone unless the host names one.
            if (CultureInfo.CurrentCulture.Name == "")
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture =
                    CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.OnCreate(savedInstanceState);
            return activity;
        }

        /// <summary>Starts the activity that the assembly marks [Activity(MainLauncher = true)], as the launcher icon does.</summary>
        public static Activity StartMainLauncher(Assembly assembly, Bundle savedInstanceState = null)
        {
            var type = assembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (type == null)
                throw new InvalidOperationException("No activity with MainLauncher = true in " + assembly.GetName().Name);
            return Start(type, savedInstanceState);
        }
    }
}
