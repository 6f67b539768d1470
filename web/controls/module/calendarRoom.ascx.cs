/*
 * Manages calendar rooms inside a modal that must stay open across postbacks. ReloadControl loads
 * the active event types into _eventTypes and the checkbox list, then binds the active rooms.
 * EventTypeNames turns a room's id list into names using _eventTypes, so it only resolves ids
 * after that load. Adding or deactivating a room saves the change, then calls ReloadControl and
 * ShowModal so the list is rebuilt and the modal reopens. Any exception is logged with the user
 * from Session and redirects to /error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The locations of calendarEvent's "Manage Locations..." modal (#modCalendarRoom): lists the
/// active rooms with the event types they allow, adds one, deactivates one. A room's
/// calendarEventTypes is a comma list of event type ids; "" allows every type.
/// </summary>
public partial class controls_module_calendarRoom : System.Web.UI.UserControl
{
    #region Controls
    protected Repeater rptRooms;
    protected TextBox txtName;
    protected CheckBoxList cblEventTypes;
    #endregion

    /// <summary>
    /// Stays empty until ReloadControl runs, and EventTypeNames then returns "" for any non-empty
    /// id list.
    /// </summary>
    private ArrayList _eventTypes = new ArrayList();

    #region Methods
    public void ReloadControl()
    {
        try
        {
            // Loaded before the rooms are bound, so that names are known when each room's ids are
            // turned into names.
            _eventTypes = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEventType), "isActive", "1", "name", "pal_", false);
            cblEventTypes.Items.Clear();
            foreach (oCalendarEventType _type in _eventTypes)
                cblEventTypes.Items.Add(new ListItem(_type.name, _type.recId.ToString()));

            rptRooms.DataSource = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "isActive", "1", "name", "pal_", false);
            rptRooms.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            // Passing false lets the current request finish rather than aborting the thread.
            Response.Redirect("/error", false);
        }
    }

    /// <summary>The names of the event types a room allows ("All" for "").</summary>
    protected string EventTypeNames(string calendarEventTypes)
    {
        if (calendarEventTypes == "") return "All";
        List<string> _names = new List<string>();
        foreach (oCalendarEventType _type in _eventTypes)
        {
            // Ids must match exactly, so "2,5" lists types 2 and 5 in _eventTypes order, while "
            // 5" or an inactive type's id is dropped.
            if (Array.IndexOf(calendarEventTypes.Split(','), _type.recId.ToString()) >= 0)
                _names.Add(_type.name);
        }
        return string.Join(", ", _names);
    }

    private void ShowModal()
    {
        // Because of the fixed key, a second registration in the same request adds no second
        // script.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modalRooms", "$('#modCalendarRoom').modal('show');", true);
    }
    #endregion

    #region Events
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        try
        {
            // A blank name saves nothing, but the box is still cleared and the modal is still
            // rebuilt and reopened.
            if (txtName.Text.Trim() != "")
            {
                List<string> _typeIds = new List<string>();
                foreach (ListItem _item in cblEventTypes.Items)
                {
                    if (_item.Selected) _typeIds.Add(_item.Value);
                }
                oCalendarRoom _room = new oCalendarRoom();
                _room.name = txtName.Text.Trim();
                // Checking no types gives "", which EventTypeNames reads as all types.
                _room.calendarEventTypes = string.Join(",", _typeIds);
                _room.isActive = true;
                xData.SaveTyped("recId", typeof(oCalendarRoom), _room, "pal_", false);
            }
            txtName.Text = "";
            ReloadControl();
            ShowModal();
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkDeactivate_Click(object sender, EventArgs e)
    {
        try
        {
            string _id = ((LinkButton)sender).CommandArgument;
            // An id with no matching row updates nothing; the list is still reloaded.
            foreach (oCalendarRoom _room in xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "recId", _id, "", "pal_", false))
            {
                _room.isActive = false;
                xData.UpdateTyped("recId", _id, typeof(oCalendarRoom), _room, "pal_", false);
            }
            ReloadControl();
            ShowModal();
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarRoom:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
