<%@ Page Language="C#" MasterPageFile="~/site.master" AutoEventWireup="true" Inherits="_default" %>
<%-- Home page with a plain sign-in stand-in (see default.aspx.cs): the program has no sign-in of its own. --%>
<asp:Content ContentPlaceHolderID="main" runat="server">
    <h1>Practice</h1>
    <asp:Panel ID="pnlSignIn" runat="server" CssClass="form-inline">
        <asp:DropDownList ID="ddUsers" runat="server" CssClass="form-control" DataTextField="name" DataValueField="recId" />
        <asp:Button ID="btnSignIn" runat="server" Text="Sign in" CssClass="btn btn-primary" OnClick="btnSignIn_Click" />
    </asp:Panel>
    <p><asp:Label ID="lblUser" runat="server" /></p>
</asp:Content>
