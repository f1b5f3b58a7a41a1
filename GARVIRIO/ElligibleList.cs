namespace GARVIRIO
{
    /// <summary>
    /// The eligibility item the loan-offer converters (Views/ApplyNewLoan.Layout.xaml.cs) test for:
    /// the members they read.
    /// </summary>
    public class ElligibleList
    {
        public string LoanTypeID { get; set; }
        public string HasActiveLoan { get; set; }
        public string Description { get; set; }
    }
}
