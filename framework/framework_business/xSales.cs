using System;

namespace framework_business
{
    /// <summary>
    /// Hands a sales contact to the sales module: the surface stores the result in
    /// Session["sales"] before it opens /pages/sales.
    /// </summary>
    public static class xSales
    {
        /// <summary>The contact's item: the surface item salesContactId, or null when it does not exist or is deleted.</summary>
        public static oSurfaceItem SetSalesContact(int salesContactId)
        {
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId,isDeleted", salesContactId + ",0", "", "pal_", false))
                return item;
            return null;
        }
    }
}
