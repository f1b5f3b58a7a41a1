// Stand-in for Syncfusion.XForms.ComboBox.SelectionChangedEventArgs (Syncfusion.SfComboBox.XForms): the
// arguments of a combo box's SelectionChanged event.
namespace Syncfusion.XForms.ComboBox
{
    using System;

    public class SelectionChangedEventArgs : EventArgs
    {
    }
}
