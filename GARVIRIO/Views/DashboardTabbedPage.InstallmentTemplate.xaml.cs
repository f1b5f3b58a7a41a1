/*
 * Builds in code the card shown for each installment-loan item: a rounded frame holding the loan
 * ID, a balance line, a due line and four action buttons. Text, border colour and visibility bind
 * to the item itself. Each button's command binds through the BindingContext of
 * InstallmentExtendPaymentList, and the item is passed as the command parameter. Converters,
 * styles and colours are fetched by key with FindResource each time a card is built, so every key
 * must resolve to the type it is cast to. IdiomFont supplies the device-dependent font for the
 * three labels.
 */
using GARVIRIO.ViewModels.CustomerPages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class DashboardTabbedPage : TabbedPage
    {
        /// <summary>
        /// Hands back a new OnIdiom each call, and the assignment to Label.Font resolves it: the
        /// 15-point system font on phones, 20-point on tablets.
        /// </summary>
        private static Font IdiomFont()
        {
            return new OnIdiom<Font>
            {
                Phone = Font.SystemFontOfSize(15),
                Tablet = Font.SystemFontOfSize(20)
            };
        }

        private DataTemplate CreateInstallmentItemTemplate()
        {
            // The factory runs once per realized item, so every view, span and binding below is
            // created fresh for each card.
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    BackgroundColor = Color.WhiteSmoke,
                    HasShadow = true,
                    CornerRadius = 10f,
                    Padding = new Thickness(15)
                };
                // A name scope per frame lets each card register "InstallmentfirstLabel" without
                // the names of different cards colliding.
                var nameScope = new NameScope();
                NameScope.SetNameScope(frame, nameScope);
                // Binding to "." hands the whole item to the converter, so the border colour can
                // depend on any of its fields.
                frame.SetBinding(Frame.BorderColorProperty,
                    new Binding(".", converter: (IValueConverter)FindResource("BorderColorConverter")));

                var stack = new StackLayout { VerticalOptions = LayoutOptions.Center };

                var loanIdLabel = new Label
                {
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Font = IdiomFont()
                };
                loanIdLabel.SetBinding(Label.TextProperty, new Binding("LoanID"));
                stack.Children.Add(loanIdLabel);

                var installmentFirstLabel = new Label
                {
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Font = IdiomFont()
                };
                ((INameScope)nameScope).RegisterName("InstallmentfirstLabel", installmentFirstLabel);
                // StyleId is filled with the registered name only when nothing set it earlier, so
                // an existing StyleId is kept.
                if (installmentFirstLabel.StyleId == null)
                    installmentFirstLabel.StyleId = "InstallmentfirstLabel";

                var loanTypeSpan = new Span { FontAttributes = FontAttributes.Bold };
                // The format applies to the converter's output. If that output is a string, "N" is
                // ignored, so a converted value "X" shows as "X Balance :".
                loanTypeSpan.SetBinding(Span.TextProperty,
                    new Binding("LoanType",
                        converter: (IValueConverter)FindResource("LoanTypeStringConverter"),
                        stringFormat: "{0:N} Balance :"));
                var loanAmountSpan = new Span { FontAttributes = FontAttributes.Bold, FontSize = 18 };
                // "C" formats with the current culture's currency, e.g. 1234.5 becomes "$1,234.50"
                // under en-US.
                loanAmountSpan.SetBinding(Span.TextProperty, new Binding("LoanAmount", stringFormat: "{0:C}"));
                var loanText = new FormattedString();
                loanText.Spans.Add(loanTypeSpan);
                loanText.Spans.Add(loanAmountSpan);
                installmentFirstLabel.FormattedText = loanText;
                stack.Children.Add(installmentFirstLabel);

                var dueLabel = new Label
                {
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Font = IdiomFont()
                };
                // The whole due line's visibility comes from PendingACH through
                // InverseBoolConverter.
                dueLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("PendingACH", converter: (IValueConverter)FindResource("InverseBoolConverter")));
                var dueBalanceSpan = new Span();
                dueBalanceSpan.SetBinding(Span.TextProperty, new Binding("DueBalance", stringFormat: "{0:C}"));
                var dueOnSpan = new Span { Text = " Due on " };
                var dueDateSpan = new Span();
                // The indexer path reads the first payable only, so Payables needs at least one
                // entry for a date to appear. The converted value is shown as full month name, day
                // and four-digit year.
                dueDateSpan.SetBinding(Span.TextProperty,
                    new Binding("Payables[0].DueDate",
                        converter: (IValueConverter)FindResource("UtcToLocalTimeZoneConverter"),
                        stringFormat: "{0:MMMM d, yyyy}"));
                var dueText = new FormattedString();
                dueText.Spans.Add(dueBalanceSpan);
                dueText.Spans.Add(dueOnSpan);
                dueText.Spans.Add(dueDateSpan);
                dueLabel.FormattedText = dueText;
                stack.Children.Add(dueLabel);

                var makePaymentButton = new Button
                {
                    Text = "MAKE PAYMENT",
                    Style = (Style)FindResource("LoanButtonStyle")
                };
                makePaymentButton.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("LoanType", converter: (IValueConverter)FindResource("LoanTypeToColorConverter")));
                // Setting the source to the list makes the path start at the list's BindingContext
                // rather than at the item that the button inherits.
                makePaymentButton.SetBinding(Button.CommandProperty,
                    new Binding("BindingContext.MakePaymentCommand", source: InstallmentExtendPaymentList));
                // The item itself becomes the parameter, so one shared command knows which loan
                // was tapped.
                makePaymentButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                makePaymentButton.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(".", converter: (IValueConverter)FindResource("CanPayConverter")));
                stack.Children.Add(makePaymentButton);

                var extendDueDateButton = new Button
                {
                    Text = "EXTEND DUE DATE",
                    Style = (Style)FindResource("LoanButtonStyle"),
                    BackgroundColor = (Color)FindResource("SecondaryColor")
                };
                // This button gets its visibility from the item through ExtendDateEnableConverter,
                // and it uses the shared SecondaryColor instead of the per-loan-type colour given
                // to the payment button.
                extendDueDateButton.SetBinding(Button.CommandProperty,
                    new Binding("BindingContext.DueDatExtensionCommand", source: InstallmentExtendPaymentList));
                extendDueDateButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                extendDueDateButton.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(".", converter: (IValueConverter)FindResource("ExtendDateEnableConverter")));
                stack.Children.Add(extendDueDateButton);

                var statementsButton = new Button
                {
                    Text = "STATEMENTS / ACCOUNT HISTORY",
                    Style = (Style)FindResource("LoanButtonStyle"),
                    BackgroundColor = (Color)FindResource("SecondaryColor")
                };
                // The statements and documents buttons have no visibility binding, so they appear
                // on every card.
                statementsButton.SetBinding(Button.CommandProperty,
                    new Binding("BindingContext.StatementHistoryCommand", source: InstallmentExtendPaymentList));
                statementsButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                stack.Children.Add(statementsButton);

                var documentsButton = new Button
                {
                    Text = "VIEW DOCUMENTS",
                    Style = (Style)FindResource("LoanButtonStyle"),
                    BackgroundColor = (Color)FindResource("SecondaryColor")
                };
                documentsButton.SetBinding(Button.CommandProperty,
                    new Binding("BindingContext.ViewDocumentCommand", source: InstallmentExtendPaymentList));
                documentsButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                stack.Children.Add(documentsButton);

                // The frame is the card's root, and its name scope covers the whole stack.
                frame.Content = stack;
                return frame;
            });
        }
    }
}
