/*
 * Checks a payment amount typed into a text field and shows or hides groups of schedule inputs
 * based on the chosen pay frequency and monthly pattern. Each edit of Payment re-checks the range
 * and sets the error state. Leaving the field while it is empty and already flagged disables
 * btnNext; otherwise focus moves to PayPicker if no frequency is chosen. Choosing a frequency
 * routes by its display text to one of four helpers, and each helper sets the visibility of the
 * same five stacks.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class BenefitsView : ContentView
    {
        public BenefitsView()
        {
            InitializeComponent();
        }

        private void Payment_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Text such as "12.5" or "99999999999" makes Convert.ToInt32 throw, which lands in
                // the catch block. A parsed "0" fails the lower bound and "10001" fails the upper
                // bound, so both take the else branch.
                if (!string.IsNullOrEmpty(Payment.Text) && Convert.ToInt32(Payment.Text) > 0 && Convert.ToInt32(Payment.Text) <= 10000)
                {
                    inptpayment.HasError = false;
                    // Valid text gets a color that matches the app theme, so it stays readable on
                    // dark backgrounds.
                    Payment.TextColor = Application.Current.RequestedTheme != OSAppTheme.Dark ? Color.Black : Color.White;
                }
                else
                {
                    inptpayment.HasError = true;
                    inptpayment.ErrorText = "Must be between 1 and 10000";
                    Payment.TextColor = Color.Red;
                }
            }
            catch(Exception ex)
            {
                Payment.TextColor = Color.Red;
                inptpayment.HasError = true;
                inptpayment.ErrorText = "Not a valid number";
            }
        }

        private void Payment_Unfocused(object sender, FocusEventArgs e)
        {
            // This branch runs only when the field is empty and already flagged by the
            // text-changed handler, and it is the only place btnNext is disabled.
            if (string.IsNullOrEmpty(Payment.Text) && inptpayment.HasError == true)
            {
                inptpayment.HasError = true;
                inptpayment.ErrorText = "Must be between 1 and 10000";
                Payment.TextColor = Color.Red;
                btnNext.IsEnabled = false;
            }
            else
            {
                if(PayPicker.SelectedItem == null)
                {
                    PayPicker.Focus();
                }
                
            }
        }

        private void PayPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Matching is on the item's ToString text, so each case must equal a picker label
            // exactly. A null or unmatched selection leaves every stack as it was.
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
            // Index 0 shows the same-date inputs; any other index shows the same-week and weekly
            // inputs instead.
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

        private void WeeklySelected()
        {
            WeeklyStack.IsVisible = true;
            Every2WeeksStack.IsVisible = false;
            TwicePerMonthStack.IsVisible = false;
            EveryMonthStack.IsVisible = false;
            SameWeekStack.IsVisible = false;
        }

        private void BiweeklySelected()
        {
            Every2WeeksStack.IsVisible = true;
            // Unlike the other three helpers, the biweekly view keeps the weekly stack visible
            // alongside its own.
            WeeklyStack.IsVisible = true;
            TwicePerMonthStack.IsVisible = false;
            EveryMonthStack.IsVisible = false;
            SameWeekStack.IsVisible = false;
        }

        private void SemiMonthlySelected()
        {
            TwicePerMonthStack.IsVisible = true;
            Every2WeeksStack.IsVisible = false;
            WeeklyStack.IsVisible = false;
            EveryMonthStack.IsVisible = false;
            SameWeekStack.IsVisible = false;
        }

        private void MonthlySelected()
        {
            EveryMonthStack.IsVisible = true;
            Every2WeeksStack.IsVisible = false;
            WeeklyStack.IsVisible = false;
            TwicePerMonthStack.IsVisible = false;
            SameWeekStack.IsVisible = false;
        }
    }
}
