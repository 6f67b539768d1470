using System.Collections;
using System.Web;

namespace framework_business
{
    /// <summary>Site-wide look-ups: the practice's setup row and the current page's route values.</summary>
    public static class handler
    {
        #region Methods
        /// <summary>
        /// The setup row (pal_Setup, lowest recId), read fresh on every call; an empty oSetup (code "")
        /// when the table is empty. <paramref name="refresh"/> changes nothing (nothing is cached).
        /// </summary>
        public static oSetup ReturnSetup(bool refresh = false)
        {
            ArrayList rows = xData.GetTypedByCriteriaSpecific("recId", typeof(oSetup), "", "", "", "pal_", false);
            return rows.Count > 0 ? (oSetup)rows[0] : new oSetup();
        }

        /// <summary>The current page's route value of that name (e.g. "canvas-title"); "" when missing.</summary>
        public static string GetRoutedData(string key)
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.Request.RequestContext == null || context.Request.RequestContext.RouteData == null)
                return "";
            object value;
            if (!context.Request.RequestContext.RouteData.Values.TryGetValue(key, out value) || value == null)
                return "";
            return value.ToString();
        }
        #endregion
    }
}
