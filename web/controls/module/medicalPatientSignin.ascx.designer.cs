public partial class controls_module_medicalPatientSignin
{
    protected global::System.Web.UI.WebControls.Label lblResult;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divResult;

    protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;

    protected global::System.Web.UI.WebControls.TextBox txtMobileNumber;

    protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;

    protected global::System.Web.UI.WebControls.TextBox txtDoB;

    protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;

    protected global::System.Web.UI.WebControls.Panel pnlLogin;

    protected global::System.Web.UI.WebControls.Button btnLogin;

    protected global::System.Web.UI.WebControls.Panel pnlSignIn;

    protected global::System.Web.UI.WebControls.Label lblSubjectives;

    protected global::System.Web.UI.WebControls.GridView grdSubjectives;

    protected global::System.Web.UI.HtmlControls.HtmlTextArea txtNote;

    protected global::System.Web.UI.WebControls.Button btnSave;

    protected global::System.Web.UI.WebControls.Panel pnlSubjectives;

    protected global::System.Web.UI.WebControls.Label lblFinal;

    protected global::System.Web.UI.UpdatePanel upLogin;
}
