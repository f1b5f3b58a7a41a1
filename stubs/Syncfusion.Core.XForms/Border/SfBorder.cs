// Stand-in for Syncfusion.XForms.Border.SfBorder (Syncfusion.Core.XForms): a plain Xamarin.Forms content
// view holding its content inside a border.
namespace Syncfusion.XForms.Border
{
    using Xamarin.Forms;

    /// <summary>
    /// BorderColor and CornerRadius are only stored, so no border is drawn and nothing is rounded,
    /// unlike Syncfusion's SfBorder.
    /// </summary>
    public class SfBorder : ContentView
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(SfBorder), Color.Default);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfBorder), default(Thickness));

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Thickness CornerRadius
        {
            get => (Thickness)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
