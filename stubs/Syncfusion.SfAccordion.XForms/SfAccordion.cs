// Stand-in for Syncfusion.XForms.Accordion.SfAccordion (Syncfusion accordion): a plain Xamarin.Forms stack
// of accordion items; with ExpandMode.Single expanding one item collapses the others.
namespace Syncfusion.XForms.Accordion
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using Syncfusion.XForms.Expander;
    using Xamarin.Forms;

    /// <summary>
    /// AutoScrollPosition and HeaderIconPosition are only stored: this stub neither scrolls an
    /// expanded item into view nor draws header icons, as Syncfusion's accordion does.
    /// </summary>
    public class SfAccordion : ContentView
    {
        private readonly StackLayout itemsStack = new StackLayout { Spacing = 0 };

        public SfAccordion()
        {
            Items = new ObservableCollection<AccordionItem>();
            Items.CollectionChanged += OnItemsChanged;
            Content = itemsStack;
        }

        public ObservableCollection<AccordionItem> Items { get; }

        public AutoScrollPosition AutoScrollPosition { get; set; }

        public IconPosition HeaderIconPosition { get; set; }

        public ExpandMode ExpandMode { get; set; }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in itemsStack.Children)
            {
                ((AccordionItem)item).Expanded -= OnItemExpanded;
            }

            itemsStack.Children.Clear();
            foreach (var item in Items)
            {
                item.Expanded += OnItemExpanded;
                itemsStack.Children.Add(item);
            }
        }

        private void OnItemExpanded(object sender, System.EventArgs e)
        {
            if (ExpandMode != ExpandMode.Single)
            {
                return;
            }

            foreach (var item in Items)
            {
                if (item != sender)
                {
                    item.IsExpanded = false;
                }
            }
        }
    }
}
