/*
 * Holds one card entry of a document table, keyed by the CardName enum, with level, extra and two
 * timestamps. The engine registers a table accessor on the row. It then calls BuildFrom_INTERNAL,
 * which stores the document and row ids and reads the fields by position from a FieldListReader.
 * ExportFieldList_INTERNAL writes the fields back in the same order, 0 to 3, and GetFieldInfo
 * describes each position. MarkAsChanged and Delete only forward to the accessor and throw
 * InvalidOperationException while none is registered.
 */
using System;
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;
namespace ZenviRen.Protocol
{
	public class CardRow : IDocumentRow<CardName>
	{
		public int level;
		public int extra;
		public Timestamp firstCreatedAt;
		public Timestamp lastUpdatedAt;
		/// <summary>
		/// cardName is the row key: Key_INTERNAL returns its ToString and BuildFieldFrom_INTERNAL
		/// rebuilds it from the key string, so it is not in the exported field list.
		/// </summary>
		public CardName cardName;
		// DB에 의하여 설정되는 필드
		private long docId = 0;
		private long rowId = 0;
		/// <summary>
		/// Set only by RegisterTableAccessor_INTERNAL; rows made by CreateDummyFromLog never get
		/// one, so MarkAsChanged and Delete throw on them.
		/// </summary>
		private ITableAccessorForRow<CardRow> accessor;
		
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
			get { return cardName.ToString(); } 
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			// The cast throws InvalidCastException if the engine passes an accessor for a
			// different row type.
			this.accessor = (ITableAccessorForRow<CardRow>)accessor;
		}
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MarkAsChanged(String changeReason)
		{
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
			// Only a positive docId is accepted; rowId is stored without any check.
			Assert.IsTrue(docId > 0, null);
			this.docId = docId; this.rowId = rowId;
		}
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
		{
			cardName = (EnumImpl<CardName>.FromRawValue(key));
			// The key is applied even with a null reader; in that case level, extra and both
			// timestamps keep their defaults.
			if (reader != null)
			{
				level = (reader.GetStructOrThrow<int>(0));
				extra = (reader.GetStructOrThrow<int>(1));
				firstCreatedAt = (Timestamp.FromRawValue(reader.GetStructOrThrow<long>(2)));
				// Fields 0 to 2 are read with GetStructOrThrow and have no fallback. Field 3 falls
				// back to the raw value 1167577200, the same default GetFieldInfo declares for
				// lastUpdatedAt, so a list without a fourth entry still loads.
				lastUpdatedAt = (Timestamp.FromRawValue(reader.GetStructOrDefault<long>(3, 1167577200)));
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
			// Timestamps are exported as raw long values, the same form BuildFieldFrom_INTERNAL
			// turns back into Timestamp with FromRawValue.
			var fieldList = new object[4];
			fieldList[0] = level;
			fieldList[1] = extra;
			fieldList[2] = firstCreatedAt.RawValue;
			fieldList[3] = lastUpdatedAt.RawValue;
			return fieldList;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static CardRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			var newRow = new CardRow();
			// Only rowId is set: docId keeps its initial value and no accessor is attached, so the
			// dummy cannot be changed or deleted through its own methods.
			newRow.rowId = rowId;
			newRow.BuildFieldFrom_INTERNAL(key, reader);
			return newRow;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			// Each index equals a position in ExportFieldList_INTERNAL; any index outside 0 to 3
			// throws ArgumentException.
			switch (index)
			{
				case 0: return new DBFieldInfo("level", typeof(int));
				case 1: return new DBFieldInfo("extra", typeof(int));
				case 2: return new DBFieldInfo("firstCreatedAt", typeof(Timestamp));
				case 3: return new DBFieldInfo("lastUpdatedAt", typeof(Timestamp), Timestamp.FromRawValue(1167577200));
				default: throw new ArgumentException();
			}
		}
	}
}
