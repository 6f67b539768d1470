/*
 * Drives the seeded PatientProfile surface through the running site: its grid, the save variants,
 * edit in the form, row and grid, view, clone, delete and the wizard. Each outcome is checked in
 * the returned HTML and in the pal_ rows read through xData. Tests sign in with SignedIn, create
 * patients with NewPatient and find them by unique surname with ItemOf, and open rows through the
 * grid search with OpenRow and RowLink. The last region calls surfaceHandler.BuildSurfaceMarkup on
 * a RolesSurface and matches the markup with regular expressions.
 */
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
    /// The surface's jobs through the running site at /pages/PatientProfile (db/seed_surface.sql),
    /// signed in through the home page, read back from the database; then the rules they rest on:
    /// the generated markup of each field role, and the state kept in ViewState across postbacks.
    /// Each test keys its rows off fresh names, so tests never see each other's data. Row and grid
    /// edit, set by a surface's grid options, run on a surface of the test's own.
    /// </summary>
    public class SurfaceTests
    {
        #region Seeded data (db/seed.sql, db/seed_surface.sql)

        /// <summary>
        /// The user the wizard test signs in as; TheItemBeingEditedIsKeptAcrossAPostback notes that
        /// only this user gets the wizard.
        /// </summary>
        private const int RestrictedUserId = 1;
        private const int AdminUserId = 8;
        /// <summary>
        /// Passed as surfaceId to StoredItem and GetSurfaceDataCount to add and count
        /// PatientProfile items without the browser.
        /// </summary>
        private const int PatientProfileId = 1;
        private const string Page = "/pages/PatientProfile";
        private const string SaveButton = "PatientProfile$btnSave";   // module controls of the form have their own btnSave
        /// <summary>
        /// The tab_group_ prefix of the seeded patient fields; P + "Surname" and the like are the
        /// control IDs posted and read.
        /// </summary>
        private const string P = "PatientInformation_PatientDetails_";
        /// <summary>
        /// The recIds of the seeded fields; Data, ItemOf and CountOf query the stored values by
        /// these.
        /// </summary>
        private const int TitleFieldId = 3, FirstNamesFieldId = 4, SurnameFieldId = 5, PatientNumberFieldId = 6,
                          DateOfBirthFieldId = 7, IdNumberFieldId = 9, MobileFieldId = 10, SmsFieldId = 12;
        /// <summary>
        /// The value lastTabCompleted is expected to hold once Next has saved the first wizard tab.
        /// </summary>
        private const int MedicalAidTabId = 13;
        /// <summary>
        /// Values posted in the Title drop-down. The tests read TitleMrs back as lookup id 2, and
        /// TitleOther as lookup id 5 together with its reason text.
        /// </summary>
        private const string TitleMrs = "2", TitleOther = "5";

        #endregion

        #region Helpers

        /// <summary>A browser signed in through the home page, on the page (PatientProfile unless given).</summary>
        private static Browser SignedIn(int userId, string page = Page)
        {
            // The optional page lets the row and grid edit tests open a surface of their own after
            // signing in.
            var browser = new Browser().Get("/home");
            browser.Click("btnSignIn", Values("ddUsers", userId.ToString()));
            browser.Get(page);
            Assert.Equal(HttpStatusCode.OK, browser.Status);
            Assert.Contains(page, browser.Url);
            return browser;
        }

        /// <summary>The form's values of a patient: names, a unique ID number, and any others given.</summary>
        private static Dictionary<string, string> Patient(string surname, params string[] more)
        {
            // IDPassportNumber is set to the surname because that field must be unique, and fresh
            // surnames keep it so. For example, Patient("X", P + "Title", "2") posts FirstNames
            // Ann, Surname X, IDPassportNumber X and Title 2.
            var values = Values(P + "FirstNames", "Ann", P + "Surname", surname, P + "IDPassportNumber", surname);
            // The extra arguments are read as key and value pairs; a key already present, such as
            // IDPassportNumber, is replaced.
            for (int i = 0; i < more.Length; i += 2) values[more[i]] = more[i + 1];
            return values;
        }

        /// <summary>Saves a new patient through New and Save; returns its item recId.</summary>
        private static int NewPatient(Browser browser, string surname, params string[] more)
        {
            // Reloading the page before New makes the form start empty even when the browser was
            // left on an open form.
            browser.Get(Page).PostBack("btnNew");
            browser.Click(SaveButton, Patient(surname, more));
            // After the message check, ItemOf fails unless exactly one stored surname matches.
            Assert.Contains("your item was created successfully.", browser.Html);
            return ItemOf(surname);
        }

        /// <summary>Searches the grid for text and posts back the row's link (lnkEdit, lnkView, lnkClone, lnkRemove).</summary>
        private static Browser OpenRow(Browser browser, string text, string link)
        {
            // The search narrows the grid to the text before the row's link is taken; Get first
            // starts from a fresh page.
            browser.Get(Page).Click("btnSearch", Values("txbSearchSurface", text));
            return browser.PostBack(RowLink(browser, text, link));
        }

        /// <summary>The grid rows (those with a View link).</summary>
        private static List<HtmlNode> Rows(Browser browser)
        {
            // Rows are table rows holding a lnkView anchor, which leaves out header and pager
            // rows. SelectNodes gives null when there are none, and that becomes an empty list.
            return browser.Document.DocumentNode.SelectNodes("//tr[.//a[contains(@id,'lnkView')]]")?.ToList() ?? new List<HtmlNode>();
        }

        private static HtmlNode Row(Browser browser, string text)
        {
            // First throws when no row shows the text; the inner text is HTML-decoded so that
            // escaped characters compare as typed.
            return Rows(browser).First(r => WebUtility.HtmlDecode(r.InnerText).Contains(text));
        }

        /// <summary>The postback target of the LinkButton in the table row that shows text.</summary>
        private static string RowLink(Browser browser, string text, string linkId)
        {
            // Takes the first single-quoted argument of the row link's __doPostBack href, cut
            // between the first quote and the next.
            var href = WebUtility.HtmlDecode(Row(browser, text).SelectSingleNode(".//a[contains(@id,'" + linkId + "')]").GetAttributeValue("href", ""));
            int start = href.IndexOf('\'') + 1;
            return href.Substring(start, href.IndexOf('\'', start) - start);
        }

        /// <summary>The input named by id (the first whose name ends with $id) in the row that shows text.</summary>
        private static HtmlNode RowInput(Browser browser, string text, string id)
        {
            // Every row repeats the same control IDs, so the search is scoped to the row showing
            // the text and matched on a name ending in "$" + id.
            return Row(browser, text).Descendants().First(n => n.GetAttributeValue("name", "").EndsWith("$" + id));
        }

        private static HtmlNode Input(Browser browser, string id)
        {
            // Found by the posted name that Browser.Name gives for the id; null when nothing has
            // that name.
            return browser.Document.DocumentNode.SelectSingleNode("//*[@name='" + browser.Name(id) + "']");
        }

        private static string Value(Browser browser, string id)
        {
            var node = Input(browser, id);
            if (node == null) return null;
            // A select yields its marked option, or failing that its first, which is the value a
            // browser submits when none is marked; on a new form Title gives "0". A select with no
            // options gives null.
            if (node.Name == "select")
                return (node.SelectSingleNode("option[@selected]") ?? node.SelectSingleNode("option"))?.GetAttributeValue("value", "");
            // Other inputs give their decoded value attribute, and an empty string when there is
            // none.
            return WebUtility.HtmlDecode(node.GetAttributeValue("value", ""));
        }

        private static bool Shown(Browser browser, string buttonId)
        {
            // XPath 1.0 has no ends-with, so substring from string-length(@name) minus the length
            // takes the last Length + 1 characters. For "btnNext" (7 characters) these 8
            // characters must equal "$btnNext". Only input elements are checked, so link buttons
            // never count as shown.
            return browser.Document.DocumentNode.SelectSingleNode("//input[substring(@name, string-length(@name) - " + buttonId.Length + ")='$" + buttonId + "']") != null;
        }

        /// <summary>Whether the form panel is on the page (else the grid is).</summary>
        private static bool FormShown(Browser browser)
        {
            // The panel counts as shown when Browser.Text finds pnlSurfaceForm; null means it was
            // not rendered, and the grid is on the page instead.
            return browser.Text("pnlSurfaceForm") != null;
        }

        private static int ItemOf(string surname)
        {
            // Finds the item by its stored Surname value. Single throws unless exactly one item
            // has that surname, which is why every test uses fresh surnames.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueChar", SurnameFieldId + "," + surname, "", "pal_", false)
                .Cast<oSurfaceFieldData>().Single().surfaceItemId;
        }

        private static int CountOf(string surname)
        {
            // The number of items with this surname: 0 after a refused save, and still 1 after an
            // update, which shows that no copy was created.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueChar", SurnameFieldId + "," + surname, "", "pal_", false).Count;
        }

        private static oSurfaceItem Item(int itemId)
        {
            // Indexing [0] throws when the item does not exist.
            return (oSurfaceItem)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "", "pal_", false)[0];
        }

        private static oSurfaceFieldData Data(int itemId, int fieldId)
        {
            // Ordered by recId, so First takes the earliest value row when a field has more than
            // one for the item.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", itemId + "," + fieldId, "recId", "pal_", false)
                .Cast<oSurfaceFieldData>().First();
        }

        /// <summary>The numbered field's counter (oSurfaceField.controlledValue).</summary>
        private static int Counter()
        {
            // The counter holds the last number handed out: a new form offers Counter() + 1, and
            // after the save Counter() equals that number.
            var field = (oSurfaceField)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", PatientNumberFieldId.ToString(), "", "pal_", false)[0];
            return int.Parse(field.controlledValue);
        }

        private static int Save(object row)
        {
            int id = xData.SaveTyped("recId", row.GetType(), row, "pal_", false);
            Assert.True(id > 0);
            return id;
        }

        /// <summary>
        /// The display is the part after the last underscore, so "Grid7_Details_Count" shows as
        /// "Count". lookupCategory defaults to 0 unless given.
        /// </summary>
        private static int Field(int surfaceId, int parentId, string name, pNums.FieldType type, int sequence, bool isGrid = false, int lookupCategory = 0)
        {
            return Save(new oSurfaceField
            {
                surfaceId = surfaceId, parentId = parentId, surfaceFieldName = name, surfaceFieldDisplay = name.Substring(name.LastIndexOf('_') + 1),
                surfaceFieldTypeId = (int)type, sequence = sequence, isActive = true, isGrid = isGrid, lookupCategory = lookupCategory
            });
        }

        /// <summary>An item of a surface with one stored value per field (text or number), saved through xData.</summary>
        private static int StoredItem(int surfaceId, params object[] fieldValues)
        {
            // The item is stored active, with its wizard completed, created now by AdminUserId, so
            // it lists in the grid like a finished item.
            int item = Save(new oSurfaceItem { surfaceId = surfaceId, isActive = true, isWizardCompleted = true, dateCreated = DateTime.Now, createdBy = AdminUserId });
            // fieldValues alternate field id and value. An int goes to surfaceFieldValueNum and
            // anything else is cast to string for surfaceFieldValueChar; for example (5, "Smith",
            // 6, 3) stores text in field 5 and the number 3 in field 6.
            for (int i = 0; i < fieldValues.Length; i += 2)
            {
                var data = new oSurfaceFieldData { surfaceId = surfaceId, surfaceItemId = item, surfaceFieldID = (int)fieldValues[i], isActive = true };
                if (fieldValues[i + 1] is int) data.surfaceFieldValueNum = (int)fieldValues[i + 1];
                else data.surfaceFieldValueChar = (string)fieldValues[i + 1];
                Save(data);
            }
            return item;
        }

        /// <summary>
        /// A surface of the test's own, edited in the grid as the grid options say (Row or Grid):
        /// a tab, a group and two grid fields, text {name}_Details_Name and number {name}_Details_Count.
        /// Returns the surface and the two field ids.
        /// </summary>
        private static Tuple<oSurface, int, int> GridEditSurface(pNums.SurfaceGridEditType editType)
        {
            // A fresh name gives the page /pages/{name} to this test alone; no columnCount is set.
            var surface = new oSurface { name = Fresh("Grid"), surface = "Grid edit", isActive = true };
            surface.recId = Save(surface);
            int tab = Field(surface.recId, 0, surface.name, pNums.FieldType.Tab, 1);
            int group = Field(surface.recId, tab, surface.name + "_Details", pNums.FieldType.Group, 2);
            int name = Field(surface.recId, group, surface.name + "_Details_Name", pNums.FieldType.Text, 3, true);
            int count = Field(surface.recId, group, surface.name + "_Details_Count", pNums.FieldType.Number, 4, true);
            // The grid options row sets 10 rows a page and the edit type, Row or Grid, that the
            // edit tests depend on.
            Save(new oSurfaceGridOptions { surfaceId = surface.recId, pagingCount = 10, surfaceGridEditTypeId = (int)editType });
            return Tuple.Create(surface, name, count);
        }

        private static bool HasClass(HtmlNode node, string css)
        {
            // The class attribute is split on spaces and matched whole, so "noShowX" does not
            // count as "noShow".
            return node.GetAttributeValue("class", "").Split(' ').Contains(css);
        }

        #endregion

        #region Grid, New

        [Fact]
        public void GridListsItemsWithCountAndPagesAndSearches()
        {
            // Ten fresh items, the newest ones: the first page (10 a page) holds them all.
            string tag = Fresh("Grid");
            // one more (or two) so that the count does not fill its last page
            StoredItem(PatientProfileId, SurnameFieldId, Fresh("Filler"));
            // If the count is a multiple of 10 after one filler, a second filler is added. The ten
            // tagged items then keep the remainder non-zero: 30 becomes 31, then 41, which is 5
            // pages.
            if (xData.GetSurfaceDataCount(PatientProfileId, 0, false) % 10 == 0) StoredItem(PatientProfileId, SurnameFieldId, Fresh("Filler"));
            for (int i = 0; i < 10; i++) StoredItem(PatientProfileId, SurnameFieldId, tag + "-" + i);
            // The count includes every item of the seeded surface, not just this test's, so it is
            // read back after the inserts.
            int count = xData.GetSurfaceDataCount(PatientProfileId, 0, false);
            Assert.True(count > 10);

            using (var browser = SignedIn(AdminUserId))
            {
                Assert.Equal(count.ToString(), browser.Text("lblCount"));
                // Ceiling division by the page size: for 41 items, (41 + 9) / 10 = 5.
                Assert.Equal(((count + 9) / 10).ToString(), browser.Text("lblPageCount"));
                Assert.Equal(10, Rows(browser).Count);
                // The grid lists the newest item first, so the last tagged item, tag-9, is on the
                // first row.
                Assert.Contains(tag + "-9", WebUtility.HtmlDecode(Rows(browser)[0].InnerText));

                browser.PostBack("btnPageNext");
                Assert.Equal("2", Value(browser, "txbPageNumber"));
                Assert.NotEmpty(Rows(browser));
                // All ten tagged items sit on page 1, so page 2 shows none of them.
                Assert.DoesNotContain(tag, browser.Html);

                // Reloading the page resets the paging before the search. "tag-4" can match only
                // one of the ten tags, since their suffixes run from 0 to 9.
                browser.Get(Page).Click("btnSearch", Values("txbSearchSurface", tag + "-4"));
                Assert.Single(Rows(browser));
                Assert.Contains(tag + "-4", WebUtility.HtmlDecode(Rows(browser)[0].InnerText));
            }
        }

        [Fact]
        public void NewShowsAnEmptyForm()
        {
            using (var browser = SignedIn(AdminUserId))
            {
                Assert.False(FormShown(browser));
                browser.PostBack("btnNew");

                Assert.Equal("", Value(browser, P + "FirstNames"));
                Assert.Equal("", Value(browser, P + "Surname"));
                // No title is chosen on a new form, so the drop-down reports "0".
                Assert.Equal("0", Value(browser, P + "Title"));
                Assert.Null(Input(browser, P + "SMSReminders").Attributes["checked"]);
                // the numbered field shows the next number
                Assert.Equal((Counter() + 1).ToString(), Value(browser, P + "PatientNumber"));
                Assert.True(FormShown(browser));
                // The admin gets the form's own Save on a new item; the wizard test shows that the
                // restricted user does not.
                Assert.True(Shown(browser, SaveButton));
            }
        }

        #endregion

        #region Save

        [Fact]
        public void SaveStoresTheItemAndItsValuesAndStaysOnTheForm()
        {
            string surname = Fresh("Save");
            using (var browser = SignedIn(AdminUserId))
            {
                // Read before New: the number offered on the form, and posted back with the save,
                // should be the counter plus one.
                int next = Counter() + 1;
                browser.PostBack("btnNew");
                // The date is posted day first, and 14/02/1980 is stored as 14 February 1980.
                browser.Click(SaveButton, Patient(surname, P + "Title", TitleMrs, P + "DateofBirth", "14/02/1980",
                    P + "MobileNumber", "0820000001", P + "SMSReminders", "on", P + "PatientNumber", next.ToString()));

                Assert.Contains("your item was created successfully.", browser.Html);
                Assert.Equal(surname, Value(browser, P + "Surname"));
                int item = ItemOf(surname);
                Assert.True(Item(item).isActive);
                Assert.Equal("Ann", Data(item, FirstNamesFieldId).surfaceFieldValueChar);
                // The posted Title value TitleMrs is stored as lookup id 2.
                Assert.Equal(2, Data(item, TitleFieldId).surfaceFieldLookupID);
                Assert.Equal(new DateTime(1980, 2, 14), Data(item, DateOfBirthFieldId).surfaceFieldValueDate);
                Assert.Equal("0820000001", Data(item, MobileFieldId).surfaceFieldValueChar);
                Assert.True(Data(item, SmsFieldId).surfaceFieldValueBool);
                // the numbered field takes the next number and keeps the counter
                Assert.Equal(next, Data(item, PatientNumberFieldId).surfaceFieldValueNum);
                Assert.Equal(next, Counter());
            }
        }

        [Fact]
        public void SaveAndBackStoresTheItemAndShowsTheGrid()
        {
            string surname = Fresh("Back");
            using (var browser = SignedIn(AdminUserId))
            {
                browser.PostBack("btnNew");
                // Saving through btnSaveBack leaves the form, and the new item leads the grid.
                browser.PostBack("btnSaveBack", Patient(surname));

                Assert.True(Item(ItemOf(surname)).isActive);
                Assert.False(FormShown(browser));
                Assert.Contains(surname, WebUtility.HtmlDecode(Rows(browser)[0].InnerText));
            }
        }

        [Fact]
        public void SaveAndNewStoresTheItemAndOpensAnEmptyFormWithTheNextNumber()
        {
            string surname = Fresh("AndNew");
            using (var browser = SignedIn(AdminUserId))
            {
                browser.PostBack("btnNew");
                // The number the new form offers is the one the save stores, and the next empty
                // form offers one more.
                int first = int.Parse(Value(browser, P + "PatientNumber"));
                browser.PostBack("btnSaveAndNew", Patient(surname));

                int item = ItemOf(surname);
                Assert.Equal(first, Data(item, PatientNumberFieldId).surfaceFieldValueNum);
                Assert.Equal("", Value(browser, P + "Surname"));
                Assert.Equal((first + 1).ToString(), Value(browser, P + "PatientNumber"));
            }
        }

        [Fact]
        public void SaveDraftStoresAnInactiveItemShownAsDraft()
        {
            string surname = Fresh("Draft");
            using (var browser = SignedIn(AdminUserId))
            {
                browser.PostBack("btnNew");
                // A draft is stored inactive, and the grid marks its surname label with the draft
                // class.
                browser.PostBack("btnSaveDraft", Patient(surname));

                Assert.False(Item(ItemOf(surname)).isActive);
                var label = Row(browser, surname).SelectSingleNode(".//span[contains(@id,'lbl" + P + "Surname')]");
                Assert.True(HasClass(label, "draft"));
            }
        }

        [Fact]
        public void DuplicateInAUniqueFieldIsRefused()
        {
            string surname = Fresh("Unique"), other = Fresh("Other");
            using (var browser = SignedIn(AdminUserId))
            {
                NewPatient(browser, surname);
                browser.Get(Page).PostBack("btnNew");
                // The ID number equals the first patient's surname upper-cased, so the refusal
                // shows that the uniqueness check ignores case; CountOf then shows that nothing
                // was stored.
                browser.Click(SaveButton, Patient(other, P + "IDPassportNumber", surname.ToUpper()));

                Assert.Equal("ID / Passport Number is not unique.", browser.Text("lblResult"));
                Assert.Equal(0, CountOf(other));
            }
        }

        #endregion

        #region Edit

        [Fact]
        public void EditInTheFormUpdatesTheItem()
        {
            string surname = Fresh("Edit");
            using (var browser = SignedIn(AdminUserId))
            {
                int item = NewPatient(browser, surname, P + "MobileNumber", "0820000002");
                // The edit form opens filled from the stored values, which are read back before
                // the change.
                OpenRow(browser, surname, "lnkEdit");
                Assert.Equal("0820000002", Value(browser, P + "MobileNumber"));
                Assert.Equal(surname, Value(browser, P + "Surname"));

                // Only the mobile number is posted. The surname keeps its value, since CountOf
                // still finds exactly one item with it.
                browser.Click(SaveButton, Values(P + "MobileNumber", "0820000003"));

                Assert.Contains("your item was updated successfully.", browser.Html);
                Assert.Equal("0820000003", Data(item, MobileFieldId).surfaceFieldValueChar);
                Assert.Equal(1, CountOf(surname));
            }
        }

        [Fact]
        public void EditInARowUpdatesThatRow()
        {
            var s = GridEditSurface(pNums.SurfaceGridEditType.Row);
            string name = Fresh("Row"), renamed = Fresh("Renamed");
            string nameId = s.Item1.name + "_Details_Name", countId = s.Item1.name + "_Details_Count";
            // The one stored item holds the name text and the number 3 in the grid fields.
            int item = StoredItem(s.Item1.recId, s.Item2, name, s.Item3, 3);
            using (var browser = SignedIn(AdminUserId, "/pages/" + s.Item1.name))
            {
                // The surface has a single item, so the row is found without a search.
                browser.PostBack(RowLink(browser, name, "lnkEdit"));
                // the row's inputs show, holding its values
                var input = RowInput(browser, name, nameId);
                // In row edit the row's inputs lose the noShow class and hold the stored values,
                // and the row's save link shows.
                Assert.False(HasClass(input, "noShow"));
                Assert.Equal(name, input.GetAttributeValue("value", ""));
                Assert.Equal("3", RowInput(browser, name, countId).GetAttributeValue("value", ""));
                Assert.False(HasClass(Row(browser, name).SelectSingleNode(".//a[contains(@id,'lnkSaveRow')]"), "noShow"));

                // The new values are posted under the row inputs' own names, and the grid
                // re-renders with the renamed row.
                browser.PostBack(RowLink(browser, name, "lnkSaveRow"), Values(input.GetAttributeValue("name", ""), renamed,
                    RowInput(browser, name, countId).GetAttributeValue("name", ""), "7"));

                Assert.Equal(renamed, Data(item, s.Item2).surfaceFieldValueChar);
                Assert.Equal(7, Data(item, s.Item3).surfaceFieldValueNum);
                Assert.Contains(renamed, WebUtility.HtmlDecode(Rows(browser)[0].InnerText));
            }
        }

        [Fact]
        public void EditInTheWholeGridUpdatesEveryRow()
        {
            var s = GridEditSurface(pNums.SurfaceGridEditType.Grid);
            string first = Fresh("First"), second = Fresh("Second");
            string nameId = s.Item1.name + "_Details_Name";
            int item1 = StoredItem(s.Item1.recId, s.Item2, first, s.Item3, 1);
            int item2 = StoredItem(s.Item1.recId, s.Item2, second, s.Item3, 2);
            using (var browser = SignedIn(AdminUserId, "/pages/" + s.Item1.name))
            {
                // Clicking edit on one row opens every row's inputs in grid edit mode.
                browser.PostBack(RowLink(browser, first, "lnkEdit"));
                // every row's inputs show
                Assert.False(HasClass(RowInput(browser, first, nameId), "noShow"));
                Assert.False(HasClass(RowInput(browser, second, nameId), "noShow"));

                // One save posts both rows' inputs, and both items are updated.
                browser.PostBack(RowLink(browser, first, "lnkSaveRow"), Values(
                    RowInput(browser, first, nameId).GetAttributeValue("name", ""), first + "x",
                    RowInput(browser, second, nameId).GetAttributeValue("name", ""), second + "y"));

                Assert.Equal(first + "x", Data(item1, s.Item2).surfaceFieldValueChar);
                Assert.Equal(second + "y", Data(item2, s.Item2).surfaceFieldValueChar);
            }
        }

        #endregion

        #region View, clone, delete

        [Fact]
        public void ViewShowsTheValues()
        {
            string surname = Fresh("View");
            using (var browser = SignedIn(AdminUserId))
            {
                // The checkbox is shown in the view as "Yes", the title by its display "Mrs", and
                // the date in the same day-first form in which it was entered.
                NewPatient(browser, surname, P + "Title", TitleMrs, P + "DateofBirth", "03/07/1975", P + "SMSReminders", "on");
                OpenRow(browser, surname, "lnkView");

                Assert.False(FormShown(browser));
                Assert.Equal(surname, browser.Text("lblv" + P + "Surname"));
                Assert.Equal("Ann", browser.Text("lblv" + P + "FirstNames"));
                Assert.Equal("Mrs", browser.Text("lblv" + P + "Title"));
                Assert.Equal("03/07/1975", browser.Text("lblv" + P + "DateofBirth"));
                Assert.Equal("Yes", browser.Text("lblv" + P + "SMSReminders"));
            }
        }

        [Fact]
        public void CloneSavesANewItemFromACopy()
        {
            string surname = Fresh("Source"), copy = Fresh("Copy");
            using (var browser = SignedIn(AdminUserId))
            {
                int source = NewPatient(browser, surname, P + "MobileNumber", "0820000004");
                // The clone's form opens holding the source's values.
                OpenRow(browser, surname, "lnkClone");
                Assert.Equal(surname, Value(browser, P + "Surname"));
                Assert.Equal("0820000004", Value(browser, P + "MobileNumber"));

                // The surname and the unique ID number are changed, and the other values are
                // carried over from the source.
                browser.Click(SaveButton, Values(P + "Surname", copy, P + "IDPassportNumber", copy));

                Assert.Contains("your item was created successfully.", browser.Html);
                int clone = ItemOf(copy);
                Assert.NotEqual(source, clone);
                Assert.Equal("0820000004", Data(clone, MobileFieldId).surfaceFieldValueChar);
                // The source keeps its own surname; the clone is a separate item with the copied
                // mobile number.
                Assert.Equal(surname, Data(source, SurnameFieldId).surfaceFieldValueChar);
                // the saved clone is an item of its own: the next save updates it
                browser.Click(SaveButton);
                Assert.Contains("your item was updated successfully.", browser.Html);
            }
        }

        [Fact]
        public void ACloneLeftWithCancelLeavesTheNextEditAnUpdate()
        {
            string edited = Fresh("Edited"), cloned = Fresh("Cloned");
            using (var browser = SignedIn(AdminUserId))
            {
                int item = NewPatient(browser, edited, P + "MobileNumber", "0820000005");
                NewPatient(browser, cloned);
                OpenRow(browser, cloned, "lnkClone");
                // The clone is left with the form's own Cancel, whose posted name is prefixed with
                // the surface name like SaveButton.
                browser.Click("PatientProfile$btnCancel");
                // the edit is opened from the grid of the same page, which keeps the page's state
                browser.Click("btnSearch", Values("txbSearchSurface", edited));
                browser.PostBack(RowLink(browser, edited, "lnkEdit"));

                // This save must update the edited item; CountOf confirms that no second item with
                // its surname appeared.
                browser.Click(SaveButton, Values(P + "MobileNumber", "0820000006"));

                Assert.Contains("your item was updated successfully.", browser.Html);
                Assert.Equal("0820000006", Data(item, MobileFieldId).surfaceFieldValueChar);
                Assert.Equal(1, CountOf(edited));
            }
        }

        [Fact]
        public void DeleteHidesTheItem()
        {
            string surname = Fresh("Delete");
            using (var browser = SignedIn(AdminUserId))
            {
                int item = NewPatient(browser, surname);
                // Remove takes effect in a single postback. The item's row is kept with isDeleted
                // set, and the search no longer lists it.
                OpenRow(browser, surname, "lnkRemove");

                Assert.Equal("the selected item was deleted successfully.", browser.Text("lblResult"));
                Assert.True(Item(item).isDeleted);
                browser.Get(Page).Click("btnSearch", Values("txbSearchSurface", surname));
                Assert.Empty(Rows(browser));
            }
        }

        #endregion

        #region Wizard

        [Fact]
        public void WizardNextPreviousFinishAndCancelMoveThroughTheTabsAndFinishTheItem()
        {
            string surname = Fresh("Wizard");
            using (var browser = SignedIn(RestrictedUserId))
            {
                // Cancel on the first tab goes back to the grid.
                browser.PostBack("btnNew");
                // On the first tab only Next and Cancel show: no Finish, no Previous, and no Save.
                Assert.True(Shown(browser, "btnNext") && Shown(browser, "btnCancelWizzard"));
                Assert.False(Shown(browser, "btnFinish") || Shown(browser, "btnPrevious") || Shown(browser, SaveButton));
                browser.Click("btnCancelWizzard");
                Assert.False(FormShown(browser));
                Assert.NotNull(Input(browser, "txbSearchSurface"));

                // Next saves the first tab and moves to the second (the last: Finish).
                browser.PostBack("btnNew");
                // Next posts the patient values, which stores the item and records MedicalAidTabId
                // as its lastTabCompleted.
                browser.Click("btnNext", Patient(surname));
                int item = ItemOf(surname);
                Assert.Equal(MedicalAidTabId, Item(item).lastTabCompleted);
                // setCurrentTab counts from zero, so 1 is the second tab.
                Assert.Contains("setCurrentTab(1)", browser.Html);
                Assert.True(Shown(browser, "btnFinish") && Shown(browser, "btnPrevious"));
                Assert.False(Shown(browser, "btnNext"));

                // Previous goes back to the first tab.
                browser.Click("btnPrevious");
                Assert.Contains("setCurrentTab(0)", browser.Html);
                Assert.True(Shown(browser, "btnNext"));
                Assert.False(Shown(browser, "btnFinish"));

                // Next, then Finish on the second tab: the item is finished.
                browser.Click("btnNext");
                // Finish posts the MedicalAid tab's value. The item is then completed,
                // lastTabCompleted goes back to 0, and the completion modal script is rendered.
                browser.Click("btnFinish", Values("MedicalAid_MedicalAidDetails_MedicalAidName", "Acme Health"));
                Assert.True(Item(item).isWizardCompleted);
                Assert.Equal(0, Item(item).lastTabCompleted);
                Assert.Equal("Acme Health", Data(item, 15).surfaceFieldValueChar);
                // Next, Previous, Next and Finish all worked on one item; no second patient with
                // this surname was created.
                Assert.Equal(1, CountOf(surname));
                Assert.Contains("$('#modCompleteReg').modal();", browser.Html);
            }
        }

        #endregion

        #region Rules: generated markup, ViewState

        /// <summary>
        /// The page template handed to BuildSurfaceMarkup: seven comment placeholders joined by
        /// '|'.
        /// </summary>
        private const string Template = "<!--REGISTER-->|<!--GRID-->|<!--COMPARE-->|<!--TABS-F-->|<!--FORM-->|<!--TABS-V-->|<!--VIEW-->";

        /// <summary>The markup holds a tag (asp:TextBox, li, …) whose ID is id.</summary>
        private static void HasControl(string markup, string tag, string id)
        {
            // Matches "<" + tag, whitespace, then an ID or id attribute equal to the given id
            // inside the same tag. For tag li and id li_fRoles7, this matches <li class="a"
            // id="li_fRoles7">. The failure message names the missing control.
            Assert.True(Regex.IsMatch(markup, "<" + Regex.Escape(tag) + "\\s[^>]*\\b(ID|id)=\"" + Regex.Escape(id) + "\"[^>]*"),
                "no <" + tag + " ID=\"" + id + "\">");
        }

        /// <summary>A surface of the test's own with one field of each role in one group of one tab; returns the surface.</summary>
        private static oSurface RolesSurface(bool comparable)
        {
            // With comparable set, the surface gets isComparable and two columns, which gives the
            // compare view its two columns; otherwise columnCount is 0.
            var surface = new oSurface { name = Fresh("Roles"), surface = "Roles", isActive = true, isComparable = comparable, columnCount = comparable ? 2 : 0 };
            surface.recId = Save(surface);
            int tab = Field(surface.recId, 0, surface.name, pNums.FieldType.Tab, 1);
            int group = Field(surface.recId, tab, surface.name + "_G", pNums.FieldType.Group, 2);
            // Field sequences start at 3, after the tab and the group.
            int seq = 3;
            // each field is named by its role
            foreach (var role in new Dictionary<string, pNums.FieldType> { { "Text", pNums.FieldType.Text }, { "Number", pNums.FieldType.Number },
                { "Decimal", pNums.FieldType.Decimal }, { "Date", pNums.FieldType.Date }, { "Checkbox", pNums.FieldType.Checkbox },
                { "DropDown", pNums.FieldType.DropDown }, { "RadioButtonList", pNums.FieldType.RadioButtonList }, { "MultiSelect", pNums.FieldType.MultiSelect },
                { "currency", pNums.FieldType.Currency }, { "Telephone", pNums.FieldType.txtMultiple }, { "CheckBoxList", pNums.FieldType.CheckBoxList },
                { "Image", pNums.FieldType.Image }, { "Button", pNums.FieldType.Button }, { "Note", pNums.FieldType.Note },
                { "Attachment", pNums.FieldType.Attachment }, { "Notes", pNums.FieldType.Notes } })
                Field(surface.recId, group, surface.name + "_G_" + role.Key, role.Value, seq++, true, 1);   // lookups: category 1 (Title)
            // Every role field is a grid field using lookup category 1, so the drop-down, list and
            // check-box roles get options.
            return surface;
        }

        [Fact]
        public void GeneratedFormAndViewHoldTheControlsTheCodeLooksUpForEachRole()
        {
            var s = RolesSurface(false);
            // The markup is built straight from the surface rows, with no browser and no page
            // request.
            string m = surfaceHandler.BuildSurfaceMarkup(s, Template);
            string n = s.name + "_G_";

            // tabs and groups, form and view
            HasControl(m, "li", "li_f" + s.name);
            HasControl(m, "li", "li_v" + s.name);
            HasControl(m, "span", "f" + s.name + "Hidden");
            HasControl(m, "div", "divf" + s.name + "_G");
            HasControl(m, "asp:UpdatePanel", "up" + s.name + "_G");
            HasControl(m, "div", "divv" + s.name + "_G");
            // The form's group div is a server control, so its attributes must include
            // runat="server".
            Assert.Contains("id=\"divf" + s.name + "_G\" runat=\"server\"", m);

            // inputs by surfaceFieldName
            foreach (var role in new[] { "Text", "Number", "Decimal", "Date", "currency" })
                HasControl(m, "asp:TextBox", n + role);
            HasControl(m, "asp:CheckBox", n + "Checkbox");
            HasControl(m, "asp:DropDownList", n + "DropDown");
            HasControl(m, "asp:TextBox", "reason" + n + "DropDown");               // "Other" wants a reason
            HasControl(m, "asp:RequiredFieldValidator", "req" + n + "DropDown");
            HasControl(m, "asp:RadioButtonList", n + "RadioButtonList");
            HasControl(m, "asp:ListBox", n + "MultiSelect");
            // The txtMultiple role yields six text boxes, numbered 1 to 6 after the field name.
            for (int i = 1; i <= 6; i++) HasControl(m, "asp:TextBox", n + "Telephone" + i);
            HasControl(m, "asp:Panel", n + "CheckBoxList");
            // A check box and a text box suffixed with _5, the same value TitleOther posts for the
            // "Other" entry that gets a reason box in the drop-down.
            HasControl(m, "asp:CheckBox", n + "CheckBoxList_5");
            HasControl(m, "asp:TextBox", n + "CheckBoxList_5Text");
            HasControl(m, "telerik:RadAsyncUpload", n + "Image");
            HasControl(m, "div", n + "ImageDiv");
            HasControl(m, "asp:Button", n + "Button");
            HasControl(m, "textarea", n + "Note");
            HasControl(m, "div", n + "AttachmentfAttachments");
            HasControl(m, "div", n + "NotesfNotes");
            HasControl(m, "asp:LinkButton", "lnkInEd" + n + "Text");               // the designer's inline buttons
            HasControl(m, "asp:LinkButton", "lnkInAd" + s.name + "_G");

            // the view: a label lblv + name (a text area for notes), the module lists
            foreach (var role in new[] { "Text", "Number", "Decimal", "Date", "Checkbox", "DropDown", "RadioButtonList", "MultiSelect", "currency", "CheckBoxList" })
                HasControl(m, "asp:Label", "lblv" + n + role);
            HasControl(m, "textarea", "lblv" + n + "Note");
            HasControl(m, "div", "v" + n + "ImageDiv");
            HasControl(m, "asp:Button", "btnv" + n + "Button");
            HasControl(m, "div", n + "AttachmentvAttachments");
            HasControl(m, "div", n + "NotesvNotes");
        }

        [Fact]
        public void GeneratedGridAndCompareHoldTheRowAndColumnControls()
        {
            var s = RolesSurface(true);
            string m = surfaceHandler.BuildSurfaceMarkup(s, Template);
            string n = s.name + "_G_";

            HasControl(m, "asp:Repeater", "rptSurfaceGrid");
            Assert.Contains("OnItemDataBound=\"rptSurfaceGrid_ItemDataBound\"", m);
            foreach (var id in new[] { "hfActive", "hfStatus" }) HasControl(m, "asp:HiddenField", id);
            HasControl(m, "asp:Label", "lblStatus");
            HasControl(m, "th", "thEdit");
            HasControl(m, "th", "thDelete");
            foreach (var id in new[] { "lnkEdit", "lnkSaveRow", "lnkRemove", "lnkCancel", "lnkView", "lnkClone" })
                Assert.Matches("<asp:LinkButton ID=\"" + id + "\"[^>]*CommandArgument='<%# Eval\\(\"itemID\"\\) %>'", m);

            // a cell per grid field: lbl + name, lblToSort + name, and the input the row / grid edit reads
            HasControl(m, "asp:Label", "lbl" + n + "Text");
            HasControl(m, "asp:Label", "lblToSort" + n + "Text");
            // The grid's own text box for a field starts with the noShow class, which row or grid
            // edit removes.
            Assert.Matches("<asp:TextBox ID=\"" + n + "Text\"[^>]*noShow", m);
            HasControl(m, "asp:CheckBox", "lblchk" + n + "Checkbox");
            // In the grid the RadioButtonList role is edited through a hidden DropDownList.
            Assert.Matches("<asp:DropDownList ID=\"" + n + "RadioButtonList\"[^>]*noShow", m);

            // the compare view: a drop-down per column, and a label per field and column
            for (int i = 1; i <= 2; i++)
            {
                // The compare controls are named by column number and the surface's recId, for
                // example ddlCompare_1__42 and lnkEdit_1__42.
                HasControl(m, "asp:DropDownList", "ddlCompare_" + i + "__" + s.recId);
                HasControl(m, "asp:LinkButton", "lnkEdit_" + i + "__" + s.recId);
                HasControl(m, "asp:Label", "lblC_" + i + n + "Text");
            }
        }

        [Fact]
        public void TheItemBeingEditedIsKeptAcrossAPostback()
        {
            string surname = Fresh("Kept");
            using (var browser = SignedIn(AdminUserId))
            {
                int item = NewPatient(browser, surname);
                // only the restricted user gets the wizard: the tabs hidden from it stay shown to the others
                Assert.DoesNotContain("display", browser.Document.DocumentNode.SelectSingleNode("//a[@href='#f_PatientProfile_Medical']/..").GetAttributeValue("style", ""));
                // an unfinished wizard item: only the restricted user gets the wizard's buttons (no Save)
                OpenRow(browser, surname, "lnkEdit");
                // Before "Other" is chosen, the Title reason box is disabled.
                Assert.NotNull(Input(browser, "reason" + P + "Title").Attributes["disabled"]);

                // choosing "Other" posts back (the reason box opens); the save after it updates the same item
                browser.PostBack(P + "Title", Values(P + "Title", TitleOther));
                Assert.Null(Input(browser, "reason" + P + "Title").Attributes["disabled"]);
                // Only the reason is posted; the save still updates the item opened before the
                // postback.
                browser.Click(SaveButton, Values("reason" + P + "Title", "Prof"));

                Assert.Contains("your item was updated successfully.", browser.Html);
                Assert.Equal(1, CountOf(surname));
                // The title's lookup id 5 and its reason text are stored together in the Title
                // field's value row.
                Assert.Equal(5, Data(item, TitleFieldId).surfaceFieldLookupID);
                Assert.Equal("Prof", Data(item, TitleFieldId).surfaceFieldValueChar);
                // The surname still maps to the same item id, so the item was kept across the
                // postback.
                Assert.Equal(item, ItemOf(surname));
            }
        }

        #endregion
    }
}
