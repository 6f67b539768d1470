/*
 * Edits the entries of one category, chosen in the category dropdown. The repeater lists that
 * category's oSurfaceLookup rows ordered by display. hfLookupId holds the recId of the entry being
 * edited, with "0" meaning a new entry; the EditLookup command fills it and btnSaveLookup_Click
 * reads it. Saving either updates the stored row or inserts one under the chosen category. It then
 * regenerates the template of each distinct surface that has an active field of that category,
 * always using the control path of the Patients module. After every change, ClearEdit and
 * BindLookups run, so the inputs go back to adding and the list matches the stored rows.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;

/// <summary>
/// The picklist entries (oSurfaceLookup) of one lookup category: lists them, adds one, and edits
/// an entry's display and custom code. The surface calls ReloadControl after categories change.
/// </summary>
public partial class controls_admin_surfaceLookups : System.Web.UI.UserControl
{
    #region Properties
    protected Label lblLookupCategory;
    protected DropDownList ddLookupCategories;
    protected Repeater rptLookups;
    protected Panel pnlLookupEdit;
    protected HiddenField hfLookupId;
    protected TextBox txtLookupDisplay;
    protected TextBox txtLookupCustomCode;
    protected Button btnSaveLookup;
    protected Button btnCancelLookup;
    protected Label lblLookupResult;
    #endregion

    #region Methods
    /// <summary>Rebinds the categories (keeping the chosen one when it still exists) and its entries.</summary>
    public void ReloadControl()
    {
        try
        {
            // The selection is read before DataBind because binding replaces the items. It is
            // restored only if that value is still among the active categories; otherwise the
            // rebound list keeps its default selection.
            string selected = ddLookupCategories.SelectedValue;
            ddLookupCategories.DataSource = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "isActive", "1", "lookupCategory", "pal_", false);
            ddLookupCategories.DataBind();
            if (ddLookupCategories.Items.FindByValue(selected) != null)
                ddLookupCategories.SelectedValue = selected;

            // Rebinding can change the chosen category, so any entry loaded for editing is dropped
            // before the list is rebuilt.
            ClearEdit();
            BindLookups();
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>Lists the entries of the chosen category in display order.</summary>
    private void BindLookups()
    {
        ArrayList lookups = new ArrayList();
        int categoryId = 0;
        // An empty dropdown or a non-numeric value leaves categoryId at 0. That gives an empty
        // list and hides the edit panel.
        int.TryParse(ddLookupCategories.SelectedValue, out categoryId);
        if (categoryId > 0)
            lookups = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId", categoryId.ToString(), "display", "pal_", false);

        rptLookups.DataSource = lookups;
        rptLookups.DataBind();
        // The inputs are shown only when a category is chosen, because saving needs one.
        pnlLookupEdit.Visible = categoryId > 0;
    }

    /// <summary>Empties the entry inputs and returns them to adding.</summary>
    private void ClearEdit()
    {
        // "0" is the add marker: btnSaveLookup_Click inserts a new entry whenever this parses to 0
        // or less.
        hfLookupId.Value = "0";
        txtLookupDisplay.Text = string.Empty;
        txtLookupCustomCode.Text = string.Empty;
        btnSaveLookup.Text = "Add";
    }
    #endregion

    #region Events
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Only the first load binds here; later rebinds come from the handlers below or from
            // the surface calling ReloadControl.
            if (!Page.IsPostBack)
                ReloadControl();
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void ddLookupCategories_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Changing category drops any entry being edited, because it belonged to the previous
            // category.
            lblLookupResult.Text = string.Empty;
            ClearEdit();
            BindLookups();
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void rptLookups_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        try
        {
            if (e.CommandName == "EditLookup")
            {
                // CommandArgument is used as the recId. When no row matches, the inputs keep their
                // current values and the control stays in its current mode, but the result message
                // is still cleared.
                foreach (oSurfaceLookup lookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", e.CommandArgument.ToString(), "", "pal_", false))
                {
                    hfLookupId.Value = lookup.recId.ToString();
                    txtLookupDisplay.Text = lookup.display;
                    txtLookupCustomCode.Text = lookup.customCode;
                    btnSaveLookup.Text = "Save";
                }
                lblLookupResult.Text = string.Empty;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSaveLookup_Click(object sender, EventArgs e)
    {
        try
        {
            int categoryId = 0;
            int.TryParse(ddLookupCategories.SelectedValue, out categoryId);
            string display = txtLookupDisplay.Text.Trim();
            // A blank display, or no chosen category, stops the save before anything is read or
            // written.
            if (categoryId <= 0 || display == string.Empty)
            {
                lblLookupResult.Text = "Enter a display value.";
                return;
            }

            int lookupId = 0;
            int.TryParse(hfLookupId.Value, out lookupId);
            // For an edit, the stored row replaces this new object, so the entry keeps its stored
            // categoryId. Only a new entry takes the dropdown's category.
            oSurfaceLookup lookup = new oSurfaceLookup();
            if (lookupId > 0)
            {
                foreach (oSurfaceLookup stored in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId.ToString(), "", "pal_", false))
                    lookup = stored;
            }
            else
                lookup.categoryId = categoryId;

            lookup.display = display;
            lookup.customCode = txtLookupCustomCode.Text.Trim();

            // The row's recId decides between update and insert. For example, hfLookupId "12"
            // loads row 12 and updates it, while "0" inserts a new row.
            if (lookup.recId > 0)
                xData.UpdateTyped("recId", lookup.recId.ToString(), typeof(oSurfaceLookup), lookup, "pal_", false);
            else
                xData.SaveTyped("recId", typeof(oSurfaceLookup), lookup, "pal_", false);

            // The generated control of each surface with a field of this category holds its entries:
            // rebuild it, as the designer's save does (BuildControl).
            foreach (int surfaceId in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "lookupCategory,isActive", categoryId + ",1", "", "pal_", false).Cast<oSurfaceField>().Select(f => f.surfaceId).Distinct())
                foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
                    foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", pNums.Module.Patients.GetHashCode().ToString(), "", "pal_", false))
                        surfaceHandler.BuildSurfaceAppTemplate(surface, "~/controls/" + module.control, "~/controls/surface/", true);

            // The message is set only after every template rebuild has finished; any exception on
            // the way goes to the catch instead.
            lblLookupResult.Text = "Saved.";
            ClearEdit();
            // Relisting shows the saved entry in its place by display. ClearEdit has already
            // returned the inputs to adding.
            BindLookups();
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCancelLookup_Click(object sender, EventArgs e)
    {
        try
        {
            // Cancel discards the typed values without saving and without rebinding the list.
            lblLookupResult.Text = string.Empty;
            ClearEdit();
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
