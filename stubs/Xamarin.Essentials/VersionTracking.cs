// Stand-in for Xamarin.Essentials.VersionTracking: the installed version is the app assembly's version.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        /// <summary>The app's assembly (the running Xamarin.Forms application's, else the entry assembly).</summary>
        internal static Assembly AppAssembly =>
            Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();

        /// <summary>On a device this records the version in the version history; nothing here reads that history.</summary>
        public static void Track()
        {
        }

        /// <summary>The version name, e.g. 1.2.0 for assembly version 1.2.0.7.</summary>
        public static string CurrentVersion => AppAssembly.GetName().Version.ToString(3);

        /// <summary>The build number (the version code), e.g. 7 for assembly version 1.2.0.7.</summary>
        public static string CurrentBuild => AppAssembly.GetName().Version.Revision.ToString();
    }
}
