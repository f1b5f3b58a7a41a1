// Stand-in for Syncfusion.XForms.Buttons.SfSegmentedControl (Syncfusion.Buttons.XForms): a plain Xamarin.Forms
// row of buttons, one per item, whose SelectedIndex binds two-way.
namespace Syncfusion.XForms.Buttons
{
    using System.Collections;
    using Xamarin.Forms;

    public class SfSegmentedControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfSegmentedControl), null, propertyChanged: OnSegmentsChanged);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfSegmentedControl), -1, BindingMode.TwoWay, propertyChanged: OnSegmentsChanged);

        /// <summary>
        /// Stored but not used here: BuildSegments gives every item its own equal-width column,
        /// whereas Syncfusion shows only this many segments at a time and scrolls the rest.
        /// </summary>
        public static readonly BindableProperty VisibleSegmentsCountProperty =
            BindableProperty.Create(nameof(VisibleSegmentsCount), typeof(int), typeof(SfSegmentedControl), 0);

        public static readonly BindableProperty SelectionIndicatorSettingsProperty =
            BindableProperty.Create(nameof(SelectionIndicatorSettings), typeof(SelectionIndicatorSettings), typeof(SfSegmentedControl), null, propertyChanged: OnSegmentsChanged);

        private readonly Grid segments = new Grid { ColumnSpacing = 0 };

        public SfSegmentedControl()
        {
            Content = segments;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public int VisibleSegmentsCount
        {
            get => (int)GetValue(VisibleSegmentsCountProperty);
            set => SetValue(VisibleSegmentsCountProperty, value);
        }

        public SelectionIndicatorSettings SelectionIndicatorSettings
        {
            get => (SelectionIndicatorSettings)GetValue(SelectionIndicatorSettingsProperty);
            set => SetValue(SelectionIndicatorSettingsProperty, value);
        }

        private static void OnSegmentsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SfSegmentedControl)bindable).BuildSegments();
        }

        private void BuildSegments()
        {
            segments.Children.Clear();
            segments.ColumnDefinitions.Clear();
            if (ItemsSource == null)
            {
                return;
            }

            var indicatorColor = SelectionIndicatorSettings?.Color ?? Color.Gray;
            var index = 0;
            foreach (var item in ItemsSource)
            {
                var segmentIndex = index;
                var button = new Button { Text = item?.ToString(), BackgroundColor = Color.Transparent };
                // A click only sets SelectedIndex here; Syncfusion's control also raises a
                // SelectionChanged event, which this class does not have.
                button.Clicked += (s, e) => SelectedIndex = segmentIndex;
                var indicator = new BoxView { HeightRequest = 2, Color = indicatorColor, IsVisible = segmentIndex == SelectedIndex };
                if (segmentIndex == SelectedIndex && SelectionIndicatorSettings?.Position == SelectionIndicatorPosition.Fill)
                {
                    button.BackgroundColor = indicatorColor;
                    indicator.IsVisible = false;
                }

                segments.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                segments.Children.Add(new StackLayout { Spacing = 0, Children = { button, indicator } }, segmentIndex, 0);
                index++;
            }
        }
    }
}
