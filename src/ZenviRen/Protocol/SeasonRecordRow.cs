/*
 * Maps one ranking's season record to and from an eleven-slot field list, keyed by the rankingName
 * string. The record holds match counts, recent match user ids, tier data and reward fields. The
 * key is not part of the field list: BuildFieldFrom_INTERNAL takes it from the key argument and
 * Key_INTERNAL returns it. Slots 5, 6 and 8 are read with fallback values that match the defaults
 * GetFieldInfo reports, and slots 9 and 10 are nullable. The explicit IRow methods attach the
 * accessor and ids that MarkAsChanged and Delete depend on.
 */
using EvtaRel;
using SilvervineServerEngine;
namespace ZenviRen.Protocol {
    public partial class SeasonRecordRow : IDocumentRow<string> {
        public int score_deprecated;
        public int count;
        public int win;
        public int lose;
        public int concede;
        /// <summary>
        /// Starts as an empty list parsed from "[]", the same fallback used when slot 5 is read.
        /// </summary>
        public ListField<long> recentMatchUserIds = ListField<long>.FromRawValue("[]");
        public bool lastWin;
        public string tier;
        public int tierScore;
        public string promoteRewardTier;
        public bool? rewarded;
        public string rankingName;
        private ITableAccessorForRow<SeasonRecordRow> accessor;
        /// <summary>
        /// The values -1 and long.MinValue mark an unregistered row. The DocId and RowId getters
        /// assert on docId only.
        /// </summary>
        private long docId = -1, rowId = long.MinValue;
        public SeasonRecordRow() { }

