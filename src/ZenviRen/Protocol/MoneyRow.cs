/*
 * Holds one money balance of a document, keyed by MoneyType, with separate free and cash amounts.
 * The engine registers a table accessor and then calls BuildFrom_INTERNAL. That call stores the
 * ids, rebuilds the type from the key string and reads free and cash by position.
 * ExportFieldList_INTERNAL returns the two amounts in that same order, and GetFieldInfo describes
 * them. MarkAsChanged and Delete forward to the accessor and throw if none is set.
 */
using System;
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;
namespace ZenviRen.Protocol
{
	public class MoneyRow : IDocumentRow<MoneyType>
	{
		public int free;
		public int cash;
		/// <summary>
		/// Used as the key through Key_INTERNAL rather than as an exported field, so a balance is
		/// stored as the key string plus the pair free and cash.
		/// </summary>
		public MoneyType type;
		// DB에 의하여 설정되는 필드
		private long docId = 0;
		private long rowId = 0;
		private ITableAccessorForRow<MoneyRow> accessor;
		
		public long DocId { 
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
		
		public string Key_INTERNAL { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return type.ToString(); } 
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			this.accessor = (ITableAccessorForRow<MoneyRow>)accessor;
		}
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MarkAsChanged(String changeReason)
		{
			// The accessor is attached only by RegisterTableAccessor_INTERNAL; a dummy from
			// CreateDummyFromLog never has one.
			if (accessor == null) throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
			accessor.MarkAsChanged(this, changeReason);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Delete(String deleteReason)
		{
			if (accessor == null) throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
			accessor.Delete(this, deleteReason);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
		{
			Assert.IsTrue(docId > 0, null);
			this.docId = docId; this.rowId = rowId;
		}
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
		{
			// The type is rebuilt from the key even when reader is null.
			type = (EnumImpl<MoneyType>.FromRawValue(key));
			if (reader != null)
			{
				// Both amounts are read with GetStructOrThrow and no fallback, and GetFieldInfo
				// declares no default for either.
				free = (reader.GetStructOrThrow<int>(0));
				cash = (reader.GetStructOrThrow<int>(1));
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
			// The list has only two entries, because type travels as the key and not in this list.
			var fieldList = new object[2];
			fieldList[0] = free;
			fieldList[1] = cash;
			return fieldList;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MoneyRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			var newRow = new MoneyRow();
			newRow.rowId = rowId;
			newRow.BuildFieldFrom_INTERNAL(key, reader);
			return newRow;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			// Only indexes 0 and 1 exist, matching the export order; any other index throws
			// ArgumentException.
			switch (index)
			{
				case 0: return new DBFieldInfo("free", typeof(int));
				case 1: return new DBFieldInfo("cash", typeof(int));
				default: throw new ArgumentException();
			}
		}
	}
}
