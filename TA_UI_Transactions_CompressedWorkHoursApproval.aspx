<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Site.master" Inherits="Base.BasePage" Title="Compressed Work Hours Approval" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    protected override void Page_Load(object sender, EventArgs e)
    {
        base.CheckPages(0);
        base.Page_Load(sender, e);
        // A new sanction popup starts with no row selected.
        Session["SelectAllStatus"] = false;
    }
</script>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h3>Compressed Work Hours Approval</h3>
    <p>
        Status <select id="Status"><option>-Select Status-</option><option>Pending</option><option>Forwarded</option><option>Approved</option><option>Rejected</option></select>
        From <input type="text" id="FromDate" placeholder="<%= Session["MDateFormat"] %>" />
        To <input type="text" id="ToDate" placeholder="<%= Session["MDateFormat"] %>" />
    </p>
    <p>
        Employee ID <input type="text" id="EmpId" />
        Name <input type="text" id="EmpName" />
        Category <input type="number" id="EmpCategory" value="0" min="0" />
        Type <input type="number" id="EmpType" value="0" min="0" />
        Swipe card <input type="text" id="SwipeCard" />
        Company or level <select id="ParentID">
        <% foreach (DataRow level in SqliteHelper.Query("SELECT LevelID, LevelName FROM Org_Levels ORDER BY LevelID").Tables[0].Rows) { %>
            <option value="<%= level["LevelID"] %>"><%= HttpUtility.HtmlEncode(level["LevelName"]) %></option>
        <% } %>
        </select>
        <button type="button" onclick="openSanction()">Show</button>
    </p>
    <div id="myModal" style="display:none">
        <iframe id="popup" style="width:100%;height:600px"></iframe>
    </div>
    <script type="text/javascript">
        // The popup closes itself with parent.$('#myModal').modal('hide').
        function $(selector) {
            var element = document.querySelector(selector);
            return { modal: function (action) { element.style.display = action == 'hide' ? 'none' : 'block'; } };
        }
        function openSanction() {
            var query = ['Status', 'FromDate', 'ToDate', 'EmpId', 'EmpName', 'EmpCategory', 'EmpType', 'SwipeCard', 'ParentID'].map(function (name) {
                return name + '=' + encodeURIComponent(document.getElementById(name).value || (name == 'EmpCategory' || name == 'EmpType' ? '0' : ''));
            }).join('&');
            document.getElementById('popup').src = 'Transactions_PopUpCompressedWorkHoursSanction.aspx?' + query;
            $('#myModal').modal('show');
        }
    </script>
</asp:Content>
