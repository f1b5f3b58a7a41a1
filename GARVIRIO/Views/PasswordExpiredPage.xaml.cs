/*
 * A Xamarin.Forms page with build-time-compiled XAML whose button click runs the view model's
 * change-password command.
 */
using System;
using GARVIRIO.ViewModels.CustomerPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordExpiredPage : ContentPage
    {
        
        public PasswordExpiredPage()
        {
            // Loads the XAML markup and its named elements, so it must run before any handler uses
            // them.
            InitializeComponent();
        }

        private void changePassword_Clicked(object sender, EventArgs e)
        {
            // Runs the command with a null parameter and without checking CanExecute first.
            viewModel.ChangePasswordCommand.Execute(null);
        }
        
    }
}
