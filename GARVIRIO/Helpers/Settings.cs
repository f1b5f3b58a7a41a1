/*
 * Each property reads or writes one named value in the settings store that CrossSettings.Current
 * provides, so these values survive a restart, unlike the session values in Utils. The key is the
 * property's own name through nameof, and a key never written gives the default passed to
 * GetValueOrDefault.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;

namespace GARVIRIO.Helpers
{
    /// <summary>
    /// Values kept across runs, stored through Plugin.Settings.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Looked up on every access rather than cached, so each read and write goes to the current
        /// plugin instance.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        public static string Username
        {
            // Renaming a property changes its key, and a value saved under the old name is no
            // longer read.
            get => AppSettings.GetValueOrDefault(nameof(Username), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Username), value);
        }

        public static string Password
        {
            get => AppSettings.GetValueOrDefault(nameof(Password), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Password), value);
        }

        public static string Key
        {
            get => AppSettings.GetValueOrDefault(nameof(Key), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Key), value);
        }

        public static string NotificationsToken
        {
            get => AppSettings.GetValueOrDefault(nameof(NotificationsToken), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(NotificationsToken), value);
        }

        public static string CustomerNotification
        {
            get => AppSettings.GetValueOrDefault(nameof(CustomerNotification), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(CustomerNotification), value);
        }

        public static DateTime LastLoginTime
        {
            // DateTime.MinValue stands for no log-in recorded yet.
            get => AppSettings.GetValueOrDefault(nameof(LastLoginTime), DateTime.MinValue);
            set => AppSettings.AddOrUpdateValue(nameof(LastLoginTime), value);
        }

        public static bool IsRewardsEnabled
        {
            // Stays false until something stores true.
            get => AppSettings.GetValueOrDefault(nameof(IsRewardsEnabled), false);
            set => AppSettings.AddOrUpdateValue(nameof(IsRewardsEnabled), value);
        }
    }
}
