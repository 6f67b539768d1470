/*
 * Plain data holders for the surface framework: surface definitions and their fields, the items
 * entered on them with one row per field value, and site, note, calendar and medical records, plus
 * two value carriers that map to no table. surfaceHandler's builder queries oSurface,
 * oSurfaceField, oModule, oSurfaceLookup, oSurfaceAction, oContent and oSurfaceGridOptions by
 * column name through xData.GetTypedByCriteriaSpecific, and ISurfaceBase keeps oSurface and
 * oSurfaceItem in ViewState. The classes carry no behaviour beyond property defaults. The table
 * classes point at each other only through integer ids or text lists, never through object
 * members.
 */
using System;

// The entity classes o*: one per pal_ table (table = "pal_" + class name without its leading "o",
// one column per property, named exactly as the property; recId is the identity key). They live in
// the global namespace because three first-commit files use them without any using directive.
// Each holds only the members the first commit's code uses (in C#, in criteria, order columns or
// data binding). Strings default to "" and dates to DateTime.MinValue (stored as NULL).
// [Serializable]: ViewState and Session hold them.

namespace framework_business
{
    /// <summary>Marker of the classes that map to a table (named in the data layer's comments).</summary>
    public interface oBase { }
}

#region Surface

/// <summary>
/// A surface definition: the root of the control the builder generates, and what ISurfaceBase holds
/// as SurfaceApp.
/// </summary>
[Serializable]
public class oSurface : framework_business.oBase
{
    public int recId { get; set; }
    /// <summary>
    /// The generated file is outputFolder + name + ".ascx". This value also fills {NAME} and forms
    /// part of every tab anchor id. A Children field finds its child surface by matching
    /// relationalSurface against this name, and the first row returned wins.
    /// </summary>
    public string name { get; set; } = "";
    /// <summary>
    /// The display title, attribute-encoded into {TITLE}.
    /// </summary>
    public string surface { get; set; } = "";
    public bool isActive { get; set; }
    /// <summary>
    /// The number of compare columns; each column gets width 12 / columnCount, floored at 1. For
    /// example, 3 gives col-md-4 and 13 or more gives col-md-1. A value of 0 or less writes no
    /// compare view at all.
    /// </summary>
    public int columnCount { get; set; }
    public bool isWizzard { get; set; }
    /// <summary>
    /// When true, {MODAL}, {MODAL-DIALOG} and {MODAL-CONTENT} get the modal CSS classes; when false
    /// they are replaced with "".
    /// </summary>
    public bool isModal { get; set; }
    public bool linkUser { get; set; }
    public bool isDefaultToForm { get; set; }
    public bool isComparable { get; set; }
    public int surfaceActionId { get; set; }
}

