/*
 * Handles taps on this view: tapping a loan item selects it through the view model, shows the
 * amount list and labels the choice, while tapping a label toggles its spacing.
 */
using System;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreapprovedView : ContentView
    {
        public PreapprovedView()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// A spacing of 0 becomes 0.1, and any other value goes back to 0.
        /// </summary>
        void Expand_TapGesture_Tapped(object sender, EventArgs e)
        {
            (sender as Label).CharacterSpacing = (sender as Label).CharacterSpacing == 0 ? 0.1 : 0;
        }

        void Item_TapGesture_Tapped(object sender, EventArgs e)
        {
            var productEligibility = (ProductEligibility)((Frame)sender).BindingContext;
            if (productEligibility != null)
                viewModel.LoanTypeSelectCommand.Execute(productEligibility);
            viewModel.IsAmountListVisible = true;
            // The loan type "InterestBearing" is shown as "Installment", and other types appear
            // unchanged.
            txtChoosenLoan.Text = "You have selected " + (productEligibility.LoanType == "InterestBearing" ? "Installment" : productEligibility.LoanType) + " loan";
        }
    }
}
