using System;
using System.Runtime.CompilerServices;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// 테이블 : Deck
	/// 사용자의 덱.
	/// </summary>
	public class DeckRow : IDocumentRow<NoKey>
	{
		// DO NOT MODIFY MANUALLY! (BEGIN 1)
		/// <summary>
		/// 필드 : deckName (String)
		/// </summary>
		public string deckName;
		
		/// <summary>
		/// 필드 : leaderCard (LeaderName)
		/// </summary>
		public LeaderName leaderCard;
		
		/// <summary>
		/// 필드 : cards (String)
		/// </summary>
		public string cards;
		// DO NOT MODIFY MANUALLY! (END 1)
		
		// DO NOT MODIFY MANUALLY! (BEGIN 3)
		private long docId = -1;
		private long rowId = -1;
		private ITableAccessorForRow<DeckRow> accessor;
		
		/// <summary>
		/// Row가 존재하는 문서의 식별자
		/// 
		/// 참고: 이 Row가 아직 테이블에 Add되지 않은 경우 사용할 수 없고, 예외가 발생한다.
		/// </summary>
		public long DocId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
				return docId;
			}
		}
		
		/// <summary>
		/// Row가 저장된 DB 테이블에서의 고유 식별자
		/// 
		/// 참고: 이 Row가 아직 테이블에 Add되지 않은 경우 사용할 수 없고, 예외가 발생한다.
		/// </summary>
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
		/// Row의 Key를 문자열로 저장하여 리턴한다.
		/// 
		/// 이 값은 DB로그에 Key를 기록할 때 사용된다.
		/// </summary>
		public string Key_INTERNAL 
		{
			// Deck rows have no key (NoKey), so null is returned instead of a key string, and
			// BuildFieldFrom_INTERNAL ignores the key argument.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return null; }
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			this.accessor = (ITableAccessorForRow<DeckRow>)accessor;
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
		
		// DO NOT MODIFY MANUALLY! (BEGIN 4)
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
		{
			// With a null reader, deckName and cards stay null. ExportFieldList_INTERNAL asserts
			// against that, so they must be assigned before the row is exported.
			if (reader != null)
			{
				deckName = reader.GetClassOrThrow<string>(0);
				// leaderCard is stored as the raw string of the enum and converted back through
				// EnumImpl. Index 1 must stay in step with the export.
				leaderCard = EnumImpl<LeaderName>.FromRawValue(reader.GetClassOrThrow<string>(1));
				cards = reader.GetClassOrThrow<string>(2);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
		{
			((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
			this.BuildFieldFrom_INTERNAL(key, reader);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		object[] IRow.ExportFieldList_INTERNAL()
		{
			object[] result;
			result = new object[3];
			// All three fields are required when the row is written, so a freshly constructed
			// DeckRow must have deckName and cards set first.
			Assert.IsNotNull(deckName, "deckName: null이어서는 안 되는 타입입니다.");
			result[0] = deckName;
			Assert.IsNotNull(leaderCard, "leaderCard: null이어서는 안 되는 타입입니다.");
			// The enum is written as its RawValue so that the reader can read it as a string at
			// index 1.
			result[1] = leaderCard.RawValue;
			Assert.IsNotNull(cards, "cards: null이어서는 안 되는 타입입니다.");
			result[2] = cards;
			
			return result;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DeckRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			DeckRow newRow;
			newRow = new DeckRow();
			// The key is not used for this table, so any value passed here is ignored.
			newRow.BuildFieldFrom_INTERNAL(key, reader);
			newRow.rowId = rowId;
			
			return newRow;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			switch (index)
			{
				// The index order is deckName, leaderCard, cards, the same order used in the
				// reader and the export.
				case 0: return new DBFieldInfo("deckName", typeof(string));
				case 1: return new DBFieldInfo("leaderCard", typeof(LeaderName));
				case 2: return new DBFieldInfo("cards", typeof(string));
				default:
					throw new ArgumentException();
			}
		}
		// DO NOT MODIFY MANUALLY! (END 4)
	}

}
