using System;
using System.Collections;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The canvas page (/pages/{canvas-title}): shows the active surface of that name, or else the
/// control of the active module of that name, and holds the child-surface hosts the surface looks
/// up on its parent.
/// </summary>
public partial class canvas : Page
{
    #region Properties
    protected PlaceHolder plcCanvas;
    protected PlaceHolder plcChildApp;
    protected Label lblChildAppTitle;
    protected UpdatePanel upChildApp;
    protected PlaceHolder plcChildAppSub;
    protected Label lblChildAppTitleSub;
    protected UpdatePanel upChildAppSub;
    private const string surfacePath = "~/controls/surface/";
    #endregion

    #region Events
    protected void Page_Init(object sender, EventArgs e)
    {
        try
        {
            string title = handler.GetRoutedData("canvas-title");
            ArrayList surfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name,isActive", title + ",1", "", "pal_", false);
            if (surfaces.Count > 0)
            {
                oSurface surface = (oSurface)surfaces[0];
                // The surface's own control is generated from the template when it is missing,
                // the same way the surface's BuildControl does.
                if (!File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                {
                    foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", pNums.Module.Patients.GetHashCode().ToString(), "", "pal_", false))
                    {
                        surfaceHandler.BuildSurfaceAppTemplate(surface, "~/controls/" + module.control, surfacePath, true);
                    }
                }
                // SurfaceApp is read in the control's Page_Init, so it is set before the control is added.
                ISurfaceBase control = (ISurfaceBase)LoadControl(surfacePath + surface.name + ".ascx");
                control.ID = surface.name;
                control.SurfaceApp = surface;
                plcCanvas.Controls.Add(control);
                return;
            }
            foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "module,isActive", title + ",1", "", "pal_", false))
            {
                Control control = LoadControl("~/controls/" + module.control);
                control.ID = module.objectName;
                plcCanvas.Controls.Add(control);
                // The calendar event editor opens a new event starting today, or the saved event
                // whose id the page is given (?id=); it keeps both in its view state afterwards.
                controls_module_calendarEvent calendarEvent = control as controls_module_calendarEvent;
                if (calendarEvent != null && !IsPostBack)
                {
                    int eventId = 0;
                    int.TryParse(Request.QueryString["id"], out eventId);
                    calendarEvent.Event = new oCalendarEvent { start = DateTime.Today, end = DateTime.Today };
                    foreach (oCalendarEvent saved in xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "recId", eventId.ToString(), "", "pal_", false))
                        calendarEvent.Event = saved;
                    calendarEvent.CalendarId = calendarEvent.Event.calendarId;
                    calendarEvent.ReloadControl();
                }
                return;
            }
            Response.Redirect("/home", false);
        }
        catch (Exception exc)
        {
            exception.HandleException("canvas:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// A child surface in plcChildApp raises SaveParentSurfaceItem to its parents, which are this
    /// page's, not the surface that opened it: the event goes on to the page's surface.
    /// </summary>
    protected override bool OnBubbleEvent(object source, EventArgs args)
    {
        ISurfaceBase surface = plcCanvas.Controls.Count > 0 ? plcCanvas.Controls[0] as ISurfaceBase : null;
        return surface != null && surface.HandOnBubbleEvent(source, args);
    }
    #endregion
}
