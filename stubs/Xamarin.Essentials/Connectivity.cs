// Stand-in for Xamarin.Essentials.Connectivity: the device is on the internet through WiFi until a change is simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public enum ConnectionProfile
    {
        Unknown = 0,
        Bluetooth = 1,
        Cellular = 2,
        Ethernet = 3,
        WiFi = 4
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }

        public override string ToString() =>
            $"{nameof(NetworkAccess)}: {NetworkAccess}, {nameof(ConnectionProfiles)}: [{string.Join(", ", ConnectionProfiles)}]";
    }

    public static class Connectivity
    {
        /// <summary>
        /// The network starts as Internet over WiFi and changes only through SimulateChange, where
        /// Xamarin.Essentials reads the real device's network.
        /// </summary>
        static NetworkAccess s_access = NetworkAccess.Internet;
        static ConnectionProfile[] s_profiles = { ConnectionProfile.WiFi };

        public static NetworkAccess NetworkAccess => s_access;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles => s_profiles;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>The device's network changes (for hosts and tests): raises ConnectivityChanged when something changed.</summary>
        public static void SimulateChange(NetworkAccess access, params ConnectionProfile[] profiles)
        {
            if (access == s_access && profiles.SequenceEqual(s_profiles))
                return;
            s_access = access;
            s_profiles = profiles;
            Console.WriteLine("[Connectivity] " + access + " (" + string.Join(", ", profiles) + ")");
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access, profiles));
        }
    }
}
