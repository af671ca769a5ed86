using System;
using System.Runtime.CompilerServices;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
	/// <summary>
	/// 테이블 : Leader
	/// 
	/// 리더 정보.
	/// </summary>
	public class LeaderRow : IDocumentRow<LeaderName>
	{
		// DO NOT MODIFY MANUALLY! (BEGIN 1)
		/// <summary>
		/// 필드 : leaderName (LeaderName)
		/// </summary>
		public LeaderName leaderName;
		// DO NOT MODIFY MANUALLY! (END 1)
		
		// DO NOT MODIFY MANUALLY! (BEGIN 3)
		private long docId = -1;
		private long rowId = -1;
		private ITableAccessorForRow<LeaderRow> accessor;
		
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
			get { return leaderName.ToString(); }
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			// The cast throws if the accessor belongs to a table of a different row type.
			this.accessor = (ITableAccessorForRow<LeaderRow>)accessor;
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
			// The leader name exists only in the key. This table has no other fields, so nothing
			// is read from reader.
			leaderName = EnumImpl<LeaderName>.FromRawValue(key);
			if (reader != null)
			{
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
			// The field list is always empty because all of the row's state is carried by the key.
			result = new object[0];
			
			return result;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static LeaderRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			LeaderRow newRow;
			newRow = new LeaderRow();
			newRow.BuildFieldFrom_INTERNAL(key, reader);
			// As with other dummy rows, docId stays -1 and no accessor is attached, so this row
			// cannot be changed or deleted.
			newRow.rowId = rowId;
			
			return newRow;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			switch (index)
			{
				// The table has no fields, so every index, including 0, is rejected.
				default:
					throw new ArgumentException();
			}
		}
		// DO NOT MODIFY MANUALLY! (END 4)
	}

}
