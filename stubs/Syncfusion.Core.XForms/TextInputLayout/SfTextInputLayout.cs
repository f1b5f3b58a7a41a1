// Stand-in for Syncfusion.XForms.TextInputLayout.SfTextInputLayout (Syncfusion.Core.XForms): a plain
// Xamarin.Forms layout showing the hint, the input view and the helper or error text.
namespace Syncfusion.XForms.TextInputLayout
{
    using Xamarin.Forms;

    /// <summary>
    /// A stack of plain labels and a grid row stands in for Syncfusion's layout: it draws no
    /// container or outline around the input, and the hint does not float. It shows helper text, or
    /// error text in ErrorColor when HasError is set, and a count of the Entry's characters.
    /// </summary>
    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty InputViewProperty =
            BindableProperty.Create(nameof(InputView), typeof(View), typeof(SfTextInputLayout), null, propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty HintProperty =
            BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout), null, propertyChanged: OnTextsChanged);

        public static readonly BindableProperty HelperTextProperty =
            BindableProperty.Create(nameof(HelperText), typeof(string), typeof(SfTextInputLayout), null, propertyChanged: OnTextsChanged);

        public static readonly BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(SfTextInputLayout), null, propertyChanged: OnTextsChanged);

        public static readonly BindableProperty HasErrorProperty =
            BindableProperty.Create(nameof(HasError), typeof(bool), typeof(SfTextInputLayout), false, propertyChanged: OnTextsChanged);

        public static readonly BindableProperty ErrorColorProperty =
            BindableProperty.Create(nameof(ErrorColor), typeof(Color), typeof(SfTextInputLayout), Color.Red, propertyChanged: OnTextsChanged);

        public static readonly BindableProperty ShowHelperTextProperty =
            BindableProperty.Create(nameof(ShowHelperText), typeof(bool), typeof(SfTextInputLayout), true, propertyChanged: OnTextsChanged);

        public static readonly BindableProperty ShowCharCountProperty =
            BindableProperty.Create(nameof(ShowCharCount), typeof(bool), typeof(SfTextInputLayout), false, propertyChanged: OnTextsChanged);

        public static readonly BindableProperty CharMaxLengthProperty =
            BindableProperty.Create(nameof(CharMaxLength), typeof(int), typeof(SfTextInputLayout), int.MaxValue, propertyChanged: OnTextsChanged);

        public static readonly BindableProperty HelperLabelStyleProperty =
            BindableProperty.Create(nameof(HelperLabelStyle), typeof(LabelStyle), typeof(SfTextInputLayout), null, propertyChanged: OnTextsChanged);

        public static readonly BindableProperty EnablePasswordVisibilityToggleProperty =
            BindableProperty.Create(nameof(EnablePasswordVisibilityToggle), typeof(bool), typeof(SfTextInputLayout), false, propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty LeadingViewProperty =
            BindableProperty.Create(nameof(LeadingView), typeof(View), typeof(SfTextInputLayout), null, propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty TrailingViewProperty =
            BindableProperty.Create(nameof(TrailingView), typeof(View), typeof(SfTextInputLayout), null, propertyChanged: OnLayoutChanged);

        /// <summary>
        /// Stored but never read in this stub: the leading and trailing views always sit inside the
        /// input row, whereas Syncfusion puts an Outside view beyond the container.
        /// </summary>
        public static readonly BindableProperty LeadingViewPositionProperty =
            BindableProperty.Create(nameof(LeadingViewPosition), typeof(ViewPosition), typeof(SfTextInputLayout), ViewPosition.Inside);

        public static readonly BindableProperty TrailingViewPositionProperty =
            BindableProperty.Create(nameof(TrailingViewPosition), typeof(ViewPosition), typeof(SfTextInputLayout), ViewPosition.Inside);

        /// <summary>
        /// The hint stays a fixed small label above the input and is hidden when empty, where
        /// Syncfusion's hint floats from inside the field up to the label position.
        /// </summary>
        private readonly Label hintLabel = new Label { FontSize = 12 };
        private readonly Grid inputRow = new Grid
        {
            ColumnSpacing = 4,
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };
        private readonly Label assistiveLabel = new Label { FontSize = 12 };
        private readonly Label countLabel = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.EndAndExpand };
        /// <summary>
        /// A text button labelled Show or Hide stands in for Syncfusion's eye icon; it is added
        /// only when the input view is an Entry.
        /// </summary>
        private readonly Button passwordToggle = new Button { Text = "Show" };
        private Entry observedEntry;

        public SfTextInputLayout()
        {
            passwordToggle.Clicked += (s, e) => TogglePasswordVisibility();
            Content = new StackLayout
            {
                Spacing = 2,
                Children =
                {
                    hintLabel,
                    inputRow,
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { assistiveLabel, countLabel } }
                }
            };
            UpdateTexts();
        }

        public View InputView
        {
            get => (View)GetValue(InputViewProperty);
            set => SetValue(InputViewProperty, value);
        }

        public string Hint
        {
            get => (string)GetValue(HintProperty);
            set => SetValue(HintProperty, value);
        }

        public string HelperText
        {
            get => (string)GetValue(HelperTextProperty);
            set => SetValue(HelperTextProperty, value);
        }

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        public bool HasError
        {
            get => (bool)GetValue(HasErrorProperty);
            set => SetValue(HasErrorProperty, value);
        }

        public Color ErrorColor
        {
            get => (Color)GetValue(ErrorColorProperty);
            set => SetValue(ErrorColorProperty, value);
        }

        public bool ShowHelperText
        {
            get => (bool)GetValue(ShowHelperTextProperty);
            set => SetValue(ShowHelperTextProperty, value);
        }

        public bool ShowCharCount
        {
            get => (bool)GetValue(ShowCharCountProperty);
            set => SetValue(ShowCharCountProperty, value);
        }

        public int CharMaxLength
        {
            get => (int)GetValue(CharMaxLengthProperty);
            set => SetValue(CharMaxLengthProperty, value);
        }

        public LabelStyle HelperLabelStyle
        {
            get => (LabelStyle)GetValue(HelperLabelStyleProperty);
            set => SetValue(HelperLabelStyleProperty, value);
        }

        public bool EnablePasswordVisibilityToggle
        {
            get => (bool)GetValue(EnablePasswordVisibilityToggleProperty);
            set => SetValue(EnablePasswordVisibilityToggleProperty, value);
        }

        public View LeadingView
        {
            get => (View)GetValue(LeadingViewProperty);
            set => SetValue(LeadingViewProperty, value);
        }

        public View TrailingView
        {
            get => (View)GetValue(TrailingViewProperty);
            set => SetValue(TrailingViewProperty, value);
        }

        public ViewPosition LeadingViewPosition
        {
            get => (ViewPosition)GetValue(LeadingViewPositionProperty);
            set => SetValue(LeadingViewPositionProperty, value);
        }

        public ViewPosition TrailingViewPosition
        {
            get => (ViewPosition)GetValue(TrailingViewPositionProperty);
            set => SetValue(TrailingViewPositionProperty, value);
        }

        private static void OnLayoutChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SfTextInputLayout)bindable).UpdateLayout();
        }

        private static void OnTextsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SfTextInputLayout)bindable).UpdateTexts();
        }

        private void UpdateLayout()
        {
            if (observedEntry != null)
            {
                observedEntry.TextChanged -= OnEntryTextChanged;
                observedEntry = null;
            }

            inputRow.Children.Clear();
            if (LeadingView != null)
            {
                inputRow.Children.Add(LeadingView, 0, 0);
            }

            if (InputView != null)
            {
                inputRow.Children.Add(InputView, 1, 0);
                observedEntry = InputView as Entry;
                if (observedEntry != null)
                {
                    observedEntry.TextChanged += OnEntryTextChanged;
                }
            }

            if (TrailingView != null)
            {
                inputRow.Children.Add(TrailingView, 2, 0);
            }

            if (EnablePasswordVisibilityToggle && observedEntry != null)
            {
                inputRow.Children.Add(passwordToggle, 3, 0);
            }

            UpdateTexts();
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateTexts();
        }

        private void TogglePasswordVisibility()
        {
            if (observedEntry != null)
            {
                observedEntry.IsPassword = !observedEntry.IsPassword;
                passwordToggle.Text = observedEntry.IsPassword ? "Show" : "Hide";
            }
        }

        private void UpdateTexts()
        {
            hintLabel.Text = Hint;
            hintLabel.IsVisible = !string.IsNullOrEmpty(Hint);

            if (HasError)
            {
                assistiveLabel.Text = ErrorText;
                assistiveLabel.TextColor = ErrorColor;
            }
            else
            {
                assistiveLabel.Text = ShowHelperText ? HelperText : null;
                assistiveLabel.TextColor = Color.Default;
            }

            if (HelperLabelStyle != null && HelperLabelStyle.FontSize > 0)
            {
                assistiveLabel.FontSize = HelperLabelStyle.FontSize;
            }

            assistiveLabel.IsVisible = !string.IsNullOrEmpty(assistiveLabel.Text);

            var length = observedEntry?.Text?.Length ?? 0;
            countLabel.IsVisible = ShowCharCount;
            countLabel.Text = CharMaxLength == int.MaxValue ? length.ToString() : length + "/" + CharMaxLength;
            countLabel.TextColor = HasError || length > CharMaxLength ? ErrorColor : Color.Default;
        }
    }
}
