/*
 * Backs two consecutive wizard pages: identity details (date of birth, gender, SSN, driver's
 * license number and state), then address and phone. The wizard messages "LoadPersonalInfoSteps"
 * and "LoadPersonalInfoContSteps" copy fields from the shared Utils.UserModel into the bound
 * properties. Each save command validates, normalizes and posts a partial UserModel. On "Success"
 * it replaces the shared model with the server copy and advances via "SignupSteps". StateSelected
 * serves both pages, holding the license state on the first and the home state on the second,
 * converted between full name and short code by Utils helpers.
 */
using Plugin.Settings.Abstractions;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using GARVIRIO.Models;
using GARVIRIO.Helpers;
using GARVIRIO.Enums;

namespace GARVIRIO.ViewModels
{
    public class PersonalInfoViewModel : BaseViewModel
    {
        private DateTime _dOBSelection;
        private int _genderSelection;
        private string _ssNumber;
        private string _confirmSSNumber;
        private string _dlNumber;
        private string _zipCode;
        private string _streetAddress;
        private string _city;
        /// <summary>
        /// Years and months are kept as bound text. Save joins them into one total of months, and
        /// load splits that total back out.
        /// </summary>
        private string _yearsAtAddress;
        private string _monthsAtAddress;
        private string _homePhone;
        private string _optionalPhone;
        /// <summary>
        /// Shared by both pages. Each load overwrites it, and each save reads it as the state for
        /// its own page.
        /// </summary>
        private string _stateSelected;


        public PersonalInfoViewModel()
        {
            MessagingCenter.Subscribe<RegistrationWizardViewModel, string>(this, "LoadPersonalInfoSteps", (obj, load) =>
            {
                LoadAndBindPersonalInfoData();
            });

            MessagingCenter.Subscribe<RegistrationWizardViewModel, string>(this, "LoadPersonalInfoContSteps", (obj, load) =>
            {
                LoadAndBindPersonalInfoContData();
            });
        }

        #region Properties

        public DateTime DOBSelection
        {
            get => _dOBSelection;
            set => SetProperty(ref _dOBSelection, value);
        }

        public int GenderSelection
        {
            get => _genderSelection;
            set => SetProperty(ref _genderSelection, value);
        }

        public string SSNumber
        {
            get => _ssNumber;
            set => SetProperty(ref _ssNumber, value);
        }

        public string ConfirmSSNumber
        {
            get => _confirmSSNumber;
            set => SetProperty(ref _confirmSSNumber, value);
        }

        public string DLNumber
        {
            get => _dlNumber;
            set => SetProperty(ref _dlNumber, value);
        }

        public string ZipCode
        {
            get => _zipCode;
            set => SetProperty(ref _zipCode, value);
        }

        public string StreetAddress
        {
            get => _streetAddress;
            set => SetProperty(ref _streetAddress, value);
        }

        public string City
        {
            get => _city;
            set => SetProperty(ref _city, value);
        }

        public string YearsAtAddress
        {
            get => _yearsAtAddress;
            set => SetProperty(ref _yearsAtAddress, value);
        }

        public string MonthsAtAddress
        {
            get => _monthsAtAddress;
            set => SetProperty(ref _monthsAtAddress, value);
        }

        public string HomePhone
        {
            get => _homePhone;
            set => SetProperty(ref _homePhone, value);
        }

        public string OptionalPhone
        {
            get => _optionalPhone;
            set => SetProperty(ref _optionalPhone, value);
        }

        public string StateSelected
        {
            get => _stateSelected;
            set => SetProperty(ref _stateSelected, value);
        }

        #endregion

        #region Commands

        public ICommand SavePersonalInfoCommand => new Command(ExecuteSavePersonalInfoCommand);

        public ICommand SavePersonalInfoContCommand => new Command(ExecuteSavePersonalInfoContCommand);

        public ICommand BackCommand => new Command<string>(ExecuteBackCommand);

        #endregion

        private void LoadAndBindPersonalInfoData()
        {
            try
            {
                var UserModel = Utils.UserModel;

                // DOB.Value throws when DOB has no value. The empty catch then skips the rest of
                // the assignments, and fields already set keep their values.
                DOBSelection = UserModel.DOB.Value;
                // Any value other than exactly "Male", null included, selects index 1.
                GenderSelection = UserModel.Gender == "Male" ? 0 : 1;
                DLNumber = UserModel.DLNumber;
                SSNumber = UserModel.SSN;
                // Both SSN boxes get the stored value, so the match check in save passes without
                // retyping.
                ConfirmSSNumber = UserModel.SSN;
                StateSelected = Utils.GetStateFullName(UserModel.DLState);
            }
            catch (Exception ex)
            {
            }
        }

        private void LoadAndBindPersonalInfoContData()
        {
            try
            {
                var UserModel = Utils.UserModel;

                ZipCode = UserModel.Zip;
                StreetAddress = UserModel.Street;
                City = UserModel.City;
                // Replaces the license state set by the first page's loader with the home state.
                StateSelected = Utils.GetStateFullName(UserModel.State); ;
                // The stored total is split into whole years and leftover months: 30 months gives
                // "2" and "6".
                YearsAtAddress = (Convert.ToInt32(UserModel.MonthsAtAddress) / 12).ToString();
                MonthsAtAddress = (Convert.ToInt32(UserModel.MonthsAtAddress) % 12).ToString();
                HomePhone = UserModel.HomePhone;
                OptionalPhone = UserModel.MarketingCellPhone;
            }
            catch (Exception ex)
            {

            }
        }

