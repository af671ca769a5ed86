/*
 * Maps one keyed row of a coupon history table to and from a database field list. The row is keyed
 * by couponName, and its only stored field is the addedAt timestamp. The key is not part of the
 * field list: BuildFieldFrom_INTERNAL takes it from the key argument, and Key_INTERNAL returns it.
 * The storage layer attaches ids through BuildFrom_INTERNAL, binds a transaction accessor through
 * RegisterTableAccessor_INTERNAL, and writes the field back with ExportFieldList_INTERNAL in the
 * slot order given by GetFieldInfo.
 */
using EvtaRel;
using SilvervineServerEngine;
using System;
using System.Runtime.CompilerServices;

namespace ZenviRen.Protocol
{
    //================================================================================
    // RCO테이블 코드 (자동 생성됨)
    //================================================================================
    public class CouponHistoryRow : IDocumentRow<string>
    {
        /// <summary>
        /// Stored in slot 0 as its raw Int64 value. It round-trips through Timestamp.FromRawValue
        /// and RawValue.
        /// </summary>
        public Timestamp addedAt;
        /// <summary>
        /// Acts as the row key rather than a stored field. It is overwritten from the key argument
        /// on every build, even when no reader is given.
        /// </summary>
        public string couponName;
        
        /// <summary>
        /// -1 marks a row that has not been added yet, and both the DocId and RowId getters assert
        /// docId &gt;= 0.
        /// </summary>
        private long docId = -1;
        private long rowId = Int64.MinValue;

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
        /// Returns couponName unchanged, so the key is whatever the last build or caller assigned,
        /// including null.
        /// </summary>
        public string Key_INTERNAL
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return couponName; }
        }

        /// <summary>
        /// Null until the table registers it. Until then, MarkAsChanged and Delete throw
        /// InvalidOperationException.
        /// </summary>
        private ITableAccessorForRow<CouponHistoryRow> accessor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            this.accessor = (ITableAccessorForRow<CouponHistoryRow>)accessor;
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
            // docId must be positive. rowId is stored without any check.
            Assert.IsTrue(docId > 0);
            this.docId = docId;
            this.rowId = rowId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
        {
            // Assigned before the reader check, so a build with a null reader, for example from
            // CreateDummyFromLog, still yields a row that carries its key.
            couponName = key;

            if (reader != null)
            {
                // Slot 0 is read as Int64 and converted with Timestamp.FromRawValue, the inverse
                // of the RawValue written by ExportFieldList_INTERNAL.
                addedAt = Timestamp.FromRawValue(reader.GetStructOrThrow<Int64>(0));
            }
        }

        /// <summary>
        /// Unlike the singular rows, no key check is made here, and any key, including
        /// string.Empty, becomes couponName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
        {
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object[] IRow.ExportFieldList_INTERNAL()
        {
            // addedAt is a struct, so no null assertion is needed, and its raw Int64 is the only
            // exported value.
            return new object[]
            {
                addedAt.RawValue
            }
            ;
        }

        // 포리스 직렬화 없이, MV 클래스로 바로 만드는 메서드
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CouponHistoryRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
        {
            CouponHistoryRow row = new CouponHistoryRow();
            // Only rowId is set. docId stays -1 and no accessor is bound, so the dummy row cannot
            // report DocId or RowId and cannot be changed or deleted.
            row.rowId = rowId;
            row.BuildFieldFrom_INTERNAL(key, reader);
            return row;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBFieldInfo GetFieldInfo(int index)
        {
            switch (index)
            {
                case 0: return new DBFieldInfo("addedAt", typeof(Timestamp));
            }

            // Only index 0 is valid, and any other index throws ArgumentException.
            throw new ArgumentException();
        }
    }
}
