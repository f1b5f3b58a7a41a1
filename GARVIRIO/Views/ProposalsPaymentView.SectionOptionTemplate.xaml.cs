/*
 * Builds a DataTemplate whose rows each hold a check box followed by a label bound to the item's
 * "title". The check box's checked state is bound two-way to "isChecked", and its visibility
 * follows the label's text through a converter. Styles and the converter are looked up on the page
 * first, then application-wide.
 */
using Xamarin.Forms;
using SyncfusionData = Syncfusion.Data;
using Xamarin.Forms.Xaml;
using GARVIRIO.Services;
using GARVIRIO.ViewModels;
using Rg.Plugins.Popup.Pages;
using Plugin.InputKit.Shared.Controls;
using GARVIRIO.ViewModels.CustomerPages;
using GARVIRIO.Models;

namespace GARVIRIO.Views
{
    public partial class ProposalsPaymentView : PopupPage
    {
        private DataTemplate CreateOptionItemView()
        {
            // The factory runs for each generated row, so every row gets its own controls bound to
            // that row's item.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var txtLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Style = (Style)FindTemplateResource("LabelStyle"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                txtLabel.SetBinding(Label.TextProperty, "title");

                var subCButton = new Plugin.InputKit.Shared.Controls.CheckBox
                {
                    Style = (Style)FindTemplateResource("CheckBoxStyle"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                subCButton.SetBinding(Plugin.InputKit.Shared.Controls.CheckBox.IsCheckedProperty, "isChecked", BindingMode.TwoWay);
                // Visibility is bound to the label's Text rather than to the item, so the check
                // box follows whatever title that row displays.
                subCButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Text",
                    converter: (IValueConverter)FindTemplateResource("TextToVisibleConverter"),
                    source: txtLabel));

                layout.Children.Add(subCButton);
                layout.Children.Add(txtLabel);

                return layout;
            });
        }

        private object FindTemplateResource(string key)
        {
            object value;
            // A page resource wins over an application resource with the same key.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // The casts accept null, so a missing key leaves the control without that style or
            // converter.
            return null;
        }
    }
}
