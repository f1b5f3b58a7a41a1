/*
 * Builds one row of the loan history list in code: a tappable stack holding a four-column grid of
 * bound labels, with a one-unit gray divider underneath. Each row's tap command is bound through
 * the element named lHistoryStack, and the row's own data item is passed as the parameter.
 * LookupResource resolves styles and the converter, first from this page's resources and then from
 * the application's.
 */
namespace GARVIRIO.Views {
    using global::Xamarin.Forms;

    public partial class DashboardTabbedPage : global::Xamarin.Forms.TabbedPage {

        private object LoadHistoryDataTemplate() {
            var historyStack = new StackLayout();

            var historyTap = new TapGestureRecognizer();
            // The command is read from the BindingContext of the lHistoryStack element, not from
            // the row's own item.
            historyTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.LoanDocumentViewCommand", source: this.FindByName("lHistoryStack")));
            // The "." path passes the row's whole bound item to the command.
            historyTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            historyStack.GestureRecognizers.Add(historyTap);

            var rowGrid = new Grid {
                HeightRequest = 45d,
                Padding = new Thickness(0d, 0d, 15d, 0d)
            };
            // The Auto column is sized to the arrow label, and the three 3* columns split the rest
            // of the width equally.
            rowGrid.SetValue(Grid.ColumnDefinitionsProperty,
                new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("3*, 3*, 3*, Auto"));

            var startedOnLabel = new Label {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)LookupResource("LabelStyle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 22 }
            };
            // No column is set here, so this label stays in column 0.
            startedOnLabel.SetBinding(Label.TextProperty, new Binding("StartedOn", stringFormat: "{0:M/d/yyyy}"));
            rowGrid.Children.Add(startedOnLabel);

            var loanAmountLabel = new Label {
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)LookupResource("LabelStyle"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 22 }
            };
            // The custom format puts a literal dollar sign before two fixed decimals, so 1234.5
            // shows as "$1234.50", with no thousands separator.
            loanAmountLabel.SetBinding(Label.TextProperty, new Binding("LoanAmount", stringFormat: "{0:$0.00}"));
            Grid.SetColumn(loanAmountLabel, 1);
            rowGrid.Children.Add(loanAmountLabel);

            var completedOnLabel = new Label {
                Style = (Style)LookupResource("LabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 22 }
            };
            // The displayed text comes from LoanStatusConverter applied to CompletedOn, not from
            // the raw value.
            completedOnLabel.SetBinding(Label.TextProperty,
                new Binding("CompletedOn", converter: (IValueConverter)LookupResource("LoanStatusConverter")));
            Grid.SetColumn(completedOnLabel, 2);
            rowGrid.Children.Add(completedOnLabel);

            var arrowLabel = new Label {
                Text = ">",
                FontAttributes = FontAttributes.Bold,
                Style = (Style)LookupResource("LabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 22 }
            };
            Grid.SetColumn(arrowLabel, 3);
            rowGrid.Children.Add(arrowLabel);

            // The divider is added after the grid, so it sits below the row in the stack.
            historyStack.Children.Add(rowGrid);

            var divider = new BoxView {
                HeightRequest = 1d,
                Color = Color.Gray
            };
            historyStack.Children.Add(divider);

            return historyStack;
        }

        private object LookupResource(string key) {
            // Page resources are checked first, so a key defined here overrides the same key
            // defined at application level.
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            // When neither dictionary has the key, null is returned and the caller's cast yields
            // null.
            return null;
        }
    }
}
