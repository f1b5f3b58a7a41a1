/*
 * Shows a customer's loans in a Syncfusion data grid and opens a document page for the tapped
 * loan. The constructor rewrites each loan's type and completion fields in place, so the caller's
 * objects change too. It then binds a reversed copy of the list to the grid. The selection handler
 * reads the relabelled type to choose which document page to push.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GARVIRIO.Models;
using GARVIRIO.ViewModels;
using Syncfusion.SfDataGrid.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARVIRIO.Views.CustomerPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoanHistoryPage : ContentPage
    {
        public ObservableCollection<BasicLoan> LoanHistories { get; set; }
        

        public LoanHistoryPage(List<BasicLoan> loans)
        {
            InitializeComponent();

            // Turns "InterestBearing" into "Installment" for display. Because of this, the
            // selection handler sees "Installment" for these loans.
            loans.ForEach(m => 
                { 
                    if (m.LoanType == "InterestBearing")
                    {
                        m.LoanType = "Installment";
                    }
                });

            // Replaces CompletedOn with a status label, so the original value is lost. For
            // example, null becomes "Unpaid" and any non-null value becomes "Paid".
            loans.ForEach(m =>
            {
                if (m.CompletedOn == null)
                {
                    m.CompletedOn = "Unpaid";

                }
                else
                {
                    m.CompletedOn = "Paid";
                }
            });

            // The explicit generic call uses LINQ's Reverse, which yields a reversed copy and
            // leaves the caller's list order as it was. For example, loans [A, B, C] are shown as
            // C, B, A.
            LoanHistories = new ObservableCollection<BasicLoan>(loans.Reverse<BasicLoan>().ToArray());
            historyGrid.ItemsSource = LoanHistories;
            historyGrid.GridStyle.AlternatingRowColor = Color.LightGray;
            historyGrid.AlternationCount = 2;
        }

        private void historyGrid_SelectionChanging(object sender, GridSelectionChangingEventArgs e)
        {
            try
            {
                // Any exception here, such as AddedItems being empty, is caught below. The
                // selection still goes ahead, but no page opens.
                BasicLoan selectedItem = e.AddedItems[0] as BasicLoan;
                int id = selectedItem.LoanID;
                string loanType = selectedItem.LoanType;
                if (loanType == "Installment" || loanType == "InterestBearing" || loanType == "PreComputed" || loanType == "LineOfCredit")
                {
                    Navigation.PushAsync(new DocumentViewPage(id, loanType));
                }
                else if (loanType == "Payday")
                {
                    // Loan types that match neither branch open no page.
                    Navigation.PushAsync(new PayDayDocumentViewPage(id, loanType));
                }

            }
            catch (Exception)
            {
            }

        }

        private void historyGrid_AutoGeneratingColumn(object sender, AutoGeneratingColumnEventArgs e)
        {
            e.Column.HeaderFontAttribute = FontAttributes.Bold;
            e.Column.TextAlignment = TextAlignment.Center;
        }
    }
}
