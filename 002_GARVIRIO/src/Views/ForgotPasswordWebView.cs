using System;
using GARVIRIO.Services;

namespace GARVIRIO.Views
{
    /// <summary>
    /// The lender's forgot-password page; GARVIRIO_API_URL, when set, stands for the lender's host
    /// as it does for every service address.
    /// </summary>
    public class ForgotPasswordWebView : WebsiteWebView
    {
        public ForgotPasswordWebView() : base(Address())
        {
            Title = "Forgot Password";
        }

        static string Address()
        {
            var host = Environment.GetEnvironmentVariable("GARVIRIO_API_URL");
            return (string.IsNullOrEmpty(host) ? Constants.URL : host.TrimEnd('/')) + "/Pages/ForgotPassword.aspx";
        }
    }
}
