/*
 * Shows a customer's loan contract sections, lets the user open each section's HTML in a web view,
 * and tracks checked radio buttons until every section is signed. OnAppearing resets the selection
 * state and loads the contract, and the radio handler then updates it. The sign button hands off
 * to the view model's command.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

using GARVIRIO.Models;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using GARVIRIO.Helpers;

namespace GARVIRIO.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoanContractsPage : ContentPage
	{
		public LoanContractsPage(PendingApplication cLoan)
		{
			InitializeComponent();
			viewModel.Cust = GARVIRIO.Helpers.Utils.CustomerInfo;
			viewModel.CustLoan = cLoan;
			Syncfusion.XForms.TextInputLayout.LabelStyle ls = new Syncfusion.XForms.TextInputLayout.LabelStyle() { FontSize = 17 };
			this.inputFName.HelperLabelStyle = ls;
			this.inputLName.HelperLabelStyle = ls;
		}
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			viewModel.IsBusy = true;
			// These are recreated on every appearance, including the return from the pushed web
			// view, so earlier checks are dropped.
			viewModel.SelectedList = new List<string> { };
			viewModel.SectionList = new ObservableCollection<Section>();
			// Payment-plan applications load their contract through a separate call; every other
			// type uses Initialize.
			if(viewModel.CustLoan.ApplicationType != "PaymentPlan")
            {
				await viewModel.Initialize();
			} else
            {
				await viewModel.GetLoadPaymentPlanContract(viewModel.CustLoan);
			}
			viewModel.IsBusy = false;
		}

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
			// The section comes from the tapped label's first gesture recognizer's
			// CommandParameter.
			var contractHtml = (((TapGestureRecognizer)(sender as Label).GestureRecognizers[0]).CommandParameter as Section).contract;
			viewModel.Cont = contractHtml;
			await Navigation.PushAsync(new ContractPageWebView(contractHtml));
		}

        private void RadioButton_Checked(object sender, EventArgs e)
        {
			try
			{
				var radioButton = sender as Plugin.InputKit.Shared.Controls.RadioButton;
				if (radioButton.IsChecked)
				{
					viewModel.btnChecked = radioButton.IsChecked.ToString();
					// The list only ever holds "True" entries, one per check; with 3 sections, the
					// third check sets SignedDocs to true.
					viewModel.SelectedList.Add(radioButton.IsChecked.ToString());
					viewModel.SignedDocs = viewModel.SelectedList.Count == viewModel.Contract.Sections.Count;
				}
				else
				{
					// Unchecking removes a single "True" entry, so the count stays equal to the
					// number of checked buttons.
					viewModel.SelectedList.Remove(bool.TrueString);
					viewModel.SignedDocs = false;
				}
				var item = radioButton.CommandParameter as Section;
				if (item != null && item.options != null && item.options.Count>0)
				{
					// The section's option entries are set to match the section's own checked
					// state.
					item.options.ForEach(x => { x.isChecked = item.isChecked; });
				}
			}
			catch (Exception)
			{
			}

		}

        private void BtnSignDoc_Clicked(object sender, EventArgs e)
        {
			// Signing is done entirely by the view model's command, with no parameter.
			viewModel.SignCommand.Execute(null);

		}
    }
}
