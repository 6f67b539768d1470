/*
 * Stores a signed-in user's posted map string either in a complaint record's bodyMap or in a
 * surface field's value for one item, depending on which ids the form carries. A complaintId that
 * parses to a positive number wins. Otherwise both surfaceItemId and surfaceFieldId must be
 * positive, or the reply is 400. Any exception is logged and answered with 500.
 */
using System;
using System.Web;
using System.Web.SessionState;
using framework_business;
using framework_library;

/// <summary>
/// Saves a body map (the comma list of chosen body parts) posted by the site script: with
/// complaintId into that complaint's bodyMap (complaintBodySave), or with surfaceItemId and
/// surfaceFieldId as that field's value for the item (formSaveClick). Signed-in users only.
/// </summary>
public class bodymap : IHttpHandler, IRequiresSessionState
{
    #region Properties
    public bool IsReusable { get { return false; } }
    #endregion

    #region Events
    public void ProcessRequest(HttpContext context)
    {
        try
        {
            // Without a "user" session the handler stops with 403 before reading any form field.
            if (!utils.verifySession("user"))
            {
                context.Response.StatusCode = 403;
                return;
            }
            // A missing map field saves an empty string, which clears the stored map.
            string map = context.Request.Form["map"] ?? "";
            int complaintId, surfaceItemId, surfaceFieldId;
            if (int.TryParse(context.Request.Form["complaintId"], out complaintId) && complaintId > 0)
            {
                // Every matching record is updated; when none matches, nothing is saved and the
                // response keeps its default status.
                foreach (oMedicalPatientComplaints complaint in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientComplaints), "recId", complaintId.ToString(), "", "pal_", false))
                {
                    complaint.bodyMap = map;
                    xData.UpdateTyped("recId", complaint.recId.ToString(), typeof(oMedicalPatientComplaints), complaint, "pal_", false);
                }
            }
            else if (int.TryParse(context.Request.Form["surfaceItemId"], out surfaceItemId) && surfaceItemId > 0
                && int.TryParse(context.Request.Form["surfaceFieldId"], out surfaceFieldId) && surfaceFieldId > 0)
            {
                // The criteria pair each field name with the comma-joined values in order, so item
                // 7 and field 3 give "7,3".
                foreach (oSurfaceFieldData data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", surfaceItemId + "," + surfaceFieldId, "", "pal_", false))
                {
                    data.surfaceFieldValueChar = map;
                    xData.UpdateTyped("recId", data.recId.ToString(), typeof(oSurfaceFieldData), data, "pal_", false);
                }
            }
            else
                context.Response.StatusCode = 400;
        }
        catch (Exception exc)
        {
            // The session user is passed along so the logged failure names who posted.
            exception.HandleException("bodymap:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.Message, context.Session["user"]);
            context.Response.StatusCode = 500;
        }
    }
    #endregion
}
