/*
 * Fills read-only labels with a surface item's saved field values, and fills content labels on the
 * surface form. PopulateSurfaceCompareView loads the surface's active fields in sequence order and
 * the item's saved data rows through xData. For each field it finds a Label in pnlSurfaceView by a
 * composed ID and writes a display string shaped by the field type. The column number in that ID
 * lets several items fill separate label sets on one view. PopulateSurfaceFormContentType loads
 * FlashPlayer fields and copies the HTML of each field's linked oContent record into labels in
 * pnlSurfaceForm. Both methods need the labels to be in the control tree before they run, skip a
 * label that is not found, and on any exception log it and redirect to the error page.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Configuration;
using framework_business;
using framework_library;

public partial class controls_surface_surface : framework_business.ISurfaceBase
{
    #region populateSurfaceCompareView
    /// <summary>
    /// First Steps that needs to happen after we get a succesful response from Surface Look up
    /// </summary>
    private void PopulateSurfaceCompareView(oSurfaceItem _surfaceItem, int colNum, string parentSurfaceField = "")
    {
        // Two queries feed the loop below: the field definitions (active only, ordered by
        // sequence) and every saved value row for this item. Each field is then matched to its
        // value by comparing the field's recId with the row's surfaceFieldID, scanning the value
        // list once per field.
        try
        {
            // get the current fields in this surface
            ArrayList surfaceFieldList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId.ToString() + ",1", "sequence", "pal_", false);
            // get the saved data for this item
            ArrayList surfaceFieldDataList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId.ToString() + "," + _surfaceItem.recId.ToString(), "recId", "pal_", false);
            
               
            // Field types with no case below, such as FlashPlayer, leave their labels untouched
            // here.
            foreach (oSurfaceField sField in surfaceFieldList)
            {
                // skip content fields as Page Level in surface form only
                if (sField.surfaceFieldTypeId == (int)pNums.FieldType.Content ) continue;

                // populate control
                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sField.surfaceFieldTypeId))
                {
                    #region Text Control
                    case pNums.FieldType.Text:
                        // Every case below follows the same lookup pattern. The label ID is
                        // "lblC_" plus colNum plus the field name, plus "__" and
                        // parentSurfaceField when a parent is given. For example, colNum 2 and
                        // field "price" give "lblC_2price", or "lblC_2price__opts" when the parent
                        // is "opts". No separator comes between the number and the name, so the
                        // markup must build its IDs the same way.
                        Label lblChar = null;
                        if (parentSurfaceField != "")
                        {
                            // FindControl runs twice, once as a null test and once for the cast. A
                            // control with this ID that is not a Label throws
                            // InvalidCastException, which lands in the catch block.
                            if(pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField) != null) lblChar = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName) != null) lblChar = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName);

                        // A missing label means the field is not shown in this column, so the
                        // field is skipped rather than treated as an error.
                        if (lblChar != null)
                        {
                            // Cleared first so that a field with no saved row shows blank, not
                            // text left from an earlier call on the same column.
                            lblChar.Text = "";
                            foreach (oSurfaceFieldData sFieldData in surfaceFieldDataList)
                            {
                                // The first matching value row wins because of the break below.
                                // Any later rows for the same field are ignored.
                                if (sField.recId == sFieldData.surfaceFieldID)
                                {
                                    // Label.Text is rendered without encoding, so free text is
                                    // HTML-encoded here to keep stored markup from becoming live
                                    // HTML.
                                    lblChar.Text = HttpUtility.HtmlEncode(sFieldData.surfaceFieldValueChar);
                                    break;
                                }
                            }
                        }
                        break;
                    #endregion

                    #region Digit Control
                    case pNums.FieldType.Number:
                        Label lblDigit = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField) != null) lblDigit = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName) != null) lblDigit = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName);

                        if (lblDigit != null)
                        {
                            lblDigit.Text = "";
                            foreach (oSurfaceFieldData sFieldData in surfaceFieldDataList)
                            {
                                if (sField.recId == sFieldData.surfaceFieldID)
                                {
                                    // The numeric value is shown with plain ToString, so it
                                    // follows the current culture and gets no grouping or decimal
                                    // formatting.
                                    lblDigit.Text = sFieldData.surfaceFieldValueNum.ToString();
                                    break;
                                }
                            }
                        }
                        break;
                    #endregion

                    #region Decimal Control
                    case pNums.FieldType.Currency:
                        Label lblDecimal = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField) != null) lblDecimal = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName) != null) lblDecimal = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName);

                        if (lblDecimal != null)
                        {
                            lblDecimal.Text = "";
                            foreach (oSurfaceFieldData sFieldData in surfaceFieldDataList)
                            {
                                if (sField.recId == sFieldData.surfaceFieldID)
                                {
                                    // Currency and the Decimal case further down share the same
                                    // formatting call, so both show the value the same way.
                                    lblDecimal.Text = utils.returnFormattedDecimal(Convert.ToString(sFieldData.surfaceFieldValueDecimal), false);
                                    break;
                                }
                            }
                        }
                        break;
                    #endregion

                    #region Lookup Control
                    // A radio-button field stores one lookup id in surfaceFieldLookupID. That id
                    // is resolved to an oSurfaceLookup record, and its text is what the label
                    // shows.
                    case pNums.FieldType.RadioButtonList:
                        Label lblLookUp = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField) != null) lblLookUp = (Label)pnlSurfaceView.FindControl("lblC_" + colNum+ sField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName) != null) lblLookUp = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName);

                        if (lblLookUp != null)
                        {
                            lblLookUp.Text = "";
                            foreach (oSurfaceFieldData sFieldData in surfaceFieldDataList)
                            {
                                if (sField.recId == sFieldData.surfaceFieldID )
                                {
                                    // Only the first lookup record returned is used, because of
                                    // the break inside the loop. If no record matches the stored
                                    // id, the label stays blank.
                                    foreach (oSurfaceLookup sLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", sFieldData.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                    {
                                        // Display the customCode if it exists and is alternateView
                                        if (sField.alternateView == true && sLookup.customCode != "") lblLookUp.Text += sLookup.customCode;
                                        else  lblLookUp.Text += sLookup.display;
                                        // The += adds to a label that was cleared above, so
                                        // together with this break it simply sets the label to one
                                        // lookup's text.
                                        break;
                                    }
                                    // Stops after the first value row that matches this field.
                                    break;
                                }
                            }
                        }
                        break;
                    #endregion

                    #region Multi Choice Control
                    // A multi-select field stores a comma-separated list of lookup ids in
                    // surfaceFieldValueChar. Each id is resolved on its own and the results are
                    // joined with ", ".
                    case pNums.FieldType.MultiSelect:
                        Label lblMultiChoice = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField) != null) lblMultiChoice = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName) != null) lblMultiChoice = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName);

                        if (lblMultiChoice != null)
                        {
                            lblMultiChoice.Text = "";
                            foreach (oSurfaceFieldData sFieldData in surfaceFieldDataList)
                            {
                                if (sField.recId == sFieldData.surfaceFieldID )
                                {
                                    // For example, "12,15" is split into "12" and "15". Each part
                                    // is passed as the recId criterion, costing one query per
                                    // choice.
                                    string[] choices = sFieldData.surfaceFieldValueChar.ToString().Split(',');
                                    foreach (string choice in choices)
                                    {
                                        // Unlike the single-choice cases, every record returned
                                        // for a choice is appended here, with no break.
                                        foreach (oSurfaceLookup surfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", choice, "", "pal_", false))
                                        {
                                            // A separator is added only when the label already has
                                            // text, so "A, B" never starts with a comma.
                                            if(lblMultiChoice.Text != "") lblMultiChoice.Text += ", ";
                                            // Display the customCode if it exists and is alternateView
                                            if (sField.alternateView == true && surfaceLookup.customCode != "") lblMultiChoice.Text += surfaceLookup.customCode;
                                            else lblMultiChoice.Text += surfaceLookup.display;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        break;
                    #endregion

                    #region Date Control
                    // The date is always written day/month/year whatever the page culture, for
                    // example 5 March 2024 becomes "05/03/2024".
                    case pNums.FieldType.Date:
                        Label lblDate = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField) != null) lblDate = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName) != null) lblDate = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName);

                        if (lblDate != null)
                        {
                            lblDate.Text = "";
                            foreach (oSurfaceFieldData sFieldData in surfaceFieldDataList)
                            {
                                if (sField.recId == sFieldData.surfaceFieldID)
                                {
                                    // surfaceFieldValueDate is formatted as it is, so a row whose
                                    // date was never set shows the default date in this format
                                    // rather than a blank.
                                    lblDate.Text = sFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                    break;
                                }
                            }
                        }
                        break;
                    #endregion

                    #region CheckBox Control
                    // A checkbox shows "Yes" or "No" rather than a blank. A field with no saved
                    // row counts as unchecked.
                    case pNums.FieldType.Checkbox:
                        Label lblBoolean = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField) != null) lblBoolean = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName) != null) lblBoolean = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName);

                        if (lblBoolean != null)
                        {
                            // "No" is the default, so the label reads "No" both when the stored
                            // value is false and when no row exists.
                            lblBoolean.Text = "No";
                            foreach (oSurfaceFieldData sFieldData in surfaceFieldDataList)
                            {
                                if (sField.recId == sFieldData.surfaceFieldID)
                                {
                                    if (sFieldData.surfaceFieldValueBool == true)
                                    {
                                        lblBoolean.Text = "Yes";
                                    }
                                    break;
                                }
                            }
                        }
                        break;
                    #endregion

                    #region DropDownList Control
                    // A drop-down shows the lookup display text only. Unlike the radio-button and
                    // multi-select cases, it ignores alternateView and customCode.
                    case pNums.FieldType.DropDown:
                        Label lblddl = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField) != null) lblddl = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName) != null) lblddl = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName);

                        if (lblddl != null)
                        {
                            lblddl.Text = "";
                            foreach (oSurfaceFieldData sFieldData in surfaceFieldDataList)
                            {
                                if (sField.recId == sFieldData.surfaceFieldID)
                                {
                                    // Only the first lookup record is used. An unknown id leaves
                                    // the label empty, as it was cleared above.
                                    foreach (oSurfaceLookup sLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", sFieldData.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                    {
                                        lblddl.Text = sLookup.display;
                                        break;
                                    }
                                    break;
                                }
                            }
                        }
                        break;
                    #endregion

                    #region varchar Control
                    // Treated the same as Text: the stored string is HTML-encoded before it goes
                    // into the label.
                    case pNums.FieldType.Varchar:
                        Label lblVarChar = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField) != null) lblVarChar = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName) != null) lblVarChar = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName);

                        if (lblVarChar != null)
                        {
                            lblVarChar.Text = "";
                            foreach (oSurfaceFieldData sFieldData in surfaceFieldDataList)
                            {
                                if (sField.recId == sFieldData.surfaceFieldID)
                                {
                                    lblVarChar.Text = HttpUtility.HtmlEncode(sFieldData.surfaceFieldValueChar);
                                    break;
                                }
                            }
                        }
                        break;
                    #endregion

                    #region Decimal Control
                    // Formatted the same way as Currency.
                    case pNums.FieldType.Decimal:
                        Label lblctrlDecimal = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField) != null) lblctrlDecimal = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName) != null) lblctrlDecimal = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName);

                        if (lblctrlDecimal != null)
                        {
                            lblctrlDecimal.Text = "";
                            foreach (oSurfaceFieldData sFieldData in surfaceFieldDataList)
                            {
                                if (sField.recId == sFieldData.surfaceFieldID)
                                {
                                    lblctrlDecimal.Text = utils.returnFormattedDecimal(Convert.ToString(sFieldData.surfaceFieldValueDecimal), false);
                                    break;
                                }
                            }
                        }
                        break;
                    #endregion

                    #region Multiple Lookup Control
                    // A checkbox-list value holds lookup ids separated by "~|~". Each id may carry
                    // override text after a "~R~" marker; only the id part is used, so the
                    // override text itself is never shown here.
                    case pNums.FieldType.CheckBoxList:
                        Label lblMultipleLookup = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField) != null) lblMultipleLookup = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName) != null) lblMultipleLookup = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName);

                        if (lblMultipleLookup != null)
                        {
                            // This loop has no break after a match, so if more than one row
                            // matches, the last row with a non-empty value sets the label.
                            lblMultipleLookup.Text = "";
                            foreach (oSurfaceFieldData sFieldData in surfaceFieldDataList)
                            {
                                
                                if (sField.recId == sFieldData.surfaceFieldID)
                                {

                                    // An empty stored value leaves the label blank and skips the
                                    // split and lookups.
                                    if (sFieldData.surfaceFieldValueChar.ToString() != "")
                                    {
                                        string valueDisplay = "";
                                        // StringSplitOptions.None keeps empty parts. An empty part
                                        // then queries a blank id, and if that query returns no
                                        // record nothing is added for it.
                                        string[] choices = sFieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None);
                                        foreach (string chc in choices)
                                        {
                                            // For example, "7~R~Other text~|~9" gives the parts
                                            // "7~R~Other text" and "9", which resolve as ids 7 and
                                            // 9.
                                            string choice = "";
                                            // Make sure to get the surfaceLookupId if override text exists
                                            if (chc.IndexOf("~R~") >= 0) choice = chc.Substring(0, chc.IndexOf("~R~"));
                                            else choice = chc; 
                                            // One query per id. The break below keeps only the
                                            // first record, so each id adds at most one display
                                            // text.
                                            foreach (oSurfaceLookup surfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", choice, "", "pal_", false))
                                            {
                                                // The first match starts the string and later ones
                                                // are joined with ", ", giving for example "Red,
                                                // Blue".
                                                if (valueDisplay == "")
                                                {
                                                    valueDisplay = surfaceLookup.display;
                                                }
                                                else
                                                {
                                                    valueDisplay = valueDisplay + ", " + surfaceLookup.display;
                                                }
                                                break;
                                            }
                                        }
                                        // The joined text is written once after all ids are
                                        // resolved.
                                        lblMultipleLookup.Text = valueDisplay;
                                    }
                                }
                            }
                        }
                        break;
                    #endregion

                    #region Image Control
                    // An image field stores a file name under /upload/surface/. The label receives
                    // raw HTML that displays that file, capped at 350 pixels high.
                    case pNums.FieldType.Image:
                        Label lblImageControl = null;
                        if (parentSurfaceField != "")
                        {
                            if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField) != null) lblImageControl = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName + "__" + parentSurfaceField);
                        }
                        else if (pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName) != null) lblImageControl = (Label)pnlSurfaceView.FindControl("lblC_" + colNum + sField.surfaceFieldName);

                        if (lblImageControl != null)
                        {
                            lblImageControl.Text = "";
                            foreach (oSurfaceFieldData sFieldData in surfaceFieldDataList)
                            {
                                if (sField.recId == sFieldData.surfaceFieldID)
                                {
                                    // The file name is attribute-encoded because it sits inside
                                    // the src attribute. The img ID uses colNum and the field name
                                    // but not parentSurfaceField, so two image fields with the
                                    // same name under different parents in one column get the same
                                    // ID.
                                    lblImageControl.Text = "<div style=\"height:350px;\"><img ID=\"imgC" + colNum + sField.surfaceFieldName + "\" src=\"/upload/surface/" + HttpUtility.HtmlAttributeEncode(sFieldData.surfaceFieldValueChar) + "\" class=\"img-responsive img-center\" style=\"max-height:350px;\"></div>";
                                    break;
                                }
                            }
                        }
                        break;
                    #endregion
                }

            }



        }
        catch (Exception exc)
        {
            // Logs the method name, the exception message and the session user. Fields filled
            // before the failure keep their text.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.Message, Session["user"]);
            // Passing false to Redirect does not end the response at once, so the rest of the page
            // lifecycle still runs after this handler.
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region Populate Surface Form ContentType Panels
    /// <summary>
    /// Fills the surface form's FlashPlayer labels with stored HTML content.
    /// </summary>
    private void PopulateSurfaceFormContentType(oSurfaceItem _surfaceItem)
    {
        // The field query adds the FlashPlayer type id to its criteria, so the loop handles only
        // those fields.
        try
        {
            // get the current fields in this surface
            ArrayList surfaceFieldList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", _surfaceItem.surfaceId.ToString() + ",1," + (int)pNums.FieldType.FlashPlayer, "sequence", "pal_", false);
           // get the saved data for this item
            ArrayList surfaceFieldDataList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId.ToString() + "," + _surfaceItem.recId.ToString(), "recId", "pal_", false);

            // The Content-type skip and the switch keep the same shape as the compare view, but
            // with this query only the FlashPlayer case does any work.
            foreach (oSurfaceField sField in surfaceFieldList)
            {
                // skip content fields as Page Level in surface form only
                if (sField.surfaceFieldTypeId == (int)pNums.FieldType.Content ) continue;

                // populate control
                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sField.surfaceFieldTypeId))
                {
                    // Each FlashPlayer field points at an oContent record through contentId. That
                    // record's contentHTML is written into the labels without encoding, so it
                    // renders as markup.
                    case pNums.FieldType.FlashPlayer:
                        // This label is looked up by the bare field name, with no column prefix.
                        // Casting a non-Label control with this ID throws and ends in the catch
                        // block.
                        Label lblFlashPlayer = (Label)pnlSurfaceForm.FindControl(sField.surfaceFieldName);
                        if (lblFlashPlayer != null)
                        {
                            // If the query returns several records, each one overwrites the last
                            // and the final one stays. If it returns none, the label keeps its
                            // earlier text.
                            foreach (oContent content in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", sField.contentId.ToString(), "", "pal_", false))
                             lblFlashPlayer.Text = content.contentHTML;
                        }

                        // Check for preview label
                        Label lblvFlashPlayer = (Label)pnlSurfaceForm.FindControl("lblv" + sField.surfaceFieldName);
                        // An optional preview label with the "lblv" prefix gets the same content
                        // from a second, identical query.
                        if (lblvFlashPlayer != null)
                        {
                            foreach (oContent content in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", sField.contentId.ToString(), "", "pal_", false))
                                lblvFlashPlayer.Text = content.contentHTML;
                        }
                        // Other field types have no case, so they fall through the switch with no
                        // effect.
                        break;
                        
                }


            }


        }
        catch (Exception exc)
        {
            // Same handling as the compare view: log, then redirect to the error page without
            // ending the response.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }
    #endregion
}
