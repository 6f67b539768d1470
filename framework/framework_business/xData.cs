using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace framework_business
{
    /// <summary>
    /// All database access of the application, over MariaDB. Entities are mapped by reflection:
    /// table = prefix + class name without its leading "o", one column per public read/write
    /// property of a plain type, named exactly as the property; recId is the identity key.
    /// Strings read NULL as "", dates read NULL as DateTime.MinValue and write MinValue as NULL.
    /// Every value travels as a parameter; column, order and table names are checked against the
    /// entity's properties (or a plain identifier pattern) before they reach the SQL text.
    /// Nothing is cached: every read builds fresh objects.
    /// </summary>
    public static class xData
    {
        #region Connection

        /// <summary>
        /// The PRACTICE_DB environment variable when the scripts set it (they start MariaDB on the
        /// port they are given), else the "db" connection string of web.config.
        /// </summary>
        private static string ConnectionString
        {
            get
            {
                string cs = Environment.GetEnvironmentVariable("PRACTICE_DB");
                if (string.IsNullOrEmpty(cs)) cs = ConfigurationManager.ConnectionStrings["db"]?.ConnectionString;
                return cs;
            }
        }

        private static MySqlConnection Open()
        {
            var connection = new MySqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }

        #endregion

        #region Typed reads

        /// <summary>
        /// Rows of the type's table matching the criteria, as fresh objects of the type, in order.
        /// fields/values are two comma lists paired by position; a value "~&lt;&gt;x" means not
        /// equal, "~()a|b" means IN. keyField and clearCache change nothing.
        /// </summary>
        public static ArrayList GetTypedByCriteriaSpecific(string keyField, Type type, string fields = "", string values = "", string orderBy = "", string prefix = "pal_", bool clearCache = false)
        {
            return Read(type, fields, values, orderBy, prefix, 0);
        }

        /// <summary>The first <paramref name="top"/> matching rows (all when top &lt;= 0).</summary>
        public static ArrayList GetTypedByCriteriaSpecificTop(string keyField, Type type, string fields, string values, string orderBy, int top, string prefix = "pal_", bool clearCache = false)
        {
            return Read(type, fields, values, orderBy, prefix, top);
        }

        /// <summary>Every row of the type's table.</summary>
        public static ArrayList GetTypedCollection(string keyField, Type type, string orderBy = "", string prefix = "pal_", bool clearCache = false)
        {
            return Read(type, "", "", orderBy, prefix, 0);
        }

        /// <summary>True when at least one row matches the criteria.</summary>
        public static bool VerifyExists(string keyField, Type type, string fields, string values, string orderBy = "", string prefix = "pal_", bool clearCache = false)
        {
            return Read(type, fields, values, orderBy, prefix, 1).Count > 0;
        }

        #endregion

        #region DataTable reads

        /// <summary>
        /// The same rows as GetTypedByCriteriaSpecific as a DataTable: one column per property,
        /// named and typed as the property, with the objects' values (never DBNull).
        /// </summary>
        public static DataTable GetTypedByCriteriaSpecificTable(string keyField, Type type, string fields = "", string values = "", string orderBy = "", string prefix = "pal_", bool clearCache = false)
        {
            return ToTable(type, Read(type, fields, values, orderBy, prefix, 0));
        }

        /// <summary>Every row of the type's table as a DataTable.</summary>
        public static DataTable GetDynamicTable(string keyField, Type type, string orderBy = "", string prefix = "pal_")
        {
            return ToTable(type, Read(type, "", "", orderBy, prefix, 0));
        }

        #endregion

        #region Writes

        /// <summary>
        /// Upsert by key: a key &lt;= 0 inserts the object and returns the new key; otherwise the
        /// row with that key is updated and its key returned (0 when no such row exists).
        /// </summary>
        public static int SaveTyped(string keyField, Type type, object item, string prefix = "pal_", bool clearCache = false)
        {
            using (var connection = Open())
            {
                return Save(connection, null, keyField, type, item, prefix);
            }
        }

        /// <summary>Writes every property except the key into the row whose key is keyValue; true when that row exists.</summary>
        public static bool UpdateTyped(string keyField, string keyValue, Type type, object item, string prefix = "pal_", bool clearCache = false)
        {
            PropertyInfo key = Column(type, keyField);
            object id;
            if (!TryValue(keyValue, key.PropertyType, out id)) return false;
            using (var connection = Open())
            {
                return Update(connection, null, key, id, type, item, prefix);
            }
        }

        /// <summary>Deletes every row where field = value. True also when no row matched.</summary>
        public static bool DeleteTyped(string field, string value, Type type, string prefix = "pal_", bool clearCache = false)
        {
            PropertyInfo column = Column(type, field);
            string table = Table(type, prefix);
            object v;
            if (!TryValue(value, column.PropertyType, out v)) return true;
            using (var connection = Open())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "DELETE FROM `" + table + "` WHERE " + Condition(column, "=", "@p0", v);
                command.Parameters.AddWithValue("@p0", v ?? DBNull.Value);
                command.ExecuteNonQuery();
                return true;
            }
        }

        /// <summary>
        /// Saves every element by its key (insert when &lt;= 0, else update) in one transaction and
        /// writes each new key back into the element. False, with nothing stored, when any fails.
        /// </summary>
        public static bool SaveTypedCollection(string keyField, Type type, IList items, string prefix = "pal_", bool clearCache = false)
        {
            return SaveAll(keyField, type, items, prefix);
        }

        private static bool SaveAll(string keyField, Type type, IList items, string prefix)
        {
            if (items == null) return true;
            PropertyInfo key = Column(type, keyField);
            var keys = new int[items.Count];
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                for (int i = 0; i < items.Count; i++)
                {
                    keys[i] = Save(connection, transaction, keyField, type, items[i], prefix);
                    if (keys[i] <= 0)
                    {
                        transaction.Rollback();
                        return false;
                    }
                }
                transaction.Commit();
            }
            for (int i = 0; i < items.Count; i++) key.SetValue(items[i], keys[i]);
            return true;
        }

        private static int Save(MySqlConnection connection, MySqlTransaction transaction, string keyField, Type type, object item, string prefix)
        {
            PropertyInfo key = Column(type, keyField);
            int id = Convert.ToInt32(key.GetValue(item));
            if (id > 0) return Update(connection, transaction, key, id, type, item, prefix) ? id : 0;

            string table = Table(type, prefix);
            PropertyInfo[] columns = Columns(type).Where(p => p != key).ToArray();
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "INSERT INTO `" + table + "` (" + string.Join(", ", columns.Select(p => "`" + p.Name + "`")) +
                                      ") VALUES (" + string.Join(", ", columns.Select((p, i) => "@p" + i)) + ")";
                for (int i = 0; i < columns.Length; i++) command.Parameters.AddWithValue("@p" + i, ToDb(columns[i].GetValue(item)));
                command.ExecuteNonQuery();
                return (int)command.LastInsertedId;
            }
        }

        private static bool Update(MySqlConnection connection, MySqlTransaction transaction, PropertyInfo key, object id, Type type, object item, string prefix)
        {
            string table = Table(type, prefix);
            PropertyInfo[] columns = Columns(type).Where(p => p != key).ToArray();
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = "UPDATE `" + table + "` SET " + string.Join(", ", columns.Select((p, i) => "`" + p.Name + "` = @p" + i)) +
                                      " WHERE `" + key.Name + "` = @key";
                for (int i = 0; i < columns.Length; i++) command.Parameters.AddWithValue("@p" + i, ToDb(columns[i].GetValue(item)));
                command.Parameters.AddWithValue("@key", id);
                // MySqlConnector reports found rows (UseAffectedRows=false), so an update that
                // changes nothing still counts as done.
                return command.ExecuteNonQuery() > 0;
            }
        }

        #endregion

        #region Stored procedure

        /// <summary>
        /// Calls the stored procedure with the given parameters, matched to the procedure's own
        /// parameters by name (with or without '@', any case); a parameter not given is passed as
        /// NULL. Returns its first result set; DBNull cells are replaced by the column type's default.
        /// </summary>
        public static DataTable GetTypedTableByProc(string keyField, Type type, string procedureName, List<oDynamicParam> parameters, string prefix = "pal_", bool clearCache = false)
        {
            if (procedureName == null || !Regex.IsMatch(procedureName, "^[A-Za-z_][A-Za-z0-9_]*$"))
                throw new ArgumentException("Invalid procedure name: " + procedureName);

            var given = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (parameters != null)
                foreach (oDynamicParam p in parameters)
                    given[(p.paramDisplayName ?? "").TrimStart('@')] = p.paramObject;

            using (var connection = Open())
            {
                var names = new List<string>();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT PARAMETER_NAME FROM information_schema.PARAMETERS " +
                                          "WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' " +
                                          "ORDER BY ORDINAL_POSITION";
                    command.Parameters.AddWithValue("@name", procedureName);
                    using (var reader = command.ExecuteReader())
                        while (reader.Read()) names.Add(reader.GetString(0));
                }

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "CALL `" + procedureName + "`(" + string.Join(", ", names.Select((n, i) => "@p" + i)) + ")";
                    for (int i = 0; i < names.Count; i++)
                    {
                        object value;
                        command.Parameters.AddWithValue("@p" + i, given.TryGetValue(names[i], out value) && value != null ? value : DBNull.Value);
                    }

                    var table = new DataTable(procedureName);
                    using (var reader = command.ExecuteReader())
                    {
                        for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                        var row = new object[reader.FieldCount];
                        while (reader.Read())
                        {
                            reader.GetValues(row);
                            for (int i = 0; i < row.Length; i++)
                                if (row[i] == DBNull.Value) row[i] = Default(table.Columns[i].DataType);
                            table.Rows.Add(row);
                        }
                    }
                    return table;
                }
            }
        }

        #endregion

        #region Surface pivots

        /// <summary>
        /// Every item of the surface as one row (see SurfaceTable). <paramref name="flag"/> is true
        /// at every caller and changes nothing.
        /// </summary>
        public static DataTable GetSurfaceDataAll(int surfaceId, bool flag = true, bool clearCache = false)
        {
            return SurfaceTable(surfaceId, 0, "", 0, 0);
        }

        /// <summary>
        /// One page of the surface's items: rows startIndex .. startIndex + maxRecords - 1 (0-based,
        /// newest first) of those whose shown values contain searchTerm (any case; "" = all), limited
        /// to items created by createdUserId when it is &gt; 0. <paramref name="orderBy"/> is ""
        /// at every caller and changes nothing.
        /// </summary>
        public static DataTable GetSurfaceDataPaged(int surfaceId, int startIndex, int maxRecords, string orderBy, string searchTerm, int createdUserId)
        {
            return SurfaceTable(surfaceId, createdUserId, searchTerm, startIndex, maxRecords);
        }

        /// <summary>How many items (drafts included, deleted ones not) the surface has, created by createdUserId when &gt; 0.</summary>
        public static int GetSurfaceDataCount(int surfaceId, int createdUserId, bool clearCache = false)
        {
            using (var connection = Open())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM pal_SurfaceItem WHERE surfaceId = @surface AND isDeleted = 0" +
                                      (createdUserId > 0 ? " AND createdBy = @user" : "");
                command.Parameters.AddWithValue("@surface", surfaceId);
                command.Parameters.AddWithValue("@user", createdUserId);
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Columns: itemID (Int32); one String column per active field of the surface, named by its
        /// surfaceFieldName, in sequence order, holding the value as shown to a user (numbers as
        /// digits, decimals as 0.##, dates dd/MM/yyyy, checkboxes True/False, lookups by their
        /// display text, multi choices as "a, b", everything else the stored text; "" when the item
        /// has no value); then the item's isActive (false = draft) and isWizardCompleted (Boolean).
        /// Rows: the surface's items that are not deleted, newest first.
        /// </summary>
        private static DataTable SurfaceTable(int surfaceId, int createdUserId, string searchTerm, int startIndex, int maxRecords)
        {
            var table = new DataTable("SurfaceData");
            table.Columns.Add("itemID", typeof(int));
            var fields = new List<Tuple<int, string, int, string>>(); // recId, column name, type id, relationalObject
            var items = new List<object[]>();                          // recId, isActive, isWizardCompleted
            var values = new Dictionary<Tuple<int, int>, object[]>();  // (item, field) -> first stored value row
            var lookups = new Dictionary<int, string>();

            using (var connection = Open())
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT recId, surfaceFieldName, surfaceFieldTypeId, relationalObject FROM pal_SurfaceField " +
                                          "WHERE surfaceId = @surface AND isActive = 1 ORDER BY sequence, recId";
                    command.Parameters.AddWithValue("@surface", surfaceId);
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                        {
                            string name = reader.IsDBNull(1) ? "" : reader.GetString(1);
                            // A nameless field or a second field of the same name has no column of its own.
                            if (name == "" || table.Columns.Contains(name)) continue;
                            table.Columns.Add(name, typeof(string));
                            fields.Add(Tuple.Create(Convert.ToInt32(reader.GetValue(0)), name, Convert.ToInt32(reader.GetValue(2)),
                                                    reader.IsDBNull(3) ? "" : reader.GetString(3)));
                        }
                }

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT recId, isActive, isWizardCompleted FROM pal_SurfaceItem " +
                                          "WHERE surfaceId = @surface AND isDeleted = 0" + (createdUserId > 0 ? " AND createdBy = @user" : "") +
                                          " ORDER BY recId DESC";
                    command.Parameters.AddWithValue("@surface", surfaceId);
                    command.Parameters.AddWithValue("@user", createdUserId);
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                            items.Add(new object[] { Convert.ToInt32(reader.GetValue(0)), ToBool(reader.GetValue(1)), ToBool(reader.GetValue(2)) });
                }

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT d.surfaceItemId, d.surfaceFieldID, d.surfaceFieldValueChar, d.surfaceFieldValueNum, " +
                                          "d.surfaceFieldValueDecimal, d.surfaceFieldValueDate, d.surfaceFieldValueBool, d.surfaceFieldLookupID " +
                                          "FROM pal_SurfaceFieldData d JOIN pal_SurfaceItem i ON i.recId = d.surfaceItemId " +
                                          "WHERE i.surfaceId = @surface AND i.isDeleted = 0 ORDER BY d.recId";
                    command.Parameters.AddWithValue("@surface", surfaceId);
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                        {
                            var row = new object[8];
                            reader.GetValues(row);
                            var k = Tuple.Create(Convert.ToInt32(row[0]), Convert.ToInt32(row[1]));
                            // The first stored row of a field wins, as in the form and the view.
                            if (!values.ContainsKey(k)) values[k] = row;
                        }
                }

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT recId, display FROM pal_SurfaceLookup";
                    using (var reader = command.ExecuteReader())
                        while (reader.Read()) lookups[Convert.ToInt32(reader.GetValue(0))] = reader.IsDBNull(1) ? "" : reader.GetString(1);
                }
            }

            bool addActive = !table.Columns.Contains("isActive");
            bool addStatus = !table.Columns.Contains("isWizardCompleted");
            if (addActive) table.Columns.Add("isActive", typeof(bool));
            if (addStatus) table.Columns.Add("isWizardCompleted", typeof(bool));

            string search = (searchTerm ?? "").Trim();
            int matched = 0;
            foreach (object[] item in items)
            {
                int itemId = (int)item[0];
                var shown = new string[fields.Count];
                bool found = search == "";
                for (int f = 0; f < fields.Count; f++)
                {
                    object[] data;
                    values.TryGetValue(Tuple.Create(itemId, fields[f].Item1), out data);
                    shown[f] = Shown(fields[f].Item3, fields[f].Item4, data, lookups);
                    if (!found && shown[f].IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0) found = true;
                }
                if (!found) continue;

                matched++;
                if (matched <= Math.Max(startIndex, 0)) continue;
                if (maxRecords > 0 && matched > Math.Max(startIndex, 0) + maxRecords) break;

                DataRow row = table.NewRow();
                row["itemID"] = itemId;
                for (int f = 0; f < fields.Count; f++) row[fields[f].Item2] = shown[f];
                if (addActive) row["isActive"] = item[1];
                if (addStatus) row["isWizardCompleted"] = item[2];
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// One stored value as the user sees it, by the field's type (the view's own rules,
        /// surface.View.ascx.cs PopulateSurfaceView). data: char, num, decimal, date, bool, lookup id
        /// at positions 2..7, or null when the item has no value for the field.
        /// </summary>
        private static string Shown(int fieldTypeId, string relationalObject, object[] data, Dictionary<int, string> lookups)
        {
            bool isBool = fieldTypeId == (int)pNums.FieldType.Checkbox;
            if (data == null) return isBool ? "False" : "";

            string text = data[2] == DBNull.Value ? "" : Convert.ToString(data[2]);
            if (fieldTypeId == (int)pNums.FieldType.Number)
                return data[3] == DBNull.Value ? "0" : Convert.ToInt64(data[3]).ToString(CultureInfo.InvariantCulture);
            if (fieldTypeId == (int)pNums.FieldType.Decimal || fieldTypeId == (int)pNums.FieldType.Currency)
            {
                // A currency entry that did not parse is kept as text.
                if (text != "") return text;
                return (data[4] == DBNull.Value ? 0m : Convert.ToDecimal(data[4])).ToString("0.##", CultureInfo.InvariantCulture);
            }
            if (fieldTypeId == (int)pNums.FieldType.Date)
                return data[5] == DBNull.Value ? "" : Convert.ToDateTime(data[5]).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            if (isBool)
                return ToBool(data[6]) ? "True" : "False";
            if (fieldTypeId == (int)pNums.FieldType.RadioButtonList || fieldTypeId == (int)pNums.FieldType.DropDown)
            {
                // An object-bound dropdown stores its selection as text.
                if (relationalObject.Length > 0 && relationalObject != "0") return text;
                string display;
                int lookupId = data[7] == DBNull.Value ? 0 : Convert.ToInt32(data[7]);
                return lookups.TryGetValue(lookupId, out display) ? display : "";
            }
            if (fieldTypeId == (int)pNums.FieldType.MultiSelect || fieldTypeId == (int)pNums.FieldType.CheckBoxList)
            {
                // "3,7" (list box) or "3~R~reason~|~7~R~~|~" (checkbox group): lookup ids in order.
                string[] parts = fieldTypeId == (int)pNums.FieldType.MultiSelect
                    ? text.Split(',')
                    : text.Split(new[] { "~|~" }, StringSplitOptions.None);
                var shown = new List<string>();
                foreach (string part in parts)
                {
                    string id = part.IndexOf("~R~", StringComparison.Ordinal) >= 0 ? part.Substring(0, part.IndexOf("~R~", StringComparison.Ordinal)) : part;
                    int lookupId;
                    string display;
                    if (int.TryParse(id.Trim(), out lookupId) && lookups.TryGetValue(lookupId, out display)) shown.Add(display);
                }
                return string.Join(", ", shown);
            }
            return text;
        }

        #endregion

        #region Subjectives pivots

        /// <summary>
        /// One row per visit of the patient item (oldest first): Date (DateTime, the sign-in), then
        /// one Int32 column per complaint of the item, named by the complaint, holding that visit's
        /// score (DBNull when the visit has none).
        /// </summary>
        public static DataTable GetSubjectivesBySurfaceItemId(int surfaceItemId)
        {
            return Subjectives(surfaceItemId, false);
        }

        /// <summary>As GetSubjectivesBySurfaceItemId, with the visit's note in a last column Note.</summary>
        public static DataTable GetSubjectivesAndNotesBySurfaceItemId(int surfaceItemId)
        {
            return Subjectives(surfaceItemId, true);
        }

        private static DataTable Subjectives(int surfaceItemId, bool withNote)
        {
            var table = new DataTable("Subjectives");
            table.Columns.Add("Date", typeof(DateTime));
            var complaintColumns = new Dictionary<int, string>();
            var visits = new List<object[]>();                     // recId, signInDate, note
            var scores = new Dictionary<Tuple<int, int>, int>();   // (visit, complaint) -> score

            using (var connection = Open())
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT recId, complaint FROM pal_MedicalPatientComplaints WHERE surfaceItemId = @item ORDER BY recId";
                    command.Parameters.AddWithValue("@item", surfaceItemId);
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                        {
                            int id = Convert.ToInt32(reader.GetValue(0));
                            string name = reader.IsDBNull(1) ? "" : reader.GetString(1).Trim();
                            if (name == "") name = "Complaint " + id;
                            // Two complaints of the same text (or one named Date/Note) get a number.
                            string column = name;
                            for (int n = 2; table.Columns.Contains(column) || (withNote && column.Equals("Note", StringComparison.OrdinalIgnoreCase)); n++)
                                column = name + " (" + n + ")";
                            table.Columns.Add(column, typeof(int));
                            complaintColumns[id] = column;
                        }
                }

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT recId, signInDate, note FROM pal_MedicalPatientVisitLog WHERE surfaceItemId = @item ORDER BY signInDate, recId";
                    command.Parameters.AddWithValue("@item", surfaceItemId);
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                            visits.Add(new object[] { Convert.ToInt32(reader.GetValue(0)),
                                                      reader.IsDBNull(1) ? DateTime.MinValue : reader.GetDateTime(1),
                                                      reader.IsDBNull(2) ? "" : reader.GetString(2) });
                }

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT s.visitLogId, s.complaintId, s.score FROM pal_MedicalPatientSubjectivesLog s " +
                                          "JOIN pal_MedicalPatientVisitLog v ON v.recId = s.visitLogId WHERE v.surfaceItemId = @item ORDER BY s.recId";
                    command.Parameters.AddWithValue("@item", surfaceItemId);
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                            scores[Tuple.Create(Convert.ToInt32(reader.GetValue(0)), Convert.ToInt32(reader.GetValue(1)))] =
                                reader.IsDBNull(2) ? 0 : Convert.ToInt32(reader.GetValue(2));
                }
            }

            if (withNote) table.Columns.Add("Note", typeof(string));
            foreach (object[] visit in visits)
            {
                DataRow row = table.NewRow();
                row["Date"] = visit[1];
                foreach (var complaint in complaintColumns)
                {
                    int score;
                    if (scores.TryGetValue(Tuple.Create((int)visit[0], complaint.Key), out score)) row[complaint.Value] = score;
                }
                if (withNote) row["Note"] = visit[2];
                table.Rows.Add(row);
            }
            return table;
        }

        #endregion

        #region Mapping

        private static readonly Type[] PlainTypes =
        {
            typeof(string), typeof(int), typeof(long), typeof(short), typeof(byte), typeof(bool),
            typeof(decimal), typeof(double), typeof(float), typeof(DateTime)
        };

        /// <summary>The mapped properties of an entity: public, read/write, of a plain type.</summary>
        private static PropertyInfo[] Columns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                       .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && PlainTypes.Contains(p.PropertyType))
                       .ToArray();
        }

        /// <summary>The mapped property of that name, any case; an unknown name is an error.</summary>
        private static PropertyInfo Column(Type type, string name)
        {
            string wanted = (name ?? "").Trim();
            PropertyInfo column = Columns(type).FirstOrDefault(p => p.Name.Equals(wanted, StringComparison.OrdinalIgnoreCase));
            if (column == null) throw new ArgumentException(type.Name + " has no column " + name);
            return column;
        }

        private static string Table(Type type, string prefix)
        {
            prefix = prefix ?? "";
            if (!Regex.IsMatch(prefix, "^[A-Za-z0-9_]*$")) throw new ArgumentException("Invalid table prefix: " + prefix);
            string name = type.Name.StartsWith("o", StringComparison.Ordinal) ? type.Name.Substring(1) : type.Name;
            return prefix + name;
        }

        private static object Default(Type type)
        {
            if (type == typeof(string)) return "";
            if (type == typeof(DateTime)) return DateTime.MinValue;
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        private static bool ToBool(object value)
        {
            if (value == null || value == DBNull.Value) return false;
            if (value is bool) return (bool)value;
            return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
        }

        /// <summary>A database value as the property's type; NULL gives the type's default.</summary>
        private static object FromDb(object value, Type type)
        {
            if (value == null || value == DBNull.Value) return Default(type);
            if (type == typeof(bool)) return ToBool(value);
            if (type == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(DateTime)) return value is DateTime ? value : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>A property value as a parameter: null strings as "", DateTime.MinValue as NULL.</summary>
        private static object ToDb(object value)
        {
            if (value == null) return "";
            if (value is DateTime && (DateTime)value == DateTime.MinValue) return DBNull.Value;
            return value;
        }

        /// <summary>
        /// A criteria value as the column's type. "" is 0 / false / "" / NULL (dates); booleans are
        /// 1/0 (or true/false). False when the text cannot be of that type.
        /// </summary>
        private static bool TryValue(string text, Type type, out object value)
        {
            value = null;
            if (type == typeof(string)) { value = text ?? ""; return true; }
            text = (text ?? "").Trim();
            if (type == typeof(bool))
            {
                if (text == "" || text == "0" || text.Equals("false", StringComparison.OrdinalIgnoreCase)) { value = false; return true; }
                if (text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase)) { value = true; return true; }
                return false;
            }
            if (type == typeof(DateTime))
            {
                if (text == "") return true;
                DateTime date;
                if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return false;
                value = date;
                return true;
            }
            if (text == "") { value = Activator.CreateInstance(type); return true; }
            decimal number;
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number)) return false;
            try { value = Convert.ChangeType(number, type, CultureInfo.InvariantCulture); }
            catch (OverflowException) { return false; }
            // "1.5" is no whole number.
            return type == typeof(decimal) || type == typeof(double) || type == typeof(float) || number == decimal.Truncate(number);
        }

        /// <summary>"column op parameter", with NULL read as "" for strings and as unset for dates.</summary>
        private static string Condition(PropertyInfo column, string op, string parameter, object value)
        {
            string name = "`" + column.Name + "`";
            if (column.PropertyType == typeof(string)) return "IFNULL(" + name + ", '') " + op + " " + parameter;
            if (column.PropertyType == typeof(DateTime) && value == null) return name + (op == "=" ? " IS NULL" : " IS NOT NULL");
            if (op == "<>" && column.PropertyType == typeof(DateTime)) return "(" + name + " <> " + parameter + " OR " + name + " IS NULL)";
            return name + " " + op + " " + parameter;
        }

        #endregion

        #region Query

        /// <summary>
        /// SELECT of the type's table with the criteria and order, materialised as fresh objects.
        /// A null type, or a value that cannot be of its column's type, gives no rows.
        /// </summary>
        private static ArrayList Read(Type type, string fields, string values, string orderBy, string prefix, int top)
        {
            var result = new ArrayList();
            if (type == null) return result;

            string table = Table(type, prefix);
            PropertyInfo[] columns = Columns(type);
            var where = new List<string>();
            var parameters = new List<object>();

            string[] names = string.IsNullOrWhiteSpace(fields) ? new string[0] : fields.Split(',');
            string[] texts = names.Length == 0 ? new string[0] : (values ?? "").Split(',');
            if (names.Length != texts.Length)
                throw new ArgumentException("Criteria columns \"" + fields + "\" and values \"" + values + "\" do not pair up.");

            for (int i = 0; i < names.Length; i++)
            {
                PropertyInfo column = Column(type, names[i]);
                string text = texts[i];
                if (text.StartsWith("~()", StringComparison.Ordinal))
                {
                    var ins = new List<string>();
                    foreach (string part in text.Substring(3).Split('|'))
                    {
                        object v;
                        // A value that cannot be of the column's type (or an empty date) cannot match.
                        if (!TryValue(part, column.PropertyType, out v) || v == null) continue;
                        ins.Add("@p" + parameters.Count);
                        parameters.Add(v);
                    }
                    if (ins.Count == 0) return result;
                    string name = column.PropertyType == typeof(string) ? "IFNULL(`" + column.Name + "`, '')" : "`" + column.Name + "`";
                    where.Add(name + " IN (" + string.Join(", ", ins) + ")");
                }
                else
                {
                    string op = "=";
                    if (text.StartsWith("~<>", StringComparison.Ordinal)) { op = "<>"; text = text.Substring(3); }
                    object v;
                    if (!TryValue(text, column.PropertyType, out v)) return result;
                    where.Add(Condition(column, op, "@p" + parameters.Count, v));
                    parameters.Add(v);
                }
            }

            var sql = new StringBuilder("SELECT * FROM `" + table + "`");
            if (where.Count > 0) sql.Append(" WHERE ").Append(string.Join(" AND ", where));

            PropertyInfo recId = columns.FirstOrDefault(p => p.Name.Equals("recId", StringComparison.OrdinalIgnoreCase));
            string[] order = (orderBy ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (order.Length > 2 || (order.Length == 2 && !Regex.IsMatch(order[1], "^(?i:asc|desc)$")))
                throw new ArgumentException("Invalid order: " + orderBy);
            var orderParts = new List<string>();
            if (order.Length > 0)
            {
                PropertyInfo orderColumn = Column(type, order[0]);
                orderParts.Add("`" + orderColumn.Name + "`" + (order.Length == 2 ? " " + order[1].ToUpperInvariant() : ""));
                if (orderColumn == recId) recId = null;
            }
            // recId last keeps equal rows in a fixed order.
            if (recId != null) orderParts.Add("`" + recId.Name + "`");
            if (orderParts.Count > 0) sql.Append(" ORDER BY ").Append(string.Join(", ", orderParts));
            if (top > 0) sql.Append(" LIMIT ").Append(top.ToString(CultureInfo.InvariantCulture));

            using (var connection = Open())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql.ToString();
                for (int i = 0; i < parameters.Count; i++) command.Parameters.AddWithValue("@p" + i, parameters[i] ?? DBNull.Value);
                using (var reader = command.ExecuteReader())
                {
                    var map = new PropertyInfo[reader.FieldCount];
                    for (int i = 0; i < reader.FieldCount; i++)
                        map[i] = columns.FirstOrDefault(p => p.Name.Equals(reader.GetName(i), StringComparison.OrdinalIgnoreCase));
                    while (reader.Read())
                    {
                        object item = Activator.CreateInstance(type);
                        for (int i = 0; i < map.Length; i++)
                            if (map[i] != null) map[i].SetValue(item, FromDb(reader.GetValue(i), map[i].PropertyType));
                        result.Add(item);
                    }
                }
            }
            return result;
        }

        /// <summary>The objects as a DataTable: one column per mapped property, of its type; null strings as "".</summary>
        private static DataTable ToTable(Type type, ArrayList items)
        {
            // A DataTable needs a name to be serialised (ViewState keeps some of them).
            var table = new DataTable(type == null ? "Table" : type.Name);
            if (type == null) return table;
            PropertyInfo[] columns = Columns(type);
            foreach (PropertyInfo column in columns) table.Columns.Add(column.Name, column.PropertyType);
            foreach (object item in items)
            {
                DataRow row = table.NewRow();
                foreach (PropertyInfo column in columns) row[column.Name] = column.GetValue(item) ?? Default(column.PropertyType);
                table.Rows.Add(row);
            }
            return table;
        }

        #endregion
    }
}
