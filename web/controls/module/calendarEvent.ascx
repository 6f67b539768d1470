<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_module_calendarEvent" %>
<%@ Register Src="~/controls/module/calendarEventType.ascx" TagPrefix="uc" TagName="calendarEventType" %>
<%@ Register Src="~/controls/module/calendarEventStatus.ascx" TagPrefix="uc" TagName="calendarEventStatus" %>
<%@ Register Src="~/controls/module/calendarRoom.ascx" TagPrefix="uc" TagName="calendarRoom" %>
<div class="calendar-event">
    <asp:HiddenField ID="hfcalendarId" runat="server" />
    <asp:Label ID="lblEventResult" runat="server" CssClass="alert alert-danger center-block" Visible="false" />
    <div class="form-group">
        <label>Subject</label>
        <asp:TextBox ID="txtSubject" runat="server" CssClass="form-control" />
    </div>
    <div class="row">
        <div class="form-group col-sm-6">
            <label>Start</label>
            <input type="text" id="txtStartDate" runat="server" class="form-control" placeholder="dd/mm/yyyy" />
            <asp:TextBox ID="txtStartTime" runat="server" CssClass="form-control" placeholder="HH:mm" pattern="([01][0-9]|2[0-3]):[0-5][0-9]" title="HH:mm, e.g. 09:00" />
        </div>
        <div class="form-group col-sm-6">
            <label>End</label>
            <input type="text" id="txtEndDate" runat="server" class="form-control" placeholder="dd/mm/yyyy" />
            <asp:TextBox ID="txtEndTime" runat="server" CssClass="form-control" placeholder="HH:mm" pattern="([01][0-9]|2[0-3]):[0-5][0-9]" title="HH:mm, e.g. 09:00" />
        </div>
    </div>
    <div class="checkbox">
        <label><asp:CheckBox ID="chkAllDay" runat="server" AutoPostBack="true" OnCheckedChanged="chkAllDay_CheckedChanged" /> All day</label>
    </div>
    <div class="row">
        <div class="form-group col-sm-4">
            <label>Event type</label>
            <asp:DropDownList ID="ddEventType" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddEventType_SelectedIndexChanged" />
        </div>
        <div class="form-group col-sm-4">
            <label>Status</label>
            <asp:DropDownList ID="ddStatuses" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddStatuses_SelectedIndexChanged" />
        </div>
        <div class="form-group col-sm-4">
            <label>Location</label>
            <asp:DropDownList ID="ddRoom" runat="server" CssClass="form-control" AutoPostBack="true" OnSelectedIndexChanged="ddRoom_SelectedIndexChanged" />
            <asp:Panel ID="pnlRoomOther" runat="server" Visible="false">
                <asp:TextBox ID="txtRoomOther" runat="server" CssClass="form-control" placeholder="Other location" />
            </asp:Panel>
        </div>
    </div>
    <div class="form-group">
        <label>Recurrence</label>
        <telerik:RadSchedulerRecurrenceEditor ID="eventRecurrence" runat="server" />
    </div>
    <div class="form-group">
        <label>Attendees</label>
        <ul class="list-unstyled">
            <asp:Repeater ID="rptEventUsers" runat="server">
                <ItemTemplate>
                    <li><%# HttpUtility.HtmlEncode(Eval("name")) %>
                        <asp:LinkButton ID="lnkRemoveEventUser" runat="server" Text="Remove" CausesValidation="false"
                            CommandArgument='<%# Eval("recId") %>' OnClick="lnkRemoveEventUser_Click" /></li>
                </ItemTemplate>
            </asp:Repeater>
        </ul>
        <div class="form-inline">
            <asp:HiddenField ID="hfcalauto" runat="server" />
            <input type="number" class="form-control" placeholder="User id"
                oninput="$(this).siblings('input[type=hidden]').val(this.value);" />
            <asp:Button ID="btnAddPatient" runat="server" Text="Add attendee" CssClass="btn btn-default" CausesValidation="false" OnClick="btnAddPatient_Click" />
        </div>
    </div>
    <asp:Panel ID="pnlReminder" runat="server" CssClass="form-group" Visible="false">
        <label>E-mail reminder</label>
        <asp:DropDownList ID="ddEmailReminder" runat="server" CssClass="form-control">
            <asp:ListItem Value="None">None</asp:ListItem>
            <asp:ListItem Value="15">15 minutes before</asp:ListItem>
            <asp:ListItem Value="30">30 minutes before</asp:ListItem>
            <asp:ListItem Value="60">1 hour before</asp:ListItem>
            <asp:ListItem Value="1440">1 day before</asp:ListItem>
        </asp:DropDownList>
    </asp:Panel>
    <div class="form-group">
        <asp:Button ID="btnSaveInsert" runat="server" Text="Save" CssClass="btn btn-primary" OnClick="btnSave_Click" />
        <asp:Button ID="btnSaveUpdate" runat="server" Text="Save" CssClass="btn btn-primary" Visible="false" OnClick="btnSave_Click" />
        <asp:Button ID="btnClose" runat="server" Text="Close" CssClass="btn btn-default" CausesValidation="false" OnClick="btnClose_Click" />
    </div>
    <div class="row">
        <div class="col-sm-6">
            <h4>Attachments <asp:Button ID="btnfAddFile" runat="server" Text="Add file" CssClass="btn btn-default btn-xs" CausesValidation="false" OnClick="btnfAddFile_Click" /></h4>
            <div id="divfTaskAttachments" runat="server"></div>
        </div>
        <div class="col-sm-6">
            <h4>Notes <asp:Button ID="btnfAddNotes" runat="server" Text="Add note" CssClass="btn btn-default btn-xs" CausesValidation="false" OnClick="btnfAddNotes_Click" /></h4>
            <div id="divfTaskNotes" runat="server"></div>
        </div>
    </div>
