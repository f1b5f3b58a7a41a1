// Stand-in for Syncfusion.XForms.TextInputLayout.ViewPosition (Syncfusion.Core.XForms): where a leading
// or trailing view sits.
namespace Syncfusion.XForms.TextInputLayout
{
    public enum ViewPosition
    {
        Inside,
        Outside
    }
}
