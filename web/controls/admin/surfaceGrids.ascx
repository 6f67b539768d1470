<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_surfaceGrids" %>
<%-- The grid options (oSurfaceGridOptions) of the surface in Session["surface"]: paging count, edit type, tabbed. --%>
<asp:HiddenField ID="hfGridSurfaceId" runat="server" Value="0" />
<div class="form-group">
    <asp:Label ID="lblPagingCount" runat="server" AssociatedControlID="txtPagingCount" Text="Rows per page" />
    <asp:TextBox ID="txtPagingCount" runat="server" CssClass="form-control" />
</div>
<div class="form-group">
    <asp:Label ID="lblGridEditType" runat="server" AssociatedControlID="ddGridEditType" Text="Edit in" />
    <asp:DropDownList ID="ddGridEditType" runat="server" CssClass="form-control" />
</div>
<div class="checkbox">
    <label><asp:CheckBox ID="chkTabbed" runat="server" /> Tabbed</label>
</div>
<asp:Button ID="btnSaveGridOptions" runat="server" Text="Save" CssClass="btn btn-primary" OnClick="btnSaveGridOptions_Click" CausesValidation="false" />
<asp:Label ID="lblGridResult" runat="server" />
