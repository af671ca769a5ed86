namespace ZenviRen.Protocol
{
    // 자동생성된 코드입니다. 수정은 불필요합니다.
    using System;
    using EvtaRel; using SilvervineServerEngine;
    
    /// <summary>
    /// 스토리모드 진행 정보(문서)
    /// </summary>
    public partial class StoryRow : IDocumentRow<string>
    {
        #region IDocumentRow<string> 구현 (자동생성, 수정_금지) 

        /// <summary>
        /// 현재 이 엑셀표에 고유하게 할당되어 있는, 행의 고유번호(Primary Key-PK)입니다.
        /// </summary>

        public System.Int64 DocId
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // docId starts at -1 and is set only through RegisterToDocument_INTERNAL. Reading
                // DocId before the row is added to a table fails this assert.
                Assert.IsTrue(docId >= 0, $"{"아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다."}");
                
                return this.docId;
            }
        }

        private System.Int64 docId = -1;

        /// <summary>
        /// 행에 설정된 임의의 Row ID 값을 얻습니다.
        /// </summary>
        public System.Int64 RowId
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                // This checks docId, not rowId. A row from CreateDummyFromLog has rowId set but
                // docId still -1, so this getter asserts on it.
                Assert.IsTrue(docId >= 0, $"{"아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다."}");
                
                return this.rowId;
            }
        }

        private System.Int64 rowId = Int64.MinValue;

        /// <summary>
        /// 모든 행은 Key를 갖고 있습니다.
        /// </summary>
        public string Key_INTERNAL => this.stageType;

        /// <summary>
        /// 이 메서드는 일반 API 사용자가 사용할 수 없습니다. AddRow_INTERNAL() 호출 후 호출됩니다.
        /// </summary>
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            // The cast throws InvalidCastException if the accessor is typed for a row class other
            // than StoryRow.
            this.accessor = (ITableAccessorForRow<StoryRow>)accessor;
        }

        public void MarkAsChanged(string changeReason)
        {
            // A row that was only constructed and never registered with a table accessor cannot
            // record changes. The call fails here instead of silently doing nothing.
            if (this.accessor == null)
            {
                throw new InvalidOperationException($"{"이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다."}");
            }

            this.accessor.MarkAsChanged(this, changeReason);
        }

        /// <summary>
        /// Deletion goes through the table accessor. An unregistered row throws instead of being
        /// removed.
        /// </summary>
        public void Delete(string deleteReason)
        {
            if (this.accessor == null)
            {
                throw new InvalidOperationException($"{"이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다."}");
            }

            this.accessor.Delete(this, deleteReason);
        }

        void IRow.RegisterToDocument_INTERNAL(System.Int64 docId, System.Int64 rowId)
        {
            // Only a positive docId is accepted. Zero and the initial -1 both fail here.
            Assert.IsTrue(docId > 0, null);

            this.docId = docId;
            this.rowId = rowId;
        }

        /// <summary>
        /// Once set, this accessor carries every MarkAsChanged and Delete call made through the
        /// row.
        /// </summary>
        private ITableAccessorForRow<StoryRow> accessor; /// accessor가 null 아니면, 다른 테이블에 이미 등록되어 사용 중이라는 뜻입니다.

        #endregion
    
        private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
        {
            // The key is assigned even when reader is null, so a row built without a field list
            // still reports its stageType as Key_INTERNAL.
            this.stageType = key;
            
            if (reader != null)
            {
                this.nowPlaying = reader.GetNullableClass<System.String>(0);
                this.lastPlayed = reader.GetNullableClass<System.String>(1);
                this.maxFinished = reader.GetNullableClass<System.String>(2);
                this.stageUid = reader.GetNullableStruct<System.Int64>(3);
                System.Int64? rawLastUpdateTime = reader.GetNullableStruct<System.Int64>(4);
                // Field 4 holds the Timestamp's raw Int64. A missing value yields a null
                // lastUpdateTime instead of a time built from zero.
                this.lastUpdateTime = rawLastUpdateTime == null ? null : (Timestamp?)Timestamp.FromRawValue(rawLastUpdateTime.Value);
             }
        }

        /// <summary>
        /// 모든 직렬화 가능한 행은 반드시 이 메서드를 구현해야 합니다. 데이터를 끝입력(BuildNoncontiguous) 방식 또는 연속입력(BuildContiguous) 방식으로 재구성하는(reconstruct) 데 사용합니다.
        /// </summary>
        void IRow.BuildFrom_INTERNAL(System.Int64 docId, System.Int64 rowId, string key, FieldListReader reader)
        {
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            // Registration runs first, so DocId and RowId are valid by the time the fields are
            // rebuilt from the reader.
            BuildFieldFrom_INTERNAL(key, reader);
        }

        /// <summary>
        /// 셀 값의 데이터 형식 복원력을 확인하기 위한 랜덤 데이터 생성기에서 사용됩니다. SDK 사용자는 이 메서드를 사용할 수 없습니다.
        /// </summary>
        object[] IRow.ExportFieldList_INTERNAL() {
            // Slot order must match the reader indices in BuildFieldFrom_INTERNAL and the cases in
            // GetFieldInfo. A field written here at position n is read back from position n.
            object[] ret = new object[5];
            ret[0] = this.nowPlaying;
            ret[1] = this.lastPlayed;
            ret[2] = this.maxFinished;
            ret[3] = this.stageUid;
            // A null time stays null rather than becoming a zero raw value, so the nullable round
            // trip holds. A set time is stored as its raw Int64, the same form
            // Timestamp.FromRawValue reads back.
            ret[4] = this.lastUpdateTime == null ? null : (System.Int64?)this.lastUpdateTime.Value.RawValue;
            return ret;
        }

        /// <summary>
        /// 트랜잭션 로그 파일을 로드할 때 사용됩니다. 일반적인 직렬화를 하지 않습니다.
        /// </summary>
        public static StoryRow CreateDummyFromLog(System.Int64 rowId, string key, FieldListReader reader)
        {
            StoryRow row = new StoryRow();
            
            // docId is left at -1, so the DocId and RowId getters still assert on a row built from
            // the log.
            row.rowId = rowId; /// 생성자를 호출하지 않아 RowId가 안 정해졌으므로 여기서 초기화.
            // reader may be null, in which case only the key is applied and every other field
            // keeps its default.
            row.BuildFieldFrom_INTERNAL(key, reader);
            
            return row;
        }

        /// <summary>
        /// 직렬화 대상 객체가 갖고 있는 필드 정보를 코드 상에서 타입 안전하게 가져옵니다.
        /// </summary>
        /// <param name="index">시스템에 등록된 필드 개수보다 작은 값을 입력해야 합니다. 일반 클래스 필드는 이 값이 0부터 시작하나, 델타 클래스, 헤더 클래스 등은 더 많은 필드가 지정되어 있으므로 주의하세요.</param>
        /// <returns>index 값에 해당하는 필드의 타입, 이름 정보입니다.</returns>
        public static DBFieldInfo GetFieldInfo(int index) {
            // Each case's name and type must match the field at the same position in
            // ExportFieldList_INTERNAL.
            switch (index) {
            case 0:
                return new DBFieldInfo("nowPlaying", typeof(System.String));
            case 1:
                return new DBFieldInfo("lastPlayed", typeof(System.String));
            case 2:
                return new DBFieldInfo("maxFinished", typeof(System.String));
            case 3:
                return new DBFieldInfo("stageUid", typeof(System.Int64?));
            case 4:
                return new DBFieldInfo("lastUpdateTime", typeof(Timestamp?));
            }
            // Any index outside 0 to 4, including a negative one, ends here.
            throw new System.ArgumentException();
        }

        /// <summary>
        /// 마지막 갱신 시간이 갱신된 일시입니다.
        /// </summary>
        public System.Nullable<Timestamp> lastUpdateTime;
    /// <summary>
    /// 기본 생성자. 이 생성자를 통해 모든 파생 클래스를 생성하는 경우, 아직 스키마에 부여된 타입 레벨 식별자가 완전히 로드되기 전이므로 CreateNew 함수를 사용해 클래스를 초기화해야 합니다.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]

    public StoryRow() {}

    /// <summary>
    /// 기본 생성자.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]

    public StoryRow(string stageType, System.String nowPlaying, System.String lastPlayed, System.String maxFinished, System.Int64? stageUid, System.Nullable<Timestamp> lastUpdateTime) {
        // The constructor sets fields only. docId stays -1 and rowId stays Int64.MinValue until
        // the row is registered through RegisterToDocument_INTERNAL.
        this.stageType = stageType;
        this.nowPlaying = nowPlaying;
        this.lastPlayed = lastPlayed;
        this.maxFinished = maxFinished;
        this.stageUid = stageUid;
        this.lastUpdateTime = lastUpdateTime;
    }

    /// <summary>
    /// This value is returned as Key_INTERNAL, so it identifies the row within its table.
    /// </summary>
    public System.String stageType;
    /// <summary>
    /// 마지막에 진행하던 스테이지 (StageData). 없으면 null
    /// </summary>
    public System.String nowPlaying;
    /// <summary>
    /// 마지막에 완료한 스테이지 (StageData). 없으면 null
    /// </summary>
    public System.String lastPlayed;
    /// <summary>
    /// 마지막에 최고로 성공한 스테이지 (StageData). 없으면 null
    /// </summary>
    public System.String maxFinished;
    /// <summary>
    /// stageUid is nullable and is read and exported directly as Int64?, with no conversion.
    /// </summary>
    public System.Int64? stageUid;
    }
}

