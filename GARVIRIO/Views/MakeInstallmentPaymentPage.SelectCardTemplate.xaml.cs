/*
 * Builds in code the row shown for each card in a selectable list: a Select button and a label
 * reading "Ending In" with the card's Number, then "Exp." with its Exp. The nested class holds the
 * owning page in root, so clicks go to the page's handler and resources are looked up on the page
 * first. root must be set before LoadDataTemplate runs.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class MakeInstallmentPaymentPage
    {
        private sealed class CardItemTemplate
        {
            internal MakeInstallmentPaymentPage root;

            internal object LoadDataTemplate()
            {
                var cardRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var paymentBtn = new Button
                {
                    StyleId = "paymentBtn",
                    Text = "Select",
                    BackgroundColor = (Color)FindResource("PrimaryColor"),
                    TextColor = Color.White,
                    FontAttributes = FontAttributes.Bold,
                    WidthRequest = new OnIdiom<double> { Phone = 80d, Tablet = 140d },
                    HeightRequest = new OnIdiom<double> { Phone = 35d, Tablet = 45d }
                };
                // Path "." passes the whole bound card item as the command parameter, so the
                // page's click handler can tell which card was chosen.
                paymentBtn.SetBinding(Button.CommandParameterProperty, ".");
                paymentBtn.Clicked += root.CardSelectionBtn_Clicked;
                cardRow.Children.Add(paymentBtn);

                var numberSpan = new Span();
                numberSpan.SetBinding(Span.TextProperty, "Number");
                var expSpan = new Span();
                expSpan.SetBinding(Span.TextProperty, "Exp");

                // Fixed text spans wrap the two bound spans.
                var cardText = new FormattedString();
                cardText.Spans.Add(new Span { Text = "Ending In " });
                cardText.Spans.Add(numberSpan);
                cardText.Spans.Add(new Span { Text = ", Exp. " });
                cardText.Spans.Add(expSpan);

                var cardLabel = new Label
                {
                    Style = (Style)FindResource("LabelStyle"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontAttributes = FontAttributes.Bold,
                    FormattedText = cardText
                };
                cardRow.Children.Add(cardLabel);

                return cardRow;
            }

            private object FindResource(string key)
            {
                // Page resources override application ones; a key found in neither makes the
                // application dictionary's indexer throw.
                if (root.Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }
        }
    }
}
