/*
 * Handles paying an installment on a loan with either an existing card or a newly typed one, and
 * also saves a typed card without paying. Both pay paths call MakeInstallmentPaymentAsync with
 * LoanID, LoanModel's type, Amount as a decimal and PaymentAmount, then read the raw reply. Text
 * containing "message" is shown as a decline; any other reply is read as a MakePaymentModel, and
 * returnCode "A" counts as approved. On approval the popup is closed and GetLoadLoans is
 * broadcast. LoanID, LoanModel, Amount and, for the saved-card path, Creditcard must be set before
 * paying.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class MakeInstallmentPaymentViewModel : BaseViewModel
    {
        /// <summary>
        /// Converted with Convert.ToDecimal in the current culture. An empty or non-numeric value
        /// throws, and the catch shows the generic alert.
        /// </summary>
        public string Amount { get; set; }
        public double PaymentAmount { get; set; }
        public string sc { get; set; }
        private string _newCardNumber;
        private string _newCardExpiration;
        private bool _isSaveCardChecked;
        private string _newCardSecurity, _selectedCardNumber;
        public BasicLoan LoanModel { get; set; }
        /// <summary>
        /// The card actually charged by ExecutePayCommand; SelectedCardNumber only decides whether
        /// the payment is attempted.
        /// </summary>
        public CreditCard Creditcard { get; set; }
        public Customer Customer { get; set; }
        public string SecurityCode { get; set; }
        public DateTime Expiration { get; set; }
        public int LoanID { get; set; }
        public ICommand PayCommand { get; private set; }
        public ICommand NewCardPayCommand { get; private set; }

        public MakeInstallmentPaymentViewModel()
        {
            PayCommand = new Command(async () => await ExecutePayCommand());
            NewCardPayCommand = new Command(async () => await ExecuteNewCardPayCommand());
        }


        public string NewCardExpiration
        {
            get => _newCardExpiration;
            set => SetProperty(ref _newCardExpiration, value);
        }

        public string NewCardSecurity
        {
            get => _newCardSecurity;
            set => SetProperty(ref _newCardSecurity, value);
        }

        public string SelectedCardNumber
        {
            get => _selectedCardNumber;
            set => SetProperty(ref _selectedCardNumber, value);
        }

        /// <summary>
        /// Becomes AutoSave on a card paid through the new-card path. ExecuteSaveCardCommand clears
        /// it when saving fails or fields are empty.
        /// </summary>
        public bool IsSaveCardChecked
        {
            get => _isSaveCardChecked;
            set => SetProperty(ref _isSaveCardChecked, value);
        }

        public string NewCardNumber
        {
            get => _newCardNumber;
            set => SetProperty(ref _newCardNumber, value);
        }

        /// <summary>
        /// The busy guard sits outside the try, so a second tap returns before any work starts.
        /// With no SelectedCardNumber the method simply clears IsBusy, with no alert.
        /// </summary>
        public async Task ExecutePayCommand()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                if (!string.IsNullOrEmpty(SelectedCardNumber))
                {
                    var result = await App.ServiceManager.MakeInstallmentPaymentAsync(LoanID, LoanModel.LoanType, Convert.ToDecimal(Amount), Creditcard, PaymentAmount);
                    // The reply is checked as raw text first, so any reply containing "message"
                    // anywhere is treated as a decline notice.
                    if (result.Contains("message"))
                    {
                        var jsonResult = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonResponseMsg>(result);
                        await Application.Current.MainPage.DisplayAlert("Declined!", jsonResult.message, "OK");
                        IsBusy = false;
                        return;
                    }
                    var payModel = Newtonsoft.Json.JsonConvert.DeserializeObject<MakePaymentModel>(result);
                    // Any code other than "A" shows the reply's returnMessage and leaves the popup
                    // open.
                    if (payModel.returnCode == "A")
                    {
                        Utils.IsLoansLoaded = false;
                        await PopupNavigation.Instance.PopAsync(true);
                        MessagingCenter.Send<object>(this, "GetLoadLoans");
                        await Application.Current.MainPage.DisplayAlert("Approved!", "Approval code, " + payModel.refNum, "OK");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Declined!", payModel.returnMessage, "OK");
                    }
                }
                IsBusy = false;
            }
            catch (Exception x)
            {
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Invalid", "Something went wrong, try again", "OK");
            }
        }

        public async Task ExecuteNewCardPayCommand()
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;

                // Expects "MM/YY" with a slash. For example, "05/27" becomes "05/28/27" and then
                // "05/28/2027", with the day fixed at 28. This runs before the field checks, so a
                // missing or malformed expiration throws into the generic alert.
                var myExpiration = DateTime.ParseExact(NewCardExpiration.Insert(3, "28/").Insert(6, "20"), "MM/dd/yyyy", CultureInfo.InvariantCulture);

                if (!string.IsNullOrEmpty(NewCardNumber) && !string.IsNullOrEmpty(NewCardSecurity))
                {
                    // The new card takes the name and address of the customer in
                    // Utils.CustomerInfo, not any typed billing details.
                    var customer = Utils.CustomerInfo;
                    
                    var newCard = new CreditCard()
                    {
                        Address = new Address()
                        {
                            street = customer.Address.street,
                            city = customer.Address.city,
                            state = customer.Address.state,
                            zip = customer.Address.zip
                        },
                        CardType = CardType.Unknown,
                        BTID = 0,
                        CardID = 0,
                        Number = NewCardNumber,
                        CVV = NewCardSecurity,
                        AutoSave = IsSaveCardChecked,
                        IsNew = true,
                        FirstName = customer.FirstName,
                        LastName = customer.LastName,
                        Exp = NewCardExpiration,
                        Expiration = myExpiration,
                        IsDeleted = true
                    };
                    // Same reply handling as ExecutePayCommand, but it charges the card built
                    // above instead of Creditcard.
                    var result = await App.ServiceManager.MakeInstallmentPaymentAsync(LoanID, LoanModel.LoanType, Convert.ToDecimal(Amount), newCard, PaymentAmount);
                    if (result.Contains("message"))
                    {
                        var jsonResult = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonResponseMsg>(result);
                        await Application.Current.MainPage.DisplayAlert("Declined!", jsonResult.message, "OK");
                        IsBusy = false;
                        return;
                    }
                    var payModel = Newtonsoft.Json.JsonConvert.DeserializeObject<MakePaymentModel>(result);
                    if (payModel.returnCode == "A")
                    {
                        Utils.IsLoansLoaded = false;
                        await PopupNavigation.Instance.PopAsync(true);
                        MessagingCenter.Send<object>(this, "GetLoadLoans");
                        await Application.Current.MainPage.DisplayAlert("Approved!", "Approval code, " + payModel.refNum, "OK");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Declined!", payModel.returnMessage, "OK");
                    }
                }
                else
                {
                    // Shown when the number or the security code is empty.
                    await Application.Current.MainPage.DisplayAlert("Invalid", "Invalid card details, enter all required fields with valid values", "OK");
                }
                IsBusy = false;
            }
            catch (Exception x)
            { 
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Invalid", "Something went wrong, try again", "OK");
            }
        }

        /// <summary>
        /// Expects the expiry typed without a slash, e.g. "0527": inserting "/28" gives "05/2827",
        /// then inserting "20" gives "05/28/2027". The result is read month first whatever the culture.
        /// On failure or empty fields the save checkbox is cleared, but an exception leaves it as
        /// it was.
        /// </summary>
        public async Task ExecuteSaveCardCommand()
        {
            try
            {
                // All three fields are required. An empty one shows an alert and clears the save
                // checkbox.
                if (!string.IsNullOrEmpty(NewCardNumber) && !string.IsNullOrEmpty(NewCardExpiration) && !string.IsNullOrEmpty(NewCardSecurity))
                {
                    StringBuilder sb = new StringBuilder(NewCardExpiration);
                    sb.Insert(2, "/28");
                    sb.Insert(6, "20");
                    var myExpiration = DateTime.Parse(sb.ToString(), CultureInfo.InvariantCulture);
                    var customer = Utils.CustomerInfo;
                    var newCard = new CreditCard()
                    {
                        Number = NewCardNumber,
                        Exp = myExpiration.ToString("MM/yy"),
                        Expiration = myExpiration,
                        CVV = NewCardSecurity,
                        AutoSave = true,
                        FirstName = customer.FirstName,
                        IsNew = true,
                        LastName = customer.LastName,
                        Address = new Address()
                        {
                            street = customer.Address.street,
                            city = customer.Address.city,
                            state = customer.Address.state,
                            zip = customer.Address.zip
                        }
                    };
                    // Success requires the exact reply "Successful". On success the checkbox is
                    // left as it was.
                    if (await App.ServiceManager.AddOrEditCard(newCard) == "Successful")
                    {
                        await Application.Current.MainPage.DisplayAlert("Card", "Card added successfully", "OK");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Card", "Saving your card failed. You can try saving again or continue with payment", "OK");
                        IsSaveCardChecked = false;
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Empty fields", "Please fill in all card details", "OK");
                    IsSaveCardChecked = false;
                }
            }
            catch (Exception x) { }
        }
    }
}
