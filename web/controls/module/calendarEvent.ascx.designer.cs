public partial class controls_module_calendarEvent
{
    protected global::System.Web.UI.WebControls.HiddenField hfcalendarId;

    protected global::System.Web.UI.WebControls.Label lblEventResult;

    protected global::System.Web.UI.WebControls.TextBox txtSubject;

    protected global::System.Web.UI.HtmlControls.HtmlInputText txtStartDate;

    protected global::System.Web.UI.WebControls.TextBox txtStartTime;

    protected global::System.Web.UI.HtmlControls.HtmlInputText txtEndDate;

    protected global::System.Web.UI.WebControls.TextBox txtEndTime;

    protected global::System.Web.UI.WebControls.CheckBox chkAllDay;

    protected global::System.Web.UI.WebControls.DropDownList ddEventType;

    protected global::System.Web.UI.WebControls.DropDownList ddStatuses;

    protected global::System.Web.UI.WebControls.DropDownList ddRoom;

    protected global::System.Web.UI.WebControls.TextBox txtRoomOther;

    protected global::System.Web.UI.WebControls.Panel pnlRoomOther;

    protected global::Telerik.Web.UI.RadSchedulerRecurrenceEditor eventRecurrence;

    protected global::System.Web.UI.WebControls.Repeater rptEventUsers;

    protected global::System.Web.UI.WebControls.HiddenField hfcalauto;

    protected global::System.Web.UI.WebControls.Button btnAddPatient;

    protected global::System.Web.UI.WebControls.DropDownList ddEmailReminder;

    protected global::System.Web.UI.WebControls.Panel pnlReminder;

    protected global::System.Web.UI.WebControls.Button btnSaveInsert;

    protected global::System.Web.UI.WebControls.Button btnSaveUpdate;

    protected global::System.Web.UI.WebControls.Button btnClose;

    protected global::System.Web.UI.WebControls.Button btnfAddFile;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divfTaskAttachments;

    protected global::System.Web.UI.WebControls.Button btnfAddNotes;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divfTaskNotes;

    protected global::controls_module_calendarEventType ucEventType;

    protected global::System.Web.UI.WebControls.Button btnCloseEventType;

    protected global::controls_module_calendarEventStatus ucEventStatus;

    protected global::System.Web.UI.WebControls.Button btnCloseStatus;

    protected global::controls_module_calendarRoom ucRoom;

    protected global::System.Web.UI.WebControls.Button btnCloseRoom;

    protected global::Telerik.Web.UI.RadAsyncUpload radUpload;

    protected global::System.Web.UI.WebControls.Button btnCloseFileModal;

    protected global::System.Web.UI.WebControls.Label lblNoteTypeCustom;

    protected global::System.Web.UI.WebControls.DropDownList ddNoteCustom;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNoteCustom;

    protected global::Telerik.Web.UI.RadEditor radNewNote;

    protected global::System.Web.UI.UpdatePanel upNotesAdd;

    protected global::Telerik.Web.UI.RadAsyncUpload radUploadNotes;

    protected global::System.Web.UI.WebControls.Button btnCancelNote;

    protected global::System.Web.UI.WebControls.Button btnSaveNote;
}
