/*
 * Holds four optional timestamps for a document as a single-row table record and converts them to
 * and from a four-slot field list. BuildFrom_INTERNAL registers the document and row ids and then
 * reads slots 0 to 3. ExportFieldList_INTERNAL writes them back as nullable raw longs, and
 * GetFieldInfo names each slot. Once RegisterTableAccessor_INTERNAL attaches a transaction
 * accessor, MarkAsChanged and Delete forward to it. CreateDummyFromLog yields a detached copy that
 * has only a row id.
 */
namespace ZenviRen.Protocol
{
    using System;
    using SilvervineServerEngine;
    
    public partial class LoginTimeRow : SilvervineServerEngine.IDocumentSingularRow, SilvervineServerEngine.IRow
    {
        
        // 테이블에 Add한 후에 초기화된다
        private long docId = -1;
        
        /// <summary>
        /// long.MinValue marks a row id not yet assigned by RegisterToDocument_INTERNAL or
        /// CreateDummyFromLog.
        /// </summary>
        private long rowId = long.MinValue;
        
        /// <summary>
        /// Each of the four timestamps may be null. A null is exported as a null slot and read back
        /// as null; a value travels as its raw long.
        /// </summary>
        public System.Nullable<SilvervineServerEngine.Timestamp> loginTime;
        
        public System.Nullable<SilvervineServerEngine.Timestamp> logoutTime;
        
        public System.Nullable<SilvervineServerEngine.Timestamp> withdrawTime;
        
        public System.Nullable<SilvervineServerEngine.Timestamp> attendTime;
        
        /// <summary>
        /// Null until the engine attaches an accessor; while it is null, MarkAsChanged and Delete
        /// throw InvalidOperationException.
        /// </summary>
        private SilvervineServerEngine.ITableAccessorForRow<LoginTimeRow> accessor;
        
        public LoginTimeRow() { }

        /// <summary>
        /// Arguments follow slot order 0 to 3. The new row has no ids or accessor until the engine
        /// adds it to a table.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LoginTimeRow(System.Nullable<SilvervineServerEngine.Timestamp> loginTime, System.Nullable<SilvervineServerEngine.Timestamp> logoutTime, System.Nullable<SilvervineServerEngine.Timestamp> withdrawTime, System.Nullable<SilvervineServerEngine.Timestamp> attendTime)
        {
            this.loginTime = loginTime;
            this.logoutTime = logoutTime;
            this.withdrawTime = withdrawTime;
            this.attendTime = attendTime;
        }

        /// <summary>
        /// Fails its assertion while docId still holds -1, which is the case for constructed rows
        /// and dummy rows.
        /// </summary>
        public long DocId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                SilvervineServerEngine.Assert.IsTrue((this.docId >= 0), "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return this.docId;
            }
        }

