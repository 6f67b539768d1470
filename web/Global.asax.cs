using System;
using System.Web;
using System.Web.Routing;

/// <summary>
/// The application's start: registers the routes the code redirects to.
/// </summary>
public class Global : HttpApplication
{
    #region Events
    protected void Application_Start(object sender, EventArgs e)
    {
        // The canvas page shows the surface or module named by {canvas-title}.
        RouteTable.Routes.MapPageRoute("canvas", "pages/{canvas-title}", "~/canvas.aspx");
        RouteTable.Routes.MapPageRoute("home", "home", "~/default.aspx");
        RouteTable.Routes.MapPageRoute("error", "error", "~/error.aspx");
    }
    #endregion
}
