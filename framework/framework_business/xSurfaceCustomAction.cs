using System;
using System.Web;

namespace framework_business
{
    /// <summary>
    /// Custom actions a surface runs after a save (oSurface.surfaceActionId names the action).
    /// </summary>
    public static class xSurfaceCustomAction
    {
        /// <summary>
        /// The "Surface Save" action: e-mails the admin address, from the from address, that the
        /// user saved the item, with the link of the surface's canvas page (webAddy + "/pages/" +
        /// the surface name). True when the message was sent.
        /// </summary>
        public static bool SurfaceSave(oSurface app, oSurfaceItem item, int userId, string webAddy, string admin, string from)
        {
            string userName = string.Empty;
            foreach (oUser user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", userId.ToString(), "", "pal_", false))
                userName = user.name;

            string link = (webAddy ?? string.Empty).TrimEnd('/') + "/pages/" + app.name;

            oEmail email = new oEmail();
            email.fromAddress = from;
            email.toAddress = admin;
            email.Body = "<p>" + HttpUtility.HtmlEncode(userName) + " saved item " + item.recId + " of "
                + HttpUtility.HtmlEncode(app.surface) + " on " + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + ".</p>"
                + "<p><a href=\"" + HttpUtility.HtmlAttributeEncode(link) + "\">" + HttpUtility.HtmlEncode(link) + "</a></p>";

            return communication.SendAnEmail(email, "");
        }
    }
}
