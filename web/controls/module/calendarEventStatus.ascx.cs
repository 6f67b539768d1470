/*
 * Manages the calendar statuses in their modal. ReloadControl binds the active oCalendarStatus
 * rows sorted by status name. Adding and deactivating each write first, then call ReloadControl
 * and then ShowModal, so the modal reopens after the postback with the updated list. Deactivation
 * sets isActive to false rather than removing the row, so the status only drops out of the list.
 */
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The event statuses of calendarEvent's "Manage Statuses..." modal (#modCalendarEventStatuses):
/// lists the active statuses, adds one, deactivates one.
/// </summary>
public partial class controls_module_calendarEventStatus : System.Web.UI.UserControl
{
    #region Controls
    protected Repeater rptStatuses;
    protected TextBox txtStatus;
    #endregion

    #region Methods
    public void ReloadControl()
    {
        try
        {
            rptStatuses.DataSource = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarStatus), "isActive", "1", "status", "pal_", false);
            rptStatuses.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEventStatus:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    private void ShowModal()
    {
        // The script runs in the browser once the response loads and reopens the modal that the
        // postback closed. The fixed key means that registering it twice in one request adds it
        // only once.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modalStatuses", "$('#modCalendarEventStatuses').modal('show');", true);
    }
    #endregion

    #region Events
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        try
        {
            // Blank or whitespace-only text saves nothing, but the box is still cleared and the
            // modal still reopens.
            if (txtStatus.Text.Trim() != "")
            {
                oCalendarStatus _status = new oCalendarStatus();
                _status.status = txtStatus.Text.Trim();
                _status.isActive = true;
                xData.SaveTyped("recId", typeof(oCalendarStatus), _status, "pal_", false);
            }
            txtStatus.Text = "";
            ReloadControl();
            ShowModal();
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEventStatus:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkDeactivate_Click(object sender, EventArgs e)
    {
        try
        {
            // The link's CommandArgument is used as the recId. If no row matches, nothing is
            // updated and the list is simply rebound.
            string _id = ((LinkButton)sender).CommandArgument;
            foreach (oCalendarStatus _status in xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarStatus), "recId", _id, "", "pal_", false))
            {
                _status.isActive = false;
                // The row is written back under the same recId, and only its isActive flag
                // changes.
                xData.UpdateTyped("recId", _id, typeof(oCalendarStatus), _status, "pal_", false);
            }
            ReloadControl();
            ShowModal();
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEventStatus:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
