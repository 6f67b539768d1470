using System;

namespace framework_business
{
    /// <summary>
    /// Hands a debtor's account to the enquiry module: the surface stores the result in
    /// Session["account"] before it opens /pages/enquiry (or reloads an embedded enquiry control).
    /// </summary>
    public static class xDebtors
    {
        /// <summary>
        /// The account's item: the surface item itemId of surface surfaceId, or null when it does
        /// not exist, is deleted, or (for a Client user, who sees only the items they created, as in
        /// the surface grid) was not created by the user.
        /// </summary>
        public static oSurfaceItem SetAccountItem(int itemId, int surfaceId, oUser user)
        {
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId,surfaceId,isDeleted", itemId + "," + surfaceId + ",0", "", "pal_", false))
            {
                if (user != null && user.userType == pNums.UserType.Client.GetHashCode() && item.createdBy != user.recId)
                    return null;
                return item;
            }
            return null;
        }
    }
}
