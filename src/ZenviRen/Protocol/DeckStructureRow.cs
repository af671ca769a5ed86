using System;
using System.Runtime.CompilerServices;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// 테이블 : DeckStructure
	/// 
	/// 사용자가 가진 덱 구조 정보.
	/// </summary>
	public class DeckStructureRow : IDocumentSingularRow
	{
		// DO NOT MODIFY MANUALLY! (BEGIN 1)
		/// <summary>
		/// 필드 : deckIds (String)
		/// </summary>
		public string deckIds;
		
		/// <summary>
		/// 필드 : defaultDeckId (Long)
		/// </summary>
		public long defaultDeckId;
		// DO NOT MODIFY MANUALLY! (END 1)
		
		// DO NOT MODIFY MANUALLY! (BEGIN 3)
		private long docId = -1;
		private long rowId = -1;
		private ITableAccessorForRow<DeckStructureRow> accessor;
		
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
		/// 
		/// 이 문서는 단수 타입의 문서여서, 항상 String.Empty이다.
		/// </summary>
		public string Key_INTERNAL 
		{
			// Always empty, because the document holds at most one DeckStructure row.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return string.Empty; }
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			this.accessor = (ITableAccessorForRow<DeckStructureRow>)accessor;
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
			// A docId of 0 or less fails here, even though the DocId getter accepts 0.
			Assert.IsTrue(docId > 0);
			
			this.docId = docId;
			this.rowId = rowId;
		}
		
		// DO NOT MODIFY MANUALLY! (BEGIN 4)
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
		{
			if (reader != null)
			{
				// Index 0 is deckIds and index 1 is defaultDeckId. This must match the export and
				// GetFieldInfo.
				deckIds = reader.GetClassOrThrow<string>(0);
				defaultDeckId = reader.GetStructOrThrow<long>(1);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
		{
			// A singular table holds one row per document, and its key must be string.Empty,
			// matching Key_INTERNAL.
			Assert.IsTrue(key == string.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");
			((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
			this.BuildFieldFrom_INTERNAL(key, reader);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		object[] IRow.ExportFieldList_INTERNAL()
		{
			object[] result;
			result = new object[2];
			// Only deckIds is checked for null. defaultDeckId is a long and defaults to 0 if it
			// was never set.
			Assert.IsNotNull(deckIds, "deckIds: null이어서는 안 되는 타입입니다.");
			result[0] = deckIds;
			result[1] = defaultDeckId;
			
			return result;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DeckStructureRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			DeckStructureRow newRow;
			newRow = new DeckStructureRow();
			// Unlike BuildFrom_INTERNAL, this path does not check that the key is empty, and
			// BuildFieldFrom_INTERNAL ignores the key.
			newRow.BuildFieldFrom_INTERNAL(key, reader);
			newRow.rowId = rowId;
			
			return newRow;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			switch (index)
			{
				// Any index other than 0 or 1 throws ArgumentException.
				case 0: return new DBFieldInfo("deckIds", typeof(string));
				case 1: return new DBFieldInfo("defaultDeckId", typeof(long));
				default:
					throw new ArgumentException();
			}
		}
		// DO NOT MODIFY MANUALLY! (END 4)
	}

}
