// Stand-in for Syncfusion.SfDataGrid.XForms.SfDataGrid (Syncfusion.SfDataGrid.XForms): a plain Xamarin.Forms
// grid with a header row and one row per item of ItemsSource, each cell shown through its column's
// DisplayBinding; a row tap raises SelectionChanging and GridTapped.
namespace Syncfusion.SfDataGrid.XForms
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Reflection;
    using Xamarin.Forms;

    /// <summary>
    /// Every change rebuilds all rows, and rows are never virtualized, grouped, sorted or selected,
    /// as Syncfusion's grid does.
    /// </summary>
    public class SfDataGrid : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfDataGrid), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty AutoGenerateColumnsProperty =
            BindableProperty.Create(nameof(AutoGenerateColumns), typeof(bool), typeof(SfDataGrid), true, propertyChanged: OnGridChanged);

        public static readonly BindableProperty ColumnSizerProperty =
            BindableProperty.Create(nameof(ColumnSizer), typeof(ColumnSizer), typeof(SfDataGrid), ColumnSizer.None, propertyChanged: OnGridChanged);

        /// <summary>
        /// Stored only: tapping never selects or highlights a row, whatever the mode.
        /// </summary>
        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfDataGrid), SelectionMode.None);

        /// <summary>
        /// Stored only; scrolling is the plain ScrollView's own.
        /// </summary>
        public static readonly BindableProperty VerticalOverScrollModeProperty =
            BindableProperty.Create(nameof(VerticalOverScrollMode), typeof(VerticalOverScrollMode), typeof(SfDataGrid), VerticalOverScrollMode.Bounce);

        public static readonly BindableProperty AlternationCountProperty =
            BindableProperty.Create(nameof(AlternationCount), typeof(int), typeof(SfDataGrid), 1, propertyChanged: OnGridChanged);

        private readonly StackLayout rows = new StackLayout { Spacing = 0 };
        private INotifyCollectionChanged observedSource;
        private bool generatingColumns;

        public SfDataGrid()
        {
            Columns = new ObservableCollection<GridColumn>();
            Columns.CollectionChanged += (s, e) =>
            {
                if (!generatingColumns)
                {
                    Refresh();
                }
            };
            GridStyle = new DataGridStyle();
            GridStyle.PropertyChanged += (s, e) => Refresh();
            Content = new ScrollView { Content = rows };
        }

        public event EventHandler<GridSelectionChangingEventArgs> SelectionChanging;

        public event EventHandler<GridTappedEventArgs> GridTapped;

        public event EventHandler<AutoGeneratingColumnEventArgs> AutoGeneratingColumn;

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ObservableCollection<GridColumn> Columns { get; }

        public bool AutoGenerateColumns
        {
            get => (bool)GetValue(AutoGenerateColumnsProperty);
            set => SetValue(AutoGenerateColumnsProperty, value);
        }

        public ColumnSizer ColumnSizer
        {
            get => (ColumnSizer)GetValue(ColumnSizerProperty);
            set => SetValue(ColumnSizerProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public VerticalOverScrollMode VerticalOverScrollMode
        {
            get => (VerticalOverScrollMode)GetValue(VerticalOverScrollModeProperty);
            set => SetValue(VerticalOverScrollModeProperty, value);
        }

        public int AlternationCount
        {
            get => (int)GetValue(AlternationCountProperty);
            set => SetValue(AlternationCountProperty, value);
        }

        public DataGridStyle GridStyle { get; }

        // The rows are not grouped (the project sets up no grouping), so every row stays shown: there is no
        // group to expand or collapse.
        public void ExpandAllGroups()
        {
        }

        public void CollapseAllGroups()
        {
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var grid = (SfDataGrid)bindable;
            if (grid.observedSource != null)
            {
                grid.observedSource.CollectionChanged -= grid.OnSourceCollectionChanged;
            }

            grid.observedSource = newValue as INotifyCollectionChanged;
            if (grid.observedSource != null)
            {
                grid.observedSource.CollectionChanged += grid.OnSourceCollectionChanged;
            }

            grid.Refresh();
        }

        private static void OnGridChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SfDataGrid)bindable).Refresh();
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            rows.Children.Clear();
            var items = ItemsSource as IEnumerable;
            if (items == null)
            {
                return;
            }

            // The grid is drawn once below, not again for each generated column added.
            if (AutoGenerateColumns && Columns.Count == 0)
            {
                generatingColumns = true;
                try
                {
                    GenerateColumns(items);
                }
                finally
                {
                    generatingColumns = false;
                }
            }

            var header = NewRow();
            for (var i = 0; i < Columns.Count; i++)
            {
                var column = Columns[i];
                header.Children.Add(new Label { Text = column.MappingName, FontAttributes = column.HeaderFontAttribute, HorizontalTextAlignment = column.TextAlignment }, i, 0);
            }

            rows.Children.Add(header);
            var rowIndex = 0;
            foreach (var item in items)
            {
                var row = NewRow();
                row.BindingContext = item;
                if (AlternationCount > 1 && rowIndex % AlternationCount == AlternationCount - 1)
                {
                    row.BackgroundColor = GridStyle.AlternatingRowColor;
                }

                for (var i = 0; i < Columns.Count; i++)
                {
                    var cell = new Label { HorizontalTextAlignment = Columns[i].TextAlignment };
                    cell.SetBinding(Label.TextProperty, Columns[i].CellBinding());
                    row.Children.Add(cell, i, 0);
                }

                var tap = new TapGestureRecognizer();
                var rowItem = item;
                tap.Tapped += (s, e) => OnRowTapped(rowItem);
                row.GestureRecognizers.Add(tap);
                rows.Children.Add(row);
                rowIndex++;
            }
        }

        private Grid NewRow()
        {
            var row = new Grid { Padding = new Thickness(4), ColumnSpacing = 2 };
            foreach (var column in Columns)
            {
                // ColumnSizer None and Star both give every column an equal share here, where
                // Syncfusion's None keeps each column's own width.
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = ColumnSizer == ColumnSizer.Auto ? GridLength.Auto : GridLength.Star });
            }

            return row;
        }

        private void GenerateColumns(IEnumerable items)
        {
            foreach (var item in items)
            {
                foreach (var property in item.GetType().GetRuntimeProperties())
                {
                    var args = new AutoGeneratingColumnEventArgs(new GridTextColumn { MappingName = property.Name });
                    AutoGeneratingColumn?.Invoke(this, args);
                    if (!args.Cancel)
                    {
                        Columns.Add(args.Column);
                    }
                }

                return;
            }
        }

        private void OnRowTapped(object item)
        {
            // SelectionChanging is raised on every tap whatever SelectionMode is, and its Cancel
            // is never read, since no selection follows.
            var args = new GridSelectionChangingEventArgs(new[] { item });
            SelectionChanging?.Invoke(this, args);
            GridTapped?.Invoke(this, new GridTappedEventArgs());
        }
    }
}
