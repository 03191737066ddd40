/*
 * Drives the compressed work hours sanction pop-up page through PageHost with real GET and POST
 * requests. The tests check the HTML, the session table, the stored rows and the mail the SMTP
 * process saves. Each test rebuilds the database from Company plus Application rows dated relative
 * to this week's Monday, signs in as approver 1 and sends the query string the approval page would
 * send. Because the page stops at the licence check, the host invokes the named members such as
 * the menu, year and grid binding. Form turns each response into the next postback, so boxes and
 * buttons are addressed by their ASP.NET control names.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// This class shares the one hosted site with DataLayerTests. Tests in one xUnit collection don't
/// run in parallel, which matters because they share the database file and the mailbox.
/// </summary>
[Collection("site")]
public class SanctionPageTests
{
    /// <summary>
    /// This is the name prefix of the grid's controls. ctl01 is the header row with the checkall
    /// box, and ctl02 onward are the data rows in display order.
    /// </summary>
    private const string Grid = "ctl00$MainContent$gdCompressedWorkHoursSanctionView$";
    private readonly SiteFixture site;
    /// <summary>
    /// This is the current week's Monday, and on a Sunday it is the Monday six days back. Example:
    /// on a Wednesday (DayOfWeek 3) the offset is 1 - 3 = -2.
    /// </summary>
    private static readonly DateTime Monday = DateTime.Today.AddDays(DateTime.Today.DayOfWeek == DayOfWeek.Sunday ? -6 : 1 - (int)DateTime.Today.DayOfWeek);

    // An approver (1) over two applicants (2 reports to him and is sanctioned by him; 3 is sanctioned by 4); 5 is someone else's.
    internal static readonly string Company =
        "INSERT INTO Org_Levels VALUES (1, 0, 'Company'), (2, 1, 'Department'), (3, 1, 'Second department');" +
        "INSERT INTO UserGroups VALUES (1, 'Approver');" +
        "INSERT INTO Employees (Employee_Id, Employee_Code_Id, Employee_Name, EmailId, LevelID, Category, Type, ReportingTo, SanctionAuthority, UserGroup_Id) VALUES " +
        "(1, 'A001', 'Approver', 'approver@example.com', 2, 1, 1, NULL, NULL, 1), (2, 'B002', 'Basil', 'basil@example.com', 2, 1, 1, 1, 1, NULL)," +
        "(3, 'C003', 'Carla', 'carla@example.com', 3, 2, 1, 1, 4, NULL), (4, 'D004', 'Dana', 'dana@example.com', 2, 1, 1, NULL, NULL, NULL)," +
        "(5, 'E005', 'Emil', 'emil@example.com', 2, 1, 1, 4, 4, NULL);" +
        "INSERT INTO Menu_Pages (PageId, ParentPageId, displayName, path) VALUES (300, 0, 'Transactions', '#'), (335, 300, 'CompressedWorkHoursApplication', 'TA_UI_Transactions_CompressedWorkHoursApproval.aspx');" +
        "INSERT INTO UserGroup_Rights VALUES (1, 300, 'viewPrv'), (1, 335, 'viewPrv');" +
        "INSERT INTO YearSettings VALUES (1, 'January', 2020, 'December', 2039, '2020-01-01', '2039-12-31', 1);" +
        "INSERT INTO ApprovalSettings VALUES (1, 1);";

    public SanctionPageTests(SiteFixture site)
    {
        this.site = site;
    }

    /// <summary>
    /// Formats the date as yyyy-MM-dd text, the form the data queries compare against.
    /// </summary>
    private static string Day(int days)
    {
        return Monday.AddDays(days).ToString("yyyy-MM-dd");
    }

    /// <summary>
    /// Each application spans from day to day + 3 with 10 hours, and is unprocessed unless
    /// processed is 1. The values are written straight into the SQL text.
    /// </summary>
    internal static string Application(int id, int employee, int day, string status, int processed = 0)
    {
        return string.Format("INSERT INTO CompressedWorkHours_Application (CWH_App_Id, Employee_Id, ApplicationDate, FromDate, ToDate, CompressedWorkHour, Reason, Status, IsProcessed) VALUES ({0}, {1}, '{2}', '{2}', '{3}', '10', 'Reason {0}', '{4}', {5});",
            id, employee, Day(day), Day(day + 3), status, processed);
    }

    /// <summary>
    /// The dates are in dd/MM/yyyy to match the session's MDateFormat. They run from a week before
    /// Monday to Friday, so rows on day -7 are in and rows on day -14 are out.
    /// </summary>
    private string Query(string status)
    {
        return "Status=" + status + "&FromDate=" + Monday.AddDays(-7).ToString("dd/MM/yyyy") + "&ToDate=" + Monday.AddDays(4).ToString("dd/MM/yyyy") +
            "&EmpId=&EmpName=&EmpCategory=0&EmpType=0&SwipeCard=&ParentID=1";
    }

    /// <summary>
    /// Builds the session of a signed-in approver: employee 1 of user group 1, no level rights and
    /// dd/MM/yyyy dates. language picks the resource set the page's texts come from.
    /// </summary>
    private void SignIn(string language = "Resources.Resource")
    {
        site.Host.SignIn(new Hashtable
        {
            { "EmpAutoId", 1 }, { "userGroup_Id", 1 }, { "UserGroupName", "Approver" }, { "HasSpecialRights", false }, { "LevelRights", "" },
            { "MDateFormat", "dd/MM/yyyy" }, { "ITimeFormat", "LT" }, { "Session_ActiveLanguage", language },
            { "SiteMapProvider", "CompressedWorkHoursSiteMap" }, { "SelectAllStatus", false },
        });
    }

    /// <summary>The application ids of the grid's rows, in order, each with whether its box is enabled.</summary>
    private static string Rows(string html)
    {
        // Only rows that hold a deletethis box are counted, which leaves out the header row. An x
        // marks a row whose tr contains disabled=.
        return string.Join(",", Regex.Matches(html, "<tr[^>]*>((?:(?!</tr>).)*deletethis(?:(?!</tr>).)*)</tr>", RegexOptions.Singleline).Cast<Match>()
            .Select(row => Regex.Match(row.Value, "lblCompressedWorkHoursId[^>]*>(\\d+)<").Groups[1].Value + (row.Value.Contains("disabled=") ? "x" : "")));
    }

    private string Selected()
    {
        // The page keeps its list in the session, and SelectedRecords = 1 marks the ticked rows.
        DataTable dt = (DataTable)site.Host.Session("DataCompressedWorkHoursSanction");
        return string.Join(",", dt.Select("SelectedRecords = 1").Select(row => row["CWH_App_Id"].ToString()));
    }

    private string Stored(int id)
    {
        // Joins status, remarks, sanctioner and hours with |, showing a null remark or sanctioner
        // as empty.
        return Convert.ToString(site.Sql("SELECT Status || '|' || IFNULL(Remarks, '') || '|' || IFNULL(SanctionedBy, '') || '|' || CompressedWorkHour FROM CompressedWorkHours_Application WHERE CWH_App_Id = " + id));
    }

    [Fact]
    public void OpeningThePageAsShippedEndsAtTheLicenceCheck()
    {
        // No member is invoked, so only the page's own Page_Load runs. The response hides the
        // modal and has no grid rows.
        site.Database(Company + Application(1, 2, 0, "Pending"));
        SignIn();
        string html = site.Host.Run(Query("All"), null);
        Assert.Contains("parent.$('#myModal').modal('hide');", html);
        Assert.DoesNotContain("deletethis", html);
    }

    [Fact]
    public void ListShowsTheApproversApplications()
    {
        // There are six applications. 1 and 3 belong to employee 2 on Monday, and 3 is rejected. 2
        // belongs to employee 3 on Tuesday, and 4 falls a week earlier. 5 belongs to another
        // approver's employee, and 6 falls two weeks earlier.
        site.Database(Company + Application(1, 2, 0, "Pending") + Application(2, 3, 1, "Forwarded") + Application(3, 2, 0, "Rejected") +
            Application(4, 2, -7, "Pending") + Application(5, 5, 0, "Pending") + Application(6, 2, -14, "Pending"));
        SignIn("Resources.Resource_AR");
        // The members run in this order after Page_Load: menu, year label, then the grid.
        string html = site.Host.Run(Query("All"), null, "GenerateMenu", "loadMenu", "LoadYear", "BindCompressedWorkHoursSanctionDetails");
        // Someone else's applicant (5) and a date before FromDate (6) stay out; rejected (3) and last week's (4) rows can't be selected.
        Assert.Equal("4x,1,3x,2", Rows(html));
        // This is application 2's from date, Tuesday, shown in the session's dd/MM/yyyy format.
        Assert.Contains(">" + Monday.AddDays(1).ToString("dd/MM/yyyy") + "<", html);
        // These three texts come from the Arabic resource set chosen at sign-in, while the year
        // range itself comes from YearSettings.
        Assert.Contains(">محول<", html);
        Assert.Contains("<span>المعاملات</span>", html);
        Assert.Contains("<span id=\"ctl00_lblYear\">السنة</span> <span id=\"ctl00_lblYearData\">Jan 2020 - Dec 2039</span>", html);

        // A second GET with status Forwarded binds only application 2.
        Assert.Equal("2", Rows(site.Host.Run(Query("Forwarded"), null, "BindCompressedWorkHoursSanctionDetails")));
    }

    [Fact]
    public void SelectingMarksTheSessionsRows()
    {
        site.Database(Company + Application(1, 2, 0, "Pending") + Application(2, 3, 1, "Forwarded") + Application(3, 2, 0, "Rejected") + Application(4, 2, -7, "Pending"));
        SignIn();
        // The grid from a first GET is the form that every later postback starts from.
        Form form = new Form(site.Host.Run(Query("All"), null, "BindCompressedWorkHoursSanctionDetails"));
        // ctl03 is the second row, application 1. Ticking its AutoPostBack box marks it in the
        // session table.
        form.Fields[Grid + "ctl03$deletethis"] = "on";
        form = new Form(site.Host.Run(Query("All"), form.Post(Grid + "ctl03$deletethis")));
        Assert.Equal("1", Selected());

        form.Fields[Grid + "ctl01$checkall"] = "on";
        // Check-all marks only the enabled rows, 1 and 2, while 3 and 4 stay unmarked.
        form = new Form(site.Host.Run(Query("All"), form.Post(Grid + "ctl01$checkall")));
        Assert.Equal("1,2", Selected());
        Assert.Equal(true, site.Host.Session("SelectAllStatus"));

        // Unticking application 1 clears it and turns SelectAllStatus off. It also leaves the
        // header box unchecked, so Form no longer posts it.
        form.Fields.Remove(Grid + "ctl03$deletethis");
        string html = site.Host.Run(Query("All"), form.Post(Grid + "ctl03$deletethis"));
        Assert.Equal("2", Selected());
        Assert.Equal(false, site.Host.Session("SelectAllStatus"));
        Assert.False(new Form(html).Fields.ContainsKey(Grid + "ctl01$checkall"));
    }

    [Fact]
    public void StatusChangeSavesAndMails()
    {
        site.Database(Company + Application(1, 2, 0, "Pending") + Application(7, 2, 0, "Pending", 1) + Application(2, 3, 1, "Forwarded"));
        SignIn();
        Form form = new Form(site.Host.Run(Query("All"), null, "BindCompressedWorkHoursSanctionDetails"));
        // Approving with no row ticked is refused with an alert.
        Assert.Contains("alert('Select any record.');", site.Host.Run(Query("All"), form.Post("ctl00$MainContent$btnApproved")));

        form = new Form(site.Host.Run(Query("All"), null, "BindCompressedWorkHoursSanctionDetails"));
        // The rows are 1 (ctl02), processed 7 (ctl03) and 2 (ctl04). Rows 1 and 2 are ticked, and
        // row 1's hours are changed to 11.
        form.Fields[Grid + "ctl02$deletethis"] = "on";
        form.Fields[Grid + "ctl04$deletethis"] = "on";
        form.Fields[Grid + "ctl02$txtRequiredWorkHours"] = "11";
        form.Fields["ctl00$MainContent$txtRemarks"] = "Fine by me";
        string html = site.Host.Run(Query("All"), form.Post("ctl00$MainContent$btnApproved"));
        Assert.Contains("alert('Saved successfully and the mail has been sent.');location.replace('TA_UI_Transactions_CompressedWorkHoursApproval.aspx');", html);
        // Both rows are saved with the remarks and sanctioner 1, and application 2 keeps its 10
        // hours.
        Assert.Equal("Approved|Fine by me|1|11", Stored(1));
        Assert.Equal("Approved|Fine by me|1|10", Stored(2));
        // These are the mail files in the SMTP process's maildir, sorted so that the one to
        // employee 3 comes last.
        string[] mails = Directory.GetFiles(Path.Combine(site.MailDir, "new")).Select(File.ReadAllText).OrderBy(mail => mail.Contains("carla")).ToArray();
        Assert.Equal(2, mails.Length);
        // Employee 2's mail is copied only to the approver, who is both that employee's
        // reporting-to person and sanctioning authority. Employee 3's mail is copied to its
        // reporting-to person 1 and its sanctioning authority 4.
        Assert.Matches("(?m)^To: basil@example.com\\r?$", mails[0]);
        Assert.Matches("(?m)^Cc: approver@example.com\\r?$", mails[0]);
        Assert.Matches("(?m)^To: carla@example.com\\r?$", mails[1]);
        Assert.Matches("(?m)^Cc: approver@example.com, dana@example.com\\r?$", mails[1]);

        form = new Form(site.Host.Run(Query("All"), null, "BindCompressedWorkHoursSanctionDetails"));
        form.Fields[Grid + "ctl03$deletethis"] = "on";
        // Ticking processed application 7 alone gets the already-processed alert. Its status,
        // remarks and sanctioner stay unchanged and no mail is sent.
        html = site.Host.Run(Query("All"), form.Post("ctl00$MainContent$btnApproved"));
        Assert.Contains("alert('The record has been already processed. Cannot modify the status.');", html);
        Assert.Equal("Pending||", Stored(7).Substring(0, 9));
        Assert.Equal(2, Directory.GetFiles(Path.Combine(site.MailDir, "new")).Length);

        // The allowed approval day is set to tomorrow's day number: a Saturday, 6, gives (6 + 1) %
        // 7 = 0. The finally block puts today's number back so later runs aren't blocked.
        site.Host.AppSetting("CWH_AllowedApprovalDays", (((int)DateTime.Today.DayOfWeek + 1) % 7).ToString());
        try
        {
            form = new Form(site.Host.Run(Query("All"), null, "BindCompressedWorkHoursSanctionDetails"));
            form.Fields[Grid + "ctl02$deletethis"] = "on";
            html = site.Host.Run(Query("All"), form.Post("ctl00$MainContent$btnReject"));
        }
        finally
        {
            site.Host.AppSetting("CWH_AllowedApprovalDays", ((int)DateTime.Today.DayOfWeek).ToString());
        }
        // The reject is refused with tomorrow's day named, and application 1 keeps its approved
        // values.
        Assert.Contains("alert('Action is allowed only on " + DateTime.Today.AddDays(1).DayOfWeek + " as per company policy.');", html);
        Assert.Equal("Approved|Fine by me|1|11", Stored(1));

        // Basil's reporting-to person is also his sanctioning authority: a Pending mail goes to him.
        form = new Form(site.Host.Run(Query("All"), null, "BindCompressedWorkHoursSanctionDetails"));
        form.Fields[Grid + "ctl02$deletethis"] = "on";
        // Setting row 1 back to Pending saves and sends one more mail.
        html = site.Host.Run(Query("All"), form.Post("ctl00$MainContent$btnPending"));
        Assert.Contains("alert('Saved successfully and the mail has been sent.');", html);
        // Of all the mails in the folder, only this new one is addressed to the approver.
        Assert.Single(Directory.GetFiles(Path.Combine(site.MailDir, "new")).Select(File.ReadAllText), mail => Regex.IsMatch(mail, "(?m)^To: approver@example.com\\r?$"));
    }

    [Fact]
    public void BackClearsTheListAndReturnsToTheApprovalPage()
    {
        site.Database(Company + Application(1, 2, 0, "Pending"));
        SignIn();
        Form form = new Form(site.Host.Run(Query("All"), null, "BindCompressedWorkHoursSanctionDetails"));
        // Back redirects to the approval page and drops the list from the session.
        site.Host.Run(Query("All"), form.Post("ctl00$MainContent$btn_Back"));
        Assert.Equal("/TA_UI_Transactions_CompressedWorkHoursApproval.aspx", site.Host.Location);
        Assert.Null(site.Host.Session("DataCompressedWorkHoursSanction"));
    }

    [Fact]
    public void NoSignedInEmployeeGoesToSignIn()
    {
        site.Database(Company);
        // An empty session has no EmpAutoId, so the request is redirected to the sign-in stub with
        // its return URL, as BasePage does.
        site.Host.SignIn(new Hashtable());
        site.Host.Run(Query("All"), null);
        Assert.StartsWith("/stubs/SignIn.aspx?ReturnUrl=", site.Host.Location);
    }
}
