// Stand-in for Syncfusion.XForms.PopupLayout.PopupView (Syncfusion.SfPopupLayout.XForms): the look and the
// content template of a popup layout's popup.
namespace Syncfusion.XForms.PopupLayout
{
    using Xamarin.Forms;

    public class PopupView : BindableObject
    {
        public static readonly BindableProperty ContentTemplateProperty =
            BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(PopupView), null);

        /// <summary>
        /// Only stored: this stub's layout draws no header, footer or close button, which
        /// Syncfusion's popup shows.
        /// </summary>
        public bool ShowHeader { get; set; } = true;

        public bool ShowFooter { get; set; } = true;

        public bool ShowCloseButton { get; set; } = true;

        public AutoSizeMode AutoSizeMode { get; set; }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }
    }
}
