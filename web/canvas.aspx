<%@ Page Language="C#" MasterPageFile="~/site.master" AutoEventWireup="true" Inherits="canvas" %>
<asp:Content ContentPlaceHolderID="main" runat="server">
    <asp:PlaceHolder ID="plcCanvas" runat="server" />
    <div class="modal fade" id="modChildApp" tabindex="-1" role="dialog">
        <div class="modal-dialog modal-lg" role="document"><div class="modal-content">
            <asp:UpdatePanel ID="upChildApp" runat="server" UpdateMode="Conditional"><ContentTemplate>
                <div class="modal-header"><h4 class="modal-title"><asp:Label ID="lblChildAppTitle" runat="server" /></h4></div>
                <div class="modal-body"><asp:PlaceHolder ID="plcChildApp" runat="server" /></div>
            </ContentTemplate></asp:UpdatePanel>
        </div></div>
    </div>
    <div class="modal fade" id="modChildAppSub" tabindex="-1" role="dialog">
        <div class="modal-dialog modal-lg" role="document"><div class="modal-content">
            <asp:UpdatePanel ID="upChildAppSub" runat="server" UpdateMode="Conditional"><ContentTemplate>
                <div class="modal-header"><h4 class="modal-title"><asp:Label ID="lblChildAppTitleSub" runat="server" /></h4></div>
                <div class="modal-body"><asp:PlaceHolder ID="plcChildAppSub" runat="server" /></div>
            </ContentTemplate></asp:UpdatePanel>
        </div></div>
    </div>
</asp:Content>
