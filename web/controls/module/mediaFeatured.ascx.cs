/*
 * Binds a repeater of media records on the first load of the page. The records come from a
 * data-layer query given the criteria fields isActive and isFeatured, the values 1 and 1, and the
 * ordering dateAdded DESC. Errors are logged together with the session user. The browser is then
 * sent to /error without ending the current response.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_library;
using framework_business;

public partial class controls_module_mediaFeatured : System.Web.UI.UserControl
{

    #region Methods
    private void BindFeatured()
    {
        try
        {
            ArrayList al = framework_business.xData.GetTypedByCriteriaSpecific("recId", typeof(oMedia), 
                "isActive,isFeatured", "1,1", "dateAdded DESC", "pal_", false);
            rptMediaPreview.DataSource = al;
            rptMediaPreview.DataBind();
        }
        catch (Exception e)
        {
            framework_library.exception.HandleException("featured products:", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }
    #endregion

    #region Events
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Binding happens only on the first request, so postbacks do not query the data layer
            // again.
            if (!this.Page.IsPostBack)
            {
                BindFeatured();
            }
        }
        catch (Exception exc)
        {
            framework_library.exception.HandleException("featured products:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }
    #endregion
}
