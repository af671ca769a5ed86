/*
 * Holds the single row of a singular table that records a date and whether a reward was given for
 * it. It converts between the row object and a two-slot database field list. Slot 0 holds the date
 * as its raw Int32, and slot 1 holds rewarded as a bool. BuildFieldFrom_INTERNAL,
 * ExportFieldList_INTERNAL and GetFieldInfo all use that same order. The storage layer attaches
 * ids and fields through BuildFrom_INTERNAL and binds a transaction accessor, and only after that
 * can MarkAsChanged and Delete be used.
 */
using System;
using System.Runtime.CompilerServices;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
    //================================================================================
    // RCO테이블 코드 (자동 생성됨)
    //================================================================================
    public partial class DailyRewardRow : IDocumentSingularRow
    {
        /// <summary>
        /// Stored in slot 0 as its raw Int32 value. EpochDate.FromRawValue and RawValue convert in
        /// each direction.
        /// </summary>
        public EpochDate<EpochDateBorder.BorderLocalZero> date;
        /// <summary>
        /// Stored in slot 1. It is false on a row built without a reader, unless it was set through
        /// the constructor.
        /// </summary>
        public bool rewarded;
        
        /// <summary>
        /// -1 means the row has not been added yet, and the DocId and RowId getters assert docId
        /// &gt;= 0.
        /// </summary>
        private long docId = -1;
        private long rowId = Int64.MinValue;

        /// <summary>
        /// Used by CreateDummyFromLog. It leaves date at its default value and rewarded at false.
        /// </summary>
        public DailyRewardRow() { }

        /// <summary>
        /// Sets only the field values. The row has no ids and no accessor until the table registers
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DailyRewardRow(EpochDate < EpochDateBorder.BorderLocalZero> date, bool rewarded)
        {
            this.date = date;
            this.rewarded = rewarded;
        }

        public long DocId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return docId;
            }
        }
        
        public long RowId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return rowId;
            }
        }
        
        /// <summary>
        /// A singular row has no key, and BuildFrom_INTERNAL asserts that the incoming key is
        /// string.Empty.
        /// </summary>
        public string Key_INTERNAL
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return string.Empty; }
        }

        /// <summary>
        /// Null until the table registers it. MarkAsChanged and Delete throw
        /// InvalidOperationException while it is null.
        /// </summary>
        private ITableAccessorForRow<DailyRewardRow> accessor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            // The cast throws InvalidCastException if the accessor was made for another row type.
            this.accessor = (ITableAccessorForRow<DailyRewardRow>)accessor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkAsChanged(string changeReason)
        {
            if (accessor == null)
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");

            accessor.MarkAsChanged(this, changeReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Delete(string deleteReason)
        {
            if (accessor == null)
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");

            accessor.Delete(this, deleteReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
        {
            // docId must be positive, even though the getters accept 0.
            Assert.IsTrue(docId > 0);

            this.docId = docId;
            this.rowId = rowId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
        {
            // Without a reader, both fields keep their current values.
            if (reader != null)
            {
                // Slot 0 is read as Int32 to match the date.RawValue exported below, and slot 1 is
                // read as a bool.
                date = EpochDate < EpochDateBorder.BorderLocalZero>.FromRawValue(reader.GetStructOrThrow<Int32>(0));
                rewarded = reader.GetStructOrThrow<bool>(1);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
        {
            // The key is checked before the ids are registered and the fields are read.
            Assert.IsTrue(key == string.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");

            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object[] IRow.ExportFieldList_INTERNAL()
        {
            // Two elements in slot order: date.RawValue, then rewarded. Both are structs, so no
            // null assertion is made.
            return new object[]
            {
                date.RawValue,
                rewarded
            }
            ;
        }

        // 포리스 직렬화 없이, MV 클래스로 바로 만드는 메서드
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DailyRewardRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
        {
            DailyRewardRow row = new DailyRewardRow(); // MV의 클래스들은 직렬화 편의를 위해서 파라미터가 없는 생성자를 선언해 두었다.
            // Only rowId is set. docId stays -1 and no accessor is bound, so the result cannot
            // report its ids or be changed.
            row.rowId =rowId;
            row.BuildFieldFrom_INTERNAL(key, reader);
            return row;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBFieldInfo GetFieldInfo(int index)
        {
            // Indexes 0 and 1 map to the two fields in slot order, and any other index throws
            // ArgumentException.
            switch (index)
            {
                case 0: return new DBFieldInfo("date", typeof(EpochDate < EpochDateBorder.BorderLocalZero>));
                case 1: return new DBFieldInfo("rewarded", typeof(bool));
            }

            throw new ArgumentException();
        }
    }
}
