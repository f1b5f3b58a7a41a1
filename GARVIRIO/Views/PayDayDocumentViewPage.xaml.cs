/*
 * Shows a loan document page: the constructor stores the loan id and type on viewModel, and each
 * appearance awaits viewModel.Initialize, so both values are set before any load.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    /// <summary>
    /// Shows a payday loan's document, fetched by PayDayViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayDayDocumentViewPage : ContentPage
    {
        public PayDayDocumentViewPage(int loanId, string loanType)
        {
            InitializeComponent();
            viewModel.LoanID = loanId;
            viewModel.LoanType = loanType;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first one.
            await viewModel.Initialize();
        }
    }
}
