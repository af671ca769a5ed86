/*
 * Holds the single, keyless level and experience row of a document, made up of level, exp and an
 * optional requiredExp. Its key is always String.Empty, and BuildFrom_INTERNAL asserts this before
 * it registers the ids and reads the three positional fields. Level and exp have fallbacks, 1 and
 * 0, which match the field initializers and the defaults in GetFieldInfo. Change and delete
 * requests go through the table accessor the engine registers.
 */
using System;
using System.Runtime.CompilerServices;
using SilvervineServerEngine;
namespace ZenviRen.Protocol
{
	public partial class LevelAndExpRow : IDocumentSingularRow
	{
		// 생성자를 통해서 외부에서 초기화되는 필드
		public int level = 1;
		public int exp;
		/// <summary>
		/// Null means no value; it is exported as a null entry at position 2 and declared as int?
		/// in GetFieldInfo.
		/// </summary>
		public int? requiredExp;
		// DB에 의하여 설정되는 필드
		private long docId = -1;
		/// <summary>
		/// Holds long.MinValue until a row id is assigned by registration or by CreateDummyFromLog.
		/// </summary>
		private long rowId = -9223372036854775808;
		private ITableAccessorForRow<LevelAndExpRow> accessor;
		
		/// <summary>
		/// Leaves level at 1 and exp at 0, the same values BuildFieldFrom_INTERNAL falls back to
		/// when those fields are missing.
		/// </summary>
		public LevelAndExpRow() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public LevelAndExpRow(int level, int exp, int? requiredExp)
		{
			this.level = level;
			this.exp = exp;
			this.requiredExp = requiredExp;
		}
		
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
		
		/// <summary>
		/// The key is always empty, never derived from a field; BuildFrom_INTERNAL asserts the same
		/// value on load.
		/// </summary>
		public string Key_INTERNAL { 
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return String.Empty; } 
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			this.accessor = (ITableAccessorForRow<LevelAndExpRow>)accessor;
		}
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MarkAsChanged(String changeReason)
		{
			// Throws until the engine has called RegisterTableAccessor_INTERNAL; after that the
			// accessor records the change together with its reason.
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
			// The key is ignored here. With a null reader, the constructor or initializer values
			// stay. For example, a stored list holding only level 5 loads as level 5 and exp 0.
			if (reader != null)
			{
				level = reader.GetStructOrDefault<int>(0, 1);
				exp = reader.GetStructOrDefault<int>(1, 0);
				requiredExp = reader.GetNullableStruct<int>(2);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
		{
			// The check runs before any id or field is set.
			Assert.IsTrue(key == string.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");
			((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
			this.BuildFieldFrom_INTERNAL(key, reader);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		object[] IRow.ExportFieldList_INTERNAL()
		{
			// The order is 0 level, 1 exp, 2 requiredExp, and it must match
			// BuildFieldFrom_INTERNAL and GetFieldInfo.
			var fieldList = new object[3];
			fieldList[0] = level;
			fieldList[1] = exp;
			fieldList[2] = requiredExp;
			return fieldList;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static LevelAndExpRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			var newRow = new LevelAndExpRow();
			// docId stays -1 and no accessor is attached, so DocId and RowId assert on the dummy,
			// and MarkAsChanged and Delete throw.
			newRow.rowId = rowId;
			newRow.BuildFieldFrom_INTERNAL(key, reader);
			return newRow;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			switch (index)
			{
				// The extra argument matches the fallback used in BuildFieldFrom_INTERNAL: 1 for
				// level and 0 for exp. requiredExp has none.
				case 0: return new DBFieldInfo("level", typeof(int), 1);
				case 1: return new DBFieldInfo("exp", typeof(int), 0);
				case 2: return new DBFieldInfo("requiredExp", typeof(int?));
				default: throw new ArgumentException();
			}
		}
	}
}
