using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using framework_business;
using HtmlAgilityPack;
using Xunit;
using static tests.Browser;

namespace tests
{
    /// <summary>
    /// Child surfaces in grid fields and the compare view, through the running site
    /// (db/seed_children.sql): the contacts (edited in the child modal, comparable) and medications
    /// (edited in a row) of a PatientProfile item, and the emergency card whose new items get the
    /// contact templates. Each test makes its own parent items with fresh names, in the database
    /// where the job is not how the parent came to be.
    /// </summary>
    public class SurfaceChildrenTests
    {
        #region Seeded data (db/seed.sql, db/seed_surface.sql, db/seed_children.sql)

        private const int StaffUserId = 7;
        private const int PatientProfileId = 1, ContactsId = 301, MedicationsId = 302;
        private const int SurnameFieldId = 5;
        private const int ContactParentFieldId = 303, ContactNameFieldId = 304, ContactRelationshipFieldId = 305, ContactPhoneFieldId = 306;
        private const int MedicationParentFieldId = 309, MedicineFieldId = 310, DoseFieldId = 311;
        private const int CardTitleFieldId = 321;
        private const string Page = "/pages/PatientProfile";
        private const string P = "PatientInformation_PatientDetails_";
        private const string C = "Contact_ContactDetails_";
        private const string ContactsGrid = "rpt314", MedicationsGrid = "rpt318", CardContactsGrid = "rpt322", ContactsViewGrid = "rptv314";
        private const string NewContact = "btnNewChild_301_Records_Contacts_Contacts";
        private const string SideBySide = "__301__Records_Contacts_SideBySide";
        private static readonly string[] Templates = { "Next of kin", "Practice after-hours line" };

        #endregion

        #region Helpers

        private static Browser SignedIn(string page = Page)
        {
            var browser = new Browser().Get("/home");
            browser.Click("btnSignIn", Values("ddUsers", StaffUserId.ToString()));
            browser.Get(page);
            Assert.Contains(page, browser.Url);
            return browser;
        }

        /// <summary>A saved (finished) patient with this surname.</summary>
        private static int Patient(string surname)
        {
            int item = xData.SaveTyped("recId", typeof(oSurfaceItem), new oSurfaceItem { surfaceId = PatientProfileId, createdBy = StaffUserId, dateCreated = DateTime.Now, isActive = true, isWizardCompleted = true }, "pal_", false);
            xData.SaveTyped("recId", typeof(oSurfaceFieldData), new oSurfaceFieldData { surfaceId = PatientProfileId, surfaceItemId = item, surfaceFieldID = SurnameFieldId, surfaceFieldValueChar = surname }, "pal_", false);
            return item;
        }

        /// <summary>A child item of the surface under parent: its ParentSurfaceItemId and the values (field recId, text or number).</summary>
        private static int Child(int surfaceId, int parentFieldId, int parent, params object[] values)
        {
            int item = xData.SaveTyped("recId", typeof(oSurfaceItem), new oSurfaceItem { surfaceId = surfaceId, createdBy = StaffUserId, dateCreated = DateTime.Now, isActive = true }, "pal_", false);
            xData.SaveTyped("recId", typeof(oSurfaceFieldData), new oSurfaceFieldData { surfaceId = surfaceId, surfaceItemId = item, surfaceFieldID = parentFieldId, surfaceFieldValueNum = parent }, "pal_", false);
            for (int i = 0; i < values.Length; i += 2)
            {
                var data = new oSurfaceFieldData { surfaceId = surfaceId, surfaceItemId = item, surfaceFieldID = (int)values[i] };
                if (values[i + 1] is int) data.surfaceFieldValueNum = (int)values[i + 1]; else data.surfaceFieldValueChar = (string)values[i + 1];
                xData.SaveTyped("recId", typeof(oSurfaceFieldData), data, "pal_", false);
            }
            return item;
        }

        private static oSurfaceFieldData Data(int item, int fieldId)
        {
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", item + "," + fieldId, "recId", "pal_", false)
                .Cast<oSurfaceFieldData>().FirstOrDefault();
        }

        private static oSurfaceItem Item(int item)
        {
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", item.ToString(), "", "pal_", false).Cast<oSurfaceItem>().Single();
        }

        /// <summary>The items (not deleted) whose parent link field holds parent (0: the templates).</summary>
        private static List<int> Children(int parentFieldId, int parent)
        {
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum", parentFieldId + "," + parent, "recId", "pal_", false)
                .Cast<oSurfaceFieldData>().Select(d => d.surfaceItemId).Where(i => !Item(i).isDeleted).ToList();
        }

