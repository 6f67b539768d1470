using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class controls_module_medicalListings : System.Web.UI.UserControl, framework_business.ISurfaceControlBase
{

    #region Methods

    /// <summary>
    /// Parses "id_score" pairs separated by ';' into the boxes named listingScore1 to
    /// listingScore30. Boxes are cleared first so that ids missing from the value show as empty.
    /// </summary>
    public void ReloadControl(oSurfaceFieldData controlFieldData, bool alternateView = false)
    {
        try
        {
            // Clear all boxes
            this.ClearAllBoxes();

            // 15_3; 20_2; 21_3 etc... 
            var fieldValue = controlFieldData.surfaceFieldValueChar;

            // listingScore is declared outside the loop, so a pair with no '_' reuses the previous
            // pair's score.
            var listingId = string.Empty;
            var listingScore = string.Empty;

            foreach (string strScore in fieldValue.Split(';'))
            {
                // listingId(15)_listingValue(3)
                var scores = strScore.Split('_');
                listingId = scores[0];
                if (scores.Count() > 1)
                    listingScore = scores[1];

                // Find the text box based on the naming convention.
                TextBox txt = (TextBox)this.FindControl("listingScore" + listingId);
                // Ids with no matching box, such as those above 30 or non-numeric ones, are
                // ignored.
                if (txt != null)
                    txt.Text = listingScore;
            }

            // Update the text boxes colors
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "UpdateColors", "UpdateColors(0);", true);
        }
        catch (Exception e)
        {
            framework_library.exception.HandleException("listings:", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// This method will loop through all listing text boxes and clear them out
    /// </summary>
    private void ClearAllBoxes()
    {
        // Loop through all listing text boxes... [1-30]
        for (int i = 1; i <= 30; i++)
        {
            // Dynamically find the text box based on naming convention.
            TextBox txt = (TextBox)this.FindControl("listingScore" + i);
            if (txt != null)
                txt.Text = "";
        }
    }

    /// <summary>
    /// Writes non-empty boxes as "i_text" joined by ';'. With boxes 3 and 5 filled, this gives
    /// ";3_x;5_y", because only box 1 skips the leading ';'. The reader's split then yields an
    /// empty first entry, which matches no box.
    /// </summary>
    public void SaveControlData(ref oSurfaceFieldData _surfaceFieldData)
    {
        try
        {
            var strFieldValueListing = string.Empty;

            // Loop through each listing and get the value...
            for (int i = 1; i <= 30; i++)
            {
                // Dynamically find the text box based on naming convention.
                TextBox txt = (TextBox)this.FindControl("listingScore" + i);

                // Listing_X_LISTING_VALUE; (Delimited by ; for each listing)
                if (txt != null && txt.Text != "") // valid listing value, lets store it
                    if (i == 1)
                        strFieldValueListing += i.ToString() + "_" + txt.Text;
                    else
                        strFieldValueListing += ";" + i.ToString() + "_" + txt.Text;
            }

            // If every box is empty, the stored value is an empty string.
            _surfaceFieldData.surfaceFieldValueChar = strFieldValueListing;

            // Update the text boxes colors
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "UpdateColors", "UpdateColors(0);", true);
        }
        catch (Exception e)
        {
            framework_library.exception.HandleException("listings:", System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message, Session["user"]);
            this.Response.Redirect("/error", false);
        }
    }

    #endregion

    #region Postbacks
    protected void Page_Init(object sender, EventArgs e)
    {
    }

    protected void Page_Load(object sender, EventArgs e)
    {
    }
    #endregion
}
