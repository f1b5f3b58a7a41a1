/*
 * Builds in code the card for one line-of-credit item: a shadowed frame of labels, formatted spans
 * and buttons, all bound by relative paths to whatever item becomes the card's binding context.
 * Styles, colors, converters and the icon font are fetched by key through FindTemplateResource.
 * Every action button and both expand buttons take their command from the binding context of
 * LOCStackCard and pass the card's item as the parameter, so one set of page-level commands serves
 * every card. The extra credit figures and the show-more and show-less controls switch on the
 * item's IsShown value.
 */
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PopupLayout;
using System;
using Xamarin.Forms;

namespace GARVIRIO.Views
{
    public partial class DashboardTabbedPage : TabbedPage
    {
        /// <summary>
        /// Looks a key up in the page's own resources first, so a page-level entry wins over an
        /// application-level one with the same key.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Fallback to the application-wide dictionary. Callers cast the result directly, so a
            // null returned for a value type such as Color makes that cast throw.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds one action button with the shared loan style and a background color from the
        /// resource named by colorKey. Its command and optional visibility converter come from
        /// bindings, so one helper covers all six buttons on the card.
        /// </summary>
        private Button CreateLoanButton(string text, string colorKey, string commandPath, string visibleConverterKey)
        {
            var button = new Button
            {
                Text = text,
                Style = (Style)FindTemplateResource("LoanButtonStyle"),
                BackgroundColor = (Color)FindTemplateResource(colorKey)
            };
            // The source is LOCStackCard, not the card's item, so the path reads the command from
            // that element's binding context.
            button.SetBinding(Button.CommandProperty, new Binding(commandPath, source: LOCStackCard));
            // "." binds to the card's item itself, so the page-level command receives the loan the
            // button belongs to.
            button.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // With a null key no visibility binding is set and the button keeps the default
            // IsVisible of true.
            if (visibleConverterKey != null)
                button.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(".", converter: (IValueConverter)FindTemplateResource(visibleConverterKey)));
            return button;
        }

        /// <summary>
        /// Each call builds a new, unshared element tree. Its bindings carry no source except the
        /// command ones, so they resolve against the binding context given to the returned frame
        /// and inherited by its children.
        /// </summary>
        private object LoadLoanCardTemplate()
        {
            // Named sizes are read once here and reused for every label and button below.
            double labelMedium = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            double labelLarge = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            double buttonMedium = Device.GetNamedSize(NamedSize.Medium, typeof(Button));

            var details = new StackLayout { VerticalOptions = LayoutOptions.Center };
            var card = new Frame
            {
                BackgroundColor = Color.WhiteSmoke,
                HasShadow = true,
                CornerRadius = 10,
                Padding = new Thickness(15),
                Content = details
            };
            // The converter receives the whole item rather than one property, so it can pick the
            // border color from any of the loan's values.
            card.SetBinding(Frame.BorderColorProperty,
                new Binding(".", converter: (IValueConverter)FindTemplateResource("BorderColorConverter")));

            var loanIdLabel = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = labelMedium
            };
            loanIdLabel.SetBinding(Label.TextProperty, new Binding("LoanID"));
            details.Children.Add(loanIdLabel);

            details.Children.Add(new Label
            {
                Text = "Line of Credit",
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = labelMedium
            });

            var balanceLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = labelLarge,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // StringFormat wraps the currency value. For example, 1234.5 under a US-English
            // culture shows " Balance : $1,234.50".
            balanceLabel.SetBinding(Label.TextProperty, new Binding("LoanAmount", stringFormat: " Balance : {0:C}"));
            details.Children.Add(balanceLabel);

