/*
 * Opens the device's SMS, email and phone dialer tools for contacting customer service, using
 * fixed numbers and a fixed mail recipient set in the constructor. The user fills in Message,
 * Subject and Body through bindings. The commands then pass those values to Xamarin.Essentials to
 * open the platform composer. Each action reports failures in an alert: a fixed text when the
 * device lacks the feature, or the exception's message for any other error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class ContactPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Public field, not a property, so the view gets no change notification if it is
        /// reassigned. ExecuteCallCommand reads it when dialling.
        /// </summary>
        public string PhoneNumber;

        private string _smSNumber;

        private string _message;
        public ICommand SendSMSCommand { get; private set; }
        public ICommand SendMailCommand { get; private set; }
        

        /// <summary>
        /// Recipient has to be assigned before toAddress is filled, because the list copies its
        /// value at that moment.
        /// </summary>
        public ContactPageViewModel()
        {
            PhoneNumber = "15555550100";
            SmSNumber = "15555550101";
            Recipient = "customerservice@lender.example";
            // Mail goes to this single-entry recipient list, which is built once from Recipient.
            // Changing Recipient later does not update it.
            toAddress = new List<string>();
            toAddress.Add(Recipient);

            SendSMSCommand = new Command(async () => await ExecuteSendSMSCommand());
            SendMailCommand = new Command(async () => await ExecuteSendMailCommand());
        }

        public string SmSNumber
        {
            get
            {
                return _smSNumber;
            }
            set
            {
                SetProperty(ref _smSNumber, value);
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                SetProperty(ref _message, value);
            }
        }

        private string _subject;

        public string Subject
        {
            get
            {
                return _subject;
            }
            set
            {
                SetProperty(ref _subject, value);
            }
        }

        private string _body;

        public string Body
        {
            get
            {
                return _body;
            }
            set
            {
                SetProperty(ref _body, value);
            }
        }

        private string _recipient;
        private List<string> toAddress;

        public string Recipient
        {
            get
            {
                return _recipient;
            }
            set
            {
                SetProperty(ref _recipient, value);
            }
        }


        /// <summary>
        /// PhoneDialer.Open runs synchronously, so the awaits here only cover the alerts. The
        /// FeatureNotSupportedException catch must come before the general Exception catch, or the
        /// compiler rejects it.
        /// </summary>
        public async Task ExecuteCallCommand()
        {
            try
            {
                PhoneDialer.Open(PhoneNumber);
            }
            catch (FeatureNotSupportedException ex)
            {
                await Application.Current.MainPage.DisplayAlert("Sorry!", "Phone Dialer is not supported on this device.", "OK");
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Only opens the platform composer with Message prefilled for the single SmSNumber
        /// recipient; the user still sends the text from there. A null Message simply gives an
        /// empty body.
        /// </summary>
        public async Task ExecuteSendSMSCommand()
        {
            try
            {
                var message = new SmsMessage(Message, new[] { SmSNumber });
                await Sms.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException ex)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", "Sms is not supported on this device.", "OK");
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Subject and Body are taken from their bound values at the moment of the tap. The
        /// recipients come from toAddress, not from the current Recipient.
        /// </summary>
        public async Task ExecuteSendMailCommand()
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = Subject,
                    Body = Body,
                    To = toAddress,
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException ex)
            {
                await Application.Current.MainPage.DisplayAlert("Sorry!", "Email is not supported on this device", "OK");
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Failed", ex.Message, "OK");
            }
        }
    }
}
