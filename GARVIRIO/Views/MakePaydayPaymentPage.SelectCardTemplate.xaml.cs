/*
 * Builds the row template for a list of payment cards, each row being a horizontal stack with a
 * Select button and a label showing the card's number and expiry. Clicking the button runs the
 * page's paymentBtn_Clicked handler with the row's card as the button's command parameter. Colours
 * and styles are looked up first in the page's resources, then in the application's.
 */
using Plugin.InputKit.Shared.Controls;

using Rg.Plugins.Popup.Pages;

using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views {
    public partial class MakePaydayPaymentPage : PopupPage {

        /// <summary>
        /// Each read of this property creates a new DataTemplate.
        /// </summary>
        private DataTemplate CardTemplate => new DataTemplate (() => {
            var layout = new StackLayout {
                Orientation = StackOrientation.Horizontal
            };

            var paymentBtn = new Button {
                StyleId = "paymentBtn",
                Text = "Select",
                BackgroundColor = (Color) FindResource ("PrimaryColor"),
                TextColor = Color.White,
                WidthRequest = new OnIdiom<double> { Phone = 80d, Tablet = 120d },
                HeightRequest = new OnIdiom<double> { Phone = 32d, Tablet = 45d },
                FontSize = new OnIdiom<double> { Phone = 15d, Tablet = 20d }
            };
            // Binding to "." sets the parameter to the row's whole data item, so the click handler
            // can tell which card was chosen.
            paymentBtn.SetBinding (Button.CommandParameterProperty, ".");
            paymentBtn.Clicked += paymentBtn_Clicked;
            layout.Children.Add (paymentBtn);

            var numberSpan = new Span ();
            numberSpan.SetBinding (Span.TextProperty, new Binding ("Number", stringFormat: "Ending in {0:N}"));

            var expirySpan = new Span ();
            expirySpan.SetBinding (Span.TextProperty, new Binding ("Exp", stringFormat: " Exp. {0}"));

            var formattedText = new FormattedString ();
            formattedText.Spans.Add (numberSpan);
            formattedText.Spans.Add (expirySpan);

            var cardLabel = new Label {
                FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style) FindResource ("LabelStyle"),
                FormattedText = formattedText
            };
            layout.Children.Add (cardLabel);

            return layout;
        });

        /// <summary>
        /// A page resource with the same key wins over the application's, and a key found in
        /// neither makes the application dictionary's indexer throw.
        /// </summary>
        private object FindResource (string key) =>
            Resources.TryGetValue (key, out var value) ? value : Application.Current.Resources[key];
    }
}
