using System.Data;

/// <summary>
/// The attendance year settings.
/// </summary>
public class YearSettingsEventData
{
    public DataSet GetActiveYearSettings()
    {
        return SqliteHelper.Query("SELECT StartMonth, StartYear, EndMonth, EndYear FROM YearSettings WHERE IsActive = 1");
    }
}
