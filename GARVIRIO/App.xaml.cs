/*
 * Sets up the Xamarin.Forms application. It registers the Syncfusion license, starts version
 * tracking, builds a shared ServiceManager over a RestService and opens a Login page inside a
 * navigation page. On start it subscribes to the "general" Firebase push topic and saves refreshed
 * tokens in settings. OnSleep records when the app went to the background, and OnResume compares
 * against that time to broadcast "ApplicationRestart". ShowToast shows an alert on the current
 * main page from the UI thread.
 */
using System;
using System.Net.Http;
using GARVIRIO.Views;
using GARVIRIO.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Essentials;
using Plugin.FirebasePushNotification;
using Nager.Date;
using Syncfusion.Licensing;

namespace GARVIRIO
{
    public partial class App : Application
    {
        public static string fname;
        /// <summary>
        /// Assigned once in the constructor and read elsewhere as App.ServiceManager; only App can
        /// replace it.
        /// </summary>
        public static ServiceManager ServiceManager { get; private set; }

        /// <summary>
        /// Written by OnSleep and read by OnResume to measure how long the app stayed in the
        /// background.
        /// </summary>
        public static DateTime _sessionStart;
        public App()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            Device.SetFlags(new[] { "AppTheme_Experimental" });
            InitializeComponent();
            VersionTracking.Track();
            // Created before SetMainPage, so it already exists when the Login page is constructed.
            ServiceManager = new ServiceManager(new RestService());
            SetMainPage();
        }

        private void SetMainPage()
        {
            // Wrapping Login in a NavigationPage lets later pages be pushed onto its stack.
            MainPage = new NavigationPage(new Login())
            {
                // Set nav bar text color based on platform
                BarTextColor = Device.RuntimePlatform == "Android" ? Color.Black : Color.Default
            };
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            CrossFirebasePushNotification.Current.Subscribe("general");
            // Each refresh overwrites the stored token, so settings keep only the latest one.
            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
                Helpers.Settings.NotificationsToken = p.Token;
            };
            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                try
                {
                    // The key is checked before indexing, because a dictionary indexer throws on a
                    // missing key.
                    if (p.Data.ContainsKey("body"))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            var body = $"{p.Data["body"]}";
                        });
                    }
                }
                catch (Exception ex)
                {
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                foreach (var data in p.Data)
                {
                }

                // Only the first matching branch runs: a non-empty Identifier wins over a "color"
                // key, which wins over "aps.alert.title".
                if (!string.IsNullOrEmpty(p.Identifier))
                {
                    
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        var id = p.Identifier;
                    });
                }
                else if (p.Data.ContainsKey("color"))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                    });
                }
                else if (p.Data.ContainsKey("aps.alert.title"))
                {
                    if (p.Data.ContainsKey("aps.alert.title"))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            var title = $"{p.Data["aps.alert.title"]}";
                        });
                    }
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
            {
                if (!string.IsNullOrEmpty(p.Identifier))
                {
                    foreach (var data in p.Data)
                    {
                    }
                }
            };

            CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {
            };
        }

        protected override void OnSleep()
        {
            _sessionStart = DateTime.Now;
            // Returning true keeps the timer repeating every 60 seconds.
            Device.StartTimer(TimeSpan.FromSeconds(60), () =>
            {
                return true;
            });
        }

        protected override void OnResume()
        {
            // Sleeping at 10:00:00 and resuming at 10:02:30 is past 10:02:00, so the message is
            // sent; resuming at 10:01:00 sends nothing.
            if (DateTime.Now > _sessionStart.AddMinutes(2))
            {
                // Subscribers must register for "ApplicationRestart" with App as the sender type
                // to receive this.
                MessagingCenter.Send((App)Current, "ApplicationRestart");
            }
        }

        /// <summary>
        /// Shows a short confirmation over the current page.
        /// </summary>
        public static void ShowToast(string message)
        {
            // The call is marshalled to the main thread, so callers on background threads can use
            // it; it shows an empty title and a single OK button.
            Device.BeginInvokeOnMainThread(async () => await Current.MainPage.DisplayAlert(string.Empty, message, "OK"));
        }

        public static void NewEventHandler(object sender, WebNavigatedEventArgs e)
        {
            e.Url.ToString();
        }
    }
}
