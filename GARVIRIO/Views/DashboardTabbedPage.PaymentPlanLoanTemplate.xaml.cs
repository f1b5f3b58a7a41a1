/*
 * Builds the view for one payment plan card in code, with resource and named-element lookups done
 * by hand in the way XAML's StaticResource and x:Reference would resolve them. LoadDataTemplate
 * creates a new Frame tree on each call, and its bindings resolve against whatever item becomes
 * the card's binding context. FindResource and FindByName both walk parentValues in order, and the
 * first match wins. Set parentValues before calling LoadDataTemplate, because both lookups iterate
 * it and throw when nothing matches.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GARVIRIO.Views
{
    public partial class DashboardTabbedPage : TabbedPage
    {
        private sealed partial class PaymentPlanCardTemplate
        {
            /// <summary>
            /// These are the ancestor objects used for lookups, searched from the first entry to
            /// the last. An earlier entry shadows a later one that has the same key or name.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Every resource key used here must resolve through FindResource, otherwise building
            /// the card throws KeyNotFoundException. The paymentPlan name must also be found by
            /// FindByName for the same reason. The result is typed as object, but it is always the
            /// Frame built below.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var frame = new Frame
                {
                    BackgroundColor = Color.WhiteSmoke,
                    HasShadow = true,
                    CornerRadius = 10f,
                    Padding = new Thickness(15.0)
                };
                // The "." path passes the whole item to the converter, so the border colour is
                // worked out from the item itself rather than from one of its properties.
                frame.SetBinding(Frame.BorderColorProperty, new Binding(".", converter: (IValueConverter)FindResource("BorderColorConverter")));

                var loanIdLabel = new Label
                {
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.Center,
                    FontAttributes = (FontAttributes) new FontAttributesConverter().ConvertFromInvariantString("Bold"),
                    Font = new OnIdiom<Font>() { Phone = (Font) new FontTypeConverter().ConvertFromInvariantString("15"), Tablet = (Font) new FontTypeConverter().ConvertFromInvariantString("20") }
                };
                loanIdLabel.SetBinding(Label.TextProperty, "LoanID");

                var totalBalanceSpan = new Span
                {
                    FontAttributes = (FontAttributes) new FontAttributesConverter().ConvertFromInvariantString("Bold")
                };
                // The "C" format uses the current culture's currency rules, so 1234.5 under en-US
                // appears as "$1,234.50".
                totalBalanceSpan.SetBinding(Span.TextProperty, new Binding("TotalBalance", stringFormat: "{0:C}"));

                var balanceLabel = new Label
                {
                    TextColor = Color.Black,
                    FontAttributes = (FontAttributes) new FontAttributesConverter().ConvertFromInvariantString("Bold"),
                    VerticalTextAlignment = (TextAlignment) new TextAlignmentConverter().ConvertFromInvariantString("Center"),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Font = new OnIdiom<Font>()
                    {
                        Phone = (Font) new FontTypeConverter().ConvertFromInvariantString("15"),
                        Tablet = (Font) new FontTypeConverter().ConvertFromInvariantString("20")
                    },
                    FormattedText = new FormattedString()
                    {
                        Spans = {
                            new Span() {
                                // The fixed prefix comes first, and the bound total span is
                                // appended after it in the same label.
                                Text = "Payment Plan : ",
                                FontAttributes = (FontAttributes) new FontAttributesConverter().ConvertFromInvariantString("Bold")
                            },
                            totalBalanceSpan
                        }
                    }
                };

                var dueAmountSpan = new Span();
                // Like the border, this passes the whole item to its converter, so the due amount
                // text comes from the converter and not from a single property.
                dueAmountSpan.SetBinding(Span.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("PaymentPlanDueAmountConverter")));

                var dueDateSpan = new Span();
                // This reads only the first entry of Payables. If the list is empty or null, the
                // binding fails and the span stays blank. The converter runs before the format,
                // which gives a full month name, a day with no leading zero and a four-digit year.
                dueDateSpan.SetBinding(Span.TextProperty, new Binding("Payables[0].DueDate", converter: (IValueConverter)FindResource("UtcToLocalTimeZoneConverter"), stringFormat: "{0:MMMM d, yyyy}"));

                var dueLabel = new Label
                {
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Font = new OnIdiom<Font>()
                    {
                        Phone = (Font) new FontTypeConverter().ConvertFromInvariantString("15"),
                        Tablet = (Font) new FontTypeConverter().ConvertFromInvariantString("20")
                    },
                    FormattedText = new FormattedString()
                    {
                        Spans = {
                            dueAmountSpan,
                            new Span()
                            {
                                Text = " Due on "
                            },
                            dueDateSpan
                        }
                    }
                };

                var makePaymentButton = new Button()
                {
                    Text = "MAKE PAYMENT",
                    Style = (Style) FindResource("LoanButtonStyle"),
                    BackgroundColor = (Color) FindResource("SecondaryColor")
                };
                // The command is taken from the BindingContext of the element named paymentPlan,
                // not from the card's item. The item itself is sent as the command parameter on
                // the next line.
                makePaymentButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.MakePtpPaymentCommand", source: FindByName("paymentPlan")));
                makePaymentButton.SetBinding(Button.CommandParameterProperty, ".");

                var paymentHistoryButton = new Button()
                {
                    Text = "SCHEDULED PAYMENT HISTORY",
                    Style = (Style) FindResource("LoanButtonStyle"),
                    BackgroundColor = (Color) FindResource("SecondaryColor")
                };
                paymentHistoryButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.PaymentScheduleCommand", source: FindByName("paymentPlan")));
                paymentHistoryButton.SetBinding(Button.CommandParameterProperty, ".");

                // The order of the children is the order shown on the card, from top to bottom.
                frame.Content = new StackLayout()
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(5.0, 0.0),
                    Children = {
                        loanIdLabel,
                        balanceLabel,
                        dueLabel,
                        makePaymentButton,
                        paymentHistoryButton
                    }
                };

                return frame;
            }

            /// <summary>
            /// Ancestors are searched first and application resources last, so a parent's entry
            /// overrides an application-wide entry with the same key.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    // Forms 5 keeps IsResourcesCreated internal, so reading Resources creates an
                    // empty dictionary on parents that never declared one.
                    if (parent is VisualElement provider && provider.Resources.TryGetValue(key, out var value))
                        return value;
                }

                // Without an application instance, the lookup skips straight to the exception.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }

            /// <summary>
            /// Ancestors that are not BindableObjects, or that have no attached name scope, are
            /// skipped. The first non-null match is returned.
            /// </summary>
            private object FindByName(string name)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is BindableObject bindable)
                    {
                        var found = NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }

                throw new KeyNotFoundException("Can not find the object referenced by " + name);
            }
        }
    }
}