namespace ZenviRen.Protocol
{
    // 자동생성된 코드입니다. 수정은 불필요합니다.
    using System;
    using EvtaRel; using SilvervineServerEngine;
    
    public partial class TrialRow : IDocumentSingularRow
    {
        #region IDocumentSingularRow 구현 (자동생성, 수정_금지) 

        /// <summary>
        /// 현재 이 엑셀표에 고유하게 할당되어 있는, 행의 고유번호(Primary Key-PK)입니다.
        /// </summary>

        public System.Int64 DocId
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                Assert.IsTrue(docId >= 0, $"{"아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다."}");
                
                return this.docId;
            }
        }

        private System.Int64 docId = -1;

        /// <summary>
        /// 행에 설정된 임의의 Row ID 값을 얻습니다.
        /// </summary>
        public System.Int64 RowId
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                Assert.IsTrue(docId >= 0, $"{"아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다."}");
                
                return this.rowId;
            }
        }

        private System.Int64 rowId = Int64.MinValue;

        public string Key_INTERNAL => string.Empty; /// 단일 테이블용 row의 키는 String.Empty로 정해집니다.

        /// <summary>
        /// 이 메서드는 일반 API 사용자가 사용할 수 없습니다. AddRow_INTERNAL() 호출 후 호출됩니다.
        /// </summary>
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            // The cast throws InvalidCastException if the accessor is typed for a different row
            // class.
            this.accessor = (ITableAccessorForRow<TrialRow>)accessor;
        }

        public void MarkAsChanged(string changeReason)
        {
            if (this.accessor == null)
            {
                throw new InvalidOperationException($"{"이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다."}");
            }

            this.accessor.MarkAsChanged(this, changeReason);
        }

        /// <summary>
        /// Deletion goes through the table accessor. An unregistered row throws.
        /// </summary>
        public void Delete(string deleteReason)
        {
            if (this.accessor == null)
            {
                throw new InvalidOperationException($"{"이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다."}");
            }

            this.accessor.Delete(this, deleteReason);
        }

        void IRow.RegisterToDocument_INTERNAL(System.Int64 docId, System.Int64 rowId)
        {
            Assert.IsTrue(docId > 0, null);

            this.docId = docId;
            this.rowId = rowId;
        }

        private ITableAccessorForRow<TrialRow> accessor; /// accessor가 null 아니면, 다른 테이블에 이미 등록되어 사용 중이라는 뜻입니다.

        #endregion
    
        private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
        {
            // With a null reader nothing is assigned, because the key is fixed at string.Empty and
            // not stored.
            if (reader != null)
            {
                // Both fields are required. GetStructOrThrow and GetClassOrThrow throw on a
                // missing value, unlike the nullable reads in StoryRow.
                this.resetDate = EpochDate<EpochDateBorder.BorderTrial>.FromRawValue(reader.GetStructOrThrow<System.Int32>(0));
                this.opponentDecks = reader.GetClassOrThrow<System.String>(1);
             }
        }

        /// <summary>
        /// 모든 직렬화 가능한 행은 반드시 이 메서드를 구현해야 합니다. 데이터를 끝입력(BuildNoncontiguous) 방식 또는 연속입력(BuildContiguous) 방식으로 재구성하는(reconstruct) 데 사용합니다.
        /// </summary>
        void IRow.BuildFrom_INTERNAL(System.Int64 docId, System.Int64 rowId, string key, FieldListReader reader)
        {
            // A singular table holds one row per document, and its key is always string.Empty. Any
            // other key fails this assert before registration.
            Assert.IsTrue(key == string.Empty, $"{"단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다."}");
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }

        /// <summary>
        /// 셀 값의 데이터 형식 복원력을 확인하기 위한 랜덤 데이터 생성기에서 사용됩니다. SDK 사용자는 이 메서드를 사용할 수 없습니다.
        /// </summary>
        object[] IRow.ExportFieldList_INTERNAL() {
            object[] ret = new object[2];
            // resetDate is exported as its Int32 raw value, the same form EpochDate.FromRawValue
            // reads back at index 0.
            ret[0] = this.resetDate.RawValue;
            // opponentDecks must be non-null on export, because the reader uses GetClassOrThrow
            // for it.
            Assert.IsNotNull(this.opponentDecks, "opponentDecks: null이어서는 안 되는 타입입니다.");
            ret[1] = this.opponentDecks;
            return ret;
        }

        /// <summary>
        /// 트랜잭션 로그 파일을 로드할 때 사용됩니다. 일반적인 직렬화를 하지 않습니다.
        /// </summary>
        public static TrialRow CreateDummyFromLog(System.Int64 rowId, string key, FieldListReader reader)
        {
            TrialRow row = new TrialRow();
            
            row.rowId = rowId; /// 생성자를 호출하지 않아 RowId가 안 정해졌으므로 여기서 초기화.
            row.BuildFieldFrom_INTERNAL(key, reader);
            
            return row;
        }

        /// <summary>
        /// 직렬화 대상 객체가 갖고 있는 필드 정보를 코드 상에서 타입 안전하게 가져옵니다.
        /// </summary>
        /// <param name="index">시스템에 등록된 필드 개수보다 작은 값을 입력해야 합니다. 일반 클래스 필드는 이 값이 0부터 시작하나, 델타 클래스, 헤더 클래스 등은 더 많은 필드가 지정되어 있으므로 주의하세요.</param>
        /// <returns>index 값에 해당하는 필드의 타입, 이름 정보입니다.</returns>
        public static DBFieldInfo GetFieldInfo(int index) {
            // Only indices 0 and 1 are valid. Any other index throws ArgumentException.
            switch (index) {
            case 0:
                return new DBFieldInfo("resetDate", typeof(EpochDate<EpochDateBorder.BorderTrial>));
            case 1:
                return new DBFieldInfo("opponentDecks", typeof(System.String));
            }
            throw new System.ArgumentException();
        }

        public EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderTrial> resetDate;
    /// <summary>
    /// 기본 생성자. 이 생성자를 통해 모든 파생 클래스를 생성하는 경우, 아직 스키마에 부여된 타입 레벨 식별자가 완전히 로드되기 전이므로 CreateNew 함수를 사용해 클래스를 초기화해야 합니다.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]

    public TrialRow() {}

    /// <summary>
    /// 기본 생성자.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]

    public TrialRow(EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderTrial> resetDate, System.String opponentDecks) {
        // The constructor sets fields only, and there is no key to take because the key is always
        // string.Empty.
        this.resetDate = resetDate;
        this.opponentDecks = opponentDecks;
    }

    /// <summary>
    /// 상대 덱 리스트
    /// </summary>
    public System.String opponentDecks;
    }
}

