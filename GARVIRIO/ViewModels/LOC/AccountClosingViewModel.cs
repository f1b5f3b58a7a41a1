/*
 * Drives a close-account popup for one loan: ContinueCommand first checks the loan's DueBalance,
 * then requires Notes, then asks the service manager to close the loan and sets a flag the view
 * uses to show the result. Notes, HasError, IsShowOutstandingWindow and IsShowConfirmToClose are
 * bindable values raised through SetProperty. LoanModel must be set before Continue runs. Cancel
 * and BackToHome both pop the top popup page.
 */
using static GARVIRIO.Helpers.Utils;
using GARVIRIO.Models;
using GARVIRIO.Models.LOC.Inputs;
using Rg.Plugins.Popup.Services;
using System.Windows.Input;
using Xamarin.Forms;
namespace GARVIRIO.ViewModels.LOC
{
    public class AccountClosingViewModel : BaseViewModel
    {
        private BasicLoan _loanModel;
        private bool _hasError;
        private string _notes;
        private bool _isShowOutstandingWindow;
        private bool _isShowConfirmToClose;
        public ICommand ContinueCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand BackToHomeCommand { get; private set; }
        private bool _isInitialView = true;
        public AccountClosingViewModel()
        {
            ContinueCommand = new Command(() => ExecuteContinueCommand());
            CancelCommand = new Command(() => ExecuteCancelCommand());
            BackToHomeCommand = new Command(() => ExecuteBackToHomeCommand());
        }
        public BasicLoan LoanModel
        {
            get => _loanModel;
            set => SetProperty(ref _loanModel, value);
        }
        public bool IsInitialView
        {
            get => _isInitialView;
            set => SetProperty(ref _isInitialView, value);
        }
        public bool HasError
        {
            get => _hasError;
            set => SetProperty(ref _hasError, value);
        }
        public string Notes
        {
            get => _notes;
            set
            {
                // HasError is recomputed on every edit, so clearing the text shows the error at
                // once and typing any character hides it.
                SetProperty(ref _notes, value);
                HasError = string.IsNullOrEmpty(_notes);
            }
        }
        public bool IsShowOutstandingWindow
        {
            get => _isShowOutstandingWindow;
            set => SetProperty(ref _isShowOutstandingWindow, value);
        }

        public bool IsShowConfirmToClose
        {
            get => _isShowConfirmToClose;
            set => SetProperty(ref _isShowConfirmToClose, value);
        }

        private async void ExecuteContinueCommand()
        {
            // A positive balance stops the close here: the outstanding window is shown, and
            // neither the notes check nor the service call runs. A balance of exactly 0 goes on to
            // the close.
            if (LoanModel.DueBalance > 0)
            {
                IsShowOutstandingWindow = true;
            }
            else
            {
                if (string.IsNullOrEmpty(Notes))
                {
                    HasError = true;
                    return;
                }

                var closeLoanResponse = await App.ServiceManager.CloseLoan(LoanModel.LoanID, new CloseLoanModel() { Notes = Notes });
                // Any non-null response counts as success. A null response leaves the confirmation
                // hidden and shows an alert instead.
                if (closeLoanResponse != null)
                {
                    IsShowConfirmToClose = true;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Sorry!", "Filed to close account, try again", "OK");
                }
                IsBusy = false;
            }
        }
        private void ExecuteCancelCommand()
        {
            PopupNavigation.Instance.PopAsync();
        }
        private void ExecuteBackToHomeCommand()
        {
            PopupNavigation.Instance.PopAsync();
        }
    }
}
