/*
 * Signs in as seeded users and checks surface save actions, field actions, patient helpers and a
 * composite link on the running site. NewForm opens an empty form; a PostBack on a field runs its
 * field action on the server, and a Click on a save button stores the item, which ItemOf then
 * finds through a fresh value held in one of its fields. The mail tests note a UTC start time
 * before acting, then read .eml files from the site's pickup folder, decode their bodies and keep
 * those written since then that contain the expected text. A browser carries its page from call to
 * call, so each step works on the form the previous step left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using framework_business;
using Xunit;
using static tests.Browser;

namespace tests
{
    /// <summary>
    /// Surface actions and patient helpers, through the running site on the surfaces of
    /// db/seed_actions.sql: SurfaceActions (after-save action, field actions, composite link) and
    /// PatientActions (registration e-mail, copy from patient, visit status, patient type). Each test
    /// works on a new form or an item it saves itself (fresh values). E-mail lands as .eml files in the
    /// running site's web/App_Data/mail.
    /// </summary>
    public class SurfaceActionsTests
    {
        #region Seeded data (db/seed.sql, db/seed_actions.sql)

        /// <summary>
        /// Ids chosen in ddUsers on the home page: the admin drives most tests, and the registered
        /// and patient users drive the registration-mail tests.
        /// </summary>
        private const int AdminUserId = 8;
        private const int PatientUserId = 2;
        private const int RegisteredUserId = 3;
        /// <summary>
        /// Seeded surfaceFieldID values used to find an item's stored rows.
        /// </summary>
        private const int ReferenceFieldId = 410;
        private const int PatientSurnameFieldId = 438;
        private const int PostalAddressFieldId = 446;
        private const int EmailSentFieldId = 451;

        #endregion

        #region Helpers

        private static Browser SignedIn(int userId)
        {
            // Unlike the other sign-in helpers, this one does not check the greeting; it only
            // posts the chosen user.
            var browser = new Browser().Get("/home");
            browser.Click("btnSignIn", Values("ddUsers", userId.ToString()));
            return browser;
        }

        /// <summary>The surface's page with a new, empty form.</summary>
        private static Browser NewForm(Browser browser, string surface)
        {
            // Returns the same browser so callers can chain a Click or PostBack on the new form.
            return browser.Get("/pages/" + surface).PostBack("btnNew");
        }

        /// <summary>The value of the input named name (a text box's text).</summary>
        private static string Value(Browser browser, string name)
        {
            // Only input elements are matched, so a select's choice must be read another way (as
            // the Title check does).
            var node = browser.Document.DocumentNode.SelectSingleNode("//input[@name='" + browser.Name(name) + "']");
            return node == null ? null : WebUtility.HtmlDecode(node.GetAttributeValue("value", ""));
        }

        /// <summary>Whether the page holds an element whose id is or ends with id.</summary>
        private static bool Shows(Browser browser, string id)
        {
            // Relies on browser.Text returning null when no element's id is or ends with id.
            return browser.Text(id) != null;
        }

        private static bool IsDisabled(Browser browser, string name)
        {
            // Expects the input to be rendered; true when it carries a disabled attribute,
            // whatever its value.
            return browser.Document.DocumentNode.SelectSingleNode("//input[@name='" + browser.Name(name) + "']").Attributes.Contains("disabled");
        }

        /// <summary>The item whose field holds the text.</summary>
        private static int ItemOf(int fieldId, string text)
        {
            // Names and values are joined by commas, e.g. "410,Saved 3f2a9c0d1b4e"; Single expects
            // exactly one stored field row holding that text.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueChar", fieldId + "," + text, "", "pal_", false)
                .Cast<oSurfaceFieldData>().Single().surfaceItemId;
        }

        /// <summary>The postback target of the LinkButton in the table row that shows text.</summary>
        private static string RowLink(Browser browser, string text, string linkId)
        {
            // Takes the first row that contains both the text and a matching link, then returns
            // the target between the first two single quotes of its
            // javascript:__doPostBack('…','') href.
            var link = browser.Document.DocumentNode.SelectNodes("//tr[.//a[contains(@id,'" + linkId + "')]]")
                .First(r => WebUtility.HtmlDecode(r.InnerText).Contains(text)).SelectSingleNode(".//a[contains(@id,'" + linkId + "')]");
            var href = WebUtility.HtmlDecode(link.GetAttributeValue("href", ""));
            int start = href.IndexOf('\'') + 1;
            return href.Substring(start, href.IndexOf('\'', start) - start);
        }

        /// <summary>The running site's pickup folder: web/App_Data/mail above the working or the test directory.</summary>
        private static string MailFolder()
        {
            // Walks up parent by parent from the working directory, then from the base directory,
            // and stops at the first folder that holds web/web.config.
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppDomain.CurrentDomain.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "web", "web.config")))
                        return Path.Combine(dir.FullName, "web", "App_Data", "mail");
            // Reached only when neither walk finds the site.
            throw new DirectoryNotFoundException("web/App_Data/mail not found above " + Directory.GetCurrentDirectory());
        }

        /// <summary>The messages (decoded) written to the pickup folder since since that contain text.</summary>
        private static List<string> MailsContaining(string text, DateTime since)
        {
            string folder = MailFolder();
            // No folder yet means no mail has been written, so the result is empty.
            if (!Directory.Exists(folder)) return new List<string>();
            // Two seconds of slack below since keeps a message written just as the test started;
            // since is UTC, as is the write time it is compared with.
            return Directory.GetFiles(folder, "*.eml").Where(f => File.GetLastWriteTimeUtc(f) >= since.AddSeconds(-2))
                .Select(f => Body(File.ReadAllText(f))).Where(b => b.Contains(text)).ToList();
        }

        /// <summary>A message's headers and its body, decoded from quoted-printable or base64.</summary>
        private static string Body(string message)
        {
            // Headers and body are split at the first blank line; a message with none is returned
            // as it is.
            int split = message.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if (split < 0) return message;
            string headers = message.Substring(0, split), body = message.Substring(split + 4);
            // Whitespace, line breaks included, is stripped before base64 decoding, and the bytes
            // are read as UTF-8.
            if (Regex.IsMatch(headers, @"Content-Transfer-Encoding:\s*base64", RegexOptions.IgnoreCase))
                return headers + "\r\n" + Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(body, @"\s", "")));
            if (Regex.IsMatch(headers, @"Content-Transfer-Encoding:\s*quoted-printable", RegexOptions.IgnoreCase))
            {
                // Soft line breaks ("=" at a line end) are removed first, so words split across
                // lines join up again.
                body = body.Replace("=\r\n", "");
                var bytes = new List<byte>();
                for (int i = 0; i < body.Length; i++)
                {
                    // "=" plus two hex digits becomes one byte, e.g. "=C3=A9" gives bytes C3 A9,
                    // which decode as "é"; any other character is added as its own UTF-8 bytes.
                    if (body[i] == '=' && i + 2 < body.Length && Uri.IsHexDigit(body[i + 1]) && Uri.IsHexDigit(body[i + 2]))
                    {
                        bytes.Add(Convert.ToByte(body.Substring(i + 1, 2), 16));
                        i += 2;
                    }
                    else bytes.AddRange(Encoding.UTF8.GetBytes(body[i].ToString()));
                }
                // Headers are kept so callers can check lines such as "To:".
                return headers + "\r\n" + Encoding.UTF8.GetString(bytes.ToArray());
            }
            // Other transfer encodings are returned unchanged.
            return message;
        }

        #endregion

        #region After save

        [Fact]
        public void SurfaceSaveActionMailsTheAdminTheSavedItem()
        {
            string reference = Fresh("Saved");
            // Taken before the save so the mail filter only counts messages from this test.
            DateTime start = DateTime.UtcNow;
            using (var browser = SignedIn(AdminUserId))
            {
                // Saving a new item runs the surface's after-save action.
                NewForm(browser, "SurfaceActions").Click("SurfaceActions$btnSave", Values("Actions_Values_Reference", reference));
                Assert.Contains("your item was created successfully.", browser.Html);

                // The message names the saved item's id, which ItemOf finds through the fresh
                // reference.
                var mail = MailsContaining("saved item " + ItemOf(ReferenceFieldId, reference) + " of Surface Actions", start);
                // Exactly one message, addressed to the admin and linking to the surface's page.
                Assert.Single(mail);
                Assert.Contains("To: admin@localhost", mail[0]);
                Assert.Contains("/pages/SurfaceActions", mail[0]);
            }
        }

        [Fact]
        public void RegistrationMailIsSentOnceForARegisteringUser()
        {
            string surname = Fresh("Registered");
            DateTime start = DateTime.UtcNow;
            using (var browser = SignedIn(RegisteredUserId))
            {
                // The first save creates the patient and sends the registration mail.
                NewForm(browser, "PatientActions").Click("PatientActions$btnSave", Values("PatientInformation_PatientDetails_FirstNames", "Nomsa",
                    "PatientInformation_PatientDetails_Surname", surname));
                Assert.Contains("your item was created successfully.", browser.Html);
                // A second save updates the same item; the Single below shows that it sends
                // nothing more.
                browser.Click("PatientActions$btnSave");
                Assert.Contains("your item was updated successfully.", browser.Html);

                var mail = MailsContaining("Name: Nomsa " + surname, start);
                Assert.Single(mail);
                Assert.Contains("A new patient has registered.", mail[0]);
            }
        }

        [Fact]
        public void RegistrationMailIsSentOnceForAPatientsBubbledSave()
        {
            // A contact (a template's clone) saved in a new form makes the patient and bubbles
            // SaveParentSurfaceItem: the form is saved by SaveBubbleData, which sends the e-mail.
            string surname = Fresh("Bubbled"), kin = Fresh("Kin ");
            DateTime start = DateTime.UtcNow;
            using (var browser = SignedIn(PatientUserId))
            {
                NewForm(browser, "PatientActions");
                // The clone link in the template's "Next of kin" row posts the patient's names
                // along with it.
                browser.PostBack(RowLink(browser, "Next of kin", "lnkClone"), Values("PatientInformation_PatientDetails_FirstNames", "Sipho",
                    "PatientInformation_PatientDetails_Surname", surname));
                // The contact form's control names carry a numbered prefix; the regex captures it
                // from the name attribute, e.g. "PatientContacts3$", for the next click.
                string contact = Regex.Match(browser.Html, "\\$(PatientContacts\\d+\\$)Contact_ContactDetails_Name\"").Groups[1].Value;
                browser.Click(contact + "btnSave", Values(contact + "Contact_ContactDetails_Name", kin));
                int item = ItemOf(PatientSurnameFieldId, surname);
                // The patient's e-mail-sent field is stored as true after the bubbled save.
                Assert.True(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", item + "," + EmailSentFieldId, "", "pal_", false)
                    .Cast<oSurfaceFieldData>().Single().surfaceFieldValueBool);

                // A second contact of the same patient sends nothing more.
                browser.Click(contact + "btnCancel");
                browser.PostBack(RowLink(browser, kin, "lnkClone"));
                contact = Regex.Match(browser.Html, "\\$(PatientContacts\\d+\\$)Contact_ContactDetails_Name\"").Groups[1].Value;
                browser.Click(contact + "btnSave", Values(contact + "Contact_ContactDetails_Name", Fresh("Kin ")));
                Assert.Contains("your item was created successfully.", browser.Html);

                // Only one message for this patient despite two contact saves.
                var mail = MailsContaining("Name: Sipho " + surname, start);
                Assert.Single(mail);
                Assert.Contains("A new patient has registered.", mail[0]);
            }
        }

        #endregion

        #region Field actions

        [Fact]
        public void VatAgeAndGenderFillTheirFieldsWhenTheSourceChanges()
        {
            // Born on 15 March: typed day first, as the form shows dates.
            DateTime birth = new DateTime(DateTime.Today.Year - 30, 3, 15);
            // 30, less one while this year's 15 March has not been reached, e.g. on 1 February the
            // age is 29 and from 15 March it is 30.
            int years = 30 - (DateTime.Today < birth.AddYears(30) ? 1 : 0);
            // Invariant culture keeps the "/" separators literal whatever the machine's culture.
            string birthDate = birth.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            // A South African ID number: born 12 July 1985, sequence 0123 (female).
            string idNumber = "8507120123084";
            // Age from 12 July 1985 worked the same way: the year difference, less one before 12
            // July.
            int ageFromId = DateTime.Today.Year - 1985 - (DateTime.Today < new DateTime(DateTime.Today.Year, 7, 12) ? 1 : 0);
            using (var browser = SignedIn(AdminUserId))
            {
                NewForm(browser, "SurfaceActions");
                browser.PostBack("Actions_Values_Amount", Values("Actions_Values_Amount", "200"));
                // An amount of 200 gives "30.00"; clearing the amount gives "0.00".
                Assert.Equal("30.00", Value(browser, "Actions_Values_AmountVAT"));
                browser.PostBack("Actions_Values_Amount", Values("Actions_Values_Amount", ""));
                Assert.Equal("0.00", Value(browser, "Actions_Values_AmountVAT"));

                browser.PostBack("Actions_Values_BirthDate", Values("Actions_Values_BirthDate", birthDate));
                Assert.Equal(years.ToString(), Value(browser, "Actions_Values_AgeFromDate"));

                browser.PostBack("Actions_Values_IDNumber", Values("Actions_Values_IDNumber", idNumber));
                Assert.Equal(ageFromId.ToString(), Value(browser, "Actions_Values_AgeFromID"));
                Assert.Equal("Female", Value(browser, "Actions_Values_GenderFromID"));
            }
        }

        [Fact]
        public void CopyButtonCopiesTheSourceIntoTheField()
        {
            using (var browser = SignedIn(AdminUserId))
            {
                NewForm(browser, "SurfaceActions").Click("btnActions_Values_CopyOfReference", Values("Actions_Values_Reference", "REF-77"));
                Assert.Equal("REF-77", Value(browser, "Actions_Values_CopyOfReference"));
            }
        }

        [Fact]
        public void LookupThatWantsAReasonEnablesTheReasonBox()
        {
            using (var browser = SignedIn(AdminUserId))
            {
                NewForm(browser, "SurfaceActions");
                // The reason box is disabled until a visit type that asks for a reason is chosen.
                Assert.True(IsDisabled(browser, "reasonActions_Values_VisitType"));
                browser.PostBack("Actions_Values_VisitType", Values("Actions_Values_VisitType", "402"));     // Other
                Assert.False(IsDisabled(browser, "reasonActions_Values_VisitType"));
                // "x" is posted with the reason, yet switching back to the other type disables the
                // box and empties it.
                browser.PostBack("Actions_Values_VisitType", Values("Actions_Values_VisitType", "401", "reasonActions_Values_VisitType", "x"));  // Routine
                Assert.True(IsDisabled(browser, "reasonActions_Values_VisitType"));
                Assert.Equal("", Value(browser, "reasonActions_Values_VisitType"));
            }
        }

        [Fact]
        public void ShowHideFieldsAppearAndDisappearWithTheirSource()
        {
            using (var browser = SignedIn(AdminUserId))
            {
                NewForm(browser, "SurfaceActions");
                // A radio list: Referred By shows while Referred is Yes (nothing chosen yet: hidden).
                Assert.False(Shows(browser, "divToggleViewActions_Values_ReferredBy"));
                browser.PostBack("Actions_Values_Referred", Values("Actions_Values_Referred", "403"));       // Yes
                Assert.True(Shows(browser, "divToggleViewActions_Values_ReferredBy"));
                browser.PostBack("Actions_Values_Referred", Values("Actions_Values_Referred", "404"));       // No
                Assert.False(Shows(browser, "divToggleViewActions_Values_ReferredBy"));

                // A check-box group: Language shows while Interpreter is ticked, and is emptied when it goes.
                browser.PostBack("Actions_Values_Needs_406", Values("Actions_Values_Needs_406", "on", "Actions_Values_Language", "isiXhosa"));
                Assert.Equal("isiXhosa", Value(browser, "Actions_Values_Language"));
                // Unticking it hides Language; ticking again shows it, now empty.
                browser.PostBack("Actions_Values_Needs_406", Values("Actions_Values_Needs_406", null));
                Assert.False(Shows(browser, "divToggleViewActions_Values_Language"));
                browser.PostBack("Actions_Values_Needs_406", Values("Actions_Values_Needs_406", "on"));
                Assert.True(Shows(browser, "divToggleViewActions_Values_Language"));
                Assert.Equal("", Value(browser, "Actions_Values_Language"));

                // The injury-on-duty check box shows the form's employer group.
                const string injury = "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryonDuty";
                // Ticked then unticked first, so the hide step runs before the final tick shows
                // the group.
                browser.PostBack(injury, Values(injury, "on"));
                browser.PostBack(injury, Values(injury, null));
                Assert.False(Shows(browser, "divfPatientInformation_EmployerDetailsInjuryonDuty"));
                browser.PostBack(injury, Values(injury, "on"));
                Assert.True(Shows(browser, "divfPatientInformation_EmployerDetailsInjuryonDuty"));
            }
        }

        #endregion

        #region Patient helpers

        [Fact]
        public void CopyFromPatientFillsThePayerSection()
        {
            const string patient = "PatientInformation_PatientDetails_", payer = "PatientInformation_PersonResponsibleforAccountPayment_";
            // The patient's fields and values; each key's payer counterpart is the same name with
            // the payer prefix.
            var values = Values(patient + "Title", "2", patient + "FirstNames", "Thandi", patient + "Surname", "Mokoena", patient + "IDPassportNumber", "8001015009087",
                patient + "DateofBirth", "01/01/1980", patient + "MobileNumber", "0821234567", patient + "EmailAddress", "thandi@example.org",
                patient + "PostalAddress1", "PO Box 12", patient + "PhysicalAddress6", "8001", patient + "Occupation", "Teacher");
            using (var browser = SignedIn(AdminUserId))
            {
                // The adult's copy button (a form without a patient type is a child's).
                NewForm(browser, "PatientActions").PostBack("PatientType_PatientType_PatientType", Values("PatientType_PatientType_PatientType", "407"));
                browser.Click(payer + "CopyFromPatient", values);
                // Every text field is copied; Title is a select, so it is checked through its
                // selected option.
                foreach (var field in values.Keys.Where(k => k != patient + "Title"))
                    Assert.Equal(values[field], Value(browser, field.Replace(patient, payer)));
                Assert.Equal("2", browser.Document.DocumentNode.SelectSingleNode("//select[@name='" + browser.Name(payer + "Title") + "']/option[@selected]").GetAttributeValue("value", ""));
            }
        }

        [Fact]
        public void PatientStatusSignsTheVisitInAndOut()
        {
            string surname = Fresh("Visit");
            using (var browser = SignedIn(AdminUserId))
            {
                // A new patient saved with only a surname starts at "Status: Pending".
                NewForm(browser, "PatientActions").Click("PatientActions$btnSave", Values("PatientInformation_PatientDetails_Surname", surname));
                int item = ItemOf(PatientSurnameFieldId, surname);
                Assert.Equal("Status: Pending", Value(browser, "PatientProfile_PatientStatus"));

                // Clicking the status signs the visit in: the status becomes In Progress, and a
                // visit log row holds a recent sign-in time and no sign-out time (MinValue).
                browser.Click("PatientProfile_PatientStatus");
                Assert.Equal("Status: In Progress", Value(browser, "PatientProfile_PatientStatus"));
                var visit = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", item.ToString(), "", "pal_", false).Cast<oMedicalPatientVisitLog>().Single();
                Assert.True(visit.signInDate > DateTime.Now.AddMinutes(-5));
                Assert.Equal(DateTime.MinValue, visit.signOutDate);

                // opened again (view, then form), the visit is still in progress: the click signs it out
                browser.Get("/pages/PatientActions").Click("btnSearch", Values("txbSearchSurface", surname));
                // The view page shows the same status on its btnv-prefixed button.
                Assert.Equal("Status: In Progress", Value(browser.PostBack(RowLink(browser, surname, "lnkView")), "btnvPatientProfile_PatientStatus"));
                Assert.Equal("Status: In Progress", Value(browser.PostBack("btnEdit"), "PatientProfile_PatientStatus"));
                // Clicking again signs the visit out and returns the status to Pending.
                browser.Click("PatientProfile_PatientStatus");
                Assert.Equal("Status: Pending", Value(browser, "PatientProfile_PatientStatus"));
                visit = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", item.ToString(), "", "pal_", false).Cast<oMedicalPatientVisitLog>().Single();
                // The sign-out time is not earlier than the sign-in time.
                Assert.True(visit.signOutDate >= visit.signInDate);
            }
        }

        [Fact]
        public void ChildPatientSeesTheChildFields()
        {
            using (var browser = SignedIn(AdminUserId))
            {
                NewForm(browser, "PatientActions").PostBack("PatientType_PatientType_PatientType", Values("PatientType_PatientType_PatientType", "408"));   // Child
                // The child type shows the child-only fields and the mother's section and hides
                // the e-mail address.
                Assert.True(Shows(browser, "srtPatientInformation_PatientDetails_BirthWeightkg"));
                Assert.True(Shows(browser, "divfPatientInformation_MotherDetails"));
                Assert.False(Shows(browser, "srtPatientInformation_PatientDetails_EmailAddress"));

                // Switching to the adult type reverses all three.
                browser.PostBack("PatientType_PatientType_PatientType", Values("PatientType_PatientType_PatientType", "407"));                           // Adult
                Assert.False(Shows(browser, "srtPatientInformation_PatientDetails_BirthWeightkg"));
                Assert.False(Shows(browser, "divfPatientInformation_MotherDetails"));
                Assert.True(Shows(browser, "srtPatientInformation_PatientDetails_EmailAddress"));
            }
        }

        [Fact]
        public void EditFromTheViewShowsTheAgeFromTheDateOfBirth()
        {
            string surname = Fresh("Age");
            using (var browser = SignedIn(AdminUserId))
            {
                // Born 1 January forty years ago, so the age is 40 on any day of this year.
                NewForm(browser, "PatientActions").Click("PatientActions$btnSave", Values("PatientInformation_PatientDetails_Surname", surname,
                    "PatientInformation_PatientDetails_DateofBirth", "01/01/" + (DateTime.Today.Year - 40)));
                // a postal address (numbered parts) stored empty
                var postal = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", ItemOf(PatientSurnameFieldId, surname) + "," + PostalAddressFieldId, "", "pal_", false)
                    .Cast<oSurfaceFieldData>().Single();
                // The postal address is blanked straight in the database before the item is
                // reopened.
                postal.surfaceFieldValueChar = "";
                xData.SaveTyped("recId", typeof(oSurfaceFieldData), postal, "pal_", false);
                browser.Get("/pages/PatientActions").Click("btnSearch", Values("txbSearchSurface", surname));
                // Opening from the view and then editing must still show the age computed from the
                // date of birth.
                browser.PostBack(RowLink(browser, surname, "lnkView")).PostBack("btnEdit");
                Assert.Equal("40", Value(browser, "PatientInformation_PatientDetails_Age"));
            }
        }

        #endregion

        #region Navigation

        [Fact]
        public void CompositeLinkOpensTheItemOnItsCanvasPage()
        {
            string reference = Fresh("Composite");
            using (var browser = SignedIn(AdminUserId))
            {
                NewForm(browser, "SurfaceActions").Click("SurfaceActions$btnSave", Values("Actions_Values_Reference", reference));
                browser.Get("/pages/SurfaceActions").Click("btnSearch", Values("txbSearchSurface", reference));
                // The composite field's link in the search result row opens the item.
                browser.PostBack(RowLink(browser, reference, "Actions_Values_Open"));
                // The browser lands on the surface's canvas page, which shows the item's
                // reference.
                Assert.EndsWith("/pages/SurfaceActions", browser.Url);
                Assert.Equal(reference, browser.Text("lblvActions_Values_Reference"));
            }
        }

        #endregion
    }
}
