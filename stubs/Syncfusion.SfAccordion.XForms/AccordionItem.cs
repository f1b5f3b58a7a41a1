// Stand-in for Syncfusion.XForms.Accordion.AccordionItem (Syncfusion accordion): a header that expands or
// collapses the item's content when tapped; IsExpanded is bindable.
namespace Syncfusion.XForms.Accordion
{
    using System;
    using Xamarin.Forms;

    /// <summary>
    /// Expanding and collapsing happen at once, with no animation and no icon beside the header,
    /// unlike Syncfusion's accordion item, which animates the change and shows an expander icon.
    /// </summary>
    public class AccordionItem : StackLayout
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(AccordionItem), null, propertyChanged: OnHeaderChanged);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(AccordionItem), null, propertyChanged: OnContentChanged);

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(AccordionItem), false, BindingMode.TwoWay, propertyChanged: OnIsExpandedChanged);

        private readonly ContentView headerHolder = new ContentView();
        private readonly ContentView contentHolder = new ContentView { IsVisible = false };

        public AccordionItem()
        {
            Spacing = 0;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsExpanded = !IsExpanded;
            headerHolder.GestureRecognizers.Add(tap);
            Children.Add(headerHolder);
            Children.Add(contentHolder);
        }

        internal event EventHandler Expanded;

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        private static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((AccordionItem)bindable).headerHolder.Content = (View)newValue;
        }

        private static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((AccordionItem)bindable).contentHolder.Content = (View)newValue;
        }

        private static void OnIsExpandedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (AccordionItem)bindable;
            item.contentHolder.IsVisible = (bool)newValue;
            if ((bool)newValue)
            {
                item.Expanded?.Invoke(item, EventArgs.Empty);
            }
        }
    }
}
