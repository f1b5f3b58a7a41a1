// Stand-in for Syncfusion.XForms.AvatarView.SfAvatarView (Syncfusion.Core.XForms): a plain Xamarin.Forms
// view showing the avatar image.
namespace Syncfusion.XForms.AvatarView
{
    using Xamarin.Forms;

    /// <summary>
    /// ContentType and CornerRadius are only stored: the image always fills the view, neither
    /// rounded nor swapped for other content, while Syncfusion's avatar view uses both to choose
    /// what it shows and to round it.
    /// </summary>
    public class SfAvatarView : ContentView
    {
        public static readonly BindableProperty ContentTypeProperty =
            BindableProperty.Create(nameof(ContentType), typeof(ContentType), typeof(SfAvatarView), ContentType.Custom);

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(SfAvatarView), null, propertyChanged: OnImageSourceChanged);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfAvatarView), default(Thickness));

        private readonly Image image = new Image { Aspect = Aspect.AspectFill };

        public SfAvatarView()
        {
            Content = image;
        }

        public ContentType ContentType
        {
            get => (ContentType)GetValue(ContentTypeProperty);
            set => SetValue(ContentTypeProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public Thickness CornerRadius
        {
            get => (Thickness)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        private static void OnImageSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SfAvatarView)bindable).image.Source = (ImageSource)newValue;
        }
    }
}
