<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_surface" %>
<%@ Register Src="~/controls/admin/attachments.ascx" TagPrefix="admin" TagName="attachments" %>
<%@ Register Src="~/controls/admin/notes.ascx" TagPrefix="admin" TagName="notes" %>
<%@ Register Src="~/controls/admin/imageUpload.ascx" TagPrefix="admin" TagName="imageUpload" %>
<%@ Register Src="~/controls/admin/surfaceLookups.ascx" TagPrefix="admin" TagName="surfaceLookups" %>
<%@ Register Src="~/controls/admin/surfaceLookupCategories.ascx" TagPrefix="admin" TagName="surfaceLookupCategories" %>
<%@ Register Src="~/controls/admin/surfaceGrids.ascx" TagPrefix="admin" TagName="surfaceGrids" %>
<!--REGISTER-->
<%--
    The surface template (pal_Module Patients). framework_business.surfaceHandler.BuildSurfaceAppTemplate
    copies it to ~/controls/surface/<surface name>.ascx, puts the surface's name, title and modal
    classes in place of {NAME}, {TITLE}, {MODAL}, {MODAL-DIALOG}, {MODAL-CONTENT}, and the markup of
    the surface's fields in place of the markers REGISTER, GRID, COMPARE, TABS-F, FORM, TABS-V, VIEW.
    The fixed controls are the ones controls_surface_surface declares (surface.ascx.cs).