/// <summary>
/// One field of a surface, and a node of a tree through parentId, where 0 means top level. The cast
/// of surfaceFieldTypeId to pNums.FieldType picks its markup. surfaceFieldName becomes the control
/// ID and the root of the derived IDs (lbl, lblv, lblC_ …), so two fields with the same name
/// produce duplicate IDs in one control.
/// </summary>
[Serializable]
public class oSurfaceField : framework_business.oBase
{
    public int recId { get; set; }
    public int surfaceId { get; set; }
    public int parentId { get; set; }
    /// <summary>
    /// The builder requests fields in this order. Tabs, Children and Inputs filter with
    /// List.FindAll, which keeps it, so this value sets the order of tabs, form fields and grid
    /// columns.
    /// </summary>
    public int sequence { get; set; }
    public int surfaceFieldTypeId { get; set; }
    public string surfaceFieldName { get; set; } = "";
    public string surfaceFieldDisplay { get; set; } = "";
    /// <summary>
    /// "" leaves the box without a placeholder, except Date fields, which then get "dd/mm/yyyy".
    /// </summary>
    public string placeholder { get; set; } = "";
    /// <summary>
    /// Above 0, this becomes the TextBox MaxLength; 0 or less sets no limit.
    /// </summary>
    public int length { get; set; }
    public bool isActive { get; set; }
    /// <summary>
    /// Marks a field as a grid column. A field without it still gets its row input in the row's
    /// hidden cell when HasRowInput accepts its role, so row and grid edit find it there.
    /// </summary>
    public bool isGrid { get; set; }
    public bool isFilter { get; set; }
    public bool required { get; set; }
    public bool isAutoPostback { get; set; }
    /// <summary>
    /// Either this or isHiddenFromForm hides the form wrapper with display:none; the input itself
    /// is still written and still posts.
    /// </summary>
    public bool isHidden { get; set; }
    public bool isHiddenFromWizzard { get; set; }
    public bool isHiddenFromForm { get; set; }
    /// <summary>
    /// Drops the field from the view, the single-child view and every compare column.
    /// </summary>
    public bool isHiddenFromView { get; set; }
    public bool isReadOnly { get; set; }
    public bool isUnique { get; set; }
    /// <summary>
    /// A group with this set starts collapsed (no "in" class on its panel).
    /// </summary>
    public bool isControlled { get; set; }
    /// <summary>
    /// For ControlledLink, the pal_Module recId as text; it goes unchanged as the criteria value of
    /// the module query.
    /// </summary>
    public string controlledValue { get; set; } = "";
    public string controlText { get; set; } = "";
    public bool isComparable { get; set; }
    /// <summary>
    /// On a CheckBoxList field, true writes one asp:CheckBoxList. False writes one wrapped CheckBox
    /// per lookup, plus a reason box where the lookup wants one.
    /// </summary>
    public bool alternateView { get; set; }
    public bool defaultToCurrent { get; set; }
    /// <summary>
    /// A value of 0 or less means no picklist: Lookups returns an empty list, and the list gets no
    /// items beyond "Select".
    /// </summary>
    public int lookupCategory { get; set; }
    /// <summary>
    /// Any value other than "" or "0" marks a list filled by the code at run time. The builder then
    /// writes no ListItems and no SelectedValue binding for it.
    /// </summary>
    public string relationalObject { get; set; } = "";
    public string relationalSurface { get; set; } = "";
    public string relationalFields { get; set; } = "";
    /// <summary>
    /// For a Children field, "1" adds the single-child labels to the child's form panel.
    /// </summary>
    public string relationalValues { get; set; } = "";
    public int contentId { get; set; }
    public int accessLevel { get; set; }
    /// <summary>
    /// Equal to ActionType.ToggleViewing, the form wraps the field in an extra server div,
    /// divToggleView + name.
    /// </summary>
    public int actionType { get; set; }
    /// <summary>
    /// The recId of an oSurfaceAction, looked up by name. An action named "Copy" adds a Copy button
    /// after text, number, date, note and parts inputs.
    /// </summary>
    public int action { get; set; }
    /// <summary>
    /// The recId of the field an action reads. Any field named here by another field gets
    /// AutoPostBack, unless that other field's action is Copy. For example, field 12 with
    /// actionSource 5 and a VAT action makes field 5 post back on change.
    /// </summary>
    public int actionSource { get; set; }
    public string actionValue { get; set; } = "";
    public int surfaceDateTypeId { get; set; }
}

/// <summary>
/// One entered record of a surface; its values live in oSurfaceFieldData rows that point back to it
/// by surfaceItemId.
/// </summary>
[Serializable]
public class oSurfaceItem : framework_business.oBase
{
    public int recId { get; set; }
    public int surfaceId { get; set; }
    public int createdBy { get; set; }
    public DateTime dateCreated { get; set; } = DateTime.MinValue;
    public int updatedBy { get; set; }
    public DateTime dateUpdated { get; set; } = DateTime.MinValue;
    /// <summary>false = draft.</summary>
    public bool isActive { get; set; }
    public bool isDeleted { get; set; }
    public bool isWizardCompleted { get; set; }
    /// <summary>recId of the last tab field completed.</summary>
    public int lastTabCompleted { get; set; }
    /// <summary>recId of the linked oUser (0 = none).</summary>
    public int userLink { get; set; }
}

/// <summary>
/// One value of one field on one item. Only the column that matches the field's role (see
/// pNums.FieldType) carries the value; the others keep their defaults.
/// </summary>
[Serializable]
public class oSurfaceFieldData : framework_business.oBase
{
    public int recId { get; set; }
    public int surfaceId { get; set; }
    public int surfaceItemId { get; set; }
    public int surfaceFieldID { get; set; }
    /// <summary>
    /// Beyond plain text, this holds the MultiSelect, txtMultiple and CheckBoxList encodings and a
    /// lookup's reason text, so a reader may need to parse it by the field's role.
    /// </summary>
    public string surfaceFieldValueChar { get; set; } = "";
    public int surfaceFieldValueNum { get; set; }
    public decimal surfaceFieldValueDecimal { get; set; }
    public DateTime surfaceFieldValueDate { get; set; } = DateTime.MinValue;
    public bool surfaceFieldValueBool { get; set; }
    public int surfaceFieldLookupID { get; set; }
    /// <summary>No save path sets it, and the body map reads only active values: true by default.</summary>
    public bool isActive { get; set; } = true;
}

