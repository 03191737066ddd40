<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Site.master" Title="Transactions" %>
<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <h3>Transactions</h3>
    <p>Your user group has no rights to view the page you asked for.</p>
</asp:Content>
