/*
 * Shows the due-date extension documents for the current customer's loan and collects a
 * per-section acknowledgement before signing. The constructor seeds the view model with the
 * customer, loan ID and new due date. Each appearance resets the tick tally and reloads through
 * Initialize. Radio-button toggles keep a count of checked sections, and SignedDocs becomes true
 * when that count equals the contract's section count. Tapping a section label opens its contract
 * in a web view, and the sign button runs SignCommand.
 */
using System;
using System.Collections.Generic;
using GARVIRIO.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using GARVIRIO.Models;
using Syncfusion.XForms.ComboBox;
using GARVIRIO.Views;

namespace GARVIRIO.Views
{
        [XamlCompilation(XamlCompilationOptions.Compile)]
        public partial class PaydayDueDateExtensionDoc : ContentPage
        {
            /// <summary>
            /// Holds one "True" entry per checked radio button; only its Count is read.
            /// </summary>
            List<string> selectedList; 
            public PaydayDueDateExtensionDoc(string newDueDate,int loanID)
            {
            InitializeComponent();
            viewModel.Cust = Utils.CustomerInfo;
            viewModel.LoanID = loanID;
            // newDueDate must be a date string that Convert.ToDateTime can parse.
            viewModel.Date = Convert.ToDateTime(newDueDate);
            var labelStyle = new Syncfusion.XForms.TextInputLayout.LabelStyle()
            {
                FontSize = 17
            };
            inputFName.HelperLabelStyle = labelStyle;
            inputLName.HelperLabelStyle = labelStyle;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            viewModel.IsBusy = true;
             // Recreated on every appearance, so the tally starts from zero each time the page is
             // shown.
             selectedList = new List<string>();
            await  viewModel.Initialize();
            viewModel.IsBusy = false;
        }
        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // Expects the sender to be a Label whose first gesture recognizer is a
            // TapGestureRecognizer carrying a Section.
            Section section = (((sender as Label).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as Section);
            viewModel.Cont = section.contract;
            await Navigation.PushAsync(new ContractPageWebView(viewModel.Cont));

        }

        void RadioButton_Checked(System.Object sender, System.EventArgs e)
        {

            try
            {
                  Plugin.InputKit.Shared.Controls.RadioButton radioButton = sender as Plugin.InputKit.Shared.Controls.RadioButton;
                 if (radioButton.IsChecked == true)
                 {
                    selectedList.Add(radioButton.IsChecked.ToString());

                    // With 3 sections, checking the third button makes the count 3, so SignedDocs
                    // becomes true.
                    viewModel.SignedDocs = selectedList.Count == viewModel.Contract.Sections.Count;
                 }
                 else
                 {
                    // Removes a single "True" entry, so the count drops by one.
                    selectedList.Remove(bool.TrueString);
                    viewModel.SignedDocs = false;
                 }
            var section = radioButton.CommandParameter as Section;

                if (section != null && section.options != null && section.options.Count > 0)
                {
                    // Copies the section's own isChecked onto each of its options.
                    section.options.ForEach(x =>  x.isChecked = section.isChecked );

                }
                
            }
            catch (Exception)
            {


            }
        }

        void BtnSignDoc_Clicked(System.Object sender, System.EventArgs e)
        {
             viewModel.SignCommand.Execute(null);
        }
    }
}
