/*
 * Holds one season entry of a replicated table and converts it to and from a positional field
 * list. index is not stored as a field but travels as the row key string. The other values use the
 * sparse slots 1, 3, 4 and 5, so slots 0 and 2 are null on export and never read on import. The
 * phase is stored as its raw string form and the timestamps as raw longs, with null start and end
 * times kept null. Attaching, editing and deleting follow the same accessor and registration steps
 * as ScheduleRow.
 */
using System;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    public partial class SeasonRow : IDocumentRow<int>
    {
        public EvtaRel.SeasonPhase phase;
        public Timestamp scheduleStartTime;
        public Timestamp? startTime;
        public Timestamp? endTime;
        public int index;

        private ITableAccessorForRow<SeasonRow> accessor;
        /// <summary>
        /// -1 until RegisterToDocument_INTERNAL stores a positive id; the DocId and RowId getters
        /// assert on it.
        /// </summary>
        private long docId = -1L;
        private long rowId = long.MinValue;

        public SeasonRow() { }

        public SeasonRow(int index, EvtaRel.SeasonPhase phase, Timestamp scheduleStartTime, Timestamp? startTime, Timestamp? endTime)
        {
            this.index = index;
            this.phase = phase;
            this.scheduleStartTime = scheduleStartTime;
            this.startTime = startTime;
            this.endTime = endTime;
        }

        public long DocId
        {
            get
            {
                Assert.IsTrue(docId >= 0L, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return docId;
            }
        }

        public long RowId
        {
            get
            {
                Assert.IsTrue(docId >= 0L, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return rowId;
            }
        }

        public string Key_INTERNAL
        {
            get
            {
                // The key is the decimal text of index, for example 3 becomes "3".
                return index.ToString();
            }
        }

        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            this.accessor = (ITableAccessorForRow<SeasonRow>)accessor;
        }

        public void MarkAsChanged(string changeReason)
        {
            if (accessor == null)
            {
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }
            accessor.MarkAsChanged(this, changeReason);
        }

        public void Delete(string deleteReason)
        {
            if (accessor == null)
            {
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }
            accessor.Delete(this, deleteReason);
        }

        void IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
        {
            Assert.IsTrue(docId > 0L, null);
            this.docId = docId;
            this.rowId = rowId;
        }

        private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
        {
            // int.Parse throws on non-numeric text and on values outside int range, such as
            // "3000000000".
            index = int.Parse(key);
            // A null reader gives a key-only row: phase and the timestamps keep their current
            // values.
            if (reader == null)
            {
                return;
            }
            // Phase is read as a string from slot 1 and converted with FromRawValue; a missing
            // value makes the whole build throw.
            phase = EvtaRel.EnumImpl<EvtaRel.SeasonPhase>.FromRawValue(reader.GetClassOrThrow<string>(1));
            scheduleStartTime = Timestamp.FromRawValue(reader.GetStructOrThrow<long>(3));
            // A null raw value stays null instead of becoming a timestamp made from zero.
            long? rawStartTime = reader.GetNullableStruct<long>(4);
            startTime = rawStartTime.HasValue ? Timestamp.FromRawValue(rawStartTime.Value) : (Timestamp?)null;
            long? rawEndTime = reader.GetNullableStruct<long>(5);
            endTime = rawEndTime.HasValue ? Timestamp.FromRawValue(rawEndTime.Value) : (Timestamp?)null;
        }

        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
        {
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            // Ids are registered before parsing, so they are set even if a field read throws.
            BuildFieldFrom_INTERNAL(key, reader);
        }

        object[] IRow.ExportFieldList_INTERNAL()
        {
            // The array has six slots but only four are written, so slots 0 and 2 stay null. The
            // indices must match the reader and GetFieldInfo.
            object[] fields = new object[6];
            // Phase is the only field asserted before export; its RawValue is the string that
            // FromRawValue reads back on import.
            Assert.IsNotNull<EvtaRel.SeasonPhase>(phase, "phase: null이어서는 안 되는 타입입니다.");
            fields[1] = phase.RawValue;
            fields[3] = scheduleStartTime.RawValue;
            fields[4] = startTime.HasValue ? startTime.Value.RawValue : (long?)null;
            fields[5] = endTime.HasValue ? endTime.Value.RawValue : (long?)null;
            return fields;
        }

        public static SeasonRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
        {
            // No accessor and no docId are set, so the result is a snapshot: the id getters
            // assert, and the edit methods throw.
            SeasonRow row = new SeasonRow();
            row.rowId = rowId;
            row.BuildFieldFrom_INTERNAL(key, reader);
            return row;
        }

        /// <summary>
        /// Only slots 1, 3, 4 and 5 have field info. Slots 0 and 2, and any other index, throw
        /// ArgumentException.
        /// </summary>
        public static DBFieldInfo GetFieldInfo(int index)
        {
            switch (index)
            {
                case 1:
                    return new DBFieldInfo("phase", typeof(EvtaRel.SeasonPhase));
                case 3:
                    return new DBFieldInfo("scheduleStartTime", typeof(Timestamp));
                case 4:
                    return new DBFieldInfo("startTime", typeof(Timestamp?));
                case 5:
                    return new DBFieldInfo("endTime", typeof(Timestamp?));
                default:
                    throw new ArgumentException();
            }
        }
    }
}
