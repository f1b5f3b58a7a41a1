// Stand-in for Syncfusion.XForms.PopupLayout.AutoSizeMode (Syncfusion.SfPopupLayout.XForms): which sides of
// a popup follow its content.
namespace Syncfusion.XForms.PopupLayout
{
    public enum AutoSizeMode
    {
        None,
        Height,
        Both
    }
}
