// Stand-in for Syncfusion.Licensing.SyncfusionLicenseProvider: no key is ever accepted, so the app stays unlicensed
// and one line says so.
using System;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        static bool s_noticeShown;

        public static void RegisterLicense(string licenseKey)
        {
            if (s_noticeShown)
                return;
            s_noticeShown = true;
            Console.WriteLine("Syncfusion: no valid license key registered; this application is running unlicensed.");
        }
    }
}
