/*
 * Reacts to a new selection in a radio button list on the surface form. It looks up the chosen
 * option's record to decide whether the paired reason box and its validator are active. For the
 * injury-on-duty question it also shows either the employer details section or the medical aid
 * section and refreshes their update panels. Errors are logged with the session user and sent to
 * the error page.
 */
using framework_business;
using framework_library;
using System;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class controls_surface_surface : ISurfaceBase
{
    #region "Delegates"

    #region "RadioButton & RadioButtonList Events"

    protected void surfaceRadioButtonList_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            RadioButtonList ctrlRadioButtonList = (RadioButtonList)sender;

            string id = ctrlRadioButtonList.ID;
            string optionText = ctrlRadioButtonList.SelectedItem.Text.ToString();

            // The reason box is found by the convention "reason" plus the list's ID within the
            // list's parent, and it is used without a null check, so every list wired here needs
            // that sibling box.
            TextBox reason = (TextBox)ctrlRadioButtonList.Parent.FindControl("reason" + id);

            RequiredFieldValidator reasonValidator = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + id);

            string lookupId = ctrlRadioButtonList.SelectedItem.Value;
            // The lookup matches records whose recId equals the selected value; with no match the
            // loop body is skipped and the reason box keeps its current state.
            foreach (oSurfaceLookup item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", lookupId, "", "pal_", false))
            {
                if (item.wantsReason)
                {
                    reason.Enabled = true;

                    if (reasonValidator != null)
                    {
                        // The validator is pointed at the reason box before it is enabled, so the
                        // required check applies to the right input.
                        reasonValidator.ControlToValidate = reason.ID;
                        reasonValidator.Enabled = true;
                    }

                    reason.Focus();
                }
                else
                {
                    // The text is cleared as well as disabled, so an old reason does not stay with
                    // an option that takes none.
                    reason.Text = "";
                    reason.Enabled = false;

                    if (reasonValidator != null)
                        reasonValidator.Enabled = false;
                }

                #region FIRST
                // Matched case-insensitively through ToLower.
                if (id.ToLower() == "patientinformation_personresponsibleforaccountpaymentmainmemberofmedicalaid_injuryonduty")
                {
                    // Employer Details: Injury on Duty
                    Control fEmployerDetailsInjuryonDuty = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                    if (fEmployerDetailsInjuryonDuty != null)
                        fEmployerDetailsInjuryonDuty.Visible = (optionText == "Yes");

                    UpdatePanel upEmployerDetailsInjuryonDuty = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                    if (upEmployerDetailsInjuryonDuty != null)
                        upEmployerDetailsInjuryonDuty.Update();

                    // Medical Aid if applicable: Scheme Name 
                    if (optionText == "Yes")
                    {
                        // The list must contain an item with exactly this text, because
                        // FindByText's result is used without a check.
                        DropDownList medicalAidIfapplicableSchemeName = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_MedicalAidIfapplicable_MedicalAidSchemeName");
                        if (medicalAidIfapplicableSchemeName != null)
                            medicalAidIfapplicableSchemeName.SelectedValue = medicalAidIfapplicableSchemeName.Items.FindByText("Workmans Compensation Accident").Value;
                    }

                    Control fMedicalAidIfapplicable = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                    if (fMedicalAidIfapplicable != null)
                        fMedicalAidIfapplicable.Visible = (optionText == "No");

                    UpdatePanel upMedicalAidIfapplicable = (UpdatePanel)pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                    if (upMedicalAidIfapplicable != null)
                        upMedicalAidIfapplicable.Update();
                }
                #endregion
            }
            SetToggleViewActionVisibilityRadioButtonList(ctrlRadioButtonList);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            // Passing false redirects without ending the response at once.
            this.Response.Redirect("/error", false);
        }
    }
    #endregion
    #endregion
}
