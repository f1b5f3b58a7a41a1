using System.Text;
using Xamarin.Forms;

namespace GARVIRIO
{
    /// <summary>
    /// Formats an Entry's text to Mask while typing: each X takes the next typed character, every
    /// other mask character is put in by the behaviour. "(XXX) XXX-XXXX" turns "5555550100" into
    /// "(555) 555-0100"; characters beyond the mask are dropped.
    /// </summary>
    public class MaskedBehavior : Behavior<Entry>
    {
        public string Mask { get; set; }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            base.OnAttachedTo(bindable);
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(e.NewTextValue))
                return;

            var masked = Apply(e.NewTextValue);
            if (masked != entry.Text)
                entry.Text = masked;
        }

        string Apply(string text)
        {
            var sb = new StringBuilder();
            int m = 0;
            foreach (var c in text)
            {
                // Mask characters typed by the user are skipped: the behaviour puts them in.
                if (c != 'X' && Mask.IndexOf(c) >= 0)
                    continue;
                while (m < Mask.Length && Mask[m] != 'X')
                    sb.Append(Mask[m++]);
                if (m >= Mask.Length)
                    break;
                sb.Append(c);
                m++;
            }
            return sb.ToString();
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }
    }
}
