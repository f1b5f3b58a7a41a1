/*
 * Code-behind for a loan-agreement view. It counts which section radio buttons are checked and
 * marks the documents signed once every section is checked. It reads its view model from the
 * binding context after the XAML is loaded. Taps on a section label pass that section to the view
 * model's document command.
 */
using System;
using GARVIRIO.Models;

using Plugin.InputKit.Shared.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignLoanAgreementView : ContentView
    {
        public SignLoanAgreementView()
        {
            InitializeComponent();

            // Read after InitializeComponent so a binding context declared in XAML is already
            // assigned.
            viewModel = (SignLoanAgreementViewModel)BindingContext;

            Syncfusion.XForms.TextInputLayout.LabelStyle labelStyle = new Syncfusion.XForms.TextInputLayout.LabelStyle()
            {
                FontSize = 17
            };

            inputFName.HelperLabelStyle = labelStyle;
            inputLName.HelperLabelStyle = labelStyle;
        }

        private void RadioButton_Checked(object sender, EventArgs e)
        {
            try
            {
                var radioButton = sender as Plugin.InputKit.Shared.Controls.RadioButton;

                if (radioButton.IsChecked)
                {
                    // Each check adds the string "True", so the list holds one entry per checked
                    // section; with 3 sections, the third check makes Count 3 equal 3 and sets
                    // SignedDocs true.
                    viewModel.SelectedList.Add(radioButton.IsChecked.ToString());
                    viewModel.SignedDocs = viewModel.SelectedList.Count == viewModel.Contracts.Sections.Count;
                }
                else
                {
                    // Unchecking removes one "True" entry so the count stays in step with the
                    // checked buttons.
                    viewModel.SelectedList.Remove(bool.TrueString);
                    viewModel.SignedDocs = false;
                }

                var section = radioButton.CommandParameter as Section;

                // Copies the section's checked state onto each of its options.
                if (section != null && section.options != null && section.options.Count > 0)
                    section.options.ForEach(x => x.isChecked = section.isChecked);
            }
            catch (Exception)
            {
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // The sender is expected to be a Label bound to a Section.
            var section = (Section)((Label)sender).BindingContext;

            viewModel.ViewDocumentCommand.Execute(section);
        }
    }
}
