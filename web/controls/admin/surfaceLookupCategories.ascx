<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_surfaceLookupCategories" %>
<%-- The picklist categories (oSurfaceLookupCategory): list and add. --%>
<ul class="list-group">
    <asp:Repeater ID="rptCategories" runat="server">
        <ItemTemplate><li class="list-group-item"><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("lookupCategory"))) %></li></ItemTemplate>
    </asp:Repeater>
</ul>
<asp:Panel ID="pnlNewCategory" runat="server" CssClass="form-inline" DefaultButton="btnAddCategory">
    <asp:TextBox ID="txtNewCategory" runat="server" CssClass="form-control" placeholder="New category" />
    <asp:Button ID="btnAddCategory" runat="server" Text="Add" CssClass="btn btn-primary" OnClick="btnAddCategory_Click" CausesValidation="false" />
</asp:Panel>
<asp:Label ID="lblCategoryResult" runat="server" />
