using System;
using System.Runtime.CompilerServices;
using SilvervineServerEngine;

#pragma warning disable
#nullable enable
namespace ZenviRen.Protocol {
    /// <summary>
    /// DB의 "<c>GuildDailyStorage</c>" 테이블 스키마에 대응하는, DB 테이블에서 한 행의 데이터에 대응하는 객체입니다.
    /// <br/>이 객체의 필드들은, DB의 "<c>GuildDailyStorage</c>" 행의 각각 필드에 대응합니다.
    /// </summary>
    public partial class GuildDailyStorageRow : IDocumentSingularRow {
        /// <summary>"GuildDailyStorage.date" 필드에 대응하는 필드입니다. 해당 필드에 대한 설명은 스키마에서 확인해주세요.</summary>
        public EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderGuild> date;

        /// <summary>"GuildDailyStorage.cardDonationCount" 필드에 대응하는 필드입니다. 해당 필드에 대한 설명은 스키마에서 확인해주세요.</summary>
        public int cardDonationCount;

        // 아직 테이블에 Add되지 않았을 때 -1.
        // 테이블에 Add되었다면 0 이상.
        private long docId = -1;
        // 아직 테이블에 Add되지 않았을 때 MinValue
        private long rowId = Int64.MinValue;

        // 아직 테이블에 Add되지 않았으면 null.
        private SilvervineServerEngine.ITableAccessorForRow<GuildDailyStorageRow>? accessor;

        public GuildDailyStorageRow() { }

        /// <summary>
        /// <see cref="GuildDailyStorageRow"/> 인스턴스를 생성하는 생성자입니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GuildDailyStorageRow (EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderGuild> date, int cardDonationCount) {
            this.date = date;
            this.cardDonationCount = cardDonationCount;
        }

        /// <summary>
        /// 이 행이 연결된 문서의 식별자입니다.
        /// 아직 테이블에 Add되지 않은 행에 대해서는 Assert가 실패합니다.
        /// </summary>
        public long DocId {
            [MethodImpl(MethodImplOptions.NoInlining)] get {
                SilvervineServerEngine.Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return docId;
            }
        }

        /// <summary>
        /// 이 행의 행 ID입니다.
        /// 아직 테이블에 Add되지 않은 행에 대해서는 Assert가 실패합니다.
        /// </summary>
        public long RowId {
            [MethodImpl(MethodImplOptions.NoInlining)] get {
                // The assert checks docId, not rowId, because the two are set together in
                // RegisterToDocument_INTERNAL. A row with a valid docId therefore also has its
                // rowId set.
                SilvervineServerEngine.Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return rowId;
            }
        }

        /// <summary>
        /// 이 행 객체의 키의 문자열로의 변환입니다.
        /// 단수 테이블이므로 이 값은 항상 "<see cref="String.Empty"/>"입니다.
        /// </summary>
        public string Key_INTERNAL {
            [MethodImpl(MethodImplOptions.NoInlining)] get => String.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor) {
            // The cast throws InvalidCastException if the accessor was made for a different row
            // type. Once it is set, MarkAsChanged and Delete can be used.
            this.accessor = (ITableAccessorForRow<GuildDailyStorageRow>)accessor;
        }

