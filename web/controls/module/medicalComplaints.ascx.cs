/*
 * Shows the complaints stored for one surface item and edits a single complaint in a modal form.
 * ReloadControl picks one of three layouts from the session user and the alternateView flag: full,
 * compact, or patient self-entry. Each setup method shows one panel, sets the modal's CSS class
 * and binds its repeater. The link and button handlers load a complaint by id into the
 * session-held MedicalPatientComplaint, fill the form with SetFormValues and open the modal
 * through a startup script whose selector is built from controlMode. SaveComplaint copies the form
 * back and inserts or updates the record, while SaveControlData, called when the surface saves,
 * writes the held complaint and returns its id in the field data. The item id and mode live in
 * ViewState, the current complaint in Session, and every handler logs failures and redirects to
 * /error without ending the response.
 */
using System;
using System.Web;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using Telerik.Web.UI;
using framework_business;
using framework_library;

public partial class controls_module_medicalComplaints : System.Web.UI.UserControl, ISurfaceControlBase
{
    /// <summary>
    /// Called to build or rebuild the control for a surface field: stores the item id in ViewState,
    /// drops any complaint held in session, and picks the layout. A patient user always gets the
    /// patient layout, even when alternateView is true. Other users get the compact layout only
    /// when alternateView is set, and the full one otherwise.
    /// </summary>
    public void ReloadControl(oSurfaceFieldData controlFieldData, bool alternateView = false)
    {
        try
        {
            SurfaceItemId = controlFieldData.surfaceItemId;
            MedicalPatientComplaint = null;   // the complaint held from another item is not saved into this one

            // When no user is in session the new oUser is kept, so the check below reads its
            // default userType instead of dereferencing a missing session entry.
            oUser _user = new oUser();
            if (utils.verifySession("user"))
                _user = (oUser)Session["user"];

            if (_user.userType == (Int32)pNums.UserType.Patient)
                SetupControlPatient();
            else if (alternateView)
                SetupControlAlt();
            else
                SetupControl();
        }
        catch (Exception ex)
        {
            exception.HandleException("complaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            // Redirect with endResponse false does not abort the request; the remaining code still
            // runs, which is why SaveControlData checks Response.RedirectLocation after calling
            // SaveComplaint.
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Patient layout: hides both staff panels and shows the self-entry panel.
    /// </summary>
    private void SetupControlPatient()
    {
        try
        {
            // The class added here must be modComplaint followed by the value stored in
            // controlMode, because the show-modal scripts build their jQuery selector as
            // '.modComplaint' + controlMode. SetupControlAlt and SetupControl keep the same
            // pairing.
            modComplaint.Attributes.Add("class", "modComplaintPatient modal fade");
            controlMode = "Patient";

            pnlFull.Visible = false;
            pnlAlt.Visible = false;
            pnlPatient.Visible = true;
            // The entry panel starts hidden and is shown either by a stored complaint in the bind
            // below or by choosing Pain Relief in rblVisitReason.
            pnlPatientComplaints.Visible = false;
            // Defaults the visit reason to the first option; the bind below may also select the
            // reason saved on the first stored complaint.
            rblVisitReason.SelectedIndex = 0;
            BindPatientComplaintsGridPatient();
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    private void BindPatientComplaintsGridPatient()
    {
        try
        {
            // Loads every complaint whose surfaceItemId equals this item's id, with no row cap;
            // while SurfaceItemId is 0 it queries for id 0.
            ArrayList medPatientComplaintsTemp = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientComplaints),
                "surfaceItemId", SurfaceItemId.ToString(), "recId", "pal_", false);

            rptComplaintsPatient.DataSource = medPatientComplaintsTemp;
            rptComplaintsPatient.DataBind();

            // Tests the repeater's bound items, so the panel and visit reason are restored only
            // when at least one row was bound, and the reason comes from the first row returned.
            if (rptComplaintsPatient.Items.Count > 0)
            {
                pnlPatientComplaints.Visible = true;
                oMedicalPatientComplaints medPatientComplaintTemp = (oMedicalPatientComplaints)medPatientComplaintsTemp[0];
                if (rblVisitReason.Items.FindByValue(medPatientComplaintTemp.visitReason) != null)
                    rblVisitReason.Items.FindByValue(medPatientComplaintTemp.visitReason).Selected = true;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Compact layout, chosen by ReloadControl when alternateView is set for a user who is not a
    /// patient.
    /// </summary>
    private void SetupControlAlt()
    {
        try
        {
            modComplaint.Attributes.Add("class", "modComplaintAlt modal fade");
            controlMode = "Alt";

            pnlFull.Visible = false;
            pnlAlt.Visible = true;
            pnlPatient.Visible = false;
            
            BindPatientComplaintsGridAlt();
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    private void BindPatientComplaintsGridAlt()
    {
        try
        {
            // Same criteria as the full list but through the Top variant with 4 as the cap, so the
            // compact layout shows at most four complaints of the item.
            ArrayList medPatientComplaints = xData.GetTypedByCriteriaSpecificTop("recId", typeof(oMedicalPatientComplaints),
                "surfaceItemId", SurfaceItemId.ToString(), "recId", 4, "pal_", false);

            rptComplaintsAlt.DataSource = medPatientComplaints;
            rptComplaintsAlt.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Runs when the surface item is saved and acts only if a complaint is held in session, which
    /// New, View or Edit put there and ReloadControl clears. The held complaint is written and its
    /// recId is handed back through the field data.
    /// </summary>
    public void SaveControlData(ref oSurfaceFieldData _surfaceFieldData)
    {
        try
        {
            if (MedicalPatientComplaint != null)
            {
                // The item id is taken from the field data before SaveComplaint runs, so the saved
                // item's id reaches the complaint's surfaceItemId.
                SurfaceItemId = _surfaceFieldData.surfaceItemId;

                SaveComplaint();
                if (Response.RedirectLocation != null) return;   // SaveComplaint failed (sent to /error): nothing is written

                // SaveComplaint has already inserted a new complaint and set its recId, so this
                // normally takes the update path and writes the same values again; the insert
                // branch runs only if recId is still 0 or below.
                if (MedicalPatientComplaint.recId > 0)
                    xData.UpdateTyped("recId", MedicalPatientComplaint.recId.ToString(), typeof(oMedicalPatientComplaints), MedicalPatientComplaint, "pal_", false);
                else
                    MedicalPatientComplaint.recId = xData.SaveTyped("recId", typeof(oMedicalPatientComplaints), MedicalPatientComplaint, "pal_", false);

                // The field's lookup id is what ties the surface item to this complaint record.
                _surfaceFieldData.surfaceFieldLookupID = MedicalPatientComplaint.recId;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    // Kept in ViewState: a plain field is "Full" again on the next postback, so Save/Cancel in Alt or Patient mode opened no modal.
    private string controlMode { get { return (ViewState["controlMode"] as string) ?? "Full"; } set { ViewState["controlMode"] = value; } }

    /// <summary>
    /// Full layout: shows the complete list panel and binds every complaint of the item.
    /// </summary>
    private void SetupControl()
    {
        try
        {
            modComplaint.Attributes.Add("class", "modComplaintFull modal fade");
            controlMode = "Full";

            pnlFull.Visible = true;
            pnlAlt.Visible = false;
            pnlPatient.Visible = false;
            BindPatientComplaintsGrid();
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds every complaint of the item to the full repeater. SaveComplaint and lnkRemove_Click
    /// call it again after their writes so the list reflects the table.
    /// </summary>
    private void BindPatientComplaintsGrid()
    {
        try
        {
            ArrayList medPatientComplaints = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientComplaints),
                "surfaceItemId", SurfaceItemId.ToString(), "recId", "pal_", false);

            rptComplaintsFull.DataSource = medPatientComplaints;
            rptComplaintsFull.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills the modal form from the complaint held in session. It clears first because setting
    /// Selected on a list item leaves earlier picks set, so a previous complaint's choices would
    /// otherwise remain in the check and radio lists.
    /// </summary>
    private void SetFormValues(bool isView = false)
    {
        try
        {
            //init
            ClearFormValues();

            //load values
            txtComplaint.Text = MedicalPatientComplaint.complaint;

            // Each single-choice list is selected only when the stored value exists among its
            // items; an unknown or empty stored value leaves that list with nothing picked.
            if (rblComplaintAge.Items.FindByValue(MedicalPatientComplaint.complaintAge) != null)
                rblComplaintAge.Items.FindByValue(MedicalPatientComplaint.complaintAge).Selected = true;

            if (rblWorstTime.Items.FindByValue(MedicalPatientComplaint.worstTime) != null)
                rblWorstTime.Items.FindByValue(MedicalPatientComplaint.worstTime).Selected = true;

            if (rblPainLevel.Items.FindByValue(MedicalPatientComplaint.painLevel.ToString()) != null)
                rblPainLevel.Items.FindByValue(MedicalPatientComplaint.painLevel.ToString()).Selected = true;

            // Multi-choice fields are stored with a comma after each value, so 'A,B,' splits into
            // 'A', 'B' and a trailing empty entry that matches no item unless an item's text is
            // empty. Items are found here by text while SaveComplaint writes item values, so a
            // choice comes back only when its Text and Value are equal.
            string[] splCollection = MedicalPatientComplaint.discomfortTypes.Split(',');
            foreach (string value in splCollection)
            {
                ListItem item = cblDiscomfortTypes.Items.FindByText(value);
                if (item != null)
                    item.Selected = true;
            }

            if (rblDiscomfortFrequency.Items.FindByValue(MedicalPatientComplaint.discomfortFrequency.ToString()) != null)
                rblDiscomfortFrequency.Items.FindByValue(MedicalPatientComplaint.discomfortFrequency.ToString()).Selected = true;

            splCollection = MedicalPatientComplaint.discomfortIncrease.Split(',');
            foreach (string value in splCollection)
            {
                ListItem item = cblDiscomfortIncrease.Items.FindByText(value);
                if (item != null)
                    item.Selected = true;
            }

            splCollection = MedicalPatientComplaint.discomfortDecrease.Split(',');
            foreach (string value in splCollection)
            {
                ListItem item = cblDiscomfortDecrease.Items.FindByText(value);
                if (item != null)
                    item.Selected = true;
            }

            chkIsInjuryRelated.Checked = MedicalPatientComplaint.isInjuryRelated;
            txtInjuryDetails.Text = MedicalPatientComplaint.injuryDetails;

            chkIsAccidentRelated.Checked = MedicalPatientComplaint.isAccidentRelated;
            txtSpinalInjuryDetails.Text = MedicalPatientComplaint.spinalInjuryDetails;

            chkOtherDrVisited.Checked = MedicalPatientComplaint.otherDrVisited;
            txtOtherDrDetails.Text = MedicalPatientComplaint.otherDrDetails;
            chkIsPastProblem.Checked = MedicalPatientComplaint.isPastProblem;
            txtPastProblemDetails.Text = MedicalPatientComplaint.pastProblemDetails;

            chkPastProblemTreated.Checked = MedicalPatientComplaint.pastProblemTreated;
            txtPastProblemTreatment.Text = MedicalPatientComplaint.pastProblemTreatment;
            txtPastProblemTreatmentAge.Text = MedicalPatientComplaint.pastProblemTreatmentAge;
            txtPastProblemTreatmentProvider.Text = MedicalPatientComplaint.pastProblemTreatmentProvider;
            txtPastProblemTreatmentResults.Text = MedicalPatientComplaint.pastProblemTreatmentResults;

            txtComplaintNotes.Text = MedicalPatientComplaint.complaintNotes;
            // isActive maps onto the status list's values, true to '1' and false to '0';
            // SaveComplaint reverses the mapping.
            rblComplaintStatus.Items.FindByValue(MedicalPatientComplaint.isActive ? "1" : "0").Selected = true;

            // The body map goes to the client-side SetupBodyParts function. JavaScriptStringEncode
            // escapes quotes and backslashes so the value cannot close the single-quoted literal
            // early.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(MedicalPatientComplaint.bodyMap) + "','1');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Copies the modal form into the session complaint, creating one if none is held. It then
    /// inserts or updates the record, passes the record id to client script and rebinds the list
    /// for the current mode. btnSave_Click calls it, and so does SaveControlData as its first step.
    /// </summary>
    private void SaveComplaint()
    {
        try
        {
            if (MedicalPatientComplaint == null)
                MedicalPatientComplaint = new oMedicalPatientComplaints();

            MedicalPatientComplaint.complaint = txtComplaint.Text;
            MedicalPatientComplaint.complaintAge = rblComplaintAge.SelectedValue;
            MedicalPatientComplaint.worstTime = rblWorstTime.SelectedValue;
            int painLevel = 0;   // no level chosen saves as 0
            // A non-numeric value also yields 0, since TryParse writes 0 to its out argument on
            // failure.
            int.TryParse(rblPainLevel.SelectedValue, out painLevel);
            MedicalPatientComplaint.painLevel = painLevel;

            string itemCollection = string.Empty;
            // Selected values are joined with a comma after each one: picking items whose values
            // are A and B yields 'A,B,', and picking none yields an empty string. SetFormValues
            // splits this back.
            foreach (ListItem _item in cblDiscomfortTypes.Items)
                if (_item.Selected)
                    itemCollection = itemCollection + _item.Value + ",";
            MedicalPatientComplaint.discomfortTypes = itemCollection;

            MedicalPatientComplaint.discomfortFrequency = rblDiscomfortFrequency.SelectedValue;

            itemCollection = string.Empty;
            foreach (ListItem _item in cblDiscomfortIncrease.Items)
                if (_item.Selected)
                    itemCollection = itemCollection + _item.Value + ",";
            MedicalPatientComplaint.discomfortIncrease = itemCollection;

            itemCollection = string.Empty;
            foreach (ListItem _item in cblDiscomfortDecrease.Items)
                if (_item.Selected)
                    itemCollection = itemCollection + _item.Value + ",";
            MedicalPatientComplaint.discomfortDecrease = itemCollection;

            MedicalPatientComplaint.isInjuryRelated = chkIsInjuryRelated.Checked;
            MedicalPatientComplaint.injuryDetails = txtInjuryDetails.Text;

            MedicalPatientComplaint.isAccidentRelated = chkIsAccidentRelated.Checked;
            MedicalPatientComplaint.spinalInjuryDetails = txtSpinalInjuryDetails.Text;

            MedicalPatientComplaint.otherDrVisited = chkOtherDrVisited.Checked;
            MedicalPatientComplaint.otherDrDetails = txtOtherDrDetails.Text;
            MedicalPatientComplaint.isPastProblem = chkIsPastProblem.Checked;
            MedicalPatientComplaint.pastProblemDetails = txtPastProblemDetails.Text;

            MedicalPatientComplaint.pastProblemTreated = chkPastProblemTreated.Checked;
            MedicalPatientComplaint.pastProblemTreatment = txtPastProblemTreatment.Text;
            MedicalPatientComplaint.pastProblemTreatmentAge = txtPastProblemTreatmentAge.Text;
            MedicalPatientComplaint.pastProblemTreatmentProvider = txtPastProblemTreatmentProvider.Text;
            MedicalPatientComplaint.pastProblemTreatmentResults = txtPastProblemTreatmentResults.Text;

            MedicalPatientComplaint.complaintNotes = txtComplaintNotes.Text;
            // Any value other than '1', including no selection, saves the complaint as inactive.
            MedicalPatientComplaint.isActive = rblComplaintStatus.SelectedValue == "1";            

            // A new item's form takes the item's id from the surface once the item is created.
            if (SurfaceItemId == 0 && NamingContainer is ISurfaceBase) SurfaceItemId = ((ISurfaceBase)NamingContainer).SurfaceAppItemId;
            // Only a known id is written, so an existing complaint keeps its surfaceItemId when
            // this form has no id yet.
            if(SurfaceItemId > 0)
                MedicalPatientComplaint.surfaceItemId = SurfaceItemId;


            // A recId above 0 marks a stored record, which gets only the updated stamps. A new
            // record gets the created and updated stamps alike. User ids are set only when a user
            // is in session.
            if (MedicalPatientComplaint.recId > 0)
            {
                MedicalPatientComplaint.dateUpdated = DateTime.Now;
                if (utils.verifySession("user"))
                    MedicalPatientComplaint.updatedBy = ((oUser)Session["user"]).recId;
                xData.UpdateTyped("recId", MedicalPatientComplaint.recId.ToString(), typeof(oMedicalPatientComplaints), MedicalPatientComplaint, "pal_", false);
            }
            else
            {
                MedicalPatientComplaint.dateCreated = DateTime.Now;
                MedicalPatientComplaint.dateUpdated = DateTime.Now;
                if (utils.verifySession("user"))
                {
                    MedicalPatientComplaint.createdBy = ((oUser)Session["user"]).recId;
                    MedicalPatientComplaint.updatedBy = ((oUser)Session["user"]).recId;
                }
                // SaveTyped's return value becomes recId, so the next save of this same session
                // complaint goes through the update path.
                MedicalPatientComplaint.recId = xData.SaveTyped("recId", typeof(oMedicalPatientComplaints), MedicalPatientComplaint, "pal_", false);
                // The complaint of an item not yet created is linked to it when the surface creates it.
                if (SurfaceItemId == 0)
                {
                    // The unlinked-id list lives in session and is created on first use, so ids
                    // from several saves accumulate in it.
                    if (!utils.verifySession("PatientComplaintItemsNotLinked")) Session["PatientComplaintItemsNotLinked"] = new ArrayList();
                    ((ArrayList)Session["PatientComplaintItemsNotLinked"]).Add(MedicalPatientComplaint.recId);
                }
            }


            // Passes the saved recId to the client-side complaintBodySave function; recId is an
            // int, so it needs no encoding.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "complaintBodySave", "complaintBodySave(" + MedicalPatientComplaint.recId.ToString() + ");", true);

            // Rebind the list of the current mode (the Alt list was left stale).
            if (controlMode == "Alt") BindPatientComplaintsGridAlt(); else BindPatientComplaintsGrid();

        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Resets every field of the modal form to empty or unselected. It leaves the patient-entry
    /// controls txtPatientComplaint and rblVisitReason alone.
    /// </summary>
    private void ClearFormValues()
    {
        txtComplaint.Text = "";

        rblComplaintAge.ClearSelection();
        rblWorstTime.ClearSelection();
        rblPainLevel.ClearSelection();
        cblDiscomfortTypes.ClearSelection();
        rblDiscomfortFrequency.ClearSelection();
        cblDiscomfortIncrease.ClearSelection();
        cblDiscomfortDecrease.ClearSelection();

        chkIsInjuryRelated.Checked = false;
        txtInjuryDetails.Text = "";
        chkIsAccidentRelated.Checked = false;
        txtSpinalInjuryDetails.Text = "";

        chkOtherDrVisited.Checked = false;
        txtOtherDrDetails.Text = "";
        chkIsPastProblem.Checked = false;
        txtPastProblemDetails.Text = "";

        chkPastProblemTreated.Checked = false;
        txtPastProblemTreatment.Text = "";
        txtPastProblemTreatmentAge.Text = "";
        txtPastProblemTreatmentProvider.Text = "";
        txtPastProblemTreatmentResults.Text = "";

        txtComplaintNotes.Text = "";
        rblComplaintStatus.ClearSelection();
    }
    protected void Page_Init(object sender, EventArgs e)
    {

    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            try
            {
            }
            catch (Exception ex)
            {
                exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
                Response.Redirect("/error", false);
            }
        }
    }

    /// <summary>
    /// Opens a stored complaint with Save hidden. The id comes from the link's CommandArgument: a
    /// non-numeric argument throws in Int32.Parse and ends on the error page, and an id of 0 or
    /// below does nothing.
    /// </summary>
    protected void lnkView_Click(object sender, EventArgs e)
    {
        try
        {
            LinkButton _lnkView = (LinkButton)sender;
            int complaintId = Int32.Parse(((LinkButton)sender).CommandArgument);

            if (complaintId > 0)
            {
                // The loop keeps the last row returned for this recId. If no row matches, the
                // session keeps whatever complaint it held before.
                foreach (oMedicalPatientComplaints _complaint in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientComplaints), "recId", complaintId.ToString(), "", "pal_", false))
                    MedicalPatientComplaint = _complaint;

                SetFormValues(true);

                btnSave.Visible = false;

                // The mode comes from the clicked link's ID: Alt is tested before Patient, and
                // anything else is Full. Storing it in ViewState lets a later Save or Cancel
                // postback open the same modal.
                if (_lnkView.ID.Contains("Alt"))
                    controlMode = "Alt";
                else if (_lnkView.ID.Contains("Patient"))
                    controlMode = "Patient";
                else
                    controlMode = "Full";

                // Opens the modal whose class is modComplaint plus the mode, so mode Alt selects
                // '.modComplaintAlt', the class SetupControlAlt sets. Update refreshes the panel
                // holding the form so the filled values reach the browser in the partial postback.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showComplaintForm", "$('.modComplaint" + controlMode + "').modal();", true);
                upComplaintForm.Update();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads the complaint the same way as lnkView_Click but shows Save, so the form can be written
    /// back through btnSave_Click.
    /// </summary>
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            LinkButton _lnkEdit = (LinkButton)sender;
            int complaintId = Int32.Parse(((LinkButton)sender).CommandArgument);

            if (complaintId > 0)
            {
                foreach (oMedicalPatientComplaints _complaint in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientComplaints), "recId", complaintId.ToString(), "", "pal_", false))
                    MedicalPatientComplaint = _complaint;

                SetFormValues(false);

                btnSave.Visible = true;

                if (_lnkEdit.ID.Contains("Alt"))
                    controlMode = "Alt";
                else if (_lnkEdit.ID.Contains("Patient"))
                    controlMode = "Patient";
                else
                    controlMode = "Full";


                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showComplaintForm", "$('.modComplaint" + controlMode + "').modal();", true);
                upComplaintForm.Update();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            // Removal marks each matching record inactive and updates it; the rows stay in the
            // table.
            int complaintId = Int32.Parse(((LinkButton)sender).CommandArgument);

            if (complaintId > 0)
            {
                foreach (oMedicalPatientComplaints _complaint in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientComplaints), "recId", complaintId.ToString(), "", "pal_", false))
                {
                    _complaint.isActive = false;
                    xData.UpdateTyped("recId", _complaint.recId.ToString(), typeof(oMedicalPatientComplaints), _complaint, "pal_", false);
                }
                // Rebind the list the link sits in, so it shows the complaint as inactive.
                if (((LinkButton)sender).ID.Contains("Alt")) BindPatientComplaintsGridAlt(); else BindPatientComplaintsGrid();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Starts an empty complaint whose recId is 0, so SaveComplaint will insert it. The mode is
    /// forced to Full, so the modal opened is '.modComplaintFull' whichever layout is showing.
    /// </summary>
    protected void btnNew_Click(object sender, EventArgs e)
    {
        try
        {
            MedicalPatientComplaint = new oMedicalPatientComplaints();
            SetFormValues(false);

            btnSave.Visible = true;
            controlMode = "Full";

            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(MedicalPatientComplaint.bodyMap) + "','1');", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showComplaintForm", "$('.modComplaint" + controlMode + "').modal();", true);
            upComplaintForm.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves the form, then registers the show-modal script again for the mode kept in ViewState.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            SaveComplaint();
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showComplaintForm", "$('.modComplaint" + controlMode + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Writes nothing; it only registers the same show-modal script as btnSave_Click.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showComplaintForm", "$('.modComplaint" + controlMode + "').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("medicalComplaints:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Only Pain Relief reveals the entry panel; choosing another reason does not hide it again.
    /// </summary>
    protected void rblVisitReason_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (rblVisitReason.SelectedValue == "Pain Relief")
            pnlPatientComplaints.Visible = true;
    }
    /// <summary>
    /// Quick add from the patient layout: saves a complaint with only its text, visit reason and
    /// item id, then rebinds the patient list and clears the box. Empty text adds nothing. Unlike
    /// SaveComplaint, it sets no dates or user ids and uses neither the session complaint nor the
    /// unlinked-id list.
    /// </summary>
    protected void btnPatientComplaintAdd_Click(object sender, EventArgs e)
    {
        if (txtPatientComplaint.Text != "")
        {
            oMedicalPatientComplaints _complaint = new oMedicalPatientComplaints();
            _complaint.surfaceItemId = SurfaceItemId;
            _complaint.complaint = txtPatientComplaint.Text;
            _complaint.visitReason = rblVisitReason.SelectedValue;

            xData.SaveTyped("recId", typeof(oMedicalPatientComplaints), _complaint, "pal_", false);

            BindPatientComplaintsGridPatient();
            txtPatientComplaint.Text = "";
        }
    }

    #region Properties

    /// <summary>
    /// The complaint being viewed or edited lives in Session under one fixed key, not in ViewState.
    /// It survives postbacks and is the same object for every instance of this control in that
    /// session. The getter returns null when the key is absent or null, and assigning null clears
    /// it.
    /// </summary>
    public oMedicalPatientComplaints MedicalPatientComplaint
    {
        get
        {
            if (utils.verifySession("medicalPatientComplaint") && Session["medicalPatientComplaint"] != null)
                return (oMedicalPatientComplaints)Session["medicalPatientComplaint"];
            else
                return null;
        }
        set { Session["medicalPatientComplaint"] = value; }
    }
    /// <summary>
    /// Kept in ViewState for each control instance. A value of 0 means no item id is known yet, and
    /// SaveComplaint treats that as an item not yet created.
    /// </summary>
    public int SurfaceItemId
    {
        get
        {
            if (ViewState["surfaceItemId"] == null)
                return 0;
            else
                return (int)ViewState["surfaceItemId"];
        }
        set { ViewState["surfaceItemId"] = value; }
    }

    #endregion
}
