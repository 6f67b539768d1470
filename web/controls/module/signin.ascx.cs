/*
 * A patient sign-in control: it looks up a patient by number and date of birth, shows that
 * patient's active complaints for scoring, then saves a visit log with one score row per
 * complaint. The matched item id is kept in ViewState through SurfaceItemId, so a successful
 * btnLogin_Click must come before btnSave_Click on a later postback. Both handlers pass errors to
 * exception.HandleException and redirect to /error.
 */
using System;
using System.Collections.Generic;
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

public partial class controls_module_signin : System.Web.UI.UserControl
{

    protected void Page_Load(object sender, EventArgs e)
    {
        
    }

    protected void btnLogin_Click(object sender, EventArgs e)
    {
        try
        {
            // Reset first so a failed lookup cannot reuse a match left in ViewState by an earlier
            // postback.
            SurfaceItemId = 0;
            string pNumber = string.Empty;
            string pDOB = string.Empty;
            pNumber = txtPatientNumber.Text;
            // The typed date and each stored date go through the same stripping, so they are
            // compared in the same form; the patient number is compared exactly, case and spacing
            // included.
            pDOB = utils.stripSpecialCharacters(txtDoB.Text);

            // The criteria pair fields with values by position, so this asks for surfaces with
            // name PatientProfile and isActive 1.
            System.Collections.ArrayList lstSurfaces = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name,isActive", "PatientProfile,1", "", "pal_", false);
            foreach (object obj in lstSurfaces)
            {
                DataTable table = framework_business.xData.GetSurfaceDataAll(((oSurface)obj).recId, true, false);
                // Surfaces that lack any of the three columns are skipped instead of throwing on
                // column access.
                if (table.Columns.Contains("PatientInformation_PatientDetails_PatientNumber") &&
                    table.Columns.Contains("PatientInformation_PatientDetails_DateofBirth") &&
                    table.Columns.Contains("itemID"))
                {
                    foreach (DataRow row in table.Rows)
                    {
                        if (row["PatientInformation_PatientDetails_PatientNumber"].ToString().Equals(pNumber) &&
                            utils.stripSpecialCharacters(row["PatientInformation_PatientDetails_DateofBirth"].ToString()).Equals(pDOB))
                        {
                            // A non-numeric itemID throws here and is handled by the catch block.
                            SurfaceItemId = Convert.ToInt32(row["itemID"].ToString());
                            // This break leaves only the row loop, so later surfaces are still
                            // searched and a later match overwrites this id.
                            break;
                        }
                    }
                }
            }

            // A matched item whose id is 0 or negative is treated as not found.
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
                txtPatientNumber.Focus();
            }

            
        }
        catch (Exception ex)
        {
            exception.HandleException("Login:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            // Passing false lets the request finish instead of aborting the thread inside the
            // catch.
            Response.Redirect("/error", false);
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            oMedicalPatientVisitLog visit = new oMedicalPatientVisitLog();
            // This is 0 if no login matched on an earlier postback.
            visit.surfaceItemId = SurfaceItemId;
            visit.signInDate = DateTime.Now;
            visit.note = txtNote.Value;
            // The visit is saved first because its returned id links every score row; if a later
            // save throws, rows already saved stay saved.
            int visitlogId = framework_business.xData.SaveTyped("recId", typeof(oMedicalPatientVisitLog), visit, "pal_", false);

            oMedicalPatientSubjectivesLog subjective = new oMedicalPatientSubjectivesLog();
            foreach (GridViewRow row in grdSubjectives.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    Label lblId = (Label)row.FindControl("lblId");
                    RadioButtonList rblPainLevel = (RadioButtonList)row.FindControl("rblPainLevel");
                    subjective = new oMedicalPatientSubjectivesLog();
                    subjective.visitLogId = visitlogId;
                    // The id text comes from grdSubjectives_RowDataBound; empty or non-numeric
                    // text throws.
                    subjective.complaintId = Convert.ToInt32(lblId.Text);
                    // A row with no pain level selected saves 0.
                    int score = 0;
                    int.TryParse(rblPainLevel.SelectedValue, out score);
                    subjective.score = score;
                    framework_business.xData.SaveTyped("recId", typeof(oMedicalPatientSubjectivesLog), subjective, "pal_", false);
                }
            }

            // SurfaceItemId is not cleared here and stays in ViewState until the next login sets
            // it.
            ClearValues();
            pnlSubjectives.Visible = false;
            pnlSignIn.Visible = true;
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "Pop", "function ShowModal(){$('#modFinal').modal('show');} ShowModal();", true);

        }
        catch (Exception ex)
        {
            exception.HandleException("medicalSubjectives:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    private void ClearValues()
    {
        txtPatientNumber.Text = "";
        txtDoB.Text = "";
        txtNote.Value = "";
    }

    
    private void BindGrid()
    {
        // For item 42 the values string becomes "42,1", which pairs with surfaceItemId and
        // isActive.
        grdSubjectives.DataSource = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientComplaints),"surfaceItemId,isActive", SurfaceItemId.ToString()+",1","", "pal_", false);
        grdSubjectives.DataBind();
    }

    protected void grdSubjectives_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // This cast only works because BindGrid fills the grid with oMedicalPatientComplaints
            // items.
            oMedicalPatientComplaints complaint = (oMedicalPatientComplaints)e.Row.DataItem;
            Label lblId = (Label)e.Row.FindControl("lblId");
            lblId.Text = complaint.recId.ToString();
        }
    }

    public int SurfaceItemId
    {
        get
        {
            // Before the first set, the getter returns 0, which the rest of the control reads as
            // no patient.
            if (ViewState["surfaceItemId"] == null)
                return 0;
            return (int)ViewState["surfaceItemId"];
        }
        set
        {
            ViewState["surfaceItemId"] = value;
        }
    }
}
