/*
 * Shows the loan products returned by underwriting and records the product and amount the user
 * picks. LegalViewModel sends "LoanProducts" with a dictionary of ProductEligibility. With exactly
 * one product it is preselected and the amount list shown; otherwise a prompt is shown and the
 * user chooses through LoanTypeSelectCommand. Product holds the current choice, which is shared by
 * the select and save commands. Save parses the selected currency text, posts ConfigID and amount,
 * copies both into Utils.UserModel on "Success" and moves on to Funding.
 */
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using GARVIRIO.Models;
using GARVIRIO.Helpers;
using GARVIRIO.Enums;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;

namespace GARVIRIO.ViewModels
{
    public class PreapprovedViewModel : BaseViewModel
    {
        private ObservableCollection<ProductEligibility> _productList;
        private List<string> _loanAmountList;
        private string _selectedLoanAmount;
        private bool _expandLoanInfo;

        private bool _isAmountListVisible = false;
        private bool _isTextVisible = false;

        public PreapprovedViewModel()
        {
            _loanAmountList = new List<string>();
            _productList = new ObservableCollection<ProductEligibility>();

            MessagingCenter.Subscribe<LegalViewModel, Dictionary<string, ProductEligibility>>(this, "LoanProducts", (obj, prods) =>
            {
                GetLoanProductsDetails(prods);
            });
        }

        #region Properties

        /// <summary>
        /// Plain auto-property that raises no change notification. It is null until a product is
        /// picked or a single product is preselected, and save requires it.
        /// </summary>
        public ProductEligibility Product { get; set; }

        public ObservableCollection<ProductEligibility> ProductList
        {
            get => _productList;
            set => SetProperty(ref _productList, value);
        }

        public List<string> LoanAmountList
        {
            get => _loanAmountList;
            set => SetProperty(ref _loanAmountList, value);
        }

        public string SelectedLoanAmount
        {
            get => _selectedLoanAmount;
            set => SetProperty(ref _selectedLoanAmount, value);
        }

        public bool ExpandLoanInfo
        {
            get => _expandLoanInfo;
            set => SetProperty(ref _expandLoanInfo, value);
        }

        public bool IsAmountListVisible
        {
            get => _isAmountListVisible;
            set => SetProperty(ref _isAmountListVisible, value);
        }

        public bool IsTextVisible
        {
            get => _isTextVisible;
            set => SetProperty(ref _isTextVisible, value);
        }

        #endregion

        #region Commands

        public ICommand LoanTypeSelectCommand => new Command<ProductEligibility>(ExecuteLoanTypeSelectCommand);

        public ICommand SaveCommand => new Command(ExecuteSaveCommand);

        public ICommand BackCommand => new Command<string>(ExecuteBackCommand);

        #endregion

        private void GetLoanProductsDetails(Dictionary<string, ProductEligibility> products)
        {
            try
            {
                if (products != null)
                {
                    // Replaces the whole list with the dictionary's values, in the dictionary's
                    // enumeration order.
                    ProductList = new ObservableCollection<ProductEligibility>(products.Values);

                    // With one product, its MaxEligible fills the amount list and becomes the
                    // default text, formatted "C2" in the current culture. For example, 1500 shows
                    // as "$1,500.00" under en-US.
                    if (products.Count == 1)
                    {
                        IsAmountListVisible = true;

                        foreach (var item in products)
                        {
                            Product = item.Value;
                            LoanAmountList = Utils.GetLoanAmountList(item.Value.MaxEligible);
                            SelectedLoanAmount = item.Value.MaxEligible.ToString("C2");
                        }
                    }
                    else
                        IsTextVisible = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void ExecuteLoanTypeSelectCommand(ProductEligibility product)
        {
            Product = product;

            // Clears isSelected on every product, then marks the one passed in. First throws if
            // that product is not in ProductList.
            ProductList.ForEach(x => x.isSelected = false);
            ProductList.First(x => x == product).isSelected = true;

            // Rebuilds the amounts from the chosen product's maximum and resets any earlier amount
            // choice to that maximum.
            LoanAmountList = Utils.GetLoanAmountList(product.MaxEligible);
            SelectedLoanAmount = product.MaxEligible.ToString("C2");
        }

        private async void ExecuteSaveCommand()
        {
            // The busy guard comes first here, so each early return must clear IsBusy itself, as
            // the empty-amount branch does.
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                if (Product != null)
                {
                    if (string.IsNullOrEmpty(SelectedLoanAmount))
                    {
                        await Application.Current.MainPage.DisplayAlert("Invalid", "Select requested loan amount", "OK");
                        IsBusy = false;
                        return;
                    }

                    // Drops the first character, assuming a one-character leading currency symbol,
                    // e.g. "$1,500.00" becomes 1500.00. Other cultures' formats can throw here,
                    // which the catch reports.
                    var amtReq = Convert.ToDecimal(SelectedLoanAmount.Substring(1, SelectedLoanAmount.Length - 1));

                    // The same parsed amount is sent as both AmountRequested and Amount. Step is
                    // raised to at least 10.
                    var userModel = new UserModel
                    {
                        AppID = Utils.UserModel.AppID,
                        ConfigID = Product.ConfigID,
                        AmountRequested = amtReq,
                        Amount = amtReq,
                        Step = Utils.UserModel.Step <= 10 ? 10 : Utils.UserModel.Step,
                    };

                    var result = await App.ServiceManager.NewCustomerPostApply(Utils.UserModel.AppID, userModel);

                    // Only the exact "Success" updates the shared model and advances.
                    if (result == "Success")
                    {
                        Utils.UserModel.AmountRequested = amtReq;
                        Utils.UserModel.ConfigID = Product.ConfigID;

                        var signupStep = (int)SignupStepsEnums.Funding;
                        MessagingCenter.Send(this, "SignupSteps", signupStep);
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "Select your Loan and amount", "OK");
                }
            }
            catch(Exception e)
            {
                // Any exception, a parse failure included, ends here with a generic alert before
                // IsBusy is cleared.
                await Application.Current.MainPage.DisplayAlert("Error", "Unable to save your loan selection. Please try again.", "OK");
            }

            IsBusy = false;
        }

        private void ExecuteBackCommand(string step)
        {
            if (IsBusy) return;

            // Always returns to the Legal step, whatever string is passed, and does nothing while
            // a save is busy.
            var signupStep = (int)SignupStepsEnums.Legal;
            MessagingCenter.Send(this, "SignupSteps", signupStep);
        }
    }
}
