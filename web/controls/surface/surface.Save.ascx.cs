/*
 * Saves edits made in a surface's data grid and in its item form back to the database through
 * xData, then refreshes the visible controls to match. SaveSurfaceGrid copies each row's edited
 * controls into stored field data and puts the row back into read mode. PerformSave either updates
 * the current SurfaceAppItem or creates a new item. When it creates one, it then attaches the
 * records, images and image maps that were collected in Session before the item had a recId,
 * writes an audit note and runs the surface's configured post-save action. The remaining helpers
 * show or hide patient fields from a patient type kept in Session, fill age and birthday boxes,
 * reselect a grid tab, rebuild the template file and open a blank form.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections;
using Telerik.Web.UI;
using System.Resources;
using System.Reflection;
using System.Linq;
using System.Web.Mail;
using framework_business;
using framework_library;
using static framework_business.pNums;

public partial class controls_surface_surface : ISurfaceBase
{
    #region "per row repeater"
    /// <summary>
    /// Writes every edited row of rptEdit back to its stored field data records and switches the
    /// row to read mode. Any exception is logged and the user is sent to the error page, so rows
    /// after the failing one are not saved.
    /// </summary>
    private void SaveSurfaceGrid(Repeater rptEdit, int surfaceId)
    {
       
        try
        {
            // Loaded once per call and reused for every row: all fields of this surface, ordered
            // by sequence.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence", "pal_", false);

            // The header cells are looked up under the repeater's first child control, so this
            // expects a header template that holds thEdit and thDelete. The null checks let a grid
            // without those cells pass.
            HtmlTableCell hEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell hDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");
            if (hEdit != null) hEdit.InnerText = "Edit";
            if (hDelete != null) hDelete.InnerText = "Delete";

            // Each row's field values go to separate records. There is no batch write here.
            foreach (RepeaterItem myitem in rptEdit.Items)
            {
                LinkButton lnkEdit = null;
                LinkButton lnkSaveRow = null;
                LinkButton lnkRemove = null;
                LinkButton lnkCancel = null;
                LinkButton lnkView = null;

                lnkEdit = (LinkButton)myitem.FindControl("lnkEdit");
                lnkSaveRow = (LinkButton)myitem.FindControl("lnkSaveRow");
                lnkRemove = (LinkButton)myitem.FindControl("lnkRemove");
                lnkCancel = (LinkButton)myitem.FindControl("lnkCancel");
                lnkView = (LinkButton)myitem.FindControl("lnkView");

                // A row with no lnkEdit is left as it is. For the others, the edit link's
                // CommandArgument carries the item recId, which is used as surfaceItemId in the
                // data lookup below.
                if (lnkEdit != null)
                {
                    int recId = int.Parse(lnkEdit.CommandArgument);
                    // Puts the row into read mode: the noShow class hides an element, so Edit,
                    // Remove and View are shown while Save and Cancel are hidden.
                    if (lnkEdit != null) lnkEdit.RemoveCssClass("noShow");
                    if (lnkSaveRow != null) lnkSaveRow.AddCssClass("noShow");
                    if (lnkRemove != null) lnkRemove.RemoveCssClass("noShow");
                    if (lnkCancel != null) lnkCancel.AddCssClass("noShow");
                    if (lnkView != null) lnkView.RemoveCssClass("noShow");

                    #region "update surface field data"

                    foreach (oSurfaceField _surfaceField in surfaceFields)
                    {
                        // Tab fields hold no per-row data, so they are skipped before any
                        // lookup.
                        if (_surfaceField.surfaceFieldTypeId == FieldType.Tab.GetHashCode())
                            if (_surfaceField.surfaceFieldTypeId == FieldType.Tab.GetHashCode() || !_surfaceField.isGrid || !_surfaceField.isActive) continue;

                        // This lookup runs once per field per row. For example, 10 rows and 6
                        // fields give 60 queries and up to 60 updates.
                        ArrayList _surfaceDatas = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", surfaceId + "," + recId + "," + _surfaceField.recId, "", "pal_", false);
                        // Only an existing data record is updated. If a field has no record for
                        // this item, its edited value is not stored by this method.
                        if (_surfaceDatas != null && _surfaceDatas.Count > 0)
                        {
                            oSurfaceFieldData _surfaceData = (oSurfaceFieldData)_surfaceDatas[0];
                            Label lblToSort = (Label)myitem.FindControl("lblToSort" + _surfaceField.surfaceFieldName);
                            Label lblMain = (Label)myitem.FindControl("lbl" + _surfaceField.surfaceFieldName);
                            // The stored type id is cast to FieldType. A type with no case below
                            // skips the switch, but its record is still written back unchanged at
                            // the update below.
                            FieldType fieldType = (FieldType)Enum.ToObject(typeof(FieldType), _surfaceField.surfaceFieldTypeId);

                            if (lblMain != null) lblMain.RemoveCssClass("noShow");

                            switch (fieldType)
                            {
                                #region "Text Box"
                                case FieldType.Text:
                                    TextBox txtSurfaceFieldName = (TextBox)myitem.FindControl(_surfaceField.surfaceFieldName);
                                    if (txtSurfaceFieldName != null)
                                    {
                                        txtSurfaceFieldName.AddCssClass("noShow");
                                        // The raw text is stored, and HTML encoding is applied
                                        // only to what the labels display.
                                        _surfaceData.surfaceFieldValueChar = txtSurfaceFieldName.Text;
                                       
                                        lblMain.Text = HttpUtility.HtmlEncode(_surfaceData.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(_surfaceData.surfaceFieldValueChar);
                                    }
                                    else
                                    {
                                        //dont do anything
                                    }
                                    break;
                                #endregion
                                #region "Number"
                                case FieldType.Number:
                                    TextBox txtNumber = (TextBox)myitem.FindControl(_surfaceField.surfaceFieldName);
                                    if (txtNumber != null)
                                    {
                                        txtNumber.AddCssClass("noShow");
                                        Int32 tempInt32 = 0;
                                        // If TryParse fails, tempInt32 stays 0, so blank input or
                                        // text such as "abc" stores 0. "2.5" also stores 0 because
                                        // it is not an Int32.
                                        Int32.TryParse(txtNumber.Text, out tempInt32);
                                        _surfaceData.surfaceFieldValueNum = tempInt32;
                                        lblMain.Text = _surfaceData.surfaceFieldValueNum.ToString();
                                        lblToSort.Text = _surfaceData.surfaceFieldValueNum.ToString();
                                    }
                                    else
                                    {
                                        //dont do anything
                                    }
                                    break;
                                #endregion
                                #region "Decimal"
                                case FieldType.Decimal:
                                    TextBox txtDecimal = (TextBox)myitem.FindControl(_surfaceField.surfaceFieldName);
                                    if (txtDecimal != null)
                                    {
                                        txtDecimal.AddCssClass("noShow");
                                        decimal tempDecimal;
                                        tempDecimal = 0;
                                        // A value that cannot be parsed stores 0. The labels show
                                        // the result as formatted by utils.returnFormattedDecimal.
                                        decimal.TryParse(txtDecimal.Text, out tempDecimal);
                                        _surfaceData.surfaceFieldValueDecimal = tempDecimal;
                                        lblMain.Text = utils.returnFormattedDecimal(Convert.ToString(_surfaceData.surfaceFieldValueDecimal), false);
                                        lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(_surfaceData.surfaceFieldValueDecimal), false);
                                    }
                                    else
                                    {
                                        //dont do anything
                                    }
                                    break;
                                #endregion
                                #region "Lookup"
                                // In the grid, a RadioButtonList field is edited with a
                                // DropDownList. The selected value is stored as the lookup id,
                                // with 0 when it is not numeric, and the labels show the item's
                                // text.
                                case FieldType.RadioButtonList:
                                    DropDownList ddlSurfaceFieldName = (DropDownList)myitem.FindControl(_surfaceField.surfaceFieldName);
                                    if (ddlSurfaceFieldName != null)
                                    {
                                        ddlSurfaceFieldName.AddCssClass("noShow");
                                        Int32 tempInt32 = 0;
                                        Int32.TryParse(ddlSurfaceFieldName.SelectedValue, out tempInt32);
                                        _surfaceData.surfaceFieldLookupID = tempInt32;
                                        lblMain.Text = HttpUtility.HtmlEncode(ddlSurfaceFieldName.SelectedItem.Text);
                                        lblToSort.Text = HttpUtility.HtmlEncode(ddlSurfaceFieldName.SelectedItem.Text);
                                    }
                                    else
                                    {
                                        //dont do anything
                                    }
                                    break;
                                #endregion
                                #region "Date"
                                case FieldType.Date:
                                    TextBox txtDate = (TextBox)myitem.FindControl(_surfaceField.surfaceFieldName);
                                    if (txtDate != null)
                                    {
                                        txtDate.AddCssClass("noShow");
                                        // An empty date box leaves the stored date unchanged, and
                                        // the labels keep their previous text.
                                        if (txtDate.Text != string.Empty)
                                        {
                                            _surfaceData.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text);
                                           
                                            lblMain.Text = _surfaceData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            lblToSort.Text = _surfaceData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        }
                                        else
                                        {
                                            //dont do anything
                                        }
                                    }
                                    break;
                                #endregion
                                #region "Checkbox"
                                case FieldType.Checkbox:
                                    CheckBox ChkSurfaceFieldName = (CheckBox)myitem.FindControl(_surfaceField.surfaceFieldName);
                                    // Checkboxes have no text label. A second, display-only
                                    // checkbox named lblchk plus the field name mirrors the edited
                                    // state, and both controls must exist before anything changes.
                                    CheckBox lblchkChkSurfaceFieldName = (CheckBox)myitem.FindControl("lblchk" + _surfaceField.surfaceFieldName);
                                    if (ChkSurfaceFieldName != null && lblchkChkSurfaceFieldName != null)
                                    {
                                        ChkSurfaceFieldName.AddCssClass("noShow");
                                        lblchkChkSurfaceFieldName.RemoveCssClass("noShow");

                                        _surfaceData.surfaceFieldValueBool = ChkSurfaceFieldName.Checked;
                                        lblchkChkSurfaceFieldName.Checked = ChkSurfaceFieldName.Checked;

                                        // The hidden sort label holds Yes or No so that the column
                                        // can be ordered as text.
                                        if (_surfaceData.surfaceFieldValueBool) lblToSort.Text = "Yes";
                                        else lblToSort.Text = "No";
                                    }
                                    break;
                                #endregion
                                #region "Text Area"
                                case FieldType.Note:
                                    HtmlTextArea txtaTextArea = (HtmlTextArea)myitem.FindControl(_surfaceField.surfaceFieldName);
                                    if (txtaTextArea != null)
                                    {
                                        // Sets the text area's whole class attribute to noShow
                                        // instead of adding a class the way the other editors do.
                                        txtaTextArea.Attributes.Add("class", "noShow");
                                        _surfaceData.surfaceFieldValueChar = txtaTextArea.Value;
                                        
                                        lblMain.Text = HttpUtility.HtmlEncode(_surfaceData.surfaceFieldValueChar);
                                        lblToSort.Text = HttpUtility.HtmlEncode(_surfaceData.surfaceFieldValueChar);
                                    }
                                    break;
                                    #endregion
                            }

                            // Written back once per field, after the switch, whether or not a case
                            // changed the record.
                            xData.UpdateTyped("recId", _surfaceData.recId.ToString(), typeof(oSurfaceFieldData), _surfaceData, "pal_", false);
                        }
                    }
                    #endregion
                }
            }
        }
        catch (Exception ex)
        {
            // Redirect with endResponse false does not stop the thread, so page processing goes on
            // after the redirect is issued.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Puts one repeater row back into display mode after a single item is saved. The row's edit
    /// link must exist, because its CommandArgument is parsed without a null check.
    /// </summary>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem)
    {
        try
        {
            #region" update labes and controsl for non editable rows"
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_", false);
            LinkButton lnkEdit = null;
            LinkButton lnkSaveRow = null;

            lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            lnkSaveRow = (LinkButton)rptItem.FindControl("lnkSaveRow");

            // SetRowMode is only called with false when the row belongs to this item, that is,
            // when the row's recId equals _surfaceItem.recId.
            if (int.Parse(lnkEdit.CommandArgument) == _surfaceItem.recId)
                SetRowMode(rptItem, _surfaceItem, false, ref surfaceData);
            #endregion
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region "Save on click next" 
   
    /// <summary>
    /// Saves the form as an existing or a new surface item and returns true only when the item and
    /// its field data were written. With draft set, the item is stored inactive. With finish set on
    /// an edit, an audit note is also written. Validation failure returns false early and shows the
    /// message in pnlResult.
    /// </summary>
    private bool PerformSave(bool finish = false, bool draft = false)
    {
        //if you already have item, then you won't be creating item
        
        #region "save whole item"
        bool result = false;
        // Filled by SaveSurfaceForm. On create, true together with a ParentSurfaceItemId above
        // zero makes the method raise SaveParentSurfaceItem to the parent control.
        bool createdParentItem = false;
        //save the surface data
        oSurfaceItem _surfaceItem = new oSurfaceItem();

        oUser _user = new oUser();
        ArrayList _surfaceDatas = new ArrayList();
        try
        {
            // If there is no user in Session, _user stays a new oUser and its default recId is
            // used for the audit fields below.
            if (utils.verifySession("user")) _user = (oUser)Session["user"]; ;
            // A user who is not a patient must choose which user the item is for. A selected value
            // of "0" stops the save before anything is written.
            if (_user.userType != UserType.Patient.GetHashCode())
            {
                if (this.ddUserLink.SelectedValue == "0")
                {
                    lblResult.Text = "Error: Please select the relevant user";
                    pnlResult.Visible = true;
                    return false;
                }
            }
            
            if (SurfaceApp != null)
            {
                //check if item exists, if not create
                oSurface _surface = SurfaceApp;
                // Updating needs a cached item with a recId. A clone, or no current item, goes to
                // the create branch, so saving a clone makes a new item.
                if (SurfaceAppItem != null && SurfaceAppItem.recId > 0 && !this.IsClone)
                {
                    _surfaceItem = SurfaceAppItem;
                    _surfaceItem.dateUpdated = DateTime.Now;
                    _surfaceItem.updatedBy = _user.recId;
                    // A draft is saved as inactive. A full save makes the item active again, and
                    // both clear isDeleted.
                    _surfaceItem.isActive = !draft;
                    _surfaceItem.isDeleted = false;
                    // SaveSurfaceForm fills the item and _surfaceDatas from the form. If it
                    // returns false, nothing is written and result stays false.
                    if (SaveSurfaceForm(ref _surfaceItem, ref _surfaceDatas, ref createdParentItem))
                    {
                        if (xData.UpdateTyped("recId", _surfaceItem.recId.ToString(), typeof(oSurfaceItem), _surfaceItem, "pal_", false))
                        {
                            #region "bulk update surface field data"
                            // The field data is saved only after the item row is updated
                            // successfully.
                            xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), _surfaceDatas, "pal_", false);
                            #endregion

                            #region "refresh grid"
                            Int32 pageNumber = 0;
                            // The current page comes from a hidden field, and an empty or bad
                            // value gives page 0. The page size is parsed directly from the
                            // entries dropdown.
                            Int32.TryParse(txbPageNumber.Value, out pageNumber);
                            Int32 pageSize = int.Parse(ddSurfaceEntries.SelectedValue);
                            BindSurfaceGrid(pageNumber, pageSize);
                            #endregion
                            // The cached item and its id are updated so that later saves on this
                            // control go through the update branch.
                            SurfaceAppItem = _surfaceItem;
                            SurfaceAppItemId = _surfaceItem.recId;
                            result = true;
                            lblResult.Text = "your item was updated successfully.";

                            if (finish)
                            {
                                // Session newItem is "saved" right after a create. The first
                                // finishing save that follows only clears that flag, so it writes
                                // no "edited" note; later finishing saves do write one.
                                if (!(utils.verifySession("newItem") && Session["newItem"].ToString() == "saved"))
                                {
                                    string _fieldName = "";
                                    // Takes the name of the first active Item_Title field of the
                                    // surface. If there is none, the note's fieldName stays empty.
                                    foreach (Object obj in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", this.SurfaceApp.recId + ","
                                    + FieldType.Item_Title.GetHashCode() + ",1", "", "pal_", false))
                                    {
                                        _fieldName = ((oSurfaceField)obj).surfaceFieldName;
                                        break;
                                    }

                                    // The audit note is tied to the item through entityId and
                                    // stored under the Patients module as an admin note.
                                    oNote _note = new oNote();
                                    _note.moduleId = pNums.Module.Patients.GetHashCode();
                                    _note.typeId = NoteType.Patient_Admin_Note.GetHashCode();
                                    _note.entityId = SurfaceAppItemId;
                                    _note.title = "Surface Item Details Edited";
                                    _note.caption = "The surface item details were edited.";
                                    _note.dateSaved = DateTime.Now;
                                    _note.userIdSaved = _user.recId;
                                    _note.isActive = true;
                                    _note.fieldName = _fieldName;
                                    _note.recId = xData.SaveTyped("recId", typeof(oNote), _note, "pal_", false);
                                }
                                else
                                {
                                    utils.disposeSession("newItem");
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Builds a new item for the current surface. createdBy and dateCreated are set
                    // only here; the update branch sets updatedBy instead.
                    _surfaceItem.surfaceId = _surface.recId;
                    _surfaceItem.isActive = !draft;
                    _surfaceItem.isDeleted = false;
                    _surfaceItem.dateCreated = DateTime.Now;
                    _surfaceItem.createdBy = _user.recId;

                    if (SaveSurfaceForm(ref _surfaceItem, ref _surfaceDatas, ref createdParentItem))
                    {
                        // SaveTyped returns the new recId. A value of 0 or less is taken as a
                        // failed insert, and then no field data, links or note follow.
                        _surfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), _surfaceItem, "pal_", false);

                        if (_surfaceItem.recId > 0)
                        {
                            // The field data records were built before the item had an id, so each
                            // gets the new recId as surfaceItemId before the bulk save.
                            foreach (Object obj in _surfaceDatas)
                                ((oSurfaceFieldData)obj).surfaceItemId = _surfaceItem.recId;

                            #region "bulk save surface field data"
                            xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), _surfaceDatas, "pal_", false);
                            #endregion

                            result = true;

                            #region"refresh grid"
                            Int32 pageNumber = 0;
                            Int32.TryParse(txbPageNumber.Value, out pageNumber);
                            Int32 pageSize = int.Parse(ddSurfaceEntries.SelectedValue);

                            BindSurfaceGrid(pageNumber, pageSize);
                            #endregion
                            SurfaceAppItem = _surfaceItem;
                            SurfaceAppItemId = _surfaceItem.recId;
                            IsClone = false;   // a saved clone is an item of its own: later saves update it

                            lblResult.Text = "your item was created successfully.";

                            #region "move all images that were linked to not yet created itemid and link it"
                            if (utils.verifySession("SurfaceItemImagesNotLinked"))
                            {
                                string sourceFolder = string.Empty;
                                string targetFolder = string.Empty;
                                string fileName = string.Empty;
                                string surfaceFieldId = string.Empty;

                                // Each pending image entry is
                                // "sourceFolder|fileName|surfaceFieldId", and entries are
                                // separated by ';'.
                                foreach (string image in Session["SurfaceItemImagesNotLinked"].ToString().Split(';'))
                                {
                                    sourceFolder = image.Split('|')[0];
                                    fileName = image.Split('|')[1];
                                    surfaceFieldId = image.Split('|')[2];

                                    targetFolder = Path.Combine(Path.GetDirectoryName(sourceFolder.TrimEnd('\\', '/')), _surfaceItem.recId.ToString()) + Path.DirectorySeparatorChar;
                                    utils.validateFolder(targetFolder);

                                    // The file is moved, not copied, so it is no longer in the
                                    // source folder afterwards.
                                    File.Move(Path.Combine(sourceFolder, fileName), targetFolder + fileName);

                                    // The field value becomes a path relative to the image root,
                                    // such as "42/photo.png" for recId 42, on each data record of
                                    // that item and field.
                                    foreach (oSurfaceFieldData _fieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", _surfaceItem.recId + "," + surfaceFieldId, "", "pal_", false))
                                    {
                                        _fieldData.surfaceFieldValueChar = _surfaceItem.recId.ToString() + "/" + fileName;
                                        xData.UpdateTyped("recId", _fieldData.recId.ToString(), typeof(oSurfaceFieldData), _fieldData, "pal_", false);
                                    }
                                }
                                utils.disposeSession("SurfaceItemImagesNotLinked");
                            }
                            #endregion
                            #region "link the referral/diagnosis items that were not created and are linked to this item"
                            // These diagnosis objects were kept whole in Session and are written
                            // back with only surfaceItemId changed.
                            if (utils.verifySession("PatientDiagnosisItemsNotLinked"))
                            {
                                foreach (oMedicalPatientDiagnosis _diagnosisItem in (ArrayList)Session["PatientDiagnosisItemsNotLinked"])
                                {
                                    _diagnosisItem.surfaceItemId = _surfaceItem.recId;
                                    xData.UpdateTyped("recId", _diagnosisItem.recId.ToString(), typeof(oMedicalPatientDiagnosis), _diagnosisItem, "pal_", false);
                                }
                            }
                            #endregion
                            #region "link the booking link items that were not created and are linked to this item"
                            // The bookings are handled the same way, and their session list is
                            // cleared after the create branch.
                            if (utils.verifySession("PatientBookingItemsNotLinked"))
                            {
                                foreach (oMedicalPatientProcedureBooking _bookingItem in (ArrayList)Session["PatientBookingItemsNotLinked"])
                                {
                                    _bookingItem.surfaceItemId = _surfaceItem.recId;
                                    xData.UpdateTyped("recId", _bookingItem.recId.ToString(), typeof(oMedicalPatientProcedureBooking), _bookingItem, "pal_", false);
                                }
                            }
                            #endregion
                            #region "link the complaints and the overview that were not created and are linked to this item"
                            // Complaints are held by recId and read again: they may have been edited since.
                            if (utils.verifySession("PatientComplaintItemsNotLinked"))
                            {
                                // Every stored id is read again, and each record found gets the
                                // new item id. Ids with no record are passed over.
                                foreach (int _complaintId in (ArrayList)Session["PatientComplaintItemsNotLinked"])
                                    foreach (oMedicalPatientComplaints _complaintItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientComplaints), "recId", _complaintId.ToString(), "", "pal_", false))
                                    {
                                        _complaintItem.surfaceItemId = _surfaceItem.recId;
                                        xData.UpdateTyped("recId", _complaintItem.recId.ToString(), typeof(oMedicalPatientComplaints), _complaintItem, "pal_", false);
                                    }
                                utils.disposeSession("PatientComplaintItemsNotLinked");
                            }
                            if (utils.verifySession("PatientOverviewItemsNotLinked"))
                            {
                                // Overview objects are kept whole in Session, like diagnoses, and
                                // their list is cleared as soon as they are linked.
                                foreach (oMedicalPatientOverview _overviewItem in (ArrayList)Session["PatientOverviewItemsNotLinked"])
                                {
                                    _overviewItem.surfaceItemId = _surfaceItem.recId;
                                    xData.UpdateTyped("recId", _overviewItem.recId.ToString(), typeof(oMedicalPatientOverview), _overviewItem, "pal_", false);
                                }
                                utils.disposeSession("PatientOverviewItemsNotLinked");
                            }
                            #endregion

                            // The name of the first active Item_Title field is recorded on the
                            // creation note, as in the edit branch.
                            string _fieldName = "";
                            foreach (Object obj in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", this.SurfaceApp.recId + ","
                            + FieldType.Item_Title.GetHashCode() + ",1", "", "pal_", false))
                            {
                                _fieldName = ((oSurfaceField)obj).surfaceFieldName;
                                break;
                            }


                            // The creation note uses SurfaceAppItemId, which was set to the new
                            // recId above.
                            oNote _note = new oNote();
                            _note.moduleId = pNums.Module.Patients.GetHashCode();
                            _note.typeId = NoteType.Patient_Item_Created.GetHashCode();
                            _note.entityId = SurfaceAppItemId;
                            _note.title = "Surface Item Created";
                            _note.caption = "A new surface item was created.";
                            _note.dateSaved = DateTime.Now;
                            _note.userIdSaved = _user.recId;
                            _note.isActive = true;
                            _note.fieldName = _fieldName;
                            _note.recId = xData.SaveTyped("recId", typeof(oNote), _note, "pal_", false);

                            // Read by the next finishing save in the update branch to skip its
                            // first "edited" note.
                            Session["newItem"] = "saved";
                            //check if all links to parent are created, if so raise event to save the parent
                            if (createdParentItem && ParentSurfaceItemId > 0)
                            {
                                // The parent item's id goes as the command argument, and the event
                                // bubbles up through the control tree.
                                CommandEventArgs ce = new CommandEventArgs("SaveParentSurfaceItem", ParentSurfaceItemId);
                                this.RaiseBubbleEvent(null, ce);
                            }
                        }
                    }
                    // Cleared after every create attempt, including one where SaveSurfaceForm or
                    // the insert failed.
                    utils.disposeSession("PatientDiagnosisItemsNotLinked");
                    utils.disposeSession("PatientBookingItemsNotLinked");
                }
                
                #region "link image maps if any"
                // This runs for both edit and create once the item has its recId. It links each
                // pending image map to _surfaceItem.recId and activates it, and the session list is
                // cleared afterwards. A create that failed keeps them pending.
                if (_surfaceItem.recId > 0 && utils.verifySession("ImageMapItemsNotLinked"))
                {
                    foreach (oImageMap _imageMap in (ArrayList)Session["ImageMapItemsNotLinked"])
                    {
                        _imageMap.surfaceItemId = _surfaceItem.recId;
                        _imageMap.isActive = true;
                        xData.UpdateTyped("recId", _imageMap.recId.ToString(), typeof(oImageMap), _imageMap, "pal_", false);
                    }
                }
                // The list is cleared only once the item has a recId, in step with the linking
                // above.
                if (_surfaceItem.recId > 0) utils.disposeSession("ImageMapItemsNotLinked");
                #endregion
               
                #region "execute actions after save"
                // Post-save actions run only after a successful save.
                if (result)
                {
                    // Up to one action record is looked up, through the surface's surfaceActionId.
                    // It runs only when its action text is exactly "Surface Save".
                    if (SurfaceApp.surfaceActionId > 0)
                        foreach (Object obj in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", SurfaceApp.surfaceActionId.ToString(), "", "pal_", false))
                        {
                            // SurfaceSave receives the saved item, the user and three values from
                            // appSettings: WebAddy, admin and from.
                            if (((oSurfaceAction)obj).action == "Surface Save") 
                                xSurfaceCustomAction.SurfaceSave(SurfaceApp, SurfaceAppItem, _user.recId, ConfigurationManager.AppSettings["WebAddy"],ConfigurationManager.AppSettings["admin"], ConfigurationManager.AppSettings["from"]);
                        }
                }
                #endregion

                #region "patient type"
                // Re-reads the patient type from the generated dropdown with this id, so that
                // field visibility follows the value just saved.
                SetPatientType("PatientType_PatientType_PatientType");
                #endregion

            }
        }
        catch (Exception ex)
        {
            // Errors are logged with the current user and the page redirects, and the method still
            // returns result as it was before the exception.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
        // True only when the item and its field data were saved in either branch.
        return result;
        #endregion

    }

    /// <summary>
    /// Writes whole years between the date in sourceID and now into destinationID. Nothing changes
    /// when either box is missing or the date box is empty.
    /// </summary>
    private void CalculateAge(string sourceID, string destinationID)
    {
        oAge _age = new oAge();
        TextBox txtDate = (TextBox)this.pnlSurfaceForm.FindControl(sourceID);
        TextBox txt = (TextBox)this.pnlSurfaceForm.FindControl(destinationID);

        if (txtDate != null && txtDate.Text != string.Empty && txt != null)
        {
            // Only the years part of the oAge result is shown.
            _age = utils.FormatAge(utils.formatStringToDate(txtDate.Text), DateTime.Now);
            txt.Text = _age.years.ToString();
        }
    }

    /// <summary>
    /// Stores Adult or Child in Session["PatientType"] from the selected text of the dropdown with
    /// this id, then applies the field visibility for that type.
    /// </summary>
    private void SetPatientType(string sourceID)
    {
        try
        {

            DropDownList ddl = (DropDownList)this.pnlSurfaceForm.FindControl(sourceID);
            if (ddl != null)
            {
                // Any selected text that contains "Adult" gives Adult. Every other text, including
                // an empty one, gives Child.
                if (ddl.SelectedItem.Text.Contains("Adult")) Session["PatientType"] = PatientType.Adult.GetHashCode();
                else Session["PatientType"] = PatientType.Child.GetHashCode();

                SetCustomVisible();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills destinationID with the birthday that utils.FormatBirthdayFromID derives from the ID
    /// number text in sourceID, formatted as dd/MM/yyyy.
    /// </summary>
    private void CalculatebirthdayFromID(string sourceID, string destinationID)
    {
        oAge _age = new oAge();
        TextBox txtIdNumber = (TextBox)this.pnlSurfaceForm.FindControl(sourceID);
        TextBox txt = (TextBox)this.pnlSurfaceForm.FindControl(destinationID);

        // Both boxes must exist. The ID text is passed on even when it is empty.
        if (txtIdNumber != null && txt != null) txt.Text = utils.FormatBirthdayFromID(txtIdNumber.Text).ToString("dd/MM/yyyy");
    }


    /// <summary>
    /// On a tabbed grid, registers startup script that shows the Bootstrap tab matching this
    /// repeater again after a postback.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater)
    {
        if (SurfaceApp != null)
        {
            // Every grid options record of the surface is checked, and tab selection only happens
            // when one of them has isTabbed set.
            foreach (Object obj in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_", false))
            {
                if (((oSurfaceGridOptions)obj).isTabbed)
                {
                    // The repeater id is "rpt" followed by the Tab field's recId. For example,
                    // "rpt57" gives 57.
                    int fieldId = int.Parse(repeater.ID.Replace("rpt", ""));
                    // Active Tab fields in sequence order. A field's place in this list matches
                    // the order of the tabs in #gSurfaceTabs.
                    ArrayList _surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + FieldType.Tab.GetHashCode(), "sequence", "pal_", false);
                    int counter = 0;
                    foreach (oSurfaceField _sField in _surfaceFields)
                    {
                        counter++;
                        if (_sField.recId == fieldId)
                        {
                            // jQuery :eq is zero-based, so the position among active Tab fields
                            // is counter - 1. For example, the third Tab field gives li:eq(2).
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ClickGridTab", "$('#gSurfaceTabs li:eq(" + (counter - 1) + ") a').tab('show');", true);
                            break;
                        }

                    }
                }
            }
        }
    }

    #endregion
    #region "build control"
    /// <summary>
    /// This rebuilds the generated template file for each Patients module record. It uses no state
    /// from this control.
    /// </summary>
    void BuildControl(oSurface surface)
    {
        // Runs once for each module record with the Patients id and writes the template into
        // controlPath plus that module's control path.
        foreach (Object mod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", pNums.Module.Patients.GetHashCode().ToString(), "", "pal_", false))
            surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + ((oModule)mod).control, surfacePath, true);//rebuilds the file
    }
    #endregion

    #region "new item"
    //whenever we have tertiary tables like procedures we don't always want to initiate new surface and tertiary item , this method will
    //just clear session items and set permentantly build the surface item
    private void NewItem()
    {
        // Clears the current item, clone flag and active tab so that the next save takes the
        // create branch of PerformSave.
        oSurface _surface = SurfaceApp;
        SurfaceAppItem = null;
        SurfaceAppItemId = 0;
        IsClone = false;
        ActiveTabPanel = string.Empty;

        oSurfaceItem _surfaceItem = new oSurfaceItem();
        _surfaceItem.surfaceId = _surface.recId;
        // A blank item that only has its surfaceId set fills the form with empty values.
        PopulateSurfaceForm(_surfaceItem, true);
        TogglePanels("pnlSurfaceForm");

        // For a modal surface, the form is shown with the Bootstrap modal call. The modal id is
        // modSurfaceForm followed by the surface name.
        if (SurfaceApp.isModal) ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);

    }
    #endregion
   
    /// <summary>
    /// Shows or hides the generated patient fields and groups according to Session["PatientType"].
    /// Nothing happens when that session key is absent.
    /// </summary>
    private void SetCustomVisible()
    {
        try
        {
            if (utils.verifySession("PatientType"))
            {
                // isAdult and isChild compare the raw session value with Adult and Child. Fields shown
                // for an adult are hidden for a child, and a value that is neither hides both groups.
                bool isAdult = (Convert.ToInt32(Session["PatientType"].ToString()) == (int)PatientType.Adult);
                bool isChild = (Convert.ToInt32(Session["PatientType"].ToString()) == (int)PatientType.Child);

                // Controls are found by their generated names. Any control that does not exist is
                // skipped, so surfaces without these fields are left alone.
                Control c = this.FindControl("srtPatientInformation_PatientDetails_IDPassportNumber");
                if (c != null) c.Visible = isAdult;
                c = this.FindControl("srtPatientInformation_PatientDetails_MobileNumber");
                if (c != null) c.Visible = isAdult;
                c = this.FindControl("srtPatientInformation_PatientDetails_TelephoneH");
                if (c != null) c.Visible = isAdult;
                c = this.FindControl("srtPatientInformation_PatientDetails_TelephoneW");
                if (c != null) c.Visible = isAdult;
                c = this.FindControl("srtPatientInformation_PatientDetails_EmailAddress");
                if (c != null) c.Visible = isAdult;
                c = this.FindControl("srtPatientInformation_PatientDetails_NumberofChildren");
                if (c != null) c.Visible = isAdult;
                c = this.FindControl("srtPatientInformation_PatientDetails_AgesofChildren");
                if (c != null) c.Visible = isAdult;
                c = this.FindControl("srtPatientInformation_PatientDetails_EmployerName");
                if (c != null) c.Visible = isAdult;
                c = this.FindControl("srtPatientInformation_PatientDetails_Occupation");
                if (c != null) c.Visible = isAdult;

                c = this.FindControl("srtPatientInformation_PatientDetails_Age");
                if (c != null) c.Visible = isChild;
                c = this.FindControl("srtPatientInformation_PatientDetails_BirthHeightcm");
                if (c != null) c.Visible = isChild;
                c = this.FindControl("srtPatientInformation_PatientDetails_BirthWeightkg");
                if (c != null) c.Visible = isChild;
                c = this.FindControl("srtPatientInformation_PatientDetails_CurrentHeightcm");
                if (c != null) c.Visible = isChild;
                c = this.FindControl("srtPatientInformation_PatientDetails_CurrentWeightkg");
                if (c != null) c.Visible = isChild;
                c = this.FindControl("srtPatientInformation_PatientDetails_Placeholder");
                if (c != null) c.Visible = isChild;

                // Mother and father detail groups belong to children, and the spouse group belongs
                // to adults.
                c = this.FindControl("divfPatientInformation_MotherDetails");
                if (c != null) c.Visible = isChild;
                c = this.FindControl("divfPatientInformation_FatherDetails");
                if (c != null) c.Visible = isChild;
                c = this.FindControl("divfPatientInformation_SpouseDetailsifapplicable");
                if (c != null) c.Visible = isAdult;

                // The copy-from buttons follow the same split: spouse and patient for adults,
                // mother and father for children.
                c = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient");
                if (c != null) c.Visible = isAdult;
                c = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse");
                if (c != null) c.Visible = isAdult;
                c = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromMother");
                if (c != null) c.Visible = isChild;
                c = this.FindControl("srtPatientInformation_PersonResponsibleforAccountPayment_CopyFromFather");
                if (c != null) c.Visible = isChild;

                c = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromSpouse");
                if (c != null) c.Visible = isAdult;
                c = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromMother");
                if (c != null) c.Visible = isChild;
                c = this.FindControl("srtPatientInformation_EmergencyContact_CopyFromFather");
                if (c != null) c.Visible = isChild;

                // Visibility set on the server reaches the browser on a partial postback only when
                // the enclosing UpdatePanel is updated: the groups (divf) are in upSurface.
                upSurface.Update();
                // The inner update panels are refreshed only when they exist, and each is looked
                // up twice: once to test it and once to cast it.
                if (this.FindControl("upPatientInformation_PatientDetails") != null) ((UpdatePanel)this.FindControl("upPatientInformation_PatientDetails")).Update();
                if (this.FindControl("upPatientInformation_SpouseDetailsifapplicable") != null) ((UpdatePanel)this.FindControl("upPatientInformation_SpouseDetailsifapplicable")).Update();
                if (this.FindControl("upPatientInformation_FatherDetails") != null) ((UpdatePanel)this.FindControl("upPatientInformation_FatherDetails")).Update();
                if (this.FindControl("upPatientInformation_MotherDetails") != null) ((UpdatePanel)this.FindControl("upPatientInformation_MotherDetails")).Update();
                if (this.FindControl("upPatientInformation_PersonResponsibleforAccountPayment") != null) ((UpdatePanel)this.FindControl("upPatientInformation_PersonResponsibleforAccountPayment")).Update();
                if (this.FindControl("upPatientInformation_EmergencyContact") != null) ((UpdatePanel)this.FindControl("upPatientInformation_EmergencyContact")).Update();

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
