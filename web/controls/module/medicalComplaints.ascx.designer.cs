public partial class controls_module_medicalComplaints
{
    protected global::System.Web.UI.WebControls.Panel pnlFull;

    protected global::System.Web.UI.WebControls.Repeater rptComplaintsFull;

    protected global::System.Web.UI.WebControls.Panel pnlAlt;

    protected global::System.Web.UI.WebControls.Repeater rptComplaintsAlt;

    protected global::System.Web.UI.WebControls.Panel pnlPatient;

    protected global::System.Web.UI.WebControls.RadioButtonList rblVisitReason;

    protected global::System.Web.UI.WebControls.Panel pnlPatientComplaints;

    protected global::System.Web.UI.WebControls.TextBox txtPatientComplaint;

    protected global::System.Web.UI.WebControls.Repeater rptComplaintsPatient;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl modComplaint;

    protected global::System.Web.UI.UpdatePanel upComplaintForm;

    protected global::System.Web.UI.WebControls.TextBox txtComplaint;

    protected global::System.Web.UI.WebControls.RadioButtonList rblComplaintAge;

    protected global::System.Web.UI.WebControls.RadioButtonList rblWorstTime;

    protected global::System.Web.UI.WebControls.RadioButtonList rblPainLevel;

    protected global::System.Web.UI.WebControls.CheckBoxList cblDiscomfortTypes;

    protected global::System.Web.UI.WebControls.RadioButtonList rblDiscomfortFrequency;

    protected global::System.Web.UI.WebControls.CheckBoxList cblDiscomfortIncrease;

    protected global::System.Web.UI.WebControls.CheckBoxList cblDiscomfortDecrease;

    protected global::System.Web.UI.WebControls.CheckBox chkIsInjuryRelated;

    protected global::System.Web.UI.WebControls.TextBox txtInjuryDetails;

    protected global::System.Web.UI.WebControls.CheckBox chkIsAccidentRelated;

    protected global::System.Web.UI.WebControls.TextBox txtSpinalInjuryDetails;

    protected global::System.Web.UI.WebControls.CheckBox chkOtherDrVisited;

    protected global::System.Web.UI.WebControls.TextBox txtOtherDrDetails;

    protected global::System.Web.UI.WebControls.CheckBox chkIsPastProblem;

    protected global::System.Web.UI.WebControls.TextBox txtPastProblemDetails;

    protected global::System.Web.UI.WebControls.CheckBox chkPastProblemTreated;

    protected global::System.Web.UI.WebControls.TextBox txtPastProblemTreatment;

    protected global::System.Web.UI.WebControls.TextBox txtPastProblemTreatmentAge;

    protected global::System.Web.UI.WebControls.TextBox txtPastProblemTreatmentProvider;

    protected global::System.Web.UI.WebControls.TextBox txtPastProblemTreatmentResults;

    protected global::System.Web.UI.WebControls.TextBox txtComplaintNotes;

    protected global::System.Web.UI.WebControls.RadioButtonList rblComplaintStatus;

    protected global::System.Web.UI.WebControls.Button btnSave;
}
