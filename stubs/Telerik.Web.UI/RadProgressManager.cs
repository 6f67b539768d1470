// Stand-in for the commercial Telerik UI for ASP.NET AJAX control suite (Telerik.Web.UI), written
// from this code's callers (controls/surface/surface.ascx.cs declares it; nothing is called on it).
// The stand-in upload posts with the form, so there is no upload progress to report: it renders nothing.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadProgressManager : WebControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
