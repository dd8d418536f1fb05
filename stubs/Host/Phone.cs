// Stand-in for the phone running the app: starts the platform stand-in, registers the platform
// project's services, creates the app, prints each page as it is shown, answers page dialogs from
// the console, gives focus as a touch screen would and stands in for web views' loading. Program
// and the tests start the app here.
using System;
using System.Reflection;
using System.Threading;
using Jalvalia.Logger;
using Jalvalia.Services.IService;
using Jalvalia.Stubs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Jalvalia.Host
{
    public static class Phone
    {
        static readonly object Gate = new object();
        static Page shown;
        static VisualElement focused;

        public static MainThread MainThread { get; private set; }

        /// <summary>
        /// Where the app's saved properties and its log are kept.
        /// </summary>
        public static string DataFolder { get; private set; }

        public static App App { get; private set; }

        /// <summary>
        /// Set once the app has closed itself or the phone closed it.
        /// </summary>
        public static ManualResetEvent Closed { get; private set; }

        /// <summary>
        /// Starts a new app with the given data folder, as a phone starts it: the platform first,
        /// then the app and its OnStart.
        /// </summary>
        public static App Start(string dataFolder)
        {
            lock (Gate)
            {
                if (MainThread == null)
                    Init();
                Closed = new ManualResetEvent(false);
                MainThread.Invoke(() =>
                {
                    // The page of an app started before goes away with it, and the app no longer
                    // saves its properties.
                    shown?.SendDisappearing();
                    shown = null;
                    Prompt.Masked = false;
                    PropertiesStore.Forget();
                    DataFolder = dataFolder;
                    // A new app starts with none of an ended app's message subscriptions, as in a
                    // new process.
                    typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                    AnswerDialogs();
                    App = new App();
                    App.DescendantAdded += (s, e) => Hook(e.Element);
                    App.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) { HookTree(App.MainPage); ShowCurrentPage(); } };
                    HookTree(App.MainPage);
                    ShowCurrentPage();
                    App.SendStart();
                });
                return App;
            }
        }

        static void Init()
        {
            MainThread = new MainThread();
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            DependencyService.Register<ILogManager, LogManager>();
            DependencyService.Register<IToolbarItemBadgeService, ToolbarItemBadgeService>();
            DependencyService.Register<IOpenAppService, OpenAppService>();
            DependencyService.Register<IImageResizerService, ImageResizerService>();
            DependencyService.Register<IAndroidMethodsService, AndroidMethodsService>();
        }

        static void AnswerDialogs()
        {
            // A dialog is answered once the page has moved on, as the user answers later on a phone.
            MessagingCenter.Subscribe<Page, AlertArguments>(Gate, Page.AlertSignalName, (page, alert) => MainThread.Post(() =>
            {
                if (alert.Accept == null)
                {
                    Prompt.Ask($"[alert] {alert.Title}: {alert.Message} [{alert.Cancel}]");
                    alert.SetResult(false);
                }
                else
                    alert.SetResult(Prompt.Choose($"{alert.Title}: {alert.Message}", alert.Cancel, alert.Accept) == alert.Accept);
            }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Gate, Page.ActionSheetSignalName, (page, sheet) => MainThread.Post(() =>
            {
                var buttons = new System.Collections.Generic.List<string>(sheet.Buttons);
                if (sheet.Destruction != null)
                    buttons.Add(sheet.Destruction);
                sheet.SetResult(Prompt.Choose(sheet.Title, sheet.Cancel, buttons.ToArray()));
            }));
        }

        /// <summary>
        /// The app goes to the background (OnSleep), then the phone ends it.
        /// </summary>
        public static void Close()
        {
            if (Closed.WaitOne(0))
                return;
            Sleep();
            Prompt.Show("[closed]");
            Closed.Set();
        }

        public static void Sleep() => App.SendSleep();

        public static void Resume() => App.SendResume();

        /// <summary>
        /// Waits until the condition, checked on the main thread, holds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMilliseconds = 10000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (!MainThread.Invoke(condition))
            {
                if (DateTime.UtcNow > deadline)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// The page the user sees: the top of the navigation stack in MainView's detail or in the
        /// root navigation view.
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                var page = App?.MainPage;
                while (true)
                {
                    if (page is MasterDetailPage master)
                        page = master.Detail;
                    else if (page is NavigationPage navigation)
                        page = navigation.CurrentPage;
                    else
                        return page;
                }
            }
        }

        static void HookTree(Element root)
        {
            if (root == null)
                return;
            Hook(root);
            foreach (var element in root.Descendants())
                Hook(element);
        }

        /// <summary>
        /// What the platform does for each element it shows: it becomes live (so page dialogs go
        /// out), takes focus when asked, and navigation changes what is shown.
        /// </summary>
        static void Hook(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
                visual.FocusChangeRequested += OnFocusChangeRequested;
            }
            if (element is NavigationPage navigation)
            {
                navigation.Pushed += (s, e) => ShowCurrentPage();
                navigation.Popped += (s, e) => ShowCurrentPage();
                navigation.PoppedToRoot += (s, e) => ShowCurrentPage();
            }
            if (element is MasterDetailPage master)
                master.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(MasterDetailPage.Detail)) ShowCurrentPage(); };
            if (element is WebView web)
            {
                web.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(WebView.Source)) Load(web); };
                Load(web);
            }
        }

        /// <summary>
        /// A web view's page: there is no browser here, so loading it prints the address and the
        /// navigation starts and ends at once, unless the page cancels it.
        /// </summary>
        static void Load(WebView web) => MainThread.Post(() =>
        {
            if (web.Source == null)
                return;
            var url = (web.Source as UrlWebViewSource)?.Url ?? "about:blank";
            Prompt.Show("[web] " + url);
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url);
            ((IWebViewController)web).SendNavigating(navigating);
            if (!navigating.Cancel)
                ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, WebNavigationResult.Success));
        });

        static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs request)
        {
            var element = (VisualElement)sender;
            if (request.Focus && focused != null && focused != element)
                ((IElementController)focused).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, request.Focus);
            focused = request.Focus ? element : null;
            request.Result = true;
        }

        /// <summary>
        /// Runs once the navigation in progress has settled: the page left disappears, the page
        /// now on top appears.
        /// </summary>
        static void ShowCurrentPage() => MainThread.Post(() =>
        {
            var page = CurrentPage;
            if (page == null || page == shown)
                return;
            shown?.SendDisappearing();
            shown = page;
            Prompt.Show($"[page] {page.GetType().Name}{(string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\"")}");
            page.SendAppearing();
        });
    }
}
