/*
 * Offers, in a popup, up to three new due dates one to three days after the current one, as far as
 * the first statement option's maximum extension allows. The constructor fills and reveals the
 * date labels. A tap on one highlights it, keeps its text as the choice and enables the change
 * button. That button opens the extension document page with the chosen text and the loan id, then
 * closes the popup, while Close only closes it.
 */
using GARVIRIO.Models;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaydayPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        DateTime _currentduedate;
        int _loanId;
        /// <summary>
        /// Label texts are computed once in the constructor, so each tap handler stores exactly the
        /// text its label shows.
        /// </summary>
        string firstduedate;
        string secondduedate;
        string thirdduedate;

        public int loanId { get; set; }
        /// <summary>
        /// The chosen date text handed to the next page; set by a label tap or by the picker,
        /// whichever came last.
        /// </summary>
        private string _selecteditem = string.Empty;

        public string selecteditem { get; set; }




        public PaydayPage(DateTime currentduedate, int loanId, LoanOptionsDTO loanOptions)
        {
            InitializeComponent();
            _currentduedate = currentduedate;
            _loanId = loanId;
            // The date is passed on as this current-culture text, not as a DateTime, for example
            // "Tuesday, March 05, 2024"; with its year it reads back as the same date.
            firstduedate = _currentduedate.AddDays(1).ToString("dddd, MMMM dd, yyyy");
            secondduedate = _currentduedate.AddDays(2).ToString("dddd, MMMM dd, yyyy");
            thirdduedate = _currentduedate.AddDays(3).ToString("dddd, MMMM dd, yyyy");

            // Only the first statement option is read, so the options list needs at least one
            // entry.
            var maxExtension = loanOptions.StatementOptions[0].MaxExtension;
            var duedateDiff = maxExtension.Subtract(_currentduedate);
            // Days keeps whole days and drops any fraction: a current date of March 5 00:00 and a
            // maximum of March 7 12:00 differ by 2 days 12 hours, so Days is 2 and two labels are
            // shown.
            var noOfDays = duedateDiff.Days;
            // Any count other than 1, 2 or 3, including zero, negative or more than three, leaves
            // every label untouched here.
            switch (noOfDays)
            {
                case 1:
                    FirstDate.IsVisible = true;
                    FirstDate.Text = firstduedate;

                    break;
                case 2:
                    FirstDate.IsVisible = true;
                    SecondDate.IsVisible = true;

                    FirstDate.Text = firstduedate;
                    SecondDate.Text = secondduedate;

                    break;

                case 3:
                    FirstDate.IsVisible = true;
                    SecondDate.IsVisible = true;
                    ThirdDate.IsVisible = true;

                    FirstDate.Text = firstduedate;
                    SecondDate.Text = secondduedate;
                    ThirdDate.Text = thirdduedate;

                    break;

                default:
                    break;
            }
        }



        private void mypicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            var item = picker.SelectedItem;
            // The picker's item text replaces any date chosen by tapping.
            _selecteditem = item.ToString();

        }



        private void FirstDate_Tapped(object sender, EventArgs e)
        {
            // Green marks the tapped date and blue the other two; the other tap handlers follow
            // the same pattern.
            ThirdDate.TextColor = Color.Blue;
            FirstDate.TextColor = Color.Green;
            SecondDate.TextColor = Color.Blue;


            _selecteditem = string.Empty;
            _selecteditem = firstduedate;
            ChangeDuedateBtn.IsEnabled = true;
        }

        private void SecondDate_Tapped(object sender, EventArgs e)
        {

            ThirdDate.TextColor = Color.Blue;
            SecondDate.TextColor = Color.Green;
            FirstDate.TextColor = Color.Blue;


            _selecteditem = string.Empty;
            _selecteditem = secondduedate;
            ChangeDuedateBtn.IsEnabled = true;


        }

        private void ThirdDate_Tapped(object sender, EventArgs e)
        {
            ThirdDate.TextColor = Color.Green;
            SecondDate.TextColor = Color.Blue;
            FirstDate.TextColor = Color.Blue;
            _selecteditem = string.Empty;
            _selecteditem = thirdduedate;
            ChangeDuedateBtn.IsEnabled = true;
        }

        private async void ChangeDuedateBtn_Clicked(object sender, EventArgs e)
        {
            // The extension page is pushed first, and only then is this popup removed with
            // animation.
            await Navigation.PushAsync(new PaydayDueDateExtensionDoc(_selecteditem, _loanId));
            await PopupNavigation.Instance.PopAsync(true);

        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            // Closes the popup without passing any chosen date onward.
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
