public partial class controls_module_mediaFeatured
{
    protected global::System.Web.UI.WebControls.Repeater rptMediaPreview;
}
