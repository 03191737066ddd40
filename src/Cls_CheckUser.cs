using System.Data;

/// <summary>
/// A user group's privileges on a page.
/// </summary>
public class Cls_CheckUser
{
    /// <summary>Rows when the group holds the privilege (viewPrv, ...) on the page, none otherwise.</summary>
    public DataSet checkRights(int pageId, int userGroupId, string privilege)
    {
        return SqliteHelper.Query("SELECT PageId, Privilege FROM UserGroup_Rights WHERE PageId = @PageId AND UserGroup_Id = @UserGroupId AND Privilege = @Privilege",
            "@PageId", pageId, "@UserGroupId", userGroupId, "@Privilege", privilege);
    }
}
