using System;
using System.Collections;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;

/// <summary>
/// The grid options (oSurfaceGridOptions) of one surface: rows per page, where items are edited
/// (form, row or whole grid) and whether the form is tabbed. The surface puts itself in
/// Session["surface"] and calls ReloadControl before it opens the modal; the surface reads only
/// the first options row of a surface, so that row is the one shown and saved.
/// </summary>
public partial class controls_admin_surfaceGrids : System.Web.UI.UserControl
{
    #region Properties
    protected HiddenField hfGridSurfaceId;
    protected Label lblPagingCount;
    protected TextBox txtPagingCount;
    protected Label lblGridEditType;
    protected DropDownList ddGridEditType;
    protected CheckBox chkTabbed;
    protected Button btnSaveGridOptions;
    protected Label lblGridResult;
    #endregion

    #region Methods
    /// <summary>Shows the options of the surface in Session["surface"] (defaults when it has none).</summary>
    public void ReloadControl()
    {
        try
        {
            lblGridResult.Text = string.Empty;
            BindEditTypes();

            int surfaceId = 0;
            if (utils.verifySession("surface"))
                surfaceId = ((oSurface)Session["surface"]).recId;
            hfGridSurfaceId.Value = surfaceId.ToString();

            oSurfaceGridOptions options = GetOptions(surfaceId);
            if (options == null)
            {
                // The surface's own defaults when a surface has no options row.
                options = new oSurfaceGridOptions();
                options.pagingCount = 50;
                options.surfaceGridEditTypeId = pNums.SurfaceGridEditType.Form.GetHashCode();
            }

            txtPagingCount.Text = options.pagingCount.ToString();
            if (ddGridEditType.Items.FindByValue(options.surfaceGridEditTypeId.ToString()) != null)
                ddGridEditType.SelectedValue = options.surfaceGridEditTypeId.ToString();
            chkTabbed.Checked = options.isTabbed;
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceGrids:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>The first options row of the surface, or null.</summary>
    private oSurfaceGridOptions GetOptions(int surfaceId)
    {
        if (surfaceId <= 0)
            return null;
        foreach (oSurfaceGridOptions options in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surfaceId.ToString(), "", "pal_", false))
            return options;
        return null;
    }

    private void BindEditTypes()
    {
        if (ddGridEditType.Items.Count > 0)
            return;
        ddGridEditType.Items.Add(new ListItem("Form", pNums.SurfaceGridEditType.Form.GetHashCode().ToString()));
        ddGridEditType.Items.Add(new ListItem("Row", pNums.SurfaceGridEditType.Row.GetHashCode().ToString()));
        ddGridEditType.Items.Add(new ListItem("Whole grid", pNums.SurfaceGridEditType.Grid.GetHashCode().ToString()));
    }
    #endregion

    #region Events
    protected void btnSaveGridOptions_Click(object sender, EventArgs e)
    {
        try
        {
            int surfaceId = 0;
            int.TryParse(hfGridSurfaceId.Value, out surfaceId);
            int pagingCount = 0;
            if (surfaceId <= 0 || !int.TryParse(txtPagingCount.Text.Trim(), out pagingCount) || pagingCount <= 0)
            {
                lblGridResult.Text = "Enter a number of rows above 0.";
                return;
            }

            oSurfaceGridOptions options = GetOptions(surfaceId);
            if (options == null)
            {
                options = new oSurfaceGridOptions();
                options.surfaceId = surfaceId;
            }
            options.pagingCount = pagingCount;
            options.surfaceGridEditTypeId = int.Parse(ddGridEditType.SelectedValue);
            options.isTabbed = chkTabbed.Checked;

            if (options.recId > 0)
                xData.UpdateTyped("recId", options.recId.ToString(), typeof(oSurfaceGridOptions), options, "pal_", false);
            else
                xData.SaveTyped("recId", typeof(oSurfaceGridOptions), options, "pal_", false);

            lblGridResult.Text = "Saved.";
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceGrids:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
