/*
 * Tests the medical modules on the PatientProfile page by creating items through the site, posting
 * module controls, and reading results back from the page and from pal_ tables via xData. Most
 * tests sign in with SignedIn, make an item with NewItem, then reopen it through Open, which
 * searches the grid and follows a row link. RowLink, Value and Rows read the returned HTML.
 * Control names are a module prefix plus a control id, which Browser.Name resolves to full
 * postback names. Lookups by surname find exactly one item only because each test uses a Fresh
 * surname.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using framework_business;
using HtmlAgilityPack;
using Xunit;
using static tests.Browser;

namespace tests
{
    /// <summary>
    /// The medical field modules (controls/module medicalComplaints, medicalListings, medicalOverview,
    /// medicalSubjectives, procedureBooking) inside the demonstration surface's form (/pages/PatientProfile,
    /// tab "Medical" of db/seed_modules.sql), driven through the running site on an item each test saves
    /// for itself (fresh surname), and read back from the database.
    /// </summary>
    public class MedicalModulesTests
    {
        #region Seeded data (db/seed.sql, db/seed_modules.sql)

        /// <summary>
        /// Seeded user and surface field ids: the user ids are posted at sign-in, and the field ids
        /// key lookups in the field data and the body map post.
        /// </summary>
        private const int AdminUserId = 8;
        private const int PatientUserId = 2;
        private const int SurnameFieldId = 5;
        private const int PatientNumberFieldId = 6;
        private const int BodyMapFieldId = 108;
        // Module control IDs: objectName + surfaceFieldName.
        private const string Complaints = "medicalComplaintsMedical_MedicalHistory_Complaints$";
        private const string Listings = "medicalListingsMedical_MedicalHistory_Listings$";
        private const string Overview = "medicalOverviewMedical_MedicalHistory_Limitations$";
        private const string Bookings = "procedureBookingMedical_MedicalHistory_Bookings$";
        private const string MacroButton = Bookings + "btnProcedure10";   // macro 10: procedures 1 x1, 5 x2, 3 x1

        #endregion

        #region Helpers

        /// <summary>
        /// Posts the sign-in without checking the result; the cookie container in the returned
        /// Browser holds the session for later requests.
        /// </summary>
        private static Browser SignedIn(int userId)
        {
            var browser = new Browser().Get("/home");
            browser.Click("btnSignIn", Values("ddUsers", userId.ToString()));
            return browser;
        }

        /// <summary>Saves a new item through the surface's form; returns its recId.</summary>
        private static int NewItem(Browser browser, string surname, string dateOfBirth = "")
        {
            // btnNew on a fresh GET opens an empty form. The save then fills first names, surname
            // and ID number, using the surname for both so each item is distinct.
            browser.Get("/pages/PatientProfile").PostBack("btnNew");
            browser.Click("PatientProfile$btnSave", Values("PatientInformation_PatientDetails_FirstNames", "Test",
                "PatientInformation_PatientDetails_Surname", surname, "PatientInformation_PatientDetails_IDPassportNumber", surname,
                "PatientInformation_PatientDetails_DateofBirth", dateOfBirth));
            // The page writes this success message when the item is created.
            Assert.Contains("your item was created successfully.", browser.Html);
            return ItemOf(surname);
        }

        /// <summary>
        /// Finds the item id through the surname's field-data row; the two criteria values are
        /// comma-joined, e.g. "5,Complaints1a2b3c4d5e", and Single fails unless exactly one item
        /// has that surname.
        /// </summary>
        private static int ItemOf(string surname)
        {
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueChar", SurnameFieldId + "," + surname, "", "pal_", false)
                .Cast<oSurfaceFieldData>().Single().surfaceItemId;
        }

        /// <summary>Opens the saved item from the grid (searched by its surname) in the form, or with lnkView in the view.</summary>
        private static Browser Open(Browser browser, string surname, string link = "lnkEdit")
        {
            // The search narrows the grid to the surname before the row link is followed; the edit
            // or view page it returns becomes the browser's current page.
            browser.Get("/pages/PatientProfile").Click("btnSearch", Values("txbSearchSurface", surname));
            return browser.PostBack(RowLink(browser, surname, link));
        }

        /// <summary>The postback target of the LinkButton in the table row that shows text.</summary>
        private static string RowLink(Browser browser, string text, string linkId)
        {
            // Takes the first row that holds both a link whose id contains linkId and the given
            // text, then that row's link; First throws when no row matches.
            var link = browser.Document.DocumentNode.SelectNodes("//tr[.//a[contains(@id,'" + linkId + "')]]")
                .First(r => WebUtility.HtmlDecode(r.InnerText).Contains(text)).SelectSingleNode(".//a[contains(@id,'" + linkId + "')]");
            var href = WebUtility.HtmlDecode(link.GetAttributeValue("href", ""));
            // The target sits between the first two single quotes of the __doPostBack href.
            int start = href.IndexOf('\'') + 1;
            return href.Substring(start, href.IndexOf('\'', start) - start);
        }

        private static string Value(Browser browser, string name)
        {
            // Looks the element up by its resolved full name. A textarea keeps its value as inner
            // text and other inputs keep it in the value attribute; both are HTML-decoded.
            var node = browser.Document.DocumentNode.SelectSingleNode("//*[@name='" + browser.Name(name) + "']");
            if (node == null) return null;
            return node.Name == "textarea" ? WebUtility.HtmlDecode(node.InnerText) : WebUtility.HtmlDecode(node.GetAttributeValue("value", ""));
        }

        /// <summary>The cells of the table rows under the element that xpath selects.</summary>
        private static string[][] Rows(Browser browser, string xpath)
        {
            // tr[td] skips header rows made only of th cells. When nothing matches, SelectNodes
            // returns null and an empty array is returned instead.
            return browser.Document.DocumentNode.SelectNodes(xpath + "//tr[td]")
                ?.Select(r => r.SelectNodes("td").Select(td => WebUtility.HtmlDecode(td.InnerText).Trim()).ToArray()).ToArray() ?? new string[0][];
        }

        private static List<oMedicalPatientComplaints> ComplaintsOf(int item)
        {
            // Passes recId as the fifth argument where the other queries pass an empty string. The
            // tests read this list in save order, so First is the complaint saved first.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientComplaints), "surfaceItemId", item.ToString(), "recId", "pal_", false)
                .Cast<oMedicalPatientComplaints>().ToList();
        }

        private static string[] BookingsOf(int item)
        {
            // Each booking becomes procedureId, "x", quantity, e.g. procedure 6 with quantity 2
            // gives "6x2". The strings are sorted so comparisons ignore the order in which rows
            // were stored.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientProcedureBooking), "surfaceItemId", item.ToString(), "", "pal_", false)
                .Cast<oMedicalPatientProcedureBooking>().Select(b => b.procedureId + "x" + b.procedureQty).OrderBy(b => b).ToArray();
        }

        #endregion

        #region medicalComplaints

        [Fact]
        public void ComplaintsAreListedViewedEditedAddedInTheModalAndDeactivated()
        {
            string surname = Fresh("Complaints");
            using (var browser = SignedIn(AdminUserId))
            {
                int item = NewItem(browser, surname);
                // Open leaves the item's edit form as the current page, which holds the complaints
                // module's buttons.
                Open(browser, surname);

                // Add two in the modal.
                browser.Click(Complaints + "btnNew");
                // The page answers btnNew with a script that opens the complaint modal.
                Assert.Contains("$('.modComplaintFull').modal();", browser.Html);
                browser.Click(Complaints + "btnSave", Values(Complaints + "txtComplaint", "Knee pain", Complaints + "rblPainLevel", "4", Complaints + "rblComplaintAge", "1-4 weeks"));
                browser.Click(Complaints + "btnNew");
                // This second complaint is saved without an age.
                browser.Click(Complaints + "btnSave", Values(Complaints + "txtComplaint", "Neck stiffness", Complaints + "rblPainLevel", "3"));
                // Columns 0, 1 and 3 of each listed row are the complaint, the pain level and the
                // status.
                Assert.Equal(new[] { "Knee pain|4|Active", "Neck stiffness|3|Active" }, Rows(browser, "//div[@class='medicalComplaints']").Select(r => r[0] + "|" + r[1] + "|" + r[3]));
                Assert.Equal(new[] { "Knee pain", "Neck stiffness" }, ComplaintsOf(item).Select(c => c.complaint));

                // The list of the item, opened again: view one (no Save), then edit and save it.
                Open(browser, surname);
                // After reopening, the list still shows both saved complaints.
                Assert.Equal(2, Rows(browser, "//div[@class='medicalComplaints']").Length);
                browser.PostBack(RowLink(browser, "Knee pain", "lnkView"));
                Assert.Equal("Knee pain", Value(browser, Complaints + "txtComplaint"));
                // The view page shows the complaint but renders no Save button.
                Assert.Null(browser.Document.DocumentNode.SelectSingleNode("//input[@name='" + browser.Name(Complaints + "btnSave") + "']"));
                browser.PostBack(RowLink(browser, "Knee pain", "lnkEdit"));
                // Only text and pain level are posted anew. The age comes from the form's current
                // values, which Click includes, so the record keeps "1-4 weeks".
                browser.Click(Complaints + "btnSave", Values(Complaints + "txtComplaint", "Left knee pain", Complaints + "rblPainLevel", "6"));
                var edited = ComplaintsOf(item).First();
                Assert.Equal("Left knee pain|6|1-4 weeks|True", edited.complaint + "|" + edited.painLevel + "|" + edited.complaintAge + "|" + edited.isActive);

                // Deactivate one.
                browser.PostBack(RowLink(browser, "Neck stiffness", "lnkRemove"));
                // Remove marks the complaint inactive rather than deleting it: the row stays with
                // status Inactive, and the record's isActive is false.
                Assert.Equal("Inactive", Rows(browser, "//div[@class='medicalComplaints']").Single(r => r[0] == "Neck stiffness")[3]);
                Assert.False(ComplaintsOf(item).Single(c => c.complaint == "Neck stiffness").isActive);

                // The next item saved leaves the complaint edited last (held in Session) as it is.
                NewItem(browser, Fresh("Other"));
                Assert.Equal("Left knee pain|True", ComplaintsOf(item).First().complaint + "|" + ComplaintsOf(item).First().isActive);
            }
        }

        [Fact]
        public void PatientUserAddsAComplaintWithTheVisitReason()
        {
            string surname = Fresh("Patient");
            int item;
            // The admin creates the item, and the patient user, signed in separately, opens it.
            using (var admin = SignedIn(AdminUserId)) item = NewItem(admin, surname);
            using (var browser = SignedIn(PatientUserId))
            {
                Open(browser, surname);
                // The patient's complaint input is absent until a visit reason is chosen.
                Assert.Null(browser.Document.DocumentNode.SelectSingleNode("//input[contains(@name,'txtPatientComplaint')]"));
                // Choosing the reason is a postback of the radio list itself, which brings up the
                // complaint input used next.
                browser.PostBack(Complaints + "rblVisitReason", Values(Complaints + "rblVisitReason", "Pain Relief"));
                browser.Click(Complaints + "btnPatientComplaintAdd", Values(Complaints + "txtPatientComplaint", "Sore shoulder"));

                // The patient's complaint shows as a list item in the module, and the record
                // carries the chosen visit reason.
                Assert.Contains("Sore shoulder", browser.Document.DocumentNode.SelectSingleNode("//div[@class='medicalComplaints']//ul[li]").InnerText);
                var complaint = ComplaintsOf(item).Single();
                Assert.Equal("Sore shoulder|Pain Relief|True", complaint.complaint + "|" + complaint.visitReason + "|" + complaint.isActive);
            }
        }

        [Fact]
        public void BodyMapIsSavedForTheComplaintAndTheFieldAndShownAgain()
        {
            string surname = Fresh("BodyMap");
            using (var browser = SignedIn(AdminUserId))
            {
                int item = NewItem(browser, surname);
                // The complaint is written straight to the database, with no page step, so the map
                // can be posted against its id.
                int complaint = xData.SaveTyped("recId", typeof(oMedicalPatientComplaints), new oMedicalPatientComplaints { surfaceItemId = item, complaint = "Back pain" }, "pal_", false);

                // complaintBodySave / formSaveClick post to the endpoint, signed in (its own client, signed in the same way).
                var cookies = new CookieContainer();
                using (var client = new HttpClient(new HttpClientHandler { CookieContainer = cookies }) { BaseAddress = new Uri(Browser.BaseUrl) })
                {
                    // Without a signed-in session the endpoint answers 403.
                    Assert.Equal(HttpStatusCode.Forbidden, client.PostAsync("/bodymap.ashx", new FormUrlEncodedContent(Values("complaintId", complaint.ToString(), "map", "Neck"))).Result.StatusCode);
                    // A separate Browser reads the home form's fields. They are then posted
                    // URL-encoded from client, so the sign-in cookie lands in client's own
                    // container.
                    var home = new Browser().Get("/home");
                    var form = home.Inputs();
                    form[home.Name("ddUsers")] = AdminUserId.ToString();
                    form[home.Name("btnSignIn")] = "Sign in";
                    client.PostAsync("/home", new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
                    // Two maps are saved: one on the complaint by complaintId, and one on the
                    // item's body map field by surfaceItemId and surfaceFieldId.
                    Assert.Equal(HttpStatusCode.OK, client.PostAsync("/bodymap.ashx", new FormUrlEncodedContent(Values("complaintId", complaint.ToString(), "map", "Neck,Lower back's left"))).Result.StatusCode);
                    Assert.Equal(HttpStatusCode.OK, client.PostAsync("/bodymap.ashx", new FormUrlEncodedContent(Values("surfaceItemId", item.ToString(), "surfaceFieldId", BodyMapFieldId.ToString(), "map", "Left knee"))).Result.StatusCode);
                }

                Assert.Equal("Neck,Lower back's left", ComplaintsOf(item).Single().bodyMap);
                Open(browser, surname);
                // The item form calls SetupBodyParts with the field's saved map.
                Assert.Contains("SetupBodyParts('Left knee','1');", browser.Html);
                browser.PostBack(RowLink(browser, "Back pain", "lnkView"));
                Assert.Contains("SetupBodyParts('Neck,Lower back\\u0027s left','1');", browser.Html);
            }
        }

        #endregion

        #region medicalListings

        [Fact]
        public void ListingScoresAreSavedAndShownAgain()
        {
            string surname = Fresh("Listings");
            using (var browser = SignedIn(AdminUserId))
            {
                int item = NewItem(browser, surname);
                Open(browser, surname);
                // Scores are posted with the main form's Save, not with a module button.
                browser.Click("PatientProfile$btnSave", Values(Listings + "listingScore3", "2", Listings + "listingScore15", "4"));

                Open(browser, surname);
                Assert.Equal("2", Value(browser, Listings + "listingScore3"));
                Assert.Equal("4", Value(browser, Listings + "listingScore15"));
                // A score that was never set reads back as an empty string.
                Assert.Equal("", Value(browser, Listings + "listingScore1"));
                Assert.Contains("UpdateColors(0);", browser.Html);
                Open(browser, surname, "lnkView");
                // The view page uses its own prefix, with View after the field name.
                Assert.Equal("4", Value(browser, "medicalListingsMedical_MedicalHistory_ListingsView$listingScore15"));
            }
        }

        #endregion

        #region medicalOverview

        [Fact]
        public void LimitationsAreSavedAndShownAgain()
        {
            string surname = Fresh("Overview");
            using (var browser = SignedIn(AdminUserId))
            {
                int item = NewItem(browser, surname);
                Open(browser, surname);
                browser.Click("PatientProfile$btnSave", Values(Overview + "txtLimitations", "No lifting over 5 kg"));
                Open(browser, surname);
                Assert.Equal("No lifting over 5 kg", Value(browser, Overview + "txtLimitations"));
                // The second save changes the text; the Single below shows it updated the one row
                // instead of adding another.
                browser.Click("PatientProfile$btnSave", Values(Overview + "txtLimitations", "No running"));

                var overview = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientOverview), "surfaceItemId", item.ToString(), "", "pal_", false)
                    .Cast<oMedicalPatientOverview>().Single();
                Assert.Equal("No running", overview.limitation);
            }
        }

        #endregion

        #region medicalSubjectives

        [Fact]
        public void PainScoreHistoryIsShownAfterTwoSignInVisits()
        {
            string surname = Fresh("Subjectives");
            using (var browser = SignedIn(AdminUserId))
            {
                // The date of birth is set because the kiosk sign-in below asks for it along with
                // the patient number.
                int item = NewItem(browser, surname, "03/04/1975");
                xData.SaveTyped("recId", typeof(oMedicalPatientComplaints), new oMedicalPatientComplaints { surfaceItemId = item, complaint = "Hip pain" }, "pal_", false);
                // The patient number is the numeric value stored for the item's patient number
                // field.
                string number = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", item + "," + PatientNumberFieldId, "", "pal_", false)
                    .Cast<oSurfaceFieldData>().Single().surfaceFieldValueNum.ToString();

                foreach (string score in new[] { "8", "5" })
                {
                    // Each visit uses a new browser on the kiosk page that is not signed in, one
                    // for each score.
                    using (var kiosk = new Browser().Get("/pages/signin"))
                    {
                        kiosk.Click("btnLogin", Values("txtPatientNumber", number, "txtDoB", "03/04/1975"));
                        // The pain radio's full name is taken from the page, so Values passes it
                        // as is and Browser.Name matches it exactly.
                        string pain = kiosk.Document.DocumentNode.SelectSingleNode("//input[contains(@name,'$rblPainLevel')]").GetAttributeValue("name", "");
                        kiosk.Click("btnSave", Values(pain, score, "txtNote", "visit " + score));
                    }
                }

                Open(browser, surname);
                var chart = browser.Document.DocumentNode.SelectSingleNode("//*[contains(@class,'scatterChart')]");
                Assert.Contains("Subjectives (Pain Score History)", chart.InnerText);
                // The chart's rows hold each visit's score in their last cell; sorting makes the
                // check ignore the order in which the page lists them.
                Assert.Equal(new[] { "5", "8" }, chart.SelectNodes(".//tr[td]").Select(r => r.SelectNodes("td").Last().InnerText.Trim()).OrderBy(v => v));
                var grid = Rows(browser, "//table[contains(@id,'Subjectives_grdSubjectives')]");
                // Grid columns 1 and 2 hold each visit's score and note.
                Assert.Equal(new[] { "5|visit 5", "8|visit 8" }, grid.Select(r => r[1] + "|" + r[2]).OrderBy(v => v));
            }
        }

        #endregion

        #region procedureBooking

        [Fact]
        public void BookingsAddAMacroAndASingleProcedureRemoveOneAndAreStoredWithTheItem()
        {
            string surname = Fresh("Bookings");
            using (var browser = SignedIn(AdminUserId))
            {
                int item = NewItem(browser, surname);
                Open(browser, surname);
                // The macro button adds its three procedures at once.
                browser.Click(MacroButton);
                // A single procedure, 6 with quantity 2, is added through the dropdown and the
                // quantity box.
                browser.Click(Bookings + "btnAddMacroProcedure", Values(Bookings + "ddMacroProcedure", "6", Bookings + "txtMacroQty", "2"));
                Assert.Equal(new[] { "0001 - Initial consultation|1", "0190 - Spinal manipulation|2", "0005 - WCB report|1", "0210 - Soft tissue therapy|2" },
                    Rows(browser, "//div[@class='procedureBooking']").Select(r => r[0] + "|" + r[1]));
                // Removing the 0190 row (quantity 2) leaves bookings 1x1, 3x1 and 6x2, and the
                // main Save that follows is what the database check reads back.
                browser.PostBack(RowLink(browser, "0190 - Spinal manipulation", "lnkRemoveMacro"));
                browser.Click("PatientProfile$btnSave");

                Assert.Equal(new[] { "1x1", "3x1", "6x2" }, BookingsOf(item));
                Open(browser, surname);
                // Reopening shows the three stored bookings, without the removed one.
                Assert.Equal(new[] { "0001 - Initial consultation", "0005 - WCB report", "0210 - Soft tissue therapy" },
                    Rows(browser, "//div[@class='procedureBooking']").Select(r => r[0]));
            }
        }

        [Fact]
        public void ModuleRowsAddedWhileTheItemIsNewAreLinkedWhenItIsCreated()
        {
            string surname = Fresh("NewBookings");
            using (var browser = SignedIn(AdminUserId))
            {
                // another user's booking for a new item of theirs, not yet linked: not shown here, and kept
                var pending = new oMedicalPatientProcedureBooking { procedureId = 6, procedureQty = 4, userIdSaved = PatientUserId, dateSaved = DateTime.Now };
                // The pending booking has no surfaceItemId set and belongs to the patient user.
                pending.recId = xData.SaveTyped("recId", typeof(oMedicalPatientProcedureBooking), pending, "pal_", false);
                // The macro and the complaint are added before the item exists.
                browser.Get("/pages/PatientProfile").PostBack("btnNew");
                browser.Click(MacroButton);
                browser.Click(Complaints + "btnNew");
                browser.Click(Complaints + "btnSave", Values(Complaints + "txtComplaint", "Elbow", Complaints + "rblPainLevel", "2"));
                // The first save creates the item and carries the limitations text as well.
                browser.Click("PatientProfile$btnSave", Values("PatientInformation_PatientDetails_FirstNames", "Test", Overview + "txtLimitations", "No lifting",
                    "PatientInformation_PatientDetails_Surname", surname, "PatientInformation_PatientDetails_IDPassportNumber", surname));
                // a complaint added after the first save is the item's too
                browser.Click(Complaints + "btnNew");
                browser.Click(Complaints + "btnSave", Values(Complaints + "txtComplaint", "Wrist", Complaints + "rblPainLevel", "3"));

                int item = ItemOf(surname);
                // The item gets the macro's three bookings, and the other user's pending 6x4
                // booking is not among them.
                Assert.Equal(new[] { "1x1", "3x1", "5x2" }, BookingsOf(item));
                // The pending booking still exists after the save; it is then deleted so it does
                // not stay in the database after the test.
                Assert.True(xData.VerifyExists("recId", typeof(oMedicalPatientProcedureBooking), "recId", pending.recId.ToString()));
                xData.DeleteTyped("recId", pending.recId.ToString(), typeof(oMedicalPatientProcedureBooking));
                // Complaints added before and after the first save both belong to the item, in
                // save order.
                Assert.Equal(new[] { "Elbow", "Wrist" }, ComplaintsOf(item).Select(c => c.complaint));
                Assert.Equal("No lifting", xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientOverview), "surfaceItemId", item.ToString(), "", "pal_", false)
                    .Cast<oMedicalPatientOverview>().Single().limitation);
            }
        }

        #endregion
    }
}
