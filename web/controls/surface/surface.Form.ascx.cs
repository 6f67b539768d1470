/*
 * Fills the surface edit form for one surface item and then sets which tabs, wizard controls and
 * buttons are shown. PopulateSurfaceForm loads the surface's active field definitions in sequence
 * order, along with every stored value row for the item. It walks the definitions once, finds each
 * field's control on pnlSurfaceForm by its name (plus a fixed prefix or suffix), clears that
 * control, copies in the matching stored value and sets whether it is enabled. Along the way it
 * collects, in the shared string populatedFields, the parentId of each field that ended up holding
 * a value. A second pass over the definitions uses that string to script-expand the controlled
 * groups that contain data. Child-surface fields can copy template child items and save them,
 * which may first call PerformSave. Any exception is logged and the response is redirected to the
 * error page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using framework_business;
using framework_library;


    public partial class controls_surface_surface : ISurfaceBase
    {
        /// <summary>
        /// Editing is unlocked more widely for a new item, a clone, or an item whose wizard is not
        /// completed: in those cases every non-controlled field is enabled, including read-only
        /// ones. The exact rule is at the isEnabled lines below. Controls missing from the panel
        /// are skipped quietly, so a definition whose control is not on the panel has no effect.
        /// </summary>
        void PopulateSurfaceForm(oSurfaceItem _surfaceItem, bool isNew)
        {
            // Only the wizard branch near the end changes this. There it takes
            // SurfaceAppItem.isWizardCompleted and decides between the restricted wizard view and
            // the normal tab view.
            bool wizardCompleted = false;
            try
            {
                // Only active definitions of this item's surface are loaded, ordered by
                // "sequence". That order decides which control is filled first and the order of
                // the group ids passed to the expand script. Column names and their values are
                // each given as one comma-separated string, for example "surfaceId,isActive" with
                // "12,1".
                DataTable dtFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence");
                // Holds every stored value row of this item, ordered by recId. Each field type
                // below scans this list for rows whose surfaceFieldID equals the definition's
                // recId. Most types stop at the first match. MultiSelect, RadioButtonList,
                // txtMultiple and CheckBoxList go through every match, and ControlledLink keeps
                // the last one.
                ArrayList alValues = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");
                // The converted list is walked twice. The first walk fills the controls and the
                // second picks the groups to expand, so both walks see the same definitions in the
                // same order.
                ArrayList alSurfaceFields = utils.ConvertDataTableToListParallel(dtFields, typeof(oSurfaceField));
                // When there is no "user" session entry, the new oUser stays in place. Its default
                // userType is then what the access-level and wizard checks below compare against.
                oUser currentUser = new oUser();
                if (utils.verifySession("user"))
                    currentUser = (oUser)Session["user"];

                //For any fields that we need to maintain based on dependancies. 
                string populatedFields = "";
                //keeps a controlled list of the surface fields we need to loop through to set the form. 
                
                foreach (oSurfaceField oField in alSurfaceFields)
                {
                    // Group and Section containers are hidden when the user's type is below
                    // the field's access level. Their child fields are still filled further down.
                    if ((oField.surfaceFieldTypeId == pNums.FieldType.Group.GetHashCode()) || (oField.surfaceFieldTypeId == pNums.FieldType.Section.GetHashCode()))
                    {
                        // A container's wrapper is the control named "divf" plus the field name.
                        // When no such control exists, nothing changes for the container.
                        Control tabDiv = pnlSurfaceForm.FindControl("divf" + oField.surfaceFieldName);
                        if (tabDiv != null)
                            tabDiv.Visible = currentUser.userType >= oField.accessLevel;
                    }

                    // This is the baseline: a field is editable only when it is neither read-only
                    // nor controlled. Because the override on the next line requires
                    // !isControlled, a controlled field stays disabled whatever the item's state.
                    bool isEnabled = !oField.isReadOnly && !oField.isControlled;
                    // For a new item, a clone, or an unfinished wizard item, any non-controlled
                    // field becomes enabled. For example, a read-only but non-controlled field on
                    // a new item is editable, while the same field on a saved item with a
                    // completed wizard is disabled.
                    if(isNew || this.IsClone || !_surfaceItem.isWizardCompleted)
                        if (!oField.isControlled)
                            isEnabled = true;
                    // The stored type id is cast to FieldType. Types with no case here, such as
                    // Group, Section and Tab, pass through the switch without any control being
                    // touched.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), oField.surfaceFieldTypeId))
                    {
                        //LookupRelates
                        case pNums.FieldType.LookupRelates:
                            // A read-only LookupRelates field hides its "srt" control. That
                            // control is searched for across the whole user control, not only
                            // pnlSurfaceForm, and its labels are left unset.
                            if (oField.isReadOnly)
                            {
                                Control lblSpecialRepeater = this.FindControl("srt" + oField.surfaceFieldName);
                                if (lblSpecialRepeater != null)
                                    lblSpecialRepeater.Visible = false;
                            }
                            else
                            {
                                // hasSpecialData is set only when the related value is an image.
                                // The picture then stands in for the text, and the value label
                                // keeps whatever it held before.
                                bool hasSpecialData = false;
                                string specialLabel = string.Empty, specialValue = string.Empty;
                                // relationalSurface chooses the source of the label and value.
                                // "user" shows the last editor, "date" shows the last change time,
                                // and any other value is read as the id of a related surface.
                                if (oField.relationalSurface == "user")
                                {
                                    // The user looked up is updatedBy when it is positive, and
                                    // createdBy otherwise. For example, updatedBy 0 and createdBy
                                    // 7 query recId "7". If several rows came back, the last one
                                    // would supply the display.
                                    foreach (oUser _user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", ((_surfaceItem.updatedBy > 0) ? _surfaceItem.updatedBy : _surfaceItem.createdBy).ToString(), "", "pal_", true))
                                    {
                                        specialLabel = oField.surfaceFieldDisplay;
                                        specialValue = _user.userDisplay;
                                    }
                                }
                                else if (oField.relationalSurface == "date")
                                {
                                    // A date on or before 1 January 1901 counts as unset. The
                                    // updated date wins over the created date, so if only
                                    // dateCreated is set it is shown. If neither is set, label and
                                    // value stay empty. "{0:g}" gives the current culture's short
                                    // date and time.
                                    if (_surfaceItem.dateCreated > new DateTime(1901, 1, 1) || _surfaceItem.dateUpdated > new DateTime(1901, 1, 1))
                                    {
                                        specialLabel = oField.surfaceFieldDisplay;
                                        specialValue = string.Format("{0:g}", _surfaceItem.dateUpdated > new DateTime(1901, 1, 1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated);
                                    }
                                }
                                else
                                {
                                    // The image element for this field is the field name plus
                                    // "Div". It is reset to the placeholder first, so an item with
                                    // no related image shows the placeholder rather than an image
                                    // from an earlier bind.
                                    HtmlGenericControl imgPlaceholder = (HtmlGenericControl)pnlSurfaceForm.FindControl(oField.surfaceFieldName + "Div");
                                    if (imgPlaceholder != null)
                                    {
                                        string imgUrl = "/images/placeholder.png";
                                        imgPlaceholder.Style.Add("background-image", "url(" + imgUrl + ")");
                                    }
                                    // Related values are read for the item itself, or for
                                    // ParentSurfaceItemId when that is positive. A child form
                                    // therefore shows data from its parent item.
                                    int recidVal = _surfaceItem.recId; string recidValColumn = recidVal.ToString();
                                    if (ParentSurfaceItemId > 0) { recidVal = ParentSurfaceItemId; recidValColumn = recidVal.ToString(); }
                                    
                                    //get the addr 5, addr 6 fields
                                    foreach (oSurfaceField _field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", oField.relationalSurface.ToString() + "," + oField.relationalFields.ToString()))
                                    {
                                        // The label comes from the related field definition. These
                                        // are selected by surfaceId equal to relationalSurface and
                                        // recId equal to relationalFields. If more than one
                                        // matched, the last one would set the label.
                                        specialLabel = _field.surfaceFieldDisplay;
                                        //populate them
                                        foreach (oSurfaceFieldData _data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", oField.relationalSurface.ToString() + "," + oField.relationalFields.ToString() + "," + recidValColumn))
                                        {
                                            // The related field's type decides which value column
                                            // is read. Types not listed leave specialValue
                                            // unchanged, and with several data rows the last row
                                            // read wins.
                                            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _field.surfaceFieldTypeId))
                                            {
                                                case pNums.FieldType.Text:
                                                case pNums.FieldType.Note:
                                                case pNums.FieldType.txtMultiple:
                                                    // All three text-like types keep their value in the
                                                    // char column.
                                                    specialValue = _data.surfaceFieldValueChar;
                                                    break;
                                                case pNums.FieldType.Number:
                                                    // The number is shown with ToString, so a stored 0
                                                    // appears as "0", not as an empty string.
                                                    specialValue = _data.surfaceFieldValueNum.ToString();
                                                    break;
                                                case pNums.FieldType.Decimal:
                                                    specialValue = _data.surfaceFieldValueDecimal.ToString();
                                                    break;
                                                case pNums.FieldType.Date:
                                                    // ToShortDateString uses the current culture's short
                                                    // date pattern, so the text changes with the server
                                                    // culture.
                                                    specialValue = _data.surfaceFieldValueDate.ToShortDateString();
                                                    break;
                                                case pNums.FieldType.DropDown:
                                                    // specialValue is cleared first, so a lookup id with
                                                    // no matching lookup row gives an empty value.
                                                    // Otherwise the first lookup's display is taken and
                                                    // the inner loop stops.
                                                    specialValue = "";
                                                    foreach (oSurfaceLookup _item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _data.surfaceFieldLookupID.ToString()))
                                                    {
                                                        specialValue = _item.display;
                                                        break;
                                                    }
                                                    break;
                                                // An image-type value paints the placeholder
                                                // element, if present, with the uploaded file. It
                                                // also sets hasSpecialData, which stops the value
                                                // label from being overwritten below.
                                                case pNums.FieldType.Image:
                                                    if (imgPlaceholder != null)
                                                    {
                                                        string imgUrl = "/upload/surface/" + _data.surfaceFieldValueChar;
                                                        imgPlaceholder.Style.Add("background-image", "url(" + imgUrl + ")");
                                                    }
                                                    hasSpecialData = true;
                                                    break;
                                            }
                                        }

                                    }
                                }


                                // These labels are searched for on pnlSurfaceView, not on
                                // pnlSurfaceForm. The label text is written whenever the label
                                // exists, even when it is empty.
                                Label lblSpecialLabel = (Label)pnlSurfaceView.FindControl("lbl" + oField.surfaceFieldName + "Label");
                                if (lblSpecialLabel != null)
                                    lblSpecialLabel.Text = specialLabel;
                                if (!hasSpecialData)
                                {
                                    Label lblSpecialValue = (Label)pnlSurfaceView.FindControl("lbl" + oField.surfaceFieldName + "Value");
                                    if (lblSpecialValue != null)
                                        lblSpecialValue.Text = specialValue;
                                }
                            }
                            break;
                        case pNums.FieldType.Text:
                            {
                                // The text box is cleared first, so when no stored row matches, no
                                // text is left over from an earlier bind. After that, the first
                                // matching row's char value is copied in.
                                TextBox txtText = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                if (txtText != null)
                                {
                                    txtText.Text = "";
                                    foreach (oSurfaceFieldData _item in alValues)                                {
                                        if (oField.recId == _item.surfaceFieldID) {
                                            txtText.Text = _item.surfaceFieldValueChar;
                                            break;
                                        }
                                    }
                                    // Enabled is applied after the value is set. A non-empty text
                                    // then adds "|parentId|" to populatedFields. The bars keep ids
                                    // apart, so parent 1 does not match inside "|12|".
                                    txtText.Enabled = isEnabled;
                                    //CHECK IF THE PARENT TAB NEEDS TO B EEXPANDED 
                                    if (txtText.Text != "" && !populatedFields.Contains("|" + oField.parentId + "|"))
                                        populatedFields += "|" + oField.parentId + "|";
                                    else {   }
                                }
                                break;
                            }
                        case pNums.FieldType.Number:
                            {
                                TextBox txtNumber = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                if (txtNumber != null)
                                {
                                    // A controlled number shows the next value after
                                    // controlledValue. For example, "41" shows 42, and an empty or
                                    // unparsable value parses to 0 and shows 1. The box is
                                    // disabled here as well.
                                    if (oField.isControlled)
                                    {
                                        int controlledNum = 0;
                                        int.TryParse(oField.controlledValue, out controlledNum);
                                        controlledNum++;
                                        txtNumber.Enabled = false;
                                        txtNumber.Text = controlledNum.ToString();
                                    }
                                    else
                                    {
                                        // A non-controlled number starts empty, so if no stored
                                        // row matches, the box is left empty.
                                        txtNumber.Text = "";
                                    }

                                    // This comes down to !IsClone || !isControlled. A stored value
                                    // replaces the starting text except for a controlled number on
                                    // a clone, where the freshly incremented value is kept.
                                    if (!this.IsClone || (this.IsClone && !oField.isControlled))
                                    {
                                        foreach (oSurfaceFieldData _item in alValues)
                                        {
                                            if (oField.recId == _item.surfaceFieldID)
                                            {
                                                // The numeric column is shown with ToString, so a
                                                // stored 0 gives "0". That counts as non-empty and
                                                // marks the parent below.
                                                txtNumber.Text = _item.surfaceFieldValueNum.ToString();
                                                break;
                                            }
                                        }
                                    }
                                    // For a controlled field this is false, just like the earlier
                                    // explicit disable. For other fields it follows the rule set
                                    // at the top of the loop.
                                    txtNumber.Enabled = isEnabled;
                                    //CHECK IF THE PARENT TAB NEEDS TO B EEXPANDED 
                                    if (txtNumber.Text != "" && !populatedFields.Contains("|" + oField.parentId + "|"))
                                        populatedFields += "|" + oField.parentId + "|";
                                    else
                                    {
                                    }
                                }
                                break;
                            }
                        case pNums.FieldType.Decimal:
                            {
                                // Decimal values go through utils.returnFormattedDecimal with
                                // false. Only the first matching row is used, and an unmatched
                                // field stays empty.
                                TextBox txtDecimal = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                if (txtDecimal != null)
                                {
                                    txtDecimal.Text = "";
                                    foreach (oSurfaceFieldData _item in alValues)                                {
                                        if (oField.recId == _item.surfaceFieldID)                                    {
                                            txtDecimal.Text = utils.returnFormattedDecimal(Convert.ToString(_item.surfaceFieldValueDecimal), false);
                                            break;
                                        }
                                    }
                                    txtDecimal.Enabled = isEnabled;
                                    // Any non-empty formatted decimal, including a formatted zero,
                                    // marks the parent id in populatedFields.
                                    if (txtDecimal.Text != "" && !populatedFields.Contains("|" + oField.parentId + "|"))
                                        populatedFields += "|" + oField.parentId + "|";
                                    else
                                    {
                                    }
                                }
                                break;
                            }
                        case pNums.FieldType.DropDown:
                            {
                                // A drop-down field can come with two optional controls found by
                                // naming convention: a reason text box ("reason" + name) and a
                                // required validator ("req" + name).
                                DropDownList ddDropdown = (DropDownList)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                TextBox txtReason = ((TextBox)pnlSurfaceForm.FindControl("reason" + oField.surfaceFieldName));
                                RequiredFieldValidator reqRD = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + oField.surfaceFieldName);
                                if (ddDropdown != null)
                                {
                                    // SelectedIndex -1 clears any earlier selection before the
                                    // items are rebound and the stored value is applied.
                                    ddDropdown.SelectedIndex = -1;
                                    // A non-empty relationalObject other than "0" names a type in
                                    // oModule's assembly. The list is filled from that type's full
                                    // table. The oModule row with that objectName supplies the
                                    // value and text column names, and if several rows match, the
                                    // last one's columns are used.
                                    if (oField.relationalObject.Length > 0 && oField.relationalObject != "0")
                                    {
                                        Type type = typeof(oModule).Assembly.GetType(oField.relationalObject);

                                        foreach (DataRow _mod in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "objectName", oField.relationalObject).Rows)
                                        {
                                            DataTable dtLookup = xData.GetTypedByCriteriaSpecificTable("recId", type);
                                            ddDropdown.DataSource = dtLookup;
                                            ddDropdown.DataValueField = _mod["valueField"].ToString();
                                            ddDropdown.DataTextField = _mod["displayField"].ToString();
                                        }
                                        ddDropdown.DataBind();
                                        // "Select" with value "0" is inserted after binding, so it
                                        // always sits at index 0 above the bound rows. Value "0"
                                        // later means nothing is chosen.
                                        ddDropdown.Items.Insert(0, new ListItem("Select", "0"));
                                    }
                                    // Relational lists keep their chosen value in the char column,
                                    // and lookup-based lists keep it in surfaceFieldLookupID. A
                                    // value that is not among the items leaves the list with no
                                    // selection.
                                    if (alValues != null && alValues.Count > 0)
                                    {
                                        foreach (oSurfaceFieldData _item in alValues)
                                        {
                                            if (oField.recId == _item.surfaceFieldID)
                                            {
                                                if (oField.relationalObject.Length > 0 && oField.relationalObject != "0")
                                                {
                                                    if (ddDropdown.Items.FindByValue(_item.surfaceFieldValueChar.ToString()) != null)
                                                        ddDropdown.SelectedValue = _item.surfaceFieldValueChar.ToString();
                                                    else {  }
                                                }
                                                else
                                                {
                                                    if (ddDropdown.Items.FindByValue(_item.surfaceFieldLookupID.ToString()) != null)
                                                        ddDropdown.SelectedValue = _item.surfaceFieldLookupID.ToString();
                                                    // The reason box shows the stored char text. It
                                                    // stays visible only while the selected lookup's
                                                    // category has at least one lookup that wants a
                                                    // reason. It is enabled only when the selected
                                                    // lookup itself wants one.
                                                    if (txtReason != null)
                                                    {
                                                        txtReason.Text = _item.surfaceFieldValueChar;

                                                        foreach (oSurfaceLookup _lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _item.surfaceFieldLookupID.ToString()))
                                                        {
                                                            // This checks whether any lookup in the selected
                                                            // lookup's category has wantsReason set. That
                                                            // decides whether a reason box is shown at all for
                                                            // this value.
                                                            ArrayList reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", _lookup.categoryId + ",1");
                                                            if (reasonLookups != null && reasonLookups.Count > 0)
                                                            {
                                                                txtReason.Visible = true;
                                                                if (_lookup.wantsReason)
                                                                {
                                                                    txtReason.Enabled = true;
                                                                    // Only ControlToValidate is pointed at the reason
                                                                    // box here. The validator's Enabled flag is not
                                                                    // changed in this branch.
                                                                    if (reqRD != null)
                                                                        reqRD.ControlToValidate = txtReason.ID;
                                                                }
                                                                else
                                                                {
                                                                    txtReason.Enabled = false;
                                                                    // A lookup that does not want a reason leaves the
                                                                    // box visible but disabled and empty, so the stored
                                                                    // reason text loaded above is dropped from the form.
                                                                    txtReason.Text = "";
                                                                }
                                                            }
                                                            else
                                                                txtReason.Visible = false;
                                                        }

                                                    }
                                                }
                                                // The scan stops at the first value row for this
                                                // field, so later duplicates are ignored.
                                                break;
                                            }
                                        }
                                    }
                                    else if (txtReason != null)
                                    {
                                        // This branch runs only when the item has no stored values
                                        // at all. If the item has values but none for this field,
                                        // the reason box keeps its earlier state. Here visibility
                                        // comes from the field's own lookupCategory.
                                        txtReason.Enabled = false;
                                        ArrayList reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", oField.lookupCategory + ",1");
                                        if (reasonLookups != null && reasonLookups.Count > 0)
                                            txtReason.Visible = true;
                                        else
                                            txtReason.Visible = false;
                                    }

                                    // When the list is disabled, its reason box is disabled too,
                                    // even if the selected lookup wants a reason.
                                    ddDropdown.Enabled = isEnabled;
                                    if (txtReason != null && !ddDropdown.Enabled)
                                        txtReason.Enabled = false;


                                    // For this one field name, SetPatientType is called with the
                                    // same name after the list is filled and selected.
                                    if (oField.surfaceFieldName == "PatientType_PatientType_PatientType") //Special hack for Billing Type
                                        SetPatientType("PatientType_PatientType_PatientType");



                                    // The parent is marked only when a real item is selected:
                                    // something with an index, and not the inserted "Select" entry
                                    // with value "0".
                                    if (ddDropdown.SelectedItem != null && ddDropdown.SelectedIndex != -1 && ddDropdown.SelectedValue != "0" && !populatedFields.Contains("|" + oField.parentId + "|"))
                                        populatedFields += "|" + oField.parentId + "|";
                                    else
                                    {
                                    }
                                }

                                break;
                            }
                        case pNums.FieldType.MultiSelect:
                            {
                                // Filled the same way as a relational drop-down, but no "Select"
                                // item is inserted. Without a relationalObject, the existing items
                                // are kept.
                                ListBox multiSelect = (ListBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                if (multiSelect != null)
                                {
                                    if (oField.relationalObject.Length > 0 && oField.relationalObject != "0")
                                    {
                                        Type type = typeof(oModule).Assembly.GetType(oField.relationalObject);

                                        foreach (DataRow _mod in xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "objectName", oField.relationalObject).Rows)
                                        {
                                            DataTable dtLookup = xData.GetTypedByCriteriaSpecificTable("recId", type);
                                            multiSelect.DataSource = dtLookup;
                                            multiSelect.DataValueField = _mod["valueField"].ToString();
                                            multiSelect.DataTextField = _mod["displayField"].ToString();
                                        }
                                        multiSelect.DataBind();
                                    }

                                    // The selection is cleared before stored values are applied,
                                    // so the list shows only this item's choices.
                                    multiSelect.ClearSelection();
                                    if (alValues != null && alValues.Count > 0)
                                    {
                                        foreach (oSurfaceFieldData _item in alValues)
                                        {
                                            if (oField.recId == _item.surfaceFieldID) {
                                                // Values are comma-separated item values. For
                                                // example, "3,8" selects the items valued "3" and
                                                // "8", and values not in the list are ignored. Every
                                                // matching row is applied, not just the first.
                                                string[] arrLookup = _item.surfaceFieldValueChar.ToString().Split(new char[] { ',' });
                                                for (int i = 0; i < arrLookup.Length; i++)
                                                {
                                                    string recIdStr = arrLookup[i];
                                                    foreach (ListItem li in multiSelect.Items)
                                                    {
                                                        if (li.Value == recIdStr)
                                                        {
                                                            li.Selected = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    multiSelect.Enabled = isEnabled;
                                    // The parent is marked when at least one item ends up
                                    // selected, whether by stored values or by a bound default.
                                    if (multiSelect.GetSelectedIndices().Count() > 0)
                                    {
                                        if (!populatedFields.Contains("|" + oField.parentId + "|"))
                                            populatedFields += "|" + oField.parentId + "|";
                                        else { }
                                    }
                                }
                                break;
                            }
                        case pNums.FieldType.Date:
                            {
                                TextBox txtDatepicker = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                if (txtDatepicker != null)
                                {
                                    // Dates use "dd/MM/yyyy", or "MMMM yyyy" for month-type
                                    // fields. A defaultToCurrent field starts with today in that
                                    // format, and any other date field starts empty.
                                    string dateFormat = "dd/MM/yyyy";
                                    if (oField.surfaceDateTypeId == pNums.SurfaceDateType.month.GetHashCode())
                                        dateFormat = "MMMM yyyy";
                                    if (oField.defaultToCurrent)
                                        txtDatepicker.Text = DateTime.Now.ToString(dateFormat);
                                    else
                                        txtDatepicker.Text = "";

                                    // This comes down to !IsClone || !defaultToCurrent. On a
                                    // clone, a default-to-current date keeps today instead of the
                                    // stored date.
                                    if (!this.IsClone || (this.IsClone && !oField.defaultToCurrent))
                                    {
                                        foreach (oSurfaceFieldData _item in alValues)
                                        {
                                            if (oField.recId == _item.surfaceFieldID)
                                            {
                                                // Only a stored row marks the parent. A date showing
                                                // today purely from defaultToCurrent does not expand
                                                // its group.
                                                txtDatepicker.Text = _item.surfaceFieldValueDate.ToString(dateFormat);
                                                if (txtDatepicker.Text != "" && !populatedFields.Contains("|" + oField.parentId + "|"))
                                                    populatedFields += "|" + oField.parentId + "|";
                                                else
                                                {
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    // Enabled is set whenever the box exists, whether or not a
                                    // stored value was found.
                                    txtDatepicker.Enabled = isEnabled;
                                }
                                else
                                {
                                }
                                break;
                            }
                        case pNums.FieldType.Checkbox:
                            {
                                // The checkbox is unchecked first, then takes the first matching
                                // row's boolean. Only a checked box marks the parent.
                                CheckBox chkCheckbox = (CheckBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                if (chkCheckbox != null)
                                {
                                    chkCheckbox.Checked = false;

                                    foreach (oSurfaceFieldData _item in alValues)
                                    {
                                        if (oField.recId == _item.surfaceFieldID)
                                        {
                                            chkCheckbox.Checked = _item.surfaceFieldValueBool;
                                            break;
                                        }
                                    }
                                    chkCheckbox.Enabled = isEnabled;
                                    if (chkCheckbox.Checked && !populatedFields.Contains("|" + oField.parentId + "|"))
                                        populatedFields += "|" + oField.parentId + "|";
                                    else
                                    {
                                    }
                                }
                                break;
                            }
                        case pNums.FieldType.Children:
                            {
                                // A child-surface field needs the "div" + name element. Its grid,
                                // compare and single-form panels are optional, and their ids
                                // combine the surface id and field name, for example
                                // "pnlSurfaceGrid_5_Items".
                                HtmlGenericControl divControl = (HtmlGenericControl)pnlSurfaceForm.FindControl("div" + oField.surfaceFieldName);
                                Panel pnlGrid = null, pnlCompare = null, pnlForm = null;
                                if (pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + oField.surfaceId + "_" + oField.surfaceFieldName) != null)
                                    pnlGrid = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + oField.surfaceId + "_" + oField.surfaceFieldName);
                                if (pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + oField.surfaceId + "_" + oField.surfaceFieldName) != null)
                                    pnlCompare = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + oField.surfaceId + "_" + oField.surfaceFieldName);
                                if (pnlSurfaceForm.FindControl("pnlSurfaceForm_" + oField.surfaceId + "_" + oField.surfaceFieldName) != null)
                                    pnlForm = (Panel)pnlSurfaceForm.FindControl("pnlSurfaceForm_" + oField.surfaceId + "_" + oField.surfaceFieldName);


                                if (divControl != null)
                                {
                                    DataTable dtMultiselectretrieve = new DataTable();
                                    int relatedSurfaceId = 0;
                                    oSurface _childSurface = new oSurface();
                                    // Here relationalSurface is a surface name. The first surface
                                    // with that name is used. With no match, relatedSurfaceId
                                    // stays 0 and nothing is bound.
                                    foreach (oSurface _Surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", oField.relationalSurface))
                                    {
                                        relatedSurfaceId = _Surface.recId;
                                        _childSurface = _Surface;
                                        break;
                                    }
                                    if (relatedSurfaceId > 0)
                                    {
                                        int rowLimit = 0;
                                        // relationalValues doubles as the row limit. Non-numeric
                                        // text parses to 0, and the value "1" also switches on the
                                        // single-form panel further down.
                                        int.TryParse(oField.relationalValues, out rowLimit);

                                        // The procedure's parameters are added in this order:
                                        // SurfaceID, ParentSurfaceItemId (this item's recId) and
                                        // RowLimit. Each result row carries an itemID column,
                                        // which the copying and single-form steps read.
                                        List<oDynamicParam> parms = new List<oDynamicParam>();
                                        oDynamicParam param = new oDynamicParam();
                                        param.paramDisplayName = "SurfaceID";
                                        param.paramObject = relatedSurfaceId;
                                        parms.Add(param);

                                        oDynamicParam param3 = new oDynamicParam();
                                        param3.paramDisplayName = "ParentSurfaceItemId";
                                        param3.paramObject = _surfaceItem.recId;
                                        parms.Add(param3);

                                        oDynamicParam param2 = new oDynamicParam();
                                        param2.paramDisplayName = "RowLimit";
                                        param2.paramObject = rowLimit;
                                        parms.Add(param2);
                                        

                                        dtMultiselectretrieve = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", parms);


                                        // Template children are copied only for a defaultToCurrent
                                        // field. That happens either when this item has no
                                        // children yet, or when it is new (recId 0) and the query
                                        // returned rows. Those rows are then the unparented
                                        // templates.
                                        if ((dtMultiselectretrieve.Rows.Count == 0 && oField.defaultToCurrent) || (_surfaceItem.recId == 0 && oField.defaultToCurrent && dtMultiselectretrieve.Rows.Count > 0))
                                        {
                                            DataTable dtTemplateRows = new DataTable();
                                            int createdBy = 0;
                                            if (utils.verifySession("user"))
                                                createdBy = ((oUser)Session["user"]).recId;

                                            // All field definitions of the child surface are
                                            // loaded. When values are copied, they are used to
                                            // find the field named "ParentSurfaceItemId".
                                            ArrayList al = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", relatedSurfaceId.ToString());
                                            // With no existing children, templates are fetched as
                                            // child rows whose parent id is 0. That query passes
                                            // no RowLimit parameter.
                                            if (dtMultiselectretrieve.Rows.Count == 0)
                                            {
                                                parms = new List<oDynamicParam>();
                                                param = new oDynamicParam();
                                                param.paramDisplayName = "SurfaceID";
                                                param.paramObject = relatedSurfaceId;
                                                parms.Add(param);

                                                param3 = new oDynamicParam();
                                                param3.paramDisplayName = "ParentSurfaceItemId";
                                                param3.paramObject = 0;
                                                parms.Add(param3);


                                                dtTemplateRows = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", parms);
                                            }
                                            else
                                                dtTemplateRows = dtMultiselectretrieve.Copy();

                                            // The parent must have an id before copies can point
                                            // at it. When SurfaceAppItemId is 0, or on a clone,
                                            // PerformSave(false, true) runs first. If it returns
                                            // false, the whole method returns, skipping
                                            // attachments, notes, group expansion and button
                                            // setup.
                                            if (SurfaceAppItemId == 0 || IsClone)
                                                if (!PerformSave(false, true))
                                                    return;

                                            // Each template row gets a new active child item on
                                            // the child surface, with its wizard not completed.
                                            // The id that SaveTyped returns becomes the item's
                                            // recId and is used to link the copied values.
                                            foreach (DataRow linkedRow in dtTemplateRows.Rows)
                                            {
                                                string _itemID= linkedRow["itemID"].ToString();
                                                oSurfaceItem _item = new oSurfaceItem();
                                                _item.createdBy = createdBy;
                                                _item.dateCreated = DateTime.Now;
                                                _item.isActive = true;
                                                _item.isDeleted = false;
                                                _item.isWizardCompleted = false;
                                                _item.lastTabCompleted = 0;
                                                _item.surfaceId = relatedSurfaceId;

                                                _item.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), _item);

                                                //get the values for the related item
                                                foreach (oSurfaceFieldData _data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId", _itemID))
                                                {
                                                    // Each value row of the template item is saved again
                                                    // with recId 0 and the new child item's id. Its
                                                    // other values are carried over unchanged.
                                                    _data.recId = 0;
                                                    _data.surfaceItemId = _item.recId;
                                                    foreach (oSurfaceField _field in al)
                                                    {
                                                        if (_field.recId == _data.surfaceFieldID)
                                                        {
                                                            // The child's "ParentSurfaceItemId" value is set to
                                                            // SurfaceAppItemId, which links the copy to the item
                                                            // being edited.
                                                            if (_field.surfaceFieldName == "ParentSurfaceItemId")
                                                                _data.surfaceFieldValueNum = this.SurfaceAppItemId;

                                                            break;
                                                        }
                                                    }
                                                    _data.recId = xData.SaveTyped("recId", typeof(oSurfaceFieldData), _data);
                                                }
                                            }
                                            // The children are read again, this time using
                                            // SurfaceAppItemId as the parent and with no RowLimit,
                                            // so the grid and form below see the newly saved
                                            // copies.
                                            parms = new List<oDynamicParam>();
                                            param = new oDynamicParam();
                                            param.paramDisplayName = "SurfaceID";
                                            param.paramObject = relatedSurfaceId;
                                            parms.Add(param);

                                            param3 = new oDynamicParam();
                                            param3.paramDisplayName = "ParentSurfaceItemId";
                                            param3.paramObject = this.SurfaceAppItemId;
                                            parms.Add(param3);

                                            dtMultiselectretrieve = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", parms);

                                        }

                                        // Only Repeaters that are direct children of the grid
                                        // panel are bound to the rows. Repeaters nested deeper are
                                        // not reached.
                                        if(pnlGrid != null)
                                        {
                                            foreach (Control childControl in pnlGrid.Controls)
                                            {
                                                if (childControl.GetType() == typeof(Repeater))
                                                {
                                                    Repeater repChildren = (Repeater)childControl;
                                                    repChildren.DataSource = dtMultiselectretrieve;
                                                    repChildren.DataBind();
                                                }
                                            }
                                            // A comparable field with a compare panel calls
                                            // BindCompareDropdowns for the child surface. It then
                                            // shows the compare panel and hides the grid.
                                            if(oField.isComparable && pnlCompare != null)
                                            {
                                                BindCompareDropdowns(_childSurface, oField.surfaceFieldName);
                                                pnlCompare.Visible = true;
                                                pnlGrid.Visible = false;
                                            }
                                        }
                                        // For a single-form child, the first row's itemID is
                                        // loaded and passed to PopulateSurfaceView with true. If
                                        // that item is not found, an empty oSurfaceItem is passed
                                        // instead.
                                        if (oField.relationalValues == "1" && pnlForm != null)
                                        {
                                            pnlForm.Visible = true;
                                            if (dtMultiselectretrieve.Rows.Count > 0)
                                            {
                                                int relatedItemId = dtMultiselectretrieve.Rows[0].Field<int>("itemID");
                                                oSurfaceItem _item = new oSurfaceItem();
                                                foreach (oSurfaceItem _itm in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", relatedItemId.ToString()))
                                                    _item = _itm;
                                                PopulateSurfaceView(_item, true);
                                            }
                                        }
                                    }
                                    // The parent is marked when any child rows exist, whether they
                                    // were read directly or created from templates above.
                                    if (dtMultiselectretrieve != null && dtMultiselectretrieve.Rows.Count > 0)
                                    {
                                        if (!populatedFields.Contains("|" + oField.parentId + "|"))
                                            populatedFields += "|" + oField.parentId + "|";
                                        else { }
                                    }
                                }
                                break;
                            }
                        case pNums.FieldType.RadioButtonList:
                            {
                                // The selection is cleared first. The reason box is emptied and
                                // disabled, and shown only if the field's lookupCategory has a
                                // lookup that wants a reason.
                                RadioButtonList rbListRadio = (RadioButtonList)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                TextBox txtReason = ((TextBox)pnlSurfaceForm.FindControl("reason" + oField.surfaceFieldName));
                                RequiredFieldValidator reqRD = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + oField.surfaceFieldName);
                                if (rbListRadio != null)
                                {
                                    rbListRadio.SelectedIndex = -1;
                                    if (txtReason != null) {
                                        txtReason.Text = "";
                                        txtReason.Enabled = false;
                                        ArrayList reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", oField.lookupCategory + ",1");
                                        if (reasonLookups != null && reasonLookups.Count > 0)
                                            txtReason.Visible = true;
                                        else
                                            txtReason.Visible = false;
                                    }
                                    // Unlike most types, the scan here does not stop at the first
                                    // match. Each matching value row is applied, and the last one
                                    // decides the selection.
                                    if (alValues != null && alValues.Count > 0)
                                    {
                                        foreach (oSurfaceFieldData _item in alValues)
                                        {
                                            if (oField.recId == _item.surfaceFieldID)
                                            {
                                                // A lookup id of 0 counts as no answer, so the reset
                                                // selection and the disabled, empty reason box stay
                                                // as they are.
                                                if (_item.surfaceFieldLookupID.ToString() != "0")
                                                {
                                                    if (rbListRadio.Items.FindByValue(_item.surfaceFieldLookupID.ToString()) != null)
                                                        rbListRadio.SelectedValue = _item.surfaceFieldLookupID.ToString();
                                                    // For this one radio list, the injury-on-duty
                                                    // section is shown only when "Yes" is selected, and
                                                    // the medical-aid section is shown otherwise. Both
                                                    // UpdatePanels are then refreshed so a partial
                                                    // postback redraws them.
                                                    if(rbListRadio.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty")
                                                    {
                                                        Control DivInjuryOnDuty = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                                        if (DivInjuryOnDuty != null)
                                                            DivInjuryOnDuty.Visible = rbListRadio.SelectedItem != null && rbListRadio.SelectedItem.Text == "Yes";

                                                        Control DivMedicalAid = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                                        if (DivMedicalAid != null)
                                                            DivMedicalAid.Visible = rbListRadio.SelectedItem == null || rbListRadio.SelectedItem.Text != "Yes";

                                                        UpdatePanel upEmployerDetailsInjuryonDuty = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                                        if (upEmployerDetailsInjuryonDuty != null)
                                                            upEmployerDetailsInjuryonDuty.Update();
                                                        UpdatePanel upMedicalAidIfapplicable = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                                        if (upMedicalAidIfapplicable != null)
                                                            upMedicalAidIfapplicable.Update();
                                                    }
                                                        



                                                    if (txtReason != null)
                                                    {
                                                        txtReason.Text = "";
                                                        // The stored char text is the reason. It is then
                                                        // shown, enabled or hidden according to the selected
                                                        // lookup and its category, as in the drop-down case.
                                                        txtReason.Text = _item.surfaceFieldValueChar;

                                                        foreach (oSurfaceLookup _lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _item.surfaceFieldLookupID.ToString()))
                                                        {
                                                            ArrayList reasonLookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId,wantsReason", _lookup.categoryId + ",1");
                                                            if (reasonLookups != null && reasonLookups.Count > 0)
                                                            {
                                                                txtReason.Visible = true;
                                                                if (_lookup.wantsReason)
                                                                {
                                                                    txtReason.Enabled = true;
                                                                    // The validator is switched on and pointed at the
                                                                    // reason box only for a required field. For a field
                                                                    // that is not required, it is switched off.
                                                                    if (reqRD != null)
                                                                        if (oField.required)
                                                                        {
                                                                            reqRD.ControlToValidate = txtReason.ID;
                                                                            reqRD.Enabled = true;
                                                                        }
                                                                        else
                                                                            reqRD.Enabled = false;
                                                                }
                                                                else
                                                                    txtReason.Enabled = false;
                                                            }
                                                            else
                                                                txtReason.Visible = false;
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }

                                    // An auto-postback list calls
                                    // SetToggleViewActionVisibilityRadioButtonList after the
                                    // stored value is selected, so the call sees the loaded
                                    // selection.
                                    if (rbListRadio.AutoPostBack)
                                        SetToggleViewActionVisibilityRadioButtonList(rbListRadio);

                                    // As with drop-downs, when the list is disabled its reason box
                                    // is disabled too.
                                    rbListRadio.Enabled = isEnabled;
                                    if (txtReason != null && !rbListRadio.Enabled)
                                        txtReason.Enabled = false;

                                    // Any selected item marks the parent. A reset list with
                                    // nothing selected does not.
                                    if (rbListRadio.SelectedItem != null && !populatedFields.Contains("|" + oField.parentId + "|"))
                                        populatedFields += "|" + oField.parentId + "|";
                                    else
                                    {
                                    }
                                }
                                break;
                            }
                        case pNums.FieldType.Note:
                            {
                                // Notes use an HtmlTextArea, so the text goes in Value and editing
                                // is turned off through Disabled, the inverse of isEnabled.
                                HtmlTextArea txtTextarea = (HtmlTextArea)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                if (txtTextarea != null)
                                {
                                    txtTextarea.Value = "";
                                    foreach (oSurfaceFieldData _item in alValues)
                                    {
                                        if (oField.recId == _item.surfaceFieldID)
                                        {
                                            txtTextarea.Value = _item.surfaceFieldValueChar;
                                            break;
                                        }
                                    }
                                    txtTextarea.Disabled = !isEnabled;
                                    if (txtTextarea.Value != "" && !populatedFields.Contains("|" + oField.parentId + "|"))
                                        populatedFields += "|" + oField.parentId + "|";
                                    else
                                    {
                                    }
                                }
                                break;
                            }
                        case pNums.FieldType.Currency:
                            {
                                // In a matching row, a non-zero decimal is formatted into the box
                                // first. A non-empty char value then replaces it and ends the
                                // scan. For example, decimal 0 with char "" leaves the box empty
                                // and the scan goes on to later rows.
                                TextBox txtTextOnly = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                if (txtTextOnly != null)
                                {
                                    txtTextOnly.Text = "";
                                    foreach (oSurfaceFieldData _item in alValues)
                                    {
                                        if (oField.recId == _item.surfaceFieldID)
                                        {
                                            if (_item.surfaceFieldValueDecimal != 0)
                                                txtTextOnly.Text = utils.returnFormattedDecimal(Convert.ToString(_item.surfaceFieldValueDecimal), false);
                                            if (_item.surfaceFieldValueChar != string.Empty)
                                            {
                                                txtTextOnly.Text = _item.surfaceFieldValueChar;
                                                break;
                                            }
                                            
                                        }
                                    }
                                    txtTextOnly.Enabled = isEnabled;
                                    if (txtTextOnly.Text != "" && !populatedFields.Contains("|" + oField.parentId + "|"))
                                        populatedFields += "|" + oField.parentId + "|";
                                    else
                                    {
                                    }
                                }
                                break;
                            }
                        case pNums.FieldType.txtMultiple:
                            {
                                // foundAutoField ends the clearing loop at the first numbered box
                                // that does not exist.
                                bool foundAutoField = false;
                                int multipleNumberCount = 0;


                                // txtMultiple parts are numbered textboxes, name + 1, 2, and so on.
                                // All existing ones are cleared, up to 49, stopping at the first
                                // gap.
                                do
                                {
                                    foundAutoField = false;
                                    multipleNumberCount++;
                                    TextBox txtText = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName + multipleNumberCount);
                                    if (txtText != null)
                                    {
                                        txtText.Text = "";
                                        foundAutoField = true;
                                    }

                                } while (foundAutoField && multipleNumberCount < 50);


                                // Each matching value row is split and applied by position, and
                                // cnt restarts at 1 for each row. Numbered boxes beyond the number
                                // of parts keep whatever Enabled state they had.
                                foreach (oSurfaceFieldData _item in alValues)
                                {
                                    if (oField.recId == _item.surfaceFieldID)
                                    {
                                        int cnt = 0;
                                        // Parts are joined with "~|~". Each part carries its index
                                        // as its second character and its text from the fourth
                                        // character on. A part is only used when that index
                                        // matches its position. For example, "[2]abc" at position
                                        // 2 gives "abc". Only single-digit indexes can match, and
                                        // parts shorter than three characters are skipped.
                                        string[] parts = _item.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                        for (int i = 0; i < parts.Length; i++)
                                        {
                                            string part = parts[i];
                                            cnt++;
                                            TextBox txtTextAuto = (TextBox)pnlSurfaceForm.FindControl(oField.surfaceFieldName + cnt);
                                            // The part's text is written only when the box exists,
                                            // the part is longer than two characters and its index
                                            // character matches the position.
                                            if (txtTextAuto != null && part.Length > 2 && part.Substring(1, 1) == cnt.ToString())
                                            {
                                                txtTextAuto.Text = part.Substring(3);
                                                if (txtTextAuto.Text != "" && !populatedFields.Contains("|" + oField.parentId + "|"))
                                                    populatedFields += "|" + oField.parentId + "|";
                                            }

                                            // Enabled is set on every existing box reached by a
                                            // part, whether or not that part's text was used.
                                            if (txtTextAuto != null)
                                                txtTextAuto.Enabled = isEnabled;
                                        }

                                    }
                                }
                                break;
                            }
                        case pNums.FieldType.CheckBoxList:
                            {
                                // alternateView uses a real CheckBoxList. Otherwise the field is a
                                // Panel holding one CheckBox per option, each of which may have a
                                // companion "Text" box.
                                if (oField.alternateView)
                                {
                                    CheckBoxList chkCheckboxGroup = (CheckBoxList)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                    if (chkCheckboxGroup != null)
                                    {
                                        // SelectedIndex -1 clears all checks before the stored ids
                                        // are applied.
                                        chkCheckboxGroup.SelectedIndex = -1;

                                        if (alValues != null && alValues.Count > 0)
                                        {
                                            foreach (oSurfaceFieldData _item in alValues)
                                            {
                                                if (oField.recId == _item.surfaceFieldID && _item.surfaceFieldValueChar.ToString() != "")
                                                {
                                                    // Entries are joined with "~|~". Each entry is a
                                                    // lookup id, optionally followed by "~R~" and extra
                                                    // text. For example, "4~R~other~|~9" checks items
                                                    // "4" and "9", and this view ignores the "other"
                                                    // text.
                                                    string[] arrLookup = _item.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                                    for (int i = 0; i < arrLookup.Length; i++)
                                                    {
                                                        string lookupRecId = arrLookup[i];
                                                        string justID = "";

                                                        if (lookupRecId.IndexOf("~R~") >= 0)
                                                            justID = lookupRecId.Substring(0, lookupRecId.IndexOf("~R~"));
                                                        else
                                                            justID = lookupRecId;

                                                        if (chkCheckboxGroup.Items.FindByValue(justID) != null)
                                                            chkCheckboxGroup.Items.FindByValue(justID).Selected = true;
                                                    }
                                                }
                                            }
                                        }
                                        chkCheckboxGroup.Enabled = isEnabled;
                                        // The parent is marked when at least one item is checked
                                        // after the stored ids have been applied.
                                        if (chkCheckboxGroup.Items.GetSelectedItems().Count() > 0)
                                            if (!populatedFields.Contains("|" + oField.parentId + "|"))
                                                populatedFields += "|" + oField.parentId + "|";
                                    }
                                }
                                else
                                {
                                    Panel pnlCheckboxGroup = (Panel)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                    if (pnlCheckboxGroup != null)
                                    {
                                        // Every child of the panel whose first control is a
                                        // CheckBox is unchecked. Its "Text" companion box is
                                        // emptied and disabled before the stored values are
                                        // applied.
                                        foreach (Control ctrl in pnlCheckboxGroup.Controls)
                                        {
                                            if (ctrl != null)
                                            {
                                                if (ctrl.Controls.Count > 0)
                                                {
                                                    Control innerCtrl = ctrl.Controls[0];
                                                    if (innerCtrl.GetType() == typeof(CheckBox))
                                                    {
                                                        CheckBox chk = (CheckBox)innerCtrl;
                                                        chk.Checked = false;
                                                        TextBox txtSpecial = (TextBox)ctrl.FindControl(chk.ID + "Text");
                                                        if (txtSpecial != null)
                                                        {
                                                            txtSpecial.Text = "";
                                                            txtSpecial.Enabled = false;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (alValues != null && alValues.Count > 0)
                                        {
                                            foreach (oSurfaceFieldData _item in alValues)
                                            {
                                                if (oField.recId == _item.surfaceFieldID && _item.surfaceFieldValueChar.ToString() != "")
                                                {
                                                    string[] arrLookup = _item.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                                    for (int i = 0; i < arrLookup.Length; i++)
                                                    {
                                                        string lookupRecId = arrLookup[i];
                                                        string justID = "";
                                                        string addText = "";

                                                        // The text after "~R~" goes to the option's
                                                        // companion box. For example, "4~R~other" gives id
                                                        // "4" and text "other".
                                                        if (lookupRecId.IndexOf("~R~") >= 0)
                                                        {
                                                            justID = lookupRecId.Substring(0, lookupRecId.IndexOf("~R~"));
                                                            addText = lookupRecId.Substring(lookupRecId.IndexOf("~R~") + 3);
                                                        }
                                                        else
                                                            justID = lookupRecId;

                                                        foreach (Control ctrl in pnlCheckboxGroup.Controls)
                                                        {
                                                            // Option checkboxes are named field name + "_" + id,
                                                            // for example "Symptoms_9". They are looked up
                                                            // inside each child of the panel. A found box is
                                                            // checked, its companion box gets the extra text and
                                                            // is enabled, and the parent is marked.
                                                            CheckBox chk = (CheckBox)ctrl.FindControl(oField.surfaceFieldName + "_" + justID);
                                                            if (chk != null)
                                                            {
                                                                chk.Checked = true;
                                                                TextBox txtSpecial = (TextBox)chk.Parent.FindControl(chk.ID + "Text");
                                                                if (txtSpecial != null)
                                                                {
                                                                    txtSpecial.Text = addText;
                                                                    txtSpecial.Enabled = true;
                                                                }
                                                                if (!populatedFields.Contains("|" + oField.parentId + "|"))
                                                                    populatedFields += "|" + oField.parentId + "|";
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Only CheckBoxes that are direct children of the panel
                                        // get the toggle call, and only those with AutoPostBack
                                        // set.
                                        foreach (Control ctrl in pnlCheckboxGroup.Controls)
                                        {
                                            if (ctrl.GetType() == typeof(CheckBox))
                                            {
                                                CheckBox chkui = (CheckBox)ctrl;
                                                if (chkui.AutoPostBack)
                                                    SetToggleViewActionVisibilityCheckboxList(chkui);
                                            }
                                        }

                                        // Disabling the panel covers every option and companion
                                        // box inside it, whatever their individual Enabled values
                                        // are.
                                        pnlCheckboxGroup.Enabled = isEnabled;
                                        
                                    }
                                    else
                                    {
                                    }
                                }

                                break;
                            }
                        case pNums.FieldType.ControlledLink:
                            {
                                // controlledValue holds a module recId. The module supplies its
                                // name and the id of the popup control, which is objectName +
                                // field name. If several modules matched, the last one would be
                                // used.
                                string moduleName = string.Empty;
                                string popupControlId = string.Empty;
                                foreach (oModule mod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", oField.controlledValue))
                                {
                                    moduleName = mod.module;
                                    popupControlId = mod.objectName + oField.surfaceFieldName;
                                }

                                oSurfaceFieldData _data = new oSurfaceFieldData();

                                // The field's stored row is used unless the item is a clone. If
                                // several rows match, the last one is kept.
                                if (alValues != null && alValues.Count > 0 && !this.IsClone)
                                {
                                    foreach (oSurfaceFieldData _item in alValues.Cast<oSurfaceFieldData>().Where(x => x.surfaceFieldID == oField.recId).ToList())
                                    {
                                        if (oField.recId == _item.surfaceFieldID)
                                            _data = _item;
                                    }
                                }
                                // A new or cloned field gets a fresh data row keyed to this field,
                                // item and surface, so the popup can save against the current
                                // item.
                                if (_data.surfaceFieldID == 0 || this.IsClone)
                                {
                                    _data.surfaceFieldID = oField.recId;
                                    _data.surfaceItemId = _surfaceItem.recId;
                                    _data.surfaceId = _surfaceItem.surfaceId;
                                }



                                if (moduleName == "BodyMap")
                                {
                                    // For "BodyMap", a startup script passes the
                                    // JavaScript-encoded char value to SetupBodyParts. The fixed
                                    // script key means only one such call is registered for each
                                    // page request.
                                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(_data.surfaceFieldValueChar) + "','1');", true);
                                }
                                else
                                {

                                    // The popup control is found anywhere in this user control and
                                    // called through dynamic. ReloadControl is therefore resolved
                                    // at run time, and if the method is missing the error is
                                    // caught by the handler below.
                                    dynamic ctrlToReset = this.FindControl(popupControlId);
                                    if (ctrlToReset != null)
                                        ctrlToReset.ReloadControl(_data, oField.alternateView);
                                    else
                                    {
                                    }
                                }
                                break;
                            }
                        case pNums.FieldType.Button:
                            {
                                Button btnRef = (Button)pnlSurfaceForm.FindControl(oField.surfaceFieldName);
                                if(btnRef != null)
                                {
                                    if(oField.surfaceFieldName == "PatientProfile_PatientStatus")
                                    {
                                        // Only the latest visit log by sign-in date is read. A
                                        // visit not yet signed out (no sign-out year after 1900)
                                        // shows "In Progress", and a signed-out one "Pending". With
                                        // no log, the button is left as it is.
                                        foreach(oMedicalPatientVisitLog logData in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", this.SurfaceAppItemId.ToString(), "signInDate DESC"))
                                        {
                                            // A sign-out year of 1900 or earlier counts as not
                                            // signed out yet.
                                            if (logData.signOutDate.Year <= 1900)
                                            {
                                                btnRef.Text = "Status: In Progress";
                                                // The classes are swapped so that only one status
                                                // colour class stays on the button.
                                                btnRef.AddCssClass("btn-success");
                                                btnRef.RemoveCssClass("btn-warning");
                                                btnRef.RemoveCssClass("btn-danger");
                                            }
                                            else
                                            {
                                                btnRef.Text = "Status: Pending";
                                                btnRef.AddCssClass("btn-warning");
                                                btnRef.RemoveCssClass("btn-success");
                                                btnRef.RemoveCssClass("btn-danger");
                                            }
                                            break;
                                        }
                                    }
                                    
                                }
                                break;
                            }
                        case pNums.FieldType.Image:
                            {
                                // Starts from the placeholder image. The first matching row with a
                                // non-empty char value replaces it with the uploaded file and
                                // marks the parent.
                                HtmlGenericControl imgPlaceholder = (HtmlGenericControl)pnlSurfaceForm.FindControl(oField.surfaceFieldName + "Div");
                                if (imgPlaceholder != null)
                                {
                                    string imgUrl = "/images/placeholder.png";
                                    
                                    foreach (oSurfaceFieldData _item in alValues)
                                    {
                                        if (oField.recId == _item.surfaceFieldID)
                                        {
                                            if (_item.surfaceFieldValueChar != "")
                                            {
                                                imgUrl = "/upload/surface/" + _item.surfaceFieldValueChar;
                                                if (!populatedFields.Contains("|" + oField.parentId + "|"))
                                                    populatedFields += "|" + oField.parentId + "|";
                                            }
                                            break;
                                        }
                                    }
                                    imgPlaceholder.Style.Add("background-image", "url(" + imgUrl + ")");
                                }
                                break;
                            }




                    }
                }
              
                //handle notes and attachments
                BindSurfaceAttachments(_surfaceItem.recId);
                // Attachments and notes are bound by the item's recId after all fields are filled.
                // For a new item that id is 0.
                BindSurfaceNotes(_surfaceItem.recId);
                

                // Only controlled Group fields whose own recId was recorded as some field's
                // parentId are expanded. Only direct parents are recorded, so a value inside a
                // Section marks that Section, not the Group above it. The ids become "tog" + name,
                // joined with commas, for example "togA,togB".
                string expandGroups = "";
                foreach (oSurfaceField oField in alSurfaceFields)
                {
                    if(oField.surfaceFieldTypeId == pNums.FieldType.Group.GetHashCode())
                        if(oField.isControlled)
                            if(populatedFields.Contains("|" + oField.recId + "|"))
                                if (expandGroups == string.Empty)
                                    expandGroups = "tog" + oField.surfaceFieldName;
                                else
                                    expandGroups += ",tog" + oField.surfaceFieldName;
                }
                // The expand script is registered only when at least one group qualifies, and all
                // ids go through a single call.
                if (expandGroups != string.Empty)
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "expandGroups", "ExpandSurfaceGroupAccordian('" + expandGroups + "');", true);
                
                
                // The user-link drop-down is shown only on linkUser surfaces and only for user
                // types above retrict. This check reads the user member, not currentUser. Index 0
                // is selected first, and then the item's userLink if it is in the list.
                if (SurfaceApp.linkUser)
                {
                    if (user.userType > pNums.UserType.retrict.GetHashCode())
                    {
                        BindUsersToLink();
                        ddUserLink.SelectedIndex = 0;
                        if (SurfaceAppItem != null)
                        {
                            if (ddUserLink.Items.FindByValue(this.SurfaceAppItem.userLink.ToString()) != null)
                                ddUserLink.SelectedValue = this.SurfaceAppItem.userLink.ToString();
                        }
                        pnlUserLink.Visible = true;
                    }
                }
                if (this.SurfaceApp.isWizzard)
                {
                    // The setup record is read here because its code changes tab selection and
                    // buttons in both wizard paths below.
                    oSetup setup = handler.ReturnSetup();
                    if (SurfaceAppItem != null)
                        wizardCompleted = SurfaceAppItem.isWizardCompleted;

                    //Wizard View
                    if (!wizardCompleted && currentUser.userType == pNums.UserType.retrict.GetHashCode())
                    {
                        // A restricted user on an unfinished wizard gets only the wizard buttons.
                        // Tabs are then set by SetLastTabUsed, SetCustomVisible runs, and the
                        // method returns before the setup-code button logic.
                        ArrayList alTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", this.SurfaceApp.recId + ",1," + pNums.FieldType.Tab.GetHashCode(), "sequence");
                        pnlWizzardButtons.Visible = true;
                        pnlFormButtons.Visible = false;
                        pnlFormButtonsSingleItem.Visible = false;
                        lnkSave.Visible = false;
                        lnkRefresh.Visible = false;
                        lnkBack.Visible = false;
                        SetLastTabUsed(alTabs);
                        SetCustomVisible();
                        return;
                    }
                    else
                    {
                        // Everyone else sees the full tabs. The active tab is kept by
                        // MaintainActiveTab, and tab visibility is applied by SetTabsVisible.
                        ArrayList alTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", this.SurfaceApp.recId + ",1," + pNums.FieldType.Tab.GetHashCode(), "sequence");
                        MaintainActiveTab(alTabs);
                        SetTabsVisible(alTabs);
                        if (setup.code == "SHOU-1")
                        {
                            if (currentUser.userType >= pNums.UserType.Admin.GetHashCode() && this.SurfaceApp.isWizzard)
                            {
                                // Tabs are counted up to and including the first one hidden from
                                // the wizard, and the script receives that tab's zero-based index.
                                // For example, tabs A, B (hidden) and C give a count of 2, so
                                // setCurrentTab(1) is called. With none hidden, the last tab is
                                // chosen.
                                int topicCount = 0;
                                foreach (oSurfaceField _tab in alTabs)
                                {
                                    topicCount++;
                                    if (_tab.isHiddenFromWizzard)
                                    {
                                        break;
                                    }
                                }
                                if (topicCount > 0)
                                {
                                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showFirstNonWizard", "setCurrentTab(" + (topicCount - 1) + ");", true);
                                }
                            }
                        }
                    }


                    if (setup.code == "SHOU-1")
                    {
                        // For this setup code, users below Admin get only the single-item buttons.
                        // SetCustomVisible runs and the method returns before the full button set
                        // is shown.
                        if (currentUser.userType < pNums.UserType.Admin.GetHashCode())
                        {
                            pnlFormButtons.Visible = false;
                            pnlFormButtonsSingleItem.Visible = true;
                            pnlWizzardButtons.Visible = false;
                            lnkSave.Visible = false;
                            lnkRefresh.Visible = false;
                            lnkBack.Visible = false;

                            SetCustomVisible();
                            return;
                        }
                    }
                    // Any other wizard case shows the standard form buttons with save, refresh and
                    // back.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;
                }
                else{
                    // Surfaces that are not wizards always show the standard buttons. Their tab
                    // visibility is applied without any wizard state.
                    pnlFormButtons.Visible = true;
                    pnlFormButtonsSingleItem.Visible = false;
                    pnlWizzardButtons.Visible = false;
                    lnkSave.Visible = true;
                    lnkRefresh.Visible = true;
                    lnkBack.Visible = true;

                    ArrayList alTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", this.SurfaceApp.recId + ",1," + pNums.FieldType.Tab.GetHashCode(), "sequence");
                    SetTabsVisibleNoWizard(alTabs);

                }
                // Both early returns above call SetCustomVisible themselves, so it runs on every
                // path that finishes without an exception, except the return after a failed
                // PerformSave.
                SetCustomVisible();

            }
            catch (Exception ex)
            {
                // The error is logged with a "surface:" source tag, the method name, the message
                // and the session user.
                exception.HandleException("surface:"
                       , MethodInfo.GetCurrentMethod().Name
                       , ex.Message, this.Session["user"]);
                // Passing false to Response.Redirect lets the current request finish instead of
                // ending it with a thread abort.
                Response.Redirect("/error", false);
            }
        }
    }
