/*
 * Loads, edits, clones and saves items of a configurable form, whose fields are controls built at
 * run time inside pnlSurfaceForm and named after each field definition. EditSurface and
 * CloneSurface fetch one item and either fill the form panel or switch a repeater row or grid into
 * edit mode, depending on SurfaceAppGridEditTypeId. SaveSurfaceForm walks the surface's field
 * definitions in sequence order, reads each matching control and appends one value record per
 * field to a list the caller owns. Saving can also bump a stored counter, create a hidden parent
 * item, write resized images to disk, note pending images in Session and send a registration
 * email. State is shared with the rest of the partial class through properties such as
 * SurfaceAppItem, IsClone, ParentSurfaceItemId and mailSent, and every method that catches an
 * error logs it and redirects to /error.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Reflection;
using Telerik.Web.UI;

using framework_business;
using framework_library;

public partial class controls_surface_surface : ISurfaceBase
{
    #region METHODS

    /// <summary>
    /// Fills ddUserLink with the users that SaveSurfaceForm can link an item to.
    /// </summary>
    private void BindUsersToLink()
    {
        try
        {
            // Criteria and values are parallel comma lists: active users whose type is the
            // regular-user enum value and whose customer code matches the current setup, ordered
            // by name.
            DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oUser), "isActive,userType,customerCode", "1," + pNums.UserType.regUser.GetHashCode() + "," + handler.ReturnSetup().code, "name", "pal_", true);

            ddUserLink.DataSource = dt;
            ddUserLink.DataTextField = "email";
            ddUserLink.DataValueField = "recId";
            ddUserLink.DataBind();

            // The "0" entry must stay first, because SaveSurfaceForm reads a selected value of "0"
            // as no link and leaves userLink unchanged.
            ddUserLink.Items.Insert(0, new ListItem("none", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            // Passing false does not end the response, so the rest of the page lifecycle still
            // runs after the redirect is set.
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Opens one item for editing in the mode set by SurfaceAppGridEditTypeId. rptItem is only used
    /// by the Row and Grid modes, and those modes do nothing when it is null.
    /// </summary>
    private void EditSurface(int itemId, RepeaterItem rptItem)
    {
        try
        {
            // Looks the item up by recId. If nothing is found, the loop body never runs and
            // nothing changes on the page.
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                SurfaceAppItem = item;
                SurfaceAppItemId = item.recId;
                // Marks the form as a normal edit, so a save after an earlier clone is no longer
                // treated as a copy.
                IsClone = false;

                ActiveTabPanel = string.Empty;

                switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId))
                {
                    case pNums.SurfaceGridEditType.Form:
                        // Only Form mode keeps the item in Session, so its data outlives this
                        // request; the default branch fills the same panel without it.
                        Session["surfaceAppItem"] = SurfaceAppItem;  

                        // Filling the form first is required, because SetPatientType and
                        // CalculateAge work on the values it has just placed in the controls.
                        PopulateSurfaceForm(item, false );

                        SetPatientType("PatientType_PatientType_PatientType");
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth",
                            "PatientInformation_PatientDetails_Age");

                        TogglePanels("pnlSurfaceForm");

                        // For a modal surface, a startup script opens the client-side modal whose
                        // element id is "modSurfaceForm" followed by the surface name.
                        if (SurfaceApp.isModal)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name +"').modal();", true);

                        break;
                    case pNums.SurfaceGridEditType.Row:
                         
                        if (rptItem != null)
                        {
                            // Switches only the clicked row into edit mode. When the row sits
                            // directly in a Repeater, the selected grid tab is kept open across
                            // the postback.
                            ToggleRowEdit(itemId, item, true, rptItem);

                            if (rptItem.Parent.GetType() == typeof(Repeater))
                                KeepSelectedGridTab((Repeater)rptItem.Parent);
                        }
                        break;
                    case pNums.SurfaceGridEditType.Grid:
                        if (rptItem != null)
                            ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, item.surfaceId);

                        break;
                    default:

                        PopulateSurfaceForm(item, false);

                        CalculateAge("PatientInformation_PatientDetails_DateofBirth",
                            "PatientInformation_PatientDetails_Age");
                        SetPatientType("PatientType_PatientType_PatientType");
                        TogglePanels("pnlSurfaceForm");

                        if (SurfaceApp.isModal)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name +"').modal();", true);

                        break;
                }

                // Only the first matching item is handled.
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Fills the form from an existing item so it can be saved as a copy. It always shows the form
    /// panel, whatever the grid edit mode. Unlike EditSurface, it leaves SurfaceAppItem and
    /// SurfaceAppItemId as they were and only sets IsClone to true.
    /// </summary>
    private void CloneSurface(int itemId)
    {
        try
        {
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
            {
                IsClone = true;

                pNums.SurfaceGridEditType surfaceGridEditType = (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId);

                PopulateSurfaceForm(item, false);

                CalculateAge("PatientInformation_PatientDetails_DateofBirth",
                    "PatientInformation_PatientDetails_Age");

                SetPatientType("PatientType_PatientType_PatientType");
                TogglePanels("pnlSurfaceForm");

                if (SurfaceApp.isModal)
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);

                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Builds one oSurfaceFieldData per active input field of _surfaceItem's surface and appends
    /// each to surfaceData. It returns false when a unique field already holds the entered value,
    /// and also after an exception once it has been logged. Because records are appended as it
    /// goes, surfaceData can already hold entries for earlier fields when false is returned.
    /// createParentSurfaceItem is set to true only when a shell parent item is created here.
    /// </summary>
    private bool SaveSurfaceForm(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, ref bool createParentSurfaceItem)
    {
        try
        {
            // Field definitions come ordered by sequence, so records are appended in form order.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", _surfaceItem.surfaceId + "", "sequence", "pal_", false);

            // Loads all stored values of this item at once. When the item is new, its recId is 0
            // or less and the table is expected to be empty.
            DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_", false);
            DataTable _dt = new DataTable();

            // Clone copies only the schema, giving an empty table of the same shape that is reused
            // for each field below.
            _dt = dt.Clone();

            // These values are picked up from specific patient fields during the loop and are only
            // used for the registration email after it.
            string firstName = "";
            string surname = "";
            string email = "";
            string patientNumber = "";
            string contactNumber = "";
            string registrationDate = "";

            foreach (oSurfaceField field in surfaceFields)
            {
                // Tab and Group entries only lay out the form and hold no value, so they and
                // inactive fields get no record.
                if (field.surfaceFieldTypeId != pNums.FieldType.Tab.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.Group.GetHashCode() && field.isActive)
                {
                    oSurfaceFieldData sfData = new oSurfaceFieldData();
                    // The work table is cleared first so rows copied for the previous field do not
                    // carry over.
                    _dt.Clear();

                    // Copies only this field's stored rows into the work table. If a row exists,
                    // the first one becomes the record below, so its key and any values not
                    // overwritten (for example an empty date) are kept. Otherwise a new, empty
                    // record is used.
                    DataTableExtensions.CopyToDataTable(EnumerableRowCollectionExtensions.Where(dt.AsEnumerable(), r => Convert.ToInt32(r["surfaceFieldId"]) == field.recId), _dt, LoadOption.OverwriteChanges);

                    foreach (oSurfaceFieldData _sfData in framework_library.utils.ConvertDataTableToList(_dt, typeof(oSurfaceFieldData)))
                    {
                        sfData = _sfData;
                        break;
                    }

                    // The keys are set every time, so a new record is tied to this field, surface
                    // and item.
                    sfData.surfaceFieldID = field.recId;
                    sfData.surfaceId = _surfaceItem.surfaceId;
                    sfData.surfaceItemId = _surfaceItem.recId;

                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.Text:
                            TextBox tbInputText = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (tbInputText != null)
                            {
                                // A duplicate on a unique field stops the whole save at once, and
                                // later fields are not read. IsDuplicate shows the message to the
                                // user.
                                if (field.isUnique)
                                {
                                    string textToCheck = tbInputText.Text;
                                    if (IsDuplicate(sfData.surfaceItemId, field, textToCheck ))
                                        return false;
                                }
                                
                                sfData.surfaceFieldValueChar = tbInputText.Text;

                                // Field names are compared exactly, so renaming one of these
                                // patient fields stops its value from reaching the registration
                                // email.
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames") firstName = tbInputText.Text;
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_Surname") surname = tbInputText.Text;
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress") email = tbInputText.Text;
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber") contactNumber = tbInputText.Text;
                            }
                            break;
                        case pNums.FieldType.Number:
                            TextBox tbInputNumber = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (tbInputNumber != null)
                            {
                                // ParentSurfaceItemId is a number field that is not typed by the
                                // user; it is filled in the else branch below.
                                if (field.surfaceFieldName != "ParentSurfaceItemId")
                                {
                                    if (field.isUnique)
                                    {
                                        string textToCheck = tbInputNumber.Text;
                                        if (IsDuplicate(sfData.surfaceItemId, field, textToCheck, true))
                                            return false;
                                    }


                                    int typedNumber = 0;
                                    // Text that is not a number parses to 0.
                                    int.TryParse(tbInputNumber.Text, out typedNumber);

                                    // A controlled field only takes a new counter value when the
                                    // typed number differs from the stored one. For example, with
                                    // a stored 0, a typed 5 and controlledValue "41", the counter
                                    // becomes 42, the field definition is saved with "42", and
                                    // both the record and the text box get 42. When the typed
                                    // number equals the stored one, it is kept and the counter is
                                    // unchanged.
                                    if (field.isControlled && sfData.surfaceFieldValueNum != typedNumber)
                                    {
                                        int nextNumber = 0;
                                        int.TryParse(field.controlledValue, out nextNumber);
                                        nextNumber++;
                                        field.controlledValue = nextNumber.ToString();

                                        // The counter is saved on the field definition straight
                                        // away, before the item itself is saved, so the increment
                                        // persists even if the save later stops.
                                        xData.UpdateTyped("recId", (field.recId).ToString(), typeof(oSurfaceField), field, "pal_", false);

                                        sfData.surfaceFieldValueNum = nextNumber;
                                        tbInputNumber.Text = nextNumber.ToString();
                                    }
                                    else
                                        sfData.surfaceFieldValueNum = typedNumber;
                                    if (field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber") patientNumber = sfData.surfaceFieldValueNum.ToString();
                                }
                                else
                                {
                                    // A parent link is only set when the item is new. For an
                                    // existing item, the value loaded from its stored row is kept.
                                    if (field.surfaceFieldName == "ParentSurfaceItemId" && _surfaceItem.recId <= 0)
                                    {
                                        // If this is a child surface then we need to create a shell parent surface and then associate the parentSurfaceItemId with that shell surface.
                                        // Check if there is a parent surfaceItemId and surfaceId. If not  then create parent surfaceItem and assign value to field.

                                        int parentSurfaceItemId = 0;

                                        // A child surface with no parent item yet gets an inactive
                                        // shell parent item created and saved here. Its id is kept
                                        // in ParentSurfaceItemId, so later saves in the same state
                                        // reuse it rather than creating another.
                                        if (ParentSurfaceItemId == 0 && IsChildSurface)
                                        {
                                            // A child surface with no parent surface id cannot get
                                            // a shell parent. The exception is caught below and
                                            // the user is sent to /error.
                                            if (IsChildSurface && ParentSurfaceId == 0) throw new Exception("The parent surface Id for the child surface " + SurfaceApp.name + " is 0.");

                                            int createdBy = 0;
                                            // The creator stays 0 when there is no user in
                                            // Session.
                                            if (utils.verifySession("user")) createdBy = ((oUser)Session["user"]).recId;

                                            oSurfaceItem newItem = new oSurfaceItem();

                                            newItem.createdBy = createdBy;
                                            newItem.dateCreated = DateTime.Now;
                                            newItem.isActive = false;
                                            newItem.isDeleted = false;
                                            newItem.surfaceId = ParentSurfaceId;
                                            newItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), newItem, "pal_", false);

                                            parentSurfaceItemId = newItem.recId;

                                            ParentSurfaceItemId = parentSurfaceItemId;

                                            // Tells the caller that a shell parent item was
                                            // created during this save.
                                            createParentSurfaceItem = true;
                                        }
                                        else
                                            parentSurfaceItemId = ParentSurfaceItemId;

                                        sfData.surfaceFieldValueNum = parentSurfaceItemId;
                                    }
                                    else
                                    {

                                    }
                                }
                            }

                            break;
                        case pNums.FieldType.Decimal:
                            TextBox tbInputDecimal = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (tbInputDecimal != null)
                            {
                                decimal typedDecimal = 0;
                                // Text that is not a number is saved as 0.
                                decimal.TryParse(tbInputDecimal.Text, out typedDecimal);

                                sfData.surfaceFieldValueDecimal = typedDecimal;
                            }
                            else
                            { }
                            break;
                        case pNums.FieldType.DropDown:
                            DropDownList ddlInputDropdown = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (ddlInputDropdown != null)
                            {
                                // A dropdown bound to a related object saves its selected value as
                                // text. Any other dropdown saves it as a lookup id, and also saves
                                // an optional companion text box named "reason" plus the field
                                // name as the text value.
                                if (field.relationalObject.Length > 0 && field.relationalObject != "0")
                                    sfData.surfaceFieldValueChar = ddlInputDropdown.SelectedValue.ToString();
                                else
                                {
                                    int lookupId = 0;
                                    int.TryParse(ddlInputDropdown.SelectedValue, out lookupId);

                                    sfData.surfaceFieldLookupID = lookupId;

                                    TextBox tbInputDropdown = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                    if (tbInputDropdown != null) sfData.surfaceFieldValueChar = tbInputDropdown.Text;
                                    else
                                    { }
                                }
                            }
                            break;
                        case pNums.FieldType.MultiSelect:
                            ListBox lbInputLookup = (ListBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (lbInputLookup != null)
                            {
                                // Selected values are joined with commas, for example "3,7". When
                                // nothing is selected, an empty string is saved.
                                string lookups = string.Empty;

                                foreach (ListItem li in lbInputLookup.Items)
                                {
                                    if (li.Selected)
                                        if (lookups == string.Empty) lookups = li.Value.ToString(); else lookups += "," + li.Value;
                                }

                                sfData.surfaceFieldValueChar = lookups;
                            }
                            else
                            { }
                            break;
                        case pNums.FieldType.Date:
                            TextBox tbInputDate = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (tbInputDate != null)
                            {
                                // An empty date box leaves the date on the record untouched, so a
                                // date already stored for this field is not cleared.
                                if (tbInputDate.Text != string.Empty) sfData.surfaceFieldValueDate = utils.formatStringToDate(tbInputDate.Text);

                                // The registration date goes into the email exactly as typed, not
                                // reformatted.
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate") registrationDate = tbInputDate.Text;
                                else
                                { }
                            }
                            break;
                        case pNums.FieldType.Checkbox:
                            CheckBox cbInput = (CheckBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (cbInput != null)
                            {
                                // For the email-sent box, the class field mailSent takes the state
                                // the user left it in, and the box is then forced to checked. That
                                // makes the saved value always true, while mailSent decides below
                                // whether the registration email is sent.
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                                {
                                    mailSent = cbInput.Checked;
                                    cbInput.Checked = true;
                                }

                                sfData.surfaceFieldValueBool = cbInput.Checked;
                            }
                            else
                            { }
                            break;
                        case pNums.FieldType.RadioButtonList:
                            RadioButtonList rblInput = (RadioButtonList)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (rblInput != null)
                            {
                                int lookupId = 0;
                                // The selected value is saved as a lookup id, and 0 is saved when
                                // nothing is selected or the value is not a number. A companion
                                // text box named "reason" plus the field name, if present,
                                // supplies the text value.
                                int.TryParse(rblInput.SelectedValue, out lookupId);
                                sfData.surfaceFieldLookupID = lookupId;

                                TextBox tbReason = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                if (tbReason != null)
                                    sfData.surfaceFieldValueChar = tbReason.Text;
                                else
                                { }
                            }
                            break;
                        case pNums.FieldType.Note:
                            HtmlTextArea txtaMultiline = (HtmlTextArea)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txtaMultiline != null) sfData.surfaceFieldValueChar = txtaMultiline.Value;
                            else
                            { }
                            break;
                        case pNums.FieldType.Currency:
                            TextBox tbInputCurrency = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (tbInputCurrency != null)
                            {
                                decimal amount = 0;

                                // A valid amount goes into the decimal value. Anything else keeps
                                // the raw text in the character value, so the decimal is not
                                // changed.
                                if (Decimal.TryParse(tbInputCurrency.Text, out amount))
                                    sfData.surfaceFieldValueDecimal = amount;
                                else
                                    sfData.surfaceFieldValueChar = tbInputCurrency.Text;
                            }
                            break;
                        case pNums.FieldType.txtMultiple:
                            // Six text boxes, named the field name plus 1 to 6, are packed into
                            // one string of "~n~value" parts, each closed by "~|~". A missing box
                            // still adds a bare "~|~", which keeps later parts in place.
                            TextBox tbInputTelephoneNUmber1 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "1");
                            TextBox tbInputTelephoneNUmber2 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2");
                            TextBox tbInputTelephoneNUmber3 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "3");
                            TextBox tbInputTelephoneNUmber4 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "4");
                            TextBox tbInputTelephoneNUmber5 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "5");
                            TextBox tbInputTelephoneNUmber6 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "6");

                            string tel = string.Empty;

                            if (tbInputTelephoneNUmber1 != null)
                                tel += "~1~" + tbInputTelephoneNUmber1.Text + "~|~";
                            else
                                tel += "~|~";

                            if (tbInputTelephoneNUmber2 != null)
                                tel += "~2~" + tbInputTelephoneNUmber2.Text + "~|~";
                            else
                                tel += "~|~";

                            if (tbInputTelephoneNUmber3 != null)
                                tel += "~3~" + tbInputTelephoneNUmber3.Text + "~|~";
                            else
                                tel += "~|~";

                            if (tbInputTelephoneNUmber4 != null)
                                tel += "~4~" + tbInputTelephoneNUmber4.Text + "~|~";
                            else
                                tel += "~|~";

                            if (tbInputTelephoneNUmber5 != null)
                            {
                                // An empty fifth box is saved with a fixed default text.
                                if (tbInputTelephoneNUmber5.Text == string.Empty)
                                    tel += "~5~South Africa~|~";
                                else
                                    tel += "~5~" + tbInputTelephoneNUmber5.Text + "~|~";
                            }
                            else
                                tel += "~|~";

                            if (tbInputTelephoneNUmber6 != null) tel += "~6~" + tbInputTelephoneNUmber6.Text;

                            // When box 6 is missing, the last separator is trimmed. For example,
                            // "082" in box 1, boxes 2 to 4 empty, box 5 empty and box 6 missing
                            // give "~1~082~|~~2~~|~~3~~|~~4~~|~~5~" followed by the default text.
                            if (tel.EndsWith("~|~")) tel = tel.Substring(0, tel.Length - 3);

                            sfData.surfaceFieldValueChar = tel;

                            break;
                        case pNums.FieldType.CheckBoxList:
                            // In the alternate view, only selected items are stored, each as its
                            // value followed by "~R~~|~", so the list does not keep item
                            // positions.
                            if (field.alternateView)
                            {
                                CheckBoxList cbInputCheckboxList = (CheckBoxList)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                if (cbInputCheckboxList != null)
                                {
                                    string cbData = "";

                                    foreach (ListItem li in cbInputCheckboxList.Items)
                                    {
                                        if (li.Selected) cbData = cbData + li.Value.ToString() + "~R~~|~";
                                    }

                                    sfData.surfaceFieldValueChar = cbData;
                                }
                            }
                            else
                            {
                                Panel pnlCbList = (Panel)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                                if (pnlCbList != null)
                                {
                                    string cbData = "";

                                    // Otherwise each child container of the panel holds one
                                    // CheckBox as its first child. A checked box stores the part
                                    // of its ID after the last underscore and the text of a text
                                    // box whose ID is the checkbox ID plus "Text", as
                                    // "value~R~text~|~". An unchecked box stores "~R~~|~", which
                                    // keeps item positions. For example, a checked "cb_12" with
                                    // the text "left" gives "12~R~left~|~".
                                    foreach (Control ctrl in pnlCbList.Controls)
                                    {
                                        if (ctrl != null && ctrl.Controls.Count > 0)
                                        {
                                            Control childControl = ctrl.Controls[0];
                                            if (childControl.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox cbInputCheckboxList = (CheckBox)childControl;

                                                if (cbInputCheckboxList.Checked)
                                                {
                                                    string value = "";
                                                    string textValue = "";

                                                    // If the ID has no underscore after its first
                                                    // character, both parts stay empty, so a checked box
                                                    // is stored the same way as an unchecked one.
                                                    if (cbInputCheckboxList.ID.LastIndexOf("_") > 0)
                                                    {
                                                        value = cbInputCheckboxList.ID.Substring(cbInputCheckboxList.ID.LastIndexOf("_") + 1);

                                                        TextBox textBox = (TextBox)cbInputCheckboxList.Parent.FindControl(cbInputCheckboxList.ID + "Text");
                                                        if (textBox != null) textValue += textBox.Text;
                                                    }

                                                    cbData = cbData + value + "~R~" + textValue + "~|~";
                                                }
                                                else
                                                    cbData += "~R~~|~";

                                            }
                                        }
                                    }
                                    sfData.surfaceFieldValueChar = cbData;
                                }
                                else
                                { }
                            }

                            break;
                        case pNums.FieldType.Image:
                            RadAsyncUpload raupInput = (RadAsyncUpload)pnlSurfaceForm.FindControl(field.surfaceFieldName);

                            if (raupInput != null)
                            {
                                // A new item still has id 0 here, so its images go into the folder
                                // for 0 and are recorded in Session for linking later.
                                int surfaceItemId = sfData.surfaceItemId;

                                if (raupInput.UploadedFiles.Count > 0)
                                {
                                    foreach (UploadedFile file in raupInput.UploadedFiles)
                                    {
                                        // Get the Extension
                                        string ext = file.GetExtension();

                                        Guid fileGuid = Guid.NewGuid();
                                        // Each upload gets a new GUID file name, so names never
                                        // clash within the folder.
                                        string fileName = fileGuid.ToString() + ext;

                                        string savedLocation = Server.MapPath(tempPath) + fileName;
                                        string addLocation = Server.MapPath("~/upload/surface/" + surfaceItemId + "/");

                                        utils.validateFolder(Server.MapPath(tempPath));
                                        utils.validateFolder(addLocation);

                                        // With several uploads, each one overwrites this value,
                                        // and the record keeps the path of the last file only.
                                        sfData.surfaceFieldValueChar = surfaceItemId + "/" + fileName;

                                        file.SaveAs(savedLocation);
                                        // The raw upload is saved in the temp folder first. The
                                        // resize then writes the copy that is used, at most 800
                                        // pixels wide, into the item's folder under the same file
                                        // name.
                                        utils.ResizeImageMaxWidth(savedLocation, addLocation, fileName, true, true, 800);

                                        // Store for now in the Session
                                        if (surfaceItemId == 0)
                                        {
                                            // Pending images are stored as folder|file|fieldId
                                            // entries separated by semicolons, added to any
                                            // entries already in Session.
                                            if (utils.verifySession("SurfaceItemImagesNotLinked"))
                                                Session["SurfaceItemImagesNotLinked"] = Session["SurfaceItemImagesNotLinked"] + ";" + addLocation.TrimEnd('/') + "|" + fileName + "|" + sfData.surfaceFieldID;
                                            else
                                                Session["SurfaceItemImagesNotLinked"] = addLocation.TrimEnd('/') + "|" + fileName + "|" + sfData.surfaceFieldID;
                                        }
                                        else
                                        {
                                            // For a saved item, the preview element named the
                                            // field name plus "Div" shows the new image at once,
                                            // as a background image.
                                            HtmlGenericControl divInputImage = (HtmlGenericControl)pnlSurfaceForm.FindControl(field.surfaceFieldName + "Div");

                                            if (divInputImage != null)
                                            {
                                                string imageUrl = "/upload/surface/" + surfaceItemId + "/" + fileName;
                                                divInputImage.Style.Add("background-image", "url(" + imageUrl + ")");
                                            }
                                        }

                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.ControlledLink:

                            string module = string.Empty;
                            string controlName = string.Empty;

                            // controlledValue holds the id of a module record. If several records
                            // matched, the last one would win.
                            foreach (oModule mModule in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", field.controlledValue, "", "pal_", false))
                            {
                                module = mModule.module;
                                controlName = mModule.objectName + field.surfaceFieldName;
                            }

                            // A body-map field is saved by the client: a startup script calls
                            // formSaveClick with the item and field ids. The record added here
                            // carries only its keys and any values loaded earlier.
                            if (module == "BodyMap")
                            {

                                string surfaceItemId = sfData.surfaceItemId + "";
                                string surfaceFieldId = sfData.surfaceFieldID + "";

                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "formSaveClick", "formSaveClick(" + surfaceItemId + "," + surfaceFieldId + ");", true);
                            }
                            else
                            {
                                // Other modules are saved by a child control named the module's
                                // objectName plus the field name, which fills the record through
                                // its SaveControlData method. The call is bound at run time, so a
                                // control without that method throws, and the catch below sends
                                // the user to /error.
                                dynamic c = this.FindControl(controlName);

                                if (c != null)
                                    c.SaveControlData(ref sfData);
                            }

                            break;
                    }

                    // Every field that reaches here adds exactly one record, even when its control
                    // was not found or its type has no case above.
                    surfaceData.Add(sfData);

                }
            }

            // mailSent is set by the email-sent checkbox when the form has one; otherwise it keeps
            // whatever value the class already holds. The email is only sent when the current user
            // is a regular user.
            if (user.userType == pNums.UserType.regUser.GetHashCode() && !mailSent) mailSent = SendRegistrationEmail(firstName, surname, email, patientNumber, contactNumber, registrationDate);

            // A regular user is always linked to the item they save. Other users link the user
            // picked in ddUserLink, and "none" leaves userLink unchanged.
            if (SurfaceApp.linkUser)
                if (user.userType == pNums.UserType.regUser.GetHashCode())
                    _surfaceItem.userLink = user.recId;
                else if (ddUserLink.SelectedValue != "0")
                    _surfaceItem.userLink = Convert.ToInt32(ddUserLink.SelectedValue.ToString());

            return true;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
            return false;
        }
    }

    /// <summary>
    /// Returns true when another stored value of the same field matches textToCheck, and then shows
    /// "&lt;display name&gt; is not unique." in pnlResult. The item id is passed to the lookup with
    /// the "~&lt;&gt;" prefix.
    /// </summary>
    private bool IsDuplicate(int surfaceItemId, oSurfaceField field, string textToCheck, bool isNum = false )
    {
        foreach (oSurfaceFieldData _sfData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldId,surfaceItemId", field.recId + ",~<>" + surfaceItemId, "", "pal_", false))
        {
            if (isNum)
            {
                // Numbers are compared as text against the raw input, so "007" does not match a
                // stored 7.
                if (_sfData.surfaceFieldValueNum.ToString() == textToCheck)
                {
                    lblResult.Text = field.surfaceFieldDisplay + " is not unique.";
                    pnlResult.Visible = true;

                    return true;
                }
            }
            else if (_sfData.surfaceFieldValueChar.ToLower() == textToCheck.ToLower())
            {
                lblResult.Text = field.surfaceFieldDisplay + " is not unique.";
                pnlResult.Visible = true;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fills the email template named "patient registration notification" and sends it to the
    /// address in the "admin" app setting. It returns whatever SendAnEmail reports.
    /// </summary>
    private bool SendRegistrationEmail(string firstName, string surname, string email, string patientNumber, string contactNumber, string registrationDate)
    {
        string body = string.Empty;

        oEmail message = new oEmail();

        // The template name is compared without regard to case, and the first match is used. If no
        // template matches, the body stays empty and an empty message is still sent.
        foreach (oTemplate template in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", framework_business.pNums.TemplateType.Email.GetHashCode() + "", "", "pal_", false))
            if (template.templateName.ToLower() == "patient registration notification")
            {
                body = template.templateContent;
                break;
            }

        // Placeholders are replaced literally, so a template has to use these exact brace names. A
        // missing app setting returns null, and Replace then removes its placeholder.
        body = body.Replace("{FirstName}", firstName);
        body = body.Replace("{Surname}", surname);
        body = body.Replace("{Email}", email);
        body = body.Replace("{PatientNumber}", patientNumber);
        body = body.Replace("{ContactNumber}", contactNumber);
        body = body.Replace("{RegistrationDate}", registrationDate);
        body = body.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);

        message.fromAddress = ConfigurationManager.AppSettings["from"];
        message.bccAddress = ConfigurationManager.AppSettings["bcc"];
        message.toAddress = ConfigurationManager.AppSettings["admin"];
        message.Body = body;

        return communication.SendAnEmail(message, "");
    }

    #endregion
}
