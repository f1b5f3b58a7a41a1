// Stand-in for the enumerations of the Syncfusion accordion (Syncfusion.XForms.Accordion.AutoScrollPosition,
// ExpandMode) and expander (Syncfusion.XForms.Expander.IconPosition) that the accordion takes.
namespace Syncfusion.XForms.Accordion
{
    public enum AutoScrollPosition
    {
        Top
    }

    public enum ExpandMode
    {
        Single,
        Multiple
    }
}

namespace Syncfusion.XForms.Expander
{
    public enum IconPosition
    {
        None
    }
}
