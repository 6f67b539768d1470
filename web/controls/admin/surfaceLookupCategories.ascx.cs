/*
 * Shows the active lookup categories sorted by name and adds new ones. The repeater is bound on
 * the first load and again after each successful add, so a postback that adds nothing leaves the
 * list as it was. Adding trims the name, then refuses an empty name or one matching an active
 * category. Only then does it save a new active row.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;

/// <summary>
/// The picklist categories (oSurfaceLookupCategory): lists the active ones and adds a new one.
/// The surface rebinds its own category dropdown when this control's modal closes.
/// </summary>
public partial class controls_admin_surfaceLookupCategories : System.Web.UI.UserControl
{
    #region Properties
    protected Repeater rptCategories;
    protected Panel pnlNewCategory;
    protected TextBox txtNewCategory;
    protected Button btnAddCategory;
    protected Label lblCategoryResult;
    #endregion

    #region Methods
    /// <summary>
    /// Returns only rows with isActive 1, sorted by lookupCategory. Both the list and the duplicate
    /// check use it, so a deactivated category never blocks a new one with the same name.
    /// </summary>
    private ArrayList GetCategories()
    {
        return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "isActive", "1", "lookupCategory", "pal_", false);
    }

    private void BindCategories()
    {
        rptCategories.DataSource = GetCategories();
        rptCategories.DataBind();
    }
    #endregion

    #region Events
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Postbacks skip this bind, so the list keeps what it already shows until
            // btnAddCategory_Click rebinds it.
            if (!Page.IsPostBack)
                BindCategories();
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookupCategories:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnAddCategory_Click(object sender, EventArgs e)
    {
        try
        {
            string name = txtNewCategory.Text.Trim();
            if (name == string.Empty)
            {
                lblCategoryResult.Text = "Enter a category name.";
                return;
            }

            // A name already used (any case) is refused.
            foreach (oSurfaceLookupCategory category in GetCategories())
            {
                // The typed name is trimmed but stored names are compared as they are. For
                // example, " allergies " becomes "allergies", which matches a stored "Allergies"
                // and is refused.
                if (string.Equals(category.lookupCategory, name, StringComparison.OrdinalIgnoreCase))
                {
                    lblCategoryResult.Text = name + " already exists.";
                    return;
                }
            }

            oSurfaceLookupCategory newCategory = new oSurfaceLookupCategory();
            newCategory.lookupCategory = name;
            newCategory.isActive = true;
            xData.SaveTyped("recId", typeof(oSurfaceLookupCategory), newCategory, "pal_", false);

            // Clearing the box and rebinding shows the new category in its sorted place and leaves
            // the input ready for another name.
            txtNewCategory.Text = string.Empty;
            lblCategoryResult.Text = "Saved.";
            BindCategories();
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookupCategories:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
