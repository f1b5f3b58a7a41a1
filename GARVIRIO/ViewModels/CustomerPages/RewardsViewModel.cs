/*
 * Drives the rewards screen: loads points and history, pages the history by five, and reveals
 * redeem tiers by points. It copies the referral code and link to the clipboard. InitializeRewards
 * fetches rewards in the background, then posts a one-time enrolment award when Settings says
 * rewards are not yet enabled. Redeeming runs a military check and reads the shared
 * Utils.Eligibilities. When a loan is allowed, it stores a tier promo code in Utils.PromoCode and
 * opens ApplyNewLoan. Otherwise it shows the ineligibility reason with any markup cut off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.Models.LOC.Enums;
using GARVIRIO.Models.Rewards;
using GARVIRIO.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels.CustomerPages
{
    public class RewardsViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts at 1 and is replaced only when history is non-empty, so an empty history keeps
        /// one page.
        /// </summary>
        private int _pageCount = 1;
        private int _totalRewards;
        private string _rewardCode;
        private string _rewardURL;
        private RewardsData _rewardsData;
        private bool _isPointsCardsShow;
        /// <summary>
        /// These tier flags are only set to true, by the points thresholds in GetRewardsForUser.
        /// </summary>
        private bool _isRedeem1KVisible;
        private bool _isRedeem2KVisible;
        private bool _isRedeem3KVisible;
        private bool _isRedeem4KVisible;
        public Command CopyRewardsCodeCommand { get; private set; }
        public Command CopyRewardsURLCommand { get; private set; }
        public Command PointsCardShowCommand { get; private set; }
        public Command<string> RedeemCommand { get; private set; }
        public RewardsViewModel()
        {
            // Each command wraps a method below; RedeemCommand passes its string parameter
            // through.
            CopyRewardsCodeCommand = new Command(ExecuteCopyRewardsCodeCommand);
            CopyRewardsURLCommand = new Command(ExecuteCopyRewardsURLCommand);
            PointsCardShowCommand = new Command(ExecutePointsCardShowCommand);
            RedeemCommand = new Command<string>(ExecuteRedeemCommand);
        }

        public bool IsRedeem1KVisible { get => _isRedeem1KVisible; set => SetProperty(ref _isRedeem1KVisible, value); }
        public bool IsRedeem2KVisible { get => _isRedeem2KVisible; set => SetProperty(ref _isRedeem2KVisible, value); }
        public bool IsRedeem3KVisible { get => _isRedeem3KVisible; set => SetProperty(ref _isRedeem3KVisible, value); }
        public bool IsRedeem4KVisible { get => _isRedeem4KVisible; set => SetProperty(ref _isRedeem4KVisible, value); }
        public string RewardCode { get => _rewardCode; set => SetProperty(ref _rewardCode, value); }
        public string RewardURL { get => _rewardURL; set => SetProperty(ref _rewardURL, value); }
        public int TotalRewards { get => _totalRewards; set => SetProperty(ref _totalRewards, value); }
        public bool IsPointsCardsShowards { get => _isPointsCardsShow; set => SetProperty(ref _isPointsCardsShow, value); }
        public RewardsData RewardsData { get => _rewardsData; set => SetProperty(ref _rewardsData, value); }

        public int PageCount { get => _pageCount; set => SetProperty(ref _pageCount, value); }

        /// <summary>
        /// SetTextAsync is not awaited, so the 100 ms vibration answers the tap without waiting for
        /// the copy to finish.
        /// </summary>
        internal void ExecuteCopyRewardsCodeCommand()
        {
            Clipboard.SetTextAsync(RewardCode);
            Vibration.Vibrate(TimeSpan.FromMilliseconds(100));
        }
        internal void ExecuteCopyRewardsURLCommand()
        {
            Clipboard.SetTextAsync(RewardURL);
            Vibration.Vibrate(TimeSpan.FromMilliseconds(100));
        }
        internal void ExecutePointsCardShowCommand()
        {
            IsPointsCardsShowards = !IsPointsCardsShowards;
        }

        /// <summary>
        /// Returns at once: the work runs on a started task that is never awaited, so RewardsData
        /// may still be empty when this returns. Enrolment comes after the fetch because
        /// AddRewardsForUser reads RewardsData.
        /// </summary>
        internal void InitializeRewards(Customer customer)
        {
            var t = new Task(
                async () => 
                {
                    await GetRewardsForUser(customer);
                    if(Settings.IsRewardsEnabled == false)
                    {
                        await AddRewardsForUser();
                    }
                });
            t.Start();
        }

        /// <summary>
        /// Fills points, tier flags and page count from the service, then sets the referral code
        /// and link whether or not rewards came back.
        /// </summary>
        internal async Task GetRewardsForUser(Customer customer)
        {
            RewardsData = await App.ServiceManager.GetRewards(customer.PowerID);
            if(RewardsData != null)
            {
                if(RewardsData.History != null && RewardsData.History.Count > 0)
                {
                    // Five history entries per page, rounded up. For 12 entries, 12 / 5 = 2 full
                    // pages with a remainder of 2, so 3 pages; 10 entries give exactly 2.
                    var lastPageRemainder = RewardsData.History.Count % 5;
                    var pages = RewardsData.History.Count / 5;
                    PageCount = pages + (lastPageRemainder == 0 ? 0 : 1);
                }
                TotalRewards = RewardsData.CurrentPoints;
                // Tiers are cumulative: 2500 points reveal the 1K and 2K buttons, 4000 or more
                // reveal all four, and below 1000 none is set.
                if (TotalRewards >= 4000)
                {
                    IsRedeem1KVisible = true;
                    IsRedeem2KVisible = true;
                    IsRedeem3KVisible = true;
                    IsRedeem4KVisible = true;
                }
                else if (TotalRewards >= 3000)
                {
                    IsRedeem1KVisible = true;
                    IsRedeem2KVisible = true;
                    IsRedeem3KVisible = true;
                }
                else if (TotalRewards >= 2000)
                {
                    IsRedeem1KVisible = true;
                    IsRedeem2KVisible = true;
                }
                else if (TotalRewards >= 1000)
                {
                    IsRedeem1KVisible = true;
                }
            }                              
            

            // Taken from the cached customer's referral code. The link below reads the backing
            // field just assigned, so it always matches RewardCode.
            RewardCode = Utils.CustomerInfo.ReferralCode;
            RewardURL = "https://www.harborlending.example/" + _rewardCode;
        }

        /// <summary>
        /// Posts the enrolment award only for a customer with history. IsRewardsEnabled is set only
        /// on a true result, so a skipped or failed award is tried again on the next
        /// InitializeRewards.
        /// </summary>
        private async Task AddRewardsForUser()
        {
            if (RewardsData != null && RewardsData.History != null && RewardsData.History.Count > 0)
            {
                // The award is tied to the PowerID returned with the rewards, not to a loan.
                RewardsDto rewardTransaction = new RewardsDto { PointsID = 11, PowerID = RewardsData.PowerID, LoanID = null, TypeID = null };
                var result = await App.ServiceManager.AddRewards(rewardTransaction);
                if (result == true)
                {
                    Settings.IsRewardsEnabled = true;
                }
            }            
        }

        /// <summary>
        /// points arrives as tier text from the command parameter, such as "2000", and only selects
        /// the promo code.
        /// </summary>
        async void ExecuteRedeemCommand(string points)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;

            // Only a non-null check result leads to the eligibility review; a null result just
            // clears IsBusy with no message.
            var militaryRes = await App.ServiceManager.GetMilitaryCheckAsync();

            if (militaryRes != null)
            {
                // Exactly one cached eligibility is handled here. Two or more go to the next
                // branch, where only the first two are read, and none falls to the generic
                // refusal.
                if(Utils.Eligibilities.Count == 1)
                {
                    if (!String.IsNullOrEmpty(Utils.Eligibilities[0].ineligibleReason))
                    {
                        // A reason about the home or cell phone number gets a hint to update the
                        // profile appended; other reasons are shown unchanged.
                        string message = Utils.Eligibilities[0].ineligibleReason.Contains("home or cell phone number") ? Utils.Eligibilities[0].ineligibleReason + " Please update your profile" : Utils.Eligibilities[0].ineligibleReason;
                        await App.Current.MainPage.DisplayAlert("Invalid!", message, "OK");
                        IsBusy = false;
                        return;
                    }
                    var eligibility = Utils.Eligibilities[0];
                    var loanType = eligibility.loanProduct.LoanType;
                    if (eligibility.isEligible)
                    {
                        if (!String.IsNullOrEmpty(eligibility.ineligibleReason))
                        {
                            string message = eligibility.ineligibleReason;
                            // Text from '<' onward is not shown. Substring stops at markupIndex -
                            // 1, which also drops the character just before '<'.
                            var markupIndex = message.IndexOf('<');
                            if (markupIndex >= 0)
                            {
                                var splittedMessage = message.Substring(0, markupIndex - 1);
                                await App.Current.MainPage.DisplayAlert("Sorry!", splittedMessage, "OK");
                            }
                            else
                            { 
                                await App.Current.MainPage.DisplayAlert("Sorry!", eligibility.ineligibleReason, "OK");
                            }
                            IsBusy = false;
                            return;
                        }
                        // The promo code is stored in the shared Utils.PromoCode before
                        // ApplyNewLoan is pushed with this eligibility's loan type.
                        SetRedeemPromoCode(points);
                        await App.Current.MainPage.Navigation.PushAsync(new ApplyNewLoan(loanType));
                    }
                    else if (!eligibility.isEligible)
                    {

                        // An ineligible entry without a reason gets the generic refusal text.
                        string message = String.IsNullOrEmpty(eligibility.ineligibleReason) ? "You are not eligible for new loan" : eligibility.ineligibleReason;
                        // Interest-bearing loans get a plain alert; other types may offer a route
                        // to the contact page.
                        if (loanType == LoanType.InterestBearing)
                        {
                            var markupIndex = message.IndexOf('<');
                            if (markupIndex >= 0)
                            {
                                var splittedMessage = message.Substring(0, markupIndex - 1);
                                await App.Current.MainPage.DisplayAlert("Sorry!", splittedMessage, "OK");
                            } 
                            else
                            {
                                await App.Current.MainPage.DisplayAlert("Sorry!", message, "OK");
                            }
                        }
                        else
                        {
                            var markupIndex = message.IndexOf('<');
                            if (markupIndex >= 0)
                            {
                                var splittedMessage = message.Substring(0, markupIndex - 1);
                                // Example: in "Call us or <a>", '<' sits at index 11, so
                                // Substring(0, 10) gives "Call us or". That ends with "or", so an
                                // action sheet offering "Contact Us" replaces the alert.
                                if (splittedMessage.EndsWith("or"))
                                {
                                    var actionSheetRes = await App.Current.MainPage.DisplayActionSheet("Sorry", "Cancel", null, splittedMessage + " click below", "Contact Us");
                                    // Only the "Contact Us" choice opens ContactPage, as a modal;
                                    // Cancel does nothing more.
                                    if (actionSheetRes == "Contact Us")
                                    {
                                        await App.Current.MainPage.Navigation.PushModalAsync(new ContactPage());
                                    }
                                }
                                else
                                    await App.Current.MainPage.DisplayAlert("Sorry!", splittedMessage, "OK");
                            }
                            else
                            {
                                await App.Current.MainPage.DisplayAlert("Sorry!", message, "OK");
                            }
                        }
                    }
                    else
                    {
                        await App.Current.MainPage.DisplayAlert("Sorry!", "You are not eligible for new loan", "OK");
                    }
                }
                else if(Utils.Eligibilities.Count > 1)
                {
                    // Only the first two entries are checked. A reason on either stops the flow
                    // with that reason, and the first entry's reason takes precedence.
                    if(!String.IsNullOrEmpty(Utils.Eligibilities[0].ineligibleReason) || !String.IsNullOrEmpty(Utils.Eligibilities[1].ineligibleReason))
                    {
                        string message = !String.IsNullOrEmpty(Utils.Eligibilities[0].ineligibleReason) ? Utils.Eligibilities[0].ineligibleReason : Utils.Eligibilities[1].ineligibleReason;
                        var splittedIneligibilityMsg = message.Contains("home or cell phone number") ? message + " Please update your profile" : message;
                        await App.Current.MainPage.DisplayAlert("Invalid!", splittedIneligibilityMsg, "OK");
                        IsBusy = false;
                        return;
                    }

                    var firstEligibility = Utils.Eligibilities[0];
                    // The loan type always comes from the first entry, even when only the second
                    // is eligible.
                    var firstLoanType = firstEligibility.loanProduct.LoanType;
                    var secondEligibility = Utils.Eligibilities[1];

                    if (String.IsNullOrEmpty(firstEligibility.ineligibleReason) || String.IsNullOrEmpty(secondEligibility.ineligibleReason) || firstEligibility.isEligible || secondEligibility.isEligible)
                    {
                        // Either entry being eligible is enough to redeem.
                        if(firstEligibility.isEligible || secondEligibility.isEligible)
                        {
                            SetRedeemPromoCode(points);
                            await App.Current.MainPage.Navigation.PushAsync(new ApplyNewLoan(firstLoanType));
                        }
                        else
                        {
                            // A reason on either entry already returned above, so both reasons are
                            // empty here and the generic text is the message used.
                            string message = !String.IsNullOrEmpty(firstEligibility.ineligibleReason) ? firstEligibility.ineligibleReason : !String.IsNullOrEmpty(secondEligibility.ineligibleReason) ? secondEligibility.ineligibleReason : "You are not eligible for new loan";
                            var markupIndex = message.IndexOf('<');
                            if (markupIndex >= 0)
                            {
                                var splittedMessage = message.Substring(0, markupIndex - 1);
                                if (splittedMessage.EndsWith("or"))
                                {
                                    var actionSheetRes = await App.Current.MainPage.DisplayActionSheet("Sorry", "Cancel", null, splittedMessage + " click below", "Contact Us");
                                    if (actionSheetRes == "Contact Us")
                                    {
                                        await App.Current.MainPage.Navigation.PushModalAsync(new ContactPage());
                                    }
                                }
                                else
                                {
                                    await App.Current.MainPage.DisplayAlert("Sorry!", splittedMessage, "OK");
                                }
                            }
                            else
                            {
                                await App.Current.MainPage.DisplayAlert("Sorry!", message, "OK");
                            }
                        }
                    }
                    else
                    {
                        // Same markup trimming as above, using whichever entry carries a reason.
                        string message = !String.IsNullOrEmpty(firstEligibility.ineligibleReason) ? firstEligibility.ineligibleReason : secondEligibility.ineligibleReason;
                        var markupIndex = message.IndexOf('<');
                        if (markupIndex >= 0)
                        {
                            var splittedMessage = message.Substring(0, markupIndex - 1);
                            if (splittedMessage.EndsWith("or"))
                            {
                                var actionSheetRes = await App.Current.MainPage.DisplayActionSheet("Sorry", "Cancel", null, splittedMessage + " click below", "Contact Us");
                                if (actionSheetRes == "Contact Us")
                                {
                                    await App.Current.MainPage.Navigation.PushModalAsync(new ContactPage());
                                }
                            }
                            else
                                await App.Current.MainPage.DisplayAlert("Sorry!", splittedMessage, "OK");
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert("Sorry!", message, "OK");
                        }
                    }
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("Sorry!", "You are not eligible for new loan", "OK");
                }
            }
            // Reached after every branch that does not return early, so the busy flag is cleared
            // for the next tap.
            IsBusy = false;
        }

        /// <summary>
        /// Maps tier text to a promo code name; any other value, including null, sets
        /// Utils.PromoCode to an empty string.
        /// </summary>
        private void SetRedeemPromoCode(string points)
        {
            switch(points)
            {
                case "1000":
                    Utils.PromoCode = "Elite";
                    break;
                case "2000":
                    Utils.PromoCode = "Celebrity";
                    break;
                case "3000":
                    Utils.PromoCode = "A-List";
                    break;
                case "4000":
                    Utils.PromoCode = "Superstar";
                    break;
                default:
                    Utils.PromoCode = string.Empty;
                    break;
            }
        }
    }
}
