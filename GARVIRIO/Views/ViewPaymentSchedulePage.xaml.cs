/*
 * Shows one loan's installment schedule in a popup. The constructor stores the loan id and type.
 * Each time the page appears, it subscribes to the app's restart message, which pops the top
 * popup. It then fetches the installments on the main thread, binds their statements to the list
 * and stops the busy indicator. OnDisappearing removes the subscription.
 */
using GARVIRIO.Models;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;


namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewPaymentSchedulePage : PopupPage
    {
        #region Constructor & Init
        List<StatementModel> List { get; set; }
       
        private int LoanId;
        private string LoanType;
      
        public ViewPaymentSchedulePage(int loanId, string loanType)
        {
            InitializeComponent();
            LoanId = loanId;
            LoanType = loanType;
        }
        #endregion
        protected async override void OnAppearing()
        {
            // Subscription is keyed to this page and paired with the Unsubscribe in
            // OnDisappearing.
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async (sender) =>
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            });
          
            Device.BeginInvokeOnMainThread(async () =>
            {
                var Plans = await App.ServiceManager.GetPayPlansInstallmentsAsync(LoanId,LoanType);
                if (Plans != null)
                {
                   

                    try
                    {
                        // Joins each statement's action and method with a space, for example
                        // "Paid" and "Cash" become "Paid Cash". Any exception is swallowed and the
                        // statements are still bound.
                        Plans.statements.ForEach(x => x.action = x.action + " " + x.method);
                    }
                    catch (Exception c) { }
                    MyPaymentSchedule.ItemsSource = Plans.statements;
                }
                // Runs even when Plans is null, so the list stays empty but loading stops.
                Indicator.IsRunning = false;
            });
        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<App>(this,"ApplicationRestart");
        }
    }
}