            var dueBalanceSpan = new Span { FontAttributes = FontAttributes.Bold };
            // When DueBalance is null the span shows the literal "0", not the currency format.
            dueBalanceSpan.SetBinding(Span.TextProperty, new Binding("DueBalance", stringFormat: "{0:C}") { TargetNullValue = "0" });
            var minimumPayment = new FormattedString();
            minimumPayment.Spans.Add(new Span { Text = "Minimum payment due: " });
            minimumPayment.Spans.Add(dueBalanceSpan);
            // OnIdiom sets the size by device type, 15 on phones and 20 on tablets. The same pair
            // is used for each of the three payment labels.
            var minimumPaymentLabel = new Label
            {
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 20 },
                FormattedText = minimumPayment
            };
            // Visibility follows Payables.Count. The same binding is placed on the due-date label
            // and the close-date row, both of which read Payables[0].
            minimumPaymentLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Payables.Count"));
            details.Children.Add(minimumPaymentLabel);

            var dueDateSpan = new Span { FontAttributes = FontAttributes.Bold };
            // The converter runs first, and its result is then formatted as the full month name, a
            // two-digit day and a four-digit year.
            dueDateSpan.SetBinding(Span.TextProperty, new Binding("Payables[0].DueDate",
                converter: (IValueConverter)FindTemplateResource("UtcToLocalTimeZoneConverter"),
                stringFormat: "{0:MMMM dd yyyy}"));
            var dueDate = new FormattedString();
            dueDate.Spans.Add(new Span { Text = "On " });
            dueDate.Spans.Add(dueDateSpan);
            var dueDateLabel = new Label
            {
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 20 },
                FormattedText = dueDate
            };
            dueDateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Payables.Count"));
            details.Children.Add(dueDateLabel);

            var totalBalanceSpan = new Span();
            totalBalanceSpan.SetBinding(Span.TextProperty, new Binding("TotalBalance", stringFormat: "{0:C}"));
            var pastDue = new FormattedString();
            // A single glyph drawn in red with the font from the MyCustomFont resource, at a fixed
            // size of 18 rather than the idiom-based size used by the text.
            pastDue.Spans.Add(new Span
            {
                Text = "\uE800",
                TextColor = Color.Red,
                FontFamily = (string)FindTemplateResource("MyCustomFont"),
                FontSize = 18
            });
            pastDue.Spans.Add(totalBalanceSpan);
            pastDue.Spans.Add(new Span { Text = " Payment Past Due " });
            pastDue.Spans.Add(new Span { Text = "Make a Payment Today", FontAttributes = FontAttributes.Bold });
            // The past-due banner is added with IsVisible false, and nothing in this method sets a
            // binding on it.
            details.Children.Add(new Frame
            {
                HasShadow = false,
                BackgroundColor = Color.LightPink,
                IsVisible = false,
                Padding = new Thickness(5, 20),
                Content = new Label
                {
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = new OnIdiom<double> { Phone = 15, Tablet = 20 },
                    FormattedText = pastDue
                }
            });

            // The order of these calls sets the order of the buttons on the card. Four of them are
            // shown or hidden by a converter applied to the item, and two are always visible.
            details.Children.Add(CreateLoanButton("REQUEST A DRAW", "PrimaryColor", "BindingContext.RequestDrawCommand", "CanRequestDrawVisible"));
            details.Children.Add(CreateLoanButton("MAKE PAYMENT", "SecondaryColor", "BindingContext.MakePaymentCommand", "CanPayConverter"));
            details.Children.Add(CreateLoanButton("EXTEND DUE DATE", "SecondaryColor", "BindingContext.DueDatExtensionCommand", "ExtendDateEnableConverter"));
            details.Children.Add(CreateLoanButton("STATEMENTS / ACCOUNT HISTORY", "SecondaryColor", "BindingContext.StatementHistoryCommand", null));
            details.Children.Add(CreateLoanButton("CLOSE LOAN", "SecondaryColor", "BindingContext.CloseAccountCommand", "CloseLoanBtnVisibleConverter"));
            details.Children.Add(CreateLoanButton("VIEW DOCUMENTS", "SecondaryColor", "BindingContext.ViewDocumentCommand", null));

            // Two columns: captions on the left sized to their text, and values in the star column
            // aligned to its end. Each of the three rows is sized to its content.
            var creditGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 10
            };
            // This binding is on the grid, and the binding to IsShown is on the frame around it.
            // Both values must be true for the rows to appear.
            creditGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowingMore"));

            // Grid.Children.Add takes the column before the row, so this caption goes in column 0,
            // row 0.
            creditGrid.Children.Add(new Label { Text = "Line of Credit Limit", TextColor = Color.Black, FontSize = labelMedium }, 0, 0);

            var creditLimitLabel = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.End,
                FontSize = labelMedium,
                FontAttributes = FontAttributes.Bold
            };
            creditLimitLabel.SetBinding(Label.TextProperty, new Binding("CreditLimit", stringFormat: "{0:C}"));
            creditGrid.Children.Add(creditLimitLabel, 1, 0);

            creditGrid.Children.Add(new Label { Text = "Available Credit", TextColor = Color.Black, FontSize = labelMedium }, 0, 1);

            var availableLabel = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.End,
                FontSize = labelMedium,
                FontAttributes = FontAttributes.Bold
            };
            availableLabel.SetBinding(Label.TextProperty, new Binding("AvailableLimit", stringFormat: "{0:C}"));
            creditGrid.Children.Add(availableLabel, 1, 1);

            var closeDateCaption = new Label { Text = "Next Statement Close Date", TextColor = Color.Black, FontSize = labelMedium };
            closeDateCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("Payables.Count"));
            creditGrid.Children.Add(closeDateCaption, 0, 2);

            var closeDateLabel = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.End,
                FontSize = labelMedium,
                FontAttributes = FontAttributes.Bold
            };
            closeDateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Payables.Count"));
            // Same source and converter as the due-date span above, but in a numeric
            // month/day/year form.
            closeDateLabel.SetBinding(Label.TextProperty, new Binding("Payables[0].DueDate",
                converter: (IValueConverter)FindTemplateResource("UtcToLocalTimeZoneConverter"),
                stringFormat: "{0:MM/dd/yyyy}"));
            creditGrid.Children.Add(closeDateLabel, 1, 2);

            var creditFrame = new Frame
            {
                BackgroundColor = Color.WhiteSmoke,
                BorderColor = Color.LightGray,
                HasShadow = false,
                Margin = new Thickness(0, 10, 0, 0),
                Content = creditGrid
            };
            // Shown while the item is expanded, in step with the show-less button below.
            creditFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShown"));
            details.Children.Add(creditFrame);

            var showMoreStack = new StackLayout { Margin = new Thickness(0, 10, 0, 0) };
            // InverseBoolConverter makes this stack the opposite of the credit frame, so exactly
            // one of show-more and show-less is visible for a given IsShown.
            showMoreStack.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsShown", converter: (IValueConverter)FindTemplateResource("InverseBoolConverter")));
            showMoreStack.Children.Add(new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.LightGray
            });
            var showMoreButton = new Button
            {
                Text = "Show More  ▼",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
                TextColor = (Color)FindTemplateResource("Black80"),
                FontSize = buttonMedium
            };
            // Both expand buttons call the same ShowMoreTapCommand with the item. Which button the
            // user sees depends only on IsShown.
            showMoreButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ShowMoreTapCommand", source: LOCStackCard));
            showMoreButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            showMoreStack.Children.Add(showMoreButton);
            details.Children.Add(showMoreStack);

            var showLessButton = new Button
            {
                Text = "Show Less  ▲",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
                TextColor = (Color)FindTemplateResource("Black80"),
                FontSize = buttonMedium
            };
            showLessButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ShowMoreTapCommand", source: LOCStackCard));
            showLessButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // Visible exactly when the credit frame is, so collapsing is offered only after the
            // card has been expanded.
            showLessButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShown"));
            details.Children.Add(showLessButton);

            // The outer frame is the root of the card, and the item assigned as its binding
            // context drives every relative binding above.
            return card;
        }
    }
}
