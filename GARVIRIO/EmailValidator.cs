/*
 * Recolors an attached Entry as its text changes, checking the text against an email pattern: red
 * when it fails, otherwise white in dark theme and black in any other theme. The handler is
 * subscribed on attach and removed on detach.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace GARVIRIO
{
    public class EmailValidator : Behavior<Entry>
    {
        /// <summary>
        /// The pattern is anchored with ^ and $, so the whole text must match, not just a
        /// substring.
        /// </summary>
        const string emailRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                        @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            base.OnAttachedTo(bindable);
        }

        /// <summary>
        /// Public, so it can be called directly; the sender is cast to Entry, and any other sender
        /// type throws InvalidCastException.
        /// </summary>
        public void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            bool isValid = false;
            // A null text is matched as empty, letters match case-insensitively, and a match
            // running over 250 ms throws RegexMatchTimeoutException out of the handler.
            isValid = Regex.IsMatch(e.NewTextValue ?? string.Empty, emailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            // change color when it is not valid email
            ((Entry)sender).TextColor = isValid ? Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black : Color.Red;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
