using System;
using Android.App;
using GARVIRIO.Droid;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    /// <summary>
    /// Does Android's part and no more: starts the activity the app names as its launcher (creating
    /// MainActivity and calling OnCreate on this thread, the main thread) and runs the main loop
    /// until Ctrl+C. The headless platform prints each page that appears and each alert; the console
    /// is the device's screen and keyboard (ConsoleScreen).
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                MainLoop.Quit();
            };

            Activity.StartMainLauncher(typeof(MainActivity).Assembly);
            ConsoleScreen.Start();
            MainLoop.Run();
        }
    }
}
