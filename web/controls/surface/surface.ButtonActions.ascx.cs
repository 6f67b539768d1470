/*
 * Handles the clicks of the buttons on this form. One handler reads the clicked button's ID and
 * picks a case. The patient status button keeps its state in its own caption and CSS classes: each
 * click either writes a new sign-in log row or stamps a sign-out time on the newest row for the
 * current SurfaceAppItemId, through xData. All the other cases copy values between controls found
 * by ID under pnlSurfaceForm, from a source section such as patient, spouse, mother or father into
 * a target section. Some of those cases then refresh an UpdatePanel.
 */
using framework_business;
using framework_library;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
public partial class controls_surface_surface : ISurfaceBase
{
    #region EventHandlers
    /// <summary>
    /// Shared click handler for every button wired to it. It casts the sender, switches on its ID
    /// and runs one case. An ID that matches no case label falls through the switch and does
    /// nothing, so a new button only gets behaviour once a case with its exact ID is added. Nothing
    /// here checks the current page state before acting. A click always runs its case, even if the
    /// target fields already hold values, which are then overwritten.
    /// </summary>
    protected void surfaceButton_Click(object sender, EventArgs e)
    {
        // Direct cast, so a sender that is not a Button throws InvalidCastException before any
        // case runs. Only Button controls should be wired to this handler.
        var lButton = (Button)sender;
        
        // A C# string switch compares ordinally and is case-sensitive. Each label must match the
        // control ID exactly as the markup assigns it, including the capital or lowercase letters
        // inside the section prefixes.
        switch (lButton.ID)
        {
            #region PatientProfile
            // A two-state toggle with no stored flag of its own. The button's Text is the state.
            // ASP.NET keeps Button.Text in view state, so the caption set on one postback is what
            // the next click reads.
            case "PatientProfile_PatientStatus":
                // Exact text match. Only "Status: Pending" starts a visit. Any other caption,
                // "Status: In Progress" or anything else, takes the sign-out branch. Changing the
                // caption text in one place without the other would stop the toggle from ever
                // opening a log.
                if (lButton.Text == "Status: Pending")
                {
                    //add a log
                    var lrecord = new oMedicalPatientVisitLog();
                    // DateTime.Now is the web server's local clock, not UTC, so sign-in and
                    // sign-out times are comparable only while they come from servers on the same
                    // clock and time zone.
                    lrecord.signInDate = DateTime.Now;
                    // Ties the log row to the surface item this control is showing. The sign-out
                    // branch finds rows by this same value, so it must be set before the save, or
                    // the row can never be closed later.
                    lrecord.surfaceItemId = SurfaceAppItemId;

                    // The key name, the type, the trailing string argument and the false flag are
                    // the same here as in the lookup and update below. The row written here is
                    // read back and updated through those later calls with these same arguments,
                    // so changing one call's arguments alone would stop it from seeing rows saved
                    // by the others.
                    xData.SaveTyped("recId", typeof(oMedicalPatientVisitLog), lrecord, "pal_", false);

                    // The three class calls leave btn-success on and take btn-warning and
                    // btn-danger off, whatever classes the button had before. The colour follows
                    // the new state, even from a danger state set elsewhere.
                    lButton.AddCssClass("btn-success");
                    lButton.RemoveCssClass("btn-warning");
                    lButton.RemoveCssClass("btn-danger");
                    // Changing the caption is what moves the toggle. On the next click the check
                    // above fails, so the sign-out branch runs. The caption is set after the save,
                    // so it does not change if the save throws.
                    lButton.Text = "Status: In Progress";
                }
                else
                {
                    //add log
                    foreach (oMedicalPatientVisitLog loglistitem in xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", SurfaceAppItemId.ToString(), "signInDate DESC", "pal_", false))
                    {
                        // The query returns this item's log rows newest sign-in first, so the
                        // first pass of the loop holds the latest sign-in. Example: rows signed in
                        // at 09:00 and 11:00 arrive as 11:00 then 09:00, and only the 11:00 row
                        // gets the sign-out time. If the item has no rows at all, the body never
                        // runs and nothing is written, but the button below still switches back to
                        // Pending.
                        loglistitem.signOutDate = DateTime.Now;
                        // Updates by the row's recId, passed as a string, with the same type and
                        // arguments used to save it. The whole modified object is written back, so
                        // the signOutDate set above is what changes.
                        xData.UpdateTyped("recId", loglistitem.recId.ToString(), typeof(oMedicalPatientVisitLog), loglistitem, "pal_", false);
                        // The break leaves after the first row, so only the newest log is closed.
                        // Without it, every earlier row for this item would also get the current
                        // time, overwriting sign-out times already recorded.
                        break;
                    }
                    
                    // Mirror of the sign-in styling: btn-warning on, btn-success and btn-danger
                    // off. Together with the caption below, this returns the button to the state
                    // the first branch tests for.
                    lButton.AddCssClass("btn-warning");
                    lButton.RemoveCssClass("btn-success");
                    lButton.RemoveCssClass("btn-danger");
                    // Restoring the exact text the check above compares against means the next
                    // click opens a fresh log row instead of closing the same one again.
                    lButton.Text = "Status: Pending";
                }
                // Without this break the compiler rejects the fall into the next case, since C#
                // does not allow fall-through.
                break;
            #endregion
            #region copy button functions

            // Copies the patient's details into the person-responsible fields: title, names, ID,
            // date of birth, three phone numbers, email, six postal lines, six physical lines,
            // employer and occupation. Every control is found by ID with FindControl and cast
            // directly. A missing ID gives null and a NullReferenceException on the property
            // access, and a control of another type throws InvalidCastException. The title copies
            // SelectedIndex, a position in the list, not the value. If the patient list has its
            // third item selected (index 2), the target gets its own third item, so both lists
            // must hold items in the same order. An index of -1 clears the target's selection.
            case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromPatient":
                ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Title")).SelectedIndex;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_FirstNames")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_FirstNames")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Surname")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Surname")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_IDPassportNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_DateofBirth")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_DateofBirth")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_MobileNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_MobileNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneH")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneH")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneW")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneW")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_EmailAddress")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress1")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress1")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress2")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress2")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress3")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress3")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress4")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress4")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress5")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress5")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress6")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress6")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress1")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress1")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress2")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress2")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress3")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress3")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress4")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress4")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress5")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress5")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_PhysicalAddress6")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PhysicalAddress6")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmployerName")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_EmployerName")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Occupation")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Occupation")).Text;
                // No UpdatePanel refresh is requested in this case.
                break;
            // Spouse version of the person-responsible copy. It copies the same title, names, ID,
            // birth date, phones, email, employer and occupation, but no address lines. Its source
            // IDs spell the spouse prefix with a lowercase i ("ifapplicable"). The spouse address
            // and medical-aid cases further down use a capital I, and each spelling must match the
            // ID the form gives the controls it reads.
            case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromSpouse":
                ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Title")).SelectedIndex;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_FirstNames")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_FirstNames")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Surname")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Surname")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_IDPassportNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_DateofBirth")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_DateofBirth")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_MobileNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_MobileNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneH")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneH")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneW")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneW")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_EmailAddress")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmployerName")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_EmployerName")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Occupation")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Occupation")).Text;
                // Ends the spouse copy. Address lines already in the person-responsible fields are
                // left as they were.
                break;
            // Same eleven fields as the spouse copy, taken from the mother section. The title
            // again goes across by index, so the mother and person-responsible title lists need
            // matching item order.
            case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromMother":
                ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Title")).SelectedIndex;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_FirstNames")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_FirstNames")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Surname")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Surname")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_IDPassportNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_DateofBirth")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_DateofBirth")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_MobileNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_MobileNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneH")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneH")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneW")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneW")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_EmailAddress")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmployerName")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_EmployerName")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Occupation")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Occupation")).Text;
                // Ends the mother copy. Address fields in the target are left as they were.
                break;
            // Same eleven fields again, taken from the father section. Title by index, text fields
            // by Text, nothing else on the form touched.
            case "PatientInformation_PersonResponsibleforAccountPayment_CopyFromFather":
                ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Title")).SelectedIndex = ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Title")).SelectedIndex;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_FirstNames")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_FirstNames")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Surname")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Surname")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_IDPassportNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_DateofBirth")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_DateofBirth")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_MobileNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_MobileNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneH")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneH")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_TelephoneW")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneW")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_EmailAddress")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_EmployerName")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_EmployerName")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPayment_Occupation")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Occupation")).Text;
                // Ends the father copy. As with the other person-responsible copies, no panel
                // refresh is requested.
                break;
            // The emergency contact takes only six fields from the father: title, first names,
            // surname and the three phone numbers. ID number, birth date, email and work details
            // are not copied, because the target has no such controls in this case.
            case "PatientInformation_EmergencyContact_CopyFromFather":
                ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Title")).SelectedIndex = ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Title")).SelectedIndex;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_FirstNames")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_FirstNames")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Surname")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_Surname")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_MobileNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_MobileNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneH")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneH")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneW")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_FatherDetails_TelephoneW")).Text;
                // Ends the father-to-emergency copy.
                break;
            // Same six-field copy into the emergency contact, from the mother section.
            case "PatientInformation_EmergencyContact_CopyFromMother":
                ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Title")).SelectedIndex = ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Title")).SelectedIndex;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_FirstNames")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_FirstNames")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Surname")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_Surname")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_MobileNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_MobileNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneH")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneH")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneW")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_MotherDetails_TelephoneW")).Text;
                // Ends the mother-to-emergency copy.
                break;
            // Same six-field copy from the spouse section, using the lowercase-i spouse prefix
            // like the person-responsible spouse copy above.
            case "PatientInformation_EmergencyContact_CopyFromSpouse":
                ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Title")).SelectedIndex = ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Title")).SelectedIndex;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_FirstNames")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_FirstNames")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_Surname")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_Surname")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_MobileNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_MobileNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneH")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneH")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_EmergencyContact_TelephoneW")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsifapplicable_TelephoneW")).Text;
                // Ends the last of the person-responsible and emergency copies. None of them calls
                // Update on an UpdatePanel.
                break;

            // Here the addresses are single HtmlTextArea controls, read and written through Value
            // rather than TextBox.Text, so each whole multi-line address moves in one assignment.
            // The IDs use the capital-I spouse prefix. Update asks ASP.NET AJAX to send the spouse
            // panel's new markup back with this partial postback.
            case "PatientInformation_SpouseDetailsIfapplicable_CopyPatientAddress":
                ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_ResidentialAddress")).Value = ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress")).Value;
                ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_PostalAddress")).Value = ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress")).Value;
                ((UpdatePanel)this.pnlSurfaceForm.FindControl("upPatientInformation_SpouseDetailsIfapplicable")).Update();
                // Ends the spouse address copy.
                break;
            // Copies within one section: the patient's residential text area is written over the
            // patient's postal text area. Whatever postal address was there is lost. Then the
            // patient details panel is refreshed so the new value shows.
            case "PatientInformation_PatientDetails_CopyResidentialToPostal":
                ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress")).Value = ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress")).Value;
                ((UpdatePanel)this.pnlSurfaceForm.FindControl("upPatientInformation_PatientDetails")).Update();
                // Ends the residential-to-postal copy.
                break;
            // Fills the medical-aid main-member section from the patient: title, surname, first
            // names, ID, birth date, gender, three phones, email and both address text areas,
            // twelve controls in all. The title and gender dropdowns copy by index, so both
            // sections' lists need the same item order. The assignments are independent of one
            // another, so their order here does not matter. The section's UpdatePanel is refreshed
            // last, once every value is in place.
            case "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_CopyAllFromPatient":
                ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Title")).SelectedIndex = ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Title")).SelectedIndex;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Surname")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Surname")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_FirstNames")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_IDPassportNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_IDPassportNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_DateofBirth")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_DateofBirth")).Text;
                ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Gender")).SelectedIndex = ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Gender")).SelectedIndex;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_MobileNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_MobileNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneH")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneH")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneW")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneW")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmailAddress")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_EmailAddress")).Text;
                ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_ResidentialAddress")).Value = ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress")).Value;
                ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_PostalAddress")).Value = ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress")).Value;
                ((UpdatePanel)this.pnlSurfaceForm.FindControl("upPatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid")).Update();
                // Ends the patient-to-main-member copy. Employer and occupation are not copied
                // from the patient here.
                break;
            // Spouse version of the main-member copy, reading the capital-I spouse IDs. It copies
            // the same twelve controls as the patient version plus EmployerName, thirteen in all,
            // and refreshes the same panel at the end. A spouse with no title or gender selected
            // gives index -1, which clears the target's selection.
            case "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_CopyAllFromSpouse":
                ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Title")).SelectedIndex = ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Title")).SelectedIndex;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Surname")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Surname")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_FirstNames")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_IDPassportNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_IDPassportNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_DateofBirth")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_DateofBirth")).Text;
                ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Gender")).SelectedIndex = ((DropDownList)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Gender")).SelectedIndex;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_MobileNumber")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_MobileNumber")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneH")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_TelephoneH")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneW")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_TelephoneW")).Text;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmailAddress")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_EmailAddress")).Text;
                ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_ResidentialAddress")).Value = ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_ResidentialAddress")).Value;
                ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_PostalAddress")).Value = ((HtmlTextArea)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_PostalAddress")).Value;
                ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmployerName")).Text = ((TextBox)this.pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_EmployerName")).Text;
                ((UpdatePanel)this.pnlSurfaceForm.FindControl("upPatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid")).Update();
                // Ends the spouse-to-main-member copy and the last case of the switch.
                break;
                #endregion
        }
    }
    #endregion EventHandlers
}
