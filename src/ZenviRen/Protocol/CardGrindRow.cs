using System;
using System.Runtime.CompilerServices;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// 테이블 : CardGrind
	/// 
	/// 카드연마(Card Grind) 정보.
	/// </summary>
	public class CardGrindRow : IDocumentRow<CardName>
	{
		// DO NOT MODIFY MANUALLY! (BEGIN 1)
		/// <summary>
		/// 필드 : count (int)
		/// </summary>
		public int count;
		
		/// <summary>
		/// 필드 : endTime (Timestamp)
		/// 
		/// 연마가 최종 종료되는 시간.
		/// </summary>
		public Timestamp endTime;
		
		/// <summary>
		/// 필드 : cardName (CardName)
		/// </summary>
		public CardName cardName;
		// DO NOT MODIFY MANUALLY! (END 1)
		
		// DO NOT MODIFY MANUALLY! (BEGIN 3)
		private long docId = -1;
		private long rowId = -1;
		private ITableAccessorForRow<CardGrindRow> accessor;
		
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
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return cardName.ToString(); }
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			this.accessor = (ITableAccessorForRow<CardGrindRow>)accessor;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MarkAsChanged(string changeReason)
		{
			// A row that never went through RegisterTableAccessor_INTERNAL has no transaction, so
			// this throws rather than silently losing the change.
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
			// docId must be positive here, while the getters only check >= 0. The -1 default marks
			// a row that has not been added yet.
			Assert.IsTrue(docId > 0);
			
			this.docId = docId;
			this.rowId = rowId;
		}
		
		// DO NOT MODIFY MANUALLY! (BEGIN 4)
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
		{
			// cardName is read from the key, not the field list, so it is set even when reader is
			// null and a key-only row still knows its card.
			cardName = EnumImpl<CardName>.FromRawValue(key);
			if (reader != null)
			{
				// The field indexes must match ExportFieldList_INTERNAL and GetFieldInfo: 0 is
				// count and 1 is endTime. Reordering one without the others mixes up stored
				// values.
				count = reader.GetStructOrThrow<int>(0);
				// endTime is stored as its raw long, and Timestamp.FromRawValue turns the RawValue
				// written by the export back into a Timestamp.
				endTime = Timestamp.FromRawValue(reader.GetStructOrThrow<long>(1));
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
			result = new object[2];
			result[0] = count;
			// This is written as the raw long so that GetStructOrThrow<long>(1) can read it back.
			result[1] = endTime.RawValue;
			
			return result;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static CardGrindRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			CardGrindRow newRow;
			newRow = new CardGrindRow();
			newRow.BuildFieldFrom_INTERNAL(key, reader);
			// A dummy row built from the log gets a rowId, but docId stays -1 and accessor stays
			// null. DocId therefore asserts, and MarkAsChanged and Delete throw.
			newRow.rowId = rowId;
			
			return newRow;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			switch (index)
			{
				// The cases follow the export order; any other index throws ArgumentException.
				case 0: return new DBFieldInfo("count", typeof(int));
				case 1: return new DBFieldInfo("endTime", typeof(Timestamp));
				default:
					throw new ArgumentException();
			}
		}
		// DO NOT MODIFY MANUALLY! (END 4)
	}

}
