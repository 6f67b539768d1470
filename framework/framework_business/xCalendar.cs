using System.Collections;
using System.Linq;

namespace framework_business
{
    /// <summary>Look-ups of the calendar event editor.</summary>
    public static class xCalendar
    {
        #region Methods
        /// <summary>
        /// The oUser rows whose recIds are in <paramref name="userIds"/> (a comma list, as kept in
        /// oCalendarEvent.users), ordered by recId; empty when the list is empty. The calendar id
        /// does not narrow the result: users are not stored per calendar.
        /// </summary>
        public static ArrayList GetUsersForCalendar(int calendarId, string userIds)
        {
            string[] ids = (userIds ?? "").Split(',').Select(s => s.Trim()).Where(s => s != "").ToArray();
            if (ids.Length == 0) return new ArrayList();
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", "~()" + string.Join("|", ids), "recId", "pal_", false);
        }
        #endregion
    }
}
