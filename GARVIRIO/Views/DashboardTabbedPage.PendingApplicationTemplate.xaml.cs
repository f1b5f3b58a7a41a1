/*
 * Builds in code the visual card for one pending application: a framed two-row grid showing the
 * application ID and a converted summary text, above three action buttons. Labels and button
 * visibility bind to the card's own item, while button commands bind through the BindingContext of
 * an element named "PendingApplications" found among parentValues. Styles, colours and converters
 * come from FindResource, which searches parentValues before application resources, so
 * parentValues should be set before LoadDataTemplate runs.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views {
    public partial class DashboardTabbedPage : TabbedPage {
        private sealed partial class PendingApplicationCardTemplate {
            /// <summary>
            /// Objects searched in array order by FindResource and FindReference, where the first
            /// match wins; if this is null, only application-level resources can be found and
            /// FindReference returns null.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call builds a new view tree, so cards share no controls, and source-less
            /// bindings resolve against whatever item becomes the frame's inherited BindingContext.
            /// </summary>
            internal object LoadDataTemplate() {
                Frame LoanApp = new Frame {
                    BorderColor = Color.Gray,
                    BackgroundColor = Color.WhiteSmoke,
                    HasShadow = true,
                    CornerRadius = 10f,
                    Padding = new Thickness(20)
                };

                NameScope scope = new NameScope();
                // The scope is attached to the frame, so the name "Queue" registered below belongs
                // to this card and does not clash with the same name in other cards.
                NameScope.SetNameScope(LoanApp, scope);

                // Row 0 holds the ID and summary labels and row 1 holds the buttons; column 0
                // sizes to the ID, and column 1 takes the remaining width.
                Grid LoanGrid = new Grid {
                    RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto, Auto"),
                    ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto, *"),
                    ColumnSpacing = 10,
                    RowSpacing = 10,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                Label LoanNumber = new Label {
                    StyleId = "Queue",
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.Black,
                    Font = new OnIdiom<Font> { Phone = Font.SystemFontOfSize(15), Tablet = Font.SystemFontOfSize(20) }
                };
                ((INameScope)scope).RegisterName("Queue", LoanNumber);
                // Shows the item's AppID property in column 0 of row 0, the default cell.
                LoanNumber.SetBinding(Label.TextProperty, new Binding("AppID"));

                Label LoanType = new Label {
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.Black,
                    Font = new OnIdiom<Font> { Phone = Font.SystemFontOfSize(15), Tablet = Font.SystemFontOfSize(20) }
                };
                // The "." path hands the whole item to the converter, so the text can depend on
                // more than one property.
                LoanType.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("PendingApplicationTextConvert")));
                Grid.SetColumn(LoanType, 1);

                StackLayout StackButtons = new StackLayout {
                    Spacing = 10,
                    Margin = new Thickness(0, 10, 0, 0)
                };
                Grid.SetRow(StackButtons, 1);
                // Starts in row 1 and spans both columns, so the buttons use the full card width
                // under the header.
                Grid.SetColumnSpan(StackButtons, 2);

                // Color is a struct, so if "SecondaryColor" is not found, the cast of null throws
                // instead of giving a default colour.
                Button ViewDocuments = new Button {
                    Text = "VIEW DOCUMENTS",
                    Style = (Style)FindResource("LoanButtonStyle"),
                    BackgroundColor = (Color)FindResource("SecondaryColor")
                };
                // The path runs through the referenced element's BindingContext because the card's
                // own context is the item; the parameter binding below passes that item to the
                // command.
                ViewDocuments.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewApplicationDocumentsCommand", source: FindReference("PendingApplications")));
                ViewDocuments.SetBinding(Button.CommandParameterProperty, new Binding("."));
                // Only this button's visibility depends on Status alone; the other two converters
                // receive the whole item.
                ViewDocuments.SetBinding(VisualElement.IsVisibleProperty, new Binding("Status", converter: (IValueConverter)FindResource("ViewDocVisibleConverter")));

                Button SignDocuments = new Button {
                    Text = "SIGN DOCUMENTS",
                    Style = (Style)FindResource("LoanButtonStyle"),
                    BackgroundColor = (Color)FindResource("SecondaryColor")
                };
                SignDocuments.SetBinding(Button.CommandProperty, new Binding("BindingContext.SignDocumentsCommand", source: FindReference("PendingApplications")));
                SignDocuments.SetBinding(Button.CommandParameterProperty, new Binding("."));
                SignDocuments.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: (IValueConverter)FindResource("SignDocVisibleConverter")));

                Button Cancelloanapp = new Button {
                    Text = "CANCEL APPLICATION",
                    Style = (Style)FindResource("LoanButtonStyle"),
                    BackgroundColor = (Color)FindResource("SecondaryColor")
                };
                Cancelloanapp.SetBinding(Button.CommandProperty, new Binding("BindingContext.CancelApplicationCommand", source: FindReference("PendingApplications")));
                Cancelloanapp.SetBinding(Button.CommandParameterProperty, new Binding("."));
                Cancelloanapp.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: (IValueConverter)FindResource("CancelAppVisibleConverter")));

                LoanGrid.Children.Add(LoanNumber);
                LoanGrid.Children.Add(LoanType);
                // Add order sets the top-to-bottom order of the buttons.
                StackButtons.Children.Add(ViewDocuments);
                StackButtons.Children.Add(SignDocuments);
                StackButtons.Children.Add(Cancelloanapp);
                LoanGrid.Children.Add(StackButtons);
                LoanApp.Content = LoanGrid;

                return LoanApp;
            }

            /// <summary>
            /// Checks each VisualElement in parentValues for the key in its Resources, then
            /// Application.Current.Resources, and returns null if no dictionary holds it.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value)) {
                            return value;
                        }
                    }
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue)) {
                    return appValue;
                }

                return null;
            }

            /// <summary>
            /// Calls FindByName on each Element in parentValues and returns the first non-null
            /// result; unlike FindResource, it has no application-level fallback.
            /// </summary>
            private object FindReference(string name) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        if (parent is Element element) {
                            object found = element.FindByName<object>(name);
                            if (found != null) {
                                return found;
                            }
                        }
                    }
                }

                return null;
            }
        }
    }
}
