using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Web;

namespace framework_library
{
    /// <summary>
    /// Records the failures that the handlers catch. Each call appends one line to
    /// App_Data/errors.log under the web root (the current directory when not hosted).
    /// </summary>
    public static class exception
    {
        #region Fields
        private static readonly object logLock = new object();
        #endregion

        #region Methods
        /// <summary>
        /// Appends one tab-separated line: time, source, method, message, user.
        /// The user is the Session["user"] value (or 0) that the caller passes. Never throws.
        /// </summary>
        public static void HandleException(string source, string method, string message, object user)
        {
            try
            {
                string line = string.Join("\t", new string[]
                {
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    oneLine(source),
                    oneLine(method),
                    oneLine(message),
                    oneLine(describeUser(user))
                });

                string folder = Path.Combine(returnRootPath(), "App_Data");
                lock (logLock)
                {
                    if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "errors.log"), line + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // recording a failure must never raise another one
            }
        }

        /// <summary>
        /// The web root when hosted, otherwise the current directory.
        /// </summary>
        private static string returnRootPath()
        {
            string root = null;
            try
            {
                root = HttpRuntime.AppDomainAppPath;
            }
            catch (Exception)
            {
                root = null;
            }
            if (string.IsNullOrEmpty(root)) root = Directory.GetCurrentDirectory();
            return root;
        }

        /// <summary>
        /// "recId name" when the user object has those members (oUser), "none" for null,
        /// otherwise its text.
        /// </summary>
        private static string describeUser(object user)
        {
            if (user == null) return "none";

            Type type = user.GetType();
            PropertyInfo recId = type.GetProperty("recId");
            PropertyInfo name = type.GetProperty("name");
            if (recId == null && name == null) return user.ToString();

            string text = string.Empty;
            if (recId != null) text = Convert.ToString(recId.GetValue(user, null), CultureInfo.InvariantCulture);
            if (name != null) text = (text + " " + Convert.ToString(name.GetValue(user, null), CultureInfo.InvariantCulture)).Trim();
            return text;
        }

        /// <summary>
        /// Keeps each record on one line.
        /// </summary>
        private static string oneLine(string text)
        {
            if (text == null) return string.Empty;
            return text.Replace("\r", " ").Replace("\n", " ").Replace("\t", " ");
        }
        #endregion
    }
}
