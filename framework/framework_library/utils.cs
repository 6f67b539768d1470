using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace framework_library
{
    /// <summary>
    /// Helpers shared by the controls: session, dates and text, files and images, DataTable to
    /// entity lists, and the age, gender and VAT actions of the surface.
    /// </summary>
    public static class utils
    {
        #region Fields
        private static readonly Random random = new Random();
        private static readonly object randomLock = new object();

        // dates are written and read as day/month/year whatever the culture
        private static readonly string[] dateFormats = new string[]
        {
            "dd/MM/yyyy", "d/M/yyyy", "dd/MM/yyyy HH:mm", "d/M/yyyy H:mm", "dd/MM/yyyy HH:mm:ss", "d/M/yyyy H:mm:ss"
        };
        #endregion

        #region Session
        /// <summary>
        /// True when the current session holds a value under the key.
        /// </summary>
        public static bool verifySession(string key)
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.Session == null || key == null) return false;
            return context.Session[key] != null;
        }

        /// <summary>
        /// Removes the key from the current session.
        /// </summary>
        public static void disposeSession(string key)
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.Session == null || key == null) return;
            context.Session.Remove(key);
        }
        #endregion

        #region Dates and text
        /// <summary>
        /// Date and time as shown in note and attachment titles: dd/MM/yyyy HH:mm.
        /// </summary>
        public static string fixDate(DateTime date)
        {
            return date.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a day/month/year date (dd/MM/yyyy, optionally with a time) as the date boxes show
        /// it. Text in any other form throws a FormatException.
        /// </summary>
        public static DateTime formatStringToDate(string value)
        {
            DateTime date;
            if (value != null && DateTime.TryParseExact(value.Trim(), dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;
            throw new FormatException("'" + value + "' is not a dd/MM/yyyy date.");
        }

        /// <summary>
        /// Keeps only the letters and digits, so "12/03/1980" and "12-03-1980" both give "12031980".
        /// </summary>
        public static string stripSpecialCharacters(string value)
        {
            if (value == null) return string.Empty;
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (isPlainLetterOrDigit(c)) sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Keeps the letters, digits and spaces (field names are built from display text:
        /// "ID/Passport Number" gives "IDPassport Number").
        /// </summary>
        public static string stripCharacters(string value)
        {
            if (value == null) return string.Empty;
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (isPlainLetterOrDigit(c) || c == ' ') sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Shows a decimal with two places in the current culture ("1234.5" gives "1234.50"), with
        /// group separators when thousandSeparator is true. Text that is not a number comes back
        /// unchanged.
        /// </summary>
        public static string returnFormattedDecimal(string value, bool thousandSeparator)
        {
            decimal number;
            if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out number)) return value;
            return number.ToString(thousandSeparator ? "N2" : "F2", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// A random string of letters of the given length, lower case or upper case.
        /// </summary>
        public static string RandomString(int size, bool lowerCase)
        {
            StringBuilder sb = new StringBuilder();
            lock (randomLock)
            {
                for (int i = 0; i < size; i++) sb.Append((char)('A' + random.Next(26)));
            }
            return lowerCase ? sb.ToString().ToLowerInvariant() : sb.ToString();
        }

        private static bool isPlainLetterOrDigit(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
        }
        #endregion

        #region Files and images
        /// <summary>
        /// Creates the folder (and its parents) when it does not exist.
        /// </summary>
        public static void validateFolder(string path)
        {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Writes targetFolder + fileName scaled to the given width, keeping the proportions.
        /// An existing target is replaced only when overwrite is true; the source file is deleted
        /// afterwards when deleteSource is true.
        /// </summary>
        public static void ResizeImage(string sourceFile, string targetFolder, string fileName, int width, bool overwrite, bool deleteSource = false)
        {
            string targetFile = Path.Combine(targetFolder, fileName);
            if (overwrite || !File.Exists(targetFile))
            {
                using (Image source = loadImage(sourceFile))
                {
                    int height = Math.Max(1, (int)Math.Round((double)source.Height * width / source.Width));
                    saveImage(source, new Rectangle(0, 0, source.Width, source.Height), width, height, targetFile);
                }
            }
            if (deleteSource) File.Delete(sourceFile);
        }

        /// <summary>
        /// Like ResizeImage, but only narrows: an image wider than maxWidth is scaled down to it,
        /// a narrower one is written at its own size.
        /// </summary>
        public static void ResizeImageMaxWidth(string sourceFile, string targetFolder, string fileName, bool overwrite, bool deleteSource, int maxWidth)
        {
            string targetFile = Path.Combine(targetFolder, fileName);
            if (overwrite || !File.Exists(targetFile))
            {
                using (Image source = loadImage(sourceFile))
                {
                    int width = Math.Min(source.Width, maxWidth);
                    int height = Math.Max(1, (int)Math.Round((double)source.Height * width / source.Width));
                    saveImage(source, new Rectangle(0, 0, source.Width, source.Height), width, height, targetFile);
                }
            }
            if (deleteSource) File.Delete(sourceFile);
        }

        /// <summary>
        /// Writes targetFolder + fileName at exactly width x height: the image is scaled to cover
        /// that size and the overflow is cut off equally on both sides (centre crop).
        /// The source file is deleted afterwards when deleteSource is true.
        /// </summary>
        public static void ResizeCropImagePrecise(string sourceFile, string targetFolder, string fileName, int width, int height, bool deleteSource)
        {
            string targetFile = Path.Combine(targetFolder, fileName);
            using (Image source = loadImage(sourceFile))
            {
                // the part of the source with the target's proportions, centred
                double scale = Math.Max((double)width / source.Width, (double)height / source.Height);
                int cropWidth = Math.Min(source.Width, Math.Max(1, (int)Math.Round(width / scale)));
                int cropHeight = Math.Min(source.Height, Math.Max(1, (int)Math.Round(height / scale)));
                Rectangle crop = new Rectangle((source.Width - cropWidth) / 2, (source.Height - cropHeight) / 2, cropWidth, cropHeight);
                saveImage(source, crop, width, height, targetFile);
            }
            if (deleteSource) File.Delete(sourceFile);
        }

        /// <summary>
        /// Loads the image into memory so the file is not kept open (it may be deleted later).
        /// </summary>
        private static Image loadImage(string sourceFile)
        {
            using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(sourceFile)))
            using (Image image = Image.FromStream(ms))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// Draws the source area into a new width x height image and saves it in the format its
        /// file name gives (jpg when unknown).
        /// </summary>
        private static void saveImage(Image source, Rectangle sourceArea, int width, int height, string targetFile)
        {
            ImageFormat format = formatFromFileName(targetFile);
            using (Bitmap target = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(target))
                {
                    g.Clear(format.Equals(ImageFormat.Jpeg) || format.Equals(ImageFormat.Bmp) ? Color.White : Color.Transparent);
                    g.CompositingQuality = CompositingQuality.HighQuality;
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    using (ImageAttributes attributes = new ImageAttributes())
                    {
                        // stops a grey fringe along the edges
                        attributes.SetWrapMode(WrapMode.TileFlipXY);
                        g.DrawImage(source, new Rectangle(0, 0, width, height), sourceArea.X, sourceArea.Y, sourceArea.Width, sourceArea.Height, GraphicsUnit.Pixel, attributes);
                    }
                }
                target.Save(targetFile, format);
            }
        }

        private static ImageFormat formatFromFileName(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".png": return ImageFormat.Png;
                case ".gif": return ImageFormat.Gif;
                case ".bmp": return ImageFormat.Bmp;
                case ".tif":
                case ".tiff": return ImageFormat.Tiff;
                default: return ImageFormat.Jpeg;
            }
        }
        #endregion

        #region DataTable to entities
        /// <summary>
        /// One object of the given type per row, in row order. Each column sets the public
        /// property of the same name (case-insensitive); columns without a property and NULL
        /// values are skipped, so those members keep their defaults.
        /// </summary>
        public static ArrayList ConvertDataTableToList(this DataTable table, Type type)
        {
            ArrayList list = new ArrayList();
            if (table == null) return list;

            PropertyInfo[] columnProperties = mapColumns(table, type);
            foreach (DataRow row in table.Rows) list.Add(convertRow(row, type, columnProperties));
            return list;
        }

        /// <summary>
        /// The same as ConvertDataTableToList, with the rows converted in parallel; the list keeps
        /// the row order.
        /// </summary>
        public static ArrayList ConvertDataTableToListParallel(this DataTable table, Type type)
        {
            if (table == null) return new ArrayList();

            PropertyInfo[] columnProperties = mapColumns(table, type);
            DataRow[] rows = new DataRow[table.Rows.Count];
            table.Rows.CopyTo(rows, 0);

            object[] items = new object[rows.Length];
            Parallel.For(0, rows.Length, i => { items[i] = convertRow(rows[i], type, columnProperties); });
            return new ArrayList(items);
        }

        /// <summary>
        /// The writable property for each column (null when the type has none); an exact-case
        /// name wins over one that differs only in case.
        /// </summary>
        private static PropertyInfo[] mapColumns(DataTable table, Type type)
        {
            Dictionary<string, PropertyInfo> properties = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!p.CanWrite || p.GetIndexParameters().Length > 0) continue;
                if (!properties.ContainsKey(p.Name)) properties[p.Name] = p;
            }

            PropertyInfo[] columnProperties = new PropertyInfo[table.Columns.Count];
            for (int i = 0; i < table.Columns.Count; i++)
            {
                string name = table.Columns[i].ColumnName;
                PropertyInfo exact = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (exact != null && exact.CanWrite && exact.GetIndexParameters().Length == 0) columnProperties[i] = exact;
                else
                {
                    PropertyInfo p;
                    if (properties.TryGetValue(name, out p)) columnProperties[i] = p;
                }
            }
            return columnProperties;
        }

        private static object convertRow(DataRow row, Type type, PropertyInfo[] columnProperties)
        {
            object item = Activator.CreateInstance(type);
            for (int i = 0; i < columnProperties.Length; i++)
            {
                PropertyInfo p = columnProperties[i];
                if (p == null) continue;

                object value = row[i];
                if (value == null || value == DBNull.Value) continue;
                p.SetValue(item, convertValue(value, p.PropertyType), null);
            }
            return item;
        }

        /// <summary>
        /// Converts a column value to the property's type (bit and tinyint columns to bool,
        /// numbers or names to enums, anything to string).
        /// </summary>
        private static object convertValue(object value, Type propertyType)
        {
            Type t = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (t.IsInstanceOfType(value)) return value;

            if (t == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);

            if (t == typeof(bool))
            {
                if (value is byte[]) return Array.Exists((byte[])value, b => b != 0);
                if (value is string)
                {
                    string s = ((string)value).Trim();
                    if (s == "1") return true;
                    if (s == "0" || s == string.Empty) return false;
                    return bool.Parse(s);
                }
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0;
            }

            if (t.IsEnum)
            {
                if (value is string) return Enum.Parse(t, (string)value, true);
                return Enum.ToObject(t, Convert.ChangeType(value, Enum.GetUnderlyingType(t), CultureInfo.InvariantCulture));
            }

            if (t == typeof(Guid)) return new Guid(value.ToString());

            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }
        #endregion

        #region Age, gender and VAT
        /// <summary>
        /// Whole years of age today, from the date of birth when given, otherwise from the South
        /// African ID number. 0 when neither gives a date.
        /// </summary>
        public static int CalculateAge(DateTime? dateOfBirth, string idNumber)
        {
            DateTime birth = dateOfBirth.HasValue ? dateOfBirth.Value : FormatBirthdayFromID(idNumber);
            if (birth == DateTime.MinValue) return 0;
            return calculateYears(birth, DateTime.Today);
        }

        /// <summary>
        /// The age in whole years on a given day.
        /// </summary>
        public static oAge FormatAge(DateTime birth, DateTime at)
        {
            return new oAge { years = calculateYears(birth, at) };
        }

        /// <summary>
        /// The date of birth in a South African ID number YYMMDD SSSS C A Z (13 digits, spaces
        /// allowed): the first six digits. The century is the one that does not put the date in
        /// the future. DateTime.MinValue when the text is not such a number (empty, passport).
        /// </summary>
        public static DateTime FormatBirthdayFromID(string idNumber)
        {
            string id = readIdNumber(idNumber);
            if (id == null) return DateTime.MinValue;

            int year = int.Parse(id.Substring(0, 2), CultureInfo.InvariantCulture);
            int month = int.Parse(id.Substring(2, 2), CultureInfo.InvariantCulture);
            int day = int.Parse(id.Substring(4, 2), CultureInfo.InvariantCulture);
            if (month < 1 || month > 12 || day < 1) return DateTime.MinValue;

            int fullYear = 2000 + year;
            if (day > DateTime.DaysInMonth(fullYear, month) || new DateTime(fullYear, month, day) > DateTime.Today) fullYear = 1900 + year;
            if (day > DateTime.DaysInMonth(fullYear, month)) return DateTime.MinValue;
            return new DateTime(fullYear, month, day);
        }

        /// <summary>
        /// "Female" or "Male" from a South African ID number: digits 7 to 10 (SSSS) are 0000-4999
        /// for females and 5000-9999 for males. Empty when the text is not such a number.
        /// </summary>
        public static string formatGenderFromID(string idNumber)
        {
            string id = readIdNumber(idNumber);
            if (id == null) return string.Empty;
            return int.Parse(id.Substring(6, 4), CultureInfo.InvariantCulture) < 5000 ? "Female" : "Male";
        }

        /// <summary>
        /// The VAT on an amount at a rate in percent (15 = 15%). When amountIncludesVAT is true the
        /// amount already holds the VAT and its VAT part is returned.
        /// </summary>
        public static decimal CalculateVAT(decimal rate, decimal amount, bool amountIncludesVAT)
        {
            if (amountIncludesVAT) return amount * rate / (100m + rate);
            return amount * rate / 100m;
        }

        /// <summary>
        /// Completed years between the two dates (a birthday on 29 February counts from 1 March in
        /// other years); never below 0.
        /// </summary>
        private static int calculateYears(DateTime birth, DateTime at)
        {
            int years = at.Year - birth.Year;
            if (birth.Date > at.Date.AddYears(-years)) years--;
            return Math.Max(0, years);
        }

        /// <summary>
        /// The 13 digits of the ID number with spaces removed, or null when it is not 13 digits.
        /// </summary>
        private static string readIdNumber(string idNumber)
        {
            if (idNumber == null) return null;
            string id = idNumber.Replace(" ", string.Empty).Trim();
            if (id.Length != 13) return null;
            foreach (char c in id)
            {
                if (c < '0' || c > '9') return null;
            }
            return id;
        }
        #endregion
    }
}
