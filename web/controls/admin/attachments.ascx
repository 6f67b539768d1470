<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_attachments" %>
<%-- The attachments of the module and entity the surface put in Session (moduleId, entityId), newest first. --%>
<asp:Repeater ID="rptAttachments" runat="server">
    <HeaderTemplate><div class="list-group attachments-list"></HeaderTemplate>
    <ItemTemplate>
        <a class="list-group-item" target="_blank" href="<%# HttpUtility.HtmlAttributeEncode(AttachmentUrl(Container.DataItem)) %>">
            <%# HttpUtility.HtmlEncode(Convert.ToString(Eval("display"))) %>
            <small class="text-muted">(<%# HttpUtility.HtmlEncode(framework_library.utils.fixDate((DateTime)Eval("dateSaved"))) %>)</small>
        </a>
    </ItemTemplate>
    <FooterTemplate></div></FooterTemplate>
</asp:Repeater>
<asp:Label ID="lblNoAttachments" runat="server" CssClass="text-muted" Text="No files yet." Visible="false" />
