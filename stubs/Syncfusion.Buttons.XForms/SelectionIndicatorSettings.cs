// Stand-in for Syncfusion.XForms.Buttons.SelectionIndicatorSettings (Syncfusion.Buttons.XForms): how a
// segmented control marks its selected segment.
namespace Syncfusion.XForms.Buttons
{
    using Xamarin.Forms;

    public class SelectionIndicatorSettings
    {
        public Color Color { get; set; } = Color.Gray;

        public SelectionIndicatorPosition Position { get; set; } = SelectionIndicatorPosition.Bottom;
    }
}
