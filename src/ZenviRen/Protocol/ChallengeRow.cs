/*
 * Holds the single challenge row of a document: a ranking name, a deck index, and the opponent's
 * id and name, with no key of its own. It follows the same cycle as the keyed rows.
 * BuildFrom_INTERNAL or RegisterToDocument_INTERNAL sets the ids, and
 * RegisterTableAccessor_INTERNAL attaches the accessor that MarkAsChanged and Delete need.
 * ExportFieldList_INTERNAL writes the four fields in the slot order that GetFieldInfo describes.
 */
using EvtaRel;
using System;
using SilvervineServerEngine;
using System.Runtime.CompilerServices;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// As a singular row, its key is always string.Empty, and BuildFrom_INTERNAL asserts that on
	/// load.
	/// </summary>
	public class ChallengeRow : IDocumentSingularRow
	{
		public string rankingName;
		public int deckIndex;
		public long opponentUserId;
		public string opponentUserName;
		private long docId;
		private long rowId;
		private ITableAccessorForRow<ChallengeRow> accessor;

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
		public string Key_INTERNAL
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return string.Empty; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			// The cast throws InvalidCastException if the accessor was built for a different row
			// type.
			this.accessor = (ITableAccessorForRow<ChallengeRow>)accessor;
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
			// The key is checked before ids are registered or fields are read, and any non-empty
			// key fails this assert.
			Assert.IsTrue(key == string.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");
			((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
			BuildFieldFrom_INTERNAL(key, reader);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
		{
			// The key is not used here, and a null reader leaves all four fields unchanged.
			if (reader != null)
			{
				this.rankingName = reader.GetClassOrThrow<string>(0);
				this.deckIndex = reader.GetStructOrThrow<int>(1);
				this.opponentUserId = reader.GetStructOrThrow<long>(2);
				this.opponentUserName = reader.GetClassOrThrow<string>(3);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		object[] IRow.ExportFieldList_INTERNAL()
		{
			// Both string fields are asserted non-null, while deckIndex and opponentUserId are
			// value types and need no check; the slot order matches GetFieldInfo and the reader
			// indexes.
			var reval = new object[4];
			Assert.IsNotNull(rankingName, "rankingName: null이어서는 안 되는 타입입니다.");
			reval[0] = rankingName;
			reval[1] = deckIndex;
			reval[2] = opponentUserId;
			Assert.IsNotNull(opponentUserName, "opponentUserName: null이어서는 안 되는 타입입니다.");
			reval[3] = opponentUserName;
			return reval;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ChallengeRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			var reval = new ChallengeRow();
			// Only rowId is set on the dummy, and with no accessor, MarkAsChanged and Delete on it
			// throw InvalidOperationException.
			reval.rowId = rowId;
			reval.BuildFieldFrom_INTERNAL(key, reader);
			return reval;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			// Indexes 0 to 3 match the reader and export slots; any other index throws
			// ArgumentException.
			switch (index)
			{
				case 0:
					return new DBFieldInfo("rankingName", typeof(string));
				case 1:
					return new DBFieldInfo("deckIndex", typeof(int));
				case 2:
					return new DBFieldInfo("opponentUserId", typeof(long));
				case 3:
					return new DBFieldInfo("opponentUserName", typeof(string));
				default:
					throw new ArgumentException();
			}
		}
	}
}
