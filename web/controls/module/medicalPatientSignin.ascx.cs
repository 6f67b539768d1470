/*
 * Signs a patient in by mobile number and date of birth, then records a visit note and a pain
 * score for each of that patient's active complaints. btnLogin_Click scans the rows of active
 * PatientProfile surfaces for a match and stores the matched itemID in ViewState through
 * SurfaceItemId. BindGrid then lists the complaints for that id, and the sign-in panel is swapped
 * for the subjectives panel. btnSave_Click relies on that stored id and on grid rows bound by the
 * same login. It writes one visit log, then one subjectives record per row pointing at that log,
 * and returns to the sign-in panel.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using framework_business;
using framework_library;

public partial class controls_module_medicalPatientSignin : System.Web.UI.UserControl
{    
    protected void Page_Load(object sender, EventArgs e)
    {
      
    }

    /// <summary>
    /// Both the typed date of birth and each stored one go through utils.stripSpecialCharacters, so
    /// the comparison ignores whatever that call removes. The mobile number must match the stored
    /// text exactly.
    /// </summary>
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        try
        {
            // Reset first so a failed search can't leave an earlier patient's id in ViewState for
            // btnSave_Click to use.
            SurfaceItemId = 0;
            string _mobileNumber = string.Empty;
            string _patientDoB = string.Empty;
            _mobileNumber = txtMobileNumber.Text;
            _patientDoB = utils.stripSpecialCharacters(txtDoB.Text);
            ArrayList _MedicalPatientProfileSurfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name,isActive", "PatientProfile,1", "", "pal_");
            foreach (oSurface _onePatientProfileSurface in _MedicalPatientProfileSurfaces)
            {
                DataTable _PatientsProfile = xData.GetSurfaceDataAll(_onePatientProfileSurface.recId, true, false);
                // A surface missing any of the three columns is skipped, since reading a missing
                // column from a row would throw.
                if (_PatientsProfile.Columns.Contains("PatientInformation_PatientDetails_MobileNumber")  && _PatientsProfile.Columns.Contains("PatientInformation_PatientDetails_DateofBirth") && _PatientsProfile.Columns.Contains("itemID"))
                {
                    foreach (DataRow _onePatient in _PatientsProfile.Rows)
                    {
                        if (_onePatient["PatientInformation_PatientDetails_MobileNumber"].ToString().Equals(_mobileNumber) && utils.stripSpecialCharacters(_onePatient["PatientInformation_PatientDetails_DateofBirth"].ToString()).Equals(_patientDoB))
                        {
                            SurfaceItemId = Convert.ToInt32(_onePatient["itemID"].ToString());
                            // The break leaves only the row loop. Later surfaces are still
                            // scanned, and another matching row there overwrites the id, so the
                            // last match wins.
                            break;
                        }
                    }
                }


            }
            // Only a positive id counts as found. No match leaves it at the 0 set above.
            if (SurfaceItemId > 0)
            {
                BindGrid();
                pnlSubjectives.Visible = true;
                pnlSignIn.Visible = false;                
                divResult.Visible = false;
                lblResult.Text = "";
            }
            else
            {
                divResult.Visible = true;
                lblResult.Text = "Patient not found";                
                txtMobileNumber.Focus();
            }
        }
        catch (Exception ex)
        {
            // The false argument lets the request finish instead of aborting the thread, so the
            // redirect happens without a ThreadAbortException.
            exception.HandleException("Login:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Keeps the matched patient's item id across postbacks between login and save. Reading it
    /// before anything is stored returns 0.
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
        set
        {
            ViewState["surfaceItemId"] = value;
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            oMedicalPatientVisitLog _medicalPatientVisitLog = new oMedicalPatientVisitLog();
            _medicalPatientVisitLog.surfaceItemId = SurfaceItemId;
            _medicalPatientVisitLog.signInDate = DateTime.Now;
            _medicalPatientVisitLog.note = txtNote.Value;
            // The id returned by SaveTyped becomes visitLogId on every subjectives record below,
            // tying each score to this visit.
            int _medicalPatientVisitLogId= xData.SaveTyped("recId", typeof(oMedicalPatientVisitLog), _medicalPatientVisitLog, "pal_");
            oMedicalPatientSubjectivesLog _medicalPatientSubjectives = new oMedicalPatientSubjectivesLog();
            
            foreach (GridViewRow _oneRow in grdSubjectives.Rows)
            {
                if (_oneRow.RowType == DataControlRowType.DataRow)
                {
                    //- retreive the row object in this control
                    Label _lblId = (Label)_oneRow.FindControl("lblId");
                    RadioButtonList _rbl = (RadioButtonList)_oneRow.FindControl("rblPainLevel");

                        // A new object per row, so each SaveTyped call gets its own record rather
                        // than reusing the previous row's.
                        _medicalPatientSubjectives = new oMedicalPatientSubjectivesLog();

                        _medicalPatientSubjectives.visitLogId =_medicalPatientVisitLogId;
                        // The label text was set from the complaint's recId in
                        // grdSubjectives_RowDataBound.
                        _medicalPatientSubjectives.complaintId = Convert.ToInt32(_lblId.Text);
                        int _score = 0;   // no pain level selected saves 0
                        int.TryParse(_rbl.SelectedValue, out _score);
                        _medicalPatientSubjectives.score = _score;

                        xData.SaveTyped("recId", typeof(oMedicalPatientSubjectivesLog), _medicalPatientSubjectives, "pal_");
                }
            }
           
            // Clears the inputs before showing the sign-in panel again, so the next patient starts
            // with empty fields.
            ClearValues();
            pnlSubjectives.Visible = false;
            pnlSignIn.Visible = true;

            //Display a popup to inform user of clinics operations
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Pop", "function ShowModal(){$('#modFinal').modal('show');} ShowModal();", true);

        }
        catch (Exception ex)
        {
            exception.HandleException("medicalSubjectives:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);// handle exception
            Response.Redirect("/error", false);
        }
    }

    private void ClearValues()
    {
        txtMobileNumber.Text = "";
        txtDoB.Text = "";
        txtNote.Value = "";
    }

    private void BindGrid()
    {
        // The field list and value list pair up by position. For example, id 42 queries
        // surfaceItemId=42 and isActive=1 using "42,1".
        grdSubjectives.DataSource = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientComplaints), "surfaceItemId,isActive", Convert.ToString(SurfaceItemId) + ",1", "", "pal_");
        grdSubjectives.DataBind();
    }

    /// <summary>
    /// Writes each complaint's recId into the row's hidden label. btnSave_Click reads it back to
    /// know which complaint a pain score belongs to.
    /// </summary>
    protected void grdSubjectives_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            oMedicalPatientComplaints _complaint = (oMedicalPatientComplaints)e.Row.DataItem;
            ((Label)e.Row.FindControl("lblId")).Text = _complaint.recId.ToString();
        }
    }
}
