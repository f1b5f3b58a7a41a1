// Stand-in for Syncfusion.XForms.ComboBox.SfComboBox (Syncfusion.SfComboBox.XForms): a plain Xamarin.Forms
// picker over ComboBoxSource whose SelectedItem and SelectedIndex bind two-way and stay in step.
namespace Syncfusion.XForms.ComboBox
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Xamarin.Forms;

    /// <summary>
    /// A read-only Picker stands in for Syncfusion's combo box, so the user can only pick from the
    /// list and can never type, edit or filter, which Syncfusion's editable mode and filtering
    /// allow.
    /// </summary>
    public class SfComboBox : ContentView
    {
        public static readonly BindableProperty ComboBoxSourceProperty =
            BindableProperty.Create(nameof(ComboBoxSource), typeof(IEnumerable), typeof(SfComboBox), null, propertyChanged: OnComboBoxSourceChanged);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfComboBox), null, BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfComboBox), -1, BindingMode.TwoWay, propertyChanged: OnSelectedIndexChanged);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfComboBox), null, propertyChanged: OnTextChanged);

        private readonly Picker picker = new Picker();
        private readonly List<object> items = new List<object>();
        private bool updating;

        public SfComboBox()
        {
            picker.ItemsSource = items;
            picker.SelectedIndexChanged += OnPickerSelectedIndexChanged;
            Content = picker;
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ComboBoxSource
        {
            get => (IEnumerable)GetValue(ComboBoxSourceProperty);
            set => SetValue(ComboBoxSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private static void OnComboBoxSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var comboBox = (SfComboBox)bindable;
            comboBox.items.Clear();
            if (newValue is IEnumerable source)
            {
                foreach (var item in source)
                {
                    comboBox.items.Add(item);
                }
            }

            comboBox.updating = true;
            comboBox.picker.ItemsSource = null;
            comboBox.picker.ItemsSource = comboBox.items;
            comboBox.updating = false;
            if (comboBox.SelectedItem != null)
            {
                comboBox.SelectItem(comboBox.SelectedItem);
            }
            else if (comboBox.SelectedIndex >= 0)
            {
                comboBox.SelectIndex(comboBox.SelectedIndex);
            }
        }

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var comboBox = (SfComboBox)bindable;
            if (!comboBox.updating && comboBox.ComboBoxSource != null)
            {
                comboBox.SelectItem(newValue);
            }
        }

        private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var comboBox = (SfComboBox)bindable;
            if (!comboBox.updating && comboBox.ComboBoxSource != null)
            {
                comboBox.SelectIndex((int)newValue);
            }
        }

        /// <summary>
        /// Text only becomes the picker's title and is never updated from the selection, while
        /// Syncfusion's combo box shows the selected item's text in its editor.
        /// </summary>
        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SfComboBox)bindable).picker.Title = (string)newValue;
        }

        private void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updating)
            {
                SelectIndex(picker.SelectedIndex);
            }
        }

        // Selects the source's item equal to the value; a value the source does not hold leaves no item selected.
        // Until the source is set, a selection is only stored: the source's arrival applies it.
        private void SelectItem(object value)
        {
            var index = value == null ? -1 : items.IndexOf(value);
            updating = true;
            try
            {
                if (index >= 0)
                {
                    SelectedItem = items[index];
                }

                SelectedIndex = index;
                picker.SelectedIndex = index;
            }
            finally
            {
                updating = false;
            }

            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        private void SelectIndex(int index)
        {
            updating = true;
            try
            {
                SelectedIndex = index;
                SelectedItem = index >= 0 && index < items.Count ? items[index] : null;
                picker.SelectedIndex = index < items.Count ? index : -1;
            }
            finally
            {
                updating = false;
            }

            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }
    }
}
