/*
 * Holds one schedule entry of a replicated document table and converts it to and from the
 * positional field list used for storage and replication. scheduleId is not a stored field: it
 * travels as the row key string, while the six other values take slots 0 to 5 in the same order in
 * BuildFieldFrom_INTERNAL, ExportFieldList_INTERNAL and GetFieldInfo. A row is attached in two
 * steps. The table registers an accessor, which allows MarkAsChanged and Delete, and
 * RegisterToDocument_INTERNAL sets docId and rowId, which lets the id getters pass their asserts.
 */
using System;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    public partial class ScheduleRow : IDocumentRow<long>
    {
        public Timestamp startTime; //시즌 시작 시각
        //시즌 만료 시각
        public Timestamp endTime;
        public int maxPreparingPeriodSec;
        public int maxFinishingPeriodSec;
        public int maxArchivingPeriodSec;
        /// <summary>
        /// Nullable; it is read with GetNullableStruct and exported as it is, so slot 5 may carry
        /// null.
        /// </summary>
        public int? repeatPeriodSec;
        public long scheduleId;

        private ITableAccessorForRow<ScheduleRow> accessor;
        /// <summary>
        /// -1 marks a row that has not been added. Registration asserts a positive id, so docId
        /// &gt;= 0 means the row belongs to a document.
        /// </summary>
        private long docId = -1L;
        /// <summary>
        /// Sentinel value until RegisterToDocument_INTERNAL or CreateDummyFromLog sets a real row
        /// id.
        /// </summary>
        private long rowId = long.MinValue;

        public ScheduleRow() { }

        public ScheduleRow(long scheduleId, Timestamp startTime, Timestamp endTime, int maxPreparingPeriodSec, int maxFinishingPeriodSec, int maxArchivingPeriodSec, int? repeatPeriodSec)
        {
            this.scheduleId = scheduleId;
            this.startTime = startTime;
            this.endTime = endTime;
            this.maxPreparingPeriodSec = maxPreparingPeriodSec;
            this.maxFinishingPeriodSec = maxFinishingPeriodSec;
            this.maxArchivingPeriodSec = maxArchivingPeriodSec;
            this.repeatPeriodSec = repeatPeriodSec;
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
                // The key is the decimal text of scheduleId, for example 42 becomes "42", and
                // BuildFieldFrom_INTERNAL parses it back with long.Parse.
                return scheduleId.ToString();
            }
        }

        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            // The explicit cast throws InvalidCastException if the table passes an accessor for a
            // different row type.
            this.accessor = (ITableAccessorForRow<ScheduleRow>)accessor;
        }

        public void MarkAsChanged(string changeReason)
        {
            // Changes are reported through the table accessor, so a row built with new or
            // CreateDummyFromLog cannot record them.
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
            // The key is parsed first, so a key-only build with a null reader still yields the
            // schedule id. long.Parse throws on non-numeric text.
            scheduleId = long.Parse(key);
            // With no field list, the other fields keep their current values, which are the
            // defaults for a new row.
            if (reader == null)
            {
                return;
            }
            // Timestamps are stored as raw longs. Slots 0 to 4 use GetStructOrThrow, and only slot
            // 5 is read as nullable.
            startTime = Timestamp.FromRawValue(reader.GetStructOrThrow<long>(0));
            endTime = Timestamp.FromRawValue(reader.GetStructOrThrow<long>(1));
            maxPreparingPeriodSec = reader.GetStructOrThrow<int>(2);
            maxFinishingPeriodSec = reader.GetStructOrThrow<int>(3);
            maxArchivingPeriodSec = reader.GetStructOrThrow<int>(4);
            repeatPeriodSec = reader.GetNullableStruct<int>(5);
        }

        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
        {
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            // Registration runs before parsing, so the ids are already set even if parsing throws.
            BuildFieldFrom_INTERNAL(key, reader);
        }

        object[] IRow.ExportFieldList_INTERNAL()
        {
            // Slot order must match the reader indices and GetFieldInfo; moving one slot breaks
            // all three.
            object[] fields = new object[6];
            fields[0] = startTime.RawValue;
            fields[1] = endTime.RawValue;
            fields[2] = maxPreparingPeriodSec;
            fields[3] = maxFinishingPeriodSec;
            fields[4] = maxArchivingPeriodSec;
            fields[5] = repeatPeriodSec;
            return fields;
        }

        public static ScheduleRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
        {
            // The dummy row gets a rowId but no accessor and no docId. DocId and RowId therefore
            // assert, and MarkAsChanged and Delete throw, so the row is only a snapshot.
            ScheduleRow row = new ScheduleRow();
            row.rowId = rowId;
            row.BuildFieldFrom_INTERNAL(key, reader);
            return row;
        }

        /// <summary>
        /// Maps slots 0 to 5 to a column name and type. Any other index throws ArgumentException,
        /// since scheduleId has no slot.
        /// </summary>
        public static DBFieldInfo GetFieldInfo(int index)
        {
            switch (index)
            {
                case 0:
                    return new DBFieldInfo("startTime", typeof(Timestamp));
                case 1:
                    return new DBFieldInfo("endTime", typeof(Timestamp));
                case 2:
                    return new DBFieldInfo("maxPreparingPeriodSec", typeof(int));
                case 3:
                    return new DBFieldInfo("maxFinishingPeriodSec", typeof(int));
                case 4:
                    return new DBFieldInfo("maxArchivingPeriodSec", typeof(int));
                case 5:
                    return new DBFieldInfo("repeatPeriodSec", typeof(int?));
                default:
                    throw new ArgumentException();
            }
        }
    }
}
