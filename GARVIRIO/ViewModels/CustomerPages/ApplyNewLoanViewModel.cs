/*
 * Holds the amount, chosen loan type and military check for a new loan application, then opens the
 * contracts page with them. Initialize fetches the military check from App.ServiceManager, the
 * loan type command records the tapped eligibility's loan type, and SubmitCommand passes all three
 * values on.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.Models.LOC.Enums;
using GARVIRIO.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class ApplyNewLoanViewModel : BaseViewModel
    {
        #region Public Properties
        public decimal Amount { get; set; }
        public LoanType Loantype { get; set; }
        public MilitaryCheck Military { get; set; }
        private List<Eligibility> _eligList;
        public List<Eligibility> EligList
        {
            get
            {
                return _eligList;
            }
            set
            {
                SetProperty(ref _eligList, value);
            }
        }
        #endregion

        #region Commands
        public ICommand SubmitCommand { get; private set; }
        public ICommand SelectedLoanTypeCommand { get; private set; }
        #endregion

        #region Constructor
        public ApplyNewLoanViewModel()
        {
            _eligList = new List<Eligibility>();

            SubmitCommand = new Command(async () => await ExecuteSubmitCommand());
            SelectedLoanTypeCommand = new Command<Eligibility>(ExecuteSelectedLoanTypeCommand);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Military stays null until this has been awaited, and that null is what
        /// ExecuteSubmitCommand would pass on.
        /// </summary>
        public async System.Threading.Tasks.Task Initialize()
        {
            Military = await App.ServiceManager.GetMilitaryCheckAsync();
        }

        /// <summary>
        /// Clears every isSelected flag before setting the tapped one, so only one item shows as
        /// selected. First throws if the argument is not in EligList.
        /// </summary>
        public void ExecuteSelectedLoanTypeCommand(Eligibility eligibility)
        {
            EligList.ForEach(s => s.isSelected = false);
            EligList.First(x => x == eligibility).isSelected = true;


            Loantype = eligibility.loanProduct.LoanType;
        }


        /// <summary>
        /// Hands over the current values as they are; nothing is checked first, so an unset Amount
        /// goes through as zero.
        /// </summary>
        public async System.Threading.Tasks.Task ExecuteSubmitCommand()
        {
            await Application.Current.MainPage.Navigation.PushAsync(new CustomerNewLoanContractsPage(Amount, Military, Loantype));
        }
        #endregion
    }
}
