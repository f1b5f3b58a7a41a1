// Stand-in for the data grid columns of Syncfusion.SfDataGrid.XForms (GridColumn, GridTextColumn,
// GridDateTimeColumn): the column's name, header look and the binding that shows a cell.
namespace Syncfusion.SfDataGrid.XForms
{
    using Xamarin.Forms;

    public class GridColumn : BindableObject
    {
        public string MappingName { get; set; }

        public BindingBase DisplayBinding { get; set; }

        public FontAttributes HeaderFontAttribute { get; set; }

        public TextAlignment TextAlignment { get; set; } = TextAlignment.Start;

        // A binding applies to one target, so every cell gets its own copy of the column's binding.
        internal BindingBase CellBinding()
        {
            if (DisplayBinding is Binding binding)
            {
                return new Binding(binding.Path, binding.Mode, binding.Converter, binding.ConverterParameter, binding.StringFormat, binding.Source);
            }

            return new Binding(MappingName ?? ".");
        }
    }

    public class GridTextColumn : GridColumn
    {
    }

    public class GridDateTimeColumn : GridColumn
    {
    }
}
