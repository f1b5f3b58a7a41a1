/*
 * Runs the payment popup for a loan installment, paying either with a saved card (PayCommand) or
 * with a card typed into the form (NewCardPayCommand), and can also store a typed card on the
 * account. Both payment paths call App.ServiceManager.MakeInstallmentPaymentAsync with LoanModel
 * and the text in Amount, so the page must set both before either command runs. A reply that
 * contains "message" is read as an error body; any other reply is read as a MakePaymentModel,
 * where return code "A" means approval. On approval the loans are marked stale, the popup closes,
 * and "GetLoadLoans" is broadcast so listeners reload. IsBusy keeps a second tap from starting
 * another request, and each command clears it on every path it starts.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class MakePaydayPaymentViewModel : BaseViewModel
    {
        private decimal _paymentAmount;

        public decimal PaymentAmount
        {
            get { return _paymentAmount; }
            set => SetProperty(ref _paymentAmount, value);
        }
        /// <summary>
        /// Amount holds the typed amount as text. The payment commands parse it with
        /// Convert.ToDecimal, which uses the current culture, so text that is not numeric throws
        /// before any request is sent and ends in the command's catch alert.
        /// </summary>
        private string _amount;

        public string Amount
        {
            get { return _amount; }
            set => SetProperty(ref _amount, value);
        }
        private string _newCardNumber;

        public string NewCardNumber
        {
            get { return _newCardNumber; }
            set => SetProperty(ref _newCardNumber, value);
        }

        private string _cardCVV;

        public string CardCVV
        {
            get { return _cardCVV; }
            set => SetProperty(ref _cardCVV, value);
        }

        private string _securityCode;

        public string SecurityCode
        {
            get { return _securityCode; }
            set => SetProperty(ref _securityCode, value);
        }

        private DateTime _expiration;

        public DateTime Expiration
        {
            get { return _expiration; }
            set => SetProperty(ref _expiration, value);
        }

        private BasicLoan _loanModel;

        public BasicLoan LoanModel
        {
            get { return _loanModel; }
            set => SetProperty(ref _loanModel, value);
        }

        private Customer _customer;

        public Customer Customer
        {
            get { return _customer; }
            set => SetProperty(ref _customer, value);
        }

        private CreditCard _creditCard;

        /// <summary>
        /// This is the saved card that ExecutePayCommand sends. SelectedCardNumber only decides
        /// whether that call is made at all.
        /// </summary>
        public CreditCard Creditcard
        {
            get { return _creditCard; }
            set => SetProperty(ref _creditCard, value);
        }
        public ICommand PayCommand { get; private set; }
        public ICommand NewCardPayCommand { get; private set; }

        /// <summary>
        /// The constructor wraps each command in an async lambda. Exceptions thrown inside the
        /// commands are handled by their own try blocks and do not reach the Command.
        /// </summary>
        public MakePaydayPaymentViewModel()
        {
            PayCommand = new Command(async () => await ExecutePayCommand());
            NewCardPayCommand = new Command(async () => await ExecuteNewCardPayCommand());
        }

        /// <summary>
        /// This text is sent as the new card's Exp by ExecuteNewCardPayCommand.
        /// ExecuteSaveCardCommand parses it as MM/yy.
        /// </summary>
        private string _newCardExpiration;

        public string NewCardExpiration
        {
            get { return _newCardExpiration; }
            set => SetProperty(ref _newCardExpiration, value);
        }

        private string _newCardSecurity;

        public string NewCardSecurity
        {
            get { return _newCardSecurity; }
            set => SetProperty(ref _newCardSecurity, value);
        }

        private string _selectedCardNumber;

        public string SelectedCardNumber
        {
            get { return _selectedCardNumber; }
            set => SetProperty(ref _selectedCardNumber, value);
        }

        private string _billingPortraitFirstName;

        public string BillingPortraitFirstName
        {
            get { return _billingPortraitFirstName; }
            set => SetProperty(ref _billingPortraitFirstName, value);
        }

        private string _billingPortraitLastName;

        public string BillingPortraitLastName
        {
            get { return _billingPortraitLastName; }
            set => SetProperty(ref _billingPortraitLastName, value);
        }

        private string _billingStreet;

        public string BillingStreet
        {
            get { return _billingStreet; }
            set => SetProperty(ref _billingStreet, value);
        }

        private string _billingCity;

        public string BillingCity
        {
            get { return _billingCity; }
            set => SetProperty(ref _billingCity, value);
        }

        private string _billingState;

        public string BillingState
        {
            get { return _billingState; }
            set => SetProperty(ref _billingState, value);
        }

        private string _billingZip;

        public string BillingZip
        {
            get { return _billingZip; }
            set => SetProperty(ref _billingZip, value);
        }

        /// <summary>
        /// This flag is set back to false whenever saving a card fails or card fields are empty, so
        /// the bound checkbox unticks.
        /// </summary>
        private bool _isSaveCardChecked;

        public bool IsSaveCardChecked
        {
            get { return _isSaveCardChecked; }
            set => SetProperty(ref _isSaveCardChecked, value);
        }


        /// <summary>
        /// Pays with the saved card in Creditcard. The popup stays open unless the payment is
        /// approved.
        /// </summary>
        public async Task ExecutePayCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // If no saved card is selected, no request is made and the method only clears
                // IsBusy.
                if (!string.IsNullOrEmpty(SelectedCardNumber))
                {
                    // The last argument is the balance of the first payable. An empty Payables
                    // list throws here and ends in the catch alert.
                    string result = await App.ServiceManager.MakeInstallmentPaymentAsync(LoanModel.LoanID, LoanModel.LoanType,
                                                                                                     Convert.ToDecimal(Amount), Creditcard, LoanModel.Payables[0].Balance);

                    // Any reply text that contains "message" is taken as an error body and shown
                    // as a decline, without reading it as a MakePaymentModel.
                    if (result.Contains("message"))
                    {
                        var resMsg = JsonConvert.DeserializeObject<JsonResponseMsg>(result);

                        await Application.Current.MainPage.DisplayAlert("Declined!", resMsg.message, "OK");
                        IsBusy = false;
                        return;
                    }
                    var payModel = JsonConvert.DeserializeObject<MakePaymentModel>(result);

                    if (payModel.returnCode == "A")
                    {
                        // The loaded flag is cleared and the popup popped before "GetLoadLoans" is
                        // sent, so the flag is already false when subscribers react, and the alert
                        // then shows over the page beneath.
                        Utils.IsLoansLoaded = false;
                        await PopupNavigation.Instance.PopAsync(true);
                        MessagingCenter.Send<object>(this, "GetLoadLoans");
                        await Application.Current.MainPage.DisplayAlert("Approved!", "Approval code, " + payModel.refNum, "OK");
                    } else
                    {
                        await Application.Current.MainPage.DisplayAlert("Declined!", payModel.returnMessage, "OK");
                    }

                }
                IsBusy = false;
                return;
            }
            catch (Exception ex)
            {
                var msg = ex;
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Invalid", "Something went wrong, try again", "OK");
            }
        }


        /// <summary>
        /// Builds a new CreditCard from the typed number, security code and expiration. The billing
        /// address and the names come from Utils.CustomerInfo, not from the Billing properties, and
        /// the card is sent straight to the same payment call.
        /// </summary>
        public async Task ExecuteNewCardPayCommand()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusy = true;

                var paymentAmt = Convert.ToDecimal(Amount);

                CreditCard card = new CreditCard();

                card.Address = new Address()
                {
                    street = Utils.CustomerInfo.Address.street,
                    city = Utils.CustomerInfo.Address.city,
                    state = Utils.CustomerInfo.Address.state,
                    zip = Utils.CustomerInfo.Address.zip
                };
                card.CardType = CardType.Unknown;
                card.CardID = 0;
                card.BTID = 0;
                // Every non-digit is stripped, so "4111 1111-1111 1111" is sent as
                // "4111111111111111". A null NewCardNumber makes Regex.Replace throw, which ends
                // in the catch alert.
                card.Number = System.Text.RegularExpressions.Regex.Replace(NewCardNumber, "[^0-9]", "");
                card.CVV = NewCardSecurity;
                card.AutoSave = true;
                card.IsNew = true;
                card.FirstName = Utils.CustomerInfo.FirstName;
                card.LastName = Utils.CustomerInfo.LastName;
                // Both the Exp text and the Expiration date are sent. Expiration is the bound date
                // property and is not derived from NewCardExpiration here.
                card.Exp = NewCardExpiration;
                card.Expiration = Expiration;
                card.IsDeleted = false;

                // Here the last argument is the typed amount as a double, where the saved-card
                // path passes the first payable's balance. Amount is parsed three times in this
                // method, so bad text fails at the first parse.
                double mAmount = Convert.ToDouble(Amount);
                string result = await App.ServiceManager.MakeInstallmentPaymentAsync(LoanModel.LoanID, LoanModel.LoanType,
                                                                                                     Convert.ToDecimal(Amount), card, mAmount);

                if (result.Contains("message"))
                {
                    var resMsg = JsonConvert.DeserializeObject<JsonResponseMsg>(result);

                    await Application.Current.MainPage.DisplayAlert("Declined!", resMsg.message, "OK");
                    IsBusy = false;
                    return;
                }
                var payModel = JsonConvert.DeserializeObject<MakePaymentModel>(result);
                if (payModel.returnCode == "A")
                {
                    Utils.IsLoansLoaded = false;
                    await PopupNavigation.Instance.PopAsync(true);
                    MessagingCenter.Send<object>(this, "GetLoadLoans");
                    await Application.Current.MainPage.DisplayAlert("Approved!", "Approval code, " + payModel.refNum, "OK");
                } else
                {
                    await Application.Current.MainPage.DisplayAlert("Declined!", payModel.returnMessage, "OK");
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                var msg = ex;
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Payment Failed", "Something went wrong, try again", "OK");
            }
        }

        /// <summary>
        /// Saves a typed card with the Billing name and address fields through AddOrEditCard,
        /// without making a payment. The save counts as a success only when the service replies
        /// exactly "Successful".
        /// </summary>
        public async Task ExecuteSaveCardCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if (!string.IsNullOrEmpty(NewCardNumber) && !string.IsNullOrEmpty(NewCardExpiration) && !string.IsNullOrEmpty(NewCardSecurity))
                {
                    // Expects NewCardExpiration as MM/yy. Example: "04/27" becomes "04/28/27"
                    // and then "04/28/2027", a date fixed on the 28th of the month.
                    // Input in any other shape makes DateTime.Parse throw, which lands in the
                    // catch.
                    StringBuilder dateBuilder = new StringBuilder(NewCardExpiration);
                    dateBuilder.Insert(2, "/28");
                    // Index 6 falls just before the two-digit year, because the first insert made
                    // the text three characters longer: "04/28/27" becomes "04/28/2027".
                    dateBuilder.Insert(6, "20");

                    // InvariantCulture reads the text as month/day/year whatever the device
                    // culture is.
                    var datetime = DateTime.Parse(dateBuilder.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                    // Unlike the payment path, the number is stored exactly as typed, without
                    // stripping non-digits.
                    CreditCard card = new CreditCard()
                    {
                        Number = NewCardNumber,
                        Expiration = datetime,
                        CVV = NewCardSecurity,
                        AutoSave = true,
                        FirstName = BillingPortraitFirstName,
                        IsNew = true,
                        LastName = BillingPortraitLastName,
                        Address = new Address()
                        {
                            street = BillingStreet,
                            city = BillingCity,
                            state = BillingState,
                            zip = BillingZip

                        }
                    };

                    var result = await App.ServiceManager.AddOrEditCard(card);

                    if (result == "Successful")
                    {
                        await Application.Current.MainPage.DisplayAlert("Card", "Card added successfully", "OK");

                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Card", "Saving your card failed. You can try saving again or continue with payment", "OK");

                        // The save option is unticked so the user can see that the card was not
                        // stored; the payment itself is not affected.
                        IsSaveCardChecked = false;
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Empty fields", "Please fill in all card details", "OK");
                    IsSaveCardChecked = false;
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                var msg = ex;
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Failed", "Something went wrong, try again", "OK");
            }
        }
    }

}
