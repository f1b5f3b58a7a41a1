/*
 * Shows a pending change for the current customer, collects a first and last name and a tick for
 * each contract section, and lets the user open a section's contract or sign. The constructor
 * hands the customer and pending change to the view model. Each appearance resets the tick list
 * and awaits the view model's initialization while IsBusy is set. The name handlers copy text into
 * the view model, and the radio handler keeps the tick list that sets SignedDocs.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.ViewModels.CustomerPages;
using System;
using System.Collections.Generic;
using Syncfusion.XForms.TextInputLayout;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingAuthorizationsPage : ContentPage
    {
        /// <summary>
        /// Holds one "True" string per ticked radio button; it is recreated in OnAppearing, so the
        /// count starts from zero each time the page appears.
        /// </summary>
        List<string> selectedList;
        private string Cont;

        public PendingAuthorizationsPage(PendingChange pChanges)
        {
            InitializeComponent();
            viewModel.Cust = Utils.CustomerInfo;
            viewModel.PendingChange = pChanges;

            var styles = new LabelStyle
            {
                FontSize = 17,
            };

            inputFName.HelperLabelStyle = styles;
            inputLName.HelperLabelStyle = styles;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            viewModel.IsBusy = true;
            selectedList = new List<string>();
            await viewModel.Initialize();
            viewModel.IsBusy = false;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The section comes from the CommandParameter of the label's first gesture recognizer,
            // and its contract value is passed to the web view page.
            var Section = ((sender as Label).GestureRecognizers[0] as TapGestureRecognizer).CommandParameter as Section;
            
            Cont = Section.contract;

            await Navigation.PushAsync(new ContractPageWebView(Cont));
        }

        private void FirstNameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.FirstName = FirstNameEntry.Text;
        }

        private void LastNameEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            viewModel.LastName = LastNameEntry.Text;
        }

        private void RadioButton_Checked(object sender, EventArgs e)
        {
            try
            {
                var button = sender as Plugin.InputKit.Shared.Controls.RadioButton;

                if (button.IsChecked)
                {
                    selectedList.Add(button.IsChecked.ToString());
                    // SignedDocs is true only once the count of check events equals the section
                    // count. Unchecking removes an entry, so the count follows the sections
                    // that are currently ticked.
                    viewModel.SignedDocs = selectedList.Count == viewModel.ContractsModel.Sections.Count;
                }
                else
                {
                    // Every entry equals bool.TrueString, so this drops any one of them; with
                    // three sections and three ticks the count falls from 3 to 2.
                    selectedList.Remove(bool.TrueString);
                    viewModel.SignedDocs = false;
                }

                var child = button.CommandParameter as Section;

                if (child != null && child.options != null && child.options.Count > 0)
                {
                    // Each option of the section takes the section's own isChecked value.
                    child.options.ForEach(x => x.isChecked = child.isChecked);
                }
            }
            catch (Exception)
            { }
        }

        void BtnSignDoc_Clicked(object sender, System.EventArgs e)
        {
            // Signing goes through the view model's command with a null parameter.
            viewModel.SignCommand.Execute(null);
        }
    }
}
