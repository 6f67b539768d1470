/*
 * Handles the postback events of a dynamically built data-entry control, called a surface. Its
 * form can run as a tabbed wizard, shown in a grid or a compare view, and can host nested child
 * surfaces. Wizard buttons save through PerformSave and then move between tab fields, finish, or
 * cancel. Cancelling or finishing resets the shared SurfaceAppItem, SurfaceAppItemId,
 * SurfaceAppGridEditTypeId and ActiveTabPanel state and returns to the grid. Child handlers build
 * or load the child's .ascx, wire it to this parent's ids, and place it in the parent page's modal
 * placeholder. Saves inside a child reach the parent through OnBubbleEvent.
 */
using System;
using System.Linq;
using System.Collections;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using framework_library;
using framework_business;

public partial class controls_surface_surface : ISurfaceBase 
{
    #region events

    /// <summary>
    /// Stores the clicked button's data-id and data-fieldId attributes in session, then opens the
    /// image upload modal on the client. The modal is opened even when the sender is not a
    /// LinkButton, and in that case the session keys from any earlier click are left in place.
    /// </summary>
    protected void surfaceImageEdit_Click(object sender, EventArgs e)
    {
        if (sender is LinkButton)
        {
            LinkButton btn = (LinkButton)sender;
            // These session keys carry the item and field being edited across the postback that
            // the upload modal causes.
            Session["surfaceImageItemId"] = btn.Attributes["data-id"];
            Session["surfaceImageFieldId"] = btn.Attributes["data-fieldId"];
        }

        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "modImageUpload", "$('#modImageUpload').modal();", true);
    }

    /// <summary>
    /// Runs the action configured on a field's action button. Only the action "Copy" does anything:
    /// the clicked field's own control takes the value of the control named by the field's
    /// actionSource. Any other action, or any other field type, leaves the form unchanged.
    /// </summary>
    protected void surfaceActionButton_Click(object sender, EventArgs e)
    {
        // The button ID, minus its first three characters, is the field name, so an ID of
        // "btnHomeAddress" looks up the field "HomeAddress".
        string fieldName = ((Button)sender).ID.Substring(3);
        foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", fieldName, "", "pal_", false))
        {
            string sourceField = sf.surfaceFieldName;
            // actionSource holds the recId of the field to copy from. The first matching row
            // supplies that control's name.
            string sourceName = ((oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", sf.actionSource.ToString(), "", "pal_", false)[0]).surfaceFieldName;
            // action holds the recId of an oSurfaceAction row, and its action text decides what
            // the button does.
            string action = ((oSurfaceAction)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", sf.action.ToString(), "", "pal_", false)[0]).action;
            // The field type decides the control type to cast to. Text, Number, Decimal and Date
            // are TextBoxes, Note is an HtmlTextArea, and txtMultiple is a set of numbered
            // TextBoxes.
            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), sf.surfaceFieldTypeId))
            {
                case pNums.FieldType.Text:
                    // Both controls must exist in pnlSurfaceForm before the copy. A missing
                    // control makes the click do nothing instead of throwing a null reference.
                    if (action == "Copy" && pnlSurfaceForm.FindControl(sourceField) != null && pnlSurfaceForm.FindControl(sourceName) != null)
                        ((TextBox)pnlSurfaceForm.FindControl(sourceField)).Text = ((TextBox)pnlSurfaceForm.FindControl(sourceName)).Text;
                    else { }
                    break;
                case pNums.FieldType.Number:
                    if (action == "Copy" && pnlSurfaceForm.FindControl(sourceField) != null && pnlSurfaceForm.FindControl(sourceName) != null)
                        ((TextBox)pnlSurfaceForm.FindControl(sourceField)).Text = ((TextBox)pnlSurfaceForm.FindControl(sourceName)).Text;
                    else { }
                    break;
                case pNums.FieldType.Decimal:
                    if (action == "Copy" && pnlSurfaceForm.FindControl(sourceField) != null && pnlSurfaceForm.FindControl(sourceName) != null)
                        ((TextBox)pnlSurfaceForm.FindControl(sourceField)).Text = ((TextBox)pnlSurfaceForm.FindControl(sourceName)).Text;
                    else { }
                    break;
                case pNums.FieldType.Date:
                    if (action == "Copy" && pnlSurfaceForm.FindControl(sourceField) != null && pnlSurfaceForm.FindControl(sourceName) != null)
                        ((TextBox)pnlSurfaceForm.FindControl(sourceField)).Text = ((TextBox)pnlSurfaceForm.FindControl(sourceName)).Text;
                    else { }
                    break;
                case pNums.FieldType.Note:
                    if (action == "Copy" && pnlSurfaceForm.FindControl(sourceField) != null && pnlSurfaceForm.FindControl(sourceName) != null)
                        ((HtmlTextArea)pnlSurfaceForm.FindControl(sourceField)).Value = ((HtmlTextArea)pnlSurfaceForm.FindControl(sourceName)).Value;
                    else { }
                    break;
                // A txtMultiple field renders up to six TextBoxes named with the suffixes 1 to 6.
                // For example, "Phone" gives "Phone1" to "Phone6".
                case pNums.FieldType.txtMultiple:
                    if (action == "Copy")
                    {
                        TextBox cel1 = (TextBox)pnlSurfaceForm.FindControl(sourceField + "1");
                        TextBox cel2 = (TextBox)pnlSurfaceForm.FindControl(sourceField + "2");
                        TextBox cel3 = (TextBox)pnlSurfaceForm.FindControl(sourceField + "3");
                        TextBox cel4 = (TextBox)pnlSurfaceForm.FindControl(sourceField + "4");
                        TextBox cel5 = (TextBox)pnlSurfaceForm.FindControl(sourceField + "5");
                        TextBox cel6 = (TextBox)pnlSurfaceForm.FindControl(sourceField + "6");

                        TextBox cel1Source = (TextBox)pnlSurfaceForm.FindControl(sourceName + "1");
                        TextBox cel2Source = (TextBox)pnlSurfaceForm.FindControl(sourceName + "2");
                        TextBox cel3Source = (TextBox)pnlSurfaceForm.FindControl(sourceName + "3");
                        TextBox cel4Source = (TextBox)pnlSurfaceForm.FindControl(sourceName + "4");
                        TextBox cel5Source = (TextBox)pnlSurfaceForm.FindControl(sourceName + "5");
                        TextBox cel6Source = (TextBox)pnlSurfaceForm.FindControl(sourceName + "6");

                        // Each cell is copied on its own, so a field with fewer than six cells
                        // copies only the cells that exist on both sides.
                        if (cel1 != null && cel1Source != null) cel1.Text = cel1Source.Text;
                        if (cel2 != null && cel2Source != null) cel2.Text = cel2Source.Text;
                        if (cel3 != null && cel3Source != null) cel3.Text = cel3Source.Text;
                        if (cel4 != null && cel4Source != null) cel4.Text = cel4Source.Text;
                        if (cel5 != null && cel5Source != null) cel5.Text = cel5Source.Text;
                        if (cel6 != null && cel6Source != null) cel6.Text = cel6Source.Text;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Saves the final wizard step, marks the item's wizard as completed, and then decides where
    /// the user goes next based on the session user.
    /// </summary>
    protected void btnFinish_Click(object sender, EventArgs e)
    {
        try
        {
            // PerformSave(true) runs first, and a failed save leaves the item incomplete and the
            // page unchanged.
            if (PerformSave(true))
            {
                SurfaceAppItem.isWizardCompleted = true;
                // lastTabCompleted is reset to 0 along with the completed flag, and both are
                // written to the item's row.
                SurfaceAppItem.lastTabCompleted = 0;
                xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem, "pal_");

                // With no user in session, none of the redirect branches run, and only the modal
                // close below can happen.
                if (utils.verifySession("user"))
                {
                    oUser user = (oUser)Session["user"];
                    oSetup setup = handler.ReturnSetup();

                    //users who get redirected back to grid after finish...
                    if (user.userType >= (int)pNums.UserType.BranchAdministrator || handler.ReturnSetup().code == "GLOB-1")
                    {
                        // Clearing these four values is the same reset that btnCancelWizzard_Click
                        // performs, so the grid shows no selected item afterwards.
                        SurfaceAppItem = null;
                        SurfaceAppItemId = 0;
                        SurfaceAppGridEditTypeId = 0;
                        ActiveTabPanel = string.Empty;
                        TogglePanels(SurfacePanel.pnlSurfaceGrid.ToString());

                        if (SurfaceApp.isModal)
                            ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
                    }
                    //users who fill out self registration..
                    else if (user.userType == (int)pNums.UserType.Member && setup.code != "SHOU-1")
                    {
                        //update form to completed
                        TogglePanels(SurfacePanel.pnlSurfaceForm.ToString());
                    }
                    //users who complete sign up..
                    else
                    {
                        // The user is removed from session before the registration-complete modal
                        // is shown.
                        utils.disposeSession("user");
                        ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "myRegModal", "$('#modCompleteReg').modal();", true);
                    }
                }

                if (SurfaceApp.isModal)
                    ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Saves the current tab and moves forward to the next tab field. If the save fails, the user
    /// stays on the active tab.
    /// </summary>
    protected void btnNext_Click(object sender, EventArgs e)
    {
        try
        {
            //set id for branch patient types 
            string PatientTypeName = "PatientType";
            // The patient type control ID is built from three copies of the name joined by
            // underscores, giving "PatientType_PatientType_PatientType".
            SetPatientType(PatientTypeName + "_" + PatientTypeName + "_" + PatientTypeName);

            // The criteria are a comma-separated column list with a matching comma-separated value
            // list. A surface with recId 12 gives "12,1,0,<Tab type value>": active, not read-only
            // tab fields, ordered by sequence.
            ArrayList mySurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isReadonly,surfaceFieldTypeId", SurfaceApp.recId + ",1,0," + (int)pNums.FieldType.Tab, "sequence", "pal_");
            // Tab fields are fetched before the save so that either branch can use the same list
            // to pick a tab.
            if (PerformSave())
            {
                SetNextTab(mySurfaceFields);
                SetCustomVisible();
                // A modal surface's form modal is reopened after the postback so the wizard stays
                // visible on the next tab.
                if (SurfaceApp.isModal)
                    ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
            }
            else
                MaintainActiveTab(mySurfaceFields);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Moves back one tab without saving. The tab list here does not filter on isReadonly, unlike
    /// btnNext_Click, so read-only tabs count as steps going back.
    /// </summary>
    protected void btnPrevious_Click(object sender, EventArgs e)
    {
        try
        {
            ArrayList mySurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + (int)pNums.FieldType.Tab, "sequence", "pal_");
            SetPreviousTab(mySurfaceFields);
            if (SurfaceApp.isModal)
                ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm" + SurfaceApp.name + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Abandons the wizard without saving. It clears the current item and tab state and shows the
    /// grid, and closes the modal for modal surfaces.
    /// </summary>
    protected void btnCancelWizzard_Click(object sender, EventArgs e)
    {
        try
        {
            SurfaceAppItem = null;
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;
            ActiveTabPanel = string.Empty;
            TogglePanels(SurfacePanel.pnlSurfaceGrid.ToString());

            //catch nav modal on cancel
            if (SurfaceApp.isModal)
                ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens this surface's MediSwitch modal. The modal's element id is suffixed with the surface
    /// name, so each surface on a page has its own modal.
    /// </summary>
    protected void btnMediswitch_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "modMediSwitchMSV", "$('#modMediSwitchMSV" + SurfaceApp.name + "').modal();", true);
    }

    /// <summary>
    /// Opens the debtor enquiry page for the account item in the button's CommandArgument. Before
    /// redirecting, it puts the account, the load type and this surface's note field name into
    /// session.
    /// </summary>
    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int accountItemId = int.Parse(((LinkButton)sender).CommandArgument);
            // Without a session user, an empty oUser is passed to SetAccountItem instead of null.
            oUser user = new oUser();
            if (utils.verifySession("user"))
                user = (oUser)Session["user"];

            string fldName = "";
            // Only the first active Note field of this surface is used. If there is none, the
            // stored field name is an empty string.
            foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Note + ",1", "", "pal_"))
            {
                fldName = sf.surfaceFieldName;
                break;
            }

            Session["noteSurfaceFieldName"] = fldName;
            Session["account"] = xDebtors.SetAccountItem(accountItemId, SurfaceApp.recId, user);
            Session["loadType"] = "Redirected";
            // Passing false does not end the request with a thread abort, so the rest of the page
            // lifecycle still runs after the redirect is set.
            Response.Redirect("/pages/enquiry", false);
        }
    }

    /// <summary>
    /// Redirects to the page named by the canvas that is linked to the field whose name equals the
    /// button's ID. The item id goes into session for that page.
    /// </summary>
    protected void btnComposite_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null)
        {
            int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);
            string redirect = string.Empty;

            foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", ((LinkButton)sender).ID, "", "pal_"))
            {
                // If several canvases match, the last one's name wins.
                foreach (oCanvas cs in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", sf.contentId.ToString(), "", "pal_"))
                    redirect = cs.name;
            }

            // surfaceItemId is stored even when no canvas is found, and in that case no redirect
            // happens.
            Session["surfaceItemId"] = surfaceItemId;
            if (redirect != string.Empty)
                Response.Redirect("/pages/" + redirect, false);
        }
    }

    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            // Reloads the current page without its query string. For example, "/pages/x?id=5"
            // redirects to "/pages/x".
            Response.Redirect(Request.Url.AbsoluteUri.Split(new char[] { '?' })[0], false);
        }
        catch (Exception ex)
        {
            exception.HandleException("Master:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #region child surface

    /// <summary>
    /// Catches command events bubbled up from child controls. A "SaveParentSurfaceItem" command
    /// reloads the saved item, refreshes the grid, and logs a creation note. Any other command is
    /// swallowed by returning true, so it stops bubbling here.
    /// </summary>
    protected override bool OnBubbleEvent(object source, EventArgs args)
    {
        try
        {
            // A non-command event fails this cast. The catch then returns false, so that event
            // keeps bubbling upward.
            CommandEventArgs ea = (CommandEventArgs)args;

            // this is a child surface triggering a save on itself and telling
            // the parent to refresh content
            if (ea.CommandName == "SaveParentSurfaceItem")
            {
                // The command argument is the recId of the surface item that was saved. A
                // non-numeric value throws and is also turned into false.
                int surfaceItemId = int.Parse(ea.CommandArgument.ToString());

                ArrayList surfaceItemList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_");
                if (surfaceItemList != null && surfaceItemList.Count > 0)
                {
                    oSurfaceItem surfaceItem = (oSurfaceItem)surfaceItemList[0];

                    // SaveBubbleData runs before the grid is rebound, so the grid shows the saved
                    // values.
                    SaveBubbleData(surfaceItem);

                    int pageNumber = 0;
                    // The current grid page comes from a hidden field and falls back to 0 if it
                    // does not parse. The entries-per-page dropdown is parsed strictly, so an
                    // empty selection throws and returns false.
                    int.TryParse(txbPageNumber.Value, out pageNumber);
                    int entryNumber = int.Parse(ddSurfaceEntries.SelectedValue);
                    BindSurfaceGrid(pageNumber, entryNumber);

                    // The saved item becomes this surface's current item, so the note below and
                    // later handlers refer to it.
                    SurfaceAppItem = surfaceItem;
                    SurfaceAppItemId = surfaceItem.recId;

                    string fldName = "";
                    foreach (oSurfaceField sf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,isActive", SurfaceApp.recId + "," + (int)pNums.FieldType.Note + ",1", "", "pal_"))
                    {
                        fldName = sf.surfaceFieldName;
                        break;
                    }

                    oNote note = new oNote();
                    note.moduleId = (int)pNums.Module.surfaceApp;
                    note.typeId = (int)pNums.NoteType.SurfaceAction;
                    note.entityId = SurfaceAppItemId;
                    note.title = "Surface Item Created";
                    note.caption = "A new surface item was created.";
                    note.dateSaved = DateTime.Now;
                    // The note is attributed to the item's creator rather than the session user.
                    note.userIdSaved = surfaceItem.createdBy;
                    note.isActive = true;
                    note.fieldName = fldName;
                    // SaveTyped returns the new row's recId, which is written back onto the note
                    // object.
                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_");

                    Session["newItem"] = "saved";
                }
                else
                    return false;
            }

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Loads the sales contact from the button's CommandArgument into session and opens the sales
    /// page. An empty argument does nothing.
    /// </summary>
    protected void btnSales_Click(object sender, EventArgs e)
    {
        if (SurfaceApp != null && ((LinkButton)sender).CommandArgument != "")
        {
            int salesContactId = int.Parse(((LinkButton)sender).CommandArgument);
            Session["sales"] = xSales.SetSalesContact(salesContactId);
            Response.Redirect("/pages/sales", false);
        }
    }

    protected void chkToggleLayout_CheckedChanged(object sender, EventArgs e)
    {
        // this is a workaround to switch the divs. Simple op in design mode causes op to fail
        // after first click due to updatepnl missing. Updatepnl needed for enabling smooth effect in Upload.

        CheckBox chk = (CheckBox)sender;
        // The sender's Checked state decides which set of inline buttons is enabled.
        if (chk != null)
            EnableInlineButtons(chk.Checked);

        // The update panel is refreshed explicitly so the swapped buttons are rendered in the
        // partial postback.
        upSurface.Update();
    }

    /// <summary>
    /// Switches to the grid view and swaps the links, so only the link to the other view is
    /// visible.
    /// </summary>
    protected void lnkGridView_Click(object sender, EventArgs e)
    {
        TogglePanels(SurfacePanel.pnlSurfaceGrid.ToString());
        lnkCompareView.Visible = true;
        lnkGridView.Visible = false;

        if (SurfaceApp.isModal)
            ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
    }

    /// <summary>
    /// Switches to the compare view and fills its dropdowns from the current surface. The links are
    /// swapped as in lnkGridView_Click.
    /// </summary>
    protected void lnkCompareView_Click(object sender, EventArgs e)
    {
        TogglePanels(SurfacePanel.pnlSurfaceCompare.ToString());
        lnkCompareView.Visible = false;
        lnkGridView.Visible = true;

        if (SurfaceApp != null)
            BindCompareDropdowns(SurfaceApp);
    }

    //toggle childcheckbox autopostback
    protected void CheckBox_FixAutoPostBack_OnPreRender(Object sender, EventArgs e)
    {
        // The checkbox's parent must be a Panel, or the cast throws.
        CheckBox chk = (CheckBox)sender;
        ((Panel)chk.Parent).Attributes.Add("onclick", "javascript:setTimeout('__doPostBack(\\'" + chk.UniqueID + "\\',\\'\\')', 0)");
    }

    /// <summary>
    /// Repopulates the form from the item already held in SurfaceAppItem and shows the form panel.
    /// It does not reload the item from the database.
    /// </summary>
    protected void lnkRefresh_Click(object sender, EventArgs e)
    {
        PopulateSurfaceForm(SurfaceAppItem, false);
        TogglePanels(SurfacePanel.pnlSurfaceForm.ToString());
    }

    /// <summary>
    /// Shows the grid panel of a child surface embedded in the form and hides its compare panel.
    /// The panel names come from the button ID.
    /// </summary>
    protected void btnGridViewChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton btn = (LinkButton)sender;
                // For example, "btnGridViewChild_Orders" maps to "pnlSurfaceGrid_Orders" and
                // "pnlSurfaceCompare_Orders". Each panel is changed only if it exists.
                string grdPanelChild = btn.ID.Replace("btnGridViewChild_", SurfacePanel.pnlSurfaceGrid.ToString() + "_");
                string comPanelChild = btn.ID.Replace("btnGridViewChild_", SurfacePanel.pnlSurfaceCompare.ToString() + "_");

                if (pnlSurfaceForm.FindControl(grdPanelChild) != null)
                    ((Panel)pnlSurfaceForm.FindControl(grdPanelChild)).Visible = true;

                if (pnlSurfaceForm.FindControl(comPanelChild) != null)
                    ((Panel)pnlSurfaceForm.FindControl(comPanelChild)).Visible = false;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The mirror of btnGridViewChild_Click: it hides the child's grid panel and shows its compare
    /// panel, using the same ID mapping from the "btnCompareViewChild_" prefix.
    /// </summary>
    protected void btnCompareViewChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton btn = (LinkButton)sender;
                string grdPanelChild = btn.ID.Replace("btnCompareViewChild_", SurfacePanel.pnlSurfaceGrid.ToString() + "_");
                string comPanelChild = btn.ID.Replace("btnCompareViewChild_", SurfacePanel.pnlSurfaceCompare.ToString() + "_");

                if (pnlSurfaceForm.FindControl(grdPanelChild) != null)
                    ((Panel)pnlSurfaceForm.FindControl(grdPanelChild)).Visible = false;

                if (pnlSurfaceForm.FindControl(comPanelChild) != null)
                    ((Panel)pnlSurfaceForm.FindControl(comPanelChild)).Visible = true;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens an empty child surface in the parent page's child modal, so a new child item can be
    /// created under this item.
    /// </summary>
    protected void btnNewChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int surfaceId = 0;
                LinkButton btn = (LinkButton)sender;
                string surfaceString;

                // The button ID carries the child surface id after a prefix. For example,
                // "btnNewChild_Compare42_3" becomes "42_3", and the cut at the first underscore
                // leaves "42". "Compare" is checked before "Form".
                if (btn.ID.Contains("Compare"))
                    surfaceString = btn.ID.Replace("btnNewChild_Compare", "");
                else if (btn.ID.Contains("Form"))
                    surfaceString = btn.ID.Replace("btnNewChild_Form", "");
                else
                    surfaceString = btn.ID.Replace("btnNewChild_", "");

                // An ID with no underscore after the prefix makes IndexOf return -1. Remove then
                // throws, which the catch turns into an error redirect.
                surfaceString = surfaceString.Remove(surfaceString.IndexOf("_"));
                // If the remaining text is not numeric, surfaceId stays 0 and no child is opened.
                int.TryParse(surfaceString, out surfaceId);

                //save current active panel parameters
                if (SurfaceAppItemId == 0 && !PerformSave())
                    return;

                if (surfaceId > 0)
                {
                    foreach (oSurface srf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_"))
                    {
                        oSurfaceItem surfaceItem = new oSurfaceItem();
                        surfaceItem.surfaceId = surfaceId;

                        // The child's .ascx is generated on disk the first time it is needed, so
                        // that LoadControl has a file to load.
                        if (!System.IO.File.Exists(Server.MapPath(surfacePath + srf.name + ".ascx")))
                            BuildControl(srf);

                        ISurfaceBase myControl = (ISurfaceBase)LoadControl(surfacePath + srf.name + ".ascx");
                        // A new item has no recId yet, so the control ID ends in 0. For example, a
                        // surface named "Orders" gives "Orders0".
                        myControl.ID = srf.name + 0;
                        myControl.SurfaceApp = srf;
                        myControl.ParentSurfaceItemId = this.SurfaceAppItemId;
                        myControl.ParentSurfaceId = this.SurfaceApp.recId;
                        myControl.SurfaceAppItem = surfaceItem;
                        myControl.SurfaceAppItemId = surfaceItem.recId;
                        myControl.IsChildSurface = true;

                        // The child's own field modal is hidden so it does not render inside the
                        // parent's modal.
                        Panel myControlModal = (Panel)myControl.FindControl("pnlSurfaceFieldModal");
                        if (myControlModal != null)
                            myControlModal.Visible = false;

                        string modalPostFix = string.Empty;
                        // A surface that is itself a child uses the "Sub" set of placeholder,
                        // label, update panel and modal. This lets a grandchild open without
                        // replacing the child that hosts it.
                        if (this.IsChildSurface)
                            modalPostFix = "Sub";

                        // These controls are looked up on this control's parent. If the
                        // placeholder is missing, nothing is loaded, but the modal is still
                        // opened.
                        PlaceHolder plcHldr = this.Parent.FindControl("plcChildApp" + modalPostFix) as PlaceHolder;
                        Label lblTitle = this.Parent.FindControl("lblChildAppTitle" + modalPostFix) as Label;
                        UpdatePanel updPnl = this.Parent.FindControl("upChildApp" + modalPostFix) as UpdatePanel;

                        if (plcHldr != null)
                        {
                            // The placeholder is cleared so it holds only one child control at a
                            // time.
                            plcHldr.Controls.Clear();
                            plcHldr.Controls.Add(myControl);
                            lblTitle.Text = srf.surface;
                            // The child's item and flags are kept on this surface as well as
                            // passed to ReloadControl. New mode means not view and new.
                            this.ChildAppItem = surfaceItem;
                            this.ChildIsView = false;
                            this.ChildIsNew = true;
                            myControl.ReloadControl(this.ChildAppItem, this.ChildIsView, this.ChildIsNew);
                            updPnl.Update();
                        }
                        ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + modalPostFix + "').modal();", true);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens an existing child item read-only in the child modal. It uses the same loading steps as
    /// btnNewChild_Click, but sets view mode to true and new mode to false.
    /// </summary>
    protected void lnkViewChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // CommandArgument must be numeric. A non-numeric value throws and leads to the
                // error redirect, while 0 or less does nothing.
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
                    {
                        foreach (oSurface srf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", si.surfaceId.ToString(), "", "pal_"))
                        {
                            if (!System.IO.File.Exists(Server.MapPath(surfacePath + srf.name + ".ascx")))
                                BuildControl(srf);

                            ISurfaceBase myControl = (ISurfaceBase)LoadControl(surfacePath + srf.name + ".ascx");
                            // Here the control ID ends in the item's recId. For example,
                            // "Orders57" for item 57.
                            myControl.ID = srf.name + si.recId;
                            myControl.SurfaceApp = srf;
                            myControl.ParentSurfaceItemId = this.SurfaceAppItemId;
                            myControl.ParentSurfaceId = this.SurfaceApp.recId;
                            myControl.SurfaceAppItem = si;
                            myControl.SurfaceAppItemId = si.recId;
                            myControl.IsChildSurface = true;

                            Panel myControlModal = (Panel)myControl.FindControl("pnlSurfaceFieldModal");
                            if (myControlModal != null)
                                myControlModal.Visible = false;

                            string modalPostFix = string.Empty;
                            if (this.IsChildSurface)
                                modalPostFix = "Sub";

                            PlaceHolder plcHldr = this.Parent.FindControl("plcChildApp" + modalPostFix) as PlaceHolder;
                            Label lblTitle = this.Parent.FindControl("lblChildAppTitle" + modalPostFix) as Label;
                            UpdatePanel updPnl = this.Parent.FindControl("upChildApp" + modalPostFix) as UpdatePanel;

                            if (plcHldr != null)
                            {
                                plcHldr.Controls.Clear();
                                plcHldr.Controls.Add(myControl);
                                lblTitle.Text = srf.surface;
                                this.ChildAppItem = si;
                                this.ChildIsView = true;
                                this.ChildIsNew = false;
                                myControl.ReloadControl(this.ChildAppItem, this.ChildIsView, this.ChildIsNew);
                                updPnl.Update();
                            }

                            ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + modalPostFix + "').modal();", true);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Edits the child item selected in a compare dropdown. The dropdown's ID comes from the link's
    /// ID, so "lnkEditOrders" reads "ddlCompareOrders" in pnlSurfaceView.
    /// </summary>
    protected void lnkEditCompareChild_Click(object sender, EventArgs e)
    {
        string ddlCompareId = ((LinkButton)sender).ID.Replace("lnkEdit", "ddlCompare");
        if (pnlSurfaceView.FindControl(ddlCompareId) != null)
        {
            // Convert.ToInt32 throws on an empty or non-numeric selection, and this handler has no
            // catch.
            int itemId = Convert.ToInt32(((DropDownList)pnlSurfaceView.FindControl(ddlCompareId)).SelectedValue);
            // No repeater item is passed here, so only the Form edit type has any effect. The Row
            // and Grid edit types need a repeater item.
            EditChild(itemId);
        }
    }

    protected void lnkEditChild_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int itemId = int.Parse(((LinkButton)sender).CommandArgument);
                if (itemId > 0)
                {
                    // The link must sit directly inside a repeater item template, because its
                    // parent is cast to RepeaterItem and passed on for row or grid editing.
                    RepeaterItem rptItem = (RepeaterItem)((LinkButton)sender).Parent;
                    EditChild(itemId, rptItem);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens a child item for editing in the way its surface's grid options specify. Form loads the
    /// child into the modal in edit mode, Row switches the repeater row to edit, and Grid puts the
    /// whole repeater into edit mode.
    /// </summary>
    private void EditChild(int itemId, RepeaterItem rptItem = null, bool isClone = false)
    {
        foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_"))
        {
            // Each grid-options row for the child's surface triggers its own dispatch. A surface
            // with no grid options does nothing.
            foreach (oSurfaceGridOptions sgo in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", si.surfaceId.ToString(), "", "pal_"))
            {
                switch ((pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), sgo.surfaceGridEditTypeId))
                {
                    //MODAL
                    case pNums.SurfaceGridEditType.Form:
                        foreach (oSurface srf in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", si.surfaceId.ToString(), "", "pal_"))
                        {
                            if (!System.IO.File.Exists(Server.MapPath(surfacePath + srf.name + ".ascx")))
                                BuildControl(srf);

                            ISurfaceBase myControl = (ISurfaceBase)LoadControl(surfacePath + srf.name + ".ascx");
                            myControl.ID = srf.name + si.recId;
                            myControl.SurfaceApp = srf;
                            myControl.ParentSurfaceItemId = this.SurfaceAppItemId;
                            myControl.ParentSurfaceId = this.SurfaceApp.recId;
                            myControl.SurfaceAppItem = si;
                            myControl.SurfaceAppItemId = si.recId;
                            // isClone is set both on the child control and, below, on this
                            // surface's ChildIsClone. ReloadControl takes no clone argument.
                            myControl.IsClone = isClone;
                            myControl.IsChildSurface = true;

                            Panel myControlModal = (Panel)myControl.FindControl("pnlSurfaceFieldModal");
                            if (myControlModal != null)
                                myControlModal.Visible = false;

                            string modalPostFix = string.Empty;
                            if (this.IsChildSurface)
                                modalPostFix = "Sub";

                            PlaceHolder plcHldr = this.Parent.FindControl("plcChildApp" + modalPostFix) as PlaceHolder;
                            Label lblTitle = this.Parent.FindControl("lblChildAppTitle" + modalPostFix) as Label;
                            UpdatePanel updPnl = this.Parent.FindControl("upChildApp" + modalPostFix) as UpdatePanel;

                            if (plcHldr != null)
                            {
                                plcHldr.Controls.Clear();
                                plcHldr.Controls.Add(myControl);
                                lblTitle.Text = srf.surface;
                                this.ChildAppItem = si;
                                // Edit mode means neither view nor new.
                                this.ChildIsView = false;
                                this.ChildIsNew = false;
                                this.ChildIsClone = isClone;
                                //callback
                                myControl.ReloadControl(this.ChildAppItem, this.ChildIsView, this.ChildIsNew);
                                updPnl.Update();
                            }

                            ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "myChildAppEdit", "$('#modChildApp" + modalPostFix + "').modal();", true);
                        }
                        break;
                    //REPEATER
                    case pNums.SurfaceGridEditType.Row:
                        //if repeater item is passed toggle row edit
                        if (rptItem != null)
                            ToggleRowEdit(itemId, si, true, rptItem);
                        else { }
                        break;
                    //GRID EDIT
                    case pNums.SurfaceGridEditType.Grid:
                        // The repeater item's parent is cast to a Repeater, and the whole repeater
                        // is switched into grid edit for the child's surface.
                        if (rptItem != null)
                            ToggleGridEdit(true, (Repeater)rptItem.Parent, itemId, si.surfaceId);
                        break;
                }
            }
        }
    }
    #endregion
    #endregion
}
