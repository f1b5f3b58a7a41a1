/*
 * Checks an employment form one field at a time as the user leaves each input, and shows or hides
 * pay-schedule panels for the chosen pay frequency. On bad input, each handler marks its input
 * layout in error, turns the text red and disables btnNext. On good input, it clears the error,
 * restores the theme text color and moves focus to the next empty field, in the order employer,
 * job title, phone, payment, pay picker. Each handler sets btnNext from its own field alone, so
 * the last handler to run decides whether the button is enabled. The two pickers only toggle panel
 * visibility.
 */
using GARVIRIO.Helpers;
using Syncfusion.XForms.ComboBox;
using System;
using Xamarin.Forms;

namespace GARVIRIO.Views
{

    public partial class EmploymentView : ContentView
    {
        public EmploymentView()
        {
            InitializeComponent();
        }

        private void workPlace_Unfocused(object sender, FocusEventArgs e)
        {
            // Any non-empty employer passes, including text made only of spaces, because only null
            // and empty strings are rejected.
            if (!string.IsNullOrEmpty(workPlace.Text))
            {
                inptWorkPlace.HasError = false;
                btnNext.IsEnabled = true;
                // Picks white or black to match the current app theme, undoing the red set by the
                // error branch.
                workPlace.TextColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black;

                if (string.IsNullOrEmpty(workJob.Text))
                {
                    workJob.Focus();
                }
            }
            else
            {
                inptWorkPlace.HasError = true;
                inptWorkPlace.ErrorText = "Please enter a valid Employer";
                workPlace.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
        }

        private void workJob_Unfocused(object sender, FocusEventArgs e)
        {
            // The job title must be non-empty and also match the Utils.AllowBasicChars pattern;
            // either check failing takes the error branch.
            if (!string.IsNullOrEmpty(workJob.Text) && Utils.AllowBasicChars.IsMatch(workJob.Text))
            {
                inptWorkJob.HasError = false;
                btnNext.IsEnabled = true;
                workJob.TextColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black;

                if (string.IsNullOrEmpty(workPhone.Text))
                {
                    workPhone.Focus();
                }
            }
            else
            {
                inptWorkJob.HasError = true;
                inptWorkJob.ErrorText = "Please enter a valid Job Title";
                workJob.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
        }

        private void WorkPhone_Unfocused(object sender, FocusEventArgs e)
        {
            // Only the length is checked, so any entry of exactly 14 characters passes, while 13
            // or 15 characters fail.
            if (!string.IsNullOrEmpty(workPhone.Text) && workPhone.Text.Length == 14)
            {
                inptWorkPhone.HasError = false;
                btnNext.IsEnabled = true;
                workPhone.TextColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black;

                if (string.IsNullOrEmpty(Payment.Text))
                {
                    Payment.Focus();
                }
            }
            else
            {
                inptWorkPhone.HasError = true;
                inptWorkPhone.ErrorText = "Please enter a valid Phone Number";
                workPhone.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
        }

        private void Payment_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Runs on every keystroke, so the state updates while typing. Convert.ToInt32
                // throws on text such as "12a" or values beyond int range, which lands in the
                // catch below. The accepted range is 1 to 10000 inclusive: "0" fails and "10000"
                // passes.
                if (!string.IsNullOrEmpty(Payment.Text) && Convert.ToInt32(Payment.Text) > 0 && Convert.ToInt32(Payment.Text) <= 10000)
                {
                    inptpayment.HasError = false;
                    btnNext.IsEnabled = true;
                    Payment.TextColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.White : Color.Black;
                }
                else
                {
                    inptpayment.HasError = true;
                    inptpayment.ErrorText = "Must be between 0 and 10000";
                    Payment.TextColor = Color.Red;
                    btnNext.IsEnabled = false;
                }
            }
            catch (Exception)
            {
                // Same error styling as the range failure, but with a message for text that isn't
                // a number at all.
                Payment.TextColor = Color.Red;
                inptpayment.HasError = true;
                btnNext.IsEnabled = false;
                inptpayment.ErrorText = "Not a valid number";
            }
        }

        private void Payment_Unfocused(object sender, FocusEventArgs e)
        {
            // An empty field is re-flagged only if TextChanged already put the layout in error.
            // Any other case, including a non-empty value still in error, falls to the else branch
            // and moves focus to the pay picker.
            if (string.IsNullOrEmpty(Payment.Text) && inptpayment.HasError)
            {
                inptpayment.HasError = true;
                inptpayment.ErrorText = "Must be between 1 and 10000";
                Payment.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
            else
            {
                if (PayPicker.SelectedItem == null)
                {
                    PayPicker.Focus();
                }
            }
        }

        private void PayPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Matches on the displayed item text. A null selection or any other string matches no
            // case and leaves the panels unchanged.
            switch (PayPicker.SelectedItem?.ToString())
            {
                case "Weekly":
                    WeeklySelected();
                    break;

                case "Every two weeks":
                    BiweeklySelected();
                    break;

                case "Twice per month":
                    SemiMonthlySelected();
                    break;

                case "Monthly":
                    MonthlySelected();
                    break;
            }
        }

        private void MonthOftenPicker_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // Index 0 shows only the same-date panel. Any other index shows the same-week and
            // weekly panels together.
            if (MonthOftenPicker.SelectedIndex == 0)
            {
                SameDateStack.IsVisible = true;
                SameWeekStack.IsVisible = false;
                WeeklyStack.IsVisible = false;
            }
            else
            {
                SameWeekStack.IsVisible = true;
                WeeklyStack.IsVisible = true;
                SameDateStack.IsVisible = false;
            }
        }

        /// <summary>
        /// Each of the four frequency helpers shows its own panels and hides the rest, including
        /// SameWeekStack. None of them touches SameDateStack, which keeps whatever MonthOftenPicker
        /// last set.
        /// </summary>
        void WeeklySelected()
        {
            WeeklyStack.IsVisible = true;
            Every2WeeksStack.IsVisible = false;
            TwicePerMonthStack.IsVisible = false;
            EveryMonthStack.IsVisible = false;
            SameWeekStack.IsVisible = false;
        }

        void BiweeklySelected()
        {
            Every2WeeksStack.IsVisible = true;
            // Every two weeks shows the weekly panel as well as its own.
            WeeklyStack.IsVisible = true;
            TwicePerMonthStack.IsVisible = false;
            EveryMonthStack.IsVisible = false;
            SameWeekStack.IsVisible = false;
        }

        void SemiMonthlySelected()
        {
            TwicePerMonthStack.IsVisible = true;
            Every2WeeksStack.IsVisible = false;
            WeeklyStack.IsVisible = false;
            EveryMonthStack.IsVisible = false;
            SameWeekStack.IsVisible = false;
        }

        void MonthlySelected()
        {
            // Hides SameWeekStack, so a week-based choice made in MonthOftenPicker before
            // switching to monthly stays hidden until the month picker changes again.
            EveryMonthStack.IsVisible = true;
            Every2WeeksStack.IsVisible = false;
            WeeklyStack.IsVisible = false;
            TwicePerMonthStack.IsVisible = false;
            SameWeekStack.IsVisible = false;
        }
    }
}
