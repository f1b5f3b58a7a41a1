// Stand-in for Plugin.InputKit.Shared.Controls.CheckBox (Plugin.InputKit): a plain Xamarin.Forms stack of a
// box and a text. A tap toggles IsChecked and raises CheckChanged; setting IsChecked from code raises nothing.
namespace Plugin.InputKit.Shared.Controls
{
    using System;
    using Xamarin.Forms;

    public class CheckBox : StackLayout
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay, propertyChanged: OnLookChanged);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox), null, propertyChanged: OnLookChanged);

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(CheckBox), 14d, propertyChanged: OnLookChanged);

        public static readonly BindableProperty BoxColorProperty =
            BindableProperty.Create(nameof(BoxColor), typeof(Color), typeof(CheckBox), Color.Default, propertyChanged: OnLookChanged);

        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Box, propertyChanged: OnLookChanged);

        private readonly Label box = new Label { VerticalOptions = LayoutOptions.Center };
        private readonly Label textLabel = new Label { VerticalOptions = LayoutOptions.Center };

        public CheckBox()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(box);
            Children.Add(textLabel);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                IsChecked = !IsChecked;
                CheckChanged?.Invoke(this, EventArgs.Empty);
            };
            GestureRecognizers.Add(tap);
            UpdateLook();
        }

        public event EventHandler CheckChanged;

        /// <summary>
        /// Only Box and Check exist here; InputKit's CheckType also has other looks, such as Cross
        /// and Star.
        /// </summary>
        public enum CheckType
        {
            Box,
            Check
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double TextFontSize
        {
            get => (double)GetValue(TextFontSizeProperty);
            set => SetValue(TextFontSizeProperty, value);
        }

        public Color BoxColor
        {
            get => (Color)GetValue(BoxColorProperty);
            set => SetValue(BoxColorProperty, value);
        }

        public CheckType Type
        {
            get => (CheckType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        private static void OnLookChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CheckBox)bindable).UpdateLook();
        }

        private void UpdateLook()
        {
            var mark = Type == CheckType.Check ? "\u2714" : "\u25A0";
            box.Text = IsChecked ? mark : "\u2610";
            box.TextColor = BoxColor;
            textLabel.Text = Text;
            textLabel.FontSize = TextFontSize;
            textLabel.IsVisible = !string.IsNullOrEmpty(Text);
        }
    }
}
