/*
 * Builds the row template used to show each saved payment card on the profile page. Each row is
 * laid out in code as a three-column grid: an edit button on the left, a card icon with the card
 * type, then the last digits and an expiry entry. The bindings inside each row point at the card
 * item that the template is applied to. Styles, colours and the converter come from FindResource,
 * which checks the page's resources first and then the application's.
 */
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using Plugin.InputKit;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class ProfilePage : ContentPage
    {
        #region Variables


        #endregion

        #region Constructors


        #endregion

        #region Templates

        /// <summary>
        /// The lambda runs once for each row the list creates, so every card gets its own controls
        /// and bindings.
        /// </summary>
        private DataTemplate CreateCardItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // The button's column is never set, so it stays in column 0. The two Auto columns
                // take their content's width, and the details column gets the remaining width.
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var btnCardItem = new Button
                {
                    StyleId = "btnCardItem",
                    Text = "Edit Card",
                    Style = (Style)FindResource("LoanButtonStyle"),
                    BackgroundColor = (Color)FindResource("PrimaryColor"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 90d
                };
                // The "." path binds the whole card item, so the click handler can find the card
                // through the button's CommandParameter.
                btnCardItem.SetBinding(Button.CommandParameterProperty, ".");
                btnCardItem.Clicked += Card_Clicked;
                grid.Children.Add(btnCardItem);

                var cardTypeStack = new StackLayout
                {
                    Spacing = 0d,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(cardTypeStack, 1);

                cardTypeStack.Children.Add(new Image
                {
                    HeightRequest = 36d,
                    WidthRequest = 60d,
                    Source = "ic_card",
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });

                var cardTypeLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = new OnIdiom<double> { Phone = 12d, Tablet = 18d }
                };
                cardTypeLabel.SetBinding(Label.TextProperty, "CardType", BindingMode.OneWay);
                cardTypeStack.Children.Add(cardTypeLabel);
                grid.Children.Add(cardTypeStack);

                var detailsStack = new StackLayout();
                Grid.SetColumn(detailsStack, 2);

                var numberStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(5d, 0d, 0d, 0d)
                };

                var numberLabel = new Label
                {
                    FontSize = new OnIdiom<double> { Phone = 18d, Tablet = 22d }
                };
                // The card's Number property is shown through the "N" numeric format, which only
                // applies if Number holds a number.
                numberLabel.SetBinding(Label.TextProperty, new Binding("Number", stringFormat: "Ending In : {0:N}"));
                numberStack.Children.Add(numberLabel);
                detailsStack.Children.Add(numberStack);

                var expiry = new Entry
                {
                    StyleId = "expiry",
                    MaxLength = 7,
                    Keyboard = Keyboard.Numeric,
                    Style = (Style)FindResource("EntryStyle"),
                    Placeholder = "Ex MM/YYYY",
                    FontSize = new OnIdiom<double> { Phone = 18d, Tablet = 22d }
                };
                // This binding's source is the button, not the card, so the entry's visibility
                // follows the button's Text through the converter. Changing the button's text
                // shows or hides the expiry field for that row only.
                expiry.SetBinding(VisualElement.IsVisibleProperty, new Binding("Text",
                    converter: (IValueConverter)FindResource("TextToVisibleConverter"),
                    source: btnCardItem));
                // The MM/yyyy format gives seven characters (for example "03/2027"). That matches
                // MaxLength 7 and the XX/XXXX mask below.
                expiry.SetBinding(Entry.TextProperty, new Binding("Expiration", stringFormat: "{0:MM/yyyy}"));
                expiry.Behaviors.Add(new MaskedBehavior { Mask = "XX/XXXX" });
                detailsStack.Children.Add(expiry);
                grid.Children.Add(detailsStack);

                return grid;
            });
        }

        /// <summary>
        /// A key found in the page's own Resources wins over an application-wide resource with the
        /// same key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            // The application dictionary's indexer throws if the key is missing there too. The
            // callers' casts fail if the resource has a different type.
            return Application.Current.Resources[key];
        }

        #endregion
    }
}
