using System;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// 테이블명: GuildAccount<br/>
    /// 설    명: undefined
    /// </summary>
    public partial class GuildAccountRow : SilvervineServerEngine.IDocumentSingularRow, SilvervineServerEngine.IRow
    {
        /// <summary>
        /// 컬럼 설명: undefined<br/>
        /// 초 기 값: "invalid"
        /// </summary>
        public string account = "invalid";

        /// <summary>
        /// 컬럼 설명: undefined<br/>
        /// 초 기 값: "invalid"
        /// </summary>
        public string name = "invalid";

        /// <summary>
        /// 컬럼 설명: undefined<br/>
        /// 초 기 값: -1
        /// </summary>
        public long masterUserId = -1;

        /// <summary>
        /// 컬럼 설명: undefined<br/>
        /// 초 기 값: 0
        /// </summary>
        public long guildMemberVersion;

        /// <summary>
        /// 컬럼 설명: undefined<br/>
        /// 초 기 값: String.Empty
        /// </summary>
        public string emblem = string.Empty;

        /// <summary>
        /// 컬럼 설명: undefined<br/>
        /// 초 기 값: String.Empty
        /// </summary>
        public string region = string.Empty;

        /// <summary>
        /// 컬럼 설명: undefined<br/>
        /// 초 기 값: true
        /// </summary>
        public bool open = true;

        /// <summary>
        /// 컬럼 설명: undefined<br/>
        /// 초 기 값: null
        /// </summary>
        public int? minLevel;

        /// <summary>
        /// 컬럼 설명: undefined<br/>
        /// 초 기 값: null
        /// </summary>
        public int? maxLevel;

        /// <summary>
        /// 컬럼 설명: undefined
        /// </summary>
        public int weeklyDonation;

        /// <summary>
        /// 컬럼 설명: undefined
        /// </summary>
        public SilvervineServerEngine.Timestamp nextWeeklyReset;

        /// <summary>
        /// 컬럼 설명: undefined<br/>
        /// 초 기 값: null
        /// </summary>
        public string notice;

        /// <summary>
        /// 컬럼 설명: undefined
        /// </summary>
        public SilvervineServerEngine.Timestamp createdAt;

        private SilvervineServerEngine.ITableAccessorForRow<GuildAccountRow> accessor;
        private long docId = -1;
        /// <summary>
        /// long.MinValue marks a rowId that has not been assigned. RowId is only meant to be read
        /// after RegisterToDocument_INTERNAL or CreateDummyFromLog sets it.
        /// </summary>
        private long rowId = long.MinValue;

        public GuildAccountRow() { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GuildAccountRow(string account, string name, long masterUserId, long guildMemberVersion, string emblem, string region, bool open, int? minLevel, int? maxLevel, int weeklyDonation, SilvervineServerEngine.Timestamp nextWeeklyReset, string notice, SilvervineServerEngine.Timestamp createdAt)
        {
            // Values are assigned as given, so nulls passed for account, name, emblem or region
            // stay null until export asserts on them.
            this.account = account;
            this.name = name;
            this.masterUserId = masterUserId;
            this.guildMemberVersion = guildMemberVersion;
            this.emblem = emblem;
            this.region = region;
            this.open = open;
            this.minLevel = minLevel;
            this.maxLevel = maxLevel;
            this.weeklyDonation = weeklyDonation;
            this.nextWeeklyReset = nextWeeklyReset;
            this.notice = notice;
            this.createdAt = createdAt;
        }

        /// <summary>
        /// STD 테이블에 Add된 뒤에 조회할 수 있습니다. 추상적인 룰때문에 IDocumentRow를 상속하지 않고, DocId는 LONG으로 선언합니다.
        /// </summary>
        public long DocId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                SilvervineServerEngine.Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return this.docId;
            }
        }

        /// <summary>
        /// 테이블에 Add된 뒤에 조회할 수 있습니다.
        /// </summary>
        public long RowId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                SilvervineServerEngine.Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return this.rowId;
            }
        }

        /// <summary>
        /// 이 객체가 테이블에 처음 Add될 때 Row를 식별하기 위해서 계산해두는 Key 값입니다. 단수 테이블인 경우 String.Empty이고, 복수이면서 Key가 있는 테이블인 경우 Row.Key 속성을, 복수이면서 PK가 있는 테이블인 경우 Row.GetKeyString() 메서드를 사용하여 계산합니다.
        /// </summary>
        public string Key_INTERNAL
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Row 객체에 대한 tableAccessor를 등록합니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.RegisterTableAccessor_INTERNAL(SilvervineServerEngine.ITableAccessorForRow accessor)
        {
            // The cast requires an accessor typed for this row class. An accessor for a different
            // row type throws InvalidCastException.
            this.accessor = (SilvervineServerEngine.ITableAccessorForRow<GuildAccountRow>)accessor;
        }

        /// <summary>
        /// Row 객체를 변경된 상태로 표시합니다.<br/>
        /// <b>변경 이유(changeReason)는 로그를 위한 정보입니다. 간결하게 작성해 주세요.</b><br/><br/>
        /// <b>통계 서버로 전송되는 로그 내용에 이 changeReason 문자열이 들어가게 됩니다. 불필요한 인원 식별을 위한 User ID와 함께 전송되기 때문에, User ID가 엑셀 데이터 내의 어떤 값과 연계하여, 누구인지 식별 가능하여 개인정보 침해로 이어질 수 있으니, changeReason에는 불필요하게 추가 정보를 식별하여 넘기는 행위를 해서는 안 됩니다.</b>
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void MarkAsChanged(string changeReason)
        {
            // Only a row registered with a table accessor inside a transaction can record changes.
            // A row created with new, or from a log, has no accessor and throws here.
            if (this.accessor == null)
            {
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }

            this.accessor.MarkAsChanged(this, changeReason);
        }

        /// <summary>
        /// Row 객체를 삭제 상태로 표시합니다.<br/>
        /// <b>변경 이유(changeReason)는 로그를 위한 정보입니다. 간결하게 작성해 주세요.</b><br/><br/>
        /// <b>통계 서버로 전송되는 로그 내용에 이 changeReason 문자열이 들어가게 됩니다. 불필요한 인원 식별을 위한 User ID와 함께 전송되기 때문에, User ID가 엑셀 데이터 내의 어떤 값과 연계하여, 누구인지 식별 가능하여 개인정보 침해로 이어질 수 있으니, changeReason에는 불필요하게 추가 정보를 식별하여 넘기는 행위를 해서는 안 됩니다.</b>
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Delete(string deleteReason)
        {
            // A row without an accessor cannot be deleted through itself.
            if (this.accessor == null)
            {
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }

            this.accessor.Delete(this, deleteReason);
        }

        /// <summary>
        /// 테이블에 Row가 Add되고 나서 Document Id를 알게 되는 순간 호출됩니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
        {
            // Document ids start above zero. The -1 default in docId is what marks a row as not
            // yet added, and the DocId and RowId getters assert on that.
            SilvervineServerEngine.Assert.IsTrue(docId > 0);
            this.docId = docId;
            this.rowId = rowId;
        }

        /// <summary>
        /// 전체 컬럼에 대한 정보를 FieldListReader로부터 읽어서 이 객체로 가져옵니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, SilvervineServerEngine.FieldListReader reader)
        {
            // A null reader leaves every field as it was. For a row built from a log, that means
            // the initial values.
            if (reader == null)
            {
                return;
            }

            // Columns are read by position, so the index used for each field must stay in step
            // with ExportFieldList_INTERNAL and GetFieldInfo. Columns 0 to 8 fall back to the same
            // defaults the fields start with when a value is absent. weeklyDonation,
            // nextWeeklyReset and createdAt have no default and throw instead, while minLevel,
            // maxLevel and notice may come back null.
            this.account = reader.GetClassOrDefault<string>(0, "invalid");
            this.name = reader.GetClassOrDefault<string>(1, "invalid");
            this.masterUserId = reader.GetStructOrDefault<long>(2, -1);
            this.guildMemberVersion = reader.GetStructOrDefault<long>(3, 0);
            this.emblem = reader.GetClassOrDefault<string>(4, string.Empty);
            this.region = reader.GetClassOrDefault<string>(5, string.Empty);
            this.open = reader.GetStructOrDefault<bool>(6, true);
            this.minLevel = reader.GetNullableStruct<int>(7);
            this.maxLevel = reader.GetNullableStruct<int>(8);
            this.weeklyDonation = reader.GetStructOrThrow<int>(9);
            // Timestamps are stored as their raw long value and rebuilt with FromRawValue. Export
            // writes RawValue for the same reason, so any change to one side must be made to the
            // other.
            this.nextWeeklyReset = SilvervineServerEngine.Timestamp.FromRawValue(reader.GetStructOrThrow<long>(10));
            this.notice = reader.GetNullableClass<string>(11);
            this.createdAt = SilvervineServerEngine.Timestamp.FromRawValue(reader.GetStructOrThrow<long>(12));
        }

        /// <summary>
        /// 전체 컬럼에 대한 정보를 FieldListReader로부터 읽어서 이 객체로 가져옵니다. 이 객체는 트랜잭션 내부에서 사용되기 때문에, 루프나 조인 등 기존 기능에서는 사용되지 않습니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            // A singular table holds one row per document, so its key is always the empty string,
            // matching Key_INTERNAL.
            SilvervineServerEngine.Assert.IsTrue(key == string.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");
            ((SilvervineServerEngine.IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            this.BuildFieldFrom_INTERNAL(key, reader);
        }

        /// <summary>
        /// DB에 insert하거나 update할 때 전체 컬럼을 object[] 형식으로 반환합니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        object[] SilvervineServerEngine.IRow.ExportFieldList_INTERNAL()
        {
            // These four string columns have non-null initial values and are read back with
            // defaults, so a null here is rejected before export rather than stored.
            SilvervineServerEngine.Assert.IsNotNull(this.account, "account: null이어서는 안 되는 타입입니다.");
            SilvervineServerEngine.Assert.IsNotNull(this.name, "name: null이어서는 안 되는 타입입니다.");
            SilvervineServerEngine.Assert.IsNotNull(this.emblem, "emblem: null이어서는 안 되는 타입입니다.");
            SilvervineServerEngine.Assert.IsNotNull(this.region, "region: null이어서는 안 되는 타입입니다.");
            // The array is positional: index 0 is account and index 12 is createdAt, the same
            // order GetFieldInfo describes. minLevel, maxLevel and notice may be written as null.
            // The four strings asserted above may not.
            return new object[] { this.account, this.name, this.masterUserId, this.guildMemberVersion, this.emblem, this.region, this.open, this.minLevel, this.maxLevel, this.weeklyDonation, this.nextWeeklyReset.RawValue, this.notice, this.createdAt.RawValue };
        }

        /// <summary>
        /// 로그로부터 전체 컬럼에 대한 정보를 FieldListReader로부터 읽어서 이 객체로 가져옵니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static GuildAccountRow CreateDummyFromLog(long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            // Rows built from a log only get a rowId. docId stays at -1 and no accessor is
            // registered, so DocId asserts and MarkAsChanged or Delete throw on such a row.
            var row = new GuildAccountRow();
            row.rowId = rowId;
            row.BuildFieldFrom_INTERNAL(key, reader);
            return row;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static SilvervineServerEngine.DBFieldInfo GetFieldInfo(int index)
        {
            switch (index)
            {
                // The index, name, type and default here must agree with the reader and export
                // positions. Columns without a default are the ones whose reads throw when the
                // value is missing. An index outside 0 to 12 throws ArgumentException.
                case 0: return new SilvervineServerEngine.DBFieldInfo("account", typeof(string), "invalid");
                case 1: return new SilvervineServerEngine.DBFieldInfo("name", typeof(string), "invalid");
                case 2: return new SilvervineServerEngine.DBFieldInfo("masterUserId", typeof(long), -1);
                case 3: return new SilvervineServerEngine.DBFieldInfo("guildMemberVersion", typeof(long), 0);
                case 4: return new SilvervineServerEngine.DBFieldInfo("emblem", typeof(string), string.Empty);
                case 5: return new SilvervineServerEngine.DBFieldInfo("region", typeof(string), string.Empty);
                case 6: return new SilvervineServerEngine.DBFieldInfo("open", typeof(bool), true);
                case 7: return new SilvervineServerEngine.DBFieldInfo("minLevel", typeof(int?));
                case 8: return new SilvervineServerEngine.DBFieldInfo("maxLevel", typeof(int?));
                case 9: return new SilvervineServerEngine.DBFieldInfo("weeklyDonation", typeof(int));
                case 10: return new SilvervineServerEngine.DBFieldInfo("nextWeeklyReset", typeof(SilvervineServerEngine.Timestamp));
                case 11: return new SilvervineServerEngine.DBFieldInfo("notice", typeof(string));
                case 12: return new SilvervineServerEngine.DBFieldInfo("createdAt", typeof(SilvervineServerEngine.Timestamp));
                default:
                    throw new ArgumentException();
            }
        }
    }

    /// <summary>
    /// 테이블명: GuildLevelAndExp<br/>
    /// 설    명: undefined
    /// </summary>
    public partial class GuildLevelAndExpRow : SilvervineServerEngine.IDocumentSingularRow, SilvervineServerEngine.IRow
    {
        /// <summary>
        /// 컬럼 설명: undefined
        /// </summary>
        public int level;

        /// <summary>
        /// 컬럼 설명: undefined
        /// </summary>
        public int exp;

        /// <summary>
        /// 컬럼 설명: undefined<br/>
        /// 초 기 값: null
        /// </summary>
        public int? requiredExp;

        private SilvervineServerEngine.ITableAccessorForRow<GuildLevelAndExpRow> accessor;
        private long docId = -1;
        private long rowId = long.MinValue;

        public GuildLevelAndExpRow() { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GuildLevelAndExpRow(int level, int exp, int? requiredExp)
        {
            this.level = level;
            this.exp = exp;
            this.requiredExp = requiredExp;
        }

        /// <summary>
        /// STD 테이블에 Add된 뒤에 조회할 수 있습니다. 추상적인 룰때문에 IDocumentRow를 상속하지 않고, DocId는 LONG으로 선언합니다.
        /// </summary>
        public long DocId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                SilvervineServerEngine.Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return this.docId;
            }
        }

        /// <summary>
        /// 테이블에 Add된 뒤에 조회할 수 있습니다.
        /// </summary>
        public long RowId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                SilvervineServerEngine.Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return this.rowId;
            }
        }

        /// <summary>
        /// 이 객체가 테이블에 처음 Add될 때 Row를 식별하기 위해서 계산해두는 Key 값입니다. 단수 테이블인 경우 String.Empty이고, 복수이면서 Key가 있는 테이블인 경우 Row.Key 속성을, 복수이면서 PK가 있는 테이블인 경우 Row.GetKeyString() 메서드를 사용하여 계산합니다.
        /// </summary>
        public string Key_INTERNAL
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Row 객체에 대한 tableAccessor를 등록합니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.RegisterTableAccessor_INTERNAL(SilvervineServerEngine.ITableAccessorForRow accessor)
        {
            // The accessor must be typed for GuildLevelAndExpRow or the cast throws.
            this.accessor = (SilvervineServerEngine.ITableAccessorForRow<GuildLevelAndExpRow>)accessor;
        }

        /// <summary>
        /// Row 객체를 변경된 상태로 표시합니다.<br/>
        /// <b>변경 이유(changeReason)는 로그를 위한 정보입니다. 간결하게 작성해 주세요.</b><br/><br/>
        /// <b>통계 서버로 전송되는 로그 내용에 이 changeReason 문자열이 들어가게 됩니다. 불필요한 인원 식별을 위한 User ID와 함께 전송되기 때문에, User ID가 엑셀 데이터 내의 어떤 값과 연계하여, 누구인지 식별 가능하여 개인정보 침해로 이어질 수 있으니, changeReason에는 불필요하게 추가 정보를 식별하여 넘기는 행위를 해서는 안 됩니다.</b>
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void MarkAsChanged(string changeReason)
        {
            // A row without an accessor is not tied to a transaction, so it cannot record a
            // change.
            if (this.accessor == null)
            {
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }

            this.accessor.MarkAsChanged(this, changeReason);
        }

        /// <summary>
        /// Row 객체를 삭제 상태로 표시합니다.<br/>
        /// <b>변경 이유(changeReason)는 로그를 위한 정보입니다. 간결하게 작성해 주세요.</b><br/><br/>
        /// <b>통계 서버로 전송되는 로그 내용에 이 changeReason 문자열이 들어가게 됩니다. 불필요한 인원 식별을 위한 User ID와 함께 전송되기 때문에, User ID가 엑셀 데이터 내의 어떤 값과 연계하여, 누구인지 식별 가능하여 개인정보 침해로 이어질 수 있으니, changeReason에는 불필요하게 추가 정보를 식별하여 넘기는 행위를 해서는 안 됩니다.</b>
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Delete(string deleteReason)
        {
            if (this.accessor == null)
            {
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }

            this.accessor.Delete(this, deleteReason);
        }

        /// <summary>
        /// 테이블에 Row가 Add되고 나서 Document Id를 알게 되는 순간 호출됩니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
        {
            // A document id must be positive. The -1 initial value means the row has not been
            // added yet.
            SilvervineServerEngine.Assert.IsTrue(docId > 0);
            this.docId = docId;
            this.rowId = rowId;
        }

        /// <summary>
        /// 전체 컬럼에 대한 정보를 FieldListReader로부터 읽어서 이 객체로 가져옵니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, SilvervineServerEngine.FieldListReader reader)
        {
            if (reader == null)
            {
                return;
            }

            // level and exp must be present in the stored data or the read throws. requiredExp may
            // be absent and is then null.
            this.level = reader.GetStructOrThrow<int>(0);
            this.exp = reader.GetStructOrThrow<int>(1);
            this.requiredExp = reader.GetNullableStruct<int>(2);
        }

        /// <summary>
        /// 전체 컬럼에 대한 정보를 FieldListReader로부터 읽어서 이 객체로 가져옵니다. 이 객체는 트랜잭션 내부에서 사용되기 때문에, 루프나 조인 등 기존 기능에서는 사용되지 않습니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            // A singular table's row key is always empty, as Key_INTERNAL returns.
            SilvervineServerEngine.Assert.IsTrue(key == string.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");
            ((SilvervineServerEngine.IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            this.BuildFieldFrom_INTERNAL(key, reader);
        }

        /// <summary>
        /// DB에 insert하거나 update할 때 전체 컬럼을 object[] 형식으로 반환합니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        object[] SilvervineServerEngine.IRow.ExportFieldList_INTERNAL()
        {
            // The order is level, exp, requiredExp, matching indexes 0 to 2 in the reader and in
            // GetFieldInfo. requiredExp may be exported as null.
            return new object[] { this.level, this.exp, this.requiredExp };
        }

        /// <summary>
        /// 로그로부터 전체 컬럼에 대한 정보를 FieldListReader로부터 읽어서 이 객체로 가져옵니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static GuildLevelAndExpRow CreateDummyFromLog(long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            // Only rowId is set here. docId stays -1 and no accessor is attached, so this row
            // cannot be changed or deleted through its own methods.
            var row = new GuildLevelAndExpRow();
            row.rowId = rowId;
            row.BuildFieldFrom_INTERNAL(key, reader);
            return row;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static SilvervineServerEngine.DBFieldInfo GetFieldInfo(int index)
        {
            switch (index)
            {
                // An index outside 0 to 2 throws ArgumentException.
                case 0: return new SilvervineServerEngine.DBFieldInfo("level", typeof(int));
                case 1: return new SilvervineServerEngine.DBFieldInfo("exp", typeof(int));
                case 2: return new SilvervineServerEngine.DBFieldInfo("requiredExp", typeof(int?));
                default:
                    throw new ArgumentException();
            }
        }
    }

    /// <summary>
    /// 테이블명: GuildMember<br/>
    /// 설    명: undefined
    /// </summary>
    public partial class GuildMemberRow : SilvervineServerEngine.IDocumentRow<long>, SilvervineServerEngine.IDocumentRow, SilvervineServerEngine.IRow
    {
        /// <summary>
        /// 컬럼 설명: undefined
        /// </summary>
        public EvtaRel.GuildRank rank;

        /// <summary>
        /// 컬럼 설명: undefined
        /// </summary>
        public int donationCount;

        /// <summary>
        /// 컬럼 설명: undefined
        /// </summary>
        public SilvervineServerEngine.Timestamp joinedAt;

        private long docId, rowId;
        SilvervineServerEngine.ITableAccessorForRow<GuildMemberRow> accessor;

        /// <summary>
        /// 유저 ID
        /// </summary>
        public long userId;

        /// <summary>
        /// 테이블에 Add된 뒤에 조회할 수 있습니다.
        /// </summary>
        public long DocId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                SilvervineServerEngine.Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return this.docId;
            }
        }
        /// <summary>
        /// 테이블에 Add된 뒤에 조회할 수 있습니다.
        /// </summary>
        public long RowId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                SilvervineServerEngine.Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return this.rowId;
            }
        }
        /// <summary>
        /// 이 객체가 테이블에 처음 Add될 때 Row를 식별하기 위해서 계산해두는 Key 값입니다. 단수 테이블인 경우 String.Empty이고, 복수이면서 Key가 있는 테이블인 경우 Row.Key 속성을, 복수이면서 PK가 있는 테이블인 경우 Row.GetKeyString() 메서드를 사용하여 계산합니다.
        /// </summary>
        public string Key_INTERNAL
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return userId.ToString(); }
        }

        /// <summary>
        /// Row 객체에 대한 tableAccessor를 등록합니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.RegisterTableAccessor_INTERNAL(SilvervineServerEngine.ITableAccessorForRow accessor)
        {
            // The accessor must be typed for GuildMemberRow or the cast throws.
            this.accessor = (SilvervineServerEngine.ITableAccessorForRow<GuildMemberRow>)accessor;
        }

        /// <summary>
        /// Row 객체를 변경된 상태로 표시합니다.<br/>
        /// <b>변경 이유(changeReason)는 로그를 위한 정보입니다. 간결하게 작성해 주세요.</b><br/><br/>
        /// <b>통계 서버로 전송되는 로그 내용에 이 changeReason 문자열이 들어가게 됩니다. 불필요한 인원 식별을 위한 User ID와 함께 전송되기 때문에, User ID가 엑셀 데이터 내의 어떤 값과 연계하여, 누구인지 식별 가능하여 개인정보 침해로 이어질 수 있으니, changeReason에는 불필요하게 추가 정보를 식별하여 넘기는 행위를 해서는 안 됩니다.</b>
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void MarkAsChanged(string changeReason)
        {
            // A member row must be registered to a transaction through its accessor before a
            // change can be recorded.
            if (this.accessor == null) { throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다."); }
            this.accessor.MarkAsChanged(this, changeReason);
        }

        /// <summary>
        /// Row 객체를 삭제 상태로 표시합니다.<br/>
        /// <b>변경 이유(changeReason)는 로그를 위한 정보입니다. 간결하게 작성해 주세요.</b><br/><br/>
        /// <b>통계 서버로 전송되는 로그 내용에 이 changeReason 문자열이 들어가게 됩니다. 불필요한 인원 식별을 위한 User ID와 함께 전송되기 때문에, User ID가 엑셀 데이터 내의 어떤 값과 연계하여, 누구인지 식별 가능하여 개인정보 침해로 이어질 수 있으니, changeReason에는 불필요하게 추가 정보를 식별하여 넘기는 행위를 해서는 안 됩니다.</b>
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Delete(string deleteReason)
        {
            if (this.accessor == null) { throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다."); }
            this.accessor.Delete(this, deleteReason);
        }

        /// <summary>
        /// 테이블에 Row가 Add되고 나서 Document Id를 알게 되는 순간 호출됩니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
        {
            // The document id must be positive when a member row is registered.
            SilvervineServerEngine.Assert.IsTrue(docId > 0);
            this.docId = docId;
            this.rowId = rowId;
        }

        /// <summary>
        /// 전체 컬럼에 대한 정보를 FieldListReader로부터 읽어서 이 객체로 가져옵니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, SilvervineServerEngine.FieldListReader reader)
        {
            // The key is the member's user id in decimal text, the same form Key_INTERNAL
            // produces, so a row exported under one key reads back with the same userId. It is
            // parsed before the null-reader check, so even a row built without field data still
            // gets its userId. A key that is not a valid long makes long.Parse throw here.
            this.userId = long.Parse(key);
            if (reader == null) { return; }

            // Rank is stored as its raw string value and turned back into the enum through
            // EnumImpl. ExportFieldList_INTERNAL writes rank.RawValue, so both sides must keep the
            // same raw value for each rank or stored members will not load.
            this.rank = EvtaRel.EnumImpl<EvtaRel.GuildRank>.FromRawValue(reader.GetClassOrThrow<string>(0));
            this.donationCount = reader.GetStructOrThrow<int>(1);
            this.joinedAt = SilvervineServerEngine.Timestamp.FromRawValue(reader.GetStructOrThrow<long>(2));
        }
        /// <summary>
        /// 전체 컬럼에 대한 정보를 FieldListReader로부터 읽어서 이 객체로 가져옵니다. 이 객체는 트랜잭션 내부에서 사용되기 때문에, 루프나 조인 등 기존 기능에서는 사용되지 않습니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            ((SilvervineServerEngine.IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            // BuildFieldFrom_INTERNAL parses the key before checking the reader, so a malformed
            // key throws after the ids have already been registered.
            this.BuildFieldFrom_INTERNAL(key, reader);
        }

        /// <summary>
        /// DB에 insert하거나 update할 때 전체 컬럼을 object[] 형식으로 반환합니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        object[] SilvervineServerEngine.IRow.ExportFieldList_INTERNAL()
        {
            // Export dereferences rank.RawValue, so a member row must have a rank before it is
            // written.
            SilvervineServerEngine.Assert.IsNotNull(this.rank, "rank: null이어서는 안 되는 타입입니다.");
            // The order here must match the indexes read in BuildFieldFrom_INTERNAL and listed in
            // GetFieldInfo: 0 rank, 1 donationCount, 2 joinedAt. userId is not a column; it
            // travels as the row key instead.
            return new object[] { this.rank.RawValue, this.donationCount, this.joinedAt.RawValue };
        }

        /// <summary>
        /// 로그로부터 전체 컬럼에 대한 정보를 FieldListReader로부터 읽어서 이 객체로 가져옵니다.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static GuildMemberRow CreateDummyFromLog(long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            var row = new GuildMemberRow();
            // Only rowId and the key-derived userId are set. No accessor is attached, so
            // MarkAsChanged and Delete throw on this row.
            row.rowId = rowId;
            row.BuildFieldFrom_INTERNAL(key, reader);
            return row;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static SilvervineServerEngine.DBFieldInfo GetFieldInfo(int index)
        {
            switch (index)
            {
                // An index outside 0 to 2 throws ArgumentException. userId is listed nowhere here
                // because it is stored as the key.
                case 0: return new SilvervineServerEngine.DBFieldInfo("rank", typeof(EvtaRel.GuildRank));
                case 1: return new SilvervineServerEngine.DBFieldInfo("donationCount", typeof(int));
                case 2: return new SilvervineServerEngine.DBFieldInfo("joinedAt", typeof(SilvervineServerEngine.Timestamp));
                default:
                    throw new ArgumentException();
            }
        }
    }
}