[Serializable]
public class oSurfaceFieldType : framework_business.oBase
{
    /// <summary>= a pNums.FieldType value.</summary>
    public int recId { get; set; }
    public string surfaceFieldType { get; set; } = "";
    public bool isActive { get; set; }
}

/// <summary>
/// The builder uses only the first row returned for a surface. With isTabbed, the grid becomes one
/// tab and repeater per surface tab, each listing the grid fields found under that tab through
/// nested groups.
/// </summary>
[Serializable]
public class oSurfaceGridOptions : framework_business.oBase
{
    public int recId { get; set; }
    public int surfaceId { get; set; }
    public int pagingCount { get; set; }
    /// <summary>= a pNums.SurfaceGridEditType value.</summary>
    public int surfaceGridEditTypeId { get; set; }
    public bool isTabbed { get; set; }
}

[Serializable]
public class oSurfaceLookupCategory : framework_business.oBase
{
    public int recId { get; set; }
    public string lookupCategory { get; set; } = "";
    public bool isActive { get; set; }
}

/// <summary>
/// One picklist entry. categoryId matches oSurfaceField.lookupCategory, and recId becomes the
/// ListItem value, beside the "Select" item of value 0. Any entry with wantsReason gives its
/// drop-down or radio list a postback.
/// </summary>
[Serializable]
public class oSurfaceLookup : framework_business.oBase
{
    public int recId { get; set; }
    public int categoryId { get; set; }
    /// <summary>
    /// The grid maps this text back to a recId. For example, lookups 4 "Yes" and 9 "No" produce
    /// value == "Yes" ? "4" : value == "No" ? "9" : "0". Two entries with equal text therefore
    /// resolve to the first one listed.
    /// </summary>
    public string display { get; set; } = "";
    public string customCode { get; set; } = "";
    public bool wantsReason { get; set; }
}

[Serializable]
public class oSurfaceActionType : framework_business.oBase
{
    /// <summary>= a pNums.ActionType value.</summary>
    public int recId { get; set; }
    public string actionType { get; set; } = "";
    public bool isActive { get; set; }
}

[Serializable]
public class oSurfaceAction : framework_business.oBase
{
    public int recId { get; set; }
    /// <summary>recId of its oSurfaceActionType.</summary>
    public int actionType { get; set; }
    /// <summary>The action's name: Visible, VAT, Age, Gender, Copy, Surface Save.</summary>
    public string action { get; set; } = "";
    public bool isActive { get; set; }
}

#endregion

#region Site

[Serializable]
public class oModule : framework_business.oBase
{
    /// <summary>= a pNums.Module value where the code names one.</summary>
    public int recId { get; set; }
    public string module { get; set; } = "";
    /// <summary>Path of the control under ~/controls/.</summary>
    public string control { get; set; } = "";
    /// <summary>
    /// The tag name and ID prefix of the module control (ID = objectName + field name, plus "View"
    /// in the view). One Register directive is written per objectName. When objectName or control
    /// is empty, or module is "BodyMap", the field gets the plain bodyMap div instead.
    /// </summary>
    public string objectName { get; set; } = "";
    public string valueField { get; set; } = "";
    public string displayField { get; set; } = "";
    public bool isActive { get; set; }
    public bool isPicklist { get; set; }
}

[Serializable]
public class oContent : framework_business.oBase
{
    public int recId { get; set; }
    public string title { get; set; } = "";
    /// <summary>
    /// Inserted into the generated markup as it stands, with only "&lt;%" turned into "&amp;lt;%"
    /// so that no server block runs.
    /// </summary>
    public string contentHTML { get; set; } = "";
    public bool isActive { get; set; }
}

[Serializable]
public class oComposite : framework_business.oBase
{
    public int recId { get; set; }
    public string composite { get; set; } = "";
    public int canvasId { get; set; }
}

[Serializable]
public class oCanvas : framework_business.oBase
{
    public int recId { get; set; }
    public string name { get; set; } = "";
}

[Serializable]
public class oUser : framework_business.oBase
{
    public int recId { get; set; }
    public string name { get; set; } = "";
    public string userDisplay { get; set; } = "";
    public string email { get; set; } = "";
    /// <summary>= a pNums.UserType value.</summary>
    public int userType { get; set; }
    /// <summary>= oSetup.code of the practice the user belongs to.</summary>
    public string customerCode { get; set; } = "";
    public bool isActive { get; set; }
}

