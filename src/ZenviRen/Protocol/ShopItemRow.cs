using System;
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// ShopItemRow : 상점 아이템의 이용권 개수, 구매 후 다시 구매 받을 수 있는 시간 등을 관리하는 데이터베이스의 Row 객체입니다.
	/// </summary>
    public partial class ShopItemRow : IDocumentRow<string>
    {
        public string shopName;/// <summary> 상점 이름 </summary>
        public ParcelInput parcelInput;/// <summary> 아이템 흭득 내역 </summary>
        public int availableCount;/// <summary> 구입 가능 개수 </summary>
        public Timestamp nextAvailableTime;/// <summary> 다음 구입 가능 시간 </summary>
        public string itemName;/// <summary> ShopEditorRow.itemName </summary>
        private long docId;
        private long rowId;
        private ITableAccessorForRow<ShopItemRow> accessor;

        public long DocId { [MethodImpl(MethodImplOptions.NoInlining)] get { Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다."); return docId; } }
        public long RowId { [MethodImpl(MethodImplOptions.NoInlining)] get { Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다."); return rowId; } }

        /// <summary>
        /// The row is keyed by itemName, and BuildFieldFrom_INTERNAL assigns the key back to
        /// itemName. itemName is not one of the exported fields, so it travels only as the key.
        /// </summary>
        public string Key_INTERNAL { [MethodImpl(MethodImplOptions.NoInlining)] get { return itemName; } }

        // Row 객체에서 바로 Unregister를 수행할 수는 없도록 막고 아래의 메소드를 사용하도록 유도함
        #region Register, Unregister 방지
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            // The cast throws InvalidCastException if the accessor belongs to a different row
            // type.
            this.accessor = (ITableAccessorForRow<ShopItemRow>)accessor;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkAsChanged(string changeReason)
        {
            // The accessor is set only through RegisterTableAccessor_INTERNAL. Rows made with the
            // constructor or CreateDummyFromLog have none, so they throw here.
            if (this.accessor == null)
            {
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }

            this.accessor.MarkAsChanged(this, changeReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Delete(string deleteReason)
        {
            // Deleting follows the same rule: a row that has no accessor cannot be changed through
            // itself.
            if (this.accessor == null)
            {
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }

            this.accessor.Delete(this, deleteReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
        {
            // docId must be positive. The negative default in the friend rows is how an
            // unregistered row is told apart.
            Assert.IsTrue(docId > 0);
            this.docId = docId;
            this.rowId = rowId;
        }

        #region FromDB 관련
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
        {
            // BuildFrom() 메소드는 DBField를 지정한 순서대로 인덱스가 0, 1, 2...로 지정된다.
            itemName = key;
            // With a null reader only the key field is filled, and every other field keeps its
            // default value.
            if (reader != null)
            {
                // Indices 0..3 must match the case order in GetFieldInfo and the slot order in
                // ExportFieldList_INTERNAL. Reordering any one of the three shifts every column.
                shopName = reader.GetClassOrThrow<string>(0);
                // The column holds the raw string form of ParcelInput, so it is read as a string
                // and converted. ExportFieldList_INTERNAL writes parcelInput.RawValue back to
                // index 1, and the two conversions must stay in step.
                parcelInput = (ParcelInput)ParcelInput.FromRawValue(reader.GetClassOrThrow<string>(1)); // reader.GetClassOrThrow<ParcelInput>() 으로 할 수 없음(ColumnAttribute의 타입에 따라 다른 함수 사용해야 함)
                availableCount = reader.GetStructOrThrow<int>(2);
                // Timestamp is stored as its raw long and rebuilt with FromRawValue. It is
                // exported through RawValue at index 3, so a value round-trips unchanged.
                nextAvailableTime = Timestamp.FromRawValue(reader.GetStructOrThrow<long>(3));      // reader.GetStructOrThrow<Timestamp>() 으로 할 수 없음(ColumnAttribute의 타입에 따라 다른 함수 사용해야 함)
            }
        }

        /// <summary>
        /// 내부 테이블에서만 사용하는 함수입니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
        {
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            // Registration comes before the fields are filled, so docId is validated even when the
            // reader is null.
            BuildFieldFrom_INTERNAL(key, reader);
        }
        #endregion

        #region 일반적인 Row 객체 생성 방식으로는 생성할 수 없는 더미 객체 생성
        /// <summary>
        /// 내부 테이블에서만 사용하는 함수입니다. InternalTableWithDummy<T> 클래스를 참조할 것.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ShopItemRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
        {
            var newObj = new ShopItemRow();
            // Only rowId is set, so docId keeps its default and the row is never registered to a
            // document. Calls to DocId or RowId therefore go through the unregistered check.
            newObj.rowId = rowId;				// 로그가 시간순으로 읽히기 때문에, 검색이 필요 없는 Id를 먼저 넣어준다.
            newObj.BuildFieldFrom_INTERNAL(key, reader);
            return newObj;
        }
        #endregion

        #region 메타데이터 참조
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBFieldInfo GetFieldInfo(int index)
        {
            switch (index)
            {
                case 0: return new DBFieldInfo("shopName", typeof(string));;
                case 1: return new DBFieldInfo("parcelInput", typeof(ParcelInput));;
                case 2: return new DBFieldInfo("availableCount", typeof(int));;
                case 3: return new DBFieldInfo("nextAvailableTime", typeof(Timestamp));;

                // Any index outside 0..3 is rejected, and callers can use this to find where the
                // field list ends.
                default: throw new ArgumentException();
            }
        }
        #endregion

        #region ExportFieldList
        [MethodImpl(MethodImplOptions.NoInlining)]
        object[] IRow.ExportFieldList_INTERNAL()
        {
            // The length must equal the number of GetFieldInfo cases, which is four.
            object[] fieldList = new object[4];
            {
                // Null shopName or parcelInput cannot be exported. parcelInput would also throw a
                // NullReferenceException when RawValue is read.
                Assert.IsNotNull(this.shopName, "shopName: null이어서는 안 되는 타입입니다.");
                fieldList[0] = this.shopName;
                Assert.IsNotNull(this.parcelInput, "parcelInput: null이어서는 안 되는 타입입니다.");
                fieldList[1] = this.parcelInput.RawValue;
                fieldList[2] = this.availableCount;
                // Timestamp is a struct, so its RawValue is always present here.
                fieldList[3] = this.nextAvailableTime.RawValue;

            }

            return fieldList;
        }
        #endregion
    }
    /// <summary>
    /// FriendRequestRow : 받은 초대와 보낸 초대를 관리하는 DocumentRow 입니다.
	/// </summary>
    public partial class FriendRequestRow : IDocumentRow<long>
    {
        public string status;/// <summary> 초대의 상태 </summary>
        public Nullable<Timestamp> time;/// <summary> 친구 초대 내용이 온 시간 </summary>
        /// <summary>
        /// userId is the other user's ID, and it is also the row key.
        /// </summary>
        public long userId;/// <summary> 관리하는 대상 유저 ID, 본인 ID가 아님을 유의해야 합니다. </summary>
        private ITableAccessorForRow<FriendRequestRow> accessor;
        /// <summary>
        /// -1 marks a row not yet added. RegisterToDocument_INTERNAL only accepts positive docIds,
        /// so the DocId and RowId asserts fail until registration.
        /// </summary>
        private long docId = -1;
        private long rowId = long.MinValue;

        public long DocId { [MethodImpl(MethodImplOptions.NoInlining)] get { Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다."); return docId; } }
        public long RowId { [MethodImpl(MethodImplOptions.NoInlining)] get { Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다."); return rowId; } }

        /// <summary>
        /// The key is userId in decimal text, and BuildFieldFrom_INTERNAL parses it back with
        /// long.Parse. For example, 42 becomes "42" and then 42 again. A non-numeric key makes
        /// long.Parse throw.
        /// </summary>
        public string Key_INTERNAL { [MethodImpl(MethodImplOptions.NoInlining)] get { return userId.ToString(); } }

        // Row 생성체 생성에 실패하지 않도록, 미리 멤버의 초기화 로직을 추가
        public FriendRequestRow() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FriendRequestRow(long userId, string status, Nullable<Timestamp> time)
        {
            // Every field is assigned here, so a row built this way is complete before it is
            // added. Only status must be non-null for export to succeed.
            this.userId = userId;
            this.status = status;
            this.time = time;
        }

        // Row 객체에서 바로 Unregister를 수행할 수는 없도록 막고 아래의 메소드를 사용하도록 유도함
        #region Register, Unregister 방지
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            this.accessor = (ITableAccessorForRow<FriendRequestRow>)accessor;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkAsChanged(string changeReason)
        {
            // A row built with the constructor has no accessor until the table registers it, so
            // this throws for it.
            if (this.accessor == null)
            {
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }

            this.accessor.MarkAsChanged(this, changeReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Delete(string deleteReason)
        {
            if (this.accessor == null)
            {
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }

            this.accessor.Delete(this, deleteReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
        {
            Assert.IsTrue(docId > 0);
            this.docId = docId;
            this.rowId = rowId;
        }

        #region FromDB 관련
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
        {
            // BuildFrom() 메소드는 DBField를 지정한 순서대로 인덱스가 0, 1, 2...로 지정된다.
            userId = long.Parse(key);
            // With a null reader only userId is set from the key, and status and time keep their
            // prior values.
            if (reader != null)
            {
                // Index 0 is status and index 1 is time, the same order as GetFieldInfo and the
                // export array.
                status = reader.GetClassOrThrow<string>(0);
                // The nullable column is read as long? and not as a Timestamp, because the reader
                // method has to match the stored raw type.
                long? __time = reader.GetNullableStruct<long>(1);     // reader.GetStructOrThrow<Nullable<Timestamp>>() 으로 할 수 없음(ColumnAttribute의 타입에 따라 다른 함수 사용해야 함)
                // A missing value stays null instead of turning into Timestamp.FromRawValue(0), so
                // "no time" remains distinct from any real time.
                this.time = __time == null ? (Nullable<Timestamp>)null : Timestamp.FromRawValue(__time.Value);
            }
        }

        /// <summary>
        /// 내부 테이블에서만 사용하는 함수입니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
        {
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }
        #endregion

        #region 일반적인 Row 객체 생성 방식으로는 생성할 수 없는 더미 객체 생성
        /// <summary>
        /// 내부 테이블에서만 사용하는 함수입니다. InternalTableWithDummy<T> 클래스를 참조할 것.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FriendRequestRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
        {
            var newObj = new FriendRequestRow();
            // The dummy keeps docId at -1, so its DocId and RowId getters assert.
            newObj.rowId = rowId;				// 로그가 시간순으로 읽히기 때문에, 검색이 필요 없는 Id를 먼저 넣어준다.
            newObj.BuildFieldFrom_INTERNAL(key, reader);
            return newObj;
        }
        #endregion

        #region 메타데이터 참조
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBFieldInfo GetFieldInfo(int index)
        {
            switch (index)
            {
                case 0: return new DBFieldInfo("status", typeof(string));;
                case 1: return new DBFieldInfo("time", typeof(Nullable<Timestamp>));;

                // Only indices 0 and 1 exist, and everything else throws ArgumentException.
                default: throw new ArgumentException();
            }
        }
        #endregion

        #region ExportFieldList
        [MethodImpl(MethodImplOptions.NoInlining)]
        object[] IRow.ExportFieldList_INTERNAL()
        {
            // There are two slots, matching cases 0 and 1 of GetFieldInfo.
            object[] fieldList = new object[2];
            {
                Assert.IsNotNull(this.status, "status: null이어서는 안 되는 타입입니다.");
                fieldList[0] = this.status;
                // A null time is exported as a null long?, which is the form
                // GetNullableStruct<long>(1) reads back as null. A set time is exported as its raw
                // long.
                fieldList[1] = (this.time == null) ? (long?)null : this.time.Value.RawValue;

            }

            return fieldList;
        }
        #endregion
    }
    /// <summary>
    /// FriendRow : 친구 정보를 관리하는 DocumentRow 입니다.
	/// </summary>
    public partial class FriendRow : IDocumentRow<long>
    {
        public string status;/// <summary> 친구의 상태 </summary>
        public Nullable<Timestamp> time;/// <summary> 친구의 UserActionTime </summary>
        public long userId;/// <summary> 관리하는 대상 유저 ID, 본인 ID가 아님을 유의해야 합니다. </summary>
        private ITableAccessorForRow<FriendRow> accessor;
        private long docId = -1;
        private long rowId = long.MinValue;

        public long DocId { [MethodImpl(MethodImplOptions.NoInlining)] get { Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다."); return docId; } }
        public long RowId { [MethodImpl(MethodImplOptions.NoInlining)] get { Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다."); return rowId; } }

        /// <summary>
        /// The key is userId as text, parsed back with long.Parse when the row is rebuilt, so the
        /// two must stay symmetric.
        /// </summary>
        public string Key_INTERNAL { [MethodImpl(MethodImplOptions.NoInlining)] get { return userId.ToString(); } }

        // Row 생성체 생성에 실패하지 않도록, 미리 멤버의 초기화 로직을 추가
        public FriendRow() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FriendRow(long userId, string status, Nullable<Timestamp> time)
        {
            this.userId = userId;
            this.status = status;
            this.time = time;
        }

        // Row 객체에서 바로 Unregister를 수행할 수는 없도록 막고 아래의 메소드를 사용하도록 유도함
        #region Register, Unregister 방지
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            this.accessor = (ITableAccessorForRow<FriendRow>)accessor;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkAsChanged(string changeReason)
        {
            if (this.accessor == null)
            {
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }

            this.accessor.MarkAsChanged(this, changeReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Delete(string deleteReason)
        {
            if (this.accessor == null)
            {
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }

            this.accessor.Delete(this, deleteReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
        {
            Assert.IsTrue(docId > 0);
            this.docId = docId;
            this.rowId = rowId;
        }

        #region FromDB 관련
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
        {
            // BuildFrom() 메소드는 DBField를 지정한 순서대로 인덱스가 0, 1, 2...로 지정된다.
            userId = long.Parse(key);
            if (reader != null)
            {
                status = reader.GetClassOrThrow<string>(0);
                long? __time = reader.GetNullableStruct<long>(1);     // reader.GetStructOrThrow<Nullable<Timestamp>>() 으로 할 수 없음(ColumnAttribute의 타입에 따라 다른 함수 사용해야 함)
                // Same rule as the request row: a null raw value keeps time null, and any other
                // value goes through Timestamp.FromRawValue.
                this.time = __time == null ? (Nullable<Timestamp>)null : Timestamp.FromRawValue(__time.Value);
            }
        }

        /// <summary>
        /// 내부 테이블에서만 사용하는 함수입니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
        {
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }
        #endregion

        #region 일반적인 Row 객체 생성 방식으로는 생성할 수 없는 더미 객체 생성
        /// <summary>
        /// 내부 테이블에서만 사용하는 함수입니다. InternalTableWithDummy<T> 클래스를 참조할 것.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FriendRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
        {
            var newObj = new FriendRow();
            newObj.rowId = rowId;				// 로그가 시간순으로 읽히기 때문에, 검색이 필요 없는 Id를 먼저 넣어준다.
            newObj.BuildFieldFrom_INTERNAL(key, reader);
            return newObj;
        }
        #endregion

        #region 메타데이터 참조
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBFieldInfo GetFieldInfo(int index)
        {
            switch (index)
            {
                case 0: return new DBFieldInfo("status", typeof(string));;
                case 1: return new DBFieldInfo("time", typeof(Nullable<Timestamp>));;

                default: throw new ArgumentException();
            }
        }
        #endregion

        #region ExportFieldList
        [MethodImpl(MethodImplOptions.NoInlining)]
        object[] IRow.ExportFieldList_INTERNAL()
        {
            object[] fieldList = new object[2];
            {
                Assert.IsNotNull(this.status, "status: null이어서는 안 되는 타입입니다.");
                fieldList[0] = this.status;
                // Null is exported as (long?)null so that loading it again gives a null time.
                fieldList[1] = (this.time == null) ? (long?)null : this.time.Value.RawValue;

            }

            return fieldList;
        }
        #endregion
    }
}
