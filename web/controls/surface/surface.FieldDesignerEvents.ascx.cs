/*
 * Event handlers for the surface field designer: buttons and dropdowns open Bootstrap-style
 * modals, load a field record into the form, check and save or delete field records through xData,
 * then rebuild the control and redirect. The handlers share state through Session. "surfaceField"
 * holds the record being edited, "surfaceFieldId" its id, and "Inline" and "childInline" the item
 * to return to. The order of calls matters: the edit and new-field handlers set or clear
 * "surfaceField" before the save handler runs, and the save handler reads that entry to choose
 * between an update and an insert.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Linq.Expressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using framework_library;

public partial class controls_surface_surface : framework_business.ISurfaceBase
{
    /// <summary>
    /// Does nothing when SurfaceApp is null. Otherwise it stores the app in Session["surface"]
    /// before reloading surfaceGrids1. It then opens the modal whose id is the app name appended to
    /// modGridOptions, so an app named orders opens #modGridOptionsorders.
    /// </summary>
    protected void btnGrid_Click(object sender, EventArgs e)
    {
        try
        {
            if (this.SurfaceApp != null)
            {
                Session["surface"] = this.SurfaceApp;

                surfaceGrids1.ReloadControl();

                ScriptManager.RegisterStartupScript(
                    this.Page, this.Page.GetType(), "myGridOptionsModal",
                    @"$('#modGridOptions" + this.SurfaceApp.name + "').modal();", true);

            }
        }
        catch (Exception ex)
        {
            // Errors are logged with the method name and message, then the user is sent to /error.
            // Passing false to Redirect lets the request finish normally instead of ending it with
            // a ThreadAbortException.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    protected void btnCloseGridOptions_Click(object sender, EventArgs e)
    {
        try
        {
            // Closing the grid options modal only refreshes the upSurfaceFields update panel so
            // the field list shows any grid changes.
            upSurfaceFields.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    protected void btnNewField_Click(object sender, EventArgs e)
    {
        oSurfaceField field = new oSurfaceField();

        try
        {
            if (this.SurfaceApp != null)
            {
                // Resetting the id to 0 and clearing "surfaceField" matters: the save handler
                // takes its insert path only when that session entry does not verify.
                Session["surfaceFieldId"] = 0;

                utils.disposeSession("surfaceField");

                // A fresh oSurfaceField is passed by reference, so the form starts from a blank
                // record.
                PopulateFieldFormValues(ref field);

                upSurfaceFields.Update();

                // Each startup script needs its own key, because a second registration with the
                // same type and key is dropped. The first two scroll both modal containers to the
                // top, and the third opens the field modal for this app.
                ScriptManager.RegisterStartupScript(
                    this.Page, this.Page.GetType(), "myNewFieldScroll",
                    @" $(""#modChildApp"").scrollTop(0);", true);

                ScriptManager.RegisterStartupScript(
                    this.Page, this.Page.GetType(), "myNewFieldScrollSub",
                    @" $(""#modChildAppSub"").scrollTop(0);", true);

                ScriptManager.RegisterStartupScript(
                    this.Page, this.Page.GetType(), "myNewField",
                    @"$('#modField" + this.SurfaceApp.name + "').modal();", true);

            }
            else
                this.Response.Redirect("/home", false);

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    protected void btnNewGroupField_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton) && this.SurfaceApp != null)
            {
                // The group name comes from the clicked link's ID with "lnkInAd" stripped, so
                // lnkInAdAddress gives Address. Replace removes every occurrence of that text, not
                // just a leading one.
                string groupName = ((LinkButton)sender).ID.Replace("lnkInAd", "");
                int appId = this.SurfaceApp.recId;

                if (appId > 0 && groupName != string.Empty)
                {
                    // Criteria columns and values are passed as parallel comma-joined lists, so
                    // app 12 and group Address become "surfaceId,surfaceFieldName" and
                    // "12,Address".
                    var fields = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", appId.ToString() + "," + groupName, "", "pal_", false);

                    // Only the first matching record is used, because of the break. The new field
                    // defaults to the Text type and records the group's recId as its parentId. If
                    // nothing matches, the form is left as it was, but the modal below still
                    // opens.
                    foreach (oSurfaceField field in fields)
                    {
                        Session["surfaceFieldId"] = 0;

                        utils.disposeSession("surfaceField");

                        oSurfaceField newField = new oSurfaceField();

                        newField.surfaceFieldTypeId = (int)(framework_business.pNums.FieldType.Text);
                        newField.parentId = field.recId;

                        PopulateFieldFormValues(ref newField);

                        upSurfaceFields.Update();
                        break;
                    }

                    this.ToggleFieldTypes();

                    ScriptManager.RegisterStartupScript(
                        this.Page, this.Page.GetType(), "myNewGroupScroll",
                        @" $(""#modChildApp"").scrollTop(0);", true);

                    ScriptManager.RegisterStartupScript(
                        this.Page, this.Page.GetType(), "myNewGroupScrollSub",
                        @" $(""#modChildAppSub"").scrollTop(0);", true);

                    ScriptManager.RegisterStartupScript(
                        this.Page, this.Page.GetType(), "myEditField",
                        @"$('#modField" + this.SurfaceApp.name + "').modal();", true);

                }
            }
            // With no app loaded the user goes home. A non-LinkButton sender with an app loaded
            // does nothing.
            if (this.SurfaceApp == null)
                this.Response.Redirect("/home", false);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The save has two paths. If Session["surfaceField"] verifies, the record from that entry is
    /// updated. Otherwise a new record is built from the form and inserted. Both paths apply the
    /// same three checks in the same order: a Children field may not point at its own app, and a
    /// LookupRelates field must have a relational field other than "0" and may not relate to its
    /// own app.
    /// </summary>
    protected void btnSaveSurfaceField_Click(object sender, EventArgs e)
    {
        oSurfaceField field = new oSurfaceField();
        oSurface app = new oSurface();

        try
        {
            if (this.SurfaceApp != null)
            {
                app = this.SurfaceApp;

                if (utils.verifySession("surfaceField"))
                {
                    field = (oSurfaceField)Session["surfaceField"];
                    // The form values are written onto the session copy, so its recId is kept and
                    // the update targets the same row.
                    SaveFieldFormValues(ref field);

                    if (field.surfaceFieldTypeId == (int)framework_business.pNums.FieldType.Children && app.name == field.relationalSurface)
                    {
                        pnlResultSurfaceField.Visible = true;
                        lblResultSurfaceField.Text = "The surface app "
                            + app.name + " cannot be added as a grid field to "
                            + "the surface app " + app.name + ".";
                    }
                    else if (field.surfaceFieldTypeId == (int)framework_business.pNums.FieldType.LookupRelates && field.relationalFields == "0")
                    {
                        pnlResultSurfaceField.Visible = true;
                        lblResultSurfaceField.Text = "Please select a Surface Field.";
                    }
                    else if (field.surfaceFieldTypeId == (int)framework_business.pNums.FieldType.LookupRelates && app.name == field.relationalSurface)
                    {
                        pnlResultSurfaceField.Visible = true;
                        lblResultSurfaceField.Text = "A surface field cannot relate to a field "
                            + "on the same surface app.";
                    }
                    else
                    {
                        // The update is keyed on recId. If it returns false, no message is shown
                        // and the form stays as it is.
                        if (framework_business.xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field, "pal_", false))
                        {
                            this.BuildControl(app);
                            Session["surfaceFieldId"] = field.recId;
                            Session["surfaceField"] = field;
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "your changes were updated successfully.";

                            // After a successful save, session records which item to reopen. A
                            // child surface stores its parent item in "Inline" and its own item in
                            // "childInline", while a top-level surface stores only "Inline". The
                            // page then redirects to /pages/ followed by the canvas-title route.
                            var route = framework_business.handler.GetRoutedData("canvas-title");
                            if (this.IsChildSurface)
                            {
                                Session["Inline"] = this.ParentSurfaceItemId;
                                Session["childInline"] = this.SurfaceAppItemId;
                            }
                            else
                                Session["Inline"] = this.SurfaceAppItemId;

                            this.Response.Redirect("/pages/" + route, false);
                        }
                    }
                }
                else
                {
                    // On the insert path, the duplicate check uses the name typed into the form. A
                    // field named Address on app 12 is refused if the pair 12,Address already
                    // exists.
                    SaveFieldFormValues(ref field);

                    var existing = framework_business.xData.VerifyExists("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", app.recId.ToString() +"," + field.surfaceFieldName, "", "pal_", false);
                    if (!existing)
                    {
                        if (field.surfaceFieldTypeId == (int)framework_business.pNums.FieldType.Children && app.name == field.relationalSurface)
                        {
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "The surface app "
                                + app.name + " cannot be added as a grid field to "
                                + "the surface app " + app.name + ".";
                        }
                        else if (field.surfaceFieldTypeId == (int)framework_business.pNums.FieldType.LookupRelates && field.relationalFields == "0")
                        {
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "Please select a Surface Field.";
                        }
                        else if (field.surfaceFieldTypeId == (int)framework_business.pNums.FieldType.LookupRelates && app.name == field.relationalSurface)
                        {
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "A surface field cannot relate to a field "
                                + "on the same surface app.";
                        }
                        else
                        {
                            // surfaceId is assigned only on insert. SaveTyped returns the new
                            // recId, and any value of 0 or less is treated as failure, with no
                            // message shown.
                            field.surfaceId = app.recId;
                            field.recId = framework_business.xData.SaveTyped("recId", typeof(oSurfaceField), field, "pal_", false);
                            if (field.recId > 0)
                            {
                                this.BuildControl(app);
                                Session["surfaceFieldId"] = field.recId;
                                Session["surfaceField"] = field;
                                pnlResultSurfaceField.Visible = true;
                                lblResultSurfaceField.Text = "your surface field was created successfully.";

                                var route = framework_business.handler.GetRoutedData("canvas-title");
                                if (this.IsChildSurface)
                                {
                                    Session["Inline"] = this.ParentSurfaceItemId;
                                    Session["childInline"] = this.SurfaceAppItemId;
                                }
                                else
                                    Session["Inline"] = this.SurfaceAppItemId;

                                this.Response.Redirect("/pages/" + route, false);
                            }
                        }
                    }
                    else
                    {
                        pnlResultSurfaceField.Visible = true;
                        lblResultSurfaceField.Text = "A surface field with this name already exists on this surface app.";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    protected void lnkEditField_Click(object sender, EventArgs e)
    {
        oSurfaceField field = new oSurfaceField();

        try
        {
            if (sender.GetType() == typeof(LinkButton) && this.SurfaceApp != null)
            {
                // The field name is taken from the link ID with "lnkInEd" stripped. The matching
                // record is then stored in Session["surfaceField"] together with its id, which
                // makes the next save update this record instead of inserting a new one.
                string fieldName = ((LinkButton)sender).ID.Replace("lnkInEd", "");
                int appId = this.SurfaceApp.recId;

                if (appId > 0 && fieldName != string.Empty)
                {
                    var fields = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", appId.ToString() + "," + fieldName, "", "pal_", false);

                    foreach (oSurfaceField thisField in fields)
                    {
                        Session["surfaceFieldId"] = thisField.recId;
                        field = thisField;

                        PopulateFieldFormValues(ref field);

                        Session["surfaceField"] = field;

                        upSurfaceFields.Update();
                        break;
                    }

                    // Field-type toggling runs after the form is filled, so the visible sections
                    // follow the loaded field's type.
                    this.ToggleFieldTypes();

                    ScriptManager.RegisterStartupScript(
                        this.Page, this.Page.GetType(), "myEditFieldScroll",
                        @" $(""#modChildApp"").scrollTop(0);", true);

                    ScriptManager.RegisterStartupScript(
                        this.Page, this.Page.GetType(), "myEditFieldScrollSub",
                        @" $(""#modChildAppSub"").scrollTop(0);", true);

                    // The :first suffix opens only the first element matching the selector when
                    // more than one field modal for this app is on the page.
                    ScriptManager.RegisterStartupScript(
                        this.Page, this.Page.GetType(), "myEditField",
                        @"$('#modField" + this.SurfaceApp.name + ":first').modal();", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    protected void lnkRemoveField_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // Delete works the same way as edit, keyed by "lnkInDel". Only the first matching
                // record is attempted because of the unconditional break. The rebuild and redirect
                // happen only when DeleteTyped returns true.
                string fieldName = ((LinkButton)sender).ID.Replace("lnkInDel", "");
                int appId = this.SurfaceApp.recId;

                if (appId > 0 && fieldName != string.Empty)
                {
                    var fields = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", appId.ToString() + "," + fieldName, "", "pal_", false);

                    foreach (oSurfaceField field in fields)
                    {
                        if (framework_business.xData.DeleteTyped("recId", field.recId.ToString(), typeof(oSurfaceField), "pal_", false))
                        {
                            this.BuildControl(this.SurfaceApp);

                            var route = framework_business.handler.GetRoutedData("canvas-title");
                            if (this.IsChildSurface)
                            {
                                Session["Inline"] = this.ParentSurfaceItemId;
                                Session["childInline"] = this.SurfaceAppItemId;
                            }
                            else
                                Session["Inline"] = this.SurfaceAppItemId;

                            this.Response.Redirect("/pages/" + route, false);
                        }
                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Re-applies field-type toggling whenever a different type is chosen in the dropdown.
    /// </summary>
    protected void ddFieldTypes_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            this.ToggleFieldTypes();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    protected void ddParentFields_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    protected void chkIsControlled_CheckedChanged(object sender, EventArgs e)
    {
        // The controlledValue section is shown only while the checkbox is ticked.
        if (chkIsControlled.Checked)
        {
            controlledValue.Visible = true;
        }
        else
        {
            controlledValue.Visible = false;
        }
    }

    /// <summary>
    /// Rebinds the field list to the app chosen in the dropdown, using its selected value as the
    /// surface name.
    /// </summary>
    protected void ddSurfaceApps_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // The cast assumes the sender is a DropDownList. Any other sender throws, and the
            // catch below then sends the user to /error.
            string surfaceName = ((DropDownList)sender).SelectedValue;

            this.BindSurfaceAppFields(surfaceName);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    protected void ddActionTypes_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Actions are bound for the selected action type, and then the action group is revealed.
        this.BindActions(ddActionTypes.SelectedValue.ToString());
        this.actionGroup.Visible = true;
    }

    protected void ddActions_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The action's display text selects which field types may serve as its source. VAT uses
        // Number, Gender uses Text, and Age passes Date and Text joined by a pipe. Any other
        // action binds no source, but the source group is still shown.
        switch (ddActions.SelectedItem.Text)
        {
            case ("VAT"):
                this.BindActionSource(((int)framework_business.pNums.FieldType.Number).ToString());
                break;
            case ("Age"):
                this.BindActionSource(((int)(framework_business.pNums.FieldType.Date)).ToString() + "|" + ((int)(framework_business.pNums.FieldType.Text)).ToString());
                break;
            case ("Gender"):
                this.BindActionSource(((int)framework_business.pNums.FieldType.Text).ToString());
                break;
        }
        this.actionSourceGroup.Visible = true;
    }
}