        private void ExecuteBackCommand(string step)
        {
            if (IsBusy) return;

            // Converted before the comparison, so a non-numeric step throws here. "8" returns to
            // step 8. Any other value goes to EmploymentBenefits when EmploymentType equals the
            // Benefits description, and to EmploymentIncome otherwise.
            var signupStep = Convert.ToInt32(step);

            if (step == "8")
                MessagingCenter.Send(this, "SignupSteps", signupStep);
            else
            {
                signupStep = Utils.UserModel.EmploymentType == EmploymentTypes.Benefits.GetDescription() ? (int)SignupStepsEnums.EmploymentBenefits : (int)SignupStepsEnums.EmploymentIncome;
                MessagingCenter.Send(this, "SignupSteps", signupStep);
            }
        }

        private async void ExecuteSavePersonalInfoCommand()
        {
            // The two SSN entries must match exactly as typed, before digits are stripped, so
            // "123-45-6789" and "123456789" are rejected as different. Validation runs before the
            // busy guard.
            if (string.IsNullOrEmpty(SSNumber) || string.IsNullOrEmpty(ConfirmSSNumber) || (SSNumber != ConfirmSSNumber) || string.IsNullOrEmpty(DLNumber) || string.IsNullOrEmpty(StateSelected))
            {
                await Application.Current.MainPage.DisplayAlert("Invalid", "enter all required fields with valid values", "OK");
                return;
            }

            if (IsBusy) return;
            IsBusy = true;

            // The license number loses only trailing whitespace, the SSN keeps only digits, and
            // the state becomes its short code. Step is raised to at least 3, so a stored 2 sends
            // 3 and a stored 7 sends 7.
            var userModel = new UserModel
            {
                AppID = Utils.UserModel.AppID,
                DOB = DOBSelection,
                Gender = GenderSelection == 0 ? "Male" : "Female",
                DLNumber = DLNumber.TrimEnd(),
                SSN = System.Text.RegularExpressions.Regex.Replace(SSNumber, "[^0-9]", ""),
                DLState = Utils.GetStateShortName(StateSelected),
                Step = Utils.UserModel.Step <= 3 ? 3 : Utils.UserModel.Step,
            };

            // Only the exact "Success" advances. Any other result resets IsBusy and stays on the
            // page without a message.
            var result = await App.ServiceManager.NewCustomerPostApply(Utils.UserModel.AppID, userModel);

            if (result == "Success")
            {
                // Swaps in the server's full model so later steps see server values. A null reply
                // keeps the local model.
                var apiResult = await App.ServiceManager.ApplyGetAsync();
                if (apiResult != null)
                {
                    Utils.UserModel = apiResult;
                }

                var signupStep = (int)SignupStepsEnums.PersonalInformationCont;
                MessagingCenter.Send(this, "SignupSteps", signupStep);
            }

            IsBusy = false;
        }

        private async void ExecuteSavePersonalInfoContCommand()
        {
            // The length test counts the raw text, formatting included: "(555) 555-5555" has 14
            // characters and passes, while a bare 10-digit entry fails.
            if (string.IsNullOrEmpty(ZipCode) || string.IsNullOrEmpty(StreetAddress) || string.IsNullOrEmpty(City) || string.IsNullOrEmpty(StateSelected) || string.IsNullOrEmpty(YearsAtAddress) || string.IsNullOrEmpty(MonthsAtAddress) || string.IsNullOrEmpty(HomePhone) || HomePhone.Length < 14)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", "Enter all required fields with valid values", "OK");
                return;
            }

            if (IsBusy) return;
            IsBusy = true;

            try
            {
            // Years and months combine into total months, so "2" and "6" send 30. Non-numeric text
            // throws FormatException, which the catch below turns into the same validation alert.
            // Both phones are reduced to digits, and an empty optional phone is sent as an empty
            // string. Step is raised to at least 4.
            var userModel = new UserModel
            {
                AppID = Utils.UserModel.AppID,
                Zip = ZipCode,
                Street = StreetAddress.Trim(),
                City = City.Trim(),
                State = Utils.GetStateShortName(StateSelected),
                MonthsAtAddress = (Convert.ToInt32(YearsAtAddress) * 12) + Convert.ToInt32(MonthsAtAddress),
                HomePhone = System.Text.RegularExpressions.Regex.Replace(HomePhone, "[^0-9]", ""),
                MarketingCellPhone = !string.IsNullOrEmpty(OptionalPhone) ? System.Text.RegularExpressions.Regex.Replace(OptionalPhone, "[^0-9]", "") : string.Empty,
                Step = Utils.UserModel.Step <= 4 ? 4 : Utils.UserModel.Step,
            };

            var result = await App.ServiceManager.NewCustomerPostApply(Utils.UserModel.AppID, userModel);

            if (result == "Success")
            {
                var apiResult = await App.ServiceManager.ApplyGetAsync();
                if (apiResult != null)
                {
                    Utils.UserModel = apiResult;
                }

                // A successful save moves on to Verification.
                var signupStep = (int)SignupStepsEnums.Verification;
                MessagingCenter.Send(this, "SignupSteps", signupStep);
            }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", "Enter all required fields with valid values", "OK");
            }
            finally
            {
                // Clears the busy flag on success, on a non-success result and after the error
                // alert.
                IsBusy = false;
            }
        }
    }
}
