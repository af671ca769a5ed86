// Stands in for the server engine's client document: the client's read-only copy of a replicated document, kept by resyncs and patches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Silvervine.Collection;

namespace SilvervineServerEngine.Client
{
    /// <summary>
    /// A document replicated to the client. Its tables are the ClientDocument*TableAccessor fields of the derived class:
    /// the constructor makes each (table type id from the metadata). ApplyResync replaces whole tables, ApplyPatch
    /// changes single rows; either fires the tables' change handlers once per row that came, changed or went.
    /// </summary>
    public abstract class ClientDocumentBase
    {
        private readonly Dictionary<int, ClientDocumentTableAccessor> tables = new Dictionary<int, ClientDocumentTableAccessor>();

        public long DocId { get; }
        public IDatabaseMetadata Metadata { get; }
        public IDatabaseReplicationClientCallback Callback { get; }

        protected ClientDocumentBase(long docId, IDatabaseMetadata metadata, IDatabaseReplicationClientCallback callback)
        {
            DocId = docId;
            Metadata = metadata ?? throw new ArgumentNullException(nameof(metadata));
            Callback = callback;

            for (var type = GetType(); type != null && type != typeof(ClientDocumentBase); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(ClientDocumentTableAccessor).IsAssignableFrom(field.FieldType) || field.FieldType.IsAbstract)
                        continue;
                    var accessor = field.GetValue(this) as ClientDocumentTableAccessor;
                    if (accessor == null)
                    {
                        var rowType = field.FieldType.GetGenericArguments()[0];
                        accessor = (ClientDocumentTableAccessor)Activator.CreateInstance(field.FieldType, this, metadata.GetTypeId(rowType));
                        field.SetValue(this, accessor);
                    }
                }
            }
        }

        internal void Register(ClientDocumentTableAccessor accessor)
        {
            tables[accessor.TableTypeId] = accessor;
        }

        public IEnumerable<ClientDocumentTableAccessor> Tables => tables.Values;

        public ClientDocumentTableAccessor FindTable(int tableTypeId)
        {
            tables.TryGetValue(tableTypeId, out var accessor);
            return accessor;
        }

        public void ApplyResync(List<DocumentTableResync> resyncList)
        {
            if (resyncList == null) return;
            foreach (var resync in resyncList)
                ApplyResync(resync);
        }

        public void ApplyResync(DocumentTableResync resync)
        {
            if (resync == null) return;
            var table = FindTable(resync.TableTypeId);
            if (table == null)
            {
                ReportFail("이 문서에 없는 테이블의 리싱크입니다: typeId=" + resync.TableTypeId);
                return;
            }
            table.Resync(resync.Rows ?? new List<DocumentRowData>());
        }

        public void ApplyPatch(DocumentPatch patch)
        {
            if (patch == null || patch.Changes == null) return;
            if (patch.DocId != 0 && patch.DocId != DocId)
            {
                ReportFail("다른 문서의 패치입니다: docId=" + patch.DocId + " (이 문서 " + DocId + ")");
                return;
            }
            foreach (var change in patch.Changes)
            {
                if (change == null) continue;
                var table = FindTable(change.TableTypeId);
                if (table == null)
                {
                    ReportFail("이 문서에 없는 테이블의 패치입니다: typeId=" + change.TableTypeId);
                    continue;
                }
                if (change.Op == DocumentChangeOp.Delete)
                {
                    if (!table.Remove(change.RowId, change.Key))
                        ReportFail("없는 행을 지우는 패치입니다: typeId=" + change.TableTypeId + " rowId=" + change.RowId + " key=" + change.Key);
                }
                else
                {
                    table.Upsert(new DocumentRowData(change.RowId, change.Key, change.Fields));
                }
            }
        }

        internal void ReportFail(string message)
        {
            if (Callback != null) Callback.AssertFail(message);
        }
    }

    /// <summary>A table of a client document, without its row type.</summary>
    public abstract class ClientDocumentTableAccessor
    {
        public ClientDocumentBase Document { get; }
        public int TableTypeId { get; }

        protected ClientDocumentTableAccessor(ClientDocumentBase document, int tableTypeId)
        {
            Document = document;
            TableTypeId = tableTypeId;
            document.Register(this);
        }

        public abstract int Count { get; }
        internal abstract void Resync(IList<DocumentRowData> rows);
        internal abstract void Upsert(DocumentRowData row);
        internal abstract bool Remove(long rowId, string key);
    }

    /// <summary>A table of a client document holding rows of RowT.</summary>
    public abstract class ClientDocumentTableAccessorBase<RowT> : ClientDocumentTableAccessor, ITableAccessorForRow<RowT> where RowT : class, IRow
    {
        protected sealed class Entry
        {
            public long RowId;
            public string Key;
            public RowT Row;
        }

        // Identity (see IdentityOf) -> entry, in arrival order.
        private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();
        private readonly List<string> order = new List<string>();
        private OnTableChange<RowT> changeHandler;

        protected ClientDocumentTableAccessorBase(ClientDocumentBase document, int tableTypeId) : base(document, tableTypeId)
        {
        }

        /// <summary>Replaces the handler called for each row that comes, changes or goes.</summary>
        public void SetChangeHandler(OnTableChange<RowT> handler)
        {
            changeHandler = handler;
        }

        public override int Count => entries.Count;

        /// <summary>What tells a row apart in this kind of table.</summary>
        protected abstract string IdentityOf(long rowId, string key);

        /// <summary>The key a row is built with in this kind of table.</summary>
        protected virtual string NormalizeKey(string key) => key;

        protected IEnumerable<Entry> Entries => order.Select(id => entries[id]);

        protected Entry Find(string identity)
        {
            if (identity == null) return null;
            entries.TryGetValue(identity, out var entry);
            return entry;
        }

        /// <summary>The rows in arrival order, the same row id ordered by id.</summary>
        public List<RowT> ReadAll()
        {
            return Entries.OrderBy(e => e.RowId).Select(e => e.Row).ToList();
        }

        private Entry Build(DocumentRowData data)
        {
            var key = NormalizeKey(data.Key);
            var row = (RowT)Document.Metadata.CreateRow(TableTypeId);
            row.BuildFrom_INTERNAL(Document.DocId, data.RowId, key, data.CreateReader());
            row.RegisterTableAccessor_INTERNAL(this);
            return new Entry { RowId = data.RowId, Key = key, Row = row };
        }

        internal override void Resync(IList<DocumentRowData> rows)
        {
            var built = rows.Where(r => r != null).Select(Build).ToList();
            var old = new Dictionary<string, Entry>(entries);
            entries.Clear();
            order.Clear();
            var events = new List<(RowT before, RowT after)>();
            foreach (var entry in built)
            {
                var id = IdentityOf(entry.RowId, entry.Key);
                if (!entries.ContainsKey(id)) order.Add(id);
                entries[id] = entry;
            }
            foreach (var id in order)
            {
                old.TryGetValue(id, out var before);
                events.Add((before?.Row, entries[id].Row));
                old.Remove(id);
            }
            foreach (var gone in old.Values)
                events.Add((gone.Row, null));
            foreach (var (before, after) in events)
                Fire(before, after);
        }

        internal override void Upsert(DocumentRowData data)
        {
            var entry = Build(data);
            var id = IdentityOf(entry.RowId, entry.Key);
            var before = Find(id);
            if (before == null) order.Add(id);
            entries[id] = entry;
            Fire(before?.Row, entry.Row);
        }

        internal override bool Remove(long rowId, string key)
        {
            var id = IdentityOf(rowId, NormalizeKey(key));
            var before = Find(id);
            if (before == null) return false;
            entries.Remove(id);
            order.Remove(id);
            Fire(before.Row, null);
            return true;
        }

        private void Fire(RowT before, RowT after)
        {
            if (changeHandler != null) changeHandler(before, after);
        }

        void ITableAccessorForRow<RowT>.MarkAsChanged(RowT row, string changeReason)
        {
            throw new InvalidOperationException("클라이언트의 문서 사본은 읽기 전용입니다. 변경은 서버의 트랜잭션에서 합니다: " + changeReason);
        }

        void ITableAccessorForRow<RowT>.Delete(RowT row, string deleteReason)
        {
            throw new InvalidOperationException("클라이언트의 문서 사본은 읽기 전용입니다. 삭제는 서버의 트랜잭션에서 합니다: " + deleteReason);
        }
    }

    /// <summary>A table of at most one row (key "").</summary>
    public class ClientDocumentSingularTableAccessor<RowT> : ClientDocumentTableAccessorBase<RowT> where RowT : class, IRow
    {
        public ClientDocumentSingularTableAccessor(ClientDocumentBase document, int tableTypeId) : base(document, tableTypeId)
        {
        }

        protected override string IdentityOf(long rowId, string key) => string.Empty;
        protected override string NormalizeKey(string key) => string.Empty;

        /// <summary>The row, or null when the table is empty.</summary>
        public RowT TryRead() => Find(string.Empty)?.Row;

        public RowT Read()
        {
            var row = TryRead();
            if (row == null) throw new InvalidOperationException("단수 테이블에 행이 없습니다: typeId=" + TableTypeId);
            return row;
        }
    }

    /// <summary>A table of rows keyed by KeyT (the key's ToString() is the row key).</summary>
    public class ClientDocumentPluralTableWithKeyAccessor<RowT, KeyT> : ClientDocumentTableAccessorBase<RowT> where RowT : class, IRow
    {
        public ClientDocumentPluralTableWithKeyAccessor(ClientDocumentBase document, int tableTypeId) : base(document, tableTypeId)
        {
        }

        protected override string IdentityOf(long rowId, string key) => key ?? string.Empty;

        /// <summary>The row of that key, or null.</summary>
        public RowT ReadByKey(KeyT key)
        {
            if (key == null) return null;
            return Find(key.ToString())?.Row;
        }

        public bool ContainsKey(KeyT key) => ReadByKey(key) != null;

        public RowT ReadByRowId(long rowId) => Entries.FirstOrDefault(e => e.RowId == rowId)?.Row;
    }

    /// <summary>A table of rows told apart by row id.</summary>
    public class ClientDocumentPluralTableAccessor<RowT> : ClientDocumentTableAccessorBase<RowT> where RowT : class, IRow
    {
        public ClientDocumentPluralTableAccessor(ClientDocumentBase document, int tableTypeId) : base(document, tableTypeId)
        {
        }

        protected override string IdentityOf(long rowId, string key) => rowId.ToString(System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>The row of that id, or null.</summary>
        public RowT ReadByRowId(long rowId) => Find(IdentityOf(rowId, null))?.Row;
    }

    /// <summary>A journal table: rows appended with growing row ids, read oldest first.</summary>
    public class ClientDocumentDequeTableAccessor<RowT> : ClientDocumentTableAccessorBase<RowT> where RowT : class, IRow
    {
        public ClientDocumentDequeTableAccessor(ClientDocumentBase document, int tableTypeId) : base(document, tableTypeId)
        {
        }

        protected override string IdentityOf(long rowId, string key) => rowId.ToString(System.Globalization.CultureInfo.InvariantCulture);

        public RowT ReadByRowId(long rowId) => Find(IdentityOf(rowId, null))?.Row;
    }
}
