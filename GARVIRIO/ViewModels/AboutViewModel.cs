/*
 * Sets the page title to "Home" and exposes a command that opens the about-us web page in the
 * system browser through Xamarin.Essentials' Launcher.
 */
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "Home";
            OpenWebCommand = new Command(() => Launcher.OpenAsync(new Uri("https://www.lender.example/pages/AboutUs.aspx")));
        }

        public ICommand OpenWebCommand { get; }
    }
}
