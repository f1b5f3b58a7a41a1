/*
 * Colors an attached Entry by whether its text equals the bindable Text value: red on a mismatch,
 * otherwise white in dark theme and black in any other theme. Attaching subscribes to TextChanged
 * and detaching unsubscribes, so every edit re-runs the comparison.
 */
using Xamarin.Forms;

namespace GARVIRIO
{
    public class CompareValuesValidator : Behavior<Entry>
    {
        /// <summary>
        /// The default is null, so until Text is set any non-null entry text counts as a mismatch
        /// and turns red.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
                                                    "Text",
                                                    typeof(string),
                                                    typeof(CompareValuesValidator),
                                                    (object)null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            base.OnAttachedTo(bindable);
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            bool isText = false;
            // The string == comparison is ordinal and case-sensitive: "abc" against "ABC" gives
            // false, so the entry turns red.
            isText = e.NewTextValue == Text;

            // change color when it is not equal
            ((Entry)sender).TextColor = isText ? Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black : Color.Red;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            // Unsubscribing here keeps a detached Entry from still being recolored by this
            // behavior.
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
