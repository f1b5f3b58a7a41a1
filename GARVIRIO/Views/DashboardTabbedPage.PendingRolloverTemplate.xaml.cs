/*
 * Builds the card for one pending rollover loan: a Frame wrapping a vertical stack of labels and
 * buttons whose values all come from data bindings. The card's binding context is the loan item.
 * Labels read its properties, and converters and styles come from FindResource. Each button takes
 * its command from the BindingContext of TexasPaydayPendingRolloverView and passes the loan item
 * as the parameter. GetIdiomFont gives the text labels a font sized for the device idiom.
 */
namespace GARVIRIO.Views
{
    using GARVIRIO.Models;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Dashboard tabbed page.
    /// </summary>
    public partial class DashboardTabbedPage : Xamarin.Forms.TabbedPage
    {
        /// <summary>
        /// Builds the card shown for a pending rollover loan.
        /// </summary>
        private View CreatePendingRolloverLoanCard()
        {
            // The Frame is the returned view; the stack built below becomes its Content just
            // before returning.
            var card = new Frame
            {
                BackgroundColor = Color.WhiteSmoke,
                HasShadow = true,
                CornerRadius = 10f,
                Padding = new Thickness(15d)
            };
            // Path "." hands the whole loan item to BorderColorConverter, so the border color can
            // depend on more than one property.
            card.SetBinding(Frame.BorderColorProperty, new Binding
            {
                Path = ".",
                Converter = (IValueConverter)FindResource("BorderColorConverter")
            });

            // Children appear top to bottom in the order they are added: loan ID, balance line,
            // due line, then the four buttons.
            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5d, 0d)
            };

            var loanIdLabel = new Label
            {
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Font = GetIdiomFont()
            };
            // The text is bound straight to LoanID with no converter or format.
            loanIdLabel.SetBinding(Label.TextProperty, new Binding("LoanID"));
            layout.Children.Add(loanIdLabel);

            var firstLabel = new Label
            {
                StyleId = "firstLabel",
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Font = GetIdiomFont()
            };
            // Two spans share one label. The loan type passes through LoanTypeStringConverter with
            // " Balance :" appended, then TotalBalance is shown at size 18 as currency. For
            // example, 250 with an en-US culture becomes "$250.00".
            var balanceText = new FormattedString();
            var loanTypeSpan = new Span { FontAttributes = FontAttributes.Bold };
            loanTypeSpan.SetBinding(Span.TextProperty, new Binding
            {
                Path = "LoanType",
                Converter = (IValueConverter)FindResource("LoanTypeStringConverter"),
                StringFormat = "{0:N} Balance :"
            });
            balanceText.Spans.Add(loanTypeSpan);
            var totalBalanceSpan = new Span { FontAttributes = FontAttributes.Bold, FontSize = 18 };
            totalBalanceSpan.SetBinding(Span.TextProperty, new Binding
            {
                Path = "TotalBalance",
                StringFormat = "{0:C}"
            });
            balanceText.Spans.Add(totalBalanceSpan);
            firstLabel.FormattedText = balanceText;
            layout.Children.Add(firstLabel);

