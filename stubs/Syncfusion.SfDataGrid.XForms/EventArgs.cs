// Stand-in for the event arguments of Syncfusion.SfDataGrid.XForms (GridSelectionChangingEventArgs,
// GridTappedEventArgs, AutoGeneratingColumnEventArgs).
namespace Syncfusion.SfDataGrid.XForms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Unlike Syncfusion's, these give no removed items and no tapped row data or index.
    /// </summary>
    public class GridSelectionChangingEventArgs : CancelEventArgs
    {
        public GridSelectionChangingEventArgs(IList<object> addedItems)
        {
            AddedItems = addedItems;
        }

        public IList<object> AddedItems { get; }
    }

    public class GridTappedEventArgs : EventArgs
    {
    }

    public class AutoGeneratingColumnEventArgs : CancelEventArgs
    {
        public AutoGeneratingColumnEventArgs(GridColumn column)
        {
            Column = column;
        }

        public GridColumn Column { get; }
    }
}
