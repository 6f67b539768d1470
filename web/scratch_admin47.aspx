<%@ Page Language="C#" MasterPageFile="~/site.master" AutoEventWireup="true" %>
<%-- TEMPORARY scratch page of the admin-controls helper: loads the six admin controls. To be deleted. --%>
<%@ Register Src="~/controls/admin/notes.ascx" TagPrefix="uc" TagName="notes" %>
<%@ Register Src="~/controls/admin/attachments.ascx" TagPrefix="uc" TagName="attachments" %>
<%@ Register Src="~/controls/admin/imageUpload.ascx" TagPrefix="uc" TagName="imageUpload" %>
<%@ Register Src="~/controls/admin/surfaceLookups.ascx" TagPrefix="uc" TagName="surfaceLookups" %>
<%@ Register Src="~/controls/admin/surfaceLookupCategories.ascx" TagPrefix="uc" TagName="surfaceLookupCategories" %>
<%@ Register Src="~/controls/admin/surfaceGrids.ascx" TagPrefix="uc" TagName="surfaceGrids" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            Session["noteModuleId"] = 10; Session["noteEntityId"] = Request.QueryString["item"];
            Session["moduleId"] = 10; Session["entityId"] = Request.QueryString["item"];
            Session["surfaceImageItemId"] = Request.QueryString["item"]; Session["surfaceImageFieldId"] = Request.QueryString["field"];
            foreach (oSurface s in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", Request.QueryString["surface"] ?? "0"))
                Session["surface"] = s;
            notes.ReloadControl(); files.ReloadControl(); surfaceGrids1.ReloadControl();
        }
    }
</script>
<asp:Content ContentPlaceHolderID="main" runat="server">
    <h3>notes</h3><uc:notes ID="notes" runat="server" />
    <h3>files</h3><uc:attachments ID="files" runat="server" />
    <h3>image</h3><uc:imageUpload ID="imageUpload" runat="server" />
    <h3>lookups</h3><uc:surfaceLookups ID="surfaceLookups1" runat="server" />
    <h3>categories</h3><uc:surfaceLookupCategories ID="surfaceLookupCategories1" runat="server" />
    <h3>grids</h3><uc:surfaceGrids ID="surfaceGrids1" runat="server" />
</asp:Content>
