<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_admin_imageUpload" %>
<%-- Uploads an image into the image field of a surface item (Session surfaceImageItemId / surfaceImageFieldId). --%>
<div class="form-group">
    <asp:Image ID="imgCurrent" runat="server" CssClass="img-responsive" Visible="false" />
</div>
<div class="form-group">
    <asp:FileUpload ID="fuImage" runat="server" accept="image/*" />
</div>
<asp:Button ID="btnUploadImage" runat="server" Text="Upload" CssClass="btn btn-primary" OnClick="btnUploadImage_Click" CausesValidation="false" />
<asp:Label ID="lblImageResult" runat="server" />
