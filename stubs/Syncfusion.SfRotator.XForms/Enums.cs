// Stand-in for the enumerations of Syncfusion.SfRotator.XForms (NavigationDirection, DotPlacement) that the
// rotator takes.
namespace Syncfusion.SfRotator.XForms
{
    public enum NavigationDirection
    {
        Horizontal
    }

    public enum DotPlacement
    {
        Default
    }
}
