/*
 * Builds the card shown for each pending-change item: a centered label bound to the item's AppID,
 * a fixed prompt, and a sign button, stacked inside a rounded, shadowed frame. The button runs a
 * command taken from the binding context of PendingChanges and passes the item itself as its
 * parameter. Style and color for the button are looked up by key, first in the page's resources,
 * then in the application's.
 */
using GARVIRIO.ViewModels.CustomerPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class DashboardTabbedPage : TabbedPage
    {
        private DataTemplate CreatePendingChangesTemplate()
        {
            // The factory runs once per item, so each card gets its own views rather than sharing
            // one instance.
            return new DataTemplate(() =>
            {
                var queueLabel = new Label
                {
                    StyleId = "Queue",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Color.Black,
                    Font = new OnIdiom<Font> { Phone = Font.SystemFontOfSize(15), Tablet = Font.SystemFontOfSize(20) }
                };
                queueLabel.SetBinding(Label.TextProperty, "AppID");

                var promptLabel = new Label
                {
                    Text = "Sign to authorize changes to your loan",
                    TextColor = Color.Black,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Font = new OnIdiom<Font> { Phone = Font.SystemFontOfSize(15), Tablet = Font.SystemFontOfSize(20) }
                };

                var signButton = new Button
                {
                    Text = "SIGN DOCUMENTS",
                    Style = (Style)FindResource("LoanButtonStyle"),
                    BackgroundColor = (Color)FindResource("SecondaryColor"),
                    Margin = new Thickness(5)
                };
                // The item's own context doesn't hold the command, so the path resolves against
                // PendingChanges' BindingContext instead.
                signButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.PendingChangesSignCommand", source: PendingChanges));
                // "." passes the whole bound item, so the command learns which entry was signed.
                signButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

                var layout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                layout.Children.Add(queueLabel);
                layout.Children.Add(promptLabel);
                layout.Children.Add(signButton);

                return new Frame
                {
                    BorderColor = Color.Gray,
                    BackgroundColor = Color.WhiteSmoke,
                    HasShadow = true,
                    CornerRadius = 10f,
                    Padding = new Thickness(15),
                    Content = layout
                };
            });
        }

        private object FindResource(string key)
        {
            // Page-level entries win when both dictionaries hold the key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            // A null result gives a null Style above.
            return null;
        }
    }
}
