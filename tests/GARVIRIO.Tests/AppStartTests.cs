/*
 * Checks that starting MainActivity with a saved username opens a Login page as the current page
 * of the main NavigationPage, shown by the headless platform, with its view model holding that
 * username. The test points the settings at a new temporary file, saves the user, starts the
 * activity, then pumps the main loop until the page appears and the loop goes quiet.
 */
using System;
using System.IO;
using Android.App;
using GARVIRIO.Droid;
using GARVIRIO.ViewModels;
using GARVIRIO.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

// The app runs on one headless main loop per process: tests that start it must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GARVIRIO.Tests
{
    public class AppStartTests
    {
        [Fact]
        public void MainActivityStartsTheAppOnTheLoginPageWithTheSavedUserFilledIn()
        {
            Environment.SetEnvironmentVariable("GARVIRIO_SETTINGS_FILE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".settings"));
            GARVIRIO.Helpers.Settings.Username = "ann@example.com";

            Activity.Start(typeof(MainActivity));
            var login = Assert.IsType<Login>(((NavigationPage)Application.Current.MainPage).CurrentPage);
            bool appeared = false;
            login.Appearing += (s, e) => appeared = true;

            Assert.True(MainLoop.RunUntil(() => appeared, TimeSpan.FromSeconds(10)));
            // Draining until idle lets work posted after Appearing run before the current page and
            // the bound username are checked.
            MainLoop.RunUntilIdle();
            Assert.Same(login, HeadlessPlatform.CurrentPage);
            Assert.Equal("ann@example.com", ((LoginViewModel)login.BindingContext).Username);
        }
    }
}
