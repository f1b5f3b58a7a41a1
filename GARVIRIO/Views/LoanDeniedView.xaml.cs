/*
 * Shows when a denied applicant may reapply: thirty days after the application's completion date,
 * shown as a date plus remaining days. It loads on construction and again on each
 * "LoadDeniedSteps" message from RegistrationWizardViewModel.
 */
using GARVIRIO.Helpers;
using GARVIRIO.ViewModels;
using Plugin.Settings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoanDeniedView : ContentView
    {
        public LoanDeniedView()
        {
            InitializeComponent();
            LoadContentDateInfo();
            
            // The step argument is ignored; each message just reloads.
            MessagingCenter.Subscribe<RegistrationWizardViewModel, string>(this, "LoadDeniedSteps", (obj, step) =>
            {
                LoadContentDateInfo();
                
            });
        }
        private async void LoadContentDateInfo() 
        {
            // Any exception, including one from reading AppCompletedOn.Value, leaves both labels
            // unchanged.
            try
            {
                if (!String.IsNullOrEmpty(Utils.AccessToken))
                {
                    
                    var userInfo = await App.ServiceManager.ApplyGetAsync();
                    if (userInfo != null)
                    {
                      
                        var newStartDate = userInfo.AppCompletedOn.Value.AddDays(30);
                        // Days truncates, so 2.9 days left shows 2; past dates give negatives.
                        int days = (newStartDate - DateTime.Now).Days;
                        newDate.Text = newStartDate.ToString("MM/dd/yyyy");
                        Days.Text = days.ToString();
                      
                    }
                }
            }
            catch (Exception) 
            {
              
            }


        }
    }
}
