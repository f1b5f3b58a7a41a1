/*
 * Fills in and saves a debit card for the signup wizard. When the wizard sends
 * "LoadDebitCardSteps", the fields are copied from the shared Utils.UserModel. Saving validates
 * the entries, turns the MM/YY expiry into the last day of that month, posts the card, raises the
 * application step to at least 6, reloads the model and moves the wizard to step 12.
 * AddConfirmIndex decides whether separate name and billing fields are shown and required.
 * Declining a card, once confirmed, also jumps to step 12.
 */
using GARVIRIO.Enums;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.Models.User;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels
{
    public class DebitCardViewModel : BaseViewModel
    {
        string _cardNumber;
        string _cardExpiry;
        string _cardCVV;
        int _addConfirmIndex;
        string _firstName;
        string _lastName;
        string _billingAddress;
        string _billingCity;
        string _billingState;
        string _billingZip;
        string _cardEntrySelChanged;
        bool _isDebitCardLayout;
        bool _isAddressLayout;
        public DebitCardViewModel()
        {
            // The message payload is ignored and only triggers the reload; the subscription
            // belongs to this instance.
            MessagingCenter.Subscribe<RegistrationWizardViewModel, string>(this, "LoadDebitCardSteps",
            (obj, load) =>
            {
                LoadAndBindLoadDebitCardStepsData();
            });
        }

        #region Bindings
        public string CardNumber
        {
            get { return _cardNumber; }
            set => SetProperty(ref _cardNumber, value);
        }
        public string CardExpiry
        {
            get { return _cardExpiry; }
            set => SetProperty(ref _cardExpiry, value);
        }
        public string CardCVV
        {
            get { return _cardCVV; }
            set => SetProperty(ref _cardCVV, value);
        }

        /// <summary>
        /// Setting the index also sets IsAddressLayout: 0 hides the billing layout and any other
        /// value shows it. Validation and the card's name fields treat only 1 as "use the entered
        /// details".
        /// </summary>
        public int AddConfirmIndex
        {
            get { return _addConfirmIndex; }
            set
            {
                SetProperty(ref _addConfirmIndex, value);
                IsAddressLayout = (AddConfirmIndex == 0) ? false : true;
            }
        }

        public string FirstName
        {
            get { return _firstName; }
            set => SetProperty(ref _firstName, value);
        }
        public string LastName
        {
            get { return _lastName; }
            set => SetProperty(ref _lastName, value);
        }
        public string BillingAddress
        {
            get { return _billingAddress; }
            set => SetProperty(ref _billingAddress, value);
        }
        public string BillingCity
        {
            get { return _billingCity; }
            set => SetProperty(ref _billingCity, value);
        }
        public string BillingState
        {
            get { return _billingState; }
            set => SetProperty(ref _billingState, value);
        }
        public string BillingZip
        {
            get { return _billingZip; }
            set => SetProperty(ref _billingZip, value);
        }
        public string CardEntrySelChanged
        {
            get { return _cardEntrySelChanged; }
            set => SetProperty(ref _cardEntrySelChanged, value);
        }

        public bool IsDebitCardLayout
        {
            get { return _isDebitCardLayout; }
            set => SetProperty(ref _isDebitCardLayout, value);
        }

        public bool IsAddressLayout
        {
            get { return _isAddressLayout; }
            set => SetProperty(ref _isAddressLayout, value);
        }
        #endregion

        #region Commands

        public ICommand SaveDebitCardCommand => new Command(ExecuteSaveDebitCardCommand);

        public ICommand CardEntrySelChangedCommand => new Command<string>(ExecuteCardEntrySelChangedCommand);

        public ICommand BackCommand => new Command<string>(ExecuteBackCommand);


        #endregion

        /// <summary>
        /// CardExpiry is not filled from the model, so the expiry has to be typed again each time.
        /// Any exception, such as one from a null shared model, is swallowed and leaves the rest of
        /// the fields unchanged.
        /// </summary>
        void LoadAndBindLoadDebitCardStepsData()
        {
            try
            {
                var model = Utils.UserModel;
                CardNumber = model.CardNumber;
                CardCVV = model.CVV;
                FirstName = model.FirstName;
                LastName = model.LastName;
                BillingAddress = model.Street;
                BillingCity = model.City;
                BillingState = model.State;
                BillingZip = model.Zip;
            }
            catch (Exception)
            {
            }
        }

        async void ExecuteCardEntrySelChangedCommand(string type)
        {
            CardEntrySelChanged = type;
            if (type == "No")
            {
                bool answer = await App.Current.MainPage.DisplayAlert("Are you sure?", "Adding a debit card may allow you to receive your funds instantly.", "Add card", "I'm sure");
                if (answer == false)
                {
                    MessagingCenter.Send(this, "SignupSteps", 12);
                }
                else
                {
                    CardEntrySelChanged = "Yes";
                }
            }
        }

        async void ExecuteSaveDebitCardCommand()
        {
            if (IsBusy == true)
                return;

            IsBusy = true;

            #region validate
            // Lengths are measured on the entry text: the card number needs at least 19 characters
            // including any separators, the expiry at least 5 (MM/YY), and the CVV at least 3. The
            // name and billing fields are required only when AddConfirmIndex is 1.
            if (string.IsNullOrEmpty(CardNumber) || (!string.IsNullOrEmpty(CardNumber) && CardNumber.Length < 19) ||
                string.IsNullOrEmpty(CardExpiry) || CardExpiry.Length < 5 ||
                string.IsNullOrEmpty(CardCVV) || CardCVV.Length < 3 ||
                (AddConfirmIndex == 1 &&
                    (string.IsNullOrEmpty(FirstName) ||
                    string.IsNullOrEmpty(LastName) ||
                    string.IsNullOrEmpty(BillingAddress) ||
                    string.IsNullOrEmpty(BillingCity) ||
                    string.IsNullOrEmpty(BillingState) ||
                    string.IsNullOrEmpty(BillingZip)
                    )
                )
               )
            {
                await Application.Current.MainPage.DisplayAlert("Invalid Data", "Invalid data, enter all required fields with valid values", "OK");
                IsBusy = false;
                return;
            }

            DateTime expDate = DateTime.Now;
            try
            {
                // Turns MM/YY into MM/dd/yyyy for the invariant culture. For example, "07/27"
                // becomes "07/2027" after "20" is inserted at index 3, then "07/28/2027" after
                // "/28" is inserted at index 2. Day 28 exists in every month, so only the month
                // and year matter, and text that cannot be parsed lands in the catch.
                string expiryText = CardExpiry;
                expiryText = expiryText.Insert(3, "20");
                expiryText = expiryText.Insert(2, "/28");
                expDate = Convert.ToDateTime(expiryText, CultureInfo.InvariantCulture);

                // The comparison uses the 28th of the given month, so a card expiring this month
                // is rejected once that day has passed; dates ten or more years ahead are also
                // rejected.
                if (expDate < DateTime.Now || expDate >= DateTime.Now.AddYears(10))
                {
                    await Application.Current.MainPage.DisplayAlert("Invalid Date", "Expity date is invalid", "OK");
                    IsBusy = false;
                    return;
                }
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Invalid Data", "Expity date is invalid", "OK");
                IsBusy = false;
                return;
            }

            // Moves to the last day of the expiry month: July 2027 has 31 days, so the card
            // expires on 31 July 2027 at midnight, because the parsed date carries no time.
            var days = DateTime.DaysInMonth(expDate.Year, expDate.Month);
            var finalExpDate = new DateTime(expDate.Year, expDate.Month, days, expDate.Hour, expDate.Minute, 0);

            // Only the digits are sent, so any separators counted in the length check above are
            // dropped here.
            var cardNumber = Regex.Replace(CardNumber, "[^0-9]", "");

            // Names come from the entry fields only when AddConfirmIndex is 1, and otherwise from
            // the shared model; the billing address is always taken from the fields, whatever the
            // index.
            CardDTO card = new CardDTO
            {
                FirstName = (AddConfirmIndex == 1) ? FirstName : Utils.UserModel.FirstName,
                LastName = (AddConfirmIndex == 1) ? LastName : Utils.UserModel.LastName,
                Number = cardNumber,
                CVV = CardCVV,
                Expiration = finalExpDate,
                Address = new Address
                {
                    street = BillingAddress,
                    city = BillingCity,
                    state = BillingState,
                    zip = BillingZip
                }
            };

            #endregion

            //SEND API CARD
            var cardResult = await App.ServiceManager.PostNewCard(Utils.UserModel.AppID, card);
            // A null reply here, or anything other than "Success" from the step update, leaves the
            // wizard where it is with no message and only clears IsBusy.
            if (cardResult != null)
            {
                // Sends only the app ID, the card number, the CVV returned by the server, and the
                // step. The step never goes down: a model at step 3 is raised to 6, and one at
                // step 9 stays at 9.
                UserModel user = new UserModel
                {
                    AppID = Utils.UserModel.AppID,
                    CardNumber = card.Number,
                    CVV = cardResult.CVV,
                    Step = (Utils.UserModel.Step <= 6) ? 6 : Utils.UserModel.Step
                };
                //UPDATE CUSTOMER COMPLETE WIZARDS IF NOT ALREADY COMPLETED
                var moveNext = await App.ServiceManager.NewCustomerPostApply(Utils.UserModel.AppID, user);
                if (moveNext == "Success")
                {
                    var model = await App.ServiceManager.ApplyGetAsync();
                    if (model != null)
                    {
                        Utils.UserModel = model;
                    }
                    MessagingCenter.Send(this, "SignupSteps", 12);
                }
            }

            IsBusy = false;
        }

        void ExecuteBackCommand(string step)
        {
            if (IsBusy == true)
                return;

            // The step argument is ignored; back always goes to the Verification step.
            MessagingCenter.Send(this, "SignupSteps", (int)SignupStepsEnums.Verification);
        }
    }
}
