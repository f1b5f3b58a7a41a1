using System.Threading.Tasks;
using GARVIRIO.Helpers;
using GARVIRIO.Models;

namespace GARVIRIO.ViewModels.CustomerPages
{
    /// <summary>
    /// The notification settings page's view model: saves Utils.NotifModel, the settings the page
    /// edits.
    /// </summary>
    public class DashboardViewModel : BaseViewModel
    {
        public DashboardViewModel()
        {
            // The page copies the token from NotifModel on every switch, so a model must exist
            // when the customer's saved settings have not been read (e.g. from Login).
            if (Utils.NotifModel == null)
                Utils.NotifModel = new NotificationsModel { token = Settings.NotificationsToken };
        }

        /// <summary>
        /// Saves the signed-in customer's settings, or this device's when nobody is signed in.
        /// </summary>
        public async Task PutNotifications()
        {
            IsBusy = true;
            if (string.IsNullOrEmpty(Utils.AccessToken) && string.IsNullOrEmpty(Settings.Key))
                await App.ServiceManager.PutNonCustomerNotifications(Utils.NotifModel);
            else
                await App.ServiceManager.PutNotifications(Utils.NotifModel);
            IsBusy = false;
        }
    }
}
