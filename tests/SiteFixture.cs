/*
 * Runs the site's start script as a child process on two free loopback ports, waits until its root
 * page answers, and kills that process tree on dispose. One fixture is shared by every test class
 * in the "site" collection. Tests get cookie-keeping clients from Browser or Admin, post forms
 * through the extension methods, read ids off pages with Link and make distinct names with Unique.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

/// <summary>Starts p3 with its start script on free ports, and stops it after the tests.</summary>
public class SiteFixture : IDisposable
{
    private readonly Process site;
    public readonly string Address, Root;

    public SiteFixture()
    {
        string root = AppContext.BaseDirectory;
        // Walks up from the test output folder to the first directory holding All.slnx; at the
        // filesystem root GetDirectoryName returns null and Path.Combine then throws.
        while (!File.Exists(Path.Combine(root, "All.slnx")))
            root = Path.GetDirectoryName(root);
        Root = root;
        // Each port comes from binding port 0 on loopback, reading the number the OS chose and
        // releasing it again so the site can bind it.
        int port = FreePort(), fastcgiPort = FreePort();
        var start = new ProcessStartInfo("bash", Path.Combine(root, "src", "p3", "start.sh")) { RedirectStandardOutput = true };
        start.Environment["P3_PORT"] = port.ToString();
        start.Environment["P3_FASTCGI_PORT"] = fastcgiPort.ToString();
        site = Process.Start(start);
        Address = "http://127.0.0.1:" + port;
        using var client = new HttpClient();
        var waited = Stopwatch.StartNew();
        // Polls every 500 ms and gives up after 90 seconds.
        while (!Answers(client))
        {
            if (waited.Elapsed > TimeSpan.FromSeconds(90))
                throw new TimeoutException("p3 did not start at " + Address);
            Thread.Sleep(500);
        }
    }

    bool Answers(HttpClient client)
    {
        // Refused connections surface through Result as AggregateException and count as not
        // answering yet.
        try { return client.GetAsync(Address + "/").Result.StatusCode == HttpStatusCode.OK; }
        catch (AggregateException) { return false; }
    }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>A browser-like client: it keeps the session cookie and follows redirects.</summary>
    public HttpClient Browser() => new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Address) };

    /// <summary>A browser signed in as the administrator.</summary>
    public HttpClient Admin()
    {
        var admin = Browser();
        // Waiting here means the session cookie is already stored when the client is returned.
        admin.Post("/Home/SignInUser", ("name", "admin"), ("password", "admin")).Wait();
        return admin;
    }

    /// <summary>The id in the first action link after the pattern, within its table row.</summary>
    public static string Link(string page, string pattern, string action) =>
        System.Text.RegularExpressions.Regex.Match(page, pattern + "(?:(?!</tr>).)*?" + action + "\\?id=(\\d+)",
            System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value;

    /// <summary>
    /// Appends the first eight hex digits of a new GUID, so "Event" becomes "Event" plus eight
    /// characters such as 3f2a9c01.
    /// </summary>
    public static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>
    /// Passing true also ends the processes that the start script launched.
    /// </summary>
    public void Dispose() => site.Kill(true);
}

[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture> { }

public static class BrowserExtensions
{
    public static async Task<HttpResponseMessage> Post(this HttpClient browser, string path, params (string, string)[] fields)
    {
        // Keeps the fields in the order given.
        var form = new FormUrlEncodedContent(Array.ConvertAll(fields, f => new System.Collections.Generic.KeyValuePair<string, string>(f.Item1, f.Item2)));
        return await browser.PostAsync(path, form);
    }

    /// <summary>Posts a delete form to path (with the id) with the anti-forgery token of the page that shows it.</summary>
    public static async Task<HttpResponseMessage> Delete(this HttpClient browser, string page, string path) =>
        await browser.Post(path, ("__RequestVerificationToken",
            System.Text.RegularExpressions.Regex.Match(page, "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)").Groups[1].Value));
}
