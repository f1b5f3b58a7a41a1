// Stand-in for Plugin.InputKit.Shared.Controls.RadioButton (Plugin.InputKit): a plain Xamarin.Forms stack of
// a round mark and a text. A tap toggles IsChecked. Every change of IsChecked, from a tap, code or a binding,
// raises Checked and CheckedChanged after the two-way binding has written the value back. A checked radio
// unchecks the others of its RadioButtonGroupView, or else those of the page sharing its GroupName.
namespace Plugin.InputKit.Shared.Controls
{
    using System;
    using Xamarin.Forms;

    public class RadioButton : StackLayout
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay, propertyChanged: OnIsCheckedChanged);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioButton), null, propertyChanged: OnLookChanged);

        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.Create(nameof(TextFontSize), typeof(double), typeof(RadioButton), 14d, propertyChanged: OnLookChanged);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(RadioButton), null);

        public static readonly BindableProperty GroupNameProperty =
            BindableProperty.Create(nameof(GroupName), typeof(string), typeof(RadioButton), null);

        private readonly Label mark = new Label { VerticalOptions = LayoutOptions.Center };
        private readonly Label textLabel = new Label { VerticalOptions = LayoutOptions.Center };

        public RadioButton()
        {
            Orientation = StackOrientation.Horizontal;
            Children.Add(mark);
            Children.Add(textLabel);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsChecked = !IsChecked;
            GestureRecognizers.Add(tap);
            UpdateLook();
        }

        public event EventHandler Checked;

        public event EventHandler CheckedChanged;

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

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public string GroupName
        {
            get => (string)GetValue(GroupNameProperty);
            set => SetValue(GroupNameProperty, value);
        }

        private static void OnIsCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var radio = (RadioButton)bindable;
            radio.UpdateLook();
            var group = radio.FindGroupView();
            if (group != null)
            {
                group.OnRadioChanged(radio);
            }
            else if (radio.IsChecked && !string.IsNullOrEmpty(radio.GroupName))
            {
                radio.UncheckGroupNameSiblings(radio.FindRoot());
            }

            radio.Checked?.Invoke(radio, EventArgs.Empty);
            radio.CheckedChanged?.Invoke(radio, EventArgs.Empty);
        }

        private static void OnLookChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RadioButton)bindable).UpdateLook();
        }

        private RadioButtonGroupView FindGroupView()
        {
            for (var element = Parent; element != null; element = element.Parent)
            {
                if (element is RadioButtonGroupView group)
                {
                    return group;
                }
            }

            return null;
        }

        private Element FindRoot()
        {
            Element root = this;
            while (root.Parent != null && !(root.Parent is Application))
            {
                root = root.Parent;
            }

            return root;
        }

        private void UncheckGroupNameSiblings(Element root)
        {
            foreach (var radio in RadioButtonGroupView.Radios(root))
            {
                if (radio != this && radio.GroupName == GroupName)
                {
                    radio.IsChecked = false;
                }
            }
        }

        private void UpdateLook()
        {
            mark.Text = IsChecked ? "\u25C9" : "\u25CB";
            textLabel.Text = Text;
            textLabel.FontSize = TextFontSize;
            textLabel.IsVisible = !string.IsNullOrEmpty(Text);
        }
    }
}
