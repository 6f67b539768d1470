/*
 * Exercises the sign-in, featured-media and calendar-event screens through a Browser against the
 * running site, then reads the stored rows back with xData to check what each action saved. Every
 * test makes its own names with Fresh and later finds its rows by them, often with Single, so
 * exactly one match is expected. The helpers turn a control id into its posted name with
 * browser.Name and search the parsed HTML for that name. A Browser carries its page state from one
 * call to the next, so the order of Get, PostBack and Click inside a test matters; the calendar
 * tests first post a change or an upload, then save, and then read the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using framework_business;
using HtmlAgilityPack;
using Xunit;
using static tests.Browser;

namespace tests
{
    /// <summary>
    /// The module screens hosted by the canvas page (/pages/signin, /pages/medicalPatientSignin,
    /// /pages/mediaFeatured, /pages/calendarEvent), driven through the running site and read back
    /// from the database (db/seed_screens.sql has their rows). Each test keys its rows off a fresh
    /// name, so tests never see each other's data and can run again on the same database.
    /// </summary>
    public class ModuleScreensTests
    {
        #region Seeded data (db/seed_screens.sql, db/seed.sql)

        /// <summary>
        /// Patient number, mobile number and date of birth that both sign-in theories log in with;
        /// each page is paired with the number box it asks for.
        /// </summary>
        private const string PatientNumber = "1000";
        private const string MobileNumber = "0821234567";
        private const string DateOfBirth = "14/02/1980";
        /// <summary>
        /// StaffUserId is the value chosen in ddUsers on the home page; StaffUserName is expected
        /// in the "Signed in as" text and at the start of a saved note's title.
        /// </summary>
        private const int StaffUserId = 7;
        private const string StaffUserName = "staff";
        /// <summary>
        /// PatientUserId is written to and read from an event's users value; PatientUserName is
        /// what the calendar page must show for that attendee.
        /// </summary>
        private const int PatientUserId = 2;
        private const string PatientUserName = "patient";

        #endregion

        #region Helpers

        /// <summary>
        /// Appends the first 12 of the 32 hex digits of a dashless Guid, e.g. "Older 3f2a9c0d1b4e",
        /// so a later lookup by this name finds only the rows this test made.
        /// </summary>
        private static string Fresh(string prefix)
        {
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>A browser signed in as the staff user through the home page's sign-in stand-in.</summary>
        private static Browser SignedIn()
        {
            // Signs in on /home and asserts the greeting before returning the same browser, so the
            // pages it then opens run as the staff user; the attachment and note tests rely on
            // this for userIdSaved and note titles.
            var browser = new Browser().Get("/home");
            browser.Click("btnSignIn", Values("ddUsers", StaffUserId.ToString()));
            Assert.Contains("Signed in as " + StaffUserName, browser.Html);
            return browser;
        }

        private static HtmlNode Field(Browser browser, string id)
        {
            // Matches on the name attribute rather than the id, so it finds inputs, selects and
            // buttons alike; null means the control is not rendered, which tests use to assert
            // that a button is absent.
            return browser.Document.DocumentNode.SelectSingleNode("//*[@name='" + browser.Name(id) + "']");
        }

        private static string Value(Browser browser, string id)
        {
            var node = Field(browser, id);
            // Null when the field is missing, "" when it has no value attribute, otherwise the
            // HTML-decoded value.
            return node == null ? null : WebUtility.HtmlDecode(node.GetAttributeValue("value", ""));
        }

        private static string[] Options(Browser browser, string id)
        {
            // Decoded, trimmed text of each option in page order, so callers can compare display
            // names and positions.
            return Field(browser, id).SelectNodes("option").Select(o => WebUtility.HtmlDecode(o.InnerText).Trim()).ToArray();
        }

        private static string Selected(Browser browser, string id)
        {
            // The value (not the text) of the option marked selected; null when none carries the
            // attribute.
            var option = Field(browser, id).SelectSingleNode("option[@selected]");
            return option == null ? null : option.GetAttributeValue("value", "");
        }

        /// <summary>The postback target of the LinkButton in the table row that shows text.</summary>
        private static string RowLink(Browser browser, string text, string linkId)
        {
            // Takes the first table row that contains both a matching link and the text, then the
            // link inside that row, so a name that occurs in several rows resolves to the topmost
            // one.
            var link = browser.Document.DocumentNode.SelectNodes("//tr[.//a[contains(@id,'" + linkId + "')]]")
                .First(r => WebUtility.HtmlDecode(r.InnerText).Contains(text)).SelectSingleNode(".//a[contains(@id,'" + linkId + "')]");
            // A LinkButton's href has the form javascript:__doPostBack('target',''); the part
            // between the first two single quotes is returned, e.g.
            // "ucEventType$gv$ctl02$lnkDeactivate".
            var href = WebUtility.HtmlDecode(link.GetAttributeValue("href", ""));
            int start = href.IndexOf('\'') + 1;
            return href.Substring(start, href.IndexOf('\'', start) - start);
        }

        private static oCalendarEvent EventBySubject(string subject)
        {
            // Single throws on zero or several rows, so calling this also checks that exactly one
            // event with the fresh subject exists.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "subject", subject, "", "pal_", false).Cast<oCalendarEvent>().Single();
        }

        private static Tuple<string, byte[]> File(string name, string text)
        {
            // Pairs a file name with its UTF-8 bytes; tests pass it in a dictionary keyed by the
            // upload control's id.
            return Tuple.Create(name, Encoding.UTF8.GetBytes(text));
        }

        #endregion

        #region Sign-in (signin, medicalPatientSignin)

        /// <summary>
        /// Each case runs the same checks on one of the two sign-in pages with the number box that
        /// page asks for.
        /// </summary>
        [Theory]
        [InlineData("signin", "txtPatientNumber", PatientNumber)]
        [InlineData("medicalPatientSignin", "txtMobileNumber", MobileNumber)]
        public void SignInFindsThePatientAndListsOnePainLevelPerActiveComplaint(string page, string numberBox, string number)
        {
            using (var browser = new Browser().Get("/pages/" + page))
            {
                // Posts the number and the seeded date of birth to the login button.
                browser.Click("btnLogin", Values(numberBox, number, "txtDoB", DateOfBirth));

                // A row counts as a complaint when it holds a pain-level radio list; its first
                // cell is the complaint text, sorted so the comparison does not depend on the
                // order of the rows.
                var rows = browser.Document.DocumentNode.SelectNodes("//tr[.//input[contains(@name,'$rblPainLevel')]]");
                Assert.NotNull(rows);
                var complaints = rows.Select(r => WebUtility.HtmlDecode(r.SelectSingleNode("td").InnerText).Trim()).OrderBy(c => c).ToArray();
                Assert.Equal(new[] { "Lower back pain", "Neck stiffness" }, complaints);
                Assert.DoesNotContain("Patient not found", browser.Html);
                // After a successful sign-in the login button is no longer rendered.
                Assert.Null(Field(browser, "btnLogin"));
            }
        }

        [Theory]
        [InlineData("signin", "txtPatientNumber", PatientNumber)]
        [InlineData("medicalPatientSignin", "txtMobileNumber", MobileNumber)]
        public void SignInWithAWrongDateOfBirthSaysPatientNotFound(string page, string numberBox, string number)
        {
            using (var browser = new Browser().Get("/pages/" + page))
            {
                // The date is one day after the seeded date of birth, so the number alone does not
                // sign the patient in.
                browser.Click("btnLogin", Values(numberBox, number, "txtDoB", "15/02/1980"));

                Assert.Equal("Patient not found", browser.Text("lblResult"));
                // A failed sign-in renders no pain-level inputs.
                Assert.Null(browser.Document.DocumentNode.SelectSingleNode("//input[contains(@name,'$rblPainLevel')]"));
            }
        }

        [Theory]
        [InlineData("signin", "txtPatientNumber", PatientNumber)]
        [InlineData("medicalPatientSignin", "txtMobileNumber", MobileNumber)]
        public void SavedSubjectivesAreAVisitWithOneScorePerComplaint(string page, string numberBox, string number)
        {
            using (var browser = new Browser().Get("/pages/" + page))
            {
                browser.Click("btnLogin", Values(numberBox, number, "txtDoB", DateOfBirth));
                // Each complaint gets its own score so the saved rows can show which score went
                // with which complaint.
                var scores = new Dictionary<string, string> { { "Lower back pain", "7" }, { "Neck stiffness", "3" } };
                var values = new Dictionary<string, string>();
                foreach (var row in browser.Document.DocumentNode.SelectNodes("//tr[.//input[contains(@name,'$rblPainLevel')]]"))
                {
                    string complaint = WebUtility.HtmlDecode(row.SelectSingleNode("td").InnerText).Trim();
                    // The radio inputs of one list share a name, so posting that name with "7"
                    // selects score 7 for that row's complaint; a complaint missing from scores
                    // throws KeyNotFoundException.
                    values[row.SelectSingleNode(".//input[contains(@name,'$rblPainLevel')]").GetAttributeValue("name", "")] = scores[complaint];
                }
                // The fresh note is the only key that finds this visit among the visits earlier
                // runs saved.
                string note = Fresh("Slept badly");
                values["txtNote"] = note;
                browser.Click("btnSave", values);

                // A successful save writes the script that opens the final modal into the page.
                Assert.Contains("$('#modFinal').modal('show')", browser.Html);
                // The visit is found through its note, and its sign-in time must fall within the
                // last ten minutes.
                var visit = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "note", note, "", "pal_", false).Cast<oMedicalPatientVisitLog>().Single();
                Assert.True(visit.signInDate > DateTime.Now.AddMinutes(-10));
                // Complaints of the visit's surface item, keyed by recId, so each saved
                // subjective's complaintId can be turned back into complaint text.
                var complaints = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientComplaints), "surfaceItemId", visit.surfaceItemId.ToString(), "", "pal_", false)
                    .Cast<oMedicalPatientComplaints>().ToDictionary(c => c.recId, c => c.complaint);
                // Subjectives of this visit as complaint text → score; sorting both sides by key
                // compares the pairs regardless of the order in which rows were stored.
                var saved = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientSubjectivesLog), "visitLogId", visit.recId.ToString(), "", "pal_", false)
                    .Cast<oMedicalPatientSubjectivesLog>().ToDictionary(s => complaints[s.complaintId], s => s.score.ToString());
                // Equal pairs also mean one subjective per complaint, since ToDictionary throws on
                // a repeated complaint.
                Assert.Equal(scores.OrderBy(s => s.Key), saved.OrderBy(s => s.Key));
            }
        }

        #endregion

        #region mediaFeatured

        [Fact]
        public void FeaturedListShowsActiveFeaturedMediaNewestFirst()
        {
            // Four items, each with a fresh title; only older and newer are both active and
            // featured.
            string older = Fresh("Older"), newer = Fresh("Newer"), inactive = Fresh("Inactive"), plain = Fresh("Not featured");
            // A year ahead, so newest-first puts these items above media other runs left behind;
            // items[0] depends on that.
            DateTime date = DateTime.Now.AddYears(1);
            xData.SaveTyped("recId", typeof(oMedia), new oMedia { title = older, isActive = true, isFeatured = true, dateAdded = date }, "pal_", false);
            xData.SaveTyped("recId", typeof(oMedia), new oMedia { title = newer, isActive = true, isFeatured = true, dateAdded = date.AddDays(1) }, "pal_", false);
            // The inactive and not-featured items are dated later than newer, so if either were
            // listed it would come before newer.
            xData.SaveTyped("recId", typeof(oMedia), new oMedia { title = inactive, isActive = false, isFeatured = true, dateAdded = date.AddDays(2) }, "pal_", false);
            xData.SaveTyped("recId", typeof(oMedia), new oMedia { title = plain, isActive = true, isFeatured = false, dateAdded = date.AddDays(2) }, "pal_", false);

            using (var browser = new Browser().Get("/pages/mediaFeatured"))
            {
                var items = browser.Document.DocumentNode.SelectNodes("//li[contains(@class,'list-group-item')]")
                    .Select(li => WebUtility.HtmlDecode(li.InnerText)).ToArray();
                Assert.Contains(newer, items[0]);
                // Older is listed, and after newer, since its index is above 0.
                Assert.True(Array.FindIndex(items, i => i.Contains(older)) > 0);
                Assert.DoesNotContain(items, i => i.Contains(inactive) || i.Contains(plain));
            }
        }

        #endregion

        #region calendarEvent

        [Fact]
        public void NewEventOpensOnTodayWithTheListsBound()
        {
            using (var browser = new Browser().Get("/pages/calendarEvent"))
            {
                // A new event starts on today's date in dd/MM/yyyy form.
                Assert.Equal(DateTime.Today.ToString("dd/MM/yyyy"), Value(browser, "txtStartDate"));
                // Options starting with "-" are skipped before the first three type names are
                // compared in order.
                Assert.Equal(new[] { "Consultation", "Treatment", "Workshop" }, Options(browser, "ddEventType").Where(o => !o.StartsWith("-")).Take(3));
                // "Manage Event Types..." is the last option; posting "Manage" for ddEventType
                // opens the manager in ManagedEventTypeListGainsAndLosesARow.
                Assert.Equal("Manage Event Types...", Options(browser, "ddEventType").Last());
                Assert.Contains("Confirmed", Options(browser, "ddStatuses"));
                // The first type (Consultation) is selected: the room kept for treatments is not offered.
                Assert.Contains("Reception room", Options(browser, "ddRoom"));
                Assert.DoesNotContain("Treatment room", Options(browser, "ddRoom"));
                // A new form offers the insert button and not the update button.
                Assert.NotNull(Field(browser, "btnSaveInsert"));
                Assert.Null(Field(browser, "btnSaveUpdate"));
            }
        }

        [Fact]
        public void SavedEventOpensWithItsValues()
        {
            string subject = Fresh("Check-up");
            // SaveTyped returns the new recId, which opens the event through ?id= below.
            int id = xData.SaveTyped("recId", typeof(oCalendarEvent), new oCalendarEvent
            {
                subject = subject, calendarEventTypeId = 202, calendarRoomId = 202, statusId = 202,
                start = DateTime.Today.AddHours(10), end = DateTime.Today.AddHours(11),
                users = PatientUserId.ToString(), isEmailReminder = true, emailReminderMin = 30
            }, "pal_", false);

            using (var browser = new Browser().Get("/pages/calendarEvent?id=" + id))
            {
                Assert.Equal(subject, Value(browser, "txtSubject"));
                // The stored start and end at 10 and 11 o'clock come back as "10:00" and "11:00".
                Assert.Equal("10:00", Value(browser, "txtStartTime"));
                Assert.Equal("11:00", Value(browser, "txtEndTime"));
                // Type, room and status all show the ids the event was saved with.
                Assert.Equal("202", Selected(browser, "ddEventType"));
                Assert.Equal("202", Selected(browser, "ddRoom"));
                Assert.Equal("202", Selected(browser, "ddStatuses"));
                // The reminder list's selected value matches emailReminderMin (30).
                Assert.Equal("30", Selected(browser, "ddEmailReminder"));
                Assert.Contains(PatientUserName, browser.Html);
                Assert.NotNull(Field(browser, "btnSaveUpdate"));

                // a start time that does not read leaves the event as it was
                browser.Click("btnSaveUpdate", Values("txtStartTime", "9h30"));
                // The stored start is still 10:00 after the save with "9h30".
                Assert.Equal(DateTime.Today.AddHours(10), EventBySubject(subject).start);
            }
        }

        [Fact]
        public void SavedEventKeepsItsAttendeeAndWeeklyRule()
        {
            string first = Fresh("Rehab"), subject = Fresh("Rehab session");
            using (var browser = new Browser().Get("/pages/calendarEvent"))
            {
                // A new event is all-day; unticking it gives the default hours.
                browser.PostBack("chkAllDay", Values("chkAllDay", null));
                // Unticking all-day fills in the 08:00 default start time.
                Assert.Equal("08:00", Value(browser, "txtStartTime"));
                // The hidden field carries the user id that btnAddPatient adds as an attendee.
                browser.Click("btnAddPatient", Values("hfcalauto", PatientUserId.ToString()));
                Assert.Contains(PatientUserName, browser.Html);
                // The first save inserts the event with a weekly rule and a 60-minute reminder.
                browser.Click("btnSaveInsert", Values("txtSubject", first, "Frequency", "WEEKLY", "ddEmailReminder", "60"));
                // A second save of the same form updates the event and keeps its attendee.
                browser.Click("btnSaveInsert", Values("txtSubject", subject));
            }

            // No event keeps the first subject, so the second save updated that row rather than
            // adding another.
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "subject", first, "", "pal_", false));
            oCalendarEvent saved = EventBySubject(subject);
            Assert.Equal(PatientUserId.ToString(), saved.users);
            // The default hours, 08:00 to 09:00 today, are what was stored.
            Assert.Equal(DateTime.Today.AddHours(8), saved.start);
            Assert.Equal(DateTime.Today.AddHours(9), saved.end);
            // The Frequency choice is stored as a rule containing FREQ=WEEKLY.
            Assert.Contains("FREQ=WEEKLY", saved.recurrenceRule);
            Assert.True(saved.isEmailReminder);
            Assert.Equal(60, saved.emailReminderMin);

            using (var browser = new Browser().Get("/pages/calendarEvent?id=" + saved.recId))
            {
                Assert.Equal(subject, Value(browser, "txtSubject"));
                // Reopened, the rule shows as WEEKLY in the Frequency list.
                Assert.Equal("WEEKLY", Selected(browser, "Frequency"));
                Assert.Contains(PatientUserName, browser.Html);
                // "No recurrence" turns the rule off
                browser.Click("btnSaveUpdate", Values("Frequency", ""));
                // An empty Frequency stores an empty rule.
                Assert.Equal("", EventBySubject(subject).recurrenceRule);
            }
        }

        [Fact]
        public void EventEndingBeforeItStartsIsNotSavedUntilCorrected()
        {
            string subject = Fresh("Backwards");
            using (var browser = new Browser().Get("/pages/calendarEvent"))
            {
                // All-day is unticked so the typed times are used.
                browser.PostBack("chkAllDay", Values("chkAllDay", null));
                browser.Click("btnSaveInsert", Values("txtSubject", subject, "txtStartTime", "10:00", "txtEndTime", "09:00"));

                // Ending at 09:00 after a 10:00 start is refused with this message.
                Assert.Equal("Event cannot end before it starts.", browser.Text("lblEventResult"));
                // Nothing was stored for the subject.
                Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "subject", subject, "", "pal_", false));
                // corrected, the event is saved and the message goes
                browser.Click("btnSaveInsert", Values("txtEndTime", "11:00"));
                // browser.Text is null when the label is not rendered at all.
                Assert.Null(browser.Text("lblEventResult"));
            }
            // Throws unless exactly one event was saved by the corrected click.
            EventBySubject(subject);
        }

        [Fact]
        public void AttachedFileIsStoredWithTheEvent()
        {
            string subject = Fresh("Referral");
            // Signed in, so the attachment records the staff user as its saver.
            using (var browser = SignedIn().Get("/pages/calendarEvent"))
            {
                // Closing the file modal with a file in radUpload saves both the event and its
                // attachment; the event is found below by its fresh subject.
                browser.Click("btnCloseFileModal", Values("txtSubject", subject),
                    new Dictionary<string, Tuple<string, byte[]>> { { "radUpload", File("referral letter.txt", "Dear colleague") } });

                oCalendarEvent saved = EventBySubject(subject);
                // Criteria names and values are joined by commas, so "moduleId,entityId" is
                // matched with "22," plus the event's recId.
                var attachment = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", "22," + saved.recId, "", "pal_", false).Cast<oAttachment>().Single();
                // The display name is the file name without its extension.
                Assert.Equal("referral letter", attachment.display);
                // typeId and userIdSaved hold the values this screen stores for an uploaded file.
                Assert.Equal(2, attachment.typeId);
                Assert.Equal(StaffUserId, attachment.userIdSaved);
                Assert.Contains("referral letter", browser.Text("divfTaskAttachments"));
                // A new, not signed-in browser fetches the stored file from its folder and file
                // name; its body must be the uploaded text.
                using (var file = new Browser().Get("/upload/" + attachment.folderName + "/file/" + attachment.fileName))
                    Assert.Equal("Dear colleague", file.Html);
            }
        }

        [Fact]
        public void NoteIsStoredWithTheEventAndItsFile()
        {
            // The trailing space and the tags are part of the expected caption, so it must be
            // stored and shown exactly as typed.
            string subject = Fresh("Follow-up"), caption = Fresh("Bring the <b>x-rays</b> ");   // shown as typed, tags too
            using (var browser = SignedIn().Get("/pages/calendarEvent"))
            {
                // the file is uploaded (and the note saved) before its text is finished
                browser.Click("btnfAddNotes", Values("txtSubject", subject, "radNewNote", "Bring"),
                    new Dictionary<string, Tuple<string, byte[]>> { { "radUploadNotes", File("x-ray list.txt", "knee, hip") } });
                // Saving with the finished text updates the note the upload created; the Single
                // below checks that only one note exists.
                browser.Click("btnSaveNote", Values("radNewNote", caption));

                // The event itself was saved by the upload click, since it is found by its
                // subject.
                oCalendarEvent saved = EventBySubject(subject);
                var note = xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId", "22," + saved.recId, "", "pal_", false).Cast<oNote>().Single();
                Assert.Equal(caption, note.caption);
                Assert.StartsWith(StaffUserName + " (", note.title);
                // The note's file is looked up with a different module number, keyed by the note's
                // recId rather than the event's.
                var attachment = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", "17," + note.recId, "", "pal_", false).Cast<oAttachment>().Single();
                Assert.Equal("x-ray list", attachment.display);
                // The note list on the page shows the caption.
                Assert.Contains(caption, browser.Text("divfTaskNotes"));

                // a note left with Cancel once its file was uploaded: the next note is a new one
                browser.Click("btnCancelNote", Values("radNewNote", "Left"), new Dictionary<string, Tuple<string, byte[]>> { { "radUploadNotes", File("draft.txt", "-") } });
                browser.Click("btnSaveNote", Values("radNewNote", "Next"));
                // Ordered by recId: the first note, "Left", then "Next", so the save after Cancel
                // made a third note instead of changing the cancelled one.
                Assert.Equal(new[] { caption, "Left", "Next" }, xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId", "22," + saved.recId, "recId", "pal_", false)
                    .Cast<oNote>().Select(n => n.caption));
            }
        }

        [Fact]
        public void ManagedEventTypeListGainsAndLosesARow()
        {
            string name = Fresh("Assessment");
            using (var browser = new Browser().Get("/pages/calendarEvent"))
            {
                // Choosing the "Manage" option posts back and opens the event-type modal.
                browser.PostBack("ddEventType", Values("ddEventType", "Manage"));
                Assert.Contains("$('#modCalendarEventType').modal('show')", browser.Html);
                // Control names inside the ucEventType user control carry its "ucEventType$"
                // prefix.
                browser.Click("ucEventType$btnAdd", Values("ucEventType$txtName", name, "ucEventType$txtInterval", "45"));

                var added = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEventType), "name", name, "", "pal_", false).Cast<oCalendarEventType>().Single();
                // The new type is stored with its interval and as active.
                Assert.Equal(45, added.interval);
                Assert.True(added.isActive);
                // Closing the modal rebinds the type list, which then includes the new name.
                browser.Click("btnCloseEventType");
                Assert.Contains(name, Options(browser, "ddEventType"));

                browser.PostBack("ddEventType", Values("ddEventType", "Manage"));
                // The deactivate link in the new type's row is posted by its postback target.
                browser.PostBack(RowLink(browser, name, "lnkDeactivate"));
                Assert.False(xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEventType), "recId", added.recId.ToString(), "", "pal_", false).Cast<oCalendarEventType>().Single().isActive);
                browser.Click("btnCloseEventType");
                // After deactivation the type is no longer offered.
                Assert.DoesNotContain(name, Options(browser, "ddEventType"));
            }
        }

        #endregion
    }
}
