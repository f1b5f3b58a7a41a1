/*
 * Colors an Entry's text as the user types. Text that is not a five-digit ZIP or ZIP+4 turns red;
 * valid text is white in the dark app theme and black otherwise.
 */
using Xamarin.Forms;
using System.Text.RegularExpressions;


namespace GARVIRIO
{
    public class ZipCodeValidator : Behavior<Entry>
    {
        /// <summary>
        /// Rejects all-zero parts: "12345" and "12345-6789" pass, but "00000" and "12345-0000"
        /// fail.
        /// </summary>
        private const string ZipCodeRegex = @"(^(?!0{5})(\d{5})(?!-?0{4})(|-\d{4})?$)";

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            base.OnAttachedTo(bindable);
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            bool isValid = false;
            // Null text is treated as empty and so shows red.
            isValid = Regex.IsMatch(e.NewTextValue ?? string.Empty, ZipCodeRegex);
            ((Entry)sender).TextColor = isValid ? Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black : Color.Red;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
