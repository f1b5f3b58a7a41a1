// Stand-in for Syncfusion.XForms.Buttons.SelectionIndicatorPosition (Syncfusion.Buttons.XForms): where the
// selection indicator of a segmented control is drawn.
namespace Syncfusion.XForms.Buttons
{
    public enum SelectionIndicatorPosition
    {
        Bottom,
        Fill
    }
}
