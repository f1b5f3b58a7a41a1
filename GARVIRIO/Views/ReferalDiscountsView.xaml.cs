/*
 * Shows and submits the discount and referral codes for one signup-wizard step. Fields are filled
 * from the shared Utils.UserModel whenever the wizard's view model sends "LoadReferalDataSteps".
 * Next checks each non-empty code with the service, referral first, and stops at the first one
 * rejected. It then posts the application, refreshes Utils.UserModel and sends "SignupSteps" with
 * the Legal step, while Back sends step 11.
 */
using GARVIRIO.Enums;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReferalDiscountsView : ContentView
    {
        public ReferalDiscountsView()
        {
            InitializeComponent();
            // The string payload is ignored; every message just re-reads the fields from
            // Utils.UserModel.
            MessagingCenter.Subscribe<GARVIRIO.ViewModels.RegistrationWizardViewModel, string>(this, "LoadReferalDataSteps", (obj, load) =>
            {
                LoadAndBindReferalData();
            });
        }

        void LoadAndBindReferalData()
        {
            try
            {
                // Any exception while reading the shared model is swallowed, so the fields may be
                // left partly filled.
                txtPromo.Text= Utils.UserModel.DiscountCode;
                txtReferal.Text= Utils.UserModel.ReferralDiscountCode;
            }
            catch (Exception ex)
            {

            }
        }
        private void txtReferal_Unfocused(object sender, FocusEventArgs e)
        {
            // If the promo field is still empty when the referral field loses focus, focus moves
            // on to the promo field.
            if (string.IsNullOrEmpty(txtPromo.Text))
            {
                txtPromo.Focus();
            }
        }
        async void btnNext_Clicked(System.Object sender, System.EventArgs e)
        {
            // The running indicator also guards against a second tap while the awaits below are
            // still pending.
            if (busyIndocator.IsRunning)
            {
                return;
            }
            busyIndocator.IsRunning = true;
            try
            {
                // Both error states are cleared first so that an earlier rejection does not stay
                // shown.
                referalContainer.HasError = false;
                promoContainer.HasError = false;

                if (!string.IsNullOrEmpty(txtReferal.Text))
                {

                    // Only the exact reply "true" passes; anything else marks this field red and
                    // returns before the promo code is checked or anything is posted.
                    var referalResponse = await App.ServiceManager.PostReferralCode(txtReferal.Text);
                    if (referalResponse == "true")
                    {
                        referalContainer.HasError = false;
                    }
                    else
                    {
                        referalContainer.HasError = true;
                        referalContainer.ErrorColor = Color.Red;
                        busyIndocator.IsRunning = false;
                        return;
                    }
                }
                //validation for PromoCode
                if (!string.IsNullOrEmpty(txtPromo.Text))
                {

                    var promoResponse = await App.ServiceManager.PostPromoCode(txtPromo.Text);
                    if (promoResponse == "true")
                    {
                        promoContainer.HasError = false;
                    }
                    else
                    {
                        promoContainer.HasError = true;
                        promoContainer.ErrorColor = Color.Red;
                        busyIndocator.IsRunning = false;
                        return;
                    }
                }

                // Step is raised to 7 when it is 7 or less and kept otherwise, so 5 becomes 7 and
                // 9 stays 9; empty codes are sent as "".
                UserModel request = new UserModel()
                {
                    AppID = Utils.UserModel.AppID,
                    DiscountCode = string.IsNullOrEmpty(txtPromo.Text) ? "" : txtPromo.Text,
                    ReferralDiscountCode = string.IsNullOrEmpty(txtReferal.Text) ? "" : txtReferal.Text,
                    Step = Utils.UserModel.Step <= 7 ? 7 : Utils.UserModel.Step
                };
                // Only the exact reply "Success" advances the wizard; any other reply leaves the
                // view on this step.
                var newCustomerStatus = await App.ServiceManager.NewCustomerPostApply(Utils.UserModel.AppID, request);
                if (newCustomerStatus == "Success")
                {
                    var getStepsResult = await App.ServiceManager.ApplyGetAsync();
                    if (getStepsResult != null)
                    {
                        // A null result keeps the existing shared model.
                        Utils.UserModel = getStepsResult;
                    }

                    MessagingCenter.Send<ReferalDiscountsView, int>(this, "SignupSteps", (int)SignupStepsEnums.Legal);
                }
            }
            catch (Exception ex)
            {}
            // This is reached after success, a non-success reply or a caught exception; the early
            // returns reset the indicator themselves.
            busyIndocator.IsRunning = false;
        }
        void btnBack_Clicked(System.Object sender, System.EventArgs e)
        {
            MessagingCenter.Send<ReferalDiscountsView, int>(this, "SignupSteps", 11);
        }


    }
}
