// Stand-in for Syncfusion.XForms.PopupLayout.SfPopupLayout (Syncfusion.SfPopupLayout.XForms): a plain
// Xamarin.Forms content view that shows its popup view's template content while IsOpen is true; the content
// takes the layout's binding context.
namespace Syncfusion.XForms.PopupLayout
{
    using Xamarin.Forms;

    public class SfPopupLayout : ContentView
    {
        public static readonly BindableProperty IsOpenProperty =
            BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(SfPopupLayout), false, BindingMode.TwoWay, propertyChanged: OnPopupChanged);

        public static readonly BindableProperty PopupViewProperty =
            BindableProperty.Create(nameof(PopupView), typeof(PopupView), typeof(SfPopupLayout), null, propertyChanged: OnPopupChanged);

        /// <summary>
        /// Only stored: nothing here reacts to the back button, where Syncfusion's layout closes
        /// the popup on it.
        /// </summary>
        public static readonly BindableProperty ClosePopupOnBackButtonPressedProperty =
            BindableProperty.Create(nameof(ClosePopupOnBackButtonPressed), typeof(bool), typeof(SfPopupLayout), true);

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public PopupView PopupView
        {
            get => (PopupView)GetValue(PopupViewProperty);
            set => SetValue(PopupViewProperty, value);
        }

        public bool ClosePopupOnBackButtonPressed
        {
            get => (bool)GetValue(ClosePopupOnBackButtonPressedProperty);
            set => SetValue(ClosePopupOnBackButtonPressedProperty, value);
        }

        private static void OnPopupChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = (SfPopupLayout)bindable;
            if (oldValue is PopupView oldView)
            {
                oldView.PropertyChanged -= layout.OnPopupViewPropertyChanged;
            }

            if (newValue is PopupView newView)
            {
                newView.PropertyChanged += layout.OnPopupViewPropertyChanged;
            }

            layout.ShowPopup();
        }

        private void OnPopupViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PopupView.ContentTemplateProperty.PropertyName)
            {
                ShowPopup();
            }
        }

        private void ShowPopup()
        {
            // The popup's content replaces the layout's whole Content, or clears it when closed,
            // where Syncfusion keeps the layout's content and shows the popup over it.
            Content = IsOpen ? PopupView?.ContentTemplate?.CreateContent() as View : null;
        }
    }
}
