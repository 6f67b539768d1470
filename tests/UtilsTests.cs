/*
 * Tests the static helpers in framework_library.utils. It covers day-first date parsing and
 * formatting, reading birth date, gender and age from an ID number, character stripping, and
 * copying DataTable rows onto typed objects.
 */
using System;
using System.Data;
using framework_library;
using Xunit;

namespace tests
{
    /// <summary>The rules of framework_library.utils that the sign-in, age and surface jobs rest on.</summary>
    public class UtilsTests
    {
        [Fact]
        public void DatesAreReadDayFirstAndBadTextIsRefused()
        {
            // "12/03/1980" parses as 12 March, so the day comes first, and the ISO form throws
            // rather than being read another way.
            Assert.Equal(new DateTime(1980, 3, 12), utils.formatStringToDate("12/03/1980"));
            Assert.Throws<FormatException>(() => utils.formatStringToDate("1980-03-12"));
            // The formatted output is day first with a 24-hour time and no seconds, so 14:05 shows
            // as "14:05".
            Assert.Equal("12/03/1980 14:05", utils.fixDate(new DateTime(1980, 3, 12, 14, 5, 0)));
        }

        [Fact]
        public void BirthdayAgeAndGenderComeFromTheIdNumber()
        {
            // The spaces are ignored, and the first six digits are read as year, month and day, so
            // "800312" gives 12 March 1980.
            Assert.Equal(new DateTime(1980, 3, 12), utils.FormatBirthdayFromID("800312 5009 087"));
            // A two-digit year of "05" lands in 2005, not 1905.
            Assert.Equal(new DateTime(2005, 1, 2), utils.FormatBirthdayFromID("0501020001080"));
            // The four digits after the date decide the gender: 5009 gives Male and 4999 gives
            // Female.
            Assert.Equal("Male", utils.formatGenderFromID("8003125009087"));
            Assert.Equal("Female", utils.formatGenderFromID("0501024999080"));
            // A passport number or an empty box is not an ID number: no date, no gender, age 0.
            Assert.Equal(DateTime.MinValue, utils.FormatBirthdayFromID("A1234567"));
            Assert.Equal("", utils.formatGenderFromID(""));
            Assert.Equal(0, utils.CalculateAge(null, ""));
            // The birthday falls tomorrow, thirty years back, so only full years count and the age
            // is 29, not 30.
            DateTime birth = DateTime.Today.AddYears(-30).AddDays(1);
            Assert.Equal(29, utils.CalculateAge(birth, null));
        }

        [Fact]
        public void StrippingKeepsLettersAndDigits()
        {
            // The sign-in screens compare dates of birth after stripping, so punctuation must not matter.
            Assert.Equal(utils.stripSpecialCharacters("12/03/1980"), utils.stripSpecialCharacters("12-03-1980"));
            // stripCharacters drops the slash but keeps the space.
            Assert.Equal("IDPassport Number", utils.stripCharacters("ID/Passport Number"));
        }

        /// <summary>
        /// The property names differ in case from the columns ("recId" against "RECID"), and
        /// isActive is a bool filled from an int column.
        /// </summary>
        public class Row { public int recId { get; set; } public string name { get; set; } = ""; public bool isActive { get; set; } }

        [Fact]
        public void DataTableRowsBecomeObjectsInOrder()
        {
            var table = new DataTable();
            table.Columns.Add("RECID", typeof(int));
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("isActive", typeof(int));
            // Even rows get a DBNull name and isActive 0, and odd rows get "n" plus the index and
            // 1; for example, i = 3 gives (3, "n3", 1).
            for (int i = 0; i < 50; i++) table.Rows.Add(i, i % 2 == 0 ? (object)DBNull.Value : "n" + i, i % 2);
            // Although the conversion is parallel, the loop below checks each object by index, so
            // the output must keep the table's row order.
            var list = table.ConvertDataTableToListParallel(typeof(Row));
            Assert.Equal(50, list.Count);
            for (int i = 0; i < 50; i++)
            {
                var row = (Row)list[i];
                Assert.Equal(i, row.recId);
                // A DBNull name comes back as "".
                Assert.Equal(i % 2 == 0 ? "" : "n" + i, row.name);
                Assert.Equal(i % 2 == 1, row.isActive);
            }
        }
    }
}
