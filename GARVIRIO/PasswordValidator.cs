/*
 * Rechecks an Entry's text against Utils.ValidatePassword on every change and sets the text colour
 * from the result.
 */
using GARVIRIO.Helpers;
using Xamarin.Forms;

namespace GARVIRIO
{
    /// <summary>
    /// Colours the Entry red while its text is not a password that passes Utils.ValidatePassword.
    /// </summary>
    public class PasswordValidator : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            base.OnAttachedTo(bindable);
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            // The error message is discarded and only pass or fail is used, so an empty field
            // shows red; a passing one is white in the dark theme and black otherwise.
            bool isValid = Utils.ValidatePassword(e.NewTextValue, out _);
            ((Entry)sender).TextColor = isValid ? Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black : Color.Red;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            // Unsubscribing here keeps a removed behaviour from recolouring the Entry.
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
