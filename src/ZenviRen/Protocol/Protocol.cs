/*
 * Defines four row classes for the engine's document tables. Two are keyed by a string, one by a
 * CardName enum value, and PlayerPrefsRow is a singular row whose key is always empty. Each class
 * has the same lifecycle. The engine links the row to a transaction through
 * RegisterTableAccessor_INTERNAL, then fills it through BuildFrom_INTERNAL, which records docId
 * and rowId and reads the fields from a FieldListReader. Edits are reported back through
 * MarkAsChanged or Delete. ExportFieldList_INTERNAL and GetFieldInfo describe the non-key fields
 * by position, and the key travels separately through Key_INTERNAL.
 */
using ZenviRen;
using EvtaRel;
using SilvervineServerEngine;
using System;

namespace ZenviRen.Protocol
{
	// IRow는 데이터베이스의 행(Row)에 해당하는 클래스를 만들 때 사용하는, 슬라이버파인 서버 엔진의 내부 인터페이스
	// IDocumentRow는 키를 가진 행을 구현할 때 사용하며, T는 C#으로 정의된 enum이나 class를 사용해야 함
	public class StoryHistoryRow : IDocumentRow<string>
	{
		/// <summary>
		/// The three flags hold positions 0, 1 and 2 in the reader, in ExportFieldList_INTERNAL and
		/// in GetFieldInfo. Adding or reordering a flag means changing all three places together,
		/// or values load into the wrong field.
		/// </summary>
		public bool star1;
		public bool star2;
		public bool star3;
		
		/// <summary>
		/// The row key. It is not in the exported field list; it is returned by Key_INTERNAL and
		/// restored from the key argument of BuildFieldFrom_INTERNAL.
		/// </summary>
		public string stageId;

		/// <summary>
		/// RegisterToDocument_INTERNAL sets docId and rowId together. CreateDummyFromLog sets only
		/// rowId.
		/// </summary>
		private long docId;
		private long rowId;

		/// <summary>
		/// Set by RegisterTableAccessor_INTERNAL. While it is null, MarkAsChanged and Delete throw
		/// InvalidOperationException instead of recording anything.
		/// </summary>
		private ITableAccessorForRow<StoryHistoryRow> accessor;