        /// <summary>
        /// Tests docId rather than rowId because RegisterToDocument_INTERNAL sets both at once.
        /// </summary>
        public long RowId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                SilvervineServerEngine.Assert.IsTrue((this.docId >= 0), "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return this.rowId;
            }
        }

        /// <summary>
        /// Every instance returns the same fixed key, which BuildFrom_INTERNAL asserts on input
        /// because the table holds one such row per document.
        /// </summary>
        public string Key_INTERNAL
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return string.Empty;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.RegisterTableAccessor_INTERNAL(SilvervineServerEngine.ITableAccessorForRow accessor)
        {
            // The explicit cast throws InvalidCastException for an accessor of another row type.
            this.accessor = ((SilvervineServerEngine.ITableAccessorForRow<LoginTimeRow>)(accessor));
        }

        /// <summary>
        /// Timestamps are changed directly through the public fields; this call only reports the
        /// change and its reason to the accessor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void MarkAsChanged(string changeReason)
        {
            if ((this.accessor == null))
            {
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }
            this.accessor.MarkAsChanged(this, changeReason);
        }

        /// <summary>
        /// Hands this row and the reason to the accessor; the object's fields and ids stay as they
        /// were.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Delete(string deleteReason)
        {
            if ((this.accessor == null))
            {
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }
            this.accessor.Delete(this, deleteReason);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
        {
            // docId must be above zero, while rowId is stored unchecked.
            SilvervineServerEngine.Assert.IsTrue((docId > 0));
            this.docId = docId;
            this.rowId = rowId;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, SilvervineServerEngine.FieldListReader reader)
        {
            // A null reader leaves all four timestamps as they are, which is null on a fresh
            // object.
            if ((reader == null))
            {
                return;
            }
            // Slots 0 to 3 must match ExportFieldList_INTERNAL and GetFieldInfo. Each slot is read
            // as a nullable long: a null slot stays null, and a raw value r becomes
            // Timestamp.FromRawValue(r).
            System.Nullable<long> t_loginTime = reader.GetNullableStruct<long>(0);
            this.loginTime = ((t_loginTime == null) ? (default(System.Nullable<SilvervineServerEngine.Timestamp>)) : (SilvervineServerEngine.Timestamp.FromRawValue(t_loginTime.Value)));
            System.Nullable<long> t_logoutTime = reader.GetNullableStruct<long>(1);
            this.logoutTime = ((t_logoutTime == null) ? (default(System.Nullable<SilvervineServerEngine.Timestamp>)) : (SilvervineServerEngine.Timestamp.FromRawValue(t_logoutTime.Value)));
            System.Nullable<long> t_withdrawTime = reader.GetNullableStruct<long>(2);
            this.withdrawTime = ((t_withdrawTime == null) ? (default(System.Nullable<SilvervineServerEngine.Timestamp>)) : (SilvervineServerEngine.Timestamp.FromRawValue(t_withdrawTime.Value)));
            System.Nullable<long> t_attendTime = reader.GetNullableStruct<long>(3);
            this.attendTime = ((t_attendTime == null) ? (default(System.Nullable<SilvervineServerEngine.Timestamp>)) : (SilvervineServerEngine.Timestamp.FromRawValue(t_attendTime.Value)));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            ((SilvervineServerEngine.IRow)(this)).RegisterToDocument_INTERNAL(docId, rowId);
            // The ids are registered before the key is checked and the fields are filled.
            SilvervineServerEngine.Assert.IsTrue((key == string.Empty), "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");
            this.BuildFieldFrom_INTERNAL(key, reader);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        object[] SilvervineServerEngine.IRow.ExportFieldList_INTERNAL()
        {
            // The length of 4 must match the slot count that BuildFieldFrom_INTERNAL reads.
            object[] t_Result = new object[4];
            // Each slot holds either null or the timestamp's RawValue boxed as a long, which is
            // the form BuildFieldFrom_INTERNAL reads back.
            t_Result[0] = ((this.loginTime == null) ? (default(System.Nullable<long>)) : this.loginTime.Value.RawValue);
            t_Result[1] = ((this.logoutTime == null) ? (default(System.Nullable<long>)) : this.logoutTime.Value.RawValue);
            t_Result[2] = ((this.withdrawTime == null) ? (default(System.Nullable<long>)) : this.withdrawTime.Value.RawValue);
            t_Result[3] = ((this.attendTime == null) ? (default(System.Nullable<long>)) : this.attendTime.Value.RawValue);
            return t_Result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static LoginTimeRow CreateDummyFromLog(long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            // BuildFieldFrom_INTERNAL ignores the key. With docId left at -1 and no accessor,
            // DocId, RowId, MarkAsChanged and Delete all fail on the returned row.
            LoginTimeRow t_Result = new LoginTimeRow();
            t_Result.BuildFieldFrom_INTERNAL(key, reader);
            t_Result.rowId = rowId;
            return t_Result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static SilvervineServerEngine.DBFieldInfo GetFieldInfo(int index)
        {
            // Indices 0 to 3 map to the four timestamps in slot order, each reported as a nullable
            // Timestamp though stored as a raw long. Any other index throws ArgumentException.
            switch (index)
            {
                case 0:
                    return new SilvervineServerEngine.DBFieldInfo("loginTime", typeof(System.Nullable<SilvervineServerEngine.Timestamp>));
                case 1:
                    return new SilvervineServerEngine.DBFieldInfo("logoutTime", typeof(System.Nullable<SilvervineServerEngine.Timestamp>));
                case 2:
                    return new SilvervineServerEngine.DBFieldInfo("withdrawTime", typeof(System.Nullable<SilvervineServerEngine.Timestamp>));
                case 3:
                    return new SilvervineServerEngine.DBFieldInfo("attendTime", typeof(System.Nullable<SilvervineServerEngine.Timestamp>));
                default:
                    throw new System.ArgumentException();
            }
        }
    }
}
