<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Site.master" Inherits="ASP.Transactions_PopUpCompressedWorkHoursSanction" Title="Compressed Work Hours Sanction" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h3><asp:Label ID="lbl_Header" runat="server" /></h3>
    <asp:SiteMapPath ID="site" runat="server" />
    <div id="Div1" runat="server">
        <asp:GridView ID="gdCompressedWorkHoursSanctionView" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
            OnRowDataBound="gdCompressedWorkHoursSanctionView_RowDataBound" OnPageIndexChanging="gdCompressedWorkHoursSanctionView_PageIndexChanging">
            <Columns>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:CheckBox ID="checkall" runat="server" AutoPostBack="true" OnCheckedChanged="grv_CheckAll_CheckedChanged" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <asp:CheckBox ID="deletethis" runat="server" AutoPostBack="true" OnCheckedChanged="grv_Check_CheckedChanged" Checked='<%# Convert.ToString(Eval("SelectedRecords")) == "1" %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Id">
                    <ItemTemplate><asp:Label ID="lblCompressedWorkHoursId" runat="server" Text='<%# Eval("CWH_App_Id") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="EmployeeID" />
                <asp:BoundField DataField="Employee_Name" />
                <asp:TemplateField>
                    <ItemTemplate><asp:Label ID="lblCompressedWorkHoursDate" runat="server" Text='<%# Eval("ApplicationDate") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate><asp:Label ID="lblScheduleIn" runat="server" Text='<%# Eval("FromDate") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate><asp:Label ID="lblScheduleOut" runat="server" Text='<%# Eval("ToDate") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate><asp:TextBox ID="txtRequiredWorkHours" runat="server" Columns="5" Text='<%# Eval("CompressedWorkHour") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate><asp:Label ID="lblCompressedWorkHoursReason" runat="server" Text='<%# Eval("Reason") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField>
                    <ItemTemplate><asp:Label ID="lblCompressedWorkHoursStatus" runat="server" Text='<%# Eval("Status") %>' /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
            <EmptyDataTemplate>
                <asp:Label ID="lblEmpty" runat="server" OnLoad="GetEmptyText" />
            </EmptyDataTemplate>
        </asp:GridView>
        <p>
            <asp:Label ID="lblRemarks" runat="server" AssociatedControlID="txtRemarks" /><br />
            <asp:TextBox ID="txtRemarks" runat="server" TextMode="MultiLine" Rows="3" Columns="60" MaxLength="500" />
        </p>
        <p>
            <asp:LinkButton ID="btnPending" runat="server" OnClick="btn_Pending_Click" />
            <asp:LinkButton ID="btnForwarded" runat="server" OnClick="btn_Forwarded_Click" />
            <asp:LinkButton ID="btnApproved" runat="server" OnClick="btn_Approved_Click" />
            <asp:LinkButton ID="btnReject" runat="server" OnClick="btn_Reject_Click" />
            <asp:LinkButton ID="btn_Back" runat="server" OnClick="btn_Back_Click" />
        </p>
        <asp:Label ID="lblApprovalStatus" runat="server" />
    </div>
</asp:Content>
