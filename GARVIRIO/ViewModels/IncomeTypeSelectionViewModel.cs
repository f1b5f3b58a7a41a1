/*
 * Drives the income part of the signup wizard: first the choice between employment and benefits,
 * then a details page for either path. The two load messages copy values from `Utils.UserModel`
 * into the bound properties. Both save commands first call `CaliculatePayCycle`, which turns the
 * picker selections into the private pay-cycle fields. They then copy those fields into a
 * `PayCycleDto`, post it, reload the shared model and send "SignupSteps" with 8. The private
 * fields are only valid right after `CaliculatePayCycle` returns true, so that call must come
 * before the DTO is built.
 */
using GARVIRIO.Enums;
using GARVIRIO.Helpers;
using GARVIRIO.Models;
using GARVIRIO.Views;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARVIRIO.ViewModels
{
    public class IncomeTypeSelectionViewModel : BaseViewModel
    {
        /// <summary>
        /// Pay-cycle state written only by `CaliculatePayCycle` and read by the save commands. If
        /// the selection matches no case, these keep their old values. With the startup values,
        /// both dates fall on today, so the seven-day check in save fails and shows its alert.
        /// </summary>
        private string payCycleType = "Weekly";
        private int weekOfMonth = 0;
        private string dayOfWeek;
        private bool isThisWeek;
        private bool sameDate;
        private DateTime nextPaydate = DateTime.Now;
        private DateTime secondPaydate = DateTime.Now;

        private string _workPlace;
        private string _workJob;
        private string _workPhone;
        private string _receivePayment;
        private string _payCycleTypeSelection;
        private string _week2PickerSelection;
        private string _firstPaydaySelection;
        private string _secondPaydaySelection;
        private string _sameDateOrWeekSelection;
        private string _sameDateEveryMonthSelection;
        private string _monthWeekSelection;
        private string _whichDaySelection;
        /// <summary>
        /// -1 means nothing is picked. `WhichDaySelectionIndex` is cast straight to `DayOfWeek`, so
        /// the day picker must list Sunday as 0 through Saturday as 6.
        /// </summary>
        private int _whichDaySelectionIndex = -1;
        private int _monthWeekSelectionIndex = -1;
        /// <summary>
        /// 0 means yes and 1 means no, for both direct deposit and bankruptcy, as mapped in the
        /// loads and saves.
        /// </summary>
        private int _dirctDepSelection;
        private int _activeBankerSelection;

        public IncomeTypeSelectionViewModel()
        {
            MessagingCenter.Subscribe<RegistrationWizardViewModel, string>(this, "LoadBenefitsSteps", async (obj, load) =>
            {
                LoadAndBindBenefitsData();
            });

            MessagingCenter.Subscribe<RegistrationWizardViewModel, string>(this, "LoadEmployesSteps", async (obj, load) =>
            {
                LoadAndBindEmployesData();
            });
        }

        public string WorkPlace { get { return _workPlace; } set { SetProperty(ref _workPlace, value); } }
        public string WorkJob { get { return _workJob; } set { SetProperty(ref _workJob, value); } }
        public string WorkPhone { get { return _workPhone; } set { SetProperty(ref _workPhone, value); } }
        public string ReceivePayment { get { return _receivePayment; } set { SetProperty(ref _receivePayment, value); } }
        public string PayCycleTypeSelection { get { return _payCycleTypeSelection; } set { SetProperty(ref _payCycleTypeSelection, value); } }
        public string Week2PickerSelection { get { return _week2PickerSelection; } set { SetProperty(ref _week2PickerSelection, value); } }
        public string FirstPaydaySelection { get { return _firstPaydaySelection; } set { SetProperty(ref _firstPaydaySelection, value); } }
        public string SecondPaydaySelection { get { return _secondPaydaySelection; } set { SetProperty(ref _secondPaydaySelection, value); } }
        public string SameDateOrWeekSelection { get { return _sameDateOrWeekSelection; } set { SetProperty(ref _sameDateOrWeekSelection, value); } }
        public string SameDateEveryMonthSelection { get { return _sameDateEveryMonthSelection; } set { SetProperty(ref _sameDateEveryMonthSelection, value); } }
        public string MonthWeekSelection { get { return _monthWeekSelection; } set { SetProperty(ref _monthWeekSelection, value); } }
        public string WhichDaySelection { get { return _whichDaySelection; } set { SetProperty(ref _whichDaySelection, value); } }
        public int WhichDaySelectionIndex { get { return _whichDaySelectionIndex; } set { SetProperty(ref _whichDaySelectionIndex, value); } }
        public int MonthWeekSelectionIndex { get { return _monthWeekSelectionIndex; } set { SetProperty(ref _monthWeekSelectionIndex, value); } }
        public int DirctDepSelection { get { return _dirctDepSelection; } set { SetProperty(ref _dirctDepSelection, value); } }
        public int ActiveBankerSelection { get { return _activeBankerSelection; } set { SetProperty(ref _activeBankerSelection, value); } }

        public ICommand SelectedTypeCommand { get { return new Command<string>(ExecuteSelectedTypeCommand); } }
        public ICommand SaveBenefitsCommand { get { return new Command(ExecuteSaveBenefitsCommand); } }
        public ICommand SaveEmploymentCommand { get { return new Command(ExecuteSaveEmploymentCommand); } }
        public ICommand BackCommand { get { return new Command<string>(ExecuteBackCommand); } }

        private void LoadAndBindBenefitsData()
        {
            try
            {
                var userModel = Utils.UserModel;
                DirctDepSelection = userModel.HasDirectDeposit.Value ? 0 : 1;
                ActiveBankerSelection = userModel.FilingBankruptcy.Value ? 0 : 1;
                // A stored "1500.00" is shown as "1500". A value without ".00" is shown as stored.
                ReceivePayment = userModel.NetIncome.Contains(".00") ? userModel.NetIncome.Substring(0, userModel.NetIncome.Length - 3) : userModel.NetIncome;
                PayCycleTypeSelection = Utils.GetPayCycleFromEnum(userModel.PayCycle.payCycleType);
            }
            catch (Exception ex)
            {
                
            }
        }

        private void LoadAndBindEmployesData()
        {
            try
            {
                var userModel = Utils.UserModel;
                // This mirrors the benefits load, then adds the employer fields. An exception,
                // such as a null `HasDirectDeposit`, skips every line after it, the employer
                // fields included.
                DirctDepSelection = userModel.HasDirectDeposit.Value ? 0 : 1;
                ActiveBankerSelection = userModel.FilingBankruptcy.Value ? 0 : 1;
                ReceivePayment = userModel.NetIncome.Contains(".00") ? userModel.NetIncome.Substring(0, userModel.NetIncome.Length - 3) : userModel.NetIncome;
                PayCycleTypeSelection = Utils.GetPayCycleFromEnum(userModel.PayCycle.payCycleType);

                WorkPlace = userModel.Employer;
                WorkJob = userModel.Occupation;
                WorkPhone = userModel.WorkPhone;
            }
            catch (Exception ex)
            {
                                
            }
        }

        /// <summary>
        /// "Employed" is posted as "Employment", and every other value is posted as "Benefits". The
        /// step posted is at least 1.
        /// </summary>
        private async void ExecuteSelectedTypeCommand(string type)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                UserModel updateUserModel = new UserModel()
                {
                    AppID = Utils.UserModel.AppID,                    
                    EmploymentType = type == "Employed" ? "Employment" : "Benefits",
                    Step = Utils.UserModel.Step <= 1 ? 1 : Utils.UserModel.Step
                };

                bool didPost = await App.ServiceManager.NewCustomerPostApply(updateUserModel.AppID, updateUserModel) == "Success";

                if (didPost)
                {
                    UserModel userModel = await App.ServiceManager.ApplyGetAsync();

                    if (userModel != null)
                    {
                        Utils.UserModel = userModel;
                    }

                    // Only the exact value "Benefits" goes to the benefits page. Every other value
                    // goes to the income page.
                    int nextStep = type == "Benefits" ? (int)SignupStepsEnums.EmploymentBenefits : (int)SignupStepsEnums.EmploymentIncome;
                    MessagingCenter.Send<IncomeTypeSelectionViewModel, int>(this, "SignupSteps", nextStep);
                }
            }
            catch (Exception ex)
            {
                
            }
            // This is reached even after an exception, because the catch swallows it.
            IsBusy = false;
        }

        private async void ExecuteSaveBenefitsCommand()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;

                // On false, the pay-cycle code has already shown its own alert, if any, and
                // nothing is posted.
                bool successfull = CaliculatePayCycle();
                if (successfull)
                {
                    // The second payday must be at least seven days after the first, comparing
                    // dates only. A weekly cycle passes exactly: the next payday plus 7 equals the
                    // second.
                    if(nextPaydate.AddDays(7).Date > secondPaydate.Date)
                    {
                        await Application.Current.MainPage.DisplayAlert("Invalid Pay cycle", "Pay cycle dates must be a week distance.", "OK");
                        IsBusy = false;
                        return;
                    }

                    UserModel updateUserModel = new UserModel()
                    {
                        AppID = Utils.UserModel.AppID,                        
                        NetIncome = ReceivePayment,
                        HasDirectDeposit = DirctDepSelection == 0,
                        FilingBankruptcy = ActiveBankerSelection == 0,
                        PayCycle = new PayCycleDto
                        {
                            thisWeek = isThisWeek,
                            dayOfWeek = dayOfWeek,
                            payCycleType = payCycleType,
                            sameDate = sameDate,
                            nextPaydate = nextPaydate.ToString("MM/dd/yyyy"),
                            secondPaydate = secondPaydate.ToString("MM/dd/yyyy"),
                            weekOfMonth = weekOfMonth
                        },
                        Step = Utils.UserModel.Step <= 2 ? 2 : Utils.UserModel.Step
                    };

                    bool didPost = await App.ServiceManager.NewCustomerPostApply(Utils.UserModel.AppID, updateUserModel) == "Success";

                    if (didPost)
                    {
                        UserModel userModel = await App.ServiceManager.ApplyGetAsync();

                        if (userModel != null)
                        {
                            Utils.UserModel = userModel;
                        }

                        // After the reload, the wizard is sent to step 8.
                        MessagingCenter.Send<IncomeTypeSelectionViewModel, int>(this, "SignupSteps", 8);
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
            IsBusy = false;
        }

        private async void ExecuteSaveEmploymentCommand()
        {
            // These fields are checked before the busy guard and before any pay-cycle work. Net
            // income is not checked here.
            if (string.IsNullOrEmpty(WorkPlace) || string.IsNullOrEmpty(WorkJob) || string.IsNullOrEmpty(WorkPhone))
            {
                await Application.Current.MainPage.DisplayAlert("Invalid", "Invalid data, enter all required fields with valid values", "OK");
                return;
            }

            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                bool successfull = CaliculatePayCycle();
                if (successfull)
                {
                    if (nextPaydate.AddDays(7).Date > secondPaydate.Date)
                    {
                        await Application.Current.MainPage.DisplayAlert("Invalid Pay cycle", "Pay cycle dates must be a week distance.", "OK");
                        IsBusy = false;
                        return;
                    }

                    UserModel updateUserModel = new UserModel()
                    {
                        AppID = Utils.UserModel.AppID,
                        Employer = WorkPlace,
                        Occupation = WorkJob,
                        WorkPhone = Regex.Replace(WorkPhone, "[^0-9]", ""),
                        NetIncome = ReceivePayment,
                        HasDirectDeposit = DirctDepSelection == 0,
                        FilingBankruptcy = ActiveBankerSelection == 0,
                        PayCycle = new PayCycleDto
                        {
                            thisWeek = isThisWeek,
                            dayOfWeek = dayOfWeek,
                            payCycleType = payCycleType,
                            sameDate = sameDate,
                            nextPaydate = nextPaydate.ToString("MM/dd/yyyy"),
                            secondPaydate = secondPaydate.ToString("MM/dd/yyyy"),
                            weekOfMonth = weekOfMonth
                        },
                        Step = Utils.UserModel.Step <= 2 ? 2 : Utils.UserModel.Step
                    };

                    bool didPost = await App.ServiceManager.NewCustomerPostApply(Utils.UserModel.AppID, updateUserModel) == "Success";

                    if (didPost)
                    {
                        UserModel userModel = await App.ServiceManager.ApplyGetAsync();

                        if (userModel != null)
                        {
                            Utils.UserModel = userModel;
                        }

                        MessagingCenter.Send<IncomeTypeSelectionViewModel, int>(this, "SignupSteps", 8);
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
            // This runs after a successful post, a failed post or a swallowed exception alike.
            IsBusy = false;
        }

        private void ExecuteBackCommand(string step)
        {
            if (IsBusy)
                return;
            // Back always goes to step 5, whichever page is showing.
            MessagingCenter.Send<IncomeTypeSelectionViewModel, int>(this, "SignupSteps", 5);
        }
        #region Paydate Caliculation  

        /// <summary>
        /// Picks the branch from the pay-cycle text. It fills `payCycleType` with the enum name and
        /// sets both paydays, `dayOfWeek`, `sameDate` and `weekOfMonth`. Each missing selection
        /// shows an alert, clears `IsBusy` and returns false. The alerts are not awaited, so the
        /// method returns right away. Any other exception falls to the outer catch and returns
        /// false with no alert. Text that matches no case returns true without changing anything.
        /// </summary>
        private bool CaliculatePayCycle()
        {
            try
            {
                switch (PayCycleTypeSelection)
                {
                    case "Weekly":
                        payCycleType = PayCycleType.Weekly.ToString();

                        if (string.IsNullOrEmpty(WhichDaySelection))
                        {
                            Application.Current.MainPage.DisplayAlert("Failed", "Invalid day selection", "OK");
                            IsBusy = false;
                            return false;
                        }

                        dayOfWeek = WhichDaySelection;
                        // The next matching weekday comes from `CaliculatePaydaySelection`, and
                        // the second payday is exactly one week later.
                        nextPaydate = CaliculatePaydaySelection((int)PayCycleType.Weekly);
                        secondPaydate = nextPaydate.AddDays(7);
                        sameDate = false;
                        weekOfMonth = 0;
                        break;
                    case "Every two weeks":
                        payCycleType = PayCycleType.BiWeekly.ToString();

                        if (string.IsNullOrEmpty(Week2PickerSelection) || string.IsNullOrEmpty(WhichDaySelection))
                        {
                            Application.Current.MainPage.DisplayAlert("Failed", "Invalid Week or Day selection", "OK");
                            IsBusy = false;
                            return false;
                        }
                        // `isThisWeek` is set only in this branch, so it keeps any earlier value
                        // for the other cycles.
                        isThisWeek = Week2PickerSelection == "This Week" ? true : false;
                        dayOfWeek = WhichDaySelection;
                        nextPaydate = CaliculatePaydaySelection((int)PayCycleType.BiWeekly);
                        // The second payday is exactly 14 days after the first.
                        secondPaydate = nextPaydate.AddDays(14);

                        if (!isThisWeek)
                        {
                            // This pushes the date forward a week only when both its day and its
                            // month are lower than today's. A date in a later year is never moved.
                            if (nextPaydate.Day < DateTime.Now.Day)
                            {
                                if (nextPaydate.Month < DateTime.Now.Month && nextPaydate.Year <= DateTime.Now.Year)
                                {
                                    nextPaydate = nextPaydate.AddDays(7);
                                    secondPaydate = secondPaydate.AddDays(7);
                                }
                            }
                        }
                        sameDate = false;
                        weekOfMonth = 0;
                        break;
                    case "Twice per month":
                        payCycleType = PayCycleType.SemiMonthly.ToString();

                        if (string.IsNullOrEmpty(FirstPaydaySelection) || string.IsNullOrEmpty(SecondPaydaySelection))
                        {
                            Application.Current.MainPage.DisplayAlert("Failed", "Invalid Date selection", "OK");
                            IsBusy = false;
                            return false;
                        }

                        var now = DateTime.Now;

                        var convFirstPaydateValue = Convert.ToInt32(FirstPaydaySelection);
                        // A first day past the end of this month, such as 31 in April, throws. The
                        // outer catch then returns false without an alert.
                        nextPaydate = new DateTime(now.Year, now.Month, convFirstPaydateValue);

                        // When the first day has already passed, the pair rolls forward. For
                        // example, on the 20th with a first day of 15, the paydays become the last
                        // day of this month, then the 15th of next month.
                        if (SecondPaydaySelection.Contains("Last Day of the Month"))
                        {
                            int daysInMonth = DateTime.DaysInMonth(now.Year, now.Month);
                            secondPaydate = new DateTime(now.Year, now.Month, daysInMonth);

                            if(convFirstPaydateValue < DateTime.Now.Day)
                            {
                                var last = nextPaydate;
                                nextPaydate = secondPaydate;
                                secondPaydate = last.AddMonths(1);
                            }
                        }
                        else
                        {
                            var convSecondPaydateValue = Convert.ToInt32(SecondPaydaySelection);
                            try
                            {
                                secondPaydate = new DateTime(now.Year, now.Month, convSecondPaydateValue);

                                // When the first day has already passed, the pair rolls forward.
                                // For example, on the 20th with a first day of 5: a second day of
                                // 25 or 20 gives the 25th (or 20th) this month, then the 5th next
                                // month. A second day of 10 moves both dates a month, to the 5th
                                // and 10th of next month. If the first day is today or later, this
                                // month's order stays.
                                if (convFirstPaydateValue < DateTime.Now.Day)
                                {
                                    if(convSecondPaydateValue > DateTime.Now.Day)
                                    {
                                        var last = nextPaydate;
                                        nextPaydate = secondPaydate;
                                        secondPaydate = last.AddMonths(1);
                                    }
                                    else if (secondPaydate.Day == DateTime.Now.Day)
                                    {
                                        var last = nextPaydate;
                                        nextPaydate = secondPaydate;
                                        secondPaydate = last.AddMonths(1);
                                    }
                                    else
                                    {
                                        nextPaydate = nextPaydate.AddMonths(1);
                                        secondPaydate = secondPaydate.AddMonths(1);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An invalid second day shows a month-specific alert and the
                                // method returns false.
                                ShowRelivantError(now, convSecondPaydateValue);
                                IsBusy = false;
                                return false;
                            }                            
                        }

                        // The weekday name of the first payday, such as "Friday", is what gets
                        // posted.
                        dayOfWeek = nextPaydate.DayOfWeek.ToString();
                        sameDate = false;
                        weekOfMonth = 0;
                        break;
                    case "Monthly":
                        payCycleType = PayCycleType.Monthly.ToString();
                        dayOfWeek = string.Empty;

                        if (string.IsNullOrEmpty(SameDateOrWeekSelection))
                        {
                            Application.Current.MainPage.DisplayAlert("Failed", "Invalid PayCycle Selection", "OK");
                            IsBusy = false;
                            return false;
                        }

                        if (SameDateOrWeekSelection == "Same date every month")
                        {
                            if (string.IsNullOrEmpty(SameDateEveryMonthSelection))
                            {
                                Application.Current.MainPage.DisplayAlert("Failed", "Invalid Date selection", "OK");
                                IsBusy = false;
                                return false;
                            }

                            // Text that is not a number throws here, outside the inner try. The
                            // outer catch then returns false with no alert.
                            int dayOfMonth = Convert.ToInt32(SameDateEveryMonthSelection);
                            var firstDate = DateTime.Now;

                            try
                            {
                                // A day past the end of this month throws; the catch shows an
                                // alert and the method returns false.
                                var paydayThisMonth = new DateTime(firstDate.Year, firstDate.Month, dayOfMonth);

                                // For example, on the 20th a day of 10 gives the 10th of next
                                // month and the month after. A day of 20 counts today as the next
                                // payday.
                                if (dayOfMonth < DateTime.Now.Day)
                                {
                                    nextPaydate = paydayThisMonth.AddMonths(1);
                                    secondPaydate = paydayThisMonth.AddMonths(2);
                                }
                                else
                                {
                                    nextPaydate = paydayThisMonth;
                                    secondPaydate = paydayThisMonth.AddMonths(1);
                                }
                            }
                            catch (Exception ex)
                            {
                                ShowRelivantError(firstDate, dayOfMonth);
                                IsBusy = false;
                                return false;
                            }

                            sameDate = true;
                            weekOfMonth = 0;
                            dayOfWeek = nextPaydate.DayOfWeek.ToString();
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(MonthWeekSelection) || string.IsNullOrEmpty(WhichDaySelection))
                            {
                                Application.Current.MainPage.DisplayAlert("Failed", "Invalid Week or Day selection", "OK");
                                IsBusy = false;
                                return false;
                            }

                            // The branches below only choose the month that holds the next payday.
                            DayOfWeek selDay = (DayOfWeek)WhichDaySelectionIndex;
                            var paydayMonth = DateTime.Now;

                            var currentWeekOfMonth = Utils.GetWeekNumberOfMonth(DateTime.Now);

                            // If the current week number is above the selected index, the month
                            // depends on whether the selection text contains that week number. If
                            // it does, the weekday decides: a weekday earlier than today's moves
                            // to next month. If it does not, next month is used. A week number
                            // below the index keeps this month. An equal week number keeps this
                            // month only when the selected weekday is today or later.
                            if (currentWeekOfMonth > MonthWeekSelectionIndex)
                            {
                                if (MonthWeekSelection.Contains(currentWeekOfMonth.ToString()))
                                {
                                    if ((int)selDay < (int)DateTime.Now.DayOfWeek)
                                    {
                                        paydayMonth = DateTime.Now.AddMonths(1);
                                    }
                                    else
                                    {
                                        paydayMonth = DateTime.Now;
                                    }
                                }
                                else
                                {
                                    paydayMonth = DateTime.Now.AddMonths(1);
                                }
                            }
                            else if (currentWeekOfMonth < MonthWeekSelectionIndex)
                            {
                                paydayMonth = DateTime.Now;
                            }
                            else
                            {
                                var currentDay = (int)DateTime.Now.DayOfWeek;

                                if (currentDay <= WhichDaySelectionIndex)
                                {
                                    paydayMonth = DateTime.Now;
                                }
                                else
                                {
                                    paydayMonth = DateTime.Now.AddMonths(1);
                                }
                            }

                            // Picks the occurrence of the selected weekday at
                            // `MonthWeekSelectionIndex`, where 0 is the first. If the month has
                            // fewer occurrences, such as a fifth Friday, the index throws and the
                            // outer catch returns false.
                            var daysofCurrentMonth = Utils.AllDatesInMonth(paydayMonth).Where(i => i.DayOfWeek == selDay);
                            nextPaydate = daysofCurrentMonth.ToList()[MonthWeekSelectionIndex];

                            // The second payday is the same occurrence in the following month,
                            // found the same way.
                            var daysNextMonth = Utils.AllDatesInMonth(paydayMonth.AddMonths(1)).Where(i => i.DayOfWeek == selDay);
                            secondPaydate = daysNextMonth.ToList()[MonthWeekSelectionIndex];

                            sameDate = false;
                            // The posted week is 1-based, so index 2 is posted as 3.
                            weekOfMonth = MonthWeekSelectionIndex + 1;
                            dayOfWeek = WhichDaySelection;
                        }
                        break;
                    default:
                        break;
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the coming payday on `WhichDaySelectionIndex`, counted from now and keeping the
        /// current time of day. Same weekday: today, or a week on for a biweekly cycle with "Next
        /// Week". Earlier weekday: on a Wednesday (3) with Monday (1) picked, 1-3+7 gives 5 days,
        /// or 1-3+14 gives 12 for biweekly without "Next Week". Later weekday: on a Monday (1) with
        /// Friday (5) picked, 4 days, or 11 when "Next Week" is picked. That check does not look at
        /// the cycle type.
        /// </summary>
        private DateTime CaliculatePaydaySelection(int payCycle) // 3 - BiWeekly , 4 - Weekly
        {
            try
            {
                var current = DateTime.Now;
                var todayDayOfWeek = (int)current.DayOfWeek;
                var selectedDay = WhichDaySelectionIndex;
                if (todayDayOfWeek == selectedDay)
                {
                    current = payCycle == (int)PayCycleType.BiWeekly && Week2PickerSelection == "Next Week" ? DateTime.Now.AddDays(7) : DateTime.Now;
                }
                else if (todayDayOfWeek > selectedDay)
                {
                    var daysUntilPayday = selectedDay - todayDayOfWeek + (payCycle == (int)PayCycleType.BiWeekly && Week2PickerSelection != "Next Week" ? 14 : 7);
                    current = DateTime.Now.AddDays(daysUntilPayday);
                }
                else
                {
                    var daysUntilPayday = selectedDay - todayDayOfWeek;

                    if (Week2PickerSelection == "Next Week" && daysUntilPayday < 7)
                    {
                        daysUntilPayday += 7;
                    }
                    current = DateTime.Now.AddDays(daysUntilPayday);
                }

                return current;
            }
            catch (Exception)
            {
                // On any exception, the fallback is the current moment.
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Chooses the alert text from the month of `date`, and shows it without awaiting. February
        /// gives the 29 message in a leap year with a day over 29, and the 28 message otherwise.
        /// The 30-day months give the 30 message. Every other month gives the generic retry
        /// message.
        /// </summary>
        private void ShowRelivantError(DateTime date, int convDate)
        {
            switch (date.Month)
            {
                case 2:
                    if (Utils.FindIsLeapYear(date.Year) && convDate > 29)
                    {
                        Application.Current.MainPage.DisplayAlert("Invalid Date", "Select date 29 or below in the leap year", "OK");
                    }
                    else
                    {
                        Application.Current.MainPage.DisplayAlert("Invalid Date", "Select date 28 or below in the non leap year", "OK");
                    }
                    break;
                case 4:
                case 6:
                case 9:
                case 11:
                    Application.Current.MainPage.DisplayAlert("Invalid Date", "Select date 30 or below", "OK");
                    break;

                default:
                    Application.Current.MainPage.DisplayAlert("Invalid Date", "Date selection failed, try again", "OK");
                    break;
            }
        }
        #endregion
    }
}
