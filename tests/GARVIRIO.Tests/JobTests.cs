using System;
using System.Collections.Generic;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using Android.App;
using GARVIRIO.Droid;
using GARVIRIO.Helpers;
using GARVIRIO.ViewModels;
using GARVIRIO.Views;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace GARVIRIO.Tests
{
    /// <summary>
    /// stubs/LenderApi started on a free loopback port with the data file written here; the app is
    /// pointed at it with GARVIRIO_API_URL. Each job's tests derive their own with their data.
    /// </summary>
    public class LenderBackEnd : IDisposable
    {
        readonly Process process;
        readonly List<string> output = new List<string>();
        public string Url { get; }

        protected LenderBackEnd(string json)
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            var data = Path.GetTempFileName();
            File.WriteAllText(data, json);
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "LenderApi.dll"), "--urls", Url, "--data", data })
                start.ArgumentList.Add(arg);
            process = Process.Start(start);
            // Also when the app under test ends the test run with Environment.Exit.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Dispose();
            process.OutputDataReceived += (s, e) => { lock (output) output.Add(e.Data ?? ""); };
            process.BeginOutputReadLine();
            if (!SpinWait.SpinUntil(() => { lock (output) return output.Any(l => l.Contains("listening")); }, 30000))
                throw new TimeoutException("The lender back end did not start");
            Environment.SetEnvironmentVariable("GARVIRIO_API_URL", Url);
            Environment.SetEnvironmentVariable("GARVIRIO_SETTINGS_FILE", data + ".settings");
        }

        /// <summary>Pumps the app until the back end prints an SMS, and takes its code.</summary>
        public string Sms()
        {
            string line = null;
            Assert.True(MainLoop.RunUntil(() => { lock (output) return (line = output.FirstOrDefault(l => l.StartsWith("SMS to "))) != null && output.Remove(line); }, TimeSpan.FromSeconds(20)));
            return line.Substring(line.Length - 6);
        }

        /// <summary>What the back end now holds, read with the app's session.</summary>
        public JObject Get(string path)
        {
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Utils.AccessToken);
                return JObject.Parse(MainLoop.Wait(http.GetStringAsync(Url + path)));
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
        }
    }


    /// <summary>
    /// What a job's tests do as a person would: start the app through MainActivity, log in with the
    /// printed SMS code, press buttons, read the alerts and the popups shown over the pages.
    /// </summary>
    public abstract class JobTests
    {
        protected readonly LenderBackEnd lender;
        protected Login login;
        protected LoginViewModel vm;
        protected int alertsBefore;
        static readonly List<Page> popups = new List<Page>();

        protected JobTests(LenderBackEnd lender) => this.lender = lender;

        /// <summary>The popup on top, else the page shown.</summary>
        protected static Page Top => popups.LastOrDefault() ?? HeadlessPlatform.CurrentPage;

        protected static void Until(Func<bool> condition) => Assert.True(MainLoop.RunUntil(condition, TimeSpan.FromSeconds(20)));

        protected static IEnumerable<Element> All(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(All));

        protected static void Press(Button button) => ((IButtonController)button).SendClicked();

        protected AlertRecord LastAlert => HeadlessPlatform.Alerts.Skip(alertsBefore).Last();

        protected void Tap(string button)
        {
            Press(login.FindByName<Button>(button));
            Until(() => !vm.IsBusy);
        }

        protected void Enter(string entry, string text) => login.FindByName<Entry>(entry).Text = text;

        /// <summary>Starts the app as Android does, on Login.</summary>
        protected void Start()
        {
            alertsBefore = HeadlessPlatform.Alerts.Count;
            Activity.Start(typeof(MainActivity));
            popups.Clear();
            Application.Current.PageAppearing += (s, page) => { if (page is PopupPage) popups.Add(page); };
            Application.Current.PageDisappearing += (s, page) => popups.Remove(page);
            login = (Login)((NavigationPage)Application.Current.MainPage).CurrentPage;
            vm = (LoginViewModel)login.BindingContext;
            MainLoop.RunUntilIdle();
        }

        /// <summary>Starts the app; on Login: the e-mail, then "Send Code".</summary>
        protected void SendCode(string email)
        {
            Start();
            Enter("email", email);
            Tap("btnCode");
        }

        protected void LogIn(string email, string password)
        {
            SendCode(email);
            Enter("SmsCode", lender.Sms());
            Tap("btnCode");
            Enter("password", password);
            Tap("Sign_in");
        }

        protected DashboardTabbedPage SignedIn(string email, string password)
        {
            LogIn(email, password);
            var dashboard = Assert.IsType<DashboardTabbedPage>(((NavigationPage)Application.Current.MainPage).RootPage);
            Until(() => Utils.IsLoansLoaded);
            return dashboard;
        }

        /// <summary>Presses the visible button with this text on the popup or page on top.</summary>
        protected static void Press(string text) => Press(All(Top).OfType<Button>().First(b => b.Text == text && b.IsVisible));
    }
}