		public long DocId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
				return this.docId;
			}
		}

		public long RowId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// This checks docId rather than rowId, because both ids are assigned in the same
				// call to RegisterToDocument_INTERNAL.
				Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
				return this.rowId;
			}
		}

		public string Key_INTERNAL
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.stageId; // 컴포지트 키의 경우 적당한 문자열 형식으로 리턴해야 함
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			// The cast throws InvalidCastException if the accessor passed in was built for a
			// different row type.
			this.accessor = (ITableAccessorForRow<StoryHistoryRow>)accessor;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void MarkAsChanged(string changeReason)
		{
			if (this.accessor == null)
			{
				throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
			}
			// The row stores nothing itself here; the accessor receives the row and the reason
			// string.
			this.accessor.MarkAsChanged(this, changeReason);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Delete(string deleteReason)
		{
			if (this.accessor == null)
			{
				throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
			}
			this.accessor.Delete(this, deleteReason);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
		{
			// Registration requires a positive docId; rowId is stored without any check.
			Assert.IsTrue(docId > 0);

			this.docId = docId;
			this.rowId = rowId;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
		{
			// 키 처리
			stageId = key;

			// With a null reader only the key is set, and the flags keep their current values,
			// which are false on a new instance.
			if (reader != null)
			{
				// Values are read by position, so each index must match the slot
				// ExportFieldList_INTERNAL writes for the same field.
				star1 = reader.GetStructOrThrow<bool>(0);
				star2 = reader.GetStructOrThrow<bool>(1);
				star3 = reader.GetStructOrThrow<bool>(2);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
		{
			((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
			// The ids are recorded first, then the key and fields, so the row is registered before
			// its content is filled.
			this.BuildFieldFrom_INTERNAL(key, reader);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		object[] IRow.ExportFieldList_INTERNAL()
		{
			// The array length equals the number of non-key fields. stageId is left out because
			// the key is supplied separately through Key_INTERNAL.
			object[] fieldList = new object[3];

			fieldList[0] = this.star1;
			fieldList[1] = this.star2;
			fieldList[2] = this.star3;
			
			return fieldList;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static StoryHistoryRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			StoryHistoryRow ret = new StoryHistoryRow();
			// Only rowId is set. docId stays at its default and accessor stays null, so the fields
			// can be read, but MarkAsChanged or Delete on this instance throws
			// InvalidOperationException.
			ret.rowId = rowId;
			ret.BuildFieldFrom_INTERNAL(key, reader);
			return ret;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			// Maps a field position to its column name and type. For example, GetFieldInfo(1)
			// gives star2 as bool, while 3 or -1 throws ArgumentException.
			switch (index)
			{
					case 0: return new DBFieldInfo("star1", typeof(bool));
					case 1: return new DBFieldInfo("star2", typeof(bool));
					case 2: return new DBFieldInfo("star3", typeof(bool));
				default: throw new ArgumentException();
			}
		}
	}

	// PlayerPrefsRow는 단수(Singular) 테이블의 행(Row)
	public class PlayerPrefsRow : IDocumentSingularRow
	{
			/// <summary>
			/// The only stored field, at position 0. It is read with GetNullableClass, so a loaded
			/// row may hold null here.
			/// </summary>
			public string data;

		private long docId;
		private long rowId;

		private ITableAccessorForRow<PlayerPrefsRow> accessor;

		public long DocId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
				return this.docId;
			}
		}

		public long RowId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
				return this.rowId;
			}
		}

		public string Key_INTERNAL
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// A singular row has no key of its own, and BuildFrom_INTERNAL asserts that the
				// incoming key is empty to match.
				return string.Empty;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			// The cast throws InvalidCastException if the accessor belongs to another row type.
			this.accessor = (ITableAccessorForRow<PlayerPrefsRow>)accessor;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void MarkAsChanged(string changeReason)
		{
			if (this.accessor == null)
			{
				throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
			}
			this.accessor.MarkAsChanged(this, changeReason);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Delete(string deleteReason)
		{
			if (this.accessor == null)
			{
				throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
			}
			this.accessor.Delete(this, deleteReason);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
		{
			// Same rule as the keyed rows: a positive docId is required, and rowId is not checked.
			Assert.IsTrue(docId > 0);

			this.docId = docId;
			this.rowId = rowId;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
		{
			// The key parameter is ignored because the key is fixed. A null reader leaves data
			// unchanged, which is null on a new instance.
			if (reader != null)
			{
				this.data = reader.GetNullableClass<string>(0);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
		{
			// 단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 함
			Assert.IsTrue(key == string.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");

			((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
			this.BuildFieldFrom_INTERNAL(key, reader);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		object[] IRow.ExportFieldList_INTERNAL()
		{
			// One slot, matching index 0 in the reader and in GetFieldInfo.
			object[] fieldList = new object[1];

			fieldList[0] = this.data;

			return fieldList;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static PlayerPrefsRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			PlayerPrefsRow ret = new PlayerPrefsRow();
			// The result has no accessor, so it can only be read; MarkAsChanged and Delete on it
			// throw.
			ret.rowId = rowId;
			ret.BuildFieldFrom_INTERNAL(key, reader);
			return ret;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			switch (index)
			{
					// Any index other than 0 throws ArgumentException.
					case 0: return new DBFieldInfo("data", typeof(string));
				default: throw new ArgumentException();
			}
		}
	}

	/// <summary>
	/// A row keyed by its name string that holds two int counters.
	/// </summary>
	public class ProgressRewardRow : IDocumentRow<string>
	{
		/// <summary>
		/// progress is at position 0 and lastReward at position 1, in both the reader and
		/// ExportFieldList_INTERNAL.
		/// </summary>
		public int progress;
		public int lastReward;

		/// <summary>
		/// The key. Key_INTERNAL returns it, and BuildFieldFrom_INTERNAL sets it from the key
		/// argument.
		/// </summary>
		public string name;

		private long docId;
		private long rowId;

		private ITableAccessorForRow<ProgressRewardRow> accessor;

		public long DocId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
				return this.docId;
			}
		}

		public long RowId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
				return this.rowId;
			}
		}

		public string Key_INTERNAL
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.name; // 컴포지트 키의 경우 적당한 문자열 형식으로 리턴해야 함
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			// The cast throws InvalidCastException on an accessor for another row type.
			this.accessor = (ITableAccessorForRow<ProgressRewardRow>)accessor;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void MarkAsChanged(string changeReason)
		{
			if (this.accessor == null)
			{
				throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
			}
			this.accessor.MarkAsChanged(this, changeReason);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Delete(string deleteReason)
		{
			if (this.accessor == null)
			{
				throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
			}
			this.accessor.Delete(this, deleteReason);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
		{
			// A positive docId is required; rowId is taken as given.
			Assert.IsTrue(docId > 0);

			this.docId = docId;
			this.rowId = rowId;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
		{
			// 키 처리
			this.name = key;

			// With a null reader only name is set, and both counters keep their values, which are
			// 0 on a new instance.
			if (reader != null)
			{
				this.progress = reader.GetStructOrThrow<int>(0);
				this.lastReward = reader.GetStructOrThrow<int>(1);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
		{
			((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
			this.BuildFieldFrom_INTERNAL(key, reader);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		object[] IRow.ExportFieldList_INTERNAL()
		{
			// Two slots for the two int fields. name stays out because it is the key.
			object[] fieldList = new object[2];

			fieldList[0] = this.progress;
			fieldList[1] = this.lastReward;

			return fieldList;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ProgressRewardRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			ProgressRewardRow ret = new ProgressRewardRow();
			// docId stays at its default and accessor stays null, so this instance is only for
			// reading.
			ret.rowId = rowId;
			ret.BuildFieldFrom_INTERNAL(key, reader);
			return ret;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			switch (index)
			{
				// For example, index 0 gives progress as int and index 1 gives lastReward as int;
				// 2 or more throws ArgumentException.
				case 0: return new DBFieldInfo("progress", typeof(int));
				case 1: return new DBFieldInfo("lastReward", typeof(int));
				default: throw new ArgumentException();
			}
		}
	}

	// SeenCardRow은 키를 가진 행을 구현할 때 사용하며, T는 EvtaRel 정의된 enum이나 class를 사용해야 함
	public class SeenCardRow : IDocumentRow<CardName> // CardName 인덱스
	{
		/// <summary>
		/// The key value. Key_INTERNAL turns it into a string with ToString, and
		/// BuildFieldFrom_INTERNAL parses it back with EnumImpl&lt;CardName&gt;.FromRawValue.
		/// </summary>
		public CardName cardName;

		private long docId;
		private long rowId;

		private ITableAccessorForRow<SeenCardRow> accessor;

		public long DocId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
				return this.docId;
			}
		}

		public long RowId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				Assert.IsTrue(this.docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
				return this.rowId;
			}
		}

		public string Key_INTERNAL
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return cardName.ToString(); // 컴포지트 키의 경우 적당한 문자열 형식으로 리턴해야 함
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			// The cast throws InvalidCastException on an accessor built for another row type.
			this.accessor = (ITableAccessorForRow<SeenCardRow>)accessor;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void MarkAsChanged(string changeReason)
		{
			if (this.accessor == null)
			{
				throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
			}
			this.accessor.MarkAsChanged(this, changeReason);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Delete(string deleteReason)
		{
			if (this.accessor == null)
			{
				throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
			}
			this.accessor.Delete(this, deleteReason);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
		{
			// A positive docId is required; rowId is not checked.
			Assert.IsTrue(docId > 0);

			this.docId = docId;
			this.rowId = rowId;
		}

		/// <summary>
		/// The reader is ignored because there are no fields to load. Only the key string is
		/// converted to a CardName.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
		{
			// 키 처리
			this.cardName = EvtaRel.EnumImpl<EvtaRel.CardName>.FromRawValue(key);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
		{
			((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
			this.BuildFieldFrom_INTERNAL(key, reader);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		object[] IRow.ExportFieldList_INTERNAL()
		{
			// Empty because the row has no non-key fields.
			object[] fieldList = new object[0];

			return fieldList;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static SeenCardRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			SeenCardRow ret = new SeenCardRow();
			// docId stays at its default and accessor stays null, so only cardName is usable on
			// the result.
			ret.rowId = rowId;
			ret.BuildFieldFrom_INTERNAL(key, reader);
			return ret;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			switch (index)
			{
				// Every index throws ArgumentException, since there is no field position to
				// describe.
				default: throw new ArgumentException();
			}
		}
	}
}