        /// <summary>
        /// rankingName becomes the row key through Key_INTERNAL. The remaining arguments fill
        /// exported slots 0-10.
        /// </summary>
        public SeasonRecordRow(string rankingName, int score_deprecated, int count, int win, int lose, int concede, ListField<long> recentMatchUserIds, bool lastWin, string tier, int tierScore, string promoteRewardTier, bool? rewarded) {
            this.rankingName = rankingName;
            this.score_deprecated = score_deprecated;
            this.count = count;
            this.win = win;
            this.lose = lose;
            this.concede = concede;
            this.recentMatchUserIds = recentMatchUserIds;
            this.lastWin = lastWin;
            this.tier = tier;
            this.tierScore = tierScore;
            this.promoteRewardTier = promoteRewardTier;
            this.rewarded = rewarded;
        }
        public long DocId {
            get {
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return docId;
            }
        }
        public long RowId {
            get {
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return rowId;
            }
        }
        /// <summary>
        /// Returns rankingName. That field is kept out of the field list and is restored from the
        /// key in BuildFieldFrom_INTERNAL.
        /// </summary>
        public string Key_INTERNAL {
            get {
                return rankingName;
            }
        }
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor) {
            this.accessor = (ITableAccessorForRow<SeasonRecordRow>)accessor;
        }
        /// <summary>
        /// Throws InvalidOperationException when no accessor is registered. That includes rows made
        /// by CreateDummyFromLog or by a constructor until the engine calls
        /// RegisterTableAccessor_INTERNAL.
        /// </summary>
        public void MarkAsChanged(string changeReason) {
            if (accessor == null)
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            accessor.MarkAsChanged(this, changeReason);
        }
        public void Delete(string deleteReason) {
            if (accessor == null)
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            accessor.Delete(this, deleteReason);
        }
        void IRow.RegisterToDocument_INTERNAL(long docId, long rowId) {
            Assert.IsTrue(docId > 0);
            this.docId = docId;
            this.rowId = rowId;
        }
        void BuildFieldFrom_INTERNAL(string key, FieldListReader reader) {
            // The key is applied before the null-reader check. A call with a null reader still
            // sets rankingName but leaves every other field as it was.
            rankingName = key;
            if (reader == null)
                return;
            score_deprecated = reader.GetStructOrThrow<int>(0);
            count = reader.GetStructOrThrow<int>(1);
            win = reader.GetStructOrThrow<int>(2);
            lose = reader.GetStructOrThrow<int>(3);
            concede = reader.GetStructOrThrow<int>(4);
            // These are defaulted reads. When slot 5, 6 or 8 yields no value, the list falls back
            // to "[]" (empty), lastWin to false and tierScore to 0. For example, stored data
            // without slot 8 loads with tierScore 0.
            recentMatchUserIds = ListField<long>.FromRawValue(reader.GetClassOrDefault<string>(5, "[]"));
            lastWin = reader.GetStructOrDefault<bool>(6, false);
            tier = reader.GetClassOrThrow<string>(7);
            tierScore = reader.GetStructOrDefault<int>(8, 0);
            // promoteRewardTier and rewarded are read as nullable, so null survives the round
            // trip. tier at slot 7 uses an OrThrow read with no fallback.
            promoteRewardTier = reader.GetNullableClass<string>(9);
            rewarded = reader.GetNullableStruct<bool>(10);
        }
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader) {
            var thisAsIRow = this as IRow;
            thisAsIRow.RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }
        /// <summary>
        /// Slot order must stay aligned with BuildFieldFrom_INTERNAL and GetFieldInfo. rankingName
        /// is left out because it travels as the key.
        /// </summary>
        object[] IRow.ExportFieldList_INTERNAL() {
            object[] fieldList = new object[11];
            fieldList[0] = score_deprecated;
            fieldList[1] = count;
            fieldList[2] = win;
            fieldList[3] = lose;
            fieldList[4] = concede;
            Assert.IsNotNull(recentMatchUserIds, "recentMatchUserIds: null이어서는 안 되는 타입입니다.");
            // The list is stored as its raw string, which is the form ListField<long>.FromRawValue
            // parses back.
            fieldList[5] = recentMatchUserIds.RawValue;
            fieldList[6] = lastWin;
            Assert.IsNotNull(tier, "tier: null이어서는 안 되는 타입입니다.");
            fieldList[7] = tier;
            fieldList[8] = tierScore;
            // Nullable fields are written as they are, so slots 9 and 10 may hold null.
            fieldList[9] = promoteRewardTier;
            fieldList[10] = rewarded;
            return fieldList;
        }
        /// <summary>
        /// Rebuilds a detached row from a log entry. rowId and the key are set, but docId stays -1,
        /// so DocId and RowId assert, and no accessor is attached.
        /// </summary>
        public static SeasonRecordRow CreateDummyFromLog(long rowId, string key, FieldListReader reader) {
            var ret = new SeasonRecordRow();
            ret.rowId = rowId;
            ret.BuildFieldFrom_INTERNAL(key, reader);
            return ret;
        }
        /// <summary>
        /// The defaults given for slots 5, 6 and 8 match the fallbacks used in
        /// BuildFieldFrom_INTERNAL. Any index outside 0-10 throws ArgumentException.
        /// </summary>
        public static DBFieldInfo GetFieldInfo(int index) {
            switch (index) {
                case 0:
                    {
                        return new DBFieldInfo("score_deprecated", typeof(int));
                    }
                case 1:
                    {
                        return new DBFieldInfo("count", typeof(int));
                    }
                case 2:
                    {
                        return new DBFieldInfo("win", typeof(int));
                    }
                case 3:
                    {
                        return new DBFieldInfo("lose", typeof(int));
                    }
                case 4:
                    {
                        return new DBFieldInfo("concede", typeof(int));
                    }
                case 5:
                    {
                        return new DBFieldInfo("recentMatchUserIds", typeof(ListField<long>), ListField<long>.FromRawValue("[]"));
                    }
                case 6:
                    {
                        return new DBFieldInfo("lastWin", typeof(bool), false);
                    }
                case 7:
                    {
                        return new DBFieldInfo("tier", typeof(string));
                    }
                case 8:
                    {
                        return new DBFieldInfo("tierScore", typeof(int), 0);
                    }
                case 9:
                    {
                        return new DBFieldInfo("promoteRewardTier", typeof(string));
                    }
                case 10:
                    {
                        return new DBFieldInfo("rewarded", typeof(bool?));
                    }
            }
            throw new System.ArgumentException();
        }
    }
}
