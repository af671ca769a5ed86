// Stands in for the server engine's database-replication model: rows, field lists, table metadata, and the patch/resync messages.
//
// Serialized form (JSON through Newtonsoft, as part of any RPC reply that holds these fields):
//   DocumentTableResync  = {"TableTypeId": <int>, "Rows": [ <row>, ... ]}          the whole content of one table of the document
//   DocumentPatch        = {"DocId": <long>, "Changes": [ <change>, ... ]}         row changes, applied in order
//   <row>                = {"RowId": <long>, "Key": <string>, "Fields": [ ... ]}
//   <change>             = {"TableTypeId": <int>, "Op": "Upsert"|"Delete", "RowId": <long>, "Key": <string>, "Fields": [ ... ] (Upsert only)}
// TableTypeId is IDatabaseMetadata.GetTypeId of the row class; Key is IRow.Key_INTERNAL ("" for singular tables,
// key.ToString() for keyed tables, null for deque/no-key tables); Fields is IRow.ExportFieldList_INTERNAL() as a JSON
// array of raw values (numbers, strings, booleans, null; Timestamps as their seconds), read back through FieldListReader
// by position. A row is told apart from the others of its table by its Key in keyed/singular tables and by RowId otherwise.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine
{
    /// <summary>A row of a document table: built from and exported to a positional field list.</summary>
    public interface IRow
    {
        /// <summary>The key that tells this row apart in its table ("" in singular tables, null where rows have no key).</summary>
        string Key_INTERNAL { get; }

        void RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor);
        void RegisterToDocument_INTERNAL(long docId, long rowId);
        void BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader);
        object[] ExportFieldList_INTERNAL();
    }

    /// <summary>A row of a plural table.</summary>
    public interface IDocumentRow : IRow
    {
    }

    /// <summary>A row of a plural table keyed by KeyT (NoKey: no key).</summary>
    public interface IDocumentRow<KeyT> : IDocumentRow
    {
    }

    /// <summary>The single row of a singular table.</summary>
    public interface IDocumentSingularRow : IRow
    {
    }

    /// <summary>A row of a deque (journal) table: appended, read in order.</summary>
    public interface IDocumentDequeRow : IRow
    {
    }

    /// <summary>What a row calls back to when it is changed or deleted through itself.</summary>
    public interface ITableAccessorForRow
    {
    }

    public interface ITableAccessorForRow<RowT> : ITableAccessorForRow where RowT : IRow
    {
        void MarkAsChanged(RowT row, string changeReason);
        void Delete(RowT row, string deleteReason);
    }

    /// <summary>Maps row classes to their table type ids and makes empty rows.</summary>
    public interface IDatabaseMetadata
    {
        int GetTypeId<T>() where T : IRow;
        int GetTypeId(Type type);
        Type GetType(int typeId);
        IRow CreateRow(int typeId);
    }

    /// <summary>Name, type and default of one column of a row class (RowClass.GetFieldInfo(index)).</summary>
    public struct DBFieldInfo
    {
        public readonly string fieldName;
        public readonly Type fieldType;
        public readonly object defaultValue;
        public readonly bool hasDefault;

        public DBFieldInfo(string fieldName, Type fieldType)
        {
            this.fieldName = fieldName;
            this.fieldType = fieldType;
            this.defaultValue = null;
            this.hasDefault = false;
        }

        public DBFieldInfo(string fieldName, Type fieldType, object defaultValue)
        {
            this.fieldName = fieldName;
            this.fieldType = fieldType;
            this.defaultValue = defaultValue;
            this.hasDefault = true;
        }

        public override string ToString() => fieldName + ":" + fieldType?.Name;
    }

    /// <summary>
    /// Reads a positional field list (the exported object[] or its JSON form) into typed values. A value is absent when
    /// its index is past the end of the list or it is null.
    /// </summary>
    public class FieldListReader
    {
        private readonly IList<object> fields;

        public FieldListReader(IList<object> fields)
        {
            this.fields = fields ?? Array.Empty<object>();
        }

        public FieldListReader(JArray fields) : this(fields == null ? null : fields.Select(x => (object)x).ToList())
        {
        }

        public int Count => fields.Count;

        public bool IsAbsent(int index)
        {
            if (index < 0 || index >= fields.Count) return true;
            var value = fields[index];
            return value == null || (value is JToken token && token.Type == JTokenType.Null);
        }

        public T GetStructOrThrow<T>(int index) where T : struct
        {
            if (IsAbsent(index)) throw new InvalidOperationException("필드 " + index + "의 값이 없습니다 (" + typeof(T).Name + ").");
            return Convert<T>(fields[index]);
        }

        public T GetClassOrThrow<T>(int index) where T : class
        {
            if (IsAbsent(index)) throw new InvalidOperationException("필드 " + index + "의 값이 없습니다 (" + typeof(T).Name + ").");
            return Convert<T>(fields[index]);
        }

        public T? GetNullableStruct<T>(int index) where T : struct
        {
            return IsAbsent(index) ? (T?)null : Convert<T>(fields[index]);
        }

        public T GetNullableClass<T>(int index) where T : class
        {
            return IsAbsent(index) ? null : Convert<T>(fields[index]);
        }

        public T GetStructOrDefault<T>(int index, T defaultValue) where T : struct
        {
            return IsAbsent(index) ? defaultValue : Convert<T>(fields[index]);
        }

        public T GetClassOrDefault<T>(int index, T defaultValue) where T : class
        {
            return IsAbsent(index) ? defaultValue : Convert<T>(fields[index]);
        }

        private static T Convert<T>(object value)
        {
            if (value is T same) return same;
            if (value is JToken token) return token.ToObject<T>();
            if (typeof(T) == typeof(string)) return (T)(object)System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)) && !typeof(T).IsEnum)
                return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            return JToken.FromObject(value).ToObject<T>();
        }
    }

    /// <summary>One row as it travels: its id, its key and its exported field list.</summary>
    public class DocumentRowData
    {
        [JsonProperty] public long RowId;
        [JsonProperty] public string Key;
        [JsonProperty] public object[] Fields;

        public DocumentRowData()
        {
        }

        public DocumentRowData(long rowId, string key, object[] fields)
        {
            RowId = rowId;
            Key = key;
            Fields = fields;
        }

        /// <summary>Exports a row (its key and fields) under the given row id.</summary>
        public static DocumentRowData FromRow(IRow row, long rowId)
        {
            return new DocumentRowData(rowId, row.Key_INTERNAL, row.ExportFieldList_INTERNAL());
        }

        public FieldListReader CreateReader() => new FieldListReader(Fields);
    }

    /// <summary>The whole content of one table: the receiver replaces its copy of the table with these rows.</summary>
    public class DocumentTableResync
    {
        [JsonProperty] public int TableTypeId { get; set; }
        [JsonProperty] public List<DocumentRowData> Rows { get; set; } = new List<DocumentRowData>();

        public DocumentTableResync()
        {
        }

        public DocumentTableResync(int tableTypeId, IEnumerable<DocumentRowData> rows)
        {
            TableTypeId = tableTypeId;
            Rows = rows?.ToList() ?? new List<DocumentRowData>();
        }

        /// <summary>Builds a resync from rows; row ids are the 1-based positions unless given.</summary>
        public static DocumentTableResync FromRows(int tableTypeId, IEnumerable<IRow> rows, Func<IRow, long> rowIdOf = null)
        {
            var list = new List<DocumentRowData>();
            long position = 0;
            foreach (var row in rows)
            {
                position++;
                list.Add(DocumentRowData.FromRow(row, rowIdOf != null ? rowIdOf(row) : position));
            }
            return new DocumentTableResync(tableTypeId, list);
        }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum DocumentChangeOp
    {
        Upsert,
        Delete,
    }

    /// <summary>One row change of a patch.</summary>
    public class DocumentRowChange
    {
        [JsonProperty] public int TableTypeId;
        [JsonProperty] public DocumentChangeOp Op;
        [JsonProperty] public long RowId;
        [JsonProperty] public string Key;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)] public object[] Fields;
    }

    /// <summary>Row changes of one document since the receiver's copy, in the order they are applied.</summary>
    public class DocumentPatch
    {
        [JsonProperty] public long DocId;
        [JsonProperty] public List<DocumentRowChange> Changes = new List<DocumentRowChange>();

        public DocumentPatch()
        {
        }

        public DocumentPatch(long docId)
        {
            DocId = docId;
        }

        [JsonIgnore] public bool IsEmpty => Changes == null || Changes.Count == 0;

        /// <summary>Adds or replaces a row (matched by key, or by row id where rows have no key).</summary>
        public DocumentPatch Upsert(int tableTypeId, long rowId, IRow row)
        {
            Changes.Add(new DocumentRowChange { TableTypeId = tableTypeId, Op = DocumentChangeOp.Upsert, RowId = rowId, Key = row.Key_INTERNAL, Fields = row.ExportFieldList_INTERNAL() });
            return this;
        }

        public DocumentPatch Delete(int tableTypeId, long rowId, string key)
        {
            Changes.Add(new DocumentRowChange { TableTypeId = tableTypeId, Op = DocumentChangeOp.Delete, RowId = rowId, Key = key });
            return this;
        }
    }
}
