using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace framework_library
{
    /// <summary>
    /// Adds and removes single classes in a web control's CssClass list.
    /// </summary>
    public static class webControlsExtensions
    {
        #region Methods
        /// <summary>
        /// Adds the class once; a class already present is left as it is.
        /// </summary>
        public static void AddCssClass(this WebControl control, string cssClass)
        {
            if (control == null || string.IsNullOrWhiteSpace(cssClass)) return;

            List<string> classes = splitClasses(control.CssClass);
            foreach (string one in splitClasses(cssClass))
            {
                if (!classes.Contains(one)) classes.Add(one);
            }
            control.CssClass = string.Join(" ", classes);
        }

        /// <summary>
        /// Removes every occurrence of the class and keeps the others in their order.
        /// </summary>
        public static void RemoveCssClass(this WebControl control, string cssClass)
        {
            if (control == null || string.IsNullOrWhiteSpace(cssClass)) return;

            List<string> classes = splitClasses(control.CssClass);
            foreach (string one in splitClasses(cssClass))
            {
                classes.RemoveAll(c => c == one);
            }
            control.CssClass = string.Join(" ", classes);
        }

        private static List<string> splitClasses(string cssClass)
        {
            return new List<string>((cssClass ?? string.Empty).Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }
        #endregion
    }
}
