/*
 * Loads the bank deposit fields from the shared `Utils.UserModel` whenever a
 * `RegistrationWizardViewModel` sends "LoadFundsDepositsSteps". On save it checks the fields
 * locally, then has the service check the routing number. It then posts a partial `UserModel` and
 * reloads the shared model from the service. After a successful post it sends "SignupSteps" with
 * 11 to move the wizard on. `IsBusy` stops a second save, or a Back, while a save is in flight.
 */
using GARVIRIO.Enums;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels
{
    public class FundsDepositViewModel : BaseViewModel
    {
        private string _selectedDepositType;
        private string _routingNumber;
        private string _accountNumber;
        private string _confirmAccount;
        private string _monthsAtBank;

        public FundsDepositViewModel()
        {
            // The string payload of the message is ignored. Each message from any
            // `RegistrationWizardViewModel` simply reloads the fields.
            MessagingCenter.Subscribe<RegistrationWizardViewModel, string>(this, "LoadFundsDepositsSteps", async (obj, load) =>
            {
                LoadAndBindFundsDepositsData();
            });
        }

        public string SelectedDepositType { get { return _selectedDepositType; } set { SetProperty(ref _selectedDepositType, value); } }
        public string RoutingNumber { get { return _routingNumber; } set { SetProperty(ref _routingNumber, value); } }
        public string AccountNumber { get { return _accountNumber; } set { SetProperty(ref _accountNumber, value); } }
        public string ConfirmAccount { get { return _confirmAccount; } set { SetProperty(ref _confirmAccount, value); } }
        public string MonthsAtBank { get { return _monthsAtBank; } set { SetProperty(ref _monthsAtBank, value); } }

        /// <summary>
        /// Each read of these properties builds a new `Command` around the same handler.
        /// </summary>
        public ICommand SaveDepositCommand { get { return new Command(ExecuteSaveDepositCommand); } }        
        public ICommand BackCommand { get { return new Command<string>(ExecuteBackCommand); } }

        /// <summary>
        /// `ConfirmAccount` is filled with the stored account number so that a returning user
        /// passes the match check in save. If any line throws, the empty catch ends the load, and
        /// the fields after it keep their earlier values. For example, reading `.Value` on a null
        /// `MonthsAtBank` throws.
        /// </summary>
        private void LoadAndBindFundsDepositsData()
        {
            try
            {
                var userModel = Utils.UserModel;

                RoutingNumber = userModel.RoutingNumber;
                AccountNumber = userModel.AccountNumber;
                ConfirmAccount = userModel.AccountNumber;
                SelectedDepositType = userModel.AccountType;
                MonthsAtBank = Utils.GetMonthsAtBankFromNumber(userModel.MonthsAtBank.Value);
            }
            catch (Exception ex)
            {
            }
        }

        private async void ExecuteSaveDepositCommand()
        {
            // This check runs before the `IsBusy` guard, so an invalid form still gets an alert
            // during a save. The confirm check is an exact, untrimmed comparison: "123 " does not
            // match "123".
            if (string.IsNullOrEmpty(SelectedDepositType) || string.IsNullOrEmpty(RoutingNumber) || string.IsNullOrEmpty(AccountNumber) || string.IsNullOrEmpty(ConfirmAccount) || ConfirmAccount != AccountNumber || string.IsNullOrEmpty(MonthsAtBank))
            {
                string message = "Invalid data, enter all required fields with valid values";
                if(string.IsNullOrEmpty(SelectedDepositType))
                {
                    message = "Please make a selection";
                }

                await Application.Current.MainPage.DisplayAlert("Failed", message, "OK");
                return;
            }

            if (IsBusy)
                return;

            IsBusy = true;
            try
            {

            // The routing number is checked trimmed, the same form that is posted below.
            bool isValid = await App.ServiceManager.GetValidateRoutingNumber(RoutingNumber.Trim());

            if (!isValid)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", "Invalid Routing Number, try again", "OK");
                IsBusy = false;
                return;
            }

            UserModel updateUserModel = new UserModel()
            {
                AppID = Utils.UserModel.AppID,
                RoutingNumber = RoutingNumber.Trim(),
                AccountNumber = AccountNumber.Trim(),
                AccountType = SelectedDepositType,
                MonthsAtBank = Utils.GetMonthsAtBankInNumber(MonthsAtBank),
                Step = Utils.UserModel.Step <= 5 ? 5 : Utils.UserModel.Step
            };

            // Only the exact reply "Success" counts. Any other reply ends the save with no alert
            // and no navigation.
            bool didPost = await App.ServiceManager.NewCustomerPostApply(Utils.UserModel.AppID, updateUserModel) == "Success";

            if (didPost)
            {
                UserModel userModel = await App.ServiceManager.ApplyGetAsync();

                // A null reload keeps the previous shared model, so later pages still read the old
                // data.
                if (userModel != null)
                {
                    Utils.UserModel = userModel;
                }

                MessagingCenter.Send<FundsDepositViewModel, int>(this, "SignupSteps", 11);
            }
            }
            catch (Exception)
            {
            }
            finally
            {
                // This runs on every path out of the `try`, including a swallowed exception.
                IsBusy = false;
            }
        }

        private void ExecuteBackCommand(string step)
        {
            // Back is ignored while a save is running.
            if (IsBusy)
                return;
            MessagingCenter.Send<FundsDepositViewModel, int>(this, "SignupSteps", (int)SignupStepsEnums.PersonalInformationCont);
        }
    }
}
