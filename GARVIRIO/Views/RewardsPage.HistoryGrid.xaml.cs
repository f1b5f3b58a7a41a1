/*
 * Builds the rewards history grid's group captions and date cells, and toggles all of its groups
 * open or shut. Caption templates place an up or down arrow beside each group's points, and the
 * two converters choose which arrow shows from the bound group's expanded state. Colours, font and
 * converters come through FindResource, looking in page resources first and then in application
 * resources.
 */
using GARVIRIO.ViewModels.CustomerPages;
using System;
using System.Globalization;
using System.Runtime.InteropServices.ComTypes;
using Syncfusion.Data;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;


namespace GARVIRIO.Views
{
    public partial class RewardsPage : ContentPage
    {
        /// <summary>
        /// Starts true, so the first click collapses the groups; it holds the last click's choice
        /// rather than being read back from the grid.
        /// </summary>
        private bool _isGroupingExpanded = true; // Track the state of grouping    


      

        /// <summary>
        /// Flips the flag first and then applies the new state, so each click alternates between
        /// collapsing and expanding every group at once.
        /// </summary>
        private void ToggleGroupingButton_Click(object sender, EventArgs e)
        {
            // Toggle the grouping state when the button is clicked
            _isGroupingExpanded = !_isGroupingExpanded;

            if (_isGroupingExpanded)
            {
                // Expand all captions
                ExpandAllCaptions();
            }
            else
            {
                // Collapse all captions
                CollapseAllCaptions();
            }
        }

        private void ExpandAllCaptions()
        {
            dataGrid.ExpandAllGroups();
        }

        private void CollapseAllCaptions()
        {
            dataGrid.CollapseAllGroups();
        }

        /// <summary>
        /// A page-level entry with the same key takes precedence over the application-wide one; the
        /// page dictionary is checked for null before lookup.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        // Group caption: up/down arrow beside the points
        private DataTemplate CreatePointsCaptionTemplate()
        {
            // The factory runs once for each caption the grid builds, so each group gets its own
            // labels and bindings.
            return new DataTemplate(() =>
            {
                // Two equal star columns split the width in half: both arrows sit in column 0 and
                // the points text in column 1.
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                    },
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                var upArrowLabel = new Label
                {
                    Text = "▲",
                    TextColor = (Color)FindResource("PrimaryColor"),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = (string)FindResource("MyCustomFont")
                };
                // Both arrows bind to the same value through opposite converters, so for a
                // non-target group exactly one of them is visible.
                upArrowLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Points", converter: (IValueConverter)FindResource("UpArrowVisibleConverter")));
                grid.Children.Add(upArrowLabel);

                var downArrowLabel = new Label
                {
                    Text = "▼",
                    TextColor = (Color)FindResource("RedColor"),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = (string)FindResource("MyCustomFont")
                };
                downArrowLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Points", converter: (IValueConverter)FindResource("DownArrowVisibleConverter")));
                grid.Children.Add(downArrowLabel);

                var pointsLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.Black
                };
                pointsLabel.SetBinding(Label.TextProperty, new Binding("Points"));
                Grid.SetColumn(pointsLabel, 1);
                grid.Children.Add(pointsLabel);

                return grid;
            });
        }

        // Cell: creation date
        private DataTemplate CreateCreatedOnTemplate()
        {
            return new DataTemplate(() =>
            {
                var dateLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.Black
                };
                // Shows the creation date as two-digit month, two-digit day and four-digit year,
                // separated by slashes.
                dateLabel.SetBinding(Label.TextProperty, new Binding("CreatedOn", stringFormat: "{0:MM/dd/yyyy}"));
                return dateLabel;
            });
        }

    }

    /// <summary>
    /// Returns true for a group whose key is the string "TARGET" regardless of expansion, the
    /// group's IsExpanded flag for any other group, and false when the value is not a GroupResult.
    /// </summary>
    public class UpArrowVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is GroupResult groupResult && groupResult.Key is string key && key == "TARGET")
            {
                return true;
            }

            return (value as GroupResult)?.IsExpanded ?? false;
        }
         
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Mirrors the up-arrow converter: false for the "TARGET" group, the negated IsExpanded flag
    /// for other groups, and false for a non-GroupResult, since the lifted negation of null stays
    /// null and falls to the default.
    /// </summary>
    public class DownArrowVisibleConverter : IValueConverter
    {       

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        { 
            if (value is GroupResult groupResult && groupResult.Key is string key && key == "TARGET")
            {
                return false;
            }
            
            return !(value as GroupResult)?.IsExpanded ?? false;
        }

        /// <summary>
        /// Visibility is display-only, so conversion back to the source is rejected.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