        /// <summary>The item whose value of the field is text.</summary>
        private static int ItemOf(int fieldId, string text)
        {
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueChar", fieldId + "," + text, "", "pal_", false)
                .Cast<oSurfaceFieldData>().Single().surfaceItemId;
        }

        /// <summary>The patient's form, opened from the grid row (searched by surname) with its Edit link.</summary>
        private static Browser OpenPatient(string surname)
        {
            var browser = SignedIn();
            browser.Click("btnSearch", Values("txbSearchSurface", surname));
            return browser.PostBack(RowLink(browser, "rptSurfaceGrid", surname, "lnkEdit"));
        }

        /// <summary>The rows of a repeater (by the postback names of their links).</summary>
        private static List<HtmlNode> Rows(Browser browser, string repeater)
        {
            return browser.Document.DocumentNode.SelectNodes("//tr[.//a[contains(@href,'$" + repeater + "$')]]")?.ToList() ?? new List<HtmlNode>();
        }

        /// <summary>The postback target of a row's LinkButton (lnkEdit, lnkView, lnkClone, lnkRemove, lnkSaveRow, lnkCancel) in the row that shows text.</summary>
        private static string RowLink(Browser browser, string repeater, string text, string link)
        {
            var row = Rows(browser, repeater).First(r => WebUtility.HtmlDecode(r.InnerText).Contains(text));
            var href = WebUtility.HtmlDecode(row.SelectSingleNode(".//a[contains(@href,'$" + link + "')]").GetAttributeValue("href", ""));
            int start = href.IndexOf('\'') + 1;
            return href.Substring(start, href.IndexOf('\'', start) - start);
        }

        /// <summary>A grid column: the label lbl + field of every row of the repeater.</summary>
        private static List<string> Column(Browser browser, string repeater, string field)
        {
            var pattern = new Regex("_" + repeater + "_ctl\\d+_lbl" + field + "(_\\d+)?$");
            return browser.Document.DocumentNode.Descendants().Where(n => pattern.IsMatch(n.Id))
                .Select(n => WebUtility.HtmlDecode(n.InnerText).Trim()).ToList();
        }

        /// <summary>The value of the input named by id (the first whose name ends with $id).</summary>
        private static string Value(Browser browser, string id)
        {
            var node = browser.Document.DocumentNode.SelectSingleNode("//*[@name='" + browser.Name(id) + "']");
            return node == null ? null : WebUtility.HtmlDecode(node.GetAttributeValue("value", ""));
        }

        /// <summary>The row input (by name) of a repeater row and its classes ("noShow" while the row is not edited).</summary>
        private static HtmlNode RowInput(Browser browser, string repeater, string text, string id)
        {
            return Rows(browser, repeater).First(r => WebUtility.HtmlDecode(r.InnerText).Contains(text) || r.Descendants("input").Any(i => i.GetAttributeValue("value", "") == text))
                .Descendants().First(n => n.GetAttributeValue("name", "").EndsWith("$" + id));
        }

        private static void NoError(Browser browser)
        {
            Assert.Equal(HttpStatusCode.OK, browser.Status);
            Assert.DoesNotContain("/error", browser.Url);
        }

        #endregion

        #region Jobs

        [Fact]
        public void NewChildSavesTheNewParentAndShowsInItsGrid()
        {
            string surname = Fresh("Kids"), name = Fresh("Bob ");
            var browser = SignedIn().PostBack("btnNew");

            // New contact on an unsaved patient: the patient is saved first, the contact form opens in the modal.
            browser.PostBack(NewContact, Values(P + "FirstNames", "Ann", P + "Surname", surname, P + "IDPassportNumber", surname));
            int patient = ItemOf(SurnameFieldId, surname);
            Assert.NotNull(Value(browser, "PatientContacts0$" + C + "Name"));

            browser.Click("PatientContacts0$btnSave", Values("PatientContacts0$" + C + "Name", name, "PatientContacts0$" + C + "Relationship", "Brother"));
            Assert.Contains("your item was created successfully.", browser.Html);
            int contact = ItemOf(ContactNameFieldId, name);
            Assert.Equal(new List<int> { contact }, Children(ContactParentFieldId, patient));

            // Closing the modal: the patient's contacts list it, and the latest contact (row limit 1) shows it as a view.
            browser.Click("PatientContacts0$btnCancel");
            NoError(browser);
            Assert.Equal(new List<string> { name }, Column(browser, ContactsGrid, C + "Name"));
            Assert.Equal(name, browser.Text("lblv301" + C + "Name"));
        }

