/*
 * Exercises the admin controls on a surface page through the running site and checks each result
 * twice: in the returned HTML and in the pal_ tables through xData. Every test builds its own
 * surface with NewSurface, signs in with OnSurface, then drives postbacks with Browser.Click and
 * Browser.PostBack, and each step reads the page the previous one returned. The helpers share no
 * state beyond the Browser passed in. Lookups such as Category and the Single calls depend on
 * Fresh names matching exactly one record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using framework_business;
using Xunit;
using static tests.Browser;

namespace tests
{
    /// <summary>
    /// The admin controls the surface hosts (web/controls/admin/): picklist categories and entries,
    /// grid options, and notes, driven through the running site on a surface each test makes for
    /// itself (fresh names, so tests never see each other's data and can run again on the same
    /// database), signed in as the admin user.
    /// </summary>
    public class AdminControlsTests
    {
        #region Helpers

        /// <summary>
        /// User id chosen in the sign-in dropdown; OnSurface asserts that choosing it shows "Signed
        /// in as admin".
        /// </summary>
        private const int AdminUserId = 8;

        /// <summary>
        /// Saves any record type through xData under the pal_ prefix, keyed by recId. It fails the
        /// test at once unless a positive id comes back, so later steps never build on a parent
        /// that was not stored.
        /// </summary>
        private static int Save(object item)
        {
            int id = xData.SaveTyped("recId", item.GetType(), item, "pal_", false);
            Assert.True(id > 0);
            return id;
        }

        /// <summary>
        /// Adds one surface field under parentId and returns its id. The display is the text after
        /// the last underscore, so "Admin1a2b_Details_Name" shows "Name"; a name with no underscore
        /// gives LastIndexOf -1, start 0, and the whole name shows. Only Text fields are marked as
        /// grid columns, so the grid here has the Name column alone.
        /// </summary>
        private static int Field(int surfaceId, int parentId, string name, pNums.FieldType type, int sequence)
        {
            return Save(new oSurfaceField
            {
                surfaceId = surfaceId, parentId = parentId, surfaceFieldName = name, surfaceFieldDisplay = name.Substring(name.LastIndexOf('_') + 1),
                surfaceFieldTypeId = (int)type, sequence = sequence, isActive = true, isGrid = type == pNums.FieldType.Text
            });
        }

        /// <summary>
        /// A new active surface: one tab, one group, a text field ({prefix}_Details_Name) and a notes
        /// field ({prefix}_Details_Notes). Returns the surface; the field prefix is its name.
        /// </summary>
        private static oSurface NewSurface()
        {
            // Fresh gives a unique name, which also becomes the page path /pages/{name} and the
            // prefix of every field name below.
            var surface = new oSurface { name = Fresh("Admin"), surface = "Admin demo", isActive = true, columnCount = 1 };
            surface.recId = Save(surface);
            // Parents chain the tab (parent 0) to the group to the two fields, with sequences 1 to
            // 4 in that order.
            int tab = Field(surface.recId, 0, surface.name, pNums.FieldType.Tab, 1);
            int group = Field(surface.recId, tab, surface.name + "_Details", pNums.FieldType.Group, 2);
            Field(surface.recId, group, surface.name + "_Details_Name", pNums.FieldType.Text, 3);
            Field(surface.recId, group, surface.name + "_Details_Notes", pNums.FieldType.Notes, 4);
            return surface;
        }

        /// <summary>A browser signed in as the admin user, on the surface's canvas page.</summary>
        private static Browser OnSurface(oSurface surface)
        {
            // The GET loads the home form and its state fields; Click posts it back with the
            // chosen user, and the cookie container keeps the signed-in session for the surface
            // page.
            var browser = new Browser().Get("/home");
            browser.Click("btnSignIn", Values("ddUsers", AdminUserId.ToString()));
            Assert.Contains("Signed in as admin", browser.Html);
            browser.Get("/pages/" + surface.name);
            Assert.Equal(HttpStatusCode.OK, browser.Status);
            // Url is the address after redirects, so this also catches a redirect away from the
            // surface page.
            Assert.Contains(surface.name, browser.Url);
            return browser;
        }

        /// <summary>
        /// Value of the option marked selected in the named dropdown, or null when none carries the
        /// selected attribute. Unlike Browser.Inputs it does not fall back to the first option, so
        /// the tests see only what the server marked.
        /// </summary>
        private static string Selected(Browser browser, string id)
        {
            var option = browser.Document.DocumentNode.SelectSingleNode("//select[@name='" + browser.Name(id) + "']/option[@selected]");
            return option == null ? null : option.GetAttributeValue("value", "");
        }

        /// <summary>
        /// Reads the category back by its exact name; Single throws on zero or several matches,
        /// which the fresh names are there to rule out.
        /// </summary>
        private static oSurfaceLookupCategory Category(string name)
        {
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "lookupCategory", name, "", "pal_", false)
                .Cast<oSurfaceLookupCategory>().Single();
        }

        /// <summary>Adds a category through the categories control, then closes its modal (the surface reloads the picklists).</summary>
        private static oSurfaceLookupCategory AddCategory(Browser browser, string name)
        {
            browser.Click("btnAddCategory", Values("txtNewCategory", name));
            // The page holds the name HTML-encoded, so the encoded form is what is searched for.
            Assert.Contains(WebUtility.HtmlEncode(name), browser.Html);
            browser.Click("btnCloseCategory");
            return Category(name);
        }

        /// <summary>The postback target of the first entry's edit link.</summary>
        private static string EditLink(Browser browser)
        {
            // Only the first match is taken; the test that calls this has a single entry in the
            // list.
            var link = browser.Document.DocumentNode.SelectSingleNode("//a[contains(@id,'lnkEditLookup')]");
            var href = WebUtility.HtmlDecode(link.GetAttributeValue("href", ""));
            // The href holds javascript:__doPostBack('target',''), and the target is the text
            // between the first two single quotes.
            int start = href.IndexOf('\'') + 1;
            return href.Substring(start, href.IndexOf('\'', start) - start);
        }

        #endregion

        [Fact]
        public void PicklistCategoryAndEntryAreAddedAndListed()
        {
            var surface = NewSurface();
            var browser = OnSurface(surface);
            // Each Fresh call appends ten hex characters, so these names differ from each other
            // and from earlier runs.
            string categoryName = Fresh("Category ");
            string display = Fresh("Entry ");

            var category = AddCategory(browser, categoryName);
            Assert.True(category.isActive);
            // the picklist control offers the new category once the surface reloads it
            Assert.NotNull(browser.Document.DocumentNode.SelectSingleNode(
                "//select[@name='" + browser.Name("ddLookupCategories") + "']/option[@value='" + category.recId + "']"));

            // Choosing the category is a postback of the dropdown itself, and the entry saved next
            // goes under the chosen category.
            browser.PostBack("ddLookupCategories", Values("ddLookupCategories", category.recId.ToString()));
            browser.Click("btnSaveLookup", Values("txtLookupDisplay", display, "txtLookupCustomCode", "C1"));

            Assert.Contains(display, browser.Html);
            // Single also proves that one save made exactly one entry in the new category.
            var entry = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId", category.recId.ToString(), "", "pal_", false)
                .Cast<oSurfaceLookup>().Single();
            Assert.Equal(display, entry.display);
            Assert.Equal("C1", entry.customCode);

            // the same name again (any case) is refused
            browser.Click("btnAddCategory", Values("txtNewCategory", categoryName.ToUpper()));
            // The result label reports the refusal, and the query by the original name still finds
            // one record, so no second category was stored.
            Assert.Contains("already exists", browser.Text("lblCategoryResult"));
            Assert.Single(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "lookupCategory", categoryName, "", "pal_", false));
        }

        [Fact]
        public void PicklistEntryDisplayAndCustomCodeAreEdited()
        {
            var surface = NewSurface();
            var browser = OnSurface(surface);
            var category = AddCategory(browser, Fresh("Category "));
            string display = Fresh("Entry "), edited = Fresh("Edited ");

            browser.PostBack("ddLookupCategories", Values("ddLookupCategories", category.recId.ToString()));
            browser.Click("btnSaveLookup", Values("txtLookupDisplay", display, "txtLookupCustomCode", "A"));
            // The edit link loads the saved entry into the same inputs, as the next assertion
            // checks; saving then updates it.
            browser.PostBack(EditLink(browser));
            Assert.Equal(display, browser.Document.DocumentNode.SelectSingleNode("//input[@name='" + browser.Name("txtLookupDisplay") + "']").GetAttributeValue("value", ""));
            browser.Click("btnSaveLookup", Values("txtLookupDisplay", edited, "txtLookupCustomCode", "B"));

            // Single confirms the second save changed the entry instead of adding another.
            var entry = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId", category.recId.ToString(), "", "pal_", false)
                .Cast<oSurfaceLookup>().Single();
            Assert.Equal(edited, entry.display);
            Assert.Equal("B", entry.customCode);
            Assert.Contains(edited, browser.Html);
            // The old display cannot sit inside the new one, since their prefixes and Fresh
            // suffixes differ, so its absence means the list was refreshed.
            Assert.DoesNotContain(display, browser.Html);
        }

        [Fact]
        public void PagingCountIsSavedAndUsedByTheGrid()
        {
            var surface = NewSurface();
            var browser = OnSurface(surface);
            // 50 is what the dropdown shows before the surface has any saved grid options.
            Assert.Equal("50", Selected(browser, "ddSurfaceEntries"));

            // Posting "on" is what a checked checkbox sends; the layout toggle is switched on
            // before btnGrid is clicked.
            browser.PostBack("chkToggleLayout", Values("chkToggleLayout", "on"));
            browser.Click("btnGrid");
            Assert.Equal("50", browser.Document.DocumentNode.SelectSingleNode("//input[@name='" + browser.Name("txtPagingCount") + "']").GetAttributeValue("value", ""));
            // The Form edit type is sent as its integer value, as the dropdown's option values
            // are.
            browser.Click("btnSaveGridOptions", Values("txtPagingCount", "10", "ddGridEditType", ((int)pNums.SurfaceGridEditType.Form).ToString()));
            Assert.Equal("Saved.", browser.Text("lblGridResult"));

            // Single shows the options are stored as one row for the surface.
            var options = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surface.recId.ToString(), "", "pal_", false)
                .Cast<oSurfaceGridOptions>().Single();
            Assert.Equal(10, options.pagingCount);

            // A fresh GET of the page shows the dropdown now defaulting to the saved 10.
            browser.Get("/pages/" + surface.name);
            Assert.Equal("10", Selected(browser, "ddSurfaceEntries"));
        }

        [Fact]
        public void NoteAddedFromTheNotesFieldIsListed()
        {
            var surface = NewSurface();
            var browser = OnSurface(surface);
            string name = Fresh("Name "), text = Fresh("Note <b>text</b> ");   // shown as typed, tags too

            // btnNew starts an unsaved item, then the notes field is posted as the event target
            // before the note is saved.
            browser.PostBack("btnNew");
            browser.PostBack(surface.name + "_Details_Notes");
            // One click carries both the item's Name and the note text.
            browser.Click("btnSaveNote", Values(surface.name + "_Details_Name", name, "radNewNote", text));

            // the new item is saved first, then the note on it, and the form lists the note
            var item = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId", surface.recId.ToString(), "", "pal_", false)
                .Cast<oSurfaceItem>().Single();
            // The two criteria columns take their values comma-separated in the same order: the
            // module id, then the item's recId.
            var note = xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId", (int)pNums.Module.surfaceApp + "," + item.recId, "", "pal_", false)
                .Cast<oNote>().Single();
            Assert.Equal(text, note.caption);
            // Text decodes the element's inner text, so finding the <b> tags there means the page
            // wrote them encoded, not as markup.
            Assert.Contains(text, browser.Text(surface.name + "_Details_NotesfNotes"));
        }
    }
}
