/*
 * Drives the tab strip of a surface form and wizard. It binds the per-column compare dropdowns,
 * moves through wizard tabs with Next and Previous, restores the saved wizard position, and shows
 * or hides tabs by user type and the form, view and wizard flags. It also shows or clears
 * dependent fields when a checkbox or radio choice changes. Each tab is an HtmlGenericControl in
 * pnlSurfaceForm with ID "li_" plus "f" (form) or "v" (view) plus the field name, and is hidden
 * with an inline "display: none" style or, in SetTabsVisibleNoWizard, with Visible. The methods
 * share ActiveTabPanel (the ClientID of the current tab), lblHiddenTabIndex, the
 * Previous/Next/Finish/Cancel buttons and their ValidationGroup, SurfaceApp and SurfaceAppItem.
 * Startup scripts registered through ScriptManager select the matching tab in the browser.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Collections;
using System.Reflection;
using framework_library;
using framework_business;
using System.Linq;

public partial class controls_surface_surface:ISurfaceBase
{
    /// <summary>
    /// Looks up the first field of this surface flagged as both filter and comparable, lowest
    /// sequence first. For each compare column it finds the dropdown, binds rows from one of three
    /// sources, preselects an item and runs the selection handler. If the surface has no such
    /// field, no dropdown is touched.
    /// </summary>
    private void BindCompareDropdowns(oSurface surface, string parentSurface = "")
    {
        try
        {
            // the compare dropdown should only contain the value from the filter field
            oSurfaceField fieldInfo = null;

            #region wrapper method parameters
            // Every xData query in this method passes "recId" as the return field, including the
            // stored-procedure calls below.
            string ASearchReturnField = "recId";

            Type ASearchReturnType = typeof(oSurfaceField);
            //typeof(Type): The type of object to be returned. Any object returned must implement the oBase interface and must have a table created in the database

            string ASearchColumn = "surfaceId,isFilter,isComparable";
            //string: Represents the column(s) to be searched on. Leave empty for no specific filtering. For multiple columns, separate the columns by comma

            string ASearchValue = surface.recId + ",1,1";
            //string: Represents the values to be searched for in the columns. Leave empty for no specific filtering. For multiple values, separate the values by comma and the order must correspond to the order of columns specified above

            string ASearchOrderColumn = "sequence";
            //string: Represents the value to be used to sort the returned results. Leave empty for no specific ordering

            string table_prefix = "pal_";

            bool clearCache = false;
            #endregion

            // Columns and values are matched by position. For example, surface recId 12 gives
            // "12,1,1", meaning surfaceId = 12, isFilter = 1 and isComparable = 1. The results are
            // ordered by sequence under the "pal_" table prefix, and the cache is not cleared.
            System.Collections.ArrayList aSurfaceFields = xData.GetTypedByCriteriaSpecific(ASearchReturnField, ASearchReturnType, ASearchColumn, ASearchValue, ASearchOrderColumn, table_prefix, clearCache);

            // Only the first returned field is used, which under the sequence ordering is the one
            // with the lowest sequence. An empty result leaves fieldInfo null.
            foreach (oSurfaceField aField in aSurfaceFields)
            {
                fieldInfo = aField;
                break;
            }

            if (fieldInfo != null)
            {
                // Columns are numbered from 1. The number is used in the control ID and in the
                // preselection below.
                for (int i = 1; i <= surface.columnCount; i++)
                {
                    DropDownList ddlCompare = null;

                    // The control ID joins the column, the surface recId and, when given, the
                    // parent surface, all with double underscores. For example, column 2, surface
                    // 12 and parent "abc" give "ddlCompare_2__12__abc". The binding below needs
                    // the control to exist; if it does not, ddlCompare stays null and the
                    // resulting exception ends in the catch block.
                    if (parentSurface != "")
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" +  i.ToString() + "__" + surface.recId.ToString() + "__" + parentSurface) != null)
                            ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString() + "__" + parentSurface);
                    }
                    else
                    {
                        if (pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString()) != null)
                            ddlCompare = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompare_" + i.ToString() + "__" + surface.recId.ToString());
                    }

                    // Child surfaces read their rows from sp_GetChildSurfaceData, keyed by the
                    // application surface (SurfaceApp, not the surface passed in) and the parent
                    // item. Each option's value is itemID, and its text is the column named after
                    // the filter field.
                    if (IsChildSurface)
                    {
                        DataTable aDataTable = new DataTable();

                        List<oDynamicParam> aParam = new List<oDynamicParam>();

                        oDynamicParam aDynamicParam = new oDynamicParam();
                        aDynamicParam.paramDisplayName = "SurfaceID";
                        aDynamicParam.paramObject = SurfaceApp.recId;
                        aParam.Add(aDynamicParam);

                        aDynamicParam = new oDynamicParam();
                        aDynamicParam.paramDisplayName = "ParentSurfaceItemId";
                        aDynamicParam.paramObject = ParentSurfaceItemId;
                        aParam.Add(aDynamicParam);

                        // The procedure's table must contain an itemID column and a column whose
                        // name equals fieldInfo.surfaceFieldName, or DataBind cannot resolve the
                        // fields.
                        aDataTable = xData.GetTypedTableByProc(ASearchReturnField, typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", aParam, table_prefix, false);
                        ddlCompare.DataSource = aDataTable;
                        ddlCompare.DataValueField = "itemID";
                        ddlCompare.DataTextField = fieldInfo.surfaceFieldName;
                    }
                    else if (parentSurface != "")
                    {
                        // With a parent surface the same procedure is called for the given surface
                        // and the current item. When SurfaceAppItem is null, no data source is set
                        // here and DataBind below works with whatever the dropdown already held.
                        if (SurfaceAppItem != null)
                        {
                            DataTable aDataTable = new DataTable();

                            List<oDynamicParam> aParam = new List<oDynamicParam>();

                            oDynamicParam aDynamicParam = new oDynamicParam();
                            aDynamicParam.paramDisplayName = "SurfaceID";
                            aDynamicParam.paramObject = surface.recId;
                            aParam.Add(aDynamicParam);

                            aDynamicParam = new oDynamicParam();
                            aDynamicParam.paramDisplayName = "ParentSurfaceItemId";
                            aDynamicParam.paramObject = SurfaceAppItem.recId;
                            aParam.Add(aDynamicParam);

                            aDataTable = xData.GetTypedTableByProc(ASearchReturnField, typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", aParam, table_prefix, false);
                            ddlCompare.DataSource = aDataTable;
                            ddlCompare.DataValueField = "itemID";
                            ddlCompare.DataTextField = fieldInfo.surfaceFieldName;
                        }
                    }
                    else
                    {
                        // Plain surfaces list the stored values of the filter field for this
                        // surface. The search column, value and order are reused and overwritten
                        // here, so ordering is dropped.
                        ASearchColumn = "surfaceId,surfaceFieldID";
                        ASearchValue = surface.recId + "," + fieldInfo.recId;
                        ASearchOrderColumn = "";
                        ArrayList aSF = xData.GetTypedByCriteriaSpecific(ASearchReturnField, typeof(oSurfaceFieldData), ASearchColumn, ASearchValue, ASearchOrderColumn, table_prefix, false);

                        ddlCompare.DataSource = aSF;
                        // Each option's value identifies a surface item, so choosing one selects a
                        // whole item for that column.
                        ddlCompare.DataValueField = "surfaceItemId";
                        // The displayed text column depends on the field type. Only Text and
                        // Date set DataTextField, so any other type binds with whatever
                        // DataTextField already held.
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), fieldInfo.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.Text: ddlCompare.DataTextField = "surfaceFieldValueChar"; break;
                            case pNums.FieldType.Date: ddlCompare.DataTextField = "surfaceFieldValueDate"; break;
                        }
                    }
                    ddlCompare.DataBind();
                    // Column i preselects index min(i-1, 3) when the list is long enough,
                    // otherwise the next lower index that fits. For example, i=3 with 5 items
                    // selects 2; i=3 with 2 items selects 1; i=6 with 10 items selects 3; column 1
                    // keeps the default selection. In every case the handler is called directly,
                    // so the column fills without a postback.
                    if (i > 3 && ddlCompare.Items.Count > 3)
                    {
                        ddlCompare.SelectedIndex = 3;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else if (i > 2 && ddlCompare.Items.Count > 2)
                    {
                        ddlCompare.SelectedIndex = 2;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else if (i > 1 && ddlCompare.Items.Count > 1)
                    {
                        ddlCompare.SelectedIndex = 1;
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                    }
                    else
                        ddlCompare_SelectedIndexChanged(ddlCompare, EventArgs.Empty);
                }
            }
        }
        catch (Exception e)
        {
            // The error is logged with the method name and the session user. The redirect passes
            // false, so the response is not aborted and the rest of the page lifecycle still runs.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Restores a wizard to its saved position. The tab whose recId equals
    /// SurfaceAppItem.lastTabCompleted is shown and made active, tabs before it are hidden, and the
    /// Next or Finish button is chosen for it. With no saved tab, the first wizard tab is shown
    /// instead.
    /// </summary>
    private void SetLastTabUsed(ArrayList fieldTabs)
    {
        int lastTab = 0;

        try
        {
            // Holds the 1-based position of the last tab not hidden from the wizard, not a count.
            // For example, flags [shown, hidden, shown, hidden] give 3.
            int visibleTabCount = 0;

            for (int i = 0; i < fieldTabs.Count; i++)
            {
                if (!((oSurfaceField)fieldTabs[i]).isHiddenFromWizzard)
                    visibleTabCount = i + 1;
            }

            // lastTab holds a field recId, not a position. It stays 0 when no item is loaded.
            if (SurfaceAppItem != null)
                lastTab = SurfaceAppItem.lastTabCompleted;

            int tabIndex = 0;

            foreach (oSurfaceField fieldTab in fieldTabs)
            {
                tabIndex++;

                if (!fieldTab.isHiddenFromWizzard)
                {
                    // A saved tab exists, so the wizard resumes there. Tabs before it are hidden,
                    // and the loop stops at it.
                    if (lastTab > 0)
                    {
                        HtmlGenericControl aSurfaceTab = ((HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + fieldTab.surfaceFieldName));

                        // The check uses list position 1, not the first visible tab. The first
                        // entry is hidden unless it is the saved tab itself.
                        if (tabIndex == 1 && fieldTab.recId != lastTab)
                        {
                            aSurfaceTab.Attributes.Add("style", "display: none");
                            continue;
                        }

                        // The saved tab becomes the current one. Previous replaces Cancel because
                        // at least one tab lies behind it.
                        if (fieldTab.recId == lastTab)
                        {
                            btnPrevious.Visible = true;
                            btnCancelWizzard.Visible = false;

                            aSurfaceTab.Attributes.Remove("style");

                            ActiveTabPanel = aSurfaceTab.ClientID;

                            // The label holds a zero-based index, so tabIndex 3 is stored as "2".
                            lblHiddenTabIndex.Text = (tabIndex - 1).ToString();

                            //check if this is last tab
                            if (tabIndex == visibleTabCount)
                            {
                                // The validation group is the tab ID without "li_". For example,
                                // "li_fAddress" gives "fAddress", so only that tab's validators
                                // run on Finish.
                                btnFinish.Visible = true;
                                btnFinish.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                                valSumSurface.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                                btnNext.Visible = false;
                                break;
                            }
                            else
                            {
                                btnFinish.Visible = false;
                                btnNext.Visible = true;
                                btnNext.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                                valSumSurface.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                                break;
                            }
                        }
                        else
                        {
                            // Tabs before the saved one get class "tb-item" and are hidden.
                            aSurfaceTab.Attributes.Remove("style"); ;
                            aSurfaceTab.Attributes.Remove("class");
                            aSurfaceTab.Attributes.Add("class", "tb-item");

                            aSurfaceTab.Attributes.Add("style", "display: none");
                        }
                    }
                    else
                    {
                        // With no saved tab, the first wizard tab becomes active. If its control
                        // is missing, the loop stops and no tab is made active.
                        HtmlGenericControl aSurfaceTab = ((HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + fieldTab.surfaceFieldName));

                        if (aSurfaceTab == null)
                        {
                            break;
                        }

                        aSurfaceTab.Attributes.Remove("style");

                        ActiveTabPanel = aSurfaceTab.ClientID;

                        // This is the same zero-based index as in the resume branch.
                        lblHiddenTabIndex.Text = (tabIndex - 1).ToString();

                        //check if this is last tab
                        if (tabIndex == visibleTabCount)
                        {
                            btnFinish.Visible = true;
                            btnFinish.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                            valSumSurface.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                            btnNext.Visible = false;
                            break;
                        }
                        else
                        {
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                            btnNext.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                            valSumSurface.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                            break;
                        }
                    }
                }
                else
                {
                    // Tabs hidden from the wizard are hidden here as well, whichever branch
                    // applies.
                    HtmlGenericControl aSurfaceTab = ((HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + fieldTab.surfaceFieldName));

                    if (aSurfaceTab != null)
                        aSurfaceTab.Attributes.Add("style", "display: none");
                }
            }
        }
        catch (Exception e)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Reapplies tab visibility after a postback and registers a startup script that selects the
    /// default or current tab in the browser. A tab whose accessLevel is above the user's type is
    /// always hidden. Restricted wizard users get the wizard script setCurrentTab; everyone else,
    /// and wizards already completed, get a Bootstrap tab('show') call.
    /// </summary>
    private void MaintainActiveTab(ArrayList fieldTabs, bool isView = false)
    {
        // This is a 1-based count over every entry in fieldTabs, including entries without a
        // control or hidden ones. The scripts pass tabIndex - 1.
        int tabIndex = 0;
        bool bDefaultTabShown = false;
        string tabPrefix = isView ? "v" : "f";

        // Without a session user, a new oUser is used, so all access checks below run against its
        // default userType.
        oUser aUser = new oUser();
        if (framework_library.utils.verifySession("user"))
            aUser = (oUser)Session["user"];
        // Only the restricted user gets the wizard (PopulateSurfaceForm); the others see its tabs as a form.
        bool isWizard = SurfaceApp.isWizzard && aUser.userType == pNums.UserType.retrict.GetHashCode();

        foreach (oSurfaceField fieldTab in fieldTabs)
        {
            tabIndex++;

            HtmlGenericControl aSurfaceTab = ((HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + tabPrefix + fieldTab.surfaceFieldName));

            if (aSurfaceTab != null)
            {
                // A user type below the tab's accessLevel hides the tab. This check runs before
                // any wizard logic.
                if (aUser.userType < fieldTab.accessLevel)
                {
                    aSurfaceTab.Attributes.Remove("style");
                    aSurfaceTab.Attributes.Remove("class");
                    aSurfaceTab.Attributes.Add("class", "tb-item");
                    aSurfaceTab.Attributes.Add("style", "display: none");
                    continue;
                }

                // Only tabs that take part in the wizard enter this branch. Tabs hidden from the
                // wizard fall to the branches below.
                if (isWizard && !fieldTab.isHiddenFromWizzard)
                {
                    //wizzard
                    if ((!fieldTab.isHiddenFromForm || (isView && !fieldTab.isHiddenFromView)))
                    {
                        //default tab to show - incase active tab not set
                        if (ActiveTabPanel == null || ActiveTabPanel == string.Empty)
                            if (!bDefaultTabShown)
                            {
                                // With no active tab recorded, the first eligible tab is shown and
                                // the wizard starts there. That means Cancel is shown instead of
                                // Previous. bDefaultTabShown keeps this to one tab.
                                bDefaultTabShown = true;
                                aSurfaceTab.Attributes.Remove("style");

                                string script = "setCurrentTab(" + (tabIndex - 1) + ");";
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickDefaultTrigger", script, true);

                                btnPrevious.Visible = false;
                                btnCancelWizzard.Visible = true;
                                continue;
                            }

                        //back to actual tab to show (after post back)
                        if (aSurfaceTab.ClientID == ActiveTabPanel)
                        {
                            // The tab saved in ActiveTabPanel before the postback is restored and
                            // gets class "tb-item". setCurrentTab receives its zero-based
                            // position.
                            aSurfaceTab.Attributes.Remove("style");
                            aSurfaceTab.Attributes.Remove("class");
                            aSurfaceTab.Attributes.Add("class", "tb-item");

                            string script = "setCurrentTab(" + (tabIndex - 1) + ");";  //show radial progress for current tab (after post back)
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "setCurrentTab1", script, true);
                        }
                    }
                }
                else if (!isWizard || (SurfaceAppItem != null && SurfaceAppItem.isWizardCompleted))
                {
                    //non wizzard  - only for already completed wizard
                    if (ActiveTabPanel == null || ActiveTabPanel == string.Empty)
                        if (!fieldTab.isHiddenFromForm || (isView && !fieldTab.isHiddenFromView))
                            //default tab to show - incase active tab not set
                            if (!bDefaultTabShown)
                            {
                                // The default tab in form mode is selected through jQuery. For
                                // example, prefix "v" with tabIndex 3 gives "$('#vsurfaceTabs
                                // li:eq(2) a').tab('show');", and :eq counts from zero.
                                bDefaultTabShown = true;
                                aSurfaceTab.Attributes.Remove("style");

                                string script = "$('#" + tabPrefix + "surfaceTabs li:eq(" + (tabIndex - 1) + ") a').tab('show');";
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickDefaultTrigger", script, true);

                                continue;
                            }

                    //back to actual tab to show (after post back)
                    if (aSurfaceTab.ClientID == ActiveTabPanel)
                    {
                        // This uses its own script key, "clickActiveTab", so it is registered
                        // separately from the default-tab script.
                        string script = "$('#" + tabPrefix + "surfaceTabs li:eq(" + (tabIndex - 1) + ") a').tab('show');";
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickActiveTab", script, true);
                    }
                }
                else //wizzard not completed and tab hidden from wizzard - hide tab
                {
                    // A wizard that is not completed hides tabs excluded from the wizard and
                    // resets their class.
                    aSurfaceTab.Attributes.Remove("style");
                    aSurfaceTab.Attributes.Remove("class");
                    aSurfaceTab.Attributes.Add("class", "tb-item");
                    aSurfaceTab.Attributes.Add("style", "display: none");
                }
            }
        }
    }

    /// <summary>
    /// Moves the wizard forward. It hides the wizard tab whose ClientID equals ActiveTabPanel, then
    /// shows the next wizard tab whose control exists. It sets the buttons for that tab and saves
    /// its recId as lastTabCompleted so SetLastTabUsed can resume there. If no tab matches
    /// ActiveTabPanel, nothing changes.
    /// </summary>
    private void SetNextTab(ArrayList fieldTabs)
    {
        try
        {
            // This is the same 1-based position of the last wizard tab as in SetLastTabUsed.
            int visibleTabCount = 0;
            int tabIndex = 0;
            bool blnShowNext = false;

            for (int i = 0; i < fieldTabs.Count; i++)
            {
                if (!((oSurfaceField)fieldTabs[i]).isHiddenFromWizzard)
                    visibleTabCount = i + 1;
            }

            foreach (oSurfaceField fieldTab in fieldTabs)
            {
                tabIndex++;

                // The next-tab step uses only the form prefix "f".
                HtmlGenericControl aSurfaceTab = ((HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + fieldTab.surfaceFieldName));

                if (!fieldTab.isHiddenFromWizzard && aSurfaceTab != null)
                {
                    if (blnShowNext) //next tab to show
                    {
                        btnPrevious.Visible = true;
                        btnCancelWizzard.Visible = false;

                        aSurfaceTab.Attributes.Remove("style");

                        ActiveTabPanel = aSurfaceTab.ClientID;

                        // The script receives the zero-based position of the tab now shown.
                        string script = "setCurrentTab(" + (tabIndex - 1) + ");";
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickNextTabTrigger", script, true);

                        //check if this is last tab
                        if (tabIndex == visibleTabCount)
                        {
                            // When the new tab is the last wizard tab, Finish replaces Next and
                            // takes that tab's validation group.
                            btnFinish.Visible = true;
                            btnFinish.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                            valSumSurface.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                            btnNext.Visible = false;
                        }
                        else
                        {
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                            btnNext.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                            valSumSurface.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                        }

                        //update last tab edited on surfaceItem, also need to make sure we don't render previous tabs when we return
                        SurfaceAppItem.lastTabCompleted = fieldTab.recId;
                        // This needs a loaded SurfaceAppItem. The whole item is written back under
                        // recId with the "pal_" prefix, and any exception goes to the catch block.
                        xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem, "pal_", false);
                        break; //finish
                    }
                    else
                    {
                        // The current tab is hidden here. The flag makes the following qualifying
                        // iteration show its successor.
                        if (ActiveTabPanel == aSurfaceTab.ClientID)
                        {
                            aSurfaceTab.Attributes.Add("style", "display: none");
                            blnShowNext = true;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #region previous tab
    /// <summary>
    /// Moves the wizard back one tab by walking the list in reverse. It hides the current tab,
    /// shows the previous wizard tab and sets Next, Previous and Cancel. Unlike SetNextTab, it does
    /// not write lastTabCompleted.
    /// </summary>
    private void SetPreviousTab(ArrayList fieldTabs)
    {
        try
        {
            // Ends as the zero-based index of the first wizard tab, because the reverse loop keeps
            // overwriting it with smaller indexes. For example, flags [hidden, shown, shown] give
            // 1. If there is no wizard tab, it stays at Count.
            int firstTab = fieldTabs.Count;
            // Starts at Count and is decremented before use, so during the reversed walk it equals
            // each entry's original zero-based index. With Count 4, the first iteration sees 3.
            int tabIndex = fieldTabs.Count;
            bool blnShowPrevious = false;

            for (int i = fieldTabs.Count - 1; i >= 0; i-- )
            {
                if (!((oSurfaceField)fieldTabs[i]).isHiddenFromWizzard)
                    firstTab = i;
            }
            // ArrayList.Reverse reorders the caller's list in place, so the caller holds the
            // reversed order after this call.
            fieldTabs.Reverse();
            foreach (oSurfaceField fieldTab in fieldTabs)
            {
                tabIndex--;

                if (!fieldTab.isHiddenFromWizzard)
                {
                    HtmlGenericControl aSurfaceTab = ((HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + fieldTab.surfaceFieldName));

                    if (aSurfaceTab != null)
                    {
                        if (blnShowPrevious) //previous tab to show
                        {
                            aSurfaceTab.Attributes.Remove("style");

                            // tabIndex is already zero-based here, so no -1 is needed.
                            string script = "setCurrentTab(" + tabIndex + ");";
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickPreviousTabTrigger", script, true);

                            // Going back always leaves a later tab, so Finish is hidden and Next
                            // shown.
                            btnFinish.Visible = false;
                            btnNext.Visible = true;

                            ActiveTabPanel = aSurfaceTab.ClientID;

                            //check if this is first tab
                            if (tabIndex == firstTab)
                            {
                                // At the first wizard tab, Cancel replaces Previous.
                                btnCancelWizzard.Visible = true;
                                btnPrevious.Visible = false;
                            }
                            else
                            {
                                btnCancelWizzard.Visible = false;
                                btnPrevious.Visible = true;
                            }

                            // Next validates only the tab now shown. Its group is the ID without
                            // "li_".
                            btnNext.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");

                            valSumSurface.ValidationGroup = aSurfaceTab.ID.Replace("li_", "");
                            break; //finish
                        }
                        else
                        {
                            if (ActiveTabPanel == aSurfaceTab.ClientID)
                            {
                                aSurfaceTab.Attributes.Add("style", "display: none");
                                blnShowPrevious = true;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region surface tabs visibility
    /// <summary>
    /// Shows or hides every tab from its form and view flags. For setup codes "SHOU-1" and
    /// "GLOB-1", tabs hidden from the wizard are instead shown only to users whose type is at least
    /// Admin.
    /// </summary>
    private void SetTabsVisible(ArrayList fieldTabs, bool isView = false)
    {
        try
        {
            // The setup record decides which visibility rules apply.
            oSetup setup = handler.ReturnSetup(false);

            string tabPrefix = isView ? "v" : "f";

            foreach (oSurfaceField fieldTab in fieldTabs)
            {
                HtmlGenericControl aSurfaceTab = ((HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + tabPrefix + fieldTab.surfaceFieldName));

                if (aSurfaceTab != null)
                {
                    if (setup.code == "SHOU-1" || setup.code == "GLOB-1")
                    {
                        if (fieldTab.isHiddenFromWizzard)
                        {
                            oUser aUser = new oUser();
                            if (framework_library.utils.verifySession("user"))
                                aUser = (oUser)Session["user"];

                            // GetHashCode on an enum returns its underlying integer, so this
                            // compares numeric user types.
                            if (aUser.userType >= (framework_business.pNums.UserType.Admin).GetHashCode()) // for admin
                                aSurfaceTab.Attributes.Remove("style");
                            else
                                if (!aSurfaceTab.Attributes.ToString().Contains("style"))
                                aSurfaceTab.Attributes.Add("style", "display: none");
                        }
                        else
                        {
                            // A tab is shown when it is not hidden from the form, or in view mode
                            // when it is not hidden from the view. For example, hiddenFromForm =
                            // true, isView = true and hiddenFromView = false shows the tab.
                            if (!fieldTab.isHiddenFromForm || (isView && !fieldTab.isHiddenFromView))
                                aSurfaceTab.Attributes.Remove("style");
                            else if (!aSurfaceTab.Attributes.ToString().Contains("style"))
                                aSurfaceTab.Attributes.Add("style", "display: none");
                        }
                    }
                    else
                    {
                        // Other setups apply the same form and view rule to every tab, wizard
                        // flags ignored.
                        if (!fieldTab.isHiddenFromForm || (isView && !fieldTab.isHiddenFromView))
                            aSurfaceTab.Attributes.Remove("style");
                        else if (!aSurfaceTab.Attributes.ToString().Contains("style"))
                            aSurfaceTab.Attributes.Add("style", "display: none");
                    }
                }
            }
        }
        catch(Exception e)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Lays out form tabs without a wizard by setting server-side Visible by access level. Each
    /// accessible tab gets its zero-based position in its "Hidden" element, and its left and right
    /// arrow anchors are set so the first tab has no left arrow and the last no right arrow.
    /// </summary>
    private void SetTabsVisibleNoWizard(ArrayList fieldTabs){

        try
        {
            string tabPrefix = "f";
            // Resets the stored tab index to the first tab.
            lblHiddenTabIndex.Text = "0";

            oUser aUser = new oUser();
            if (framework_library.utils.verifySession("user"))
                aUser = (oUser)Session["user"];

            // Ends as the zero-based index of the last accessible tab. For example, three
            // accessible tabs give 2. It counts accessible entries even when their controls are
            // missing, while tabIndex below only advances for entries whose four controls all
            // exist.
            int tabCount = -1;
            foreach (oSurfaceField fieldTab in fieldTabs)
            {
                if (aUser.userType >= fieldTab.accessLevel)
                {
                    tabCount++;
                }
            }

            int tabIndex = -1;

            foreach (oSurfaceField fieldTab in fieldTabs)
            {
                HtmlGenericControl aSurfaceTab = ((HtmlGenericControl)pnlSurfaceForm.FindControl("li_" + tabPrefix + fieldTab.surfaceFieldName));

                HtmlGenericControl aSurfaceTabHidden = ((HtmlGenericControl)pnlSurfaceForm.FindControl(tabPrefix + fieldTab.surfaceFieldName + "Hidden"));

                HtmlAnchor aSurfaceTabLeft = ((HtmlAnchor)pnlSurfaceForm.FindControl("btn" + fieldTab.surfaceFieldName + "Left"));

                HtmlAnchor aSurfaceTabRight = ((HtmlAnchor)pnlSurfaceForm.FindControl("btn" + fieldTab.surfaceFieldName + "Right"));

                // An entry missing any of its tab, hidden, left or right controls is skipped and
                // left unchanged.
                if (aSurfaceTab != null && aSurfaceTabHidden != null && aSurfaceTabLeft != null && aSurfaceTabRight != null)
                {
                    if (aUser.userType >= fieldTab.accessLevel)
                    {
                        aSurfaceTab.Visible = true;
                    }
                    else
                    {
                        // Visible = false stops the tab from rendering at all, rather than hiding
                        // it with CSS.
                        aSurfaceTab.Visible = false;
                        continue;
                    }

                    tabIndex++;

                    // Writes the tab's position into the page, for example "0", "1", "2" for three
                    // accessible tabs.
                    aSurfaceTabHidden.InnerText = tabIndex.ToString();

                    if (tabIndex == 0)
                    {
                        aSurfaceTabLeft.Visible = false;
                        aSurfaceTabRight.Visible = tabIndex != tabCount;   // a single tab is also the last
                    }
                    else if (tabIndex == tabCount)
                    {
                        // The last accessible tab keeps only its left arrow. Middle tabs below
                        // keep both.
                        aSurfaceTabLeft.Visible = true;
                        aSurfaceTabRight.Visible = false;
                    }
                    else
                    {
                        aSurfaceTabLeft.Visible = true;
                        aSurfaceTabRight.Visible = true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    /// <summary>
    /// Runs when a checkbox changes. It finds the field that owns the box, then finds this
    /// surface's fields toggled by that field through the ToggleViewing/Visible action. The first
    /// one whose actionValue equals the checkbox text has its container shown or hidden to match
    /// the box, and its inputs are cleared when the box is unchecked.
    /// </summary>
    private void SetToggleViewActionVisibilityCheckboxList(System.Web.UI.WebControls.CheckBox chkBox)
    {
        //get surface field
        string fieldName = string.Empty;

        // The checkbox's parent may have no ID, in which case the grandparent's ID is taken as the
        // field name.
        if (chkBox.Parent.ID != null)
            fieldName = chkBox.Parent.ID;
        else
            fieldName = chkBox.Parent.Parent.ID;

        // Only the field name is filtered on, and the first match is used.
        System.Collections.ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", fieldName, "", "pal_", false);

        if (surfaceFields != null && surfaceFields.Count > 0)
        {
            oSurfaceField surfaceField = (oSurfaceField)surfaceFields[0];

            // Stays empty if no ToggleViewing/Visible action exists. If several exist, the loop
            // leaves the last one's recId.
            string valueToCheck = "";

            foreach (oSurfaceAction action in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", (int)pNums.ActionType.ToggleViewing + ",Visible", "", "pal_", false))
                valueToCheck = action.recId.ToString();

            //get surface action
            foreach (oSurfaceField dependentField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + "," + (int)pNums.ActionType.ToggleViewing + "," + valueToCheck + "," + surfaceField.recId, "", "pal_", false))
            {
                // The criteria values are matched by position: surface, action type number, action
                // recId and source field recId. A dependent field applies only when its
                // actionValue equals the checkbox's Text exactly.
                if (chkBox.Text == dependentField.actionValue)
                {
                    //get the corresponding control with the field name and check if control is visible
                    System.Web.UI.Control control = pnlSurfaceForm.FindControl("divToggleView" + dependentField.surfaceFieldName);

                    // A missing container only skips the visibility change; the clearing below
                    // still runs.
                    if (control != null)
                        control.Visible = chkBox.Checked;

                    // Hidden fields are emptied so they do not keep values the user can no longer
                    // see. Each cast expects a control with the dependent field's name and type to
                    // exist.
                    if (!chkBox.Checked)
                    {
                        //clear values of entered fields if control is to be not visible
                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), dependentField.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.Text:
                            case pNums.FieldType.Number:
                            case pNums.FieldType.txtEmail:
                            case pNums.FieldType.Date:
                                ((TextBox)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.DropDown:
                                ((DropDownList)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.Checkbox:
                                ((CheckBox)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName)).Checked = false;
                                break;
                            case pNums.FieldType.RadioButtonList:
                                ((RadioButtonList)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.Note:
                                ((HtmlTextArea)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName)).Value = "";
                                break;
                            case pNums.FieldType.txtMultiple:
                                // Multi-part text fields have parts named with a suffix from 1,
                                // for example name1, name2, name3. Parts are cleared in order
                                // until a number has no control; with parts 1 to 3 the loop clears
                                // three and stops at 4.
                                bool controlWasFound = false;
                                int partNumber = 0;
                                while (true)
                                {
                                    controlWasFound = false;
                                    partNumber += 1;
                                    TextBox txtMultiple = (TextBox)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName + partNumber.ToString());
                                    if (txtMultiple != null)
                                    {
                                        txtMultiple.Text = "";
                                        controlWasFound = true;
                                    }
                                    if (controlWasFound)
                                    {
                                        // The loop stops after part 50 even if more parts exist.
                                        if (partNumber >= 50)
                                            break;
                                        else
                                            continue;
                                    }
                                    else
                                        break;

                                }
                                break;
                            case pNums.FieldType.CheckBoxList:
                                // The checkbox list is a Panel whose child containers each hold a
                                // CheckBox first. A companion TextBox with the checkbox ID plus
                                // "Text" is cleared and disabled.
                                System.Web.UI.WebControls.Panel pnlChk = (Panel)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName);
                                if (pnlChk != null)
                                {
                                    foreach (System.Web.UI.Control parentControl in pnlChk.Controls)
                                    {
                                        if (parentControl != null && parentControl.Controls.Count > 0)
                                        {
                                            System.Web.UI.Control firstChild = parentControl.Controls[0];
                                            // The exact-type test skips subclasses of CheckBox
                                            // such as RadioButton.
                                            if (firstChild.GetType() == typeof(System.Web.UI.WebControls.CheckBox))
                                            {
                                                CheckBox childChck = (CheckBox)firstChild;
                                                childChck.Checked = false;
                                                TextBox childTxt = (TextBox)parentControl.FindControl(childChck.ID + "Text");
                                                if (childTxt != null)
                                                {
                                                    childTxt.Text = "";
                                                    childTxt.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }

                    // Only the first dependent field matching the checkbox text is handled per
                    // call.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Runs when a radio list changes. Unlike the checkbox version, it takes the field name from
    /// the list's own ID and processes every dependent field. Each one is shown when the selected
    /// option's text matches its actionValue; otherwise it is hidden and cleared.
    /// </summary>
    private void SetToggleViewActionVisibilityRadioButtonList(RadioButtonList rbl)
    {
        //get surface field
        string fieldName = rbl.ID;

        // As with checkboxes, the first field with this name is used.
        System.Collections.ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", fieldName, "", "pal_", false);

        if (surfaceFields != null && surfaceFields.Count > 0)
        {
            oSurfaceField surfaceField = (oSurfaceField)surfaceFields[0];

            string valueToCheck = "";

            foreach (oSurfaceAction action in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "actionType,action", (int)pNums.ActionType.ToggleViewing + ",Visible", "", "pal_", false))
                valueToCheck = action.recId.ToString();

            //get surface action
            foreach (oSurfaceField dependentField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,actionType,action,actionSource", SurfaceApp.recId + "," + (int)pNums.ActionType.ToggleViewing + "," + valueToCheck + "," + surfaceField.recId, "", "pal_", false))
            {
                //get the corresponding control with the field name and check if control is visible
                System.Web.UI.Control control = pnlSurfaceForm.FindControl("divToggleView" + dependentField.surfaceFieldName);

                // A dependent field without a toggle container is skipped entirely, including the
                // clearing.
                if (control != null)
                {
                    // The option text may contain "&nbsp;" padding. Both the "&nbsp;" and "&nbsp"
                    // forms are removed before comparing with actionValue.
                    if (rbl.SelectedItem != null && rbl.SelectedItem.Text.Replace("&nbsp;", "").Replace("&nbsp", "") == dependentField.actionValue)
                        control.Visible = true;
                    else
                    {
                        // No selection counts as a mismatch, so every dependent container is
                        // hidden and its inputs cleared.
                        control.Visible = false;

                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), dependentField.surfaceFieldTypeId))
                        {
                            case pNums.FieldType.Text:
                            case pNums.FieldType.Number:
                            case pNums.FieldType.txtEmail:
                            case pNums.FieldType.Date:
                                ((TextBox)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName)).Text = "";
                                break;
                            case pNums.FieldType.DropDown:
                                ((DropDownList)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.Checkbox:
                                ((CheckBox)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName)).Checked = false;
                                break;
                            case pNums.FieldType.RadioButtonList:
                                ((RadioButtonList)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName)).ClearSelection();
                                break;
                            case pNums.FieldType.Note:
                                ((HtmlTextArea)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName)).Value = "";
                                break;
                            // Parts with suffixes 1, 2, 3 and so on are cleared in order, stopping
                            // at the first missing part or after part 50.
                            case pNums.FieldType.txtMultiple:
                                bool controlWasFound = false;
                                int partNumber = 0;
                                while (true)
                                {
                                    controlWasFound = false;
                                    partNumber += 1;
                                    TextBox txtMultiple = (TextBox)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName + partNumber.ToString());
                                    if (txtMultiple != null)
                                    {
                                        txtMultiple.Text = "";
                                        controlWasFound = true;
                                    }
                                    if (controlWasFound)
                                    {
                                        if (partNumber >= 50)
                                            break;
                                        else
                                            continue;
                                    }
                                    else
                                        break;

                                }
                                break;
                            case pNums.FieldType.CheckBoxList:
                                // The checkbox and companion text box pairs are cleared and
                                // disabled as in the checkbox version.
                                System.Web.UI.WebControls.Panel pnlChk = (Panel)pnlSurfaceForm.FindControl(dependentField.surfaceFieldName);
                                if (pnlChk != null)
                                {
                                    foreach (System.Web.UI.Control parentControl in pnlChk.Controls)
                                    {
                                        if (parentControl != null && parentControl.Controls.Count > 0)
                                        {
                                            System.Web.UI.Control firstChild = parentControl.Controls[0];
                                            if (firstChild.GetType() == typeof(System.Web.UI.WebControls.CheckBox))
                                            {
                                                CheckBox childChck = (CheckBox)firstChild;
                                                childChck.Checked = false;
                                                TextBox childTxt = (TextBox)parentControl.FindControl(childChck.ID + "Text");
                                                if (childTxt != null)
                                                {
                                                    childTxt.Text = "";
                                                    childTxt.Enabled = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }

                }
            }
        }
    }
}
