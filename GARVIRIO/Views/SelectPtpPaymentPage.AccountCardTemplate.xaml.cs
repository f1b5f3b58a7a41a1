/*
 * Builds the row template for this popup's list of accounts: each item becomes a horizontal row
 * with a Select button followed by the card number and expiration labels. The button carries the
 * row's own item as its command parameter and raises BtnSelectCard_Clicked, so the click handler
 * can tell which account was chosen. The app resources must contain "PrimaryColor" and
 * "LabelStyle" before a row is built.
 */
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class SelectPtpPaymentPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        private DataTemplate LoadDataTemplate()
        {
            // The factory runs once for each item, so every row gets its own controls and
            // bindings.
            return new DataTemplate(() =>
            {
                var stackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(5)
                };

                var btn = new Button
                {
                    StyleId = "paymentBtn",
                    Text = "Select",
                    BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"],
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    WidthRequest = new OnIdiom<double> { Phone = 80, Tablet = 140 },
                    HeightRequest = new OnIdiom<double> { Phone = 35, Tablet = 45 },
                };
                // The "." path binds the whole item, which the click handler can read back from
                // the sender button.
                btn.SetBinding(Button.CommandParameterProperty, new Binding("."));
                // The handler is attached to each new button, so every row raises the same
                // page-level handler.
                btn.Clicked += BtnSelectCard_Clicked;
                stackLayout.Children.Add(btn);

                var cardNumberLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["LabelStyle"],
                    Font = new OnIdiom<Font> { Phone = Font.SystemFontOfSize(15), Tablet = Font.SystemFontOfSize(22) },
                    VerticalOptions = LayoutOptions.Center
                };

                cardNumberLabel.SetBinding(Label.TextProperty, new Binding(nameof(AccountInformationModel.Number), stringFormat: "Ending in : {0:N},"));
                stackLayout.Children.Add(cardNumberLabel);

                var cardExpirationLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["LabelStyle"],
                    Font = new OnIdiom<Font> { Phone = Font.SystemFontOfSize(15), Tablet = Font.SystemFontOfSize(22) },
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                // The MM/yy pattern gives a month and two-digit year only when Expiration holds a
                // date value.
                cardExpirationLabel.SetBinding(Label.TextProperty, new Binding(nameof(AccountInformationModel.Expiration), stringFormat: "Exp. {0:MM/yy}"));
                stackLayout.Children.Add(cardExpirationLabel);

                return stackLayout;
            });
        }
    }
}
