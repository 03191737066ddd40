/*
 * Looks up the e-mail address of an employee's reporting-to person or sanctioning authority by
 * joining Employees to itself. An employee with no such person gives a table with no rows.
 */
using System.Data;

/// <summary>
/// Who an employee's applications go to.
/// </summary>
public class PermissionEventData
{
    public DataSet SelectMailIdOfReportingTo(int employeeAutoId)
    {
        return SqliteHelper.Query("SELECT s.EmailId FROM Employees e JOIN Employees s ON s.Employee_Id = e.ReportingTo WHERE e.Employee_Id = @EmployeeId", "@EmployeeId", employeeAutoId);
    }

    public DataSet SelectMailIdOfSanctionAuthority(int employeeAutoId)
    {
        return SqliteHelper.Query("SELECT s.EmailId FROM Employees e JOIN Employees s ON s.Employee_Id = e.SanctionAuthority WHERE e.Employee_Id = @EmployeeId", "@EmployeeId", employeeAutoId);
    }
}
