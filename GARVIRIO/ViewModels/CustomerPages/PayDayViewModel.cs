/*
 * Runs a popup that shows a loan document in a web view and offers accept or reject. Initialize
 * loads WebViewSource using LoanID and LoanType. Accept posts a cancel-scheduled-payment request
 * keyed by LoanModel.LoanID, shows the reply, closes the popup and usually triggers a loan reload.
 * Reject only closes the popup. The page sets LoanID, LoanType and LoanModel separately before
 * use.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class PayDayViewModel : BaseViewModel
    {

        public int LoanID { get; set; }
        public string LoanType { get; set; }


        private string _webViewSource;

        public string WebViewSource
        {
            get { return _webViewSource; }
            set => SetProperty(ref _webViewSource, value);
        }

        public BasicLoan LoanModel { get; set; }

        public ICommand AcceptCommand { get; private set; }
        public ICommand RejectCommand { get; private set; }

        public PayDayViewModel()
        {
            AcceptCommand = new Command(async () => await ExecuteAcceptCommand());
            RejectCommand = new Command(async () => await ExecuteRejectCommand());
        }

        /// <summary>
        /// IsBusy is raised around the document fetch so the page can show progress while the
        /// source loads.
        /// </summary>
        public async Task Initialize()
        {
            IsBusy = true;
            WebViewSource = await App.ServiceManager.GetDocumentForViewAsync(LoanID, LoanType);
            IsBusy = false;
        }

        public async Task ExecuteAcceptCommand()
        {
            CancelLoanModel model = new CancelLoanModel()
            {
                queueID = LoanModel.LoanID
            };
            string res = await App.ServiceManager.PostCancelScheduledPayment(model);

            // An empty or null reply, or one containing "Failed", gets the header "Failed!"; any
            // other reply gets "Success!". The reply text itself is the alert body.
            string header = string.IsNullOrEmpty(res) || res.Contains("Failed") ? "Failed!" : "Success!";

            await Application.Current.MainPage.DisplayAlert(header, res, "OK");

            await PopupNavigation.Instance.PopAsync(true);
            // The reload is skipped only when the reply starts with "That loan has no scheduled
            // payment". A null reply still reloads, and the null test keeps StartsWith from
            // running on null.
            if (res == null || !res.StartsWith("That loan has no scheduled payment"))
            {
                Utils.IsLoansLoaded = false;
                MessagingCenter.Send<object>(this, "GetLoadLoans");
            }
        }

        public async Task ExecuteRejectCommand()
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
