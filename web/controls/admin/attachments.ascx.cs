using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;

/// <summary>
/// Lists the attachments of one module entity. The surface sets Session moduleId and entityId
/// (and fieldNameFile, the clicked button's ID) and then calls ReloadControl.
/// </summary>
public partial class controls_admin_attachments : System.Web.UI.UserControl, IControlBase
{
    #region Properties
    protected Repeater rptAttachments;
    protected Label lblNoAttachments;
    #endregion

    #region Methods
    /// <summary>
    /// Binds the attachments of the module and entity held in Session, newest first. Nothing is
    /// listed when either key is missing.
    /// </summary>
    public void ReloadControl()
    {
        try
        {
            ArrayList attachments = new ArrayList();
            int moduleId = 0;
            int entityId = 0;
            if (utils.verifySession("moduleId") && utils.verifySession("entityId"))
            {
                int.TryParse(Session["moduleId"].ToString(), out moduleId);
                int.TryParse(Session["entityId"].ToString(), out entityId);
            }

            if (moduleId > 0 && entityId > 0)
                attachments = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId,isActive",
                    moduleId + "," + entityId + ",1", "dateSaved DESC", "pal_", false);

            rptAttachments.DataSource = attachments;
            rptAttachments.DataBind();
            lblNoAttachments.Visible = attachments.Count == 0;
        }
        catch (Exception ex)
        {
            exception.HandleException("attachments:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// The site path of an attachment, where the surface's uploads put it:
    /// /upload/{folderName}/image/ for images, /upload/{folderName}/file/ for other files (or the
    /// folder itself when the file is not in file/).
    /// </summary>
    protected string AttachmentUrl(object dataItem)
    {
        oAttachment attachment = (oAttachment)dataItem;
        string sub = attachment.typeId == pNums.AttachmentType.Image.GetHashCode() ? "/image/" : "/file/";
        string webPath = "/upload/" + attachment.folderName + sub + attachment.fileName;
        if (sub == "/file/" && !File.Exists(Server.MapPath("~" + webPath)))
            webPath = "/upload/" + attachment.folderName + "/" + attachment.fileName;
        return webPath;
    }
    #endregion
}
