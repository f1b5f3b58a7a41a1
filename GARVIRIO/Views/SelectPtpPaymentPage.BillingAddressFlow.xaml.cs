/*
 * Shows a popup for picking a promise-to-pay payment and entering card and billing details. The
 * constructor builds one row per scheduled balance in PtpSchedule, each a checkbox followed by a
 * label. The checkbox handler keeps one row checked and stores its balance in
 * viewModel.SelectedSchedule. The billing button checks either that selection or the typed card
 * and address fields, depending on viewModel.IsSelectDetail, then switches to the review panel.
 * Submit closes the popup and starts viewModel.PtpProcessCommand.
 */
using Rg.Plugins.Popup.Extensions;
using GARVIRIO.ViewModels.CustomerPages;
using Syncfusion.SfRotator.XForms;
using System.Threading.Tasks;
using System;
using Xamarin.Forms.Xaml;
using System.Linq;
using Plugin.InputKit.Shared.Controls;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using static GARVIRIO.ViewModels.CustomerPages.LoanPageViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARVIRIO.Views
{
    public partial class SelectPtpPaymentPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SelectPtpPaymentPage()
        {
            InitializeComponent();

            // Each Balance becomes a horizontal row holding a checkbox first and a label second;
            // the selection and validation handlers below find their controls by this shape.
            foreach (model.Balance item in viewModel.ScheduleBalance)
            {
                StackLayout stackSelection = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Spacing = 5
                };
                CheckBox rdSelection = new CheckBox
                {
                    Style = (Style)Application.Current.Resources["CheckBoxStyle"],
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                rdSelection.CheckChanged += AmountSelection_Changed;
                stackSelection.Children.Add(rdSelection);
                Label lblAmount = new Label
                {
                    Style = (Style)Application.Current.Resources["LabelStyle"],
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                FormattedString amountText = new FormattedString();
                // The Balance item is set as this span's binding context, and its amount is shown
                // as fixed text in Helpers.MoneyFormat, bold, in the money colour.
                amountText.Spans.Add(new Span { Text = item.Amount.ToString(Helpers.MoneyFormat), BindingContext = item, TextColor = Helpers.MoneyForeColor, FontAttributes = FontAttributes.Bold });
                amountText.Spans.Add(new Span { Text = " " });
                // The due date is fixed text, for example a date in March 2024 on the 5th shows as
                // "Mar 05, 2024".
                amountText.Spans.Add(new Span { Text = item.DueDate.ToString("MMM dd, yyyy"), TextColor = App.ThemeVM.SecondaryForeColor, FontAttributes = FontAttributes.None });
                lblAmount.FormattedText = amountText;
                stackSelection.Children.Add(lblAmount);
                PtpSchedule.Children.Add(stackSelection);
            };
        }

        /// <summary>
        /// Builds the same checkbox-and-label row as the constructor, but its text comes from
        /// bindings to the bound item's Balance and DueDate, so it follows whatever item the row is
        /// bound to.
        /// </summary>
        private DataTemplate CreateScheduleItemTemplate()
        {
            return new DataTemplate(() =>
            {
                StackLayout stackSelection = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Spacing = 5
                };
                CheckBox rdSelection = new CheckBox
                {
                    Style = (Style)Application.Current.Resources["CheckBoxStyle"],
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                rdSelection.CheckChanged += AmountSelection_Changed;
                stackSelection.Children.Add(rdSelection);
                Label lblAmount = new Label
                {
                    Style = (Style)Application.Current.Resources["LabelStyle"],
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Span balanceSpan = new Span();
                // The currency format depends on the current culture, so a Balance of 25 shows as
                // "$25.00 due on" under US settings.
                balanceSpan.SetBinding(Span.TextProperty, new Binding("Balance", stringFormat: "{0:C} due on"));
                Span dueDateSpan = new Span();
                dueDateSpan.SetBinding(Span.TextProperty, new Binding("DueDate", stringFormat: "{0:MMM dd, yyyy}"));
                FormattedString amountText = new FormattedString();
                amountText.Spans.Add(balanceSpan);
                amountText.Spans.Add(new Span { Text = " " });
                amountText.Spans.Add(dueDateSpan);
                lblAmount.FormattedText = amountText;
                stackSelection.Children.Add(lblAmount);
                return stackSelection;
            });
        }

        private void AmountSelection_Changed(object sender, EventArgs e)
        {
            // Every row's checkbox is cleared and then the sender is checked again, so at most one
            // amount stays selected.
            foreach(StackLayout stack in PtpSchedule.Children)
            {
                CheckBox radio = stack.Children.FirstOrDefault(r => r.GetType() == typeof(CheckBox)) as CheckBox;
                radio.IsChecked = false;
            }
            CheckBox selectedItem = sender as CheckBox;
            selectedItem.IsChecked = true;

            // The selected balance is read from the binding context of the first Label in the
            // sender's row.
            viewModel.SelectedSchedule = (selectedItem.Parent as StackLayout).Children.OfType<Label>().FirstOrDefault().BindingContext as model.Balance;
        }

        private async void AddBillingInfoBtn_Clicked(object sender, EventArgs e)
        {
            // When IsSelectDetail is true, a scheduled amount must be picked; otherwise new card
            // and billing fields are required.
            if (viewModel.IsSelectDetail)
            {
                // Looks for a row whose checkbox is both visible and checked; null means nothing
                // is selected, so the page shows an error and stays put.
                if (PtpSchedule.Children.Cast<StackLayout>().FirstOrDefault(p => p.Children.FirstOrDefault(c => c.GetType() == typeof(CheckBox)).IsVisible && (p.Children.FirstOrDefault(c => c.GetType() == typeof(CheckBox)) as CheckBox).IsChecked) == null)
                {
                    lblError.Text = "Please select a Payment Amount";
                    lblError.TextColor = Color.Red;
                    return;
                }
            }
            else
            {
                // Only null text is rejected, so a field that was typed in and then cleared to an
                // empty string passes this check.
                if(NewCardNumber.Text == null || NewCardExpiration.Text == null || NewCardSecurity.Text == null)
                {
                    lblError.Text = "Please Enter a Card Number, Expiration Date, and Security Code to Proceed";
                    lblError.TextColor = Color.Red;
                    return;
                }
                if (BillingPortraitFirstName.Text == null || BillingPortraitLastName.Text == null || BillingStreet.Text == null || BillingCity.Text == null || BillingState.Text == null || BillingZip.Text == null)
                {
                    lblError.Text = "Please Enter a Billing Portrait and Address to Proceed";
                    lblError.TextColor = Color.Red;
                    return;
                }
            }

            // After the loading delay, both entry panels are hidden and the review panel is shown.
            await Task.Delay(Helpers.LoadingDelay);
            PtpPayment.IsVisible = false;
            MyPayment.IsVisible = false;
            PaymentReview.IsVisible = true;

        }

        private void NewCardBtn_Clicked(object sender, EventArgs e)
        {
            // Switches the billing button's validation to the new-card fields.
            viewModel.IsSelectDetail = false;
        }

        private void ExistingCardBtn_Clicked(object sender, EventArgs e)
        {
            // Switches the billing button's validation to the scheduled-amount selection.
            viewModel.IsSelectDetail = true;
        }

        private async void Submit_Clicked(object sender, EventArgs e)
        {
            await Task.Delay(Helpers.LoadingDelay);
            // The popup is removed first; the command is then started without being awaited, so
            // this handler returns before processing finishes.
            await this.Navigation.PopPopupAsync();
            viewModel.PtpProcessCommand.ExecuteAsync(null);
        }
    }
}
