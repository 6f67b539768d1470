<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_notes" %>
<%-- The notes of the module and entity the surface put in Session (noteModuleId, noteEntityId), newest first. --%>
<asp:Repeater ID="rptNotes" runat="server">
    <HeaderTemplate><div class="list-group notes-list"></HeaderTemplate>
    <ItemTemplate>
        <div class="list-group-item">
            <h5 class="list-group-item-heading"><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("title"))) %></h5>
            <%# Convert.ToString(Eval("customValue")) != "" ? "<p><b>" + HttpUtility.HtmlEncode(Convert.ToString(Eval("customValue"))) + "</b></p>" : "" %>
            <div class="list-group-item-text"><%# Eval("caption") %></div>
        </div>
    </ItemTemplate>
    <FooterTemplate></div></FooterTemplate>
</asp:Repeater>
<asp:Label ID="lblNoNotes" runat="server" CssClass="text-muted" Text="No notes yet." Visible="false" />
