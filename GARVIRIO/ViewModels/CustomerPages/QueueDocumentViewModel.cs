/*
 * Fetches a document's viewable content from the service into WebViewSource, which is bound for
 * display. InitializeView looks the document up by QueueID under "Queues"; InitializePageView uses
 * QueueModel's AppID and loan type.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class QueueDocumentViewModel : BaseViewModel
    {
        #region Variables
        private DocumentModel _customer;
        private PendingApplication _queueModel;
        private string _webViewSource;
        private int _queueID;
        #endregion
        #region Property
        public int QueueID { get { return _queueID; } set { SetProperty(ref _queueID, value); } }
        public DocumentModel Customer { get { return _customer; } set { SetProperty(ref _customer, value); } }
        public PendingApplication QueueModel { get { return _queueModel; } set { SetProperty(ref _queueModel, value); } }
        public string WebViewSource { get { return _webViewSource; } set { SetProperty(ref _webViewSource, value); } }
        #endregion

        #region Constructor
        public QueueDocumentViewModel()
        {
            // These defaults keep the bound properties non-null before either loader runs.
            Customer = new DocumentModel();
            QueueModel = new PendingApplication();
            WebViewSource = string.Empty;
        }
        #endregion
        #region Methods        
        public async Task InitializeView()
        {
            IsBusy = true;
            // Any reply, empty ones included, replaces the current source.
            WebViewSource = await App.ServiceManager.GetDocumentForViewAsync(QueueID, "Queues");
            IsBusy = false;
        }

        public async Task InitializePageView()
        {
            try
            {
                var appId = QueueModel.AppID;
                IsBusy = true;
                // A "Payday" loan is looked up under "Queues"; any other loan type string is
                // passed to the service unchanged.
                var loanType = QueueModel.LoanType == "Payday" ? "Queues" : QueueModel.LoanType;
                var result = await App.ServiceManager.GetDocumentForViewAsync(appId, loanType);
                // An empty reply keeps the previous source. An exception is swallowed and clears
                // IsBusy.
                if (!string.IsNullOrEmpty(result))
                {
                    WebViewSource = result;
                }
                IsBusy = false;
            }
            catch (Exception)
            {
                IsBusy = false;
            }
        }
        #endregion
    }
}
