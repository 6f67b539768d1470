using System;
using System.Configuration;
using System.IO;
using System.Net.Mail;
using System.Web;

namespace framework_business
{
    /// <summary>
    /// Outgoing e-mail. There is no mail server: each message is written as an .eml file into the
    /// pickup directory named by the appSetting "mailPickupDirectory" (relative to the web root,
    /// or absolute).
    /// </summary>
    public static class communication
    {
        #region Methods
        /// <summary>
        /// Sends the message (From: email.fromAddress, else the appSetting "from"; Bcc:
        /// email.bccAddress, else the appSetting "bcc", none when both are empty; To:
        /// email.toAddress; HTML body email.Body). <paramref name="attachment"/> is the path of a
        /// file to attach, "" for none. True when the message was written; false (and the failure
        /// logged) otherwise.
        /// </summary>
        public static bool SendAnEmail(oEmail email, string attachment)
        {
            try
            {
                string from = FirstNonEmpty(email.fromAddress, ConfigurationManager.AppSettings["from"]);
                string bcc = FirstNonEmpty(email.bccAddress, ConfigurationManager.AppSettings["bcc"]);

                using (var message = new MailMessage())
                {
                    message.From = new MailAddress(from);
                    message.To.Add(email.toAddress);
                    if (bcc != "") message.Bcc.Add(bcc);
                    message.Body = email.Body ?? "";
                    message.IsBodyHtml = true;
                    if (!string.IsNullOrEmpty(attachment)) message.Attachments.Add(new Attachment(attachment));

                    using (var client = new SmtpClient())
                    {
                        client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        client.PickupDirectoryLocation = PickupDirectory();
                        client.Send(message);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                framework_library.exception.HandleException("communication:", "SendAnEmail", ex.Message, 0);
                return false;
            }
        }
        #endregion

        #region Helpers
        /// <summary>The appSetting "mailPickupDirectory" as a full path (created when missing).</summary>
        private static string PickupDirectory()
        {
            string setting = ConfigurationManager.AppSettings["mailPickupDirectory"];
            if (string.IsNullOrEmpty(setting)) setting = "App_Data/mail";
            string root = HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
            string path = Path.IsPathRooted(setting) ? setting : Path.Combine(root, setting);
            path = Path.GetFullPath(path);
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            return path;
        }

        private static string FirstNonEmpty(string value, string fallback)
        {
            if (!string.IsNullOrEmpty(value)) return value;
            return fallback ?? "";
        }
        #endregion
    }
}
