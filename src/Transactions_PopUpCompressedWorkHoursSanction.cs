/*
 * Shows a popup list of compressed-work-hours applications, filtered by values from the query
 * string, and lets an approver move the ticked ones to Pending, Approved, Forwarded or Rejected,
 * emailing the people involved. Page_Load checks the license, company selection and approval
 * settings, works out a default date range from the active year settings, and binds the grid. The
 * bound DataTable lives in Session["DataCompressedWorkHoursSanction"], and every later handler
 * reads and writes that same table: checkbox toggles, paging, row binding and the status update.
 * Its "SelectedRecords" column holds the selection, and rejected rows or rows dated outside the
 * current Monday–Friday week are forced to "0". Each status button first checks the allowed
 * weekday, then UpdatedCompressedWorkHoursStatus sends the ticked rows as XML to the update call,
 * mails each row on success and navigates back to the approval list.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net.Mail;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ASP {
    
    
    /// <summary>
    /// Transactions_PopUpCompressedWorkHoursSanction
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Compilation.RedirectedClassGenerator", "11.0.0.0")]
    public class Transactions_PopUpCompressedWorkHoursSanction : Base.BasePage, System.Web.SessionState.IRequiresSessionState {
        
        /// <summary>
        /// Profile property.
        /// </summary>
        protected new global::System.Web.Profile.DefaultProfile Profile {
            get {
                // Casts the request's profile to the default profile type so pages can reach its
                // typed members.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        /// ApplicationInstance property.
        /// </summary>
        protected new global::ASP.global_asax ApplicationInstance {
            get {
                // Casts the running application object to the site's global application class.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// lbl_Header control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lbl_Header;
        
        /// <summary>
        /// site control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.SiteMapPath site;
        
        /// <summary>
        /// gdCompressedWorkHoursSanctionView control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.GridView gdCompressedWorkHoursSanctionView;
        
        /// <summary>
        /// Div1 control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;
        
        /// <summary>
        /// lblRemarks control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblRemarks;
        
        /// <summary>
        /// txtRemarks control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox txtRemarks;
        
        /// <summary>
        /// btnPending control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.LinkButton btnPending;
        
        /// <summary>
        /// btnApproved control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.LinkButton btnApproved;
        
        /// <summary>
        /// btnForwarded control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.LinkButton btnForwarded;
        
        /// <summary>
        /// btnReject control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.LinkButton btnReject;
        
        /// <summary>
        /// btn_Back control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.LinkButton btn_Back;
        
        /// <summary>
        /// lblApprovalStatus control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblApprovalStatus;

        /// <summary>
        /// Built in Page_Load from the language name kept in Session["Session_ActiveLanguage"], and
        /// rebuilt the same way by loadMenu; every localized text on the page and in the mails
        /// comes from it.
        /// </summary>
        private ResourceManager rm;
        /// <summary>
        /// Culture taken from the current thread in Page_Load and passed to most resource lookups,
        /// so labels follow the request culture.
        /// </summary>
        private CultureInfo ci;
        /// <summary>
        /// Culture passed to the resource lookups that fill the mail body labels in SendMail.
        /// </summary>
        private CultureInfo objCultureInfo;
        /// <summary>
        /// Scratch month number, reused first for the start month and then for the end month of the
        /// active year setting.
        /// </summary>
        private int vmonthValue;
        /// <summary>
        /// Start of the active year as an "M/1/yyyy" string; it becomes the default From_Date when
        /// the query string gives none.
        /// </summary>
        private string startDate;
        /// <summary>
        /// Becomes true only when UpdatedCompressedWorkHoursStatus finds at least one ticked row;
        /// each status button checks it after the call and shows a "select any record" alert when
        /// it is still false.
        /// </summary>
        private bool CheckGrid;
        private bool statusProcess;
        /// <summary>
        /// Starts false on each request and is set true only at the end of Page_Load, after the
        /// first bind. It is cleared when the bound table is empty, and
        /// BindCompressedWorkHoursSanctionDetails restores the header checkbox only while it is
        /// true.
        /// </summary>
        private bool checkRecordExists;
        private int intCount;
        /// <summary>
        /// Category and type filters read from the EmpCategory and EmpType query values, which must
        /// be present and numeric.
        /// </summary>
        private int EmployeeCategory;
        private int EmployeeType;
        /// <summary>
        /// End of the active year as an "M/d/yyyy" string using the real last day of the end month;
        /// it is the default To_Date.
        /// </summary>
        private string endDate;
        /// <summary>
        /// Date format from Session["MDateFormat"]; used to convert the incoming filter dates and
        /// to format dates for the mail subject, body and link.
        /// </summary>
        private string gstrDateFormat;
        /// <summary>
        /// Organisation level filter passed to the data calls; comes from ParentID or the session
        /// level, and "0" is turned into null before binding.
        /// </summary>
        private string LevelId;
        /// <summary>
        /// Status filter from the query string; "-Select Status-" is turned into "All" before
        /// binding, and the value also decides which action buttons are enabled.
        /// </summary>
        private string Status;
        private string From_Date;
        private string To_Date;
        private string StartMonth;
        private string EndMonth;
        private string StartYear;
        private string EndYear;
        private string EmployeeID;
        private string EmployeeName;
        /// <summary>
        /// Mail addresses looked up again for each mailed row; they are reset to empty before each
        /// lookup so one row's address never carries over to the next.
        /// </summary>
        private string strEmailIdSanctioningAuthority;
        private string strEmailIdReportingTo;
        /// <summary>
        /// Employee key for the row being mailed, found from the employee code; stays 0 when the
        /// lookup returns nothing.
        /// </summary>
        private int EmployeeAutoId;

        /// <summary>
        /// One of three cls_Common instances. This one serves getEmployeeAutoId in the mail loop,
        /// objClassCommon handles menu registration and sending mail, and objcls_Common handles the
        /// license checks and date conversion.
        /// </summary>
        private cls_Common objCommon = new cls_Common();
        private DataSet dsEmailIdOfSanctionAuthority = new DataSet();
        private DataSet dsEmailIdOfReportingTo = new DataSet();
        /// <summary>
        /// Looks up the reporting-to and sanctioning-authority mail addresses for an employee key.
        /// </summary>
        private PermissionEventData objPermissionEventData = new PermissionEventData();
        private CompressedWorkHoursApplicationEventData objCompressedWorkHours = new CompressedWorkHoursApplicationEventData();
        /// <summary>
        /// Used only to read back ParentID and EmailId for an application before its mail is built.
        /// </summary>
        private CompressedWorkHoursApplicationEventData objCompressedWorkHoursGetBack = new CompressedWorkHoursApplicationEventData();
        private cls_Common objClassCommon = new cls_Common();
        private Cls_CheckUser objCheckUser = new Cls_CheckUser();
        /// <summary>
        /// Data access for the grid contents and for the group status update.
        /// </summary>
        private CompressedWorkHoursApplicationEventData objCompressedWorkHoursEventData = new CompressedWorkHoursApplicationEventData();
        /// <summary>
        /// Supplies the mail templates, chosen by script name in SendMail.
        /// </summary>
        private LeaveApplicationEventData objLeaveApplicationEventData = new LeaveApplicationEventData();
        private YearSettingsEventData objYearSettingsEventData = new YearSettingsEventData();
        private cls_Common objcls_Common = new cls_Common();
        private Rpt_Common rptcommon = new Rpt_Common();
        /// <summary>
        /// Table returned by the detail query; after binding it is also stored in session, and that
        /// session copy is what later requests work on.
        /// </summary>
        private DataTable dtCompressedWorkHoursSanctionView = new DataTable();
        private DataSet dsYearSetting = new DataSet();
        private DataSet ds_Checkuser = new DataSet();
        private string TimeFormat = string.Empty;
        /// <summary>
        /// Swipe-card filter from the query string, passed through unchanged to both detail
        /// queries.
        /// </summary>
        private string strSwipeCard = "";
        /// <summary>
        /// Result of the most recent SendMail call. It is true after a send and false when there is
        /// no template, no approver address or an exception; the caller combines it across rows.
        /// </summary>
        private bool blnCheckEmail = true;

        /// <summary>
        /// Tried in array order, and the first format that matches wins, so an ambiguous
        /// "03/04/2024" is read as 3 April through "dd/MM/yyyy" before "MM/dd/yyyy" is reached.
        /// </summary>
        private static readonly string[] _knownDateFormats = new string[] { "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss", "dd-MMM-yyyy", "dd MMM yyyy", "MMM dd, yyyy", "dd/MM/yyyy", "dd-MM-yyyy", "dd/MM/yy", "dd-MMM-yy", "MM/dd/yyyy", "MM-dd-yyyy", "MM/dd/yy", "M/d/yyyy", "d/M/yyyy" };

        /// <summary>
        /// Parses a date string from grid data or the session table. It trims the text, tries the
        /// exact formats above with the invariant culture, then falls back to a general invariant
        /// parse. Null, empty or whitespace input gives false with DateTime.MinValue.
        /// </summary>
        private static bool TryParseGridDate(string dateStr, out DateTime result)
        {
            result = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(dateStr))
            {
                return false;
            }
            if (DateTime.TryParseExact(dateStr.Trim(), _knownDateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return true;
            }
            return DateTime.TryParse(dateStr.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
        }

        /// <summary>
        /// Strict form of TryParseGridDate for values that must be dates. It throws FormatException
        /// with the offending text, and the mail loop that calls it does not catch the exception.
        /// </summary>
        private static DateTime ParseDateSafe(string dateStr)
        {
            DateTime parsed;
            if (TryParseGridDate(dateStr, out parsed))
            {
                return parsed;
            }
            throw new FormatException("Cannot parse date '" + dateStr + "'.");
        }

        /// <summary>
        /// Reformats a date string for display. If either argument is null or empty, or the text
        /// cannot be parsed, the input comes back unchanged. For example, "2024-03-05" with
        /// "dd/MM/yyyy" becomes "05/03/2024".
        /// </summary>
        private static string FormatDateSafe(string dateStr, string targetFormat)
        {
            if (string.IsNullOrEmpty(dateStr) || string.IsNullOrEmpty(targetFormat))
            {
                return dateStr;
            }
            DateTime parsed;
            if (TryParseGridDate(dateStr, out parsed))
            {
                return parsed.ToString(targetFormat, CultureInfo.InvariantCulture);
            }
            return dateStr;
        }

        /// <summary>
        /// Returns the Monday and Friday of the week that contains today, with Sunday counted as
        /// the end of the previous week. On a Wednesday, DayOfWeek is 3, so Monday is today minus
        /// 2. On a Sunday, Monday is six days back. On a Saturday, Monday is five days back and
        /// Friday is yesterday.
        /// </summary>
        private static void GetCurrentWeekBounds(out DateTime monday, out DateTime friday)
        {
            DateTime today = DateTime.Today;
            int dayOfWeek = (int)today.DayOfWeek;
            monday = today.AddDays(dayOfWeek == (int)DayOfWeek.Sunday ? -6 : -(dayOfWeek - 1));
            friday = monday.AddDays(4);
        }

        /// <summary>
        /// Approval rule used on ticked rows. The row passes when its ApplicationDate lies between
        /// this week's Monday and Friday inclusive. It also passes when the column is absent or the
        /// date cannot be parsed, so only dates that can be read are ever refused.
        /// </summary>
        private static bool IsApplicationDateInCurrentWeek(DataRow dr, DataTable dt)
        {
            if (!dt.Columns.Contains("ApplicationDate"))
            {
                return true;
            }
            string applicationDate = Convert.ToString(dr["ApplicationDate"]);
            DateTime parsedDate;
            if (!TryParseGridDate(applicationDate, out parsedDate))
            {
                return true;
            }
            DateTime monday, friday;
            GetCurrentWeekBounds(out monday, out friday);
            return parsedDate.Date >= monday.Date && parsedDate.Date <= friday.Date;
        }

        /// <summary>
        /// Reads CWH_AllowedApprovalDays as comma-separated DayOfWeek numbers, where 0 is Sunday
        /// and 6 is Saturday. For example, "1, 3" allows Monday and Wednesday. Entries that are not
        /// numbers are skipped. When the setting is blank, only Monday and Tuesday are allowed;
        /// when it has entries but none equals today, the answer is false.
        /// </summary>
        private bool IsActionAllowedToday()
        {
            int today = (int)DateTime.Today.DayOfWeek;
            string allowedDays = ConfigurationManager.AppSettings["CWH_AllowedApprovalDays"];
            if (string.IsNullOrWhiteSpace(allowedDays))
            {
                return today == (int)DayOfWeek.Monday || today == (int)DayOfWeek.Tuesday;
            }
            int day;
            foreach (string part in allowedDays.Split(','))
            {
                if (int.TryParse(part.Trim(), out day) && day == today)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns the same setting into readable text, keeping the configured order. For example,
        /// "1,3,5" gives "Monday, Wednesday and Friday". Numbers outside 0–6 and text entries are
        /// dropped, and if nothing is left the default "Monday and Tuesday" text is used.
        /// </summary>
        private string GetAllowedDayNames()
        {
            string allowedDays = ConfigurationManager.AppSettings["CWH_AllowedApprovalDays"];
            if (string.IsNullOrWhiteSpace(allowedDays))
            {
                return "Monday and Tuesday";
            }
            List<string> dayNames = new List<string>();
            int day;
            foreach (string part in allowedDays.Split(','))
            {
                if (int.TryParse(part.Trim(), out day) && day >= 0 && day <= 6)
                {
                    dayNames.Add(((DayOfWeek)day).ToString());
                }
            }
            if (dayNames.Count == 0)
            {
                return "Monday and Tuesday";
            }
            if (dayNames.Count == 1)
            {
                return dayNames[0];
            }
            return string.Join(", ", dayNames.GetRange(0, dayNames.Count - 1).ToArray()) + " and " + dayNames[dayNames.Count - 1];
        }

        /// <summary>
        /// Picks the alert text for a blocked weekday in this order: the Alert_ActionAllowedOnlyOn
        /// resource, then the DayRestrictionApprovalMessage setting, then a built-in sentence. Any
        /// exception from the resource lookup is swallowed so that the fallbacks still apply.
        /// </summary>
        private string GetDayRestrictionMessage()
        {
            string resourceMessage = string.Empty;
            try
            {
                resourceMessage = rm.GetString("Alert_ActionAllowedOnlyOn", ci);
            }
            catch
            {
            }
            if (!string.IsNullOrWhiteSpace(resourceMessage))
            {
                return resourceMessage;
            }
            string configMessage = ConfigurationManager.AppSettings["DayRestrictionApprovalMessage"];
            if (!string.IsNullOrWhiteSpace(configMessage))
            {
                // A configured message without "{0}" is used as written. Otherwise the day names
                // are inserted, so "Only on {0}." with the default days reads "Only on Monday and
                // Tuesday."
                if (!configMessage.Contains("{0}"))
                {
                    return configMessage;
                }
                return string.Format(configMessage, GetAllowedDayNames());
            }
            return "Action is allowed only on " + GetAllowedDayNames() + " as per company policy.";
        }

        /// <summary>
        /// Runs the base page checks before doing anything of its own. The query-string filters are
        /// re-read on every request, including postbacks, so the fields always hold the current
        /// values. The checks, defaults and first bind run only on the first GET.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.CheckPages(0);
            base.Page_Load(sender, e);
            // When the page is not licensed, the script closes the parent window's modal and the
            // load stops before any resource or filter setup.
            if (objcls_Common.CheckPageExistsInLicense(335) == 0)
            {
                Page.RegisterStartupScript("AlertCWH", "<script language='javascript'>parent.$('#myModal').modal('hide');</script>");
                return;
            }
            string activeLanguage = Convert.ToString(Session["Session_ActiveLanguage"]);
            // The resource manager must exist before LoadYear, LoadStrings and the alert scripts
            // below call it.
            rm = new ResourceManager(activeLanguage, Assembly.Load("App_GlobalResources"));
            ci = Thread.CurrentThread.CurrentCulture;
            site.SiteMapProvider = Convert.ToString(Session["SiteMapProvider"]);
            if (!IsPostBack)
            {
                // The menu and year label are built only when the session has no stored menu yet,
                // which normally means once per session. GenerateMenu must run before LoadYear
                // because LoadYear reads the cache entry GenerateMenu writes.
                if (Convert.ToString(Session["TopMenuPrevious"]) == "")
                {
                    GenerateMenu();
                    loadMenu();
                    LoadYear();
                }
                objClassCommon.menu("CompressedWorkHoursApplication", "335");
                UserRights();
                LoadStrings(ci);
                // Sends localized alert texts to client-side functions, so the page's browser
                // script shows messages in the active language.
                string alertScript = "<script language='javascript'>";
                alertScript = alertScript + "MaxLengthh('" + rm.GetString("Alert_MaximumLengthis", ci) + "');";
                alertScript = alertScript + "SetAlertMessages_DeleteRestore('" + rm.GetString("Alert_ConfirmDelete") + "','" + rm.GetString("Alert_SelectItemsToDelete") + "','" + rm.GetString("Alert_ConfirmDeletePermanent") + "','" + rm.GetString("Alert_Areyousuretorestore") + "','" + rm.GetString("Alert_SelectItemsToRestore") + "','" + rm.GetString("Alert_SelectItemToForwarded") + "','" + rm.GetString("Alert_SelectItemToApproved") + "');";
                alertScript += "</script>";
                Page.RegisterStartupScript("SetAlertMessages", alertScript);
            }
            Status = Convert.ToString(Request.QueryString["Status"]);
            Session["ActualStatus"] = Status;
            From_Date = Convert.ToString(Request.QueryString["FromDate"]);
            To_Date = Convert.ToString(Request.QueryString["ToDate"]);
            EmployeeID = Convert.ToString(Request.QueryString["EmpId"]);
            EmployeeName = Convert.ToString(Request.QueryString["EmpName"]);
            // Convert.ToInt32 on these values throws when the parameter is missing or not a
            // number, so callers must always send EmpCategory and EmpType.
            EmployeeCategory = Convert.ToInt32(Request.QueryString["EmpCategory"].ToString());
            EmployeeType = Convert.ToInt32(Request.QueryString["EmpType"].ToString());
            strSwipeCard = Convert.ToString(Request.QueryString["SwipeCard"]);
            // A ParentID of "0" is treated as "1". When ParentID is missing, the level comes from
            // rptcommon.getNodes using the session level and rights. When it is present, it also
            // replaces Session["parentLevelId"], which the company checks below then use.
            string parentId = Convert.ToString(Request.QueryString["ParentID"]) == "0" ? "1" : Convert.ToString(Request.QueryString["ParentID"]);
            if (string.IsNullOrEmpty(parentId))
            {
                LevelId = rptcommon.getNodes(Convert.ToInt32(Session["parentLevelId"]), Convert.ToString(Session["LevelRights"]));
            }
            else
            {
                LevelId = parentId;
                Session["parentLevelId"] = parentId;
            }
            gstrDateFormat = Convert.ToString(Session["MDateFormat"]);
            TimeFormat = Convert.ToString(Session["ITimeFormat"]);
            // "LT" in the session is mapped to a 12-hour pattern with an AM/PM designator.
            if (TimeFormat == "LT")
            {
                TimeFormat = "hh:mm tt";
            }
            // The filter dates arrive in the user's display format and are converted by
            // DateConvertion before use; empty values are left for the year-setting defaults
            // below.
            if (!string.IsNullOrEmpty(From_Date))
            {
                From_Date = objcls_Common.DateConvertion(gstrDateFormat, From_Date);
            }
            if (!string.IsNullOrEmpty(To_Date))
            {
                To_Date = objcls_Common.DateConvertion(gstrDateFormat, To_Date);
            }
            if (!IsPostBack)
            {
                string script = "<script language='javascript'>";
                // With no company level in session, the page shows an alert, closes the parent
                // modal and binds nothing.
                if (Session["parentLevelId"] == null || Convert.ToInt32(Session["parentLevelId"]) == 0)
                {
                    Div1.Visible = false;
                    script = script + "alert('" + rm.GetString("Alert_SelectCompany", ci) + "');parent.$('#myModal').modal('hide');";
                    script += "</script>";
                    Page.RegisterStartupScript("AlertCWH", script);
                    return;
                }
                int parentCompanyId = getParentCompany(Convert.ToInt32(Session["parentLevelId"]));
                // Only the two refusing results stop the load. "ApprovalRequired", and the empty
                // string GetApprovalStatus can return, both go on to binding.
                string approvalStatus = GetApprovalStatus(parentCompanyId, "CompressedWorkHours");
                switch (approvalStatus)
                {
                    case "ApprovalNotRequired":
                        Div1.Visible = false;
                        script = script + "alert('" + rm.GetString("Alert_ApprovalNotRequiredforthiscompany", ci) + "');parent.$('#myModal').modal('hide');";
                        script += "</script>";
                        Page.RegisterStartupScript("AlertCWH", script);
                        return;
                    case "NotDefined":
                        Div1.Visible = false;
                        script = script + "alert('" + rm.GetString("Alert_ApprovalSettingsnotdefinedforthiscompany", ci) + "');parent.$('#myModal').modal('hide');";
                        script += "</script>";
                        Page.RegisterStartupScript("AlertCWH", script);
                        return;
                }
                gstrDateFormat = Convert.ToString(Session["MDateFormat"]);
                dsYearSetting = objYearSettingsEventData.GetActiveYearSettings();
                // With no active year setting the grid is never bound, so the session table from
                // any earlier visit is left unchanged.
                if (dsYearSetting.Tables[0].Rows.Count <= 0)
                {
                    return;
                }
                StartMonth = dsYearSetting.Tables[0].Rows[0]["StartMonth"].ToString();
                StartYear = dsYearSetting.Tables[0].Rows[0]["StartYear"].ToString();
                vmonthValue = MonthValue(StartMonth);
                // Builds the year bounds as month/day/year strings. For example, April 2023 to
                // February 2024 gives "4/1/2023" and, with DaysInMonth(2024, 2) = 29, "2/29/2024".
                // A month name MonthValue does not know gives 0 and leaves the end day at 31.
                startDate = vmonthValue.ToString() + "/1/" + StartYear;
                EndMonth = dsYearSetting.Tables[0].Rows[0]["EndMonth"].ToString();
                EndYear = dsYearSetting.Tables[0].Rows[0]["EndYear"].ToString();
                vmonthValue = MonthValue(EndMonth);
                int endDay = 31;
                int endYearValue;
                if (vmonthValue >= 1 && vmonthValue <= 12 && int.TryParse(EndYear, out endYearValue) && endYearValue >= 1 && endYearValue <= 9999)
                {
                    endDay = DateTime.DaysInMonth(endYearValue, vmonthValue);
                }
                endDate = vmonthValue.ToString() + "/" + endDay.ToString() + "/" + EndYear;
                if (LevelId == "0")
                {
                    LevelId = null;
                }
                if (Status == "-Select Status-")
                {
                    Status = "All";
                }
                if (string.IsNullOrEmpty(From_Date))
                {
                    From_Date = startDate;
                }
                if (string.IsNullOrEmpty(To_Date))
                {
                    To_Date = endDate;
                }
                BindCompressedWorkHoursSanctionDetails();
                // Enables only the moves allowed from the filtered status. From Pending you can
                // forward or reject, from Forwarded you can approve or reject, and Approved or
                // Rejected lists allow only reject. "All" or any other value leaves the markup
                // defaults.
                switch (Status)
                {
                    case "Pending":
                        btnPending.Enabled = false;
                        btnForwarded.Enabled = true;
                        btnApproved.Enabled = false;
                        btnReject.Enabled = true;
                        break;
                    case "Approved":
                        btnPending.Enabled = false;
                        btnForwarded.Enabled = false;
                        btnApproved.Enabled = false;
                        btnReject.Enabled = true;
                        break;
                    case "Forwarded":
                        btnPending.Enabled = false;
                        btnForwarded.Enabled = false;
                        btnApproved.Enabled = true;
                        btnReject.Enabled = true;
                        break;
                    case "Rejected":
                        btnPending.Enabled = false;
                        btnForwarded.Enabled = false;
                        btnApproved.Enabled = false;
                        btnReject.Enabled = true;
                        break;
                }
            }
            // Set only after the first bind, so during that bind the header checkbox is not
            // restored.
            checkRecordExists = true;
        }

        /// <summary>
        /// Builds the navigation menu HTML from the user-group menu tables and stores it in
        /// Session["TopMenu"] and Session["TopMenuPrevious"]. The second key is what Page_Load
        /// checks to skip rebuilding. Arabic ("Resources.Resource_AR") gets a simpler markup whose
        /// third level comes from the report menu. Other languages get three getUserMenu levels
        /// with icons and "_Title" and "_Icon" resource keys.
        /// </summary>
        private void loadMenu()
        {
            string activeLanguage = Convert.ToString(Session["Session_ActiveLanguage"]);
            rm = new ResourceManager(activeLanguage, Assembly.Load("App_GlobalResources"));
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            string demoType = string.Empty;
            // Only "Standard" and "Express" are passed through as the demo type; any other session
            // value, or none, sends an empty string.
            if (Session["Demo"] != null)
            {
                if (Session["Demo"].ToString() == "Standard")
                {
                    demoType = "Standard";
                }
                else if (Session["Demo"].ToString() == "Express")
                {
                    demoType = "Express";
                }
            }
            cls_Common common = new cls_Common();
            DataSet dsMainMenu = new DataSet();
            DataSet dsSubMenu = new DataSet();
            DataSet dsReportMenu = new DataSet();
            DataSet dsChildMenu = new DataSet();
            string menuHtml = string.Empty;
            if (activeLanguage == "Resources.Resource_AR")
            {
                menuHtml = "<ul class='treeview-menu'>";
                // A user group of 0 leaves only the opening list tag, so the Arabic menu comes out
                // empty.
                if (Convert.ToInt16(Session["userGroup_Id"]) != 0)
                {
                    dsMainMenu = common.getUserMenu(0, Convert.ToInt16(Session["userGroup_Id"]), demoType);
                    for (int i = 0; i <= dsMainMenu.Tables[0].Rows.Count - 1; i++)
                    {
                        string displayName = dsMainMenu.Tables[0].Rows[i]["displayName"].ToString();
                        menuHtml = menuHtml + "<li class='hasmore'><a href='" + dsMainMenu.Tables[0].Rows[i]["path"] + "' title='" + rm.GetString(displayName, culture) + " '><span>" + rm.GetString(displayName, culture) + "</span> </a>";
                        dsSubMenu = common.getUserMenu(Convert.ToInt32(dsMainMenu.Tables[0].Rows[i]["pageid"]), Convert.ToInt16(Session["userGroup_Id"]), demoType);
                        menuHtml += "<ul class='treeview-menu'>";
                        for (int j = 0; j <= dsSubMenu.Tables[0].Rows.Count - 1; j++)
                        {
                            string subDisplayName = dsSubMenu.Tables[0].Rows[j]["displayName"].ToString();
                            if (dsSubMenu.Tables[0].Rows[j]["path"].ToString() != string.Empty)
                            {
                                menuHtml = menuHtml + "<li class='hasmore'><a href='" + dsSubMenu.Tables[0].Rows[j]["path"] + "' title='" + rm.GetString(subDisplayName, culture) + " '>" + rm.GetString(subDisplayName, culture) + " </a>";
                            }
                            else
                            {
                                menuHtml = menuHtml + "<li class='hasmore'><a title='" + rm.GetString(subDisplayName, culture) + " '><span class='nav-arrow'>" + rm.GetString(subDisplayName, culture) + " </span></a>";
                            }
                            // For each submenu row, every report-menu row is compared by
                            // ParentIdForSubMenu. Each match adds a nested dropdown loaded with
                            // that parent id.
                            dsReportMenu = common.getReportMenu("ReportsMenu", Convert.ToInt16(Session["userGroup_Id"]));
                            for (int k = 0; k <= dsReportMenu.Tables[0].Rows.Count - 1; k++)
                            {
                                if (dsSubMenu.Tables[0].Rows[j]["pageId"].ToString() == dsReportMenu.Tables[0].Rows[k]["ParentIdForSubMenu"].ToString())
                                {
                                    dsChildMenu = common.getReportMenu(dsReportMenu.Tables[0].Rows[k]["ParentIdForSubMenu"].ToString(), Convert.ToInt16(Session["userGroup_Id"]));
                                    menuHtml += "<ul class='dropdown'>";
                                    for (int m = 0; m <= dsChildMenu.Tables[0].Rows.Count - 1; m++)
                                    {
                                        string childDisplayName = dsChildMenu.Tables[0].Rows[m]["displayName"].ToString();
                                        menuHtml = menuHtml + "<li class='hasmore'><a href='" + dsChildMenu.Tables[0].Rows[m]["path"] + "' title='" + rm.GetString(childDisplayName, culture) + " '>" + rm.GetString(childDisplayName, culture) + "</a></li>";
                                    }
                                    menuHtml += "</ul>";
                                }
                            }
                            menuHtml += "</li>";
                        }
                        menuHtml += "</ul></li>";
                        dsSubMenu.Dispose();
                    }
                }
                menuHtml += "</ul></div>";
            }
            else if (Convert.ToInt16(Session["userGroup_Id"]) != 0)
            {
                dsMainMenu = common.getUserMenu(0, Convert.ToInt16(Session["userGroup_Id"]), demoType);
                for (int i = 0; i <= dsMainMenu.Tables[0].Rows.Count - 1; i++)
                {
                    string displayName = Convert.ToString(dsMainMenu.Tables[0].Rows[i]["displayName"]);
                    string titleKey = displayName + "_Title";
                    string iconKey = displayName + "_Icon";
                    dsSubMenu = common.getUserMenu(Convert.ToInt32(dsMainMenu.Tables[0].Rows[i]["pageid"]), Convert.ToInt16(Session["userGroup_Id"]), demoType);
                    // A main entry gets the right-arrow icon and an opening nested list only when
                    // it has submenu rows. The matching close at the end of the loop uses the same
                    // test, so the tags stay balanced.
                    if (dsSubMenu.Tables[0].Rows.Count > 0)
                    {
                        menuHtml = menuHtml + "<li id='" + displayName + "'><a class='menu-hed' href='" + dsMainMenu.Tables[0].Rows[i]["path"] + "' id='" + Convert.ToString(dsMainMenu.Tables[0].Rows[i]["pageid"]) + "' title='" + rm.GetString(titleKey, culture) + " '><img class='icon' src='dist/img/" + rm.GetString(iconKey, culture) + "'><span>" + rm.GetString(displayName, culture) + "</span><i class='fa fa-angle-right pull-right'></i></a>";
                        menuHtml += "<ul class='treeview-menu'>";
                    }
                    else
                    {
                        menuHtml = menuHtml + "<li id='" + displayName + "'><a class='menu-hed' href='" + dsMainMenu.Tables[0].Rows[i]["path"] + "' id='" + Convert.ToString(dsMainMenu.Tables[0].Rows[i]["pageid"]) + "' title='" + rm.GetString(titleKey, culture) + " '><img class='icon' src='dist/img/" + rm.GetString(iconKey, culture) + "'><span>" + rm.GetString(displayName, culture) + "</span></a>";
                    }
                    for (int j = 0; j <= dsSubMenu.Tables[0].Rows.Count - 1; j++)
                    {
                        string subDisplayName = Convert.ToString(dsSubMenu.Tables[0].Rows[j]["displayName"]);
                        string subTitleKey = subDisplayName + "_Title";
                        // A submenu row with an empty path is rendered as a non-navigating heading
                        // with an arrow, because it only groups child entries.
                        if (dsSubMenu.Tables[0].Rows[j]["path"].ToString() != string.Empty)
                        {
                            menuHtml = menuHtml + "<li id='" + subDisplayName + "'><a href='" + dsSubMenu.Tables[0].Rows[j]["path"] + "' id='" + Convert.ToString(dsSubMenu.Tables[0].Rows[j]["pageid"]) + "' title='" + rm.GetString(subTitleKey, culture) + " '><i class='fa fa-circle-o'></i>" + rm.GetString(subDisplayName, culture) + " </a>";
                        }
                        else
                        {
                            menuHtml = menuHtml + "<li id='" + subDisplayName + "'><a id='" + Convert.ToString(dsSubMenu.Tables[0].Rows[j]["pageid"]) + "' title='" + rm.GetString(subTitleKey, culture) + " '><i class='fa fa-circle-o'></i>" + rm.GetString(subDisplayName, culture) + " <i class='fa fa-angle-right pull-right' style='padding-left:10px' ></i></a>";
                        }
                        dsChildMenu = common.getUserMenu(Convert.ToInt32(dsSubMenu.Tables[0].Rows[j]["pageId"]), Convert.ToInt16(Session["userGroup_Id"]), demoType);
                        if (dsChildMenu.Tables[0].Rows.Count > 0)
                        {
                            menuHtml = menuHtml + "<ul class='treeview-menu' id='" + dsSubMenu.Tables[0].Rows[j]["displayname"].ToString() + "' style='padding:10px'>";
                            for (int m = 0; m <= dsChildMenu.Tables[0].Rows.Count - 1; m++)
                            {
                                string childDisplayName = Convert.ToString(dsChildMenu.Tables[0].Rows[m]["displayName"]);
                                string childTitleKey = childDisplayName + "_Title";
                                menuHtml = menuHtml + "<li class='active' id='" + childDisplayName + "' style='padding-left:8px'><a href='" + dsChildMenu.Tables[0].Rows[m]["path"] + "' id='" + Convert.ToString(dsChildMenu.Tables[0].Rows[m]["pageid"]) + "' title='" + rm.GetString(childTitleKey, culture) + " '><i class='fa fa-circle-o'></i>" + rm.GetString(childDisplayName, culture) + "</a></li>";
                            }
                            // Exactly two child entries add a separator item at the end of that
                            // child list.
                            if (dsChildMenu.Tables[0].Rows.Count == 2)
                            {
                                menuHtml += "<li class='line-spec'></li>";
                            }
                            menuHtml += "</ul>";
                        }
                        menuHtml += "</li>";
                    }
                    if (dsSubMenu.Tables[0].Rows.Count > 0)
                    {
                        menuHtml += "</ul>";
                    }
                    menuHtml += "</li>";
                    dsSubMenu.Dispose();
                }
            }
            dsMainMenu.Clear();
            dsMainMenu.Dispose();
            Session["TopMenuPrevious"] = menuHtml;
            Session["TopMenu"] = menuHtml;
        }

        /// <summary>
        /// Loads the active year setting into session values and into the application cache key
        /// "ActiveYearSetting" as readable text such as "April 2023 - March 2024". The cache is
        /// shared by all users, so the entry is replaced only when its text differs. With no year
        /// setting, the entry is set to empty and SearchFromDate becomes today's date as a
        /// formatted string.
        /// </summary>
        protected void GenerateMenu()
        {
            cls_Common common = new cls_Common();
            DataSet dsYear = new DataSet();
            string activeYearSetting = string.Empty;
            string startYear = string.Empty;
            string endYear = string.Empty;
            string startMonth = string.Empty;
            string endMonth = string.Empty;
            dsYear = common.GetYearsetting();
            if (dsYear.Tables[0].Rows.Count > 0)
            {
                Session["YearSettingsId"] = Convert.ToInt32(dsYear.Tables[0].Rows[0]["YearSettings_Id"]);
                Session["YearSettingFromDate"] = Convert.ToString(dsYear.Tables[0].Rows[0]["YearSettingFromDate"]);
                Session["YearSettingToDate"] = Convert.ToString(dsYear.Tables[0].Rows[0]["YearSettingToDate"]);
                startYear = dsYear.Tables[0].Rows[0]["StartYear"].ToString();
                startMonth = dsYear.Tables[0].Rows[0]["StartMonth"].ToString();
                endYear = dsYear.Tables[0].Rows[0]["EndYear"].ToString();
                endMonth = dsYear.Tables[0].Rows[0]["EndMonth"].ToString();
                Session["SearchFromDate"] = Convert.ToDateTime(dsYear.Tables[0].Rows[0]["FromDate"]);
                activeYearSetting = startMonth + " " + startYear + " - " + endMonth + " " + endYear;
                // TimeSpan(days, hours, minutes, seconds, ms) with Session.Timeout in the minutes
                // slot, so a 20-minute session gives a 20-minute sliding expiry.
                TimeSpan slidingExpiration = new TimeSpan(0, 0, HttpContext.Current.Session.Timeout, 0, 0);
                string cachedYearSetting = Convert.ToString(Cache["ActiveYearSetting"]);
                if (string.IsNullOrEmpty(cachedYearSetting))
                {
                    HttpContext.Current.Cache.Insert("ActiveYearSetting", activeYearSetting, null, DateTime.MaxValue, slidingExpiration, CacheItemPriority.NotRemovable, null);
                }
                else if (activeYearSetting != cachedYearSetting)
                {
                    HttpContext.Current.Cache.Remove("ActiveYearSetting");
                    HttpContext.Current.Cache.Insert("ActiveYearSetting", activeYearSetting, null, DateTime.MaxValue, slidingExpiration, CacheItemPriority.NotRemovable, null);
                }
            }
            else
            {
                TimeSpan slidingExpiration = new TimeSpan(0, 0, HttpContext.Current.Session.Timeout, 0, 0);
                HttpContext.Current.Cache.Remove("ActiveYearSetting");
                HttpContext.Current.Cache.Insert("ActiveYearSetting", "", null, DateTime.MaxValue, slidingExpiration, CacheItemPriority.NotRemovable, null);
                Session["SearchFromDate"] = DateTime.Today.ToString(Session["MDateFormat"].ToString());
            }
        }

        /// <summary>
        /// Shows the cached year text in the master page labels with month names shortened. For
        /// example, "April 2023 - March 2024" becomes "Apr 2023 - Mar 2024", and "May" maps to
        /// itself. An empty cache entry clears the data label.
        /// </summary>
        private void LoadYear()
        {
            Label lblYear = (Label)Master.FindControl("lblYear");
            Label lblYearData = (Label)Master.FindControl("lblYearData");
            string activeYearSetting = Convert.ToString(Cache["ActiveYearSetting"]);
            if (!string.IsNullOrEmpty(activeYearSetting))
            {
                lblYear.Text = rm.GetString("Year", ci);
                lblYearData.Text = activeYearSetting;
                string[] monthNames = new string[] { "January|Jan", "February|Feb", "March|Mar", "April|Apr", "May|May", "June|Jun", "July|Jul", "August|Aug", "September|Sep", "October|Oct", "November|Nov", "December|Dec" };
                foreach (string monthName in monthNames)
                {
                    string[] parts = monthName.Split('|');
                    if (lblYearData.Text.Contains(parts[0]))
                    {
                        lblYearData.Text = lblYearData.Text.Replace(parts[0], parts[1]);
                    }
                }
                return;
            }
            lblYearData.Text = string.Empty;
        }

        /// <summary>
        /// Calls GetOrgParentLevels_FromID with the level and then reads GetOrgParentLevels on the
        /// same object; the first row's LevelID is returned, or 0 when the result is null or empty.
        /// </summary>
        public int getParentCompany(int iEmployeeLevelID)
        {
            org_levelsEventData orgLevels = new org_levelsEventData();
            orgLevels.GetOrgParentLevels_FromID(iEmployeeLevelID);
            DataSet dsParentLevels = orgLevels.GetOrgParentLevels();
            int parentCompanyId = 0;
            if (dsParentLevels != null && dsParentLevels.Tables[0].Rows.Count > 0)
            {
                parentCompanyId = Convert.ToInt32(dsParentLevels.Tables[0].Rows[0]["LevelID"]);
            }
            return parentCompanyId;
        }

        /// <summary>
        /// Without license page 228, approval is always treated as required. With it, the boolean
        /// column named by strModule in the company's approval settings decides: false gives
        /// "ApprovalNotRequired", true gives "ApprovalRequired", and no row gives "NotDefined". A
        /// null result or one with no tables returns an empty string.
        /// </summary>
        public string GetApprovalStatus(int intCompanyId, string strModule)
        {
            int licenseExists = objcls_Common.CheckPageExistsInLicense(228);
            string approvalStatus = string.Empty;
            if (licenseExists == 1)
            {
                ShiftEvenData shiftData = new ShiftEvenData();
                DataSet dsApprovalSettings = shiftData.SelectApprovalSettings(intCompanyId);
                if (dsApprovalSettings != null && dsApprovalSettings.Tables.Count > 0)
                {
                    if (dsApprovalSettings.Tables[0].Rows.Count > 0)
                    {
                        approvalStatus = !Convert.ToBoolean(dsApprovalSettings.Tables[0].Rows[0][strModule]) ? "ApprovalNotRequired" : "ApprovalRequired";
                    }
                    else
                    {
                        approvalStatus = "NotDefined";
                    }
                }
            }
            else
            {
                approvalStatus = "ApprovalRequired";
            }
            return approvalStatus;
        }

        /// <summary>
        /// SuperAdmin users, or users with special rights, get a query that takes the dates as
        /// strings. Everyone else goes through Convert.ToDateTime, which parses From_Date and
        /// To_Date with the current thread culture. The result is bound, and then stored in session
        /// as the table every later postback works on.
        /// </summary>
        public void BindCompressedWorkHoursSanctionDetails()
        {
            if (Convert.ToString(Session["UserGroupName"]) == "SuperAdmin" || Convert.ToString(Session["HasSpecialRights"]) == "True")
            {
                dtCompressedWorkHoursSanctionView = objCompressedWorkHoursEventData.GetCWHSanctionDetailsForSuperAdmin(Convert.ToInt32(Session["EmpAutoId"]), LevelId, Status, EmployeeID, EmployeeName, EmployeeCategory, EmployeeType, From_Date, To_Date, strSwipeCard, Convert.ToString(Session["UserGroupName"]), Convert.ToInt16(Session["parentLevelId"]));
            }
            else
            {
                dtCompressedWorkHoursSanctionView = objCompressedWorkHoursEventData.GetCWHSanctionDetails(Convert.ToInt32(Session["EmpAutoId"]), LevelId, Status, EmployeeID, EmployeeName, EmployeeCategory, EmployeeType, Convert.ToDateTime(From_Date), Convert.ToDateTime(To_Date), strSwipeCard, Convert.ToString(Session["UserGroupName"]), Convert.ToInt16(Session["parentLevelId"]));
            }
            Session["TotalEmployees"] = dtCompressedWorkHoursSanctionView.Rows.Count;
            Session["DataCompressedWorkHoursSanction"] = dtCompressedWorkHoursSanctionView;
            gdCompressedWorkHoursSanctionView.DataSource = dtCompressedWorkHoursSanctionView;
            gdCompressedWorkHoursSanctionView.DataBind();
            // An empty result hides all status buttons and the remarks box, and it blocks the
            // header-checkbox restore below, which expects a header row.
            if (dtCompressedWorkHoursSanctionView.Rows.Count == 0)
            {
                btnApproved.Visible = btnForwarded.Visible = btnPending.Visible = btnReject.Visible = lblRemarks.Visible = txtRemarks.Visible = false;
                checkRecordExists = false;
            }
            if (checkRecordExists)
            {
                // Session["SelectAllStatus"] must already hold "True" or "False" here, because
                // ToString on a missing value throws.
                CheckBox chkAll = (CheckBox)gdCompressedWorkHoursSanctionView.HeaderRow.Cells[0].FindControl("checkall");
                chkAll.Checked = Convert.ToBoolean(Session["SelectAllStatus"].ToString());
            }
        }

        /// <summary>
        /// Maps an exact, case-sensitive English month name to 1–12; anything else, including
        /// abbreviations, returns 0.
        /// </summary>
        public int MonthValue(string monthName)
        {
            switch (monthName)
            {
                case "January":
                    return 1;
                case "February":
                    return 2;
                case "March":
                    return 3;
                case "April":
                    return 4;
                case "May":
                    return 5;
                case "June":
                    return 6;
                case "July":
                    return 7;
                case "August":
                    return 8;
                case "September":
                    return 9;
                case "October":
                    return 10;
                case "November":
                    return 11;
                case "December":
                    return 12;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Column indexes 2 to 9 must match the order of the grid's columns in the markup;
        /// reordering columns there means updating these indexes. Button captions get two
        /// non-breaking spaces in front of the text.
        /// </summary>
        private void LoadStrings(CultureInfo ci)
        {
            lbl_Header.Text = rm.GetString("UserGroups_CompressedWorkHoursSanction", ci);
            btnPending.Text = "&nbsp;&nbsp;" + rm.GetString("btn_Pending", ci);
            btnApproved.Text = "&nbsp;&nbsp;" + rm.GetString("btn_Approved", ci);
            btnForwarded.Text = "&nbsp;&nbsp;" + rm.GetString("btn_Forwarded", ci);
            btnReject.Text = "&nbsp;&nbsp;" + rm.GetString("btn_Reject", ci);
            lblRemarks.Text = rm.GetString("email_Remarks", ci);
            btn_Back.Text = "&nbsp;&nbsp;" + rm.GetString("btn_Back", ci);
            gdCompressedWorkHoursSanctionView.Columns[2].HeaderText = rm.GetString("email_EmployeeId", ci);
            gdCompressedWorkHoursSanctionView.Columns[3].HeaderText = rm.GetString("email_EmployeeName", ci);
            gdCompressedWorkHoursSanctionView.Columns[4].HeaderText = rm.GetString("CompressedWorkHours_ApplicationDate", ci);
            gdCompressedWorkHoursSanctionView.Columns[5].HeaderText = rm.GetString("CompressedWorkHours_FromDate", ci);
            gdCompressedWorkHoursSanctionView.Columns[6].HeaderText = rm.GetString("CompressedWorkHours_ToDate", ci);
            gdCompressedWorkHoursSanctionView.Columns[7].HeaderText = rm.GetString("CompressedWorkHours_CompressedWorkHour", ci);
            gdCompressedWorkHoursSanctionView.Columns[8].HeaderText = rm.GetString("email_Reason", ci);
            gdCompressedWorkHoursSanctionView.Columns[9].HeaderText = rm.GetString("email_Status", ci);
        }

        /// <summary>
        /// Checks the view right for page 335 and the session user group. With no matching row, the
        /// user is redirected to the landing page and the current response ends.
        /// </summary>
        private void UserRights()
        {
            ds_Checkuser = objCheckUser.checkRights(335, Convert.ToInt32(Session["userGroup_Id"]), "viewPrv");
            if (ds_Checkuser.Tables[0].Rows.Count == 0)
            {
                Response.Redirect("TransactionLandingPage.aspx");
            }
        }

        /// <summary>
        /// Copies each visible row's edited required-hours text into the CompressedWorkHour column
        /// of the session table, matched by the row's id label. Only rows on the current grid page
        /// are visited. The filter is built from the label text, so an id of "15" gives "CWH_App_Id
        /// = 15".
        /// </summary>
        private void SyncRequiredWorkHoursFromGrid()
        {
            DataTable dtSanction = (DataTable)Session["DataCompressedWorkHoursSanction"];
            if (dtSanction == null)
            {
                return;
            }
            foreach (GridViewRow gridRow in gdCompressedWorkHoursSanctionView.Rows)
            {
                if (gridRow.RowType == DataControlRowType.DataRow)
                {
                    Label lblId = (Label)gridRow.FindControl("lblCompressedWorkHoursId");
                    TextBox txtRequiredWorkHours = (TextBox)gridRow.FindControl("txtRequiredWorkHours");
                    if (lblId != null && txtRequiredWorkHours != null && !string.IsNullOrEmpty(lblId.Text.Trim()))
                    {
                        DataRow[] matchingRows = dtSanction.Select("CWH_App_Id = " + lblId.Text.Trim());
                        if (matchingRows.Length > 0)
                        {
                            matchingRows[0]["CompressedWorkHour"] = txtRequiredWorkHours.Text.Trim();
                        }
                    }
                }
            }
            Session["DataCompressedWorkHoursSanction"] = dtSanction;
        }

        protected void UpdatedCompressedWorkHoursStatus(string Status)
        {
            // Synchronising first ensures the edited hours are in the table before it is turned
            // into XML below.
            SyncRequiredWorkHoursFromGrid();
            if (!IsActionAllowedToday())
            {
                Message(GetDayRestrictionMessage());
                return;
            }
            // Repeats the Approved checks made in btn_Approved_Click. The first ticked row that is
            // Rejected, or dated outside this week, stops the whole action with an alert.
            if (Status == "Approved")
            {
                DataTable dtCheck = (DataTable)Session["DataCompressedWorkHoursSanction"];
                if (dtCheck != null)
                {
                    foreach (DataRow row in dtCheck.Rows)
                    {
                        if (Convert.ToString(row["SelectedRecords"]) != "1")
                        {
                            continue;
                        }
                        if (Convert.ToString(row["Status"]).Trim().Equals("Rejected", StringComparison.OrdinalIgnoreCase))
                        {
                            Message(rm.GetString("Alert_RejectedRecordCannotBeApproved", ci) ?? "Rejected records cannot be modified to Approved.");
                            return;
                        }
                        if (!IsApplicationDateInCurrentWeek(row, dtCheck))
                        {
                            Message(rm.GetString("Alert_OnlyCurrentWeekRecordsCanBeApproved", ci) ?? "Only current week (Monday to Friday) records can be Approved.");
                            return;
                        }
                    }
                }
            }
            string strRemarks = txtRemarks.Text.Trim();
            DataTable dtSanction = (DataTable)Session["DataCompressedWorkHoursSanction"];
            intCount = dtSanction.Rows.Count;
            if (dtSanction.Rows.Count > 0)
            {
                // The table's shared DefaultView is filtered to copy out the ticked rows and then
                // cleared. Leaving it filtered would change what later binds and filters on this
                // same session table see.
                dtSanction.DefaultView.RowFilter = "SelectedRecords=1";
                DataTable dtSelected = dtSanction.DefaultView.ToTable();
                dtSanction.DefaultView.RowFilter = string.Empty;
                if (dtSelected.Rows.Count > 0)
                {
                    // Set as soon as one ticked row exists, even if the update later changes
                    // nothing, so the calling button does not show "select any record".
                    CheckGrid = true;
                    Action<DataTable, string> removeColumn = (dt, col) =>
                    {
                        if (dt.Columns.Contains(col))
                        {
                            dt.Columns.Remove(col);
                        }
                    };
                    // Removes display and selection columns from the copy only, so the XML carries
                    // what remains, such as CWH_App_Id and the edited CompressedWorkHour. The
                    // session table keeps all its columns.
                    removeColumn(dtSelected, "EmployeeID");
                    removeColumn(dtSelected, "Employee_Name");
                    removeColumn(dtSelected, "ApplicationDate");
                    removeColumn(dtSelected, "FromDate");
                    removeColumn(dtSelected, "ToDate");
                    removeColumn(dtSelected, "Reason");
                    removeColumn(dtSelected, "Status");
                    removeColumn(dtSelected, "SelectedRecords");
                    StringWriter xmlWriter = new StringWriter();
                    dtSelected.WriteXml(xmlWriter);
                    // One call updates every ticked row. It gets the new status, the remarks, the
                    // acting user's EmpAutoId and the XML, and returns a row with UpdateCount and
                    // ProcessedDataCount.
                    DataSet dsResult = objCompressedWorkHoursEventData.UpdateCompressedWorkHoursSanction_Group(Status, strRemarks, Convert.ToInt32(Session["EmpAutoId"]), xmlWriter.ToString());
                    dtSanction.DefaultView.RowFilter = "SelectedRecords=1";
                    // A second copy of the ticked rows, taken from the full table, still has the
                    // display columns the mail needs.
                    DataTable dtMail = dtSanction.DefaultView.ToTable();
                    dtSanction.DefaultView.RowFilter = string.Empty;
                    // Mails go out only when the update reports at least one changed row;
                    // otherwise the loop below does not run.
                    bool isUpdated = dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0 && Convert.ToInt16(dsResult.Tables[0].Rows[0]["UpdateCount"]) > 0;
                    bool blnAllMailsSent = true;
                    for (int i = 0; isUpdated && i < dtMail.Rows.Count; i++)
                    {
                        int intCWHId = 0;
                        string strEmployeeId = string.Empty;
                        string strEmployeeName = string.Empty;
                        string strEntryDate = string.Empty;
                        string strScheduleIn = string.Empty;
                        string strScheduleOut = string.Empty;
                        string strRequiredWorkHours = string.Empty;
                        string strReason = string.Empty;
                        DataRow row = dtMail.Rows[i];
                        if (dtMail.Columns.Contains("CWH_App_Id"))
                        {
                            intCWHId = Convert.ToInt32(row["CWH_App_Id"]);
                        }
                        // Each value prefers the grid column name and falls back to the raw query
                        // column name, so both table shapes can feed the mail.
                        strEmployeeId = dtMail.Columns.Contains("EmployeeID") ? Convert.ToString(row["EmployeeID"]) : Convert.ToString(row["Employee_Code_Id"]);
                        strEmployeeName = dtMail.Columns.Contains("Employee_Name") ? Convert.ToString(row["Employee_Name"]) : Convert.ToString(row["Employee_FirstName"]);
                        strEntryDate = dtMail.Columns.Contains("ApplicationDate") ? Convert.ToString(row["ApplicationDate"]) : Convert.ToString(row["CompressedWorkHours_Date"]);
                        strScheduleIn = dtMail.Columns.Contains("FromDate") ? Convert.ToString(row["FromDate"]) : Convert.ToString(row["ScheduleIn"]);
                        strScheduleOut = dtMail.Columns.Contains("ToDate") ? Convert.ToString(row["ToDate"]) : Convert.ToString(row["ScheduleOut"]);
                        strRequiredWorkHours = dtMail.Columns.Contains("CompressedWorkHour") ? Convert.ToString(row["CompressedWorkHour"]) : Convert.ToString(row["RequiredWorkHours"]);
                        strReason = dtMail.Columns.Contains("Reason") ? Convert.ToString(row["Reason"]) : Convert.ToString(row["CompressedWorkHours_Reason"]);
                        EmployeeAutoId = 0;
                        DataSet dsEmployee = objCommon.getEmployeeAutoId(strEmployeeId);
                        if (dsEmployee.Tables.Count > 0 && dsEmployee.Tables[0].Rows.Count > 0 && dsEmployee.Tables[0].Rows[0]["Employee_Id"] != null)
                        {
                            EmployeeAutoId = Convert.ToInt32(dsEmployee.Tables[0].Rows[0]["Employee_Id"]);
                        }
                        dsEmailIdOfReportingTo = objPermissionEventData.SelectMailIdOfReportingTo(EmployeeAutoId);
                        dsEmailIdOfSanctionAuthority = objPermissionEventData.SelectMailIdOfSanctionAuthority(EmployeeAutoId);
                        // Reads back the application's ParentID and the applicant's EmailId.
                        // ParseDateSafe throws when the entry date cannot be read, and Rows[0]
                        // needs at least one returned row.
                        DataSet dsInserted = objCompressedWorkHoursGetBack.SelectInsertedValueGetBack("", ParseDateSafe(strEntryDate), "", "", Convert.ToString(intCWHId));
                        string strParentId = Convert.ToString(dsInserted.Tables[0].Rows[0]["ParentID"]);
                        string strCWHEmailId = Convert.ToString(dsInserted.Tables[0].Rows[0]["EmailId"]);
                        // The schedule dates are reformatted for display, while strEntryDate is
                        // passed on in raw form next to its formatted copy.
                        string strFormattedDate = FormatDateSafe(strEntryDate, gstrDateFormat);
                        strScheduleIn = FormatDateSafe(strScheduleIn, gstrDateFormat);
                        strScheduleOut = FormatDateSafe(strScheduleOut, gstrDateFormat);
                        strEmailIdSanctioningAuthority = string.Empty;
                        if (dsEmailIdOfSanctionAuthority != null && dsEmailIdOfSanctionAuthority.Tables.Count > 0 && dsEmailIdOfSanctionAuthority.Tables[0].Rows.Count > 0 && dsEmailIdOfSanctionAuthority.Tables[0].Rows[0]["EmailId"] != DBNull.Value)
                        {
                            strEmailIdSanctioningAuthority = Convert.ToString(dsEmailIdOfSanctionAuthority.Tables[0].Rows[0]["EmailId"]);
                        }
                        strEmailIdReportingTo = string.Empty;
                        if (dsEmailIdOfReportingTo != null && dsEmailIdOfReportingTo.Tables.Count > 0 && dsEmailIdOfReportingTo.Tables[0].Rows.Count > 0 && dsEmailIdOfReportingTo.Tables[0].Rows[0]["EmailId"] != DBNull.Value)
                        {
                            strEmailIdReportingTo = Convert.ToString(dsEmailIdOfReportingTo.Tables[0].Rows[0]["EmailId"]);
                        }
                        SendMail(intCWHId, strCWHEmailId, strEmailIdReportingTo, strEmailIdSanctioningAuthority, strEmployeeId, strEmployeeName, strEntryDate, strScheduleIn, strScheduleOut, strRequiredWorkHours, strReason, Status, strParentId, strRemarks, strFormattedDate);
                        // One failed or skipped mail makes the final alert use the "not sent"
                        // wording.
                        blnAllMailsSent = blnAllMailsSent && blnCheckEmail;
                    }
                    if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                    {
                        statusProcess = true;
                        bool isProcessed = Convert.ToInt16(dsResult.Tables[0].Rows[0]["ProcessedDataCount"]) > 0;
                        // After a successful update, the session table is cleared and the page
                        // shows an alert, then replaces itself with the approval list page. A
                        // fresh list is built there rather than reusing stale selections.
                        if (isUpdated)
                        {
                            Session["DataCompressedWorkHoursSanction"] = null;
                            string alertKey = blnAllMailsSent ? "Alert_SavedSuccessfullyManualApproval" : "Alert_SavedSuccessfullyManualApprovalNot";
                            string script = "<script language=\"javascript\">";
                            script = script + "alert('" + rm.GetString(alertKey, ci) + "');location.replace('TA_UI_Transactions_CompressedWorkHoursApproval.aspx');";
                            script += "</script>";
                            Page.RegisterStartupScript("alert", script);
                            return;
                        }
                        // When nothing was updated but the result reports rows already processed,
                        // the alert says the status cannot be changed and the page reloads.
                        if (isProcessed)
                        {
                            MessageAndReload(rm.GetString("Msg_TheRecordhasbeenalreadyprocessedCannotModifytheStatus", ci));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds and sends one status mail. Pending and Forwarded use the
        /// "CompressedWorkHoursApproval" template, and any other status uses
        /// "CompressedWorkHoursApprovalStatus". The outcome is reported through blnCheckEmail
        /// rather than a return value, and a missing template counts as a failure.
        /// </summary>
        private void SendMail(int intCWHId, string strCWHEmailID, string strEmailIdReportingTo, string strEmailIdSanctioningAuthority, string EmployeeId, string strEmployeeName, string strEntryDate, string strScheduleIn, string strScheduleOut, string strRequiredWorkHours, string txt_Reason, string strCWHStatus, string ParentID, string strRemarks, string strFormattedDate)
        {
            MailMessage mail = new MailMessage();
            try
            {
                DataTable dtScript;
                if (strCWHStatus == "Pending" || strCWHStatus == "Forwarded")
                {
                    dtScript = objLeaveApplicationEventData.GetEmailScripts("CompressedWorkHoursApproval");
                }
                else
                {
                    dtScript = objLeaveApplicationEventData.GetEmailScripts("CompressedWorkHoursApprovalStatus");
                }
                if (dtScript.Rows.Count == 0)
                {
                    blnCheckEmail = false;
                    return;
                }
                string scriptText = Convert.ToString(dtScript.Rows[0]["ScriptText"]);
                mail.From = new MailAddress(ConfigurationManager.AppSettings.Get("FromId"));
                if (!string.IsNullOrEmpty(strEmailIdReportingTo))
                {
                    if (!string.IsNullOrEmpty(strEmailIdSanctioningAuthority))
                    {
                        // With both approver addresses present: Pending with different addresses
                        // goes To the reporting-to person and CCs the sanctioning authority and
                        // the applicant. When the two addresses are the same, Pending or Forwarded
                        // goes To that one address.
                        if (strCWHStatus == "Pending" && strEmailIdReportingTo != strEmailIdSanctioningAuthority)
                        {
                            mail.To.Add(new MailAddress(strEmailIdReportingTo));
                            mail.CC.Add(new MailAddress(strEmailIdSanctioningAuthority));
                            if (!string.IsNullOrEmpty(strCWHEmailID))
                            {
                                mail.CC.Add(new MailAddress(strCWHEmailID));
                            }
                        }
                        else if ((strCWHStatus == "Pending" || strCWHStatus == "Forwarded") && strEmailIdReportingTo == strEmailIdSanctioningAuthority)
                        {
                            mail.To.Add(new MailAddress(strEmailIdReportingTo));
                            if (!string.IsNullOrEmpty(strCWHEmailID))
                            {
                                mail.CC.Add(new MailAddress(strCWHEmailID));
                            }
                        }
                        else if ((strCWHStatus == "Approved" || strCWHStatus == "Rejected") && strEmailIdReportingTo == strEmailIdSanctioningAuthority)
                        {
                            mail.CC.Add(new MailAddress(strEmailIdReportingTo));
                            if (!string.IsNullOrEmpty(strCWHEmailID))
                            {
                                mail.To.Add(new MailAddress(strCWHEmailID));
                            }
                        }
                        else if (strCWHStatus == "Forwarded" && strEmailIdReportingTo != strEmailIdSanctioningAuthority)
                        {
                            mail.CC.Add(new MailAddress(strEmailIdReportingTo));
                            mail.To.Add(new MailAddress(strEmailIdSanctioningAuthority));
                            if (!string.IsNullOrEmpty(strCWHEmailID))
                            {
                                mail.CC.Add(new MailAddress(strCWHEmailID));
                            }
                        }
                        else if ((strCWHStatus == "Approved" || strCWHStatus == "Rejected") && strEmailIdReportingTo != strEmailIdSanctioningAuthority)
                        {
                            mail.CC.Add(new MailAddress(strEmailIdReportingTo));
                            mail.CC.Add(new MailAddress(strEmailIdSanctioningAuthority));
                            if (!string.IsNullOrEmpty(strCWHEmailID))
                            {
                                mail.To.Add(new MailAddress(strCWHEmailID));
                            }
                        }
                    }
                    else if (strCWHStatus == "Pending" || strCWHStatus == "Forwarded")
                    {
                        mail.To.Add(new MailAddress(strEmailIdReportingTo));
                        if (!string.IsNullOrEmpty(strCWHEmailID))
                        {
                            mail.CC.Add(new MailAddress(strCWHEmailID));
                        }
                    }
                    else if (strCWHStatus == "Approved" || strCWHStatus == "Rejected")
                    {
                        mail.CC.Add(new MailAddress(strEmailIdReportingTo));
                        if (!string.IsNullOrEmpty(strCWHEmailID))
                        {
                            mail.To.Add(new MailAddress(strCWHEmailID));
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(strEmailIdSanctioningAuthority))
                {
                    if (strCWHStatus == "Pending" || strCWHStatus == "Forwarded")
                    {
                        mail.To.Add(new MailAddress(strEmailIdSanctioningAuthority));
                        if (!string.IsNullOrEmpty(strCWHEmailID))
                        {
                            mail.CC.Add(new MailAddress(strCWHEmailID));
                        }
                    }
                    else if (strCWHStatus == "Approved" || strCWHStatus == "Rejected")
                    {
                        mail.CC.Add(new MailAddress(strEmailIdSanctioningAuthority));
                        if (!string.IsNullOrEmpty(strCWHEmailID))
                        {
                            mail.To.Add(new MailAddress(strCWHEmailID));
                        }
                    }
                }
                // A config link and a session host URL that are each a single space mean "build
                // from this request". The current page's scheme, host, port and path are stored as
                // the host URL. A real config link instead clears the session value so the config
                // link is used.
                string approvalLink = ConfigurationManager.AppSettings.Get("CompressedWorkHoursApprovallink");
                string hostServerUrl = Convert.ToString(Session["HostServerURL"]);
                if (hostServerUrl == " " && approvalLink == " ")
                {
                    UriBuilder uriBuilder = new UriBuilder(Request.Url.Scheme, Request.Url.Host, Request.Url.Port, Request.Url.AbsolutePath);
                    hostServerUrl = Convert.ToString(uriBuilder);
                    Session["HostServerURL"] = hostServerUrl;
                }
                else if (approvalLink != " ")
                {
                    Session["HostServerURL"] = "";
                }
                // Without either approver address nothing is sent and the mail counts as failed,
                // even when the applicant's address is known.
                bool hasRecipient = !string.IsNullOrEmpty(strEmailIdReportingTo) || !string.IsNullOrEmpty(strEmailIdSanctioningAuthority);
                if (!hasRecipient)
                {
                    blnCheckEmail = false;
                    return;
                }
                // Subject reads, for example, "Compressed Work Hours Approval Form - 05/03/2024 |
                // <employee id> - <employee name> | Approved".
                mail.Subject = "Compressed Work Hours Approval Form - " + strFormattedDate + " | " + EmployeeId + " - " + strEmployeeName + " | " + strCWHStatus;
                // Fills the template placeholders. Labels come from resources or fixed English
                // text, user values are HTML-encoded, and empty hours or schedule dates are shown
                // as "-".
                mail.Body = scriptText.Replace("<<lblCompressedWorkHoursSanctionForm>>", "Compressed Work Hours Approval Form")
                    .Replace("<<ltr_rtl>>", rm.GetString("Direction", objCultureInfo))
                    .Replace("<<lblemployeeid>>", rm.GetString("email_EmployeeId", objCultureInfo))
                    .Replace("<<employeeid>>", HttpUtility.HtmlEncode(EmployeeId))
                    .Replace("<<lblemployeename>>", rm.GetString("email_EmployeeName", objCultureInfo))
                    .Replace("<<employeename>>", HttpUtility.HtmlEncode(strEmployeeName))
                    .Replace("<<lblapplicationdate>>", rm.GetString("CompressedWorkHours_Date", objCultureInfo))
                    .Replace("<<applicationdate>>", HttpUtility.HtmlEncode(strFormattedDate))
                    .Replace("<<lblCompressedWorkHours>>", "Compressed Work Hours")
                    .Replace("<<CompressedWorkHours>>", string.IsNullOrEmpty(strRequiredWorkHours) ? "-" : HttpUtility.HtmlEncode(strRequiredWorkHours))
                    .Replace("<<lblScheduleStartDate>>", "From")
                    .Replace("<<ScheduleStartDate>>", string.IsNullOrEmpty(strScheduleIn) ? "-" : HttpUtility.HtmlEncode(strScheduleIn))
                    .Replace("<<lblScheduleEndDate>>", "To")
                    .Replace("<<ScheduleEndDate>>", string.IsNullOrEmpty(strScheduleOut) ? "-" : HttpUtility.HtmlEncode(strScheduleOut))
                    .Replace("<<lblreason>>", rm.GetString("email_Reason", objCultureInfo))
                    .Replace("<<reason>>", HttpUtility.HtmlEncode(txt_Reason))
                    .Replace("<<lblStatus>>", "Status")
                    .Replace("<<Status>>", HttpUtility.HtmlEncode(strCWHStatus));
                // Open requests get a link back to this page with the same query parameters it
                // reads in Page_Load, using the formatted application date for both FromDate and
                // ToDate. Decisions get the approver's remarks instead.
                if (strCWHStatus == "Pending" || strCWHStatus == "Forwarded")
                {
                    string linkBase = Convert.ToString(Session["HostServerURL"]) == string.Empty ? approvalLink : Convert.ToString(Session["HostServerURL"]);
                    mail.Body = mail.Body.Replace("<<LinkData>>", linkBase + "?EmpId=" + EmployeeId + "&EmpName=&EmpCategory=0&EmpType=0&FromDate=" + strFormattedDate + "&ToDate=" + strFormattedDate + "&Status=" + strCWHStatus + "&SwipeCard=&ApprovalType=CompressedWorkHours&ParentID=" + ParentID);
                }
                else
                {
                    mail.Body = mail.Body.Replace("<<Remark>>", HttpUtility.HtmlEncode(strRemarks)).Replace("<<lblRemark>>", "Remark");
                }
                objClassCommon.SendMail(mail);
                blnCheckEmail = true;
            }
            catch (Exception)
            {
                // Any failure, including a badly formed address rejected by MailAddress, is
                // swallowed and recorded only in the flag, so the remaining rows are still mailed.
                blnCheckEmail = false;
            }
        }

        /// <summary>
        /// Sets the localized "no records" text on the label that raised the event.
        /// </summary>
        public void GetEmptyText(object sender, EventArgs e)
        {
            Label lblEmpty = (Label)sender;
            lblEmpty.Text = rm.GetString("Alert_Norecordsfound", ci);
        }

        /// <summary>
        /// For each data row, disables and greys out the checkbox of rows that are Rejected or
        /// dated outside this week. It also writes "0" into that row's SelectedRecords in the
        /// session table, so ineligible rows can never reach the update even if they were ticked
        /// before. Dates that cannot be parsed are treated as inside the week, matching
        /// IsApplicationDateInCurrentWeek.
        /// </summary>
        protected void gdCompressedWorkHoursSanctionView_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType != DataControlRowType.DataRow)
            {
                return;
            }
            DateTime monday, friday;
            GetCurrentWeekBounds(out monday, out friday);
            string strStatus = e.Row.DataItem != null ? Convert.ToString(DataBinder.Eval(e.Row.DataItem, "Status")).Trim() : string.Empty;
            string strApplicationDate = e.Row.DataItem != null ? Convert.ToString(DataBinder.Eval(e.Row.DataItem, "ApplicationDate")).Trim() : string.Empty;
            bool isRejected = strStatus.Equals("Rejected", StringComparison.OrdinalIgnoreCase);
            bool isOutsideCurrentWeek = false;
            DateTime applicationDate;
            if (!string.IsNullOrEmpty(strApplicationDate) && TryParseGridDate(strApplicationDate, out applicationDate))
            {
                isOutsideCurrentWeek = applicationDate.Date < monday.Date || applicationDate.Date > friday.Date;
            }
            CheckBox chkSelect = (CheckBox)e.Row.FindControl("deletethis");
            if (chkSelect != null)
            {
                if (isRejected || isOutsideCurrentWeek)
                {
                    chkSelect.Enabled = false;
                    chkSelect.Checked = false;
                    chkSelect.AutoPostBack = false;
                    e.Row.Style["opacity"] = "0.5";
                    e.Row.Style["background-color"] = "#f0f0f0";
                    e.Row.Style["pointer-events"] = "none";
                    Label lblId = (Label)e.Row.FindControl("lblCompressedWorkHoursId");
                    if (lblId != null && !string.IsNullOrEmpty(lblId.Text.Trim()))
                    {
                        DataTable dtSanction = (DataTable)Session["DataCompressedWorkHoursSanction"];
                        if (dtSanction != null)
                        {
                            DataRow[] matchingRows = dtSanction.Select("CWH_App_Id = " + lblId.Text.Trim());
                            if (matchingRows.Length > 0)
                            {
                                matchingRows[0]["SelectedRecords"] = "0";
                            }
                            Session["DataCompressedWorkHoursSanction"] = dtSanction;
                        }
                    }
                }
            }
            // Date labels are reformatted with the session format using the invariant culture;
            // text that cannot be parsed is left as bound.
            string dateFormat = Convert.ToString(Session["MDateFormat"]);
            Label lblDate = (Label)e.Row.FindControl("lblCompressedWorkHoursDate");
            DateTime parsedDate;
            if (lblDate != null && !string.IsNullOrEmpty(lblDate.Text) && TryParseGridDate(lblDate.Text, out parsedDate))
            {
                lblDate.Text = parsedDate.ToString(dateFormat, CultureInfo.InvariantCulture);
            }
            Label lblScheduleIn = (Label)e.Row.FindControl("lblScheduleIn");
            DateTime parsedScheduleIn;
            if (lblScheduleIn != null && !string.IsNullOrEmpty(lblScheduleIn.Text) && TryParseGridDate(lblScheduleIn.Text, out parsedScheduleIn))
            {
                lblScheduleIn.Text = parsedScheduleIn.ToString(dateFormat, CultureInfo.InvariantCulture);
            }
            Label lblScheduleOut = (Label)e.Row.FindControl("lblScheduleOut");
            DateTime parsedScheduleOut;
            if (lblScheduleOut != null && !string.IsNullOrEmpty(lblScheduleOut.Text) && TryParseGridDate(lblScheduleOut.Text, out parsedScheduleOut))
            {
                lblScheduleOut.Text = parsedScheduleOut.ToString(dateFormat, CultureInfo.InvariantCulture);
            }
            Label lblStatus = (Label)e.Row.FindControl("lblCompressedWorkHoursStatus");
            if (lblStatus != null)
            {
                // Stored English statuses are shown with the localized button captions, so
                // Rejected displays the reject button text; any other status keeps its raw value.
                switch (strStatus)
                {
                    case "Approved":
                        lblStatus.Text = rm.GetString("btn_Approved", ci);
                        break;
                    case "Forwarded":
                        lblStatus.Text = rm.GetString("btn_Forwarded", ci);
                        break;
                    case "Pending":
                        lblStatus.Text = rm.GetString("btn_Pending", ci);
                        break;
                    case "Rejected":
                        lblStatus.Text = rm.GetString("btn_Reject", ci);
                        break;
                }
            }
            Label lblReason = (Label)e.Row.FindControl("lblCompressedWorkHoursReason");
            // Only the exact reason text "Discrepancy Entry" is localized; every other reason is
            // shown as entered.
            if (lblReason != null && lblReason.Text.Trim() == "Discrepancy Entry")
            {
                lblReason.Text = rm.GetString("Discrepancy_Entry", ci);
            }
        }

        /// <summary>
        /// Rebinds the requested page from the session table rather than the database, so
        /// selections and edited hours from earlier postbacks survive. Convert.ToBoolean returns
        /// false when the select-all value is missing.
        /// </summary>
        protected void gdCompressedWorkHoursSanctionView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gdCompressedWorkHoursSanctionView.PageIndex = e.NewPageIndex;
            gdCompressedWorkHoursSanctionView.DataSource = Session["DataCompressedWorkHoursSanction"];
            gdCompressedWorkHoursSanctionView.DataBind();
            CheckBox chkAll = (CheckBox)gdCompressedWorkHoursSanctionView.HeaderRow.Cells[0].FindControl("checkall");
            chkAll.Checked = Convert.ToBoolean(Session["SelectAllStatus"]);
        }

        /// <summary>
        /// Records one row's tick in the session table, with ineligible rows forced to "0". The
        /// header box is then checked only when no row in the whole table holds "0". A table with
        /// even one rejected or out-of-week row therefore never gets the header checked this way.
        /// </summary>
        protected void grv_Check_CheckedChanged(object sender, EventArgs e)
        {
            DateTime monday, friday;
            GetCurrentWeekBounds(out monday, out friday);
            CheckBox chkSelect = (CheckBox)sender;
            // FindControl on the checkbox searches its naming container, which is the grid row, so
            // this finds that row's id label.
            string strId = ((Label)chkSelect.FindControl("lblCompressedWorkHoursId")).Text;
            DataTable dtSanction = (DataTable)Session["DataCompressedWorkHoursSanction"];
            DataRow[] matchingRows = dtSanction.Select("CWH_App_Id = " + strId);
            if (matchingRows.Length > 0)
            {
                string strStatus = Convert.ToString(matchingRows[0]["Status"]).Trim();
                bool isRejected = strStatus.Equals("Rejected", StringComparison.OrdinalIgnoreCase);
                bool isOutsideCurrentWeek = false;
                string strApplicationDate = dtSanction.Columns.Contains("ApplicationDate") ? Convert.ToString(matchingRows[0]["ApplicationDate"]).Trim() : string.Empty;
                DateTime applicationDate;
                if (!string.IsNullOrEmpty(strApplicationDate) && TryParseGridDate(strApplicationDate, out applicationDate))
                {
                    isOutsideCurrentWeek = applicationDate.Date < monday.Date || applicationDate.Date > friday.Date;
                }
                matchingRows[0]["SelectedRecords"] = isRejected || isOutsideCurrentWeek ? "0" : (chkSelect.Checked ? "1" : "0");
            }
            dtSanction.DefaultView.RowFilter = "SelectedRecords=0";
            int unselectedCount = dtSanction.DefaultView.ToTable().Rows.Count;
            dtSanction.DefaultView.RowFilter = string.Empty;
            CheckBox chkAll = (CheckBox)gdCompressedWorkHoursSanctionView.HeaderRow.Cells[0].FindControl("checkall");
            chkAll.Checked = unselectedCount == 0;
            Session["SelectAllStatus"] = chkAll.Checked;
            Session["DataCompressedWorkHoursSanction"] = dtSanction;
        }

        /// <summary>
        /// Applies the header tick to every eligible row of the session table, across all grid
        /// pages, and forces ineligible rows to "0". It then rebinds from a copy of the table and
        /// sets the header box to the clicked value.
        /// </summary>
        protected void grv_CheckAll_CheckedChanged(object sender, EventArgs e)
        {
            DateTime monday, friday;
            GetCurrentWeekBounds(out monday, out friday);
            bool isChecked = ((CheckBox)sender).Checked;
            DataTable dtSanction = (DataTable)Session["DataCompressedWorkHoursSanction"];
            foreach (DataRow row in dtSanction.Rows)
            {
                string strStatus = Convert.ToString(row["Status"]).Trim();
                if (strStatus.Equals("Rejected", StringComparison.OrdinalIgnoreCase))
                {
                    row["SelectedRecords"] = "0";
                    continue;
                }
                string strApplicationDate = dtSanction.Columns.Contains("ApplicationDate") ? Convert.ToString(row["ApplicationDate"]).Trim() : string.Empty;
                DateTime applicationDate;
                if (!string.IsNullOrEmpty(strApplicationDate) && TryParseGridDate(strApplicationDate, out applicationDate) && (applicationDate.Date < monday.Date || applicationDate.Date > friday.Date))
                {
                    row["SelectedRecords"] = "0";
                    continue;
                }
                row["SelectedRecords"] = isChecked ? "1" : "0";
            }
            Session["DataCompressedWorkHoursSanction"] = dtSanction;
            // The grid binds to a copy, but RowDataBound still writes to the session table itself.
            gdCompressedWorkHoursSanctionView.DataSource = dtSanction.Copy();
            gdCompressedWorkHoursSanctionView.DataBind();
            CheckBox chkAll = (CheckBox)gdCompressedWorkHoursSanctionView.HeaderRow.Cells[0].FindControl("checkall");
            chkAll.Checked = isChecked;
            Session["SelectAllStatus"] = isChecked;
        }

        /// <summary>
        /// Each status button checks the allowed day here and again inside
        /// UpdatedCompressedWorkHoursStatus. When the update found no ticked row, it adds the
        /// "select any record" alert.
        /// </summary>
        protected void btn_Pending_Click(object sender, EventArgs e)
        {
            if (!IsActionAllowedToday())
            {
                Message(GetDayRestrictionMessage());
                return;
            }
            UpdatedCompressedWorkHoursStatus("Pending");
            if (!CheckGrid)
            {
                Message(rm.GetString("Alert_SelectAnyRecord", ci));
            }
        }

        protected void btn_Approved_Click(object sender, EventArgs e)
        {
            if (!IsActionAllowedToday())
            {
                Message(GetDayRestrictionMessage());
                return;
            }
            // Checks the ticked rows before approving: the first Rejected or out-of-week row stops
            // the action with an alert, before any update is attempted.
            DataTable dtSanction = (DataTable)Session["DataCompressedWorkHoursSanction"];
            if (dtSanction != null)
            {
                foreach (DataRow row in dtSanction.Rows)
                {
                    if (Convert.ToString(row["SelectedRecords"]) != "1")
                    {
                        continue;
                    }
                    if (Convert.ToString(row["Status"]).Trim().Equals("Rejected", StringComparison.OrdinalIgnoreCase))
                    {
                        Message(rm.GetString("Alert_RejectedRecordCannotBeApproved", ci) ?? "Rejected records cannot be modified to Approved.");
                        return;
                    }
                    if (!IsApplicationDateInCurrentWeek(row, dtSanction))
                    {
                        Message(rm.GetString("Alert_OnlyCurrentWeekRecordsCanBeApproved", ci) ?? "Only current week (Monday to Friday) records can be Approved.");
                        return;
                    }
                }
            }
            UpdatedCompressedWorkHoursStatus("Approved");
            if (!CheckGrid)
            {
                Message(rm.GetString("Alert_SelectAnyRecord", ci));
            }
        }

        protected void btn_Forwarded_Click(object sender, EventArgs e)
        {
            if (!IsActionAllowedToday())
            {
                Message(GetDayRestrictionMessage());
                return;
            }
            UpdatedCompressedWorkHoursStatus("Forwarded");
            if (!CheckGrid)
            {
                Message(rm.GetString("Alert_SelectAnyRecord", ci));
            }
        }

        protected void btn_Reject_Click(object sender, EventArgs e)
        {
            if (!IsActionAllowedToday())
            {
                Message(GetDayRestrictionMessage());
                return;
            }
            UpdatedCompressedWorkHoursStatus("Rejected");
            if (!CheckGrid)
            {
                Message(rm.GetString("Alert_SelectAnyRecord", ci));
            }
        }

        /// <summary>
        /// Clears the session table so the list page starts fresh, then leaves for the approval
        /// list page.
        /// </summary>
        protected void btn_Back_Click(object sender, EventArgs e)
        {
            Session["DataCompressedWorkHoursSanction"] = null;
            Response.Redirect("TA_UI_Transactions_CompressedWorkHoursApproval.aspx");
        }

        /// <summary>
        /// Shows a browser alert through a startup script registered under the fixed key
        /// "setScript". The page keeps only the first script registered under a key in one request,
        /// so when two messages are raised together only the first appears.
        /// </summary>
        private void Message(string messageContent)
        {
            string script = "<script language='javascript' type='text/javascript'>";
            script = script + "alert('" + messageContent + "');";
            script += " </script>";
            RegisterStartupScript("setScript", script);
        }

        /// <summary>
        /// Shows an alert and then sets the window location to the current URL after first
        /// assigning an empty one, which reloads the page. It uses the same "setScript" key as
        /// Message, so only one of the two can appear per request.
        /// </summary>
        private void MessageAndReload(string messageContent)
        {
            string script = "<script language='javascript' type='text/javascript'>";
            script = script + "alert('" + messageContent + "');";
            script += "var url = window.location.href;";
            script += "window.location.href='';";
            script += "window.location.href=url;";
            script += " </script>";
            RegisterStartupScript("setScript", script);
        }
    }
}

#pragma warning restore 1591