/// <summary>
/// handler.ReturnSetup returns the row with the lowest recId, or a new instance when there is none;
/// callers can then see code "" and vatRate 0.
/// </summary>
[Serializable]
public class oSetup : framework_business.oBase
{
    public int recId { get; set; }
    public string code { get; set; } = "";
    public bool vatRegistered { get; set; }
    public decimal vatRate { get; set; }
}

[Serializable]
public class oTemplate : framework_business.oBase
{
    public int recId { get; set; }
    /// <summary>= a pNums.TemplateType value.</summary>
    public int templateTypeId { get; set; }
    public string templateName { get; set; } = "";
    public string templateContent { get; set; } = "";
}

[Serializable]
public class oMedia : framework_business.oBase
{
    public int recId { get; set; }
    public bool isActive { get; set; }
    public bool isFeatured { get; set; }
    public DateTime dateAdded { get; set; } = DateTime.MinValue;
    /// <summary>Shown in mediaFeatured's list.</summary>
    public string title { get; set; } = "";
}

#endregion

#region Notes and attachments

[Serializable]
public class oNote : framework_business.oBase
{
    public int recId { get; set; }
    /// <summary>= a pNums.Module value (10 surface item, 17 note, 22 calendar event).</summary>
    public int moduleId { get; set; }
    public int entityId { get; set; }
    /// <summary>= a pNums.NoteType value (recId of its oNoteType).</summary>
    public int typeId { get; set; }
    public string title { get; set; } = "";
    public string caption { get; set; } = "";
    public string customValue { get; set; } = "";
    public string fieldName { get; set; } = "";
    public bool isActive { get; set; }
    public DateTime dateSaved { get; set; } = DateTime.MinValue;
    public int userIdSaved { get; set; }
}

[Serializable]
public class oNoteType : framework_business.oBase
{
    public int recId { get; set; }
    public string customItem { get; set; } = "";
}

[Serializable]
public class oAttachment : framework_business.oBase
{
    public int recId { get; set; }
    public int moduleId { get; set; }
    public int entityId { get; set; }
    public string fieldName { get; set; } = "";
    /// <summary>= a pNums.AttachmentType value (1 image, 2 file).</summary>
    public int typeId { get; set; }
    public string folderName { get; set; } = "";
    public string fileName { get; set; } = "";
    public string display { get; set; } = "";
    public string sourcePath { get; set; } = "";
    public bool isActive { get; set; }
    public DateTime dateSaved { get; set; } = DateTime.MinValue;
    public int userIdSaved { get; set; }
    public DateTime dateUpdated { get; set; } = DateTime.MinValue;
    public int userIdUpdated { get; set; }
}

[Serializable]
public class oImageMap : framework_business.oBase
{
    public int recId { get; set; }
    public int surfaceItemId { get; set; }
    public bool isActive { get; set; }
}

#endregion

#region Calendar

[Serializable]
public class oCalendarEvent : framework_business.oBase
{
    public int recId { get; set; }
    public int calendarId { get; set; }
    /// <summary>= oSetup.recId.</summary>
    public int customerId { get; set; }
    public int calendarEventTypeId { get; set; }
    public int calendarRoomId { get; set; }
    public string calendarRoomOther { get; set; } = "";
    public int statusId { get; set; }
    public string subject { get; set; } = "";
    public DateTime start { get; set; } = DateTime.MinValue;
    public DateTime end { get; set; } = DateTime.MinValue;
    /// <summary>Recurrence rule text, "" = none.</summary>
    public string recurrenceRule { get; set; } = "";
    public int recurrenceParentId { get; set; }
    /// <summary>Comma list of oUser recIds.</summary>
    public string users { get; set; } = "";
    public bool isEmailReminder { get; set; }
    public int emailReminderMin { get; set; }
    public DateTime dateSaved { get; set; } = DateTime.MinValue;
    public int userIdSaved { get; set; }
    public DateTime dateUpdated { get; set; } = DateTime.MinValue;
    public int userIdUpdated { get; set; }
}

[Serializable]
public class oCalendarEventType : framework_business.oBase
{
    public int recId { get; set; }
    public string name { get; set; } = "";
    public bool isActive { get; set; }
    /// <summary>Minutes.</summary>
    public int interval { get; set; }
}

[Serializable]
public class oCalendarStatus : framework_business.oBase
{
    public int recId { get; set; }
    public string status { get; set; } = "";
    public bool isActive { get; set; }
}

[Serializable]
public class oCalendarRoom : framework_business.oBase
{
    public int recId { get; set; }
    public string name { get; set; } = "";
    public bool isActive { get; set; }
    /// <summary>Comma list of oCalendarEventType recIds, "" = all.</summary>
    public string calendarEventTypes { get; set; } = "";
}