--%>
<style type="text/css">
    .noShow, .noShowSurfaceAdd { display: none !important; }
    .surface-image { width: 160px; height: 120px; background-size: cover; background-position: center; border: 1px solid #ddd; }
    .draft { font-style: italic; color: #999; }
    .checkbox-inline > label { font-weight: normal; }
</style>

<asp:UpdatePanel ID="upHeading" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <div class="surface-heading clearfix">
            <h3 class="pull-left"><asp:Label ID="lblPanelHeading" runat="server" Text="{TITLE}" /></h3>
            <div class="pull-right btn-toolbar">
                <asp:LinkButton ID="btnNew" runat="server" CssClass="btn btn-primary" Text="New" OnClick="btnNew_Click" CausesValidation="false" />
                <asp:LinkButton ID="btnEdit" runat="server" CssClass="btn btn-default noShowSurfaceAdd" Text="Edit" OnClick="btnViewEdit_Click" CausesValidation="false" />
                <asp:LinkButton ID="lnkCompareView" runat="server" CssClass="btn btn-default" Text="Compare" OnClick="lnkCompareView_Click" CausesValidation="false" Visible="false" />
                <asp:LinkButton ID="lnkGridView" runat="server" CssClass="btn btn-default" Text="List" OnClick="lnkGridView_Click" CausesValidation="false" Visible="false" />
                <asp:LinkButton ID="lnkRefresh" runat="server" CssClass="btn btn-default" Text="Refresh" OnClick="lnkRefresh_Click" CausesValidation="false" Visible="false" />
                <asp:LinkButton ID="lnkSave" runat="server" CssClass="btn btn-success" Text="Save" OnClick="btnSave_Click" Visible="false" />
                <asp:LinkButton ID="lnkBack" runat="server" CssClass="btn btn-default" Text="Back" OnClick="btnCancel_Click" CausesValidation="false" Visible="false" />
            </div>
        </div>
        <asp:Panel ID="pnlParentSurfaceOptions" runat="server" CssClass="surface-designer form-inline">
            <asp:CheckBox ID="chkToggleLayout" runat="server" Text=" Design" AutoPostBack="true" OnCheckedChanged="chkToggleLayout_CheckedChanged" Visible="false" />
            <asp:Button ID="btnNewField" runat="server" CssClass="btn btn-link" Text="New field" OnClick="btnNewField_Click" CausesValidation="false" Visible="false" />
            <asp:Label ID="lblPipe1" runat="server" Text="|" Visible="false" />
            <asp:Button ID="btnGrid" runat="server" CssClass="btn btn-link" Text="Grid options" OnClick="btnGrid_Click" CausesValidation="false" Visible="false" />
            <asp:Label ID="lblPipe2" runat="server" Text="|" Visible="false" />
            <asp:Button ID="btnLookCat" runat="server" CssClass="btn btn-link" Text="Picklist categories" OnClick="btnLookCat_Click" CausesValidation="false" Visible="false" />
            <asp:Button ID="btnSavePositions" runat="server" CssClass="btn btn-link" Text="Save layout" OnClick="btnSavePositions_Click" CausesValidation="false" />
        </asp:Panel>
    </ContentTemplate>
</asp:UpdatePanel>

<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <Triggers>
        <asp:AsyncPostBackTrigger ControlID="btnNew" />
        <asp:AsyncPostBackTrigger ControlID="btnEdit" />
        <asp:AsyncPostBackTrigger ControlID="lnkCompareView" />
        <asp:AsyncPostBackTrigger ControlID="lnkGridView" />
        <asp:AsyncPostBackTrigger ControlID="lnkRefresh" />
        <asp:AsyncPostBackTrigger ControlID="lnkBack" />
        <asp:PostBackTrigger ControlID="lnkSave" />
        <asp:PostBackTrigger ControlID="btnSave" />
        <asp:PostBackTrigger ControlID="btnSaveBack" />
        <asp:PostBackTrigger ControlID="btnSaveAndNew" />
        <asp:PostBackTrigger ControlID="btnSaveDraft" />
        <asp:PostBackTrigger ControlID="btnSaveSingle" />
        <asp:PostBackTrigger ControlID="btnNext" />
        <asp:PostBackTrigger ControlID="btnFinish" />
    </Triggers>
    <ContentTemplate>
        <asp:Label ID="lblHiddenTabIndex" runat="server" CssClass="hidden" />
        <asp:Panel ID="pnlResult" runat="server" CssClass="alert alert-info" Visible="false">
            <asp:Label ID="lblResult" runat="server" />
        </asp:Panel>
        <asp:ValidationSummary ID="valSumSurface" runat="server" CssClass="text-danger" />

        <asp:Panel ID="pnlSurfaceGrid" runat="server" CssClass="surface-grid">
            <asp:Panel ID="pnlSurfaceGridFilter" runat="server" CssClass="form-inline surface-grid-filter" DefaultButton="btnSearch">
                <asp:DropDownList ID="ddSurfaceEntries" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddSurfaceEntries_SelectedIndexChanged">
                    <asp:ListItem Value="10">10</asp:ListItem>
                    <asp:ListItem Value="25">25</asp:ListItem>
                    <asp:ListItem Value="50" Selected="True">50</asp:ListItem>
                    <asp:ListItem Value="100">100</asp:ListItem>
                </asp:DropDownList>
                <asp:LinkButton ID="btnPageBack" runat="server" CssClass="btn btn-default" Text="&laquo;" OnClick="btnPageBack_Click" CausesValidation="false" />
                page <input type="text" id="txbPageNumber" runat="server" class="form-control" size="3" value="1" />
                of <asp:Label ID="lblPageCount" runat="server" Text="1" />
                (<asp:Label ID="lblCount" runat="server" Text="0" /> records)
                <asp:LinkButton ID="btnPageNext" runat="server" CssClass="btn btn-default" Text="&raquo;" OnClick="btnPageNext_Click" CausesValidation="false" />
                <input type="text" id="txbSearchSurface" runat="server" class="form-control" placeholder="Search" />
                <asp:Button ID="btnSearch" runat="server" CssClass="btn btn-default" Text="Search" OnClick="btnSearch_Click" CausesValidation="false" />
            </asp:Panel>
<!--GRID-->
        </asp:Panel>

        <asp:Panel ID="pnlSurfaceCompare" runat="server" CssClass="surface-compare" Visible="false">
<!--COMPARE-->
        </asp:Panel>

        <div id="modSurfaceForm{NAME}" class="{MODAL}" tabindex="-1" role="dialog">
            <div class="{MODAL-DIALOG}" role="document">
                <div class="{MODAL-CONTENT}">
                    <asp:Panel ID="pnlSurfaceForm" runat="server" CssClass="surface-form" Visible="false">
                        <asp:Panel ID="pnlUserLink" runat="server" CssClass="form-group" Visible="false">
                            <label class="control-label">Linked user</label>
                            <asp:DropDownList ID="ddUserLink" runat="server" CssClass="form-control" />
                        </asp:Panel>
                        <ul id="fsurfaceTabs" class="nav nav-tabs">
<!--TABS-F-->
                        </ul>
                        <div class="tab-content">
<!--FORM-->
                        </div>
                        <asp:Panel ID="pnlWizzardButtons" runat="server" CssClass="btn-toolbar surface-buttons" Visible="false">
                            <asp:Button ID="btnPrevious" runat="server" CssClass="btn btn-default" Text="Previous" OnClick="btnPrevious_Click" CausesValidation="false" Visible="false" />
                            <asp:Button ID="btnCancelWizzard" runat="server" CssClass="btn btn-default" Text="Cancel" OnClick="btnCancelWizzard_Click" CausesValidation="false" />
                            <asp:Button ID="btnNext" runat="server" CssClass="btn btn-primary" Text="Next" OnClick="btnNext_Click" />
                            <asp:Button ID="btnFinish" runat="server" CssClass="btn btn-success" Text="Finish" OnClick="btnFinish_Click" Visible="false" />
                        </asp:Panel>
                        <asp:Panel ID="pnlFormButtons" runat="server" CssClass="btn-toolbar surface-buttons">
                            <asp:Button ID="btnSave" runat="server" CssClass="btn btn-success" Text="Save" OnClick="btnSave_Click" />
                            <asp:LinkButton ID="btnSaveBack" runat="server" CssClass="btn btn-default" Text="Save &amp; back" OnClick="btnSave_Click" />
                            <asp:LinkButton ID="btnSaveAndNew" runat="server" CssClass="btn btn-default" Text="Save &amp; new" OnClick="btnSave_Click" />
                            <asp:LinkButton ID="btnSaveDraft" runat="server" CssClass="btn btn-default" Text="Save draft" OnClick="btnSave_Click" />
                            <asp:Button ID="btnCancel" runat="server" CssClass="btn btn-default" Text="Cancel" OnClick="btnCancel_Click" CausesValidation="false" />
                        </asp:Panel>
                        <asp:Panel ID="pnlFormButtonsSingleItem" runat="server" CssClass="btn-toolbar surface-buttons" Visible="false">
                            <asp:Button ID="btnSaveSingle" runat="server" CssClass="btn btn-success" Text="Save" OnClick="btnSave_Click" />
                        </asp:Panel>
                    </asp:Panel>
                </div>
            </div>
        </div>

        <div id="modSurfaceView{NAME}" class="{MODAL}" tabindex="-1" role="dialog">
            <div class="{MODAL-DIALOG}" role="document">
                <div class="{MODAL-CONTENT}">
                    <asp:Panel ID="pnlSurfaceView" runat="server" CssClass="surface-view" Visible="false">
                        <ul id="vsurfaceTabs" class="nav nav-tabs">
<!--TABS-V-->
                        </ul>
                        <div class="tab-content">
<!--VIEW-->
                        </div>
                        <div class="btn-toolbar surface-buttons">
                            <asp:LinkButton ID="btnNotes" runat="server" CssClass="btn btn-default" Text="Notes" OnClick="btnNotes_Click" CausesValidation="false" />
                            <asp:LinkButton ID="btnAttachments" runat="server" CssClass="btn btn-default" Text="Files" OnClick="btnAttachments_Click" CausesValidation="false" />
                            <asp:Button ID="btnCancelView" runat="server" CssClass="btn btn-default" Text="Close" OnClick="btnCancel_Click" CausesValidation="false" />
                        </div>
                    </asp:Panel>
                </div>
            </div>
        </div>
    </ContentTemplate>
</asp:UpdatePanel>

<%-- Attachments of the item (btnAttachments_Click) and of an attachment field (btnfAddFile_Click).
     The modals outside upSurface are filled by partial postbacks: their bodies are refreshed on each one. --%>
<div class="modal fade" id="modFiles{NAME}" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><button type="button" class="close" data-dismiss="modal">&times;</button><h4 class="modal-title">Files</h4></div>
        <asp:UpdatePanel ID="upFilesModal" runat="server"><ContentTemplate><div class="modal-body"><admin:attachments ID="files" runat="server" /></div></ContentTemplate></asp:UpdatePanel>
    </div></div>
</div>
<div class="modal fade" id="modAddFile{NAME}" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <asp:UpdatePanel ID="upAddFile" runat="server" UpdateMode="Conditional">
            <Triggers><asp:PostBackTrigger ControlID="btnCloseFileModal" /></Triggers>
            <ContentTemplate>
                <div class="modal-header"><h4 class="modal-title">Add a file</h4></div>
                <asp:Panel ID="pnlFiles" runat="server" CssClass="modal-body">
                    <asp:HiddenField ID="hfFieldNameFile" runat="server" />
                    <telerik:RadAsyncUpload ID="radUpload" runat="server" OnFileUploaded="radUpload_FileUploaded" />
                    <telerik:RadProgressManager ID="radProgress" runat="server" />
                </asp:Panel>
                <div class="modal-footer">
                    <asp:Button ID="btnCloseFileModal" runat="server" CssClass="btn btn-primary" Text="Upload" OnClick="btnCloseFileModal_Click" CausesValidation="false" />
                </div>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div></div>
</div>

<%-- Notes of the item (btnNotes_Click) and a new note for a notes field (btnfAddNotes_Click). --%>
<div class="modal fade" id="modNotes{NAME}" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><button type="button" class="close" data-dismiss="modal">&times;</button><h4 class="modal-title">Notes</h4></div>
        <asp:UpdatePanel ID="upNotesModal" runat="server"><ContentTemplate><div class="modal-body"><admin:notes ID="notes" runat="server" /></div></ContentTemplate></asp:UpdatePanel>
    </div></div>
</div>
<div class="modal fade" id="modAddNote{NAME}" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <asp:UpdatePanel ID="upAddNote" runat="server" UpdateMode="Conditional">
            <Triggers><asp:PostBackTrigger ControlID="btnSaveNote" /><asp:PostBackTrigger ControlID="btnCancelNote" /></Triggers>
            <ContentTemplate>
                <div class="modal-header"><h4 class="modal-title">Add a note</h4></div>
                <asp:Panel ID="pnlNotes" runat="server" CssClass="modal-body">
                    <asp:HiddenField ID="hfFieldNameNote" runat="server" />
                    <telerik:RadEditor ID="radNewNote" runat="server" CssClass="form-control" />
                    <div id="divNoteCustom" runat="server" class="form-group" visible="false">
                        <asp:Label ID="lblNoteTypeCustom" runat="server" AssociatedControlID="ddNoteCustom" />
                        <asp:DropDownList ID="ddNoteCustom" runat="server" CssClass="form-control" />
                    </div>
                    <telerik:RadAsyncUpload ID="radUploadNotes" runat="server" OnFileUploaded="radUploadNotes_FileUploaded" />
                    <telerik:RadProgressManager ID="radProgressNotes" runat="server" />
                </asp:Panel>
                <div class="modal-footer">
                    <asp:Button ID="btnCancelNote" runat="server" CssClass="btn btn-default" Text="Cancel" OnClick="btnCancelNote_Click" CausesValidation="false" />
                    <asp:Button ID="btnSaveNote" runat="server" CssClass="btn btn-primary" Text="Save note" OnClick="btnSaveNote_Click" CausesValidation="false" />
                </div>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div></div>
</div>

<%-- An image field's picture (surfaceImageEdit_Click). --%>
<div class="modal fade" id="modImageUpload" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><button type="button" class="close" data-dismiss="modal">&times;</button><h4 class="modal-title">Image</h4></div>
        <div class="modal-body"><admin:imageUpload ID="imageUpload" runat="server" /></div>
    </div></div>
</div>

<%-- The field designer (btnNewField_Click, lnkEditField_Click, btnNewGroupField_Click). --%>
<asp:Panel ID="pnlSurfaceFieldModal" runat="server">
<div class="modal fade" id="modField{NAME}" tabindex="-1" role="dialog">
    <div class="modal-dialog modal-lg" role="document"><div class="modal-content">
        <asp:UpdatePanel ID="upSurfaceFields" runat="server" UpdateMode="Conditional">
            <ContentTemplate>
                <div class="modal-header"><h4 class="modal-title">Field</h4></div>
                <div class="modal-body">
                    <asp:ValidationSummary ID="valFieldEditSummary" runat="server" CssClass="text-danger" ValidationGroup="surfaceField" />
                    <asp:Panel ID="pnlResultSurfaceField" runat="server" CssClass="alert alert-info" Visible="false">
                        <asp:Label ID="lblResultSurfaceField" runat="server" />
                    </asp:Panel>
                    <div class="form-group">
                        <asp:Label ID="lblDisplay" runat="server" Text="Display" CssClass="control-label" />
                        <input type="text" id="txtDisplay" runat="server" class="form-control" />
                        <asp:RequiredFieldValidator ID="reqFieldDisplay" runat="server" ControlToValidate="txtDisplay" ValidationGroup="surfaceField" ErrorMessage="The display is required." Display="Dynamic" CssClass="text-danger" />
                    </div>
                    <div class="form-group">
                        <asp:Label ID="lblType" runat="server" Text="Type" CssClass="control-label" />
                        <asp:DropDownList ID="ddFieldTypes" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddFieldTypes_SelectedIndexChanged" />
                    </div>
                    <div id="actionTypeGroup" runat="server" class="form-group">
                        <asp:Label ID="lblActionTypes" runat="server" Text="Action type" CssClass="control-label" />
                        <asp:DropDownList ID="ddActionTypes" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddActionTypes_SelectedIndexChanged" />
                    </div>
                    <div id="actionGroup" runat="server" class="form-group">
                        <asp:Label ID="lblAction" runat="server" Text="Action" CssClass="control-label" />
                        <asp:DropDownList ID="ddActions" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddActions_SelectedIndexChanged" />
                    </div>
                    <div id="actionSourceGroup" runat="server" class="form-group">
                        <asp:Label ID="lblActionSource" runat="server" Text="Action source" CssClass="control-label" />
                        <asp:DropDownList ID="ddActionSource" runat="server" CssClass="form-control" />
                    </div>
                    <div id="lookupGroup" runat="server" class="form-group">
                        <asp:Label ID="lblLookupCat" runat="server" Text="Picklist" CssClass="control-label" />
                        <asp:DropDownList ID="ddLookupCategory" runat="server" CssClass="form-control" />
                        <asp:Button ID="btnManagePicklists" runat="server" CssClass="btn btn-link" Text="Manage picklists" OnClick="btnManagePicklists_Click" CausesValidation="false" />
                    </div>
                    <div id="moduleLookupGroup" runat="server" class="form-group">
                        <asp:Label ID="lblModuleLookup" runat="server" Text="Module list" CssClass="control-label" />
                        <asp:DropDownList ID="ddModuleLookup" runat="server" CssClass="form-control" />
                    </div>
                    <div id="content" runat="server" class="form-group">
                        <asp:Label ID="lblContent" runat="server" Text="Content" CssClass="control-label" />
                        <asp:DropDownList ID="ddContent" runat="server" CssClass="form-control" />
                    </div>
                    <div id="surfaceApp" runat="server" class="form-group">
                        <asp:Label ID="lblSurfaceApp" runat="server" Text="Surface" CssClass="control-label" />
                        <asp:DropDownList ID="ddSurfaceApps" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddSurfaceApps_SelectedIndexChanged" />
                    </div>
                    <div id="surfaceAppFields" runat="server" class="form-group">
                        <asp:Label ID="lblSurfaceAppField" runat="server" Text="Surface field" CssClass="control-label" />
                        <asp:DropDownList ID="ddSurfaceAppFields" runat="server" CssClass="form-control" />
                    </div>
                    <div id="validationGroup" runat="server" class="checkbox">
                        <asp:Label ID="lblValidation" runat="server" Text="Validation" CssClass="control-label" />
                        <label><asp:CheckBox ID="chkRequired" runat="server" /> Required</label>
                    </div>
                    <div id="defaultDateCurrent" runat="server" class="checkbox">
                        <asp:Label ID="lblDefaultCurrent" runat="server" Text="Date" CssClass="control-label" />
                        <label><asp:CheckBox ID="chkDefaultCurrent" runat="server" /> Default to today</label>
                    </div>
                    <div id="isAutoPostback" runat="server" class="checkbox">
                        <asp:Label ID="lblIsAutoPostback" runat="server" Text="Postback" CssClass="control-label" />
                        <label><asp:CheckBox ID="chkIsAutoPostback" runat="server" /> Post back on change</label>
                    </div>
                    <div id="placeholderGroup" runat="server" class="form-group">
                        <asp:Label ID="lblPlaceholder" runat="server" Text="Placeholder" CssClass="control-label" />
                        <input type="text" id="txtPlaceholder" runat="server" class="form-control" />
                    </div>
                    <div id="compositeGroup" runat="server" class="form-group">
                        <asp:Label ID="lblComposite" runat="server" Text="Composite" CssClass="control-label" />
                        <asp:DropDownList ID="ddComposite" runat="server" CssClass="form-control" />
                    </div>
                    <div id="isControlled" runat="server" class="checkbox">
                        <asp:Label ID="lblIsControlled" runat="server" Text="Counter" CssClass="control-label" />
                        <label><asp:CheckBox ID="chkIsControlled" runat="server" AutoPostBack="true" OnCheckedChanged="chkIsControlled_CheckedChanged" /> Controlled</label>
                    </div>
                    <div id="controlledValue" runat="server" class="form-group">
                        <asp:Label ID="lblControlledValue" runat="server" Text="Controlled value" CssClass="control-label" />
                        <input type="text" id="txtControlledValue" runat="server" class="form-control" />
                    </div>
                    <div id="controlText" runat="server" class="form-group">
                        <asp:Label ID="lblControlText" runat="server" Text="Control text" CssClass="control-label" />
                        <input type="text" id="txtControlText" runat="server" class="form-control" />
                    </div>
                    <div id="parentGroup" runat="server" class="form-group">
                        <asp:Label ID="lblParent" runat="server" Text="Parent" CssClass="control-label" />
                        <asp:DropDownList ID="ddParentFields" runat="server" CssClass="form-control" OnSelectedIndexChanged="ddParentFields_SelectedIndexChanged" />
                    </div>
                    <div class="form-group">
                        <asp:Label ID="lblSequence" runat="server" Text="Sequence" CssClass="control-label" />
                        <asp:DropDownList ID="ddSequence" runat="server" CssClass="form-control" />
                    </div>
                    <div id="lengthGroup" runat="server" class="form-group">
                        <asp:Label ID="lblMaxLength" runat="server" Text="Maximum length" CssClass="control-label" />
                        <input type="text" id="txtLength" runat="server" class="form-control" />
                    </div>
                    <div class="form-group">
                        <asp:Label ID="lblStatus" runat="server" Text="Status" CssClass="control-label" />
                        <asp:CheckBox ID="chkActiveField" runat="server" Text=" Active" CssClass="checkbox-inline" />
                        <asp:CheckBox ID="chkHiddenField" runat="server" Text=" Hidden" CssClass="checkbox-inline" />
                        <asp:CheckBox ID="chkHiddenWizzard" runat="server" Text=" Hidden from wizard" CssClass="checkbox-inline" />
                        <asp:CheckBox ID="chkReadOnlyField" runat="server" Text=" Read only" CssClass="checkbox-inline" />
                        <asp:CheckBox ID="chkGridActive" runat="server" Text=" In grid" CssClass="checkbox-inline" />
                        <asp:CheckBox ID="chkFilter" runat="server" Text=" Filter" CssClass="checkbox-inline" />
                        <asp:CheckBox ID="chkUnique" runat="server" Text=" Unique" CssClass="checkbox-inline" />
                    </div>
                </div>
                <div class="modal-footer">
                    <asp:Button ID="btnCloseField" runat="server" CssClass="btn btn-default" Text="Close" OnClick="btnCloseField_Click" CausesValidation="false" />
                    <asp:Button ID="btnSaveSurfaceField" runat="server" CssClass="btn btn-primary" Text="Save field" OnClick="btnSaveSurfaceField_Click" ValidationGroup="surfaceField" />
                </div>
            </ContentTemplate>
        </asp:UpdatePanel>
    </div></div>
</div>
</asp:Panel>

<%-- Grid options, picklists and picklist categories (btnGrid_Click, btnManagePicklists_Click, btnLookCat_Click). --%>
<div class="modal fade" id="modGridOptions{NAME}" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><h4 class="modal-title">Grid options</h4></div>
        <asp:UpdatePanel ID="upGridOptionsModal" runat="server"><ContentTemplate><div class="modal-body"><admin:surfaceGrids ID="surfaceGrids1" runat="server" /></div></ContentTemplate></asp:UpdatePanel>
        <div class="modal-footer"><asp:Button ID="btnCloseGridOptions" runat="server" CssClass="btn btn-default" Text="Close" OnClick="btnCloseGridOptions_Click" CausesValidation="false" /></div>
    </div></div>
</div>
<div class="modal fade" id="modLoookups{NAME}" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><h4 class="modal-title">Picklists</h4></div>
        <asp:UpdatePanel ID="upLookupsModal" runat="server"><ContentTemplate><div class="modal-body"><admin:surfaceLookups ID="surfaceLookups1" runat="server" /></div></ContentTemplate></asp:UpdatePanel>
        <div class="modal-footer"><asp:Button ID="btnClosePicklist" runat="server" CssClass="btn btn-default" Text="Close" OnClick="btnClosePicklist_Click" CausesValidation="false" /></div>
    </div></div>
</div>
<div class="modal fade" id="modLookupCategories{NAME}" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><h4 class="modal-title">Picklist categories</h4></div>
        <asp:UpdatePanel ID="upLookupCategoriesModal" runat="server"><ContentTemplate><div class="modal-body"><admin:surfaceLookupCategories ID="surfaceLookupCategories1" runat="server" /></div></ContentTemplate></asp:UpdatePanel>
        <div class="modal-footer"><asp:Button ID="btnCloseCategory" runat="server" CssClass="btn btn-default" Text="Close" OnClick="btnCloseCategory_Click" CausesValidation="false" /></div>
    </div></div>
</div>

<%-- MediSwitch (btnMediswitch_Click), the end of a self registration (btnFinish_Click), an image preview (attachment links). --%>
<div class="modal fade" id="modMediSwitchMSV{NAME}" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><button type="button" class="close" data-dismiss="modal">&times;</button><h4 class="modal-title">MediSwitch</h4></div>
        <div class="modal-body"></div>
    </div></div>
</div>
<div class="modal fade" id="modCompleteReg" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><h4 class="modal-title">Registration complete</h4></div>
        <div class="modal-body"><p>Thank you, your registration is complete.</p></div>
        <div class="modal-footer"><a class="btn btn-primary" href="/home">Close</a></div>
    </div></div>
</div>
<div class="modal fade" id="image-preview" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><button type="button" class="close" data-dismiss="modal">&times;</button><h4 class="modal-title"></h4></div>
        <div class="modal-body"><img class="img-responsive" src="" alt="" /><p class="caption"></p></div>
    </div></div>
</div>
