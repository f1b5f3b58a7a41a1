/*
 * Builds one loan card in code for each payday item in a list on the dashboard tabbed page, and
 * returns a Frame whose StackLayout shows the loan ID, a balance line, a due line and three action
 * buttons. The card's binding context is the loan item itself; the buttons take their commands
 * from the element named caPaydayList and pass the item as the parameter. LoadDataTemplate relies
 * on two lookup helpers. FindResource walks parentValues and then the application resources for
 * converters, styles and colors. FindReference looks in the card's own name scope and then in the
 * scopes attached to parentValues. parentValues must be set before LoadDataTemplate is called.
 */
namespace GARVIRIO.Views
{
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class DashboardTabbedPage : global::Xamarin.Forms.TabbedPage {
        private sealed partial class PaydayCardTemplate {
            /// <summary>
            /// Ancestor objects searched by both lookup helpers; earlier entries are checked first,
            /// so they take precedence over later ones and over the application resources.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Creates a new tree on each call, so every card gets its own controls and its own
            /// name scope.
            /// </summary>
            internal object LoadDataTemplate() {
                var loanFrame = new Frame();
                var nameScope = new NameScope();
                // The scope is attached to the frame so that names registered below belong to this
                // card rather than to the page.
                NameScope.SetNameScope(loanFrame, nameScope);
                var loanLayout = new StackLayout();
                var loanIdLabel = new Label();
                var firstLabel = new Label();
                var dueLabel = new Label();
                var makePaymentButton = new Button();
                var extendDueDateButton = new Button();
                var viewDocumentsButton = new Button();

                ((INameScope)nameScope).RegisterName("firstLabel", firstLabel);
                // StyleId is only filled when empty, so a value set earlier is kept.
                if (firstLabel.StyleId == null) {
                    firstLabel.StyleId = "firstLabel";
                }

                // Binding to "." hands the whole loan item to the converter, which picks the
                // border color from it.
                loanFrame.SetBinding(Frame.BorderColorProperty, new Binding(".", converter: (IValueConverter)FindResource("BorderColorConverter")));
                loanFrame.SetValue(VisualElement.BackgroundColorProperty, Color.WhiteSmoke);
                loanFrame.SetValue(Frame.HasShadowProperty, true);
                loanFrame.SetValue(Frame.CornerRadiusProperty, 10f);
                loanFrame.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(15d));

                loanLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                loanLayout.SetValue(View.MarginProperty, new Thickness(5d, 0d));

                loanIdLabel.SetBinding(Label.TextProperty, new Binding("LoanID"));
                loanIdLabel.SetValue(Label.TextColorProperty, Color.Black);
                loanIdLabel.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
                loanIdLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.CenterAndExpand);
                // The cast picks the size for the current device idiom: 15 on a phone, 20 on a
                // tablet.
                loanIdLabel.SetValue(Label.FontProperty, (Font)new OnIdiom<Font> { Phone = Font.SystemFontOfSize(15), Tablet = Font.SystemFontOfSize(20) });
                loanLayout.Children.Add(loanIdLabel);

                firstLabel.SetValue(Label.TextColorProperty, Color.Black);
                firstLabel.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
                firstLabel.SetValue(Label.VerticalTextAlignmentProperty, TextAlignment.Center);
                firstLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
                firstLabel.SetValue(Label.FontProperty, (Font)new OnIdiom<Font> { Phone = Font.SystemFontOfSize(15), Tablet = Font.SystemFontOfSize(20) });
                var balanceText = new FormattedString();
                var loanTypeSpan = new Span();
                // The converter turns the loan type into text before the format is applied, and
                // the literal " Balance :" is appended to it.
                loanTypeSpan.SetBinding(Span.TextProperty, new Binding("LoanType", converter: (IValueConverter)FindResource("LoanTypeStringConverter"), stringFormat: "{0:N} Balance :"));
                loanTypeSpan.SetValue(Span.FontAttributesProperty, FontAttributes.Bold);
                balanceText.Spans.Add(loanTypeSpan);
                var balanceSpan = new Span();
                // The index path reads only the first payable; any later payables never show on
                // the card.
                balanceSpan.SetBinding(Span.TextProperty, new Binding("Payables[0].Balance", stringFormat: "{0:C}"));
                balanceSpan.SetValue(Span.FontAttributesProperty, FontAttributes.Bold);
                balanceSpan.SetValue(Span.FontSizeProperty, 18d);
                balanceText.Spans.Add(balanceSpan);
                firstLabel.SetValue(Label.FormattedTextProperty, balanceText);
                loanLayout.Children.Add(firstLabel);

                // The Font set a few lines below also carries a size, so the named default size
                // set here is not the last word on the text size.
                dueLabel.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Default, typeof(Label)));
                dueLabel.SetValue(Label.TextColorProperty, Color.Black);
                dueLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
                dueLabel.SetValue(Label.FontProperty, (Font)new OnIdiom<Font> { Phone = Font.SystemFontOfSize(15), Tablet = Font.SystemFontOfSize(20) });
                var dueText = new FormattedString();
                var dueAmountSpan = new Span();
                dueAmountSpan.SetBinding(Span.TextProperty, new Binding("Payables[0].Balance", stringFormat: "{0:C}"));
                dueText.Spans.Add(dueAmountSpan);
                var dueOnSpan = new Span();
                dueOnSpan.SetValue(Span.TextProperty, " Due on ");
                dueText.Spans.Add(dueOnSpan);
                var dueDateSpan = new Span();
                // The due date is converted from UTC to local time before it is formatted, for
                // example as a month name, day and four-digit year.
                dueDateSpan.SetBinding(Span.TextProperty, new Binding("Payables[0].DueDate", converter: (IValueConverter)FindResource("UtcToLocalTimeZoneConverter"), stringFormat: "{0:MMMM d, yyyy}"));
                dueText.Spans.Add(dueDateSpan);
                dueLabel.SetValue(Label.FormattedTextProperty, dueText);
                loanLayout.Children.Add(dueLabel);

                makePaymentButton.SetValue(Button.TextProperty, "MAKE PAYMENT");
                makePaymentButton.Style = (Style)FindResource("LoanButtonStyle");
                makePaymentButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("LoanType", converter: (IValueConverter)FindResource("LoanTypeToColorConverter")));
                // The command comes from the BindingContext of caPaydayList, which is the list's
                // view model, not from the loan item. The lookup runs while the card is built, so
                // a missing name throws at that point.
                makePaymentButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.MakePaymentCommand", source: FindReference(nameScope, "caPaydayList")));
                // Passing the item itself lets the shared command tell which loan was tapped.
                makePaymentButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                // The button is shown only when the converter judges, from the whole item, that
                // the loan can be paid.
                makePaymentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: (IValueConverter)FindResource("CanPayConverter")));
                loanLayout.Children.Add(makePaymentButton);

                extendDueDateButton.SetValue(Button.TextProperty, "EXTEND DUE DATE");
                extendDueDateButton.Style = (Style)FindResource("LoanButtonStyle");
                // A background set directly on the button overrides the one that comes from
                // LoanButtonStyle.
                extendDueDateButton.BackgroundColor = (Color)FindResource("SecondaryColor");
                extendDueDateButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DueDatExtensionCommand", source: FindReference(nameScope, "caPaydayList")));
                extendDueDateButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                extendDueDateButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: (IValueConverter)FindResource("ExtendDateEnableConverter")));
                loanLayout.Children.Add(extendDueDateButton);

                viewDocumentsButton.SetValue(Button.TextProperty, "VIEW DOCUMENTS");
                viewDocumentsButton.Style = (Style)FindResource("LoanButtonStyle");
                viewDocumentsButton.BackgroundColor = (Color)FindResource("SecondaryColor");
                viewDocumentsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewDocumentCommand", source: FindReference(nameScope, "caPaydayList")));
                viewDocumentsButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                // This button has no visibility binding, so it is shown on every card.
                loanLayout.Children.Add(viewDocumentsButton);

                loanFrame.SetValue(ContentView.ContentProperty, loanLayout);
                return loanFrame;
            }

            /// <summary>
            /// Returns the first match. For each parent, a ResourceDictionary is searched directly
            /// and a VisualElement through its Resources; only after all parents fail is
            /// Application.Current.Resources tried. If nothing matches, it throws
            /// KeyNotFoundException rather than returning null, so a misspelled key stops the card
            /// from loading.
            /// </summary>
            private object FindResource(string key) {
                foreach (var parent in parentValues) {
                    if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue)) {
                        return dictionaryValue;
                    }
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var elementValue)) {
                        return elementValue;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue)) {
                    return applicationValue;
                }
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }

            /// <summary>
            /// The local scope only holds firstLabel, so names such as caPaydayList are found
            /// through a parent that carries its own name scope. Parents that are not
            /// BindableObjects, or that have no scope, are skipped. The first non-null match wins,
            /// and the method throws if no scope knows the name.
            /// </summary>
            private object FindReference(INameScope localScope, string name) {
                var found = localScope.FindByName(name);
                if (found != null) {
                    return found;
                }
                foreach (var parent in parentValues) {
                    if (parent is BindableObject bindable && NameScope.GetNameScope(bindable) is INameScope scope) {
                        found = scope.FindByName(name);
                        if (found != null) {
                            return found;
                        }
                    }
                }
                throw new KeyNotFoundException("Can not find the object referenced by " + name);
            }
        }
    }
}
