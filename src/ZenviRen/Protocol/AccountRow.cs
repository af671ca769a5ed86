/*
 * Holds one account's fields as a single-row table record and converts them to and from a
 * positional field list. The engine fills a row through BuildFrom_INTERNAL, which registers the
 * document and row ids and then reads slots 0 to 13. ExportFieldList_INTERNAL writes the same
 * slots back, and GetFieldInfo gives each slot's name and type. After
 * RegisterTableAccessor_INTERNAL attaches a transaction accessor, MarkAsChanged and Delete forward
 * to it. CreateDummyFromLog builds a detached copy from a log reader; that copy has a row id but
 * no document id or accessor.
 */
namespace ZenviRen.Protocol
{
    using System;
    using EvtaRel;
    using SilvervineServerEngine;
    
    public partial class AccountRow : SilvervineServerEngine.IDocumentSingularRow, SilvervineServerEngine.IRow
    {
        
        // 테이블에 Add한 후에 초기화된다
        private long docId = -1;
        
        /// <summary>
        /// Stays long.MinValue until RegisterToDocument_INTERNAL or CreateDummyFromLog assigns it.
        /// </summary>
        private long rowId = long.MinValue;
        
        /// <summary>
        /// Starts at 1. That is the same value BuildFieldFrom_INTERNAL falls back to for slot 12
        /// and the default GetFieldInfo declares for index 12.
        /// </summary>
        public int userVersion = 1;
        
        public long userId;
        
        public string accountId;
        
        public string userName;
        
        public string guildAccount;
        
        public bool isInGuild;
        
        public string pvpRoomName;
        
        public int level;
        
        public string profileImage;
        
        public SilvervineServerEngine.Timestamp createdAt;
        
        public string npa;
        
        /// <summary>
        /// Null means no leave time; it is stored in slot 10 as a nullable raw long.
        /// </summary>
        public System.Nullable<SilvervineServerEngine.Timestamp> leavedAt;
        
        public string tutorialProgress;
        
        /// <summary>
        /// Stored in slot 13 as its raw string, and null stays null in both directions.
        /// </summary>
        public EvtaRel.TimezoneOffset timezoneOffset;
        
        /// <summary>
        /// Null until the engine calls RegisterTableAccessor_INTERNAL; while it is null,
        /// MarkAsChanged and Delete throw.
        /// </summary>
        private SilvervineServerEngine.ITableAccessorForRow<AccountRow> accessor;
        
        public AccountRow() { }

        /// <summary>
        /// Arguments follow slot order 0 to 13, which differs from the declaration order, where
        /// userVersion comes first. It only sets fields, so the row has no ids or accessor until
        /// the engine adds it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AccountRow(
                long userId, 
                string accountId, 
                string userName, 
                string guildAccount, 
                bool isInGuild, 
                string pvpRoomName, 
                int level, 
                string profileImage, 
                SilvervineServerEngine.Timestamp createdAt, 
                string npa, 
                System.Nullable<SilvervineServerEngine.Timestamp> leavedAt, 
                string tutorialProgress, 
                int userVersion, 
                EvtaRel.TimezoneOffset timezoneOffset)
        {
            this.userId = userId;
            this.accountId = accountId;
            this.userName = userName;
            this.guildAccount = guildAccount;
            this.isInGuild = isInGuild;
            this.pvpRoomName = pvpRoomName;
            this.level = level;
            this.profileImage = profileImage;
            this.createdAt = createdAt;
            this.npa = npa;
            this.leavedAt = leavedAt;
            this.tutorialProgress = tutorialProgress;
            this.userVersion = userVersion;
            this.timezoneOffset = timezoneOffset;
        }

