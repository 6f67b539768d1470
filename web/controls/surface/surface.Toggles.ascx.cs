/*
 * Switches the surface control between its grid, form, view and compare panels, and switches its
 * repeater grid between read and edit states, mostly by adding and removing the "noShow" CSS class
 * on links, labels and inputs. TogglePanels picks the visible panel set and uses
 * ToggleHeadingButtonVisibility to show or hide the heading New and Edit buttons through the
 * "noShowSurfaceAdd" class. ToggleGridEdit flips every row of a repeater at once, while
 * ToggleRowEdit hands one matching row to SetRowMode, which also loads that item's stored field
 * data. Errors in the grid methods are logged and redirect to /error.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using System.Reflection;
using framework_library;
using Telerik.Web.UI;
using System.Web;
using System.Web.UI.HtmlControls;

public partial class controls_surface_surface : ISurfaceBase
{
    #region Core

    /// <summary>
    /// Shows or hides a heading button by adding or removing the "noShowSurfaceAdd" class while
    /// keeping its other classes. Any exception, such as one from a null button, is swallowed by
    /// the empty catch, so the panel switch that called it carries on.
    /// </summary>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn)
    {

        try
        {
            string css = "noShowSurfaceAdd";
            // The class string is split on spaces, and empty tokens and every copy of the class
            // are dropped; when hiding, the class is appended exactly once, so repeated calls
            // never stack it. Example: "btn  noShowSurfaceAdd" becomes "btn" when shown and "btn
            // noShowSurfaceAdd" when hidden.
            if (show) btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new string[] { "", css }).ToArray());
            else btn.CssClass = string.Join(" ", btn.CssClass.Split(' ').Except(new string[] { "", css }).Concat(new string[] { css }).ToArray());

        } catch { };

    }

    /// <summary>
    /// Sets which of the four surface panels is visible for panelName, along with the matching
    /// heading buttons and links. A name that matches no case changes no panel, yet the heading
    /// update and the hiding of pnlResult at the end still run.
    /// </summary>
    private void TogglePanels(string panelName)
    {
        switch (panelName)
        {
            // Grid mode offers New, hides Edit, and hides the refresh, save and back links
            // together with every other panel.
            case "pnlSurfaceGrid":
                {

                    this.ToggleHeadingButtonVisibility(true, btnNew);
                    this.ToggleHeadingButtonVisibility(false, btnEdit);

                    pnlSurfaceGrid.Visible = true;
                    pnlSurfaceForm.Visible = false;
                    pnlSurfaceView.Visible = false;
                    pnlSurfaceCompare.Visible = false;
                    lnkRefresh.Visible = false;
                    lnkSave.Visible = false;
                    lnkBack.Visible = false;
                    break;
                }
            // Form mode hides both heading buttons. lnkRefresh, lnkSave and lnkBack are not set
            // here, so they keep whatever visibility they had before.
            case "pnlSurfaceForm":
                this.ToggleHeadingButtonVisibility(false, btnNew);
                this.ToggleHeadingButtonVisibility(false, btnEdit);

                // In a modal surface the grid stays visible alongside the form; otherwise only the
                // form shows.
                pnlSurfaceGrid.Visible = (SurfaceApp.isModal) ? true : false;
                pnlSurfaceForm.Visible = true;
                pnlSurfaceView.Visible = false;
                pnlSurfaceCompare.Visible = false;
                break;
            case "pnlSurfaceView":
                // View mode also leaves lnkRefresh, lnkSave and lnkBack as they were.
                this.ToggleHeadingButtonVisibility(false, btnNew);


                // The heading Edit button is offered only when the grid edit type is Row and the
                // surface is not modal; any other combination hides it.
                if (SurfaceAppGridEditTypeId == ((int)pNums.SurfaceGridEditType.Row) && SurfaceApp.isModal == false)
                    this.ToggleHeadingButtonVisibility(true, btnEdit);

                else
                    this.ToggleHeadingButtonVisibility(false, btnEdit);

                pnlSurfaceView.Visible = true;
                pnlSurfaceGrid.Visible = (SurfaceApp.isModal) ? true : false;
                pnlSurfaceForm.Visible = false;
                pnlSurfaceCompare.Visible = false;

                break;
            // Compare mode shows only the compare panel and, like grid mode, offers New and hides
            // the three links.
            case "pnlSurfaceCompare":

                this.ToggleHeadingButtonVisibility(true, btnNew);
                this.ToggleHeadingButtonVisibility(false, btnEdit);

                pnlSurfaceView.Visible = false;
                pnlSurfaceGrid.Visible = false;
                pnlSurfaceForm.Visible = false;
                pnlSurfaceCompare.Visible = true;
                lnkRefresh.Visible = false;
                lnkSave.Visible = false;
                lnkBack.Visible = false;
                break;
        }
        // Runs after every case, including an unmatched name.
        upHeading.Update();
        // The result panel is hidden whichever panel was chosen.
        pnlResult.Visible = false;
    }

    /// <summary>
    /// Puts every row of rptEdit into edit or read mode at once. The header's Edit and Delete
    /// captions become Save and Cancel, each row's action links swap, and for every surface field
    /// the row's display label and its input swap visibility. Any exception is logged and redirects
    /// to /error.
    /// </summary>
    private void ToggleGridEdit(bool editMode, Repeater rptEdit, int itemID, int surfaceId)
    {
        try
        {
            // Loads the oSurfaceField records for surfaceId, with "sequence" passed as the
            // ordering argument; this one list drives the field handling in every row below.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence");

            // The header cells are found under the first child of the repeater's first item, which
            // is the header when a HeaderTemplate is present; a repeater with no controls throws
            // here and ends in the error redirect.
            HtmlTableCell gridEditCell = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell gridDeleteCell = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");
            if (gridEditCell != null) gridEditCell.InnerText = (editMode) ? "Save" : "Edit";
            if (gridDeleteCell != null) gridDeleteCell.InnerText = (editMode) ? "Cancel" : "Delete";

            // Each row's action links are looked up by fixed IDs, and any link that is absent is
            // skipped.
            foreach (RepeaterItem item in rptEdit.Items)
            {
                LinkButton lnkGridEdit = null;
                LinkButton lnkGridSave = null;
                LinkButton lnkGridRemove = null;
                LinkButton lnkGridCancel = null;
                LinkButton lnkGridView = null;

                lnkGridEdit = (LinkButton)item.FindControl("lnkEdit");
                lnkGridSave = (LinkButton)item.FindControl("lnkSaveRow");
                lnkGridRemove = (LinkButton)item.FindControl("lnkRemove");
                lnkGridCancel = (LinkButton)item.FindControl("lnkCancel");
                lnkGridView = (LinkButton)item.FindControl("lnkView");

                // Edit mode shows Save and Cancel and hides Edit, Remove and View; read mode does
                // the reverse.
                if (editMode)
                {
                    if (lnkGridEdit != null) lnkGridEdit.AddCssClass("noShow");
                    if (lnkGridSave != null) lnkGridSave.RemoveCssClass("noShow");
                    if (lnkGridRemove != null) lnkGridRemove.AddCssClass("noShow");
                    if (lnkGridCancel != null) lnkGridCancel.RemoveCssClass("noShow");
                    if (lnkGridView != null) lnkGridView.AddCssClass("noShow");
                }
                else
                {
                    if (lnkGridEdit != null) lnkGridEdit.RemoveCssClass("noShow");
                    if (lnkGridSave != null) lnkGridSave.AddCssClass("noShow");
                    if (lnkGridRemove != null) lnkGridRemove.RemoveCssClass("noShow");
                    if (lnkGridCancel != null) lnkGridCancel.AddCssClass("noShow");
                    if (lnkGridView != null) lnkGridView.RemoveCssClass("noShow");
                }

                foreach (oSurfaceField field in surfaceFields)
                {
                    // txtMultiple fields have no edit control, so their display label is left
                    // untouched.
                    if (field.surfaceFieldTypeId == (int)pNums.FieldType.txtMultiple) continue;


                    // A field's read-only label has the ID "lbl" plus the field name, and its
                    // input uses the bare field name.
                    Label label = (Label)item.FindControl("lbl" + field.surfaceFieldName);
                    pNums.FieldType enmFieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);

                    // The label is hidden in edit mode for every field type that reaches this
                    // point, so a type with no case below shows no control at all while editing.
                    if (label != null)
                        if (editMode) label.AddCssClass("noShow");
                        else label.RemoveCssClass("noShow");
                    switch (enmFieldType)
                    {
                        // Text, Number and Currency inputs only swap visibility here; their text
                        // is not reloaded from the label.
                        case pNums.FieldType.Text:
                            TextBox txt = (TextBox)item.FindControl(field.surfaceFieldName);
                            if (txt != null)
                                if (editMode) txt.RemoveCssClass("noShow");
                                else txt.AddCssClass("noShow");
                            break;
                        case pNums.FieldType.Number:
                            txt = (TextBox)item.FindControl(field.surfaceFieldName);
                            if (txt != null)
                                if (editMode) txt.RemoveCssClass("noShow");
                                else txt.AddCssClass("noShow");
                            break;

                        case pNums.FieldType.Currency:
                            txt = (TextBox)item.FindControl(field.surfaceFieldName);
                            if (txt != null)
                                if (editMode) txt.RemoveCssClass("noShow");
                                else txt.AddCssClass("noShow");
                            break;
                        case pNums.FieldType.RadioButtonList:

                            DropDownList ddl = (DropDownList)item.FindControl(field.surfaceFieldName);
                            if (ddl != null)
                                if (editMode)
                                {
                                    // The item whose text the label shows is selected (none when no
                                    // item has that text). If the label is missing, it throws and
                                    // ends in the error redirect.
                                    ddl.SelectedIndex = ddl.Items.IndexOf(ddl.Items.FindByText(HttpUtility.HtmlDecode(label.Text)));
                                    ddl.RemoveCssClass("noShow");
                                }
                                else
                                {
                                    ddl.AddCssClass("noShow");
                                }
                            break;
                        case pNums.FieldType.Date:
                            // The date box is filled from the label's text when editing; if the
                            // label is missing, it throws and ends in the error redirect.
                            TextBox dtp = (TextBox)item.FindControl(field.surfaceFieldName);
                            if (dtp != null)
                                if (editMode)
                                {
                                    dtp.Text = label.Text;
                                    dtp.RemoveCssClass("noShow");
                                }
                                else dtp.AddCssClass("noShow");
                            break;
                        case pNums.FieldType.Checkbox:
                            CheckBox chk = (CheckBox)item.FindControl(field.surfaceFieldName);
                            CheckBox lblChk = (CheckBox)item.FindControl("lblchk" + field.surfaceFieldName);
                            // A Checkbox field is toggled only when both checkboxes exist. The
                            // read-only one is a CheckBox prefixed "lblchk".
                            if (chk != null && lblChk != null)
                                if (editMode)
                                {
                                    lblChk.AddCssClass("noShow");
                                    chk.RemoveCssClass("noShow");
                                }
                                else
                                {
                                    lblChk.RemoveCssClass("noShow");
                                    chk.AddCssClass("noShow");
                                }
                            break;
                        case pNums.FieldType.Note:
                            HtmlTextArea taLongVarchar = (HtmlTextArea)item.FindControl(field.surfaceFieldName);
                            // Edit mode strips "noShow" from the textarea's class, while read mode
                            // overwrites the whole class attribute with "noShow", dropping any
                            // other classes it had.
                            if (taLongVarchar != null)
                                if (editMode) taLongVarchar.Attributes["class"] = (taLongVarchar.Attributes["class"] ?? string.Empty).Replace("noShow", "");
                                else taLongVarchar.Attributes.Add("class", "noShow");
                            break;
                        // The navigation label was hidden above in edit mode and is shown again
                        // here, so it stays visible in both modes.
                        case pNums.FieldType.SurfaceNavigation:
                            if (label != null) label.RemoveCssClass("noShow");
                            break;
                    }
                }
            }

            return;
        }
        catch (Exception ex)
        {
            // Logs the method name and message together with the session user. Redirect with false
            // does not end the response, so the rest of the page lifecycle still runs.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            this.Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Applies SetRowMode to rptItem only when its lnkEdit CommandArgument parses to itemId, so a
    /// caller can pass each row in turn and only the matching one changes. A row without lnkEdit,
    /// or one with a non-numeric argument, throws and ends in the error redirect.
    /// </summary>
    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, RepeaterItem rptItem)
    {
        try
        {
            ArrayList surfaceData = new ArrayList();
            if (int.Parse(((LinkButton)rptItem.FindControl("lnkEdit")).CommandArgument) == itemId) SetRowMode(rptItem, item, editMode, ref surfaceData);

            return;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            this.Response.Redirect("/error", false);
        }

    }

    #region private methods

    /// <summary>
    /// Switches one repeater row between read and edit mode and keeps its labels and inputs in step
    /// with the stored data. It sets the header captions and this row's links, and while editing it
    /// hides the Edit, Remove and View links on every other row. For each field it then fills the
    /// inputs from the stored row (edit mode), or copies the input values into oSurfaceFieldData
    /// records and the labels (read mode), appending those records to surfaceData.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData)
    {
        try
        {
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence");
            // All field data rows are fetched once for the whole item, keyed by the pair
            // surfaceId,surfaceItemId, and are filtered per field further down.
            DataTable dtSurfaceFieldData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId");
            DataTable dtRow = new DataTable();

            // Clone copies only the schema, so dtRow gets the same columns but no rows and can
            // receive each field's filtered rows.
            dtRow = dtSurfaceFieldData.Clone();


            Label lblGridCell = null;
            LinkButton lnkGridEdit = null;
            LinkButton lnkGridSave = null;
            LinkButton lnkGridRemove = null;
            LinkButton lnkGridCancel = null;
            LinkButton lnkGridView = null;
            lnkGridEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
            lnkGridSave = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            lnkGridRemove = (LinkButton)repeaterItem.FindControl("lnkRemove");
            lnkGridCancel = (LinkButton)repeaterItem.FindControl("lnkCancel");
            lnkGridView = (LinkButton)repeaterItem.FindControl("lnkView");
            // The header cells are reached through the row's parent, which is cast to Repeater; if
            // the row sits in any other kind of container, the cast throws and ends in the error
            // redirect.
            HtmlTableCell gridEditCell = (HtmlTableCell)((Repeater)repeaterItem.Parent).Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell gridDeleteCell = (HtmlTableCell)((Repeater)repeaterItem.Parent).Controls[0].Controls[0].FindControl("thDelete");
            if (editMode)
            {
                if (gridEditCell != null) gridEditCell.InnerText = "Save";
                if (gridDeleteCell != null) gridDeleteCell.InnerText = "Cancel";
                if (lblGridCell != null) lblGridCell.AddCssClass("noShow");
                if (lnkGridEdit != null) lnkGridEdit.AddCssClass("noShow");
                if (lnkGridSave != null) lnkGridSave.RemoveCssClass("noShow");
                if (lnkGridRemove != null) lnkGridRemove.AddCssClass("noShow");
                if (lnkGridCancel != null) lnkGridCancel.RemoveCssClass("noShow");
                if (lnkGridView != null) lnkGridView.AddCssClass("noShow");
            }
            else
            {
                if (gridEditCell != null) gridEditCell.InnerText = "Edit";
                if (gridDeleteCell != null) gridDeleteCell.InnerText = "Delete";
                if (lblGridCell != null) lblGridCell.RemoveCssClass("noShow");
                if (lnkGridEdit != null) lnkGridEdit.RemoveCssClass("noShow");
                if (lnkGridSave != null) lnkGridSave.AddCssClass("noShow");
                if (lnkGridRemove != null) lnkGridRemove.RemoveCssClass("noShow");
                if (lnkGridCancel != null) lnkGridCancel.AddCssClass("noShow");
                if (lnkGridView != null) lnkGridView.RemoveCssClass("noShow");
            }
            // While this row is in edit mode, every other row loses its Edit, Remove and View
            // links, and they come back when it leaves edit mode, so no second row shows those
            // links in the meantime.
            foreach (RepeaterItem item in ((Repeater)repeaterItem.Parent).Items)
            {
                if (item != repeaterItem)
                {
                    LinkButton lnkGridEditRow = (LinkButton)item.FindControl("lnkEdit");
                    LinkButton lnkGridRemoveRow = (LinkButton)item.FindControl("lnkRemove");
                    LinkButton lnkGridViewRow = (LinkButton)item.FindControl("lnkView");

                    if (editMode)
                    {
                        if (lnkGridEditRow != null) lnkGridEditRow.AddCssClass("noShow");
                        if (lnkGridRemoveRow != null) lnkGridRemoveRow.AddCssClass("noShow");
                        if (lnkGridViewRow != null) lnkGridViewRow.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lnkGridEditRow != null) lnkGridEditRow.RemoveCssClass("noShow");
                        if (lnkGridRemoveRow != null) lnkGridRemoveRow.RemoveCssClass("noShow");
                        if (lnkGridViewRow != null) lnkGridViewRow.RemoveCssClass("noShow");
                    }
                }
            }

            foreach (oSurfaceField field in surfaceFields)
            {
                // Build the row
                dtRow.Clear();
                // Copies only this field's rows into the freshly cleared dtRow, so Rows[0] below
                // is the first stored record for this field, or is absent when the field has none.
                dtSurfaceFieldData.AsEnumerable().Where(q => q.Field<int>("surfaceFieldId") == field.recId).CopyToDataTable(dtRow, LoadOption.OverwriteChanges);
                // The filtered rows become oSurfaceFieldData records. If this list is empty, the
                // loop body never runs and the field's label and input are left as they are.
                ArrayList surfaceFieldData = dtRow.ConvertDataTableToList(typeof(oSurfaceFieldData));
                foreach (oSurfaceFieldData fieldData in surfaceFieldData)
                {
                    // The record is stamped with the current field, surface and item IDs before
                    // any value is copied into it.
                    fieldData.surfaceFieldID = field.recId;
                    fieldData.surfaceId = surfaceItem.surfaceId;
                    fieldData.surfaceItemId = surfaceItem.recId;
                    // lblGridCell is looked up again for each field, so the show/hide below acts
                    // on this field's label.
                    lblGridCell = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);
                    if (editMode)
                    {
                        if (lblGridCell != null) lblGridCell.AddCssClass("noShow");
                    }
                    else
                    {
                        if (lblGridCell != null) lblGridCell.RemoveCssClass("noShow");
                    }
                    // Because the two sides of the OR share the same inequality, only the txtMultiple
                    // check decides entry. The isGrid and isActive flags do not change the result.
                    if ((field.surfaceFieldTypeId != (int)pNums.FieldType.txtMultiple) || (field.surfaceFieldTypeId != (int)pNums.FieldType.txtMultiple) && (field.isGrid && field.isActive))
                    {
                        // lblToSort holds a copy of the cell text and has the ID "lblToSort" plus
                        // the field name. The cases below use lblCell and lblToSort without null
                        // checks, so a missing label throws and ends in the error redirect.
                        Label lblToSort = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);
                        Label lblCell = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);


                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.Text:
                                {
                                    TextBox txt = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);

                                    if (txt != null)
                                        if (editMode)
                                        {
                                            // Editing reloads the box from the stored value rather
                                            // than from the label, so text typed in an earlier
                                            // edit is replaced. The labels get the HTML-encoded
                                            // text.
                                            txt.RemoveCssClass("noShow");
                                            string cellValue = string.Empty;
                                            if (dtRow.Rows.Count > 0) cellValue = dtRow.Rows[0]["surfaceFieldValueChar"].ToString();
                                            txt.Text = cellValue;
                                            lblCell.Text = HttpUtility.HtmlEncode(cellValue);
                                            lblToSort.Text = HttpUtility.HtmlEncode(cellValue);

                                        }
                                        else
                                        {
                                            txt.AddCssClass("noShow");
                                            // Leaving edit mode copies the typed text into the
                                            // record and shows it HTML-encoded in both labels.
                                            fieldData.surfaceFieldValueChar = txt.Text;
                                            lblCell.Text = HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                            lblToSort.Text = HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                        }

                                    break;
                                }
                            case pNums.FieldType.Number:
                                {
                                    TextBox txt = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    if (txt != null)
                                        if (editMode)
                                        {
                                            txt.RemoveCssClass("noShow");
                                            string cellValue = string.Empty;
                                            // Stored numbers are shown as their plain string form,
                                            // with no encoding or formatting.
                                            if (dtRow.Rows.Count > 0) cellValue = dtRow.Rows[0]["surfaceFieldValueNum"].ToString();
                                            txt.Text = cellValue;
                                            lblCell.Text = cellValue;
                                            lblToSort.Text = cellValue;

                                        }
                                        else
                                        {
                                            txt.AddCssClass("noShow");
                                            // Text that is not a whole number gives 0. For
                                            // example, "12.5" or an empty box sets
                                            // surfaceFieldValueNum to 0, and both labels show "0".
                                            int intTxtValue = 0;
                                            int.TryParse(txt.Text, out intTxtValue);
                                            fieldData.surfaceFieldValueNum = intTxtValue;
                                            lblCell.Text = fieldData.surfaceFieldValueNum.ToString();
                                            lblToSort.Text = fieldData.surfaceFieldValueNum.ToString();
                                        }
                                    break;
                                }
                            case pNums.FieldType.Currency:
                                {
                                    TextBox txt = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);

                                    if (txt != null)
                                        if (editMode)
                                        {
                                            txt.RemoveCssClass("noShow");
                                            string cellValue = string.Empty;
                                            // The stored decimal is shown unformatted while
                                            // editing; formatting is applied only on the way out
                                            // of edit mode.
                                            if (dtRow.Rows.Count > 0) cellValue = dtRow.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                            txt.Text = cellValue;
                                            lblCell.Text = cellValue;
                                            lblToSort.Text = cellValue;
                                        }
                                        else
                                        {
                                            txt.AddCssClass("noShow");
                                            decimal decTxtValue;
                                            decTxtValue = 0;
                                            // A failed parse leaves 0. The value is then shown
                                            // through utils.returnFormattedDecimal, with false as
                                            // its second argument.
                                            decimal.TryParse(txt.Text, out decTxtValue);
                                            fieldData.surfaceFieldValueDecimal = decTxtValue;
                                            lblCell.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal), false);
                                            lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal), false);
                                        }
                                    break;
                                }
                            case pNums.FieldType.RadioButtonList:
                                {

                                    DropDownList ddl = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                    if (ddl != null)
                                        if (editMode)
                                        {
                                            ddl.RemoveCssClass("noShow");
                                            string cellValue = string.Empty;
                                            if (dtRow.Rows.Count > 0) cellValue = dtRow.Rows[0]["surfaceFieldLookupID"].ToString();
                                            // The stored lookup ID is selected only when the list
                                            // has an item with that value; otherwise the current
                                            // selection stays. A list with no items has no
                                            // SelectedItem, so the next line throws and ends in
                                            // the error redirect.
                                            if (ddl.Items.FindByValue(cellValue) != null) ddl.SelectedValue = cellValue;
                                            lblCell.Text = HttpUtility.HtmlEncode(ddl.SelectedItem.Text);
                                            lblToSort.Text = HttpUtility.HtmlEncode(ddl.SelectedItem.Text);

                                        }
                                        else
                                        {
                                            ddl.AddCssClass("noShow");
                                            int iDDLValue = 0;
                                            // A selected value that is not numeric, such as an
                                            // empty one, is stored as lookup ID 0.
                                            int.TryParse(ddl.SelectedValue, out iDDLValue);
                                            fieldData.surfaceFieldLookupID = iDDLValue;
                                            lblCell.Text = HttpUtility.HtmlEncode(ddl.SelectedItem.Text);
                                            lblToSort.Text = HttpUtility.HtmlEncode(ddl.SelectedItem.Text);
                                        }
                                    break;
                                }
                            case pNums.FieldType.Date:
                                {

                                    TextBox txtDate = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    if (txtDate != null)
                                        if (editMode)
                                        {
                                            txtDate.RemoveCssClass("noShow");
                                            string cellValue = string.Empty;
                                            // The stored value goes through its string form and is
                                            // shown as dd/MM/yyyy. An empty stored value gives an
                                            // empty string, which Convert.ToDateTime rejects, and
                                            // that ends in the error redirect.
                                            if (dtRow.Rows.Count > 0) cellValue = Convert.ToDateTime(dtRow.Rows[0]["surfaceFieldValueDate"].ToString()).ToString("dd/MM/yyyy");
                                            txtDate.Text = cellValue;

                                            lblCell.Text = cellValue;
                                            lblToSort.Text = cellValue;
                                        }
                                        else
                                        {
                                            txtDate.AddCssClass("noShow");
                                            // An empty box leaves the record's date and both
                                            // labels unchanged. Otherwise utils.formatStringToDate
                                            // parses the text, and the labels show the result as
                                            // dd/MM/yyyy.
                                            if (txtDate.Text != string.Empty)
                                            {
                                                fieldData.surfaceFieldValueDate = utils.formatStringToDate(txtDate.Text);
                                                lblCell.Text = fieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                                lblToSort.Text = fieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            }
                                        }

                                    break;
                                }
                            case pNums.FieldType.Checkbox:
                                {

                                    CheckBox chk = (CheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                    CheckBox lblChk = (CheckBox)repeaterItem.FindControl("lblchk" + field.surfaceFieldName);
                                    if (chk != null && lblChk != null)
                                    {
                                        // The editable checkbox is rendered only in edit mode; the
                                        // read-only copy stands in for it otherwise.
                                        chk.Visible = editMode;
                                        if (editMode)
                                        {
                                            lblChk.AddCssClass("noShow");
                                            chk.RemoveCssClass("noShow");
                                            bool bChk = false;
                                            // Convert.ToBoolean needs the stored value's string
                                            // form to be "True" or "False" (any casing); an empty
                                            // value throws and redirects. The sort label stores
                                            // "Yes" or "No" rather than the box state.
                                            if (dtRow.Rows.Count > 0) bChk = Convert.ToBoolean(dtRow.Rows[0]["surfaceFieldValueBool"].ToString());

                                            chk.Checked = bChk;
                                            lblChk.Checked = bChk;
                                            if (bChk) lblToSort.Text = "Yes"; else lblToSort.Text = "No";

                                        }
                                        else
                                        {
                                            lblChk.RemoveCssClass("noShow");
                                            chk.AddCssClass("noShow");
                                            fieldData.surfaceFieldValueBool = chk.Checked;
                                            // The read-only copy mirrors the edited box, so both
                                            // show the same state after leaving edit mode.
                                            lblChk.Checked = chk.Checked;
                                            if (fieldData.surfaceFieldValueBool) lblToSort.Text = "Yes"; else lblToSort.Text = "No";
                                        }
                                    }
                                    break;
                                }
                            case pNums.FieldType.Note:
                                {
                                    HtmlTextArea taLongChar = (HtmlTextArea)repeaterItem.FindControl(field.surfaceFieldName);

                                    if (taLongChar != null)
                                        if (editMode)
                                        {
                                            // As in ToggleGridEdit, "noShow" is removed from the
                                            // class on entry, and the class is overwritten with
                                            // "noShow" on exit.
                                            taLongChar.Attributes["class"] = (taLongChar.Attributes["class"] ?? string.Empty).Replace("noShow", "");
                                            string cellValue = string.Empty;
                                            if (dtRow.Rows.Count > 0) cellValue = dtRow.Rows[0]["surfaceFieldValueChar"].ToString();
                                            taLongChar.Value = cellValue;
                                            lblCell.Text = HttpUtility.HtmlEncode(cellValue);
                                            lblToSort.Text = HttpUtility.HtmlEncode(cellValue);

                                        }
                                        else
                                        {
                                            taLongChar.Attributes.Add("class", "noShow");
                                            // The textarea's Value, not any label, becomes the
                                            // record's character value.
                                            fieldData.surfaceFieldValueChar = taLongChar.Value;
                                            lblCell.Text = HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                            lblToSort.Text = HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                        }
                                    break;
                                }
                            // These types get no control handling, but their records still carry
                            // the stamped IDs and are appended below.
                            case pNums.FieldType.InternetAddress:
                                { break; }
                            case pNums.FieldType.MultiSelect:
                                { break; }
                            case pNums.FieldType.SingleCheck:
                                { break; }
                            case pNums.FieldType.SurfaceNavigation:
                                { break; }

                        }
                    }
                    // Each record that reaches this point is appended, whatever its type. The
                    // break then ends the inner loop after the first record, so each field adds at
                    // most one entry to surfaceData.
                    surfaceData.Add(fieldData);
                    break;
                }
            }

            return;
        }
        catch (Exception ex)
        {
            // Uses the same logging and non-ending redirect as the other grid methods.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            this.Response.Redirect("/error", false);
        }

    }


    #endregion

    #endregion

}
