// Stand-in for Syncfusion.XForms.TextInputLayout.LabelStyle (Syncfusion.Core.XForms): the look of a text
// input layout's helper label.
namespace Syncfusion.XForms.TextInputLayout
{
    public class LabelStyle
    {
        public double FontSize { get; set; } = -1;
    }
}
