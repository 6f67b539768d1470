using System;
using System.Collections;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;

/// <summary>
/// Lists the notes of one module entity. The surface sets Session noteModuleId and noteEntityId
/// (and fieldNameNote, the clicked button's ID) and then calls ReloadControl.
/// </summary>
public partial class controls_admin_notes : System.Web.UI.UserControl, IControlBase
{
    #region Properties
    protected Repeater rptNotes;
    protected Label lblNoNotes;
    #endregion

    #region Methods
    /// <summary>
    /// Binds the notes of the module and entity held in Session, newest first. Nothing is listed
    /// when either key is missing.
    /// </summary>
    public void ReloadControl()
    {
        try
        {
            ArrayList notes = new ArrayList();
            int moduleId = 0;
            int entityId = 0;
            if (utils.verifySession("noteModuleId") && utils.verifySession("noteEntityId"))
            {
                int.TryParse(Session["noteModuleId"].ToString(), out moduleId);
                int.TryParse(Session["noteEntityId"].ToString(), out entityId);
            }

            if (moduleId > 0 && entityId > 0)
                notes = xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId,isActive",
                    moduleId + "," + entityId + ",1", "dateSaved DESC", "pal_", false);

            rptNotes.DataSource = notes;
            rptNotes.DataBind();
            lblNoNotes.Visible = notes.Count == 0;
        }
        catch (Exception ex)
        {
            exception.HandleException("notes:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