        [Fact]
        public void EditChildInTheModal()
        {
            string surname = Fresh("Modal"), name = Fresh("Carl "), renamed = Fresh("Carla ");
            int patient = Patient(surname);
            int contact = Child(ContactsId, ContactParentFieldId, patient, ContactNameFieldId, name, ContactRelationshipFieldId, "Friend");
            var browser = OpenPatient(surname);

            browser.PostBack(RowLink(browser, ContactsGrid, name, "lnkEdit"));
            string prefix = "PatientContacts" + contact + "$";
            Assert.Equal(name, Value(browser, prefix + C + "Name"));
            Assert.Equal("Friend", Value(browser, prefix + C + "Relationship"));

            browser.Click(prefix + "btnSave", Values(prefix + C + "Name", renamed));
            Assert.Contains("your item was updated successfully.", browser.Html);
            Assert.Equal(renamed, Data(contact, ContactNameFieldId).surfaceFieldValueChar);
            Assert.Equal(patient, Data(contact, ContactParentFieldId).surfaceFieldValueNum);

            browser.Click(prefix + "btnCancel");
            NoError(browser);
            Assert.Equal(new List<string> { renamed }, Column(browser, ContactsGrid, C + "Name"));
        }

        [Fact]
        public void EditChildInARowThenCancel()
        {
            string surname = Fresh("Row"), medicine = Fresh("Aspirin ");
            int patient = Patient(surname);
            int medication = Child(MedicationsId, MedicationParentFieldId, patient, MedicineFieldId, medicine, DoseFieldId, 50);
            var browser = OpenPatient(surname);
            string dose = "Medication_MedicationDetails_DoseMg";
            Assert.Contains("noShow", RowInput(browser, MedicationsGrid, medicine, dose).GetAttributeValue("class", ""));

            // Edit opens the row's inputs (the grid options say row edit), Save writes them.
            browser.PostBack(RowLink(browser, MedicationsGrid, medicine, "lnkEdit"));
            var input = RowInput(browser, MedicationsGrid, medicine, dose);
            Assert.DoesNotContain("noShow", input.GetAttributeValue("class", ""));
            Assert.Equal("50", input.GetAttributeValue("value", ""));
            browser.PostBack(RowLink(browser, MedicationsGrid, medicine, "lnkSaveRow"), Values(input.GetAttributeValue("name", ""), "75"));
            NoError(browser);
            Assert.Equal(75, Data(medication, DoseFieldId).surfaceFieldValueNum);
            Assert.Equal(new List<string> { "75" }, Column(browser, MedicationsGrid, dose));
            Assert.Contains("noShow", RowInput(browser, MedicationsGrid, medicine, dose).GetAttributeValue("class", ""));

            // Cancel leaves the row without saving.
            browser.PostBack(RowLink(browser, MedicationsGrid, medicine, "lnkEdit"));
            input = RowInput(browser, MedicationsGrid, medicine, dose);
            browser.PostBack(RowLink(browser, MedicationsGrid, medicine, "lnkCancel"), Values(input.GetAttributeValue("name", ""), "99"));
            NoError(browser);
            Assert.Equal(75, Data(medication, DoseFieldId).surfaceFieldValueNum);
            Assert.Contains("noShow", RowInput(browser, MedicationsGrid, medicine, dose).GetAttributeValue("class", ""));
        }

        [Fact]
        public void CloneAndRemoveChild()
        {
            string surname = Fresh("Clone"), name = Fresh("Dora ");
            int patient = Patient(surname);
            int contact = Child(ContactsId, ContactParentFieldId, patient, ContactNameFieldId, name, ContactRelationshipFieldId, "Aunt", ContactPhoneFieldId, "0731");
            var browser = OpenPatient(surname);

            // Clone opens the contact's values in the modal; saving makes a new contact of the same patient.
            browser.PostBack(RowLink(browser, ContactsGrid, name, "lnkClone"));
            string prefix = "PatientContacts" + contact + "$";
            Assert.Equal(name, Value(browser, prefix + C + "Name"));
            browser.Click(prefix + "btnSave", Values(prefix + C + "Relationship", "Cousin"));
            Assert.Contains("your item was created successfully.", browser.Html);
            var contacts = Children(ContactParentFieldId, patient);
            Assert.Equal(2, contacts.Count);
            int clone = contacts.Single(i => i != contact);
            Assert.Equal(name, Data(clone, ContactNameFieldId).surfaceFieldValueChar);
            Assert.Equal("Cousin", Data(clone, ContactRelationshipFieldId).surfaceFieldValueChar);
            Assert.Equal("0731", Data(clone, ContactPhoneFieldId).surfaceFieldValueChar);
            Assert.Equal("Aunt", Data(contact, ContactRelationshipFieldId).surfaceFieldValueChar);

            browser.Click(prefix + "btnCancel");
            Assert.Equal(new[] { "Aunt", "Cousin" }, Column(browser, ContactsGrid, C + "Relationship").OrderBy(s => s));

            // Remove (soft) takes the original off the patient's list.
            browser.PostBack(RowLink(browser, ContactsGrid, "Aunt", "lnkRemove"));
            NoError(browser);
            Assert.True(Item(contact).isDeleted);
            Assert.Equal(new List<int> { clone }, Children(ContactParentFieldId, patient));
            Assert.Equal(new List<string> { "Cousin" }, Column(browser, ContactsGrid, C + "Relationship"));
        }

