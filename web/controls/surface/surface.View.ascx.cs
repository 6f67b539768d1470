/*
 * Fills the read-only view of one surface item. It loads the surface's active field definitions in
 * sequence order and the item's stored values, then for each field finds the matching view control
 * by a naming convention and writes the formatted value into it. Control IDs join a prefix, an
 * infix and the field name. The infix is the surface id only when the item is shown as a child, so
 * the same method can fill nested child views without ID clashes. Lookup, related and child fields
 * run further queries for each field. After the fields, the method rebinds attachments and notes
 * and restores the tab state, and any exception is logged before the browser is sent to the error
 * page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using framework_library;
using framework_business;


public partial class controls_surface_surface : ISurfaceBase {


    /// <summary>
    /// Takes the item to show and whether it is a child. With isChild false the infix is empty and
    /// IDs look like "lblvName". With isChild true and surfaceId 7 they become "lblv7Name". Every
    /// control lookup below uses this infix.
    /// </summary>
    private void PopulateSurfaceView(oSurfaceItem _surfaceItem, bool isChild = false)
    {
        try
        {
            string childIdInfix = "";
            if (isChild) { childIdInfix = _surfaceItem.surfaceId.ToString(); }


            // Criteria are passed as parallel comma-separated lists of names and values. For
            // surface 12 the names "surfaceId,isActive" pair with the values "12,1", so only
            // active fields come back, ordered by sequence.
            DataTable dt = framework_business.xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_");

            // Loads every stored value row for this item once; most field types below scan this
            // list. A row belongs to a field when its surfaceFieldID equals the field's recId. For
            // surface 12 and item 40 the values string is "12,40".
            ArrayList surfaceFieldDataLIst = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_");

            var list = utils.ConvertDataTableToListParallel(dt, typeof(oSurfaceField));

            // The edit button's argument is the recId of the item passed to this call, so a call
            // for a child item overwrites it too.
            btnEdit.CommandArgument = _surfaceItem.recId.ToString();

            oUser user = new oUser();
            // Without a verified session user, a freshly constructed oUser is used, and the access
            // check below compares against whatever userType it starts with.
            if (utils.verifySession("user")) { user = (oUser)Session["user"]; }



            foreach (oSurfaceField field in list)
            {
                // Section and Group fields only affect visibility and have no case in the switch.
                // GetHashCode on an enum value returns its underlying integer, which is what
                // surfaceFieldTypeId holds. For example, accessLevel 2 hides the div for a user of
                // type 1 and shows it for type 2 or higher.
                if(field.surfaceFieldTypeId ==  pNums.FieldType.Section.GetHashCode() || field.surfaceFieldTypeId ==  pNums.FieldType.Group.GetHashCode()) 
                { 
                    // The section and group divs are looked up under pnlSurfaceForm, while most
                    // value controls below are found under pnlSurfaceView.
                    Control div = pnlSurfaceForm.FindControl("divv" + childIdInfix + field.surfaceFieldName);
                    if (div != null) { div.Visible = user.userType >= field.accessLevel; }
                }



                // A type id that matches no named member converts to an unnamed enum value,
                // matches no case, and leaves its control untouched.
                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                {


                    // LookupRelates shows a value taken from elsewhere: the last editor, the last
                    // change date, or another field's stored value. The caption goes to the
                    // control whose ID ends in "Label" and the value to the one ending in "Value".
                    case pNums.FieldType.LookupRelates:
                        string LookupRelatesValue = string.Empty;
                        string LookupRelatesDisplay = string.Empty;
                        bool bypassrest = false;

                        if (field.relationalSurface == "user")
                        {
                            // Uses updatedBy when it is above 0 and falls back to createdBy
                            // otherwise. If several users matched, the last one wins.
                            foreach (oUser relateduser in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", (_surfaceItem.updatedBy > 0 ? _surfaceItem.updatedBy : _surfaceItem.createdBy).ToString(), "", "pal_"))
                            {
                                LookupRelatesDisplay = field.surfaceFieldDisplay;
                                LookupRelatesValue = relateduser.userDisplay;
                            }

                        }
                        else if (field.relationalSurface == "date")
                        {
                            LookupRelatesDisplay = field.surfaceFieldDisplay;
                            // dateUpdated counts as set only when it is later than 1 Jan 1900;
                            // otherwise dateCreated is shown. "{0:g}" gives the short date and
                            // short time of the current culture.
                            LookupRelatesValue = string.Format("{0:g}", _surfaceItem.dateUpdated > new DateTime(1900,1,1) ? _surfaceItem.dateUpdated : _surfaceItem.dateCreated );
                            
                            
                        }
                        else
                        {

                            // In this branch relationalSurface is read as the id of another
                            // surface and relationalFields as the recId of one field in it. That
                            // related field's display text becomes the caption.
                            foreach (oSurfaceField relatedField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", field.relationalSurface.ToString() + "," + field.relationalFields.ToString(), "", "pal_"))
                            {

                                LookupRelatesDisplay = relatedField.surfaceFieldDisplay;


                                // Value rows are matched on this item's recId and not on an item
                                // of the related surface. A value therefore appears only if the
                                // related surface stores data under the same item id. With several
                                // rows, the last one wins.
                                foreach (oSurfaceFieldData relatedFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", field.relationalSurface.ToString() + "," + field.relationalFields.ToString() + "," + _surfaceItem.recId, "", "pal_"))
                                {
                                    // The related field's own type decides which typed column
                                    // supplies the text. Types without a case here leave
                                    // LookupRelatesValue as it was, empty unless an earlier row
                                    // set it.
                                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), relatedField.surfaceFieldTypeId))
                                    {
                                        case pNums.FieldType.Text:
                                        case pNums.FieldType.Note:
                                        case pNums.FieldType.txtMultiple:
                                            LookupRelatesValue = relatedFieldData.surfaceFieldValueChar;
                                            break;
                                        case pNums.FieldType.Number:
                                            LookupRelatesValue = relatedFieldData.surfaceFieldValueNum.ToString();
                                            break;
                                        case pNums.FieldType.Decimal:
                                            LookupRelatesValue = relatedFieldData.surfaceFieldValueDecimal.ToString();
                                            break;
                                        case pNums.FieldType.Date:
                                            LookupRelatesValue = relatedFieldData.surfaceFieldValueDate.ToShortDateString();
                                            break;
                                        case pNums.FieldType.Image:
                                            // An image is shown as the background of this field's
                                            // div in pnlSurfaceForm, not as text. Setting
                                            // bypassrest stops the value label from being written
                                            // afterwards.
                                            HtmlGenericControl divRelatedImage = (HtmlGenericControl)pnlSurfaceForm.FindControl("v" + childIdInfix + field.surfaceFieldName + "Div");
                                            if (divRelatedImage != null)
                                            {
                                                string imageURL = "/images/placeholder.png";

                                                // An empty stored file name keeps the placeholder;
                                                // otherwise the file name is appended to the upload
                                                // folder path.
                                                if (relatedFieldData.surfaceFieldValueChar != "") imageURL = "/upload/surface/" + relatedFieldData.surfaceFieldValueChar;
                                                
                                                divRelatedImage.Style.Add("background-image", "url(" + imageURL + ")");
                                            }

                                            bypassrest = true;
                                            break;

                                        case pNums.FieldType.RadioButtonList:
                                            // The value is reset first, so a missing lookup row
                                            // shows blank. Only the first lookup row is used.
                                            LookupRelatesValue = "";
                                            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", relatedFieldData.surfaceFieldLookupID.ToString(), "", "pal_"))
                                            {
                                                LookupRelatesValue = lookup.display;
                                                break;
                                            }
                                            break;

                                        // all others do nothing

                                        default:
                                            break;
                                    }




                                }

                            }

                        }
                        Label lblLookupRelatesLabel = (Label)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName + "Label");
                        // The caption is written whenever the label exists, so it is blanked when
                        // no related field matched.
                        if (lblLookupRelatesLabel != null) { lblLookupRelatesLabel.Text = LookupRelatesDisplay; }

                        if (!bypassrest)
                        {
                            Label lblLookupRelatesValue = (Label)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName + "Value");
                            // The value is HTML-encoded because a Label writes its Text into the
                            // page as raw markup.
                            if (lblLookupRelatesValue != null) { lblLookupRelatesValue.Text = HttpUtility.HtmlEncode(LookupRelatesValue); }
                            else { }


                        }

                        break;

                    // Text and most simple types below follow one pattern. Clear the control, then
                    // copy from the first stored row whose surfaceFieldID equals this field's
                    // recId and stop. With no such row the control stays empty.
                    case pNums.FieldType.Text:
                        // These are direct casts, so a control with this ID but of another type
                        // throws, and the catch at the end turns that into the error redirect.
                        Label lblChar = (Label)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName);
                        if (lblChar != null)
                        {
                            lblChar.Text = "";
                            foreach (oSurfaceFieldData data in surfaceFieldDataLIst)
                            {
                                if (field.recId == data.surfaceFieldID)
                                {
                                    lblChar.Text = HttpUtility.HtmlEncode(data.surfaceFieldValueChar);
                                    break;
                                }
                            }
                        }
                        break;

                    case pNums.FieldType.Number:
                        Label lblNumeric = (Label)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName);
                        if (lblNumeric != null)
                        {
                            lblNumeric.Text = "";
                            foreach (oSurfaceFieldData data in surfaceFieldDataLIst)
                            {
                                if (field.recId == data.surfaceFieldID)
                                {
                                    // The plain ToString uses the current culture's number format.
                                    lblNumeric.Text = (data.surfaceFieldValueNum).ToString();
                                    break;
                                }
                            }
                        }
                        break;

                    case pNums.FieldType.Decimal:
                        Label lblDecimal = (Label)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName);
                        if (lblDecimal != null)
                        {
                            lblDecimal.Text = "";
                            foreach (oSurfaceFieldData data in surfaceFieldDataLIst)
                            {
                                if (field.recId == data.surfaceFieldID)
                                {
                                    // The decimal is turned into a string and passed to
                                    // utils.returnFormattedDecimal with false. The Currency case
                                    // makes the same call, so both types render alike.
                                    lblDecimal.Text = utils.returnFormattedDecimal(Convert.ToString((data.surfaceFieldValueDecimal)), false);
                                    break;
                                }
                            }
                        }
                        break;

                    // RadioButtonList rows store a lookup recId, not text, and the label shows
                    // that lookup's display. The outer break ends the scan at the first matching
                    // row even when no lookup row is found, which leaves the label empty.
                    case pNums.FieldType.RadioButtonList:
                        Label lblLookup = (Label)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName);
                        if (lblLookup != null)
                        {
                            lblLookup.Text = "";
                            foreach (oSurfaceFieldData data in surfaceFieldDataLIst)
                            {
                                if (field.recId == data.surfaceFieldID)
                                {
                                    foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", data.surfaceFieldLookupID.ToString(), "", "pal_"))
                                    {
                                        lblLookup.Text = lookup.display;
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                        break;

                   // MultiSelect keeps comma-separated lookup ids in surfaceFieldValueChar. With
                   // "3,7", where lookup 3 displays "Red" and lookup 7 displays "Blue", the label
                   // reads "Red, Blue". When alternateView is on, a lookup's non-empty customCode
                   // is shown instead of its display.
                   case pNums.FieldType.MultiSelect:
                        Label lblLookupMulti = (Label)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName);
                        if (lblLookupMulti != null)
                        {
                            lblLookupMulti.Text = "";
                            foreach (oSurfaceFieldData data in surfaceFieldDataLIst)
                            {
                                if (field.recId == data.surfaceFieldID)
                                {

                                  

                                            foreach (string lookupId in data.surfaceFieldValueChar.ToString().Split(','))
                                            {
                                                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId, "", "pal_"))
                                                {
                                                    // The separator is added only once text exists, so
                                                    // there is no leading comma. An id with no lookup
                                                    // row adds nothing.
                                                    if (lblLookupMulti.Text != "") { lblLookupMulti.Text += ", "; }
                                                    if (field.alternateView && lookup.customCode != "") { lblLookupMulti.Text += lookup.customCode; }
                                                    else { lblLookupMulti.Text += lookup.display; }

                                             
                                                }
                                            }
                                            // Only the first matching value row is expanded.
                                            break;
                                  

                                }
                            }
                        }
                        break;

                    case pNums.FieldType.Date:
                        Label lblDate = (Label)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName);
                        if (lblDate != null)
                        {
                            lblDate.Text = "";
                            foreach (oSurfaceFieldData data in surfaceFieldDataLIst)
                            {
                                if (field.recId == data.surfaceFieldID)
                                {
                                    // In a custom .NET format, "/" is replaced by the current
                                    // culture's date separator, so the separator can differ from a
                                    // slash.
                                    lblDate.Text = (data.surfaceFieldValueDate).ToString("dd/MM/yyyy");
                                    break;
                                }
                            }
                        }
                        break;

                    case pNums.FieldType.Checkbox:
                        Label lblBoolean = (Label)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName);
                        if (lblBoolean != null)
                        {
                            // "No" is the default. A missing row, or a row whose bool is anything
                            // but true, shows "No"; only true gives "Yes".
                            lblBoolean.Text = "No";
                            foreach (oSurfaceFieldData data in surfaceFieldDataLIst)
                            {
                                if (field.recId == data.surfaceFieldID)
                                {
                                    if (data.surfaceFieldValueBool == true)
                                    {
                                        lblBoolean.Text = "Yes";
                                    }


                                    break;
                                }
                            }
                        }
                        break;

                    // Children lists the rows of another surface that belong to this item. Unlike
                    // LookupRelates, relationalSurface here is a surface name, resolved to the
                    // first matching recId.
                    case pNums.FieldType.Children:

                        HtmlGenericControl divChildren = (HtmlGenericControl)pnlSurfaceView.FindControl("divv" + childIdInfix + field.surfaceFieldName);
                        // Any container will do: BindChildGrid reads it as a Panel.
                        Control divChildrenRepeater = pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + childIdInfix + field.surfaceId + "_" + field.surfaceFieldName);

                        // Both the div and the grid container must exist; otherwise nothing is
                        // queried or bound.
                        if (divChildren != null && divChildrenRepeater != null)
                        {
                            //Grab the data we need
                            DataTable dataTable = new DataTable();
                            int relatedSurfaceId = 0;
                            foreach (oSurface relatedSurface in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", field.relationalSurface, "", "pal_"))
                            {
                                relatedSurfaceId = relatedSurface.recId;
                                break;
                            }


                            // Data is fetched only when the surface name resolved and the item has
                            // a saved recId above 0. Otherwise the repeaters keep whatever they
                            // were bound to before.
                            if (relatedSurfaceId > 0 && _surfaceItem.recId > 0)
                            {
                                int rowLimit = 0;
                                // relationalValues carries the row limit. An empty or non-numeric
                                // value gives 0, because TryParse sets its out value to 0 when it
                                // fails.
                                int.TryParse(field.relationalValues, out rowLimit);

                                List<oDynamicParam> Parameters = new List<oDynamicParam>();
                                oDynamicParam Param1 = new oDynamicParam();
                                Param1.paramDisplayName = "SurfaceID";
                                Param1.paramObject = relatedSurfaceId;
                                Parameters.Add(Param1);

                                oDynamicParam Param2 = new oDynamicParam();
                                Param2.paramDisplayName = "ParentSurfaceItemId";
                                Param2.paramObject = _surfaceItem.recId;
                                Parameters.Add(Param2);

                                oDynamicParam Param3 = new oDynamicParam();
                                Param3.paramDisplayName = "RowLimit";
                                Param3.paramObject = rowLimit;
                                Parameters.Add(Param3);
                                // The procedure receives the related surface id, this item's recId
                                // as the parent, and the limit, each under the parameter name set
                                // just above.
                                dataTable = framework_business.xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", Parameters, "pal_");

                                // Only direct children whose exact type is Repeater are bound.
                                // Nested repeaters and subclasses of Repeater are skipped, and
                                // every repeater that matches gets the same table.
                                foreach (Control childControl in divChildrenRepeater.Controls)
                                {
                                    if (childControl.GetType() == typeof(Repeater))
                                    {
                                        Repeater repeater = (Repeater)childControl;
                                        repeater.DataSource = dataTable;
                                        repeater.DataBind();
                                    }

                                }

                            }
                        }

                        break;





                    // DropDown is handled the same way as RadioButtonList: the stored lookup recId
                    // is shown as that lookup's display.
                    case pNums.FieldType.DropDown:
                        Label lblLookup_v = (Label)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName);
                        if (lblLookup_v != null)
                        {
                            lblLookup_v.Text = "";
                            foreach (oSurfaceFieldData data in surfaceFieldDataLIst)
                            {
                                if (field.recId == data.surfaceFieldID)
                                {
                                    foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", data.surfaceFieldLookupID.ToString(), "", "pal_"))
                                    {
                                        lblLookup_v.Text = lookup.display;
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                        break;

                    case pNums.FieldType.Note:
                        // Notes go into an HtmlTextArea even though the ID uses the "lblv" prefix.
                        // The raw stored text is copied into its Value.
                        HtmlTextArea txtaField = (HtmlTextArea)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName);
                        if (txtaField != null)
                        {
                            txtaField.Value = "";
                            foreach (oSurfaceFieldData data in surfaceFieldDataLIst)
                            {
                                if (field.recId == data.surfaceFieldID)
                                {
                                    txtaField.Value = data.surfaceFieldValueChar;
                                    break;
                                }
                            }
                        }
                        break;

                    case pNums.FieldType.Currency:
                        Label lblDecimal_v = (Label)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName);
                        if (lblDecimal_v != null)
                        {
                            lblDecimal_v.Text = "";
                            foreach (oSurfaceFieldData data in surfaceFieldDataLIst)
                            {
                                if (field.recId == data.surfaceFieldID)
                                {
                                    lblDecimal_v.Text = utils.returnFormattedDecimal(Convert.ToString((data.surfaceFieldValueDecimal)), false);
                                    break;
                                }
                            }
                        }
                        break;

                    // Each stored item resolves to at most one lookup display, and the displays
                    // are joined with ", ". The text is built locally and assigned once, so an
                    // empty stored value leaves the label cleared.
                    case pNums.FieldType.CheckBoxList:
                        Label lblMultiCheck = (Label)pnlSurfaceView.FindControl("lblv" + childIdInfix + field.surfaceFieldName);
                        if (lblMultiCheck != null)
                        {
                            lblMultiCheck.Text = "";
                            foreach (oSurfaceFieldData data in surfaceFieldDataLIst)
                            {
                                if (field.recId == data.surfaceFieldID)
                                {

                                    // CheckBoxList values are items separated by "~|~". Each item
                                    // may carry a "~R~" suffix that is not part of the id. For
                                    // example, "4~R~x~|~9" yields lookup ids 4 and 9.
                                    if (data.surfaceFieldValueChar.ToString() != "") {


                                        string cbText = "";
                                        string[] listItems = data.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);

                                        foreach (string item in listItems)
                                        {

                                            string lookupId = "";
                                            // Only the part before "~R~" is used as the id, so
                                            // "4~R~x" gives "4". An item that starts with "~R~"
                                            // gives an empty id.
                                            if (item.IndexOf("~R~") >= 0) { lookupId = item.Substring(0, item.IndexOf("~R~")); }
                                            else { lookupId = item; }


                                            foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId, "", "pal_"))
                                            {
                                                // The break stops at the first lookup row for each
                                                // id; the check on cbText decides whether a
                                                // separator goes first.
                                                if (cbText == "") { cbText = lookup.display; break; }
                                                else { cbText += ", " + lookup.display; break; }

                                            }
                                        }

                                        
                                        lblMultiCheck.Text = cbText;

                                    }


                                }
                            }
                        }
                    break;
                    

                  


                    case pNums.FieldType.Image:


                        // Like the related image above, this div is found in pnlSurfaceForm, with
                        // the name wrapped as "v" plus infix plus field name plus "Div".
                        HtmlGenericControl divImage = (HtmlGenericControl)pnlSurfaceForm.FindControl("v" + childIdInfix + field.surfaceFieldName + "Div");
                        if (divImage != null)
                        {
                            string imageURL = "/images/placeholder.png";
                            // The placeholder stays unless the first matching row has a non-empty
                            // file name.
                            foreach (oSurfaceFieldData data in surfaceFieldDataLIst)
                            {

                                if (field.recId == data.surfaceFieldID)
                                {
                                    if (data.surfaceFieldValueChar != "")
                                    {
                                        imageURL = "/upload/surface/" + data.surfaceFieldValueChar;
                                    }
                                    break;
                                }
                            }

                            divImage.Style.Add("background-image", "url(" + imageURL + ")");
                        }


                        break;

                    // ControlledLink hands the field's stored value to a separate module control,
                    // or for the BodyMap module to a client-side script.
                    case pNums.FieldType.ControlledLink:

                        string moduleName = string.Empty;
                        string controlID = string.Empty;

                        // field.controlledValue is the recId of the module record. It provides the
                        // module kind and the control ID prefix (objectName).
                        foreach (oModule item in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", field.controlledValue, "", "pal_"))
                        {
                            // If several modules matched, the last one wins. With none, moduleName
                            // stays empty and the lookup below searches for the ID "View" alone.
                            moduleName = item.module;
                            controlID = item.objectName + field.surfaceFieldName;
                        }


                        oSurfaceFieldData fieldData = new oSurfaceFieldData();
                        if (surfaceFieldDataLIst != null && surfaceFieldDataLIst.Count > 0)
                        {
                            // Only active rows for this field are kept. If several remain, the
                            // loop leaves the last one in the list's recId order.
                            ArrayList dataList = new ArrayList(surfaceFieldDataLIst.Cast<oSurfaceFieldData>().Where(t => t.isActive == true && t.surfaceFieldID == field.recId).ToList());

                            foreach (oSurfaceFieldData data in dataList)
                            {
                                if (field.recId == data.surfaceFieldID)
                                    fieldData = data;
                            }
                        }

                        // When nothing matched, the new object is given this field's, item's and
                        // surface's ids, so the control receives the record it stands for even
                        // when no value is stored yet.
                        if (fieldData.surfaceFieldID == 0)
                        {
                            fieldData.surfaceFieldID = field.recId;
                            fieldData.surfaceItemId = _surfaceItem.recId;
                            fieldData.surfaceId = _surfaceItem.surfaceId;
                        }

                        if (moduleName == "BodyMap")
                        {
                            // The stored value is JavaScript-string-encoded before it is placed
                            // inside the quotes. ScriptManager keeps one startup script per type
                            // and key, so only one "SetupBodyParts" call is emitted for each page.
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(fieldData.surfaceFieldValueChar) + "','1','1');", true);

                        }
                        else
                        {

                            // The control is found through this control's FindControl, not a
                            // panel. Because it is dynamic, ReloadControl is bound at run time,
                            // and a control without a matching method throws a
                            // RuntimeBinderException that the outer catch handles.
                            dynamic userControl = this.FindControl(controlID + "View");
                            if (userControl != null)
                            {
                                userControl.ReloadControl(fieldData,field.alternateView);
                            }
                        }



                        break;

                    case pNums.FieldType.Button:
                        // Only the button named PatientProfile_PatientStatus is handled; other
                        // Button fields are left as they are.
                        Button btnProfilePatientStatus = (Button)pnlSurfaceForm.FindControl("btnv" + childIdInfix + field.surfaceFieldName);


                        if (btnProfilePatientStatus != null && field.surfaceFieldName == "PatientProfile_PatientStatus")
                        {


                            // Visits are found by this.SurfaceAppItemId, not by
                            // _surfaceItem.recId, and are sorted by newest sign-in first. The
                            // break below means only the latest visit sets the status.
                            foreach (oMedicalPatientVisitLog visit in framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", this.SurfaceAppItemId.ToString(), "signInDate DESC", "pal_"))
                            {

                                // A visit not yet signed out (no sign-out year after 1900) shows
                                // "In Progress". Otherwise it shows "Pending". With no visits at
                                // all, the button keeps its markup text and classes.
                                if (visit.signOutDate.Year <= 1900)
                                {

                                    btnProfilePatientStatus.Text = "Status: In Progress";
                                    btnProfilePatientStatus.AddCssClass("btn-success");
                                    btnProfilePatientStatus.RemoveCssClass("btn-warning");
                                    btnProfilePatientStatus.RemoveCssClass("btn-danger");

                                }
                                else
                                {
                                    btnProfilePatientStatus.Text = "Status: Pending";
                                    btnProfilePatientStatus.AddCssClass("btn-warning");
                                    btnProfilePatientStatus.RemoveCssClass("btn-success");
                                    btnProfilePatientStatus.RemoveCssClass("btn-danger");
                                }
                                break;


                            }



                        }



                        break;

                }

            }


            // After all fields, attachments and notes for this item are rebound with the flag
            // true.
            BindSurfaceAttachments(_surfaceItem.recId, true);
            BindSurfaceNotes(_surfaceItem.recId, true);

            // Tab fields are read for SurfaceApp.recId, not for _surfaceItem's surface, and passed
            // first to MaintainActiveTab and then to SetTabsVisible.
            ArrayList fieldsColumn = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + pNums.FieldType.Tab.GetHashCode(), "sequence", "pal_");
            MaintainActiveTab(fieldsColumn, true);
            SetTabsVisible(fieldsColumn, true);




        }
        catch (Exception ex)
        {
            // Any failure in this method, such as a bad cast or a failing query, is logged with
            // the method name, the message and the session user. Fields handled before the failure
            // keep the values already written.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            // Passing false means the response is not ended and no ThreadAbortException is raised.
            // The rest of the page lifecycle still runs while the browser is sent to /error.
            Response.Redirect("/error", false);
        }

    }


}
