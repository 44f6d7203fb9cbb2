// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init, the activity that shows
// the app's pages (printing them), its alerts and the WebView's renderer, and the start of the activity marked MainLauncher.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Runs the action at once on the calling thread. Forms on Android posts it to the main
            /// thread's queue instead, so here the effects are already visible when the call
            /// returns.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => action();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            /// <summary>
            /// This and the members below throw in this stub, whereas Forms on Android implements
            /// each one. A Device.StartTimer or Device.OpenUri call therefore fails here.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
            public System.Threading.Tasks.Task<Stream> GetStreamAsync(Uri uri, System.Threading.CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        static FormsAppCompatActivity current;
        Page shown;
        AlertArguments pendingAlert;
        readonly Dictionary<WebView, WebViewRenderer> renderers = new Dictionary<WebView, WebViewRenderer>();

        static FormsAppCompatActivity()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(FormsAppCompatActivity), Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"alert: {alert.Title}: {alert.Message}");
                // An alert with no accept button is answered false at once. A Forms dialog waits
                // for the user to tap it; here only an alert with two buttons waits for Answer.
                if (alert.Accept == null)
                    alert.SetResult(false);
                else
                    current.pendingAlert = alert;
            });
        }

        // What Android does for a launcher icon: create the activity marked MainLauncher and call its OnCreate.
        public static FormsAppCompatActivity Start()
        {
            var type = Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
                .Select(file => { try { return Assembly.LoadFrom(file); } catch (BadImageFormatException) { return null; } })
                .Where(assembly => assembly != null && assembly.GetReferencedAssemblies().Any(name => name.Name == "Mono.Android"))
                .SelectMany(assembly => assembly.GetTypes())
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            current = (FormsAppCompatActivity)Activator.CreateInstance(type);
            current.OnCreate(null);
            return current;
        }

        protected void LoadApplication(Application application)
        {
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(application.MainPage);
            };
            Show(application.MainPage);
        }

        void Show(Page page)
        {
            shown = page;
            page.IsPlatformEnabled = true;
            Console.WriteLine("page: " + page.GetType().Name);
            foreach (var element in Descendants(page))
            {
                if (element is Entry entry)
                    Console.WriteLine("entry: " + entry.Placeholder);
                else if (element is Button button)
                    Console.WriteLine("button: " + button.Text);
                else if (element is WebView webView && !renderers.ContainsKey(webView))
                    renderers[webView] = new WebViewRenderer(webView, page);
            }
        }

        static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));

        internal static bool IsShown(Page page) => page == current.shown;

        // What the user does on the screen.
        public void Type(string text) => Descendants(shown).OfType<Entry>().First().Text = text;

        public void Press(string text) => ((IButtonController)Descendants(shown).OfType<Button>().First(b => b.Text == text)).SendClicked();

        public void Answer(bool yes)
        {
            var alert = pendingAlert;
            pendingAlert = null;
            alert?.SetResult(yes);
        }

        public void Open(string href) => renderers[Descendants(shown).OfType<WebView>().First()].Open(href);

        public override void OnBackPressed() => shown.SendBackButtonPressed();

        public void SendIntent(Intent intent) => OnNewIntent(intent);
    }

    // The WebView on the screen: loads what the app sets or the user opens, prints the page, keeps the history.
    class WebViewRenderer
    {
        // Where Android's WebView places HTML that has no base URL.
        const string HtmlBaseUrl = "file:///android_asset/";
        static readonly HttpClient http = new HttpClient();
        readonly WebView webView;
        readonly Page page;
        readonly List<string> history = new List<string>();
        string url = HtmlBaseUrl;
        WebViewSource loaded;

        IWebViewController Controller => webView;

        public WebViewRenderer(WebView webView, Page page)
        {
            this.webView = webView;
            this.page = page;
            webView.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(WebView.Source) && webView.Source != loaded)
                    Load();
            };
            Controller.GoBackRequested += (sender, e) =>
            {
                if (FormsAppCompatActivity.IsShown(page) && history.Count > 1)
                {
                    history.RemoveAt(history.Count - 1);
                    Go(history[history.Count - 1], WebNavigationEvent.Back);
                }
            };
            Load();
        }

        void Load()
        {
            if (!FormsAppCompatActivity.IsShown(page))
                return;
            if (webView.Source is UrlWebViewSource source)
                Go(source.Url, WebNavigationEvent.NewPage);
            else if (webView.Source is HtmlWebViewSource html)
            {
                url = HtmlBaseUrl;
                Print("html", html.Html, true);
            }
        }

        public void Open(string href) => Go(new Uri(new Uri(url), href).ToString(), WebNavigationEvent.NewPage);

        void Go(string target, WebNavigationEvent navigationEvent)
        {
            var source = new UrlWebViewSource { Url = target };
            if (navigationEvent == WebNavigationEvent.NewPage)
            {
                var navigating = new WebNavigatingEventArgs(navigationEvent, source, target);
                Controller.SendNavigating(navigating);
                if (navigating.Cancel)
                    return;
            }
            string html;
            try
            {
                var response = http.GetAsync(target).Result;
                html = response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
            }
            catch (Exception)
            {
                Console.WriteLine("webview failed: " + target);
                Controller.SendNavigated(new WebNavigatedEventArgs(navigationEvent, source, target, WebNavigationResult.Failure));
                return;
            }
            url = target;
            if (navigationEvent == WebNavigationEvent.NewPage)
                history.Add(target);
            Controller.CanGoBack = history.Count > 1;
            Print(target, html, false);
            // Inside the app's own setting of Source, Forms applies this after it: Load skips it then.
            ((IElementController)webView).SetValueFromRenderer(WebView.SourceProperty, loaded = source);
            Controller.SendNavigated(new WebNavigatedEventArgs(navigationEvent, source, target, WebNavigationResult.Success));
        }

        static void Print(string name, string html, bool withText)
        {
            Console.WriteLine("webview: " + name);
            if (withText)
                foreach (Match text in Regex.Matches(Regex.Replace(html, "<(style|title)>.*?</\\1>", ""), ">\\s*([^<]*[^<\\s])\\s*<"))
                    Console.WriteLine(text.Groups[1].Value);
            foreach (Match link in Regex.Matches(html, "href=[\"']([^\"']*)"))
                Console.WriteLine("link: " + link.Groups[1].Value);
        }
    }
}
