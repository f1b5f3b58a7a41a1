// Stand-in for Syncfusion.XForms.ProgressBar.SfLinearProgressBar (Syncfusion.SfProgressBar.XForms): a plain
// Xamarin.Forms progress bar showing Progress out of 100.
namespace Syncfusion.XForms.ProgressBar
{
    using Xamarin.Forms;

    public class SfLinearProgressBar : ContentView
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(double), typeof(SfLinearProgressBar), 0d, propertyChanged: OnProgressChanged);

        private readonly Xamarin.Forms.ProgressBar bar = new Xamarin.Forms.ProgressBar();

        public SfLinearProgressBar()
        {
            Content = bar;
        }

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        /// <summary>
        /// A Progress of 40 becomes the inner bar's 0.4, because the range is fixed at 0 to 100;
        /// Syncfusion's bar takes its own Minimum and Maximum.
        /// </summary>
        private static void OnProgressChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SfLinearProgressBar)bindable).bar.Progress = (double)newValue / 100d;
        }
    }
}
