/*
 * Reads compressed work hours applications for a sanctioning screen and changes their status. Both
 * list methods feed one parameterised query that filters by sanctioner, org-level subtree, status,
 * code, name, category, type, application date range and swipe card, where an empty, zero, 'All'
 * or null filter means no restriction. The super-admin form passes no sanctioner and parses
 * MM/dd/yyyy strings. The group update reads the chosen rows from XML and updates each one inside
 * one transaction. It then reports how many rows changed and how many did not.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

/// <summary>
/// Compressed work hours applications: the sanction lists and the status change.
/// </summary>
public class CompressedWorkHoursApplicationEventData
{
    // levelId: comma-separated org levels whose applicants are listed, with the levels under them; null = all.
    private const string SanctionDetailsSql =
        "WITH RECURSIVE Levels (LevelID) AS (SELECT LevelID FROM Org_Levels WHERE ',' || replace(@LevelId, ' ', '') || ',' LIKE '%,' || LevelID || ',%' " +
        "UNION SELECT o.LevelID FROM Org_Levels o JOIN Levels l ON o.ParentLevelID = l.LevelID) " +
        "SELECT a.CWH_App_Id, e.Employee_Code_Id AS EmployeeID, e.Employee_Name, a.ApplicationDate, a.FromDate, a.ToDate, " +
        "a.CompressedWorkHour, a.Reason, a.Status, 0 AS SelectedRecords " +
        "FROM CompressedWorkHours_Application a JOIN Employees e ON e.Employee_Id = a.Employee_Id " +
        "WHERE (@SanctionedBy IS NULL OR e.ReportingTo = @SanctionedBy OR e.SanctionAuthority = @SanctionedBy) " +
        "AND (@LevelId IS NULL OR e.LevelID IN (SELECT LevelID FROM Levels)) " +
        "AND (@Status = 'All' OR a.Status = @Status) " +
        "AND (@EmployeeId = '' OR e.Employee_Code_Id LIKE '%' || @EmployeeId || '%') " +
        "AND (@EmployeeName = '' OR e.Employee_Name LIKE '%' || @EmployeeName || '%') " +
        "AND (@Category = 0 OR e.Category = @Category) AND (@Type = 0 OR e.Type = @Type) " +
        "AND a.ApplicationDate BETWEEN @FromDate AND @ToDate " +
        "AND (@SwipeCard = '' OR e.SwipeCard = @SwipeCard) " +
        "ORDER BY a.ApplicationDate, a.CWH_App_Id";

    /// <summary>The applications of the employees whom empAutoId sanctions, as reporting-to person or sanctioning authority.</summary>
    public DataTable GetCWHSanctionDetails(int empAutoId, string levelId, string status, string employeeId, string employeeName, int category, int type, DateTime fromDate, DateTime toDate, string swipeCard, string userGroupName, short parentLevelId)
    {
        // The sanctioner is the signed-in employee. The query keeps an applicant whose ReportingTo
        // or SanctionAuthority equals empAutoId.
        return SanctionDetails(empAutoId, levelId, status, employeeId, employeeName, category, type, fromDate, toDate, swipeCard);
    }

    /// <summary>The same list for all employees; the dates come as MM/dd/yyyy.</summary>
    public DataTable GetCWHSanctionDetailsForSuperAdmin(int empAutoId, string levelId, string status, string employeeId, string employeeName, int category, int type, string fromDate, string toDate, string swipeCard, string userGroupName, short parentLevelId)
    {
        // Convert.ToDateTime with the invariant culture reads the month first, so "01/01/2000" and
        // "1/1/2100" both parse. Passing null as the sanctioner makes the query skip the
        // sanctioner filter.
        return SanctionDetails(null, levelId, status, employeeId, employeeName, category, type,
            Convert.ToDateTime(fromDate, CultureInfo.InvariantCulture), Convert.ToDateTime(toDate, CultureInfo.InvariantCulture), swipeCard);
    }

    /// <summary>
    /// Both public list methods end here, so the query parameters are built in one place.
    /// </summary>
    private DataTable SanctionDetails(int? sanctionedBy, string levelId, string status, string employeeId, string employeeName, int category, int type, DateTime fromDate, DateTime toDate, string swipeCard)
    {
        // The dates go in as yyyy-MM-dd text so that BETWEEN compares them in the same order as
        // the stored yyyy-MM-dd dates. A null code, name or swipe card becomes '' so the query's
        // '' checks skip them. A null levelId stays null and skips the level filter. Example:
        // levelId "1, 3" becomes ",1,3,", which matches levels 1 and 3 and every level under them.
        DataTable dt = SqliteHelper.Query(SanctionDetailsSql,
            "@SanctionedBy", sanctionedBy, "@LevelId", levelId, "@Status", status,
            "@EmployeeId", employeeId ?? string.Empty, "@EmployeeName", employeeName ?? string.Empty,
            "@Category", category, "@Type", type,
            "@FromDate", fromDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), "@ToDate", toDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            "@SwipeCard", swipeCard ?? string.Empty).Tables[0];
        dt.TableName = "CompressedWorkHoursSanction";
        return dt;
    }

    /// <summary>
    /// Sets the status of the applications in xml (CWH_App_Id, CompressedWorkHour rows); an application already
    /// processed is left alone. Returns one row: UpdateCount, ProcessedDataCount.
    /// </summary>
    public DataSet UpdateCompressedWorkHoursSanction_Group(string status, string remarks, int sanctionedBy, string xml)
    {
        DataSet dsSelected = new DataSet();
        // ReadXml infers the schema from the XML, so the ids arrive as text and are converted
        // below. Only the first table is read.
        dsSelected.ReadXml(new StringReader(xml));
        int updateCount = 0;
        int processedCount = 0;
        // Every update runs on this one connection, and its transaction is committed once after
        // the loop. If an update throws, the transaction is disposed uncommitted and no row
        // changes.
        using (SqliteConnection connection = SqliteHelper.Open())
        using (SqliteTransaction transaction = connection.BeginTransaction())
        {
            foreach (DataRow row in dsSelected.Tables[0].Rows)
            {
                // IsProcessed = 0 in the WHERE clause leaves processed applications untouched. The
                // hours come from each row, while status, remarks and sanctioner are the same for
                // every row.
                int updated = SqliteHelper.Execute(connection,
                    "UPDATE CompressedWorkHours_Application SET Status = @Status, Remarks = @Remarks, SanctionedBy = @SanctionedBy, " +
                    "SanctionedDate = datetime('now', 'localtime'), CompressedWorkHour = @CompressedWorkHour WHERE CWH_App_Id = @Id AND IsProcessed = 0",
                    "@Status", status, "@Remarks", remarks, "@SanctionedBy", sanctionedBy,
                    "@CompressedWorkHour", row["CompressedWorkHour"], "@Id", Convert.ToInt32(row["CWH_App_Id"]));
                if (updated > 0)
                {
                    updateCount++;
                }
                else
                {
                    // Any row whose update changed nothing is counted here, whether the
                    // application is processed or no application has that id. Example: ids 1
                    // (unprocessed) and 7 (processed) give UpdateCount 1 and ProcessedDataCount 1.
                    processedCount++;
                }
            }
            transaction.Commit();
        }
        // The two counts are returned as a one-row table named Result.
        DataSet ds = new DataSet();
        DataTable dt = ds.Tables.Add("Result");
        dt.Columns.Add("UpdateCount", typeof(int));
        dt.Columns.Add("ProcessedDataCount", typeof(int));
        dt.Rows.Add(updateCount, processedCount);
        return ds;
    }

    /// <summary>The application by its id: the applicant's org level (ParentID) and e-mail address.</summary>
    public DataSet SelectInsertedValueGetBack(string employeeId, DateTime applicationDate, string fromDate, string toDate, string cwhAppId)
    {
        // The application is found by cwhAppId alone, which must parse as an integer. An unknown
        // id gives an empty table.
        return SqliteHelper.Query("SELECT e.LevelID AS ParentID, e.EmailId FROM CompressedWorkHours_Application a JOIN Employees e ON e.Employee_Id = a.Employee_Id WHERE a.CWH_App_Id = @Id",
            "@Id", Convert.ToInt32(cwhAppId));
    }
}
