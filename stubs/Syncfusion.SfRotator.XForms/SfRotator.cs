// Stand-in for Syncfusion.SfRotator.XForms.SfRotator (Syncfusion.SfRotator.XForms): a plain Xamarin.Forms
// content view showing the item at SelectedIndex through ItemTemplate, with that item as binding context.
namespace Syncfusion.SfRotator.XForms
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using Xamarin.Forms;

    public class SfRotator : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfRotator), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfRotator), null, propertyChanged: OnTemplateChanged);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfRotator), 0, BindingMode.TwoWay, propertyChanged: OnSelectedIndexChanged);

        /// <summary>
        /// Looping, swiping, direction and dot placement are only stored: this stub shows one item
        /// at a time, with no swipe gesture, animation or dots as in Syncfusion's rotator.
        /// </summary>
        public static readonly BindableProperty EnableLoopingProperty =
            BindableProperty.Create(nameof(EnableLooping), typeof(bool), typeof(SfRotator), true);

        public static readonly BindableProperty EnableSwipingProperty =
            BindableProperty.Create(nameof(EnableSwiping), typeof(bool), typeof(SfRotator), true);

        public static readonly BindableProperty NavigationDirectionProperty =
            BindableProperty.Create(nameof(NavigationDirection), typeof(NavigationDirection), typeof(SfRotator), NavigationDirection.Horizontal);

        public static readonly BindableProperty DotPlacementProperty =
            BindableProperty.Create(nameof(DotPlacement), typeof(DotPlacement), typeof(SfRotator), DotPlacement.Default);

        // Each item's view is made once and shown again when the rotator comes back to it.
        private readonly Dictionary<object, View> itemViews = new Dictionary<object, View>();
        private INotifyCollectionChanged observedSource;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool EnableLooping
        {
            get => (bool)GetValue(EnableLoopingProperty);
            set => SetValue(EnableLoopingProperty, value);
        }

        public bool EnableSwiping
        {
            get => (bool)GetValue(EnableSwipingProperty);
            set => SetValue(EnableSwipingProperty, value);
        }

        public NavigationDirection NavigationDirection
        {
            get => (NavigationDirection)GetValue(NavigationDirectionProperty);
            set => SetValue(NavigationDirectionProperty, value);
        }

        public DotPlacement DotPlacement
        {
            get => (DotPlacement)GetValue(DotPlacementProperty);
            set => SetValue(DotPlacementProperty, value);
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var rotator = (SfRotator)bindable;
            if (rotator.observedSource != null)
            {
                rotator.observedSource.CollectionChanged -= rotator.OnSourceCollectionChanged;
            }

            rotator.observedSource = newValue as INotifyCollectionChanged;
            if (rotator.observedSource != null)
            {
                rotator.observedSource.CollectionChanged += rotator.OnSourceCollectionChanged;
            }

            rotator.itemViews.Clear();
            rotator.ShowSelectedItem();
        }

        private static void OnTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var rotator = (SfRotator)bindable;
            rotator.itemViews.Clear();
            rotator.ShowSelectedItem();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            for (var element = Parent; element != null; element = element.Parent)
            {
                if (element is Page page)
                {
                    page.Appearing += (s, e) => ShowSelectedItem();
                    break;
                }
            }
        }

        private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SfRotator)bindable).ShowSelectedItem();
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowSelectedItem();
        }

        /// <summary>
        /// Only the selected item's view is shown, with no neighbours beside it. A negative index,
        /// an index past the last item, a null item, a missing template or a template whose content
        /// is not a View leaves the rotator empty rather than showing anything.
        /// </summary>
        private void ShowSelectedItem()
        {
            var item = ItemAt(SelectedIndex);
            if (item == null || ItemTemplate == null)
            {
                Content = null;
                return;
            }

            if (!itemViews.TryGetValue(item, out var view))
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                view = template.CreateContent() as View;
                if (view == null)
                {
                    Content = null;
                    return;
                }

                itemViews[item] = view;
            }

            // Bound each time it is shown: a ContentPresenter's own templated-parent binding,
            // resolved only once the view is in a page on screen, would otherwise leave it empty.
            Content = view;
            view.BindingContext = null;
            view.BindingContext = item;
        }

        private object ItemAt(int index)
        {
            if (ItemsSource == null || index < 0)
            {
                return null;
            }

            var position = 0;
            foreach (var item in ItemsSource)
            {
                if (position++ == index)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
