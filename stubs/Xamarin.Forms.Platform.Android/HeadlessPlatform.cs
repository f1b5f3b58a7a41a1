// Stand-in for Xamarin.Forms' Android platform (the part that shows pages, runs navigation, answers alerts and creates
// renderers), headless. Every page that appears is printed as "[Page] <type> "<title>"", every alert and action sheet
// as "[Alert] ..." / "[ActionSheet] ..." with the answer given.
//
// Driver API for hosts and tests (all static; call from one thread, which becomes the main thread):
//   Xamarin.Forms.Forms.Init(context, bundle)         installs the platform (Android.App.Activity.Start/StartMainLauncher
//                                                    start an activity whose OnCreate does this and LoadApplication)
//   HeadlessPlatform.Load(app)                       what FormsAppCompatActivity.LoadApplication(app) does, for a host
//                                                    without an activity (after Forms.Init); a previous app's pages
//                                                    disappear, as when the activity is replaced
//   MainLoop.Run() / MainLoop.Quit()                  pump the main thread until Quit (the host's main)
//   MainLoop.RunUntil(() => cond, timeout) -> bool   pump until cond holds (true) or the timeout passes (false)
//   MainLoop.RunUntilIdle()                          drain pending work: pump until nothing ran for 200 ms
//   MainLoop.Wait(task)                              pump until the task completes; returns its result
//   HeadlessPlatform.Answers.Enqueue("No")           the next alert/action sheet is answered with this button text;
//                                                    when empty, an alert takes its accept button and an action sheet
//                                                    its first option. One-button alerts take no answer.
//   HeadlessPlatform.Alerts                          every alert and action sheet shown (title, message, buttons, answer)
//   HeadlessPlatform.CurrentPage                     the page on top of the screen (top modal, else the main page,
//                                                    through navigation and tabbed pages to the shown leaf)
//   HeadlessPlatform.ModalStack                      the modal pages, bottom first
//   HeadlessPlatform.Sleep() / Resume()              the app goes to the background / comes back (OnSleep / OnResume)
// For other stand-ins (e.g. a popup stack): HeadlessPlatform.Appear(page) / Disappear(page) raise a page's Appearing /
// Disappearing as the device would (and print it, create its renderers).
// A page whose Parent is the application and that is sent Appearing directly (IPageController.SendAppearing) is
// picked up too (printed, alerts answered, renderers made).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class AlertRecord
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public IReadOnlyList<string> Buttons { get; set; }
        public string Answer { get; set; }
    }

    public static class HeadlessPlatform
    {
        static readonly object s_subscriber = new object();
        static readonly List<Page> s_modals = new List<Page>();
        static readonly HashSet<Page> s_visible = new HashSet<Page>();
        static readonly ConditionalWeakTable<Element, object> s_hooked = new ConditionalWeakTable<Element, object>();
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> s_renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static readonly List<AlertRecord> s_alerts = new List<AlertRecord>();
        static readonly ModalNavigation s_navigation = new ModalNavigation();
        static bool s_initialized;
        static Application s_app;

        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        public static IReadOnlyList<AlertRecord> Alerts
        {
            get { lock (s_alerts) return s_alerts.ToArray(); }
        }

        public static IReadOnlyList<Page> ModalStack => s_modals.ToArray();

        /// <summary>The top modal page, else the main page.</summary>
        static Page TopPage => s_modals.Count > 0 ? s_modals[s_modals.Count - 1] : s_app?.MainPage;

        public static Page CurrentPage
        {
            get
            {
                var page = TopPage;
                while (page is IPageContainer<Page> container && container.CurrentPage != null)
                    page = container.CurrentPage;
                return page;
            }
        }

        internal static void Init()
        {
            if (s_initialized)
                return;
            s_initialized = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(s_subscriber, Page.AlertSignalName, (page, args) => OnAlert(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(s_subscriber, Page.ActionSheetSignalName, (page, args) => OnActionSheet(args));
        }

        public static void Load(Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init() before LoadApplication()");
            if (s_app != null)
            {
                // The previous app's activity is replaced: its pages leave the screen.
                LeaveScreen();
                s_app.PropertyChanging -= OnAppPropertyChanging;
                s_app.PropertyChanged -= OnAppPropertyChanged;
                s_app.DescendantAdded -= OnDescendantAdded;
                s_app.PageAppearing -= OnAppPageAppearing;
            }
            s_modals.Clear();
            s_visible.Clear();
            s_app = application;
            Application.Current = application;
            application.NavigationProxy.Inner = s_navigation;
            application.PropertyChanging += OnAppPropertyChanging;
            application.PropertyChanged += OnAppPropertyChanged;
            application.DescendantAdded += OnDescendantAdded;
            application.PageAppearing += OnAppPageAppearing;
            MainLoop.Post(() =>
            {
                application.SendStart();
                if (application.MainPage != null)
                    Appear(application.MainPage);
            });
        }

        public static void Sleep() => s_app?.SendSleep();

        public static void Resume() => s_app?.SendResume();

        /// <summary>Raises the page's Appearing (and its shown child's) as the device does when it comes on screen.</summary>
        public static void Appear(Page page)
        {
            Attach(page);
            page.SendAppearing();
        }

        /// <summary>Raises the page's Disappearing (and its shown child's) as the device does when it leaves the screen.</summary>
        public static void Disappear(Page page) => page.SendDisappearing();

        static void OnAppPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
                LeaveScreen();
        }

        /// <summary>The modal pages and the main page disappear, top first.</summary>
        static void LeaveScreen()
        {
            for (int i = s_modals.Count - 1; i >= 0; i--)
                s_modals[i].SendDisappearing();
            s_modals.Clear();
            s_app.MainPage?.SendDisappearing();
        }

        static void OnAppPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) && s_app.MainPage != null)
                Appear(s_app.MainPage);
        }

        static void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            Attach(e.Element);
            // An element added to a page on screen is shown at once.
            var page = e.Element.Parent;
            while (page != null && !(page is Page))
                page = page.Parent;
            if (page is Page shown && s_visible.Contains(shown) && !(e.Element is Page))
                CreateRenderers(e.Element);
        }

        /// <summary>Hooks the element and its logical descendants: pages report appearing, navigation and tabs raise it.</summary>
        static void Attach(Element element)
        {
            if (s_hooked.TryGetValue(element, out _))
                return;
            s_hooked.Add(element, null);
            if (element.Parent == null && !(element is Application))
                element.DescendantAdded += OnDescendantAdded;

            if (element is Page page)
            {
                ((IVisualElementController)page).IsPlatformEnabled = true;
                page.Appearing += OnPageAppearing;
                page.Disappearing += OnPageDisappearing;
            }
            if (element is NavigationPage navigationPage)
            {
                navigationPage.Pushed += OnPushed;
                navigationPage.Popped += OnPopped;
                navigationPage.PoppedToRoot += OnPoppedToRoot;
            }
            if (element is MultiPage<Page> multiPage)
            {
                multiPage.PropertyChanging += OnTabChanging;
                multiPage.CurrentPageChanged += OnTabChanged;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToArray())
                Attach(child);
        }

        static void OnPageAppearing(object sender, EventArgs e)
        {
            var page = (Page)sender;
            s_visible.Add(page);
            Console.WriteLine("[Page] " + page.GetType().FullName + " \"" + page.Title + "\"");
            CreateRenderers(page);
        }

        /// <summary>A page below the application that appeared without being hooked (e.g. a popup given the application as parent).</summary>
        static void OnAppPageAppearing(object sender, Page page)
        {
            if (s_hooked.TryGetValue(page, out _))
                return;
            Attach(page);
            OnPageAppearing(page, EventArgs.Empty);
        }

        static void OnPageDisappearing(object sender, EventArgs e) => s_visible.Remove((Page)sender);

        static void OnPushed(object sender, NavigationEventArgs e)
        {
            var navigationPage = (NavigationPage)sender;
            if (!s_visible.Contains(navigationPage))
                return;
            var stack = navigationPage.Navigation.NavigationStack;
            if (stack.Count > 1)
                stack[stack.Count - 2].SendDisappearing();
            Appear(e.Page);
        }

        static void OnPopped(object sender, NavigationEventArgs e)
        {
            var navigationPage = (NavigationPage)sender;
            if (!s_visible.Contains(navigationPage))
                return;
            e.Page.SendDisappearing();
            if (navigationPage.CurrentPage != null)
                Appear(navigationPage.CurrentPage);
        }

        static void OnPoppedToRoot(object sender, NavigationEventArgs e)
        {
            var navigationPage = (NavigationPage)sender;
            if (!s_visible.Contains(navigationPage))
                return;
            if (e is PoppedToRootEventArgs popped)
                foreach (var page in popped.PoppedPages)
                    page.SendDisappearing();
            if (navigationPage.CurrentPage != null)
                Appear(navigationPage.CurrentPage);
        }

        static void OnTabChanging(object sender, PropertyChangingEventArgs e)
        {
            var multiPage = (MultiPage<Page>)sender;
            if (e.PropertyName == nameof(MultiPage<Page>.CurrentPage) && s_visible.Contains(multiPage))
                multiPage.CurrentPage?.SendDisappearing();
        }

        static void OnTabChanged(object sender, EventArgs e)
        {
            var multiPage = (MultiPage<Page>)sender;
            if (s_visible.Contains(multiPage) && multiPage.CurrentPage != null)
                Appear(multiPage.CurrentPage);
        }

        /// <summary>Creates the registered renderer ([assembly: ExportRenderer]) of each element shown on the page.</summary>
        static void CreateRenderers(Element element)
        {
            if (element is VisualElement visual && !(element is Page) && !s_renderers.TryGetValue(visual, out _))
            {
                var rendererType = Registrar.Registered.GetHandlerTypeForObject(visual);
                if (rendererType != null && typeof(IVisualElementRenderer).IsAssignableFrom(rendererType))
                {
                    var ctor = rendererType.GetConstructor(new[] { typeof(global::Android.Content.Context) });
                    var renderer = (IVisualElementRenderer)(ctor != null
                        ? ctor.Invoke(new object[] { Forms.Context })
                        : Activator.CreateInstance(rendererType));
                    s_renderers.Add(visual, renderer);
                    renderer.SetElement(visual);
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToArray())
            {
                if (!(child is Page))
                    CreateRenderers(child);
            }
        }

        static string NextAnswer(string fallback) => Answers.TryDequeue(out var answer) ? answer : fallback;

        static void OnAlert(AlertArguments args)
        {
            var buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToArray();
            var answer = args.Accept == null ? args.Cancel : NextAnswer(args.Accept);
            Record(new AlertRecord { Title = args.Title, Message = args.Message, Buttons = buttons, Answer = answer }, "[Alert] ");
            MainLoop.Post(() => args.SetResult(args.Accept != null && answer == args.Accept));
        }

        static void OnActionSheet(ActionSheetArguments args)
        {
            var options = (args.Buttons ?? Enumerable.Empty<string>()).ToList();
            var buttons = options.Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).ToArray();
            var answer = NextAnswer(buttons.FirstOrDefault());
            Record(new AlertRecord { Title = args.Title, Message = null, Buttons = buttons, Answer = answer }, "[ActionSheet] ");
            MainLoop.Post(() => args.SetResult(answer));
        }

        static void Record(AlertRecord alert, string prefix)
        {
            lock (s_alerts)
                s_alerts.Add(alert);
            Console.WriteLine(prefix + alert.Title + (alert.Message != null ? ": " + alert.Message : "")
                + " [" + string.Join("] [", alert.Buttons) + "] -> " + alert.Answer);
        }

        /// <summary>The application's navigation on Android: modal pages over the main page; page stacks need a NavigationPage.</summary>
        class ModalNavigation : INavigation
        {
            public IReadOnlyList<Page> ModalStack => s_modals.ToArray();

            public IReadOnlyList<Page> NavigationStack => new Page[0];

            public Task PushModalAsync(Page page) => PushModalAsync(page, true);

            public Task PushModalAsync(Page page, bool animated)
            {
                var beneath = TopPage;
                s_modals.Add(page);
                page.NavigationProxy.Inner = this;
                beneath?.SendDisappearing();
                Appear(page);
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync() => PopModalAsync(true);

            public Task<Page> PopModalAsync(bool animated)
            {
                if (s_modals.Count == 0)
                    throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
                var page = s_modals[s_modals.Count - 1];
                s_modals.RemoveAt(s_modals.Count - 1);
                page.SendDisappearing();
                var beneath = TopPage;
                if (beneath != null)
                    Appear(beneath);
                return Task.FromResult(page);
            }

            static Exception NeedsNavigationPage(string method) =>
                new InvalidOperationException(method + " is not supported globally on Android, please use a NavigationPage.");

            public void InsertPageBefore(Page page, Page before) => throw NeedsNavigationPage(nameof(InsertPageBefore));

            public Task<Page> PopAsync() => throw NeedsNavigationPage(nameof(PopAsync));

            public Task<Page> PopAsync(bool animated) => throw NeedsNavigationPage(nameof(PopAsync));

            public Task PopToRootAsync() => throw NeedsNavigationPage(nameof(PopToRootAsync));

            public Task PopToRootAsync(bool animated) => throw NeedsNavigationPage(nameof(PopToRootAsync));

            public Task PushAsync(Page page) => throw NeedsNavigationPage(nameof(PushAsync));

            public Task PushAsync(Page page, bool animated) => throw NeedsNavigationPage(nameof(PushAsync));

            public void RemovePage(Page page) => throw NeedsNavigationPage(nameof(RemovePage));
        }
    }
}
