// Stands in for the server engine's document store: a user's rows by table, changed through the rows themselves, with the patch of the changes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SilvervineServerEngine.Server
{
    /// <summary>
    /// The server's copy of one document. Rows are added with Add; afterwards row.MarkAsChanged(reason) and row.Delete(reason)
    /// work through the table the row is registered to. Every change goes into the pending patch (TakePatch); Resync gives
    /// the whole document for a client that has nothing yet.
    /// </summary>
    public class ServerDocument
    {
        private readonly Dictionary<int, ServerTable> tables = new Dictionary<int, ServerTable>();
        private DocumentPatch pending;

        public long DocId { get; }
        public IDatabaseMetadata Metadata { get; }

        public ServerDocument(long docId, IDatabaseMetadata metadata)
        {
            if (docId <= 0) throw new ArgumentException("docId must be positive", nameof(docId));
            DocId = docId;
            Metadata = metadata ?? throw new ArgumentNullException(nameof(metadata));
            pending = new DocumentPatch(docId);
        }

        private ServerTable Table(Type rowType)
        {
            int typeId = Metadata.GetTypeId(rowType);
            if (!tables.TryGetValue(typeId, out var table))
            {
                table = (ServerTable)Activator.CreateInstance(typeof(ServerTable<>).MakeGenericType(rowType), this, typeId);
                tables[typeId] = table;
            }
            return table;
        }

        /// <summary>Adds a row (replacing the row of the same key in keyed/singular tables); returns its row id.</summary>
        public long Add(IRow row)
        {
            return Table(row.GetType()).Add(row);
        }

        public IEnumerable<T> ReadAll<T>() where T : class, IRow => Table(typeof(T)).Rows.Cast<T>();

        /// <summary>The row of that key ("" for a singular table), or null.</summary>
        public T ReadByKey<T>(string key) where T : class, IRow => Table(typeof(T)).Rows.Cast<T>().FirstOrDefault(r => r.Key_INTERNAL == key);

        public T ReadSingle<T>() where T : class, IRow => ReadByKey<T>(string.Empty);

        /// <summary>The whole document, one resync per table that has been used.</summary>
        public List<DocumentTableResync> Resync()
        {
            return tables.Values.Select(t => t.Resync()).ToList();
        }

        public DocumentTableResync Resync<T>() where T : class, IRow => Table(typeof(T)).Resync();

        /// <summary>The changes since the last call (an empty patch when nothing changed).</summary>
        public DocumentPatch TakePatch()
        {
            var patch = pending;
            pending = new DocumentPatch(DocId);
            return patch;
        }

        internal void Record(DocumentRowChange change) => pending.Changes.Add(change);

        internal abstract class ServerTable
        {
            public abstract IEnumerable<IRow> Rows { get; }
            public abstract long Add(IRow row);
            public abstract DocumentTableResync Resync();
        }

        internal sealed class ServerTable<RowT> : ServerTable, ITableAccessorForRow<RowT> where RowT : class, IRow
        {
            private readonly ServerDocument document;
            private readonly int typeId;
            private readonly List<(long rowId, RowT row)> rows = new List<(long, RowT)>();
            private long lastRowId;

            public ServerTable(ServerDocument document, int typeId)
            {
                this.document = document;
                this.typeId = typeId;
            }

            public override IEnumerable<IRow> Rows => rows.Select(r => (IRow)r.row).ToList();


            public override long Add(IRow row)
            {
                var typed = (RowT)row;
                var key = typed.Key_INTERNAL;
                if (key != null && !typeof(IDocumentDequeRow).IsAssignableFrom(typeof(RowT)))
                {
                    int index = rows.FindIndex(r => r.row.Key_INTERNAL == key);
                    if (index >= 0)
                    {
                        long oldId = rows[index].rowId;
                        rows[index] = (oldId, typed);
                        Register(typed, oldId);
                        Changed(typed, oldId);
                        return oldId;
                    }
                }
                long rowId = ++lastRowId;
                rows.Add((rowId, typed));
                Register(typed, rowId);
                Changed(typed, rowId);
                return rowId;
            }

            private void Register(RowT row, long rowId)
            {
                row.RegisterToDocument_INTERNAL(document.DocId, rowId);
                row.RegisterTableAccessor_INTERNAL(this);
            }

            private void Changed(RowT row, long rowId)
            {
                document.Record(new DocumentRowChange { TableTypeId = typeId, Op = DocumentChangeOp.Upsert, RowId = rowId, Key = row.Key_INTERNAL, Fields = row.ExportFieldList_INTERNAL() });
            }

            public void MarkAsChanged(RowT row, string changeReason)
            {
                int index = rows.FindIndex(r => ReferenceEquals(r.row, row));
                if (index < 0) throw new InvalidOperationException("이 테이블에 없는 행입니다: " + changeReason);
                Changed(row, rows[index].rowId);
            }

            public void Delete(RowT row, string deleteReason)
            {
                int index = rows.FindIndex(r => ReferenceEquals(r.row, row));
                if (index < 0) throw new InvalidOperationException("이 테이블에 없는 행입니다: " + deleteReason);
                long rowId = rows[index].rowId;
                rows.RemoveAt(index);
                document.Record(new DocumentRowChange { TableTypeId = typeId, Op = DocumentChangeOp.Delete, RowId = rowId, Key = row.Key_INTERNAL });
            }

            public override DocumentTableResync Resync()
            {
                return new DocumentTableResync(typeId, rows.Select(r => DocumentRowData.FromRow(r.row, r.rowId)));
            }
        }
    }
}
