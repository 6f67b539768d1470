/*
 * Manages calendar event types in their modal; each type has a name and an interval in minutes.
 * ReloadControl binds the active oCalendarEventType rows sorted by name. Adding and deactivating
 * each write first, then call ReloadControl and then ShowModal, so the modal reopens with the
 * current list after the postback. Deactivation sets isActive to false instead of removing the
 * row.
 */
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The event types of calendarEvent's "Manage Event Types..." modal (#modCalendarEventType): lists
/// the active types (name and interval in minutes), adds one, deactivates one.
/// </summary>
public partial class controls_module_calendarEventType : System.Web.UI.UserControl
{
    #region Controls
    protected Repeater rptEventTypes;
    protected TextBox txtName;
    protected TextBox txtInterval;
    #endregion

    #region Methods
    public void ReloadControl()
    {
        try
        {
            rptEventTypes.DataSource = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEventType), "isActive", "1", "name", "pal_", false);
            rptEventTypes.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEventType:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    private void ShowModal()
    {
        // The script reopens the modal in the browser after the postback. The fixed key means that
        // a second registration in the same request adds nothing.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modalEventTypes", "$('#modCalendarEventType').modal('show');", true);
    }
    #endregion

    #region Events
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        try
        {
            // Only the name is required. A blank name skips the save, but both boxes are still
            // cleared and the modal reopens.
            if (txtName.Text.Trim() != "")
            {
                oCalendarEventType _type = new oCalendarEventType();
                _type.name = txtName.Text.Trim();
                int _interval = 0;
                // The interval is parsed without trimming, which int.TryParse allows for
                // surrounding spaces. " 15 " saves 15, while an empty box or "15 min" fails to
                // parse and saves 0.
                int.TryParse(txtInterval.Text, out _interval);
                _type.interval = _interval;
                _type.isActive = true;
                xData.SaveTyped("recId", typeof(oCalendarEventType), _type, "pal_", false);
            }
            // Both inputs are cleared whether or not a type was saved.
            txtName.Text = "";
            txtInterval.Text = "";
            ReloadControl();
            ShowModal();
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEventType:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkDeactivate_Click(object sender, EventArgs e)
    {
        try
        {
            // The link's CommandArgument is used as the recId. A value that matches no row changes
            // nothing.
            string _id = ((LinkButton)sender).CommandArgument;
            foreach (oCalendarEventType _type in xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEventType), "recId", _id, "", "pal_", false))
            {
                _type.isActive = false;
                // The row is written back under the same recId with only isActive changed.
                xData.UpdateTyped("recId", _id, typeof(oCalendarEventType), _type, "pal_", false);
            }
            ReloadControl();
            ShowModal();
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEventType:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