        [Fact]
        public void NewParentGetsTheTemplateRows()
        {
            string title = Fresh("Card ");
            var templates = Children(ContactParentFieldId, 0);
            var names = templates.Select(i => Data(i, ContactNameFieldId).surfaceFieldValueChar).OrderBy(s => s).ToList();
            Assert.Equal(Templates, names);
            var browser = SignedIn("/pages/EmergencyCard").PostBack("btnNew");
            browser.Click("EmergencyCard$btnSave", Values("Card_CardDetails_Title", title));
            Assert.Contains("your item was updated successfully.", browser.Html);   // New saved the card (a draft) to link the copies
            int card = ItemOf(CardTitleFieldId, title);

            // The card has its own copies of the templates, listed in its grid; the templates stay as they were.
            var copies = Children(ContactParentFieldId, card);
            Assert.Equal(Templates.OrderBy(s => s), copies.Select(i => Data(i, ContactNameFieldId).surfaceFieldValueChar).OrderBy(s => s));
            Assert.Empty(copies.Intersect(templates));
            Assert.Equal(Templates.OrderBy(s => s), Column(browser, CardContactsGrid, C + "Name").OrderBy(s => s));
            Assert.Equal(templates, Children(ContactParentFieldId, 0));

            // Removing every copy seeds the card again from the templates (BindChildGrid), still under the card.
            foreach (string name in Templates)
                browser.PostBack(RowLink(browser, CardContactsGrid, name, "lnkRemove"));
            NoError(browser);
            var again = Children(ContactParentFieldId, card);
            Assert.Equal(2, again.Count);
            Assert.Empty(again.Intersect(copies));
            Assert.Equal(templates, Children(ContactParentFieldId, 0));
            Assert.Equal(Templates.OrderBy(s => s), Column(browser, CardContactsGrid, C + "Name").OrderBy(s => s));
        }

        [Fact]
        public void CompareViewShowsTwoChosenChildrenSideBySide()
        {
            string surname = Fresh("Compare"), ann = Fresh("Ann "), cid = Fresh("Cid "), eve = Fresh("Eve ");
            int patient = Patient(surname);
            int first = Child(ContactsId, ContactParentFieldId, patient, ContactNameFieldId, ann, ContactRelationshipFieldId, "Mother");
            int second = Child(ContactsId, ContactParentFieldId, patient, ContactNameFieldId, cid, ContactRelationshipFieldId, "Father");
            Child(ContactsId, ContactParentFieldId, patient, ContactNameFieldId, eve, ContactRelationshipFieldId, "Sister");
            var browser = OpenPatient(surname);

            // Two columns (columnCount 2), each a choice of the patient's contacts by name.
            var options = browser.Document.DocumentNode.SelectNodes("//select[contains(@name,'ddlCompare_1" + SideBySide + "')]/option").Select(o => o.InnerText).ToList();
            Assert.Equal(new[] { ann, cid, eve }, options.OrderBy(s => s));

            browser.PostBack("ddlCompare_1" + SideBySide, Values("ddlCompare_1" + SideBySide, second.ToString()));
            browser.PostBack("ddlCompare_2" + SideBySide, Values("ddlCompare_2" + SideBySide, first.ToString()));
            NoError(browser);
            Assert.Equal(cid, browser.Text("lblC_1" + C + "Name__Records_Contacts_SideBySide"));
            Assert.Equal("Father", browser.Text("lblC_1" + C + "Relationship__Records_Contacts_SideBySide"));
            Assert.Equal(ann, browser.Text("lblC_2" + C + "Name__Records_Contacts_SideBySide"));
            Assert.Equal("Mother", browser.Text("lblC_2" + C + "Relationship__Records_Contacts_SideBySide"));

            // List and Compare toggle the field between its rows and the columns.
            browser.PostBack("btnGridViewChild_1_Records_Contacts_SideBySide");
            Assert.Null(browser.Text("pnlSurfaceCompare_1_Records_Contacts_SideBySide"));
            Assert.NotNull(browser.Text("pnlSurfaceGrid_1_Records_Contacts_SideBySide"));
            browser.PostBack("btnCompareViewChild_1_Records_Contacts_SideBySide");
            Assert.NotNull(browser.Text("pnlSurfaceCompare_1_Records_Contacts_SideBySide"));
            Assert.Null(browser.Text("pnlSurfaceGrid_1_Records_Contacts_SideBySide"));

            // Edit in a column opens that contact in the modal.
            browser.PostBack("lnkEdit_2" + SideBySide);
            Assert.Equal(ann, Value(browser, "PatientContacts" + first + "$" + C + "Name"));
        }

