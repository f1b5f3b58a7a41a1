/*
 * Takes a payment toward a loan from a popup, using either a card the page has already chosen or a
 * card typed in on the spot. Both pay commands run the same steps. They guard on IsBusy, strip the
 * dollar sign from Amount and call MakeCollectionsPayment with RIModel's loan ID, type and total
 * balance. The string reply is then read as either an error message or a payment result. On
 * approval the popup closes and subscribers are asked to reload loans. RIModel, Amount and the
 * card fields must be set before a command runs; otherwise the exception ends in the catch alert.
 */
namespace GARVIRIO.ViewModels.CustomerPages
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Newtonsoft.Json;
    using GARVIRIO.Models;
    using GARVIRIO.Helpers;

    public class RIPaymentViewModel : BaseViewModel
    {
        /// <summary>
        /// Prefilled card used only by EditCard; the add-and-pay path builds its own card instead.
        /// </summary>
        private CreditCard _newCardModel;
        /// <summary>
        /// Saved card that ExecutePayCommand charges; nothing in this class assigns it.
        /// </summary>
        private CreditCard _creditCard;
        private Customer _customer;
        private BasicLoan _riModel;
        private string _selectedCardNumber;
        private string _securityCode;
        private string _newCardNumber;
        private string _amount;
        private string _expiration;
        public ICommand PayCommand { get; private set; }
        public ICommand AddCardPayCommand { get; private set; }

        public RIPaymentViewModel()
        {
            _newCardModel = new CreditCard();
            PayCommand = new Command(async () => await ExecutePayCommand());
            AddCardPayCommand = new Command(async () => await ExecuteAddCardPayCommand());
           
            // Only name and address are prefilled here; the other card fields keep their defaults.
            _newCardModel.FirstName = Helpers.Utils.CustomerInfo.FirstName;
            _newCardModel.LastName = Helpers.Utils.CustomerInfo.LastName;
            _newCardModel.Address = Helpers.Utils.CustomerInfo.Address;
        }

        public string SelectedCardNumber { get => _selectedCardNumber; set => SetProperty(ref _selectedCardNumber, value); }

        public string SecurityCode { get => _securityCode; set => SetProperty(ref _securityCode, value); }

        public string NewCardNumber { get => _newCardNumber; set => SetProperty(ref _newCardNumber, value); }

        public string Amount { get => _amount; set => SetProperty(ref _amount, value); }

        public string Expiration { get => _expiration; set => SetProperty(ref _expiration, value); }

        public CreditCard NewCardModel { get => _newCardModel; set => SetProperty(ref _newCardModel, value); }

        public Customer Customer { get => _customer; set => SetProperty(ref _customer, value); }

        public CreditCard CreditCard { get => _creditCard; set => SetProperty(ref _creditCard, value); }

        public BasicLoan RIModel { get => _riModel; set => SetProperty(ref _riModel, value); }

        /// <summary>
        /// Sends NewCardModel to the service as it stands; exceptions from the call reach the
        /// caller.
        /// </summary>
        public async Task EditCard()
        {
            await App.ServiceManager.AddOrEditCard(NewCardModel);
        }
        public async Task ExecutePayCommand()
        {
            try
            {
                // A second tap is dropped while a payment is in flight; every later exit path
                // clears the flag again.
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;

                // Example: "$125.50" becomes "125.50" and parses as 125.50 under the device
                // culture. A null or non-numeric Amount throws into the catch block. This local
                // _amount hides the string field of the same name.
                decimal _amount = Convert.ToDecimal(Amount.Replace("$", ""));

                // The reply is raw text, checked below before it is parsed.
                var res = await App.ServiceManager.MakeCollectionsPayment(RIModel.LoanID, RIModel.LoanType, _amount, CreditCard, RIModel.TotalBalance);

                // Any reply containing the lowercase word "message" is treated as an error body.
                // Contains is ordinal and case-sensitive, so a "returnMessage" key alone does not
                // match.
                if (res.Contains("message"))
                {
                    JsonResponseMsg rxmessage = JsonConvert.DeserializeObject<JsonResponseMsg>(res);
                   
                    await App.Current.MainPage.DisplayAlert("Declined!", rxmessage.message, "OK");
                    IsBusy = false;
                    return;
                }
                MakePaymentModel payModel = JsonConvert.DeserializeObject<MakePaymentModel>(res);

                // Only return code "A" counts as approved; any other code shows the service's
                // returnMessage.
                if (payModel.returnCode == "A")
                {
                    // Marks cached loans as not loaded, closes the top popup, then asks
                    // "GetLoadLoans" subscribers to reload before the approval code is shown.
                    Utils.IsLoansLoaded = false;
                    await PopupNavigation.Instance.PopAsync(true);
                    MessagingCenter.Send<Object>(this, "GetLoadLoans");
                    await App.Current.MainPage.DisplayAlert("Approved!", "Approval code, " + payModel.refNum, "OK");
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("Declined!", payModel.returnMessage, "OK");
                }

                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;
                await App.Current.MainPage.DisplayAlert("Payment Failed", "Something went wrong, try again", "OK");
            }
        }

        /// <summary>
        /// Builds a card from the entered number, CVV and expiration plus the customer's address,
        /// and pays with it.
        /// </summary>
        public async Task ExecuteAddCardPayCommand()
        {
            try
            {
                if (IsBusy)
                {
                    return;
                }
                IsBusy = true;
                // A fresh card on each attempt, so a retry never carries values from an earlier
                // one.
                var newCardModel = new CreditCard();

                // Copies the address fields into a new Address rather than reusing the cached
                // customer's object.
                newCardModel.Address = new Address()
                {
                    street = Helpers.Utils.CustomerInfo.Address.street,
                    city = Helpers.Utils.CustomerInfo.Address.city,
                    state = Helpers.Utils.CustomerInfo.Address.state,
                    zip = Helpers.Utils.CustomerInfo.Address.zip
                };
                // The card carries zero IDs and is flagged new and auto-save;
                // MakeCollectionsPayment decides what these flags do.
                newCardModel.CardType = CardType.Unknown;
                newCardModel.BTID = 0;
                newCardModel.CardID = 0;
                newCardModel.Number = NewCardNumber;
                newCardModel.CVV = SecurityCode;
                newCardModel.AutoSave = true;
                newCardModel.IsNew = true;
                newCardModel.FirstName = Helpers.Utils.CustomerInfo.FirstName;
                newCardModel.LastName = Helpers.Utils.CustomerInfo.LastName;
                // Exp keeps the expiration text as typed, while Expiration below holds the parsed
                // date.
                newCardModel.Exp = Expiration;
                // Expiration is read month first whatever the device's culture, and an
                // unparseable expiration throws into the catch block.
                newCardModel.Expiration = Convert.ToDateTime(Expiration, System.Globalization.CultureInfo.InvariantCulture);
                newCardModel.IsDeleted = true;

                // Same parsing as in ExecutePayCommand: "$40" becomes 40.
                decimal _amount = Convert.ToDecimal(Amount.Replace("$", ""));

               
                // From here on the flow matches ExecutePayCommand, only with the newly built card.
                var res = await App.ServiceManager.MakeCollectionsPayment(RIModel.LoanID, RIModel.LoanType, _amount, newCardModel, RIModel.TotalBalance);
                
                if (res.Contains("message"))
                {
                    JsonResponseMsg rxmessage = JsonConvert.DeserializeObject<JsonResponseMsg>(res);
                    await App.Current.MainPage.DisplayAlert("Declined!", rxmessage.message, "OK");
                    IsBusy = false;
                    return;
                }
                MakePaymentModel payModel = JsonConvert.DeserializeObject<MakePaymentModel>(res);

                if (payModel.returnCode == "A")
                {
                    Utils.IsLoansLoaded = false;
                    await PopupNavigation.Instance.PopAsync(true);
                    MessagingCenter.Send<Object>(this, "GetLoadLoans");
                    await App.Current.MainPage.DisplayAlert("Approved!", "Approval code, " + payModel.refNum, "OK");
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("Declined!", payModel.returnMessage, "OK");
                }
                IsBusy = false;
            }
            catch (Exception e)
            {
                IsBusy = false;
                await App.Current.MainPage.DisplayAlert("Payment Failed", "Something went wrong, try again", "OK");
            }
        }
    }
}