            var dueLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Whether the due line shows is decided from the first payable's DueDate, while the
            // amount shown comes from DueBalance; both paths resolve against the same loan item.
            dueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding
            {
                Path = "Payables[0].DueDate",
                Converter = (IValueConverter)FindResource("DueAmountVisibleConverter")
            });
            dueLabel.Font = GetIdiomFont();
            var dueText = new FormattedString();
            var dueBalanceSpan = new Span();
            dueBalanceSpan.SetBinding(Span.TextProperty, new Binding
            {
                Path = "DueBalance",
                StringFormat = "{0:C}"
            });
            dueText.Spans.Add(dueBalanceSpan);
            // A literal span sits between the two bound spans, giving text such as "$120.00 Due on
            // " followed by the month name, day and year.
            dueText.Spans.Add(new Span { Text = " Due on " });
            var dueDateSpan = new Span();
            // The first payable's DueDate goes through UtcToLocalTimeZoneConverter before the
            // "MMMM d, yyyy" format is applied, so the calendar day shown follows the device's
            // time zone.
            dueDateSpan.SetBinding(Span.TextProperty, new Binding
            {
                Path = "Payables[0].DueDate",
                Converter = (IValueConverter)FindResource("UtcToLocalTimeZoneConverter"),
                StringFormat = "{0:MMMM d, yyyy}"
            });
            dueText.Spans.Add(dueDateSpan);
            dueLabel.FormattedText = dueText;
            layout.Children.Add(dueLabel);

            var makePaymentButton = new Button
            {
                Text = "MAKE PAYMENT",
                Style = (Style)FindResource("LoanButtonStyle")
            };
            makePaymentButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding
            {
                Path = "LoanType",
                Converter = (IValueConverter)FindResource("LoanTypeToColorConverter")
            });
            // Source points the binding at TexasPaydayPendingRolloverView, so the path reads a
            // command from that view's BindingContext rather than from the loan item. The "."
            // parameter binding then passes the loan item itself to the command.
            makePaymentButton.SetBinding(Button.CommandProperty, new Binding
            {
                Path = "BindingContext.MakePaymentCommand",
                Source = TexasPaydayPendingRolloverView
            });
            makePaymentButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // CanPayConverter receives the whole loan item and decides whether this button shows;
            // the cancel, extend and documents buttons carry no visibility binding.
            makePaymentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding
            {
                Path = ".",
                Converter = (IValueConverter)FindResource("CanPayConverter")
            });
            layout.Children.Add(makePaymentButton);

            var cancelPaymentButton = new Button
            {
                Text = "CANCEL SCHEDULED PAYMENT",
                Style = (Style)FindResource("LoanButtonStyle"),
                BackgroundColor = (Color)FindResource("SecondaryColor")
            };
            // The cancel button is wired the same way as make payment: command from the view's
            // BindingContext, loan item as parameter.
            cancelPaymentButton.SetBinding(Button.CommandProperty, new Binding
            {
                Path = "BindingContext.PaydayCancelPaymentCommand",
                Source = TexasPaydayPendingRolloverView
            });
            cancelPaymentButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            layout.Children.Add(cancelPaymentButton);

            var extendDueDateButton = new Button
            {
                Text = "EXTEND DUE DATE",
                Style = (Style)FindResource("LoanButtonStyle"),
                BackgroundColor = (Color)FindResource("SecondaryColor")
            };
            extendDueDateButton.SetBinding(Button.CommandProperty, new Binding
            {
                Path = "BindingContext.DueDatExtensionCommand",
                Source = TexasPaydayPendingRolloverView
            });
            extendDueDateButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // This button is bound like the others but set hidden here; nothing in this method
            // makes it visible.
            extendDueDateButton.IsVisible = false;
            layout.Children.Add(extendDueDateButton);

            var viewDocumentsButton = new Button
            {
                Text = "VIEW DOCUMENTS",
                Style = (Style)FindResource("LoanButtonStyle"),
                BackgroundColor = (Color)FindResource("SecondaryColor")
            };
            // The documents command also receives the loan item through the "." parameter binding.
            viewDocumentsButton.SetBinding(Button.CommandProperty, new Binding
            {
                Path = "BindingContext.ViewDocumentCommand",
                Source = TexasPaydayPendingRolloverView
            });
            viewDocumentsButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            layout.Children.Add(viewDocumentsButton);

            card.Content = layout;
            return card;
        }

        /// <summary>
        /// The OnIdiom&lt;Font&gt; is converted implicitly to a Font for the current device idiom:
        /// size 15 on phones and 20 on tablets. A new value is built on each call.
        /// </summary>
        private static Font GetIdiomFont()
        {
            return new OnIdiom<Font>
            {
                Phone = Font.SystemFontOfSize(15),
                Tablet = Font.SystemFontOfSize(20)
            };
        }
    }
}
