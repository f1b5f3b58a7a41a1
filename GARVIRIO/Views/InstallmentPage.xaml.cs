/*
 * Shows a popup that lets the user move a loan's due date forward by one to five days and then
 * submit that choice. On construction it formats the five days after the current due date. It
 * reveals as many date labels as the loan options' maximum extension allows. Tapping a label
 * highlights it, stores its text and enables the change button. The button parses that text back
 * into a date, takes a due date from the loan's payables and posts both with the loan id; on an
 * "OK" reply it flags loans for reload, broadcasts GetLoadLoans and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GARVIRIO.Models;
using GARVIRIO.Helpers;

namespace GARVIRIO.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstallmentPage : Rg.Plugins.Popup.Pages.PopupPage
    {

        /// <summary>
        /// Loan whose payables supply the existing due date sent with a change request; it is read
        /// only in ChangeDuedateBtn_Clicked.
        /// </summary>
        BasicLoan loan;
        /// <summary>
        /// Base date for the five offered dates: each option is this value plus one to five days.
        /// </summary>
        private DateTime _currentduedate;
        private int _loanId;
        /// <summary>
        /// The five date strings are built once in Initialize and reused both as label text and as
        /// the stored selection, so a tap stores exactly what its label shows.
        /// </summary>
        private string firstduedate;
        private string secondduedate;
        private string thirdduedate;
        private string fourthduedate;
        private string fifthduedate;
        /// <summary>
        /// Selection shared between handlers: the tap handlers and the picker handler write it, and
        /// the change button reads it, so whichever of them ran last decides the date sent.
        /// </summary>
        private string _selectedDueDate = string.Empty;
        public string selecteditem { get; set; }


        public InstallmentPage(DateTime currentduedate, int loanId, BasicLoan loans, LoanOptionsDTO loanOptions)
        {
            // InitializeComponent has to run before Initialize, because Initialize sets FirstDate
            // through FifthDate and those XAML elements do not exist until the markup is loaded.
            InitializeComponent();
            loan = loans;
            Initialize(currentduedate, loanId, loanOptions);
        }

        private void Initialize(DateTime currentduedate, int loanId, LoanOptionsDTO loanOptions)
        {
            try
            {
                _currentduedate = currentduedate;
                _loanId = loanId;

                // These strings are both the label text and the value later parsed into the new
                // due date, so changing the format changes both. Example: a due date of Monday 4
                // March 2024 gives "Tuesday, March 05, 2024" for the first row; with its year it
                // reads back as the same date.
                firstduedate = _currentduedate.AddDays(1).ToString("dddd, MMMM dd, yyyy");
                secondduedate = _currentduedate.AddDays(2).ToString("dddd, MMMM dd, yyyy");
                thirdduedate = _currentduedate.AddDays(3).ToString("dddd, MMMM dd, yyyy");
                fourthduedate = _currentduedate.AddDays(4).ToString("dddd, MMMM dd, yyyy");
                fifthduedate = _currentduedate.AddDays(5).ToString("dddd, MMMM dd, yyyy");

                // Each statement option can only switch labels on and never hides one, so the
                // option with the largest extension in range decides how many rows show. Example:
                // options reaching 2 and 4 days past the due date leave four labels visible.
                for (int i = 0; i < loanOptions.StatementOptions.Count; i++)
                {
                    // Calculate the difference (TimeSpan) between two dates.
                    var diff = loanOptions.StatementOptions[i].MaxExtension.Subtract(_currentduedate);

                    // TimeSpan.Days counts whole days only, so a MaxExtension 3 days and 20 hours
                    // after the due date gives 3 and shows three labels. A value of 0, a negative
                    // value or one above 5 matches no case and changes nothing.
                    switch (diff.Days)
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
                        case 4:
                            FirstDate.IsVisible = true;
                            SecondDate.IsVisible = true;
                            ThirdDate.IsVisible = true;
                            FourthDate.IsVisible = true;
                            FirstDate.Text = firstduedate;
                            SecondDate.Text = secondduedate;
                            ThirdDate.Text = thirdduedate;
                            FourthDate.Text = fourthduedate;
                            break;
                        case 5:
                            FirstDate.IsVisible = true;
                            SecondDate.IsVisible = true;
                            ThirdDate.IsVisible = true;
                            FourthDate.IsVisible = true;
                            FifthDate.IsVisible = true;
                            FirstDate.Text = firstduedate;
                            SecondDate.Text = secondduedate;
                            ThirdDate.Text = thirdduedate;
                            FourthDate.Text = fourthduedate;
                            FifthDate.Text = fifthduedate;
                            break;
                    }
                };
            }
            catch(Exception e)
            {

            }
        }
       

        /// <summary>
        /// Writes the picker's current item as text into the same field the date taps use, so it
        /// overrides an earlier tap and a later tap overrides it.
        /// </summary>
        private void mypicker_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            var picker = sender as Picker;
            var selectedItem = picker.SelectedItem;
            _selectedDueDate =  selectedItem.ToString();



        }

        async void ChangeDuedateBtn_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                var culture = CultureInfo.InvariantCulture;
            var loanId = _loanId;
            // The button stays disabled until a date label is tapped, so _selectedDueDate always
            // holds one of the five date strings here.
            var newDueDate = Convert.ToDateTime(_selectedDueDate);
            // With no payables, nothing is posted and no message is shown, and the popup stays
            // open.
            if (loan.Payables != null && loan.Payables.Count > 0)
            {
                        List<Payable> payList = Utils.WithPayablesDueSoFar(loan).Payables;
                        // After Reverse, payList[0] is the last entry of the list returned by
                        // WithPayablesDueSoFar. Its due date goes to the server along with
                        // the new date.
                        payList.Reverse();
                DateTime payablesDueDate = Convert.ToDateTime(payList[0].DueDate);
               

                // Only the new date goes into the model; the payables' due date and the loan id
                // are passed to PostChangeDueDate as separate arguments.
                DueOrExtDateModel extendDate = new DueOrExtDateModel
                {
                    dueDate = newDueDate
                };

                string response =
                    await App.ServiceManager.PostChangeDueDate(extendDate, payablesDueDate, loanId);
                          // Only the exact reply "OK" counts as success. Any other string shows
                          // the failure alert and leaves the popup open, so the user can choose
                          // again and retry.
                          if(response == "OK")
                            {

                                // The loaded flag is cleared before GetLoadLoans is broadcast, and
                                // the popup closes only after the user dismisses the alert.
                                Utils.IsLoansLoaded = false;
                                MessagingCenter.Send<object>(this, "GetLoadLoans");
                                await DisplayAlert("Thank You", "Due date updated successfully", "OK");
                                await PopupNavigation.Instance.PopAsync(true);

                            }
                            else
                            {
                              await DisplayAlert("Failed", "Could not change the date, please try again later", "OK");  
                            }
                    
            }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Each tap handler marks its own label green and the other four blue, then stores its
        /// label's string and enables the button. The handlers for the second to fifth labels
        /// repeat this with their own label and string.
        /// </summary>
        private void FirstDate_Tapped(object sender, EventArgs e)
        {
            FifthDate.TextColor = Color.Blue;
            FourthDate.TextColor = Color.Blue;
            ThirdDate.TextColor = Color.Blue;
            FirstDate.TextColor = Color.Green;
            SecondDate.TextColor = Color.Blue;
            _selectedDueDate = string.Empty;
             _selectedDueDate = firstduedate;
             ChangeDuedateBtn.IsEnabled = true;
        }

        private void SecondDate_Tapped(object sender, EventArgs e)
        {
            FifthDate.TextColor = Color.Blue;
            FourthDate.TextColor = Color.Blue;
            ThirdDate.TextColor = Color.Blue;
            SecondDate.TextColor = Color.Green;
            FirstDate.TextColor = Color.Blue;
            _selectedDueDate = string.Empty;
            _selectedDueDate = secondduedate;

            ChangeDuedateBtn.IsEnabled = true;
        }

        private void ThirdDate_Tapped(object sender, EventArgs e)
        {
            FifthDate.TextColor = Color.Blue;
            FourthDate.TextColor = Color.Blue;
            ThirdDate.TextColor = Color.Green;
            SecondDate.TextColor = Color.Blue;
            FirstDate.TextColor = Color.Blue;
            _selectedDueDate = string.Empty;
            _selectedDueDate = thirdduedate;

            ChangeDuedateBtn.IsEnabled = true;
        }

        private void FourthDate_Tapped(object sender, EventArgs e)
        {
            FifthDate.TextColor = Color.Blue;
            FourthDate.TextColor = Color.Green;
            ThirdDate.TextColor = Color.Blue;
            SecondDate.TextColor = Color.Blue;
            FirstDate.TextColor = Color.Blue;
            _selectedDueDate = string.Empty;
            _selectedDueDate = fourthduedate;

            ChangeDuedateBtn.IsEnabled = true;
        }

        private void FifthDate_Tapped(object sender, EventArgs e)
        {
            FifthDate.TextColor = Color.Green;
            FourthDate.TextColor = Color.Blue;
            ThirdDate.TextColor = Color.Blue;
            SecondDate.TextColor = Color.Blue;
            FirstDate.TextColor = Color.Blue;
            _selectedDueDate = string.Empty;
            _selectedDueDate = fifthduedate;

            ChangeDuedateBtn.IsEnabled = true;
        }

        /// <summary>
        /// Closes the popup without posting anything, and the current selection is discarded along
        /// with the page.
        /// </summary>
        async void Close_Clicked(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }


}
