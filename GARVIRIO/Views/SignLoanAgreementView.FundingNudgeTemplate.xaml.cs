/*
 * Builds, in code, the view for a popup that asks whether the user wants instant funding. The view
 * is a vertical stack holding an alert icon, a bold "Attention" heading, a notice with one bolded
 * word, and two buttons. Both buttons bind to the same NudgeFundingCommand and are told apart only
 * by their "YES" or "NO" CommandParameter. Every style and colour is looked up through
 * FindResource, which reads the resources of parentValues before the application's.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GARVIRIO.Views
{
    public partial class SignLoanAgreementView : ContentView
    {
        private sealed partial class NudgePopupTemplate
        {
            /// <summary>
            /// Searched in array order, so the first element that holds a key supplies its value;
            /// when null, only application resources are consulted.
            /// </summary>
            internal object[] parentValues;
            internal object root;

            internal object LoadDataTemplate()
            {
                var layout = new StackLayout();
                var btnInstFund = new Button();
                var btnNoInstFund = new Button();

                // The name scope is attached to the layout, so lookups by name starting from this
                // template's root find the two buttons.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(layout, nameScope);
                nameScope.RegisterName("btnInstFund", btnInstFund);
                // A StyleId that is already set is kept; only an empty one takes the registered
                // name.
                if (btnInstFund.StyleId == null)
                    btnInstFund.StyleId = "btnInstFund";
                nameScope.RegisterName("btnNoInstFund", btnNoInstFund);
                if (btnNoInstFund.StyleId == null)
                    btnNoInstFund.StyleId = "btnNoInstFund";

                layout.Style = (Style)FindResource("StackLayoutStyle");
                layout.VerticalOptions = LayoutOptions.CenterAndExpand;
                layout.Spacing = 15D;
                // On tablets this gives 50 left and right and 30 top and bottom; on phones it
                // gives 20 on every side.
                layout.Padding = new OnIdiom<Thickness>
                {
                    Tablet = new Thickness(50D, 30D),
                    Phone = new Thickness(20D)
                };

                var image = new Image
                {
                    Source = ImageSource.FromFile("alert.png"),
                    HeightRequest = 40D,
                    WidthRequest = 40D,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
                layout.Children.Add(image);

                var attentionLabel = new Label();
                attentionLabel.Text = "Attention";
                attentionLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                attentionLabel.FontAttributes = FontAttributes.Bold;
                attentionLabel.HorizontalTextAlignment = TextAlignment.Center;
                // A value set directly on the label, such as the font size and weight above,
                // outranks a setter in this style, whatever order they are assigned in.
                attentionLabel.Style = (Style)FindResource("LabelStyle");
                layout.Children.Add(attentionLabel);

                var noticeLabel = new Label();
                noticeLabel.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
                noticeLabel.Style = (Style)FindResource("LabelStyle");
                // The text is split into three spans so that only the word "required" is drawn
                // bold.
                var formattedText = new FormattedString();
                formattedText.Spans.Add(new Span { Text = "Selecting 'Debit Card Payment Authorization' is " });
                formattedText.Spans.Add(new Span { Text = "required", FontAttributes = FontAttributes.Bold });
                formattedText.Spans.Add(new Span { Text = " to be eligible for instant funding" });
                noticeLabel.FormattedText = formattedText;
                layout.Children.Add(noticeLabel);

                btnInstFund.Text = "I WANT INSTANT FUNDING";
                btnInstFund.TextColor = Color.White;
                btnInstFund.Style = (Style)FindResource("ButtonStyle");
                btnInstFund.HeightRequest = 42D;
                // The path is resolved against the BindingContext the view inherits, so without a
                // NudgeFundingCommand there the button does nothing.
                btnInstFund.SetBinding(Button.CommandProperty, "NudgeFundingCommand");
                btnInstFund.CommandParameter = "YES";
                // The cast throws if the resource found is not a Color.
                btnInstFund.BackgroundColor = (Color)FindResource("PrimaryColor");
                layout.Children.Add(btnInstFund);

                btnNoInstFund.Text = "I DON'T WANT INSTANT FUNDING";
                btnNoInstFund.TextColor = Color.Black;
                btnNoInstFund.Style = (Style)FindResource("ButtonStyle");
                btnNoInstFund.HeightRequest = 42D;
                btnNoInstFund.SetBinding(Button.CommandProperty, "NudgeFundingCommand");
                btnNoInstFund.CommandParameter = "NO";
                btnNoInstFund.BackgroundColor = (Color)FindResource("Gray50");
                layout.Children.Add(btnNoInstFund);

                return layout;
            }

            /// <summary>
            /// Returns the first match for the key, looking through each VisualElement in
            /// parentValues in turn and then the application's resources.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var value in parentValues)
                    {
                        // Forms 5 keeps IsResourcesCreated internal, so a provider with no resource
                        // dictionary gets an empty one created by this lookup.
                        if (value is VisualElement provider && provider.Resources.TryGetValue(key, out var resource))
                            return resource;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appResource))
                    return appResource;
                // A key found nowhere stops the template from loading instead of leaving a null
                // style or colour.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
