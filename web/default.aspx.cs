using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// Home page with a plain sign-in STAND-IN: the first commit has no sign-in, but everything reads
/// Session["user"] (oUser). It lists the active users and signs in the one chosen, with no password.
/// </summary>
public partial class _default : Page
{
    #region Properties
    protected Panel pnlSignIn;
    protected DropDownList ddUsers;
    protected Button btnSignIn;
    protected Label lblUser;
    #endregion

    #region Events
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                ddUsers.DataSource = xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "isActive", "1", "name", "pal_", false);
                ddUsers.DataBind();
            }
            if (utils.verifySession("user")) lblUser.Text = "Signed in as " + ((oUser)Session["user"]).name;
        }
        catch (Exception exc)
        {
            exception.HandleException("home:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnSignIn_Click(object sender, EventArgs e)
    {
        try
        {
            ArrayList users = xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId,isActive", ddUsers.SelectedValue + ",1", "", "pal_", false);
            if (users.Count > 0) Session["user"] = users[0];
            Response.Redirect("/home", false);
        }
        catch (Exception exc)
        {
            exception.HandleException("home:", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
