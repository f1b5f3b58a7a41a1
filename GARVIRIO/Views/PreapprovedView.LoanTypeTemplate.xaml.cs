/*
 * Builds in code the per-item template for the pre-approved loan list of PreapprovedView. Each
 * item is a styled Frame whose border color follows the item's isSelected value and which holds a
 * title, an amount line, a tappable information label and a four-row bulleted details grid. Item
 * taps go to Item_TapGesture_Tapped and taps on the information label go to
 * Expand_TapGesture_Tapped. The details grid's visibility is bound to that label's
 * CharacterSpacing, so the grid shows or hides when that spacing changes. Converters come from the
 * view's Resources and styles and colors from App.Current.Resources, so those keys must exist when
 * an item is built.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class PreapprovedView : ContentView
    {
        private DataTemplate CreateLoanTypeTemplate()
        {
            // The factory lambda runs once per created item, so every item gets its own frame,
            // labels and gesture recognizers, and all resource lookups inside it happen at item
            // creation rather than when this method is called.
            return new DataTemplate(() =>
            {
                var prodFrame = new Frame
                {
                    StyleId = "prodFrame",
                    Style = (Style)App.Current.Resources["FrameStyle"]
                };
                // OneWay means the border color only follows isSelected through
                // BoolToColorConverter and never writes a value back to the item.
                prodFrame.SetBinding(Frame.BorderColorProperty,
                    new Binding("isSelected", BindingMode.OneWay, (IValueConverter)Resources["BoolToColorConverter"]));

                // A new recognizer per item keeps the tap tied to this item's frame, which the
                // handler receives as sender.
                var itemTap = new TapGestureRecognizer();
                itemTap.Tapped += Item_TapGesture_Tapped;
                prodFrame.GestureRecognizers.Add(itemTap);

                var stack = new StackLayout { Spacing = 10 };

                var titleLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = (Style)App.Current.Resources["LabelStyle"]
                };
                // The converter runs first and stringFormat wraps its result, so a converted value
                // V is shown as "V Loan".
                titleLabel.SetBinding(Label.TextProperty,
                    new Binding("LoanType", converter: (IValueConverter)Resources["LoanTypeStringConverter"], stringFormat: "{0} Loan"));
                stack.Children.Add(titleLabel);

                var introSpan = new Span { Text = "You are pre-approved for " };
                // The first color applies in the light theme and the second in the dark theme.
                introSpan.SetAppThemeColor(Span.TextColorProperty,
                    (Color)App.Current.Resources["PageDarkPrimary"],
                    (Color)App.Current.Resources["PagePrimary"]);

                var amountSpan = new Span { TextColor = (Color)App.Current.Resources["PrimaryColor"] };
                // The C format uses the current culture, so 2500 shows as "$2,500.00" under en-US.
                amountSpan.SetBinding(Span.TextProperty, new Binding("MaxEligible", stringFormat: "{0:C}"));

                // Span order sets the reading order: the fixed intro text, then the bound amount.
                var formattedText = new FormattedString();
                formattedText.Spans.Add(introSpan);
                formattedText.Spans.Add(amountSpan);

                var amountLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FormattedText = formattedText
                };
                stack.Children.Add(amountLabel);

                // CharacterSpacing starts at 0 and is the value the details grid's visibility is
                // computed from, so the grid's initial state is whatever TextToVisibleConverter
                // returns for 0.
                var infoLabel = new Label
                {
                    StyleId = "infoLabel",
                    HorizontalTextAlignment = TextAlignment.Center,
                    CharacterSpacing = 0,
                    TextDecorations = TextDecorations.Underline,
                    Style = (Style)App.Current.Resources["LabelStyle"],
                    Margin = new Thickness(0, 15, 0, 5)
                };
                infoLabel.SetBinding(Label.TextProperty,
                    new Binding("LoanType", converter: (IValueConverter)Resources["LoanTypeStringConverter"], stringFormat: "More information on {0} loans"));

                var expandTap = new TapGestureRecognizer();
                expandTap.Tapped += Expand_TapGesture_Tapped;
                infoLabel.GestureRecognizers.Add(expandTap);
                stack.Children.Add(infoLabel);

                var detailsGrid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowSpacing = 5,
                    ColumnSpacing = 5,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                // The source is infoLabel itself, not the item's BindingContext, so this binding
                // reacts to changes on the label rather than on the loan data.
                detailsGrid.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("CharacterSpacing", converter: (IValueConverter)Resources["TextToVisibleConverter"], source: infoLabel));

                var firstInfoLabel = new Label { Style = (Style)App.Current.Resources["LabelStyle"] };
                firstInfoLabel.SetBinding(Label.TextProperty,
                    new Binding("LoanType", converter: (IValueConverter)Resources["TextInfoOneConverter"]));

                var secondInfoLabel = new Label { Style = (Style)App.Current.Resources["LabelStyle"] };
                secondInfoLabel.SetBinding(Label.TextProperty,
                    new Binding("LoanType", converter: (IValueConverter)Resources["TextInfoTwoConverter"]));

                // Each bullet is a new Label because a view can have only one parent; the two
                // numbers are column then row, placing bullets in column 0 beside their text in
                // column 1.
                detailsGrid.Children.Add(CreateBulletLabel(), 0, 0);
                detailsGrid.Children.Add(firstInfoLabel, 1, 0);
                detailsGrid.Children.Add(CreateBulletLabel(), 0, 1);
                detailsGrid.Children.Add(secondInfoLabel, 1, 1);
                detailsGrid.Children.Add(CreateBulletLabel(), 0, 2);
                detailsGrid.Children.Add(new Label
                {
                    Text = "Payment due date extensions available.",
                    Style = (Style)App.Current.Resources["LabelStyle"]
                }, 1, 2);
                detailsGrid.Children.Add(CreateBulletLabel(), 0, 3);
                detailsGrid.Children.Add(new Label
                {
                    Text = "Available for instant funding.",
                    Style = (Style)App.Current.Resources["LabelStyle"]
                }, 1, 3);

                stack.Children.Add(detailsGrid);

                prodFrame.Content = stack;
                return prodFrame;
            });
        }

        /// <summary>
        /// Returns a fresh bold "•" label on each call, styled with LabelStyle, for use as one
        /// bullet in a details row.
        /// </summary>
        private Label CreateBulletLabel()
        {
            return new Label
            {
                Text = "•",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                Style = (Style)App.Current.Resources["LabelStyle"]
            };
        }
    }
}
