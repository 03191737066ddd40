/*
 * Gathers the lookups the pages share. Each method either runs one parameterised query through
 * SqliteHelper and returns its DataSet, or acts directly on the session or on SMTP. The menu
 * queries join Menu_Pages to UserGroup_Rights, so a group sees only the pages it holds viewPrv on.
 * The date helper converts the user's date format to MM/dd/yyyy, the form the data classes parse.
 */
using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Net.Mail;
using System.Web;

/// <summary>
/// Shared lookups of the application: licence, menu, year settings, employees and mail.
/// </summary>
public class cls_Common
{
    public int CheckPageExistsInLicense(int pageId)
    {
        DataSet ds = SqliteHelper.Query("SELECT PageId FROM License_Pages WHERE PageId = @PageId", "@PageId", pageId);
        // Returns 1 when License_Pages has a row for the page, and 0 otherwise.
        return ds.Tables[0].Rows.Count > 0 ? 1 : 0;
    }

    /// <summary>Turns a date written in the user's format into MM/dd/yyyy.</summary>
    public string DateConvertion(string dateFormat, string date)
    {
        // ParseExact with the invariant culture must match dateFormat exactly after trimming, or
        // it throws. Example: "dd/MM/yyyy" with " 05/03/2024 " gives "03/05/2024".
        return DateTime.ParseExact(date.Trim(), dateFormat, CultureInfo.InvariantCulture).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
    }

    /// <summary>Records the current page's menu entry for the master page to mark.</summary>
    public void menu(string menuName, string pageId)
    {
        HttpContext.Current.Session["ActiveMenu"] = menuName;
    }

    public DataSet getUserMenu(int parentPageId, short userGroupId, string demoType)
    {
        // Lists the group's viewable non-report pages under parentPageId in display order. An
        // empty demoType keeps every page. Otherwise the page's comma-separated Editions must hold
        // demoType as a whole entry: Editions "A,B" becomes ",A,B,", which matches "B" but no
        // partial value.
        return SqliteHelper.Query(
            "SELECT m.PageId AS pageid, m.displayName, m.path FROM Menu_Pages m " +
            "JOIN UserGroup_Rights r ON r.PageId = m.PageId AND r.UserGroup_Id = @UserGroupId AND r.Privilege = 'viewPrv' " +
            "WHERE m.ParentPageId = @ParentPageId AND m.IsReport = 0 " +
            "AND (@DemoType = '' OR ',' || m.Editions || ',' LIKE '%,' || @DemoType || ',%') " +
            "ORDER BY m.DisplayOrder, m.PageId",
            "@UserGroupId", userGroupId, "@ParentPageId", parentPageId, "@DemoType", demoType ?? string.Empty);
    }

    public DataSet getReportMenu(string menu, short userGroupId)
    {
        string sql = "SELECT DISTINCT m.ParentPageId AS ParentIdForSubMenu FROM Menu_Pages m ";
        // For "ReportsMenu" the result is the distinct parent ids of the group's viewable report
        // pages. Any other value is taken as a parent page id, and that parent's report pages are
        // listed. ORDER BY 1 sorts on whichever column comes first.
        if (menu != "ReportsMenu")
        {
            sql = "SELECT m.PageId AS pageid, m.displayName, m.path FROM Menu_Pages m ";
        }
        return SqliteHelper.Query(sql +
            "JOIN UserGroup_Rights r ON r.PageId = m.PageId AND r.UserGroup_Id = @UserGroupId AND r.Privilege = 'viewPrv' " +
            "WHERE m.IsReport = 1 AND (@Menu = 'ReportsMenu' OR m.ParentPageId = @Menu) ORDER BY 1",
            "@UserGroupId", userGroupId, "@Menu", menu);
    }

    public DataSet GetYearsetting()
    {
        // Returns the active year rows. FromDate is returned twice, once as YearSettingFromDate
        // and once under its own name.
        return SqliteHelper.Query("SELECT YearSettings_Id, FromDate AS YearSettingFromDate, ToDate AS YearSettingToDate, StartYear, StartMonth, EndYear, EndMonth, FromDate FROM YearSettings WHERE IsActive = 1");
    }

    public DataSet getEmployeeAutoId(string employeeCode)
    {
        // An unknown code gives an empty table.
        return SqliteHelper.Query("SELECT Employee_Id FROM Employees WHERE Employee_Code_Id = @EmployeeCode", "@EmployeeCode", employeeCode);
    }

    public void SendMail(MailMessage mail)
    {
        mail.IsBodyHtml = true;
        // The body is always sent as HTML. The server and port come from the app settings, and the
        // test fixture points SMTPPort at its own SMTP process.
        using (SmtpClient client = new SmtpClient(ConfigurationManager.AppSettings["SMTPServer"], Convert.ToInt32(ConfigurationManager.AppSettings["SMTPPort"])))
        {
            client.Send(mail);
        }
    }
}