namespace ZenviRen.Protocol
{
    // 자동생성된 코드입니다. 수정은 불필요합니다.
    using System;
    using EvtaRel; using SilvervineServerEngine;
    
    /// <summary>
    /// 상점 정보(문서)
    /// </summary>
    public partial class ShopRow : IDocumentRow<string>
    {
        #region IDocumentRow<string> 구현 (자동생성, 수정_금지) 

        /// <summary>
        /// 현재 이 엑셀표에 고유하게 할당되어 있는, 행의 고유번호(Primary Key-PK)입니다.
        /// </summary>

        public System.Int64 DocId
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                Assert.IsTrue(docId >= 0, $"{"아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다."}");
                
                return this.docId;
            }
        }

        private System.Int64 docId = -1;

        /// <summary>
        /// 행에 설정된 임의의 Row ID 값을 얻습니다.
        /// </summary>
        public System.Int64 RowId
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                Assert.IsTrue(docId >= 0, $"{"아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다."}");
                
                return this.rowId;
            }
        }

        private System.Int64 rowId = Int64.MinValue;

        /// <summary>
        /// 모든 행은 Key를 갖고 있습니다.
        /// </summary>
        public string Key_INTERNAL => this.shopType;

        /// <summary>
        /// 이 메서드는 일반 API 사용자가 사용할 수 없습니다. AddRow_INTERNAL() 호출 후 호출됩니다.
        /// </summary>
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            // The cast throws InvalidCastException if the accessor is typed for a different row
            // class.
            this.accessor = (ITableAccessorForRow<ShopRow>)accessor;
        }

        public void MarkAsChanged(string changeReason)
        {
            if (this.accessor == null)
            {
                throw new InvalidOperationException($"{"이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다."}");
            }

            this.accessor.MarkAsChanged(this, changeReason);
        }

        /// <summary>
        /// Deletion goes through the table accessor. An unregistered row throws.
        /// </summary>
        public void Delete(string deleteReason)
        {
            if (this.accessor == null)
            {
                throw new InvalidOperationException($"{"이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다."}");
            }

            this.accessor.Delete(this, deleteReason);
        }

        void IRow.RegisterToDocument_INTERNAL(System.Int64 docId, System.Int64 rowId)
        {
            Assert.IsTrue(docId > 0, null);

            this.docId = docId;
            this.rowId = rowId;
        }

        private ITableAccessorForRow<ShopRow> accessor; /// accessor가 null 아니면, 다른 테이블에 이미 등록되어 사용 중이라는 뜻입니다.

        #endregion
    
        private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
        {
            // shopType is the key, so it always comes from the key argument and never from the
            // field list.
            this.shopType = key;
            
            if (reader != null)
            {
                this.shopId = reader.GetStructOrThrow<System.Int64>(0);
                // startDate is stored as a raw Int32 and rebuilt with the BorderShop border type.
                // Exporting through RawValue keeps the two directions symmetric.
                this.startDate = EpochDate<EpochDateBorder.BorderShop>.FromRawValue(reader.GetStructOrThrow<System.Int32>(1));
                this.catalog = reader.GetClassOrThrow<System.String>(2);
                // The reader position jumps from 2 to 4. Each read index must stay equal to the
                // export slot and the GetFieldInfo case for the same field.
                this.refreshCount = reader.GetStructOrThrow<System.Int32>(4);
                // userLevel is nullable. A missing value reads as null instead of throwing, unlike
                // the four fields above it.
                this.userLevel = reader.GetNullableStruct<System.Int32>(5);
             }
        }

        /// <summary>
        /// 모든 직렬화 가능한 행은 반드시 이 메서드를 구현해야 합니다. 데이터를 끝입력(BuildNoncontiguous) 방식 또는 연속입력(BuildContiguous) 방식으로 재구성하는(reconstruct) 데 사용합니다.
        /// </summary>
        void IRow.BuildFrom_INTERNAL(System.Int64 docId, System.Int64 rowId, string key, FieldListReader reader)
        {
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }

        /// <summary>
        /// 셀 값의 데이터 형식 복원력을 확인하기 위한 랜덤 데이터 생성기에서 사용됩니다. SDK 사용자는 이 메서드를 사용할 수 없습니다.
        /// </summary>
        object[] IRow.ExportFieldList_INTERNAL() {
            // The array holds six slots, but only 0, 1, 2, 4 and 5 are written. Slot 3 stays null,
            // matching the reader, which also skips index 3.
            object[] ret = new object[6];
            ret[0] = this.shopId;
            ret[1] = this.startDate.RawValue;
            // catalog must be non-null on export, because it is read back with GetClassOrThrow at
            // index 2.
            Assert.IsNotNull(this.catalog, "catalog: null이어서는 안 되는 타입입니다.");
            ret[2] = this.catalog;
            ret[4] = this.refreshCount;
            ret[5] = this.userLevel;
            return ret;
        }

        /// <summary>
        /// 트랜잭션 로그 파일을 로드할 때 사용됩니다. 일반적인 직렬화를 하지 않습니다.
        /// </summary>
        public static ShopRow CreateDummyFromLog(System.Int64 rowId, string key, FieldListReader reader)
        {
            ShopRow row = new ShopRow();
            
            row.rowId = rowId; /// 생성자를 호출하지 않아 RowId가 안 정해졌으므로 여기서 초기화.
            row.BuildFieldFrom_INTERNAL(key, reader);
            
            return row;
        }

        /// <summary>
        /// 직렬화 대상 객체가 갖고 있는 필드 정보를 코드 상에서 타입 안전하게 가져옵니다.
        /// </summary>
        /// <param name="index">시스템에 등록된 필드 개수보다 작은 값을 입력해야 합니다. 일반 클래스 필드는 이 값이 0부터 시작하나, 델타 클래스, 헤더 클래스 등은 더 많은 필드가 지정되어 있으므로 주의하세요.</param>
        /// <returns>index 값에 해당하는 필드의 타입, 이름 정보입니다.</returns>
        public static DBFieldInfo GetFieldInfo(int index) {
            // The indices here follow the reader and export positions, so 3 is absent and 5 is the
            // last one.
            switch (index) {
            case 0:
                return new DBFieldInfo("shopId", typeof(System.Int64));
            case 1:
                return new DBFieldInfo("startDate", typeof(EpochDate<EpochDateBorder.BorderShop>));
            case 2:
                return new DBFieldInfo("catalog", typeof(System.String));
            // There is no case 3, so GetFieldInfo(3) falls through to the ArgumentException below,
            // like any index above 5.
            case 4:
                return new DBFieldInfo("refreshCount", typeof(System.Int32));
            case 5:
                return new DBFieldInfo("userLevel", typeof(System.Nullable<System.Int32>));
            }
            throw new System.ArgumentException();
        }

        /// <summary>
        /// This value is returned as Key_INTERNAL, so it identifies the row within its table.
        /// </summary>
        public System.String shopType;
    /// <summary>
    /// 기본 생성자. 이 생성자를 통해 모든 파생 클래스를 생성하는 경우, 아직 스키마에 부여된 타입 레벨 식별자가 완전히 로드되기 전이므로 CreateNew 함수를 사용해 클래스를 초기화해야 합니다.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]

    public ShopRow() {}

    /// <summary>
    /// 기본 생성자.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]

    public ShopRow(string shopType, System.Int64 shopId, EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderShop> startDate, System.String catalog, System.Int32 refreshCount, System.Int32? userLevel) {
        // The constructor sets fields only. docId stays -1 and rowId stays Int64.MinValue until
        // the row is registered.
        this.shopType = shopType;
        this.shopId = shopId;
        this.startDate = startDate;
        this.catalog = catalog;
        this.refreshCount = refreshCount;
        this.userLevel = userLevel;
    }

    
    /// <summary>
    /// shopId is required. Field 0 is read with GetStructOrThrow.
    /// </summary>
    public System.Int64 shopId;
    /// <summary>
    /// 갱신된 날짜
    /// </summary>
    public EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderShop> startDate;
    /// <summary>
    /// catalog must not be null when exported. It is read back with GetClassOrThrow.
    /// </summary>
    public System.String catalog;
    /// <summary>
    /// 무료 새로고침 횟수
    /// </summary>
    public System.Int32 refreshCount;
    /// <summary>
    /// 레벨 필터, 없으면 null
    /// </summary>
    public System.Int32? userLevel;
    }
}
