/*
 * Holds a statement ID and, when LoadStatement runs, stores the string that GetBillingStatement
 * returns for it in WebViewSource. The IsBusy check makes an overlapping call return without
 * fetching.
 */
using System.Threading.Tasks;

namespace GARVIRIO.ViewModels.LOC
{
    public class StatementPDFViewModel : BaseViewModel
    {
        private string _statementID;
        private string _webViewSource;
        public StatementPDFViewModel()
        {
        }
        public string StatementID
        {
            get => _statementID;
            set => SetProperty(ref _statementID, value);
        }
        public string WebViewSource
        {
            get => _webViewSource;
            set => SetProperty(ref _webViewSource, value);
        }
        /// <summary>
        /// StatementID must be set before this is called.
        /// </summary>
        public async Task LoadStatement()
        {
            if (IsBusy) return;
            IsBusy = true;
            WebViewSource = await App.ServiceManager.GetBillingStatement(StatementID);
            IsBusy = false;
        }
    }
}
