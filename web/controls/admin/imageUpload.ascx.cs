using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;

/// <summary>
/// Uploads an image into one image field of one surface item. The surface's image edit button sets
/// Session surfaceImageItemId (the item's recId) and surfaceImageFieldId (the field's recId) and
/// opens the modal holding this control. The image is stored as the surface stores form images: a
/// copy at most 800 wide at ~/upload/surface/{itemId}/{guid}{ext}, and the field value
/// "{itemId}/{guid}{ext}" in the item's oSurfaceFieldData row.
/// </summary>
public partial class controls_admin_imageUpload : System.Web.UI.UserControl
{
    #region Properties
    protected Image imgCurrent;
    protected FileUpload fuImage;
    protected Button btnUploadImage;
    protected Label lblImageResult;
    private const string tempPath = "~/upload/temp/";
    #endregion

    #region Methods
    /// <summary>The stored value row of the item's field, or null when there is none yet.</summary>
    private oSurfaceFieldData GetFieldData(int itemId, int fieldId)
    {
        foreach (oSurfaceFieldData data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", itemId + "," + fieldId, "", "pal_", false))
            return data;
        return null;
    }

    /// <summary>Reads the item and field ids from Session; false when either is missing.</summary>
    private bool GetTarget(out int itemId, out int fieldId)
    {
        itemId = 0;
        fieldId = 0;
        if (utils.verifySession("surfaceImageItemId"))
            int.TryParse(Session["surfaceImageItemId"].ToString(), out itemId);
        if (utils.verifySession("surfaceImageFieldId"))
            int.TryParse(Session["surfaceImageFieldId"].ToString(), out fieldId);
        return itemId > 0 && fieldId > 0;
    }

    /// <summary>Shows the field's current image, if it has one.</summary>
    private void ShowCurrentImage()
    {
        int itemId, fieldId;
        imgCurrent.Visible = false;
        if (!GetTarget(out itemId, out fieldId))
            return;
        oSurfaceFieldData data = GetFieldData(itemId, fieldId);
        if (data != null && data.surfaceFieldValueChar != "")
        {
            imgCurrent.ImageUrl = "/upload/surface/" + data.surfaceFieldValueChar;
            imgCurrent.Visible = true;
        }
    }
    #endregion

    #region Events
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // A file only travels with a full postback, also when the modal sits in an update panel.
            ScriptManager sm = ScriptManager.GetCurrent(Page);
            if (sm != null)
                sm.RegisterPostBackControl(btnUploadImage);
        }
        catch (Exception ex)
        {
            exception.HandleException("imageUpload:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        try
        {
            // The image edit button sets the Session keys during the event phase, so the preview
            // is read here, after it.
            ShowCurrentImage();
        }
        catch (Exception ex)
        {
            exception.HandleException("imageUpload:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnUploadImage_Click(object sender, EventArgs e)
    {
        try
        {
            int itemId, fieldId;
            if (!GetTarget(out itemId, out fieldId))
            {
                lblImageResult.Text = "No item or field chosen.";
                return;
            }
            if (!fuImage.HasFile || !fuImage.PostedFile.ContentType.StartsWith("image"))
            {
                lblImageResult.Text = "Choose an image file.";
                return;
            }

            oSurfaceItem item = null;
            foreach (oSurfaceItem si in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false))
                item = si;
            if (item == null)
            {
                lblImageResult.Text = "The item does not exist.";
                return;
            }

            string fileName = Guid.NewGuid().ToString() + Path.GetExtension(fuImage.FileName);
            string savedLocation = Server.MapPath(tempPath) + fileName;
            string addLocation = Server.MapPath("~/upload/surface/" + itemId + "/");
            utils.validateFolder(Server.MapPath(tempPath));
            utils.validateFolder(addLocation);
            fuImage.SaveAs(savedLocation);
            utils.ResizeImageMaxWidth(savedLocation, addLocation, fileName, true, true, 800);

            oSurfaceFieldData data = GetFieldData(itemId, fieldId);
            if (data == null)
            {
                data = new oSurfaceFieldData();
                data.surfaceId = item.surfaceId;
                data.surfaceItemId = itemId;
                data.surfaceFieldID = fieldId;
                data.isActive = true;
            }
            data.surfaceFieldValueChar = itemId + "/" + fileName;

            if (data.recId > 0)
                xData.UpdateTyped("recId", data.recId.ToString(), typeof(oSurfaceFieldData), data, "pal_", false);
            else
                data.recId = xData.SaveTyped("recId", typeof(oSurfaceFieldData), data, "pal_", false);

            lblImageResult.Text = "Image saved.";
        }
        catch (Exception ex)
        {
            exception.HandleException("imageUpload:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
