// Stand-in for Plugin.InputKit.Shared.Controls.RadioButtonGroupView (Plugin.InputKit): a plain Xamarin.Forms
// stack in which at most one of the descendant radio buttons is checked. SelectedIndex is the position of the
// checked one among the descendant radio buttons, -1 when none is; SelectedItemChanged follows each change.
namespace Plugin.InputKit.Shared.Controls
{
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;

    public class RadioButtonGroupView : StackLayout
    {
        private bool updating;

        public RadioButtonGroupView()
        {
            DescendantAdded += OnDescendantAdded;
            DescendantRemoved += OnDescendantRemoved;
        }

        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Here SelectedIndex is a plain property with a private setter, so it can be neither set
        /// nor bound to; in InputKit it is a bindable property, and setting it checks the radio at
        /// that position.
        /// </summary>
        public int SelectedIndex { get; private set; } = -1;

        internal void OnRadioChanged(RadioButton radio)
        {
            if (updating)
            {
                return;
            }

            var radios = Radios(this);
            var index = radios.IndexOf(radio);
            if (radio.IsChecked)
            {
                updating = true;
                try
                {
                    foreach (var other in radios)
                    {
                        if (other != radio)
                        {
                            other.IsChecked = false;
                        }
                    }
                }
                finally
                {
                    updating = false;
                }

                Select(index);
            }
            else if (index == SelectedIndex)
            {
                Select(-1);
            }
        }

        private void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is RadioButton radio && radio.IsChecked)
            {
                OnRadioChanged(radio);
            }
            else if (SelectedIndex >= 0)
            {
                Select(Radios(this).FindIndex(r => r.IsChecked));
            }
        }

        private void OnDescendantRemoved(object sender, ElementEventArgs e)
        {
            if (e.Element is RadioButton)
            {
                Select(Radios(this).FindIndex(r => r.IsChecked));
            }
        }

        private void Select(int index)
        {
            if (index == SelectedIndex)
            {
                return;
            }

            SelectedIndex = index;
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }

        // The radio buttons among the element's descendants, in tree order.
        internal static List<RadioButton> Radios(Element element)
        {
            var radios = new List<RadioButton>();
            Collect(element, radios);
            return radios;
        }

        private static void Collect(Element element, List<RadioButton> radios)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is RadioButton radio)
                {
                    radios.Add(radio);
                }
                else
                {
                    Collect(child, radios);
                }
            }
        }
    }
}
