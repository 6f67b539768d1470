public partial class controls_module_medicalSubjectives
{
    protected global::System.Web.UI.WebControls.PlaceHolder HtmlChartHolder;

    protected global::System.Web.UI.WebControls.GridView grdSubjectives;
}
