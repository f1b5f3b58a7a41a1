/*
 * Builds the row template for agreement items, a horizontal row with a check box followed by a
 * label, bound to each item's isChecked and title values.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class SignLoanAgreementView : Xamarin.Forms.ContentView
    {
        private DataTemplate CreateAgreementItemTemplate()
        {
            // The factory runs once for each rendered item, so every row gets its own controls and
            // bindings.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var txtLabel = new Label();

                var subCButton = new Plugin.InputKit.Shared.Controls.CheckBox();
                // TwoWay writes the user's tick back to the item's isChecked value.
                subCButton.SetBinding(Plugin.InputKit.Shared.Controls.CheckBox.IsCheckedProperty, "isChecked", BindingMode.TwoWay);
                // Visibility follows the label's Text through TextToVisibleConverter. The label
                // must already exist for this binding, which is why it is created before the check
                // box.
                subCButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                    "Text",
                    converter: (IValueConverter)FindResource("TextToVisibleConverter"),
                    source: txtLabel));
                subCButton.Style = (Style)FindResource("CheckBoxStyle");
                subCButton.VerticalOptions = LayoutOptions.CenterAndExpand;
                layout.Children.Add(subCButton);

                txtLabel.SetBinding(Label.TextProperty, "title");
                txtLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                txtLabel.Style = (Style)FindResource("LabelStyle");
                txtLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                // Added after the check box, so the label sits to its right.
                layout.Children.Add(txtLabel);

                return layout;
            });
        }
    }
}
