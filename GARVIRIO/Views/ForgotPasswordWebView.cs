using GARVIRIO.Services;

namespace GARVIRIO.Views
{
    /// <summary>
    /// The lender's forgot-password page; GARVIRIO_API_URL, when set, stands for the lender's host
    /// as it does for every service address.
    /// </summary>
    public class ForgotPasswordWebView : WebsiteWebView
    {
        public ForgotPasswordWebView() : base(RestService.Address(Constants.URL + "/Pages/ForgotPassword.aspx"))
        {
            Title = "Forgot Password";
        }
    }
}
