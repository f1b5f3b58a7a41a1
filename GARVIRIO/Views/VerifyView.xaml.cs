/*
 * Checks the SMS code entry while the user types and when the field loses focus, switching its
 * container's error state and the next button. Reaching six characters while typing runs the view
 * model's verify command at once.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifyView : ContentView
    {
        public VerifyView()
        {
            InitializeComponent();
        }

        private void SmsCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(SmsCode.Text))
            {
                CodeContainer.HasError = false;

                if (SmsCode.Text.Length == 6)
                {
                    btnNext.IsEnabled = true;
                    // This runs on each change that leaves exactly six characters, so editing back
                    // to six verifies again.
                    viewModel.VerifyCodeCommand.Execute(null);
                }
            }
        }

        private void SmsCode_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(SmsCode.Text))
            {
                CodeContainer.ErrorColor = Color.Red;
                CodeContainer.HasError = true;
                btnNext.IsEnabled = false;
            }
            else if (SmsCode.Text.Length == 6)
            {
                CodeContainer.HasError = false;
                btnNext.IsEnabled = true;
                btnNext.Focus();
            }
            else
            {
                // Other lengths set the error but leave the button state and error color
                // unchanged.
                CodeContainer.HasError = true;
            }
        }
    }
}
