/*
 * Recolours an Entry on every text change by counting its digits and ignoring any formatting
 * characters.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace GARVIRIO
{
    /// <summary>
    /// Colours the Entry red while its text is not a 10-digit phone number (any formatting).
    /// </summary>
    public class PhoneNumberValidator : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            base.OnAttachedTo(bindable);
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            // Every non-digit is stripped before counting, so "(555) 555-0100" passes with 10
            // digits, while a leading 1 makes 11 and fails; null counts as no digits and shows
            // red.
            bool isValid = Regex.Replace(e.NewTextValue ?? string.Empty, "[^0-9]", "").Length == 10;
            ((Entry)sender).TextColor = isValid ? Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black : Color.Red;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            // Unsubscribing on detach keeps the behaviour from recolouring an Entry it was removed
            // from.
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
