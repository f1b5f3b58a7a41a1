// Stand-in for Syncfusion.SfDataGrid.XForms.DataGridStyle (Syncfusion.SfDataGrid.XForms): the colours of a
// data grid's rows.
namespace Syncfusion.SfDataGrid.XForms
{
    using Xamarin.Forms;

    public class DataGridStyle : BindableObject
    {
        public static readonly BindableProperty AlternatingRowColorProperty =
            BindableProperty.Create(nameof(AlternatingRowColor), typeof(Color), typeof(DataGridStyle), Color.Default);

        public Color AlternatingRowColor
        {
            get => (Color)GetValue(AlternatingRowColorProperty);
            set => SetValue(AlternatingRowColorProperty, value);
        }
    }
}