        /// <summary>
        /// docId keeps its -1 marker until registration, so reading this on a new or dummy row
        /// fails the assertion.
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
        /// Checks docId rather than rowId because RegisterToDocument_INTERNAL sets both together. A
        /// row from CreateDummyFromLog has a rowId but still fails this check.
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
        /// Every instance returns the same fixed key, and BuildFrom_INTERNAL asserts that the
        /// incoming key matches it, since the table holds one such row per document.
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
            // The explicit cast throws InvalidCastException if the accessor belongs to another row
            // type.
            this.accessor = ((SilvervineServerEngine.ITableAccessorForRow<AccountRow>)(accessor));
        }

        /// <summary>
        /// Fields are edited directly through the public members; this call only reports the edit
        /// and its reason to the attached accessor, passing this instance.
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
        /// Forwards this row and the reason to the accessor; the object's own fields and ids are
        /// left as they are.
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
            // docId must be above zero, while rowId is stored without any check.
            SilvervineServerEngine.Assert.IsTrue((docId > 0));
            this.docId = docId;
            this.rowId = rowId;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, SilvervineServerEngine.FieldListReader reader)
        {
            // With a null reader every field keeps its current value, which on a fresh object is
            // the default (userVersion 1, the rest null or zero).
            if ((reader == null))
            {
                return;
            }
            // Slot indices must match ExportFieldList_INTERNAL and GetFieldInfo. OrThrow getters
            // cover the value types and the strings that the exporter asserts non-null;
            // GetNullable getters cover the optional ones.
            this.userId = reader.GetStructOrThrow<long>(0);
            this.accountId = reader.GetClassOrThrow<string>(1);
            this.userName = reader.GetClassOrThrow<string>(2);
            this.guildAccount = reader.GetNullableClass<string>(3);
            this.isInGuild = reader.GetStructOrThrow<bool>(4);
            this.pvpRoomName = reader.GetNullableClass<string>(5);
            this.level = reader.GetStructOrThrow<int>(6);
            this.profileImage = reader.GetClassOrThrow<string>(7);
            // FromRawValue reverses the RawValue that ExportFieldList_INTERNAL writes into slot 8.
            this.createdAt = SilvervineServerEngine.Timestamp.FromRawValue(reader.GetStructOrThrow<long>(8));
            this.npa = reader.GetClassOrThrow<string>(9);
            System.Nullable<long> t_leavedAt = reader.GetNullableStruct<long>(10);
            this.leavedAt = ((t_leavedAt == null) ? (default(System.Nullable<SilvervineServerEngine.Timestamp>)) : (SilvervineServerEngine.Timestamp.FromRawValue(t_leavedAt.Value)));
            this.tutorialProgress = reader.GetNullableClass<string>(11);
            // Falls back to 1 for slot 12, matching the field initializer and GetFieldInfo's
            // default for index 12.
            this.userVersion = reader.GetStructOrDefault<int>(12, 1);
            string t_timezoneOffset = reader.GetNullableClass<string>(13);
            this.timezoneOffset = ((t_timezoneOffset == null) ? (null) : (EvtaRel.TimezoneOffset.FromRawValue(t_timezoneOffset)));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SilvervineServerEngine.IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            ((SilvervineServerEngine.IRow)(this)).RegisterToDocument_INTERNAL(docId, rowId);
            // The ids are registered first, then the key is checked, then the fields are filled
            // from the reader.
            SilvervineServerEngine.Assert.IsTrue((key == string.Empty), "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");
            this.BuildFieldFrom_INTERNAL(key, reader);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        object[] SilvervineServerEngine.IRow.ExportFieldList_INTERNAL()
        {
            // The length of 14 and every index must line up with BuildFieldFrom_INTERNAL. Required
            // strings are asserted non-null before they are written, while optional fields may put
            // null into their slot.
            object[] t_Result = new object[14];
            t_Result[0] = this.userId;
            SilvervineServerEngine.Assert.IsNotNull(this.accountId, "accountId: null이어서는 안 되는 타입입니다.");
            t_Result[1] = this.accountId;
            SilvervineServerEngine.Assert.IsNotNull(this.userName, "userName: null이어서는 안 되는 타입입니다.");
            t_Result[2] = this.userName;
            t_Result[3] = this.guildAccount;
            t_Result[4] = this.isInGuild;
            t_Result[5] = this.pvpRoomName;
            t_Result[6] = this.level;
            SilvervineServerEngine.Assert.IsNotNull(this.profileImage, "profileImage: null이어서는 안 되는 타입입니다.");
            t_Result[7] = this.profileImage;
            t_Result[8] = this.createdAt.RawValue;
            SilvervineServerEngine.Assert.IsNotNull(this.npa, "npa: null이어서는 안 되는 타입입니다.");
            t_Result[9] = this.npa;
            // leavedAt is written as a nullable long, so a missing leave time exports as null and
            // reads back as null.
            t_Result[10] = ((this.leavedAt == null) ? (default(System.Nullable<long>)) : this.leavedAt.Value.RawValue);
            t_Result[11] = this.tutorialProgress;
            t_Result[12] = this.userVersion;
            t_Result[13] = ((this.timezoneOffset == null) ? (null) : this.timezoneOffset.RawValue);
            return t_Result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static AccountRow CreateDummyFromLog(long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            // BuildFieldFrom_INTERNAL ignores the key argument. docId stays -1 and no accessor is
            // attached, so DocId, RowId, MarkAsChanged and Delete all fail on the result.
            AccountRow t_Result = new AccountRow();
            t_Result.BuildFieldFrom_INTERNAL(key, reader);
            t_Result.rowId = rowId;
            return t_Result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static SilvervineServerEngine.DBFieldInfo GetFieldInfo(int index)
        {
            // Uses the same slot order as the reader and exporter; for example, index 12 reports
            // userVersion as int with default 1. Any index outside 0 to 13 throws
            // ArgumentException.
            switch (index)
            {
                case 0:
                    return new SilvervineServerEngine.DBFieldInfo("userId", typeof(long));
                case 1:
                    return new SilvervineServerEngine.DBFieldInfo("accountId", typeof(string));
                case 2:
                    return new SilvervineServerEngine.DBFieldInfo("userName", typeof(string));
                case 3:
                    return new SilvervineServerEngine.DBFieldInfo("guildAccount", typeof(string));
                case 4:
                    return new SilvervineServerEngine.DBFieldInfo("isInGuild", typeof(bool));
                case 5:
                    return new SilvervineServerEngine.DBFieldInfo("pvpRoomName", typeof(string));
                case 6:
                    return new SilvervineServerEngine.DBFieldInfo("level", typeof(int));
                case 7:
                    return new SilvervineServerEngine.DBFieldInfo("profileImage", typeof(string));
                case 8:
                    // Reported as Timestamp, although the slot holds its raw long.
                    return new SilvervineServerEngine.DBFieldInfo("createdAt", typeof(SilvervineServerEngine.Timestamp));
                case 9:
                    return new SilvervineServerEngine.DBFieldInfo("npa", typeof(string));
                case 10:
                    return new SilvervineServerEngine.DBFieldInfo("leavedAt", typeof(System.Nullable<SilvervineServerEngine.Timestamp>));
                case 11:
                    return new SilvervineServerEngine.DBFieldInfo("tutorialProgress", typeof(string));
                case 12:
                    return new SilvervineServerEngine.DBFieldInfo("userVersion", typeof(int), 1);
                case 13:
                    return new SilvervineServerEngine.DBFieldInfo("timezoneOffset", typeof(EvtaRel.TimezoneOffset));
                default:
                    throw new System.ArgumentException();
            }
        }
    }
}
