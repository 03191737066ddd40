<%@ Page Language="C#" AutoEventWireup="true" %>
<%--
    STAND-IN: the sign-in of the time-and-attendance application is not part of this project.
    This page takes an employee code and a language, asks for no password, and fills the session
    as the application's sign-in would, from that employee's rows in the database.
--%>
<%@ Import Namespace="System.Configuration" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    protected void btnSignIn_Click(object sender, EventArgs e)
    {
        DataSet ds = SqliteHelper.Query(
            "SELECT e.Employee_Id, e.UserGroup_Id, g.UserGroupName, e.HasSpecialRights, e.LevelRights FROM Employees e " +
            "LEFT JOIN UserGroups g ON g.UserGroup_Id = e.UserGroup_Id WHERE e.Employee_Code_Id = @Code",
            "@Code", txtEmployeeCode.Text.Trim());
        if (ds.Tables[0].Rows.Count == 0)
        {
            lblMessage.Text = "Unknown employee code.";
            return;
        }
        DataRow row = ds.Tables[0].Rows[0];
        Session["EmpAutoId"] = Convert.ToInt32(row["Employee_Id"]);
        Session["userGroup_Id"] = row["UserGroup_Id"] == DBNull.Value ? 0 : Convert.ToInt32(row["UserGroup_Id"]);
        Session["UserGroupName"] = Convert.ToString(row["UserGroupName"]);
        Session["HasSpecialRights"] = Convert.ToBoolean(row["HasSpecialRights"]);
        Session["LevelRights"] = Convert.ToString(row["LevelRights"]);
        Session["MDateFormat"] = ConfigurationManager.AppSettings["DateFormat"];
        Session["ITimeFormat"] = ConfigurationManager.AppSettings["TimeFormat"];
        Session["Session_ActiveLanguage"] = ddlLanguage.SelectedValue;
        Session["SiteMapProvider"] = SiteMap.Provider.Name;
        Response.Redirect(string.IsNullOrEmpty(Request.QueryString["ReturnUrl"]) ? "~/TA_UI_Transactions_CompressedWorkHoursApproval.aspx" : Request.QueryString["ReturnUrl"]);
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Sign in (stand-in)</title></head>
<body>
    <form id="form1" runat="server">
        <h3>Sign in (stand-in, no password)</h3>
        <p>Employee code: <asp:TextBox ID="txtEmployeeCode" runat="server" /></p>
        <p>Language:
            <asp:DropDownList ID="ddlLanguage" runat="server">
                <asp:ListItem Value="Resources.Resource" Text="English" />
                <asp:ListItem Value="Resources.Resource_AR" Text="العربية" />
            </asp:DropDownList>
        </p>
        <asp:Button ID="btnSignIn" runat="server" Text="Sign in" OnClick="btnSignIn_Click" />
        <p><asp:Label ID="lblMessage" runat="server" ForeColor="Red" /></p>
    </form>
</body>
</html>
