/*
 * Drives a popup that moves the user from choosing a card, to reviewing a generated payment plan,
 * to signing contract sections, by switching which stack is visible. Selecting a card rebuilds the
 * plan rows on screen and fills viewModel.PaymentPlanList in step, one entry per installment,
 * using SelectedCard and ptpProposal. The e-sign handler loads the contract before styling the
 * name inputs, and tapping a section label opens that section's contract in a web view. Radio
 * toggles count accepted sections and set viewModel.SignedDocs.
 */
using System;
using System.Threading.Tasks;
using Plugin.InputKit.Shared.Controls;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views
{
    public partial class ProposalsPaymentView : PopupPage
    {
        private void BtnCard_Select_Clicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            // SelectedCard must be set before the loop, because each plan entry takes its CardID
            // from it.
            SelectedCard = btn.CommandParameter as Models.CreditCard;

            lablHeader.Text = "Review Payment Plan";

            CreditCardStack.IsVisible = false;
            ReviewPlanStack.IsVisible = true;

            // Clearing first keeps a second card selection from stacking another set of rows under
            // the old ones.
            stackProposals.Children.Clear();
            stackProposals.Children.Add(new Label
            {
                Text = ("Setup "+viewModel.SelectedProposal.ToString()+" Payment of:"),
                FontSize = 17,
                TextColor = Color.White,
                BackgroundColor = (Color)Application.Current.Resources["SecondaryColor"],
                HorizontalTextAlignment = TextAlignment.Center,
                Padding=new Thickness(0,15,0,15)
            });

            // Reset together with the rows so the list always matches what is displayed.
            viewModel.PaymentPlanList.Clear();
            // SelectedProposal is used as the installment count, so ptpProposal.matrix needs at
            // least that many due dates.
            for (int i = 0; i < viewModel.SelectedProposal; i++)
            {
                var Grid = new Grid();
                Grid.RowDefinitions.Add(new RowDefinition());
                Grid.RowDefinitions.Add(new RowDefinition());
                Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                Grid.ColumnDefinitions.Add(new ColumnDefinition());
                Grid.Padding = new Thickness(15, 10, 15, 10);

                Grid.Children.Add(new ImageButton
                {
                    Source = "verification.png",
                    BackgroundColor = (Color)Application.Current.Resources["SecondaryColor"],
                    CornerRadius = 23,
                    HeightRequest = 45,
                    WidthRequest = 50
                }, 0, 0);
                // The icon just added is the last child, so this makes it span both the amount row
                // and the date row.
                Grid.SetRowSpan(Grid.Children[Grid.Children.Count - 1], 2);

                // The share is rounded to two decimals as text and parsed back for both the label
                // and the entry; owed 250 over 2 installments gives 125.00 each.
                string amount = (ptpProposal.owed / viewModel.SelectedProposal).ToString("n2");

                Grid.Children.Add(new Label { Style = (Style)Application.Current.Resources["LabelStyle"], FontAttributes = FontAttributes.Bold, Text = Convert.ToDecimal(amount).ToString("C2") }, 1, 0);
                Grid.Children.Add(new Label { Style = (Style)Application.Current.Resources["LabelStyle"], Text = ptpProposal.matrix[i].ToString("MMM dd, yyyy") }, 1, 1);

                stackProposals.Children.Add(Grid);

                // Draws a divider between rows but not after the last one.
                if ((i+1)<viewModel.SelectedProposal) {
                    stackProposals.Children.Add(new BoxView { BackgroundColor = Color.Gray, HeightRequest = 1 });
                }

                // Each entry mirrors the row above it, with the same amount and due date.
                viewModel.PaymentPlanList.Add(new Models.PaymentPlan()
                {
                    Action = 7, // System generate Payment Plan
                    Amount = Convert.ToDouble(amount),
                    CardID = SelectedCard.CardID,
                    DueDate = ptpProposal.matrix[i], 
                    LoanID = ptpProposal.loanID,
                    LoanType = "Payday",
                    Method = 9, // Debit_Card
                });
            }
        }

        /// <summary>
        /// Only switches stacks; the rows and PaymentPlanList remain until another card is
        /// selected.
        /// </summary>
        private void Review_Previous_Clicked(object sender, EventArgs e)
        {
            CreditCardStack.IsVisible = true;
            ReviewPlanStack.IsVisible = false;
        }

        private async void GotoESign_Clicked(object sender, EventArgs e)
        {
            ReviewPlanStack.IsVisible = false;
            SignPlanStack.IsVisible = true;

            // The signing stack is already shown, so it appears before the contract has finished
            // loading.
            await viewModel.GetPaymentContract();

            var style = new Syncfusion.XForms.TextInputLayout.LabelStyle
            {
                FontSize = 17
            };
            inputFName.HelperLabelStyle = style;
            inputLName.HelperLabelStyle = style;
        }
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var label = sender as Label;
            // Relies on the first gesture recognizer being the tap that carries the Section.
            var tap = label.GestureRecognizers[0] as TapGestureRecognizer;
            var section = tap.CommandParameter as Models.Section;
            await Navigation.PushAsync(new ContractPageWebView(section.contract));
        }

        private void RadioButton_Checked(object sender, EventArgs e)
        {
            try
            {
                Plugin.InputKit.Shared.Controls.RadioButton radioButton = (sender as Plugin.InputKit.Shared.Controls.RadioButton);
                if (radioButton.IsChecked==true)
                {
                    // Every entry added is the same "True" string, so only the count matters;
                    // SignedDocs becomes true once it equals the number of sections.
                    viewModel.SelectedList.Add(radioButton.IsChecked.ToString());
                    viewModel.SignedDocs = viewModel.SelectedList.Count == viewModel.SectionList.Count;
                }
                else
                {
                    // Unchecking drops one "True" entry, bringing the count back below the section
                    // total.
                    viewModel.SelectedList.Remove(bool.TrueString);
                    viewModel.SignedDocs = false;
                }

                var section = radioButton.CommandParameter as Models.Section;
                if (section!=null)
                {
                    // The section's own isChecked value is copied onto each of its options.
                    if (section.options != null && section.options.Count > 0)
                    {
                        section.options.ForEach(x =>
                        {
                            x.isChecked = section.isChecked;
                        });
                    }
                }
            }
            catch (Exception){ }
        }

        private async void PageScrollToDown()
        {
            // Android scrolls to an offset equal to stkMain's height, while other platforms wait
            // briefly and then scroll to stkMain's end.
            if (Device.RuntimePlatform == Device.Android)
            {
                await scrollView.ScrollToAsync(0, stkMain.Height, true);
            }
            else
            {
                await Task.Delay(10);
                await scrollView.ScrollToAsync(stkMain, ScrollToPosition.End, true);
            }
        }
    }

}