#endregion

#region Medical

[Serializable]
public class oMedicalPatientComplaints : framework_business.oBase
{
    public int recId { get; set; }
    /// <summary>The patient's surface item.</summary>
    public int surfaceItemId { get; set; }
    public string visitReason { get; set; } = "";
    public string complaint { get; set; } = "";
    public string complaintAge { get; set; } = "";
    public string worstTime { get; set; } = "";
    public int painLevel { get; set; }
    public string discomfortTypes { get; set; } = "";
    public string discomfortFrequency { get; set; } = "";
    public string discomfortIncrease { get; set; } = "";
    public string discomfortDecrease { get; set; } = "";
    public bool isInjuryRelated { get; set; }
    public string injuryDetails { get; set; } = "";
    public bool isAccidentRelated { get; set; }
    public string spinalInjuryDetails { get; set; } = "";
    public bool otherDrVisited { get; set; }
    public string otherDrDetails { get; set; } = "";
    public bool isPastProblem { get; set; }
    public string pastProblemDetails { get; set; } = "";
    public bool pastProblemTreated { get; set; }
    public string pastProblemTreatment { get; set; } = "";
    public string pastProblemTreatmentAge { get; set; } = "";
    public string pastProblemTreatmentProvider { get; set; } = "";
    public string pastProblemTreatmentResults { get; set; } = "";
    public string complaintNotes { get; set; } = "";
    public string bodyMap { get; set; } = "";
    /// <summary>The new-complaint save never sets it, and the sign-in lists read only active ones: true by default.</summary>
    public bool isActive { get; set; } = true;
    public DateTime dateCreated { get; set; } = DateTime.MinValue;
    public int createdBy { get; set; }
    public DateTime dateUpdated { get; set; } = DateTime.MinValue;
    public int updatedBy { get; set; }
}

[Serializable]
public class oMedicalPatientOverview : framework_business.oBase
{
    public int recId { get; set; }
    public int surfaceItemId { get; set; }
    public string limitation { get; set; } = "";
}

[Serializable]
public class oMedicalPatientVisitLog : framework_business.oBase
{
    public int recId { get; set; }
    public int surfaceItemId { get; set; }
    public DateTime signInDate { get; set; } = DateTime.MinValue;
    public DateTime signOutDate { get; set; } = DateTime.MinValue;
    public string note { get; set; } = "";
}

[Serializable]
public class oMedicalPatientSubjectivesLog : framework_business.oBase
{
    public int recId { get; set; }
    public int visitLogId { get; set; }
    public int complaintId { get; set; }
    public int score { get; set; }
}

[Serializable]
public class oMedicalPatientProcedureBooking : framework_business.oBase
{
    public int recId { get; set; }
    /// <summary>0 = not yet linked to a patient item.</summary>
    public int surfaceItemId { get; set; }
    public int procedureId { get; set; }
    public int procedureQty { get; set; }
    public DateTime dateSaved { get; set; } = DateTime.MinValue;
    public int userIdSaved { get; set; }
}

[Serializable]
public class oMedicalPatientDiagnosis : framework_business.oBase
{
    public int recId { get; set; }
    public int surfaceItemId { get; set; }
}

[Serializable]
public class oMedicalProcedure : framework_business.oBase
{
    public int recId { get; set; }
    public string code { get; set; } = "";
    public string description { get; set; } = "";
    public string procedureAbbreviation { get; set; } = "";
    /// <summary>3 = macro (a set of procedures).</summary>
    public int codeType { get; set; }
    /// <summary>"procId|qty,procId|qty".</summary>
    public string macroProcedures { get; set; } = "";
    public bool nonSurgical { get; set; }
}

#endregion

#region Values (no table)

/// <summary>One stored-procedure parameter: its name (with or without '@') and value.</summary>
[Serializable]
public class oDynamicParam
{
    public string paramDisplayName { get; set; } = "";
    /// <summary>
    /// Has no initializer, unlike the string members, so it stays null until set.
    /// </summary>
    public object paramObject { get; set; }
}

/// <summary>A message for communication.SendAnEmail.</summary>
[Serializable]
public class oEmail
{
    public string fromAddress { get; set; } = "";
    /// <summary>
    /// Passed whole to MailMessage.To.Add, which accepts several addresses separated by commas. An
    /// empty or malformed value throws there, and SendAnEmail logs the error and returns false.
    /// </summary>
    public string toAddress { get; set; } = "";
    public string bccAddress { get; set; } = "";
    public string Body { get; set; } = "";
}

#endregion
