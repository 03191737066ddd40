/*
 * Reads a mail template's text from the Email_Scripts table by its name.
 */
using System.Data;

/// <summary>
/// The applications' mail templates.
/// </summary>
public class LeaveApplicationEventData
{
    public DataTable GetEmailScripts(string scriptName)
    {
        // Tables[0] holds the matching rows; an unknown name gives an empty table.
        return SqliteHelper.Query("SELECT ScriptText FROM Email_Scripts WHERE ScriptName = @ScriptName", "@ScriptName", scriptName).Tables[0];
    }
}
