/*
 * Hosts the institute's web pages in the wvWebSite WebView and steers its navigation. The
 * constructor subscribes to notification, navigation and connectivity events, then runs the
 * connectivity handler once. That first run shows either the login page built from
 * ConnectionClass.strURL or a locally generated offline page. The Navigating handler intercepts
 * particular URLs: a logout marker resets the stored settings and switches to WelcomePage,
 * download and report links are saved to the cache directory and opened in the system viewer, and
 * dial, mail, listed meeting hosts and marked links are handed to the OS. The Navigated handler
 * hides the loading indicator and falls back to the offline page when a load fails. The back
 * button walks the WebView history, except on entry pages, where it asks the user to confirm exit.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxvoTor
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Kept in a field so the logout branch of WvWebSite_Navigating can unsubscribe the same
        /// instance.
        /// </summary>
        private INotificationManager notificationManager;
        private int notificationNumber = 0;

        public MainPage()
        {
            InitializeComponent();
            notificationManager = DependencyService.Get<INotificationManager>();
            notificationManager.NotificationReceived += NotificationManager_NotificationReceived;
            wvWebSite.Navigating += WvWebSite_Navigating;
            wvWebSite.Navigated += WvWebSite_Navigated;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            // Running the handler by hand with the current state picks the first Source now,
            // instead of waiting for the next connectivity change.
            Connectivity_ConnectivityChanged(this, new ConnectivityChangedEventArgs(Connectivity.NetworkAccess, Connectivity.ConnectionProfiles));
        }

        #region Navigating Event

        /// <summary>
        /// Shows the offline page whenever Internet access is lost. When access is present, the
        /// login address is chosen by the same rule GetHtmlPage uses for its Retry link: a base
        /// ending in "empapp" (any case) gets "/login", and anything else gets "/EmpAppLogin.aspx".
        /// For example, ".../EmpApp" becomes ".../EmpApp/login", while ".../site" becomes
        /// ".../site/EmpAppLogin.aspx".
        /// </summary>
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess != NetworkAccess.Internet)
            {
               
                var htmlSource = new HtmlWebViewSource();
                htmlSource.Html = GetHtmlPage();
                wvWebSite.Source = htmlSource;

            }
            else
            {
                if (ConnectionClass.strURL.ToLower().EndsWith("empapp"))
                {
                    wvWebSite.Source = ConnectionClass.strURL + "/login";
                }
                else
                { 
                    wvWebSite.Source =ConnectionClass.strURL + "/EmpAppLogin.aspx";
                }
            }
        }

        /// <summary>
        /// Every path returns true, so the default back behaviour never runs. The app is left only
        /// through the confirmation dialog.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            try
            {
                if (wvWebSite.CanGoBack)
                {
                    // The cast gives null when Source is the offline HtmlWebViewSource, and that
                    // case is treated like an entry page.
                    var source = wvWebSite.Source as UrlWebViewSource;
                    // Entry pages are the bare base ending in "empapp", "empapp/login",
                    // "empapp/menu", and anything containing "empapp/home.aspx" or
                    // "empapplogin.aspx". All are compared in lower case.
                    if (source == null || source.Url.ToLower().EndsWith("empapp") || source.Url.ToLower().EndsWith("empapp/login") || source.Url.ToLower().EndsWith("empapp/menu") || source.Url.ToLower().Contains("empapp/home.aspx") || source.Url.ToLower().Contains("empapplogin.aspx"))
                    { 
                    // The override must return at once, so the awaited dialog is queued on the
                    // main thread and the press is reported as handled before the user answers.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (await DisplayAlert("Exit page?", "Do you really want to exit?", "Yes", "No"))
                        {
                            // On Android the platform CloseApp implementation from
                            // DependencyService is used; other platforms end the process with exit
                            // code 0.
                            if (Device.RuntimePlatform == "Android")
                            {
                                DependencyService.Get<IAndroidMethods>().CloseApp();
                            }
                            else
                            {
                                System.Environment.Exit(0);
                            }
                        }
                    });
                    return true;
                    }
                    else
                    {
                        wvWebSite.GoBack();
                        return true;

                    }
                }
                else
                {
                    // With no history to go back through, every back press asks whether to exit.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (await DisplayAlert("Exit page?", "Do you really want to exit?", "Yes", "No"))
                        {
                            if (Device.RuntimePlatform == "Android")
                            {
                                DependencyService.Get<IAndroidMethods>().CloseApp();
                            }
                            else
                            {
                                System.Environment.Exit(0);
                            }
                        }
                    });
                    return true;
                }
            }
            catch (System.Exception)
            {
                // A failure is swallowed and the press still counts as handled, so the page stays
                // open.
                return true;
            }
        }


        /// <summary>
        /// The indicator is shown first. Branches that cancel the navigation hide it again, except
        /// the download branches, whose completion or failure handlers hide it later. The first
        /// matching branch wins. Page-name checks are case-insensitive Contains tests, while the
        /// scheme and host checks are case-sensitive prefix tests. URLs that match nothing load
        /// normally, and WvWebSite_Navigated hides the indicator for them.
        /// </summary>
        private void WvWebSite_Navigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                loading.IsVisible = true;
                if (e.Url.ToLower().Contains("welcomeactivity.aspx"))
                {
                    // Acts as logout: stored Preferences and the static session fields are
                    // cleared. The handlers are detached so this replaced page stops reacting to
                    // events, WelcomePage becomes the main page, and the WebView is kept from
                    // loading the URL. The offline page's "Not your institute?" link uses this
                    // same page name.
                    Preferences.Clear();
                    ConnectionClass.sDb = "";
                    ConnectionClass.strURL = "";
                    ConnectionClass.strSchoolName = "";
                    ConnectionClass.strWebURL = "";
                    ConnectionClass.strUserType = "";
                    notificationManager.NotificationReceived -= NotificationManager_NotificationReceived;
                    Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

                    loading.IsVisible = false;
                    Application.Current.MainPage = new WelcomePage();
                    e.Cancel = true;
                }
                else if (e.Url.ToLower().Contains("download.ashx"))
                {
                    // Cancelled at once; pDownloadHomeWork is async void, so the download carries
                    // on in the background.
                    pDownloadHomeWork(e.Url);
                    e.Cancel = true;
                }
                else if (e.Url.ToLower().Contains("parentappreportcalling.aspx") || e.Url.ToLower().Contains("pafeereceipt.aspx") || e.Url.ToLower().Contains("pafeerequisitionslip.aspx"))
                {
                    // Every report link in this branch and the next is saved under one fixed file
                    // name.
                    pDownloadReport(e.Url);
                    e.Cancel = true;
                }
                else if (e.Url.ToLower().Contains("spreportcalling.aspx") || e.Url.ToLower().Contains("spfeereceipt.aspx"))
                {
                    pDownloadReport(e.Url);
                    e.Cancel = true;
                }
                else if (e.Url.StartsWith("tel:"))
                {
                    loading.IsVisible = false;
                    // The URL is handed to the OS launcher and the WebView stays on the current
                    // page.
                    Launcher.OpenAsync(e.Url);
                    e.Cancel = true;
                }
                else if (e.Url.StartsWith("mailto:"))
                {
                    loading.IsVisible = false;
                    Launcher.OpenAsync(e.Url);
                    e.Cancel = true;
                }

                else if (e.Url.StartsWith("https://api.whatsapp.com")
                    || e.Url.StartsWith("meet.google.com")
                    || e.Url.StartsWith("https://meet.google.com")
                    || e.Url.StartsWith("http://meet.google.com")
                    )
                {
                    loading.IsVisible = false;
                    Launcher.OpenAsync(e.Url);
                    e.Cancel = true;
                }

                else if (e.Url.StartsWith("https://us05web.zoom.us")
                || e.Url.StartsWith("http://us05web.zoom.us")
                || e.Url.StartsWith("https://us04web.zoom.us")
                || e.Url.StartsWith("https://us05web.zoom.us")
                )
                {
                    loading.IsVisible = false;
                    Launcher.OpenAsync(e.Url);
                    e.Cancel = true;
                }
                else if (e.Url.StartsWith("newwindow4610") || e.Url.EndsWith("newwindow4610"))
                {
                    loading.IsVisible = false;
                    Launcher.OpenAsync(e.Url.Replace("newwindow4610", ""));

                    e.Cancel = true;
                }
                else if (e.Url.ToLower().EndsWith("directlogin.aspx"))
                {
                    loading.IsVisible = false;
                    Launcher.OpenAsync(e.Url);
                    e.Cancel = true;
                }

            }
            catch (System.Exception ex)
            {
               // The handler is synchronous, so the alert is started but not awaited.
               DisplayAlert("CONTOSO INFO", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Resolves INotificationManager again through DependencyService rather than using the
        /// field, and schedules a local notification with the given text.
        /// </summary>
        void ShowNotification(string title, string message)
        {
            DependencyService.Get<INotificationManager>().ScheduleNotification(title, message);
        }

        /// <summary>
        /// Downloads the whole response into memory and writes it to the cache directory as
        /// StudentReport.pdf, replacing any earlier report. It then asks the OS to open the file.
        /// Failures reported through DownloadDataCompleted are shown there. The catch below also
        /// sees that WebException when the awaited task faults, and skips it so the error is shown
        /// only once.
        /// </summary>
        private async void pDownloadReport(string url)
        {
            string localFilename;
            
            try
            {
                var uri = new System.Uri(url);


                localFilename = "StudentReport.pdf";                
                var client = new System.Net.WebClient();
                // Every request carries this fixed user-agent header.
                client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
                client.DownloadDataCompleted += (s, e) =>
                {
                    if (e.Error == null)
                    {
                        string path = System.IO.Path.Combine(
                                    Xamarin.Essentials.FileSystem.CacheDirectory, localFilename);
                        loading.IsVisible = false;
                        // WriteAllBytes overwrites an existing file of the same name.
                        System.IO.File.WriteAllBytes(path, e.Result);
                        // OpenFileRequest hands the saved file to whatever app the OS picks for
                        // its type.
                        Xamarin.Essentials.Launcher.OpenAsync(new Xamarin.Essentials.OpenFileRequest { File = new Xamarin.Essentials.ReadOnlyFile(path) });
                    }
                    else
                    {
                        loading.IsVisible = false;
                        DisplayAlert("CONTOSOINFO", e.Error.Message, "OK");
                    }
                }; await client.DownloadDataTaskAsync(uri);
            }
            catch (Exception ex)
            {                
                loading.IsVisible = false;
                if (!(ex is System.Net.WebException))
                    await DisplayAlert("CONTOSOINFO", ex.Message, "OK");
            }
        }
        /// <summary>
        /// Works like pDownloadReport, but names the file after the "file" query parameter. Errors
        /// thrown outside the completion handler only hide the indicator, with no alert.
        /// </summary>
        private async void pDownloadHomeWork(string url)
        {
            string localFilename;
            try
            {
                var uri = new System.Uri(url);
                // ParseQueryString decodes percent-escapes, so "a%20b.pdf" becomes "a b.pdf".
                var fileNameComplete = System.Web.HttpUtility.ParseQueryString(uri.Query).Get("file");

                // GetFileName drops directory parts, so "docs/hw1.pdf" gives "hw1.pdf" and the
                // write lands directly in the cache directory.
                localFilename = System.IO.Path.GetFileName(fileNameComplete);
                var client = new System.Net.WebClient();
                client.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
                client.DownloadDataCompleted += (s, e) =>
                {
                    if (e.Error == null)
                    {
                        string path = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, localFilename);
                    
                        System.IO.File.WriteAllBytes(path, e.Result);
                        loading.IsVisible = false;
                        Xamarin.Essentials.Launcher.OpenAsync(new Xamarin.Essentials.OpenFileRequest { File = new Xamarin.Essentials.ReadOnlyFile(path) });
                    }
                    else
                    {
                        loading.IsVisible = false;
                        DisplayAlert("CONTOSOINFO", e.Error.Message, "OK");
                    }
                }; await client.DownloadDataTaskAsync(uri);
            }
            catch (Exception ex)
            {
                loading.IsVisible = false;
            }
        }
        /// <summary>
        /// Hides the indicator for every finished navigation. A null URL is treated as a lost
        /// session: settings are reset and WelcomePage is shown. On a failed load with no network,
        /// the offline page replaces the error. With network access, the failed URL is probed with
        /// CheckInternetConnection, which blocks this handler for up to its 10-second timeout. The
        /// offline page is shown only if that probe also fails; otherwise the WebView's own result
        /// stays.
        /// </summary>
        private void WvWebSite_Navigated(object sender, WebNavigatedEventArgs e)
        {
            try
            {
                loading.IsVisible = false;
                

                if (e.Url == null)
                {
                    Preferences.Clear();
                    ConnectionClass.sDb = "";
                    ConnectionClass.strURL = "";
                    ConnectionClass.strSchoolName = "";
                    ConnectionClass.strWebURL = "";
                    ConnectionClass.strUserType = "";
                    loading.IsVisible = false;
                    Application.Current.MainPage = new WelcomePage();
                }
                if (e.Result == WebNavigationResult.Failure)
                {
                    if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        var htmlSource = new HtmlWebViewSource();
                        htmlSource.Html = GetHtmlPage();
                        wvWebSite.Source = htmlSource;
                    }
                    else
                    {
                        if (!ClassSQL.CheckInternetConnection(e.Url.ToString()))
                        {
                            var htmlSource = new HtmlWebViewSource();
                            htmlSource.Html = GetHtmlPage();
                            wvWebSite.Source = htmlSource;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
               DisplayAlert("CONTOSO INFO", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Builds the offline page as one HTML string. Its Retry link points at the login address,
        /// chosen by the same "empapp" rule as Connectivity_ConnectivityChanged, so an empty base
        /// gives "/EmpAppLogin.aspx". Its "Not your institute?" link targets welcomeactivity.aspx,
        /// which WvWebSite_Navigating turns into a logout.
        /// </summary>
        private string GetHtmlPage()
        {
            string loginURL = ConnectionClass.strURL + "/EmpAppLogin.aspx";
            if (ConnectionClass.strURL.ToLower().EndsWith("empapp"))
            {
                loginURL = ConnectionClass.strURL + "/login";
            }

            System.Text.StringBuilder html = new System.Text.StringBuilder();
            html.Append("<!DOCTYPE html>");
            html.Append("<html lang=\"en\">");
            html.Append("<head>");
            html.Append("    <meta charset=\"UTF-8\">");
            html.Append("    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">");
            html.Append("    <meta http-equiv=\"X-UA-Compatible\" content=\"ie=edge\">");
            html.Append("    <title>Contoso Systems</title>");
            html.Append("");


            html.Append("    <style>");
            html.Append("        #noNetworkError{");
            html.Append("            width: 100px;");
            html.Append("            position: absolute;");
            // The 100px-wide icon is centred by shifting it left by half its width from the
            // midpoint.
            html.Append("            left: calc(50% - 50px);");
            html.Append("            top: calc(30% - 50px);");
            html.Append("        }");
            html.Append("        .change{");
            html.Append("            position: absolute;");
            html.Append("            bottom: 288px;");
            html.Append("            width: 100%;");
            html.Append("            text-align: center;");
            html.Append("            color: rgb(160, 0, 0);");
            html.Append("        }");
            html.Append("        h4,p{");
            html.Append("            position: absolute;");
            html.Append("            bottom: 300px;");
            html.Append("            width: 100%;");
            html.Append("            text-align: center;");
            html.Append("            color: rgb(138, 0, 0);");
            html.Append("        }");
            html.Append("        .retry{");
            html.Append("             background-color:white;");
            html.Append("border: 0px;");
            html.Append("font - weight: bold;");
            html.Append("margin: auto;");
            html.Append("position: absolute;");
            html.Append("left: calc(50% - 40px);");
            html.Append("bottom: 40px;");
            html.Append("color: rgb(138, 0, 0)!important;");

            html.Append("        }");

            // This later rule overrides the shared bottom offset for the heading only, placing it
            // 35px above the message paragraph.
            html.Append("        h4{");
            html.Append("            bottom: 335px;");
            html.Append("        }");
            html.Append("        #noNetworkError path{");
            html.Append("            fill: rgb(0, 123, 255);");
            // The path fill alternates between the blue base colour and red every 2 seconds,
            // overriding the fill attributes on the paths.
            html.Append("            animation: changeFill 2s ease-in alternate infinite;");
            html.Append("        }");
            html.Append("        @keyframes changeFill{");
            html.Append("            50%{");
            html.Append("                fill:rgb(180, 0, 0)");
            html.Append("            }");
            html.Append("            100%{");
            html.Append("                fill:rgb(180, 0, 0)");
            html.Append("            }");
            html.Append("        }");
            html.Append("    </style>");
            html.Append("</head>");
            html.Append("<body>");
            // The icon is drawn from three paths in a 189 by 124 viewBox, scaled into a 60px-high
            // box.
            html.Append("    <svg id=\"noNetworkError\" width=\"189\" height=\"60\" viewBox=\"0 0 189 124\" fill=\"none\" xmlns=\"www.w3.org/2000/svg\">");
            html.Append("        <path fill-rule=\"evenodd\" clip-rule=\"evenodd\" d=\"M41.548 11.2475C58.1672 3.65958 76.6505 -0.175868 95.3024 0.00619074C113.954 0.188248 132.339 4.38362 148.767 12.3019C165.196 20.2211 179.264 31.675 189.48 45.792L166.797 62.208C159.518 52.1492 149.195 43.5911 136.609 37.5247C124.022 31.4575 109.711 28.1482 95.0291 28.0049C80.3468 27.8615 65.9411 30.8906 53.1772 36.7183C40.4146 42.5453 29.8431 50.9144 22.2778 60.8508L0 43.8891C10.5767 29.9975 24.9274 18.836 41.548 11.2475Z\" fill=\"black\" />");
            html.Append("        <path fill-rule=\"evenodd\" clip-rule=\"evenodd\" d=\"M64.158 52.5227C73.7476 48.1104 84.3668 45.8985 95.051 46.0036C105.735 46.1087 116.302 48.5291 125.788 53.1366C135.275 57.7452 143.495 64.4572 149.51 72.8336L126.767 89.1664C123.668 84.8504 119.181 81.0562 113.553 78.3224C107.923 75.5875 101.457 74.0679 94.7756 74.0022C88.0942 73.9365 81.5796 75.3285 75.8618 77.9593C70.1457 80.5894 65.5391 84.3085 62.3092 88.5836L39.9685 71.7049C46.1899 63.4702 54.5667 56.9358 64.158 52.5227Z\" fill=\"black\" />");
            html.Append("        <path d=\"M109.139 109C109.139 117.284 102.423 124 94.1389 124C85.8546 124 79.1389 117.284 79.1389 109C79.1389 100.716 85.8546 94 94.1389 94C102.423 94 109.139 100.716 109.139 109Z\" fill=\"black\" />");
            html.Append("    </svg>");
            // loginURL is inserted into a single-quoted href, so tapping Retry starts a normal
            // navigation that passes through WvWebSite_Navigating.
            html.Append("    <a class=\"retry\" style=\"cursor: pointer;\" href='" + loginURL + "'>Retry</a>");
            html.Append("    <a class=\"change\" style=\"cursor: pointer;\" href='welcomeactivity.aspx'>Not your institute?</a>");
            html.Append("    <h4>NO NETWORK</h4>");
            html.Append("    <p>please check your network connection</p>");
            html.Append("</body>");
            html.Append("</html>");

            return html.ToString();
        }
        #endregion

        /// <summary>
        /// The cast assumes the event always carries NotificationEventArgs; any other EventArgs
        /// type throws InvalidCastException. The received title and message are re-raised as a
        /// local notification.
        /// </summary>
        private void NotificationManager_NotificationReceived(object sender, System.EventArgs eventArgs)
        {
            var eventData = (NotificationEventArgs)eventArgs;
            ShowNotification(eventData.Title, eventData.Message);
        }
    }
}
