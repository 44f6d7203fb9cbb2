/*
 * xUnit tests that run the whole app through the stub activity and judge it by the lines it
 * prints. The constructor gives each test an empty data folder, a network that is on and a
 * captured console. Start launches the app. Do and WaitFor return only what was printed after a
 * given point, and WaitFor waits up to about ten seconds for text printed from other threads. The
 * expected pages, links and files come from the stub server's data.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;
using Xunit;

// The app is started through MainActivity as the Device does; each test looks at what the screen prints.
// Forms and the app keep static state, so the tests of this one class run one at a time.
public class AppTests
{
    /// <summary>
    /// Server URL saved as the institute in several tests, and the login page the app is expected
    /// to open for it.
    /// </summary>
    const string EmpApp = "https://localhost/EmpApp", EmpAppLogin = EmpApp + "/login";
    readonly StringWriter screen = new StringWriter();
    readonly TextWriter console;
    FormsAppCompatActivity activity;

    public AppTests()
    {
        // xUnit builds a new instance for each test, so this runs before every test. Deleting the
        // folder drops the saved preferences and cache an earlier test left. The stub Essentials
        // reads the folder from IXVOTOR_DATA.
        var data = Path.Combine(Path.GetTempPath(), "IxvoTor.Tests");
        if (Directory.Exists(data))
            Directory.Delete(data, true);
        Environment.SetEnvironmentVariable("IXVOTOR_DATA", data);
        // Connectivity's state is static and an earlier test may have left the network off, so it
        // is switched on again.
        Connectivity.SetNetworkAccess(NetworkAccess.Internet);
        // All console output, from the app and the stubs alike, goes into screen. The synchronized
        // wrapper is kept in console so Screen can lock it.
        Console.SetOut(console = TextWriter.Synchronized(screen));
    }

    // The synchronized writer locks itself while the app prints, from any thread.
    string Screen
    {
        get { lock (console) return screen.ToString(); }
    }

    string Start(string savedUrl = null)
    {
        // Saving strURL before the start makes App choose MainPage instead of WelcomePage.
        if (savedUrl != null)
            Preferences.Set("strURL", savedUrl);
        return Do(() => activity = FormsAppCompatActivity.Start());
    }

    // What the screen prints while the user does this, and after it until it prints `until`.
    string Do(Action action, string until = null)
    {
        // Only text printed after this length is returned, so output from earlier steps does not
        // leak into this step's result.
        int before = Screen.Length;
        action();
        return until == null ? Screen.Substring(before) : WaitFor(until, before);
    }

    // What the screen has printed since `from`, once it holds the text.
    string WaitFor(string text, int from = 0)
    {
        string shown = Screen.Substring(from);
        // Polls every 100 ms, at most 100 times (about ten seconds). After that the Assert fails
        // if the text never appeared.
        for (int i = 0; i < 100 && !shown.Contains(text); i++)
        {
            Thread.Sleep(100);
            shown = Screen.Substring(from);
        }
        Assert.Contains(text, shown);
        return shown;
    }

    [Fact]
    public void StartWithNothingSavedShowsWelcomePage()
    {
        // The \r characters are removed so the expectation also holds where lines end in \r\n.
        Assert.Equal("page: WelcomePage\nentry: Institute code\nbutton: Next\n", Start().Replace("\r", ""));
    }

    [Theory]
    [InlineData(EmpApp, EmpAppLogin)]
    [InlineData("https://localhost/School", "https://localhost/School/EmpAppLogin.aspx")]
    public void StartWithInstituteSavedOpensItsLoginPage(string url, string login)
    {
        var shown = Start(url);
        Assert.StartsWith("page: MainPage", shown);
        Assert.Contains("webview: " + login, shown);
    }

    [Fact]
    public void NotificationReachingTheAppIsPosted()
    {
        Start(EmpApp);
        var shown = Do(() => activity.SendIntent(new Intent().PutExtra("title", "Fees").PutExtra("message", "Due on Friday")));
        Assert.Contains("notification: Fees: Due on Friday", shown);
        // After a change of institute, the MainPage left behind posts nothing more.
        activity.Open("welcomeactivity.aspx");
        activity.Type("DEMO1");
        // Waiting for the new login page ensures the new MainPage is shown before the second
        // intent is sent.
        Do(() => activity.Press("Next"), "webview: " + EmpAppLogin);
        // The output must equal the first step's, a single notification line rather than two, so
        // only the current MainPage posts it.
        Assert.Equal(shown, Do(() => activity.SendIntent(new Intent().PutExtra("title", "Fees").PutExtra("message", "Due on Friday"))));
    }

    [Fact]
    public void ChoosingAnInstituteSavesItAndOpensItsLoginPage()
    {
        Start();
        // The spaces around the code check that WelcomePage trims them.
        activity.Type(" DEMO1 ");
        var shown = Do(() => activity.Press("Next"), "webview: " + EmpAppLogin);
        Assert.Contains("page: MainPage", shown);
        Assert.Contains("webview: " + EmpAppLogin, shown);
        Assert.Equal(EmpApp, Preferences.Get("strURL", ""));
        Assert.Equal("DemoOneDatabase", Preferences.Get("sDb", ""));
        // A fresh start reads the saved URL back and goes straight to MainPage.
        Assert.StartsWith("page: MainPage", Start());
    }

    [Theory]
    [InlineData("", "", "Please enter the institute code.")]
    [InlineData("NOPE", "", "No institute has this code.")]
    [InlineData("DEMO1", "UnknownDatabase", "The server could not be reached.")]
    [InlineData("DEMO1", "", "No internet connection.", true)]
    public void ChoosingAnInstituteThatFailsAlertsAndStays(string code, string savedDb, string alert, bool offline = false)
    {
        // A database name the stub server does not know makes it answer with status 500. The test
        // expects that to surface as the unreachable-server alert.
        Preferences.Set("sDb", savedDb);
        Start();
        if (offline)
            Connectivity.SetNetworkAccess(NetworkAccess.None);
        activity.Type(code);
        // Everything printed from the press until the alert must be that one line, so no page
        // change may come first.
        var shown = Do(() => activity.Press("Next"), "alert: ");
        Assert.Equal("alert: CONTOSO INFO: " + alert + "\n", shown.Replace("\r", ""));
    }

    [Fact]
    public void OutsideLinksGoToTheLauncherAndTheWebViewStays()
    {
        Start(EmpApp);
        // Each pair is a link and what the launcher is expected to open. A relative link such as
        // DirectLogin.aspx resolves against the current page's URL.
        foreach (var (href, opened) in new[]
        {
            ("tel:+10000000001", "tel:+10000000001"),
            ("mailto:office@one.contoso.example", "mailto:office@one.contoso.example"),
            ("https://api.whatsapp.com/send?phone=1", "https://api.whatsapp.com/send?phone=1"),
            ("https://meet.google.com/abc-defg-hij", "https://meet.google.com/abc-defg-hij"),
            ("https://us05web.zoom.us/j/1", "https://us05web.zoom.us/j/1"),
            ("https://one.contoso.example/circular/newwindow4610", "https://one.contoso.example/circular/"),
            ("DirectLogin.aspx", EmpApp + "/DirectLogin.aspx"),
        })
        {
            var shown = Do(() => activity.Open(href));
            Assert.Contains("open: " + opened + Environment.NewLine, shown);
            // No webview line may appear, so the WebView keeps its current page.
            Assert.DoesNotContain("webview", shown);
        }
    }

    [Fact]
    public void OfflinePageShowsWhileTheNetworkIsLostOrAPageFails()
    {
        Start(EmpApp);
        // NO NETWORK is text of the offline page shown when the network goes off. Turning the
        // network on again reloads the login page.
        Assert.Contains("NO NETWORK", Do(() => Connectivity.SetNetworkAccess(NetworkAccess.None)));
        Assert.Contains("webview: " + EmpAppLogin, Do(() => Connectivity.SetNetworkAccess(NetworkAccess.Internet)));
        // The stub server has no missing.aspx, so the load fails and the offline page appears as
        // well.
        var shown = Do(() => activity.Open("missing.aspx"));
        Assert.Contains("webview failed: " + EmpApp + "/missing.aspx", shown);
        Assert.Contains("NO NETWORK", shown);
    }

    [Fact]
    public void NotYourInstituteOnTheOfflinePageForgetsItAndShowsWelcomePage()
    {
        Start(EmpApp);
        Connectivity.SetNetworkAccess(NetworkAccess.None);
        // Opening welcomeactivity.aspx from the offline page clears the saved URL, and the next
        // Start confirms it with WelcomePage.
        Assert.StartsWith("page: WelcomePage", Do(() => activity.Open("welcomeactivity.aspx")));
        Assert.Equal("", Preferences.Get("strURL", ""));
        Assert.StartsWith("page: WelcomePage", Start());
    }

    [Fact]
    public void BackGoesBackInTheWebViewThenAsksBeforeExit()
    {
        Start(EmpApp);
        activity.Open("notices");
        // The first back returns from notices to the login page. The second, with no web history
        // left, raises the exit alert, and answering no prints nothing.
        Assert.Contains("webview: " + EmpAppLogin, Do(activity.OnBackPressed));
        Assert.Contains("alert: Exit page?: Do you really want to exit?", Do(activity.OnBackPressed));
        Assert.Equal("", Do(() => activity.Answer(false)));
    }

    [Fact]
    public async Task HomeworkIsSavedUnderItsNameAndOpened()
    {
        Start(EmpApp);
        activity.Open("download.ashx?file=Maths.txt");
        var path = Path.Combine(FileSystem.CacheDirectory, "Maths.txt");
        WaitFor("open: " + path);
        // The same file is fetched from the server again so the saved copy can be compared byte
        // for byte.
        var served = await new HttpClient().GetByteArrayAsync(EmpApp + "/download.ashx?file=Maths.txt");
        Assert.Equal(served, File.ReadAllBytes(path));
    }

    [Fact]
    public void ReportIsSavedAsStudentReportAndOpened()
    {
        Start(EmpApp);
        // The stub server answers pafeereceipt.aspx with its fixed PDF, and the test expects it
        // saved as StudentReport.pdf.
        activity.Open("pafeereceipt.aspx?id=1");
        var path = Path.Combine(FileSystem.CacheDirectory, "StudentReport.pdf");
        WaitFor("open: " + path);
        Assert.StartsWith("%PDF", File.ReadAllText(path));
    }

    [Fact]
    public void ReportThatFailsToDownloadAlerts()
    {
        Start(EmpApp);
        // The stub server does not serve spfeereceipt.aspx, so the download gets a 404 and the
        // alert carries that error text.
        activity.Open("spfeereceipt.aspx");
        Assert.Contains("(404) Not Found", WaitFor("alert: CONTOSOINFO: "));
    }
}
