/*
 * Keeps one limitation text per surface item: it shows the text in a text area and stores it as a
 * typed record keyed by that item's id. ReloadControl records the item id and loads the matching
 * record, or a new blank one, into view state, then fills the text area. SaveControlData copies
 * the text area back into that record, then updates or inserts it depending on its recId. The
 * record persists between the two calls only through view state, so a save writes nothing unless
 * ReloadControl ran on an earlier request. Each method logs any failure and redirects to the error
 * page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using framework_business;
using framework_library;

public partial class controls_module_medicalOverview : UserControl
{
    protected HtmlTextArea txtLimitations;

    /// <summary>
    /// Kept in view state so the loaded record, including its recId, survives postbacks until
    /// SaveControlData runs; it is null when nothing was loaded.
    /// </summary>
    public oMedicalPatientOverview MedicalPatientOverview
    {
        get
        {
            if (ViewState["medicalPatientOverview"] == null) return null;
            else return (oMedicalPatientOverview)ViewState["medicalPatientOverview"];
        }
        set { ViewState["medicalPatientOverview"] = value; }
    }
    public int SurfaceItemId
    {
        get { if (ViewState["surfaceItemId"] == null) return 0; else return (int)ViewState["surfaceItemId"]; }
        set { ViewState["surfaceItemId"] = value; }
    }
    public void ReloadControl(oSurfaceFieldData controlFieldData, bool alternateView = false)
    {
        try
        {

            SurfaceItemId = controlFieldData.surfaceItemId;

            // A blank record stands in when the query returns nothing, so SetupControl and a later
            // save still have an object to work with.
            MedicalPatientOverview = new oMedicalPatientOverview();

            // If several records match, the loop leaves the last one returned.
            foreach (oMedicalPatientOverview medicalPatientOverview in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientOverview), "surfaceItemId", SurfaceItemId.ToString(), "", "pal_", false))
                MedicalPatientOverview = medicalPatientOverview;
            SetupControl();
        }
        catch (Exception ex)
        {
            exception.HandleException("complaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            // Passing false stops Response.Redirect from ending the request with an abort, so the
            // rest of the page lifecycle still runs.
            Response.Redirect("/error", false);
        }
    }
    public void SaveControlData(ref oSurfaceFieldData _surfaceFieldData)
    {
        try
        {
            // Saves the limitation for the item (an item not yet created has id 0: the surface links it when it creates the item).
            if (MedicalPatientOverview == null) return;
            SaveLimitation();
            MedicalPatientOverview.surfaceItemId = _surfaceFieldData.surfaceItemId;
            // A recId above zero means the record was loaded or saved before, so it is updated in
            // place. Otherwise SaveTyped inserts it and its returned id is kept, so the next save
            // updates instead of inserting again.
            if (MedicalPatientOverview.recId > 0) xData.UpdateTyped("recId", MedicalPatientOverview.recId.ToString(), typeof(oMedicalPatientOverview), MedicalPatientOverview, "pal_", false);
            else MedicalPatientOverview.recId = xData.SaveTyped("recId", typeof(oMedicalPatientOverview), MedicalPatientOverview, "pal_", false);
            // The record is put in a new list in session, replacing any earlier one.
            if (_surfaceFieldData.surfaceItemId == 0) Session["PatientOverviewItemsNotLinked"] = new System.Collections.ArrayList { MedicalPatientOverview };
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalOverview:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    private void SetupControl()
    {
        try
        {
            txtLimitations.Value = MedicalPatientOverview.limitation;
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalOverview:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    private void SaveLimitation()
    {
        try
        {
            // SaveControlData calls this before writing, so the text typed on this postback is
            // what gets saved.
            MedicalPatientOverview.limitation = txtLimitations.Value;
        }
        catch(Exception ex)
        {
            exception.HandleException("medicalOverview:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void Page_Init(object sender, EventArgs e)
    {

    }

    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
