/*
 * Drives the surface designer and the item form's note, attachment and image controls through the
 * running site, then reads the pal_ tables back through xData. Each test builds its own surface
 * rows with NewSurface and Field, saved straight through xData.SaveTyped. It then signs in as
 * AdminUserId with OnSurface, and for the designer tests turns on the layout toggle and opens a
 * new item with Designer so that the inline buttons render. Results are checked both in the
 * database (Fields, FieldById, Items) and in the returned HTML (Element, Selected, Link).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using framework_business;
using HtmlAgilityPack;
using Xunit;
using static tests.Browser;

namespace tests
{
    /// <summary>
    /// The surface's field designer and its own note, file and image paths, driven through the
    /// running site as the admin user, each test on a surface of its own (made here through xData,
    /// with a fresh name) so that no other test's surface changes.
    /// </summary>
    public class SurfaceDesignerTests
    {
        #region Helpers

        /// <summary>
        /// The value OnSurface selects in the home page's ddUsers drop-down before clicking
        /// btnSignIn; every test in this class runs as this user.
        /// </summary>
        private const int AdminUserId = 8;

        // a 4 x 3 PNG
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGP4z8AARww4OQD1MQv1NXv7ggAAAABJRU5ErkJggg==");

        /// <summary>
        /// Builds the upload argument that Browser.Click takes as its third parameter: one entry
        /// keyed by the file control's ID, holding the posted file name and its bytes. For example,
        /// File("radUpload", "report.txt", new byte[] { 104, 105 }) sends a two-byte file named
        /// report.txt through radUpload.
        /// </summary>
        private static Dictionary<string, Tuple<string, byte[]>> File(string id, string fileName, byte[] content)
        {
            return new Dictionary<string, Tuple<string, byte[]>> { { id, Tuple.Create(fileName, content) } };
        }

        /// <summary>
        /// Inserts any pal_ row object by its runtime type, with recId as the key column, and
        /// returns the new recId. The assertion stops the test at once if no positive id came back,
        /// so later helpers never use 0 as a surface or parent id by mistake.
        /// </summary>
        private static int Save(object item)
        {
            int id = xData.SaveTyped("recId", item.GetType(), item, "pal_", false);
            Assert.True(id > 0);
            return id;
        }

        /// <summary>
        /// Saves an active field of the surface. With parentId 0 the field sits at the top, as the
        /// tab does in NewSurface; otherwise it sits under the field with that recId. The returned
        /// recId is what child fields pass as their parentId.
        /// </summary>
        private static int Field(int surfaceId, int parentId, string name, string display, pNums.FieldType type, int sequence, bool isGrid = false)
        {
            return Save(new oSurfaceField
            {
                surfaceId = surfaceId, parentId = parentId, surfaceFieldName = name, surfaceFieldDisplay = display,
                surfaceFieldTypeId = (int)type, sequence = sequence, isActive = true, isGrid = isGrid
            });
        }

        /// <summary>A new active surface: a tab (named and shown as the surface), a group "Details" in it and a text field {name}_Details_Name.</summary>
        private static oSurface NewSurface(out int tab, out int group)
        {
            // Fresh gives each test a surface name of its own, so the page /pages/{name} and every
            // field name built from it differ between tests.
            var surface = new oSurface { name = Fresh("Design"), surface = "Designer demo", isActive = true, columnCount = 1 };
            // The new id is written back onto the object because Field, Fields and Items all key
            // off surface.recId.
            surface.recId = Save(surface);
            // The tab has parent 0 and bears the surface's own name, and the group and field names
            // are prefixed with it. This gives names such as {name}_Details_Name, which is also
            // the suffix of the element IDs that the tests look up.
            tab = Field(surface.recId, 0, surface.name, surface.name, pNums.FieldType.Tab, 1);
            group = Field(surface.recId, tab, surface.name + "_Details", "Details", pNums.FieldType.Group, 2);
            // A grid field with sequence 3 whose inline edit button, lnkInEd{name}_Details_Name,
            // is what Designer checks for.
            Field(surface.recId, group, surface.name + "_Details_Name", "Name", pNums.FieldType.Text, 3, true);
            return surface;
        }

        private static List<oSurfaceField> Fields(oSurface surface, string name)
        {
            // The two criteria columns are matched in order against the comma-joined values. An
            // empty list means no field of that name exists on this surface, which is how the
            // refused saves are checked.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surface.recId + "," + name, "", "pal_", false)
                .Cast<oSurfaceField>().ToList();
        }

        private static oSurfaceField FieldById(int recId)
        {
            // Single throws when the row is missing or matched twice, so a field that was removed
            // fails the test here instead of yielding null.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", recId.ToString(), "", "pal_", false).Cast<oSurfaceField>().Single();
        }

        private static List<oSurfaceItem> Items(oSurface surface)
        {
            // All items of the surface, whatever their state; the tests use it to show that
            // exactly one item was created.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId", surface.recId.ToString(), "", "pal_", false)
                .Cast<oSurfaceItem>().ToList();
        }

        /// <summary>The name of a control of the surface's own form (grid rows hold controls of the same ID).</summary>
        private static string Form(oSurface surface, string id)
        {
            // For example, surface Design7 and id btnSave give "Design7$btnSave", the posted name
            // that picks the form's own Save over other controls sharing that ID.
            return surface.name + "$" + id;
        }

        /// <summary>The element of the surface's form with this ID, or null.</summary>
        private static HtmlNode Element(Browser browser, oSurface surface, string id)
        {
            // Matches the rendered client ID: ctl00_main_, then the surface name, an underscore
            // and the control ID. Null means the control was not rendered, which is how the tests
            // tell that the inline buttons are hidden or that a removed field is gone.
            return browser.Document.DocumentNode.SelectSingleNode("//*[@id='ctl00_main_" + surface.name + "_" + id + "']");
        }

        private static string Selected(Browser browser, string id)
        {
            // Only an option carrying a selected attribute counts; with none marked the result is
            // null rather than the first option, so callers compare against an explicit selection.
            var option = browser.Document.DocumentNode.SelectSingleNode("//select[@name='" + browser.Name(id) + "']/option[@selected]");
            return option == null ? null : option.GetAttributeValue("value", "");
        }

        /// <summary>The postback target of the first link whose ID ends with id.</summary>
        private static string Link(Browser browser, string id)
        {
            // contains() on the ID means the first matching link in document order wins, for
            // example the first grid row's lnkView; the assertion fails the test when no such link
            // rendered.
            var link = browser.Document.DocumentNode.SelectSingleNode("//a[contains(@id,'" + id + "') and contains(@href,'__doPostBack')]");
            Assert.NotNull(link);
            var href = WebUtility.HtmlDecode(link.GetAttributeValue("href", ""));
            // After HTML decoding, the first single-quoted argument of __doPostBack is cut out:
            // start points just past the first quote, and the length runs up to the next quote.
            int start = href.IndexOf('\'') + 1;
            return href.Substring(start, href.IndexOf('\'', start) - start);
        }

        /// <summary>A browser signed in as the admin user, on the surface's canvas page.</summary>
        private static Browser OnSurface(oSurface surface)
        {
            // Sign-in posts the user id through ddUsers with btnSignIn; the status and URL checks
            // then fail early if the surface page did not open after signing in.
            var browser = new Browser().Get("/home");
            browser.Click("btnSignIn", Values("ddUsers", AdminUserId.ToString()));
            browser.Get("/pages/" + surface.name);
            Assert.Equal(HttpStatusCode.OK, browser.Status);
            Assert.Contains("/pages/" + surface.name, browser.Url);
            return browser;
        }

        /// <summary>On the surface with the layout toggle on and a new item's form open: the inline buttons show.</summary>
        private static Browser Designer(oSurface surface)
        {
            var browser = OnSurface(surface);
            // The inline edit button must be absent before the toggle, so the later check shows
            // that the toggle, not the page on its own, makes it appear.
            Assert.Null(Element(browser, surface, "lnkInEd" + surface.name + "_Details_Name"));
            // The order matters: the toggle is posted as on first, and only then does btnNew open
            // the new item's form on which the inline edit and add buttons are checked.
            browser.PostBack("chkToggleLayout", Values("chkToggleLayout", "on"));
            browser.PostBack("btnNew");
            Assert.NotNull(Element(browser, surface, "lnkInEd" + surface.name + "_Details_Name"));
            // lnkInAd on the group is the add button that the field-adding test posts back to
            // create a field inside Details.
            Assert.NotNull(Element(browser, surface, "lnkInAd" + surface.name + "_Details"));
            return browser;
        }

        #endregion

        [Fact]
        public void FieldAddedInTheDesignerIsInTheRegeneratedForm()
        {
            int tab, group;
            var surface = NewSurface(out tab, out group);
            var browser = Designer(surface);
            // The name expected for a field added to Details with the display "Nick Name": the
            // group's name, an underscore, and the display with its space removed.
            string name = surface.name + "_Details_NickName";

            // a new field in the group: named tab_group_display, saved, the control rebuilt and the page reopened in the designer
            browser.PostBack("lnkInAd" + surface.name + "_Details");
            // The group's add button preselects the group as parent, so the save below posts no
            // ddParentFields value of its own.
            Assert.Equal(group.ToString(), Selected(browser, "ddParentFields"));
            // No field type is posted; the type check that follows shows that a field added this
            // way is stored as Text.
            browser.Click("btnSaveSurfaceField", Values("txtDisplay", "Nick Name", "chkActiveField", "on"));

            var field = Fields(surface, name).Single();
            Assert.Equal(group, field.parentId);
            Assert.Equal((int)pNums.FieldType.Text, field.surfaceFieldTypeId);
            // After the save the browser is back on the surface page, and the new input and its
            // inline edit button render there, which shows the control was rebuilt with the field.
            Assert.Contains("/pages/" + surface.name, browser.Url);
            Assert.Equal("input", Element(browser, surface, name).Name);
            Assert.NotNull(Element(browser, surface, "lnkInEd" + name));

            // a new field of the same name is refused
            browser.Click("btnNewField");
            // The type is posted back before the save so that the form holds Text; the same
            // display and parent then yield the same generated name as the field just saved.
            browser.PostBack("ddFieldTypes", Values("ddFieldTypes", ((int)pNums.FieldType.Text).ToString()));
            browser.Click("btnSaveSurfaceField", Values("txtDisplay", "Nick Name", "ddParentFields", group.ToString(), "chkActiveField", "on"));
            Assert.Contains("already exists", browser.Text("lblResultSurfaceField"));
            // Single shows that the refused save left exactly one row with that name.
            Assert.Single(Fields(surface, name));

            // a child grid may not show its own surface
            browser.PostBack("ddFieldTypes", Values("ddFieldTypes", ((int)pNums.FieldType.Children).ToString()));
            // A Children field whose ddSurfaceApps value is this very surface's name is refused
            // with a message in lblResultSurfaceField.
            browser.Click("btnSaveSurfaceField", Values("txtDisplay", "Kids", "ddParentFields", group.ToString(), "ddSurfaceApps", surface.name, "chkActiveField", "on"));
            Assert.Contains("cannot be added as a grid field", browser.Text("lblResultSurfaceField"));
            // Nothing is stored under the name that the refused field would have had.
            Assert.Empty(Fields(surface, surface.name + "_Details_Kids"));

            // a new tab is named by its display alone
            browser.PostBack("ddFieldTypes", Values("ddFieldTypes", ((int)pNums.FieldType.Tab).ToString()));
            // No parent is posted for a tab; the stored name "ExtraTab" is the display with its
            // space removed and without any surface prefix, and Fields finds it only because it is
            // scoped to this surface's id.
            browser.Click("btnSaveSurfaceField", Values("txtDisplay", "Extra Tab", "chkActiveField", "on"));
            Assert.Single(Fields(surface, "ExtraTab"));
        }

        [Fact]
        public void FieldIsEditedAndRemovedInTheDesigner()
        {
            int tab, group;
            var surface = NewSurface(out tab, out group);
            // A second text field, with the same sequence 3 as Name and not a grid field; its row
            // is read back by recId after the edit.
            int age = Field(surface.recId, group, surface.name + "_Details_Age", "Age", pNums.FieldType.Text, 3);
            var browser = Designer(surface);

            // The inline edit opens the designer form filled from the field's row, and the display
            // box is read back below.
            browser.PostBack("lnkInEd" + surface.name + "_Details_Age");
            Assert.Equal("Age", browser.Document.DocumentNode.SelectSingleNode("//input[@name='" + browser.Name("txtDisplay") + "']").GetAttributeValue("value", ""));
            // the field's sequence is the one selected (surface.FieldDesigner.ascx.cs relabelled the selected item instead)
            Assert.Equal("3", Selected(browser, "ddSequence"));
            // Only the display is posted. The name is rebuilt from it, so Age becomes
            // {name}_Details_Years, while the sequence stays 3.
            browser.Click("btnSaveSurfaceField", Values("txtDisplay", "Years"));

            var field = FieldById(age);
            Assert.Equal(surface.name + "_Details_Years", field.surfaceFieldName);
            Assert.Equal("Years", field.surfaceFieldDisplay);
            Assert.Equal(3, field.sequence);
            Assert.Contains("/pages/" + surface.name, browser.Url);
            // The regenerated page has the control under the new name and none under the old one.
            Assert.NotNull(Element(browser, surface, surface.name + "_Details_Years"));
            Assert.Null(Element(browser, surface, surface.name + "_Details_Age"));

            // The inline delete removes the row in a single postback. Afterwards the page is still
            // the surface in designer mode, since Name's inline edit button still renders.
            browser.PostBack("lnkInDel" + surface.name + "_Details_Years");
            Assert.Empty(Fields(surface, surface.name + "_Details_Years"));
            Assert.Contains("/pages/" + surface.name, browser.Url);
            Assert.Null(Element(browser, surface, surface.name + "_Details_Years"));
            Assert.NotNull(Element(browser, surface, "lnkInEd" + surface.name + "_Details_Name"));
        }

        [Fact]
        public void SavePositionsNumbersTheLayoutInItsOrder()
        {
            int tab, group;
            var surface = NewSurface(out tab, out group);
            // The second tab gets sequence 9 and the first is raised to 5 below, so the stored
            // sequences have gaps that btnSavePositions must close.
            int second = Field(surface.recId, 0, surface.name + "Second", "Second", pNums.FieldType.Tab, 9);
            var first = FieldById(tab);
            first.sequence = 5;
            // UpdateTyped writes the changed sequence back by recId; the assertion ensures the
            // layout starts as 5 and 9.
            Assert.True(xData.UpdateTyped("recId", tab.ToString(), typeof(oSurfaceField), first, "pal_", false));
            var browser = Designer(surface);

            // Worked result: the tabs 5 and 9 become 1 and 2 in that order, and the group, alone
            // under its tab, goes from 2 to 1. Numbering restarts under each parent.
            browser.Click("btnSavePositions");

            Assert.Equal("Layout was saved successfully.", browser.Text("lblResult"));
            Assert.Equal(1, FieldById(tab).sequence);
            Assert.Equal(2, FieldById(second).sequence);
            Assert.Equal(1, FieldById(group).sequence);
        }

        [Fact]
        public void NewPicklistCategoryAndEntryShowInADropdownField()
        {
            int tab, group;
            var surface = NewSurface(out tab, out group);
            var browser = Designer(surface);
            // Fresh names make the category and entry unique, so the Single lookups by their text
            // below match only this test's rows.
            string category = Fresh("Colours "), entry = Fresh("Teal ");

            browser.Click("btnNewField");
            // Choosing DropDown first makes the picklist buttons apply. btnLookCat, btnAddCategory
            // and btnCloseCategory then add the category without leaving the field form.
            browser.PostBack("ddFieldTypes", Values("ddFieldTypes", ((int)pNums.FieldType.DropDown).ToString()));
            browser.Click("btnLookCat");
            browser.Click("btnAddCategory", Values("txtNewCategory", category));
            browser.Click("btnCloseCategory");
            // The category id is read from the database by its exact text; Single relies on the
            // fresh name.
            var categoryId = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "lookupCategory", category, "", "pal_", false)
                .Cast<oSurfaceLookupCategory>().Single().recId.ToString();
            // the field's picklist list offers the new category
            Assert.NotNull(browser.Document.DocumentNode.SelectSingleNode("//select[@name='" + browser.Name("ddLookupCategory") + "']/option[@value='" + categoryId + "']"));
            // Choosing the category in ddLookupCategories before btnSaveLookup files the new entry
            // under it.
            browser.PostBack("ddLookupCategories", Values("ddLookupCategories", categoryId));
            browser.Click("btnSaveLookup", Values("txtLookupDisplay", entry, "txtLookupCustomCode", "T"));
            browser.Click("btnClosePicklist");
            // The field is saved with ddLookupCategory set to the new category, whose id is then
            // found on the stored field row.
            browser.Click("btnSaveSurfaceField", Values("txtDisplay", "Colour", "ddParentFields", group.ToString(), "ddLookupCategory", categoryId, "chkActiveField", "on"));

            var lookup = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "categoryId", categoryId, "", "pal_", false).Cast<oSurfaceLookup>().Single();
            Assert.Equal(int.Parse(categoryId), Fields(surface, surface.name + "_Details_Colour").Single().lookupCategory);
            // In the regenerated form, the drop-down option's value is the lookup's recId and its
            // decoded text is the entry's display.
            var option = browser.Document.DocumentNode.SelectSingleNode("//select[@name='" + browser.Name(Form(surface, surface.name + "_Details_Colour")) + "']/option[@value='" + lookup.recId + "']");
            Assert.NotNull(option);
            Assert.Equal(entry, WebUtility.HtmlDecode(option.InnerText).Trim());

            // an entry added once the field uses the category shows in it too
            string second = Fresh("Navy ");
            // A second entry is added to the category that the field already uses; the field
            // itself is not saved again.
            browser.PostBack("ddLookupCategories", Values("ddLookupCategories", categoryId));
            browser.Click("btnSaveLookup", Values("txtLookupDisplay", second));
            // Reopening the page with a new item shows the later entry too, so the drop-down's
            // options follow the category's current entries rather than those present when the
            // field was saved.
            browser.Get("/pages/" + surface.name).PostBack("btnNew");
            Assert.Contains(second, browser.Document.DocumentNode.SelectSingleNode("//select[@name='" + browser.Name(Form(surface, surface.name + "_Details_Colour")) + "']").InnerText);
        }

        [Fact]
        public void DesignerSavesInARowKeepTheUserSignedIn()
        {
            int tab, group;
            var surface = NewSurface(out tab, out group);
            var browser = Designer(surface);
            // each save rebuilds the control: the host must not restart the application (dropping the sessions) after a few
            for (int i = 0; i < 17; i++)
            {
                // Each of the 17 rounds opens Name's inline edit and saves the unchanged display.
                // The check after each save fails as soon as the designer buttons stop rendering,
                // which is how a lost sign-in would show.
                browser.PostBack("lnkInEd" + surface.name + "_Details_Name");
                browser.Click("btnSaveSurfaceField", Values("txtDisplay", "Name"));
                Assert.NotNull(Element(browser, surface, "lnkInEd" + surface.name + "_Details_Name"));
            }
        }

        [Fact]
        public void NoteWithAFileAndAnAttachmentAreListedOnTheItem()
        {
            int tab, group;
            var surface = NewSurface(out tab, out group);
            // The common prefix of the group's fields; the Notes and Files controls and their
            // lists are named from it.
            string n = surface.name + "_Details_";
            Field(surface.recId, group, n + "Notes", "Notes", pNums.FieldType.Notes, 4);
            Field(surface.recId, group, n + "Files", "Files", pNums.FieldType.Attachment, 5);
            // OnSurface rather than Designer: the note, file and image paths run without the
            // layout toggle.
            var browser = OnSurface(surface);
            string name = Fresh("Name "), text = Fresh("Note text ");

            // a file from the attachments field of a new item: the item is saved first
            browser.PostBack("btnNew");
            // The attachments field's control is posted back on a new, unsaved item. The upload
            // goes with btnCloseFileModal together with a Name value, so the item is saved before
            // the file is filed under it.
            browser.PostBack(n + "Files");
            browser.Click("btnCloseFileModal", Values(Form(surface, n + "Name"), name), File("radUpload", "report.txt", new byte[] { 104, 105 }));
            // Single shows that the upload created exactly one item.
            var item = Items(surface).Single();
            // The attachment is keyed by the surfaceApp module and the item's recId, and its
            // fieldName ties it to the Files field.
            var attachment = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", (int)pNums.Module.surfaceApp + "," + item.recId, "", "pal_", false)
                .Cast<oAttachment>().Single();
            Assert.Equal(n + "Files", attachment.fieldName);
            // The form's list for the field is named field name + "fAttachments".
            Assert.Contains("report", browser.Text(n + "FilesfAttachments"));

            // a note with a file, on the same item
            browser.PostBack(n + "Notes");
            browser.Click("btnSaveNote", Values("radNewNote", text), File("radUploadNotes", "scan.png", Png));
            // The note is keyed by the surfaceApp module and the same item; its caption is the
            // text posted in radNewNote.
            var note = xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId", (int)pNums.Module.surfaceApp + "," + item.recId, "", "pal_", false)
                .Cast<oNote>().Single();
            Assert.Equal(text, note.caption);
            // The note's file hangs off the note, keyed by the notes module and the note's recId,
            // not the item's. Its display is the file name without its extension, so scan.png
            // gives "scan".
            var noteFile = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", (int)pNums.Module.notes + "," + note.recId, "", "pal_", false)
                .Cast<oAttachment>().Single();
            Assert.Equal("scan", noteFile.display);
            // The note was added to the existing item, so the surface still has one item.
            Assert.Single(Items(surface));
            Assert.Contains(text, browser.Text(n + "NotesfNotes"));

            // a note left with Cancel once its file was uploaded: the next note is a new one
            string next = Fresh("Next note ");
            browser.PostBack(n + "Notes");
            // Cancel is clicked after a file was uploaded with the caption "Left". The ordered
            // captions below show that this still stored a note, and that the next save made a
            // third note instead of overwriting it.
            browser.Click("btnCancelNote", Values("radNewNote", "Left"), File("radUploadNotes", "draft.png", Png));
            browser.PostBack(n + "Notes");
            browser.Click("btnSaveNote", Values("radNewNote", next));
            // The fifth argument orders the rows by recId, so the sequence compare follows insert
            // order: text, "Left", next.
            Assert.Equal(new[] { text, "Left", next }, xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId", (int)pNums.Module.surfaceApp + "," + item.recId, "recId", "pal_", false)
                .Cast<oNote>().Select(x => x.caption));

            // the view lists both, and its Notes and Files buttons open them
            browser.Get("/pages/" + surface.name);
            // Opens the first grid row's View, the only item on this surface.
            browser.PostBack(Link(browser, "lnkView"));
            Assert.Contains(text, browser.Text(n + "NotesvNotes"));
            // The view links the item's attachment under /file/ and the note's image under
            // /image/, each by its stored fileName.
            Assert.Contains("/file/" + attachment.fileName, Element(browser, surface, n + "FilesvAttachments").InnerHtml);
            Assert.Contains("/image/" + noteFile.fileName, Element(browser, surface, n + "NotesvNotes").InnerHtml);
            // The view's Notes and Files buttons render modals whose IDs are modNotes and modFiles
            // followed by the surface name.
            browser.PostBack("btnNotes");
            Assert.Contains(text, browser.Text("modNotes" + surface.name));
            browser.PostBack("btnAttachments");
            Assert.Contains("report", browser.Text("modFiles" + surface.name));
        }

        [Fact]
        public void ImageIsSavedWithTheFormAndChangedFromTheGrid()
        {
            int tab, group;
            var surface = NewSurface(out tab, out group);
            string photo = surface.name + "_Details_Photo";
            // The Image field is a grid field, so the grid row carries the img{photo} link used
            // below to change it.
            int photoId = Field(surface.recId, group, photo, "Photo", pNums.FieldType.Image, 4, true);
            var browser = OnSurface(surface);

            // on the form of a new item: saved with the item, under the item's folder
            browser.PostBack("btnNew");
            // The surface's own Save is posted with a Name value and the PNG under the photo
            // control's form name, so the image is stored with the new item.
            browser.Click(Form(surface, "btnSave"), Values(Form(surface, surface.name + "_Details_Name"), Fresh("Name ")), File(Form(surface, photo), "face.png", Png));
            Assert.Contains("created successfully", browser.Text("lblResult"));
            var item = Items(surface).Single();
            // Reads the stored path each time it is called, so the value after the grid upload can
            // be compared with the first one.
            Func<string> value = () => xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", item.recId + "," + photoId, "", "pal_", false)
                .Cast<oSurfaceFieldData>().Single().surfaceFieldValueChar;
            string first = value();
            // The stored path starts with the item's recId and a slash, as in "42/…", which is the
            // item's folder.
            Assert.StartsWith(item.recId + "/", first);
            // A fresh Browser that has not signed in gets 200 for /upload/surface/{path}.
            Assert.Equal(HttpStatusCode.OK, new Browser().Get("/upload/surface/" + first).Status);

            // the grid row's image edit opens the upload modal for this item and field
            browser.Get("/pages/" + surface.name);
            // The grid row's image link posts back for this item and field, and its response holds
            // the script that opens the upload modal.
            browser.PostBack(Link(browser, "img" + photo));
            Assert.Contains("$('#modImageUpload').modal();", browser.Html);
            // No form values are posted (null); only the file goes, as fuImage.
            browser.Click("btnUploadImage", null, File("fuImage", "other.png", Png));
            string second = value();
            // The upload replaces the stored path with a different one that is still under the
            // item's folder.
            Assert.NotEqual(first, second);
            Assert.StartsWith(item.recId + "/", second);

            // the view shows it
            browser.Get("/pages/" + surface.name);
            browser.PostBack(Link(browser, "lnkView"));
            // The view's image div carries the new path in its style attribute.
            Assert.Contains("/upload/surface/" + second, Element(browser, surface, "v" + photo + "Div").GetAttributeValue("style", ""));
        }
    }
}
