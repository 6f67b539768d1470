/*
 * Reads the posted values of a dynamically built form into field-data records and saves them, and
 * sets up the page on each request for the form, the grid and any child form. SaveBubbleData walks
 * the surface's field definitions in sequence order. For each one it finds the control named after
 * the field inside pnlSurfaceForm, copies its value into the matching typed slot of an
 * oSurfaceFieldData record, and then saves all the records in one collection call; for patient
 * users it can also send a registration email. Page_Load chooses which button panels show for
 * wizard and normal forms, and on first load it binds the grid, picks the visible panel and opens
 * items passed in through the session keys surfaceItemId, Inline, ChildInline and referItem, each
 * removed once read. PersistChildApp and PersistChildEdit load another surface's generated .ascx
 * control into a placeholder on the parent page, building the file first when it is missing.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Linq;
using System.Data;

using framework_business;
using framework_library;
using FieldType = framework_business.pNums.FieldType;
using UserType = framework_business.pNums.UserType;
using SurfaceGridEditType = framework_business.pNums.SurfaceGridEditType;

public partial class controls_surface_surface : ISurfaceBase
{
    /// <summary>
    /// Returns false as soon as a unique text or number field fails IsDuplicate, and then saves no
    /// field data for the item. Controlled-counter updates already written for earlier fields in
    /// the same pass stay written. Otherwise it saves one record per field definition and returns
    /// true.
    /// </summary>
    private bool SaveBubbleData(oSurfaceItem surfaceItem)
    {
        // Collects one record per field definition, in sequence order. Tab, web-method and
        // inactive fields are included too, carrying only their ids and any stored values.
        ArrayList bubbles = new ArrayList();
        // Field definitions of this surface, ordered by sequence, so records are built in form
        // order.
        ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_");
        // Stored value rows for this exact item, matched on both surfaceId and surfaceItemId. Each
        // field reuses its stored row, recId included, when the item already has one.
        DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId");

        DataTable newdt = new DataTable();
        // Clone copies only the columns, so newdt is an empty buffer with dt's schema that is
        // reused for each field.
        newdt = dt.Clone();

        //These values are used for sending Invitation Email
        string pFirstName = "";
        string pLastName = "";
        string pEmailAddress = "";
        string pPatientNumber = "";
        string pMobileNumber = "";
        string pRegistrationDate = "";

        foreach (oSurfaceField osf in fields)
        {
            #region populate
            oSurfaceFieldData osfd = new oSurfaceFieldData();
            // Cleared on every pass so the buffer only ever holds rows for the current field.
            newdt.Clear();
            dt.AsEnumerable()
                .Where(r => r.Field<int>("surfaceFieldID") == osf.recId).CopyToDataTable<DataRow>(newdt, LoadOption.OverwriteChanges);
            // Only the first matching row is turned into a record. When the field has no stored
            // row, the buffer is empty and osfd stays the new object created above.
            foreach (oSurfaceFieldData tmp in utils.ConvertDataTableToList(newdt, typeof(oSurfaceFieldData))) { osfd = tmp; break; }
            // The ids are set whether or not a stored row was found, so a field seen for the first
            // time still gets a fully linked record.
            osfd.surfaceFieldID = osf.recId;
            osfd.surfaceId = surfaceItem.surfaceId;
            osfd.surfaceItemId = surfaceItem.recId;
            #endregion

            #region save
            // Tab fields, web-method fields and inactive fields skip value reading entirely but
            // are still added to bubbles below.
            if (osf.surfaceFieldTypeId != FieldType.Tab.GetHashCode())
            {
                if (osf.surfaceFieldTypeId != FieldType.WebMethod.GetHashCode() && osf.isActive == true)
                {
                    // The stored type id is cast to FieldType. A type with no case here saves only
                    // the ids and any values loaded from the stored row.
                    switch ((FieldType)Enum.ToObject(typeof(FieldType), osf.surfaceFieldTypeId))
                    {
                        #region textbox
                        case FieldType.Text:

                            // Each control is found by the field's name. A missing control leaves
                            // the record's value as loaded, or empty for a new record.
                            TextBox tb = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                            if (tb != null)
                            {
                                if (osf.isUnique == true)
                                {
                                    string val = tb.Text;
                                    // A duplicate returns from the whole method, not just this
                                    // case, so nothing in bubbles is saved.
                                    if (IsDuplicate(osfd.surfaceItemId, osf, val, false))
                                    {
                                        return false;
                                    }
                                }

                                // Text is stored raw, with no trimming or length check here.
                                osfd.surfaceFieldValueChar = tb.Text;

                                /*Start-----Used for Patient Email Invitation*/
                                if (osf.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames")
                                {
                                    pFirstName = tb.Text;
                                }
                                if (osf.surfaceFieldName == "PatientInformation_PatientDetails_Surname")
                                {
                                    pLastName = tb.Text;
                                }
                                if (osf.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress")
                                {
                                    pEmailAddress = tb.Text;
                                }
                                if (osf.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber")
                                {
                                    pMobileNumber = tb.Text;
                                }
                                /*End-----Used for Patient Email Invitation*/
                                
                            }
                            break;
                        #endregion
                        
                        #region number
                        case FieldType.Number:

                            TextBox tbn = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                            if (tbn != null)
                            {
                                // The ParentSurfaceItemId field ignores its textbox and takes this
                                // control's ParentSurfaceItemId property instead, so the link to
                                // the parent record cannot be edited on the form.
                                if (osf.surfaceFieldName != "ParentSurfaceItemId")
                                {
                                    if (osf.isUnique == true)
                                    {
                                        string val = tbn.Text;
                                        if (IsDuplicate(osfd.surfaceItemId, osf, val, true))
                                        {
                                            return false;
                                        }
                                    }


                                    int number = 0;
                                    // Text that does not parse saves as 0, because TryParse leaves
                                    // number at 0.
                                    int.TryParse(tbn.Text, out number);
                                    osfd.surfaceFieldValueNum = number;

                                    // A controlled field keeps a counter in its definition. With
                                    // controlledValue "7" and an entered 9, the counter becomes
                                    // "8" and the definition is saved; an entered 7 or less leaves
                                    // it as it is. The counter grows by one each time, not to the
                                    // entered number.
                                    if (osf.isControlled == true)
                                    {
                                        if (number > Convert.ToInt32(osf.controlledValue))
                                        {
                                            int controlledNumber = 0;
                                            int.TryParse(osf.controlledValue, out controlledNumber);
                                            controlledNumber++;

                                            osf.controlledValue = controlledNumber.ToString();
                                            xData.UpdateTyped("recId", osf.recId.ToString(), typeof(oSurfaceField), osf, "pal_", false);
                                        }
                                    }
                                    
                                    /*Start-----Used for Patient Email Invitation*/
                                    if (osf.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber")
                                    {
                                        int patnum = 0;
                                        int.TryParse(tbn.Text, out patnum);
                                        // The patient number is parsed again, so text that is not
                                        // a whole number goes into the email as "0".
                                        pPatientNumber = patnum.ToString();
                                    }
                                    /*End-----Used for Patient Email Invitation*/
                                }
                                else
                                {
                                    if (osf.surfaceFieldName == "ParentSurfaceItemId")
                                    {
                                        osfd.surfaceFieldValueNum = ParentSurfaceItemId;
                                    }
                                }
                            }
                            break;
                        #endregion
                        
                        #region decimal
                        case FieldType.Decimal:

                            TextBox tbd = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                            if (tbd != null)
                            {
                                decimal decimalValue = 0;
                                // Unparsable or empty text stores 0.
                                decimal.TryParse(tbd.Text, out decimalValue);

                                osfd.surfaceFieldValueDecimal = decimalValue;
                            }
                            break;
                        #endregion
                        
                        #region dropdown
                        case FieldType.DropDown:

                            DropDownList dd = (DropDownList)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                            if (dd != null)
                            {
                                // When the field is bound to a relational object (non-empty and
                                // not "0"), the selected value is stored as text. Otherwise it is
                                // stored as an integer lookup id, with an optional free-text
                                // reason read from the textbox named "reason" plus the field name.
                                if (osf.relationalObject.Length > 0 && osf.relationalObject != "0")
                                {
                                    osfd.surfaceFieldValueChar = dd.SelectedValue.ToString();
                                }
                                else
                                {
                                    int id = 0;
                                    // A non-numeric selected value stores lookup id 0.
                                    int.TryParse(dd.SelectedValue, out id);
                                    osfd.surfaceFieldLookupID = id;

                                    TextBox reason = (TextBox)pnlSurfaceForm.FindControl("reason" + osf.surfaceFieldName);
                                    
                                    if (reason != null)
                                    {
                                        osfd.surfaceFieldValueChar = reason.Text;
                                    }
                                }
                            }
                            break;
                        #endregion
                        
                        #region date-time
                        case FieldType.Date:

                            TextBox tbDate = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                            if (tbDate != null)
                            {
                                // Empty text leaves the date slot as loaded, so clearing a date
                                // box does not clear a stored date.
                                if (tbDate.Text != string.Empty)
                                    osfd.surfaceFieldValueDate = utils.formatStringToDate(tbDate.Text);

                                /*Start-----Used for Patient Email Invitation*/
                                if (osf.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate")
                                {
                                    pRegistrationDate = tbDate.Text;
                                }
                                /*End-----Used for Patient Email Invitation*/
                            }
                            break;
                        #endregion
                        
                        #region checkbox
                        case FieldType.Checkbox:

                            CheckBox chk = (CheckBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                            if (chk != null)
                            {
                                //*Start-----Used for Patient Email Invitation*/
                                if (osf.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                                {
                                    // mailSent takes the box's posted state before the box is
                                    // forced on. The stored value therefore always ends up true,
                                    // while an unticked box still lets the invitation check below
                                    // send the email.
                                    mailSent = chk.Checked == true ? true : false;
                                    chk.Checked = true;
                                }
                                //*End-----Used for Patient Email Invitation*/
                                osfd.surfaceFieldValueBool = chk.Checked;
                            }
                            break;
                        #endregion
                        
                        #region radiobutton
                        case FieldType.RadioButtonList:

                            RadioButtonList rbl = (RadioButtonList)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                            if (rbl != null)
                            {
                                int rblValue = 0;
                                int.TryParse(rbl.SelectedValue, out rblValue);
                                // Same lookup-id-plus-reason layout as the non-relational
                                // dropdown.
                                osfd.surfaceFieldLookupID = rblValue;

                                TextBox reason = (TextBox)pnlSurfaceForm.FindControl("reason" + osf.surfaceFieldName);
                                if (reason != null)
                                {
                                    osfd.surfaceFieldValueChar = reason.Text;
                                }
                            }
                            break;
                        #endregion

                        #region note
                        case FieldType.Note:

                            HtmlTextArea note = (HtmlTextArea)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                            if (note != null)
                            {
                                osfd.surfaceFieldValueChar = note.Value;
                            }
                            break;
                        #endregion

                        #region rating

                        // A numeric entry goes to the decimal slot. Anything else, including an
                        // empty box, goes to the text slot, so a currency field can hold either
                        // kind of value.
                        case FieldType.Currency:
                            TextBox rating = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName);
                            if (rating != null)
                            {
                                decimal ratingValue = 0.00M;
                                if (decimal.TryParse(rating.Text, out ratingValue))
                                {
                                    osfd.surfaceFieldValueDecimal = ratingValue;
                                }
                                else
                                {
                                    osfd.surfaceFieldValueChar = rating.Text;
                                }
                            }
                            break;
                        #endregion

                        #region composite
                        case FieldType.Composite:
                            // The six parts of a composite field are separate textboxes named
                            // after the field with the suffixes 1 to 6.
                            TextBox newFirst = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName + "1");
                            TextBox newSecond = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName + "2");
                            TextBox newThird = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName + "3");
                            TextBox newFourth = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName + "4");
                            TextBox newFifth = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName + "5");
                            TextBox newSixth = (TextBox)pnlSurfaceForm.FindControl(osf.surfaceFieldName + "6");

                            // Each present part adds "~n~text~|~" and each missing part adds a
                            // bare "~|~", so the positions stay fixed. With only part 1 holding
                            // "12", the string becomes "~1~12~|~~|~~|~~|~~|~", and the trim below
                            // gives "~1~12~|~~|~~|~~|~".
                            string compString = string.Empty;

                            if (newFirst != null)
                            {
                                compString = compString + "~1~" + newFirst.Text + "~|~";
                            }
                            else
                                compString = compString + "~|~";

                            if (newSecond != null)
                            {
                                compString = compString + "~2~" + newSecond.Text + "~|~";
                            }
                            else
                                compString = compString + "~|~";

                            if (newThird != null)
                            {
                                compString = compString + "~3~" + newThird.Text + "~|~";
                            }
                            else
                                compString = compString + "~|~";

                            if (newFourth != null)
                            {
                                compString = compString + "~4~" + newFourth.Text + "~|~";
                            }
                            else
                                compString = compString + "~|~";

                            if (newFifth != null)
                            {
                                // An empty fifth part is stored with a fixed default text in place
                                // of nothing.
                                if (newFifth.Text == string.Empty)
                                {
                                    compString = compString + "~5~South Africa~|~";
                                }
                                else
                                {
                                    compString = compString + "~5~" + newFifth.Text + "~|~";
                                }
                            }
                            else
                                compString = compString + "~|~";

                            // The sixth part has no trailing separator and adds nothing when it is
                            // missing.
                            if (newSixth != null)
                            {
                                compString = compString + "~6~" + newSixth.Text;
                            }

                            // Only one trailing "~|~" is removed, even when several missing parts
                            // end the string.
                            if (compString.EndsWith("~|~"))
                            {
                                compString = compString.Substring(0, compString.Length - 3);
                            }


                            osfd.surfaceFieldValueChar = compString;
                            break;
                        #endregion
                        
                        #region checkboxlist
                        case FieldType.CheckBoxList:

                            // With the alternate view, each selected item adds its value followed
                            // by "~R~~|~" and unselected items add nothing. For example, items 3
                            // and 5 selected give "3~R~~|~5~R~~|~".
                            if (osf.alternateView)
                            {
                                CheckBoxList cbl = (CheckBoxList)pnlSurfaceForm.FindControl(osf.surfaceFieldName);

                                if (cbl != null)
                                {
                                    string selected = "";

                                    foreach (ListItem li in cbl.Items)
                                    {
                                        if (li.Selected)
                                            selected = selected + li.Value.ToString() + "~R~~|~";
                                    }

                                    osfd.surfaceFieldValueChar = selected;
                                }
                            }
                            else
                            {
                                // With the panel view, every CheckBox in the panel adds one
                                // segment, so positions line up with the boxes. A checked box with
                                // ID "x_4" and companion text "note" adds "4~R~note~|~", and an
                                // unchecked box adds "~R~~|~".
                                Panel pnl = (Panel)pnlSurfaceForm.FindControl(osf.surfaceFieldName);

                                if (pnl != null)
                                {
                                    string selected = "";

                                    foreach (Control ctl in pnl.Controls)
                                    {
                                        // The exact-type test matches only plain CheckBox
                                        // controls; subclasses such as RadioButton are skipped.
                                        if (ctl.GetType() == typeof(CheckBox))
                                        {
                                            CheckBox chkL = (CheckBox)ctl;

                                            if (chkL.Checked)
                                            {
                                                string ChkValue = "";
                                                string TxtValue = "";
                                                // An ID with no underscore, or whose only underscore
                                                // is at index 0, yields an empty value and skips the
                                                // companion text, giving "~R~~|~".
                                                if (chkL.ID.LastIndexOf("_") > 0)
                                                {
                                                    ChkValue = chkL.ID.Substring(chkL.ID.LastIndexOf("_") + 1);

                                                    #region checkChildBoxes
                                                    // The companion textbox is looked up beside the
                                                    // checkbox under the checkbox ID plus "Text".
                                                    TextBox lTxt = (TextBox)chkL.Parent.FindControl(chkL.ID + "Text");
                                                    if (lTxt != null)
                                                    {
                                                        TxtValue += lTxt.Text;
                                                    }
                                                    #endregion
                                                }
                                                selected = selected + ChkValue + "~R~" + TxtValue + "~|~";
                                            }
                                            else
                                                selected = selected + "~R~~|~";
                                        }
                                    }

                                    osfd.surfaceFieldValueChar = selected;
                                }
                            }

                            break;
                        #endregion
                    }
                }
            }
            #endregion

            // Added on every pass, including skipped field types, so one record exists per field
            // definition.
            bubbles.Add(osfd);
        }

        // Only patient users trigger the registration email, and only while mailSent is false. The
        // result is stored back into mailSent. It uses the names, email, numbers and date gathered
        // above, which stay empty when those fields are absent.
        if (utils.verifySession("user"))
        {
            oUser user = (oUser)Session["user"];
            if (user.userType == UserType.Patient.GetHashCode())
            {
                if (mailSent == false)
                {
                    mailSent = this.SendRegistrationEmail(pFirstName, pLastName, pEmailAddress, pPatientNumber, pMobileNumber, pRegistrationDate);
                }
            }
        }

        foreach (oSurfaceFieldData o in bubbles) o.surfaceItemId = surfaceItem.recId;

        // All records go out in one call, keyed on recId, only after every field has passed its
        // duplicate check.
        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), bubbles, "pal_");
        return true;
    }

    /// <summary>
    /// Runs at the start of every Page_Load while ChildAppItem is set. Dynamically added controls
    /// must be added again on each request to keep their state and raise their events. Any
    /// exception is logged, and the response is redirected to /error without ending the request.
    /// </summary>
    private void PersistChildApp()
    {
        try
        {
            if (ChildAppItem != null)
            {
                foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", ChildAppItem.surfaceId.ToString(), "", "pal_"))
                {
                    // The child surface's .ascx is generated on first use so LoadControl below can
                    // find it.
                    if (!System.IO.File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                    {
                        BuildControl(surface);
                    }

                    ISurfaceBase _surface = (ISurfaceBase)LoadControl(surfacePath + surface.name + ".ascx");

                    // The ID joins the surface name and the item's recId, so it is the same on
                    // each request and view state and postback events map back to this child.
                    _surface.ID = surface.name + ChildAppItem.recId;
                    _surface.SurfaceApp = surface;
                    // These parent ids tie the child form to the item currently open in this
                    // control.
                    _surface.ParentSurfaceItemId = this.SurfaceAppItemId;
                    _surface.ParentSurfaceId = this.SurfaceApp.recId;
                    _surface.SurfaceAppItem = ChildAppItem;
                    _surface.SurfaceAppItemId = ChildAppItem.recId;
                    _surface.IsClone = ChildIsClone;
                    _surface.IsChildSurface = true;
                    // Hides the child's own field-designer modal panel inside the embedded view.
                    Panel pnl = (Panel)_surface.FindControl("pnlSurfaceFieldModal");
                    if (pnl != null) pnl.Visible = false;

                    string surfaceType = string.Empty;
                    // A child that is itself a child uses the parent page's "Sub"-suffixed
                    // placeholder, title and update panel, so two nesting levels can show at once.
                    if (IsChildSurface) surfaceType = "Sub";

                    PlaceHolder dest = this.Parent.FindControl("plcChildApp" + surfaceType) as PlaceHolder;
                    Label lbl = this.Parent.FindControl("lblChildAppTitle" + surfaceType) as Label;
                    UpdatePanel up = this.Parent.FindControl("upChildApp" + surfaceType) as UpdatePanel;

                    if (dest != null)
                    {
                        // Clearing first keeps exactly one child form in the placeholder.
                        dest.Controls.Clear();
                        dest.Controls.Add(_surface);
                        
                        lbl.Text = surface.surface;

                        // The child is reloaded with the stored view and new flags, then the child
                        // grid is rebound for the child's surface, and the update panel is
                        // refreshed so a partial postback shows the change.
                        _surface.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew,true);
                        BindChildGrid(ChildAppItem.surfaceId);
                        up.Update();
                    }
                }
            }
        }
        catch (Exception _ex)
        {
            // The method name comes from reflection, so the log names this method.
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, _ex.Message, this.Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// This opens an existing record for editing in the child modal, but only when the grid options
    /// of that record's form use the Form edit type.
    /// </summary>
    private void PersistChildEdit(int itemId)
    {
        // An itemId of zero or less does nothing. For a valid item, the child form opens once for
        // each grid-option row of the item's surface that uses the Form edit type.
        if (itemId > 0)
        {
            foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
            {
                foreach (oSurfaceGridOptions sgo in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", si.surfaceId.ToString(), "", "pal_"))
                {
                    SurfaceGridEditType type = (SurfaceGridEditType)Enum.ToObject(typeof(SurfaceGridEditType), sgo.surfaceGridEditTypeId);
                    if (type == SurfaceGridEditType.Form)
                    {
                        foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", si.surfaceId.ToString(), "", "pal_"))
                        {
                            // Builds the control file when it is missing, as in PersistChildApp.
                            if (!System.IO.File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                            {
                                BuildControl(surface);
                            }

                            ISurfaceBase _surface = (ISurfaceBase)LoadControl(surfacePath + surface.name + ".ascx");

                            _surface.ID = surface.name + si.recId;
                            _surface.SurfaceApp = surface;
                            _surface.ParentSurfaceItemId = this.SurfaceAppItemId;
                            _surface.ParentSurfaceId = this.SurfaceApp.recId;
                            _surface.SurfaceAppItem = si;
                            _surface.SurfaceAppItemId = si.recId;
                            _surface.IsChildSurface = true;
                            Panel pnl = (Panel)_surface.FindControl("pnlSurfaceFieldModal");
                            if (pnl != null) pnl.Visible = false;

                            string surfaceType = string.Empty;
                            if (IsChildSurface) surfaceType = "Sub";

                            PlaceHolder dest = this.Parent.FindControl("plcChildApp" + surfaceType) as PlaceHolder;
                            Label lbl = this.Parent.FindControl("lblChildAppTitle" + surfaceType) as Label;
                            UpdatePanel up = this.Parent.FindControl("upChildApp" + surfaceType) as UpdatePanel;

                            if (dest != null)
                            {
                                dest.Controls.Clear();
                                dest.Controls.Add(_surface);

                                lbl.Text = surface.surface;

                                // PersistChildApp rebuilds the child from these same members, so
                                // setting them here lets later loads keep showing this record in
                                // edit mode (not view, not new).
                                ChildAppItem = si;
                                ChildIsView = false;
                                ChildIsNew = false;
                                _surface.ReloadControl(ChildAppItem, ChildIsView, ChildIsNew, false);
                                up.Update();
                            }

                            // The startup script opens the modal whose id carries the same "Sub"
                            // suffix. It is registered even when no placeholder was found.
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + surfaceType + "').modal();", true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Init runs before view state and posted values are applied. So when a surface is set but no
    /// item is, the form for a blank item of that surface is prepared early enough for those values
    /// to reach its controls.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        if (SurfaceApp != null && SurfaceAppItem == null)
        {
            oSurfaceItem _item = new oSurfaceItem();
            _item.surfaceId = SurfaceApp.recId;

            PopulateSurfaceFormContentType(_item);
        }
        
    }

    /// <summary>
    /// Each request starts with a blank user. Without a session user, its default userType is what
    /// all the role checks below compare against.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        lblHiddenTabIndex.Text = "";
        user = new oUser();
        bool isWizardComplete = false;
        
        try
        {
            if (utils.verifySession("user"))
            {
                user = (oUser)Session["user"];
            }

            //Check if we need to persist child app
            PersistChildApp();
            
            if (SurfaceApp != null)
            {
                #region surface items

                // Wizard surfaces pick their buttons from wizard state, user type and the setup
                // code; other surfaces always show the standard form buttons.
                if (this.SurfaceApp.isWizzard)
                {
                    oSetup setup = handler.ReturnSetup(false);
                    ArrayList tabs = new ArrayList();

                    if (this.SurfaceAppItem != null)
                    {
                        // isWizardComplete is only true for a wizard surface whose current item is
                        // marked complete. The postback tab check near the end relies on this.
                        isWizardComplete = this.SurfaceAppItem.isWizardCompleted;
                    }

                    // A restricted user with an unfinished wizard sees only the tabs not hidden
                    // from the wizard. The criteria values follow the column order, for example
                    // "12,1,T,0" for surface 12, active, tab type T, not hidden.
                    if (!isWizardComplete && user.userType == UserType.retrict.GetHashCode())
                    {
                        tabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId,isHiddenFromWizzard", SurfaceApp.recId + ",1," + FieldType.Tab.GetHashCode() + ",0", "sequence", "pal_");

                        // More than one such tab means a step-by-step wizard, so only the wizard
                        // buttons show.
                        if (tabs.Count > 1)
                        {
                            pnlWizzardButtons.Visible = true;
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;
                        }
                        else
                        {
                            // With this setup code, users below the Staff type get only the
                            // single-item buttons, without save, refresh or back.
                            if (setup.code == "SHOU-1")
                            {
                                // User types are compared as numbers, so the order of the UserType
                                // values decides who counts as below Staff.
                                if (user.userType < UserType.Staff.GetHashCode())
                                {
                                    pnlFormButtons.Visible = false;
                                    pnlFormButtonsSingleItem.Visible = true;
                                    pnlWizzardButtons.Visible = false;
                                    lnkSave.Visible = false;
                                    lnkRefresh.Visible = false;
                                    lnkBack.Visible = false;
                                }
                                else
                                {
                                    pnlFormButtons.Visible = true;
                                    pnlFormButtonsSingleItem.Visible = false;
                                    pnlWizzardButtons.Visible = false;
                                    lnkSave.Visible = true;
                                    lnkRefresh.Visible = true;
                                    lnkBack.Visible = true;
                                }
                            }
                            else
                            {
                                pnlFormButtons.Visible = true;
                                pnlFormButtonsSingleItem.Visible = false;
                                pnlWizzardButtons.Visible = false;
                                lnkSave.Visible = true;
                                lnkRefresh.Visible = true;
                                lnkBack.Visible = true;
                            }
                        }
                    }
                    else
                    {
                        tabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + FieldType.Tab.GetHashCode(), "sequence", "pal_");
                        // A completed wizard, or any user but the restricted one, shows its tabs as a normal form.
                        SetTabsVisible(tabs, false);

                        // Same button choice as the single-tab branch above, applied after all
                        // active tabs are shown.
                        if (setup.code == "SHOU-1")
                        {
                            if (user.userType < UserType.Staff.GetHashCode())
                            {
                                pnlFormButtons.Visible = false;
                                pnlFormButtonsSingleItem.Visible = true;
                                pnlWizzardButtons.Visible = false;
                                lnkSave.Visible = false;
                                lnkRefresh.Visible = false;
                                lnkBack.Visible = false;
                            }
                            else
                            {
                                pnlFormButtons.Visible = true;
                                pnlFormButtonsSingleItem.Visible = false;
                                pnlWizzardButtons.Visible = false;
                                lnkSave.Visible = true;
                                lnkRefresh.Visible = true;
                                lnkBack.Visible = true;
                            }
                        }
                        else
                        {
                            pnlFormButtons.Visible = true;
                            pnlFormButtonsSingleItem.Visible = false;
                            pnlWizzardButtons.Visible = false;
                            lnkSave.Visible = true;
                            lnkRefresh.Visible = true;
                            lnkBack.Visible = true;
                        }
                    }
                }
                else
                {
                    // Non-wizard surfaces always get the standard form buttons and show every
                    // active tab.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;

                    ArrayList tabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + FieldType.Tab.GetHashCode(), "sequence", "pal_");
                    SetTabsVisibleNoWizard(tabs);
                }
                // Only the first load resets state and chooses the panel. Postbacks keep the
                // current panel and only restore the active tab.
                if (!Page.IsPostBack)
                {
                    pnlSurfaceForm.Enabled = true;
                    pnlSurfaceGrid.Enabled = true;
                    btnNew.Enabled = true;

                    // The item and edit type are cleared here, so the edit-type lookup at the end
                    // of this method runs again.
                    this.SurfaceAppItem = null;
                    this.SurfaceAppItemId = 0;
                    this.SurfaceAppGridEditTypeId = 0;
                    this.ActiveTabPanel = string.Empty;

                    int pageNum = 0;
                    // 50 rows is the page size when the surface has no usable grid option.
                    int entryCount = 50;
                    
                    // Only the first grid-option row is read. A paging count of 0 or less keeps
                    // 50. A count missing from the dropdown, such as 30, still sets the page size
                    // but leaves the dropdown as it is, while a listed count such as 25 is also
                    // selected.
                    foreach (oSurfaceGridOptions sgo in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(),"","pal_"))
                    {
                        if (sgo.pagingCount <= 0)
                        {
                            break;
                        }
                        
                        entryCount = sgo.pagingCount;

                        if (ddSurfaceEntries.Items.FindByValue(sgo.pagingCount.ToString()) == null)
                        {
                            break;
                        }

                        ddSurfaceEntries.SelectedValue = sgo.pagingCount.ToString();
                        break;
                    }
                    
                    BindSurfaceGrid(pageNum, entryCount);

                    oSurface surface = SurfaceApp;
                    bool surfaceItemSet = false;

                    // An item id passed in the session opens that item. The key is removed so a
                    // later first load does not reopen it.
                    if (utils.verifySession("surfaceItemId"))
                    {
                        foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", Session["surfaceItemId"].ToString(),"","pal_"))
                        {
                            SurfaceAppItem = item;
                            SurfaceAppItemId = item.recId;
                            surfaceItemSet = true;
                            break;
                        }

                        utils.disposeSession("surfaceItemId");
                    }
                    
                    // Forms that default to the form view open a form directly instead of the
                    // grid.
                    if (surface.isDefaultToForm)
                    {
                        oSurfaceItem item = new oSurfaceItem();
                        item.surfaceId = surface.recId;

                        bool loadGrid = false;
                        // A patient with any active item linked through userLink sees the grid.
                        // Otherwise the form opens without cancel or new, holding the patient's
                        // most recent active item they created, or a blank item when there is
                        // none.
                        if (user.userType == UserType.Patient.GetHashCode())
                        {
                            if(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,userLink", surface.recId + ",1," + user.recId,"dateCreated Desc","pal_").Count > 0)
                            {
                                TogglePanels("pnlSurfaceGrid");

                                loadGrid = true;
                            }
                            else
                            {
                                btnCancel.Enabled = false;
                                btnNew.Visible = false;
                                btnCancelWizzard.Enabled = false;

                                foreach (oSurfaceItem i in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,createdBy", surface.recId + ",1," + user.recId, "dateCreated Desc", "pal_"))
                                {
                                    SurfaceAppItem = i;
                                    SurfaceAppItemId = i.recId;

                                    item = i;

                                    break;
                                }
                            }
                        }

                        if (!loadGrid)
                        {
                            TogglePanels("pnlSurfaceForm");
                            PopulateSurfaceForm(item, true);
                            // Fills the age box from the date-of-birth box of the loaded form.
                            CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        }
					}
                    else if (surface.isComparable)
                    {
                        BindCompareDropdowns(surface, "");

                        lnkGridView.Visible = true;
                        TogglePanels("pnlSurfaceCompare");
                    }
                    else if ((this.RowLimit == 1 | surfaceItemSet == true) && SurfaceAppItem != null)
                    {
                        // Reached when the surface allows one row, or an item came from the
                        // session, and an item is set; that item opens read-only in the view
                        // panel.
                        PopulateSurfaceView(SurfaceAppItem, false);
                        TogglePanels("pnlSurfaceView");
                    }
                    else
                    {
                        TogglePanels("pnlSurfaceGrid");
                    }


                    // Only user types above Staff get the designer lists and the inline
                    // editing tools.
                    if (user.userType > UserType.Staff.GetHashCode())
                    {
                        BindFieldTypes();
                        BindSequence();
                        BindLookupCategories();
                        BindSurfaceApps();
                        BindContent();
                        BindComposite();
                        BindActionTypes();

                        CheckBox chk = (CheckBox)pnlSurfaceForm.FindControl("chkToggleLayout");
                        if (chk != null) chk.Visible = true;

                        // An item id in the Inline session key opens that item in the form in
                        // inline edit mode. When no item matches, a blank item for this surface is
                        // used.
                        if (utils.verifySession("Inline"))
                        {
                            oSurfaceItem item = new oSurfaceItem();
                            item.surfaceId = surface.recId;

                            foreach (oSurfaceItem i in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", Session["Inline"].ToString(),"","pal_"))
                            {
                                item = i;
                                break;
                            }

                            SurfaceAppItem = item;
                            SurfaceAppItemId = item.recId;

                            PopulateSurfaceForm(item, true);

                            TogglePanels("pnlSurfaceForm");
                            EnableInlineButtons(true);
                            chk.Checked = true;

                            utils.disposeSession("Inline");

                            //Check if we need to inlin another app on top of this one
                            if (utils.verifySession("ChildInline"))
                            {
                                // A ChildInline item id then opens that record in the child modal
                                // on top; non-numeric or zero ids are ignored.
                                int childItemId = 0;
                                int.TryParse(Session["ChildInline"].ToString(), out childItemId);
                                if (childItemId > 0) PersistChildEdit(childItemId);
                                utils.disposeSession("ChildInline");
                            }
                        }
                    }
                    else
                    {
                        chkToggleLayout.Visible = false;
                        EnableInlineButtons(false);
                        pnlParentSurfaceOptions.Visible = false;
                    }

                    if (utils.verifySession("referItem"))
                    {
                        // A referred item id goes straight to EditSurface, and the key is removed
                        // afterwards.
                        int referId = int.Parse(Session["referItem"].ToString());//accomodates referal from surfacesmodule
                        EditSurface(referId, null);
                        utils.disposeSession("referItem");
                    }
                }
                else if ((!isWizardComplete) && (ActiveTabPanel != null) && (ActiveTabPanel != string.Empty))
                {
                    // On a postback with an unfinished wizard and a remembered tab, the active tab
                    // is restored across all active tabs.
                    ArrayList tabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + FieldType.Tab.GetHashCode(), "sequence", "pal_");
                    MaintainActiveTab(tabs, false);
                }

                // When no edit type is set yet, it comes from the surface's first grid-option row,
                // falling back to Form when the surface has none.
                if (SurfaceAppGridEditTypeId <= 0)
                {
                    int type = (int)SurfaceGridEditType.Form;
                    
                    foreach (oSurfaceGridOptions o in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_"))
                    {
                        type = o.surfaceGridEditTypeId;
                        break;
                    }
                    
                    SurfaceAppGridEditTypeId = type;
                }
                #endregion
            }
            else
                this.Response.Redirect("/home", false);
        }
        catch (Exception _ex)
        {
            // Errors are logged under this method's name, and the response is redirected to /error
            // without ending the request.
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, _ex.Message, this.Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Changing the page size rebinds the grid at the page number held in the hidden field, using 0
    /// when that value is not a number.
    /// </summary>
    protected void ddSurfaceEntries_SelectedIndexChanged(object sender, EventArgs e)
    {
        int pageNum = 0;
        int.TryParse(txbPageNumber.Value,out pageNum);

        int entryCount = int.Parse(ddSurfaceEntries.SelectedValue);

        BindSurfaceGrid(pageNum,entryCount);
    }

}
