/*
 * Builds, in code, the visual tree for one proposal entry in the payment popup. The entry has a
 * header row (radio button, underlined title, "View Documents" link), a nested list of options
 * drawn with the template from CreateOptionItemView, and a gray divider. Every control binds to
 * the entry's binding context, so the same view is reused for each item in a bindable list.
 * Resources are looked up on the page first, then on the application.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using GARVIRIO.ViewModels.CustomerPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using InputRadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace GARVIRIO.Views {
    public partial class ProposalsPaymentView : PopupPage {

        private View CreateProposalItemView()
        {
            var itemLayout = new StackLayout();

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0, 2)
            };

            // The casts at these call sites throw if a resource key holds a value of a different
            // type.
            var myRadio = new InputRadioButton
            {
                StyleId = "MyRadio",
                Style = (Style)FindResource("RadioButtonStyle")
            };
            myRadio.Checked += RadioButton_Checked;
            // OneWay means the item's isChecked drives the radio state, but user clicks never
            // write back to it. Any update must come through the Checked handler.
            myRadio.SetBinding(InputRadioButton.IsCheckedProperty, new Binding("isChecked", BindingMode.OneWay));
            // "." passes the whole bound item, so the handler can tell which proposal was picked.
            myRadio.SetBinding(InputRadioButton.CommandParameterProperty, new Binding("."));
            headerLayout.Children.Add(myRadio);

            var titleLabel = new Label
            {
                TextDecorations = TextDecorations.Underline,
                Style = (Style)FindResource("LabelStyle"),
                FontAttributes = FontAttributes.Bold
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("title"));
            var titleTap = new TapGestureRecognizer();
            // The title and the documents link share one Tapped handler, and both pass the same
            // item as their parameter.
            titleTap.Tapped += TapGestureRecognizer_Tapped;
            titleTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            titleLabel.GestureRecognizers.Add(titleTap);
            headerLayout.Children.Add(titleLabel);

            var documentsLabel = new Label
            {
                Text = "View Documents",
                TextDecorations = TextDecorations.Underline,
                TextColor = (Color)FindResource("SecondaryColor"),
                HorizontalTextAlignment = TextAlignment.End
            };
            var documentsTap = new TapGestureRecognizer();
            documentsTap.Tapped += TapGestureRecognizer_Tapped;
            documentsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            documentsLabel.GestureRecognizers.Add(documentsTap);
            headerLayout.Children.Add(documentsLabel);

            itemLayout.Children.Add(headerLayout);

            // The negative top margin pulls the option list 15 units up under the header row.
            var optionsLayout = new StackLayout
            {
                Margin = new Thickness(15, -15, 0, 0)
            };
            optionsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("options", BindingMode.OneWay));
            BindableLayout.SetItemTemplate(optionsLayout, CreateOptionItemView());
            itemLayout.Children.Add(optionsLayout);

            var divider = new BoxView
            {
                BackgroundColor = Color.Gray,
                HeightRequest = 1,
                Margin = new Thickness(10, 15, 10, 0)
            };
            itemLayout.Children.Add(divider);

            return itemLayout;
        }

        /// <summary>
        /// Page-level resources override application ones with the same key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
