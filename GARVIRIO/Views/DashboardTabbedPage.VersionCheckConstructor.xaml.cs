/*
 * Asks a repository service for the latest customer app version and, when it differs from the
 * installed one, shows a popup offering an update that opens a configured web address. Because
 * CheckAppVersion is async void, any failure is caught and only written to debug output.
 */
using Newtonsoft.Json;
using GARVIRIO.Controls;
using GARVIRIO.Helpers;
using GARVIRIO.Models.Customer;
using System;
using System.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardTabbedPage : TabbedPage
    {
        public DashboardTabbedPage()
        {
            InitializeComponent();
        }
        private async void CheckAppVersion()
        {
            try
            {
                string currentVersion = VersionTracking.CurrentVersion;
                var getResult = await RepositoryServices.CheckAppVersion(Common.UserType.CUS, currentVersion);
                if (!String.IsNullOrEmpty(getResult))
                {
                    var latestVersion = JsonConvert.DeserializeObject<AppVersion>(getResult);
                    // Any mismatch prompts, not just a higher number: installed "1.2.0" against
                    // "1.1.9" still counts. A null result or null version means no prompt.
                    var hasNewVersion = latestVersion != null && latestVersion.version != null && currentVersion != latestVersion.version;

                    if (hasNewVersion)
                    {                    
                        // UpgradeApp is handed to the popup as its callback.
                        PopupHelper.Instance.ShowMessageWithTwoButonWithoutTitle("Tersedia Versi Aplikasi Terbaru ", "Update sekarang juga ?", "Ya", "Nanti", UpgradeApp);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        public void UpgradeApp()
        {
            // Opens the configured base address through the device's URI handler.
            Device.OpenUri(new System.Uri(StaticVariable.MOBILE_GARVIRIO_BASE_URI));
        }


    }
}
