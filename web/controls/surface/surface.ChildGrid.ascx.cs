/*
 * Binds the child-record grids placed in a surface's form or view, and picks which tab opens for a
 * child surface. BindChildGrid walks the active Children fields of the current SurfaceApp in
 * sequence order and keeps those whose relationalSurface names the surface being bound. It finds
 * their placeholders by naming convention, loads rows from sp_GetChildSurfaceData under
 * SurfaceAppItemId, and feeds them to repeaters, compare dropdowns or a single-record view. When a
 * field defaults to current and has no rows, the parentless template items are copied under
 * SurfaceAppItemId and the data is read again. SetActiveTabForChild follows the same field match
 * up the parentId chain to a tab and stores its list item's ClientID in ActiveTabPanel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;
using System.Collections;

public partial class controls_surface_surface : ISurfaceBase
{
    #region Methods

    /// <summary>
    /// FindControl only sees controls that exist when this runs, so a placeholder not yet created
    /// leaves that part unbound without error. SurfaceApp and SurfaceAppItemId must already be set,
    /// because every lookup and query below uses them.
    /// </summary>
    private void BindChildGrid(int surfaceId)
    {
        try
        {
            // Looks up the surface by recId; an id matching no record returns an empty list and
            // nothing is bound.
            ArrayList arrSurfacePal = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface),
                    "recId", surfaceId.ToString(), "", "pal_", false);
            foreach (oSurface Surface in arrSurfacePal)
            {
                // Grid fields are read from the current app surface, limited to active Children fields
                // and ordered by sequence.
                ArrayList arrSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + (int)pNums.FieldType.Children,
                "sequence", "pal_", false);
                // The Children fields of the app surface drive the work, in sequence order; the
                // outer Surface loop only supplies the name each field must match.
                foreach (oSurfaceField gridSurfaceField in arrSurfaceFields)
                {
                    UpdatePanel GridUpdatePanel = null;

                    // Loads the grid field's own container field through parentId; its name is
                    // used for the UpdatePanel id below.
                    ArrayList arrSurfaceField = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                     "recId", gridSurfaceField.parentId.ToString(), "", "pal_", false);
                    foreach (oSurfaceField surfaceField in arrSurfaceField)
                    {
                        // This test does not involve surfaceField, so either the first container
                        // field passes and the break below ends the loop, or none of them do.
                        if (gridSurfaceField.relationalSurface == Surface.name)
                        {
                            HtmlGenericControl div = null; 
                            Panel pnlSurfaceGrid = null;
                            Panel pnlSurfaceCompare = null;
                            Panel pnlSurfaceForm = null;

                            // Form mode: ids join a prefix, the app surface recId and the field
                            // name, e.g. app 12 and field Items give 'pnlSurfaceGrid_12_Items'.
                            // Inside this block the local pnlSurfaceForm and the page's
                            // this.pnlSurfaceForm are different variables, and the this prefix
                            // keeps the searches on the page panel.
                            if (this.pnlSurfaceForm.Visible == true)
                            {
                                if (this.pnlSurfaceForm.FindControl("div" + gridSurfaceField.surfaceFieldName) != null)
                                    div = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("div" + gridSurfaceField.surfaceFieldName);
                                if (this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId.ToString() + "_" + gridSurfaceField.surfaceFieldName) != null)
                                    pnlSurfaceGrid = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceGrid_" + SurfaceApp.recId.ToString() + "_" + gridSurfaceField.surfaceFieldName);
                                if (this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + SurfaceApp.recId.ToString() + "_" + gridSurfaceField.surfaceFieldName) != null)
                                    pnlSurfaceCompare = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_" + SurfaceApp.recId.ToString() + "_" + gridSurfaceField.surfaceFieldName);
                                if (this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + SurfaceApp.recId.ToString() + "_" + gridSurfaceField.surfaceFieldName) != null)
                                    pnlSurfaceForm = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceForm_" + SurfaceApp.recId.ToString() + "_" + gridSurfaceField.surfaceFieldName);

                                // The UpdatePanel id uses the container field's name, e.g. a
                                // container named Contacts gives 'upContacts' ('upvContacts' in
                                // view mode). Single-record mode may later replace it with a Group
                                // panel.
                                if (this.pnlSurfaceForm.FindControl("up" + surfaceField.surfaceFieldName) != null)
                                    GridUpdatePanel = (UpdatePanel)this.pnlSurfaceForm.FindControl("up" + surfaceField.surfaceFieldName);
                            }
                            else
                            {
                                // View mode uses the same ids with a 'v' marker, e.g. 'divvItems'
                                // or 'pnlSurfaceGrid_v12_Items'. The div and grid are taken from
                                // pnlSurfaceView, while the compare, form and update panels are
                                // taken from pnlSurfaceForm.
                                if (this.pnlSurfaceForm.FindControl("divv" + gridSurfaceField.surfaceFieldName) != null)
                                    div = (HtmlGenericControl)this.pnlSurfaceView.FindControl("divv" + gridSurfaceField.surfaceFieldName);
                                if (this.pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId.ToString() + "_" + gridSurfaceField.surfaceFieldName) != null)
                                    pnlSurfaceGrid = (Panel)this.pnlSurfaceView.FindControl("pnlSurfaceGrid_v" + SurfaceApp.recId.ToString() + "_" + gridSurfaceField.surfaceFieldName);
                                if (this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_v" + SurfaceApp.recId.ToString() + "_" + gridSurfaceField.surfaceFieldName) != null)
                                    pnlSurfaceCompare = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceCompare_v" + SurfaceApp.recId.ToString() + "_" + gridSurfaceField.surfaceFieldName);
                                if (this.pnlSurfaceForm.FindControl("pnlSurfaceForm_v" + SurfaceApp.recId.ToString() + "_" + gridSurfaceField.surfaceFieldName) != null)
                                    pnlSurfaceForm = (Panel)this.pnlSurfaceForm.FindControl("pnlSurfaceForm_v" + SurfaceApp.recId.ToString() + "_" + gridSurfaceField.surfaceFieldName);

                                if (this.pnlSurfaceForm.FindControl("upv" + surfaceField.surfaceFieldName) != null)
                                    GridUpdatePanel = (UpdatePanel)this.pnlSurfaceForm.FindControl("upv" + surfaceField.surfaceFieldName);
                            }

                            // The div is the gate: without it no data is read, no template is
                            // copied and no UpdatePanel is refreshed, even when other panels were
                            // found.
                            if (div != null)
                            {
                                System.Data.DataTable dt = new System.Data.DataTable();

                                int childSurfaceId = 0;
                                oSurface childSurface = new oSurface();
                                // The child surface is found by name and only the first match is
                                // used; if none exists, childSurfaceId stays 0 and the field is
                                // skipped.
                                ArrayList arrChildSurfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", gridSurfaceField.relationalSurface, "", "pal_", false);
                                foreach (oSurface s in arrChildSurfaces)
                                {
                                    childSurfaceId = s.recId;
                                    childSurface = s;
                                    break;
                                }
                                if (childSurfaceId > 0)
                                {
                                    int RowLimit = 0;
                                    // relationalValues doubles as the row limit: '5' gives 5,
                                    // while empty or non-numeric text leaves RowLimit at 0, the
                                    // value TryParse sets on failure. The text '1' also turns on
                                    // the single-record form further down.
                                    int.TryParse(gridSurfaceField.relationalValues, out RowLimit);

                                    // Three named parameters for sp_GetChildSurfaceData: the child
                                    // surface id, the current item as parent, and the row limit.
                                    List<oDynamicParam> dynamicParameters = new List<oDynamicParam>();
                                    oDynamicParam surfaceIdParam = new oDynamicParam();
                                    surfaceIdParam.paramDisplayName = "SurfaceID";
                                    surfaceIdParam.paramObject = childSurfaceId;
                                    dynamicParameters.Add(surfaceIdParam);
                                    oDynamicParam parentSurfaceItemId = new oDynamicParam();
                                    parentSurfaceItemId.paramDisplayName = "ParentSurfaceItemId";
                                    parentSurfaceItemId.paramObject = this.SurfaceAppItemId;
                                    dynamicParameters.Add(parentSurfaceItemId);
                                    oDynamicParam rowLimit = new oDynamicParam();
                                    rowLimit.paramDisplayName = "RowLimit";
                                    rowLimit.paramObject = RowLimit;
                                    dynamicParameters.Add(rowLimit);

                                    dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                                        "sp_GetChildSurfaceData", dynamicParameters, "pal_", false);

                                    #region create item default
                                    //if no item exists and should default, automatically create a new item for this parent.
                                    if (dt.Rows.Count == 0 && gridSurfaceField.defaultToCurrent)
                                    {
                                        // With no 'user' in session the copies are saved with
                                        // createdBy 0.
                                        int createdBy = 0;
                                        if (framework_library.utils.verifySession("user"))
                                            createdBy = ((oUser)Session["user"]).recId;

                                        // Loads every field of the bound surface, active or not,
                                        // so the ParentSurfaceItemId field can be recognised by
                                        // recId on each copied value.
                                        ArrayList arrFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                                        "surfaceId", Surface.recId.ToString(),
                                        "", "pal_", false);
                               
                                        // A ParentSurfaceItemId of 0 selects this surface's items
                                        // that have no parent, the templates to copy.
                                        List<oDynamicParam> dynamicParameters2 = new List<oDynamicParam>();
                                        oDynamicParam surfaceId2 = new oDynamicParam();
                                        surfaceId2.paramDisplayName = "SurfaceID";
                                        surfaceId2.paramObject = Surface.recId;
                                        dynamicParameters2.Add(surfaceId2);
                                        oDynamicParam parentSurfaceItemId2 = new oDynamicParam();
                                        parentSurfaceItemId2.paramDisplayName = "ParentSurfaceItemId";
                                        parentSurfaceItemId2.paramObject = 0;
                                        dynamicParameters2.Add(parentSurfaceItemId2);

                                        // For each template row a new item is saved first, so its
                                        // recId exists before the template's field values are
                                        // cloned onto it.
                                        foreach (System.Data.DataRow dr in xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                                            "sp_GetChildSurfaceData", dynamicParameters2, "pal_", false).Rows)
                                        {
                                            string itemId = dr["itemID"].ToString();

                                            oSurfaceItem surfaceItem = new oSurfaceItem();
                                            surfaceItem.createdBy = createdBy;
                                            surfaceItem.dateCreated = DateTime.Now;
                                            surfaceItem.isActive = true;
                                            surfaceItem.isDeleted = false;
                                            surfaceItem.isWizardCompleted = false;
                                            surfaceItem.lastTabCompleted = 0;
                                            surfaceItem.surfaceId = Surface.recId;
                                            // The id SaveTyped returns becomes the new item's
                                            // recId, and every copied value below is pointed at
                                            // it.
                                            surfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), surfaceItem, "pal_", false);

                                            ArrayList templateData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData),
                                                "surfaceItemId", itemId,
                                                "", "pal_", false);

                                            // Template values are loaded by the template row's
                                            // itemID, changed in place and then saved as the
                                            // copy's values.
                                            foreach (oSurfaceFieldData oFieldData in templateData)
                                            {
                                                // The template's recId is cleared before the save,
                                                // and the id SaveTyped returns replaces it
                                                // afterwards.
                                                oFieldData.recId = 0;
                                                oFieldData.surfaceItemId = surfaceItem.recId; //reassign it to the new item.
                                                
                                                // Finds this value's field definition. Once found,
                                                // the search stops whether or not it is the
                                                // ParentSurfaceItemId field, so values of any other
                                                // field keep the template's content.
                                                foreach (oSurfaceField field in arrFields)
                                                {
                                                    if (field.recId == oFieldData.surfaceFieldID)
                                                    {
                                                        if (field.surfaceFieldName == "ParentSurfaceItemId")
                                                        {
                                                            // The copy belongs to this surface's item, whose children the
                                                            // grid lists (SurfaceAppItemId, as PopulateSurfaceForm links them), not
                                                            // to this surface's own parent, which would make the copies templates.
                                                            oFieldData.surfaceFieldValueNum = this.SurfaceAppItemId;
                                                            break;
                                                        }
                                                        break;
                                                    }
                                                }
                                               
                                                //save it
                                                oFieldData.recId = xData.SaveTyped("recId", typeof(oSurfaceFieldData), oFieldData, "pal_", false);
                                            }
                                        }

                                        // Reads the data again after copying so the new rows are
                                        // what gets bound. SurfaceID here is the bound surface's
                                        // recId, and no RowLimit is passed.
                                        List<oDynamicParam> dynamicParameters3 = new List<oDynamicParam>();
                                        oDynamicParam surfaceId3 = new oDynamicParam();
                                        surfaceId3.paramDisplayName = "SurfaceID";
                                        surfaceId3.paramObject = Surface.recId;
                                        dynamicParameters3.Add(surfaceId3);
                                        oDynamicParam parentSurfaceItemId3 = new oDynamicParam();
                                        parentSurfaceItemId3.paramDisplayName = "ParentSurfaceItemId";
                                        // Re-read under this item, where the copies were linked.
                                        parentSurfaceItemId3.paramObject = this.SurfaceAppItemId;
                                        dynamicParameters3.Add(parentSurfaceItemId3);

                                        // This result replaces dt, so the grid, compare and form
                                        // steps below all see the copied rows.
                                        dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData),
                                        "sp_GetChildSurfaceData", dynamicParameters3, "pal_", false);
                                    }
                                    #endregion

                                    //if pnlSurfaceGrid is null - there is no grid display in the design
                                    if (pnlSurfaceGrid != null)
                                    {
                                        //bind grid
                                        foreach (Control c in pnlSurfaceGrid.Controls)
                                        {
                                            //find the grid control within it
                                            if (c.GetType() == typeof(Repeater))
                                            {
                                                // The exact-type test binds only direct children
                                                // that are plain Repeaters. A subclass, or a
                                                // repeater nested deeper, is not bound; several
                                                // plain ones all get the same table.
                                                Repeater rptSurfaceGrid = (Repeater)c;
                                                rptSurfaceGrid.DataSource = dt;
                                                rptSurfaceGrid.DataBind();
                                            }
                                        }
                                    }

                                    // A comparable field that has a compare panel shows the
                                    // compare dropdowns in place of the grid, though the grid was
                                    // still bound above.
                                    if (gridSurfaceField.isComparable)
                                    {
                                        if (pnlSurfaceCompare != null)
                                        {
                                            BindCompareDropdowns(childSurface, gridSurfaceField.surfaceFieldName);
                                            pnlSurfaceCompare.Visible = true;
                                            // The grid panel is hidden only when it exists, so a
                                            // design with a compare panel and no grid still works.
                                            if (pnlSurfaceGrid != null) pnlSurfaceGrid.Visible = false;
                                        } 
                                    }
                                        
                                    // Single-record mode: the text '1' that set RowLimit to 1 also
                                    // shows the inline form and fills it from the first row.
                                    if (gridSurfaceField.relationalValues == "1")
                                    {
                                        if (pnlSurfaceForm != null)
                                        {
                                            pnlSurfaceForm.Visible = true;

                                            // With no rows the form panel is shown empty. itemID
                                            // is read as a non-null int, so a null or a value of
                                            // another type throws and lands in the catch below.
                                            if (dt.Rows.Count > 0)
                                            {
                                                //populate form too.
                                                int itemId = dt.Rows[0].Field<int>("itemID");
                                                // If no item has that recId, a new blank
                                                // oSurfaceItem is passed on; if several match, the
                                                // last one is used.
                                                oSurfaceItem surfaceItem = new oSurfaceItem();
                                                foreach(oSurfaceItem i in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), 
                                                    "recId", itemId.ToString(), "", "pal_", false))
                                                    surfaceItem = i;
                                                PopulateSurfaceView(surfaceItem, true);

                                                //find the sub update panel in view
                                                foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), 
                                                    "surfaceId,surfaceFieldTypeId",
                                                    Surface.recId.ToString() + "," + (int)pNums.FieldType.Group, "", "pal_", false))
                                                {
                                                    // Each Group field of the bound surface is tried as
                                                    // 'upv' + surfaceId + name, e.g. 'upv7Details'. The
                                                    // last one found replaces the grid's UpdatePanel as
                                                    // the one refreshed below.
                                                    if (this.pnlSurfaceForm.FindControl("upv" + surfaceId.ToString() + field.surfaceFieldName) != null)
                                                        GridUpdatePanel = (UpdatePanel)this.pnlSurfaceForm.FindControl("upv" + surfaceId.ToString() + field.surfaceFieldName);
                                                } 
                                            }
                                        }
                                    }

                                    //this is how we tie it back togeter. otherwise because the grid id is dynamic,
                                    //the updatepanel wont get updated by postback without it.
                                    if (GridUpdatePanel != null)
                                        GridUpdatePanel.Update();
                                }
                            }
                            // Ends the container-field loop after the first match, whether or not
                            // the div was found.
                            break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure above, including an invalid cast after FindControl or Field<int>, is
            // logged with the method name, message and session user.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            // Passing false to Redirect does not end the response, so the rest of the page
            // lifecycle still runs after this method returns.
            this.Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Finds the tab that holds the first Children field of the app surface pointing at the given
    /// surface, going grid field, then container, then the container's parent. Nothing changes if
    /// the surface, the match or the list item is missing.
    /// </summary>
    private void SetActiveTabForChild(int surfaceId)
    {
        try
        {
            ArrayList arrSurfacePal = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface),
                   "recId", surfaceId.ToString(), "", "pal_", false);
            foreach (oSurface Surface in arrSurfacePal)
            {
                ArrayList arrSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + (int)pNums.FieldType.Children,
                "sequence", "pal_", false);
                // The loop body is the if below, so its closing break leaves this loop after the
                // first matching field, even when no tab was set.
                foreach (oSurfaceField gridSurfaceField in arrSurfaceFields)
                    if (gridSurfaceField.relationalSurface == Surface.name)
                    {
                        ArrayList arrSurfaceField = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                        "recId", gridSurfaceField.parentId.ToString(), "", "pal_", false);
                        
                        foreach (oSurfaceField surfaceField in arrSurfaceField)
                        {
                            // Two parentId steps up from the grid field: the container field's own
                            // parent is taken as the tab.
                            ArrayList arrTabFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                                "recId", surfaceField.parentId.ToString(), "", "pal_", false);
                            foreach (oSurfaceField s in arrTabFields)
                            {
                                HtmlGenericControl li = null;
                                // Both ids are searched in pnlSurfaceForm: 'li_f' plus the tab
                                // name in form mode, 'li_v' in view mode, e.g. 'li_fGeneral'. The
                                // direct cast throws if a control of another type has that id.
                                if (pnlSurfaceForm.Visible == true)
                                    li = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_f" + s.surfaceFieldName);
                                else
                                    li = (HtmlGenericControl)this.pnlSurfaceForm.FindControl("li_v" + s.surfaceFieldName);
                                if (li == null)
                                    break;
                                // ClientID gives the rendered id, with naming-container prefixes,
                                // rather than the server id.
                                this.ActiveTabPanel = li.ClientID;
                                break;
                            }
                            break;
                        }
                        break;
                    }

            }
        }
        catch (Exception ex)
        {
            // Handled the same way as in BindChildGrid: logged, then redirected without ending the
            // response.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    #endregion
}