</div>

<div class="modal fade" id="modCalendarEventType" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><h4 class="modal-title">Event types</h4></div>
        <div class="modal-body"><uc:calendarEventType ID="ucEventType" runat="server" /></div>
        <div class="modal-footer"><asp:Button ID="btnCloseEventType" runat="server" Text="Close" CssClass="btn btn-default" CausesValidation="false" OnClick="btnCloseEventType_Click" /></div>
    </div></div>
</div>
<div class="modal fade" id="modCalendarEventStatuses" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><h4 class="modal-title">Statuses</h4></div>
        <div class="modal-body"><uc:calendarEventStatus ID="ucEventStatus" runat="server" /></div>
        <div class="modal-footer"><asp:Button ID="btnCloseStatus" runat="server" Text="Close" CssClass="btn btn-default" CausesValidation="false" OnClick="btnCloseStatus_Click" /></div>
    </div></div>
</div>
<div class="modal fade" id="modCalendarRoom" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><h4 class="modal-title">Locations</h4></div>
        <div class="modal-body"><uc:calendarRoom ID="ucRoom" runat="server" /></div>
        <div class="modal-footer"><asp:Button ID="btnCloseRoom" runat="server" Text="Close" CssClass="btn btn-default" CausesValidation="false" OnClick="btnCloseRoom_Click" /></div>
    </div></div>
</div>
<div class="modal fade" id="modAddFile" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><h4 class="modal-title">Add a file</h4></div>
        <div class="modal-body"><telerik:RadAsyncUpload ID="radUpload" runat="server" OnFileUploaded="radUpload_FileUploaded" /></div>
        <div class="modal-footer"><asp:Button ID="btnCloseFileModal" runat="server" Text="Upload" CssClass="btn btn-primary" CausesValidation="false" OnClick="btnCloseFileModal_Click" /></div>
    </div></div>
</div>
<div class="modal fade" id="modAddNote" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><h4 class="modal-title">Add a note</h4></div>
        <div class="modal-body">
            <asp:UpdatePanel ID="upNotesAdd" runat="server" UpdateMode="Conditional">
                <ContentTemplate>
                    <div id="divNoteCustom" runat="server" class="form-group" visible="false">
                        <asp:Label ID="lblNoteTypeCustom" runat="server" />
                        <asp:DropDownList ID="ddNoteCustom" runat="server" CssClass="form-control" />
                    </div>
                    <telerik:RadEditor ID="radNewNote" runat="server" CssClass="form-control" Rows="5" />
                </ContentTemplate>
            </asp:UpdatePanel>
            <telerik:RadAsyncUpload ID="radUploadNotes" runat="server" OnFileUploaded="radUploadNotes_FileUploaded" />
        </div>
        <div class="modal-footer">
            <asp:Button ID="btnCancelNote" runat="server" Text="Cancel" CssClass="btn btn-default" CausesValidation="false" OnClick="btnCancelNote_Click" />
            <asp:Button ID="btnSaveNote" runat="server" Text="Save note" CssClass="btn btn-primary" CausesValidation="false" OnClick="btnSaveNote_Click" />
        </div>
    </div></div>
</div>
<div class="modal fade" id="image-preview" tabindex="-1" role="dialog">
    <div class="modal-dialog" role="document"><div class="modal-content">
        <div class="modal-header"><button type="button" class="close" data-dismiss="modal">&times;</button><h4 class="modal-title"></h4></div>
        <div class="modal-body"><img class="img-responsive" src="" alt="" /><p class="caption"></p></div>
    </div></div>
</div>
