<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_mediaFeatured" %>
<h3>Featured</h3>
<ul class="list-group">
    <asp:Repeater ID="rptMediaPreview" runat="server">
        <ItemTemplate>
            <li class="list-group-item">
                <%# HttpUtility.HtmlEncode(Eval("title")) %>
                <small class="text-muted pull-right"><%# Eval("dateAdded", "{0:dd/MM/yyyy}") %></small>
            </li>
        </ItemTemplate>
    </asp:Repeater>
</ul>
