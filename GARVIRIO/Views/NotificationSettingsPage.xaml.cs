/*
 * Shows four notification switches and an Unsubscribe switch, and keeps them in step with the
 * shared record Helpers.Utils.NotifModel. When the page appears, the four switches take their
 * state from that record. Each switch's Toggled handler replaces the record with a new
 * NotificationsModel that keeps the token and the other three flags and changes only its own flag,
 * then awaits viewModel.PutNotifications(). The Unsubscribe handler sets all four flags at once
 * and then moves the four switches to match.
 */
using System;
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationSettingsPage : ContentPage
    {
        public NotificationSettingsPage()
        {
            // Builds the XAML-declared controls, so MyFirstSwitch to MyFourthSwitch, Unsubscribe
            // and viewModel are all set up after this call.
            InitializeComponent();

        }

        /// <summary>
        /// Runs on every appearance, not just the first, so the switches are re-read from the
        /// shared record each time the page is shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // With no record loaded yet, the switches keep whatever state they already had.
                if (Helpers.Utils.NotifModel != null)
                {
                    // Setting IsToggled to a new value raises that switch's Toggled event, so this
                    // sync can start the matching handler and another PutNotifications call. Any
                    // exception here is caught and ignored.
                    MyFirstSwitch.IsToggled = Helpers.Utils.NotifModel.allowLoanReminders;
                    MySecondSwitch.IsToggled = Helpers.Utils.NotifModel.allowAccountReminders;
                    MyThirdSwitch.IsToggled = Helpers.Utils.NotifModel.allowPaymentReminders;
                    MyFourthSwitch.IsToggled = Helpers.Utils.NotifModel.allowMarketing;
                }
            }
            catch(Exception)
            {

            }
           
        }

       
        

        /// <summary>
        /// Expects Helpers.Utils.NotifModel to be non-null, because it reads token from the old
        /// record. Reading it on a null record throws.
        /// </summary>
        async void Subscribe_Toggled(object sender, ToggledEventArgs e)
        {
            // Unsubscribe on clears all four flags. Unsubscribe off sets all four to true rather
            // than restoring the earlier choices.
            if (Unsubscribe.IsToggled)
            {
                // The initializer reads token from the old record before the new one is assigned,
                // so the token carries over unchanged.
                Helpers.Utils.NotifModel = new NotificationsModel
                {
                    token = Helpers.Utils.NotifModel.token,
                    allowLoanReminders = false,
                    allowAccountReminders = false,
                    allowPaymentReminders = false,
                    allowMarketing = false
                };


                // The record is replaced before the call is awaited, and the switches are updated
                // only after it finishes.
                await viewModel.PutNotifications();

                // Each switch whose value changes here raises its own Toggled handler. That
                // handler rebuilds the record with its flag already false and awaits
                // PutNotifications again.
                MyFirstSwitch.IsToggled = false;
                MySecondSwitch.IsToggled = false;
                MyThirdSwitch.IsToggled = false;
                MyFourthSwitch.IsToggled = false;

            }
            else if (!Unsubscribe.IsToggled)
            {
               
                // The else-if test is always true when it is reached, so this branch covers every
                // case where Unsubscribe is off.
                Helpers.Utils.NotifModel = new NotificationsModel
                {
                    token = Helpers.Utils.NotifModel.token,
                    allowLoanReminders = true,
                    allowAccountReminders = true,
                    allowPaymentReminders = true,
                    allowMarketing = true
                };


                await viewModel.PutNotifications();

                // As in the unsubscribe branch, each switch that flips from false to true runs its
                // own handler, which keeps the other flags from the record just written.
                MyFirstSwitch.IsToggled = true;
                MySecondSwitch.IsToggled = true;
                MyThirdSwitch.IsToggled = true;
                MyFourthSwitch.IsToggled = true;
            }
              
        }
        /// <summary>
        /// Copies the other three flags from the current record, so only allowLoanReminders follows
        /// this switch.
        /// </summary>
        async void MyFirstSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (MyFirstSwitch.IsToggled)
            {
                // Example: the old record has account true, payment false and marketing true.
                // Turning this switch on gives loan true, account true, payment false and
                // marketing true.
                Helpers.Utils.NotifModel = new NotificationsModel
                {
                    token = Helpers.Utils.NotifModel.token,
                    allowLoanReminders = true,
                    allowAccountReminders = Helpers.Utils.NotifModel.allowAccountReminders,
                    allowPaymentReminders = Helpers.Utils.NotifModel.allowPaymentReminders,
                    allowMarketing = Helpers.Utils.NotifModel.allowMarketing
                };

                // The record is replaced before this call. The same assign-then-await order holds
                // in each handler below.
                await viewModel.PutNotifications();
            }
            else if (!MyFirstSwitch.IsToggled)
            {
                Helpers.Utils.NotifModel = new NotificationsModel
                {
                    token = Helpers.Utils.NotifModel.token,
                    allowLoanReminders = false,
                    allowAccountReminders = Helpers.Utils.NotifModel.allowAccountReminders,
                    allowPaymentReminders = Helpers.Utils.NotifModel.allowPaymentReminders,
                    allowMarketing = Helpers.Utils.NotifModel.allowMarketing
                };

                await viewModel.PutNotifications();
            }
        }

        /// <summary>
        /// Follows the same pattern as the first switch, but only allowAccountReminders changes.
        /// </summary>
        async void MySecondSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (MySecondSwitch.IsToggled)
            {
                Helpers.Utils.NotifModel = new NotificationsModel
                {
                    token = Helpers.Utils.NotifModel.token,
                    allowLoanReminders = Helpers.Utils.NotifModel.allowLoanReminders,
                    allowAccountReminders = true,
                    allowPaymentReminders = Helpers.Utils.NotifModel.allowPaymentReminders,
                    allowMarketing = Helpers.Utils.NotifModel.allowMarketing
                };

                await viewModel.PutNotifications();
            }
            else if (!MySecondSwitch.IsToggled)
            {
                Helpers.Utils.NotifModel = new NotificationsModel
                {
                    token = Helpers.Utils.NotifModel.token,
                    allowLoanReminders = Helpers.Utils.NotifModel.allowLoanReminders,
                    allowAccountReminders = false,
                    allowPaymentReminders = Helpers.Utils.NotifModel.allowPaymentReminders,
                    allowMarketing = Helpers.Utils.NotifModel.allowMarketing
                };

                await viewModel.PutNotifications();
            }
        }

        /// <summary>
        /// Follows the same pattern as the first switch, but only allowPaymentReminders changes.
        /// </summary>
        async void MyThirdSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (MyThirdSwitch.IsToggled)
            {
                Helpers.Utils.NotifModel = new NotificationsModel
                {
                    token = Helpers.Utils.NotifModel.token,
                    allowLoanReminders = Helpers.Utils.NotifModel.allowLoanReminders,
                    allowAccountReminders = Helpers.Utils.NotifModel.allowAccountReminders,
                    allowPaymentReminders = true,
                    allowMarketing = Helpers.Utils.NotifModel.allowMarketing
                };

                await viewModel.PutNotifications();
            }
            else if (!MyThirdSwitch.IsToggled)
            {
                Helpers.Utils.NotifModel = new NotificationsModel
                {
                    token = Helpers.Utils.NotifModel.token,
                    allowLoanReminders = Helpers.Utils.NotifModel.allowLoanReminders,
                    allowAccountReminders = Helpers.Utils.NotifModel.allowAccountReminders,
                    allowPaymentReminders = false,
                    allowMarketing = Helpers.Utils.NotifModel.allowMarketing
                };

                await viewModel.PutNotifications();
            }
        }

        /// <summary>
        /// Follows the same pattern as the first switch, but only allowMarketing changes.
        /// </summary>
        async void MyFourthSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (MyFourthSwitch.IsToggled)
            {
                Helpers.Utils.NotifModel = new NotificationsModel
                {
                    token = Helpers.Utils.NotifModel.token,
                    allowLoanReminders = Helpers.Utils.NotifModel.allowLoanReminders,
                    allowAccountReminders = Helpers.Utils.NotifModel.allowAccountReminders,
                    allowPaymentReminders = Helpers.Utils.NotifModel.allowPaymentReminders,
                    allowMarketing = true
                };

                await viewModel.PutNotifications();
            }
            else if (!MyFourthSwitch.IsToggled)
            {
                // Turning marketing off leaves the three reminder flags as they were in the old
                // record.
                Helpers.Utils.NotifModel = new NotificationsModel
                {
                    token = Helpers.Utils.NotifModel.token,
                    allowLoanReminders = Helpers.Utils.NotifModel.allowLoanReminders,
                    allowAccountReminders = Helpers.Utils.NotifModel.allowAccountReminders,
                    allowPaymentReminders = Helpers.Utils.NotifModel.allowPaymentReminders,
                    allowMarketing = false
                };

                await viewModel.PutNotifications();
            }
        }
    }
}
