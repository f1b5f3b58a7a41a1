using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace GARVIRIO
{
    /// <summary>
    /// Colours the Entry red while its text is not a 9-digit social security number, as XXX-XX-XXXX or plain digits.
    /// </summary>
    public class SocialSecurityValidator : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            base.OnAttachedTo(bindable);
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            bool isValid = Regex.IsMatch(e.NewTextValue ?? string.Empty, @"^(\d{3}-\d{2}-\d{4}|\d{9})$");
            ((Entry)sender).TextColor = isValid ? Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black : Color.Red;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
