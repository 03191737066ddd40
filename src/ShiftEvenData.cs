using System.Data;

/// <summary>
/// Shift and approval settings.
/// </summary>
public class ShiftEvenData
{
    /// <summary>The company's approval settings, one boolean column per module; no row when it has none.</summary>
    public DataSet SelectApprovalSettings(int companyId)
    {
        return SqliteHelper.Query("SELECT Company_Id, CompressedWorkHours FROM ApprovalSettings WHERE Company_Id = @CompanyId", "@CompanyId", companyId);
    }
}
