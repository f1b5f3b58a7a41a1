/*
 * Shows a popup for choosing the amount of a scheduled loan payment. The constructor derives a
 * minimum and maximum from the loan's first payable and shows them. Ok_Clicked checks any entered
 * promo code with the service, checks the amount against that range, then opens the contract page
 * and closes the popup. While shown, it closes itself when an application restart message arrives.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePaydayPaymentPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        Models.BasicLoan lModel;
        double minBalance;
        double mainBalance;

        public SchedulePaydayPaymentPage(Models.BasicLoan lm)
        {
            InitializeComponent();
            lModel = lm;
            // Minimum is CabFee plus ProjectedInterest of the first payable; e.g. 30 + 20 gives
            // 50. Payables must hold at least one entry.
            minBalance = lModel.Payables[0].CabFee + lModel.Payables[0].ProjectedInterest;
            // Maximum, e.g. Balance 500 plus ProjectedInterest 20 minus Interest 10 gives 510.
            mainBalance = (lModel.Payables[0].Balance+lModel.Payables[0].ProjectedInterest) - lModel.Payables[0].Interest;
            PaymentMessage.Text = string.Format("The minimum amount of the scheduled payment is ${0}. Would you like to add more to the payment to lower principal? You can enter an amount between ${1} and ${2}", minBalance, minBalance, mainBalance);
            lblAmout.Text = string.Format("Any amount up to ${0} [Min. ${1}]", mainBalance, minBalance);
            // Prefilling the minimum means pressing OK unchanged passes the range check.
            ExtraAmount.Text = string.Format("{0}", minBalance);
        }
        protected override void OnAppearing()
        {
            // Paired with the Unsubscribe in OnDisappearing, so the handler ends with the popup.
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async (sender) =>
            {
                await PopupNavigation.Instance.PopAsync(true);
            });
        }

        private async void OnClose(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync(true);
        }

        private async void Ok_Clicked(object sender, EventArgs e)
        {
            promoError.Text = string.Empty;

            if (!string.IsNullOrEmpty(txtPromo.Text))
            {
                // validate promo code
                string j = await App.ServiceManager.PostPromoCheck(txtPromo.Text);
                // An empty reply or the literal text "null" counts as a rejected code and stops
                // before the amount check.
                if (string.IsNullOrEmpty(j) || j == "null")
                {
                    promoError.Text = "Invalid promo";
                    return;
                }
            }

            double a;
            // Both bounds are inclusive; text that does not parse fails too.
            if (!double.TryParse(ExtraAmount.Text, out a) || a > mainBalance || a < minBalance)
            {
                await DisplayAlert("Invalid!", string.Format("Amount must be between ${0} and ${1}", minBalance, mainBalance), "OK");
                return;
            }

            await Navigation.PushAsync(new SchedulePaymentContractPage(a, lModel));
            await PopupNavigation.Instance.PopAsync(true);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }
    }
}
