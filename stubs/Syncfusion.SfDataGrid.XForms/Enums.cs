// Stand-in for the enumerations of Syncfusion.SfDataGrid.XForms (ColumnSizer, SelectionMode,
// VerticalOverScrollMode) that the data grid takes.
namespace Syncfusion.SfDataGrid.XForms
{
    public enum ColumnSizer
    {
        None,
        Star,
        Auto
    }

    public enum SelectionMode
    {
        None,
        Single,
        SingleDeselect
    }

    public enum VerticalOverScrollMode
    {
        Bounce,
        None
    }
}
