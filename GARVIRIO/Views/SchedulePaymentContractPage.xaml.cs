/*
 * Shows a loan contract for a customer to read, tick section by section and sign by typing their
 * name, then submits it as a rollover. The constructor stores the loan and the requested amount.
 * Each appearance resets the tick tally and loads the contract through the view model. Tick events
 * keep SignedDocs current, and both the sign button and the nudge's non-"YES" answer run
 * ExecuteSignCommand. That method checks the names, the ticks and an optional nudge, builds a
 * RolloverModel from the first payable and posts it only for Payday loans, with viewModel.IsBusy
 * blocking repeat submissions.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using Plugin.InputKit.Shared.Controls;
using Syncfusion.XForms.TextInputLayout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePaymentContractPage : ContentPage
    {
        /// <summary>
        /// Customer snapshot taken in the constructor; typed names are checked against it and it
        /// supplies the submitted signature.
        /// </summary>
        Customer cust;
        DocumentModel _customer;
        string fname;
        string lname;
        BasicLoan _loan;
        /// <summary>
        /// Holds one "True" string per ticked section; only its count matters.
        /// </summary>
        List<string> selectedList;
        public string AccessToken { get; set; }
        public DocumentModel Customer
        {
            get
            {
                return _customer;
            }
            set
            {
                _customer = value;
                OnPropertyChanged("Customer");
            }
        }
        public bool SignedDocs { get; private set; }
        public ContractsModel I{ get; private set; }

        string Cont;
        public SchedulePaymentContractPage(double amount, BasicLoan loan)
        {
            InitializeComponent();

            // The helper texts show the expected names, which the sign step compares against.
            cust = Utils.CustomerInfo;
            _loan = loan;
            inputLName.HelperText = "Last Name : " + cust.LastName;
            viewModel.Amount = amount;
            var helperLabelStyle = new LabelStyle() { FontSize = 17 };
            inputFName.HelperLabelStyle = helperLabelStyle;
            inputLName.HelperLabelStyle = helperLabelStyle;
            inputFName.HelperText = "First Name : " + cust.FirstName;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The tally restarts each time the page appears, including on return from the contract
            // web view.
            selectedList = new List<string>();
            DocumentView();
        }
        /// <summary>
        /// async void, so callers do not wait for it; IsBusy stays true while loading, and sign
        /// attempts in that time return at once.
        /// </summary>
        public async void DocumentView()
        {
            viewModel.IsBusy = true;
            await viewModel.LoadNewLoanContractAsync();
            // IsCardExists enables the authorization nudge in ExecuteSignCommand.
            if (Utils.CustomerInfo.CreditCards !=null &&   Utils.CustomerInfo.CreditCards.Count > 0)
            {
                viewModel.IsCardExists = true;
            }
            viewModel.IsBusy = false;
        }
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var lbel = sender as Label;
            var gestureRecognizer = lbel.GestureRecognizers[0] as TapGestureRecognizer;
            // The tapped label's first gesture recognizer carries the Section whose contract HTML
            // is opened in the web view.
            string contractHtml = (gestureRecognizer.CommandParameter as Section).contract;
            Cont = contractHtml;
            await Navigation.PushAsync(new Views.ContractPageWebView(contractHtml));
        }

        private void FirstNameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            fname = FirstNameEntry.Text;
        }

        private void LastNameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            lname = LastNameEntry.Text;
        }

        /// <summary>
        /// Any exception here, such as a sender that is not an InputKit RadioButton, is swallowed.
        /// </summary>
        private void RadioButton_Checked(object sender, EventArgs e)
        {
            try
            {
                var radioButton = sender as Plugin.InputKit.Shared.Controls.RadioButton;
                if (radioButton.IsChecked)
                {
                    selectedList.Add(radioButton.IsChecked.ToString());
                    // SignedDocs counts ticked sections: an entry is added on check and removed
                    // on uncheck, so the count reaches the section total only when all are ticked.
                    SignedDocs = (selectedList.Count == viewModel.Contract.Sections.Count);
                }
                else
                {
                    // Every entry is the same "True" string, so this drops one tick whichever
                    // section was unticked.
                    selectedList.Remove(bool.TrueString);
                    SignedDocs = false;
                }

                var section = radioButton.CommandParameter as Section;
                if (section != null && section.options != null && section.options.Count > 0)
                {
                    // Copies the section's isChecked onto each of its options, so they follow the
                    // section.
                    section.options.ToList().ForEach(x => x.isChecked = section.isChecked);
                }
            }
            catch (Exception ex)
            {

            }
        }

        async void btnNudge_Clicked(object sender, EventArgs e)
        {
            var nudgeButton = sender as Button;
            var answer = nudgeButton.CommandParameter as String;
            // "YES" just closes the nudge; any other answer signs with the nudge check skipped.
            if (answer == "YES")
            {
                viewModel.IsNudgeOpened = false;
            }
            else
            {
                viewModel.IsExecutedFromNodge = true;
                await ExecuteSignCommand();
            }
        }
        async void Button_Clicked(object sender, EventArgs e)
        {
            await ExecuteSignCommand();
        }
        async Task ExecuteSignCommand()
        {

            try
            {
                // Guards against re-entry while a load or submission is running.
                if (viewModel.IsBusy)
                    return;

                viewModel.IsBusy = true;
                if ((string.IsNullOrEmpty(lname) || string.IsNullOrEmpty(fname)))
                {
                    viewModel.IsBusy = false;
                    await DisplayAlert("Sign", "Please make sure your name is signed", "OK");
                    return;
                }

                if (!(string.IsNullOrEmpty(lname) || string.IsNullOrEmpty(fname)))
                {
                    // Only trailing whitespace is trimmed and case is ignored under the current
                    // culture, so "john " matches "John" but " John" does not.
                    if (!fname.TrimEnd().Equals(cust.FirstName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase) ||
                 !lname.TrimEnd().Equals(cust.LastName.TrimEnd(), StringComparison.CurrentCultureIgnoreCase))
                    {
                        viewModel.IsBusy = false;
                        await DisplayAlert("Mismatch", "Please make sure you sign the correct names.", "OK");
                        return;
                    }
                }
                if (!(SignedDocs))
                {
                    viewModel.IsBusy = false;
                    await DisplayAlert("Check Button", "Please check all radio buttons", "OK");
                    return;
                }
                // The first section with options is treated as the authorization section.
                var authorizationSection = viewModel.ContractsCollection.FirstOrDefault(x => x.options.Count > 0);
                if (authorizationSection != null && !viewModel.IsExecutedFromNodge && viewModel.IsCardExists)
                {
                    // The nudge opens when an option is unticked and the second option is
                    // unticked, unless signing already came from the nudge or no card exists.
                    if (authorizationSection.options.FirstOrDefault(x => !x.isChecked) != null && !authorizationSection.options[1].isChecked)
                    {
                        viewModel.IsNudgeOpened = true;
                        viewModel.IsBusy = false;
                        return;
                    }
                }
                viewModel.IsNudgeOpened = false;
                RolloverModel rollover = null;
                var SectionList = viewModel.Contract.Sections;
                // Every section is marked checked before sending, whatever its bound state.
                for (int i = 0; i < viewModel.Contract.Sections.Count; i++)
                {
                    SectionList[i].isChecked = true;
                }

                // Example: Balance 500, ProjectedInterest 50, Interest 20, CabFee 75 gives
                // feeAmount 125 and amount 530. The rollover amount is then 405, and a
                // viewModel.Amount of 200 gives buydown "75".
                var feeAmount = _loan.Payables[0].CabFee + _loan.Payables[0].ProjectedInterest;
                var amount = (_loan.Payables[0].Balance + _loan.Payables[0].ProjectedInterest) - _loan.Payables[0].Interest;

                rollover = new RolloverModel
                {
                    originalLoanID = _loan.LoanID,
                    amount = Convert.ToInt32(amount - feeAmount),
                    buydown = (viewModel.Amount - feeAmount).ToString(),
                    signature = cust.FirstName + " " + cust.LastName,
                    militaryCheck = viewModel.MilitaryCheck,
                    contract = new Contract { sections = SectionList },
                    powerID = Utils.PowerId,
                    discount = null
                }; 
                // Other loan types post nothing; they only clear IsBusy with no message.
                if (_loan.LoanType.ToString() == "Payday")
                {
                    var val = await App.ServiceManager.PostSignedPaydayRolloverContract(rollover);
                    if (val == "OK")
                    {

                        // Clearing IsLoansLoaded and sending "GetLoadLoans" makes the loan list
                        // reload after this page is popped; the success alert is shown afterwards.
                        Utils.IsLoansLoaded = false;
                        await Navigation.PopAsync();
                        MessagingCenter.Send<object>(this, "GetLoadLoans");
                      await DisplayAlert("Success!", "Your loan documents have been signed and your payment is scheduled.", "OK");
                    }
                    else
                    {
                       // A reply other than "OK" is shown to the user as the failure text.
                       await DisplayAlert("Failed", val, "OK");
                    }
                }
                viewModel.IsBusy = false;
            }
            catch (Exception ex)
            {
                // Any failure in building or posting the rollover clears IsBusy, so the user can
                // try again.
                viewModel.IsBusy = false;
                await DisplayAlert("Failed", "There was a problem signing your documents", "OK");
            }
        }
    }
}
