/*
 * Shows one statement as HTML in a WebView, with a busy indicator stacked over it in the same grid
 * cell. Only the statement's ID goes to the view model, and each appearance reloads the statement
 * before handing its HTML to the WebView.
 */
using GARVIRIO.Models.LOC.Statements;
using GARVIRIO.ViewModels.LOC;
using Xamarin.Forms;

namespace GARVIRIO.Views.LOC
{
    /// <summary>
    /// One line-of-credit billing statement, as the back end renders it.
    /// </summary>
    public class StatementPDFView : ContentPage
    {
        readonly StatementPDFViewModel viewModel;
        readonly WebView statementWeb;

        public StatementPDFView(LOCStatement statement)
        {
            Title = "Statement";
            BindingContext = viewModel = new StatementPDFViewModel { StatementID = statement.StatementId };
            statementWeb = new WebView();
            var indicator = new ActivityIndicator { Style = (Style)Application.Current.Resources["IndicatorStyle"] };
            // Both indicator bindings follow the view model's IsBusy, so it spins and shows only
            // while that flag is true.
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            indicator.SetBinding(IsVisibleProperty, "IsBusy");
            Content = new Grid { Children = { statementWeb, indicator } };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await viewModel.LoadStatement();
            statementWeb.Source = new HtmlWebViewSource { Html = viewModel.WebViewSource };
        }
    }
}
