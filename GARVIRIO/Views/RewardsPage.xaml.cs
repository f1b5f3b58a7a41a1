/*
 * Code-behind for the rewards screen. It reloads the customer's rewards into the page's view model
 * each time the page appears, and it copies the referral code or referral URL from on-screen
 * labels to the clipboard, then shows a toast. It also builds a template of explanatory text about
 * earning points.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GARVIRIO.ViewModels.CustomerPages;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RewardsPage : ContentPage
    {
        public RewardsPage()
         {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must already be a RewardsViewModel. Any other type makes the cast throw
        /// an InvalidCastException, and a null one throws a NullReferenceException.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loaded on each showing, so points spent on a new loan show on the way back.
            ((RewardsViewModel)BindingContext).InitializeRewards(Helpers.Utils.CustomerInfo);
        }

        DataTemplate EarnPointsInfoTemplate()
        {
            // The factory lambda runs each time the template creates content, so every use gets
            // its own new labels.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Padding = new Thickness(15) };

                layout.Children.Add(new Label
                {
                    FontSize = 13,
                    Text = "Gain points by adding a debit card, referring friends and family, downloading the Brightline Lending mobile app, and more!"
                });

                // Spans let the bold "YOU " sit in the middle of one wrapped sentence rather than
                // in a separate label.
                var formatted = new FormattedString();
                formatted.Spans.Add(new Span { Text = "Avoid losing points by making on-time payments and keeping payment arrangements. Rack up these points and redeem when " });
                formatted.Spans.Add(new Span { Text = "YOU ", FontAttributes = FontAttributes.Bold, FontSize = 13 });
                formatted.Spans.Add(new Span { Text = "want a discount. The more points you save, the higher discount you receive!" });

                layout.Children.Add(new Label
                {
                    FontSize = 13,
                    FormattedText = formatted
                });

                layout.Children.Add(new Label
                {
                    Text = "*Discounts apply to loan fees only.",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 13
                });

                return layout;
            });
        }

        void RewardsBtn_Clicked(System.Object sender, System.EventArgs e)
        {
            // The handler returns at once, and the copy runs later on the UI thread.
            MainThread.BeginInvokeOnMainThread(async () => await CopyReferralCodeAsync());
        }

        async Task CopyReferralCodeAsync()
        {
            // The toast is awaited behind the clipboard write, so it appears only after the write
            // completes.
            await Clipboard.SetTextAsync(lblRefCode.Text);

            App.ShowToast("Referral Code Copied");
        }

        void RewardsBtn2_Clicked(System.Object sender, System.EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(async () => await CopyReferralLinkAsync());
        }

        async Task CopyReferralLinkAsync()
        {
            // This copies the text the label shows, not a value taken from the view model.
            await Clipboard.SetTextAsync(lblRefUrl.Text);

            App.ShowToast("Referral Url Copied");
        }

        void OnListItemTapped(System.Object sender, Syncfusion.SfDataGrid.XForms.GridTappedEventArgs e)
        {

        }
	}
}
