// Stand-in for Plugin.LatestVersion (CrossLatestVersion.Current, ILatestVersion): the store's latest version is the
// GARVIRIO_STORE_VERSION environment variable, else the installed version (the app assembly's, as VersionTracking
// gives it); opening the store prints the app's store page.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Plugin.LatestVersion
{
    public interface ILatestVersion
    {
        Task<bool> IsUsingLatestVersion();

        Task<string> GetLatestVersionNumber();

        Task OpenAppInStore();
    }

    public static class CrossLatestVersion
    {
        static readonly Lazy<ILatestVersion> s_current = new Lazy<ILatestVersion>(() => new LatestVersionImplementation());

        public static ILatestVersion Current => s_current.Value;
    }

    public class LatestVersionImplementation : ILatestVersion
    {
        static Assembly AppAssembly =>
            Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();

        public string InstalledVersionNumber => AppAssembly.GetName().Version.ToString(3);

        public Task<string> GetLatestVersionNumber()
        {
            // The plugin looks the latest version up in the app store; here it comes from this
            // variable or is the installed version, so IsUsingLatestVersion is then true.
            var storeVersion = Environment.GetEnvironmentVariable("GARVIRIO_STORE_VERSION");
            return Task.FromResult(string.IsNullOrWhiteSpace(storeVersion) ? InstalledVersionNumber : storeVersion.Trim());
        }

        public async Task<bool> IsUsingLatestVersion()
        {
            var latest = await GetLatestVersionNumber();
            return Version.Parse(latest).CompareTo(Version.Parse(InstalledVersionNumber)) <= 0;
        }

        public async Task OpenAppInStore()
        {
            var latest = await GetLatestVersionNumber();
            // Only prints a line, where the plugin opens the app's page in the store.
            Console.WriteLine("[Store] open " + AppAssembly.GetName().Name + ": latest version " + latest
                + ", installed " + InstalledVersionNumber);
        }
    }
}
