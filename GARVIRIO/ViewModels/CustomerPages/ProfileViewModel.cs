/*
 * Edits the signed-in customer's profile: address, phone numbers, licence number, password and
 * stored cards. ExecuteEditProfileCommand checks the required fields, reduces phones to digits,
 * and compares each part with values cached in Utils. It sends a request only for parts that
 * differ, and the private helpers update those caches after each request. The card, phone,
 * employment and password methods call the service directly and report through alerts. The
 * constructor seeds CurrentPassword from Utils.TempPassword and CustomerInfo from
 * Utils.CustomerInfo.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class ProfileViewModel : BaseViewModel
    {
        #region Variables
        private Customer _customerInfo;
        private string _currentPassword;
        private string _newPassword;
        private string _confirmPassword;
        private ObservableCollection<CreditCard> _credCollection;
        #endregion

        #region Property
        public Customer CustomerInfo { get { return _customerInfo; } set { SetProperty(ref _customerInfo, value); } }
        public string CurrentPassword { get { return _currentPassword; } set { SetProperty(ref _currentPassword, value); } }
        public string NewPassword { get { return _newPassword; } set { SetProperty(ref _newPassword, value); } }
        public string ConfirmPassword { get { return _confirmPassword; } set { SetProperty(ref _confirmPassword, value); } }
        public ObservableCollection<CreditCard> CreditCardCollection { get { return _credCollection; } set { SetProperty(ref _credCollection, value); } }
        #endregion

        #region Commands
        public ICommand ChangePasswordCommand { get; private set; }
        public ICommand EditProfileCommand { get; private set; }
        #endregion
        #region Constructor
        public ProfileViewModel()
        {
            ChangePasswordCommand = new Command(async () => await ExecuteChangePasswordCommand());
            EditProfileCommand = new Command(async () => await ExecuteEditProfileCommand());
            CurrentPassword = Utils.TempPassword;
            CustomerInfo = Utils.CustomerInfo;
            _credCollection = new ObservableCollection<CreditCard>();
        }
        #endregion

        #region Methods
        public async Task ExecuteEditProfileCommand()
        {
            // Returns at once if a previous profile edit is still running.
            if (IsBusy)
                return;
            IsBusy = true;
            // Street, city, state, zip, cell phone and licence number are required. Home phone is
            // not checked; a missing one is stripped as empty.
            if (!string.IsNullOrEmpty(CustomerInfo.Address.street) && !string.IsNullOrEmpty(CustomerInfo.Address.city) && !string.IsNullOrEmpty(CustomerInfo.Address.state) && !string.IsNullOrEmpty(CustomerInfo.Address.zip) && !string.IsNullOrEmpty(CustomerInfo.CellPhone) && !string.IsNullOrEmpty(CustomerInfo.DLNumber))
            {
                // Non-digits are removed in place, so "(12) 34-5" becomes "12345". The cleaned
                // values are what get compared with the cache and sent.
                CustomerInfo.CellPhone = System.Text.RegularExpressions.Regex.Replace(CustomerInfo.CellPhone, @"[^0-9]", "");
                CustomerInfo.HomePhone = System.Text.RegularExpressions.Regex.Replace(CustomerInfo.HomePhone ?? "", @"[^0-9]", "");
                bool result = false;

                // The cached and current addresses are compared as serialized JSON with an ordinal
                // comparison. Any difference in a field value, including letter case or spacing,
                // therefore counts as a change.
                var address = JsonConvert.SerializeObject(Utils.StaticAddress);
                var address2 = JsonConvert.SerializeObject(CustomerInfo.Address);
                if (!address.Equals(address2, StringComparison.Ordinal))
                {
                    // Only street, city, state and zip are copied into the address that is sent.
                    Models.Address updatedAddress = new Models.Address() { street = CustomerInfo.Address.street, city = CustomerInfo.Address.city, state = CustomerInfo.Address.state, zip = CustomerInfo.Address.zip };
                    // result is reassigned by each request that follows, so at the end it holds
                    // the outcome of the last request sent.
                    result = await App.ServiceManager.PutEditAddress(updatedAddress, false);
                    // The cache takes the new address whatever the request returned, and later
                    // saves compare against it.
                    Utils.StaticAddress = updatedAddress;
                    // The phone and licence checks still run after an address change. When both
                    // phone and licence changed, the nested call updates the licence cache, so the
                    // check after it finds no difference and the licence is sent only once.
                    if (Utils.StaticCellPhone != CustomerInfo.CellPhone || Utils.StaticHomePhone != CustomerInfo.HomePhone)
                    {
                        result = await UpdatePhoneNumber();
                        if (Utils.StaticDLNumber != CustomerInfo.DLNumber)
                        {
                            result = await UpdateDrivingLicenceNumber();
                        }
                    }
                    if (Utils.StaticDLNumber != CustomerInfo.DLNumber)
                    {
                        result = await UpdateDrivingLicenceNumber();
                    }
                }
                else if (Utils.StaticCellPhone != CustomerInfo.CellPhone || Utils.StaticHomePhone != CustomerInfo.HomePhone)
                {
                    result = await UpdatePhoneNumber();
                    if (Utils.StaticDLNumber != CustomerInfo.DLNumber)
                    {
                        result = await UpdateDrivingLicenceNumber();
                    }
                }
                else if (Utils.StaticDLNumber != CustomerInfo.DLNumber)
                {
                    result = await UpdateDrivingLicenceNumber();
                }

                // When no part differs from the cache, no request is sent and result stays false,
                // so the failure alert shows.
                if (result)
                {
                    await Application.Current.MainPage.DisplayAlert("Success", "Profile updated successfully", "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Failed", "Something went wrong, try again", "OK");
                }
            }
            else
            {
                // This is reached when any required field is null or empty; nothing is sent.
                await Application.Current.MainPage.DisplayAlert("Error", "Fill all fields", "OK");
            }
            IsBusy = false;
        }

        private async Task<bool> UpdatePhoneNumber()
        {
            // Sends a Customer holding only the two phone numbers, then updates both phone caches
            // whatever the reply was.
            var result = await App.ServiceManager.PutEditPhoneNumber(new Customer { HomePhone = CustomerInfo.HomePhone, CellPhone = CustomerInfo.CellPhone });
            Utils.StaticCellPhone = CustomerInfo.CellPhone;
            Utils.StaticHomePhone = CustomerInfo.HomePhone;
            return result;
        }

        private async Task<bool> UpdateDrivingLicenceNumber()
        {
            // Sends only the licence number, then updates its cache whatever the reply was.
            var result = await App.ServiceManager.PutEditDrivingLicenceNumber(new CustomerDlNumberDTO { DlNumber = CustomerInfo.DLNumber });
            Utils.StaticDLNumber = CustomerInfo.DLNumber;
            return result;
        }

        public async Task ExecuteEditPhoneCommand(Customer customer)
        {
            // The service reply is not read; the success alert shows after any call that does not
            // throw.
            await App.ServiceManager.PutEditPhoneNumber(customer);
            await Application.Current.MainPage.DisplayAlert("Success", "Profile updated succefully", "OK");
        }

        public async Task ExecuteEditEmploymentCommand(Employment employment)
        {
            await App.ServiceManager.PutEditEmployment(employment);
            await Application.Current.MainPage.DisplayAlert("Success!", "Profile updated succefully", "OK");
        }
        //Save Card
        public async Task<bool> ExecuteSaveCardChangesCommand(CreditCard creditCard, Page page = null)
        {
            // The service's reply string is shown as-is, and only the exact text "Successful"
            // returns true.
            var result = await App.ServiceManager.AddOrEditCard(creditCard);
            await Application.Current.MainPage.DisplayAlert("Card", result, "OK");
            return result == "Successful";
        }
        //Edit Card
        public async Task<bool> ExecuteEditCardCommand(CreditCard cardModel)
        {
            var result = await App.ServiceManager.AddOrEditCard(cardModel);

            // This uses the same service call as saving a card, but here success is the reply
            // "OK", not "Successful".
            if (result == "OK")
            {
                await Application.Current.MainPage.DisplayAlert("Message", "Success, Card Expiration Edited", "OK");
                return true;
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Message", "Failed!, Card expiration could not be edited", "OK");
                return false;
            }
        }
        //Change Password
        public async Task ExecuteChangePasswordCommand()
        {
            // The new and confirm values are compared untrimmed, and the new one is trimmed only
            // when sent: "abc " and "abc " pass and "abc" is sent. CurrentPassword is not part of
            // the request.
            if (!string.IsNullOrEmpty(NewPassword) && NewPassword == ConfirmPassword)
            {
                ChangePasswordModel changePasswordModel = new ChangePasswordModel() { NewPassword = NewPassword.Trim() };
                var resultChangePassword = await App.ServiceManager.PostChangePassword(changePasswordModel);

                // The back end replies 204, read as "No Content" (as on the expired-password page).
                if (resultChangePassword == "No Content")
                {
                    await Application.Current.MainPage.DisplayAlert("Message", "Password Changed Successfully", "OK");
                    // Both fields are cleared only on success; a failed request leaves them in
                    // place for another try.
                    NewPassword = "";
                    ConfirmPassword = "";
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Failed", "Password Couldn't be changed, try again", "OK");

                }
            }
            else
            {
                // This alert also shows when NewPassword is empty, even if ConfirmPassword is
                // empty too.
                await Application.Current.MainPage.DisplayAlert("Failed", "Confirm Password doesn't match, try again", "OK");
                ConfirmPassword = "";
            }
        }
        #endregion
    }
}