        [Fact]
        public void CompareViewOfAComparableSurface()
        {
            string surname = Fresh("Cols"), ann = Fresh("Ann "), cid = Fresh("Cid ");
            int patient = Patient(surname);
            int first = Child(ContactsId, ContactParentFieldId, patient, ContactNameFieldId, ann, ContactRelationshipFieldId, "Mother");
            int second = Child(ContactsId, ContactParentFieldId, patient, ContactNameFieldId, cid, ContactRelationshipFieldId, "Father");

            // PatientContacts opens on its compare view; List goes to the grid, Compare back.
            var browser = SignedIn("/pages/PatientContacts");
            Assert.NotNull(browser.Text("ddlCompare_2__301"));
            browser.PostBack("lnkGridView");
            Assert.Null(browser.Text("ddlCompare_2__301"));
            browser.PostBack("lnkCompareView");
            NoError(browser);

            browser.PostBack("ddlCompare_1__301", Values("ddlCompare_1__301", first.ToString()));
            browser.PostBack("ddlCompare_2__301", Values("ddlCompare_2__301", second.ToString()));
            Assert.Equal(ann, browser.Text("lblC_1" + C + "Name"));
            Assert.Equal("Mother", browser.Text("lblC_1" + C + "Relationship"));
            Assert.Equal(cid, browser.Text("lblC_2" + C + "Name"));
            Assert.Equal("Father", browser.Text("lblC_2" + C + "Relationship"));
        }

        [Fact]
        public void ViewChildFromTheParentsView()
        {
            string surname = Fresh("View"), name = Fresh("Vic ");
            Child(ContactsId, ContactParentFieldId, Patient(surname), ContactNameFieldId, name, ContactRelationshipFieldId, "Uncle");
            var browser = SignedIn();
            browser.Click("btnSearch", Values("txbSearchSurface", surname));
            browser.PostBack(RowLink(browser, "rptSurfaceGrid", surname, "lnkView"));
            Assert.Equal(new List<string> { name }, Column(browser, ContactsViewGrid, C + "Name"));

            browser.PostBack(RowLink(browser, ContactsViewGrid, name, "lnkView"));
            int contact = ItemOf(ContactNameFieldId, name);
            Assert.Equal(name, browser.Text("PatientContacts" + contact + "_lblv" + C + "Name"));
            Assert.Equal("Uncle", browser.Text("PatientContacts" + contact + "_lblv" + C + "Relationship"));

            // Closing it posts back with the child still kept (PersistChildApp rebinds the view's child grid).
            browser.Click("PatientContacts" + contact + "$btnCancelView");
            NoError(browser);
            Assert.Equal(new List<string> { name }, Column(browser, ContactsViewGrid, C + "Name"));
        }

        [Fact]
        public void ChildSaveWithANewParentSavesTheParentForm()
        {
            // A template contact cloned into a new patient's form: the clone's save makes the patient
            // (a shell item) and bubbles SaveParentSurfaceItem, which the page hands to the patient's
            // surface to save its form into that item.
            string surname = Fresh("Shell"), name = Fresh("Kin ");
            var browser = SignedIn().PostBack("btnNew");
            browser.PostBack(RowLink(browser, ContactsGrid, Templates[0], "lnkClone"), Values(P + "FirstNames", "Ben", P + "Surname", surname, P + "IDPassportNumber", surname));
            string prefix = Regex.Match(browser.Html, "\\$(PatientContacts\\d+\\$)" + C + "Name\"").Groups[1].Value;
            browser.Click(prefix + "btnSave", Values(prefix + C + "Name", name));
            NoError(browser);

            int contact = ItemOf(ContactNameFieldId, name);
            int patient = Data(contact, ContactParentFieldId).surfaceFieldValueNum;
            Assert.Equal(PatientProfileId, Item(patient).surfaceId);
            Assert.Equal(surname, Data(patient, SurnameFieldId).surfaceFieldValueChar);
        }

        #endregion
    }
}