        /// <summary>
        /// 이 행 객체의 변경사항이 DB에 반영되어야 한다는 표시를 합니다.
        /// 이 행 객체가 트랜잭션에 연결되어 있지 않으면 예외가 발생합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkAsChanged (string changeReason) {
            // The accessor is null until the table registers it, and a row made with new is never
            // registered. Changes must therefore go through a row obtained from a table or added
            // to one.
            if(accessor is null) {
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }
            accessor.MarkAsChanged(this, changeReason);
        }

        /// <summary>
        /// 이 행 객체를 DB 테이블에서 제거합니다.
        /// 이 행 객체가 트랜잭션에 연결되어 있지 않으면 예외가 발생합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Delete (string deleteReason) {
            if(accessor is null) {
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }
            accessor.Delete(this, deleteReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterToDocument_INTERNAL(long docId, long rowId) {
            // docId must be strictly above 0 here, while the getters accept 0. So in practice a
            // registered row never holds docId 0.
            Assert.IsTrue(docId > 0, null);
            // Both ids are written only after the assert passes. A failed assert leaves the row in
            // its unregistered state, with docId -1 and rowId MinValue.
            this.rowId = rowId;
            this.docId = docId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, SilvervineServerEngine.FieldListReader reader) {
            // A null reader leaves date and cardDonationCount at their current values. For a dummy
            // row these are the default values.
            if (reader is null)
				 return; 
			// Field positions are fixed: index 0 holds the date as a raw int and index 1 the
			// donation count. They must stay in step with ExportFieldList_INTERNAL and
			// GetFieldInfo, or a reload reads one field's value into another.
			date = EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderGuild>.FromRawValue(reader!.GetStructOrThrow<int>(0)) 

;			 cardDonationCount = reader!.GetStructOrThrow<int>(1) 

;		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, SilvervineServerEngine.FieldListReader reader) {
            // A singular table holds one row per document, so any key other than String.Empty
            // means the data belongs to a keyed table.
            Assert.IsTrue(key == String.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object?[] IRow.ExportFieldList_INTERNAL() {
            // The order here sets the positions that BuildFieldFrom_INTERNAL and GetFieldInfo use.
            // Date is exported as its raw int value, the same form FromRawValue reads back.
            return new object?[] {
                date.RawValue, 
                cardDonationCount, 
                };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GuildDailyStorageRow? CreateDummyFromLog(long rowId, string key, SilvervineServerEngine.FieldListReader reader) {
            // The row is built without an accessor or docId, so DocId and RowId asserts still fail
            // on it, and MarkAsChanged and Delete throw. rowId is set directly, skipping the docId
            // > 0 check in RegisterToDocument_INTERNAL.
            var row = new GuildDailyStorageRow();
            row.BuildFieldFrom_INTERNAL(key, reader);
            row.rowId = rowId;
            return row;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SilvervineServerEngine.DBFieldInfo GetFieldInfo(int index) {
            // Any index outside 0 to 1 throws ArgumentException. The indices match the positions
            // in the exported field list.
            switch (index)
			{
			case 0: return new SilvervineServerEngine.DBFieldInfo("date", typeof(EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderGuild>));
			case 1: return new SilvervineServerEngine.DBFieldInfo("cardDonationCount", typeof(int));
            default:
                throw new System.ArgumentException();
            }
        }
    }
}
#pragma warning restore
#nullable disable

#pragma warning disable
#nullable enable
namespace ZenviRen.Protocol {
    /// <summary>
    /// DB의 "<c>ChallengeDailyStorage</c>" 테이블 스키마에 대응하는, DB 테이블에서 한 행의 데이터에 대응하는 객체입니다.
    /// <br/>이 객체의 필드들은, DB의 "<c>ChallengeDailyStorage</c>" 행의 각각 필드에 대응합니다.
    /// </summary>
    public partial class ChallengeDailyStorageRow : IDocumentSingularRow {
        /// <summary>"ChallengeDailyStorage.date" 필드에 대응하는 필드입니다. 해당 필드에 대한 설명은 스키마에서 확인해주세요.</summary>
        public EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderChallengePenalty> date;

        /// <summary>"ChallengeDailyStorage.challengeWinCount" 필드에 대응하는 필드입니다. 해당 필드에 대한 설명은 스키마에서 확인해주세요.</summary>
        public int challengeWinCount;

        // 아직 테이블에 Add되지 않았을 때 -1.
        // 테이블에 Add되었다면 0 이상.
        private long docId = -1;
        // 아직 테이블에 Add되지 않았을 때 MinValue
        private long rowId = Int64.MinValue;

        // 아직 테이블에 Add되지 않았으면 null.
        private SilvervineServerEngine.ITableAccessorForRow<ChallengeDailyStorageRow>? accessor;

        public ChallengeDailyStorageRow() { }

        /// <summary>
        /// <see cref="ChallengeDailyStorageRow"/> 인스턴스를 생성하는 생성자입니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChallengeDailyStorageRow (EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderChallengePenalty> date, int challengeWinCount) {
            this.date = date;
            this.challengeWinCount = challengeWinCount;
        }

        /// <summary>
        /// 이 행이 연결된 문서의 식별자입니다.
        /// 아직 테이블에 Add되지 않은 행에 대해서는 Assert가 실패합니다.
        /// </summary>
        public long DocId {
            [MethodImpl(MethodImplOptions.NoInlining)] get {
                SilvervineServerEngine.Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return docId;
            }
        }

        /// <summary>
        /// 이 행의 행 ID입니다.
        /// 아직 테이블에 Add되지 않은 행에 대해서는 Assert가 실패합니다.
        /// </summary>
        public long RowId {
            [MethodImpl(MethodImplOptions.NoInlining)] get {
                SilvervineServerEngine.Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return rowId;
            }
        }

        /// <summary>
        /// 이 행 객체의 키의 문자열로의 변환입니다.
        /// 단수 테이블이므로 이 값은 항상 "<see cref="String.Empty"/>"입니다.
        /// </summary>
        public string Key_INTERNAL {
            [MethodImpl(MethodImplOptions.NoInlining)] get => String.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor) {
            this.accessor = (ITableAccessorForRow<ChallengeDailyStorageRow>)accessor;
        }

        /// <summary>
        /// 이 행 객체의 변경사항이 DB에 반영되어야 한다는 표시를 합니다.
        /// 이 행 객체가 트랜잭션에 연결되어 있지 않으면 예외가 발생합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkAsChanged (string changeReason) {
            if(accessor is null) {
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }
            accessor.MarkAsChanged(this, changeReason);
        }

        /// <summary>
        /// 이 행 객체를 DB 테이블에서 제거합니다.
        /// 이 행 객체가 트랜잭션에 연결되어 있지 않으면 예외가 발생합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Delete (string deleteReason) {
            if(accessor is null) {
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }
            accessor.Delete(this, deleteReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterToDocument_INTERNAL(long docId, long rowId) {
            Assert.IsTrue(docId > 0, null);
            this.rowId = rowId;
            this.docId = docId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, SilvervineServerEngine.FieldListReader? reader) {
            // With a null reader, date and challengeWinCount keep their prior values.
            if (reader is null)
				 return; 
			// Position 0 is the raw date and position 1 the win count, and both must match the
			// export order.
			date = EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderChallengePenalty>.FromRawValue(reader!.GetStructOrThrow<int>(0)) 

;			 challengeWinCount = reader!.GetStructOrThrow<int>(1) 

;		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, SilvervineServerEngine.FieldListReader? reader) {
            // A singular table row must carry an empty key. The key is not stored in any field.
            Assert.IsTrue(key == String.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object?[] IRow.ExportFieldList_INTERNAL() {
            // The order must match BuildFieldFrom_INTERNAL and GetFieldInfo.
            return new object?[] {
                date.RawValue, 
                challengeWinCount, 
                };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ChallengeDailyStorageRow? CreateDummyFromLog(long rowId, string key, SilvervineServerEngine.FieldListReader? reader) {
            // A read-only copy from a log has no accessor, so change calls on it throw.
            var row = new ChallengeDailyStorageRow();
            row.BuildFieldFrom_INTERNAL(key, reader);
            row.rowId = rowId;
            return row;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SilvervineServerEngine.DBFieldInfo? GetFieldInfo(int index) {
            switch (index)
			{
			case 0: return new SilvervineServerEngine.DBFieldInfo("date", typeof(EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderChallengePenalty>));
			case 1: return new SilvervineServerEngine.DBFieldInfo("challengeWinCount", typeof(int));
            default:
                throw new System.ArgumentException();
            }
        }
    }
}
#pragma warning restore
#nullable disable

#pragma warning disable
#nullable enable
namespace ZenviRen.Protocol {
    /// <summary>
    /// DB의 "<c>DailyMission</c>" 테이블 스키마에 대응하는, DB 테이블에서 한 행의 데이터에 대응하는 객체입니다.
    /// <br/>이 객체의 필드들은, DB의 "<c>DailyMission</c>" 행의 각각 필드에 대응합니다.
    /// </summary>
    public partial class DailyMissionRow : IDocumentRow<string> {
        /// <summary>"DailyMission.date" 필드에 대응하는 필드입니다. 해당 필드에 대한 설명은 스키마에서 확인해주세요.</summary>
        public EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderDailyMission> date;

        /// <summary>"DailyMission.missionName" 필드에 대응하는 필드입니다. 해당 필드에 대한 설명은 스키마에서 확인해주세요.</summary>
        public string missionName;

        /// <summary>"DailyMission.progress" 필드에 대응하는 필드입니다. 해당 필드에 대한 설명은 스키마에서 확인해주세요.</summary>
        public int progress;

        /// <summary>"DailyMission.limit" 필드에 대응하는 필드입니다. 해당 필드에 대한 설명은 스키마에서 확인해주세요.</summary>
        public int limit;

        /// <summary>"DailyMission.rewardedTime" 필드에 대응하는 필드입니다. 해당 필드에 대한 설명은 스키마에서 확인해주세요.</summary>
        public SilvervineServerEngine.Timestamp? rewardedTime;

        /// <summary>"DailyMission.lastProgressAt" 필드에 대응하는 필드입니다. 해당 필드에 대한 설명은 스키마에서 확인해주세요.</summary>
        public SilvervineServerEngine.Timestamp? lastProgressAt;

        // 아직 테이블에 Add되지 않았을 때 -1.
        // 테이블에 Add되었다면 0 이상.
        private long docId = -1;
        // 아직 테이블에 Add되지 않았을 때 MinValue
        private long rowId = Int64.MinValue;

        // 아직 테이블에 Add되지 않았으면 null.
        private SilvervineServerEngine.ITableAccessorForRow<DailyMissionRow>? accessor;

        public DailyMissionRow() { }

        /// <summary>
        /// <see cref="DailyMissionRow"/> 인스턴스를 생성하는 생성자입니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DailyMissionRow (string missionName, EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderDailyMission> date, int progress, int limit, SilvervineServerEngine.Timestamp? rewardedTime, SilvervineServerEngine.Timestamp? lastProgressAt) {
            this.missionName = missionName;
            this.date = date;
            this.progress = progress;
            this.limit = limit;
            this.rewardedTime = rewardedTime;
            this.lastProgressAt = lastProgressAt;
        }

        /// <summary>
        /// 이 행이 연결된 문서의 식별자입니다.
        /// 아직 테이블에 Add되지 않은 행에 대해서는 Assert가 실패합니다.
        /// </summary>
        public long DocId {
            [MethodImpl(MethodImplOptions.NoInlining)] get {
                SilvervineServerEngine.Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return docId;
            }
        }

        /// <summary>
        /// 이 행의 행 ID입니다.
        /// 아직 테이블에 Add되지 않은 행에 대해서는 Assert가 실패합니다.
        /// </summary>
        public long RowId {
            [MethodImpl(MethodImplOptions.NoInlining)] get {
                SilvervineServerEngine.Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return rowId;
            }
        }

        /// <summary>
        /// 이 행 객체의 키의 문자열로의 변환입니다.
        /// 복수 테이블이므로 키 필드인 <see cref="missionName"/>의 값입니다.
        /// </summary>
        public string Key_INTERNAL {
            // The key is the mission name, so the table tells rows apart by missionName.
            [MethodImpl(MethodImplOptions.NoInlining)] get => missionName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor) {
            this.accessor = (ITableAccessorForRow<DailyMissionRow>)accessor;
        }

        /// <summary>
        /// 이 행 객체의 변경사항이 DB에 반영되어야 한다는 표시를 합니다.
        /// 이 행 객체가 트랜잭션에 연결되어 있지 않으면 예외가 발생합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkAsChanged (string changeReason) {
            if(accessor is null) {
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }
            accessor.MarkAsChanged(this, changeReason);
        }

        /// <summary>
        /// 이 행 객체를 DB 테이블에서 제거합니다.
        /// 이 행 객체가 트랜잭션에 연결되어 있지 않으면 예외가 발생합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Delete (string deleteReason) {
            if(accessor is null) {
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            }
            accessor.Delete(this, deleteReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterToDocument_INTERNAL(long docId, long rowId) {
            Assert.IsTrue(docId > 0, null);
            this.rowId = rowId;
            this.docId = docId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, SilvervineServerEngine.FieldListReader? reader) {
            missionName = key;
            // missionName is set from the key before this check, so a null reader still yields a
            // row whose key is filled but whose other fields keep their defaults.
            if (reader is null)
				 return; 
			// Reader positions 0 to 4 must match the order in ExportFieldList_INTERNAL and
			// GetFieldInfo. missionName is not among them, because it travels as the key.
			date = EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderDailyMission>.FromRawValue(reader!.GetStructOrThrow<int>(0)) 

;			 progress = reader!.GetStructOrThrow<int>(1) 

;			 limit = reader!.GetStructOrThrow<int>(2) 

;			long? rewardedTime_RAW = reader!.GetNullableStruct<long>(3) 

;			rewardedTime = rewardedTime_RAW.HasValue ? SilvervineServerEngine.Timestamp.FromRawValue(rewardedTime_RAW.Value) : new SilvervineServerEngine.Timestamp?() 

;			long? lastProgressAt_RAW = reader!.GetNullableStruct<long>(4) 

;			lastProgressAt = lastProgressAt_RAW.HasValue ? SilvervineServerEngine.Timestamp.FromRawValue(lastProgressAt_RAW.Value) : new SilvervineServerEngine.Timestamp?() 

;		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, SilvervineServerEngine.FieldListReader? reader) {
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object?[] IRow.ExportFieldList_INTERNAL() {
            // The export covers every field except the key missionName, in reader order. A null
            // timestamp is written as an empty long?, which the build path turns back into null.
            return new object?[] {
                date.RawValue, 
                progress, 
                limit, 
                rewardedTime is null ? new long?() : rewardedTime.Value.RawValue, 
                lastProgressAt is null ? new long?() : lastProgressAt.Value.RawValue, 
                };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DailyMissionRow? CreateDummyFromLog(long rowId, string key, SilvervineServerEngine.FieldListReader? reader) {
            // A dummy row from a log takes its key from the log entry and has no docId or
            // accessor. It serves for reading values only, and any change call on it throws.
            var row = new DailyMissionRow();
            row.BuildFieldFrom_INTERNAL(key, reader);
            row.rowId = rowId;
            return row;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SilvervineServerEngine.DBFieldInfo? GetFieldInfo(int index) {
            // The valid indices are 0 to 4. The two Timestamp? entries describe nullable fields
            // whose raw form is long?.
            switch (index)
			{
			case 0: return new SilvervineServerEngine.DBFieldInfo("date", typeof(EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderDailyMission>));
			case 1: return new SilvervineServerEngine.DBFieldInfo("progress", typeof(int));
			case 2: return new SilvervineServerEngine.DBFieldInfo("limit", typeof(int));
			case 3: return new SilvervineServerEngine.DBFieldInfo("rewardedTime", typeof(Timestamp?));
			case 4: return new SilvervineServerEngine.DBFieldInfo("lastProgressAt", typeof(Timestamp?));
            default:
                throw new System.ArgumentException();
            }
        }
    }
}
#pragma warning restore
#nullable disable
