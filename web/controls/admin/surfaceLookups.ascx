<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_surfaceLookups" %>
<%-- The picklist entries (oSurfaceLookup) of one category: list, add, and edit display / custom code. --%>
<div class="form-group">
    <asp:Label ID="lblLookupCategory" runat="server" AssociatedControlID="ddLookupCategories" Text="Category" />
    <asp:DropDownList ID="ddLookupCategories" runat="server" CssClass="form-control" AutoPostBack="true"
        DataValueField="recId" DataTextField="lookupCategory" OnSelectedIndexChanged="ddLookupCategories_SelectedIndexChanged" />
</div>
<table class="table table-condensed">
    <thead><tr><th>Display</th><th>Custom code</th><th></th></tr></thead>
    <tbody>
    <asp:Repeater ID="rptLookups" runat="server" OnItemCommand="rptLookups_ItemCommand">
        <ItemTemplate>
            <tr>
                <td><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("display"))) %></td>
                <td><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("customCode"))) %></td>
                <td><asp:LinkButton ID="lnkEditLookup" runat="server" CommandName="EditLookup" CommandArgument='<%# Eval("recId") %>' Text="edit" CausesValidation="false" /></td>
            </tr>
        </ItemTemplate>
    </asp:Repeater>
    </tbody>
</table>
<asp:Panel ID="pnlLookupEdit" runat="server" CssClass="form-inline">
    <asp:HiddenField ID="hfLookupId" runat="server" Value="0" />
    <asp:TextBox ID="txtLookupDisplay" runat="server" CssClass="form-control" placeholder="Display" />
    <asp:TextBox ID="txtLookupCustomCode" runat="server" CssClass="form-control" placeholder="Custom code" />
    <asp:Button ID="btnSaveLookup" runat="server" Text="Add" CssClass="btn btn-primary" OnClick="btnSaveLookup_Click" CausesValidation="false" />
    <asp:Button ID="btnCancelLookup" runat="server" Text="Cancel" CssClass="btn btn-default" OnClick="btnCancelLookup_Click" CausesValidation="false" />
</asp:Panel>
<asp:Label ID="lblLookupResult" runat="server" />
