using System.Data;

/// <summary>
/// The organisation's levels: a level's chain of parents.
/// </summary>
public class org_levelsEventData
{
    private int levelId;

    public void GetOrgParentLevels_FromID(int levelId)
    {
        this.levelId = levelId;
    }

    /// <summary>The level's chain from the company at the top (row 0) down to the level itself.</summary>
    public DataSet GetOrgParentLevels()
    {
        return SqliteHelper.Query(
            "WITH RECURSIVE Parents (LevelID, ParentLevelID, Depth) AS (SELECT LevelID, ParentLevelID, 0 FROM Org_Levels WHERE LevelID = @LevelId " +
            "UNION ALL SELECT o.LevelID, o.ParentLevelID, p.Depth + 1 FROM Org_Levels o JOIN Parents p ON o.LevelID = p.ParentLevelID) " +
            "SELECT LevelID, ParentLevelID FROM Parents ORDER BY Depth DESC",
            "@LevelId", levelId);
    }
}
