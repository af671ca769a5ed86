/*
 * Holds one player's season record for a ranking, keyed by the ranking name, with match counts,
 * tier, streaks, reward state and recent opponents. The ranking name travels as the row key rather
 * than as a field, so the thirteen-slot field list starts at count. Loading goes through
 * BuildFrom_INTERNAL, which registers the ids and then fills the fields, and saving goes through
 * ExportFieldList_INTERNAL. GetFieldInfo describes the same slots, including defaults for the
 * slots read with a fallback.
 */
using EvtaRel;
using System;
using SilvervineServerEngine;
using System.Runtime.CompilerServices;

namespace ZenviRen.Protocol
{
	public partial class ChallengeSeasonRecordRow : IDocumentRow<string>
	{
		public int count;
		public int win;
		public int lose;
		public int concede;
		public string tier;
		public int tierScore;
		public bool rewarded;
		public int? finalRank;
		public Timestamp lastDate;
		public int winningStreak;
		public int highestWinningStreak;
		public string promoteRewardTier;
		public string rankingName;
		private ITableAccessorForRow<ChallengeSeasonRecordRow> accessor;
		/// <summary>
		/// Starts as an empty list parsed from "[]", so a row built with the parameterless
		/// constructor has an empty list rather than null.
		/// </summary>
		public ListField<long> recentMatchUserIds = ListField<long>.FromRawValue("[]");
		private long docId = -1;
		private long rowId = long.MinValue;

		public ChallengeSeasonRecordRow() { }

		/// <summary>
		/// The parameters come in a different order from the field slots, with the key,
		/// rankingName, first and recentMatchUserIds before tier.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ChallengeSeasonRecordRow(string rankingName, int count, int win, int lose, int concede, ListField<long> recentMatchUserIds, string tier, int tierScore, bool rewarded, int? finalRank, Timestamp lastDate, int winningStreak, int highestWinningStreak, string promoteRewardTier)
		{
			this.rankingName = rankingName;
			this.count = count;
			this.win = win;
			this.lose = lose;
			this.concede = concede;
			this.recentMatchUserIds = recentMatchUserIds;
			this.tier = tier;
			this.tierScore = tierScore;
			this.rewarded = rewarded;
			this.finalRank = finalRank;
			this.lastDate = lastDate;
			this.winningStreak = winningStreak;
			this.highestWinningStreak = highestWinningStreak;
			this.promoteRewardTier = promoteRewardTier;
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
		/// The key is rankingName, which BuildFieldFrom_INTERNAL restores from the key; it is not
		/// one of the exported fields.
		/// </summary>
		public string Key_INTERNAL
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.rankingName; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			this.accessor = (ITableAccessorForRow<ChallengeSeasonRecordRow>)accessor;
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
			Assert.IsTrue(docId > 0);
			this.docId = docId;
			this.rowId = rowId;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
		{
			((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
			BuildFieldFrom_INTERNAL(key, reader);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
		{
			// rankingName comes from the key, not from the reader, and is set even when reader is
			// null.
			this.rankingName = key;
			if (reader != null)
			{
				this.count = reader.GetStructOrThrow<int>(0);
				this.win = reader.GetStructOrThrow<int>(1);
				this.lose = reader.GetStructOrThrow<int>(2);
				this.concede = reader.GetStructOrThrow<int>(3);
				// Slots 4, 6, 10 and 11 are read with fallbacks ("[]" for the list, 0 for the
				// ints) that match the defaults in GetFieldInfo. For example, when slot 4 has no
				// value, recentMatchUserIds becomes an empty list.
				this.recentMatchUserIds = ListField<long>.FromRawValue(reader.GetClassOrDefault<string>(4, "[]"));
				this.tier = reader.GetClassOrThrow<string>(5);
				this.tierScore = reader.GetStructOrDefault<int>(6, 0);
				this.rewarded = reader.GetStructOrThrow<bool>(7);
				// finalRank and promoteRewardTier are nullable and may stay null, unlike the slots
				// read with the OrThrow getters.
				this.finalRank = reader.GetNullableStruct<int>(8);
				// lastDate is stored as its raw long and rebuilt through Timestamp.FromRawValue,
				// the inverse of lastDate.RawValue in the export.
				this.lastDate = Timestamp.FromRawValue(reader.GetStructOrThrow<long>(9));
				this.winningStreak = reader.GetStructOrDefault<int>(10, 0);
				this.highestWinningStreak = reader.GetStructOrDefault<int>(11, 0);
				this.promoteRewardTier = reader.GetNullableClass<string>(12);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		object[] IRow.ExportFieldList_INTERNAL()
		{
			// Slots must follow the same order as the reader indexes and GetFieldInfo, and
			// rankingName is left out because it is the key.
			var reval = new object[13];
			reval[0] = count;
			reval[1] = win;
			reval[2] = lose;
			reval[3] = concede;
			// The list is exported as its RawValue text, the form that FromRawValue parses on
			// load.
			Assert.IsNotNull(recentMatchUserIds, "recentMatchUserIds: null이어서는 안 되는 타입입니다.");
			reval[4] = recentMatchUserIds.RawValue;
			Assert.IsNotNull(tier, "tier: null이어서는 안 되는 타입입니다.");
			reval[5] = tier;
			reval[6] = tierScore;
			reval[7] = rewarded;
			// finalRank and promoteRewardTier may be written as null; only the list and tier are
			// asserted non-null.
			reval[8] = finalRank;
			reval[9] = lastDate.RawValue;
			reval[10] = winningStreak;
			reval[11] = highestWinningStreak;
			reval[12] = promoteRewardTier;
			return reval;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChallengeSeasonRecordRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			var reval = new ChallengeSeasonRecordRow();
			// The dummy has a rowId and fields but keeps docId at -1 and has no accessor, so it
			// cannot be changed or deleted through MarkAsChanged or Delete.
			reval.rowId = rowId;
			reval.BuildFieldFrom_INTERNAL(key, reader);
			return reval;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			switch (index)
			{
				case 0:
					return new DBFieldInfo("count", typeof(int));
				case 1:
					return new DBFieldInfo("win", typeof(int));
				case 2:
					return new DBFieldInfo("lose", typeof(int));
				case 3:
					return new DBFieldInfo("concede", typeof(int));
				case 4:
					// This default is the same empty list used as the field initializer and as the
					// reader fallback.
					return new DBFieldInfo("recentMatchUserIds", typeof(EvtaRel.ListField<long>), EvtaRel.ListField<long>.FromRawValue("[]"));
				case 5:
					return new DBFieldInfo("tier", typeof(string));
				case 6:
					return new DBFieldInfo("tierScore", typeof(int), 0);
				case 7:
					return new DBFieldInfo("rewarded", typeof(bool));
				case 8:
					return new DBFieldInfo("finalRank", typeof(int?));
				case 9:
					return new DBFieldInfo("lastDate", typeof(Timestamp));
				case 10:
					return new DBFieldInfo("winningStreak", typeof(int), 0);
				case 11:
					return new DBFieldInfo("highestWinningStreak", typeof(int), 0);
				case 12:
					return new DBFieldInfo("promoteRewardTier", typeof(string));
				default:
					// Indexes outside 0 to 12 throw ArgumentException.
					throw new ArgumentException();
			}
		}
	}
}
