/*
 * Builds one loan card in code for a data template: a rounded shadowed frame containing a vertical
 * stack of three labels and four buttons. Bindings without an explicit source read the loan item
 * that becomes the frame's binding context. Command bindings read commands from the binding
 * context of the element named TexasPaydayView and pass the loan item as the parameter, so the
 * buttons call into the page's view model. Converters, the button style and the secondary color
 * are looked up by key through FindResource.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GARVIRIO.Views
{
    public partial class DashboardTabbedPage : TabbedPage
    {
        /// <summary>
        /// Returns the finished frame typed as object, ready to serve as a template's content.
        /// </summary>
        private object LoadDataTemplate()
        {
            var frame = new Frame
            {
                BackgroundColor = Color.WhiteSmoke,
                HasShadow = true,
                CornerRadius = 10f,
                Padding = new Thickness(15)
            };
            // Gives the frame its own name scope so that the txLabel name registered below belongs
            // to this card rather than to the page, letting each card built from the template
            // register the same name.
            var nameScope = new NameScope();
            NameScope.SetNameScope(frame, nameScope);
            // The path "." hands the whole loan item to the converter, so the border color can
            // depend on any of its properties.
            frame.SetBinding(Frame.BorderColorProperty, new Binding(".", converter: (IValueConverter)FindResource("BorderColorConverter")));

            var stack = new StackLayout
            {
                Margin = new Thickness(5, 0),
                Spacing = 10
            };

            var loanIdLabel = new Label
            {
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Font = IdiomFont()
            };
            loanIdLabel.SetBinding(Label.TextProperty, "LoanID");
            stack.Children.Add(loanIdLabel);

            var txLabel = new Label
            {
                StyleId = "txLabel",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Font = IdiomFont()
            };
            ((INameScope)nameScope).RegisterName("txLabel", txLabel);
            var loanTypeSpan = new Span { FontAttributes = FontAttributes.Bold };
            // The format string appends " Balance :" after the converted loan type text.
            loanTypeSpan.SetBinding(Span.TextProperty, new Binding("LoanType",
                converter: (IValueConverter)FindResource("LoanTypeStringConverter"),
                stringFormat: "{0:N} Balance :"));
            var balanceSpan = new Span { FontAttributes = FontAttributes.Bold, FontSize = 18 };
            // TotalBalance is shown as currency for the current culture, so 1250 becomes
            // "$1,250.00" under en-US.
            balanceSpan.SetBinding(Span.TextProperty, new Binding("TotalBalance", stringFormat: "{0:C}"));
            var balanceText = new FormattedString();
            balanceText.Spans.Add(loanTypeSpan);
            balanceText.Spans.Add(balanceSpan);
            // The spans render in the order added: the loan type text first, then the larger
            // balance.
            txLabel.FormattedText = balanceText;
            stack.Children.Add(txLabel);

            var dueLabel = new Label
            {
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Font = IdiomFont()
            };
            // Visibility is decided only by the first payable's due date, through the converter.
            dueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Payables[0].DueDate",
                converter: (IValueConverter)FindResource("DueAmountVisibleConverter")));
            var dueAmountSpan = new Span();
            dueAmountSpan.SetBinding(Span.TextProperty, new Binding("DueBalance", stringFormat: "{0:C}"));
            // Fixed text between the currency amount and the formatted date.
            var dueOnSpan = new Span { Text = " Due on " };
            var dueDateSpan = new Span();
            // The due date is converted from UTC to local time before being formatted as the full
            // month name, day and four-digit year.
            dueDateSpan.SetBinding(Span.TextProperty, new Binding("Payables[0].DueDate",
                converter: (IValueConverter)FindResource("UtcToLocalTimeZoneConverter"),
                stringFormat: "{0:MMMM d, yyyy}"));
            var dueText = new FormattedString();
            dueText.Spans.Add(dueAmountSpan);
            dueText.Spans.Add(dueOnSpan);
            dueText.Spans.Add(dueDateSpan);
            dueLabel.FormattedText = dueText;
            stack.Children.Add(dueLabel);

            // Looked up once while the template is built and used as the explicit source for every
            // command binding below.
            var paydayView = this.FindByName<Element>("TexasPaydayView");

            var makePaymentButton = new Button
            {
                Text = "MAKE PAYMENT",
                Style = (Style)FindResource("LoanButtonStyle")
            };
            makePaymentButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("LoanType",
                converter: (IValueConverter)FindResource("LoanTypeToColorConverter")));
            // The path goes through the source's BindingContext, so the command follows that view
            // model rather than the loan item.
            makePaymentButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.MakePaymentCommand", source: paydayView));
            makePaymentButton.SetBinding(Button.CommandParameterProperty, ".");
            // Shown or hidden according to the whole loan item, through CanPayConverter.
            makePaymentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(".",
                converter: (IValueConverter)FindResource("CanPayConverter")));
            stack.Children.Add(makePaymentButton);

            var schedulePaymentButton = new Button
            {
                Text = "SCHEDULE PAYMENT",
                Style = (Style)FindResource("LoanButtonStyle"),
                BackgroundColor = (Color)FindResource("SecondaryColor")
            };
            // This button has no visibility binding.
            schedulePaymentButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.PaydaySchedulePaymentCommand", source: paydayView));
            schedulePaymentButton.SetBinding(Button.CommandParameterProperty, ".");
            stack.Children.Add(schedulePaymentButton);

            var extendDueDateButton = new Button
            {
                Text = "EXTEND DUE DATE",
                Style = (Style)FindResource("LoanButtonStyle"),
                BackgroundColor = (Color)FindResource("SecondaryColor")
            };
            // The command path is spelled exactly as it is named on the view model.
            extendDueDateButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DueDatExtensionCommand", source: paydayView));
            extendDueDateButton.SetBinding(Button.CommandParameterProperty, ".");
            // Visibility of the extension button is decided from the whole loan item.
            extendDueDateButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(".",
                converter: (IValueConverter)FindResource("ExtendDateEnableConverter")));
            stack.Children.Add(extendDueDateButton);

            var viewDocumentsButton = new Button
            {
                Text = "VIEW DOCUMENTS",
                Style = (Style)FindResource("LoanButtonStyle"),
                BackgroundColor = (Color)FindResource("SecondaryColor")
            };
            viewDocumentsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewDocumentCommand", source: paydayView));
            viewDocumentsButton.SetBinding(Button.CommandParameterProperty, ".");
            // This button also has no visibility binding.
            stack.Children.Add(viewDocumentsButton);

            // The stack becomes the frame's only child.
            frame.Content = stack;
            return frame;
        }
    }
}
