/*
 * Code-behind for a user control that edits one calendar event. It fills the event type, status
 * and room drop-downs, loads a stored oCalendarEvent into the form, reads the form back and
 * inserts or updates the event through xData, and manages the event's attendees, notes and
 * uploaded files. The event being edited and the calendar id live in ViewState across postbacks.
 * The working attendee list lives in Session["tempUsers"]: PopulateFormValues seeds it, the add
 * and remove handlers edit it, and SaveFormValues joins it into a comma-separated id list.
 * ReloadControl reads CalendarId and Event, so both are set before it runs, and uploads or note
 * saves insert a new event first so their records get an entity id. Most methods catch their own
 * exceptions, log them and call Response.Redirect("/error", false), which does not end the
 * request, so callers such as SaveEvent test Response.RedirectLocation to learn that a step
 * failed.
 */
using framework_library;
using framework_business;
using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using System.Linq;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Profile;
using System.Text;
using System.Configuration;
using System.Drawing;

public partial class controls_module_calendarEvent : System.Web.UI.UserControl
{
    /// <summary>
    /// Typed view of the request's profile; the cast throws InvalidCastException if the configured
    /// profile is not a DefaultProfile.
    /// </summary>
    protected DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)this.Context.Profile;
        }
    }

    /// <summary>
    /// Flag kept in ViewState and set true at the end of ReloadControl; while the key is missing it
    /// reads as false.
    /// </summary>
    public bool Reloaded
    {
        get
        {
            if (ViewState["reloaded"] == null) return false;
            return (bool)ViewState["reloaded"];
        }
        set
        {
            ViewState["reloaded"] = value;
        }
    }

    /// <summary>
    /// Calendar the event belongs to, kept in ViewState so it survives postbacks; 0 when never set.
    /// It feeds attendee lookups, the saved event's calendarId and the hfcalendarId hidden field.
    /// </summary>
    public int CalendarId
    {
        get
        {
            if (ViewState["calendarId"] == null) return 0;
            return (int)ViewState["calendarId"];
        }
        set
        {
            ViewState["calendarId"] = value;
        }
    }

    /// <summary>
    /// When nothing is stored, a new instance is returned but not stored, so changes to it are not
    /// kept; SaveEvent therefore writes the saved event back through the setter. Because it sits in
    /// ViewState, oCalendarEvent has to be serializable.
    /// </summary>
    public oCalendarEvent Event
    {
        get
        {
            if (ViewState["event"] == null) return new oCalendarEvent();
            return (oCalendarEvent)ViewState["event"]; 
        }
        set
        {
            ViewState["event"] = value;
        }
    }

    /// <summary>
    /// Rebuilds the whole form for the current Event. A recId of 0 or less is treated as a new
    /// event: only the insert button shows, and no attendees, attachments or notes are loaded.
    /// </summary>
    public void ReloadControl()
    {
        try
        {
            // restart
            BindEventTypes();
            // Rooms are filtered by ddEventType's current selection, which right after the rebind
            // is the list's first item. If no types exist, that first item is the Separator,
            // TryParse gives 0, and every active room is listed.
            BindEventTypeRooms();
            BindStatuses();

            // Stays empty for new events and for events without attendees. PopulateFormValues then
            // stores this empty list in Session, which drops any attendees left from a previously
            // opened event.
            ArrayList _users = new ArrayList();

            // populate
            if (Event.recId <= 0) // add new 
            {
                btnSaveInsert.Visible = true;
                btnSaveUpdate.Visible = false;

            }
            else // update existing 
            {
                btnSaveInsert.Visible = false;
                btnSaveUpdate.Visible = true;

                // Event.users is the comma-separated id list SaveFormValues writes, for example
                // "12,40". It is passed to xCalendar.GetUsersForCalendar together with CalendarId.
                if (Event.users != string.Empty)
                    _users = xCalendar.GetUsersForCalendar(CalendarId, Event.users);

                // attachments
                BindAttachments(Event.recId, divfTaskAttachments);

                // notes
                BindNotes(Event.recId, divfTaskNotes);
            }

            // Runs after every list is bound, because PopulateFormValues selects items with
            // FindByValue and needs them to exist already.
            PopulateFormValues(Event, _users);
            Reloaded = true;
        }
        catch (Exception ex)
        {
            // The redirect is not final (endResponse false), so the method returns normally and
            // the rest of the page life cycle still runs.
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Shows the attendee repeater. The reminder panel appears only when the list has entries,
    /// which matches SaveFormValues: it turns on an email reminder only for events with attendees.
    /// </summary>
    private void BindTempUsers(ArrayList _list)
    {
        try
        {
            rptEventUsers.DataSource = _list;
            rptEventUsers.DataBind();

            // ctrls
            if (_list.Count > 0)
                pnlReminder.Visible = true;
            else
                pnlReminder.Visible = false;
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills ddEventType with the active event types, using name as text and recId as value. It
    /// then adds a disabled dash separator and a Manage item, which
    /// ddEventType_SelectedIndexChanged reacts to by opening the event type manager.
    /// </summary>
    private void BindEventTypes()
    {
        try
        {
            // clear bind

            ddEventType.Items.Clear();

            // add types
            DataTable _dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oCalendarEventType), "isActive", "1", string.Empty, "pal_", false);
            ddEventType.DataSource = _dt;
            ddEventType.DataTextField = "name";
            ddEventType.DataValueField = "recId";
            ddEventType.DataBind();

            // add manage
            string _txt = "Manage Event Types...";
            // The separator is as wide as the longest text in the list. "Manage Event Types..."
            // has 21 characters, so a 30-character type name gives 30 dashes, and shorter names
            // give 21.
            int _len = _txt.Length;
            foreach (DataRow _row in _dt.Rows)
            {
                if (_row["name"].ToString().Length > _len)
                    _len = _row["name"].ToString().Length;
            }
            ListItem _item = new ListItem(string.Empty.PadRight(_len, '-'), "Separator");
            // The disabled attribute stops the browser from choosing the separator. SaveFormValues
            // still falls back to the first item if Separator or Manage is posted.
            _item.Attributes.Add("disabled", "disabled");

            ddEventType.Items.Add(_item);
            ddEventType.Items.Add(new ListItem(_txt, "Manage"));
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Same layout as BindEventTypes for the active statuses, with the status column as text and
    /// recId as value, followed by a disabled separator and a Manage item.
    /// </summary>
    private void BindStatuses()
    {
        try
        {
            // clear bind

            ddStatuses.Items.Clear();

            // add types
            DataTable _dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oCalendarStatus), "isActive", "1", string.Empty, "pal_", false);
            ddStatuses.DataSource = _dt;
            ddStatuses.DataTextField = "status";
            // SaveFormValues reads this list with int.Parse(SelectedValue), so only the recId
            // items parse. A posted Separator or Manage value throws there and ends in its catch
            // and redirect.
            ddStatuses.DataValueField = "recId";
            ddStatuses.DataBind();

            // add manage
            string _txt = "Manage Statuses...";
            int _len = _txt.Length;
            foreach (DataRow _row in _dt.Rows)
            {
                if (_row["status"].ToString().Length > _len)
                    _len = _row["status"].ToString().Length;
            }
            ListItem _item = new ListItem(string.Empty.PadRight(_len, '-'), "Separator");
            _item.Attributes.Add("disabled", "disabled");

            ddStatuses.Items.Add(_item);
            ddStatuses.Items.Add(new ListItem(_txt, "Manage"));
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebuilds ddRoom in this order: None, the active rooms allowed for the selected event type,
    /// Other, a disabled separator, and Manage. Any previous room selection is lost by the Clear.
    /// </summary>
    private void BindEventTypeRooms()
    {
        try
        {
            // eventTypeId stays 0 when nothing is selected or the selected value is not numeric
            // (Separator or Manage). Then every active room is listed without filtering.
            int eventTypeId = 0;
            if (ddEventType.SelectedItem != null)
                int.TryParse(ddEventType.SelectedItem.Value, out eventTypeId);

            // clear bind

            ddRoom.Items.Clear();
            ddRoom.Items.Add(new ListItem("None", "None"));

            ArrayList _rooms = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "isActive", "1", string.Empty, "pal_", false);

            if (eventTypeId <= 0)
            {
                foreach (oCalendarRoom _room in _rooms)
                    ddRoom.Items.Add(new ListItem(_room.name, _room.recId.ToString()));
            }
            else
            {
                foreach (oCalendarRoom _room in _rooms)
                {
                    // calendarEventTypes holds a comma-separated list of type ids, and an empty
                    // value means the room accepts every type. The four string tests match a whole
                    // id only. For type 2 they accept "2", "2,5", "5,2" and "5,2,7", but reject
                    // "12" and "25".
                    if (_room.calendarEventTypes == "" || _room.calendarEventTypes == eventTypeId.ToString() ||
                        _room.calendarEventTypes.StartsWith(eventTypeId + ",") || _room.calendarEventTypes.EndsWith("," + eventTypeId) ||
                        _room.calendarEventTypes.Contains("," + eventTypeId + ","))
                    {
                        ddRoom.Items.Add(new ListItem(_room.name, _room.recId.ToString()));
                    }
                }
            }

            // add manage
            string _txt = "Manage Locations...";
            // The width is measured over None and the rooms before Other is added. "Manage
            // Locations..." has 19 characters, so the separator has at least 19 dashes.
            int _len = _txt.Length;
            foreach (ListItem _item in ddRoom.Items)
            {
                if (_item.Text.Length > _len)
                    _len = _item.Text.Length;
            }
            // Choosing Other shows pnlRoomOther, and SaveFormValues then stores the typed text
            // with room id 0 instead of a room id.
            ddRoom.Items.Add(new ListItem("Other", "Other"));
            ListItem _separator = new ListItem(string.Empty.PadRight(_len, '-'), "Separator");
            _separator.Attributes.Add("disabled", "disabled");

            ddRoom.Items.Add(_separator);
            ddRoom.Items.Add(new ListItem(_txt, "Manage"));
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Expects the "HH:mm" text PopulateFormValues writes. Characters 0–1 are the hours and 3–4 the
    /// minutes; the character between them is skipped. "09:30" gives 9 h 30 min. "9:30" fails to
    /// parse, and "25:00" gives one day and one hour.
    /// </summary>
    private TimeSpan ConvertStringToTimeSpan(string time)
    {
        try
        {
            return new TimeSpan(int.Parse(time.Substring(0, 2)), int.Parse(time.Substring(3, 2)), 0);
        }
        catch (Exception ex)
        {
            // On failure this returns a zero TimeSpan, and the redirect set here is what SaveEvent
            // detects through Response.RedirectLocation after SaveFormValues.
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
            return new TimeSpan();
        }
    }

    /// <summary>
    /// Deletes every stored event whose recurrenceParentId is the master's recId, meaning the
    /// separately saved occurrences of a series. Errors are swallowed so that removing the
    /// recurrence can go on.
    /// </summary>
    private void DeleteRecurrenceExceptions(oCalendarEvent masterEvent)
    {
        try
        {
            ArrayList _list = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "recurrenceParentId", masterEvent.recId.ToString(), "", "pal_", false);
            foreach (oCalendarEvent _item in _list)
            {
                xData.DeleteTyped("recId", _item.recId.ToString(), typeof(oCalendarEvent), "pal_", false);
            }
        }
        catch (Exception)
        {
            // not affected-continue
        }
    }

    /// <summary>
    /// Copies the form into the event passed by ref, leaving fields the form does not show (recId,
    /// recurrenceParentId) as they were. End is set before the recurrence block and start only
    /// after it, so inside the block _event.start still holds the stored start while _event.end
    /// already holds the form's end.
    /// </summary>
    private void SaveFormValues(ref oCalendarEvent _event)
    {
        try
        {
            // get business
            oSetup _setup = new oSetup();
            // Only the first oSetup record is used. Without any record, _setup stays a new oSetup,
            // and its recId becomes the event's customerId.
            foreach (oSetup s in xData.GetTypedCollection("recId", typeof(oSetup), "", "pal_", false))
            {
                _setup = s;
                break;
            }

            // Parses the date text that PopulateFormValues writes in dd/MM/yyyy form.
            DateTime startDate = utils.formatStringToDate(txtStartDate.Value);
            DateTime endDate = utils.formatStringToDate(txtEndDate.Value);

            // For timed events the time of day is added to the parsed date, so a start time of
            // 09:30 moves the start from midnight to 09:30 that day.
            if (!chkAllDay.Checked)
            {
                startDate = startDate.Add(ConvertStringToTimeSpan(txtStartTime.Text));
                endDate = endDate.Add(ConvertStringToTimeSpan(txtEndTime.Text));
            }
            else
            {
                // An all-day event with equal start and end dates gets its end moved to the next
                // midnight. The stored times are then 00:00 and 00:00, which PopulateFormValues
                // reads back as all day.
                if (startDate == endDate)
                    endDate = endDate.AddDays(1);
            }

            int _eventTypeId = 0;
            // If nothing, Manage or the Separator is selected, the first item is used. When the
            // list has no types, that first item is the Separator, the parse gives 0, and the
            // exception below sends the save to /error.
            if (ddEventType.SelectedItem == null || ddEventType.SelectedItem.Value == "Manage" || ddEventType.SelectedItem.Value == "Separator")
            {
                ddEventType.ClearSelection();
                ddEventType.SelectedIndex = 0;
            }
            int.TryParse(ddEventType.SelectedItem.Value, out _eventTypeId);
            if (_eventTypeId <= 0) throw new Exception("Invalid Event Type " + ddEventType.SelectedItem.Value);

            // event type and room

            _event.calendarEventTypeId = _eventTypeId;

            int roomId = 0;
            string roomOther = "";
            // Other gives room id 0 plus the trimmed free text. A numeric value gives that room
            // id. None, Separator and Manage fail to parse and leave id 0 with empty text.
            if (ddRoom.SelectedItem != null)
            {
                if (ddRoom.SelectedItem.Value == "Other")
                    roomOther = txtRoomOther.Text.Trim();
                else
                    int.TryParse(ddRoom.SelectedItem.Value, out roomId);
            }
            _event.calendarRoomId = roomId;
            _event.calendarRoomOther = roomOther;

            _event.calendarId = this.CalendarId;
            _event.customerId = _setup.recId;
            _event.end = endDate;

            // Throws when the selected status is not a number, for example the Separator or Manage
            // item.
            _event.statusId = int.Parse(ddStatuses.SelectedValue);

            // recurrence
            if (_event.recurrenceRule != null && _event.recurrenceRule != "") //update
            {
                // current rule
                RecurrenceRule rule;
                // Parses the rule already stored on the event with Telerik's RecurrenceRule and
                // resets its range to the stored start, so its Exceptions list can be carried over
                // to a new rule.
                RecurrenceRule.TryParse(_event.recurrenceRule, out rule);

                rule.Range.Start = _event.start;
                rule.Range.EventDuration = _event.end - _event.start;

                // A missing editor or an empty editor rule means recurrence was switched off: the
                // separately saved occurrences are deleted and the stored rule is cleared.
                if (eventRecurrence == null || eventRecurrence.RecurrenceRule == null)
                {
                    // remove recurrence - done last
                    DeleteRecurrenceExceptions(_event);
                    _event.recurrenceRule = "";
                }
                else
                {
                    // new rule
                    RecurrenceRule newRule;
                    // The editor's rule is reparsed, and its range is reset to the form's new
                    // start and duration.
                    RecurrenceRule.TryParse(eventRecurrence.RecurrenceRule.ToString(), out newRule);

                    newRule.Range.Start = startDate;
                    newRule.Range.EventDuration = endDate - startDate;

                    foreach (DateTime exc in rule.Exceptions)
                    {
                        // Each old exception keeps its date but takes the new start's time of day,
                        // marked as UTC. This is the same form SaveRecurrenceException uses. An
                        // exception at 09:00 becomes 10:30 on the same day when the series now
                        // starts at 10:30.
                        DateTime newException = DateTime.SpecifyKind(exc.Date + startDate.TimeOfDay, DateTimeKind.Utc);
                        newRule.Exceptions.Add(newException);
                    }

                    _event.recurrenceRule = newRule.ToString();
                }
            }
            else
            {
                // An event without a stored rule gets a rule only if the editor now holds one.
                if (eventRecurrence != null && eventRecurrence.RecurrenceRule != null) // new rule
                {
                    RecurrenceRule newRule;
                    RecurrenceRule.TryParse(eventRecurrence.RecurrenceRule.ToString(), out newRule);

                    newRule.Range.Start = startDate;
                    newRule.Range.EventDuration = endDate - startDate;

                    _event.recurrenceRule = newRule.ToString();
                }
            }
            // A null rule becomes "" because PopulateFormValues and the check above compare the
            // rule with "".
            if (_event.recurrenceRule == null)
                _event.recurrenceRule = "";

            _event.start = startDate;
            _event.subject = txtSubject.Text;

            // users
            string users = "";

            // Joins the session attendees into ids, for example users 12 and 40 give "12,40". With
            // no session list the result is "", which removes all attendees from the event.
            if (utils.verifySession("tempUsers"))
            {
                foreach (oUser u in ((ArrayList)Session["tempUsers"]))
                {
                    if (users == "")
                        users = u.recId.ToString();
                    else users += "," + u.recId;
                }
            }

            _event.users = users;

            // notifications
            _event.isEmailReminder = false;
            _event.emailReminderMin = 0;
            // A reminder is stored only when there are attendees and a minutes option other than
            // None is selected; "30" means 30 minutes. Otherwise the false and 0 set just above
            // stay.
            if (_event.users != "" && ddEmailReminder.SelectedItem != null && ddEmailReminder.SelectedItem.Value != "None")
            {
                _event.isEmailReminder = true;
                _event.emailReminderMin = int.Parse(ddEmailReminder.SelectedItem.Value);
            }

            // tempUsers is kept: a second save of the same form (or a save after an upload saved
            // the event) would otherwise write no attendees; opening an event re-seeds it.
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Records the saved occurrence as an exception on its master's rule. The exception time is the
    /// occurrence's date plus the master's time of day, in UTC. With a 09:00 master and an
    /// occurrence moved to 11:00, 09:00 on that day is the time added, matching the occurrence
    /// being replaced.
    /// </summary>
    private void SaveRecurrenceException(oCalendarEvent _event)
    {
        try
        {
            ArrayList _list = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "recId", _event.recurrenceParentId.ToString(), "", "pal_", false);
            // If the master event can no longer be found, nothing is changed.
            if (_list == null || _list.Count <= 0) return;

            oCalendarEvent _master = (oCalendarEvent)_list[0];

            RecurrenceRule rule;
            RecurrenceRule.TryParse(_master.recurrenceRule, out rule);

            rule.Range.Start = _master.start;
            rule.Range.EventDuration = _master.end - _master.start;

            DateTime exc = DateTime.SpecifyKind(_event.start.Date + _master.start.TimeOfDay, DateTimeKind.Utc);
            rule.Exceptions.Add(exc);

            _master.recurrenceRule = rule.ToString();
            xData.UpdateTyped("recId", _master.recId.ToString(), typeof(oCalendarEvent), _master, "pal_", false);
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Writes an event into the controls. All day is derived from the times alone, so any event
    /// whose start and end are both 00:00, even across several days, opens with All day checked and
    /// the time boxes hidden.
    /// </summary>
    private void PopulateFormValues(oCalendarEvent _event, ArrayList _users)
    {
        try
        {
            txtSubject.Text = _event.subject;

            // These formats are the ones SaveFormValues reads back through
            // utils.formatStringToDate and ConvertStringToTimeSpan.
            txtStartDate.Value = _event.start.ToString("dd/MM/yyyy");
            txtEndDate.Value = _event.end.ToString("dd/MM/yyyy");

            txtStartTime.Text = _event.start.ToString("HH:mm");
            txtEndTime.Text = _event.end.ToString("HH:mm");

            if (txtStartTime.Text == "00:00" && txtEndTime.Text == "00:00")
            {
                chkAllDay.Checked = true;
                txtStartTime.Visible = false;
                txtEndTime.Visible = false;
            }
            else
            {
                chkAllDay.Checked = false;
                txtStartTime.Visible = true;
                txtEndTime.Visible = true;
            }

            // A statusId of 0 keeps whatever status the fresh bind selected, which is the first
            // item.
            if (_event.statusId > 0) ddStatuses.SelectedValue = _event.statusId.ToString();

            // A separately saved occurrence (non-zero recurrenceParentId) gets the recurrence
            // editor disabled. A master with a rule has that rule loaded, with its range set from
            // the stored start and duration.
            if (_event.recurrenceParentId != 0)
                eventRecurrence.Enabled = false;
            else
            {
                if (_event.recurrenceRule != "")
                {
                    RecurrenceRule rule;
                    RecurrenceRule.TryParse(_event.recurrenceRule, out rule);
                    rule.Range.Start = _event.start;
                    rule.Range.EventDuration = _event.end - _event.start;
                    eventRecurrence.RecurrenceRule = rule;
                }
            }

            // event type and room
            if (ddEventType.Items.FindByValue(_event.calendarEventTypeId.ToString()) != null)
            {
                ddEventType.ClearSelection();
                ddEventType.Items.FindByValue(_event.calendarEventTypeId.ToString()).Selected = true;
                // The rooms were bound for the first type: rebind them for the event's own type, or
                // a room kept for that type is missing and the event's room is lost on save.
                BindEventTypeRooms();
            }
            // A free-text room selects Other and shows its text. Otherwise the stored room is
            // selected if the rebound list still contains it. If the room is inactive or not
            // allowed for the type, the selection stays on None.
            if (_event.calendarRoomOther != "")
            {
                txtRoomOther.Text = _event.calendarRoomOther;
                pnlRoomOther.Visible = true;
                if (ddRoom.Items.FindByValue("Other") != null)
                {
                    ddRoom.ClearSelection();
                    ddRoom.Items.FindByValue("Other").Selected = true;
                }
            }
            else
            {
                if (ddRoom.Items.FindByValue(_event.calendarRoomId.ToString()) != null)
                {
                    pnlRoomOther.Visible = false;
                    ddRoom.ClearSelection();
                    ddRoom.Items.FindByValue(_event.calendarRoomId.ToString()).Selected = true;
                }
            }

            // users
            Session["tempUsers"] = _users;
            BindTempUsers(_users);
            // BindTempUsers has already shown the reminder panel for a non-empty list. Here the
            // stored reminder minutes are also selected, and only if they are among the options.
            if (_users != null && _users.Count > 0)
            {
                // ctrls
                if (_event.isEmailReminder)
                {
                    pnlReminder.Visible = true;

                    if (ddEmailReminder.Items.FindByValue(_event.emailReminderMin.ToString()) != null)
                    {
                        ddEmailReminder.ClearSelection();
                        ddEmailReminder.Items.FindByValue(_event.emailReminderMin.ToString()).Selected = true;
                    }
                }
            }

            // Carries the calendar id to the page as a hidden field value.
            hfcalendarId.Value = CalendarId.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Both branches start from the stored Event, so fields the form does not show are kept. Each
    /// then fills the event from the form, refuses an end before the start (equal times pass),
    /// stamps the date and user, and writes it. The method returns true only when the database
    /// write succeeds, and only then is Event replaced.
    /// </summary>
    private bool SaveEvent()
    {
        try
        {
            bool _isSaved = false;
            lblEventResult.Visible = false;   // an earlier refusal's message goes with the next save
            oCalendarEvent _event = new oCalendarEvent();
            if (Event.recId > 0) // update
            {
                _event = Event;
                SaveFormValues(ref _event);
                if (Response.RedirectLocation != null) return false;   // the form's values could not be read (sent to /error)
                if (_event.end < _event.start)
                {
                    lblEventResult.Text = "Event cannot end before it starts.";
                    lblEventResult.Visible = true;
                    return false;
                }
                _event.dateUpdated = DateTime.Now;
                // The user stamp is set only when Session holds a logged-in user; otherwise the
                // previous value stays.
                if (utils.verifySession("user")) _event.userIdUpdated = ((oUser)Session["user"]).recId;

                // save
                if (xData.UpdateTyped("recId", _event.recId.ToString(), typeof(oCalendarEvent), _event, "pal_", false))
                {
                    Event = _event;
                    _isSaved = true;
                }
            }
            else  // insert new
            {
                _event = Event;
                SaveFormValues(ref _event);
                if (Response.RedirectLocation != null) return false;   // the form's values could not be read (sent to /error)

                if (_event.end < _event.start)
                {
                    lblEventResult.Text = "Event cannot end before it starts.";
                    lblEventResult.Visible = true;
                    return false;
                }

                _event.dateSaved = DateTime.Now;
                if (utils.verifySession("user")) _event.userIdSaved = ((oUser)Session["user"]).recId;

                // save
                _event.recId = xData.SaveTyped("recId", typeof(oCalendarEvent), _event, "pal_", false);
                // SaveTyped returns the new id. A value of 0 or less counts as a failure and Event
                // is left unchanged, so the next save tries an insert again. A newly inserted
                // occurrence of a series is then registered as an exception on its master.
                if (_event.recId > 0)
                {
                    Event = _event;
                    _isSaved = true;
                }

                // exception event
                if (_event.recurrenceParentId > 0)
                    SaveRecurrenceException(_event);
            }
            return _isSaved;
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
            return false;
        }
    }

    #region Form Functions
    /// <summary>
    /// Nothing is bound on load; the form is filled by ReloadControl and the event handlers.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Checking All day hides the times, and SaveFormValues then ignores them. Unchecking copies
    /// the start date into the end date, and if the start time is 00:00 it fills 08:00–09:00, so a
    /// former all-day event becomes a one-hour event on its start date.
    /// </summary>
    protected void chkAllDay_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            CheckBox _chk = (CheckBox)sender;
            if (_chk != null)
            {
                if (_chk.Checked)
                {
                    txtStartTime.Visible = false;
                    txtEndTime.Visible = false;
                }
                else
                {
                    if (txtStartTime.Text == "00:00")
                    {
                        txtStartTime.Text = "08:00";
                        txtEndTime.Text = "09:00";
                    }

                    txtEndDate.Value = txtStartDate.Value;
                    txtStartTime.Visible = true;
                    txtEndTime.Visible = true;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Reads the chosen user id from the hfcalauto hidden field by its posted name (UniqueID).
    /// Values that are missing, non-numeric or 0 and below are ignored. A user already in the list
    /// triggers an alert and no change.
    /// </summary>
    protected void btnAddPatient_Click(object sender, EventArgs e)
    {
        try
        {
            string _patientId = string.Empty;

            if (Request.Form[hfcalauto.UniqueID] != null)
            {
                _patientId = Request.Form[hfcalauto.UniqueID];

                int _uid = 0;
                int.TryParse(_patientId, out _uid);
                if (_uid > 0)
                {
                    ArrayList _users = new ArrayList();
                    // If the session has no list yet, a new one is started and stored after the
                    // add.
                    if (utils.verifySession("tempUsers"))
                        _users = (ArrayList)Session["tempUsers"];

                    bool _found = false;
                    foreach (oUser u in _users)
                    {
                        if (u.recId == _uid)
                        {
                            _found = true;
                            break;
                        }
                    }


                    if (!_found) // add new 
                    {
                        oUser _user = new oUser();
                        // Only the first user returned for this calendar and id is taken. The user
                        // is added only when that lookup returns one with a positive recId.
                        foreach (oUser p in xCalendar.GetUsersForCalendar(CalendarId, _uid.ToString()))
                        {
                            _user = p;
                            break;
                        }
                        if (_user.recId > 0) // found patient
                        {
                            _users.Add(_user);

                            Session["tempUsers"] = _users;
                            BindTempUsers(_users);
                        }
                    }
                    else
                    {
                        // exists: inform user
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myAlert1", "alert('The selected user has already been granted access to this calendar.');", true);
                        return;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The user id comes from the link's CommandArgument, and a non-numeric value throws into the
    /// catch. The loop runs backwards so RemoveAt does not skip the next entry, and every entry
    /// with that id is removed.
    /// </summary>
    protected void lnkRemoveEventUser_Click(object sender, EventArgs e)
    {
        try
        {
            // This is an exact type check, so a subclass of LinkButton does not pass it.
            if (sender.GetType() == typeof(LinkButton)) // remove row
            {
                int _userId = int.Parse(((LinkButton)sender).CommandArgument);
                if (utils.verifySession("tempUsers"))
                {
                    ArrayList _users = ((ArrayList)Session["tempUsers"]);
                    for (int i = _users.Count - 1; i >= 0; i--) // remove
                    {
                        if (((oUser)_users[i]).recId == _userId) _users.RemoveAt(i);
                    }
                    Session["tempUsers"] = _users;
                    BindTempUsers(_users);
                }

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Manage reloads the ucEventType control and opens its modal, and the selection stays on
    /// Manage until btnCloseEventType_Click resets it. Any other choice applies the type's interval
    /// and then rebinds the rooms for the new type.
    /// </summary>
    protected void ddEventType_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // reset room and event interval
            DropDownList _ddlEvents = (DropDownList)sender;
            if (_ddlEvents != null)
            {
                if (_ddlEvents.SelectedItem.Value == "Manage")
                {
                    ucEventType.ReloadControl();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modalEventTypes", "$('#modCalendarEventType').modal('show');", true);
                }
                else
                {
                    int _id = 0;
                    if (ddEventType.SelectedItem != null)
                        int.TryParse(ddEventType.SelectedItem.Value, out _id);
                    // The type is looked up by the parsed id (0 for the Separator). A type with
                    // interval 0 or less leaves the times unchanged, and an interval over 60
                    // switches the event to all day.
                    foreach (oCalendarEventType _item in xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEventType), "recId", _id.ToString(), string.Empty, "pal_", false))
                    {
                        if (_item.interval > 0)
                        {
                            if (_item.interval > 60)
                            {
                                // set all day
                                chkAllDay.Checked = true;
                                txtStartTime.Visible = false;
                                txtEndTime.Visible = false;

                            }
                            else
                            {
                                // set timed event
                                chkAllDay.Checked = false;
                                txtStartTime.Visible = true;
                                txtEndTime.Visible = true;

                                DateTime _time;
                                if (DateTime.TryParseExact(txtStartTime.Text, "HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _time))
                                {
                                    // The end becomes the start plus the interval. A 09:45 start
                                    // with a 30-minute interval gives 10:15, and 23:45 wraps to
                                    // 00:15. An unparsable start leaves the end time unchanged.
                                    txtEndTime.Text = _time.AddMinutes(_item.interval).ToString("HH:mm");
                                }
                            }
                        }
                    }

                    // reload rooms with selected event type
                    BindEventTypeRooms();

                    // refresh room other flag
                    if (ddRoom.SelectedItem == null || ddRoom.SelectedItem.Value != "Other")
                        pnlRoomOther.Visible = false;
                    else
                        pnlRoomOther.Visible = true;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Only the Manage item does anything here: it reloads the ucEventStatus control and opens its
    /// modal. Other choices are just read at save time.
    /// </summary>
    protected void ddStatuses_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // manage statuses event
            DropDownList _ddlStatuses = (DropDownList)sender;
            if (_ddlStatuses != null)
            {
                if (_ddlStatuses.SelectedItem.Value == "Manage")
                {
                    ucEventStatus.ReloadControl();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modalStatuses", "$('#modCalendarEventStatuses').modal('show');", true);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// After the type manager closes, types and rooms are rebound because either may have changed,
    /// and the type is reset to the first item. Rooms are bound while the first type is selected,
    /// so the rooms match the type that ends up selected.
    /// </summary>
    protected void btnCloseEventType_Click(object sender, EventArgs e)
    {
        try
        {
            // close model + reload event type lists
            // reload ddl with new types
            BindEventTypes();
            BindEventTypeRooms();

            // refresh room other flag
            if (ddRoom.SelectedItem == null || ddRoom.SelectedItem.Value != "Other")
                pnlRoomOther.Visible = false;
            else
                pnlRoomOther.Visible = true;

            ddEventType.SelectedIndex = 0;
            // Besides hiding the modal, the script removes .modal-backdrop elements and the
            // modal-open body class from the page.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modalEventTypes", "$('#modCalendarEventType').modal('hide');$('body').removeClass('modal-open');$('.modal-backdrop').remove();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebinds statuses after the status manager closes and selects the first one.
    /// </summary>
    protected void btnCloseStatus_Click(object sender, EventArgs e)
    {
        try
        {
            // close model + reload event statuses lists
            // reload ddl with new statuses
            BindStatuses();

            ddStatuses.SelectedIndex = 0;
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modalStatuses", "$('#modCalendarEventStatuses').modal('hide');$('body').removeClass('modal-open');$('.modal-backdrop').remove();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The Other panel is hidden first and shown again only when Other is chosen. Manage reloads
    /// ucRoom and opens the room manager modal.
    /// </summary>
    protected void ddRoom_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            pnlRoomOther.Visible = false;

            // manage rooms event
            DropDownList _ddRoom = (DropDownList)sender;
            if (_ddRoom != null)
            {
                if (_ddRoom.SelectedItem.Value == "Manage")
                {
                    ucRoom.ReloadControl();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modalRooms", "$('#modCalendarRoom').modal('show');", true);
                }
                else if (_ddRoom.SelectedItem.Value == "Other")
                {
                    pnlRoomOther.Visible = true;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebinds the rooms for the current event type and then selects index 0, None, so the Other
    /// panel check that follows always hides the panel.
    /// </summary>
    protected void btnCloseRoom_Click(object sender, EventArgs e)
    {
        try
        {
            // close model + reload room lists
            // reload ddl with new rooms
            BindEventTypeRooms();

            ddRoom.SelectedIndex = 0;

            // refresh room other flag
            if (ddRoom.SelectedItem == null || ddRoom.SelectedItem.Value != "Other")
                pnlRoomOther.Visible = false;
            else
                pnlRoomOther.Visible = true;

            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modalRoomClose", "$('#modCalendarRoom').modal('hide');$('body').removeClass('modal-open');$('.modal-backdrop').remove();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// SaveEvent's result is not used here. A refused save shows its reason in lblEventResult, and
    /// other failures go to /error.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            SaveEvent();
        }
        catch (Exception ex)
        {
            exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnClose_Click(object sender, EventArgs e)
    {
    }
    #endregion

    #region Attachments and Notes Retrieval

    /// <summary>
    /// Builds the img src for a file on the server's disk. The file's associated icon is converted
    /// to PNG and returned as a base64 data URI. When no icon is returned, /images/doc.png is used.
    /// A missing file throws, and the exception is wrapped and rethrown to the caller's catch.
    /// </summary>
    private string GetFileTypeImage(string fileLocation)
    {
        string src = "/images/doc.png";
        try
        {
            Icon fileIcon = Icon.ExtractAssociatedIcon(fileLocation);
            if (fileIcon != null)
            {
                System.Drawing.Image iconImage = fileIcon.ToBitmap();

                byte[] arrIcon = new byte[0];
                using (MemoryStream ms = new MemoryStream())
                {
                    iconImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    // MemoryStream.ToArray still works after Close, so the bytes are read once the
                    // stream is closed.
                    ms.Close();
                    arrIcon = ms.ToArray();
                }
                iconImage.Dispose();
                fileIcon.Dispose();

                src = string.Format("data:image/png;base64,{0}", Convert.ToBase64String(arrIcon));
            }

            return src;
        }
        catch (Exception ex)
        {
            throw new Exception("Icon conversion to image failed. " + ex.Message);
        }
    }

    /// <summary>
    /// Renders the event's attachments as a Bootstrap list group into parentControl, with
    /// "dateSaved DESC" passed to the lookup. When there are no attachments the container is set to
    /// an empty string, which clears an earlier list.
    /// </summary>
    private void BindAttachments(int eventId, HtmlGenericControl parentControl)
    {
        try
        {
            handler.ReturnSetup(false);

            StringBuilder html = new StringBuilder();

            // get attachments
            string criteria = 22 + "," + eventId;
            // The criteria string lines up by position with "moduleId,entityId": module 22 and
            // this event, the same pair radUpload_FileUploaded writes.
            ArrayList _attachments = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", criteria, "dateSaved DESC", "pal_", false);
            if (_attachments.Count > 0)
            {
                html.AppendLine("<div class=\"list-group\">");

                foreach (oAttachment a in _attachments)
                {
                    string _fullname = "";
                    foreach (oUser _user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", a.userIdSaved.ToString(), "", "pal_", true)) //hydrated nav props
                    {
                        _fullname = _user.name;
                        break;
                    }

                    // The uploader name, the date and the display name are HTML-encoded before
                    // being placed into the markup. If no user is found, the caption reads "( -
                    // date)" with the actual date.
                    string user = HttpUtility.HtmlEncode("(" + _fullname + " - " + utils.fixDate(a.dateSaved) + ")");
                    string display = HttpUtility.HtmlEncode(a.display);

                    string _path = string.Empty;
                    string _innerPath = string.Empty;
                    string _src = string.Empty;
                    // The type decides the subfolder, matching the upload handlers: documents are
                    // read from file/ and open in a new tab, while images are read from image/ and
                    // open in the #image-preview modal through data attributes.
                    if (a.typeId == (int)pNums.AttachmentType.File)
                    {
                        _path = Server.MapPath("~/upload/" + a.folderName + "/file/" + a.fileName);
                        _innerPath = HttpUtility.HtmlEncode(a.sourcePath + "/upload/" + a.folderName + "/file/" + a.fileName);

                        _src = "<a class=\"list-group-item\" href=\"" + _innerPath + "\" target=\"_blank\"><img  height=\"20px\" width=\"20px\" src=\"" + GetFileTypeImage(_path) + "\" />" + display + "</a>";
                    }
                    else
                    {
                        _path = Server.MapPath("~/upload/" + a.folderName + "/image/" + a.fileName);
                        _innerPath = HttpUtility.HtmlEncode(a.sourcePath + "/upload/" + a.folderName + "/image/" + a.fileName);
                        _src = "<a class=\"palette-preview list-group-item\" href=\"#\" data-toggle=\"modal\" data-title=\"" + display + "\"" +
                                    " data-caption=\"" + user + "\" data-target=\"#image-preview\" data-image=\"" + _innerPath + "\">" +
                                    "<img  height=\"20px\" width=\"20px\" src=\"" + GetFileTypeImage(_path) + "\" />" + display + "</a>";
                    }
                    html.AppendLine(_src);
                }

                html.AppendLine("</div>");
            }

            parentControl.InnerHtml = html.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("Task:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Renders the event's notes into parentControl as collapsible panels, newest first, after
    /// sorting in memory by dateSaved. Each panel shows an optional type line, the encoded caption
    /// and the note's own attachments, rendered like BindAttachments.
    /// </summary>
    private void BindNotes(int eventId, HtmlGenericControl parentControl)
    {
        try
        {
            // Clearing first means the early return for an event without notes leaves an empty
            // container.
            parentControl.InnerHtml = "";

            ArrayList _notes = new ArrayList();
            foreach (oNote n in xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId", 22 + "," + eventId, "", "pal_", false))
            {
                _notes.Add(n);
            }

            if (_notes == null || _notes.Count <= 0) return;

            StringBuilder html = new StringBuilder();

            oNote[] noteArray = _notes.OfType<oNote>().OrderByDescending(n => n.dateSaved).ToArray();

            bool _isFirst = true;
            foreach (oNote _note in noteArray)
            {
                // runat and id here are plain text in the generated HTML; InnerHtml is not parsed
                // into server controls.
                html.Append("<div style=\"margin-bottom:5px\" class=\"panel panel-success\" runat=\"server\" id=\"divfNote" + _note.recId + "\" > ");
                html.AppendLine("<div style=\"padding:0px 0px 0px 5px\" class=\"panel-heading\">");
                html.AppendLine(HttpUtility.HtmlEncode(_note.title));
                html.AppendLine("<a role=\"button\" data-toggle=\"collapse\" class=\"pull-right\" data-parent=\"#accordion\" ");
                html.AppendLine(" href=\"#tog" + _note.recId + "\" aria-expanded=\"true\" aria-controls=\"tog" + _note.recId + "\">");
                html.AppendLine("<span class=\"glyphicon glyphicon-resize-vertical\" aria-hidden=\"true\"></span>");
                html.AppendLine("</a>");
                html.AppendLine("</div>");

                // The "in" class leaves only the first, newest note expanded. The tog<recId> id
                // links each toggle anchor to its body.
                if (_isFirst)
                {
                    html.AppendLine("<div id=\"tog" + _note.recId + "\" class=\"panel-collapse collapse in\" role=\"tabpanel\" aria-labelledby=\"headingOne\">");
                    _isFirst = false;
                }
                else
                    html.AppendLine("<div id=\"tog" + _note.recId + "\" class=\"panel-collapse collapse\" role=\"tabpanel\" aria-labelledby=\"headingOne\">");

                html.AppendLine("<div class=\"panel-body\">");
                html.AppendLine("<div class=\"row\">");
                html.AppendLine("<div class=\"col-md-12\">");
                html.AppendLine("<div class=\"form-horizontal\">");
                html.AppendLine("<div class=\"row\">");

                //type
                if (_note.customValue != string.Empty)
                {
                    html.AppendLine("<div style=\"padding:0px 0px 0px 10px\">");

                    foreach (oNoteType _type in xData.GetTypedByCriteriaSpecific("recId", typeof(oNoteType), "recId", _note.typeId.ToString(), string.Empty, "pal_", false))
                        html.AppendLine("<b>" + HttpUtility.HtmlEncode(_type.customItem) + ": ");

                    html.AppendLine(HttpUtility.HtmlEncode(_note.customValue) + "</b></div>");
                }

                //caption
                html.AppendLine("<div style=\"padding:0px 0px 0px 10px\">" + HttpUtility.HtmlEncode(_note.caption) + "</div>");

                // documents
                string critarea = (int)pNums.Module.notes + "," + _note.recId;
                ArrayList _attachments = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", critarea, string.Empty, "pal_", false);

                if (_attachments.Count > 0)
                {
                    html.AppendLine("<div class=\"list-group\">");

                    foreach (oAttachment a in _attachments)
                    {
                        string _fullname = string.Empty;

                        foreach (oUser _user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", a.userIdSaved.ToString(), "", "pal_", true))
                        {
                            _fullname = _user.name;
                            break;
                        }

                        string user = HttpUtility.HtmlEncode("(" + _fullname + " - " + utils.fixDate(a.dateSaved) + ")");
                        string display = HttpUtility.HtmlEncode(a.display);

                        string _path = string.Empty;
                        string _innerPath = string.Empty;
                        string _src = string.Empty;

                        if (a.typeId == (int)pNums.AttachmentType.File)
                        {
                            _path = Server.MapPath("~/upload/" + a.folderName + "/file/" + a.fileName);
                            _innerPath = HttpUtility.HtmlEncode(a.sourcePath + "/upload/" + a.folderName + "/file/" + a.fileName);

                            _src = "<a class=\"list-group-item\" href=\"" + _innerPath + "\" target=\"_blank\"><img  height=\"20px\" width=\"20px\" src=\"" + GetFileTypeImage(_path) + "\" />" + display + "</a>";
                        }
                        else
                        {
                            _path = Server.MapPath("~/upload/" + a.folderName + "/image/" + a.fileName);
                            _innerPath = HttpUtility.HtmlEncode(a.sourcePath + "/upload/" + a.folderName + "/image/" + a.fileName);

                            _src = "<a class=\"palette-preview list-group-item\" href=\"#\" data-toggle=\"modal\" data-title=\"" + display + "\""
                                    + " data-caption=\"" + user + "\" data-target=\"#image-preview\" data-image=\"" + _innerPath + "\">"
                                    + "<img  height=\"20px\" width=\"20px\" src=\"" + GetFileTypeImage(_path) + "\" />" + display + "</a>";
                        }
                        html.AppendLine(_src);
                    }

                    html.AppendLine("</div>");
                }

                // Closes the seven divs opened per note: panel, collapse, body, row, column,
                // form-horizontal and inner row.
                html.AppendLine("</div>");
                html.AppendLine("</div>");
                html.AppendLine("</div>");
                html.AppendLine("</div>");
                html.AppendLine("</div>");
                html.AppendLine("</div>");
                html.AppendLine("</div>");
            }
            parentControl.InnerHtml = html.ToString();
        }
        catch (Exception ex)
        {
            exception.HandleException("Task:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region Attachments and Notes

    /// <summary>
    /// Only opens the file upload modal; saving happens in radUpload_FileUploaded.
    /// </summary>
    protected void btnfAddFile_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfFileModal", "$('#modAddFile').modal(); ", true);
    }

    /// <summary>
    /// Clears the note editor and custom type fields before opening the modal. upNotesAdd.Update
    /// re-renders that panel so the cleared values reach the browser.
    /// </summary>
    protected void btnfAddNotes_Click(object sender, EventArgs e)
    {
        lblNoteTypeCustom.Text = string.Empty;
        divNoteCustom.Visible = false;
        radNewNote.Content = "";

        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfNoteModal", "$('#modAddNote').modal();", true);
        upNotesAdd.Update();
    }

    /// <summary>
    /// Runs for each uploaded file. It needs a session user and inserts a new event first. The file
    /// name is the entity id, 9 random characters and the original extension: event 57 uploading
    /// report.pdf gets "57_" plus 9 characters plus ".pdf", displayed as "report".
    /// </summary>
    protected void radUpload_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment _attachment = new oAttachment();
        try
        {
            // user
            oUser _user = new oUser();
            if (utils.verifySession("user")) _user = (oUser)Session["user"];
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true);
                return;
            }

            // save event 
            if (Event.recId == 0)
            {
                // If the insert fails or is refused, the file is not stored.
                if (!SaveEvent()) return; // event not saved exit      
            }

            _attachment.entityId = Event.recId;
            _attachment.moduleId = 22;
            _attachment.isActive = true;
            // The MIME type prefix decides the kind: any "image/..." upload is stored as an image,
            // and everything else as a file.
            _attachment.typeId = e.File.ContentType.StartsWith("image") ? (int)pNums.AttachmentType.Image : (int)pNums.AttachmentType.File;
            _attachment.folderName = "calendar/" + Event.recId;

            int userId = _user.recId;

            if (_attachment.recId > 0)
            {
                _attachment.userIdUpdated = userId;
                _attachment.dateUpdated = DateTime.Now;
            }
            else
            {
                _attachment.userIdSaved = userId;
                _attachment.dateSaved = DateTime.Now;
            }

            _attachment.display = Path.GetFileNameWithoutExtension(e.File.FileName);
            _attachment.fileName = _attachment.entityId + "_" + utils.RandomString(9, true) + Path.GetExtension(e.File.FileName);

            string _imgPath, _sourceFile, _thumbPath;


            _imgPath = Server.MapPath("~/upload/" + _attachment.folderName + "/image/");
            _thumbPath = Server.MapPath("~/upload/" + _attachment.folderName + "/thumb/");
            _sourceFile = Server.MapPath("~/upload/" + _attachment.folderName + "/temp/");
            string _sourceDoc = Server.MapPath("~/upload/" + _attachment.folderName + "/file/");

            // All four folders under upload/calendar/<event id> are made ready before any file is
            // written.
            utils.validateFolder(_imgPath);
            utils.validateFolder(_thumbPath);
            utils.validateFolder(_sourceFile);
            utils.validateFolder(_sourceDoc);

            // The value from the WebAddy app setting becomes the prefix of the links
            // BindAttachments builds.
            _attachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];

            // save file to server
            if (_attachment.typeId == (int)pNums.AttachmentType.Image)
            {
                // The original image goes to temp/. A 383×264 crop for thumb/ and a 400 resize for
                // image/ are both made from that temp copy; documents go straight to file/.
                e.File.SaveAs(_sourceFile + _attachment.fileName);
                utils.ResizeCropImagePrecise(_sourceFile + _attachment.fileName, _thumbPath, _attachment.fileName, 383, 264, false);
                utils.ResizeImage(_sourceFile + _attachment.fileName, _imgPath, _attachment.fileName, 400, true, true);
            }
            else
            {
                e.File.SaveAs(_sourceDoc + _attachment.fileName);
            }

            // save attachment
            if (_attachment.recId > 0)
            {
                xData.UpdateTyped("recId", _attachment.recId.ToString(), typeof(oAttachment), _attachment, "pal_", false);
                utils.disposeSession("Attachment");
            }
            else
            {
                _attachment.recId = xData.SaveTyped("recId", typeof(oAttachment), _attachment, "pal_", false);
            }

            return;
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["attachment"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCloseFileModal_Click(object sender, EventArgs e)
    {
        BindAttachments(Event.recId, divfTaskAttachments);
        BindNotes(Event.recId, divfTaskNotes);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfFileModalClose",
        "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');", true);
    }

    /// <summary>
    /// Attaches uploaded files to a note. The first upload in a note dialog inserts the note, with
    /// the editor's text at that moment, and keeps it in ViewState["newNote"]. Later uploads reuse
    /// that note, so all files from one dialog share one note, stored under the event's calendar
    /// folder.
    /// </summary>
    protected void radUploadNotes_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        oAttachment _attachment = new oAttachment();

        try
        {
            // user
            oUser _user = new oUser();
            if (utils.verifySession("user")) _user = (oUser)Session["user"];
            else
            {
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "userAlert", "alert('No user login detected. Operation aborted.');", true);
                return;
            }

            // note
            oNote _save = new oNote();
            // ViewState["newNote"] is cleared again by btnCancelNote_Click and btnSaveNote_Click,
            // so the next dialog starts a new note.
            if (ViewState["newNote"] == null)
            {
                // save event 
                if (Event.recId == 0)
                {
                    // If the event cannot be saved, neither the note nor the file is stored.
                    if (!SaveEvent()) return; // event not saved exit      
                }

                int _entityId = Event.recId;

                // new
                _save.caption = radNewNote.Content;
                _save.dateSaved = DateTime.Now;
                _save.entityId = _entityId;
                _save.isActive = true;
                _save.moduleId = 22;
                _save.title = _user.name + " (" + utils.fixDate(DateTime.Now) + ")";
                _save.typeId = (int)pNums.NoteType.Note;
                _save.userIdSaved = _user.recId;
                // The custom value stored is the selected item's display text, not its value.
                if (ddNoteCustom.SelectedItem != null)
                    _save.customValue = ddNoteCustom.SelectedItem.Text;
                _save.recId = xData.SaveTyped("recId", typeof(oNote), _save, "pal_", false);

                // record insert
                ViewState["newNote"] = _save;
            }
            else
            {
                _save = (oNote)ViewState["newNote"];
            }


            // The attachment's entity is the note, not the event, which is how BindNotes finds it.
            _attachment.entityId = _save.recId;
            _attachment.moduleId = (int)pNums.Module.notes;
            _attachment.isActive = true;
            _attachment.typeId = e.File.ContentType.StartsWith("image") ? (int)pNums.AttachmentType.Image : (int)pNums.AttachmentType.File;
            _attachment.folderName = "calendar/" + Event.recId;

            int userId = _user.recId;

            if (_attachment.recId > 0)
            {
                _attachment.userIdUpdated = userId;
                _attachment.dateUpdated = DateTime.Now;
            }
            else
            {
                _attachment.userIdSaved = userId;
                _attachment.dateSaved = DateTime.Now;
            }

            _attachment.display = Path.GetFileNameWithoutExtension(e.File.FileName);
            _attachment.fileName = _attachment.entityId + "_" + utils.RandomString(9, true) + Path.GetExtension(e.File.FileName);

            string _imgPath, _sourceFile, _thumbPath;


            _imgPath = Server.MapPath("~/upload/" + _attachment.folderName + "/image/");
            _thumbPath = Server.MapPath("~/upload/" + _attachment.folderName + "/thumb/");
            _sourceFile = Server.MapPath("~/upload/" + _attachment.folderName + "/temp/");
            string _sourceDoc = Server.MapPath("~/upload/" + _attachment.folderName + "/file/");

            utils.validateFolder(_imgPath);
            utils.validateFolder(_thumbPath);
            utils.validateFolder(_sourceFile);
            utils.validateFolder(_sourceDoc);

            _attachment.sourcePath = ConfigurationManager.AppSettings["WebAddy"];

            // save file to server
            if (_attachment.typeId == (int)pNums.AttachmentType.Image)
            {
                // Unlike the event upload, the image is resized into image/ first, and the
                // thumbnail is cropped from that resized copy.
                e.File.SaveAs(_sourceFile + _attachment.fileName);
                utils.ResizeImage(_sourceFile + _attachment.fileName, _imgPath, _attachment.fileName, 400, true);
                utils.ResizeCropImagePrecise(_imgPath + _attachment.fileName, _thumbPath, _attachment.fileName, 383, 264, false);
            }
            else
            {
                e.File.SaveAs(_sourceDoc + _attachment.fileName); // save
            }

            // save attachment
            if (_attachment.recId > 0)
            {
                xData.UpdateTyped("recId", _attachment.recId.ToString(), typeof(oAttachment), _attachment, "pal_", false);
                utils.disposeSession("Attachment");
            }
            else
            {
                _attachment.recId = xData.SaveTyped("recId", typeof(oAttachment), _attachment, "pal_", false);
            }

            return;
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["attachment"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// A note already inserted by an upload stays saved. Only its link in ViewState is dropped, and
    /// the lists are rebound so it shows.
    /// </summary>
    protected void btnCancelNote_Click(object sender, EventArgs e)
    {
        ViewState["newNote"] = null;   // the next note is a new one
        BindAttachments(Event.recId, divfTaskAttachments);
        BindNotes(Event.recId, divfTaskNotes);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfNoteModalClose",
        "$('.modal-backdrop').remove();$('body').removeClass('modal-open');", true);


    }

    /// <summary>
    /// Without a session user the page goes to /home. With no upload in the dialog, a new note is
    /// inserted. After uploads, the note they created gets the editor's current text and the
    /// ViewState link is cleared.
    /// </summary>
    protected void btnSaveNote_Click(object sender, EventArgs e)
    {
        try
        {
            oUser _user = new oUser();
            if (framework_library.utils.verifySession("user")) _user = (oUser)Session["user"];
            else
            {
                Response.Redirect("/home", false);
                return;
            }

            // new note
            if (ViewState["newNote"] == null) // not saved
            {
                // save event 
                if (Event.recId == 0)
                {
                    // If the event cannot be saved, no note is written.
                    if (!SaveEvent()) return; // event not saved exit      
                }

                int _entityId = Event.recId;
                oNote _save = new oNote();
                _save.caption = radNewNote.Content;
                _save.dateSaved = DateTime.Now;
                _save.entityId = _entityId;
                _save.isActive = true;
                _save.moduleId = 22;
                _save.title = _user.name + " (" + utils.fixDate(DateTime.Now) + ")";
                _save.typeId = (int)pNums.NoteType.Note;
                _save.userIdSaved = _user.recId;
                if (ddNoteCustom.SelectedItem != null)
                    _save.customValue = ddNoteCustom.SelectedItem.Text;
                _save.recId = xData.SaveTyped("recId", typeof(oNote), _save, "pal_", false);
            }
            else
            {
                // note saved with an upload: it takes the text as it is now
                oNote _save = (oNote)ViewState["newNote"];
                _save.caption = radNewNote.Content;
                xData.UpdateTyped("recId", _save.recId.ToString(), typeof(oNote), _save, "pal_", false);
                ViewState["newNote"] = null;
            }

            // update notes
            BindAttachments(Event.recId, divfTaskAttachments);
            BindNotes(Event.recId, divfTaskNotes);

            // The modal cleanup script is skipped when the routed canvas-title value is "overlay".
            if (handler.GetRoutedData("canvas-title") != "overlay")
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myfNoteModalSave",
                "$('.modal-backdrop').remove();  $('body').removeClass('modal-open');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("Attachments:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["attachment"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion
}
