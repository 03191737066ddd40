using System.Collections.Generic;
using System.Data;

/// <summary>
/// Organisation lookups of the reports.
/// </summary>
public class Rpt_Common
{
    /// <summary>The comma-separated ids of a level and every level under it, kept to levelRights when that isn't empty.</summary>
    public string getNodes(int levelId, string levelRights)
    {
        DataSet ds = SqliteHelper.Query(
            "WITH RECURSIVE Nodes (LevelID) AS (SELECT @LevelId UNION SELECT o.LevelID FROM Org_Levels o JOIN Nodes n ON o.ParentLevelID = n.LevelID) " +
            "SELECT LevelID FROM Nodes WHERE @LevelRights = '' OR ',' || replace(@LevelRights, ' ', '') || ',' LIKE '%,' || LevelID || ',%' ORDER BY LevelID",
            "@LevelId", levelId, "@LevelRights", levelRights ?? string.Empty);
        List<string> nodes = new List<string>();
        foreach (DataRow row in ds.Tables[0].Rows)
        {
            nodes.Add(row["LevelID"].ToString());
        }
        return string.Join(",", nodes.ToArray());
    }
}
