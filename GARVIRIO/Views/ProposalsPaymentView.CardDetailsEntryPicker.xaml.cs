/*
 * Shows a popup for picking a saved credit card, and stores the chosen card on the page's view
 * model. The row template gives each card a Select button and a label with its number and expiry.
 * Clicking the button copies the card into the view model and closes the popup. Styles come from
 * the page's resources first, then from the application's.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.TextInputLayout;
using GARVIRIO.ViewModels.CustomerPages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.Buttons;
using GARVIRIO.Models;

namespace GARVIRIO.Views
{
    public partial class ProposalsPaymentView : PopupPage
    {
        public ProposalsPaymentView()
        {
            InitializeComponent();
            // The view model is built with the navigation of App.CurrentPage, not of this popup
            // page.
            BindingContext = new CardDetailsEntryViewModel(App.CurrentPage.Navigation);
        }

        private DataTemplate CreateCardTemplate()
        {
            return new DataTemplate(() =>
            {
                var cardRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var selectButton = new Button
                {
                    Text = "Select",
                    Style = (Style)GetStaticResource("LoanButtonStyle"),
                    BackgroundColor = (Color)GetStaticResource("PrimaryColor")
                };
                selectButton.Clicked += BtnCard_Select_Clicked;
                // Binding to "." makes the button's parameter the whole card item, which the click
                // handler later reads back.
                selectButton.SetBinding(Button.CommandParameterProperty, ".");
                selectButton.WidthRequest = new OnIdiom<double> { Phone = 80d, Tablet = 120d };
                cardRow.Children.Add(selectButton);

                var cardLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Style = (Style)GetStaticResource("LabelStyle")
                };

                var cardText = new FormattedString();

                var numberSpan = new Span();
                // Number and Exp are bound as two spans of one label, so they render as a single
                // line such as the number text followed by " Exp." and the expiry.
                numberSpan.SetBinding(Span.TextProperty, "Number", stringFormat: "Ending in {0:N}");
                cardText.Spans.Add(numberSpan);

                var expirySpan = new Span();
                expirySpan.SetBinding(Span.TextProperty, "Exp", stringFormat: " Exp. {0}");
                cardText.Spans.Add(expirySpan);

                cardLabel.FormattedText = cardText;
                cardRow.Children.Add(cardLabel);

                return cardRow;
            });
        }

        private object GetStaticResource(string key)
        {
            // Keys on the page win over application-wide keys with the same name.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return value;

            return Application.Current.Resources[key];
        }

        private void BtnCard_Select_Clicked(object sender, EventArgs e)
        {
            // If the parameter is not a CreditCard, `as` yields null and null is stored as the
            // selection.
            CreditCard selectedCard = (sender as Button).CommandParameter as CreditCard;

            ((CardDetailsEntryViewModel)BindingContext).SelectedCard = selectedCard;

            // The pop is not awaited, so the handler returns before the close animation finishes.
            PopupNavigation.Instance.PopAsync(true);
        }
    }
}
