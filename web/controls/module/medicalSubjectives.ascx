<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_medicalSubjectives" %>
<div class="medicalSubjectives">
    <%-- The pain-score chart (a telerik:RadHtmlChart) is built in code and added here. --%>
    <asp:PlaceHolder ID="HtmlChartHolder" runat="server" />
    <asp:GridView ID="grdSubjectives" runat="server" AutoGenerateColumns="true" CssClass="table table-condensed" />
</div>
