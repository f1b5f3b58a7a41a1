using System;
using Xamarin.Forms;

namespace GARVIRIO.Views
{
    /// <summary>
    /// Personal Information View
    /// </summary>
    public partial class PersonalInfoView : ContentView
    {
        #region Constructor
        /// <summary>
        /// This is constructor of this class.
        /// </summary>
        public PersonalInfoView()
        {
            // Controls named in XAML exist only after InitializeComponent, so the date limits must
            // be set after it.
            InitializeComponent();
            // The birth date can run from 90 years ago up to today, and it starts at 18 years ago.
            dateOfBirth.MinimumDate = DateTime.Now.AddYears(-90);
            dateOfBirth.MaximumDate = DateTime.Now;
            dateOfBirth.Date = DateTime.Now.AddYears(-18);
        }
        #endregion

        #region On Un-Focused
        /// <summary>
        /// SSNs the unfocused.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void SSN_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(ssn.Text))
            {
                ssnContainer.ErrorColor = Color.Red;
                ssnContainer.HasError = true;
                // Each handler sets btnNext from its own field alone, so the handler that ran last
                // decides whether Next is enabled.
                btnNext.IsEnabled = false;
            }
            else
            {
                ssnContainer.HasError = false;
                btnNext.IsEnabled = true;
                // Focus moves on only while the next field is still empty, so revisiting a filled
                // form doesn't jump ahead.
                if (string.IsNullOrEmpty(ConfirmSSN.Text))
                {
                    ConfirmSSN.Focus();
                }
            }
        }

        /// <summary>
        /// Confirms the SSN text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void ConfirmSSN_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Both entries carry the same XXX-XX-XXXX mask, so the formatted texts are compared as
            // they stand. An empty confirmation counts as a mismatch.
            if (string.IsNullOrEmpty(ConfirmSSN.Text) == false && ConfirmSSN.Text == ssn.Text)
            {
                ConfirmSSN.Placeholder = string.Empty;
                // Restores the theme's text colour after a mismatch turned it red.
                ConfirmSSN.TextColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black;
                btnNext.IsEnabled = true;
            }
            else
            {
                ConfirmSSN.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
        }

        /// <summary>
        /// Confirms the SSN unfocused.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void ConfirmSSN_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(ConfirmSSN.Text))
            {
                ConfirmSSNContainer.ErrorColor = Color.Red;
                ConfirmSSNContainer.HasError = true;
                btnNext.IsEnabled = false;
            }
            else
            {
                ConfirmSSNContainer.HasError = false;
                btnNext.IsEnabled = true;
                if (string.IsNullOrEmpty(License.Text))
                {
                    License.Focus();
                }
            }
        }

        /// <summary>
        /// Licenses the unfocused.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FocusEventArgs"/> instance containing the event data.</param>
        private void License_Unfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(License.Text))
            {
                DLContainer.ErrorColor = Color.Red;
                DLContainer.HasError = true;
                btnNext.IsEnabled = false;
            }
            else
            {
                DLContainer.HasError = false;
                btnNext.IsEnabled = true;
                if (stateSelectPicker.SelectedItem == null)
                {
                    stateSelectPicker.Focus();
                }
            }
        }
        #endregion
    }
}
