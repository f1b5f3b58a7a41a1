/*
 * Code-behind for a page where the customer ticks each loan contract section and then signs. The
 * constructor copies the customer, amount, military check and loan type into the XAML-bound view
 * model. Each time the page appears, the tick list is recreated and Initialize loads data while
 * IsBusy is set. Radio-button ticks keep SignedDocs in step with the section count, tapping a
 * section label opens its contract in a web view, and the sign button runs SignCommand.
 */
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.Models.LOC.Enums;
using GARVIRIO.ViewModels.CustomerPages;
using Plugin.InputKit.Shared.Controls;
using Syncfusion.XForms.PopupLayout;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerNewLoanContractsPage : ContentPage
    {
        public CustomerNewLoanContractsPage(decimal amount, MilitaryCheck mCheck, LoanType lType)
        {
            InitializeComponent();

            viewModel.Cust = Utils.CustomerInfo;
            viewModel.Amount = amount;
            viewModel.MilitaryCheck = mCheck;
            viewModel.LoanType = lType;

            // One style instance is shared by both name inputs' helper labels.
            var _helperLabelStyle = new Syncfusion.XForms.TextInputLayout.LabelStyle()
            {
                FontSize = 17,
            };

            inputFName.HelperLabelStyle = _helperLabelStyle;
            inputLName.HelperLabelStyle = _helperLabelStyle;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            viewModel.IsBusy = true;
            viewModel.SelectedList = new System.Collections.Generic.List<string>();
            await viewModel.Initialize();
            viewModel.IsBusy = false;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var label = sender as Label;
            // The Section is read from the CommandParameter of the label's first gesture
            // recognizer, so the tap recognizer must sit at index 0.
            var tap = (TapGestureRecognizer)label.GestureRecognizers[0];
            var section = tap.CommandParameter as Section;

            viewModel.Cont = section.contract;
            await Navigation.PushAsync(new ContractPageWebView(viewModel.Cont));
        }

        private void RadioButton_Checked(object sender, EventArgs e)
        {
            // Any exception is caught and ignored, so updates made before the failure stay in
            // place.
            try
            {
                Plugin.InputKit.Shared.Controls.RadioButton btn = sender as Plugin.InputKit.Shared.Controls.RadioButton;

                if (btn.IsChecked)
                {
                    viewModel.BtnChecked = btn.IsChecked.ToString();
                    viewModel.SelectedList.Add(btn.IsChecked.ToString());
                    // Signing counts as complete only when the ticks recorded equal the number of
                    // sections; unticking drops one recorded tick and clears the flag.
                    viewModel.SignedDocs = viewModel.SelectedList.Count == viewModel.Contract.Sections.Count;
                }
                else
                {
                    // Every entry added is IsChecked.ToString(), which is "True", so removing
                    // TrueString undoes exactly one tick. With 3 sections, 3 ticks set SignedDocs
                    // true, and unticking one leaves 2 entries and false.
                    viewModel.SelectedList.Remove(bool.TrueString);
                    viewModel.SignedDocs = false;
                }

                var item = btn.CommandParameter as Section;

                if (item != null && item.options != null && item.options.Count > 0)
                {
                    // The section's own isChecked value, not the button's, is copied onto every
                    // option.
                    EnumerableExtensions.ForEach(item.options, x => x.isChecked = item.isChecked);
                }
            }
            catch (Exception)
            {

            }
        }

        private void BtnSignDoc_Clicked(object sender, EventArgs e)
        {
            viewModel.SignCommand.Execute(null);
        }
    }
}
