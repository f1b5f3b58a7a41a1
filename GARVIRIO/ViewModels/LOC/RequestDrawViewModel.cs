/*
 * Runs a three-stage request-draw popup: an entry stage where DrawAmount is validated, a confirm
 * stage, and a deposit-details stage, switched by IsInitialView, IsConfirmDraw and
 * IsShowDepositDetails. On confirm it first tries an instant disbursement to the customer's first
 * stored card. When there is no card, or the response code is not "A", it schedules an ACH
 * disbursement instead. Both paths fill ViewTitle and CardNumberMessage for the final stage.
 * LoanModel must be set before confirming because both requests carry its LoanID.
 */
using static GARVIRIO.Helpers.Utils;
using GARVIRIO.Models;
using GARVIRIO.Models.LOC;
using GARVIRIO.Models.LOC.Loans;
using GARVIRIO.Models.LOC.Transactions;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.LOC
{
    public class RequestDrawViewModel : BaseViewModel
    {
        private BasicLoan _loanModel;
        private double _drawAmount;
        private bool _isDrawAmountError;
        private string _drawAmountError;
        private string _viewTitle = "Request Draw";
        private bool _isInitialView = true;
        private bool _isConfirmDraw;
        private string _cardNumberMessage;
        private bool _isShowDepositDetails;
        public ICommand ContinueCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand ConfirmCommand { get; private set; }
        public ICommand PreviousCommand { get; private set; }
        public ICommand BackToHomeCommand { get; private set; }
        public RequestDrawViewModel()
        {
            ContinueCommand = new Command(() => ExecuteContinueCommand());
            CancelCommand = new Command(() => ExecuteCancelCommand());
            ConfirmCommand = new Command(async () => await ExecuteConfirmCommand());
            PreviousCommand = new Command(() => ExecutePreviousCommand());
            BackToHomeCommand = new Command(() => ExecuteBackToHomeCommand());
        }
        public BasicLoan LoanModel
        {
            get => _loanModel;
            set => SetProperty(ref _loanModel, value);
        }
        public string ViewTitle
        {
            get => _viewTitle;
            set => SetProperty(ref _viewTitle, value);
        }
        public bool IsInitialView
        {
            get => _isInitialView;
            set => SetProperty(ref _isInitialView, value);
        }
        public double DrawAmount
        {
            get => _drawAmount;
            set
            {
                SetProperty(ref _drawAmount, value);
                // Any positive amount clears the error flag. A value such as 20 clears it too, and
                // Continue raises it again because 20 is below the range checked there.
                if (_drawAmount > 0)
                {
                    IsDrawAmountError = false;
                }
            }
        }
        public bool IsDrawAmountError
        {
            get => _isDrawAmountError;
            set => SetProperty(ref _isDrawAmountError, value);
        }
        public string DrawAmountError
        {
            get => _drawAmountError;
            set => SetProperty(ref _drawAmountError, value);
        }

        public bool IsConfirmDraw
        {
            get => _isConfirmDraw;
            set => SetProperty(ref _isConfirmDraw, value);
        }
        public string CardNumberMessage
        {
            get => _cardNumberMessage;
            set => SetProperty(ref _cardNumberMessage, value);
        }
        public bool IsShowDepositDetails
        {
            get => _isShowDepositDetails;
            set => SetProperty(ref _isShowDepositDetails, value);
        }
        private void ExecuteContinueCommand()
        {
            // Both bounds are inclusive: 50 and 1000 pass, while 49.99 or 1000.01 set the error
            // text and keep the entry stage.
            if (DrawAmount >= 50 && DrawAmount <= 1000)
            {
                IsInitialView = false;
                IsConfirmDraw = true;
            }
            else
            {
                IsDrawAmountError = true;
                DrawAmountError = "Invalid draw amount";
            }
        }

        private async Task ExecuteConfirmCommand()
        {
            // The busy guard stops a second tap from submitting another disbursement while the
            // first request is still awaited.
            if (IsBusy)
                return;

            IsBusy = true;
            var cardId = 0;
            var cardNo = string.Empty;
            // Only the first card in CustomerInfo.CreditCards is used. Its CardID is sent as the
            // token and its Number is shown in the message.
            if (CustomerInfo.CreditCards != null && CustomerInfo.CreditCards.Count > 0)
            {
                cardId = CustomerInfo.CreditCards[0].CardID;
                cardNo = CustomerInfo.CreditCards[0].Number;

                var depositToTokenResponse = await App.ServiceManager.SubmitTokenPayment(new NewTokenTransactionModel()
                {
                    LoanId = LoanModel.LoanID,
                    Amount = Convert.ToDecimal(DrawAmount),
                    TransactionType = TransactionType.Disburse,
                    Token = cardId
                });
                // "A" is the only return code treated as an instant deposit. Any other code falls
                // through to the scheduled ACH request.
                if (depositToTokenResponse.ReturnCode == "A")
                {
                    ViewTitle = "Deposit Details";
                    IsConfirmDraw = false;
                    IsShowDepositDetails = true;
                    CardNumberMessage = "Your funds will be instantly deposited to the debit card ending in " + cardNo;
                }
                else
                {
                    await ScheduledACH();
                }
            }
            else
            {
                await ScheduledACH();
            }
            // IsBusy is reset after either path completes, so a later confirm can run again.
            IsBusy = false;
        }

        private async Task ScheduledACH()
        {
            // This request reuses the same loan and amount, converted from double to decimal, and
            // carries no card token.
            var response = await App.ServiceManager.ScheduleAch(new ScheduleAchRequest()
            {
                LoanId = LoanModel.LoanID,
                Amount = Convert.ToDecimal(DrawAmount),
                TransactionType = TransactionType.Disburse
            });
            // When the response is null, the view stays on the confirm stage with its current
            // title.
            if (response != null)
            {
                ViewTitle = "Deposit Details"; IsConfirmDraw = false;
                IsShowDepositDetails = true;
                // The PaymentId from the response is placed where the account ending appears in
                // the message.
                CardNumberMessage = string.Format("Your funds will be deposited to your bank account ending in {0}", response.PaymentId);
            }
        }
        /// <summary>
        /// Returns from the confirm stage to entry. DrawAmount keeps its value so the user can
        /// adjust it.
        /// </summary>
        private void ExecutePreviousCommand()
        {
            IsInitialView = true;
            IsConfirmDraw = false;
        }
        private void ExecuteBackToHomeCommand()
        {
            PopupNavigation.Instance.PopAsync();
        }
        private void ExecuteCancelCommand()
        {
            PopupNavigation.Instance.PopAsync();
        }
    }
}
