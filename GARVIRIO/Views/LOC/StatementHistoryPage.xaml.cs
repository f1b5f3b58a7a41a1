/*
 * Opens as a popup over a StatementHistoryViewModel that holds the given loan and is kept in a
 * field for the handlers to use. Each appearance subscribes to the restart message, which pops the
 * topmost popup, and then awaits the statement load; the subscription ends when the page
 * disappears.
 */
using GARVIRIO.Models.LOC.Loans;
using GARVIRIO.ViewModels.LOC;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views.LOC
{
    /// <summary>
    /// A line of credit's statements (each opens its billing statement) and its ACH history.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatementHistoryPage : PopupPage
    {
        readonly StatementHistoryViewModel viewModel;

        public StatementHistoryPage(LoanModel loan)
        {
            InitializeComponent();
            BindingContext = viewModel = new StatementHistoryViewModel { LoanModel = loan };
        }

        protected override async void OnAppearing()
        {
            MessagingCenter.Subscribe<App>(this, "ApplicationRestart", async (sender) =>
            {
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            });
            await viewModel.GetLoadStatements();
        }

        void StatementPeriod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The picker's selected item goes straight to the view model command, and it is null
            // when no item is selected.
            viewModel.StatementPeriodChangedCommand.Execute(StatementPeriod.SelectedItem);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<App>(this, "ApplicationRestart");
        }
    }
}
