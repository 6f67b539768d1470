/*
 * Runs framework_business.xData against a real database and checks several kinds of call:
 * criteria-string reads, ordering and top-N, typed insert, update and delete, transactional
 * collection saves, typed DataTables, surface pivots, subjective score pivots and one
 * stored-procedure call. The helpers insert fresh categories, lookups, surface items, fields and
 * field values through SaveTyped and return their keys. Each test then filters on those keys.
 * Results are compared as arrays of recId values read by reflection, so the order in which xData
 * returns rows is part of what is asserted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using framework_business;
using Xunit;

namespace tests
{
    /// <summary>
    /// The rules of framework_business.xData that the jobs rest on, against the test database
    /// (PRACTICE_DB). Every test keys its rows off rows it has just inserted, so tests never see
    /// each other's data and can run again on the same database.
    /// </summary>
    public class xDataTests
    {
        #region Helpers

        /// <summary>
        /// Every insert goes through SaveTyped with "recId" as the key and the same prefix and
        /// flag. A key of 0 or less fails the test at once, so later steps never filter on a bad
        /// id.
        /// </summary>
        private static int Save(object item)
        {
            int id = xData.SaveTyped("recId", item.GetType(), item, "pal_", false);
            Assert.True(id > 0);
            return id;
        }

        /// <summary>
        /// Reflection lets this work for any row type in the list. A type without a recId property
        /// makes GetProperty return null and the call throw.
        /// </summary>
        private static int[] Ids(IEnumerable list)
        {
            return list.Cast<object>().Select(o => (int)o.GetType().GetProperty("recId").GetValue(o)).ToArray();
        }

        private static int NewCategory()
        {
            // The 32 hex digits of a fresh GUID make the category name unique, so its lookups are
            // the only rows with that category id.
            return Save(new oSurfaceLookupCategory { lookupCategory = "xData " + Guid.NewGuid().ToString("N"), isActive = true });
        }

        private static int NewLookup(int categoryId, string display, bool wantsReason = false, string customCode = "")
        {
            return Save(new oSurfaceLookup { categoryId = categoryId, display = display, wantsReason = wantsReason, customCode = customCode });
        }

        private static int NewItem(int surfaceId, int createdBy = 0, bool isActive = true, bool isDeleted = false)
        {
            // Items default to active, not deleted, creator 0 and stamped with the current time;
            // the pivot tests rely on the time stamp for their newest-first order.
            return Save(new oSurfaceItem { surfaceId = surfaceId, createdBy = createdBy, isActive = isActive, isDeleted = isDeleted, dateCreated = DateTime.Now });
        }

        private static int NewField(int surfaceId, string name, pNums.FieldType type, int sequence, bool isActive = true, string relationalObject = "")
        {
            // The field type is stored as the integer value of pNums.FieldType, and sequence sets
            // the field's column position in the surface pivots.
            return Save(new oSurfaceField
            {
                surfaceId = surfaceId, surfaceFieldName = name, surfaceFieldDisplay = name, surfaceFieldTypeId = (int)type,
                sequence = sequence, isActive = isActive, relationalObject = relationalObject
            });
        }

        private static void NewValue(int surfaceId, int itemId, int fieldId, Action<oSurfaceFieldData> set)
        {
            // The callback fills whichever value column the field type uses, so each value needs
            // exactly one call.
            var data = new oSurfaceFieldData { surfaceId = surfaceId, surfaceItemId = itemId, surfaceFieldID = fieldId };
            set(data);
            Save(data);
        }

        #endregion

        #region Criteria

        [Fact]
        public void CriteriaPairByPositionWithNotEqualInAndBooleans()
        {
            int cat = NewCategory();
            int alpha = NewLookup(cat, "Alpha", wantsReason: true);
            int beta = NewLookup(cat, "Beta");
            int gamma = NewLookup(cat, "Gamma");
            Type t = typeof(oSurfaceLookup);

            // With no order argument, the rows come back in insertion order.
            Assert.Equal(new[] { alpha, beta, gamma }, Ids(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId", cat.ToString())));
            // Column names and values are comma lists paired by position and combined with AND;
            // for a category of 17, "17,Beta" means categoryId = 17 and display = Beta.
            Assert.Equal(new[] { beta }, Ids(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId,display", cat + ",Beta", "", "pal_", false)));
            // A value starting with "~<>" means not equal.
            Assert.Equal(new[] { alpha, gamma }, Ids(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId,display", cat + ",~<>Beta")));
            // A value starting with "~()" is an IN list split on "|"; for example, "~()5|7"
            // matches recId 5 or 7.
            Assert.Equal(new[] { alpha, gamma }, Ids(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId,recId", cat + ",~()" + alpha + "|" + gamma)));
            // A boolean column is compared with 1 for true and 0 for false.
            Assert.Equal(new[] { alpha }, Ids(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId,wantsReason", cat + ",1")));
            Assert.Equal(new[] { beta, gamma }, Ids(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId,wantsReason", cat + ",0")));

            // Column names match any case, and the key-field argument is no filter ("rcId" is passed by some callers).
            Assert.Equal(new[] { beta }, Ids(xData.GetTypedByCriteriaSpecific("rcId", t, "CATEGORYID,Display", cat + ",Beta")));

            // VerifyExists takes the same criteria form and reports whether any row matches.
            Assert.True(xData.VerifyExists("recId", t, "categoryId,display", cat + ",Gamma", "", "pal_", false));
            Assert.False(xData.VerifyExists("recId", t, "categoryId,display", cat + ",Delta", "", "pal_", false));

            // An unknown column is refused rather than put into the SQL.
            Assert.ThrowsAny<ArgumentException>(() => xData.GetTypedByCriteriaSpecific("recId", t, "categoryId,nope", cat + ",1"));
        }

        [Fact]
        public void ValuesThatCannotBeNumbersGiveNoRowsAndEmptyComparesWithZero()
        {
            int cat = NewCategory();
            int one = NewLookup(cat, "One");
            string code = Guid.NewGuid().ToString("N");
            // Category 0 plus a unique customCode gives exactly one row for the "" criterion below
            // to find.
            int zero = NewLookup(0, "Zero category", customCode: code);
            Type t = typeof(oSurfaceLookup);

            // Text that cannot be a number on an integer column gives an empty result instead of
            // an exception.
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId", "PatientProfile"));
            // For a category of 17, "17.5" is not an integer, so it also matches nothing.
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId", cat + ".5"));
            // "maybe" cannot be read as a boolean, so nothing matches.
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId,wantsReason", cat + ",maybe"));
            // An IN list with no numeric item at all gives an empty result.
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId,recId", cat + ",~()x|y"));
            Assert.Empty(xData.GetTypedByCriteriaSpecificTable("recId", t, "recId", "abc").Rows);
            // Items of an IN list that cannot be numbers just match nothing.
            Assert.Equal(new[] { one }, Ids(xData.GetTypedByCriteriaSpecific("recId", t, "recId", "~()x|" + one)));
            // "" on a numeric column compares with 0.
            Assert.Equal(new[] { zero }, Ids(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId,customCode", "," + code)));
            // "" on recId compares with 0, and no row has key 0.
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", t, "recId", ""));

            // A type that did not resolve gives an empty result.
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", null, "recId", "1"));
            // An unresolved type still gives a table, with zero rows, rather than null.
            Assert.Equal(0, xData.GetTypedByCriteriaSpecificTable("recId", null).Rows.Count);
        }

        [Fact]
        public void OrderTopAndFreshObjects()
        {
            int cat = NewCategory();
            // The insertion order is b, c, a, a2, with two rows sharing "a" so that ties can be
            // checked.
            int b = NewLookup(cat, "b");
            int c = NewLookup(cat, "c");
            int a = NewLookup(cat, "a");
            int a2 = NewLookup(cat, "a");
            Type t = typeof(oSurfaceLookup);

            // An empty order string keeps insertion order.
            Assert.Equal(new[] { b, c, a, a2 }, Ids(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId", cat.ToString(), "")));
            // Rows sort by display ascending, and the tied a and a2 stay in insertion order.
            Assert.Equal(new[] { a, a2, b, c }, Ids(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId", cat.ToString(), "display")));
            // The column name in the order text matches any case, and "desc" reverses the sort
            // while a and a2 keep their order.
            Assert.Equal(new[] { c, b, a, a2 }, Ids(xData.GetTypedByCriteriaSpecific("recId", t, "categoryId", cat.ToString(), "Display desc")));
            // Sorting by recId and taking the top 2 gives the first two rows inserted.
            Assert.Equal(new[] { b, c }, Ids(xData.GetTypedByCriteriaSpecificTop("recId", t, "categoryId", cat.ToString(), "recId", 2, "pal_", false)));
            // Order text that is not a column name with an optional direction is refused.
            Assert.ThrowsAny<ArgumentException>(() => xData.GetTypedByCriteriaSpecific("recId", t, "categoryId", cat.ToString(), "display; DROP TABLE x"));

            // Every read builds new objects: changing one does not show in the next read.
            var first = (oSurfaceLookup)xData.GetTypedByCriteriaSpecific("recId", t, "recId", b.ToString())[0];
            // Only the object in hand is changed; the next read returns a fresh object, and the
            // stored row keeps "b".
            first.display = "changed";
            Assert.Equal("b", ((oSurfaceLookup)xData.GetTypedByCriteriaSpecific("recId", t, "recId", b.ToString())[0]).display);
        }

        #endregion

        #region Writes

        [Fact]
        public void SaveTypedInsertsOrUpdatesByKeyAndMapsUnsetValues()
        {
            int item = NewItem(0);
            // The note is null and signOutDate is left unset, to test how missing values are
            // stored and read back.
            var visit = new oMedicalPatientVisitLog { surfaceItemId = item, signInDate = new DateTime(2024, 5, 6, 7, 8, 9), note = null };
            int id = xData.SaveTyped("recId", typeof(oMedicalPatientVisitLog), visit, "pal_");
            Assert.True(id > 0);

            var stored = (oMedicalPatientVisitLog)xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "recId", id.ToString())[0];
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), stored.signInDate);
            Assert.Equal(DateTime.MinValue, stored.signOutDate);   // unset date stored as NULL, read as MinValue
            Assert.Equal("", stored.note);                         // null string stored and read as ""
            // A trailing empty value on a date column matches the NULL date, so "item," finds the
            // one visit with no sign-out.
            Assert.Single(xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId,signOutDate", item + ","));

            stored.note = "second";
            stored.signOutDate = new DateTime(2024, 5, 6, 9, 0, 0);
            // A non-zero recId makes SaveTyped update that row and return the same key instead of
            // inserting.
            Assert.Equal(id, xData.SaveTyped("recId", typeof(oMedicalPatientVisitLog), stored));
            stored.note = "third";
            Assert.True(xData.UpdateTyped("recId", id.ToString(), typeof(oMedicalPatientVisitLog), stored, "pal_", false));
            // An update that changes nothing still reports the row as updated.
            Assert.True(xData.UpdateTyped("recId", id.ToString(), typeof(oMedicalPatientVisitLog), stored, "pal_", false));

            ArrayList rows = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", item.ToString());
            Assert.Single(rows);
            Assert.Equal("third", ((oMedicalPatientVisitLog)rows[0]).note);
            Assert.Equal(new DateTime(2024, 5, 6, 9, 0, 0), ((oMedicalPatientVisitLog)rows[0]).signOutDate);

            // No row with that key: nothing updated.
            Assert.False(xData.UpdateTyped("recId", int.MaxValue.ToString(), typeof(oMedicalPatientVisitLog), stored, "pal_", false));
            // A key that is not a number gives false rather than an exception.
            Assert.False(xData.UpdateTyped("recId", "abc", typeof(oMedicalPatientVisitLog), stored, "pal_", false));
            stored.recId = int.MaxValue;
            // A recId that names no row makes SaveTyped return 0, not insert a new row.
            Assert.Equal(0, xData.SaveTyped("recId", typeof(oMedicalPatientVisitLog), stored, "pal_", false));
        }

        [Fact]
        public void DeleteTypedRemovesEveryMatchAndSucceedsWhenNoneMatch()
        {
            int item = NewItem(0);
            // A second item shows that a delete does not reach past its own key value.
            int other = NewItem(0);
            Type t = typeof(oMedicalPatientProcedureBooking);

            // A delete that matches no rows still reports success.
            Assert.True(xData.DeleteTyped("surfaceItemId", item.ToString(), t, "pal_"));

            Save(new oMedicalPatientProcedureBooking { surfaceItemId = item, procedureId = 1, procedureQty = 1 });
            Save(new oMedicalPatientProcedureBooking { surfaceItemId = item, procedureId = 2, procedureQty = 3 });
            int kept = Save(new oMedicalPatientProcedureBooking { surfaceItemId = other, procedureId = 1, procedureQty = 1 });

            // Both bookings under item go, and the one under the other item stays.
            Assert.True(xData.DeleteTyped("surfaceItemId", item.ToString(), t, "pal_"));
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", t, "surfaceItemId", item.ToString()));
            Assert.Equal(new[] { kept }, Ids(xData.GetTypedByCriteriaSpecific("recId", t, "surfaceItemId", other.ToString())));

            Assert.True(xData.DeleteTyped("recId", kept.ToString(), t, "pal_", false));
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", t, "surfaceItemId", other.ToString()));
        }

        [Fact]
        public void CollectionsUpsertEachElementInOneTransaction()
        {
            int item = NewItem(0);
            Type t = typeof(oSurfaceFieldData);
            var stored = new oSurfaceFieldData { surfaceItemId = item, surfaceFieldID = 1, surfaceFieldValueChar = "old" };
            // Save only returns the key, so it is copied onto the object to make the collection
            // save below update rather than insert.
            stored.recId = Save(stored);

            stored.surfaceFieldValueChar = "new";
            var added = new oSurfaceFieldData { surfaceItemId = item, surfaceFieldID = 2, surfaceFieldValueNum = 7 };
            // The list mixes an update (stored has a key) and an insert (added has recId 0).
            Assert.True(xData.SaveTypedCollection("recId", t, new ArrayList { stored, added }, "pal_"));
            Assert.True(added.recId > 0);   // the new key is written back

            var added2 = new oSurfaceFieldData { surfaceItemId = item, surfaceFieldID = 3, surfaceFieldValueBool = true };
            added.surfaceFieldValueNum = 8;
            // The second round updates added with its new key and inserts added2, with the flag
            // passed explicitly this time.
            Assert.True(xData.SaveTypedCollection("recId", t, new ArrayList { added, added2 }, "pal_", false));
            Assert.True(added2.recId > 0);

            // Sorting by surfaceFieldID (1, 2, 3) lines the rows up with stored, added and added2.
            ArrayList rows = xData.GetTypedByCriteriaSpecific("recId", t, "surfaceItemId", item.ToString(), "surfaceFieldID");
            Assert.Equal(new[] { stored.recId, added.recId, added2.recId }, Ids(rows));
            Assert.Equal("new", ((oSurfaceFieldData)rows[0]).surfaceFieldValueChar);
            Assert.Equal(8, ((oSurfaceFieldData)rows[1]).surfaceFieldValueNum);
            Assert.True(((oSurfaceFieldData)rows[2]).surfaceFieldValueBool);

            // One element that cannot be saved (its key names no row) stores none of them.
            int item2 = NewItem(0);
            var fresh = new oSurfaceFieldData { surfaceItemId = item2, surfaceFieldID = 1 };
            var missing = new oSurfaceFieldData { recId = int.MaxValue, surfaceItemId = item2, surfaceFieldID = 2 };
            // missing names no row, so the whole save fails and fresh is not kept either.
            Assert.False(xData.SaveTypedCollection("recId", t, new ArrayList { fresh, missing }, "pal_", false));
            // On failure, the new key is not written back to the inserted element.
            Assert.Equal(0, fresh.recId);
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", t, "surfaceItemId", item2.ToString()));
        }

        #endregion

        #region DataTables

        [Fact]
        public void DataTablesCarryPropertyTypesAndNoDbNull()
        {
            int item = NewItem(0);
            // Only the decimal and bool values are set, leaving the char and date values unset.
            Save(new oSurfaceFieldData { surfaceItemId = item, surfaceFieldID = 5, surfaceFieldValueDecimal = 12.5m, surfaceFieldValueBool = true });

            // Each column takes the type of its property, not whatever the database driver
            // reports.
            DataTable table = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceItemId", item.ToString(), "recId");
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal(typeof(int), table.Columns["recId"].DataType);
            Assert.Equal(typeof(int), table.Columns["surfaceFieldID"].DataType);
            Assert.Equal(typeof(string), table.Columns["surfaceFieldValueChar"].DataType);
            Assert.Equal(typeof(decimal), table.Columns["surfaceFieldValueDecimal"].DataType);
            Assert.Equal(typeof(DateTime), table.Columns["surfaceFieldValueDate"].DataType);
            Assert.Equal(typeof(bool), table.Columns["surfaceFieldValueBool"].DataType);
            DataRow row = table.Rows[0];
            // Unset values are filled in: "" for strings and DateTime.MinValue for dates.
            Assert.All(row.ItemArray, v => Assert.NotEqual(DBNull.Value, v));
            // The callers read these exactly so.
            Assert.Equal(5, (int)row["surfaceFieldId"]);
            Assert.Equal(12.5m, (decimal)row["surfaceFieldValueDecimal"]);
            Assert.True(Convert.ToBoolean(row["surfaceFieldValueBool"].ToString()));
            Assert.Equal("", row["surfaceFieldValueChar"]);
            Assert.Equal(DateTime.MinValue, row["surfaceFieldValueDate"]);

            int cat = NewCategory();
            int z = NewLookup(cat, "z");
            int y = NewLookup(cat, "y");
            // With an empty order, z comes before y, which is insertion order.
            DataTable dynamicTable = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "categoryId", cat.ToString(), string.Empty, "pal_", false);
            Assert.Equal(new[] { z, y }, dynamicTable.Rows.Cast<DataRow>().Select(r => (int)r["recId"]).ToArray());
            // The whole table is read ordered by display, then filtered down to this test's two
            // rows, so y comes before z.
            DataTable all = xData.GetDynamicTable("recId", typeof(oSurfaceLookup), "display", "pal_");
            List<int> order = all.Rows.Cast<DataRow>().Select(r => (int)r["recId"]).Where(i => i == y || i == z).ToList();
            Assert.Equal(new List<int> { y, z }, order);
        }

        #endregion

        #region Surface pivots

        [Fact]
        public void SurfaceDataIsOneRowPerItemWithShownValuesPagingSearchAndCreator()
        {
            // A unique name keeps this surface apart from earlier runs.
            int surface = Save(new oSurface { name = "xData" + Guid.NewGuid().ToString("N"), surface = "Pivot", isActive = true });
            int cat = NewCategory();
            int red = NewLookup(cat, "Red");
            int blue = NewLookup(cat, "Blue");
            // Eight active fields take sequences 1 to 8, one per field type.
            int fName = NewField(surface, "Main_Details_Name", pNums.FieldType.Text, 1);
            int fNumber = NewField(surface, "Main_Details_Number", pNums.FieldType.Number, 2);
            int fBirth = NewField(surface, "Main_Details_DateofBirth", pNums.FieldType.Date, 3);
            int fConsent = NewField(surface, "Main_Details_Consent", pNums.FieldType.Checkbox, 4);
            int fColour = NewField(surface, "Main_Details_Colour", pNums.FieldType.DropDown, 5);
            int fTags = NewField(surface, "Main_Details_Tags", pNums.FieldType.MultiSelect, 6);
            int fChecks = NewField(surface, "Main_Details_Checks", pNums.FieldType.CheckBoxList, 7);
            int fAmount = NewField(surface, "Main_Details_Amount", pNums.FieldType.Decimal, 8);
            // The inactive field has the lowest sequence, yet it must not appear as a column.
            NewField(surface, "Main_Details_Old", pNums.FieldType.Text, 0, isActive: false);
            // Creator ids come from the surface key so they are unique per run; surface 42 gives
            // ann 900042 and bob 800042.
            int ann = 900000 + surface, bob = 800000 + surface;

            int i1 = NewItem(surface, createdBy: ann);
            NewValue(surface, i1, fName, d => d.surfaceFieldValueChar = "Ann Smith");
            NewValue(surface, i1, fNumber, d => d.surfaceFieldValueNum = 42);
            NewValue(surface, i1, fBirth, d => d.surfaceFieldValueDate = new DateTime(1990, 2, 1));
            NewValue(surface, i1, fConsent, d => d.surfaceFieldValueBool = true);
            NewValue(surface, i1, fColour, d => d.surfaceFieldLookupID = red);
            // A MultiSelect value holds lookup keys separated by commas, and the pivot shows them
            // as the lookup displays joined with ", ".
            NewValue(surface, i1, fTags, d => d.surfaceFieldValueChar = red + "," + blue);
            // A CheckBoxList value holds each lookup key followed by "~R~" and some text, with
            // items split by "~|~"; the pivot shows only the displays, in stored order.
            NewValue(surface, i1, fChecks, d => d.surfaceFieldValueChar = blue + "~R~why~|~" + red + "~R~~|~");
            NewValue(surface, i1, fAmount, d => d.surfaceFieldValueDecimal = 12.5m);
            int i2 = NewItem(surface, createdBy: bob, isActive: false);   // a draft
            NewValue(surface, i2, fName, d => d.surfaceFieldValueChar = "Bob Jones");
            NewValue(surface, i2, fConsent, d => d.surfaceFieldValueBool = false);
            int deleted = NewItem(surface, createdBy: ann, isDeleted: true);
            NewValue(surface, deleted, fName, d => d.surfaceFieldValueChar = "Gone");
            // An item with no values still gets a row.
            int i4 = NewItem(surface, createdBy: ann);                    // no values at all

            DataTable all = xData.GetSurfaceDataAll(surface, true, false);
            // itemID comes first as an int, followed by one column per active field in sequence
            // order.
            Assert.Equal("itemID", all.Columns[0].ColumnName);
            Assert.Equal(typeof(int), all.Columns[0].DataType);
            Assert.Equal(new[] { "Main_Details_Name", "Main_Details_Number", "Main_Details_DateofBirth", "Main_Details_Consent",
                                 "Main_Details_Colour", "Main_Details_Tags", "Main_Details_Checks", "Main_Details_Amount" },
                         all.Columns.Cast<DataColumn>().Skip(1).Take(8).Select(c => c.ColumnName).ToArray());
            Assert.False(all.Columns.Contains("Main_Details_Old"));
            // Newest first, the draft included, the deleted item left out.
            Assert.Equal(new[] { i4, i2, i1 }, all.Rows.Cast<DataRow>().Select(r => (int)r["itemID"]).ToArray());

            // Newest first puts i1, the oldest item, last.
            DataRow annRow = all.Rows[2];
            Assert.Equal("Ann Smith", annRow["Main_Details_Name"]);
            // Values show as text: a number as "42", a date day first ("01/02/1990" for 1
            // February), a bool as "True", and a decimal as "12.5".
            Assert.Equal("42", annRow["Main_Details_Number"]);
            Assert.Equal("01/02/1990", annRow["Main_Details_DateofBirth"]);
            Assert.Equal("True", annRow["Main_Details_Consent"]);
            Assert.Equal("Red", annRow["Main_Details_Colour"]);
            Assert.Equal("Red, Blue", annRow["Main_Details_Tags"]);
            Assert.Equal("Blue, Red", annRow["Main_Details_Checks"]);
            Assert.Equal("12.5", annRow["Main_Details_Amount"]);
            // isActive is a real bool column added next to the field columns.
            Assert.Equal(true, annRow["isActive"]);
            Assert.Equal(false, all.Rows[1]["isActive"]);
            Assert.Equal("False", all.Rows[1]["Main_Details_Consent"]);
            // An item with no values shows "" instead of DBNull.
            Assert.Equal("", all.Rows[0]["Main_Details_Name"]);

            // The count leaves out the deleted item, giving 3 (i1, i2, i4), and a creator of 0
            // means no creator filter; for ann, only i1 and i4 count.
            Assert.Equal(3, xData.GetSurfaceDataCount(surface, 0, false));
            Assert.Equal(2, xData.GetSurfaceDataCount(surface, ann, false));

            Func<DataTable, int[]> items = t => t.Rows.Cast<DataRow>().Select(r => (int)r["itemID"]).ToArray();
            // The second argument is a row offset, not a page number: offset 0 and size 2 give i4
            // and i2, and offset 2 gives i1.
            Assert.Equal(new[] { i4, i2 }, items(xData.GetSurfaceDataPaged(surface, 0, 2, "", "", 0)));
            Assert.Equal(new[] { i1 }, items(xData.GetSurfaceDataPaged(surface, 2, 2, "", "", 0)));
            // Filtering by creator drops bob's draft.
            Assert.Equal(new[] { i4, i1 }, items(xData.GetSurfaceDataPaged(surface, 0, 50, "", "", ann)));
            // The search looks at the values as shown: lookup text, dates, any case.
            Assert.Equal(new[] { i1 }, items(xData.GetSurfaceDataPaged(surface, 0, 50, "", "blue", 0)));
            Assert.Equal(new[] { i1 }, items(xData.GetSurfaceDataPaged(surface, 0, 50, "", "01/02/1990", 0)));
            Assert.Equal(new[] { i2 }, items(xData.GetSurfaceDataPaged(surface, 0, 50, "", "BOB", 0)));
            // The search and the creator filter combine, so bob's item is hidden once the list is
            // limited to ann.
            Assert.Empty(items(xData.GetSurfaceDataPaged(surface, 0, 50, "", "bob", ann)));
            // Deleted items never appear, even when the search matches their value.
            Assert.Empty(items(xData.GetSurfaceDataPaged(surface, 0, 50, "", "Gone", 0)));
        }

        [Fact]
        public void SubjectivesAreOneRowPerVisitWithAScoreColumnPerComplaint()
        {
            int patient = NewItem(0);
            int back = Save(new oMedicalPatientComplaints { surfaceItemId = patient, complaint = "Back", isActive = true });
            int neck = Save(new oMedicalPatientComplaints { surfaceItemId = patient, complaint = "Neck", isActive = true });
            // The later visit is inserted first, so the assertions below prove the rows follow the
            // sign-in date, not insertion order.
            int later = Save(new oMedicalPatientVisitLog { surfaceItemId = patient, signInDate = new DateTime(2024, 2, 1, 9, 0, 0), note = "felt better" });
            int first = Save(new oMedicalPatientVisitLog { surfaceItemId = patient, signInDate = new DateTime(2024, 1, 1, 9, 0, 0), note = "first visit" });
            Save(new oMedicalPatientSubjectivesLog { visitLogId = first, complaintId = back, score = 3 });
            Save(new oMedicalPatientSubjectivesLog { visitLogId = first, complaintId = neck, score = 5 });
            Save(new oMedicalPatientSubjectivesLog { visitLogId = later, complaintId = back, score = 2 });

            DataTable scores = xData.GetSubjectivesBySurfaceItemId(patient);
            // Date comes first, then one column per complaint.
            Assert.Equal(new[] { "Date", "Back", "Neck" }, scores.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
            Assert.Equal(2, scores.Rows.Count);
            // The January visit is row 0 although it was saved second.
            Assert.Equal(new DateTime(2024, 1, 1, 9, 0, 0), Convert.ToDateTime(scores.Rows[0]["date"].ToString()));
            Assert.Equal(3, Convert.ToInt32(scores.Rows[0]["Back"]));
            Assert.Equal(5, Convert.ToInt32(scores.Rows[0]["Neck"]));
            Assert.Equal(2, Convert.ToInt32(scores.Rows[1]["Back"]));
            Assert.Equal(DBNull.Value, scores.Rows[1]["Neck"]);   // no score that visit

            DataTable withNotes = xData.GetSubjectivesAndNotesBySurfaceItemId(patient);
            Assert.Equal(new[] { "Date", "Back", "Neck", "Note" }, withNotes.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
            // The order of the notes table is not asserted, so the rows are sorted by date before
            // being checked.
            var view = new DataView(withNotes) { Sort = "Date DESC" };
            Assert.Equal("felt better", view[0]["Note"]);
            Assert.Equal("first visit", view[1]["Note"]);

            // A patient with no visits gives an empty table, not null.
            DataTable none = xData.GetSubjectivesBySurfaceItemId(NewItem(0));
            Assert.Equal(0, none.Rows.Count);
        }

        #endregion

        #region Stored procedure

        [Fact]
        public void ChildSurfaceProcedureListsAParentsItemsWithAndWithoutRowLimit()
        {
            int child = Save(new oSurface { name = "xDataChild" + Guid.NewGuid().ToString("N"), surface = "Child", isActive = true });
            // The child field ParentSurfaceItemId stores the parent item key as a number.
            int link = NewField(child, "ParentSurfaceItemId", pNums.FieldType.Number, 1);
            int note = NewField(child, "Visit_Visit_Note", pNums.FieldType.Text, 2);
            int parent = NewItem(0), otherParent = NewItem(0);
            // Each child item gets its link to the parent and a note. The last call adds a deleted
            // child that the procedure must leave out.
            Func<int, string, bool, int> childItem = (parentId, text, isDeleted) =>
            {
                int id = NewItem(child, isDeleted: isDeleted);
                NewValue(child, id, link, d => d.surfaceFieldValueNum = parentId);
                NewValue(child, id, note, d => d.surfaceFieldValueChar = text);
                return id;
            };
            int c1 = childItem(parent, "one", false);
            int c2 = childItem(parent, "two", false);
            childItem(otherParent, "other", false);
            childItem(parent, "removed", true);

            Func<object, DataTable> call = rowLimit =>
            {
                // One parameter name is passed without "@" and one with it, and the call is
                // expected to work either way.
                var parameters = new List<oDynamicParam>
                {
                    new oDynamicParam { paramDisplayName = "SurfaceID", paramObject = child },
                    new oDynamicParam { paramDisplayName = "@ParentSurfaceItemId", paramObject = parent },
                };
                // RowLimit is passed only when a value is given.
                if (rowLimit != null) parameters.Add(new oDynamicParam { paramDisplayName = "RowLimit", paramObject = rowLimit });
                return xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", parameters);
            };

            DataTable noLimit = call(null);
            Assert.Equal("itemID", noLimit.Columns[0].ColumnName);
            // The procedure's row order is not asserted here, so the ids are sorted before they
            // are compared.
            Assert.Equal(new[] { c1, c2 }, noLimit.Rows.Cast<DataRow>().Select(r => (int)r["itemID"]).OrderBy(i => i).ToArray());
            Assert.Contains("Visit_Visit_Note", noLimit.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "one", "two" }, noLimit.Rows.Cast<DataRow>().Select(r => r["Visit_Visit_Note"].ToString()).OrderBy(s => s).ToArray());

            // A RowLimit of 0 means no limit, so both of the parent's live children come back.
            Assert.Equal(2, call(0).Rows.Count);
            DataTable last = call(1);
            Assert.Equal(1, last.Rows.Count);
            // A RowLimit of 1 returns only c2, the live child inserted last.
            Assert.Equal(c2, Convert.ToInt32(last.Rows[0][0].ToString()));
        }

        #endregion
    }
}
