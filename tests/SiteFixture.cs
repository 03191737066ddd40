/*
 * Builds a throwaway copy of the web site and hosts it in-process for the page and data tests.
 * SiteFixture copies the site files and the test assembly into a temporary root. It gives
 * Web.config a free SMTP port and today as the allowed approval day, and starts an SMTP server
 * process that saves each mail to a maildir. It then creates PageHost in a new ASP.NET application
 * domain. Tests rebuild the database through Database, call into the application through Host and
 * read results back through Sql, the mailbox and the session. PageHost sends one request per Run,
 * and Form turns the returned HTML into the next POST body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI;
using Mono.Data.Sqlite;
using Xunit;
using SanctionPage = ASP.Transactions_PopUpCompressedWorkHoursSanction;

/// <summary>
/// Every test class in the "site" collection gets the one SiteFixture, created once and disposed
/// after all of them run.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture>
{
}

/// <summary>
/// The web root copied to a temporary folder with its own database and SMTP server, hosted in-process.
/// </summary>
public class SiteFixture : IDisposable
{
    /// <summary>
    /// Each fixture gets its own new folder, so separate runs don't share files.
    /// </summary>
    public readonly string Root = Path.Combine(Path.GetTempPath(), "cwh-tests-" + Guid.NewGuid().ToString("N"));
    public readonly string MailDir;
    public readonly PageHost Host;
    private readonly Process smtp;

    public SiteFixture()
    {
        // The search walks upward from the test assembly's folder until it finds a folder holding
        // Web.config. That folder is the site's source.
        string assembly = new Uri(typeof(SiteFixture).Assembly.CodeBase).LocalPath;
        string source = Path.GetDirectoryName(assembly);
        while (!File.Exists(Path.Combine(source, "Web.config")))
        {
            source = Path.GetDirectoryName(source);
        }
        Directory.CreateDirectory(Path.Combine(Root, "App_Data"));
        foreach (string file in Directory.GetFiles(source))
        {
            // Only the top-level config, page, master and site-map files are copied from the
            // source root.
            if (Regex.IsMatch(file, @"\.(config|aspx|master|sitemap)$"))
            {
                File.Copy(file, Path.Combine(Root, Path.GetFileName(file)));
            }
        }
        // These folders are copied one level deep, and each must exist in the source because
        // Directory.GetFiles throws otherwise.
        foreach (string folder in new[] { "App_GlobalResources", "stubs", "bin", "db" })
        {
            Directory.CreateDirectory(Path.Combine(Root, folder));
            foreach (string file in Directory.GetFiles(Path.Combine(source, folder)))
            {
                File.Copy(file, Path.Combine(Root, folder, Path.GetFileName(file)));
            }
        }
        // The test assembly goes into bin so the application domain can load PageHost and the test
        // types.
        File.Copy(assembly, Path.Combine(Root, "bin", Path.GetFileName(assembly)));

        // Binding to port 0 lets the system pick a free port. The listener is then stopped so the
        // SMTP server can take that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // SMTPPort is replaced only where Web.config holds the value 8025. The added
        // CWH_AllowedApprovalDays is today's day number (Sunday 0 to Saturday 6), so approvals are
        // allowed by default.
        string config = File.ReadAllText(Path.Combine(Root, "Web.config"))
            .Replace("key=\"SMTPPort\" value=\"8025\"", "key=\"SMTPPort\" value=\"" + port + "\"")
            .Replace("<appSettings>", "<appSettings><add key=\"CWH_AllowedApprovalDays\" value=\"" + (int)DateTime.Today.DayOfWeek + "\" />");
        File.WriteAllText(Path.Combine(Root, "Web.config"), config);

        MailDir = Path.Combine(Root, "mail");
        // The aiosmtpd Mailbox handler saves each message received on that port to the maildir at
        // MailDir, whose new folder the tests read.
        smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:" + port + " -c aiosmtpd.handlers.Mailbox " + MailDir) { UseShellExecute = false });
        // Waits up to about ten seconds, 100 tries 100 ms apart, for the server to accept a
        // connection. After that the constructor goes on regardless.
        for (int i = 0; i < 100; i++)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Close();
                break;
            }
            catch (SocketException)
            {
                Thread.Sleep(100);
            }
        }
        // Creates an ASP.NET application domain rooted at the copy and returns a proxy to the
        // PageHost made inside it.
        Host = (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", Root);
    }

    /// <summary>A fresh database from db/schema.sql with the given rows, and an empty mailbox.</summary>
    public void Database(string rows)
    {
        // Deleting the file first means the schema always runs on an empty database, and the rows
        // follow in the same batch.
        string file = Path.Combine(Root, "App_Data", "TimeAttendance.db");
        File.Delete(file);
        Sql(File.ReadAllText(Path.Combine(Root, "db", "schema.sql")) + rows);
        // Clears the delivered mail so each test counts only its own.
        foreach (string mail in Directory.GetFiles(Path.Combine(MailDir, "new")))
        {
            File.Delete(mail);
        }
    }

    /// <summary>
    /// Runs SQL on the database file from the test's domain and returns the first column of the
    /// first row, or null when there is no row.
    /// </summary>
    public object Sql(string sql)
    {
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Root, "App_Data", "TimeAttendance.db")))
        {
            connection.Open();
            return new SqliteCommand(sql, connection).ExecuteScalar();
        }
    }

    public void Dispose()
    {
        // Stops the SMTP process and removes the whole temporary site.
        smtp.Kill();
        Directory.Delete(Root, true);
    }
}

/// <summary>
/// Runs the real page inside the web application's domain. A run can't pass the licence check, so after
/// Page_Load the host sets what Page_Load would have set behind it, from the same session and query, and
/// calls the named members; a postback's events are then raised by the page itself.
/// </summary>
public class PageHost : MarshalByRefObject
{
    /// <summary>
    /// Holds the session that the next Run attaches; SignIn replaces it.
    /// </summary>
    private HttpSessionStateContainer session;
    private SessionStateItemCollection items;
    /// <summary>
    /// Holds the redirect target of the last Run, or null when there was none.
    /// </summary>
    public string Location;

    /// <summary>Starts the application as a first request through ASP.NET would (it compiles App_GlobalResources).</summary>
    public PageHost()
    {
        // The first request makes ASP.NET start and compile the application. The wait ends on
        // EndOfRequest or after one minute.
        Request start = new Request("TransactionLandingPage.aspx", "", null, new StringWriter());
        HttpRuntime.ProcessRequest(start);
        start.Done.WaitOne(60000);
    }

    public void SignIn(Hashtable values)
    {
        items = new SessionStateItemCollection();
        // A new in-process session container is built each time, so nothing carries over from an
        // earlier sign-in.
        session = new HttpSessionStateContainer("test", items, new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        foreach (DictionaryEntry entry in values)
        {
            items[(string)entry.Key] = entry.Value;
        }
    }

    public object Session(string key)
    {
        // Reads straight from the signed-in items, so it sees whatever the page wrote during the
        // last Run.
        return items[key];
    }

    public object Call(Func<object> call)
    {
        // Runs the delegate inside the application domain, where ConfigurationManager reads the
        // copied Web.config that SqliteHelper takes its connection string from.
        return call();
    }

    public void AppSetting(string key, string value)
    {
        NameValueCollection settings = ConfigurationManager.AppSettings;
        // App settings are read-only at run time. Clearing the collection's IsReadOnly flag by
        // reflection lets a test change a value in memory, while Web.config itself is unchanged.
        typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, false, null);
        settings[key] = value;
    }

    /// <summary>One request of the page: a GET when form is null, else a POST of it.</summary>
    public string Run(string query, string form, params string[] members)
    {
        // Setting en-US on each run keeps formatting from depending on the machine's culture.
        Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
        StringWriter output = new StringWriter();
        // Each run gets a new context that carries the signed-in session and is made current. The
        // page and cls_Common.menu reach the session through HttpContext.Current.
        HttpContext context = new HttpContext(new Request("Transactions_PopUpCompressedWorkHoursSanction.aspx", query, form, output));
        SessionStateUtility.AddHttpSessionStateToContext(context, session);
        HttpContext.Current = context;
        // BuildManager compiles the .aspx and returns an instance of the page class generated from
        // it.
        SanctionPage page = (SanctionPage)BuildManager.CreateInstanceFromVirtualPath("~/Transactions_PopUpCompressedWorkHoursSanction.aspx", typeof(SanctionPage));
        EventHandler behindTheCheck = delegate
        {
            // A pending redirect, such as the sign-in one, means the page has stopped, so nothing
            // is set or called.
            if (context.Response.RedirectLocation != null)
            {
                return;
            }
            // The fields get what the page would derive from the session and query: the resources
            // for the chosen language, the filters as given, and dates turned from the session's
            // format to MM/dd/yyyy. Example: 05/03/2024 with dd/MM/yyyy becomes 03/05/2024.
            Set(page, "rm", new ResourceManager(Convert.ToString(items["Session_ActiveLanguage"]), Assembly.Load("App_GlobalResources")));
            Set(page, "ci", Thread.CurrentThread.CurrentCulture);
            Set(page, "gstrDateFormat", items["MDateFormat"]);
            NameValueCollection q = HttpUtility.ParseQueryString(query);
            Set(page, "Status", q["Status"]);
            Set(page, "From_Date", new cls_Common().DateConvertion(Convert.ToString(items["MDateFormat"]), q["FromDate"]));
            Set(page, "To_Date", new cls_Common().DateConvertion(Convert.ToString(items["MDateFormat"]), q["ToDate"]));
            Set(page, "EmployeeID", q["EmpId"]);
            Set(page, "EmployeeName", q["EmpName"]);
            Set(page, "EmployeeCategory", Convert.ToInt32(q["EmpCategory"]));
            Set(page, "EmployeeType", Convert.ToInt32(q["EmpType"]));
            Set(page, "strSwipeCard", q["SwipeCard"]);
            Set(page, "LevelId", q["ParentID"]);
            // The level also goes into the session under parentLevelId.
            items["parentLevelId"] = q["ParentID"];
            foreach (string member in members)
            {
                // The members are called in the given order with no arguments. A name the page
                // lacks gives null, and invoking it throws.
                typeof(SanctionPage).GetMethod(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, null);
            }
        };
        // Added once the page has wired up its own Page_Load, so that it runs after it.
        page.PreLoad += delegate { page.Load += behindTheCheck; };
        try
        {
            page.ProcessRequest(context);
        }
        catch (Exception e)
        {
            // Wrapping the exception's full text keeps the stack trace and inner exceptions
            // readable once the error reaches the test's domain.
            throw new Exception(e.ToString());
        }
        // Flushing writes the buffered response into output before it is returned.
        context.Response.Flush();
        Location = context.Response.RedirectLocation;
        return output.ToString();
    }

    private static void Set(SanctionPage page, string field, object value)
    {
        // Sets a non-public instance field by name; a name the page lacks throws.
        typeof(SanctionPage).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, value);
    }

    /// <summary>
    /// A SimpleWorkerRequest that can also carry a POST body.
    /// </summary>
    private class Request : SimpleWorkerRequest
    {
        private readonly byte[] body;
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public Request(string page, string query, string form, TextWriter output) : base(page, query, output)
        {
            // A null form means no body, which makes the request a GET.
            body = form == null ? null : Encoding.UTF8.GetBytes(form);
        }

        public override void EndOfRequest()
        {
            // Releases the constructor's wait on the first request.
            Done.Set();
        }

        public override string GetHttpVerbName()
        {
            return body == null ? "GET" : "POST";
        }

        public override string GetKnownRequestHeader(int index)
        {
            // A POST needs a form content type and a length for ASP.NET to read the body as form
            // fields.
            if (body != null && index == HeaderContentType)
            {
                return "application/x-www-form-urlencoded";
            }
            if (body != null && index == HeaderContentLength)
            {
                return body.Length.ToString();
            }
            return base.GetKnownRequestHeader(index);
        }

        public override byte[] GetPreloadedEntityBody()
        {
            return body;
        }

        /// <summary>
        /// The whole body is handed over at once through GetPreloadedEntityBody.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded()
        {
            return true;
        }
    }
}

/// <summary>What a browser posts back from a page: its inputs, less the unchecked and disabled ones.</summary>
public class Form
{
    public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();

    public Form(string html)
    {
        // Each input is read by regex. A browser posts no nameless or disabled field and no
        // unchecked checkbox, so those are skipped.
        foreach (Match input in Regex.Matches(html, "<input[^>]*>"))
        {
            string tag = input.Value;
            Match name = Regex.Match(tag, "name=\"([^\"]*)\"");
            if (!name.Success || tag.Contains("disabled=") || (tag.Contains("type=\"checkbox\"") && !tag.Contains("checked=")))
            {
                continue;
            }
            Match value = Regex.Match(tag, "value=\"([^\"]*)\"");
            // An input with no value attribute posts as "on", the browser default. Values are
            // HTML-decoded, since attributes such as the view state are HTML-encoded in the page.
            Fields[name.Groups[1].Value] = value.Success ? HttpUtility.HtmlDecode(value.Groups[1].Value) : "on";
        }
    }

    /// <summary>The form as posted by the control named target (a LinkButton or an AutoPostBack box).</summary>
    public string Post(string target)
    {
        // __EVENTTARGET tells ASP.NET which control raised the postback. It stays in Fields for
        // the next post.
        Fields["__EVENTTARGET"] = target;
        StringBuilder body = new StringBuilder();
        foreach (KeyValuePair<string, string> field in Fields)
        {
            // Each name and value is URL-encoded, and every pair ends with &, the last one
            // included.
            body.Append(HttpUtility.UrlEncode(field.Key)).Append('=').Append(HttpUtility.UrlEncode(field.Value)).Append('&');
        }
        return body.ToString();
    }
}
